using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using Brimelio.Manager.Server.HttpService;
using Xunit;

namespace HttpService.Tests
{
    /// <summary>
    /// Starts the service's servers as OnStart does (HttpServerService.Execute), with a
    /// MgrSettings.json that keeps both servers on loopback and puts their roots in a temporary
    /// folder, and fetches files from them on 127.0.0.1.
    /// </summary>
    public class HttpServiceTests : IDisposable
    {
        private const int NxcPort = 18001;
        private const int TlsPort = 8443;
        private const string RelayCode = "6f1c2a9e-0d4b-4c55-9a7e-3b2d1e0f4a11";
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "httpsrv-" + Guid.NewGuid().ToString("N"));
        private readonly HttpServerService service;

        static HttpServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "htdoc", "ImageStore"));
            Directory.CreateDirectory(Path.Combine(Dir, "s_htdoc", "5.4.0.2"));
            Directory.SetCurrentDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "MgrSettings.json"),
                "{ \"AllowExternalHttp\": false, \"NxcHTTPPort\": " + NxcPort + ", \"WsRelayCode\": \"" + RelayCode + "\", " +
                "\"NxcHTTPRoot\": \"" + Path.Combine(Dir, "htdoc") + "\", \"HttpsRoot\": \"" + Path.Combine(Dir, "s_htdoc") + "\" }");
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
        }

        public HttpServiceTests()
        {
            service = new HttpServerService();
            service.Execute();
        }

        public void Dispose()
        {
            HttpServer.GetNxcHttpInstance().Stop();
            TlsServer.StopInstance();
            service.Dispose();
        }

        [Fact]
        public void HttpServerServesFilesUnderNxcRoot()
        {
            File.WriteAllText(Path.Combine(Dir, "htdoc", "ImageStore", "fw.tar.gz"), "firmware image");
            File.WriteAllText(Path.Combine(Dir, "secret.txt"), "outside the root");

            using (WebClient web = new WebClient())
            {
                Assert.Equal("firmware image", web.DownloadString($"http://127.0.0.1:{NxcPort}/ImageStore/fw.tar.gz"));
                WebException missing = Assert.Throws<WebException>(() => web.DownloadString($"http://127.0.0.1:{NxcPort}/ImageStore/none.bin"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
            }
        }

        /// <summary>
        /// Sends one request over TLS and returns the status line and body.
        /// </summary>
        private static string TlsGet(string path, string user, string password)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", TlsPort))
            using (SslStream ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => true))
            {
                ssl.AuthenticateAsClient("localhost", null, SslProtocols.Tls12, false);
                string auth = user == null ? "" : "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)) + "\r\n";
                byte[] request = Encoding.ASCII.GetBytes($"GET {path} HTTP/1.1\r\nHost: 127.0.0.1\r\n{auth}\r\n");
                ssl.Write(request, 0, request.Length);
                string response = new StreamReader(ssl, Encoding.ASCII).ReadToEnd();
                return response.Substring(0, response.IndexOf("\r\n")) + "|" + response.Substring(response.IndexOf("\r\n\r\n") + 4);
            }
        }

        [Fact]
        public void TlsServerServesWithRelayCodeAndLocksOutAfterFiveFailures()
        {
            File.WriteAllText(Path.Combine(Dir, "s_htdoc", "5.4.0.2", "index.html"), "<html>gui</html>");

            Assert.Equal("HTTP/1.1 401 Unauthorized|", TlsGet("/5.4.0.2/index.html", null, null));
            Assert.Equal("HTTP/1.1 200 OK|<html>gui</html>", TlsGet("/5.4.0.2/index.html", RelayCode, RelayCode));

            for (int i = 0; i < 5; i++)
            {
                Assert.Equal("HTTP/1.1 401 Unauthorized|", TlsGet("/5.4.0.2/index.html", RelayCode, "wrong"));
            }
            // The fifth failure locks the address out, so even the right code is refused now.
            Assert.Equal("HTTP/1.1 403 Forbidden|", TlsGet("/5.4.0.2/index.html", RelayCode, RelayCode));
        }
    }
}
