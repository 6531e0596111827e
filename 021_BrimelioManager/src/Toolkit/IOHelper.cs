using System;
using System.IO;
using System.Linq;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Directory tests and deletion by path. The tests answer false for a path that is not an
	/// existing directory.
	/// </summary>
	public static class IOHelper
	{
		public static bool PathIsDirectoryEmpty(string path)
		{
			return Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any();
		}

		public static bool PathHasDirectories(string path)
		{
			return Directory.Exists(path) && Directory.EnumerateDirectories(path).Any();
		}

		public static bool PathHasFiles(string path)
		{
			return Directory.Exists(path) && Directory.EnumerateFiles(path).Any();
		}

		/// <summary>
		/// Deletes the directory with everything below it, read-only entries included; a missing
		/// directory is left alone.
		/// </summary>
		public static void DeleteDirectory(string path)
		{
			new DirectoryInfo(path).ForceDelete();
		}
	}
}
