/*
 * Extension helpers that test a thin-client version, given as a Version or a string, against
 * allowed major or minor numbers or against a minimum version. Null or empty versions and
 * unparsable strings give false.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	public static class TcVersionHelper
	{
		public static bool IsMajor(this Version version, params int[] majorVersions) {
			return (version != null) && ((majorVersions != null) && (majorVersions.Length>0) && majorVersions.Contains(version.Major));
		}

		public static bool IsMajor(this string versionString, params int[] majorVersions) {
			if(!versionString.IsEmpty()) {
				// The string forms read the major or minor number from a named group of
				// ThinClient.rxValidVersion rather than using Version.TryParse, so they accept
				// whatever that pattern accepts.
				Match m = ThinClient.rxValidVersion.Match(versionString);
				if(m.Success) {
					int major = 0;
					if(int.TryParse(m.Groups["major"].Value, out major) == true) {
						return majorVersions.Contains(major);
					}
				}
			}
			return false;
		}

		public static bool IsMinor(this Version version, params int[] minorVersions) {
			return (version != null) && ((minorVersions != null) && (minorVersions.Length>0) && minorVersions.Contains(version.Minor));
		}

		public static bool IsMinor(this string versionString, params int[] minorVersions) {
			if(!versionString.IsEmpty()) {
				Match m = ThinClient.rxValidVersion.Match(versionString);
				if(m.Success) {
					int minor = 0;
					if(int.TryParse(m.Groups["minor"].Value, out minor) == true) {
						return minorVersions.Contains(minor);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Comparison uses Version ordering, where an unset component ranks below zero. So "10.0"
		/// is not at least "10.0.0", while "10.1" is at least "10.0.5".
		/// </summary>
		public static bool IsVersionOrLater(this Version version, Version minVersion) {
			return ((version != null) && (minVersion != null) && ((version >= minVersion)));
		}

		public static bool IsVersionOrLater(this Version version, string minVersionString) {
			Version ver = null;
			return ((version != null) && (!minVersionString.IsEmpty()) && Version.TryParse(minVersionString, out ver) && ((ver != null) && (version >= ver)));
		}

		public static bool IsVersionOrLater(this string versionString, Version minVersion) {
			Version ver = null;
			return ((!versionString.IsEmpty()) && Version.TryParse(versionString, out ver) && ((ver != null) && (minVersion != null) && (ver >= minVersion)));
		}

		public static bool IsVersionOrLater(this string versionString, string minVersionString) {
			Version ver = null, minVer = null;
			// If either string fails Version.TryParse, for example "10" with only one part, the
			// result is false.
			return ((!versionString.IsEmpty()) && Version.TryParse(versionString, out ver) && ((ver != null) && (!minVersionString.IsEmpty()) && Version.TryParse(minVersionString, out minVer) && ((minVer != null) && (ver >= minVer))));
		}

	}
}
