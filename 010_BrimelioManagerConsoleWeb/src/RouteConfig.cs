using System.Web.Mvc;
using System.Web.Routing;

namespace Brimelio.Manager.Console.Web
{
	public class RouteConfig
	{
		public static void RegisterRoutes(RouteCollection routes)
		{
			// Handler requests such as trace.axd skip MVC routing.
			routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

         // Must come before the catch-all Default route, or ".well-known" paths would be parsed as
         // controller and action.
         routes.MapRoute(
            name: "WellKnown",
            url: ".well-known/{*pathInfo}",
            defaults: new { controller = "BrimelioMgr", action = "WellKnown" }
            );
         // Ignore some standard URL override files
         // These cause a 404 when the chrome browser asks for its standard override files.
         routes.IgnoreRoute("favicon.ico");
         routes.IgnoreRoute("robots.txt");
         routes.IgnoreRoute("apple-touch-icon*");
         routes.IgnoreRoute("browserconfig.xml");
         routes.IgnoreRoute("crossdomain.xml");
         routes.IgnoreRoute("manifest.json");
         routes.IgnoreRoute("sw.js");
         routes.IgnoreRoute("service-worker.js");

         // Same URL pattern as the next route, so Default matches first and BrimelioMgrHtmlGui
         // only contributes its name for URL generation.
         routes.MapRoute(
				name: "Default",
				url: "{controller}/{action}/{param}",
				defaults: new { controller = "BrimelioMgr", action = "Login", param = UrlParameter.Optional }
			);
			routes.MapRoute(
				name: "BrimelioMgrHtmlGui",
				url: "{controller}/{action}/{param}",
				defaults: new { controller = "BrimelioMgrHtmlGui", action = "Index", param = UrlParameter.Optional }
			);
			// These two patterns are also matched first by Default, taking "css" or "js" as the
			// action and the next segment as param.
			routes.MapRoute(
				name: "CSS Route",
				url: "BrimelioMgrHtmlGui/css/{*path}",
				defaults: new { controller = "BrimelioMgrHtmlGui", action = "css" }
			);
			routes.MapRoute(
				name: "JS Route",
				url: "BrimelioMgrHtmlGui/js/{*path}",
				defaults: new { controller = "BrimelioMgrHtmlGui", action = "js" }
			);
		}
	}
}
