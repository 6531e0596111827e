using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>Job 9: VNC sessions of a page; the job list and an upload's progress pushed over SignalR to a connected page.</summary>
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
                const string hubs = "connectionData=%5B%7B%22name%22%3A%22brimeliowebhub%22%7D%5D&clientProtocol=1.5";
                var negotiate = await s.Json("signalr/negotiate?" + hubs);
                string q = hubs + "&transport=longPolling&connectionToken=" + Uri.EscapeDataString((string)negotiate["ConnectionToken"]);
                var init = JToken.Parse(await (await s.Get("signalr/connect?" + q)).Content.ReadAsStringAsync());
                Assert.Equal("started", (string)JToken.Parse(await (await s.Get("signalr/start?" + q)).Content.ReadAsStringAsync())["Response"]);
                var poll = s.Get("signalr/poll?" + q + "&messageId=" + Uri.EscapeDataString((string)init["C"]));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/InitTcLog", ("hubId", (string)negotiate["ConnectionId"])))["status"]);
                var pushed = JToken.Parse(await (await poll).Content.ReadAsStringAsync());
                var msg = pushed["M"].Single();
                Assert.Equal("JobList", (string)msg["M"]);
                Assert.NotNull(msg["A"][0]["opList"]);

                // The page hands its connection to the session; a file upload then reports its progress to it.
                poll = s.Get("signalr/poll?" + q + "&messageId=" + Uri.EscapeDataString((string)pushed["C"]));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/SetSessionVars", ("SignalR.Id", (string)negotiate["ConnectionId"]), ("SignalR.IsConnected", "true")))["Result"]);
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
    }
}
