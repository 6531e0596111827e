using System.IO;
using System.Net.Sockets;
using System.Text;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>The running server sees a share made after its start and serves agent events side by side.</summary>
    [Collection("server")]
    public class ShareAndAgentEventTests
    {
        private readonly ServerFixture server;

        public ShareAndAgentEventTests(ServerFixture server) => this.server = server;

        [Fact]
        public void AnAgentEventIsAnsweredWhileAnotherIsStillComing()
        {
            using (var first = new TcpClient("127.0.0.1", server.Server.RpcPort) { ReceiveTimeout = 15000 })
            using (var second = new TcpClient("127.0.0.1", server.Server.RpcPort) { ReceiveTimeout = 15000 })
            {
                // The first agent has sent half of its call; the second one's call is answered meanwhile.
                first.GetStream().Write(Encoding.ASCII.GetBytes("RegisterClient 127.0"), 0, 20);
                Assert.Equal("OK", Call(second, "RegisterClient 127.0.0.20\n"));
                Assert.Equal("OK", Call(first, ".0.19\n"));
            }
        }

        [Fact]
        public void AShareMadeWhileTheServerRunsIsSeen()
        {
            // No share and no share account when the server starts.
            ShareSettings.Instance.FullUsername = "";
            ShareSettings.Instance.Save();
            NetShare.Delete(ShareSettings.DEFAULT_SHARE_NAME);
            server.Server.Stop();
            server.Server.Start();
            var client = server.SignIn();
            Assert.True(client.Start(false));
            Assert.False(client.Share_Exists());

            // The share tool sets the folder and account, then shares the folder.
            string store = Directory.CreateDirectory(Path.Combine(server.WorkDir, "ImageStore")).FullName;
            ShareSettings.Instance.SharePath = store;
            ShareSettings.Instance.FullUsername = "mgrshare";
            ShareSettings.Instance.Save();
            Assert.Equal(NetShare.NERR_Success, NetShare.Add(store, ShareSettings.DEFAULT_SHARE_NAME, ""));
            Assert.True(client.Share_Exists());
            client.Close();
        }

        private static string Call(TcpClient agent, string text)
        {
            agent.GetStream().Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
            return new StreamReader(agent.GetStream(), Encoding.ASCII).ReadLine();
        }
    }
}
