using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Brimelio.Manager.Plugins.XmlConfig;
using Microsoft.Win32;
using MgrService.Tests;
using Xunit;

namespace PluginsB.Tests
{
    /// <summary>
    /// The web-capable plug-ins (047 RdpConfig, 057 XmlConfig) as the web console's loader gives
    /// them: new settings, saved on a configuration group of the running server and read back.
    /// </summary>
    [Collection("server")]
    public class WebPluginTests
    {
        public WebPluginTests(ServerFixture fx)
        {
            new CfgFormTests(fx);
        }

        [Fact]
        public void SettingsStoredAndReadBack()
        {
            var rem = RemotingClient.Instance;
            int grp = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Unknown,
                ConfigGroupType.ThinClientGroup, "Web-B", "Web-B", "", "");
            // The server keeps the XML definitions under the "xprop" root; the loader builds one plug-in each.
            rem.Reg_SetValue(rem.Reg_OpenRootWithName("xprop", true), RegistryValueKind.String, "demo_sig", XmlConfigTests.Definition);
            try
            {
                var rdp = WebConsolePluginLoader.Instance["RdpConfig"];
                Assert.Equal("Windows", rdp.PlatformName);
                var settings = (RdpSettings)rdp.GetNewSettings(grp);
                settings.ConnectionName = "Web1";
                settings.FullAddress = "127.0.0.1:3390";
                rdp.SaveSettings(grp, settings);
                Assert.Equal("127.0.0.1:3390", ((RdpSettings)rdp.GetSettings(grp, "Web1")).FullAddress);
                Assert.Equal(new[] { "Web1" }, rdp.EnumerateConnections(grp).Select(c => c.Name));

                var xml = WebConsolePluginLoader.Instance["demo_sig"];
                Assert.Contains("Demo Connection", xml.GetXmlDefinition());
                var props = (XmlConfigPropertyCollection)xml.GetNewSettings(grp);
                Assert.Equal("127.0.0.1", props.Settings["Host"].DefaultValue);
                props.Settings["Host"].Value = "127.0.0.5";
                xml.SaveSettings(grp, props);
                var conn = xml.EnumerateConnections(grp).Single();
                Assert.Equal("127.0.0.5", ((XmlConfigPropertyCollection)xml.GetSettings(grp, conn.Name)).Settings["Host"].Value);
            }
            finally
            {
                rem.ConfigGroup_DeleteGroup(grp);
                rem.Reg_DeleteValue(rem.Reg_OpenRootWithName("xprop", false), "demo_sig");
            }
        }
    }
}
