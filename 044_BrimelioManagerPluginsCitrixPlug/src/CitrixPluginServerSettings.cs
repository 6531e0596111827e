using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Client;
using Microsoft.Win32;

namespace Brimelio.Manager.Plugins.CitrixPlugin
{
    /// <summary>
    /// Represents Citrix Receiver for Windows server settings to configure.
    /// </summary>
    [Serializable()]
    public class CitrixPluginServerSettings : ICloneable, IEquatable<CitrixPluginServerSettings>
    {
        /// <summary>
        /// <para type="description">Gets the settings name.</para>
        /// </summary>
        public const string Name = "CitrixPluginServerSettings";

        /// <summary>
        /// <para type="description">Gets the settings description.</para>
        /// </summary>
        public const string Description = "Citrix Online Plug-in Server Settings";

        /// <summary>
        /// <para type="description">Gets the absolute path to the key data.</para>
        /// </summary>
        public const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Citrix\PNAgent";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Server Address" (server/URL to config).</para>
        /// </summary>
        public const string ServerURLValueName = "ServerURL";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Server Address" equivalent setting.</para>
        /// </summary>
        public const string ServerURLDisplay = "Server Address";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Server Address" configuration setting.</para>
        /// </summary>
        public const string ServerURLExplain = "Specifies the server address that hosts the configuration file.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Enable Pass Through" (auto-login using cookie).</para>
        /// </summary>
        public const string EnablePassThroughValueName = "EnablePassThrough";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Logon Method" (authentication method).</para>
        /// </summary>
        public const string LogonMethodValueName = "LogonMethod";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Logon Method" equivalent setting.</para>
        /// </summary>
        public const string LogonMethodDisplay = "Logon Mode";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Logon Method" configuration setting.</para>
        /// </summary>
        public const string LogonMethodExplain = "Specifies the method by which to authenticate published resources.";

        /// <summary>
        /// <para type="description">Value to signify use of HTTP protocol.</para>
        /// </summary>
        public const string HTTP = "http://";

        /// <summary>
        /// <para type="description">Value to signify use of HTTPS protocol.</para>
        /// </summary>
        public const string HTTPS = "https://";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Enable Start Menu Shortcuts" option.</para>
        /// </summary>
        public const string StartMenuDisplayEnabledValueName = "StartMenuDisplayEnabled";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Enable Start Menu Shortcuts" equivalent setting.</para>
        /// </summary>
        public const string StartMenuDisplayEnabledDisplay = "Show applications in Start Menu";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Enable Start Menu Shortcuts" configuration setting.</para>
        /// </summary>
        public const string StartMenuDisplayEnabledExplain = "Display shortcuts in the Windwows Start menu.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Start Menu shortcut root folder" option.</para>
        /// </summary>
        public const string StartMenuRootValueName = "StartMenuRoot";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Additional 'Start' menu folder to create" option.</para>
        /// </summary>
        public const string StartMenuDisplayRootFolderValueName = "StartMenuDisplayRootFolder";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Additional 'Start' menu folder to create" equivalent setting.</para>
        /// </summary>
        public const string StartMenuDisplayRootFolderDisplay = "Additonal submenu";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Additional 'Start' menu folder to create" configuration setting.</para>
        /// </summary>
        public const string StartMenuDisplayRootFolderExplain = "Create a custom folder for shortcuts in the 'Start' menu > 'Programs' submenu.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Display Apps in Desktop folder" option.</para>
        /// </summary>
        public const string DesktopDisplayEnabledValueName = "DesktopDisplayEnabled";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Display Apps in Desktop folder" equivalent setting.</para>
        /// </summary>
        public const string DesktopDisplayEnabledDisplay = "Show applications on desktop";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Display Apps in Desktop folder" configuration setting.</para>
        /// </summary>
        public const string DesktopDisplayEnabledExplain = "Create application shortcuts in a desktop folder.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Desktop shortcut root folder" option.</para>
        /// </summary>
        public const string DesktopNameValueName = "DesktopName";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Desktop shortcut root folder" equivalent setting.</para>
        /// </summary>
        public const string DesktopNameDisplay = "Desktop folder";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Desktop shortcut root folder" configuration setting.</para>
        /// </summary>
        public const string DesktopNameExplain = "Create a desktop folder with the specified name to contain shortcuts.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Display Apps in System Tray" option.</para>
        /// </summary>
        public const string SystemTrayDisplayEnabledValueName = "SystemTrayDisplayEnabled";

        /// <summary>
        /// <para type="description">Gets the text to display in the the Grid representing "Display Apps in System Tray" equivalent setting.</para>
        /// </summary>
        public const string SystemTrayDisplayEnabledDisplay = "Display applications in notification area";

        /// <summary>
        /// <para type="description">Gets the text to display in the Help View representing "Display Apps in System Tray" configuration setting.</para>
        /// </summary>
        public const string SystemTrayDisplayEnabledExplain = "List application shortcuts in the 'Applications' option of the online plug-in menu.";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Reconnect From Button Active" option.</para>
        /// </summary>
        public const string ReconnectFromButtonActiveValueName = "ReconnectFromButtonActive";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Reconnect From Button Disconnected" option.</para>
        /// </summary>
        public const string ReconnectFromButtonDisconnectedValueName = "ReconnectFromButtonDisconnected";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Reconnect From Logon Active" option.</para>
        /// </summary>
        public const string ReconnectFromLogonActiveValueName = "ReconnectFromLogonActive";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Reconnect From Logon Disconnected" option.</para>
        /// </summary>
        public const string ReconnectFromLogonDisconnectedValueName = "ReconnectFromLogonDisconnected";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Server URL Entered" option.</para>
        /// </summary>
        public const string ServerURLEnteredValueName = "ServerURLEntered";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "Server URL List Users" option.</para>
        /// </summary>
        public const string ServerURLListUsersValueName = "ServerURLListUsers";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "User Audio Settings" option.</para>
        /// </summary>
        public const string UserAudioSettingValueName = "UserAudioSetting";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "User Display Dimensions" option.</para>
        /// </summary>
        public const string UserDisplayDimensionsValueName = "UserDisplayDimensions";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "User Key Combinations Pass Though" option.</para>
        /// </summary>
        public const string UserKeyCombosPassthroughValueName = "UserKeyCombosPassthrough";

        /// <summary>
        /// <para type="description">Gets the name of the value that represents "User Colour Depths" option.</para>
        /// </summary>
        public const string UserColourDepthsValueName = "UserColourDepths";

        #region General Page

        /// <summary>
        /// Server where remote applications reside.
        /// </summary>
        protected string serverURL = string.Empty;

        /// <summary>
        /// Load and Save find this property through RegistryValueInfo, so that attribute's name is
        /// the registry value read and written. The category, display name and description repeat
        /// the ServerURL constants above and must be changed together with them.
        /// </summary>
        [Category("Server Options")]
        [RegistryValueInfo("ServerURL")]
        [DisplayName("Server Address")]
        [Description("Specifies the server address that hosts the configuration file.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string ServerURL
        {
            get { return this.serverURL; }
            // Null is accepted here; Save skips properties whose value is null, so a null address
            // leaves any stored value in place.
            set { this.serverURL = value; }
        }
        #endregion

        #region Default Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CitrixPluginServerSettings()
        {
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // This is a shallow copy; the only field is an immutable string, so the copy does not
            // change when the original is edited.
            return this.MemberwiseClone();
        }
        #endregion

        #region Object Equality and Comparison Methods
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current instance.</param>
        /// <returns>true if the specified <see cref="System.Object"/> is equal to the current instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal, and the typed overload below does the field
            // comparison.
            if (null == obj) return false;
            CitrixPluginServerSettings other = (obj as CitrixPluginServerSettings);
            return (null != (object)other) && (this.Equals(other));
        }

        /// <summary>
        /// Determines whether the specified <see cref="CitrixPluginServerSettings"/> is equal to the current instance.
        /// </summary>
        /// <param name="other">The <see cref="CitrixPluginServerSettings"/> to compare with the current instance.</param>
        /// <returns>true if the specified <see cref="CitrixPluginServerSettings"/> is equal to the current instance; otherwise, false.</returns>
        public bool Equals(CitrixPluginServerSettings other)
        {
            // This uses the overloaded ==. Its reference check returns true only when both sides
            // are null, so the call does not recurse back into Equals.
            if (other == (CitrixPluginServerSettings)null) return false;

            // Ordinal string equality is used, so null and an empty address are different values.
            return this.ServerURL == other.ServerURL;
        }

        /// <summary>
        /// Indicates whether or not the two given instances are equal.
        /// </summary>
        /// <param name="a">CitrixPluginServerSettings on the left side of the operator.</param>
        /// <param name="b">CitrixPluginServerSettings on the right side of the operator.</param>
        /// <returns>true if the instances are equal; otherwise, false.</returns>
        public static bool operator ==(CitrixPluginServerSettings a, CitrixPluginServerSettings b)
        {
            // This covers the same instance and the case of two nulls. The object casts below keep
            // the null test from calling this operator again.
            if (ReferenceEquals(a, b)) return true;

            if (
                ((object)a == null) ||
                ((object)b == null)
                ) return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Indicates whether or not the two given instances are not equal.
        /// </summary>
        /// <param name="a">CitrixPluginServerSettings on the left side of the operator.</param>
        /// <param name="b">CitrixPluginServerSettings on the right side of the operator.</param>
        /// <returns>true if the instances are not equal; otherwise, false.</returns>
        public static bool operator !=(CitrixPluginServerSettings a, CitrixPluginServerSettings b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion

        #region Registry Methods
        /// <summary>
        /// Determines whether or not there is a <see cref="CitrixPluginServerSettings"/> registered for the given client.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <returns>true if there is a <see cref="CitrixPluginServerSettings"/> instance registered; otherwise, false.</returns>
        public static bool Exists(int uid)
        {
            // A handle above zero means the key opened. The last argument is false, so the key is
            // not created. The path puts the settings name in front of the full key, for example
            // "CitrixPluginServerSettings\HKEY_LOCAL_MACHINE\Software\Citrix\PNAgent".
            return 0 < DBRegHelper.OpenRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, KeyName), false);
        }

        /// <summary>
        /// Return a list of <see cref="ClientConnection"/> corresponding to any associated settings.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <returns>A list of <see cref="ClientConnection"/> instance.</returns>
        public static List<ClientConnection> Enumerate(int uid)
        {
            // A client has at most one connection, always named by the Name constant.
            if (Exists(uid))
            {
                return new List<ClientConnection>()
                {
                    new ClientConnection(CitrixPluginServerSettings.Name, CitrixPluginServerSettings.Description, uid)
                };
            }

            return new List<ClientConnection>();
        }

        /// <summary>
        /// Retrieves saved settings for the given client.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <returns>The corresponding <see cref="CitrixPluginServerSettings"/> instance or null.</returns>
        public static CitrixPluginServerSettings Load(int uid)
        {
            int hkparent = -1;
            int hk = -1;
            CitrixPluginServerSettings retVal = null;
            RegistryValueInfoAttribute attrib = null;
            RegistryValue val = null;

            // If the key is missing this returns null, and callers such as Edit and GetSettings
            // receive that null.
            if (0 < (hkparent = DBRegHelper.OpenRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, KeyName), false)))
            {
                retVal = new CitrixPluginServerSettings();

                // The properties to read come from reflection, so a new registry-backed property
                // only needs the attribute.
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(retVal))
                {
                    // Read-only properties are skipped because they cannot be set.
                    if (!prop.IsReadOnly)
                    {
                        if (null != (attrib = prop.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute))
                        {
                            // An empty KeyPath means the value sits under the main key. If a
                            // subkey is named but will not open, the value is read from the main
                            // key instead.
                            if (!attrib.KeyPath.IsEmpty() &&
                                0 < (hk = DBRegHelper.OpenRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, attrib.KeyPath), false)))
                            {
                                val = DBRegHelper.GetRegValue(hk, attrib.ValueName);
                            }
                            else
                            {
                                val = DBRegHelper.GetRegValue(hkparent, attrib.ValueName);
                            }

                            // The property type chooses the RegistryValue accessor. Properties of
                            // any other type keep their default value.
                            if (prop.PropertyType == typeof(bool))
                            {
                                prop.SetValue(retVal, val.Boolean);
                            }
                            else if (prop.PropertyType == typeof(int))
                            {
                                prop.SetValue(retVal, val.DWord);
                            }
                            else if (prop.PropertyType.BaseType == typeof(Enum))
                            {
                                // A BaseType equal to Enum picks out enum types; their stored text
                                // is parsed without regard to case.
                                prop.SetValue(retVal, Enum.Parse(prop.PropertyType, val.String, true));
                            }
                            else if (prop.PropertyType == typeof(string))
                            {
                                prop.SetValue(retVal, val.String);
                            }
                            else if (prop.PropertyType == typeof(List<string>))
                            {
                                prop.SetValue(retVal, new List<string>(val.MultiString));
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Commits settings to registry.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <returns>true if the settings were successfully saved; otherwise, false.</returns>
        public bool Save(int uid)
        {
            int hkparent = -1;
            int hk = -1;
            RegistryValueInfoAttribute attrib = null;
            object val = null;

            // The last argument is true here, so the main key is created if it is absent.
            if (0 < (hkparent = DBRegHelper.OpenRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, KeyName), true)))
            {
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
                {
                    if (null != (attrib = (RegistryValueInfoAttribute)prop.Attributes[typeof(RegistryValueInfoAttribute)]))
                    {
                        // Null values are skipped, leaving whatever is already stored under that
                        // value name.
                        if (null != (val = prop.GetValue(this)))
                        {
                            if (!attrib.KeyPath.IsEmpty())
                            {
                                hk = DBRegHelper.OpenRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, attrib.KeyPath), true);
                            }
                            else
                            {
                                hk = hkparent;
                            }

                            // If a subkey fails to open, that property is skipped without an
                            // error, and the method still returns true.
                            if (0 < hk)
                            {
                                if (prop.PropertyType == typeof(bool))
                                {
                                    if (attrib.ValueKind == RegistryValueKind.DWord)
                                    {
                                        // Every scalar is written as a String kind. The
                                        // attribute's ValueKind only chooses which text form a
                                        // bool takes.
                                        DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, ConfigBool.ToIntString((bool)val));
                                    }
                                    else
                                    {
                                        DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, ConfigBool.ToLowerString((bool)val));
                                    }
                                }
                                else if (prop.PropertyType == typeof(int))
                                {
                                    DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, ((int)val).ToString());
                                }
                                else if (prop.PropertyType.BaseType == typeof(Enum))
                                {
                                    if (attrib.EnumAsInt32 || attrib.ValueKind == RegistryValueKind.DWord)
                                    {
                                        // The enum is written as its numeric text when EnumAsInt32
                                        // is set or the kind is DWord; otherwise its member name
                                        // is written.
                                        DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, ((int)val).ToString());
                                    }
                                    else
                                    {
                                        DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, val.ToString());
                                    }
                                }
                                else if (prop.PropertyType == typeof(string))
                                {
                                    DBRegHelper.SetRegValue(hk, RegistryValueKind.String, attrib.ValueName, val as string);
                                }
                                else if (prop.PropertyType == typeof(List<string>))
                                {
                                    // A string list is packed through RegistryValue so that it is
                                    // stored as a MultiString.
                                    RegistryValue rv = new RegistryValue();
                                    rv.MultiString = (val as List<string>).ToArray();
                                    DBRegHelper.SetRegValue(hk, RegistryValueKind.MultiString, attrib.ValueName, rv.Value);
                                }
                            }
                        }
                    }
                }
                // True means the main key opened, not that every property was written.
                return true;
            }

            return false;
        }
        #endregion

        #region Entry Utilities
        /// <summary>
        /// Copies one client's settings from one registered id to another.
        /// </summary>
        /// <param name="srcid">The id of the registered client that will have its settings copied.</param>
        /// <param name="dstid">The id of the registered client to be _assigned_ the copied settings.</param>
        public static void Copy(int srcid, int dstid)
        {
            int hkparent = -1;
            int hk = -1;

            // If the source has no settings, nothing happens and the destination is left
            // untouched.
            if (0 < (hkparent = DBRegHelper.OpenRegKey(srcid, Path.Combine(CitrixPluginServerSettings.Name, KeyName), false)))
            {
                // The destination is cleared first so that values it held but the source lacks do
                // not survive the copy.
                CitrixPluginServerSettings.Delete(dstid);

                // The destination key is recreated with create set to true before the subkeys are
                // duplicated into it.
                if (0 < (hk = DBRegHelper.OpenRegKey(dstid, Path.Combine(CitrixPluginServerSettings.Name, KeyName), true)))
                {
                    RemotingClient.Instance.Reg_DuplicateSubKeys(hkparent, hk, true);
                }
            }
        }

        /// <summary>
        /// Deletes one client's settings.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        public static void Delete(int uid)
        {
            // The key removed is the settings name joined with the first segment of KeyName, for
            // example "CitrixPluginServerSettings\HKEY_LOCAL_MACHINE", which covers more than the
            // PNAgent key.
            DBRegHelper.DeleteRegKey(uid, Path.Combine(CitrixPluginServerSettings.Name, KeyName.Split(new char[] { '\\' }).First()));
        }
        #endregion

        #region Setting Utilities
        /// <summary>
        /// Tries to parse a given URL string into parts.
        /// </summary>
        /// <param name="url">"URL" string to parse.</param>
        /// <param name="server">Parsed server value.</param>
        /// <param name="port">Parsed port value.</param>
        /// <param name="useSSL">Parsed protocol value.</param>
        /// <returns>true if string was parsed successfully; otherwise, false.</returns>
        public static bool TryParseServerURL(string url, out string server, out string port, out bool useSSL)
        {
            // str stays empty unless the url starts with a scheme. So "host:8080" with no http or
            // https prefix returns false.
            string str = string.Empty;

            server = string.Empty;
            port = string.Empty;
            // All outputs are set first, so callers get empty values and false on every failure
            // path.
            useSSL = false;

            try
            {
                if (!(url.IsEmpty()))
                {
                    // The assignment inside the condition records whether the scheme is https;
                    // https is tested first.
                    if (useSSL = url.StartsWith(HTTPS, StringComparison.OrdinalIgnoreCase)) str = url.Substring(HTTPS.Length);
                    else if (url.StartsWith(HTTP, StringComparison.OrdinalIgnoreCase)) str = url.Substring(HTTP.Length);

                    port = string.Empty;

                    if (str.Contains("/")) str = str.Remove(str.IndexOf('/'));

                    if (!(str.IsEmpty()))
                    {
                        if (!(str.Contains(":")))
                        {
                            server = str;
                        }
                        else
                        {
                            // Empty entries are dropped, so "host:" gives one part and "a:b:c"
                            // gives three. In both cases server stays empty, yet the method still
                            // returns true.
                            string[] parts = str.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                            if (parts.Length == 2)
                            {
                                server = parts[0];

                                int nPort = 0;
                                // A port that is not numeric leaves port empty while server is
                                // kept. A parsed port is normalised, so "08" becomes "8".
                                if (int.TryParse(parts[1], out nPort))
                                {
                                    port = nPort.ToString();
                                }
                            }
                        }

                        return true;
                    }
                }
            }
            catch { }

            return false;
        }
        #endregion
    }
}
