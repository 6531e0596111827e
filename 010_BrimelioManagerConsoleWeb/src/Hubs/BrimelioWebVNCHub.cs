/*
 * Exposes a SignalR hub named BrimelioWebVNCHub that clients can call through
 * SessionDialogAccepted; each hub instance builds its own BrimelioMgrController when it is
 * created.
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
    [HubName("BrimelioWebVNCHub")]
    public class BrimelioWebVNCHub : Hub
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
