using System;
using System.IO;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Brimelio.Manager.Toolkit;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// An agent on loopback calls the server's JSON-RPC service over the secure WebSocket (wss),
    /// whose certificate the server made on this machine at start.
    /// </summary>
    [Collection("server")]
    public class JsonRpcTests
    {
        private readonly ServerFixture server;

        public JsonRpcTests(ServerFixture server) => this.server = server;

        [Fact]
        public void AgentCallsGetAnswersOverWss()
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(server.WorkDir, "MgrSettings.json")));
            string relayCode = (string)settings["WsRelayCode"] ?? Guid.Empty.ToString();
            int port = (int)settings["JsonRpcWsPort"];
            // The JSON-RPC server starts after the WCF endpoints (the fixture waits for those).
            for (var deadline = DateTime.UtcNow.AddSeconds(30); !ServerProcess.Listening(port) && DateTime.UtcNow < deadline;)
                Thread.Sleep(300);
            string presented = null;
            var answers = new BlockingCollection<string>();
            using (var ws = new WebSocket($"wss://127.0.0.1:{port}/mgr_json_rpc_service/{relayCode}"))
            {
                ws.SslConfiguration.ServerCertificateValidationCallback = (s, cert, chain, errors) => { presented = cert.Subject; return true; };
                ws.OnMessage += (s, e) => answers.Add(e.Data);
                ws.Connect();
                Assert.Equal(WebSocketState.Open, ws.ReadyState);

                void Call(int id, string method, JToken args)
                {
                    ws.Send(new JObject { ["jsonrpc"] = "2.0", ["method"] = method, ["params"] = args, ["id"] = id }.ToString());
                    Assert.True(answers.TryTake(out string text, 10000), method + " got no answer");
                    var answer = JObject.Parse(text);
                    Assert.Equal(id, (int)answer["id"]);
                    Assert.Null(answer["error"]);
                }

                Call(1, "connected", new JArray(
                    new JObject { ["Id"] = "0A0B0C0D0E0F", ["Name"] = "agent-1", ["OS"] = "Linux", ["MAC"] = "0A0B0C0D0E0F", ["InetAddr"] = "127.0.0.1" },
                    new JObject { ["RegistrationCode"] = "" },
                    new JObject { ["HttpWsPort"] = ServerFixture.FreePort() }));
                Call(2, "xtcnotify", new JObject { ["tcid"] = "0A0B0C0D0E0F", ["notify"] = "loggedon", ["ip"] = "127.0.0.1", ["port"] = "49838" });
                Call(3, "fwfilestatus", new JArray("0A0B0C0D0E0F", "fw_21.0.1.tar", 50));
                Call(4, "disconnected", new JArray("0A0B0C0D0E0F"));
                ws.Close();
            }

            // The server's certificate is the self-signed one made on this machine for its name.
            Assert.Equal("CN=" + CertTool.GetFQDN(), presented);
        }
    }
}
