using System;
using System.Collections.Generic;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin
{
    /// <summary>
    /// Class that represents particular settings for 
    /// a Remote Desktop Connection.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is broken out pretty much along the same lines as
    /// the Microsoft RDP settings panel.  This way, it's easier to
    /// do once around and get everything.
    /// </para>
    /// <para>
    /// Default setting (which do not match microsoft's defaults) are
    /// as follows:
    /// <list type="">
    /// <item><see cref="ScreenModes.FullScreen"/> for <see cref="ScreenMode"/>
    /// <para>Make me screen setting more obvious to user.</para>
    /// </item>
    /// <item>32Bpp for <see cref="SessionBpp"/><para>Seems like a better starting
    /// point (everyone hates to figure out if color depth is actually an issue).</para></item>
    /// <item>0, 0, 0, 0, %Width%, %Height% for <see cref="WindowPosition"/></item>
    /// <item>Don't redirect COM ports for <see cref="RedirectComPorts"/></item>
    /// <item>Don't redirect drives for <see cref="RedirectDrives"/></item>
    /// <item>Don't redirect POS devices for <see cref="RedirectPosDevices"/></item>
    /// <item><see cref="RemoteApplicationMode"/> to false (no remote app)</item>
    /// <item>Troubleshooting settings recommend always disable <see cref="DisableWallpaper"/>,
    /// <see cref="DisableFullWindowDrag"/>, <see cref="DisableMenuAnims"/>.</item>
    /// <item>Enable <see cref="BitmapCachePersist"/> and <see cref="AutoReconnect"/> by default.</item>
    /// </list>
    /// </para>
    /// </remarks>
    public class RdpSettings
    {
        public enum ScreenModes
        {
            Normal = 1,
            FullScreen = 2,
        }

        #region Member Variables
        //used to get the values out of the registry..
        Brimelio.Manager.Client.RemotingClient _remoting;

        /// <summary>
        /// Open registry key of the client that holds the connections key.
        /// </summary>
        private int _clientKeyId = -1;

        //These are all the settings mentioned above

        #region Connection Settings
        string _sConnName = "";
        string _sFullAddress = "";
        string _sUsername = "";
        int _allUserDeskShortcut = 0;
        int _allUserStartShortcut = 0;
        int _currUserDeskShortcut = 0;
        int _currUserStartShortcut = 0;
        #endregion

        #region Display Settings
        /// <summary>
        /// The field holds the numeric form of ScreenModes, so it can carry whatever number the
        /// registry gives back.
        /// </summary>
        int _iScreenMode = (int)ScreenModes.FullScreen; //fullscreen
        int _iDesktopWidth = 1024;
        int _iDesktopHeight = 768;
        /// <summary>
        /// This must be one of the values in _colorDepths for ColorDepthIndex to find it.
        /// </summary>
        int _iSessionBpp = 32; //32bpp
        int _iDisplayConnBar = 1; //always show
        /// <summary>
        /// This matches the default 1024 x 768 desktop. SaveDisplaySettings regenerates it from the
        /// width and height.
        /// </summary>
        string _sWinPosition = "0,0,0,0,1024,768";
        /// <summary>
        /// These are the selectable colour depths in ascending order. ColorDepthIndex is built from
        /// this array once, in the constructor.
        /// </summary>
        private int[] _colorDepths = { 8, 15, 16, 24, 32 };
        private Dictionary<int, int> _colorDepthIndex = new Dictionary<int, int>();
        #endregion

        #region Local Resource Settings
        int _iAudioMode;
        /// <summary>
        /// Non-zero defaults in this class apply only when the registry holds no value for the
        /// setting, because loading skips empty values.
        /// </summary>
        int _iKeyboardHook = 2;
        int _iRedirectComPorts;
        int _iRedirectDrives;
        string _sDrivesToRedirect = "";
        int _iRedirectPosDevices;
        string _sDevicesToRedirect = "";
        int _iRedirectPrinters = 1;
        int _iRedirectClipboard = 1;
        int _iRedirectSmartcards = 1;
        #endregion

        #region Program Settings
        int _iRemoteApplicationMode;
        string _sAlternateShell = "";
        string _sShellWorkingDir = "";
        #endregion

        #region Experience Settings
        int _iDisableWallpaper = 1;
        int _iAllowFontSmoothing;
        int _iAllowDeskComposition;
        int _iDisableFullWindowDrag = 1;
        int _iDisableMenuAnims = 1;
        int _iDisableThemes;
        int _iBitmapCachePersist = 1;
        int _iAutoReconnect = 1;
        #endregion

        #region Advanced Settings
        int _iAuthLevel;
        int _iNegotiateSecurityLayer = 1;
        int _iGatewayProfileUsage;
        int _iGatewayUsage;
        string _sGatewayHostname = "";
        /// <summary>
        /// A plain number with no enum, passed to the registry as it is. It is kept at this default
        /// unless a stored value replaces it.
        /// </summary>
        int _iGateCredSource = 4;
        int _iPromptCredOnce;
        #endregion

        #region Misc Settings
        int _iCompression = 1;
        int _iDisableCursorSetting;
        #endregion
        #endregion

        #region Ctors & Dtors

        /// <summary>
        /// Initialize the color depth index lookup.
        /// </summary>
        public RdpSettings()
        {
            // This builds a lookup from a colour depth to its position in _colorDepths, for
            // example 8 maps to 0, 16 to 2 and 32 to 4. Dictionary.Add throws on a repeated key,
            // so the depth list must hold no duplicates.
            for (int i = 0; i < _colorDepths.Length; i++)
            {
                _colorDepthIndex.Add(_colorDepths[i], i);
            }
        }

        /// <summary>
        /// Create a new <see cref="RdpSettings"/> from a given connection.
        /// </summary>
        public RdpSettings(Client.RemotingClient remoting, int clientKeyId)
            : this()
        {
            this._remoting = remoting;
            this._clientKeyId = clientKeyId;
        }

        /// <summary>
        /// Create a new <see cref="RdpSettings"/> from a given connection. 
        /// </summary>
        /// <remarks>
        /// This ctor names the connection whose settings <see cref="GetSettings"/>
        /// and <see cref="SaveSettings"/> work on.
        /// </remarks>
        public RdpSettings(Client.RemotingClient remoting, int clientKeyId, string connName) :
            this(remoting, clientKeyId)
        {
            this._sConnName = connName;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets / Sets the <see cref="Client.RemotingClient"/> object.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Most certainly the most important property here, if this isn't
        /// set then this entire class is useless.
        /// </para>
        /// </remarks>
        public Client.RemotingClient Remoting
        {
            // Every Get and Save section calls through this object without a null check, so it
            // must be set before loading or saving, or those calls throw.
            get { return _remoting; }
            set { _remoting = value; }
        }

        /// <summary>
        /// -1 means no client key is open. GetSettings and SaveSettings both return false while it
        /// has that value.
        /// </summary>
        public int ClientKeyId
        {
            get { return _clientKeyId; }
            set { _clientKeyId = value; }
        }

        public string ConnectionName
        {
            get { return _sConnName; }
            set { _sConnName = value; }
        }

        public string FullAddress
        {
            get { return _sFullAddress; }
            set { _sFullAddress = value; }
        }

        public string Username
        {
            get { return _sUsername; }
            set { _sUsername = value; }
        }

        public int AllUserDesktopShortcut
        {
            get { return _allUserDeskShortcut; }
            set { _allUserDeskShortcut = value; }
        }

        public int AllUserStartMenuShortcut
        {
            get { return _allUserStartShortcut; }
            set { _allUserStartShortcut = value; }
        }

        public int CurrentUserDesktopShortcut
        {
            get { return _currUserDeskShortcut; }
            set { _currUserDeskShortcut = value; }
        }

        public int CurrentUserStartMenuShortcut
        {
            get { return _currUserStartShortcut; }
            set { _currUserStartShortcut = value; }
        }

        public int ScreenMode
        {
            get { return _iScreenMode; }
            set { _iScreenMode = value; }
        }

        public int DesktopWidth
        {
            get { return _iDesktopWidth; }
            set { _iDesktopWidth = value; }
        }

        public int DesktopHeight
        {
            get { return _iDesktopHeight; }
            set { _iDesktopHeight = value; }
        }

        public int SessionBpp
        {
            get { return _iSessionBpp; }
            set { _iSessionBpp = value; }
        }

        public int DisplayConnectionBar
        {
            get { return _iDisplayConnBar; }
            set { _iDisplayConnBar = value; }
        }

        public string WindowPosition
        {
            get { return _sWinPosition; }
            set { _sWinPosition = value; }
        }

        /// <summary>
        /// The array itself is returned, not a copy. Changing an element here does not update
        /// ColorDepthIndex.
        /// </summary>
        public int[] ColorDepths
        {
            get { return _colorDepths; }
        }

        /// <summary>
        /// This maps a bits-per-pixel value to its index in ColorDepths. A SessionBpp read from the
        /// registry that is not in the list has no entry, so a lookup with the indexer throws.
        /// </summary>
        public Dictionary<int, int> ColorDepthIndex
        {
            get { return _colorDepthIndex; }
        }


        public int AudioMode
        {
            get { return _iAudioMode; }
            set { _iAudioMode = value; }
        }

        public int KeyboardHook
        {
            get { return _iKeyboardHook; }
            set { _iKeyboardHook = value; }
        }

        public int RedirectPrinters
        {
            get { return _iRedirectPrinters; }
            set { _iRedirectPrinters = value; }
        }

        public int RedirectClibboard
        {
            get { return _iRedirectClipboard; }
            set { _iRedirectClipboard = value; }
        }

        public int RedirectSmartcards
        {
            get { return _iRedirectSmartcards; }
            set { _iRedirectSmartcards = value; }
        }

        public int RedirectComPorts
        {
            get { return _iRedirectComPorts; }
            set { _iRedirectComPorts = value; }
        }

        public int RedirectDrives
        {
            get { return _iRedirectDrives; }
            set { _iRedirectDrives = value; }
        }

        public string DrivesToRedirect
        {
            get { return _sDrivesToRedirect; }
            set { _sDrivesToRedirect = value; }
        }

        public int RedirectPosDevices
        {
            get { return _iRedirectPosDevices; }
            set { _iRedirectPosDevices = value; }
        }

        public string DevicesToRedirect
        {
            get { return _sDevicesToRedirect; }
            set { _sDevicesToRedirect = value; }
        }

        public int RemoteApplicationMode
        {
            get { return _iRemoteApplicationMode; }
            set { _iRemoteApplicationMode = value; }
        }

        public string AlternateShell
        {
            get { return _sAlternateShell; }
            set { _sAlternateShell = value; }
        }

        public string ShellWorkingDir
        {
            get { return _sShellWorkingDir; }
            set { _sShellWorkingDir = value; }
        }

        public int DisableWallpaper
        {
            get { return _iDisableWallpaper; }
            set { _iDisableWallpaper = value; }
        }

        public int AllowFontSmoothing
        {
            get { return _iAllowFontSmoothing; }
            set { _iAllowFontSmoothing = value; }
        }

        public int AllowDeskComposition
        {
            get { return _iAllowDeskComposition; }
            set { _iAllowDeskComposition = value; }
        }

        public int DisableFullWindowDrag
        {
            get { return _iDisableFullWindowDrag; }
            set { _iDisableFullWindowDrag = value; }
        }

        public int DisableMenuAnims
        {
            get { return _iDisableMenuAnims; }
            set { _iDisableMenuAnims = value; }
        }

        public int DisableThemes
        {
            get { return _iDisableThemes; }
            set { _iDisableThemes = value; }
        }

        public int BitmapCachePersist
        {
            get { return _iBitmapCachePersist; }
            set { _iBitmapCachePersist = value; }
        }

        public int AutoReconnect
        {
            get { return _iAutoReconnect; }
            set { _iAutoReconnect = value; }
        }

        public int AuthLevel
        {
            get { return _iAuthLevel; }
            set { _iAuthLevel = value; }
        }

        public int NegotiateSecurityLayer
        {
            get { return _iNegotiateSecurityLayer; }
            set { _iNegotiateSecurityLayer = value; }
        }

        public int GatewayProfileUsage
        {
            get { return _iGatewayProfileUsage; }
            set { _iGatewayProfileUsage = value; }
        }

        public int GatewayUsage
        {
            get { return _iGatewayUsage; }
            set { _iGatewayUsage = value; }
        }

        public string GatewayHostname
        {
            get { return _sGatewayHostname; }
            set { _sGatewayHostname = value; }
        }

        public int GateCredSource
        {
            get { return _iGateCredSource; }
            set { _iGateCredSource = value; }
        }

        public int PromptCredOnce
        {
            get { return _iPromptCredOnce; }
            set { _iPromptCredOnce = value; }
        }

        public int Compression
        {
            get { return _iCompression; }
            set { _iCompression = value; }
        }

        public int DisableCursorSetting
        {
            get { return _iDisableCursorSetting; }
            set { _iDisableCursorSetting = value; }
        }

        #endregion

        #region methods
        /// <summary>
        /// Loads the settings of the named connection out of the registry.
        /// </summary>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        public bool GetSettings()
        {
            bool retVal = true;

            // The value -1 marks a key that failed to open, which is the same convention
            // Reg_OpenKey uses in its result.
            int hKey = -1;

            //Make sure we have what we need..
            if (-1 == _clientKeyId
                || String.IsNullOrEmpty(_sConnName)
                || -1 == (hKey = _remoting.Reg_OpenKey(_clientKeyId, Resources.CONNECTIONS_KEY + "\\" + _sConnName, false)))
            {
                return false;
            }

            //Get the setting..
            if (!GetConnSettings(hKey))
                retVal = false;

            if (!GetDisplaySettings(hKey))
                retVal = false;

            if (!GetLocalResourceSettings(hKey))
                retVal = false;

            if (!GetProgramSettings(hKey))
                retVal = false;

            if (!GetExperienceSettings(hKey))
                retVal = false;

            if (!GetAdvancedSettings(hKey))
                retVal = false;

            if (!GetMiscSettings(hKey))
                retVal = false;

            return retVal;
        }


        /// <summary>
        /// Reads the address, user and shortcut flags. Each field is updated only when a non-empty
        /// value exists.
        /// </summary>
        private bool GetConnSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;
            int shortcut_key = -1;

            // A value is taken only when the registry returns a non-empty string. A missing value,
            // or one that is an empty string, leaves the field at its default or its previous
            // value, so an address cleared on the machine is not cleared here.
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.FULL_ADDRESS)).Value))
            {
                _sFullAddress = val.Value;
            }

            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.USERNAME)).Value))
            {
                _sUsername = val.Value;
            }

            // The shortcuts subkey is optional. When it can't be opened, all four shortcut fields
            // keep their current values and the section still reports success.
            if (-1 != (shortcut_key = _remoting.Reg_OpenKey(pid, Resources.SHORTCUTS, false)))
            {
                if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(shortcut_key, Resources.ALL_USERS_DESKTOP)).Value))
                {
                    _allUserDeskShortcut = val.DWord;
                }

                if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(shortcut_key, Resources.ALL_USERS_START_MENU)).Value))
                {
                    _allUserStartShortcut = val.DWord;
                }

                if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(shortcut_key, Resources.USER_DESKTOP)).Value))
                {
                    _currUserDeskShortcut = val.DWord;
                }
                if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(shortcut_key, Resources.USER_START_MENU)).Value))
                {
                    _currUserStartShortcut = val.DWord;
                }

            }
            // This section always reports success, so it can't make GetSettings return false. The
            // same holds for every other Get and Save section shown.
            return true;
        }

        /// <summary>
        /// Writes the address and user as strings, then the shortcut flags as DWORDs into the
        /// shortcuts subkey.
        /// </summary>
        private bool SaveConnSettings(int pid)
        {
            int skey = -1;
            // One RegistryValue is reused for every DWORD. DWord is set first and Value is passed
            // on, so each number reaches the registry through that type's string form.
            Brimelio.Manager.Common.RegistryValue val = new Brimelio.Manager.Common.RegistryValue();

            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String, Resources.FULL_ADDRESS, _sFullAddress);
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String, Resources.USERNAME, _sUsername);

            // The shortcut values go into their own subkey, opened here for writing. If it doesn't
            // open, the four shortcut settings are silently not saved, but the address and user
            // are already written.
            if (-1 != (skey = _remoting.Reg_OpenKey(pid, Resources.SHORTCUTS, true)))
            {
                val.DWord = _allUserDeskShortcut;
                _remoting.Reg_SetValue(skey, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.ALL_USERS_DESKTOP, val.Value);

                val.DWord = _allUserStartShortcut;
                _remoting.Reg_SetValue(skey, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.ALL_USERS_START_MENU, val.Value);

                val.DWord = _currUserDeskShortcut;
                _remoting.Reg_SetValue(skey, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.USER_DESKTOP, val.Value);

                val.DWord = _currUserStartShortcut;
                _remoting.Reg_SetValue(skey, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.USER_START_MENU, val.Value);
            }

            return true;
        }

        /// <summary>
        /// Loads the display settings out of the registry.
        /// </summary>
        /// <param name="pid">Open RegKey identifier</param>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        public bool GetDisplaySettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;

            // The screen mode is read as a raw number and not checked against ScreenModes, so a
            // stored value outside 1 and 2 is kept as it is.
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.SCREEN_MODE_ID)).Value))
            {
                _iScreenMode = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DESKTOP_WIDTH)).Value))
            {
                _iDesktopWidth = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DESKTOP_HEIGHT)).Value))
            {
                _iDesktopHeight = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.SESSION_BPP)).Value))
            {
                _iSessionBpp = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISPLAY_CONNECTION_BAR)).Value))
            {
                _iDisplayConnBar = val.DWord;
            }

            // This string is read back, but SaveDisplaySettings rebuilds it from the width and
            // height, so only the two size values persist a position.
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.WIN_POS_STR)).Value))
            {
                _sWinPosition = val.Value;
            }

            return true;
        }

        /// <summary>
        /// This method is public, unlike the other Save sections, but it still needs an already
        /// opened connection key id.
        /// </summary>
        public bool SaveDisplaySettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            // Each DWORD setting is written unconditionally, including zeros, so a save replaces
            // every value in this section with what this object holds.
            toWrite.DWord = _iScreenMode;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.SCREEN_MODE_ID, toWrite.Value);

            toWrite.DWord = _iDesktopWidth;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.DESKTOP_WIDTH, toWrite.Value);

            toWrite.DWord = _iDesktopHeight;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.DESKTOP_HEIGHT, toWrite.Value);

            toWrite.DWord = _iSessionBpp;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.SESSION_BPP, toWrite.Value);

            toWrite.DWord = _iDisplayConnBar;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.DISPLAY_CONNECTION_BAR,
                                   toWrite.Value);

            // The saved window position is always rebuilt from the desktop size, so any position
            // read by GetDisplaySettings or set through WindowPosition is replaced here. For
            // example, a 1280 x 1024 desktop is stored as "0,0,0,0,1280,1024".
            _sWinPosition = "0,0,0,0," + _iDesktopWidth + "," + _iDesktopHeight;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String, Resources.WIN_POS_STR, _sWinPosition);

            return true;
        }

        /// <summary>
        /// Loads audio, keyboard and redirection options. Flags and their lists are read
        /// separately, so a list may load while its flag keeps its default.
        /// </summary>
        private bool GetLocalResourceSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;

            //Grab the remaining values
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.AUDIO_MODE)).Value))
            {
                _iAudioMode = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.KEYBOARD_HOOK)).Value))
            {
                _iKeyboardHook = val.DWord;
            }

            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_PRINTERS)).Value))
            {
                _iRedirectPrinters = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_CLIPBOARD)).Value))
            {
                _iRedirectClipboard = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_SMARTCARDS)).Value))
            {
                _iRedirectSmartcards = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_COM_PORTS)).Value))
            {
                _iRedirectComPorts = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_DRIVES)).Value))
            {
                _iRedirectDrives = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DRIVES_TO_REDIRECT)).Value))
            {
                _sDrivesToRedirect = val.Value;
            }

            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REDIRECT_POS_DEVICES)).Value))
            {
                _iRedirectPosDevices = val.DWord;
            }

            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DEVICES_TO_REDIRECT)).Value))
            {
                _sDevicesToRedirect = val.Value;
            }
            return true;
        }

        private bool SaveLocalResourceSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            toWrite.DWord = _iAudioMode;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.AUDIO_MODE, toWrite.Value);

            toWrite.DWord = _iKeyboardHook;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.KEYBOARD_HOOK, toWrite.Value);

            toWrite.DWord = _iRedirectPrinters;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_PRINTERS, toWrite.Value);

            toWrite.DWord = _iRedirectClipboard;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_CLIPBOARD, toWrite.Value);

            toWrite.DWord = _iRedirectSmartcards;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_SMARTCARDS, toWrite.Value);

            toWrite.DWord = _iRedirectComPorts;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_COM_PORTS, toWrite.Value);

            toWrite.DWord = _iRedirectDrives;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_DRIVES, toWrite.Value);

            // String values are written even when empty, so an empty drive list overwrites any
            // list already on the machine. Reading it back later keeps the default, because empty
            // values are skipped on load.
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String, Resources.DRIVES_TO_REDIRECT, _sDrivesToRedirect);

            toWrite.DWord = _iRedirectPosDevices;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord, Resources.REDIRECT_POS_DEVICES, toWrite.Value);
            // The device list is stored as a plain string next to its on/off flag. The two are
            // saved independently, so a list is kept even when redirection is off.
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String, Resources.DEVICES_TO_REDIRECT, _sDevicesToRedirect);
            return true;
        }

        /// <summary>
        /// Loads the remote application flag and the startup program with its working directory.
        /// </summary>
        private bool GetProgramSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;
            //Grab the remaining values
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.REMOTE_APPLICATION_MODE)).Value))
            {
                _iRemoteApplicationMode = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.ALTERNATE_SHELL)).Value))
            {
                _sAlternateShell = val.Value;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.SHELL_WORKING_DIRECTORY)).Value))
            {
                _sShellWorkingDir = val.Value;
            }
            return true;
        }

        private bool SaveProgramSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            toWrite.DWord = _iRemoteApplicationMode;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.REMOTE_APPLICATION_MODE, toWrite.Value);

            // The alternate shell and its working directory are written as strings whether or not
            // RemoteApplicationMode is set. Nothing here ties the three values together.
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String,
                                   Resources.ALTERNATE_SHELL, _sAlternateShell);

            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String,
                                   Resources.SHELL_WORKING_DIRECTORY, _sShellWorkingDir);

            return true;
        }

        /// <summary>
        /// Loads the visual experience flags, keeping the troubleshooting defaults for any value
        /// that is absent.
        /// </summary>
        private bool GetExperienceSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;
            //Grab the remaining values
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISABLE_WALLPAPER)).Value))
            {
                _iDisableWallpaper = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.ALLOW_FONT_SMOOTHING)).Value))
            {
                _iAllowFontSmoothing = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.ALLOW_DESKTOP_COMPOSITION)).Value))
            {
                _iAllowDeskComposition = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISABLE_FULL_WINDOW_DRAG)).Value))
            {
                _iDisableFullWindowDrag = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISABLE_MENU_ANIMS)).Value))
            {
                _iDisableMenuAnims = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISABLE_THEMES)).Value))
            {
                _iDisableThemes = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.BITMAP_CACHE_PERSIST_ENABLE)).Value))
            {
                _iBitmapCachePersist = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.AUTORECONNECTION_ENABLED)).Value))
            {
                _iAutoReconnect = val.DWord;
            }
            return true;
        }


        private bool SaveExperienceSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            toWrite.DWord = _iDisableWallpaper;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.DISABLE_WALLPAPER, toWrite.Value);

            toWrite.DWord = _iAllowFontSmoothing;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.ALLOW_FONT_SMOOTHING, toWrite.Value);

            toWrite.DWord = _iAllowDeskComposition;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.ALLOW_DESKTOP_COMPOSITION, toWrite.Value);

            toWrite.DWord = _iDisableFullWindowDrag;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.DISABLE_FULL_WINDOW_DRAG, toWrite.Value);

            toWrite.DWord = _iDisableMenuAnims;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.DISABLE_MENU_ANIMS, toWrite.Value);

            toWrite.DWord = _iDisableThemes;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.DISABLE_THEMES, toWrite.Value);

            toWrite.DWord = _iBitmapCachePersist;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.BITMAP_CACHE_PERSIST_ENABLE, toWrite.Value);

            toWrite.DWord = _iAutoReconnect;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.AUTORECONNECTION_ENABLED, toWrite.Value);

            return true;
        }

        /// <summary>
        /// Loads the authentication, security layer and gateway options, each one independently.
        /// </summary>
        private bool GetAdvancedSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;
            //Grab the remaining values
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.AUTHENTICATION_LEVEL)).Value))
            {
                _iAuthLevel = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.NEGOTIATE_SECURITY_LAYER)).Value))
            {
                _iNegotiateSecurityLayer = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.GATEWAY_PROFILE_USAGE_METHOD)).Value))
            {
                _iGatewayProfileUsage = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.GATEWAY_USAGE_METHOD)).Value))
            {
                _iGatewayUsage = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.GATEWAY_HOSTNAME)).Value))
            {
                _sGatewayHostname = val.Value;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.GATEWAY_CREDENTIAL_SOURCE)).Value))
            {
                _iGateCredSource = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.PROMPT_CREDENTIAL_ONCE)).Value))
            {
                _iPromptCredOnce = val.DWord;
            }
            return true;
        }

        private bool SaveAdvancedSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            toWrite.DWord = _iAuthLevel;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.AUTHENTICATION_LEVEL, toWrite.Value);

            toWrite.DWord = _iNegotiateSecurityLayer;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.NEGOTIATE_SECURITY_LAYER, toWrite.Value);

            toWrite.DWord = _iGatewayProfileUsage;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.GATEWAY_PROFILE_USAGE_METHOD, toWrite.Value);

            toWrite.DWord = _iGatewayUsage;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.GATEWAY_USAGE_METHOD, toWrite.Value);

            // The gateway host name is saved even when the gateway usage values don't call for it,
            // so an old host name stays stored until it is overwritten.
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.String,
                                   Resources.GATEWAY_HOSTNAME, _sGatewayHostname);

            toWrite.DWord = _iGateCredSource;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.GATEWAY_CREDENTIAL_SOURCE, toWrite.Value);

            toWrite.DWord = _iPromptCredOnce;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.PROMPT_CREDENTIAL_ONCE, toWrite.Value);

            return true;
        }

        /// <summary>
        /// Loads compression and the cursor setting, and keeps the defaults when they are missing.
        /// </summary>
        private bool GetMiscSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue val = null;
            //Grab the remaining values
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.COMPRESSION)).Value))
            {
                _iCompression = val.DWord;
            }
            if (!String.IsNullOrEmpty((val = _remoting.Reg_GetValue(pid, Resources.DISABLE_CURSOR_SETTING)).Value))
            {
                _iDisableCursorSetting = val.DWord;
            }
            return true;
        }

        private bool SaveMiscSettings(int pid)
        {
            Brimelio.Manager.Common.RegistryValue toWrite = new Brimelio.Manager.Common.RegistryValue();

            toWrite.DWord = _iCompression;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.COMPRESSION, toWrite.Value);

            toWrite.DWord = _iDisableCursorSetting;
            _remoting.Reg_SetValue(pid, Brimelio.Manager.Common.RegistryValueType.DWord,
                                   Resources.DISABLE_CURSOR_SETTING, toWrite.Value);

            return true;
        }

        /// <summary>
        /// Writes settings back to the registry.
        /// </summary>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        public bool SaveSettings()
        {
            bool retVal = true;
            int hKey = -1;

            //Make sure we have what we need..
            if (-1 == _clientKeyId
                || -1 == (hKey = _remoting.Reg_OpenKey(_clientKeyId, Resources.CONNECTIONS_KEY + "\\" + _sConnName, true)))
            {
                return false;
            }

            // Every section is written even if an earlier one reports failure. The result is false
            // if any section failed, which lets one bad section leave the others saved.
            if (!SaveConnSettings(hKey))
                retVal = false;

            if (!SaveDisplaySettings(hKey))
                retVal = false;

            if (!SaveLocalResourceSettings(hKey))
                retVal = false;

            if (!SaveProgramSettings(hKey))
                retVal = false;

            if (!SaveExperienceSettings(hKey))
                retVal = false;

            if (!SaveAdvancedSettings(hKey))
                retVal = false;

            if (!SaveMiscSettings(hKey))
                retVal = false;

            return retVal;
        }
        #endregion
    }
}
