namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AdditionalSettingsValueName
        {
            get
            {
                return ResourceManager.GetString("AdditionalSettingsValueName", resourceCulture);
            }
        }

        internal static string AllUsersProfile
        {
            get
            {
                return ResourceManager.GetString("AllUsersProfile", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap authentication
        {
            get
            {
                object obj = ResourceManager.GetObject("authentication", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ClientExePath
        {
            get
            {
                return ResourceManager.GetString("ClientExePath", resourceCulture);
            }
        }

        internal static string ClientRegistrationKey
        {
            get
            {
                return ResourceManager.GetString("ClientRegistrationKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap colors
        {
            get
            {
                object obj = ResourceManager.GetObject("colors", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap colors15bit
        {
            get
            {
                object obj = ResourceManager.GetObject("colors15bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap colors16bit
        {
            get
            {
                object obj = ResourceManager.GetObject("colors16bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap colors24bit
        {
            get
            {
                object obj = ResourceManager.GetObject("colors24bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap colors256
        {
            get
            {
                object obj = ResourceManager.GetObject("colors256", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap colors32bit
        {
            get
            {
                object obj = ResourceManager.GetObject("colors32bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ConfigFileRegValue
        {
            get
            {
                return ResourceManager.GetString("ConfigFileRegValue", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap conn_settings
        {
            get
            {
                object obj = ResourceManager.GetObject("conn_settings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Icon connection16
        {
            get
            {
                object obj = ResourceManager.GetObject("connection16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon connection256
        {
            get
            {
                object obj = ResourceManager.GetObject("connection256", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon connection32
        {
            get
            {
                object obj = ResourceManager.GetObject("connection32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon connection32_alt
        {
            get
            {
                object obj = ResourceManager.GetObject("connection32_alt", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ConnectionsKey
        {
            get
            {
                return ResourceManager.GetString("ConnectionsKey", resourceCulture);
            }
        }

        internal static string ConnectionsRegPath
        {
            get
            {
                return ResourceManager.GetString("ConnectionsRegPath", resourceCulture);
            }
        }

        internal static string CurrentUserProfile
        {
            get
            {
                return ResourceManager.GetString("CurrentUserProfile", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap desktop
        {
            get
            {
                object obj = ResourceManager.GetObject("desktop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DesktopFolder
        {
            get
            {
                return ResourceManager.GetString("DesktopFolder", resourceCulture);
            }
        }

        internal static string DesktopShortcutRegValue
        {
            get
            {
                return ResourceManager.GetString("DesktopShortcutRegValue", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap devices
        {
            get
            {
                object obj = ResourceManager.GetObject("devices", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap gateway
        {
            get
            {
                object obj = ResourceManager.GetObject("gateway", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap info
        {
            get
            {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap keyboard
        {
            get
            {
                object obj = ResourceManager.GetObject("keyboard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap logon
        {
            get
            {
                object obj = ResourceManager.GetObject("logon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string MruPrefix
        {
            get
            {
                return ResourceManager.GetString("MruPrefix", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap performance
        {
            get
            {
                object obj = ResourceManager.GetObject("performance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap programs
        {
            get
            {
                object obj = ResourceManager.GetObject("programs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string PublicEnvVar
        {
            get
            {
                return ResourceManager.GetString("PublicEnvVar", resourceCulture);
            }
        }

        internal static string PublicStartMenuSubpath
        {
            get
            {
                return ResourceManager.GetString("PublicStartMenuSubpath", resourceCulture);
            }
        }

        internal static string PublicStartupSubpath
        {
            get
            {
                return ResourceManager.GetString("PublicStartupSubpath", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap rdp
        {
            get
            {
                object obj = ResourceManager.GetObject("rdp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap rdp_banner
        {
            get
            {
                object obj = ResourceManager.GetObject("rdp_banner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RdpFilePath
        {
            get
            {
                return ResourceManager.GetString("RdpFilePath", resourceCulture);
            }
        }

        internal static string RdpSettingsJS
        {
            get
            {
                return ResourceManager.GetString("RdpSettingsJS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap record
        {
            get
            {
                object obj = ResourceManager.GetObject("record", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RegMainKeyPath
        {
            get
            {
                return ResourceManager.GetString("RegMainKeyPath", resourceCulture);
            }
        }

        internal static string RemovedConnectionsKey
        {
            get
            {
                return ResourceManager.GetString("RemovedConnectionsKey", resourceCulture);
            }
        }

        internal static string ServersSubkey
        {
            get
            {
                return ResourceManager.GetString("ServersSubkey", resourceCulture);
            }
        }

        internal static string ShortcutDescription
        {
            get
            {
                return ResourceManager.GetString("ShortcutDescription", resourceCulture);
            }
        }

        internal static string ShortcutsKey
        {
            get
            {
                return ResourceManager.GetString("ShortcutsKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap sound
        {
            get
            {
                object obj = ResourceManager.GetObject("sound", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string StartMenuFolder
        {
            get
            {
                return ResourceManager.GetString("StartMenuFolder", resourceCulture);
            }
        }

        internal static string StartMenuShortcutRegValue
        {
            get
            {
                return ResourceManager.GetString("StartMenuShortcutRegValue", resourceCulture);
            }
        }

        internal static string WindowsStartupShortcutRegValue
        {
            get
            {
                return ResourceManager.GetString("WindowsStartupShortcutRegValue", resourceCulture);
            }
        }
    }
}
