namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AllUsersProfile
        {
            get { return ResourceManager.GetString("AllUsersProfile", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap arrow_left
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("arrow_left", resourceCulture); }
        }

        internal static string ClientExeName
        {
            get { return ResourceManager.GetString("ClientExeName", resourceCulture); }
        }

        internal static string ClientInstallPathRegValue
        {
            get { return ResourceManager.GetString("ClientInstallPathRegValue", resourceCulture); }
        }

        internal static string ClientLocalMachineRegPath
        {
            get { return ResourceManager.GetString("ClientLocalMachineRegPath", resourceCulture); }
        }

        internal static string ClientRegistrationKey
        {
            get { return ResourceManager.GetString("ClientRegistrationKey", resourceCulture); }
        }

        internal static string ClientVersionRegValue
        {
            get { return ResourceManager.GetString("ClientVersionRegValue", resourceCulture); }
        }

        internal static string ConfigFileRegValue
        {
            get { return ResourceManager.GetString("ConfigFileRegValue", resourceCulture); }
        }

        internal static string ConnectionsRegPath
        {
            get { return ResourceManager.GetString("ConnectionsRegPath", resourceCulture); }
        }

        internal static string DesktopFolder
        {
            get { return ResourceManager.GetString("DesktopFolder", resourceCulture); }
        }

        internal static string DesktopShortcutRegValue
        {
            get { return ResourceManager.GetString("DesktopShortcutRegValue", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap header_login_pcoip
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("header-login-pcoip", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap header_title
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("header-title", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap help
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("help", resourceCulture); }
        }

        internal static global::System.Drawing.Icon Horizon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("Horizon", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap horizon_banner
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizon_banner", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap horizon_ribbon
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizon_ribbon", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap horizon16
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizon16", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap horizon32
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizon32", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap horizon32_alt
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizon32_alt", resourceCulture); }
        }

        internal static string HorizonClientPoliciesJS
        {
            get { return ResourceManager.GetString("HorizonClientPoliciesJS", resourceCulture); }
        }

        internal static string HorizonConnectionSettingsJS
        {
            get { return ResourceManager.GetString("HorizonConnectionSettingsJS", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap pcoip_logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pcoip_logo", resourceCulture); }
        }

        internal static string PublicEnvVar
        {
            get { return ResourceManager.GetString("PublicEnvVar", resourceCulture); }
        }

        internal static string PublicStartMenuSubpath
        {
            get { return ResourceManager.GetString("PublicStartMenuSubpath", resourceCulture); }
        }

        internal static string PublicStartupSubpath
        {
            get { return ResourceManager.GetString("PublicStartupSubpath", resourceCulture); }
        }

        internal static string ShortcutDescription
        {
            get { return ResourceManager.GetString("ShortcutDescription", resourceCulture); }
        }

        internal static string StartMenuFolder
        {
            get { return ResourceManager.GetString("StartMenuFolder", resourceCulture); }
        }

        internal static string StartMenuShortcutRegValue
        {
            get { return ResourceManager.GetString("StartMenuShortcutRegValue", resourceCulture); }
        }

        internal static string vdm_client
        {
            get { return ResourceManager.GetString("vdm_client", resourceCulture); }
        }

        internal static string WindowsStartupShortcutRegValue
        {
            get { return ResourceManager.GetString("WindowsStartupShortcutRegValue", resourceCulture); }
        }
    }
}
