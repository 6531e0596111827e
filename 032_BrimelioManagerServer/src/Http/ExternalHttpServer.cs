namespace Brimelio.Manager.Server.Http
{
    /// <summary>
    /// The manager's NXC HTTP server, from which the clients fetch firmware and update packages:
    /// the files below NxcHTTPRoot on NxcHTTPPort (the HTTP service's server, run in-process).
    /// </summary>
    public class ExternalHttpServer
    {
        private readonly HttpService.HttpServer _server = HttpService.HttpServer.GetNxcHttpInstance();

        public bool Start()
        {
            return _server.Start();
        }

        public void Stop()
        {
            _server.Stop();
        }
    }
}
