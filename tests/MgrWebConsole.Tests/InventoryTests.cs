using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>The client inventory pages: paged and filtered lists, summary, refresh, comments, delete.</summary>
    [Collection("site")]
    public class InventoryTests
    {
        private readonly SiteFixture site;
        public InventoryTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task ListsSummaryRefreshCommentAndDelete()
        {
            using (var s = site.SignIn())
            using (var a = new Device("02AB34CD6101", "inv-alpha", "127.0.0.21"))
            using (var b = new Device("02AB34CD6102", "inv-beta", "127.0.0.22"))
            {
                await a.Register(site, s);
                await b.Register(site, s);

                var page = await s.Json("BrimelioMgr/GetThinClientListWhere", ("searchStr", "inv-"), ("page", "1"), ("pageSize", "1"));
                Assert.Equal("OK", (string)page["Result"]);
                Assert.Equal(2, (int)page["TotalCount"]);
                Assert.Equal("inv-alpha", (string)page["ThinClientList"].Single()["Name"]);
                Assert.True((bool)page["HasMore"]);
                var filtered = await s.Json("BrimelioMgr/GetThinClientListWhere", ("searchStr", "inv-beta"));
                Assert.Equal(b.Id, (string)filtered["ThinClientList"].Single()["Id"]);

                var summary = await s.Json("BrimelioMgr/GetSummaryInfo");
                Assert.True((int)summary["Summary"]["All"]["TotalCount"] >= 2);
                Assert.Contains(summary["Summary"]["All"]["Model"], m => (string)m["label"] == "TX-1");

                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/UpdateComment", ("tcId", a.Id), ("comment", "front desk")))["Msg"]);
                var both = await s.Json("BrimelioMgr/GetThinClients", ("tcIdList", a.Id), ("tcIdList", b.Id));
                Assert.Equal("front desk", (string)both["ThinClientList"][0]["Comment"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/RefreshClients", ("tcIdList", a.Id), ("tcIdList", b.Id)))["Msg"]);

                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", a.Id), ("tcIdList", b.Id)))["Result"]);
                Assert.Equal(0, (int)(await s.Json("BrimelioMgr/GetThinClientListWhere", ("searchStr", "inv-")))["TotalCount"]);
                Assert.Equal("ERROR", (string)(await s.Json("BrimelioMgr/DeleteClient"))["Result"]);
            }
        }

        [Fact]
        public async Task ClientListsAreJson()
        {
            // The lists stream their answer; each body is one JSON object (Json parses the whole body).
            using (var s = site.SignIn())
            {
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GetThinClientList", ("grpId", "0")))["Result"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GetThinClientListWhere", ("searchStr", "no-such-client")))["Result"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GetThinClientListPaginated", ("grpId", "0")))["Result"]);
            }
        }
    }
}
