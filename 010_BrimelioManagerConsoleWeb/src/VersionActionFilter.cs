/*
 * Added to the global filters at startup, this filter copies the console version from
 * WebConsoleSettings into ViewBag.WebConsoleVersion before every MVC result runs.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Console.Web
{
    public class VersionActionFilter : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            filterContext.Controller.ViewBag.WebConsoleVersion = Brimelio.Manager.Settings.WebConsoleSettings.Instance.Version;
        }
    }
}
