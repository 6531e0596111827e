using System;
using System.Collections.Generic;
using System.Text;

using System.IO;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Plugins.ObderenRdpPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.ObderenRdpPlugin
{
    /// <summary>
    /// In-memory copy of one connection's settings. The field initializers below are the defaults a
    /// new connection starts with.
    /// </summary>
    public class ObderenRdpSettings
    {
        #region Public Properties

        public RemotingClient Remoting
        {
            get { return _remoting; }
            set { _remoting = value; }
        }

        public Int32 ClientKeyId
        {
            get { return _clientKeyId; }
            set { _clientKeyId = value; }
        }

        public Boolean Valid
        {
            get { return _bValid; }
        }

        public Boolean NewConnection
        {
            get { return _bNewConnection; }
            set { _bNewConnection = value; }
        }
        public Boolean AutoReconnect
        {
            get { return _bAutoReconnect; }
            set { _bAutoReconnect = value; }
        }

        public String Connection
        {
            get { return _sConnection; }
            set { _sConnection = value; }
        }
        public String Server
        {
            get { return _sServer; }
            set { _sServer = value; }
        }
        public String Port
        {
            get { return _sPort; }
            set { _sPort = value; }
        }

        public Boolean UseCredentials
        {
            get { return _bUseCreds; }
            set { _bUseCreds = value; }
        }
        public String Username
        {
            get { return _sUsername; }
            set { _sUsername = value; }
        }
        public String Password
        {
            get { return _sPassword; }
            set { _sPassword = value; }
        }
        public String Domain
        {
            get { return _sDomain; }
            set { _sDomain = value; }
        }

        /// <summary>
        /// The empty string at the end is a valid choice and matches the empty default of _sSize.
        /// </summary>
        public static List<String> DisplaySizes = new List<String>(new String[] 
        { 
            "640x480", 
            "800x600", 
            "1024x768",
            "1152x864",
            "1280x720",
            "1280x1024",
            "1400x1050",
            "1440x900",
            "1600x1050",
            "1600x1200",
            "1800x1440",
            "1920x1200",
            "1920x1440",
            string.Empty
        });
        public static List<String> ColorDepths = new List<String>(new String[] 
        { 
            "8", 
            "15", 
            "16",
            "24",
            "32"
        });
        public static List<String> SoundBehavior = new List<String>(new String[] 
        { 
            "local", 
            "off", 
            "remote"
        });
        public static List<String> KeyboardBehavior = new List<String>(new String[]
        {
            "local",
            "remote",
            "fullscreen"
        });

        public String DisplaySize
        {
            get { return _sSize; }
            set { _sSize = value; }
        }
        public String ColorDepth
        {
            get { return _sColor; }
            set { _sColor = value; }
        }
        public Int32 DisplayMode
        {
            get { return _iMode; }
            set { _iMode = value; }
        }

        public String Sound
        {
            get { return _sSound; }
            set { _sSound = value; }
        }
        public String Keyboard
        {
            get { return _sKeyboard; }
            set { _sKeyboard = value; }
        }
        public Boolean MapComPorts
        {
            get { return _bMapComPorts; }
            set { _bMapComPorts = value; }
        }
        public Boolean MapLPTPorts
        {
            get { return _bMapLPTPorts; }
            set { _bMapLPTPorts = value; }
        }
        public bool MapPrinters
        {
            get { return _bMapPrinters; }
            set { _bMapPrinters = value; }
        }
        public bool MapDrives
        {
            get { return _bMapDrives; }
            set { _bMapDrives = value; }
        }
        public bool MapSmartCards
        {
            get { return _bMapSmartCards; }
            set { _bMapSmartCards = value; }
        }

        public Boolean UseProgram
        {
            get { return _bUseProgram; }
            set { _bUseProgram = value; }
        }
        public String CommandLine
        {
            get { return _sCommandLine; }
            set { _sCommandLine = value; }
        }
        public String WorkingDirectory
        {
            get { return _sWorkingDirectory; }
            set { _sWorkingDirectory = value; }
        }

        public static List<String> ExperienceType = new List<String>(new String[]
        { 
            "modem", 
            "broadband", 
            "lan" 
        });

        public String Experience
        {
            get { return _sExperience; }
            set { _sExperience = value; }
        }

        public Boolean Compression
        {
            get { return _bCompression; }
            set { _bCompression = value; }
        }
        public bool DisableEncryption
        {
            get { return _bDisableEncryption; }
            set { _bDisableEncryption = value; }
        }
        public Boolean BmpCaching
        {
            get { return _bBmpCaching; }
            set { _bBmpCaching = value; }
        }
        public Boolean RDP5
        {
            get { return _bRDP5; }
            set { _bRDP5 = value; }
        }

        #endregion

        #region Private Variables

        private RemotingClient _remoting;
        private Int32 _clientKeyId = -1;

        private Boolean _bValid = false;

        private Boolean _bNewConnection = true;
        private Boolean _bAutoReconnect = false;
        private String _sConnection = "";
        private String _sServer = "";
        private String _sPort = "";

        private Boolean _bUseCreds = false;
        private String _sUsername = "";
        private String _sPassword = "";
        private String _sDomain = "";

        private String _sSize = "";
        /// <summary>
        /// The defaults must be members of the matching static lists above. For example, "24" must
        /// be in ColorDepths and "lan" must be in ExperienceType.
        /// </summary>
        private String _sColor = "24";
        /// <summary>
        /// -1 is the starting display mode for a new connection; it is written as a DWord on save.
        /// </summary>
        private Int32 _iMode = -1;

        private String _sSound = "local";
        private String _sKeyboard = "remote";
        private Boolean _bMapPrinters = false;
        private Boolean _bMapComPorts = true;
        private Boolean _bMapLPTPorts = true;
        private Boolean _bMapDrives = false;
        private bool _bMapSmartCards = false;

        private Boolean _bUseProgram = false;
        private String _sCommandLine = "";
        private String _sWorkingDirectory = "";

        private String _sExperience = "lan";
        private bool _bDisableEncryption = false;
        private Boolean _bCompression = true;
        private Boolean _bBmpCaching = true;
        private Boolean _bRDP5 = true;

        #endregion

        #region Constructors

        public ObderenRdpSettings()
        {
        }
        public ObderenRdpSettings(RemotingClient remoting, Int32 clientKeyId)
            : this()
        {
            _remoting = remoting;
            _clientKeyId = clientKeyId;
        }
        public ObderenRdpSettings(RemotingClient remoting, Int32 clientKeyId, String connName)
            : this(remoting, clientKeyId)
        {
            _sConnection = connName;
        }

        #endregion

        #region Public Methods

        public Boolean GetSettings()
        {
            Boolean ret = true;
            Int32 hKey = -1;
            // The load fails for a new connection with an empty name, or when the client root or
            // connection key cannot be opened.
            if (-1 == _clientKeyId ||
                String.IsNullOrEmpty(_sConnection) ||
                -1 == (hKey = _remoting.Reg_OpenKey(_clientKeyId, Resources.RDESKTOP_CONNECTIONS_KEY + "\\" + _sConnection, false)))
            {
                return false;
            }
            // Every section is attempted even if an earlier one fails; the result is false if any
            // section failed.
            if (!GetConnSettings(hKey)) { ret = false; }
            if (!GetDisplaySettings(hKey)) { ret = false; }
            if (!GetLocalResourceSettings(hKey)) { ret = false; }
            if (!GetProgramSettings(hKey)) { ret = false; }
            if (!GetExperienceSettings(hKey)) { ret = false; }
            return ret;
        }

        public Boolean SaveSettings()
        {
            Boolean ret = true;
            Int32 hKey = -1;
            // With create set to true, saving under a new name creates the connection's subkey.
            if (-1 == _clientKeyId ||
                -1 == (hKey = _remoting.Reg_OpenKey(_clientKeyId, Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, _sConnection), true)))
            {
                return false;
            }
            if (!SaveConnSettings(hKey)) { ret = false; }
            if (!SaveDisplaySettings(hKey)) { ret = false; }
            if (!SaveLocalResourceSettings(hKey)) { ret = false; }
            if (!SaveProgramSettings(hKey)) { ret = false; }
            if (!SaveExperienceSettings(hKey)) { ret = false; }
            return ret;
        }

        #endregion

        #region Private Methods

        private Boolean GetConnSettings(Int32 pid)
        {
            RegistryValue value;

            _sServer = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SERVER).Value;
            _sPort = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PORT).Value;

            _bUseCreds = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USECRED).Value);
            // Credentials are read only when the flag is set; otherwise the user, password and
            // domain fields keep their earlier values.
            if (_bUseCreds)
            {
                _sUsername = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USER).Value;
                // The stored password is decrypted only when it is non-empty, so an empty value
                // leaves _sPassword as it was.
                if (!String.IsNullOrEmpty((value = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PASSWORD)).Value))
                {
                    _sPassword = CManager.CMCrypt.Decrypt(value.Value);
                }
                _sDomain = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DOMAIN).Value;
            }
            return true;
        }
        private Boolean SaveConnSettings(Int32 pid)
        {
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_CONNNAME, _sConnection);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_SERVER, _sServer);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_PORT, _sPort);

            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_USECRED, LinuxCfgBool.GetString(_bUseCreds));
            // With credentials off, the user, password and domain values are blanked instead of
            // keeping old data.
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_USER, _bUseCreds ? _sUsername : "");
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_PASSWORD, _bUseCreds ? CManager.CMCrypt.Encrypt(_sPassword) : "");
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_DOMAIN, _bUseCreds ? _sDomain : "");

            // The start, properties and delete commands all run the same executable. Only the flag
            // changes (-s, -e, -d), and each is followed by the connection name in single quotes.
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_START_EXE, Resources.RDESKTOP_EXE_PATH);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_START_ARGS, String.Format("-s '{0}'", _sConnection));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_PROP_EXE, Resources.RDESKTOP_EXE_PATH);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_PROP_ARGS, String.Format("-e '{0}'", _sConnection));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_DELETE_EXE, Resources.RDESKTOP_EXE_PATH);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_DELETE_ARGS, String.Format("-d '{0}'", _sConnection));
            return true;
        }

        public Boolean GetDisplaySettings(Int32 pid)
        {
            _iMode = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_MODE).DWord;
            _sSize = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SIZE).Value;
            _sColor = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COLOR).Value;
            return true;
        }
        public Boolean SaveDisplaySettings(Int32 pid)
        {
            // The mode is saved as a DWord from its decimal text and read back through the DWord
            // accessor. For example, -1 is written as "-1".
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_MODE, _iMode.ToString());
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_SIZE, _sSize);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_COLOR, _sColor);
            return true;
        }

        private Boolean GetLocalResourceSettings(Int32 pid)
        {
            _sSound = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SOUND).Value;
            _sKeyboard = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_KEYBOARD).Value;
            _bMapPrinters = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PRINTERS).Value);
            _bMapComPorts = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COMPORTS).Value);
            _bMapLPTPorts = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_LPTPORTS).Value);
            _bMapDrives = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DRIVES).Value);
            return true;
        }
        private Boolean SaveLocalResourceSettings(Int32 pid)
        {
            // These values are saved with the DWord format but read back through .Value as
            // strings, so the two sides depend on the remoting layer.
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_SOUND, _sSound);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_KEYBOARD, _sKeyboard);
            // MapSmartCards is neither saved nor loaded in this method, so it always keeps its
            // default.
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_PRINTERS, LinuxCfgBool.GetString(_bMapPrinters));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_COMPORTS, LinuxCfgBool.GetString(_bMapComPorts));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_LPTPORTS, LinuxCfgBool.GetString(_bMapLPTPorts));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.DWord, Resources.RDESKTOP_VAL_DRIVES, LinuxCfgBool.GetString(_bMapDrives));
            return true;
        }

        private Boolean GetProgramSettings(Int32 pid)
        {
            _bUseProgram = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USEPROGRAM).Value);
            if (_bUseProgram)
            {
                _sCommandLine = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_CMD).Value;
                _sWorkingDirectory = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DIR).Value;
            }
            return true;
        }
        private Boolean SaveProgramSettings(Int32 pid)
        {
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_USEPROGRAM, LinuxCfgBool.GetString(_bUseProgram));
            // The command and directory are written only when UseProgram is set. Values saved
            // earlier stay on the client but are not read back while the flag is off.
            if (_bUseProgram)
            {
                _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_CMD, _sCommandLine);
                _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_DIR, _sWorkingDirectory);
            }
            return true;
        }

        private Boolean GetExperienceSettings(Int32 pid)
        {
            _sExperience = _remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_EXPERIENCE).Value;
            _bCompression = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COMPRESSION).Value);
            _bDisableEncryption = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DISENCRYPT).Value);
            _bBmpCaching = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_BMPCACHING).Value);
            _bRDP5 = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_RDP5).Value);
            return true;
        }
        private Boolean SaveExperienceSettings(Int32 pid)
        {
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_EXPERIENCE, _sExperience);
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_COMPRESSION, LinuxCfgBool.GetString(_bCompression));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_DISENCRYPT, LinuxCfgBool.GetString(_bDisableEncryption));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_BMPCACHING, LinuxCfgBool.GetString(_bBmpCaching));
            _remoting.Reg_SetValue(pid, (Int32)RegistryValueFormat.String, Resources.RDESKTOP_VAL_RDP5, LinuxCfgBool.GetString(_bRDP5));
            return true;
        }

        #endregion
    }
}
