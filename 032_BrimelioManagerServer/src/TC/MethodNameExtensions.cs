/*
 * Builds CGI script names from a MethodName: its EnumHelper string value plus ".cgi", optionally
 * prefixed with "cgi-bin/".
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	static class MethodNameExtensions
	{
		const string CGI_EXTENSION = ".cgi";
		const string CGI_BIN_DIR = "cgi-bin";

		public static string Cgi(this MethodName method)
		{
			return EnumHelper.GetStringValue(method) + CGI_EXTENSION;
		}

		public static string CgiSubPath(this MethodName method)
		{
			return CGI_BIN_DIR + "/" + EnumHelper.GetStringValue(method) + CGI_EXTENSION;
		}
	}
}
