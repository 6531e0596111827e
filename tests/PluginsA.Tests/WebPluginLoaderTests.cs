using Brimelio.Manager.Console;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>
    /// The web console's loader finds the plug-ins that have web settings pages.
    /// </summary>
    public class WebPluginLoaderTests
    {
        [Theory]
        [InlineData("HorizonViewConnection")]
        [InlineData("HorizonViewClient")]
        [InlineData("vWorkspaceFarmSettings")]
        [InlineData("BzIDisplayCfg")]
        [InlineData("BzIPrinterCfg")]
        [InlineData("SolrizaConfig")]
        public void WebLoaderFindsPlugin(string name)
        {
            IMgrWebConsolePlugin plugin = WebConsolePluginLoader.Instance[name];

            Assert.NotNull(plugin);
            Assert.Equal(plugin.GetPlatformName(), plugin.PlatformName);
        }
    }
}
