using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using XMLRegKeyWrapper;

namespace MgrWebConsole.Tests
{
    public class WebConsoleJobTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public WebConsoleJobTests(SiteFixture site)
        {
            this.site = site;
        }

        // Job 1: login page renders its form; the console itself sends an anonymous user to it.
        [Fact]
        public async Task Login_PageRendersAndConsoleRequiresSignIn()
        {
            using (var client = site.NewClient())
            {
                var login = await client.GetAsync("BrimelioMgr/Login");
                Assert.Equal(HttpStatusCode.OK, login.StatusCode);
                var html = await login.Content.ReadAsStringAsync();
                Assert.Contains("name=\"userName\"", html);
                Assert.Contains("name=\"userPass\"", html);
                Assert.Contains("/BrimelioMgr/CheckCreds", html);

                var index = await client.GetAsync("BrimelioMgr/Index");
                Assert.Equal(HttpStatusCode.Found, index.StatusCode);
                Assert.StartsWith("/BrimelioMgr/Login", index.Headers.Location.OriginalString);
            }
        }

        // Job 1: credentials the manager server does not accept (here: none reachable) sign nobody in.
        [Fact]
        public async Task CheckCreds_NotAcceptedByServer_DoesNotSignIn()
        {
            var cookies = new CookieContainer();
            using (var client = site.NewClient(cookies))
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["userName"] = "admin", ["userPass"] = "wrong-password" });
                var answer = await client.PostAsync("BrimelioMgr/CheckCreds", form);
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                var json = JObject.Parse((await answer.Content.ReadAsStringAsync()));
                Assert.NotEqual("/BrimelioMgr/Index", (string)json["Redirect"]);
                Assert.DoesNotContain(cookies.GetCookies(site.BaseUri).Cast<Cookie>(), c => c.Name == ".ASPXAUTH" && c.Value != "");

                var index = await client.GetAsync("BrimelioMgr/Index");
                Assert.Equal(HttpStatusCode.Found, index.StatusCode);
            }
        }

        // Job 5: the applet values go through XMLRegKey, which finds its XMLValues_* tables in the MgrWeb assembly.
        [Fact]
        public void XmlRegKey_SetAndGetAppletValue()
        {
            const string xml = "<config><attr><name>datetime</name><configName>datetime</configName></attr>" +
                               "<value><name>timezone</name><selectedValue>UTC</selectedValue></value>" +
                               "<value><name>customtime</name><selectedValue>false</selectedValue></value></config>";
            var key = new XMLRegKey(xml);
            Assert.Equal("Time and Date", key.DisplayName);
            Assert.Equal("System", key.CategoryName);

            key.SetSelectedValueData("customtime", "True");
            key.SetSelectedValueData("timezone", "Europe/Berlin");

            Assert.Equal("true", key.GetSelectedValueData("customtime"));
            Assert.Equal("Europe/Berlin", key.GetSelectedValueData("timezone"));
            var all = JArray.Parse(key.GetAllValuesJson());
            Assert.Equal(2, all.Count);
        }

        // Job 9: the hub endpoint that the pages connect to for job list and progress pushes.
        [Fact]
        public async Task SignalR_HubNegotiates()
        {
            using (var client = site.NewClient())
            {
                var proxies = await client.GetAsync("signalr/hubs");
                Assert.Equal(HttpStatusCode.OK, proxies.StatusCode);
                Assert.Contains("brimeliowebhub", (await proxies.Content.ReadAsStringAsync()).ToLowerInvariant());

                var negotiate = await client.GetAsync("signalr/negotiate?clientProtocol=1.5&connectionData=%5B%7B%22name%22%3A%22brimeliowebhub%22%7D%5D");
                Assert.Equal(HttpStatusCode.OK, negotiate.StatusCode);
                var json = JObject.Parse((await negotiate.Content.ReadAsStringAsync()));
                Assert.Equal("/signalr", (string)json["Url"]);
                Assert.False(string.IsNullOrEmpty((string)json["ConnectionToken"]));
            }
        }
    }
}
