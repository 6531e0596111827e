/*
 * Normalizes path strings and joins a root with sub-paths. The root loses only trailing spaces and
 * slashes, while each sub-path loses them at both ends, and blank pieces are dropped before
 * Path.Combine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	public static class PathExtensions
	{
		public static string CleanUpRootPath(this string path)
		{
			return path.Trim().TrimEnd(' ', '\\', '/');
		}

		public static string CleanUpSubPath(this string subpath)
		{
			return subpath.Trim(' ', '\\', '/');
		}

		public static string AppendPath(this string path, params string[] subPaths)
		{
			// A null or empty list returns the root as given, without trimming it.
			if (subPaths is null || subPaths.Length == 0) return path;

			var paths = new List<string>() { path.CleanUpRootPath() };
			paths.AddRange(
				subPaths.Where(
					sp => !sp.IsEmpty() && !String.IsNullOrWhiteSpace(sp.CleanUpSubPath())
				).Select(
					sp => sp.CleanUpSubPath()
				)
			);
			return Path.Combine(paths.ToArray());
		}
	}
}
