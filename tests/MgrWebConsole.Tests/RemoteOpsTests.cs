using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brimelio.Manager.PelteVel;
using Xunit;
using Xunit.Abstractions;

namespace MgrWebConsole.Tests
{
    /// <summary>Remote operations from the site are queued to the thin client and end there.</summary>
    [Collection("site")]
    public class RemoteOpsTests
    {
        private readonly SiteFixture site;
        private readonly ITestOutputHelper output;
        public RemoteOpsTests(SiteFixture site, ITestOutputHelper output) { this.site = site; this.output = output; }

        [Fact]
        public async Task OperationsAreQueuedToTheDeviceAndEnd()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6201", "ops-one", "127.0.0.23"))
            {
                d.Set(XtcRemoting.AGENT_KEY, "ActiveUser", "bob");
                d.Set(XtcRemoting.AGENT_KEY, "EwfState", "1");
                await d.Adopt(site, s);
                var status = new Dictionary<string, string>();
                int last = 0;
                async Task<string> Run(string action, string type, params (string, string)[] form)
                {
                    var answer = await s.Json("BrimelioMgr/" + action, new[] { ("tcIdList", d.Id), ("tcId", d.Id) }.Concat(form).ToArray());
                    Assert.Equal("OK", (string)answer["result"]);
                    var op = await d.WaitForJob(s, type, last);
                    last = (int)op["Id"];
                    status[action] = (string)op["StatusText"];
                    output.WriteLine(action + ": " + op["StatusText"] + " " + op["Message"]);
                    return (string)op["Message"];
                }
                await Run("SetCompName", "SET_COMPUTER_NAME", ("args", "ops-renamed"), ("args", "False"));
                await Run("LogoffUser", "LOGOFF_ACTIVE_USER", ("args", "False"));
                await Run("SetEWF", "SET_EWF_STATE", ("args", "True"), ("args", "False"), ("args", "False"), ("args", "False"));
                await Run("CommitEWF", "COMMIT_EWF", ("args", "False"));
                await Run("EnablePXE", "ENABLE_PXE_RELAY", ("args", "True"));
                await d.Register(site, s); // the relay switch restarts the client
                // The server's answer for a Windows client, as the console gets it.
                Assert.Contains("not supported on Windows client", await Run("StartVNCShadowing", "START_SHADOWING", ("args", "True")));
                // The configuration stored at registration is read afresh before it is sent back.
                await Run("PullConfig", "PULL_CFG");
                await Run("PushConfig", "PUSH_CFG");
                // The magic packet goes to the broadcast address of the client's range, on loopback.
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/InsertIpRange", ("newRangeString", d.Range)))["AlertMessage"]);
                await Run("Wake", "WAKE_ON_LAN");
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteIpRange", ("ipRangeString", d.Range)))["AlertMessage"]);
                await Run("Reboot", "SYSTEM_SHUTDOWN", ("args", "0"));

                Assert.Equal("ops-renamed", d.Get(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName"));
                Assert.Null(d.Get(XtcRemoting.AGENT_KEY, "ActiveUser"));
                Assert.Equal(3, d.ExecLog.Split('\n').Count(l => l.Contains(" REBOOT ")));
                Assert.All(new[] { "SetCompName", "LogoffUser", "EnablePXE", "Reboot" }, a => Assert.Equal("Succeeded", status[a]));
                // The client is offline after its restart: a shutdown now fails on the server.
                await Run("Shutdown", "SYSTEM_SHUTDOWN", ("args", "0"));
                Assert.Equal("FAILED", status["Shutdown"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id)))["Result"]);
            }
        }
    }
}
