/*
 * Supplies the built-in default database connection string: the local value is always null, so the
 * null-coalescing fallback always applies.
 */
using System;
using Microsoft.Win32;

namespace Brimelio.Manager.Server.Data {
    [Obsolete("No longer supported. The database connection string setting is now contained in MgrSettings.")]
    public class DBSettings {
        private const string REG_SRV_KEY = @"SOFTWARE\telveNia\MgrService";
        private const string REG_DBC_VALUE = "DBC";
        private const string DBC_DEFAULT_VALUE = "Driver={MySQL ODBC 3.51 Driver};Server=127.0.0.1;User=root;Option=3;";

        /// <summary>
        /// Obsolete as an error, so any call to this method fails to compile.
        /// </summary>
        [Obsolete("MgrSettings.Instance.DBConnectionString instead", true)]
        public static string GetConnectionString() {
          string s = null;
            return s ?? DBC_DEFAULT_VALUE;
        }
    }
}
