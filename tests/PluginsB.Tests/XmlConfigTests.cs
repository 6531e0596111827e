using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.XmlConfig;
using Xunit;
using XmlConfigPlugin = Brimelio.Manager.Plugins.XmlConfigPlugin.XmlConfig;

namespace PluginsB.Tests
{
    /// <summary>
    /// XmlConfig_plg builds one plug-in per XML definition the server keeps; here the plug-in is
    /// made from a definition the way XmlConfigCollection makes it.
    /// </summary>
    public class XmlConfigTests
    {
        internal const string Definition = @"<?xml version=""1.0""?>
<!DOCTYPE xprop>
<xprop version=""0.1"">
  <configuration name=""Demo"" display_name=""Demo Connection"" key=""/demo/demo.cfg/"">
    <category name=""General"">
      <property name=""Host"" type=""string"" required=""true""><default_value>127.0.0.1</default_value></property>
    </category>
  </configuration>
</xprop>";

        [Fact]
        public void PluginAnswersForItsDefinition()
        {
            var plugin = new XmlConfigPlugin(XPropDocument.Parse("demo_sig", Definition).Configuration);

            Assert.Equal("demo_sig", plugin.GetPluginName());
            Assert.Equal("NOS", plugin.PlatformName);
            Assert.True(plugin.CanDo(1, MgrConsolePluginOperation.DELETE));
            Assert.Contains("Demo Connection", plugin.GetXmlDefinition());
            Assert.Equal(32, plugin.GetIcon(MgrConsolePluginIconType.LARGE).Width);
            Assert.Equal(16, plugin.GetIcon(MgrConsolePluginIconType.SMALL).Width);
        }

        [Fact]
        public void PluginWithoutDefinitionOffersNothing()
        {
            var plugin = new XmlConfigPlugin(null);

            Assert.Equal("", plugin.GetPluginName());
            Assert.False(plugin.CanDo(1, MgrConsolePluginOperation.ADD));
            Assert.Empty(plugin.EnumerateConnections(1));
        }
    }
}
