/*
 * Registers a certificate configuration page as a console plugin and defines the constants and
 * file set for certificate settings. The console gets the plugin's name, platform, description,
 * icon and XML definition from the plugin class. Editing opens a modal form for the given uid.
 * After an accepted edit that changed values, the client configuration uuid is refreshed. A client
 * counts as present when both its registry root and the system key open for that uid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CertificateConfig
{
    /// <summary>
    /// Holds serializable certificate settings; the cacerts and import subpaths sit under
    /// EXISTING_FILES_PATH.
    /// </summary>
    [Serializable]
    public class ObderenCertSettings
    {
        public const string REPOSITORY_PATH = @"ConfigImport";
        public const string EXISTING_FILES_PATH = @"tmp\config\files";
        public const string CERTS_SUBPATH = @"tmp\config\files\cacerts";
        public const string IMPORT_SUBPATH = @"tmp\config\files\import";
        #region Formatting
        /// <summary>
        /// Extensions and ExtensionFilters list the same six types in the same order, with a
        /// leading dot and as wildcard patterns.
        /// </summary>
        public static readonly string[] Extensions = new string[] { ".cer", ".crt", ".der", ".pem", ".p12", ".pfx" };
        public static readonly string[] ExtensionFilters = new string[] { "*.cer", "*.crt", "*.der", "*.pem", "*.p12", "*.pfx" };
        /// <summary>
        /// Uses the file-dialog format of description|pattern pairs: the six certificate types
        /// first, then all files.
        /// </summary>
        public const string Filter = @"Certificate Files (*.cer;*.crt;*.der,*.pem;*.p12;*.pfx)|*.cer;*.crt;*.der;*.pem;*.p12;*.pfx|All Files (*.*)|*.*";
        public const int ImageIndex = 0;
        #endregion
        public HashSet<FileInfo> FileList
        {
            get { return fileList; }
            set { fileList = value; }
        }
        /// <summary>
        /// FileInfo does not override equality, so two FileInfo objects for the same path are both
        /// kept.
        /// </summary>
        private HashSet<FileInfo> fileList = new HashSet<FileInfo>();
    }
    public class ObderenCertConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "ObderenCertConfig_v10";
        public const string DESCRIPTION = "Certificates";
        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }
        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }
        public string GetDescription()
        {
            return DESCRIPTION;
        }
        /// <summary>
        /// SMALL gives the 16-pixel icon and ALT_LARGE the alternate 32-pixel one; any other type
        /// falls back to the standard 32-pixel icon.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (MgrConsolePluginIconType.SMALL == type)
                return Resources.cert16;

            if (MgrConsolePluginIconType.ALT_LARGE == type)
                return Resources.cert32_alt;

            return Resources.cert32;
        }

        /// <summary>
        /// Creating reuses Edit with an empty name; Edit never reads the name.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            Edit(console, uid, "");
        }
        public void Edit(IMgrConsole console, int uid, string name)
        {
            ObderenCertForm form = new ObderenCertForm(uid);

            // ValuesChanged is read only after OK, so a cancel, or an OK with nothing changed,
            // leaves the config uuid untouched.
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console) && form.ValuesChanged)
            {
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            return new List<ClientConnection> { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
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
        public bool HasClient(int uid)
        {
            int hiveHandle;
            RemotingClient rc = RemotingClient.Instance;
            hiveHandle = rc.Reg_OpenRoot(uid, false);
            // A positive handle means the root opened; the client exists only if the system key
            // also opens under it with a positive handle.
            if (hiveHandle > 0)
                return 0 < rc.Reg_OpenKey(hiveHandle, Resources.SystemRegKey, false);
            return false;
        }
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // EDIT is the only operation this plugin reports it can do.
            return op == MgrConsolePluginOperation.EDIT;
        }
        public string Name
        {
            get { return GetPluginName(); }
        }
        public string PlatformName
        {
            get { return GetPlatformName(); }
        }
        public string Description
        {
            get { return GetDescription(); }
        }
        public string GetXmlDefinition()
        {
            return Resources.ObderenCertConfigXml;
        }
        public object GetNewSettings(int uid)
        {
            return null;
        }
        public object GetSettings(int uid, string name)
        {
            return null;
        }
        public void SaveSettings(int uid, object settings)
        {
        }
    }
}
