/*
 * Holds a class marked obsolete whose one method is marked obsolete as an error, so any call to it
 * fails to compile. The method itself always returns the built-in default connection string.
 */
using System;
using Microsoft.Win32;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    [Obsolete("No longer supported. The database connection string setting is now contained in MgrSettings.", false)]
    public class DBSettings
    {
        private const String REG_SRV_KEY = "SOFTWARE\\telveNia\\MgrService";
        private const String REG_DBC_VALUE = "DBC";
        private const String DBC_DEFAULT_VALUE = "Driver={MySQL ODBC 3.51 Driver};Server=127.0.0.1;User=root;Option=3;";
        [Obsolete("MgrSettings.Instance.DBConnectionString instead", true)]
        public static String GetConnectionString()
        {
            // Starts as null, so the check below always picks the default.
            String value = null;

            /* this is for compatibility reasons */
            if (value == null)
            {
                value = DBC_DEFAULT_VALUE;
            }

            return value;
        }
    }
}
