// Stand-in for a Windows thin client with its XTC agent (a device): makes the device's folder under
// XTC_DEVICES_DIR (stubs/XtcRemoting) from its arguments and keeps its XtcDiscoveryResponder
// answering the manager's discovery until it is ended.
using System;
using System.Net;
using System.Threading;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Settings;

namespace XtcDevice
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 7)
            {
                Console.Error.WriteLine("usage: XtcDevice <loopback address> <id> <name> <model> <MAC> <agent version> <OS version record> [discovery port, 52500]");
                return 1;
            }
            using (var agent = new XtcRemoting(args[0], XtcRemoting.DEFAULT_AGENT_PORT, 1000))
            {
                System.IO.Directory.CreateDirectory(XtcRemoting.GetDeviceDir(agent.IPEndPoint));
                agent.Connect();
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "Id", args[1]);
                agent.SetRegValue(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName", args[2]);
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "Model", args[3]);
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "MAC", args[4]);
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "AgentVersion", args[5]);
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "OSVersion", args[6]);
                Console.WriteLine("device {0} in {1}", args[1], XtcRemoting.GetDeviceDir(agent.IPEndPoint));
            }
            using (new XtcDiscoveryResponder(args.Length > 7 ? int.Parse(args[7]) : MgrSettings.DEF_BROADCAST_DISCOVERY_PORT, IPAddress.Parse(args[0])))
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
