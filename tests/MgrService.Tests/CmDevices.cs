using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using CmDevice;

namespace MgrService.Tests
{
    /// <summary>The Linux/WinCE device stand-in (stubs/CmDevice) for the tests: started afresh on the server's NxcUDPPort, and registered.</summary>
    internal static class CmDevices
    {
        public static LinuxLoopbackDevice Start(ServerFixture server, string serial, string name, string address, string model = "TBT-4810")
        {
            // The server keeps the client's configuration files beside itself (its repository).
            try { Directory.Delete(Path.Combine(ServerFixture.ServerDir, "repository", serial), true); } catch (DirectoryNotFoundException) { }
            int port = int.Parse(Regex.Match(File.ReadAllText(Path.Combine(server.WorkDir, "MgrSettings.json")), "\"NxcUDPPort\"\\s*:\\s*(\\d+)").Groups[1].Value);
            return new LinuxLoopbackDevice(address, serial, name, model, port, Path.Combine(Path.GetTempPath(), "cm-device-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>Re-registers the device's address as the console does (again every 5 s while it is not listed); returns the client once the server has it online.</summary>
        public static ThinClient Register(this LinuxLoopbackDevice device, RemotingClient client)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            var again = DateTime.MinValue;
            ThinClient tc;
            while ((tc = client.ThinClient_Get(device.Id)) == null || !tc.Alive)
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("the Linux client did not register");
                if (DateTime.UtcNow > again)
                {
                    client.ThinClient_Reregister(new List<string> { device.Address });
                    again = DateTime.UtcNow.AddSeconds(5);
                }
                Thread.Sleep(200);
            }
            return tc;
        }
    }
}
