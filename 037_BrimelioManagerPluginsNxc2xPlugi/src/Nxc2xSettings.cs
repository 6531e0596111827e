/*
 * Holds one 2X connection's settings in memory and moves them to and from a connection key in the
 * remote registry. The constructors bind a remoting client, a client root key id and optionally a
 * connection name. GetSettings reads four groups of values (connection, credentials, application,
 * options) from an existing key. SaveSettings creates the key if needed and writes the same groups
 * as string values. Every write passes RegistryValueKind.String, including the port and the flags.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Nxc2xPlugin.Properties;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Nxc2xPlugin
{
    /// <summary>
    /// Stored as the enum member name (for example "remote"), not as a number.
    /// </summary>
    public enum SoundOption { off, local, remote };

    public enum SoundQualityOption { normal, good, verygood };

    public class Nxc2xSettings
    {
        #region Private Properties

        RemotingClient _remoting;
        bool _bValid = false;
        /// <summary>
        /// Values of zero or less mean no client root; GetSettings and SaveSettings then return
        /// false without touching the registry.
        /// </summary>
        int _clientKeyId = -1;
        bool _bNewConnection = true;
        /// <summary>
        /// Names the subkey under the connections key, and is also written into several values as
        /// the connection name and in command-line arguments.
        /// </summary>
        string _sConnection = "";
        string _sServer = "";
        /// <summary>
        /// Used when the stored port is missing or not positive.
        /// </summary>
        int _iPort = 80;
        string _sUsername = "";
        string _sPassword = "";
        string _sDomain = "";
        string _sAppName = "";
        string _sWorkingDir = "";
        bool _bHideTaskbar = false;
        bool _bAutoLogin = false;
        /// <summary>
        /// Enum.GetName gives the default strings "remote" and "verygood".
        /// </summary>
        string _sSound = System.Enum.GetName(typeof(SoundOption), SoundOption.remote);
        string _sSoundQuality = System.Enum.GetName(typeof(SoundQualityOption), SoundQualityOption.verygood);
        bool _bSerial = false;
        bool _bUSB = false;
        bool _bPrinters = false;

        #endregion

        #region Public Accessors

        public RemotingClient Remoting
        {
            get { return _remoting; }
            set { _remoting = value; }
        }

        public int ClientKeyId
        {
            get { return _clientKeyId; }
            set { _clientKeyId = value; }
        }

        public bool Valid { get { return _bValid; } }

        public bool NewConnection { get { return _bNewConnection; } set { _bNewConnection = value; } }

        public string Connection
        {
            get { return _sConnection; }
            set { _sConnection = value; }
        }

        public string Server
        {
            get { return _sServer; }
            set { _sServer = value; }
        }

        public int Port
        {
            get { return _iPort; }
            set { _iPort = value; }
        }
       
        public string Username
        {
            get { return _sUsername; }
            set { _sUsername = value; }
        }

        public string Password
        {
            get { return _sPassword; }
            set { _sPassword = value; }
        }

        public string Domain
        {
            get { return _sDomain; }
            set { _sDomain = value; }
        }

        public string ApplicationName
        {
            get { return _sAppName; }
            set { _sAppName = value; }
        }

        public string WorkingDir
        {
            get { return _sWorkingDir; }
            set { _sWorkingDir = value; }
        }

        public bool HideTaskbar
        {
            get { return _bHideTaskbar; }
            set { _bHideTaskbar = value; }
        }

        public bool AutoLogin
        {
            get { return _bAutoLogin; }
            set { _bAutoLogin = value; }
        }

        public string Sound
        {
            get { return _sSound; }
            set { _sSound = value; }
        }

        public string SoundQuality
        {
            get { return _sSoundQuality; }
            set { _sSoundQuality = value; }
        }

        public bool ConnectSerial
        {
            get { return _bSerial; }
            set { _bSerial = value; }
        }

        public bool ConnectUSB
        {
            get { return _bUSB; }
            set { _bUSB = value; }
        }

        public bool ConnectPrinters
        {
            get { return _bPrinters; }
            set { _bPrinters = value; }
        }

        #endregion

        #region Constructors

        public Nxc2xSettings() : base() { }

        /// <summary>
        /// Binds the registry access; the connection name stays empty until it is set through the
        /// third constructor or the Connection property.
        /// </summary>
        public Nxc2xSettings(RemotingClient remoting, int clientKeyId)
            : this()
        {
            _remoting = remoting;
            _clientKeyId = clientKeyId;
        }

        public Nxc2xSettings(RemotingClient remoting, int clientKeyId, string connName)
            : this(remoting, clientKeyId)
        {
            _sConnection = connName;
        }

        #endregion

        #region Public Accessor Methods

        /// <summary>
        /// Needs a positive client key id and a non-empty connection name, and reads only an
        /// existing key. The path is joined with a backslash here, but with Path.Combine in
        /// SaveSettings.
        /// </summary>
        public bool GetSettings()
        {
            int iConnKeyId = -1;

            if ((0 < _clientKeyId) && (!_sConnection.IsEmpty()))
                if (0 < (iConnKeyId = _remoting.Reg_OpenKey(
                    _clientKeyId,
                    Resources.TWOX_CONNECTIONS_KEY + '\\' + _sConnection,
                    false)))
                    return (GetConnSettings(iConnKeyId)
                        & GetCredSettings(iConnKeyId)
                        & GetApplicationSettings(iConnKeyId)
                        & GetOptionSettings(iConnKeyId));
            return false;
        }

        /// <summary>
        /// Only the client key id is checked. With an empty Connection, Path.Combine returns the
        /// connections key path unchanged, so the values land on that key itself.
        /// </summary>
        public bool SaveSettings()
        {
            int iConnKeyId = -1;

            if (0 < _clientKeyId)
                if (0 < (iConnKeyId = _remoting.Reg_CreateKey(
                    _clientKeyId,
                    Path.Combine(Resources.TWOX_CONNECTIONS_KEY, _sConnection))))
                    return (SaveConnSettings(iConnKeyId)
                        & SaveCredSettings(iConnKeyId)
                        & SaveApplicationSettings(iConnKeyId)
                        & SaveOptionSettings(iConnKeyId));
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Overwrites the server and port fields from the stored values.
        /// </summary>
        private bool GetConnSettings(int pid)
        {
            int iTmp = 80;

            _sServer = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_SERVER_NAME).String;
            // A non-positive DWord falls back to 80, so a stored 0 gives port 80, while a stored
            // 3389 is kept.
            if (0 < (iTmp = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_SERVER_PORT).DWord))
                _iPort = iTmp;
            else
                _iPort = 80;
            return true;
        }

        /// <summary>
        /// Writes the connection's identity and the launch commands. The start arguments are the
        /// bare connection name; the properties and delete commands share the edit executable but
        /// differ by flag.
        /// </summary>
        private bool SaveConnSettings(int pid)
        {
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_CONNNAME,
                _sConnection);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_SERVER_NAME,
                _sServer);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_SERVER_PORT,
                _iPort.ToString());
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_START_EXE,
                Resources.TWOX_START_EXE_PATH);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_START_ARGS,
                _sConnection);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_PROP_EXE,
                Resources.TWOX_EDIT_EXE_PATH);
            // For a connection named Office this gives -e 'Office', and the delete value below
            // gives -d 'Office'.
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_PROP_ARGS,
                string.Format("-e '{0}'", _sConnection));
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_DELETE_EXE,
                Resources.TWOX_EDIT_EXE_PATH);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_DELETE_ARGS,
                string.Format("-d '{0}'", _sConnection));
            return true;
        }

        /// <summary>
        /// The stored password is passed through NxcCrypto.Decrypt as read, including when it is
        /// empty.
        /// </summary>
        private bool GetCredSettings(int pid)
        {
            _sUsername = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_USERNAME).String;
            _sPassword = NxcCrypto.Decrypt(_remoting.Reg_GetValue(pid, Resources.TWOX_VAL_PASSWORD).String);
            _sDomain = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_DOMAIN).String;
            return true;
        }

        private bool SaveCredSettings(int pid)
        {
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_USERNAME,
                _sUsername);
            // An empty password is stored as an empty string and is not passed through
            // NxcCrypto.Encrypt; otherwise the encrypted form is stored.
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_PASSWORD,
                !_sPassword.IsEmpty() ? NxcCrypto.Encrypt(_sPassword) : "");
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_DOMAIN,
                _sDomain);
            return true;
        }

        /// <summary>
        /// Reads the application name and the working directory as plain strings.
        /// </summary>
        private bool GetApplicationSettings(int pid)
        {
            _sAppName = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_APP_NAME).String;
            _sWorkingDir = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_WORKING_DIR).String;
            return true;
        }

        private bool SaveApplicationSettings(int pid)
        {
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_APP_NAME,
                _sAppName);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_WORKING_DIR,
                _sWorkingDir);
            return true;
        }

        /// <summary>
        /// The flags come back through the Boolean accessor of the value, while Sound and
        /// SoundQuality are read as raw strings and are not checked against the enums.
        /// </summary>
        private bool GetOptionSettings(int pid)
        {
            _bHideTaskbar = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_HIDE_TASKBAR).Boolean;
            _bAutoLogin = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_AUTOLOGIN).Boolean;
            _sSound = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_SOUND).String;
            _sSoundQuality = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_SOUND_QUALITY).String;
            _bSerial = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_CONNECT_SERIAL).Boolean;
            _bUSB = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_CONNECT_USB).Boolean;
            _bPrinters = _remoting.Reg_GetValue(pid, Resources.TWOX_VAL_CONNECT_PRINTERS).Boolean;
            return true;
        }

        /// <summary>
        /// Boolean flags are written as strings from ConfigBool.ToNxcString, and the sound options
        /// are written unchanged.
        /// </summary>
        private bool SaveOptionSettings(int pid)
        {
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_HIDE_TASKBAR,
                ConfigBool.ToNxcString(_bHideTaskbar));
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_AUTOLOGIN,
                ConfigBool.ToNxcString(_bAutoLogin));
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_SOUND,
                _sSound);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_SOUND_QUALITY,
                _sSoundQuality);
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_CONNECT_SERIAL,
                ConfigBool.ToNxcString(_bSerial));
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_CONNECT_USB,
                ConfigBool.ToNxcString(_bUSB));
            _remoting.Reg_SetValue(
                pid,
                Microsoft.Win32.RegistryValueKind.String,
                Resources.TWOX_VAL_CONNECT_PRINTERS,
                ConfigBool.ToNxcString(_bPrinters));
            return true;
        }

        #endregion
    }
}
