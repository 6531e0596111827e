// Stand-in for the ASP.NET host (IIS; here xsp4, whose Debian build does not start with Mono 6.8:
// its Server type needs TLS types that Mono.Security no longer has). It serves one ASP.NET site
// folder on a loopback address through HttpListener and System.Web's own request pipeline.
// Usage: mono <site>/bin/MgrWebHost.exe --address 127.0.0.1 --port 8080 --root <site>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "127.0.0.1", root = ".";
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--address") address = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--root") root = args[i + 1];
            }
            root = Path.GetFullPath(root);
            var prefix = "http://" + address + ":" + port + "/";
            System.Console.WriteLine("Listening on " + prefix + " serving " + root);
            // ASP.NET unloads the site's domain when its bin or Web.config changes: start it again.
            while (true)
            {
                try
                {
                    var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", root);
                    host.Run(prefix);
                }
                catch (AppDomainUnloadedException)
                {
                }
                catch (Exception ex)
                {
                    System.Console.Error.WriteLine(ex);
                }
                Thread.Sleep(500);
            }
        }
    }

    /// <summary>Lives in the site's application domain and feeds it the listener's requests.</summary>
    public sealed class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        /// <summary>Serves until the domain is unloaded.</summary>
        public void Run(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => listener.Close();
            try
            {
                while (listener.IsListening)
                {
                    var ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
            {
            }
        }

        private static void Serve(HttpListenerContext ctx)
        {
            try
            {
                var wr = new ListenerWorkerRequest(ctx);
                HttpRuntime.ProcessRequest(wr);
                wr.Done.WaitOne();
            }
            catch (Exception ex)
            {
                System.Console.Error.WriteLine(ex);
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }
    }

    internal sealed class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext ctx;
        private readonly HttpListenerRequest req;
        private readonly HttpListenerResponse resp;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public ListenerWorkerRequest(HttpListenerContext ctx)
            : base(ctx.Request.Url.AbsolutePath.TrimStart('/'), ctx.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.ctx = ctx;
            req = ctx.Request;
            resp = ctx.Response;
        }

        public override string GetHttpVerbName() => req.HttpMethod;
        // ASP.NET would frame a streamed body in chunks itself; HttpListener does the framing here.
        public override string GetHttpVersion() => "HTTP/1.0";
        public override string GetRawUrl() => req.RawUrl;
        public override string GetUriPath() => req.Url.AbsolutePath;
        public override string GetFilePath() => req.Url.AbsolutePath;
        public override string GetPathInfo() => "";
        public override string GetRemoteAddress() => req.RemoteEndPoint.Address.ToString();
        public override int GetRemotePort() => req.RemoteEndPoint.Port;
        public override string GetLocalAddress() => req.LocalEndPoint.Address.ToString();
        public override int GetLocalPort() => req.LocalEndPoint.Port;
        public override string GetServerName() => req.Url.Host;
        public override string GetProtocol() => req.Url.Scheme;

        public override string GetKnownRequestHeader(int index) => req.Headers[GetKnownRequestHeaderName(index)];
        public override string GetUnknownRequestHeader(string name) => req.Headers[name];
        public override string[][] GetUnknownRequestHeaders() =>
            req.Headers.AllKeys.Where(k => GetKnownRequestHeaderIndex(k) < 0).Select(k => new[] { k, req.Headers[k] }).ToArray();

        public override byte[] GetPreloadedEntityBody() => null;
        public override bool IsEntireEntityBodyIsPreloaded() => false;
        public override int ReadEntityBody(byte[] buffer, int size) => req.InputStream.Read(buffer, 0, size);

        public override void SendStatus(int statusCode, string statusDescription)
        {
            resp.StatusCode = statusCode;
            resp.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) resp.ContentLength64 = long.Parse(value);
            else if (name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase) || name.Equals("Connection", StringComparison.OrdinalIgnoreCase)) { }
            else if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) resp.Headers.Add(name, value);
            else resp.AppendHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) => resp.OutputStream.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var f = File.OpenRead(filename)) SendResponseFromStream(f, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length) => throw new NotSupportedException();

        private void SendResponseFromStream(Stream f, long offset, long length)
        {
            f.Seek(offset, SeekOrigin.Begin);
            var buf = new byte[65536];
            while (length > 0)
            {
                int n = f.Read(buf, 0, (int)Math.Min(buf.Length, length));
                if (n <= 0) break;
                resp.OutputStream.Write(buf, 0, n);
                length -= n;
            }
        }

        public override void FlushResponse(bool finalFlush) => resp.OutputStream.Flush();

        public override void EndOfRequest() => Done.Set();

        public override bool IsClientConnected() => true;
    }
}
