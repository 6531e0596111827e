using Brimelio.Manager.Settings;
using Brimelio.Manager.Console.UI;
using Brimelio.Manager.Console.Resources;
using Brimelio.Client.Common.Wifi.Commands.System;
using Brimelio.Manager.Exceptions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Object;
using Brimelio.Manager.Object.Utilities;
using Brimelio.Manager.Server.Dispatcher;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Brimelio.Client.Common.Wifi.Commands.License;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Configuration;
using System.Web.Mvc;
using Brimelio.Manager.Console.Web.Controllers;
using Brimelio.Manager.Data;
using Brimelio.Manager.Cryptography;
using System.Web;
using Newtonsoft.Json;

namespace Brimelio.Manager.Console.Web.Hubs
{
    /// <summary>
    /// Clients connect under this name, so renaming the class does not change the client proxy.
    /// </summary>
    [HubName("BrimelioWebHub")]
    public class BrimelioWebHub : Hub
    {
        /// <summary>
        /// Hubs are created anew for each call, so this controller is built each time a client
        /// calls a method.
        /// </summary>
        BrimelioMgrController tzController = new BrimelioMgrController();
        /// <summary>
        /// Clients call this name; the method currently does nothing once the controller exists.
        /// </summary>
        [HubMethodName("SessionDialogAccepted")]
        public void SessionDialogAccepted()
        {
            if (tzController != null)
            {
                
            }
        }
    }
}
