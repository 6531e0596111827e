using System;
using System.ServiceProcess;
using System.Threading;

namespace Brimelio.Manager.Server.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Mono's thread pool starts a thread for queued work only slowly once all of its threads
            // are held: the configuration sync workers and the WCF listeners hold theirs for the
            // server's life, and on Mono a synchronous HttpWebRequest (the WinCE agent's calls) waits
            // on queued pool work; it waited until another thread came free. The pool keeps threads
            // for those ready instead.
            if (Type.GetType("Mono.Runtime") != null)
            {
                ThreadPool.GetMinThreads(out int workers, out int io);
                ThreadPool.SetMinThreads(Math.Max(workers, 32), io);
            }
            // The service is built here, so its constructor logging runs before ServiceBase.Run
            // hands control to the Service Control Manager.
            ServiceBase[] ServicesToRun = new ServiceBase[] {new MgrService()};

            ServiceBase.Run(ServicesToRun);
        }
    }
}
