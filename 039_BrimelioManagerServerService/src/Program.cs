using System.ServiceProcess;

namespace Brimelio.Manager.Server.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The service is built here, so its constructor logging runs before ServiceBase.Run
            // hands control to the Service Control Manager.
            ServiceBase[] ServicesToRun = new ServiceBase[] {new MgrService()};

            ServiceBase.Run(ServicesToRun);
        }
    }
}
