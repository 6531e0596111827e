using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>Groups: create, edit, move, copy, delete; group tree and summary tree.</summary>
    [Collection("site")]
    public class GroupTests
    {
        private readonly SiteFixture site;
        public GroupTests(SiteFixture site) { this.site = site; }

        private static object Form(string name, int parent, int id = 0) => new
        {
            Name = name, Description = name + " desc", ParentGroupId = parent, Id = id,
            AutoConfig = new { Enabled = false }, AutoName = new { Enabled = false }, AutoUpdate = new { Enabled = false },
            CloudAgentRegCodeFilter = new { Enabled = false }, CompNameFilter = new { Enabled = false }, IPFilter = new { Enabled = false },
            MACFilter = new { Enabled = false }, ModelFilter = new { Enabled = false }, VersionFilter = new { Enabled = false },
            Platform = new { Enabled = false },
        };

        private static JToken Find(JToken node, string name) =>
            (string)node["label"] == name ? node : node["children"].Select(c => Find(c, name)).FirstOrDefault(n => n != null);

        [Fact]
        public async Task CreateEditMoveCopyDelete()
        {
            using (var s = site.SignIn())
            {
                async Task<JToken> Tree() => (await s.Json("BrimelioMgr/GetTcGroupTree"))["Trees"][0];
                int root = (int)(await Tree())["id"];
                Assert.Equal("OK", (string)(await s.PostJson("BrimelioMgr/CreateEditGroup", new { newGroupObj = Form("grp-a", root), update = false }))["Msg"]);
                Assert.Equal("OK", (string)(await s.PostJson("BrimelioMgr/CreateEditGroup", new { newGroupObj = Form("grp-b", root), update = false }))["Msg"]);
                int a = (int)Find(await Tree(), "grp-a")["id"], b = (int)Find(await Tree(), "grp-b")["id"];

                Assert.Equal("OK", (string)(await s.PostJson("BrimelioMgr/CreateEditGroup", new { newGroupObj = Form("grp-b2", root, b), update = true }))["Msg"]);
                Assert.Equal("grp-b2 desc", (string)(await s.Json("BrimelioMgr/GetGroupInfo", ("grpId", b.ToString())))["Group"]["Description"]);

                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GroupMoveCopy", ("grpId", b.ToString()), ("ngrpId", a.ToString()), ("copy", "false")))["Msg"]);
                Assert.NotNull(Find(Find(await Tree(), "grp-a"), "grp-b2"));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GroupMoveCopy", ("grpId", a.ToString()), ("ngrpId", root.ToString()), ("copy", "true")))["Msg"]);
                var tree = await Tree();
                Assert.Equal(new[] { "Copy of grp-a", "grp-a" }, tree["children"].Select(c => (string)c["label"]).Where(l => l.EndsWith("grp-a")).OrderBy(l => l));
                Assert.NotNull(Find((await s.Json("BrimelioMgr/GetSummaryGroupTree"))["Trees"][0], "grp-b2"));

                foreach (var g in tree["children"].Where(c => ((string)c["label"]).EndsWith("grp-a")).ToList())
                    Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteGroup", ("grpId", (string)g["id"])))["Msg"]);
                Assert.Null(Find(await Tree(), "grp-a"));
            }
        }
    }
}
