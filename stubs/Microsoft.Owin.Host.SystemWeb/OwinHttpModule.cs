// Stand-in for Microsoft.Owin.Host.SystemWeb (the OWIN host inside ASP.NET), which is not served here.
// It runs the start-up class named by the "owin:appStartup" app setting once, and hands the requests
// under the hub path that MapSignalR recorded to SignalR's hub dispatcher as an OWIN environment.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    public sealed class OwinHttpModule : IHttpModule
    {
        private static readonly object Sync = new object();
        private static AppBuilder app;
        private static HubConfiguration hubConfig;
        private static string hubPath;

        public void Init(HttpApplication context)
        {
            lock (Sync)
            {
                if (app == null)
                {
                    app = new AppBuilder();
                    var startup = ConfigurationManager.AppSettings["owin:appStartup"];
                    var type = string.IsNullOrEmpty(startup) ? null : AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(startup, false)).FirstOrDefault(t => t != null);
                    if (type != null)
                        type.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(Activator.CreateInstance(type), new object[] { app });
                    if (app.Properties.TryGetValue(SignalRAppBuilderExtensions.HubPathKey, out var path))
                    {
                        var config = (HubConfiguration)app.Properties[SignalRAppBuilderExtensions.HubConfigurationKey] ?? new HubConfiguration();
                        // What the OWIN host's data-protection provider gives SignalR: tokens protected for this host.
                        config.Resolver.Register(typeof(IProtectedData), () => new HostProtectedData());
                        hubConfig = config;
                        hubPath = (string)path;
                    }
                }
            }
            context.PostAuthenticateRequest += OnPostAuthenticateRequest;
        }

        private static void OnPostAuthenticateRequest(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            var request = application.Request;
            string local = request.AppRelativeCurrentExecutionFilePath.Substring(1) + request.PathInfo;
            if (hubConfig == null || !(local.Equals(hubPath, StringComparison.OrdinalIgnoreCase) || local.StartsWith(hubPath + "/", StringComparison.OrdinalIgnoreCase)))
                return;

            // SignalR ends its requests itself (a long poll after its connection timeout): the host's request
            // timeout is not for them, as under IIS, where the OWIN host runs them asynchronously.
            application.Server.ScriptTimeout = int.MaxValue;
            var response = application.Response;
            var headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers)
                headers[key] = request.Headers.GetValues(key);
            var env = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestPathBase"] = request.ApplicationPath.TrimEnd('/') + hubPath,
                ["owin.RequestPath"] = local.Substring(hubPath.Length),
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestProtocol"] = request.ServerVariables["SERVER_PROTOCOL"],
                ["owin.RequestHeaders"] = headers,
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.ResponseStatusCode"] = 200,
                ["owin.CallCancelled"] = CancellationToken.None,
                ["server.User"] = application.Context.User,
                ["server.RemoteIpAddress"] = request.UserHostAddress,
                ["host.AppName"] = HttpRuntime.AppDomainAppId ?? "MgrWeb",
            };
            env["owin.ResponseBody"] = new ResponseStream(response, env);
            // A dispatcher serves one request (it keeps the request's hubs and connection), as SignalR's OWIN middleware does.
            var dispatcher = new HubDispatcher(hubConfig);
            dispatcher.Initialize(hubConfig.Resolver);
            dispatcher.ProcessRequest(env).Wait();
            ((ResponseStream)env["owin.ResponseBody"]).Flush();
            application.CompleteRequest();
        }

        public void Dispose()
        {
        }

        /// <summary>Writes through to the ASP.NET response, sending status and headers first.</summary>
        private sealed class ResponseStream : Stream
        {
            private readonly HttpResponse response;
            private readonly IDictionary<string, object> env;
            private bool started;

            public ResponseStream(HttpResponse response, IDictionary<string, object> env)
            {
                this.response = response;
                this.env = env;
            }

            private void Start()
            {
                if (started) return;
                started = true;
                response.BufferOutput = false;
                response.StatusCode = (int)env["owin.ResponseStatusCode"];
                foreach (var h in (IDictionary<string, string[]>)env["owin.ResponseHeaders"])
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = h.Value[0];
                    else foreach (var v in h.Value) response.AppendHeader(h.Key, v);
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                Start();
                response.OutputStream.Write(buffer, offset, count);
            }

            public override void Flush()
            {
                Start();
                if (response.IsClientConnected) response.Flush();
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }

    /// <summary>Protects SignalR's connection and group tokens with the machine's data protection.</summary>
    internal sealed class HostProtectedData : IProtectedData
    {
        public string Protect(string data, string purpose) =>
            Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(purpose), DataProtectionScope.CurrentUser));

        public string Unprotect(string protectedValue, string purpose) =>
            Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedValue), Encoding.UTF8.GetBytes(purpose), DataProtectionScope.CurrentUser));
    }

    /// <summary>The app builder handed to the start-up class: it keeps the properties MapSignalR sets.</summary>
    public sealed class AppBuilder : IAppBuilder
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.Ordinal);

        public IAppBuilder Use(object middleware, params object[] args) => throw new NotSupportedException("Only MapSignalR is hosted here.");

        public object Build(Type returnType) => throw new NotSupportedException("Only MapSignalR is hosted here.");

        public IAppBuilder New() => new AppBuilder();
    }
}
