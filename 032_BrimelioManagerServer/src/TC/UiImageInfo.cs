/*
 * Describes a UI image by config value name, file name and MD5 hash, with value equality over all
 * three that ignores case. Equals, the operators and GetHashCode agree, so instances work as keys
 * in hashed collections.
 */
using System;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	class UiImageInfo : IEquatable<UiImageInfo>
	{
		public string ConfigValueName { get; set; } = "";
		public string Filename { get; set; } = "";
		public string Md5Hash { get; set; } = "";

		public UiImageInfo()
		{
		}

		public UiImageInfo(string configValueName, string filename, string md5Hash)
		{
			ConfigValueName = configValueName;
			Filename = filename;
			Md5Hash = md5Hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			return (obj is UiImageInfo) && Equals(obj as UiImageInfo);
		}

		public bool Equals(UiImageInfo other)
		{
			if (ReferenceEquals(this, other)) return true;
			// This goes through operator ==, which returns true at its ReferenceEquals check only
			// for a null other and false for a non-null one, so it never calls back into Equals.
			if (other == default(UiImageInfo)) return false;
			return ConfigValueName
				.Equals(other.ConfigValueName, StringComparison.OrdinalIgnoreCase)
				&& Filename
				.Equals(other.Filename, StringComparison.OrdinalIgnoreCase)
				&& Md5Hash
				.Equals(other.Md5Hash, StringComparison.OrdinalIgnoreCase);
		}

		public static bool operator ==(UiImageInfo a, UiImageInfo b)
		{
			if (ReferenceEquals(a, b)) return true;
			// The object casts keep these null checks from invoking this operator again.
			if (((object)a == null) || ((object)b == null)) return false;
			return a.Equals(b);
		}

		public static bool operator !=(UiImageInfo a, UiImageInfo b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Hashes use the same ordinal ignore-case comparer as Equals, so "Logo.PNG" and
			// "logo.png" hash alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(ConfigValueName)
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(Filename)
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(Md5Hash);
		}
		public override string ToString()
		{
			return $"valuename=\"{ConfigValueName}\"&filename=\"{Filename}\"&md5=\"{Md5Hash}\"";
		}
	}
}
