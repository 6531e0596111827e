/*
 * Registers the default Web API route api/{controller}/{id}, where id may be left out.
 */
using System.Web.Http;

namespace Brimelio.Manager.Console.Web
{
	public static class WebApiConfig
	{
		public static void Register(HttpConfiguration config)
		{
			// Web API routes
			config.Routes.MapHttpRoute(
				name: "DefaultApi",
				routeTemplate: "api/{controller}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);
		}
	}
}
