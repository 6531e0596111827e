// Stand-in for MgrWsRelay.exe, the secure connector relay that TzServiceAgent starts and stops;
// the relay is not among the parts. It writes that it runs, with its arguments, and waits until it
// is ended.
using System;
using System.Threading;

namespace MgrWsRelay
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("MgrWsRelay stand-in running: " + string.Join(" ", args));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
