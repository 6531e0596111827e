/*
 * Exposes a SignalR hub named BrimelioWebHub that clients can call through SessionDialogAccepted;
 * each hub instance creates its own BrimelioMgrController in a field initializer.
 */
using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Configuration;
using System.Web.Mvc;
using Brimelio.Manager.Console.Web.Controllers;
using System.Web;
using Newtonsoft.Json;

namespace Brimelio.Manager.Console.Web.Hubs
{
    [HubName("BrimelioWebHub")]
    public class BrimelioWebHub : Hub
    {
        BrimelioMgrController tzController = new BrimelioMgrController();
        [HubMethodName("SessionDialogAccepted")]
        public void SessionDialogAccepted()
        {
            if (tzController != null)
            {
                
            }
        }
    }
}
