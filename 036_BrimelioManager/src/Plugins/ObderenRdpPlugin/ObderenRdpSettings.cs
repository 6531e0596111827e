/*
 * Holds one remote desktop connection's settings in memory and copies them to and from a registry
 * key named after the connection, under RDESKTOP_CONNECTIONS_KEY, reached through a
 * RemotingClient. GetSettings opens that key and fills the fields group by group (connection,
 * display, local resources, startup program, experience). SaveSettings creates the key and writes
 * the same groups back. Both need a positive client key id, and remoting set, before they are
 * called. Flags are stored as strings made by ConfigBool.ToNxcString and read back through the
 * registry value's Boolean view; the static lists give the accepted display, color, sound and
 * keyboard values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenRdpPlugin
{
    /// <summary>
    /// RDP Settings Information.
    /// </summary>
    public class ObderenRdpSettings
    {
        /// <summary>
        /// Shared by every Get and Save helper; it is only dereferenced once clientKeyId has passed
        /// the positive check in GetSettings or SaveSettings, so a null here is harmless until
        /// then.
        /// </summary>
        private RemotingClient remoting;
        /// <summary>
        /// -1 marks that no key is known; GetSettings and SaveSettings return false without
        /// touching the registry unless this is above zero.
        /// </summary>
        private int clientKeyId = -1;
        private bool isNewConnection = true;

        /* Required Settings */
        private string connection = "";
        /// <summary>
        /// Server and port are kept as the raw strings stored in the registry; the port is never
        /// parsed here, so an empty value stays empty.
        /// </summary>
        private string server = "";
        private string port = "";
        private bool valid = false;

        /* User Credentials */
        private bool autoReconnect = false;
        /// <summary>
        /// Gates the credential fields: username, password and domain are read only when the stored
        /// flag is true, and are saved as empty strings when it is false.
        /// </summary>
        private bool useCreds = false;
        private string username = "";
        private string password = "";
        private string domain = "";
        private bool forceNla = false;

        /* Display Settings */
        private string displaySize = "";
        /// <summary>
        /// The default "24" is one of the entries in ColorDepths.
        /// </summary>
        private string colorDepth = "24";
        /// <summary>
        /// -1 until GetDisplaySettings loads the stored DWord; the value is passed through
        /// unchanged on save.
        /// </summary>
        private int displayMode = -1;

        /* Local Resource Settings */
        private string soundBehavior = "local";
        /// <summary>
        /// Both defaults here are entries in the SoundBehavior and KeyboardBehavior lists.
        /// </summary>
        private string keyboardBehavior = "remote";
        private bool mapComPorts = true;
        private bool mapLPTPorts = true;
        private bool mapPrinters = false;
        private bool mapDrives = false;
        private bool mapSmartCards = false;
        private bool mapLocalDrive = false;

        /* Startup Application */
        private bool useProgram = false;
        /// <summary>
        /// Loaded only when the stored use-program flag is true, so otherwise these keep their
        /// earlier values.
        /// </summary>
        private string commandLine = "";
        private string workingDir = "";

        /* Experience */
        private RdpExperience experience = RdpExperience.LAN;
        private bool showDesktopBackground = true;
        private bool enableFontSmoothing = true;
        private bool showDesktopComposition = true;
        private bool showDragContents = true;
        private bool showAnimations = true;
        private bool enableVisualStyles = true;
        private bool enableCompression = true;
        private bool disableEncryption = false;
        private bool enableBitmapCaching = true;
        private bool isRDP5 = true;
        private bool enableRemoteFx = true;
        private bool useHwRendering = true;

        /// <summary>
        /// Leaves remoting null and clientKeyId at -1, so GetSettings and SaveSettings return false
        /// until both properties are set.
        /// </summary>
        public ObderenRdpSettings()
            : base()
        {
        }

        public ObderenRdpSettings(RemotingClient remoting, int clientKeyId)
            : this()
        {
            this.remoting = remoting;
            this.clientKeyId = clientKeyId;
        }

        /// <summary>
        /// connName becomes the registry subkey name and is also embedded in the launch arguments
        /// written by SaveConnSettings.
        /// </summary>
        public ObderenRdpSettings(RemotingClient remoting, int clientKeyId, string connName)
            : this(remoting, clientKeyId)
        {
            this.connection = connName;
        }

        public RemotingClient Remoting
        {
            get { return this.remoting; }
            set { this.remoting = value; }
        }

        public int ClientKeyId
        {
            get { return this.clientKeyId; }
            set { this.clientKeyId = value; }
        }

        public bool Valid
        {
            get { return this.valid; }
        }

        public bool IsNewConnection
        {
            get { return this.isNewConnection; }
            set { this.isNewConnection = value; }
        }

        public bool AutoReconnect
        {
            get { return this.autoReconnect; }
            set { this.autoReconnect = value; }
        }

        public string Connection
        {
            get { return this.connection; }
            set { this.connection = value; }
        }

        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        public string Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public bool UseCredentials
        {
            get { return this.useCreds; }
            set { this.useCreds = value; }
        }

        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        public string Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }

        public bool ForceNla
        {
            get { return this.forceNla; }
            set { this.forceNla = value; }
        }

        /// <summary>
        /// The setter accepts any string; the DisplaySizes list is not consulted by this class when
        /// a value is stored or loaded.
        /// </summary>
        public string DisplaySize/* in the form of '640x480' or '1024x768' */
        {
            get { return this.displaySize; }
            set { this.displaySize = value; }
        }

        public string ColorDepth/* should be '8', '15', '16', '24' or '32' */
        {
            get { return this.colorDepth; }
            set { this.colorDepth = value; }
        }

        public int DisplayMode
        {
            get { return this.displayMode; }
            set { this.displayMode = value; }
        }

        public string Sound/* should be 'off', 'local' or 'remote' */
        {
            get { return this.soundBehavior; }
            set { this.soundBehavior = value; }
        }

        public string Keyboard/* should be 'local', 'remote', 'fullscreen' */
        {
            get { return this.keyboardBehavior; }
            set { this.keyboardBehavior = value; }
        }

        public bool MapComPorts
        {
            get { return this.mapComPorts; }
            set { this.mapComPorts = value; }
        }

        public bool MapLPTPorts
        {
            get { return this.mapLPTPorts; }
            set { this.mapLPTPorts = value; }
        }

        public bool MapPrinters
        {
            get { return this.mapPrinters; }
            set { this.mapPrinters = value; }
        }

        public bool MapDrives
        {
            get { return this.mapDrives; }
            set { this.mapDrives = value; }
        }

        public bool MapSmartCards
        {
            get { return this.mapSmartCards; }
            set { this.mapSmartCards = value; }
        }

        public bool MapLocalDrive
        {
            get { return this.mapLocalDrive; }
            set { this.mapLocalDrive = value; }
        }

        public bool UseProgram
        {
            get { return this.useProgram; }
            set { this.useProgram = value; }
        }

        public string CommandLine
        {
            get { return this.commandLine; }
            set { this.commandLine = value; }
        }

        public string WorkingDirectory
        {
            get { return this.workingDir; }
            set { this.workingDir = value; }
        }

        public RdpExperience Experience
        {
            get { return this.experience; }
            set { this.experience = value; }
        }
        
        public bool ShowDesktopBackground
        {
            get { return this.showDesktopBackground; }
            set { this.showDesktopBackground = value; }
        }

        public bool EnableFontSmoothing
        {
            get { return this.enableFontSmoothing; }
            set { this.enableFontSmoothing = value; }
        }

        public bool ShowDesktopComposition
        {
            get { return  this.showDesktopComposition; }
            set { this.showDesktopComposition = value; }
        }

        public bool ShowDragContents
        {
            get { return this.showDragContents; }
            set { this.showDragContents = value; }
        }

        public bool ShowAnimations
        {
            get { return this.showAnimations; }
            set { this.showAnimations = value; }
        }

        public bool EnableVisualStyles
        {
            get { return this.enableVisualStyles; }
            set { this.enableVisualStyles = value; }
        }

        public bool EnableCompression
        {
            get { return this.enableCompression; }
            set { this.enableCompression = value; }
        }

        public bool DisableEncryption
        {
            get { return this.disableEncryption; }
            set { this.disableEncryption = value; }
        }

        public bool EnableBitmapCaching
        {
            get { return this.enableBitmapCaching; }
            set { this.enableBitmapCaching = value; }
        }

        public bool RDP5
        {
            get { return this.isRDP5; }
            set { this.isRDP5 = value; }
        }

        public bool EnableRemoteFx
        {
            get { return this.enableRemoteFx; }
            set { this.enableRemoteFx = value; }
        }

        public bool UseHwRendering
        {
            get { return this.useHwRendering; }
            set { this.useHwRendering = value; }
        }

        /// <summary>
        /// Acceptable Display Sizes
        /// </summary>
        public static List<string> DisplaySizes = new List<string>(new string[]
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
            ""
        });

        /// <summary>
        /// Acceptable Color Depths
        /// </summary>
        public static List<string> ColorDepths = new List<string>(new string[]
        {
            "8", "15", "16", "24", "32"
        });

        /// <summary>
        /// Acceptable Sound Behaviors
        /// </summary>
        public static List<string> SoundBehavior = new List<string>(new string[]
        {
            "local", "off", "remote"
        });

        /// <summary>
        /// Acceptable Keyboard Behaviors
        /// </summary>
        public static List<string> KeyboardBehavior = new List<string>(new string[]
        {
            "local", "remote", "fullscreen"
        });

        /// <summary>
        /// Fills the fields from the registry and returns true only if the key opened and every
        /// group reader returned true. For example, with clientKeyId 5, connection "lab" and
        /// Reg_OpenKey returning 12, all five groups read through handle 12 and the result is true.
        /// If the open returns 0 or less, the method returns false and leaves every field as it
        /// was.
        /// </summary>
        public bool GetSettings()
        {
            int pid = -1;

            // The checks run left to right and stop early, so no remote call is made for a
            // non-positive key id or an empty connection name; the handle is captured by the
            // assignment inside the last test.
            if (0 < clientKeyId &&
                !connection.IsEmpty() &&
                0 < (pid = remoting.Reg_OpenKey(clientKeyId, Resources.RDESKTOP_CONNECTIONS_KEY + "\\" + connection, false)))
            {
                // The single & evaluates every group even if an earlier one returns false, so all
                // readers always run once the key is open.
                return
                    this.GetConnSettings(pid) &
                    this.GetDisplaySettings(pid) &
                    this.GetLocalResourceSettings(pid) &
                    this.GetProgramSettings(pid) &
                    this.GetExperienceSettings(pid);
            }

            return false;
        }

        /// <summary>
        /// Unlike GetSettings, this does not reject an empty connection name. Path.Combine with an
        /// empty second part returns the base path alone, so the values would go to the connections
        /// key itself. The single &amp; again runs every writer.
        /// </summary>
        public bool SaveSettings()
        {
            int pid = -1;

            if (0 < clientKeyId &&
                0 < (pid = remoting.Reg_CreateKey(clientKeyId, Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, connection))))
            {
                /* Write all Settings to Registry */
                return
                    this.SaveConnSettings(pid) &
                    this.SaveDisplaySettings(pid) &
                    this.SaveLocalResourceSettings(pid) &
                    this.SaveProgramSettings(pid) &
                    this.SaveExperienceSettings(pid);
            }

            return false;
        }

        /// <summary>
        /// Reads server, port, the credential flag, the credentials when that flag is set, and the
        /// NLA flag; it always returns true. When the flag is false, username, password and domain
        /// keep whatever they held before.
        /// </summary>
        private bool GetConnSettings(int pid)
        {
            server = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SERVER).String;
            port = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PORT).String;

            // The assignment both stores the flag in useCreds and decides whether the credential
            // values are read.
            if (useCreds = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USECRED).Boolean)
            {
                /* Only Get Username, Password and Domain if Credentials are being Saved. */
                username = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USER).String;
                // The password is stored in encrypted form; NxcCrypto.Decrypt reverses the
                // NxcCrypto.Encrypt call made in SaveConnSettings.
                password = NxcCrypto.Decrypt(remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PASSWORD).String);
                domain = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DOMAIN).String;
            }

            forceNla = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_FORCE_NLA).Boolean;
            return true;
        }
        
        /// <summary>
        /// Writes the connection identity and credentials, then three executable and argument pairs
        /// that all point to RDESKTOP_EXE_PATH, and a per-user license flag. When useCreds is
        /// false, the user, password and domain values are overwritten with empty strings, so
        /// credentials from an earlier save do not survive.
        /// </summary>
        private bool SaveConnSettings(int pid)
        {
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_CONNNAME, connection);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_SERVER, server);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PORT, port);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_USECRED, ConfigBool.ToNxcString(useCreds));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_USER, useCreds ? username : "");
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PASSWORD, useCreds ? NxcCrypto.Encrypt(password) : "");
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_DOMAIN, useCreds ? domain : "");
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_FORCE_NLA, ConfigBool.ToNxcString(forceNla));
            
            /* Start on Startup Executable Information */
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_START_EXE, Resources.RDESKTOP_EXE_PATH);
            // For a connection named "lab" the arguments become -s 'lab'; the reconnect and delete
            // pairs below differ only in using -e and -d.
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_START_ARGS, "-s '" + connection + "'");
            
            /* Reconnect on Error Executable Information */
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PROP_EXE, Resources.RDESKTOP_EXE_PATH);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PROP_ARGS, "-e '" + connection + "'");
            
            /* Connection Deleted Executable Information */
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_DELETE_EXE, Resources.RDESKTOP_EXE_PATH);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_DELETE_ARGS, "-d '" + connection + "'");
            
            // Written as false on every save, whatever the other fields hold.
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PER_USER_LICENSE, ConfigBool.ToNxcString(false));
            
            return true;
        }

        /// <summary>
        /// Public, so it can be called on its own with a handle already opened elsewhere. The mode
        /// comes from the DWord view and size and color from the String view, none checked against
        /// the static lists.
        /// </summary>
        public bool GetDisplaySettings(int pid)
        {
            displayMode = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_MODE).DWord;
            displaySize = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SIZE).String;
            colorDepth = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COLOR).String;
            return true;
        }

        /// <summary>
        /// The mode is passed as decimal text with a DWord kind; for example 2 is sent as "2".
        /// </summary>
        public bool SaveDisplaySettings(int pid)
        {
            remoting.Reg_SetValue(pid, RegistryValueKind.DWord, Resources.RDESKTOP_VAL_MODE, displayMode.ToString());
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_SIZE, displaySize);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_COLOR, colorDepth);
            return true;
        }

        /// <summary>
        /// Sound and keyboard are taken as stored strings; the six mapping flags are read through
        /// the Boolean view that matches the ConfigBool strings written by
        /// SaveLocalResourceSettings.
        /// </summary>
        private bool GetLocalResourceSettings(int pid)
        {
            soundBehavior = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SOUND).String;
            keyboardBehavior = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_KEYBOARD).String;
            mapPrinters = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PRINTERS).Boolean;
            mapComPorts = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COMPORTS).Boolean;
            mapLPTPorts = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_LPTPORTS).Boolean;
            mapDrives = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DRIVES).Boolean;
            mapSmartCards = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_SMARTCARDS).Boolean;
            mapLocalDrive = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_LOCAL_DRIVE).Boolean;
            return true;
        }

        /// <summary>
        /// All values are written as String kind, with flags converted by ConfigBool.ToNxcString so
        /// GetLocalResourceSettings can read them back as booleans.
        /// </summary>
        private bool SaveLocalResourceSettings(int pid)
        {
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_SOUND, soundBehavior);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_KEYBOARD, keyboardBehavior);
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_PRINTERS, ConfigBool.ToNxcString(mapPrinters));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_COMPORTS, ConfigBool.ToNxcString(mapComPorts));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_LPTPORTS, ConfigBool.ToNxcString(mapLPTPorts));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_DRIVES, ConfigBool.ToNxcString(mapDrives));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_SMARTCARDS, ConfigBool.ToNxcString(mapSmartCards));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_LOCAL_DRIVE, ConfigBool.ToNxcString(mapLocalDrive));
            return true;
        }

        /// <summary>
        /// Mirrors the credential pattern: command line and working directory are read only when
        /// the stored flag is true, otherwise they keep their earlier values. Always returns true.
        /// </summary>
        private bool GetProgramSettings(int pid)
        {
            if (useProgram = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_USEPROGRAM).Boolean)
            {
                /* Only Getting Command Line and Working Directory if the User Wants to Launch a Program. */
                commandLine = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_CMD).String;
                workingDir = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_DIR).String;
            }

            return true;
        }

        /// <summary>
        /// The flag is always written, but when useProgram is false the command and directory
        /// values are not written at all. Unlike the credentials, any values from an earlier save
        /// stay in the registry.
        /// </summary>
        private bool SaveProgramSettings(int pid)
        {
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_USEPROGRAM, ConfigBool.ToNxcString(useProgram));

            if (useProgram)
            {
                /* Only Save Command Line and Working Directory if The User Wants to Launch a program. */
                remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_CMD, commandLine);
                remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_DIR, workingDir);
            }

            return true;
        }
        
        /// <summary>
        /// The local variable named experience hides the field, which is why the field is reached
        /// through this.experience. The named value is tried first and matched case-insensitively
        /// against each RdpExperience name, so a stored "lan" selects LAN. If nothing matches, the
        /// field stays unchanged. Only when that string is empty does the numeric performance value
        /// get used. The display flags are read afterwards in every case.
        /// </summary>
        private bool GetExperienceSettings(int pid)
        {
            RegistryValue experience = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_EXPERIENCE);

            // Both sides are lowercased, which is the form SaveExperienceSettings writes.
            if (!experience.String.IsEmpty())
            {
                foreach (RdpExperience experienceEnum in Enum.GetValues(typeof(RdpExperience)))
                {
                    if (experience.String.ToLower().Equals(experienceEnum.ToString().ToLower()))
                    {
                        this.experience = experienceEnum;
                    }
                }
            }
            else
            {
                // Falls back to the numeric form, reusing the local variable for the performance
                // value.
                experience = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_PERFORMANCE);

                if (!experience.Value.IsEmpty())
                {
                    // The DWord is cast straight to the enum rather than matched by name, so the
                    // number maps by the enum's underlying values.
                    this.experience = (RdpExperience)experience.DWord;
                }
            }

            showDesktopBackground = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_BACKGROUND).Boolean;
            enableFontSmoothing = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_FONT_SMOOTHING).Boolean;
            showDesktopComposition = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COMPOSITION).Boolean;
            showDragContents = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_FULL_WINDOW_DRAG).Boolean;
            showAnimations = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_MENU_ANIMATIONS).Boolean;
            enableVisualStyles = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_THEMING).Boolean;
            enableCompression = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_COMPRESSION).Boolean;
            // Caching counts as enabled if either of the two stored caching values is true;
            // SaveExperienceSettings writes the same flag to both.
            enableBitmapCaching = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_BITMAPCACHE).Boolean || remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_BMPCACHING).Boolean;
            enableRemoteFx = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_REMOTEFX).Boolean;
            useHwRendering = remoting.Reg_GetValue(pid, Resources.RDESKTOP_VAL_GDI_USE_HW).Boolean;

            return true;
        }
        
        /// <summary>
        /// Writes the experience in both forms, the lowercase name and the integer, so either
        /// branch of GetExperienceSettings finds it; on load the name wins. The remaining flags are
        /// saved as ConfigBool strings.
        /// </summary>
        private bool SaveExperienceSettings(int pid)
        {
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_EXPERIENCE, experience.ToString().ToLower());
            // The enum is cast to Int32 and sent as decimal text under the DWord kind, the value
            // read back by the fallback branch on load.
            remoting.Reg_SetValue(pid, RegistryValueKind.DWord, Resources.RDESKTOP_VAL_PERFORMANCE, ((Int32)experience).ToString());
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_BACKGROUND, ConfigBool.ToNxcString(showDesktopBackground));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_FONT_SMOOTHING, ConfigBool.ToNxcString(enableFontSmoothing));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_COMPOSITION, ConfigBool.ToNxcString(showDesktopComposition));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_FULL_WINDOW_DRAG, ConfigBool.ToNxcString(showDragContents));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_MENU_ANIMATIONS, ConfigBool.ToNxcString(showAnimations));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_THEMING, ConfigBool.ToNxcString(enableVisualStyles));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_COMPRESSION, ConfigBool.ToNxcString(enableCompression));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_BITMAPCACHE, ConfigBool.ToNxcString(enableBitmapCaching));
            // The same caching flag goes to the second value name, so the either-or read in
            // GetExperienceSettings gets matching values.
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_BMPCACHING, ConfigBool.ToNxcString(enableBitmapCaching));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_REMOTEFX, ConfigBool.ToNxcString(enableRemoteFx));
            remoting.Reg_SetValue(pid, RegistryValueKind.String, Resources.RDESKTOP_VAL_GDI_USE_HW, ConfigBool.ToNxcString(useHwRendering));
            return true;
        }
    }
}
