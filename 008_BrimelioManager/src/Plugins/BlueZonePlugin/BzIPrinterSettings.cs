/*
 * Holds one iSeries printer session's settings for a client and moves them between fields and that
 * client's registry through a RemotingClient. GetSettings and SaveSettings are the entry points.
 * Each first makes sure the shared template key exists via OpenTemplateKey, then opens or creates
 * BlueZoneKey\SessionName under the client key. It passes that key id to three private helpers,
 * which handle the Session subkey, the Connection subkey and the session key itself. Fields start
 * at defaults that remain whenever a stored value is absent or blank. Remoting, ClientKeyId and
 * SessionName must be set before either entry point, or it returns false or fails.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
    /// <summary>
    /// Every public property is a plain pass-through to a private field below. The first group is
    /// stored in the Session subkey, the second and third in the Connection subkey, and
    /// CreateDesktopShortcut directly on the session key.
    /// </summary>
    [Serializable()]
    public class BzIPrinterSettings
    {
        /// <summary>
        /// Every registry call in this class goes through this channel, and GetSettings and
        /// SaveSettings use it at once, so it must be assigned before either is called.
        /// </summary>
        public RemotingClient Remoting { get { return rem; } set { rem = value; } }
        /// <summary>
        /// Both this and SessionName gate GetSettings and SaveSettings: the id must be above zero
        /// and the name must not be null, empty or whitespace.
        /// </summary>
        public int ClientKeyId { get { return clientKeyId; } set { clientKeyId = value; } }
        public string SessionName { get { return sSessionName; } set { sSessionName = value; } }

        public bool AutoConnect { get { return bAutoConnect; } set { bAutoConnect = value; } }
        public bool AutoReconnect { get { return bAutoReconnect; } set { bAutoReconnect = value; } }
        public bool ConnectRetry {  get { return bConnectRetry; } set { bConnectRetry = value; } }
        /// <summary>
        /// Stored as two bytes, so the value range is that of Int16, -32768 to 32767.
        /// </summary>
        public Int16 MaxRetries {  get { return iMaxRetries; }  set { iMaxRetries = value; } }
        public int RetryInterval { get { return iRetryInterval; } set { iRetryInterval = value; } }
        /// <summary>
        /// Kept as a single raw byte in the registry rather than going through BitConverter.
        /// </summary>
        public byte DefaultModelType { get { return defaultModelType; } set { defaultModelType = value; } }
        public bool CustomTerminal { get { return bCustomTerminal; } set { bCustomTerminal = value; } }
        public string TerminalType {  get { return sTerminalType; } set { sTerminalType = value; } }
        public string TerminalModel { get { return sTerminalModel; } set { sTerminalModel = value; } }
        public bool HostCodePage { get { return bHostCodePage; } set { bHostCodePage = value; } }
        public bool UnbindEoj { get { return bUnbindEoj; } set { bUnbindEoj = value; } }
        public bool IgnoreTransparentData { get { return bIgnoreTransparentData; } set { bIgnoreTransparentData = value; } }
        public bool ProcessHorizontalTabs { get { return bProcessHorizontalTabs; } set { bProcessHorizontalTabs = value; } }

        public string ConnectionName { get { return sConnName; } set { sConnName = value; } }
        public string HostAddress { get { return sHostAddress; } set { sHostAddress = value; } }
        public string LuName { get { return sLuName; } set { sLuName = value; } }
        public Int16 TcpPort { get { return tcpPort; } set { tcpPort = value; } }
        public string BackupConnectionName { get { return sBackupConnName; } set { sBackupConnName = value; } }
        public bool EnableTN5250E { get { return bEnableTN5250E; } set { bEnableTN5250E = value; } }
        public int ConnectionTimer { get { return connectionTimer; } set { connectionTimer = value; } }

        public bool BypassFirewall { get { return bBypassFirewall; } set { bBypassFirewall = value; } }
        public bool AssociatePrinter { get { return bAssociatePrinter; } set { bAssociatePrinter = value; } }
        public int AssociateSessionIndex { get { return associateSessionIndex; } set { associateSessionIndex = value; } }

        public bool CreateDesktopShortcut { get { return bCreateDesktopShortcut; } set { bCreateDesktopShortcut = value; } }

        private RemotingClient rem;
        /// <summary>
        /// -1 marks no client key; any value not above zero makes GetSettings and SaveSettings
        /// return false.
        /// </summary>
        private int clientKeyId = -1;
        private string sSessionName = string.Empty;

        /// <summary>
        /// These initial values survive GetSettings whenever the matching registry value is missing
        /// or its text is blank.
        /// </summary>
        private bool bAutoConnect = true;
        private bool bAutoReconnect = false;
        private bool bConnectRetry = false;
        private Int16 iMaxRetries = 3;
        private int iRetryInterval = 15;
        private byte defaultModelType = 0;
        private bool bCustomTerminal = false;
        private string sTerminalType = string.Empty;
        private string sTerminalModel = string.Empty;
        private bool bHostCodePage = false;
        private bool bUnbindEoj = false;
        private bool bIgnoreTransparentData = false;
        private bool bProcessHorizontalTabs = true;

        private string sConnName = string.Empty;
        private string sHostAddress = string.Empty;
        private string sLuName = string.Empty;
        /// <summary>
        /// Used until a stored port is read; being Int16, it cannot hold ports above 32767.
        /// </summary>
        private Int16 tcpPort = 23;
        /// <summary>
        /// Unlike the other strings this starts as the text None, and SaveConnectionSettings writes
        /// it back as is.
        /// </summary>
        private string sBackupConnName = "None";
        private bool bEnableTN5250E = true;
        private int connectionTimer = 15;

        private bool bBypassFirewall = false;
        private bool bAssociatePrinter = false;
        private int associateSessionIndex = 0;

        private bool bCreateDesktopShortcut = true;

        public BzIPrinterSettings()
        {
        }
        public BzIPrinterSettings(RemotingClient remoting, int clientKeyId)
            : this() { this.rem = remoting; this.clientKeyId = clientKeyId; }

        /// <summary>
        /// The only constructor that leaves the object ready for GetSettings and SaveSettings
        /// without further setters.
        /// </summary>
        public BzIPrinterSettings(RemotingClient remoting, int clientKeyId, string sessionName)
            : this(remoting, clientKeyId) { this.sSessionName = sessionName; }

        /// <summary>
        /// Returns the id of the template key, or -1. The first attempt opens root
        /// BlueZoneTemplates and its iSeriesPrinterTemplate subkey. Only a missing root or subkey
        /// (id not above zero) leads to the import and an identical second attempt. Callers treat
        /// any result not above zero as failure.
        /// </summary>
        public static int OpenTemplateKey(RemotingClient remoting)
        {
            int rootId = -1, templateId = -1;
            if ((rootId = remoting.Reg_OpenRootWithName(Resources.BlueZoneTemplates, false)) > 0)
            {
                if ((templateId = remoting.Reg_OpenKey(rootId, Resources.iSeriesPrinterTemplate, false)) > 0)
                {
                    return templateId; /* Template key already exists, so return it. */
                }
            }
            // The file path is the directory of the executing assembly joined with
            // TemplateFileName, so the template file has to sit beside this assembly.
            XmlRegistry.ImportFile(Resources.BlueZoneTemplates,
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    Resources.TemplateFileName));
            if ((rootId = remoting.Reg_OpenRootWithName(Resources.BlueZoneTemplates, false)) > 0)
            {
                if ((templateId = remoting.Reg_OpenKey(rootId, Resources.iSeriesPrinterTemplate, false)) > 0)
                {
                    return templateId;
                }
            }
            return -1;
        }

        /// <summary>
        /// Loads stored values into the fields. The template check here only acts as a gate; its
        /// key id is not used in this method.
        /// </summary>
        public bool GetSettings()
        {
            int sessionId = -1;
            /* 01 - Verify that the template key exists. */
            if (OpenTemplateKey(rem) <= 0)
                return false;

            // The session key path is BlueZoneKey, a backslash, then the session name, under the
            // client key. Single & rather than && makes all three readers run even after one
            // fails, so every group that can be read is loaded; the result is true only if all
            // three return true.
            if (clientKeyId > 0 && !string.IsNullOrWhiteSpace(sSessionName))
            {
                // Open the specific client's session key
                if ((sessionId = rem.Reg_OpenKey(clientKeyId, Resources.BlueZoneKey + "\\" + this.sSessionName, false)) > 0)
                {
                    /* 02 - Get Session settings. */
                    return GetSessionSettings(sessionId) &
                        /* 03 - Get Connection settings. */
                        GetConnectionSettings(sessionId) &
                        /* 04 - Get Shortcut settings. */
                        GetShortcutSettings(sessionId);
                }
            }

            // Reached when the client id or name is missing or the session key cannot be opened;
            // no field has been changed in that case.
            return false;
        }
        /// <summary>
        /// Writes the fields into the client's session key, creating that key and seeding it from
        /// the template first.
        /// </summary>
        public bool SaveSettings()
        {
            int sessionId = -1, templateId = -1;

            /* 01 - Verify that the key exists. */
            if ((templateId = OpenTemplateKey(rem)) <= 0)
                return false;

            // As in GetSettings, & makes all three writers run, and the result is true only if
            // each one succeeds.
            if (clientKeyId > 0 && !string.IsNullOrWhiteSpace(sSessionName))
            {
                // Create the specific client's key and save the session setting to the registry.
                if ((sessionId = rem.Reg_CreateKey(clientKeyId, Resources.BlueZoneKey +
                    "\\" + this.sSessionName)) > 0)
                {
                    // Copies the template's subkeys into the new session key before the Save
                    // calls, so this object's values are written after the copy. Values this class
                    // does not write keep what the template supplied. Running the copy after the
                    // writes would let it act on top of them.
                    rem.Reg_DuplicateSubKeys(templateId, sessionId, true);

                    /* 02 - Save Session settings. */
                    return SaveSessionSettings(sessionId) &
                        /* 03 - Save Connection settings. */
                        SaveConnectionSettings(sessionId) &
                        /* 04 - Save Desktop Shortcut settings. */
                        SaveShortcutSettings(sessionId);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the Session subkey of the given session key. A value is applied only when its text
        /// is not blank; otherwise the field keeps what it had. Booleans come from the first byte
        /// of Binary, so a stored byte 01 gives true. If Binary is shorter than the type needs,
        /// BitConverter throws. The catch then logs and returns false, and the fields read before
        /// the failure stay changed.
        /// </summary>
        private bool GetSessionSettings(int pid)
        {
            int sessionId = -1;
            RegistryValue value = null;
            try
            {
                if ((sessionId = rem.Reg_OpenKey(pid, Resources.SessionSubkey, false)) > 0)
                {
                    value = rem.Reg_GetValue(sessionId, Resources.AutoConnectValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bAutoConnect = (BitConverter.ToBoolean(value.Binary, 0));
                    value = rem.Reg_GetValue(sessionId, Resources.AutoReconnectValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bAutoReconnect = (BitConverter.ToBoolean(value.Binary, 0));

                    value = rem.Reg_GetValue(sessionId, Resources.ConnectRetryValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bConnectRetry = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.MaxRetriesValue);
                    // Two bytes are decoded in machine byte order, the same order
                    // SaveSessionSettings wrote them in; on little-endian hardware 03,00 gives 3.
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        iMaxRetries = BitConverter.ToInt16(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.RetryIntervalValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        iRetryInterval = BitConverter.ToInt32(value.Binary, 0);

                    value = rem.Reg_GetValue(sessionId, Resources.DefaultModelTypeValue);
                    // Taken directly as the first byte, matching the one-byte array
                    // SaveSessionSettings writes.
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        defaultModelType = value.Binary[0];
                    value = rem.Reg_GetValue(sessionId, Resources.CustomTerminalValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bCustomTerminal = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.TerminalTypeValue);
                    // String values are checked through String instead of Value, so a blank stored
                    // terminal type or model leaves the current field unchanged.
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sTerminalType = value.String;
                    value = rem.Reg_GetValue(sessionId, Resources.TerminalModelValue);
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sTerminalModel = value.String;
                    value = rem.Reg_GetValue(sessionId, Resources.HostCodePageValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bHostCodePage = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.UnbindEojValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bUnbindEoj = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.IgnoreTransparentDataValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bIgnoreTransparentData = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(sessionId, Resources.ProcessHorizontalTabsValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bProcessHorizontalTabs = BitConverter.ToBoolean(value.Binary, 0);

                    // True means the subkey opened and no exception occurred, not that any value
                    // was present.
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
        /// Creates the Session subkey and writes every session field. Each binary value is
        /// BitConverter's byte form turned into text by ToCsvString, so GetSessionSettings reads
        /// back the same layout. A flag is one byte (true is 1), MaxRetries two bytes and
        /// RetryInterval four.
        /// </summary>
        private bool SaveSessionSettings(int pid)
        {
            int sessionId = -1;

            try
            {
                if ((sessionId = rem.Reg_CreateKey(pid, Resources.SessionSubkey)) > 0)
                {
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.AutoConnectValue, BitConverter.GetBytes(bAutoConnect).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.AutoReconnectValue, BitConverter.GetBytes(bAutoReconnect).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.ConnectRetryValue, BitConverter.GetBytes(bConnectRetry).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.MaxRetriesValue, BitConverter.GetBytes(iMaxRetries).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.RetryIntervalValue, BitConverter.GetBytes(iRetryInterval).ToCsvString());
                    // A one-byte array holding the raw model type, read back as Binary[0].
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.DefaultModelTypeValue, (new byte[] { defaultModelType }).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.CustomTerminalValue, BitConverter.GetBytes(bCustomTerminal).ToCsvString());
                    // Strings are written even when empty; on the next read a blank string is
                    // skipped and the field keeps its initial value.
                    rem.Reg_SetValue(sessionId, RegistryValueKind.String,
                        Resources.TerminalTypeValue, sTerminalType);
                    rem.Reg_SetValue(sessionId, RegistryValueKind.String,
                        Resources.TerminalModelValue, sTerminalModel);
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.HostCodePageValue, BitConverter.GetBytes(bHostCodePage).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.UnbindEojValue, BitConverter.GetBytes(bUnbindEoj).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.IgnoreTransparentDataValue, BitConverter.GetBytes(bIgnoreTransparentData).ToCsvString());
                    rem.Reg_SetValue(sessionId, RegistryValueKind.Binary,
                        Resources.ProcessHorizontalTabsValue, BitConverter.GetBytes(bProcessHorizontalTabs).ToCsvString());
                    // An exception from any write stops the sequence, so the values after it are
                    // not written; the catch logs and returns false.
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
        /// Reads the Connection subkey with the same rules as GetSessionSettings. Blank values are
        /// skipped, and too-short binary data throws into the catch, leaving earlier fields
        /// changed. The port is decoded from two bytes; the timer and session index are each
        /// decoded from four.
        /// </summary>
        private bool GetConnectionSettings(int pid)
        {
            int connectionId = -1;
            RegistryValue value = null;
            try
            {
                if ((connectionId = rem.Reg_OpenKey(pid, Resources.ConnectionSubkey, false)) > 0)
                {
                    value = rem.Reg_GetValue(connectionId, Resources.ConnectionNameValue);
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sConnName = value.String;
                    value = rem.Reg_GetValue(connectionId, Resources.HostAddressValue);
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sHostAddress = value.String;
                    value = rem.Reg_GetValue(connectionId, Resources.LuNameValue);
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sLuName = value.String;
                    value = rem.Reg_GetValue(connectionId, Resources.TcpPortValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        tcpPort = BitConverter.ToInt16(value.Binary, 0);
                    value = rem.Reg_GetValue(connectionId, Resources.BackupConnectionNameValue);
                    if (!string.IsNullOrWhiteSpace(value.String))
                        sBackupConnName = value.String;
                    value = rem.Reg_GetValue(connectionId, Resources.EnableTN5250EValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bEnableTN5250E = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(connectionId, Resources.ConnectionTimerValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        connectionTimer = BitConverter.ToInt32(value.Binary, 0);
                    value = rem.Reg_GetValue(connectionId, Resources.BypassFirewallValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bBypassFirewall = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(connectionId, Resources.AssociatePrinterValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bAssociatePrinter = BitConverter.ToBoolean(value.Binary, 0);
                    value = rem.Reg_GetValue(connectionId, Resources.AssociateSessionValue);
                    // Four bytes decoded as a signed int, so a stored 02,00,00,00 gives index 2 on
                    // little-endian hardware.
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        associateSessionIndex = BitConverter.ToInt32(value.Binary, 0);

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
        /// Writes all connection fields, including firewall and printer association, into the
        /// Connection subkey. For example, TcpPort 23 becomes the two bytes 17,00 (hex,
        /// little-endian), and ConnectionTimer becomes four bytes.
        /// </summary>
        private bool SaveConnectionSettings(int pid)
        {
            int connectionId = -1;

            try
            {
                if ((connectionId = rem.Reg_CreateKey(pid, Resources.ConnectionSubkey)) > 0)
                {
                    rem.Reg_SetValue(connectionId, RegistryValueKind.String,
                        Resources.ConnectionNameValue, sConnName);
                    rem.Reg_SetValue(connectionId, RegistryValueKind.String,
                        Resources.HostAddressValue, sHostAddress);
                    rem.Reg_SetValue(connectionId, RegistryValueKind.String,
                        Resources.LuNameValue, sLuName);
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.TcpPortValue, BitConverter.GetBytes(tcpPort).ToCsvString());
                    rem.Reg_SetValue(connectionId, RegistryValueKind.String,
                        Resources.BackupConnectionNameValue, sBackupConnName);
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.EnableTN5250EValue, BitConverter.GetBytes(bEnableTN5250E).ToCsvString());
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.ConnectionTimerValue, BitConverter.GetBytes(connectionTimer).ToCsvString());
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.BypassFirewallValue, BitConverter.GetBytes(bBypassFirewall).ToCsvString());
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.AssociatePrinterValue, BitConverter.GetBytes(bAssociatePrinter).ToCsvString());
                    rem.Reg_SetValue(connectionId, RegistryValueKind.Binary,
                        Resources.AssociateSessionValue, BitConverter.GetBytes(associateSessionIndex).ToCsvString());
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
        /// Reads CreateDesktopShortcut from the session key itself rather than from a subkey. The
        /// pid test is redundant when called from GetSettings, which passes only ids above zero.
        /// </summary>
        private bool GetShortcutSettings(int pid)
        {
            RegistryValue value = null;
            try
            {
                if (pid > 0)
                {
                    value = rem.Reg_GetValue(pid, Resources.CreateDesktopShortcutValue);
                    if (!string.IsNullOrWhiteSpace(value.Value))
                        bCreateDesktopShortcut = BitConverter.ToBoolean(value.Binary, 0);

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
        /// Counterpart of GetShortcutSettings: writes one boolean byte directly on the session key.
        /// </summary>
        private bool SaveShortcutSettings(int pid)
        {
            try
            {
                if (pid > 0)
                {
                    rem.Reg_SetValue(pid, RegistryValueKind.Binary, Resources.CreateDesktopShortcutValue,
                        BitConverter.GetBytes(bCreateDesktopShortcut).ToCsvString());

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
