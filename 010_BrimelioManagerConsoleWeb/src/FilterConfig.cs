/*
 * Registers HandleErrorAttribute as a global MVC filter for unhandled action exceptions.
 */
using System.Web;
using System.Web.Mvc;

namespace Brimelio.Manager.Console.Web
{
	public class FilterConfig
	{
		public static void RegisterGlobalFilters(GlobalFilterCollection filters)
		{
			filters.Add(new HandleErrorAttribute());
		}
	}
}
