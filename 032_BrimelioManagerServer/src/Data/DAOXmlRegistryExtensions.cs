/*
 * Splits slash- or backslash-delimited registry paths into segment arrays, returning null for null
 * or whitespace input; one overload also separates out a value name.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Brimelio.Manager.Server.Data
{
	static class DAOXmlRegistryExtensions
	{
		public static string[] SplitXmlPath(this string path)
		{
			if (!string.IsNullOrWhiteSpace(path))
			{
				path = path.Trim(' ', '\t', '<', '>');
				// Any backslash makes backslash the only separator, so in mixed paths forward
				// slashes stay inside segments.
				char[] separator = path.Contains(@"\") ? new char[] { '\\' } : new char[] { '/' };
				return path.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			}
			return null;
		}
		public static string[] SplitXmlPath(this string path, out string valueName)
		{
			if (!string.IsNullOrWhiteSpace(path))
			{
				path = path.Trim(' ', '\t', '<', '>');
				char[] separator = path.Contains(@"\") ? new char[] { '\\' } : new char[] { '/' };
				var paths = path.Split(separator, StringSplitOptions.RemoveEmptyEntries);
				// Segments stop before the first one ending ".xml", and valueName is then the
				// final segment: "a/b.xml/c" gives ["a"] and "c".
				var xpaths = paths.TakeWhile(t => !t.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ToArray();
				valueName = xpaths.Length < paths.Length ? paths.Last() : string.Empty;
				return xpaths;
			}
			valueName = string.Empty;
			return null;
		}
	}

}
