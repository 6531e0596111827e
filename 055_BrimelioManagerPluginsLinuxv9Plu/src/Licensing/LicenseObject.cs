/*
 * Wraps a license file path and, when the file exists and is named cert.pem or key.pem, loads a
 * certificate or RSA private key from it through CertTool. Both constructors store the path and
 * call Refresh, so loading happens at construction and again on any later Refresh call. The two
 * comparers share one order: .zip first, then the extensions in LicenseConfig.CertFileExtensions,
 * then .key, then everything else, with ties broken by case-insensitive file name.
 * LicenseObjectComparer applies it to the FileInfo of wrapped objects and LicenseFilenameComparer
 * to path strings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing
{
	/// <summary>
	/// Abstraction of a license file
	/// </summary>
	public class LicenseObject
	{
		/// <summary>
		/// Refresh matches the file name against these two names ignoring case; any other name
		/// leaves both Cert and Key null.
		/// </summary>
		public const string LICENSE_CERT_FILENAME = "cert.pem";
        public const string LICENSE_KEY_FILENAME = "key.pem";

		public string OriginalPath { get; set; }
		public FileInfo FileInfo { get; protected set; }
		public X509Certificate2 Cert { get; set; }
		public bool IsCert { get { return Cert != null; } }
		public RSACryptoServiceProvider Key { get; set; }
		public bool IsKey { get { return Key != null; } }

		public LicenseObject(string fileName)
        {
            OriginalPath = fileName;
			FileInfo = new FileInfo(fileName);
			Refresh();
		}
		public LicenseObject(FileInfo fileinfo)
		{
			OriginalPath = fileinfo.FullName;
			FileInfo = fileinfo;
			Refresh();
		}

		/// <summary>
		/// FileInfo.Refresh re-reads the file's metadata before Exists is checked, so a file
		/// created after construction is picked up on a later call; one call loads at most one of
		/// Cert and Key.
		/// </summary>
		public void Refresh()
		{
			if (FileInfo != null)
			{
				FileInfo.Refresh();
				if (FileInfo.Exists)
				{
                    if(LICENSE_CERT_FILENAME.EqualsIgnoreCase(FileInfo.Name))
                    {
						Cert = CertTool.LoadCertFromFile(FileInfo.FullName, "");
                    }
                    else if (LICENSE_KEY_FILENAME.EqualsIgnoreCase(FileInfo.Name))
                    {
						Key = CertTool.LoadPrivateKeyFromFile(FileInfo.FullName);
                    }
				}
			}
		}

		public override string ToString()
		{
			if (FileInfo != null)
				return FileInfo.ToString();

			return base.ToString();
		}

		/// <summary>
		/// Construct LicenseObject from a FileInfo
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <returns></returns>
		public static implicit operator LicenseObject(FileInfo fileInfo)
		{
			// Lets a FileInfo be used where a LicenseObject is expected; the conversion runs the
			// constructor and so reads the file from disk.
			return new LicenseObject(fileInfo);
		}
	}

	public class LicenseObjectComparer : IComparer, IEqualityComparer, IComparer<LicenseObject>, IEqualityComparer<LicenseObject>
	{
		/// <summary>
		/// Null objects, then objects without FileInfo, sort before all others. Example: x = a.key,
		/// y = b.zip takes the .key branch, y is .zip, so it returns 1 and the zip sorts first; for
		/// a.key and b.key both checks pass and the name comparison returns a negative value.
		/// </summary>
		public int Compare(LicenseObject x, LicenseObject y)
		{
			if (x == null)
			{
				if (y != null)
					return -1;
				else
					return 0;
			}

			if (y == null)
				return 1;

			if (x.FileInfo == null)
			{
				if (y.FileInfo != null)
					return -1;
				else
					return 0;
			}

			if (y.FileInfo == null)
				return 1;

			// Sort priority is .zip, certificate extensions, .key, then sorted by name
			if (".zip".EqualsIgnoreCase(x.FileInfo.Extension))
			{
				if (!".zip".EqualsIgnoreCase(y.FileInfo.Extension))
					return -1;
			}
			else if (LicenseConfig.CertFileExtensions.Contains(x.FileInfo.Extension))
			{
				if (!LicenseConfig.CertFileExtensions.Contains(y.FileInfo.Extension))
                {
					if (".zip".EqualsIgnoreCase(y.FileInfo.Extension))
						return 1;
					else
						return -1;
                }
			}
			else if (".key".EqualsIgnoreCase(x.FileInfo.Extension))
			{
				if (!".key".EqualsIgnoreCase(y.FileInfo.Extension))
				{
					if (".zip".EqualsIgnoreCase(y.FileInfo.Extension) || LicenseConfig.CertFileExtensions.Contains(y.FileInfo.Extension))
						return 1;
					else
						return -1;
				}
			}
			else
			{
				// x is neither .zip, a certificate nor .key
				if (".zip".EqualsIgnoreCase(y.FileInfo.Extension) || LicenseConfig.CertFileExtensions.Contains(y.FileInfo.Extension) || ".key".EqualsIgnoreCase(y.FileInfo.Extension))
					return 1;
			}

			// Reached only when both files fall in the same tier; the name excludes the directory,
			// so same-named files in different folders compare as 0.
			return StringComparer.OrdinalIgnoreCase.Compare(x.FileInfo.Name, y.FileInfo.Name);
		}

		public int Compare(object x, object y)
		{
			return Compare(x as LicenseObject, y as LicenseObject);
		}

		/// <summary>
		/// Matches on file name alone, ignoring case and directory; null equals only null, and an
		/// object without FileInfo equals only another such object.
		/// </summary>
		public bool Equals(LicenseObject x, LicenseObject y)
		{
			if (x == null)
			{
				return (y == null);
			}

			if (y == null)
				return false;

			if (x.FileInfo == null)
			{
				return (y.FileInfo == null);
			}

			if (y.FileInfo == null)
				return false;

			return x.FileInfo.Name.EqualsIgnoreCase(y.FileInfo.Name);
		}

		public bool Equals(object x, object y)
		{
			return Equals(x as LicenseObject, y as LicenseObject);
		}

		public int GetHashCode(LicenseObject obj)
		{
			if (obj != null && obj.FileInfo != null)
				return obj.FileInfo.Name.GetHashCode();

			return string.Empty.GetHashCode();
		}

		public int GetHashCode(object obj)
		{
			return GetHashCode(obj as LicenseObject);
		}
	}

	public class LicenseFilenameComparer : IComparer, IEqualityComparer, IComparer<string>, IEqualityComparer<string>
	{
		/// <summary>
		/// Applies the same tier order to path strings via Path.GetExtension; null and empty
		/// strings are treated alike and sort first.
		/// </summary>
		public int Compare(string x, string y)
		{
			if (string.IsNullOrEmpty(x))
			{
				if (!string.IsNullOrEmpty(y))
					return -1;
				else
					return 0;
			}

			if (string.IsNullOrEmpty(y))
				return 1;

			var xExt = Path.GetExtension(x);
			var yExt = Path.GetExtension(y);

			if (".zip".EqualsIgnoreCase(xExt))
			{
				if (!".zip".EqualsIgnoreCase(yExt))
					return -1;
			}
			else if (LicenseConfig.CertFileExtensions.Contains(xExt))
			{
				if (!LicenseConfig.CertFileExtensions.Contains(yExt))
				{
					if (".zip".EqualsIgnoreCase(yExt))
						return 1;
					else
						return -1;
				}
			}
			else if (".key".EqualsIgnoreCase(xExt))
			{
				if (!".key".EqualsIgnoreCase(yExt))
				{
					if (".zip".EqualsIgnoreCase(yExt) || LicenseConfig.CertFileExtensions.Contains(yExt))
						return 1;
					else
						return -1;
				}
			}
			else
			{
				// x is neither .zip, a certificate nor .key
				if (".zip".EqualsIgnoreCase(yExt) || LicenseConfig.CertFileExtensions.Contains(yExt) || ".key".EqualsIgnoreCase(yExt))
					return 1;
			}

			// Only the file-name part of each path is compared, so directories don't affect order
			// within a tier.
			return StringComparer.OrdinalIgnoreCase.Compare(Path.GetFileName(x), Path.GetFileName(y));
		}

		public int Compare(object x, object y)
		{
			return Compare(x as string, y as string);
		}

		/// <summary>
		/// Unlike Compare, equality uses the whole string, so the same name in two directories is
		/// unequal here.
		/// </summary>
		public bool Equals(string x, string y)
		{
			if (string.IsNullOrEmpty(x))
			{
				return string.IsNullOrEmpty(y);
			}

			if (string.IsNullOrEmpty(y))
				return false;

			return x.EqualsIgnoreCase(y);
		}

		public bool Equals(object x, object y)
		{
			return Equals(x as string, y as string);
		}

		public int GetHashCode(string obj)
		{
			if (!string.IsNullOrEmpty(obj))
				return obj.GetHashCode();

			return string.Empty.GetHashCode();
		}

		public int GetHashCode(object obj)
		{
			return GetHashCode(obj as string);
		}
	}
}
