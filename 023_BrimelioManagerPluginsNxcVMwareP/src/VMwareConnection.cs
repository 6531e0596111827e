/*
 * Holds the settings of one VMware View connection and moves them to and from a per-uid registry
 * tree through RemotingClient.Instance. The static helpers open the client key or one connection
 * subkey below CONNECTIONS_REG_KEY, and a returned handle above zero counts as success.
 * EnumerateConnections lists subkeys that have a non-empty Description. Load builds a new instance
 * from one subkey, and Save writes the settings back under the subkey derived from the connection
 * name, together with launcher command lines. Delete removes a subkey, and Copy runs Load against
 * the source uid and then Save against the destination uid. Instances compare by value over their
 * settings, and Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Plugins.NxcVMwarePlugin
{
    public class VMwareConnection
        : ICloneable,
          IEquatable<VMwareConnection>
    {
        /// <summary>
        /// Root key for this client inside each uid's registry store. OpenClientKey opens it to
        /// check whether the client is present.
        /// </summary>
        public const string CLIENT_REG_KEY =
            "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Clients\\Registration\\VMware";

        /// <summary>
        /// Equals CLIENT_REG_KEY plus "\\Connections". Each connection is a direct subkey of this
        /// key, named by SubkeyName.
        /// </summary>
        public const string CONNECTIONS_REG_KEY =
            "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Clients\\Registration\\VMware\\Connections";

        /// <summary>
        /// The value names below are shared by Load, which reads them, and Save, which writes them.
        /// Renaming one stops Load from finding data that was written under the old name.
        /// </summary>
        public const string CONNECTION_VALUE_NAME = "Description";
        public const string AUTO_CONNECT_VALUE_NAME = "EnableAutoConnect";
        public const string AUTO_RECONNECT_VALUE_NAME = "EnableAutoReconnect";
        public const string SERVER_VALUE_NAME = "VMwareServerURL";
        public const string DESKTOP_VALUE_NAME = "DesktopName";
        public const string USE_CREDS_VALUE_NAME = "UseSavedCredentials";
        public const string DOMAIN_VALUE_NAME = "Domain";
        public const string USERNAME_VALUE_NAME = "UserName";
        public const string PASSWORD_VALUE_NAME = "Password";
        public const string MODE_VALUE_NAME = "Mode";
        public const string PROTOCOL_VALUE_NAME = "Protocol";
        public const string INTERACTIVE_VALUE_NAME = "Interactive";
        public const string MENU_BAR_VALUE_NAME = "MenuBar";
        public const string ONCE_VALUE_NAME = "Once";
        public const string USB_TRACE_VALUE_NAME = "USBTrace";
        public const string IMAGE_CACHE_VALUE_NAME = "ImgCacheSz";
        public const string SHOW_CACHE_VALUE_NAME = "ShowCacheHits";
        public const string RDP_EXPERIENCE_VALUE_NAME = "RDPExp";
        public const string SOUND_REDIRECT_VALUE_NAME = "Sound";
        public const string SMART_CARD_VALUE_NAME = "SmartCard";

        public const string VMWARE_PACKAGE_PATH = "/usr/X11R6/VMware/";
        public const string VMWARE_VERSION_PATH = "/usr/X11R6/VMware/.edition";
        public const string VMWARE_EXE_PATH = "/usr/X11R6/VMware/VMConfig";
        /// <summary>
        /// VMWARE_EXE_PATH is the program that Save registers for the Delete, Properties and Start
        /// actions of each connection.
        /// </summary>
        public const string VMWARE_START_PATH = "/usr/X11R6/VMware/start_vmware";


        /// <summary>
        /// Starts as "" rather than null, so SubkeyName can call Replace on a fresh instance
        /// without throwing.
        /// </summary>
        private string connName = "";
        private bool useStoredCreds = false;
        private Protocol protocol;
        private RdpExperience rdpExperience;

        public string ConnectionName
        {
            get { return connName; }
            set { connName = value; }
        }

        /// <summary>
        /// Example: "Sales Desk 2" becomes "Sales_Desk_2". Only spaces are replaced, so "Front
        /// Desk" and "Front_Desk" map to the same subkey, and saving one overwrites the other.
        /// </summary>
        public string SubkeyName
        {
            // Value is used as registry sub key name, which cannot contain space characters.
            get { return connName.Replace(' ', '_'); }
        }

        // MARK: Boolean properties

        public bool AutoConnect { get; set; }

        public bool AutoReconnect { get; set; }

        // MARK: String properties

        private string serverUrl = "";
        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }

        private string desktopName = "";
        public string DesktopName
        {
            get { return desktopName; }
            set { desktopName = value; }
        }

        /// <summary>
        /// When false, Save blanks the Domain, UserName and Password values instead of writing the
        /// properties.
        /// </summary>
        public bool UseStoredCredentials
        {
            get { return useStoredCreds; }
            set { useStoredCreds = value; }
        }

        private string domain = "";
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        private string username = "";
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// Held as plain text in memory. Save passes it through NxcCrypto.Encrypt, and Load trims
        /// the stored value and passes it through NxcCrypto.Decrypt.
        /// </summary>
        private string password = "";
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        // MARK: Misc Properties

        private DisplayMode displayMode = DisplayMode.Prompt;
        public DisplayMode DisplayMode
        {
            get { return displayMode; }
            set { displayMode = value; }
        }

        public Protocol Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        public bool Interactive { get; set; }

        public bool DisplayMenuBar { get; set; }

        /// <summary>
        /// Defaults to true and is persisted under the value name "Once".
        /// </summary>
        private bool disconnectOnLogoff = true;
        public bool DisconnectOnLogoff
        {
            get { return disconnectOnLogoff; }
            set { disconnectOnLogoff = value; }
        }

        public bool LogUsbDebugging { get; set; }

        /// <summary>
        /// Defaults to 50 and is persisted as a DWord.
        /// </summary>
        public int imageCache = 50;
        public int ImageCache
        {
            get { return imageCache; }
            set { imageCache = value; }
        }

        public bool ShowCacheHits { get; set; }

        public RdpExperience RdpExperience
        {
            get { return rdpExperience; }
            set { rdpExperience = value; }
        }

        /// <summary>
        /// Defaults to true for new connections and for a Load whose subkey can't be opened.
        /// </summary>
        private bool rdpSoundRedirection = true;
        public bool RdpSoundRedirection
        {
            get { return rdpSoundRedirection; }
            set { rdpSoundRedirection = value; }
        }

        public bool RdpEnableSmartCardSupport { get; set; }


        public VMwareConnection()
        {
        }


        #region Loading / Saving

        /// <summary>
        /// Returns -1 when the uid's root can't be opened. Otherwise it returns whatever
        /// Reg_OpenKey gives back, and callers treat only values above zero as an open key. Passing
        /// create as true lets missing keys be made along the way.
        /// </summary>
        public static int OpenClientKey(int uid, bool create = false)
        {
            var controller = RemotingClient.Instance;

            var rootHandle = controller.Reg_OpenRoot(uid, create);
            if (rootHandle <= 0)
                return -1;
            return controller.Reg_OpenKey(rootHandle, VMwareConnection.CLIENT_REG_KEY, create);
        }

        /// <summary>
        /// Example: subkey "Sales_Desk_2" opens CONNECTIONS_REG_KEY + "\\Sales_Desk_2". The return
        /// convention matches OpenClientKey, with -1 when the root fails.
        /// </summary>
        public static int OpenConnectionKey(int uid, string subkey, bool create = false)
        {
            int rootHandle;
            var controller = RemotingClient.Instance;
            if ((rootHandle = controller.Reg_OpenRoot(uid, create)) > 0)
                return controller.Reg_OpenKey(rootHandle, VMwareConnection.CONNECTIONS_REG_KEY + "\\" + subkey, create);
            return -1;
        }

        /// <summary>
        /// Gets the Connections subkey.
        /// which contains the client connections with 
        /// Description values.
        /// </summary>
        public static List<ClientConnection> EnumerateConnections(int uid)
        {
            int rootHandle = -1;
            int connectionsHandle = -1;
            int connectionHandle = -1;

            var controller = RemotingClient.Instance;
            var connections = new List<ClientConnection>();

            // Both opens must succeed; if either does not, the empty list is returned. The opens
            // use create as false, so listing never creates keys.
            if ((rootHandle = controller.Reg_OpenRoot(uid, false)) > 0
                && (connectionsHandle = controller.Reg_OpenKey(rootHandle, VMwareConnection.CONNECTIONS_REG_KEY, false)) > 0)
            {
                var subkeys = controller.Reg_EnumerateSubKeys(connectionsHandle);
                foreach (var subkey in subkeys)
                {
                    // Each subkey is opened on its own, and a subkey that fails to open is skipped
                    // without any error.
                    if ((connectionHandle = controller.Reg_OpenKey(connectionsHandle, subkey, false)) > 0)
                    {
                        // The Description value is the display name. Subkeys whose Description is
                        // empty are left out, even if other values exist.
                        var name = controller.Reg_GetValue(connectionHandle, VMwareConnection.CONNECTION_VALUE_NAME).String;
                        if (!name.IsEmpty())
                            connections.Add(new ClientConnection("NxcVMware", subkey, name, uid));
                    }
                }
            }
            return connections;
        }

        /// <summary>
        /// Determines whether the specified connection exists.
        /// </summary>
        public static bool Exists(int uid, string subkey)
        {
            try
            {
                // Opens with create as false, so asking whether a connection exists never creates
                // its key.
                return 0 < OpenConnectionKey(uid, subkey);
            }
            catch (Exception ex)
            {
                // A failure while opening is logged and reported as "does not exist".
                ConsoleLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Load the properties of the client connection.
        /// </summary>
        public static VMwareConnection Load(int uid, string subkey)
        {
            int handle = -1;
            var controller = RemotingClient.Instance;

            // If the subkey can't be opened, the caller gets this default instance: empty name,
            // Prompt display mode, image cache 50, disconnect on logoff and sound redirection on.
            VMwareConnection properties = new VMwareConnection();
            string s = "";
            // Values are read one after another, so an exception partway through leaves the
            // earlier properties filled and the later ones at their defaults.
            try
            {
                // Open Connection key under Settings.
                if ((handle = OpenConnectionKey(uid, subkey)) > 0)
                {
                    // Auto Connect. False/0 if not present.
                    properties.AutoConnect = controller.Reg_GetValue(handle, AUTO_CONNECT_VALUE_NAME).Boolean;
                    // Auto Reconnect.
                    properties.AutoReconnect = controller.Reg_GetValue(handle, AUTO_RECONNECT_VALUE_NAME).Boolean;
                    // Title is Description value at client.
                    properties.ConnectionName = controller.Reg_GetValue(handle, CONNECTION_VALUE_NAME).String;
                    // Server.
                    properties.ServerUrl = controller.Reg_GetValue(handle, SERVER_VALUE_NAME).String;
                    // Desktop Name.
                    properties.DesktopName = controller.Reg_GetValue(handle, DESKTOP_VALUE_NAME).String;
                    // Use saved credentials.
                    properties.UseStoredCredentials = controller.Reg_GetValue(handle, USE_CREDS_VALUE_NAME).Boolean;
                    // Domain.
                    properties.Domain = controller.Reg_GetValue(handle, DOMAIN_VALUE_NAME).String;
                    // Username.
                    properties.Username = controller.Reg_GetValue(handle, USERNAME_VALUE_NAME).String;
                    // Password is stored encrypted.
                    properties.Password = NxcCrypto.Decrypt(controller.Reg_GetValue(handle, PASSWORD_VALUE_NAME).String.Trim());
                    // Get Display Mode
                    properties.DisplayMode = (DisplayMode)controller.Reg_GetValue(handle, MODE_VALUE_NAME).DWord;
                    // Get Protocol Value
                    if (!string.IsNullOrWhiteSpace(s = controller.Reg_GetValue(handle, PROTOCOL_VALUE_NAME).String))
                        properties.Protocol = EnumHelper.Parse<Protocol>(s, false);
                    // Interactive.
                    properties.Interactive = controller.Reg_GetValue(handle, INTERACTIVE_VALUE_NAME).Boolean;
                    // Display Menu Bar.
                    properties.DisplayMenuBar = controller.Reg_GetValue(handle, MENU_BAR_VALUE_NAME).Boolean;
                    // Disconnect on Logoff.
                    properties.DisconnectOnLogoff = controller.Reg_GetValue(handle, ONCE_VALUE_NAME).Boolean;
                    // USB Debugging.
                    properties.LogUsbDebugging = controller.Reg_GetValue(handle, USB_TRACE_VALUE_NAME).Boolean;
                    // Image Cache.
                    properties.ImageCache = controller.Reg_GetValue(handle, IMAGE_CACHE_VALUE_NAME).DWord;
                    // Show Cache Hits.
                    properties.ShowCacheHits = controller.Reg_GetValue(handle, SHOW_CACHE_VALUE_NAME).Boolean;
                    // RDP Experience.
                    if (!string.IsNullOrWhiteSpace(s = controller.Reg_GetValue(handle, RDP_EXPERIENCE_VALUE_NAME).String))
                        properties.RdpExperience = EnumHelper.Parse<RdpExperience>(s, false);
                    // Sound.
                    properties.RdpSoundRedirection = controller.Reg_GetValue(handle, SOUND_REDIRECT_VALUE_NAME).Boolean;
                    // Smart Card.
                    properties.RdpEnableSmartCardSupport = controller.Reg_GetValue(handle, SMART_CARD_VALUE_NAME).Boolean;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so Load always returns an instance.
                ConsoleLog.LogException(ex, true);
            }
            return properties;
        }

        /// <summary>
        /// Save the properties of the client connection.
        /// </summary>
        public void Save(int uid)
        {
            // Writes nothing and reports nothing when the key can't be opened or created.
            int handle = -1;
            var controller = RemotingClient.Instance;

            // Open Connection key under Settings.
            if ((handle = VMwareConnection.OpenConnectionKey(uid, this.SubkeyName, true)) > 0)
            {
                // Description keeps the name with its spaces. The subkey name is the underscored
                // SubkeyName, which is why EnumerateConnections returns both.
                controller.Reg_SetValue(handle, RegistryValueKind.String, CONNECTION_VALUE_NAME, ConnectionName);
                // Auto Connect. False/0 if not present.
                controller.Reg_SetValue(handle, RegistryValueKind.DWord, AUTO_CONNECT_VALUE_NAME, ConfigBool.ToIntString(AutoConnect));
                // AutoReconnect
                controller.Reg_SetValue(handle, RegistryValueKind.DWord, AUTO_RECONNECT_VALUE_NAME, ConfigBool.ToIntString(AutoReconnect));
                // Server, always set since it may be cleared.
                controller.Reg_SetValue(handle, RegistryValueKind.String, SERVER_VALUE_NAME, ServerUrl);
                // Desktop, always set since it may be cleared.
                controller.Reg_SetValue(handle, RegistryValueKind.String, DESKTOP_VALUE_NAME, DesktopName);
                // Use Credentials.
                controller.Reg_SetValue(handle, RegistryValueKind.String, USE_CREDS_VALUE_NAME, ConfigBool.ToNxcString(this.UseStoredCredentials));
                // Credentials.
                if (UseStoredCredentials)
                {
                    // Credentials are written only while stored credentials are enabled.
                    controller.Reg_SetValue(handle, RegistryValueKind.String, DOMAIN_VALUE_NAME, Domain);
                    controller.Reg_SetValue(handle, RegistryValueKind.String, USERNAME_VALUE_NAME, Username);
                    controller.Reg_SetValue(handle, RegistryValueKind.String, PASSWORD_VALUE_NAME, NxcCrypto.Encrypt(Password));
                }
                else
                {
                    // Clears any credentials saved earlier when stored credentials are turned off,
                    // so a previous password doesn't stay in the key.
                    controller.Reg_SetValue(handle, RegistryValueKind.String, DOMAIN_VALUE_NAME, "");
                    controller.Reg_SetValue(handle, RegistryValueKind.String, USERNAME_VALUE_NAME, "");
                    controller.Reg_SetValue(handle, RegistryValueKind.String, PASSWORD_VALUE_NAME, "");
                }
                // Display Mode
                controller.Reg_SetValue(handle, RegistryValueKind.DWord, MODE_VALUE_NAME, ((int)this.DisplayMode).ToString());
                // Protocol
                controller.Reg_SetValue(handle, RegistryValueKind.String, PROTOCOL_VALUE_NAME, this.protocol.ToString());
                // Interactive.
                controller.Reg_SetValue(handle, RegistryValueKind.String, INTERACTIVE_VALUE_NAME, ConfigBool.ToNxcString(this.Interactive));
                // Display Menu Bar.
                controller.Reg_SetValue(handle, RegistryValueKind.String, MENU_BAR_VALUE_NAME, ConfigBool.ToNxcString(this.DisplayMenuBar));
                // Disconnect on Logoff.
                controller.Reg_SetValue(handle, RegistryValueKind.String, ONCE_VALUE_NAME, ConfigBool.ToNxcString(this.DisconnectOnLogoff));
                // USB Debugging.
                controller.Reg_SetValue(handle, RegistryValueKind.String, USB_TRACE_VALUE_NAME, ConfigBool.ToNxcString(this.LogUsbDebugging));
                // Image Cache.
                controller.Reg_SetValue(handle, RegistryValueKind.DWord, IMAGE_CACHE_VALUE_NAME, this.ImageCache.ToString());
                // Show Cache Hits
                controller.Reg_SetValue(handle, RegistryValueKind.String, SHOW_CACHE_VALUE_NAME, ConfigBool.ToNxcString(this.ShowCacheHits));
                // RDP Experience.
                controller.Reg_SetValue(handle, RegistryValueKind.String, RDP_EXPERIENCE_VALUE_NAME, this.RdpExperience.ToString());
                // RDP Sound Redirection
                controller.Reg_SetValue(handle, RegistryValueKind.String, SOUND_REDIRECT_VALUE_NAME, ConfigBool.ToNxcString(this.RdpSoundRedirection));
                // RDP Smart Card
                controller.Reg_SetValue(handle, RegistryValueKind.String, SMART_CARD_VALUE_NAME, ConfigBool.ToNxcString(this.RdpEnableSmartCardSupport));

                // Delete
                controller.Reg_SetValue(handle, RegistryValueKind.String, "DeleteExe", VMWARE_EXE_PATH);
                // Each launcher argument quotes the subkey name. Example: subkey "Sales_Desk_2"
                // gives "-d 'Sales_Desk_2'", and the Properties and Start entries below use -e and
                // -s the same way.
                controller.Reg_SetValue(handle, RegistryValueKind.String, "DeleteCmdLineArgs", string.Format("-d '{0}'", SubkeyName));
                // Properties
                controller.Reg_SetValue(handle, RegistryValueKind.String, "PropertiesExe", VMWARE_EXE_PATH);
                controller.Reg_SetValue(handle, RegistryValueKind.String, "PropertiesCmdLineArgs", string.Format("-e '{0}'", SubkeyName));
                // Start
                controller.Reg_SetValue(handle, RegistryValueKind.String, "StartExe", VMWARE_EXE_PATH);
                controller.Reg_SetValue(handle, RegistryValueKind.String, "StartCmdLineArgs", string.Format("-s '{0}'", SubkeyName));
            }
        }

        /// <summary>
        /// Deletes the connection subkey
        /// </summary>
        public static void Delete(int uid, string subkey)
        {
            // Opens without create, so deleting a missing connection does nothing.
            int handle = -1;
            if ((handle = VMwareConnection.OpenConnectionKey(uid, subkey)) > 0)
                RemotingClient.Instance.Reg_DeleteKey(handle);
        }

        /// <summary>
        /// Copy the specified source connection configuration
        /// to the destination client with the same name as source.
        /// </summary>
        public static void Copy(int srcid, string subkey, int dstid)
        {
            // The destination subkey comes from the loaded ConnectionName through SubkeyName, not
            // from the subkey argument. It matches the source subkey only when that subkey equals
            // the Description with spaces underscored.
            var connection = VMwareConnection.Load(srcid, subkey);
            connection.Save(dstid);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy of every field. The string fields share
            // references, which is harmless because strings are immutable.
            return this.MemberwiseClone();
        }

        #endregion

        #region IEquatable<VMwareConnection> Members

        public override bool Equals(Object obj)
        {
            // "obj is VMwareConnection" is false for null and for other types, so both cases
            // return false before the typed Equals runs.
            return obj is VMwareConnection && Equals(obj as VMwareConnection);
        }

        public bool Equals(VMwareConnection other)
        {
            // The cast selects the overloaded == below. It returns true only for a null other,
            // because both-null is the only case where ReferenceEquals holds here, so a null other
            // makes this method return false. For a non-null other, the operator returns false
            // before it can call back into Equals, so there is no recursion.
            if (other == (VMwareConnection)null)
                return false;

            // Connection name, server, desktop, domain and user name compare case-insensitively.
            // Password compares exactly. The remaining flags, enums and ImageCache must match
            // value for value.
            return ConnectionName.EqualsIgnoreCase(other.ConnectionName)
                && ServerUrl.EqualsIgnoreCase(other.ServerUrl)
                && DesktopName.EqualsIgnoreCase(other.DesktopName)
                && UseStoredCredentials.Equals(other.UseStoredCredentials)
                && Domain.EqualsIgnoreCase(other.Domain)
                && Username.EqualsIgnoreCase(other.Username)
                && Password.Equals(other.Password)
                && this.DisplayMode.Equals(other.DisplayMode) // Enum type
                && this.protocol.Equals(other.protocol) // Enum type
                && Interactive.Equals(other.Interactive)
                && DisplayMenuBar.Equals(other.DisplayMenuBar)
                && DisconnectOnLogoff.Equals(other.DisconnectOnLogoff)
                && LogUsbDebugging.Equals(other.LogUsbDebugging)
                && ImageCache.Equals(other.ImageCache)
                && ShowCacheHits.Equals(other.ShowCacheHits)
                && this.RdpExperience.Equals(other.RdpExperience) // Enum type
                && RdpSoundRedirection.Equals(other.RdpSoundRedirection)
                && RdpEnableSmartCardSupport.Equals(other.RdpEnableSmartCardSupport);
        }

        /// <summary>
        /// ReferenceEquals covers both "same instance" and "both null" in one check.
        /// </summary>
        public static bool operator ==(VMwareConnection a, VMwareConnection b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            // Reached only with two distinct non-null instances, so the typed Equals does the
            // property comparison.
            return a.Equals(b);
        }

        public static bool operator !=(VMwareConnection a, VMwareConnection b)
        {
            // Defined as the exact negation of ==, so the null handling above applies here too.
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
