using System.IO;
using System.Runtime.Remoting;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.IO.FileSystemInfo"/>, <see cref="System.IO.DirectoryInfo"/>, and <see cref="System.IO.File"/> related operations.
	/// </summary>
	public static class IOExtensions
	{
		/// <summary>
		/// Gets the current directory.
		/// </summary>
		/// <returns>The current directory associated to the ExecutingAssembly</returns>
		public static string GetCurrentDirectory()
		{
			// Uses the executing assembly's folder, not the process working directory.
			return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Gets the current directory.
		/// </summary>
		/// <param name="fsi">The FileSystemInfo instance.</param>
		/// <returns>The current directory associated to the ExecutingAssembly</returns>
		public static string GetCurrentDirectory(this FileSystemInfo fsi)
		{
			return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Deletes the specified directory by verifying the directory still exists, deletes all files and directories below the current directory on the fly, even if read-only, then once its empty deletes the directory itself.
		/// </summary>
		/// <remarks>
		/// When you set the recursive parameter to true, the method deletes files in the specified directory and subdirectories.
		/// However, it does not delete directories and files that are created after this method is called.
		/// If the directory is not found, this method does nothing.
		/// read-only is also removed when applicable.
		/// </remarks>
		/// <param name="directory">The directory.</param>
		public static void ForceDelete(this DirectoryInfo directory)
		{
			// A missing directory is a no-op.
			if (!directory.Exists)
			{
				return;
			}

			// Children are removed depth-first so the directory is empty before its own Delete.
			foreach (var child in directory.GetFileSystemInfos())
			{
				// An entry can disappear between listing and visiting, so it is skipped.
				if (!child.Exists)
				{
					continue;
				}
				if (child.Attributes.HasFlag(FileAttributes.Directory))
				{
					ForceDelete(child as DirectoryInfo);
				}
				else
				{
					if (child.Attributes.HasFlag(FileAttributes.ReadOnly))
					{
						// The XOR clears only ReadOnly, and only because the check above found it
						// set. Deleting a read-only file throws UnauthorizedAccessException.
						child.Attributes ^= FileAttributes.ReadOnly;
					}
					child.Delete();
				}
			}
			if (directory.Attributes.HasFlag(FileAttributes.ReadOnly))
			{
				// Read-only is cleared on the directory itself before it is deleted.
				directory.Attributes ^= FileAttributes.ReadOnly;
			}
			directory.Delete(true); // cleanup - files/directories are gone, we're done with you
		}

		/// <summary>
		/// Empties the specified directory of all files and directories below the current directory.
		/// </summary>
		/// <param name="directory">The directory.</param>
		public static void Empty(this DirectoryInfo directory)
		{
			// A missing directory is a no-op; the directory itself is kept.
			if (!directory.Exists)
			{
				return;
			}
			foreach (var childFile in directory.GetFiles())
			{
				// Read-only attributes are not cleared here, so a read-only file makes this throw.
				childFile.Delete();
			}
			foreach (var childDir in directory.GetDirectories())
			{
				childDir.Delete(true);
			}
		}

		/// <summary>
		/// Check if directory is empty.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <returns><c>true</c> if directory is empty; otherwise <c>false</c>.</returns>
		public static bool IsEmpty(this DirectoryInfo directory)
		{
			return IOHelper.PathIsDirectoryEmpty(directory.FullName);
		}

		/// <summary>
		/// Check if directory has nested directories.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <returns><c>true</c> if the directory has nested directories; otherwise, <c>false</c>.</returns>
		public static bool HasDirectories(this DirectoryInfo directory)
		{
			return IOHelper.PathHasDirectories(directory.FullName);
		}

		/// <summary>
		/// Check if directory has nested files.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <returns><c>true</c> if the directory has nested files; otherwise, <c>false</c>.</returns>
		public static bool HasFiles(this DirectoryInfo directory)
		{
			return IOHelper.PathHasFiles(directory.FullName);
		}
	}
}
