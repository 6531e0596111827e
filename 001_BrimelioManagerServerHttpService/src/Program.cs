using System.ServiceProcess;

namespace Brimelio.Manager.Server.HttpService;

static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main( string[] args )
    {
        // Blocks until the service control manager stops the service. The program is meant to be
        // launched as a service, not run directly.
        ServiceBase.Run( new ServiceBase[]
        {
            new HttpServerService()
        } );
    }
}
