using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>VNC sessions of a page; the job list and an upload's progress pushed over SignalR to a connected page.</summary>
    [Collection("site")]
    public class VncSignalRTests
    {
        private readonly SiteFixture site;
        public VncSignalRTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task VncSessionsJobListAndProgressPush()
        {
            using (var s = site.SignIn())
            {
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/AddVNCSession", ("vncId", "v1"), ("tcId", "02AB34CD6601")))["Status"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/RemoveVNCSession", ("vncId", "v1"), ("tcId", "02AB34CD6601")))["Status"]);
                Assert.Equal("ERROR", (string)(await s.Json("BrimelioMgr/AddVNCSession", ("vncId", ""), ("tcId", "02AB34CD6601")))["Status"]);
                Assert.Equal(HttpStatusCode.OK, (await s.Get("BrimelioMgr/VNC")).StatusCode);

                // A page connects to the hub (long polling), then asks the site to push the job list to its connection.
                var hub = await s.ConnectHub();
                var poll = s.Poll(hub.Query, hub.Cursor);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/InitTcLog", ("hubId", hub.Id)))["status"]);
                var pushed = JToken.Parse(await (await poll).Content.ReadAsStringAsync());
                var msg = pushed["M"].Single();
                Assert.Equal("JobList", (string)msg["M"]);
                Assert.NotNull(msg["A"][0]["opList"]);

                // The page hands its connection to the session; a file upload then reports its progress to it.
                poll = s.Poll(hub.Query, (string)pushed["C"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/SetSessionVars", ("SignalR.Id", hub.Id), ("SignalR.IsConnected", "true")))["Result"]);
                var form = new MultipartFormDataContent
                {
                    { new StringContent("push.txt"), "fileName" }, { new StringContent(Path.Combine(site.Server.WorkDir, "push.txt")), "destFolder" },
                    { new StringContent("0"), "chunkIndex" }, { new StringContent("1"), "totalChunks" }, { new ByteArrayContent(new byte[] { 65 }), "chunk", "blob" },
                };
                await s.Send(new HttpRequestMessage(HttpMethod.Post, "BrimelioMgr/UploadFileChunk") { Content = form });
                var progress = JToken.Parse(await (await poll).Content.ReadAsStringAsync())["M"].First();
                Assert.Equal("progressbar", (string)progress["M"]);
                Assert.False((bool)progress["A"][0]["error"]);
            }
        }

        [Fact]
        public async Task VncAuthCookieIsAnsweredToAGetRequest()
        {
            using (var s = site.SignIn())
            {
                var answer = JToken.Parse(await (await s.Get("BrimelioMgr/AuthVNCSession?tcId=02AB34CD6601")).Content.ReadAsStringAsync());
                Assert.Equal("OK", (string)answer["Status"]);
                Assert.False(string.IsNullOrEmpty((string)answer["AuthCookie"]));
            }
        }

        [Fact]
        public async Task RebootQueuedFromTheWebPushesTheJobListToAConnectedPage()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6801", "push-one", "127.0.0.27"))
            {
                await d.Register(site, s);
                var hub = await s.ConnectHub();
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/Reboot", ("tcIdList", d.Id), ("args", "0")))["result"]);
                // The server tells the site of the job's changes; the site pushes the list to the pages.
                string cursor = hub.Cursor;
                var until = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    var pushed = JToken.Parse(await (await s.Poll(hub.Query, cursor)).Content.ReadAsStringAsync());
                    cursor = (string)pushed["C"];
                    if (pushed["M"].Any(m => (string)m["M"] == "taskListMonitor" && m["A"][0].Any(op => (string)op["ThinClientId"] == d.Id && (int)op["Type"] == (int)ThinClientOperationType.SYSTEM_SHUTDOWN))) break;
                    Assert.True(DateTime.UtcNow < until, "no job list with the reboot was pushed");
                }
                await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id));
            }
        }

        [Fact]
        public async Task IdleLongPollIsAnsweredBySignalR()
        {
            // SignalR answers a poll with no messages after its connection timeout (110 s, the site keeps SignalR's default).
            using (var s = site.SignIn(timeoutSeconds: 150))
            {
                var hub = await s.ConnectHub();
                var poll = await s.Poll(hub.Query, hub.Cursor);
                var text = await poll.Content.ReadAsStringAsync();
                Assert.True(poll.StatusCode == HttpStatusCode.OK, (int)poll.StatusCode + " " + text);
                var answer = JToken.Parse(text);
                Assert.Equal(hub.Cursor, (string)answer["C"]);
                Assert.Empty(answer["M"]);
            }
        }
    }
}
