/*
 * Holds the settings of one BlueZone iSeries printer session and moves them between its fields and
 * a client's registry through the remoting client. A caller sets Remoting, ClientKeyId and
 * SessionName, through a constructor or the properties, and then calls GetSettings to load or
 * SaveSettings to store. Both methods first make sure the printer template key exists, installing
 * the template from an XML file beside the assembly if it does not. They then open the session key
 * under the client's BlueZone key. Reading and writing are split into session, connection and
 * shortcut sections; each returns false on failure while the others still run. The fields carry
 * values from a load, through property edits, to a save.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Plugins;
using Brimelio.Manager.Console.Controls;

namespace Brimelio.Manager.Console.Plugins.BlueZonePlugin
{
    /// <summary>
    /// Fields start at the defaults below. A Get method replaces a field only when the registry
    /// holds a non-empty value for it, so a missing value leaves the default, or whatever a
    /// property set earlier, in place.
    /// </summary>
    public class BzIPrinterSettings
    {
            #region variables

                //
                // general settings
                //
                private RemotingClient _remoting;
                /// <summary>
                /// While this stays -1, GetSettings and SaveSettings both return false without
                /// reading or writing any session value.
                /// </summary>
                private int _clientKeyId = -1;
                /// <summary>
                /// Names the session subkey under the BlueZone key. An empty name makes GetSettings
                /// and SaveSettings return false.
                /// </summary>
                private string _sSessionName = "";

                //
                // Connection settings
                //
                private bool _bAutoConnect = true;
                private bool _bAutoReconnect = false;
                private bool _bConnectRetry = false;
                /// <summary>
                /// Stored as the two bytes of an Int16 and read back with ToInt16, so the field
                /// type and the registry layout have to change together.
                /// </summary>
                private Int16 _iMaxRetries = 3;
                /// <summary>
                /// Stored and read as the four bytes of an Int32.
                /// </summary>
                private int _iRetryInterval = 15;

                //
                // Model Map.
                //
                private byte _defaultModelType = 0x00;

                private bool _bCustomTerminal = false;
                /// <summary>
                /// Terminal type and model are written as plain REG_SZ strings, not through the
                /// binary encoding the flags use.
                /// </summary>
                private string _sTerminalType = "";
                private string _sTerminalModel = "";

                //
                // EHNDC.NDS setting.
                //
                private bool _bHostCodePage = false;
                private bool _bUnbindEoj = false;
                private bool _bIgnoreTransparentData = false;
                private bool _bProcessHorizontalTabs = true;

                //
                // connection tab
                //
                private string _sConnName = "";
                private string _sHostAddress = "";
                private string _sLuName = "";
                /// <summary>
                /// Written as the two bytes of an Int16, so the field holds at most 32767.
                /// </summary>
                private Int16 _tcpPort = 23;
                /// <summary>
                /// The string None is written as is when no other backup name has been read or set.
                /// </summary>
                private string _sBackupConnName = "None";
                private bool _bEnableTN5250E = true;
                /// <summary>
                /// Stored and read as the four bytes of an Int32.
                /// </summary>
                private int _connectionTimer = 15;
                private bool _bBypassFirewall = false;
                private bool _bAssociatePrinter = false;
                /// <summary>
                /// Stored and read as the four bytes of an Int32.
                /// </summary>
                private int _associateSessionIndex = 0;

                //
                // shortcut tab
                //
                bool _bCreateDesktopShortcut = true;

            #endregion variables

            #region properties -----------

                //
                // general settings
                //

                public RemotingClient Remoting
                {
                    // Must be set, here or through a constructor, before GetSettings or
                    // SaveSettings, because both call it before any other check.
                    get { return _remoting; }
                    set { _remoting = value; }
                }

                /// <summary>
                /// Passed straight to Reg_OpenKey as the parent handle when the session key is
                /// opened.
                /// </summary>
                public int ClientKeyId
                {
                    get { return _clientKeyId; }
                    set { _clientKeyId = value; }
                }

                /// <summary>
                /// For a name S, the session key path is the BlueZone key, a backslash, then S.
                /// </summary>
                public string SessionName
                {
                    get { return _sSessionName; }
                    set { _sSessionName = value; }
                }

                //
                // session tab
                //

                public bool AutoConnect
                {
                    get { return _bAutoConnect; }
                    set { _bAutoConnect = value; }
                }

                public bool AutoReconnect
                {
                    get { return _bAutoReconnect; }
                    set { _bAutoReconnect = value; }
                }

                public bool ConnectRetry
                {
                    get { return _bConnectRetry; }
                    set { _bConnectRetry = value; }
                }

                /// <summary>
                /// Loaded from and saved to the session subkey as two bytes.
                /// </summary>
                public Int16 MaxRetries
                {
                    get { return _iMaxRetries; }
                    set { _iMaxRetries = value; }
                }

                public int RetryInterval
                {
                    get { return _iRetryInterval; }
                    set { _iRetryInterval = value; }
                }

                /// <summary>
                /// Kept in the registry as one raw byte; no mapping of its values is done in this
                /// class.
                /// </summary>
                public byte DefaultModelType
                {
                    get { return _defaultModelType; }
                    set { _defaultModelType = value; }
                }

                public bool CustomTerminal
                {
                    get { return _bCustomTerminal; }
                    set { _bCustomTerminal = value; }
                }

                public string TerminalType
                {
                    get { return _sTerminalType; }
                    set { _sTerminalType = value; }
                }

                public string TerminalModel
                {
                    get { return _sTerminalModel; }
                    set { _sTerminalModel = value; }
                }

                public bool HostCodePage
                {
                    get { return _bHostCodePage; }
                    set { _bHostCodePage = value; }
                }

                public bool UnbindEoj
                {
                    get { return _bUnbindEoj; }
                    set { _bUnbindEoj = value; }
                }

                public bool IgnoreTransparentData
                {
                    get { return _bIgnoreTransparentData; }
                    set { _bIgnoreTransparentData = value; }
                }

                public bool ProcessHorizontalTabs
                {
                    get { return _bProcessHorizontalTabs; }
                    set { _bProcessHorizontalTabs = value; }
                }


                //
                // connection tab
                //

                public string ConnectionName
                {
                    get { return _sConnName; }
                    set { _sConnName = value; }
                }

                public string HostAddress
                {
                    get { return _sHostAddress; }
                    set { _sHostAddress = value; }
                }

                public string LuName
                {
                    get { return _sLuName; }
                    set { _sLuName = value; }
                }

                /// <summary>
                /// Saved as two bytes; on a little-endian machine the default 23 is written as
                /// 0x17, 0x00.
                /// </summary>
                public Int16 TcpPort
                {
                    get { return _tcpPort; }
                    set { _tcpPort = value; }
                }

                public string BackupConnectionName
                {
                    get { return _sBackupConnName; }
                    set { _sBackupConnName = value; }
                }

                public bool EnableTN5250E
                {
                    get { return _bEnableTN5250E; }
                    set { _bEnableTN5250E = value; }
                }

                public int ConnectionTimer
                {
                    get { return this._connectionTimer; }
                    set { this._connectionTimer = value; }
                }

                public bool BypassFirewall
                {
                    get { return _bBypassFirewall; }
                    set { _bBypassFirewall = value; }
                }

                public bool AssociatePrinter
                {
                    get { return _bAssociatePrinter; }
                    set { _bAssociatePrinter = value; }
                }

                public int AssociateSessionIndex
                {
                    get { return this._associateSessionIndex; }
                    set { this._associateSessionIndex = value; }
                }

                //
                // shortcut tab
                //

                public bool CreateDesktopShortcut
                {
                    get { return _bCreateDesktopShortcut; }
                    set { _bCreateDesktopShortcut = value; }
                }

            #endregion properties


            #region constructors and destructors -----------

                /// <summary>
                /// Leaves Remoting null and ClientKeyId at -1, so both must be set through the
                /// properties before loading or saving.
                /// </summary>
                public BzIPrinterSettings()
                {
                }

                /// <summary>
                /// SessionName stays empty, so GetSettings and SaveSettings return false until it
                /// is set.
                /// </summary>
                public BzIPrinterSettings(RemotingClient remoting, int clientKeyId)
                {
                    _remoting = remoting;
                    _clientKeyId = clientKeyId;
                }

                /// <summary>
                /// Gives every value GetSettings and SaveSettings check, so either can be called
                /// right away.
                /// </summary>
                public BzIPrinterSettings(RemotingClient remoting, int clientKeyId, string sessionName)
                {
                    _remoting = remoting;
                    _clientKeyId = clientKeyId;
                    _sSessionName = sessionName;
                }

            #endregion constructors and destructors


            #region public methods -----------

                /// <summary>
                /// Reloads the BlueZone template tree from the XML template file in the executing
                /// assembly's directory. It opens its own root handle and returns nothing, so
                /// callers learn whether it worked by opening the template key again.
                /// </summary>
                public static void InstallTemplate(RemotingClient remoting)
                {
                    int hRegBase = remoting.Reg_OpenRoot(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates);
                    // If the template root has any subkey at all, the root key is deleted first,
                    // so the load does not merge into old entries. An empty root is loaded into as
                    // it is.
                    ArrayList alSubkeys = remoting.Reg_EnumerateSubKeys(hRegBase);

                    // #DFT409202 Clean up registry before restoring.
                    if (alSubkeys.Count > 0)
                    {
                        remoting.Reg_DeleteKey(hRegBase);
                    }
                    // #DFT409202 End

                    string sTemplateFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TemplateFileName);
                    // The file path is built from the directory of the assembly's location and the
                    // template file name resource, so the file has to sit next to the plugin
                    // assembly.
                    XMLConfig.Load(remoting, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates, sTemplateFile);
                }

                //
                // read current settings from the client registry
                //
                public bool GetSettings()
                {
                    // Starts true and is overwritten by the first section's result below. It stays
                    // true only if every section succeeds.
                    bool bRes = true;
                    int hClient = -1;
                    int hRegBase = -1;
                    int hKeyTemplate = -1;

                    // The template is checked before the client key, so a missing template is
                    // installed on first use even by a read. If the printer template key is still
                    // missing after that, the method returns false without changing any field.
                    hRegBase = _remoting.Reg_OpenRoot(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates);
                    // The flag false opens an existing key without creating it.
                    if ((hKeyTemplate = _remoting.Reg_OpenKey(hRegBase, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterTemplate, false)) == -1)
                    {
                        InstallTemplate(_remoting);
                        // The root is opened again after the install, because InstallTemplate may
                        // have deleted the key behind the earlier handle.
                        hRegBase = _remoting.Reg_OpenRoot(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates);

                        // try opening the key once more.
                        if ((hKeyTemplate = _remoting.Reg_OpenKey(hRegBase, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterTemplate, false)) == -1)
                            return false;
                    }

                    // The three conditions are tried in order and stop at the first true one.
                    // Reg_OpenKey is therefore reached only when a client id and a session name
                    // are both present.
                    if (_clientKeyId == -1 ||
                        String.IsNullOrEmpty(_sSessionName) ||
                        (hClient = _remoting.Reg_OpenKey(_clientKeyId, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey + "\\" + _sSessionName, false)) == -1)
                    {
                        return false;
                    }

                    // Each section runs even if an earlier one failed, because &= evaluates its
                    // right side every time. For example, a failed session read still lets the
                    // connection and shortcut values load, but the method returns false.
                    bRes = GetSessionSettings(hClient);
                    bRes &= GetConnectionSettings(hClient);
                    bRes &= GetShortcutSettings(hClient);
                    return bRes;
                }

                //
                // write current settings to the client registry
                //
                public bool SaveSettings()
                {
                    bool bRes = true;
                    int hClient = -1;
                    int hRegBase = -1;
                    int hKeyTemplate = -1;

                    // The same template check as in GetSettings is needed here, because the
                    // template's subkeys are copied into the client key below.
                    hRegBase = _remoting.Reg_OpenRoot(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates);
                    if ((hKeyTemplate = _remoting.Reg_OpenKey(hRegBase, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterTemplate, false)) == -1)
                    {
                        InstallTemplate(_remoting);
                        hRegBase = _remoting.Reg_OpenRoot(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneTemplates);

                        // try opening the key once more.
                        if ((hKeyTemplate = _remoting.Reg_OpenKey(hRegBase, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterTemplate, false)) == -1)
                            return false;
                    }

                    // Unlike GetSettings, this opens the session key with the flag true, the form
                    // used elsewhere to create a key that is missing, so a save can add a new
                    // session.
                    if (_clientKeyId == -1 ||
                        String.IsNullOrEmpty(_sSessionName) ||
                        (hClient = _remoting.Reg_OpenKey(_clientKeyId, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey + "\\" + _sSessionName, true)) == -1)
                    {
                        return false;
                    }

                    // The template's subkeys are copied into the session key before any value is
                    // written. The three Save calls below therefore write after the copy, and the
                    // values left under the names this class manages are this object's field
                    // values.
                    _remoting.Reg_DuplicateSubKeys(hKeyTemplate, hClient, true);

                    // As in GetSettings, &= lets every section run and reports false if any of
                    // them failed.
                    bRes = SaveSessionSettings(hClient);
                    bRes &= SaveConnectionSettings(hClient);
                    bRes &= SaveShortcutSettings(hClient);
                    return bRes;
                }

            #endregion public methods


            #region private methods -----------

                //
                // read current session settings from the client registry
                //
                private bool GetSessionSettings(int pid)
                {
                    // pid is the handle of the session key; the session values live in its session
                    // subkey.
                    int hRegKey = -1;
                    Brimelio.Manager.Common.RegistryValue regValue = null; ;

                    try
                    {
                        // A missing session subkey returns false before any field changes.
                        if ((hRegKey = _remoting.Reg_OpenKey(pid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.SessionSubkey, false)) == -1)
                            return false;

                        // Each value is fetched once, and a non-empty Value string is taken as the
                        // sign that it exists. Only then is Binary decoded, so an absent value
                        // keeps the field's current setting.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AutoConnectValue)).Value))
                            _bAutoConnect = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AutoReconnectValue)).Value))
                            _bAutoReconnect = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectRetryValue)).Value))
                            _bConnectRetry = BitConverter.ToBoolean(regValue.Binary, 0);

                        // Decodes the first two bytes, which is exactly what SaveSessionSettings
                        // writes for an Int16.
                        if (!string.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.MaxRetriesValue)).Value))
                            _iMaxRetries = BitConverter.ToInt16(regValue.Binary, 0);

                        // ToInt32 needs four bytes from index 0. Fewer bytes raise an exception
                        // that the catch below turns into false.
                        if (!string.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.RetryIntervalValue)).Value))
                            _iRetryInterval = BitConverter.ToInt32(regValue.Binary, 0);

                        // Only the first byte is used, matching the one-byte array written on
                        // save.
                        if (!string.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.DefaultModelTypeValue)).Value))
                            _defaultModelType = regValue.Binary[0];

                        // ToBoolean reads one byte: 0 gives false and any other byte gives true,
                        // so a stored 0x01 loads as true.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.CustomTerminalValue)).Value))
                            _bCustomTerminal = BitConverter.ToBoolean(regValue.Binary, 0);

                        // String values are taken from Value directly, with no Binary decoding.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TerminalTypeValue)).Value))
                            _sTerminalType = regValue.Value;

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TerminalModelValue)).Value))
                            _sTerminalModel = regValue.Value;

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.HostCodePageValue)).Value))
                            _bHostCodePage = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.UnbindEojValue)).Value))
                            _bUnbindEoj = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.IgnoreTransparentDataValue)).Value))
                            _bIgnoreTransparentData = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ProcessHorizontalTabsValue)).Value))
                            _bProcessHorizontalTabs = BitConverter.ToBoolean(regValue.Binary, 0);
                    }
                    catch (Exception e)
                    {
                        // Fields read before the exception keep their new values; only the later
                        // ones stay as they were.
                        ConsoleLog.LogError("Failed to retrieve session settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }

                //
                // write current session settings to the client registry
                //
                private bool SaveSessionSettings(int pid)
                {
                    // One RegistryValue is reused for every binary value. Binary is set first, and
                    // its Value string is what is passed to Reg_SetValue with the type REG_BINARY.
                    int hRegKey = -1;
                    Brimelio.Manager.Common.RegistryValue regValue = new Brimelio.Manager.Common.RegistryValue();

                    try
                    {
                        // The flag true lets the session subkey be created when the template copy
                        // did not supply it.
                        if ((hRegKey = _remoting.Reg_OpenKey(pid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.SessionSubkey, true)) == -1)
                            return false;

                        // GetBytes on a bool gives one byte, 1 for true and 0 for false, and
                        // ToBoolean reads that back on load.
                        regValue.Binary = BitConverter.GetBytes(_bAutoConnect);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AutoConnectValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bAutoReconnect);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AutoReconnectValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bConnectRetry);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectRetryValue, regValue.Value);

                        // An Int16 gives two bytes; on a little-endian machine the default 3
                        // becomes 0x03, 0x00.
                        regValue.Binary = BitConverter.GetBytes(_iMaxRetries);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.MaxRetriesValue, regValue.Value);

                        // An int gives four bytes; on a little-endian machine the default 15
                        // becomes 0x0F, 0x00, 0x00, 0x00.
                        regValue.Binary = BitConverter.GetBytes(_iRetryInterval);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.RetryIntervalValue, regValue.Value);

                        // The byte is wrapped in a one-element array by hand, because
                        // BitConverter.GetBytes has no overload for a single byte.
                        regValue.Binary = new byte[1] { _defaultModelType };
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.DefaultModelTypeValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bCustomTerminal);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.CustomTerminalValue, regValue.Value);
                        // These two strings go out as REG_SZ, so GetSessionSettings takes them
                        // from Value instead of decoding Binary.
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TerminalTypeValue, _sTerminalType);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TerminalModelValue, _sTerminalModel);

                        regValue.Binary = BitConverter.GetBytes(_bHostCodePage);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.HostCodePageValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bUnbindEoj);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.UnbindEojValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bIgnoreTransparentData);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.IgnoreTransparentDataValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bProcessHorizontalTabs);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ProcessHorizontalTabsValue, regValue.Value);
                    }
                    catch (Exception e)
                    {
                        // Values written before the exception stay in the registry; the method
                        // only logs the error and returns false.
                        ConsoleLog.LogError("Failed to save session settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }

                //
                // read current connection settings from the client registry
                //
                private bool GetConnectionSettings(int pid)
                {
                    // Follows the same read pattern as GetSessionSettings, under the connection
                    // subkey of the session key.
                    int hRegKey = -1;
                    Brimelio.Manager.Common.RegistryValue regValue = null; ;

                    try
                    {
                        // A missing connection subkey returns false before any field changes.
                        if ((hRegKey = _remoting.Reg_OpenKey(pid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionSubkey, false)) == -1)
                            return false;

                        // An empty stored string cannot be told apart from a missing value, so it
                        // leaves the field unchanged instead of clearing it.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionNameValue)).Value))
                            _sConnName = regValue.Value;

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.HostAddressValue)).Value))
                            _sHostAddress = regValue.Value;

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.LuNameValue)).Value))
                            _sLuName = regValue.Value;

                        // The port comes from two bytes; 0x17, 0x00 on a little-endian machine
                        // loads back as 23.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TcpPortValue)).Value))
                            _tcpPort = BitConverter.ToInt16(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BackupConnectionNameValue)).Value))
                            _sBackupConnName = regValue.Value;

                        // Only a non-empty value can replace the default true.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.EnableTN5250EValue)).Value))
                            _bEnableTN5250E = BitConverter.ToBoolean(regValue.Binary, 0);

                        // Four bytes, matching the Int32 written by SaveConnectionSettings.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionTimerValue)).Value))
                            _connectionTimer = BitConverter.ToInt32(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BypassFirewallValue)).Value))
                            _bBypassFirewall = BitConverter.ToBoolean(regValue.Binary, 0);

                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AssociatePrinterValue)).Value))
                            _bAssociatePrinter = BitConverter.ToBoolean(regValue.Binary, 0);

                        // The association index is decoded as an Int32 from four bytes.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(hRegKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AssociateSessionValue)).Value))
                            _associateSessionIndex = BitConverter.ToInt32(regValue.Binary, 0);
                    }
                    catch (Exception e)
                    {
                        // Connection fields read before the failure keep their new values.
                        ConsoleLog.LogError("Failed to retrieve connection settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }

                //
                // write current connection settings to the client registry
                //
                private bool SaveConnectionSettings(int pid)
                {
                    int hRegKey = -1;

                    // Strings are written as REG_SZ; the port, flags, timer and index go through
                    // RegistryValue as REG_BINARY.
                    Brimelio.Manager.Common.RegistryValue regValue = new Brimelio.Manager.Common.RegistryValue();

                    try
                    {
                        // Opened with the flag true so the connection subkey can be created if
                        // missing.
                        if ((hRegKey = _remoting.Reg_OpenKey(pid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionSubkey, true)) == -1)
                            return false;

                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionNameValue, _sConnName);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.HostAddressValue, _sHostAddress);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.LuNameValue, _sLuName);

                        // The port is written as two bytes because the field is an Int16.
                        regValue.Binary = BitConverter.GetBytes(_tcpPort);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.TcpPortValue, regValue.Value);

                        // Written as a string even while it still holds the default None.
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_SZ, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BackupConnectionNameValue, _sBackupConnName);

                        regValue.Binary = BitConverter.GetBytes(_bEnableTN5250E);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.EnableTN5250EValue, regValue.Value);

                        // Written as four bytes, because the field is an int.
                        regValue.Binary = BitConverter.GetBytes(this._connectionTimer);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionTimerValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bBypassFirewall);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BypassFirewallValue, regValue.Value);

                        regValue.Binary = BitConverter.GetBytes(_bAssociatePrinter);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AssociatePrinterValue, regValue.Value);

                        // Written as four bytes, because the field is an int.
                        regValue.Binary = BitConverter.GetBytes(this._associateSessionIndex);
                        _remoting.Reg_SetValue(hRegKey, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.AssociateSessionValue, regValue.Value);
                    }
                    catch (Exception e)
                    {
                        ConsoleLog.LogError("Failed to save connection settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }


                //
                // read current shortcut settings from the client registry
                //
                private bool GetShortcutSettings(int pid)
                {
                    // Shortcut values sit directly on the session key rather than in a subkey, so
                    // pid is used as it is.
                    Brimelio.Manager.Common.RegistryValue regValue = null; ;

                    try
                    {
                        // Rejects an unopened handle. GetSettings already returns before this call
                        // when the session key could not be opened.
                        if (pid == -1)
                            return false;

                        // As with the other flags, only a non-empty value can replace the default
                        // true.
                        if (!String.IsNullOrEmpty((regValue = _remoting.Reg_GetValue(pid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.CreateDesktopShortcutValue)).Value))
                            _bCreateDesktopShortcut = BitConverter.ToBoolean(regValue.Binary, 0);
                    }
                    catch (Exception e)
                    {
                        ConsoleLog.LogError("Failed to retrieve shortcut settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }

                //
                // write current shortcut settings to the client registry
                //
                private bool SaveShortcutSettings(int pid)
                {
                    // A fresh RegistryValue carries the one-byte encoding of the flag.
                    Brimelio.Manager.Common.RegistryValue regValue = new Brimelio.Manager.Common.RegistryValue();

                    try
                    {
                        // Rejects an unopened handle before anything is written.
                        if (pid == -1)
                            return false;

                        // One byte, 1 for true and 0 for false, written straight onto the session
                        // key.
                        regValue.Binary = BitConverter.GetBytes(_bCreateDesktopShortcut);
                        _remoting.Reg_SetValue(pid, (int)SystemConstants.REG_BINARY, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.CreateDesktopShortcutValue, regValue.Value);
                    }
                    catch (Exception e)
                    {
                        ConsoleLog.LogError("Failed to save shortcut settings. (" + e.Message + ")");
                        return false;
                    }

                    return true;
                }

            #endregion private methods
    }
}
