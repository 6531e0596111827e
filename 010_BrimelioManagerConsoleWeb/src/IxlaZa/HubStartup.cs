/*
 * OWIN startup that maps SignalR hubs under /signalr. It turns on detailed errors and generated
 * JavaScript proxies, turns off JSONP, and then logs that loading succeeded.
 */
using System;

using Microsoft.Owin;
using Microsoft.AspNet.SignalR;
using Owin;

using Brimelio.Manager.Logging;

namespace IxlaZa
{
    public class HubStartup
    {
        public void Configuration(IAppBuilder app)
        {
            // Configure SignalR
            var hubConfiguration = new HubConfiguration
            {
                EnableDetailedErrors = true,
                EnableJavaScriptProxies = true,
                EnableJSONP = false
            };

            // This maps SignalR to /signalr
            SignalRAppBuilderExtensions.MapSignalR(app, "/signalr", hubConfiguration);
            Log.LogDebug("Successfully loaded the Web Console Hub congfiguration...");
        }
    }
}
