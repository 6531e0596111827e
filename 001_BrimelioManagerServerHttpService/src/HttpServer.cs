using System;
using System.IO;
using System.Net;
using System.Threading;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.HttpService;

/// <summary>
/// Serves the files below a root folder over plain HTTP (GET and HEAD). The NXC instance serves
/// NxcHTTPRoot on NxcHTTPPort, where the clients fetch firmware and update packages.
/// </summary>
public class HttpServer
{
    private static HttpServer nxcInstance;

    private readonly string rootPath;
    private readonly int port;
    private HttpListener listener;
    private Thread listenThread;

    public HttpServer( string rootPath, int port )
    {
        this.rootPath = rootPath;
        this.port = port;
    }

    public static HttpServer GetNxcHttpInstance()
    {
        if ( nxcInstance == null )
        {
            nxcInstance = new HttpServer( MgrSettings.Instance.NxcHTTPRoot, MgrSettings.Instance.NxcHTTPPort );
        }
        return nxcInstance;
    }

    /// <summary>
    /// Listens on every address, or only on loopback when AllowExternalHttp is off.
    /// </summary>
    public bool Start()
    {
        try
        {
            string host = MgrSettings.Instance.AllowExternalHttp ? "+" : IPAddress.Loopback.ToString();

            listener = new HttpListener();
            listener.Prefixes.Add( $"http://{host}:{port}/" );
            listener.Start();

            listenThread = new Thread( Listen ) { IsBackground = true };
            listenThread.Start();
            ServerLog.LogMessage( "HTTP server listening on {0}:{1}, root '{2}'.", host, port, rootPath );
            return true;
        }
        catch ( Exception ex )
        {
            ServerLog.LogException( ex, true, "(HTTP port {0})", port );
        }
        return false;
    }

    public void Stop()
    {
        try
        {
            listener?.Close();
        }
        catch ( Exception ex )
        {
            ServerLog.LogException( ex, false );
        }
        listener = null;
    }

    private void Listen()
    {
        HttpListener current = listener;
        while ( current != null && current.IsListening )
        {
            try
            {
                HttpListenerContext context = current.GetContext();
                ThreadPool.QueueUserWorkItem( _ => Serve( context ) );
            }
            catch ( Exception )
            {
                // Stop closes the listener, which ends the wait for a request.
                break;
            }
        }
    }

    private void Serve( HttpListenerContext context )
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string method = context.Request.HttpMethod;
            string path = MapPath( rootPath, context.Request.Url.AbsolutePath );

            if ( method != "GET" && method != "HEAD" )
            {
                response.StatusCode = 405;
            }
            else if ( path == null || !File.Exists( path ) )
            {
                ServerLog.LogWarning( "HTTP {0} - Not found: {1}", context.Request.RemoteEndPoint, context.Request.Url.AbsolutePath );
                response.StatusCode = 404;
            }
            else
            {
                ServerLog.LogDebug( "HTTP {0} - Sending '{1}'.", context.Request.RemoteEndPoint, path );
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = new FileInfo( path ).Length;
                if ( method == "GET" )
                {
                    using ( FileStream file = File.OpenRead( path ) )
                    {
                        file.CopyTo( response.OutputStream );
                    }
                }
            }
        }
        catch ( Exception ex )
        {
            ServerLog.LogException( ex, false );
        }
        finally
        {
            try { response.Close(); }
            catch { }
        }
    }

    /// <summary>
    /// Full path of a request path below root, or null when it resolves outside root.
    /// </summary>
    internal static string MapPath( string root, string urlPath )
    {
        string fullRoot = Path.GetFullPath( root ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar );
        string relative = Uri.UnescapeDataString( urlPath ).TrimStart( '/', '\\' ).Replace( '/', Path.DirectorySeparatorChar );
        string full = Path.GetFullPath( Path.Combine( fullRoot, relative ) );

        if ( full.StartsWith( fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase ) )
        {
            return full;
        }
        return null;
    }
}
