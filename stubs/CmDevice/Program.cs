// Start of the Linux/WinCE thin-client stand-in (LinuxLoopbackDevice, a device with the CM agent):
// it answers at its loopback address until it is ended; its folder keeps its files and its log.
using System;
using System.Threading;

namespace CmDevice
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: CmDevice <loopback address> <serial, 16 hex digits> <name> <model, TBT-… Linux, WTC… WinCE> <server's NxcUDPPort> [version, 1.2.3 unless given] [folder]");
                return 1;
            }
            var device = new LinuxLoopbackDevice(args[0], args[1], args[2], args[3], int.Parse(args[4]), args.Length > 6 ? args[6] : null, args.Length > 5 ? args[5] : "1.2.3");
            Console.WriteLine("device {0} in {1}", device.Id, device.Dir);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
