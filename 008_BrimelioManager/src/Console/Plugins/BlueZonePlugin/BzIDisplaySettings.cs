/*
 * Holds one terminal session's settings as fields with defaults, and moves them to and from a
 * remote registry through a RemotingClient. GetSettings and SaveSettings first make sure a
 * template key exists under the templates root, installing it from an XML file beside the
 * executing assembly when it is missing. They then open the session's own key, found under the
 * client key by the session name. Settings fall into three groups: a session subkey, a connection
 * subkey, and one value stored directly on the session key. On load, a setting keeps its field
 * default whenever its stored text is empty. Remoting, ClientKeyId and SessionName must be set,
 * through a constructor or the properties, before either call.
 */
#region Using Directives

using System;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;

#endregion

namespace Brimelio.Manager.Console.Plugins.BlueZonePlugin {
	public class BzIDisplaySettings {		
		/// <summary>
		/// Every registry call goes through this client. It stays null after the parameterless
		/// constructor, and GetSettings or SaveSettings would then throw at their first, unguarded
		/// call on it.
		/// </summary>
		private RemotingClient _remoting;
		/// <summary>
		/// -1 marks an unset client key; GetSettings and SaveSettings return false without touching
		/// the session while it is -1.
		/// </summary>
		private int _clientKeyId = -1;
		/// <summary>
		/// An empty or null session name makes GetSettings and SaveSettings return false, because
		/// it forms the last segment of the session key path.
		/// </summary>
		private string _sSessionName = "";

		// Session settings
		private bool _bAutoConnect = true;
		private bool _bAutoReconnect;
		/// <summary>
		/// Stored as four bytes through BitConverter, so it must stay an int for the read side's
		/// ToInt32 to match.
		/// </summary>
		private int _iReconnectWait = 2;
		private bool _bPromptDisconnect;
		private bool _bAutoClose;
		private bool _bConnectRetry;
		/// <summary>
		/// A short, so it is written and read as exactly two bytes.
		/// </summary>
		private short _iMaxRetries = 3;
		private int _iRetryInterval = 10;
		/// <summary>
		/// Kept as a single raw byte in the registry rather than going through BitConverter.
		/// </summary>
		private byte _defaultModelType = 3;
		private bool _bCustomTerminal;
		private string _sTerminalType = "";
		private string _sTerminalModel = "";
		/// <summary>
		/// Like the default model type, this is written and read as a one-byte array.
		/// </summary>
		private byte _typeAhead = 1;
		private bool _bSmartUpdates = true;
		private bool _bRetrieveHelpText;

		// Connection Settings
		private string _sConnName = "";
		private string _sHostAddress = "";
		private string _sLuName = "";
		/// <summary>
		/// Stored as a two-byte short, which limits the values it can hold to the short range.
		/// </summary>
		private short _tcpPort = 23;
		/// <summary>
		/// Stays "None" unless the registry holds a non-empty name for it.
		/// </summary>
		private string _sBackupConnName = "None";
		private bool _bEnableTN5250E = true;
		/// <summary>
		/// Written as four bytes and read back with ToInt32.
		/// </summary>
		private int _connectionTimer = 15;
		private bool _bBypassFirewall;

		// Shortcut settings
		private bool _bCreateDesktopShortcut = true;

		/// <summary>
		/// Leaves the remoting client null and the client key at -1, so both must be assigned
		/// before loading or saving.
		/// </summary>
		public BzIDisplaySettings () {}

		/// <summary>
		/// Chains to the parameterless constructor so every field initializer still runs; the
		/// session name stays empty until set.
		/// </summary>
		public BzIDisplaySettings (RemotingClient remoting, int clientKeyId) : this() {
			_remoting = remoting;
			_clientKeyId = clientKeyId;
		}

		public BzIDisplaySettings (RemotingClient remoting, int clientKeyId, string sessionName) : this(remoting, clientKeyId) {
			_sSessionName = sessionName;
		}

		public RemotingClient Remoting {
			get { return _remoting; }
			set { _remoting = value; }
		}

		public int ClientKeyId {
			get { return _clientKeyId; }
			set { _clientKeyId = value; }
		}

		public string SessionName {
			get { return _sSessionName; }
			set { _sSessionName = value; }
		}

		// Session settings
		public bool AutoConnect {
			get { return _bAutoConnect; }
			set { _bAutoConnect = value; }
		}

		public bool AutoReconnect {
			get { return _bAutoReconnect; }
			set { _bAutoReconnect = value; }
		}

		public int ReconnectWait {
			get { return _iReconnectWait; }
			set { _iReconnectWait = value; }
		}

		public bool PromptDisconnect {
			get { return _bPromptDisconnect; }
			set { _bPromptDisconnect = value; }
		}

		public bool AutoClose {
			get { return _bAutoClose; }
			set { _bAutoClose = value; }
		}

		public bool ConnectRetry {
			get { return _bConnectRetry; }
			set { _bConnectRetry = value; }
		}

		public short MaxRetries {
			get { return _iMaxRetries; }
			set { _iMaxRetries = value; }
		}

		public int RetryInterval {
			get { return _iRetryInterval; }
			set { _iRetryInterval = value; }
		}

		public byte DefaultModelType {
			get { return _defaultModelType; }
			set { _defaultModelType = value; }
		}

		public bool CustomTerminal {
			get { return _bCustomTerminal; }
			set { _bCustomTerminal = value; }
		}

		public string TerminalType {
			get { return _sTerminalType; }
			set { _sTerminalType = value; }
		}

		public string TerminalModel {
			get { return _sTerminalModel; }
			set { _sTerminalModel = value; }
		}

		public byte TypeAhead {
			get { return _typeAhead; }
			set { _typeAhead = value; }
		}

		public bool SmartUpdates {
			get { return _bSmartUpdates; }
			set { _bSmartUpdates = value; }
		}

		public bool RetrieveHelpText {
			get { return _bRetrieveHelpText; }
			set { _bRetrieveHelpText = value; }
		}

		// Connection Settings
		public string ConnectionName {
			get { return _sConnName; }
			set { _sConnName = value; }
		}

		public string HostAddress {
			get { return _sHostAddress; }
			set { _sHostAddress = value; }
		}

		public string LuName {
			get { return _sLuName; }
			set { _sLuName = value; }
		}

		public short TcpPort {
			get { return _tcpPort; }
			set { _tcpPort = value; }
		}		
		
		public string BackupConnectionName {
			get { return _sBackupConnName; }
			set { _sBackupConnName = value; }
		}

		public bool EnableTN5250E {
			get { return _bEnableTN5250E; }
			set { _bEnableTN5250E = value; }
		}

		public int ConnectionTimer {
			get { return _connectionTimer; }
			set { _connectionTimer = value; }
		}

		public bool BypassFirewall {
			get { return _bBypassFirewall; }
			set { _bBypassFirewall = value; }
		}

		// Shortcut Settings
		public bool CreateDesktopShortcut {
			get { return _bCreateDesktopShortcut; }
			set { _bCreateDesktopShortcut = value; }
		}

		/// <summary>
		/// Opens the templates root. When it already lists at least one subkey, the root id is
		/// passed to Reg_DeleteKey before the XML template is loaded under that root name; an empty
		/// root goes straight to the load.
		/// </summary>
		public static void InstallTemplate (RemotingClient remoting) {
			int outerKeyId = remoting.Reg_OpenRoot(Properties.Resources.BlueZoneTemplates);
			if (0 < remoting.Reg_EnumerateSubKeys(outerKeyId).Count) {
				remoting.Reg_DeleteKey(outerKeyId);
			}

			// The template path is the directory of the executing assembly joined with the
			// template file name, so the file has to sit beside this plugin's assembly.
			XMLConfig.Load(remoting, Properties.Resources.BlueZoneTemplates, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), Properties.Resources.TemplateFileName));
		}

		public bool GetSettings () {
			bool bSucceeded = true;
			int subKeyId = -1;
			int outerKeyId = -1;

			outerKeyId = _remoting.Reg_OpenRoot(Properties.Resources.BlueZoneTemplates);
			// Reg_OpenKey returns -1 when the key cannot be opened; the false flag opens only an
			// existing key.
			if (-1 == (subKeyId = _remoting.Reg_OpenKey(outerKeyId, Properties.Resources.iSeriesDisplayTemplate, false))) {
				// The template is installed and the open retried exactly once; if the second
				// attempt also yields -1, loading gives up with false.
				InstallTemplate(_remoting);

				outerKeyId = _remoting.Reg_OpenRoot(Properties.Resources.BlueZoneTemplates);
				if (-1 == (subKeyId = _remoting.Reg_OpenKey(outerKeyId, Properties.Resources.iSeriesDisplayTemplate, false))) {
					return false;
				}
			}

			// The checks short-circuit left to right, so no key is opened with a -1 parent or an
			// empty name. For a session named "Main" the path is BlueZoneKey + "\Main", opened
			// under the client key.
			if (-1 == _clientKeyId || string.IsNullOrEmpty(_sSessionName) || -1 == (subKeyId = _remoting.Reg_OpenKey(_clientKeyId, Properties.Resources.BlueZoneKey + "\\" + _sSessionName, false)))
				return false;

			// The session group runs first. On a bool, &= does not short-circuit, so all three
			// groups are read even after one fails, and the result is true only when every group
			// succeeds. Fields read by a successful group stay updated even when the overall
			// result is false.
			bSucceeded = GetSessionSettings(subKeyId) ; // session settings
			bSucceeded &= GetConnectionSettings(subKeyId); // connection settings
			bSucceeded &= GetShortcutSettings(subKeyId); // shortcut settings

			return bSucceeded;
		}

		public bool SaveSettings () {
			bool bSucceeded = true;
			int subkeyId = -1;
			int outerKeyId = -1;
			int templateKeyId = -1;

			// Does the same template check and single install retry as GetSettings, because
			// SaveSettings needs the template key's id below.
			outerKeyId = _remoting.Reg_OpenRoot(Properties.Resources.BlueZoneTemplates);
			if (-1 == (templateKeyId = _remoting.Reg_OpenKey(outerKeyId, Properties.Resources.iSeriesDisplayTemplate, false))) {
				InstallTemplate(_remoting);

				outerKeyId = _remoting.Reg_OpenRoot(Properties.Resources.BlueZoneTemplates);
				if (-1 == (templateKeyId = _remoting.Reg_OpenKey(outerKeyId, Properties.Resources.iSeriesDisplayTemplate, false))) {
					return false;
				}
			}

			// Unlike GetSettings, this passes true, so the session key is opened even when it does
			// not yet exist.
			if (-1 == _clientKeyId || string.IsNullOrEmpty(_sSessionName) || -1 == (subkeyId = _remoting.Reg_OpenKey(_clientKeyId, Properties.Resources.BlueZoneKey + "\\" + _sSessionName, true)))
				return false;

			// Passes the template key and the session key to Reg_DuplicateSubKeys before any value
			// is written. The group writes that follow therefore land after whatever that call
			// puts in place.
			_remoting.Reg_DuplicateSubKeys(templateKeyId, subkeyId, true);

			// As in GetSettings, &= runs every group; a false result can still leave the groups
			// that succeeded written.
			bSucceeded = SaveSessionSettings(subkeyId) ; // session
			bSucceeded &= SaveConnectionSettings(subkeyId); // connection
			bSucceeded &= SaveShortcutSettings(subkeyId); // shortcut

			return bSucceeded;
		}

		//--------------------------- PRIVATE METHODS -------------------------------

		private bool GetSessionSettings (int pid) {
			// Opens the session subkey, then reads each value in turn. A setting is decoded only
			// when its Value text is non-empty, so absent settings keep the field defaults.
			int keyId = -1;
			RegistryValue regValue = null;

			try {
				// A missing session subkey returns false and leaves every session field at its
				// current value.
				if (-1 == (keyId = _remoting.Reg_OpenKey(pid, Properties.Resources.SessionSubkey, false)))
					return false;

				// AutoConnect
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.AutoConnectValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					// BitConverter.ToBoolean looks only at byte 0: any nonzero byte gives true,
					// and zero gives false.
					_bAutoConnect = BitConverter.ToBoolean(regValue.Binary, 0);
				}

				// AutoReconnect
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.AutoReconnectValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					_bAutoReconnect = BitConverter.ToBoolean(regValue.Binary, 0);
				}

				// ReconnectWait
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.ReconnectWaitValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// ToInt32 needs four bytes from index 0. A shorter array throws, which lands
					// in the catch below; fields read before that point keep their new values.
					_iReconnectWait = BitConverter.ToInt32(regValue.Binary, 0);
				}

				// Prompt disconnect
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.PromptDisconnectValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bPromptDisconnect = BitConverter.ToBoolean(regValue.Binary, 0);
				}
				
				// AutoClose
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.AutoCloseValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bAutoClose = BitConverter.ToBoolean(regValue.Binary, 0);
				}
				
				// Connect Retry
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.ConnectRetryValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bConnectRetry = BitConverter.ToBoolean(regValue.Binary, 0);
				}
				
				// Max Retries
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.MaxRetriesValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// Reads two bytes, which matches the two bytes the save side writes for the
					// short.
					_iMaxRetries = BitConverter.ToInt16(regValue.Binary, 0);
				}
				
				// Retry Interval
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.RetryIntervalValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_iRetryInterval = BitConverter.ToInt32(regValue.Binary, 0);
				}
				
				// Default Model Type
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.DefaultModelTypeValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					// Only the first byte is used, matching the one-byte array written on save.
					_defaultModelType = regValue.Binary[0];
				}
				
				// Custom Terminal
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.CustomTerminalValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					_bCustomTerminal = BitConverter.ToBoolean(regValue.Binary, 0);
				}

				// Terminal Type
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.TerminalTypeValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// String settings are taken straight from the Value text, with no binary
					// decoding.
					_sTerminalType = regValue.Value;
				}

				// Terminal Model
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.TerminalModelValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_sTerminalModel = regValue.Value;
				}

				// Type Ahead
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.TypeAheadValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					_typeAhead = regValue.Binary[0];
				}
				
				// Smart Updates
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.SmartUpdatesValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bSmartUpdates = BitConverter.ToBoolean(regValue.Binary, 0);
				}

				// Retrieve Help Text
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.RetrieveHelpTextValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bRetrieveHelpText = BitConverter.ToBoolean(regValue.Binary, 0);
				}
			}
			catch (Exception x) {
				// Every failure inside the try is logged with its message and reported as false
				// rather than thrown to the caller.
				ConsoleLog.LogError("Failed to retrieve session settings. (" + x.Message + ")");
				return false;
			}

			return true;
		}
		
		private bool SaveSessionSettings (int pid) {
			int keyId = -1;
			// One RegistryValue is reused for every value. Assigning Binary and then passing Value
			// sends the encoded text, so each write must follow its own Binary assignment.
			RegistryValue regValue = new RegistryValue();

			try {
				// Passing true opens the session subkey even when it does not yet exist.
				if (-1 == (keyId = _remoting.Reg_OpenKey(pid, Properties.Resources.SessionSubkey, true)))
					return false;

				// AutoConnect
				regValue.Binary = BitConverter.GetBytes(_bAutoConnect);
				// Values encoded through Binary are written with type code 3. The two plain
				// strings below use code 1, the same split that GetSessionSettings decodes: Binary
				// for code 3, raw Value for strings.
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.AutoConnectValue, regValue.Value);

				// AutoReconnect
				regValue.Binary = BitConverter.GetBytes(_bAutoReconnect);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.AutoReconnectValue, regValue.Value);

				// ReconnectWait
				regValue.Binary = BitConverter.GetBytes(_iReconnectWait);
				// GetBytes on an int yields four bytes in the machine's byte order, the same order
				// ToInt32 uses when reading them back.
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.ReconnectWaitValue, regValue.Value);

				// Prompt disconnect
				regValue.Binary = BitConverter.GetBytes(_bPromptDisconnect);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.PromptDisconnectValue, regValue.Value);
				
				// AutoClose
				regValue.Binary = BitConverter.GetBytes(_bAutoClose);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.AutoCloseValue, regValue.Value);

				// Connect Retry
				regValue.Binary = BitConverter.GetBytes(_bConnectRetry);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.ConnectRetryValue, regValue.Value);

				// Max Retries
				regValue.Binary = BitConverter.GetBytes(_iMaxRetries);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.MaxRetriesValue, regValue.Value);
				
				// Retry Interval
				regValue.Binary = BitConverter.GetBytes(_iRetryInterval);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.RetryIntervalValue, regValue.Value);
				
				// Default Model Type
				regValue.Binary = new byte[] {(byte) _defaultModelType};
				// The byte is wrapped in a one-element array, so exactly one byte is stored.
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.DefaultModelTypeValue, regValue.Value);
				
				// Custom Terminal
				regValue.Binary = BitConverter.GetBytes(_bCustomTerminal);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.CustomTerminalValue, regValue.Value);
				
				// Terminal Type
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.TerminalTypeValue, _sTerminalType);
				
				// Terminal Model
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.TerminalModelValue, _sTerminalModel);

				// Type Ahead
				regValue.Binary = new byte[] {(byte) _typeAhead};
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.TypeAheadValue, regValue.Value);
				
				// Smart Updates
				regValue.Binary = BitConverter.GetBytes(_bSmartUpdates);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.SmartUpdatesValue , regValue.Value);

				// Retrieve Help Text
				regValue.Binary = BitConverter.GetBytes(_bRetrieveHelpText);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.RetrieveHelpTextValue , regValue.Value);
			}
			catch (Exception x) {
				// An exception stops the sequence at the failing value; values written before it
				// remain in the registry.
				ConsoleLog.LogError("Failed to save session settings. (" + x.Message + ")");
				return false;
			}

			return true;
		} 

		private bool GetConnectionSettings (int pid) {
			// Mirrors GetSessionSettings against the connection subkey: strings are read as text,
			// and numbers and flags are decoded from Binary.
			int keyId = -1;
			RegistryValue regValue = null;

			try	{
				// A missing connection subkey returns false, and the connection fields keep their
				// defaults.
				if (-1 == (keyId = _remoting.Reg_OpenKey(pid, Properties.Resources.ConnectionSubkey, false)))
					return false;

				// Connection Name
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.ConnectionNameValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_sConnName = regValue.Value;
				}

				// Host Address
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.HostAddressValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_sHostAddress = regValue.Value;
				}

				// LU Name
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.LuNameValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_sLuName = regValue.Value;
				}

				// TCP Port
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.TcpPortValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// The port is decoded from two bytes, so a value stored with more bytes is
					// read from its first two only.
					_tcpPort = BitConverter.ToInt16(regValue.Binary, 0);
				}

				// Backup Connection Name
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.BackupConnectionNameValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_sBackupConnName = regValue.Value;
				}

				// Enable TN5250E
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.EnableTN5250EValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// Decoded from byte 0 like every other flag; this one defaults to true when no
					// value is stored.
					_bEnableTN5250E = BitConverter.ToBoolean(regValue.Binary, 0);
				}

				// Connection Timer
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.ConnectionTimerValue);
				if (!string.IsNullOrEmpty(regValue.Value)) {
					// Needs four stored bytes, as written by SaveConnectionSettings.
					_connectionTimer = BitConverter.ToInt32(regValue.Binary, 0);
				}

				// Bypass Firewall
				regValue = _remoting.Reg_GetValue(keyId, Properties.Resources.BypassFirewallValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					_bBypassFirewall = BitConverter.ToBoolean(regValue.Binary, 0);
				}
			}
			catch (Exception x) {
				ConsoleLog.LogError("Failed to retrieve connection settings. (" + x.Message + ")");
				return false;
			}

			return true;
		}

		private bool SaveConnectionSettings (int pid) {
			// Writes the connection group under a connection subkey, opened with create set to
			// true.
			int keyId = -1;
			RegistryValue regValue = new RegistryValue();

			try {
				if (-1 == (keyId = _remoting.Reg_OpenKey(pid, Properties.Resources.ConnectionSubkey, true)))
					return false;

				// Connection Name
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.ConnectionNameValue, _sConnName);

				// Host Address
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.HostAddressValue, _sHostAddress);

				// LU Name
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.LuNameValue, _sLuName);

				// TCP Port
				regValue.Binary = BitConverter.GetBytes(_tcpPort);
				// The short port goes out as two bytes with type code 3; the names around it are
				// written as text with code 1.
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.TcpPortValue, regValue.Value);

				// Backup Connection Name
				_remoting.Reg_SetValue(keyId, 1, Properties.Resources.BackupConnectionNameValue, _sBackupConnName);

				// Enable TN5250E
				regValue.Binary = BitConverter.GetBytes(_bEnableTN5250E);
				// Byte order and length follow BitConverter, and GetConnectionSettings reads the
				// value back the same way.
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.EnableTN5250EValue, regValue.Value);	
			
				// Connection Timer
				regValue.Binary = BitConverter.GetBytes(_connectionTimer);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.ConnectionTimerValue, regValue.Value);

				// Bypass Firewall
				regValue.Binary = BitConverter.GetBytes(_bBypassFirewall);
				_remoting.Reg_SetValue(keyId, 3, Properties.Resources.BypassFirewallValue, regValue.Value);
			}
			catch (Exception x) {
				ConsoleLog.LogError("Failed to save connection settings. (" + x.Message + ")");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The shortcut flag lives directly on the session key rather than in a subkey, so pid
		/// itself is read, with no further key opened.
		/// </summary>
		private bool GetShortcutSettings (int pid) {
			RegistryValue regValue = null;

			try	{
				// Guards a -1 key id, returning false instead of reading from it.
				if (-1 == pid)
					return false;

				// Create Desktop Shortcut
				regValue = _remoting.Reg_GetValue(pid, Properties.Resources.CreateDesktopShortcutValue);
				if(!string.IsNullOrEmpty(regValue.Value)) {
					// Decoded from byte 0; the default of true stays when nothing is stored.
					_bCreateDesktopShortcut = BitConverter.ToBoolean(regValue.Binary, 0);
				}
			}
			catch (Exception x) {
				ConsoleLog.LogError("Failed to retrieve shortcut settings. (" + x.Message + ")");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes the shortcut flag directly on the session key, using the same -1 guard and the
		/// same encoding as the read side.
		/// </summary>
		private bool SaveShortcutSettings (int pid) {
			RegistryValue regValue = new RegistryValue();

			try {
				if (-1 == pid)
					return false;

				// Create Desktop Shortcut
				regValue.Binary = BitConverter.GetBytes(_bCreateDesktopShortcut);
				// Type code 3 with the one-byte Boolean encoding, which GetShortcutSettings
				// decodes with ToBoolean.
				_remoting.Reg_SetValue(pid, 3, Properties.Resources.CreateDesktopShortcutValue, regValue.Value);
			}
			catch (Exception x) {
				ConsoleLog.LogError("Failed to save shortcut settings. (" + x.Message + ")");
				return false;
			}
			return true;
		}
	}
}
