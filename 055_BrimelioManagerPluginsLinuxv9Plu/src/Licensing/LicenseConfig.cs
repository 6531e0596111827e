/*
 * Adds a license and certificate configuration page to the manager console. New and Edit open
 * LicenseConfigForm for a given uid. Only an OK result with changed values asks RemotingClient to
 * update that uid's config UUID. HasClient checks the remote registry through the same
 * RemotingClient instance to decide whether the page applies to a machine. Delete and Copy do
 * nothing, Exists always answers true, and CanDo allows only ADD.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing
{
    public class LicenseConfig : IMgrConsolePlugin
    {
        #region Registry Key
        /// <summary>
        /// HasClient opens this path under the remote root handle and looks for a value named
        /// CERT_MGR beneath it.
        /// </summary>
        public const string SYSTEM_REG_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\ControlPanel";

        #endregion
        #region Variable Declarations
        public const string CERT_MGR = @"CertMgr";
        public const string PLUGIN_NAME = "LicenseConfig_v9";
        public const string DESCRIPTION = "License";
        public const string REPOSITORY_PATH = "ConfigImport";
        public const string FILES_PATH = @"tmp\config\files";
        public const string LICENSE_PATH = @"tmp\config\files\cacerts\.license";
        public const string PEM_EXTENSION = ".pem";
        public const string KEY_EXTENSION = ".key";
        public const string ZIP_EXTENSION = ".zip";
        /// <summary>
        /// Matching ignores case, so ".CRT" and ".crt" both count; unlike CertFileFilters, this set
        /// has no ".key" entry.
        /// </summary>
        public static readonly HashSet<string> CertFileExtensions =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".cer", ".crt", ".der", ".pem", ".p12", ".pfx" };
        public static readonly string[] CertFileFilters = new[] { "*.cer", "*.crt", "*.der", "*.pem", "*.key", "*.p12", "*.pfx" };
        /// <summary>
        /// Uses the file dialog format of alternating description and pattern parts separated by
        /// "|". The first entry joins every certificate, key and zip pattern with ";", and the
        /// second shows all files.
        /// </summary>
        public const string Filter = "Certificate and Key Files (*.cer,*.crt,*.der,*.pem,*.key,*.p12,*.pfx,*.zip)|*.cer;*.crt;*.der;*.pem;*.key;*.p12;*.pfx;*.zip|All Files (*.*)|*.*";
        public const string KeyFilter = "Key Files (*.key)|*.key|All Files (*.*)|*.*";
        #endregion
        #region Index Declarations
        public const int ImageIndex = 0;
        #endregion
        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }

        #region IMgrConsolePlugin Members

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            // SMALL and ALT_LARGE each have their own image, and every other icon type falls back
            // to license32.
            if (type == MgrConsolePluginIconType.SMALL)
            {
                return Resources.license16;
            }
            else if (type == MgrConsolePluginIconType.ALT_LARGE)
            {

                return Resources.license32_alt;
            }
            else
            {
                return Resources.license32;
            }
        }

        public void New(IMgrConsole console, int uid)
        {
            // Edit builds the form from uid alone, so the empty name has no effect on what is
            // shown.
            Edit(console, uid, "");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            var form = new LicenseConfigForm(uid);

            // The console is cast to IWin32Window so the modal dialog has an owner window; if the
            // console does not implement that interface, the cast throws InvalidCastException.
            if (System.Windows.Forms.DialogResult.OK == form.ShowDialog((IWin32Window)console))
            {
                // Cancelling, or pressing OK with nothing changed, leaves the remote config UUID
                // untouched.
                if (form.ValuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // the list should always contains only one item
            var lst = new List<ClientConnection>();
            // The single connection uses the plugin name and description as its identity, whatever
            // uid is passed.
            lst.Add(new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid));
            return lst;
        }

        public void Delete(int uid, string name)
        {
        }

        public void Copy(int srcid, string name, int dstid)
        {
        }

        public bool Exists(int uid, string name)
        {
            return true;
        }

        /// <summary>
        /// Determines whether the remote computer has a client installation that requires this configuration
        /// </summary>
        public bool HasClient(int uid)
        {
            int rootKeyIndex = -1;
            int regkeyIndex = -1;
            var client = RemotingClient.Instance;
            rootKeyIndex = client.Reg_OpenRoot(uid, false);
            // Only a positive handle is treated as opened, so both 0 and -1 lead to the final
            // false.
            if (rootKeyIndex > 0)
            {
                regkeyIndex = client.Reg_OpenKey(rootKeyIndex, SYSTEM_REG_KEY, false);
                if (regkeyIndex > 0)
                {
                    if ((client.Reg_EnumerateValues(regkeyIndex)).Contains(CERT_MGR))
                    {
                        // Opens a second key under the same root. A negative handle means that key
                        // is absent, and the method returns true. A handle of 0 or more falls
                        // through to false.
                        if (client.Reg_OpenKey(rootKeyIndex, Resources.SystemRegKey, false) < 0)//Exclude E2E
                            return true;
                            
                    }
                }
            }
            return false;
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // ADD is the only operation offered; the others answer false.
            if (op == MgrConsolePluginOperation.ADD)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
