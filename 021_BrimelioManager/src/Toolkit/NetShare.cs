using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Network shares of this machine: a share is a name for a local folder.
	/// Stand-in for the Windows share management API (netapi32 NetShareAdd / NetShareDel /
	/// NetShareGetInfo): the shares are kept as a table in the registry key where Windows lists
	/// its shares (one REG_MULTI_SZ value per share holding "Path=" and "Remark="), and
	/// NetPath resolves this machine's UNC paths through that table. No SMB server is started.
	/// </summary>
	public static class NetShare
	{
		public const int NERR_Success = 0;
		public const int NERR_UnknownDevDir = 2116;
		public const int NERR_DuplicateShare = 2118;
		public const int NERR_NetNameNotFound = 2310;

		private const string SHARES_KEY = @"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares";
		private const string PATH_ENTRY = "Path=";
		private const string REMARK_ENTRY = "Remark=";

		public static bool Exists(string shareName)
		{
			string sharePath;
			return Exists(shareName, out sharePath);
		}

		/// <summary>
		/// Share names compare without regard to case. sharePath is the shared local folder.
		/// </summary>
		public static bool Exists(string shareName, out string sharePath)
		{
			sharePath = null;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SHARES_KEY))
			{
				string name = FindName(key, shareName);
				if (name == null)
					return false;

				string[] entries = key.GetValue(name) as string[] ?? new string[0];
				sharePath = entries.Where(e => e.StartsWith(PATH_ENTRY, StringComparison.OrdinalIgnoreCase))
					.Select(e => e.Substring(PATH_ENTRY.Length)).FirstOrDefault();
				return true;
			}
		}

		/// <summary>
		/// Shares the existing folder localPath as shareName; returns NERR_Success or the NERR code
		/// of the failure.
		/// </summary>
		public static int Add(string localPath, string shareName, string remark)
		{
			if (string.IsNullOrWhiteSpace(localPath) || !Directory.Exists(localPath))
				return NERR_UnknownDevDir;

			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SHARES_KEY))
			{
				if (FindName(key, shareName) != null)
					return NERR_DuplicateShare;

				key.SetValue(shareName, new[] { PATH_ENTRY + Path.GetFullPath(localPath), REMARK_ENTRY + (remark ?? "") }, RegistryValueKind.MultiString);
			}
			return NERR_Success;
		}

		/// <summary>
		/// Removes the share; the folder itself stays.
		/// </summary>
		public static int Delete(string shareName)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SHARES_KEY, true))
			{
				string name = FindName(key, shareName);
				if (name == null)
					return NERR_NetNameNotFound;

				key.DeleteValue(name);
			}
			return NERR_Success;
		}

		/// <summary>
		/// Grants the account full control of the folder and everything below it.
		/// </summary>
		public static bool AddFsFullControl(string path, string username)
		{
			try
			{
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					// Stand-in: Windows ACLs don't exist here, the folder keeps its file-system
					// rights; only its presence is checked.
					return Directory.Exists(path);
				}

				DirectorySecurity security = Directory.GetAccessControl(path);
				security.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
				Directory.SetAccessControl(path, security);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static string FindName(RegistryKey key, string shareName)
		{
			if (key == null || string.IsNullOrEmpty(shareName))
				return null;
			return key.GetValueNames().FirstOrDefault(n => n.EqualsIgnoreCase(shareName));
		}
	}
}
