using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Brimelio.Manager.Logging;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// A tar archive file, gzip-compressed or plain: read by its content, written gzip-compressed
	/// unless the name ends in ".tar". Entry names use '/' and lose any leading "./". Each call
	/// opens the file anew; failures are logged and give false.
	/// </summary>
	public class TarGzArchive : IDisposable
	{
		private const string TAR_EXT = ".tar";

		public string FullName { get; private set; }

		public bool Exists { get { return File.Exists(FullName); } }

		public TarGzArchive(string fileName)
		{
			FullName = Path.GetFullPath(fileName);
		}

		public TarGzArchive(FileInfo file)
			: this(file.FullName)
		{
		}

		/// <summary>
		/// The file starts with the gzip signature.
		/// </summary>
		public bool IsGZip
		{
			get
			{
				byte[] head = ReadHead(2);
				return head.Length == 2 && head[0] == 0x1F && head[1] == 0x8B;
			}
		}

		/// <summary>
		/// The file itself (not compressed) starts with a tar header whose checksum is right.
		/// </summary>
		public bool IsTar
		{
			get
			{
				byte[] head = ReadHead(TarBuffer.BlockSize);
				if (head.Length < TarBuffer.BlockSize || head[0] == 0)
					return false;
				long stored = 0;
				for (int i = 148; i < 156 && head[i] != 0 && head[i] != ' '; i++)
				{
					if (head[i] < '0' || head[i] > '7')
						return false;
					stored = stored * 8 + (head[i] - '0');
				}
				long sum = 0;
				for (int i = 0; i < head.Length; i++)
					sum += (i >= 148 && i < 156) ? ' ' : head[i];
				return sum == stored;
			}
		}

		/// <summary>
		/// Names of the file entries, optionally only those matching one of the given paths or
		/// wildcard patterns ('\' or '/' separated, case ignored).
		/// </summary>
		public List<string> List(params string[] pathesOrFilters)
		{
			List<Wildcard> filters = (pathesOrFilters ?? new string[0])
				.Where(p => !string.IsNullOrEmpty(p))
				.Select(p => new Wildcard(NormalizeName(p))).ToList();
			List<string> names = new List<string>();

			using (TarInputStream tar = OpenRead())
			{
				TarEntry entry;
				while ((entry = tar.GetNextEntry()) != null)
				{
					string name = NormalizeName(entry.Name);
					if (!entry.IsDirectory && name.Length > 0 && (filters.Count == 0 || filters.Any(f => f.IsMatch(name))))
						names.Add(name);
				}
			}
			return names;
		}

		/// <summary>
		/// True when an entry has the given path (case ignored).
		/// </summary>
		public bool Contains(string name)
		{
			string wanted = NormalizeName(name);
			using (TarInputStream tar = OpenRead())
			{
				TarEntry entry;
				while ((entry = tar.GetNextEntry()) != null)
				{
					if (NormalizeName(entry.Name).Equals(wanted, StringComparison.OrdinalIgnoreCase))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Extracts into the folder that holds the archive.
		/// </summary>
		public bool Extract()
		{
			return ExtractTo(Path.GetDirectoryName(FullName));
		}

		/// <summary>
		/// Extracts all entries under destDir, which is created if needed. Entries that would land
		/// outside destDir make the extraction fail.
		/// </summary>
		public bool ExtractTo(string destDir)
		{
			try
			{
				Directory.CreateDirectory(destDir);
				using (TarInputStream tar = OpenRead())
				using (TarArchive archive = TarArchive.CreateInputTarArchive(tar, Encoding.UTF8))
				{
					archive.ExtractContents(destDir, false);
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true, "Failed to extract '{0}' to '{1}'.", FullName, destDir);
			}
			return false;
		}

		/// <summary>
		/// Writes the archive anew holding the folder sourceDir under its own name.
		/// </summary>
		public bool CreateFrom(string sourceDir)
		{
			string dir = sourceDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return CreateFrom(new TarGzAddItemInfo[] { new TarGzAddItemInfo(Path.GetFileName(dir), dir) });
		}

		/// <summary>
		/// Writes the archive anew from the given files and folders (folders with all they hold),
		/// each stored under its RelativePath.
		/// </summary>
		public bool CreateFrom(IEnumerable<TarGzAddItemInfo> items)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FullName));
				using (Stream file = File.Create(FullName))
				using (Stream output = FullName.EndsWith(TAR_EXT, StringComparison.OrdinalIgnoreCase) ? file : new GZipOutputStream(file))
				using (TarOutputStream tar = new TarOutputStream(output, Encoding.UTF8))
				{
					foreach (TarGzAddItemInfo item in items)
						AddItem(tar, NormalizeName(item.RelativePath), item.SourcePath);
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true, "Failed to create '{0}'.", FullName);
			}
			return false;
		}

		public void Dispose()
		{
		}

		private static void AddItem(TarOutputStream tar, string name, string sourcePath)
		{
			if (Directory.Exists(sourcePath))
			{
				DirectoryInfo dir = new DirectoryInfo(sourcePath);
				if (name.Length > 0)
				{
					TarEntry dirEntry = TarEntry.CreateTarEntry(name + "/");
					dirEntry.TarHeader.TypeFlag = TarHeader.LF_DIR;
					dirEntry.ModTime = dir.LastWriteTimeUtc;
					tar.PutNextEntry(dirEntry);
					tar.CloseEntry();
				}
				string prefix = name.Length > 0 ? name + "/" : "";
				foreach (FileSystemInfo child in dir.GetFileSystemInfos())
					AddItem(tar, prefix + child.Name, child.FullName);
			}
			else
			{
				FileInfo file = new FileInfo(sourcePath);
				TarEntry entry = TarEntry.CreateTarEntry(name);
				entry.Size = file.Length;
				entry.ModTime = file.LastWriteTimeUtc;
				tar.PutNextEntry(entry);
				using (FileStream input = file.OpenRead())
					input.CopyTo(tar);
				tar.CloseEntry();
			}
		}

		private TarInputStream OpenRead()
		{
			Stream file = File.OpenRead(FullName);
			Stream input = IsGZip ? new GZipInputStream(file) : file;
			return new TarInputStream(input, Encoding.UTF8);
		}

		private byte[] ReadHead(int count)
		{
			if (!Exists)
				return new byte[0];
			using (FileStream file = File.OpenRead(FullName))
			{
				byte[] head = new byte[count];
				int read = 0, n;
				while (read < count && (n = file.Read(head, read, count - read)) > 0)
					read += n;
				return read == count ? head : head.Take(read).ToArray();
			}
		}

		private static string NormalizeName(string name)
		{
			string result = (name ?? "").Replace('\\', '/');
			while (result.StartsWith("./"))
				result = result.Substring(2);
			return result.TrimStart('/');
		}
	}
}
