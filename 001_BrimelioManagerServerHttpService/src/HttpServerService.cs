/*
 * Runs as a service that, on start, starts the HTTP server returned by
 * HttpServer.GetNxcHttpInstance and then a TLS server on port 8443, and on stop stops both and
 * logs each step.
 */
using System.ComponentModel;
using System.ServiceProcess;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.HttpService;

public class HttpServerService : ServiceBase
{
    private HttpServer webServer;
    private IContainer components;

    public HttpServerService()
    {
        ServerLog.LogDebug( "Constructing..." );
        InitializeComponent();
        webServer = HttpServer.GetNxcHttpInstance();
        ServerLog.LogDebug( "Constructed" );
    }

    public void Execute()
    {
        ServerLog.LogMessage( "Starting..." );
        // The TLS server is started only if Start returns true; otherwise it is not started and
        // "Started." is not logged.
        if ( webServer.Start() )
        {
            TlsServer.StartServerOnThread( null, 8443, null, null );
            ServerLog.LogMessage( "Started." );
        }
    }

    protected override void OnStart( string[] args )
    {
        Execute();
    }

    protected override void OnStop()
    {
        ServerLog.LogMessage( "Stopping..." );
        webServer.Stop();
        TlsServer.StopInstance();
        ServerLog.LogMessage( "Stopped." );
    }

    protected override void Dispose( bool disposing )
    {
        if ( disposing && components != null )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
        components = new Container();
        ServiceName = "Service1";
    }
}
