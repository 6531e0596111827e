/*
 * Hook for bundle registration, and RegisterBundles adds no bundles.
 */
using System.Web.Optimization;

namespace Brimelio.Manager.Console.Web
{
	public class BundleConfig
	{
		public static void RegisterBundles(BundleCollection bundles)
		{
		}
	}
}
