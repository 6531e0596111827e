/*
 * Handles Windows CE configuration templates: generating and applying them through NxcCfgTemplate,
 * moving them to and from a network share as zip archives, and writing a device hostname. The
 * static constructor builds the registry exclusion set once, and GenerateFrom and ApplyTo both
 * pass it on. Export writes the template group's "registry.reg" root to the template's repository
 * folder, zips it and moves the zip to the share. Import reverses this: it copies and extracts the
 * zip, swaps in the repository folder and then rebuilds the template group and its registry root
 * from "registry.reg".
 */
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.CfgCloning
{
	public class WinCeCfgTemplate
	{
		/// <summary>
		/// Shared by GenerateFrom and ApplyTo, so any entry added here affects both generation and
		/// application.
		/// </summary>
		private static readonly RegistryExclusionCollection REG_EXCLUSIONS;
		private static string[] CONFIG_FILES;
		/// <summary>
		/// Filled from settings in the static constructor, with duplicate names dropped.
		/// </summary>
		private static List<string> FILE_EXCLUSIONS;

		private static string[] ROOT_KEYS = new string[] { "registry.reg" };

		/// <summary>
		/// Prefixed with the "registry.reg" root name, the same one listed in ROOT_KEYS and passed
		/// to ExportRegistry and ImportRegistry.
		/// </summary>
		private static string IDENT_KEY = @"registry.reg\HKEY_LOCAL_MACHINE\Ident";
		private static string HOSTNAME_VALUE = "Name";

		private static string CONNECTIONS_KEY = @"registry.reg\HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\WBT\Clients";

		// Standard exclusions require installation/environment specific data
		static WinCeCfgTemplate()
		{
			REG_EXCLUSIONS = new RegistryExclusionCollection();
			// [^\\]+ matches exactly one adapter segment, so
			// "HKEY_LOCAL_MACHINE\Comm\PCI\ADAPTER1\Parms\TcpIp" matches, but a path with an extra
			// level between PCI and Parms does not.
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\PCI\\[^\\]+\\Parms\\TcpIp", RegexOptions.Compiled | RegexOptions.IgnoreCase), new string[] {
				"DhcpDefaultGateway",
				"DhcpDNS",
				"DhcpIPAddress",
				"DhcpServer",
				"DhcpSubnetMask",
				"Domain",
				"Lease",
				"LeaseObtainedHigh",
				"LeaseObtainedLow"
			}));
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\Security\\Crypto", RegexOptions.Compiled | RegexOptions.IgnoreCase), new string[] {
				"Seed"
			}));
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\Interfaces\\.*", RegexOptions.Compiled | RegexOptions.IgnoreCase), true));
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\.*\\Parms", RegexOptions.Compiled | RegexOptions.IgnoreCase), new string[] {
				"NetCfgInstanceId"
			}));
			// The pattern \\{0,1}.* makes the backslash after "Active" optional, so both
			// "Drivers\Active" and "Drivers\Active\01" match.
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Drivers\\Active\\{0,1}.*", RegexOptions.Compiled | RegexOptions.IgnoreCase), true));
			REG_EXCLUSIONS.Add(new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Nsi\\{0,1}.*", RegexOptions.Compiled | RegexOptions.IgnoreCase), true));
			// These two entries take plain strings instead of Wildcard.FromRegex; the second uses
			// a leading '*' to match any prefix.
			REG_EXCLUSIONS.Add(new RegistryExclusion(@"HKEY_LOCAL_MACHINE\Ident", true));
			REG_EXCLUSIONS.Add(new RegistryExclusion(@"*\parms\tcpip", true));

			CONFIG_FILES = Array.Empty<string>();
			FILE_EXCLUSIONS = new List<string>();

			// A null or empty setting leaves FILE_EXCLUSIONS empty.
			var fileExclusions = MgrSettings.Instance.CfgTemplateFileExclusions;
			if ((fileExclusions != null) && (0 < fileExclusions.Length))
			{
				foreach (var fileExclusion in fileExclusions)
				{
					if (!FILE_EXCLUSIONS.Contains(fileExclusion))
						FILE_EXCLUSIONS.Add(fileExclusion);
				}
			}
		}

		public static bool GenTemplateCfgFiles(string srcId, string tmplName)
		{
			return true;
		}

		public static bool CopyTemplateConfigFiles(string tmplName, string dstId)
		{
			return true;
		}

		public static bool GenerateFrom(int srcUid, string tmplName)
		{
			try
			{
				// The null second argument and the WinCE platform are fixed here. Any exception is
				// logged and turns into a false result.
				return NxcCfgTemplate.GenerateFrom(srcUid, null, tmplName, ClientPlatform.WinCE, REG_EXCLUSIONS);
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true);
			}

			return false;
		}

		public static bool ApplyTo(string tmplName, int dstUid)
		{
			int rootId = -1;
			int keyId = -1;

			// A root id or key id of 0 or below counts as not found, and the delete is skipped.
			// The existing connections key is removed before the template is applied.
			if (0 < (rootId = MgrRegistry.OpenOrCreateRoot(dstUid, false)))
			{
				if (0 < (keyId = MgrRegistry.OpenOrCreateKey(rootId, CONNECTIONS_KEY, false)))
					MgrRegistry.DeleteKey(keyId);
			}

			return NxcCfgTemplate.ApplyTo(tmplName, dstUid, null, REG_EXCLUSIONS);
		}

		public static bool Export(string tmplName, string exportName)
		{
			var success = true;

			int groupId = -1;
			int rootId = -1;
			string repositoryPath = "";
			string[] files = null;
			var sharePath = ShareSettings.Instance.SharePath;

			if (tmplName.IsEmpty())
			{
				ServerLog.LogError("Invalid template configuration name.");
				return false;
			}
			// A negative group id means no template with this name exists.
			if (0 > (groupId = MgrGroupConfig.FindTemplateId(tmplName)))
			{
				ServerLog.LogError("Failed to locate group entry for '{0}'.", tmplName);
				return false;
			}
			if (0 > (rootId = MgrRegistry.OpenOrCreateRoot(groupId, false)))
			{
				ServerLog.LogWarning("Failed to locate template key '{0}'.", tmplName);
				return false;
			}

			try
			{
				repositoryPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);

				// The export path is the template's repository folder, and the zip is built from
				// that folder's contents.
				CMWinCeReg.Instance.ExportRegistry(groupId, "registry.reg", Path.Combine(repositoryPath, "registry.reg"));

				// An empty folder after the registry export counts as a failure.
				if (null == (files = Directory.GetFiles(repositoryPath)) || (files.Length < 1))
				{
					ServerLog.LogWarning("Failed to export template '{0}'.", tmplName);
					return false;
				}

				// Only the file name of exportName is kept, and ".zip" is added if it is missing.
				// For example, "D:\out\site1" becomes "site1.zip" under TEMPLATE_REPOSITORY_ROOT,
				// while "site1.zip" stays as it is.
				var file = new SevenZip(new FileInfo(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, Path.GetFileName(exportName)) + (exportName.EndsWith(".zip") ? "" : ".zip")));

				file.AddOrUpdate(repositoryPath);

				// This check runs after the zip is built, so a failed check leaves the zip in the
				// repository root.
				if (!ShareSettings.Instance.ShareAccessible)
				{
					ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
					return false;
				}

				using (var priv = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					// Impersonation is only attempted for a UNC share that is not local; for other
					// share paths the move runs under the current identity.
					if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
					{
						// Impersonate the Share user
						try
						{
							priv.NetImpersonate();
						}
						catch (Exception e)
						{
							ServerLog.LogException(e, true);
							return false;
						}
					}

					// The move overwrites any file with the same name on the share.
					FileSystem.MoveFile(file.File.FullName, Path.Combine(sharePath, Path.GetFileName(file.File.Name)), true);
				}
			}
			catch (Exception e)
			{
				ServerLog.LogWarning("Failed to export template '{0}'. ({1})", tmplName, e.Message);
				return false;
			}

			return success;
		}

		public static bool Import(string importFileName)
		{
			var success = true;

			int groupId = -1;
			int rootId = -1;
			string tmpOutPath = "";
			DirectoryInfo tmpDir = null;
			DirectoryInfo repDir = null;
			string[] directories = null;
			var sharePath = ShareSettings.Instance.SharePath;
			SevenZip file = null;

			try
			{
				if (!ShareSettings.Instance.ShareAccessible)
				{
					ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
					return false;
				}

				using (var priv = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
					{
						// Impersonate the Share user
						try
						{
							priv.NetImpersonate();
						}
						catch (Exception e)
						{
							ServerLog.LogException(e, true);
							return false;
						}
					}

					if (!Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT))
						Directory.CreateDirectory(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT);

					file = new SevenZip(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, Path.GetFileName(importFileName)));

					// The archive is copied from the share, overwriting any file of the same name
					// in the repository root. Refresh updates the cached FileInfo after the copy.
					File.Copy(Path.Combine(sharePath, Path.GetFileName(importFileName)), file.File.FullName, true);
					file.File.Refresh();

					// The extraction target is a random name under the repository root. Deleting
					// it first ignores errors, because the folder normally does not exist yet.
					tmpOutPath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, Path.GetRandomFileName());
					try
					{
						IOHelper.DeleteDirectory(tmpOutPath);
					}
					catch { }
					Directory.CreateDirectory(tmpOutPath);

					// The copied zip is deleted only after a successful extraction. A failed
					// delete is logged but does not stop the import.
					if (file.Extract(tmpOutPath))
					{
						try
						{
							file.File.Delete();
						}
						catch (Exception ex)
						{
							ServerLog.LogWarning("Failed to delete temporary file '{0}'. ({1})", file.File.FullName, ex);
						}
					}
					// Only the first subdirectory of the extracted archive is used. Its folder
					// name becomes the template name, whatever the zip file is called.
					if (null == (directories = Directory.GetDirectories(tmpOutPath)) || (directories.Length < 1) || string.IsNullOrWhiteSpace(directories[0]))
					{
						ServerLog.LogWarning("Failed to import template '{0}'.", importFileName);
						return false;
					}

					tmpDir = new DirectoryInfo(directories[0]);
					repDir = new DirectoryInfo(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, tmpDir.Name));

					// Any existing repository folder with the same name is replaced by the
					// extracted one.
					repDir.ForceDelete();
					FileSystem.MoveDirectory(tmpDir.FullName, repDir.FullName, true);
					repDir.Refresh();

					// An existing template with this name has its group deleted and its registry
					// root removed before it is recreated.
					if (0 < (groupId = MgrGroupConfig.FindTemplateId(repDir.Name)))
					{
						MgrGroupConfig.DeleteGroup(groupId);
						if (-1 != (rootId = MgrRegistry.OpenOrCreateRoot(groupId, false)))
							MgrRegistry.DeleteKey(rootId);
					}

					// A negative id from Insert means the group row could not be created. The
					// template is added under the Template root with the WinCETemplate type.
					if (0 > (groupId = DAOConfigGroup.Insert(MgrGroupConfig.GetRootId(ConfigGroupType.Template), ConfigGroupType.WinCETemplate, repDir.Name, repDir.Name, "", "", ClientPlatform.WinCE)))
					{
						ServerLog.LogError("Failed to create group entry for '{0}'.", repDir.Name);
						return false;
					}

					// Clears any registry root left for the new group id before "registry.reg" is
					// imported into it.
					MgrRegistry.DeleteRoot(groupId);
					CMWinCeReg.Instance.ImportRegistry(groupId, "registry.reg", Path.Combine(repDir.FullName, "registry.reg"));
				}
			}
			catch (Exception e)
			{
				ServerLog.LogWarning("Failed to import template '{0}'. ({1})", importFileName, e.Message);
				return false;
			}
			finally
			{
				// The finally block also runs on the early returns above, so the extraction folder
				// is removed on every path that created it.
				if (!tmpOutPath.IsEmpty() && Directory.Exists(tmpOutPath))
				{
					try
					{
						Directory.Delete(tmpOutPath, true);
					}
					catch { }
				}
			}

			return success;
		}

		public static bool SetHostname(int targetUid, string hostname)
		{
			int rootId = -1;
			int keyId = -1;

			if (0 < (rootId = MgrRegistry.OpenOrCreateRoot(targetUid, true)))
			{
				// CreateKey runs before the hostname check, so an empty hostname still creates the
				// Ident key and then returns false without setting the value.
				if ((0 < (keyId = MgrRegistry.CreateKey(rootId, IDENT_KEY))) && !hostname.IsEmpty())
				{
					MgrRegistry.SetValue(keyId, RegistryValueKind.String, HOSTNAME_VALUE, hostname);
					return true;
				}
			}

			return false;
		}
	}
}
