using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MgrService.Tests;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>Sign-in against the running server, logout, keep-alive, session timeout, lockout.</summary>
    [Collection("site")]
    public class LoginTests
    {
        private readonly SiteFixture site;
        public LoginTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task GoodPasswordSignsInAndLogoutEndsTheSession()
        {
            using (var anon = new WebSession(site))
            {
                var html = await (await anon.Get("BrimelioMgr/Login")).Content.ReadAsStringAsync();
                Assert.Contains("name=\"userPass\"", html);
                var index = await anon.Get("BrimelioMgr/Index");
                Assert.Equal(HttpStatusCode.Found, index.StatusCode);
                Assert.StartsWith("/BrimelioMgr/Login", index.Headers.Location.OriginalString);
            }

            using (var s = site.SignIn())
            {
                Assert.Equal(HttpStatusCode.OK, (await s.Get("BrimelioMgr/Index")).StatusCode);
                Assert.Equal(4, (int)(await s.Json("BrimelioMgr/GetActivityTimeout"))["OK"]);
                Assert.Equal("", (string)(await s.Json("BrimelioMgr/ExtendFormsAuthCookie"))["OK"]);
                Assert.Equal(HttpStatusCode.OK, (await s.Post("BrimelioMgr/KeepAlive")).StatusCode);

                Assert.Equal("", (string)(await s.Json("BrimelioMgr/LogoutUser"))["OK"]);
                Assert.Equal(HttpStatusCode.Found, (await s.Get("BrimelioMgr/Index")).StatusCode);
            }
            // A private computer gets the longer activity timeout.
            using (var s = site.SignIn(privateComp: true))
                Assert.Equal(20, (int)(await s.Json("BrimelioMgr/GetActivityTimeout"))["OK"]);
        }

        [Fact]
        public async Task BadPasswordFailsAndRepeatedFailuresLockTheAddressOut()
        {
            using (var s = new WebSession(site))
            {
                async Task<string> Try(string pass) => (string)(await s.Json("BrimelioMgr/CheckCreds", ("userName", ServerFixture.AdminUser), ("userPass", pass)))["Redirect"];
                Assert.Equal("/BrimelioMgr/LoginFailed", await Try("wrong-1"));
                Assert.Equal("/BrimelioMgr/LoginFailed", await Try("wrong-2"));
                // The third failure with the same name (WebMaxFailedAttemptsWithName 3) locks the address out.
                Assert.Equal("/BrimelioMgr/Lockout", await Try("wrong-3"));
                Assert.Equal("/BrimelioMgr/Lockout", await Try(ServerFixture.AdminPassword));
                var login = await s.Get("BrimelioMgr/Login");
                Assert.StartsWith("/BrimelioMgr/Lockout", login.Headers.Location.OriginalString);
                Assert.Contains("locked out", await (await s.Get("BrimelioMgr/Lockout")).Content.ReadAsStringAsync());

                // The lockout ends after WebAddressLockoutTime (3 s).
                Thread.Sleep(4000);
                Assert.Equal("/BrimelioMgr/Index", await Try(ServerFixture.AdminPassword));
            }
        }
    }
}
