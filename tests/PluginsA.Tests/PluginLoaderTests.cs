using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Brimelio.Manager.Console;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>
    /// The console's loader reads the built plug-ins from the folder they are copied to, the way
    /// CfgForm does, and each plug-in answers for itself.
    /// </summary>
    public class PluginLoaderTests
    {
        internal static ConsolePluginLoader Loader
        {
            get { return ConsolePluginLoader.GetInstance(AppDomain.CurrentDomain.BaseDirectory, "*_plg.dll"); }
        }

        [Theory]
        [InlineData("NxcTermProp", "Linux")]
        [InlineData("HorizonViewConnection", "Windows")]
        [InlineData("NxcWebConnect", "PKOS")]
        [InlineData("vWorkspaceFarmSettings", "Windows")]
        [InlineData("XmlConfigEditor", "Debug")]
        [InlineData("NxcPn", "PKOS")]
        [InlineData("NxcTime", "Linux")]
        [InlineData("NxcVMware", "PKOS")]
        [InlineData("GroupDebug", "Debug")]
        [InlineData("NxcDesktop", "PKOS")]
        [InlineData("HorizonViewClient", "Windows")]
        [InlineData("BzIDisplayCfg", "Windows")]
        [InlineData("BzIPrinterCfg", "Windows")]
        [InlineData("SolrizaConfig", "Windows")]
        [InlineData("ObderenCertConfig_v10", "Linux")]
        [InlineData("CloudAgentConfig_v10", "Linux")]
        [InlineData("ObderenDisplay_v10", "Linux")]
        [InlineData("ObderenDpms_v10", "Linux")]
        [InlineData("ObderenHostname_v10", "Linux")]
        [InlineData("ObderenKeyboard_v10", "Linux")]
        [InlineData("ObderenSecurity_v10", "Linux")]
        [InlineData("ObderenSmartCard_v10", "Linux")]
        [InlineData("ObderenTimeDate_v10", "Linux")]
        [InlineData("ObderenVncShadowing_v10", "Linux")]
        public void LoaderFindsPluginWithIcons(string name, string platform)
        {
            IMgrConsolePlugin plugin = Loader[name];

            Assert.NotNull(plugin);
            Assert.Equal(platform, plugin.GetPlatformName());
            foreach (MgrConsolePluginIconType type in new[] { MgrConsolePluginIconType.LARGE, MgrConsolePluginIconType.ALT_LARGE })
            {
                Image icon = plugin.GetIcon(type);
                Assert.NotNull(icon);
                Assert.Equal(32, icon.Width);
            }
        }
    }
}
