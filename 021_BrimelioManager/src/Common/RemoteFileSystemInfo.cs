/*
 * Carries a file or directory's full path, name and directory flag as a serializable copy of a
 * FileSystemInfo; a null source leaves all three unset.
 */
using System;
using System.IO;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class RemoteFileSystemInfo
	{
		public string FullName { get; set; }

		public string Name { get; set; }

		public bool IsDirectory { get; set; }

		public RemoteFileSystemInfo()
		{

		}

		public RemoteFileSystemInfo(FileSystemInfo fsInfo)
		{
			if (fsInfo != null)
			{
				FullName = fsInfo.FullName;
				Name = fsInfo.Name;
				IsDirectory = fsInfo.Attributes.HasFlag(FileAttributes.Directory);
			}
		}
	}
}
