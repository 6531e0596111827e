/*
 * Extension methods that split a registry-style path into segments after trimming spaces, tabs and
 * angle brackets, splitting on backslash if one is present and otherwise on forward slash; the
 * second overload also stops at the first segment ending in .xml and reports the final segment as
 * a value name.
 */
using System;
using System.Linq;

namespace Brimelio.Manager.Server.Data
{
    internal static class DAOXmlRegistryExtensions
    {
        public static string[] SplitXmlPath(this string path)
        {
            string[] retValue = null;

            // Null, empty or whitespace input returns null.
            if (!string.IsNullOrWhiteSpace(path))
            {
                path = path.Trim(new char[] { ' ', '\t', '<', '>' });

                // Any backslash makes forward slashes part of the segments.
                char[] separator = path.Contains("\\") ? new char[] { '\\' } : new char[] { '/' };

                var col = path.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                retValue = col;
            }

            return retValue;
        }

        public static string[] SplitXmlPath(this string path, out string valueName)
        {
            string[] retValue = null;

            if (!string.IsNullOrWhiteSpace(path))
            {
                path = path.Trim(new char[] { ' ', '\t', '<', '>' });

                char[] separator = path.Contains("\\") ? new char[] { '\\' } : new char[] { '/' };

                var col = path.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                var arr = col.TakeWhile(t => !t.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ToArray();

                // Example: "a/b/file.xml/val" gives ["a","b"] with valueName "val"; with no .xml
                // segment all segments return and valueName is empty.
                valueName = arr.Length < col.Length ? col.Last() : string.Empty;

                retValue = arr;
            }
            else
            {
                // The out parameter must be set here too, so callers get an empty name alongside a
                // null result.
                valueName = string.Empty;
            }

            return retValue;
        }
    }
}
