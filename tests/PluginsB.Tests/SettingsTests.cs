using System.Linq;
using Brimelio.Manager.Plugins.CitrixPlugin;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Xunit;

namespace PluginsB.Tests
{
    public class RdpSettingsTests
    {
        [Fact]
        public void RdpFileLinesBecomeSettings()
        {
            var settings = RdpSettings.Parse("Office", new[] {
                "full address:s:127.0.0.1:3390", "desktopwidth:i:1280", "desktopheight:i:1024", "screen mode id:i:1",
                "disable wallpaper:i:0", "gatewayusagemethod:i:2", "session bpp:i:16", "drivestoredirect:s:*", "kdcproxyname:b:00ff" });

            Assert.Equal("Office", settings.ConnectionName);
            Assert.Equal("127.0.0.1:3390", settings.FullAddress);
            Assert.Equal(new DesktopRect(1280, 1024), settings.DesktopRect);
            Assert.Equal(DesktopRect.List.IndexOf(new DesktopRect(1280, 1024)), settings.ResolutionIndex);
            Assert.True(settings.EnableWallpaper);
            Assert.Equal(GatewayUsageMethod.UseGateway, settings.GatewayUsage);
            Assert.Equal(ColorDepth.HighColor16, settings.SessionBpp);
            // A line that is neither a number nor a string is kept as it is.
            Assert.Equal(new[] { "kdcproxyname:b:00ff" }, settings.AdditionalSettings);
        }

        [Fact]
        public void DefaultsAreFullScreenWithoutEffects()
        {
            var settings = new RdpSettings();

            Assert.Equal(DesktopRect.List.Count - 1, settings.ResolutionIndex);
            Assert.Equal(DesktopRect.FullScreenText, settings.DesktopRect.DisplayText);
            Assert.False(settings.EnableWallpaper);
            settings.ResolutionIndex = 1;
            Assert.Equal("800 by 600 pixels", settings.DesktopRect.DisplayText);
        }
    }

    public class CitrixSettingsTests
    {
        [Theory]
        [InlineData("https://127.0.0.1:8443/Citrix/PNAgent/config.xml", true, "127.0.0.1", "8443", true)]
        [InlineData("http://localhost", true, "localhost", "", false)]
        [InlineData("localhost:80", false, "", "", false)]
        public void ServerUrlParts(string url, bool ok, string server, string port, bool ssl)
        {
            string s, p;
            bool useSsl;

            Assert.Equal(ok, CitrixPluginServerSettings.TryParseServerURL(url, out s, out p, out useSsl));
            Assert.Equal(new object[] { server, port, ssl }, new object[] { s, p, useSsl });
        }
    }
}
