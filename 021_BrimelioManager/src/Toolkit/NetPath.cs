using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Tests and conversions of UNC paths (\\host\share\dir, '/' is accepted as separator too).
	/// A UNC path whose host is this machine is local, and maps to the folder of its share
	/// (see <see cref="NetShare"/>).
	/// </summary>
	public static class NetPath
	{
		private static readonly char[] Separators = { '\\', '/' };

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

		public static bool IsUnc(string path)
		{
			return path != null && path.Length > 2 &&
			       Separators.Contains(path[0]) && Separators.Contains(path[1]) && !Separators.Contains(path[2]);
		}

		public static bool IsUncPath(string path)
		{
			return IsUnc(path);
		}

		/// <summary>
		/// A UNC path, or a path on a mapped network drive.
		/// </summary>
		public static bool IsNetworkPath(string path)
		{
			if (IsUnc(path))
				return true;
			try
			{
				return Environment.OSVersion.Platform == PlatformID.Win32NT && Path.IsPathRooted(path) &&
				       new DriveInfo(Path.GetPathRoot(path)).DriveType == DriveType.Network;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// True for a path on this machine: a local drive path, or a UNC path naming this machine
		/// (by host name, "localhost", "." or one of its IP addresses).
		/// </summary>
		public static bool IsLocal(string path)
		{
			if (!IsUnc(path))
				return !IsNetworkPath(path);

			string host = GetShareHost(path);
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
			{
				return IPAddress.IsLoopback(address) || GetLocalAddresses().Any(a => a.Equals(address));
			}

			string machine = Dns.GetHostName();
			return host == "." || host.EqualsIgnoreCase("localhost") || host.EqualsIgnoreCase(machine) ||
			       host.Split('.')[0].EqualsIgnoreCase(machine.Split('.')[0]);
		}

		public static string GetShareHost(string uncPath)
		{
			return IsUnc(uncPath) ? Parts(uncPath)[0] : string.Empty;
		}

		public static string GetShareName(string uncPath)
		{
			string[] parts = IsUnc(uncPath) ? Parts(uncPath) : new string[0];
			return parts.Length > 1 ? parts[1] : string.Empty;
		}

		/// <summary>
		/// "\\host\share" of a UNC path, written with the given separator.
		/// </summary>
		public static string GetUncPathRoot(string uncPath, char separator = '\\')
		{
			if (!IsUnc(uncPath))
				return string.Empty;
			return new string(separator, 2) + string.Join(separator.ToString(), Parts(uncPath).Take(2));
		}

		/// <summary>
		/// The UNC path with its host replaced by an IPv4 address of that host (this machine's own
		/// address for a local host), written with the given separator. A host that doesn't resolve
		/// stays as it is; other paths are returned unchanged.
		/// </summary>
		public static string ReplaceUncHostWithIp(string uncPath, char separator = '\\')
		{
			if (!IsUnc(uncPath))
				return uncPath;

			string[] parts = Parts(uncPath);
			IPAddress address;
			if (!IPAddress.TryParse(parts[0], out address))
			{
				try
				{
					address = IsLocal(uncPath)
						? GetLocalAddresses().FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
						: Dns.GetHostAddresses(parts[0]).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
				}
				catch (SocketException)
				{
					address = null;
				}
				if (address != null)
					parts[0] = address.ToString();
			}
			return new string(separator, 2) + string.Join(separator.ToString(), parts);
		}

		/// <summary>
		/// The folder a UNC path of this machine stands for: the share's local folder plus the rest
		/// of the path. Other paths, and shares this machine doesn't hold, are returned unchanged.
		/// </summary>
		public static string GetLocalPath(string uncPath)
		{
			string sharePath;
			if (!IsUnc(uncPath) || !IsLocal(uncPath) || !NetShare.Exists(GetShareName(uncPath), out sharePath) || sharePath == null)
				return uncPath;

			return Path.Combine(new[] { sharePath }.Concat(Parts(uncPath).Skip(2)).ToArray());
		}

		/// <summary>
		/// The path without its root ("C:\", "\\host\share") and without leading separators.
		/// </summary>
		public static string RemovePathRoot(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;

			int rootLength;
			if (IsUnc(path))
			{
				int hostEnd = path.IndexOfAny(Separators, 2);
				int shareEnd = hostEnd < 0 ? -1 : path.IndexOfAny(Separators, hostEnd + 1);
				rootLength = hostEnd < 0 ? path.Length : (shareEnd < 0 ? path.Length : shareEnd);
			}
			else
			{
				rootLength = Path.GetPathRoot(path).Length;
			}
			return path.Substring(rootLength).TrimStart(Separators);
		}

		/// <summary>
		/// The path relative to root (compared without regard to case); a path outside root is
		/// returned unchanged.
		/// </summary>
		public static string RemovePathRoot(string path, string root)
		{
			if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root) || !path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				return path;
			return path.Substring(root.Length).TrimStart(Separators);
		}

		/// <summary>
		/// The UNC root ("\\server\share") a mapped network drive such as "Z:\" stands for; empty
		/// when the drive is not mapped.
		/// </summary>
		public static string GetMappedUncPath(string driveRoot)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || string.IsNullOrEmpty(driveRoot))
				return string.Empty; // no mapped drives outside Windows

			StringBuilder remote = new StringBuilder(260);
			int length = remote.Capacity;
			return WNetGetConnection(driveRoot.TrimEnd(Separators), remote, ref length) == 0 ? remote.ToString() : string.Empty;
		}

		/// <summary>
		/// True when the folder or file exists and can be seen; a UNC path of this machine is
		/// checked at its share's local folder.
		/// </summary>
		public static bool IsReachable(string path)
		{
			if (string.IsNullOrWhiteSpace(path))
				return false;

			string target = GetLocalPath(path);
			return Directory.Exists(target) || File.Exists(target);
		}

		/// <summary>
		/// Stand-in for reaching the path through a network connection opened with the given
		/// account (WNetAddConnection2, kept open when keepConnection is set): no such connection
		/// can be made here, so the path is tested as the current user.
		/// </summary>
		public static bool IsReachable(string path, string username, string password, bool keepConnection)
		{
			return IsReachable(path);
		}

		private static string[] Parts(string uncPath)
		{
			return uncPath.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
		}

		private static IPAddress[] GetLocalAddresses()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.Select(u => u.Address).ToArray();
		}
	}
}
