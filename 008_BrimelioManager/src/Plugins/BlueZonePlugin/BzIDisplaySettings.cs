/*
 * Loads and saves the settings of one terminal-display session in a remote registry reached
 * through a RemotingClient. GetSettings and SaveSettings first make sure a template key exists,
 * importing a template file when it does not. They then open or create the session's key, found by
 * the client key plus Resources.BlueZoneKey and the session name, and read or write three groups:
 * a session subkey, a connection subkey and one value stored on the session key itself. Numbers
 * and flags are stored as Binary values made from BitConverter bytes, and text is stored as String
 * values. The field initializers are the defaults that stay in place for any value that is missing
 * or blank in the registry.
 */
using System;
using System.Text;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;

namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
    /// <summary>
    /// As a language rule, marking the class serializable makes every instance field below, rem
    /// included, take part when an instance is serialized.
    /// </summary>
    [Serializable]
    public class BzIDisplaySettings
    {
        /// <summary>
        /// Every registry call in the class goes through this client. It starts null, so Remoting
        /// must be set before GetSettings or SaveSettings, or their first call through
        /// OpenTemplateKey throws a NullReferenceException.
        /// </summary>
        private RemotingClient rem = null;

        public RemotingClient Remoting
        {
            get { return rem; }
            set { rem = value; }
        }

        /// <summary>
        /// Handle of the parent key the session key lives under. GetSettings and SaveSettings
        /// return false unless it is above zero, so the initial -1 means "not set".
        /// </summary>
        private int clientKeyId = -1;
        public int ClientKeyId
        {
            get { return clientKeyId; }
            set { clientKeyId = value; }
        }

        /// <summary>
        /// Used as the last segment of the session key path. A null, empty or whitespace name makes
        /// GetSettings and SaveSettings return false without touching the registry.
        /// </summary>
        private string sSessionName = String.Empty;
        public string SessionName
        {
            get { return sSessionName; }
            set { sSessionName = value; }
        }

        private bool bAutoConnect = true;
        public bool AutoConnect
        {
            get { return bAutoConnect; }
            set { bAutoConnect = value; }
        }

        private bool bAutoReconnect = false;
        public bool AutoReconnect
        {
            get { return bAutoReconnect; }
            set { bAutoReconnect = value; }
        }

        /// <summary>
        /// Stored as a 4-byte Binary value and read back with ToInt32, so the field type and both
        /// conversions must change together.
        /// </summary>
        private int iReconnectWait = 2;
        public int ReconnectWait
        {
            get { return iReconnectWait; }
            set { iReconnectWait = value; }
        }

        private bool bPromptDisconnect = false;
        public bool PromptDisconnect
        {
            get { return bPromptDisconnect; }
            set { bPromptDisconnect = value; }
        }

        private bool bAutoClose = false;
        public bool AutoClose
        {
            get { return bAutoClose; }
            set { bAutoClose = value; }
        }

        private bool bConnectRetry = false;
        public bool ConnectRetry
        {
            get { return bConnectRetry; }
            set { bConnectRetry = value; }
        }

        /// <summary>
        /// Declared as short, so GetBytes writes 2 bytes and GetSessionSettings reads them with
        /// ToInt16. Widening it to int would make saved and loaded sizes disagree unless both sides
        /// change.
        /// </summary>
        private short iMaxRetries = 3;
        public short MaxRetries
        {
            get { return iMaxRetries; }
            set { iMaxRetries = value; }
        }

        private int iRetryInterval = 10;
        public int RetryInterval
        {
            get { return iRetryInterval; }
            set { iRetryInterval = value; }
        }

        /// <summary>
        /// BitConverter has no byte overload, so this value is saved as a one-element array and
        /// loaded from Binary[0]. Only the first byte of a stored value is used.
        /// </summary>
        private byte defaultModelType = 3;
        public byte DefaultModelType
        {
            get { return defaultModelType; }
            set { defaultModelType = value; }
        }

        private bool bCustomTerminal = false;
        public bool CustomTerminal
        {
            get { return bCustomTerminal; }
            set { bCustomTerminal = value; }
        }

        /// <summary>
        /// Text settings like this one are stored as String registry values and read from
        /// RegistryValue.String, not from the Binary bytes.
        /// </summary>
        private string sTerminalType = String.Empty;
        public string TerminalType
        {
            get { return sTerminalType; }
            set { sTerminalType = value; }
        }

        private string sTerminalModel = String.Empty;
        public string TerminalModel
        {
            get { return sTerminalModel; }
            set { sTerminalModel = value; }
        }

        /// <summary>
        /// Handled the same way as defaultModelType: one byte written, Binary[0] read back.
        /// </summary>
        private byte typeAhead = 1;
        public byte TypeAhead
        {
            get { return typeAhead; }
            set { typeAhead = value; }
        }

        private bool bSmartUpdates = true;
        public bool SmartUpdates
        {
            get { return bSmartUpdates; }
            set { bSmartUpdates = value; }
        }

        private bool bRetrieveHelpText = false;
        public bool RetrieveHelpText
        {
            get { return bRetrieveHelpText; }
            set { bRetrieveHelpText = value; }
        }
        
        private string sConnName = String.Empty;
        public string ConnectionName
        {
            get { return sConnName; }
            set { sConnName = value; }
        }

        private string sHostAddress = String.Empty;
        public string HostAddress
        {
            get { return sHostAddress; }
            set { sHostAddress = value; }
        }

        private string sLuName = String.Empty;
        public string LuName
        {
            get { return sLuName; }
            set { sLuName = value; }
        }

        /// <summary>
        /// Saved as 2 bytes from GetBytes(short) and read back with ToInt16, with 23 kept when no
        /// value is stored.
        /// </summary>
        private short tcpPort = 23;
        public short TcpPort
        {
            get { return tcpPort; }
            set { tcpPort = value; }
        }

        /// <summary>
        /// Loading skips blank strings, so an empty value saved for this setting loads back as
        /// "None", not as an empty string.
        /// </summary>
        private string sBackupConnName = "None";
        public string BackupConnectionName
        {
            get { return sBackupConnName; }
            set { sBackupConnName = value; }
        }

        private bool bEnableTN5250E = true;
        public bool EnableTN5250E
        {
            get { return bEnableTN5250E; }
            set { bEnableTN5250E = value; }
        }

        private int connectionTimer = 15;
        public int ConnectionTimer
        {
            get { return connectionTimer; }
            set { connectionTimer = value; }
        }

        private bool bBypassFirewall = false;
        public bool BypassFirewall
        {
            get { return bBypassFirewall; }
            set { bBypassFirewall = value; }
        }

        /// <summary>
        /// Unlike the other settings, this one is stored directly on the session key and not in a
        /// subkey; see GetShortcutSettings and SaveShortcutSettings.
        /// </summary>
        private bool bCreateDesktopShortcut = true;
        public bool CreateDesktopShortcut
        {
            get { return bCreateDesktopShortcut; }
            set { bCreateDesktopShortcut = value; }
        }

        /// <summary>
        /// Leaves rem null and clientKeyId at -1. A caller using this constructor must set
        /// Remoting, ClientKeyId and SessionName before loading or saving.
        /// </summary>
        public BzIDisplaySettings()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor so every field keeps its initializer default,
        /// then fills in only the client and key handle.
        /// </summary>
        public BzIDisplaySettings(RemotingClient remoting, int clientKeyId) : this()
        {
            this.rem = remoting;
            this.clientKeyId = clientKeyId;
        }

        /// <summary>
        /// Builds on the two-argument constructor, so the result is ready for GetSettings or
        /// SaveSettings as long as the handle is positive and the name is not blank.
        /// </summary>
        public BzIDisplaySettings(RemotingClient remoting, int clientKeyId, string sessionName) : this(remoting, clientKeyId)
        {
            this.sSessionName = sessionName;
        }

        /// <summary>
        /// Returns a positive handle to the template key under the templates root, or -1. It first
        /// tries to open the root and then the template subkey. If either handle comes back as zero
        /// or below, it imports the template file found next to the executing assembly into that
        /// root and tries the same two opens once more, with no further import.
        /// </summary>
        public static int OpenTemplateKey(RemotingClient remoting)
        {
            int pid = -1;
            int tid = -1;
            // The assignment inside the condition keeps the root handle in pid so the subkey open
            // can use it; any value of 0 or less counts as failure.
            if (0 < (pid = remoting.Reg_OpenRootWithName(Resources.BlueZoneTemplates, false)))
            {
                if (0 < (tid = remoting.Reg_OpenKey(pid, Resources.iSeriesDisplayTemplate, false)))
                {
                    return tid;
                }
            }

            // Could not find the plugin template, import the template file
            Manager.Client.XmlRegistry.ImportFile(Resources.BlueZoneTemplates, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), Resources.TemplateFileName));

            // This second attempt is the last one: if the imported file still does not produce the
            // key, the method gives up with -1.
            if (0 < (pid = remoting.Reg_OpenRootWithName(Resources.BlueZoneTemplates, false)))
            {
                if (0 < (tid = remoting.Reg_OpenKey(pid, Resources.iSeriesDisplayTemplate, false)))
                {
                    return tid;
                }
            }

            return -1;
        }

        /// <summary>
        /// Fills the fields from the session's existing key. The template handle only gates the
        /// call here and is not used further. Because the session key is opened, not created, a
        /// session that was never saved returns false and every field keeps its current value.
        /// </summary>
        public bool GetSettings()
        {
            int pid = -1;

            if (0 >= OpenTemplateKey(rem))
            {
                return false;
            }

            if (0 < clientKeyId && !String.IsNullOrWhiteSpace(sSessionName))
            {
                if (0 < (pid = rem.Reg_OpenKey(clientKeyId, Resources.BlueZoneKey + @"\" + sSessionName, false)))
                {
                    // The single & evaluates all three loaders even when one fails, so for example
                    // connection and shortcut settings are still loaded after a session-subkey
                    // failure. The result is true only if all three succeeded.
                    return GetSessionSettings(pid) & GetConnectionSettings(pid) & GetShortcutSettings(pid);
                }
            }

            return false;
        }

        /// <summary>
        /// Writes every field under the session key. It needs a positive template handle, a
        /// positive clientKeyId and a non-blank session name, and returns false when any of these
        /// is missing.
        /// </summary>
        public bool SaveSettings()
        {
            int pid = -1;
            int tid = -1;

            if (0 >= (tid = OpenTemplateKey(rem)))
            {
                return false;
            }

            if (0 < clientKeyId && !String.IsNullOrWhiteSpace(sSessionName))
            {
                if (0 < (pid = rem.Reg_CreateKey(clientKeyId, Resources.BlueZoneKey + @"\" + sSessionName)))
                {
                    // The template's subkeys are copied into the session key before the class's
                    // own values are written, so any value the class manages ends with the field's
                    // value because the Save calls run afterwards.
                    rem.Reg_DuplicateSubKeys(tid, pid, true);
                    // As in GetSettings, the non-short-circuit & runs all three writers and
                    // reports true only if each returned true.
                    return SaveSessionSettings(pid) & SaveConnectionSettings(pid) & SaveShortcutSettings(pid);
                }
            }

            return false;
        }

        /// <summary>
        /// Reads each session value only when its Value text is non-blank, so absent values leave
        /// the field's default in place. BitConverter throws if Binary is null or too short, for
        /// example ToInt32 on 2 bytes. That exception is caught and logged and the method returns
        /// false, but fields read before the failure keep their new values.
        /// </summary>
        private bool GetSessionSettings(int pid)
        {
            int kid = -1;
            Common.RegistryValue val = null;
            try
            {
                if (0 < (kid = rem.Reg_OpenKey(pid, Resources.SessionSubkey, false)))
                {
                    // BitConverter.ToBoolean looks at the single byte at index 0 and yields true
                    // for any non-zero byte.
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.AutoConnectValue)).Value))
                    {
                        bAutoConnect = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.AutoReconnectValue)).Value))
                    {
                        bAutoReconnect = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.ReconnectWaitValue)).Value))
                    {
                        iReconnectWait = BitConverter.ToInt32(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.PromptDisconnectValue)).Value))
                    {
                        bPromptDisconnect = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.AutoCloseValue)).Value))
                    {
                        bAutoClose = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.ConnectRetryValue)).Value))
                    {
                        bConnectRetry = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.MaxRetriesValue)).Value))
                    {
                        iMaxRetries = BitConverter.ToInt16(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.RetryIntervalValue)).Value))
                    {
                        iRetryInterval = BitConverter.ToInt32(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.DefaultModelTypeValue)).Value))
                    {
                        defaultModelType = val.Binary[0];
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.CustomTerminalValue)).Value))
                    {
                        bCustomTerminal = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    // String settings are tested on the String property rather than Value,
                    // matching how SaveSessionSettings writes them as String kind.
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.TerminalTypeValue)).String))
                    {
                        sTerminalType = val.String;
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.TerminalModelValue)).String))
                    {
                        sTerminalModel = val.String;
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.TypeAheadValue)).Value))
                    {
                        typeAhead = val.Binary[0];
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.SmartUpdatesValue)).Value))
                    {
                        bSmartUpdates = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.RetrieveHelpTextValue)).Value))
                    {
                        bRetrieveHelpText = BitConverter.ToBoolean(val.Binary, 0);
                    }

                    // Returns true once the subkey opens, even if none of the values were present.
                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to retrieve session settings. ({0})", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Writes all fifteen session values each time, whatever the registry already holds. Binary
        /// values are the BitConverter bytes in this machine's byte order passed through
        /// ToCsvString, and the load side decodes them with the same converter.
        /// </summary>
        private bool SaveSessionSettings(int pid)
        {
            int kid = -1;
            try
            {
                if (0 < (kid = rem.Reg_CreateKey(pid, Resources.SessionSubkey)))
                {
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.AutoConnectValue, BitConverter.GetBytes(bAutoConnect).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.AutoReconnectValue, BitConverter.GetBytes(bAutoReconnect).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.ReconnectWaitValue, BitConverter.GetBytes(iReconnectWait).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.PromptDisconnectValue, BitConverter.GetBytes(bPromptDisconnect).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.AutoCloseValue, BitConverter.GetBytes(bAutoClose).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.ConnectRetryValue, BitConverter.GetBytes(bConnectRetry).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.MaxRetriesValue, BitConverter.GetBytes(iMaxRetries).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.RetryIntervalValue, BitConverter.GetBytes(iRetryInterval).ToCsvString());
                    // A single byte is wrapped in an array so it goes through the same ToCsvString
                    // path as the BitConverter results.
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.DefaultModelTypeValue, new byte[] { defaultModelType }.ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.CustomTerminalValue, BitConverter.GetBytes(bCustomTerminal).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.TerminalTypeValue, sTerminalType);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.TerminalModelValue, sTerminalModel);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.TypeAheadValue, new byte[] { typeAhead }.ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.SmartUpdatesValue, BitConverter.GetBytes(bSmartUpdates).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.RetrieveHelpTextValue, BitConverter.GetBytes(bRetrieveHelpText).ToCsvString());

                    // Success means the subkey handle was positive and no call threw; the results
                    // of the individual Reg_SetValue calls are not checked.
                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to save session settings. ({0})", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Mirrors GetSessionSettings for the connection subkey: each value is applied only when
        /// present and non-blank, and an exception is logged and turns into false after any earlier
        /// fields have already changed.
        /// </summary>
        private bool GetConnectionSettings(int pid)
        {
            int kid = -1;
            Common.RegistryValue val = null;
            try
            {
                if (0 < (kid = rem.Reg_OpenKey(pid, Resources.ConnectionSubkey, false)))
                {
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.ConnectionNameValue)).String))
                    {
                        sConnName = val.String;
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.HostAddressValue)).String))
                    {
                        sHostAddress = val.String;
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.LuNameValue)).String))
                    {
                        sLuName = val.String;
                    }
                    // The port is checked on Value, being binary, while the surrounding name and
                    // address values are checked on String.
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.TcpPortValue)).Value))
                    {
                        tcpPort = BitConverter.ToInt16(val.Binary, 0);
                    }
                    // A blank stored name leaves the previous value, which is "None" on a fresh
                    // instance.
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.BackupConnectionNameValue)).String))
                    {
                        sBackupConnName = val.String;
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.EnableTN5250EValue)).Value))
                    {
                        bEnableTN5250E = BitConverter.ToBoolean(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.ConnectionTimerValue)).Value))
                    {
                        connectionTimer = BitConverter.ToInt32(val.Binary, 0);
                    }
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(kid, Resources.BypassFirewallValue)).Value))
                    {
                        bBypassFirewall = BitConverter.ToBoolean(val.Binary, 0);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to retrieve connection settings. ({0})", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Writes the eight connection values into the connection subkey, using String kind for
        /// names and the address and Binary kind for the port, flags and timer.
        /// </summary>
        private bool SaveConnectionSettings(int pid)
        {
            int kid = -1;
            try
            {
                if (0 < (kid = rem.Reg_CreateKey(pid, Resources.ConnectionSubkey)))
                {
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.ConnectionNameValue, sConnName);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.HostAddressValue, sHostAddress);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.LuNameValue, sLuName);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.TcpPortValue, BitConverter.GetBytes(tcpPort).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.String, Resources.BackupConnectionNameValue, sBackupConnName);
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.EnableTN5250EValue, BitConverter.GetBytes(bEnableTN5250E).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.ConnectionTimerValue, BitConverter.GetBytes(connectionTimer).ToCsvString());
                    rem.Reg_SetValue(kid, Microsoft.Win32.RegistryValueKind.Binary, Resources.BypassFirewallValue, BitConverter.GetBytes(bBypassFirewall).ToCsvString());

                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to save connection settings. ({0})", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads the shortcut flag straight from the session key handle passed in. The
        /// positive-handle check repeats the guard GetSettings has already applied. A missing value
        /// keeps the current flag, and the method still returns true.
        /// </summary>
        private bool GetShortcutSettings(int pid)
        {
            Common.RegistryValue val = null;

            try
            {
                if (0 < pid)
                {
                    if (!String.IsNullOrWhiteSpace((val = rem.Reg_GetValue(pid, Resources.CreateDesktopShortcutValue)).Value))
                    {
                        bCreateDesktopShortcut = BitConverter.ToBoolean(val.Binary, 0);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to retrieve shortcut settings. ({0})", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Writes the shortcut flag onto the session key itself and returns true if the handle is
        /// positive and the write does not throw.
        /// </summary>
        private bool SaveShortcutSettings(int pid)
        {
            Common.RegistryValue val = new Common.RegistryValue();
            try
            {
                if (0 < pid)
                {
                    rem.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.Binary, Resources.CreateDesktopShortcutValue, BitConverter.GetBytes(bCreateDesktopShortcut).ToCsvString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogError("Failed to save shortcut settings. ({0})", ex.Message);
            }

            return false;
        }
    }
}
