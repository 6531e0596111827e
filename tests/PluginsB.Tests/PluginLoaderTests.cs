using System;
using System.Drawing;
using Brimelio.Manager.Console;
using Xunit;

namespace PluginsB.Tests
{
    /// <summary>
    /// The console's loader reads the built plug-ins from the folder they are copied to, the way
    /// CfgForm does, and each plug-in answers for itself. The plug-ins reach the server when they
    /// are made (XmlConfig reads its definitions), so these run while it does.
    /// </summary>
    [Collection("server")]
    public class PluginLoaderTests
    {
        public PluginLoaderTests(MgrService.Tests.ServerFixture fx)
        {
            new CfgFormTests(fx);
        }

        internal static ConsolePluginLoader Loader
        {
            get { return ConsolePluginLoader.GetInstance(AppDomain.CurrentDomain.BaseDirectory, "*_plg.dll"); }
        }

        [Theory]
        [InlineData("NxcTelnet", "PKOS")]
        [InlineData("NxcRexec", "PKOS")]
        [InlineData("ObderenQuestConfig", "PKOS")]
        [InlineData("ObderenRdpConfig", "PKOS")]
        [InlineData("Nxc2xConfig", "PKOS")]
        [InlineData("NxcDisplay", "Linux")]
        [InlineData("GlobalRegDebug", "Debug")]
        [InlineData("NxcICA", "PKOS")]
        [InlineData("CitrixPluginServerSettings", "Windows")]
        [InlineData("ObderenImprivataConfig_v9", "Linux")]
        [InlineData("ObderenImprivataConfig_v10", "Linux")]
        [InlineData("ObderenKavizaConfig", "PKOS")]
        [InlineData("RdpConfig", "Windows")]
        [InlineData("NxcFirefox", "PKOS")]
        [InlineData("NxcRDP", "PKOS")]
        [InlineData("NxcTN5250EDisplayCfg", "PKOS")]
        [InlineData("NxcTN5250EPrinterCfg", "PKOS")]
        [InlineData("NxcVNC", "PKOS")]
        [InlineData("LicenseConfig_v9", "Linux")]
        [InlineData("ObderenCertConfig_v9", "Linux")]
        [InlineData("ObderenDesktop_v9", "Linux")]
        [InlineData("ObderenHostname_v9", "Linux")]
        [InlineData("ObderenNetwork_v9", "Linux")]
        [InlineData("ObderenSecurity_v9", "Linux")]
        [InlineData("ObderenTemplateInfo_v9", "Linux")]
        [InlineData("ObderenTimeDate_v9", "Linux")]
        [InlineData("ObderenVncShadowing_v9", "Linux")]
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

        [Fact]
        public void OperationsFollowEachPluginsRules()
        {
            // The licence and certificate pages offer one operation each, the debug view none.
            Assert.True(Loader["LicenseConfig_v9"].CanDo(1, MgrConsolePluginOperation.ADD));
            Assert.False(Loader["LicenseConfig_v9"].CanDo(1, MgrConsolePluginOperation.DELETE));
            Assert.True(Loader["ObderenCertConfig_v9"].CanDo(1, MgrConsolePluginOperation.EDIT));
            Assert.False(Loader["ObderenCertConfig_v9"].CanDo(1, MgrConsolePluginOperation.COPY));
            Assert.False(Loader["GlobalRegDebug"].CanDo(1, MgrConsolePluginOperation.ADD));
            Assert.Single(Loader["GlobalRegDebug"].EnumerateConnections(7));
            Assert.True(Loader["Nxc2xConfig"].CanDo(1, MgrConsolePluginOperation.COPY));
        }
    }
}
