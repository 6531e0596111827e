using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// A thin client on this machine as the device stand-in (stubs/XtcRemoting) has it: the folder
    /// of its loopback address at the agent port, its registry and the log of what it ran; while it
    /// is asked to, it answers the manager's discovery. Tests that need one online keep to an address
    /// of their own, so that no other client of the server shares it.
    /// </summary>
    internal class LoopbackDevice : IDisposable
    {
        public readonly string Id;
        public readonly string Address;
        public readonly string Dir;

        public LoopbackDevice(string id, string name, string address = "127.0.0.1")
        {
            Id = id;
            Address = address;
            Dir = XtcRemoting.GetDeviceDir(new IPEndPoint(IPAddress.Parse(address), XtcRemoting.DEFAULT_AGENT_PORT));
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            Directory.CreateDirectory(Dir);
            Set(XtcRemoting.AGENT_KEY, "Id", id);
            Set(XtcRemoting.AGENT_KEY, "Model", "TX-1");
            // As an agent reports them: its NIC's address, its own version and its OS version record (a WES7 SP1 here).
            Set(XtcRemoting.AGENT_KEY, "MAC", id);
            Set(XtcRemoting.AGENT_KEY, "AgentVersion", "2.0.1.2");
            Set(XtcRemoting.AGENT_KEY, "OSVersion", new WinClientVersion(PlatformID.Win32NT, 6, 1, 7601, "Service Pack 1",
                ProductSuite.EmbeddedNT, ProductType.NT_Workstation, 1, 0, Architecture.x86, false).ToString());
            Set(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName", name);
        }

        public string ExecLog => File.Exists(Path.Combine(Dir, "exec.log")) ? File.ReadAllText(Path.Combine(Dir, "exec.log")) : "";

        /// <summary>Restarts the device has gone through.</summary>
        public int Reboots => ExecLog.Split('\n').Count(l => l.Contains(" REBOOT "));

        public string Get(string key, string name)
        {
            using (var agent = Agent()) return agent.GetRegValue(key, name);
        }

        public void Set(string key, string name, string value)
        {
            using (var agent = Agent()) Assert.True(agent.SetRegValue(key, name, value));
        }

        private XtcRemoting Agent()
        {
            var agent = new XtcRemoting(Address, XtcRemoting.DEFAULT_AGENT_PORT, 1000);
            Assert.True(agent.Connect());
            return agent;
        }

        /// <summary>The manager's discovery port, from the server's settings.</summary>
        public static int DiscoveryPort(ServerFixture server)
        {
            var m = Regex.Match(File.ReadAllText(Path.Combine(server.WorkDir, "MgrSettings.json")), "\"BroadcastDiscoveryPort\"\\s*:\\s*(\\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 52500;
        }

        /// <summary>Answers discovery while scan runs; returns the client once the server has it online.</summary>
        public ThinClient Discover(ServerFixture server, Action scan, RemotingClient client)
        {
            using (var responder = new XtcDiscoveryResponder(DiscoveryPort(server), IPAddress.Parse(Address)))
            {
                Thread.Sleep(100);
                scan();
                var until = DateTime.UtcNow.AddSeconds(15);
                while (DateTime.UtcNow < until)
                {
                    var tc = client.ThinClient_Get(Id);
                    if (tc != null && tc.Alive) return tc;
                    Thread.Sleep(200);
                }
                Assert.True(responder.Answered > 0, "the device got no discovery request");
                throw new TimeoutException("the client did not register");
            }
        }

        /// <summary>
        /// Re-registers the device's address and takes ownership of the client as the console does; the
        /// client restarts and is registered again.
        /// </summary>
        public ThinClient Adopt(ServerFixture server, RemotingClient client)
        {
            var loopback = new List<string> { Address };
            Discover(server, () => client.ThinClient_Reregister(loopback), client);
            var op = WaitForOp(client, client.RPC_BeginCall(Id, ThinClientOperationType.TAKE_OWNERSHIP));
            Assert.Equal(ThinClientOperationStatus.SUCCEEDED, op.Status);
            Assert.True(Reboots > 0);
            return Discover(server, () => client.ThinClient_Reregister(loopback), client);
        }

        /// <summary>Waits until the job has ended (a firmware job that the server leaves Uploading, once it has a message) and returns it as the job list has it.</summary>
        public static ThinClientOperation WaitForOp(RemotingClient client, int opId)
        {
            Assert.True(opId > 0);
            var until = DateTime.UtcNow.AddSeconds(20);
            ThinClientOperation op;
            while ((op = client.RPC_GetOp(opId)) == null || op.Status == ThinClientOperationStatus.QUEUED || op.Status == ThinClientOperationStatus.PENDING || op.Status == ThinClientOperationStatus.IN_PROGRESS
                || op.Status == ThinClientOperationStatus.Uploading && string.IsNullOrEmpty(op.Message))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("job " + opId + " did not end");
                Thread.Sleep(200);
            }
            return op;
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
