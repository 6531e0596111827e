// Stand-in for the part of Microsoft.AspNet.SignalR.SystemWeb / SignalR's OWIN mapping that the web
// console's start-up class calls: MapSignalR records the hub path and configuration on the app
// builder; OwinHttpModule (this folder) then hands requests under that path to SignalR's hub dispatcher.
using Microsoft.AspNet.SignalR;

namespace Owin
{
    public static class SignalRAppBuilderExtensions
    {
        public const string HubPathKey = "signalr.HubPath";
        public const string HubConfigurationKey = "signalr.HubConfiguration";

        public static IAppBuilder MapSignalR(this IAppBuilder app, string path, HubConfiguration configuration)
        {
            app.Properties[HubPathKey] = path;
            app.Properties[HubConfigurationKey] = configuration;
            return app;
        }
    }
}
