using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>Auto-naming entries, IP ranges with a scan, scheduled tasks and the job log.</summary>
    [Collection("site")]
    public class NamingRangeTaskTests
    {
        private readonly SiteFixture site;
        public NamingRangeTaskTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task TaskListIsAnsweredToAGetRequest()
        {
            using (var s = site.SignIn())
            {
                var answer = JToken.Parse(await (await s.Get("BrimelioMgr/GetTaskList")).Content.ReadAsStringAsync());
                Assert.Equal("OK", (string)answer["result"]);
            }
        }

        [Fact]
        public async Task AutoNamingRangesTasksAndJobLog()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6401", "rng-one", "127.0.0.24"))
            {
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/AddAutoNamingEntry", ("Mac", "02AB34CD6499"), ("NewName", "front-07")))["Result"]);
                Assert.Contains((await s.Json("BrimelioMgr/GetAutoNamingList"))["OK"], e => e.ToString().Contains("front-07"));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/RemoveAutoNamingEntry", ("tcMACs", "02AB34CD6499")))["Msg"]);
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetAutoNamingList"))["OK"], e => e.ToString().Contains("front-07"));

                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/InsertIpRange", ("newRangeString", d.Range)))["AlertMessage"]);
                Assert.Contains((await s.Json("BrimelioMgr/GetIpRangeList"))["ipRangeList"], r => (string)r["Start"] == d.Address);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/EnableIpRange", ("ipRangeString", d.Range), ("enabled", "true")))["AlertMessage"]);
                Assert.Equal("rng-one", (string)(await d.Register(site, s))["Name"]);

                var tree = await s.Json("BrimelioMgr/GetTcGroupTree");
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/CreateTask", ("taskNameString", "nightly"), ("startDateTimeString", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm")),
                    ("clientId", d.Id), ("taskActionInt", "1"), ("taskFrequencyInt", "0"), ("factoryReset", "false")))["Status"]);
                var task = (await s.Json("BrimelioMgr/GetTaskList"))["taskList"].Single(t => (string)t["Name"] == "nightly");
                Assert.Equal("rng-one", (string)task["TargetName"]);
                Assert.Single((await s.Json("BrimelioMgr/GetTaskById", ("clientId", d.Id)))["selectTaskList"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteTask", ("taskId", (string)task["Id"])))["Status"]);
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetTaskList"))["taskList"], t => (string)t["Name"] == "nightly");

                // The job log: an operation from the site is listed, and clearing it removes the ended jobs.
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/LogoffUser", ("tcIdList", d.Id), ("args", "False")))["result"]);
                var op = await d.WaitForJob(s, "LOGOFF_ACTIVE_USER");
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/RemoveTcLogEntry", ("tcLogIds", (string)op["Id"])))["status"]);
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetTcLog"))["opList"], o => (int)o["Id"] == (int)op["Id"]);

                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteIpRange", ("ipRangeString", d.Range)))["AlertMessage"]);
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetIpRangeList"))["ipRangeList"], r => (string)r["Start"] == d.Address);
                await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id));
            }
        }
    }
}
