/*
 * Builds a one-level node for a folder on a remote share and its direct entries. The public
 * methods pick a start folder, either from a path or from the share's UNC path mapped to a local
 * path. They hand it to the private builder, which lists the entries through the remote client,
 * filters files by wildcards and wraps each entry as a childless node. Every failure is logged and
 * returns an empty DirectoryObject instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.Web
{
	public class DirectoryObject
	{
		public List<DirectoryObject> Children { get; set; } = new List<DirectoryObject>();
		public bool IsFolder { get; set; }
		public bool IsRoot { get; set; }
		public String FullName { get; set; }
		public String Name { get; set; }
		public string ParentId { get; set; }
		/// <summary>
		/// Also true for the empty object returned after an error.
		/// </summary>
		public bool IsEmpty { get { return !Children.Any(); } }

		private static DirectoryObject GetDirectoryObject (RemotingPcClient rmt, System.IO.DirectoryInfo dirInfo, string extensionFilter)
		{
			try
			{
				List<Wildcard> filters = null;
				// For example, "*.wim;;*.vhd" gives two wildcards, since the empty entry is
				// dropped. A null or empty filter leaves filters null, so every entry passes.
				if (!string.IsNullOrEmpty(extensionFilter))
				{
					filters = extensionFilter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => new Wildcard(s)).ToList();
				}
				// Folders always pass the filter. Child nodes get no Children or ParentId, so each
				// call loads only one level.
				return new DirectoryObject
				{
					FullName = dirInfo.FullName,
					Name = dirInfo.Name,
					IsFolder = true,
					Children = rmt.Share_GetFileSystemInfos(dirInfo.FullName)	// Call the share data provider to list the folders and files
						.Where(fsi => (filters == null || fsi.IsDirectory || filters.Any (f => f.IsMatch (fsi.Name)))).Select(fsi => new DirectoryObject	// Create a DirectoryObject for each RemoteFileInfo
						{
							FullName = fsi.FullName,
							Name = fsi.Name,
							IsFolder = fsi.IsDirectory,
						}).ToList(),
					ParentId = dirInfo.Parent == null ? null : dirInfo.Parent.FullName,
					IsRoot = dirInfo.Parent == null,
				};
			}
			catch (Exception e)
			{
				Log.LogException(e, Logging.Log.DebugLogging);
				return new DirectoryObject();
			}
		}
		public static DirectoryObject GetDirectoryObject(RemotingPcClient rmt, String path, string filter)
			{
			try
			{
				return GetDirectoryObject (rmt, rmt.Share_GetDirectoryInfo(path), filter);
			}
			catch (Exception e)
			{
				Log.LogException(e, Logging.Log.DebugLogging);
				return new DirectoryObject();
			}
		}
		public static DirectoryObject GetImageStoreObject(RemotingPcClient rmt, string filter)
		{
			try
			{
				return GetDirectoryObject(rmt, new DirectoryInfo(NetPath.GetLocalPath(rmt.Share_GetUncPath())), filter);
			}
			catch (Exception e)
			{
				Log.LogException(e, Logging.Log.DebugLogging);
				return new DirectoryObject();
			}
		}
	}
}
