using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>The PXE recovery list and its actions; image store files.</summary>
    [Collection("site")]
    public class RecoveryImageStoreTests
    {
        private readonly SiteFixture site;
        public RecoveryImageStoreTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task RecoveryListAndActions()
        {
            using (var s = site.SignIn())
            {
                const string mac = "02AB34CD6501";
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WebRecovery_Add", ("mac", mac)))["AlertMessage"]);
                var list = await s.Json("BrimelioMgr/GetThinClientRecoveryList");
                Assert.Contains(list["RecoveryClientList"], c => c.ToString().Contains(mac));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WebRecovery_EnablePXE", ("macList", mac), ("enable", "true")))["AlertMessage"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WebRecovery_Remove", ("macList", mac)))["AlertMessage"]);
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetThinClientRecoveryList"))["RecoveryClientList"], c => c.ToString().Contains(mac));
            }
        }

        [Fact]
        public async Task ImageStoreFolderChunkedUploadListDeleteAndLogBundle()
        {
            using (var s = site.SignIn())
            {
                // The site's paths start at the image store's root path; they land in the share's folder.
                string folder = Path.Combine((string)(await s.Json("BrimelioMgr/GetImageStoreRootPath"))["path"], "web-tests");
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/CreateFolder", ("folderPath", folder)))["status"]);
                Assert.True((bool)(await s.Json("BrimelioMgr/FolderExists", ("folderPath", folder)))["exists"]);
                Assert.True(Directory.Exists(Path.Combine(site.Store, "web-tests")));
                Assert.Contains((await s.Json("BrimelioMgr/GetImageStoreDir"))["directory"]["Children"], c => (string)c["Name"] == "web-tests");

                string dest = Path.Combine(folder, "notes.txt");
                var parts = new[] { "first part;", "second part" };
                for (int i = 0; i < parts.Length; i++)
                {
                    var form = new MultipartFormDataContent
                    {
                        { new StringContent("notes.txt"), "fileName" }, { new StringContent(dest), "destFolder" },
                        { new StringContent(i.ToString()), "chunkIndex" }, { new StringContent(parts.Length.ToString()), "totalChunks" },
                        { new StringContent("f1"), "fileId" }, { new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes(parts[i])), "chunk", "blob" },
                    };
                    var answer = JToken.Parse(await (await s.Send(new HttpRequestMessage(HttpMethod.Post, "BrimelioMgr/UploadFileChunk") { Content = form })).Content.ReadAsStringAsync());
                    Assert.Equal("OK", (string)answer["Result"]);
                }
                Assert.Equal("first part;second part", File.ReadAllText(Path.Combine(site.Store, "web-tests", "notes.txt")));
                var dir = await s.Json("BrimelioMgr/GetDirectoryContents", ("path", folder), ("filter", "*.txt"));
                Assert.Equal("notes.txt", (string)dir["directory"]["Children"].Single()["Name"]);

                File.WriteAllText(Path.Combine(folder, "logs.tar.gz"), "bundle");
                var bundle = await s.Post("BrimelioMgr/DownloadLogBundle", ("filePath", Path.Combine(folder, "logs.tar.gz")), ("fileName", "tc-logs"));
                Assert.Equal("application/x-gzip", bundle.Content.Headers.ContentType.MediaType);
                Assert.Equal("bundle", await bundle.Content.ReadAsStringAsync());

                // Paths of the share: checked at its IP path, deleted by their path under the share.
                Assert.True((bool)(await s.Json("BrimelioMgr/FileExists", ("filePath", "/web-tests/logs.tar.gz"), ("root", "true")))["exists"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteFileFromImageStore", ("filePath", "web-tests/logs.tar.gz")))["Result"]);
                Assert.False(File.Exists(Path.Combine(folder, "logs.tar.gz")));
                Assert.False((bool)(await s.Json("BrimelioMgr/FileExists", ("filePath", "/web-tests/logs.tar.gz"), ("root", "true")))["exists"]);
                Directory.CreateDirectory(Path.Combine(folder, "sub", "deeper"));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteFileFromImageStore", ("filePath", "web-tests/sub")))["Result"]);
                Assert.False(Directory.Exists(Path.Combine(folder, "sub")));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteFileFolder", ("path", dest), ("folder", "false")))["status"]);
                Assert.False(File.Exists(dest));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/DeleteFileFolder", ("path", folder), ("folder", "true")))["status"]);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task LogBundleDownloadRefusesAFileOutsideTheImageStore()
        {
            string outside = Path.GetTempFileName();
            File.WriteAllText(outside, "not a bundle");
            using (var s = site.SignIn())
                Assert.Equal("File not found", (string)(await s.Json("BrimelioMgr/DownloadLogBundle", ("filePath", outside), ("fileName", "tc-logs")))["Message"]);
            File.Delete(outside);
        }
    }
}
