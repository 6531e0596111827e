/*
 * Manages Linux client configuration templates, held as registry data plus config archives
 * (files.tar, files.tar.gz, mozillaCfg.tar.gz) in a repository folder per template. NxcCfgTemplate
 * does the generic registry copy in both directions, given the exclusion lists defined here.
 * Around that copy, this class writes template identity values (name, UUID, manager version, date)
 * under NXC_TEMPLATE_KEY on templates and clients, and merges or filters the archives. Rename,
 * Copy, Export and Import keep the group entry, repository folder and registry root in step.
 * Export and Import move archives through the configured share, impersonating the share user when
 * it is a remote UNC path. FILE_EXCLUSIONS is filled once by the static constructor before any
 * member runs.
 */
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Security.Principal;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using IOExtensions = Brimelio.Manager.Toolkit.IOExtensions;
using SevenZip = Brimelio.Manager.Toolkit.SevenZip;
using StringExtensions = Brimelio.Manager.Toolkit.StringExtensions;

namespace Brimelio.Manager.CfgCloning
{
	/// <summary>
	/// Static helpers only; the one mutable shared state is FILE_EXCLUSIONS, which the shown code
	/// writes only in the static constructor.
	/// </summary>
	public class LinuxCfgTemplate
	{
		private const string XPROP = "xprop";

		private const string REGISTRY_INI = "registry.ini";

		/// <summary>
		/// Registry path, relative to a template or client root, that holds the template identity
		/// values. GenerateFrom and RefreshUuid write it on templates; ApplyTo and
		/// ClientHasTemplateUUID use it on clients.
		/// </summary>
		public static readonly string NXC_TEMPLATE_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template";

		public const string TEMPLATE_NAME_VALUE				= "template_name";
		public const string TEMPLATE_UUID_VALUE				= "template_uuid";
		public const string TEMPLATE_MANAGER_VERSION_VALUE	= "template_manager_version";
		/// <summary>
		/// Written only on clients, by ApplyTo, to record the manager version that applied the
		/// template. The template's own version stays in TEMPLATE_MANAGER_VERSION_VALUE.
		/// </summary>
		public const string APPLIED_MANAGER_VERSION_VALUE	= "applied_manager_version";
		public const string TEMPLATE_DATE_VALUE				= "date_applied";

		private const string CONFIG_MANIFEST	= "config.manifest";
		private static string[] ROOT_KEYS	= { "sessions.conf", "appsrv.ini", "properties", "wfclient.ini" };

		/// <summary>
		/// Key written by SetHostname when ApplyTo preserves a client's current hostname.
		/// </summary>
		private static string NETWORK_KEY	= @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Network";
		private static string HOSTNAME_VALUE = "HOSTNAME";

		/// <summary>
		/// Passed both to generation and to application, so the listed per-device values, such as
		/// Serial, MODEL and the network address values, are left out of the template copy.
		/// </summary>
		private static readonly RegistryExclusion[] REG_EXCLUSIONS =
		{
			new RegistryExclusion( "*", new [] { "Serial", "ip" } ),
			new RegistryExclusion( @"HKEY_LOCAL_MACHINE\Software\PrinoTec", new [] { "MODEL", "VERSION" } ),
			new RegistryExclusion( @"HKEY_LOCAL_MACHINE\Software\PrinoTec\Network", new [] {
				"BROADCAST", "DNS", "DOMAIN", "GATEWAY", "HOSTNAME", "IPADDR", "NETMASK", "NETWORK" } ),
			new RegistryExclusion("properties", true),
			new RegistryExclusion(@"system\tcname.cfg", true)
		};
		/// <summary>
		/// Added only when applying a template, not when generating one.
		/// </summary>
		private static readonly RegistryExclusion[] DISPLAY_STAT_EXCLUSIONS =
		{
			new RegistryExclusion(@"display\display_*.stat", true),
			new RegistryExclusion(@"hardware\display\display_*.stat", true)
		};
		/// <summary>
		/// Added only in ApplyTo's append mode. It keeps the template's own name, UUID and version
		/// values from overwriting the client's values, so ApplyTo can append to those values
		/// instead.
		/// </summary>
		private static readonly RegistryExclusion TEMPLATE_INFO_EXCLUSION =
			new RegistryExclusion(@"HKEY_LOCAL_MACHINE\Software\telveNia\template",
				new [] { TEMPLATE_NAME_VALUE, TEMPLATE_UUID_VALUE, TEMPLATE_MANAGER_VERSION_VALUE });

		/// <summary>
		/// Archive names handed to NxcCfgTemplate.CopyConfigFiles for plain copies between client
		/// and template folders.
		/// </summary>
		private static string[] CONFIG_FILES = new string[] {
			"files.tar", "files.tar.gz", "mozillaCfg.tar.gz"
		};
		private static List<string> FILE_EXCLUSIONS = new List<string>();
		
		/// <summary>
		/// Runs once, at type initialisation. Later changes to the setting are not picked up. A
		/// null or empty setting leaves the list empty, and RemoveFileExclusions then succeeds
		/// without doing anything.
		/// </summary>
		static LinuxCfgTemplate()
		{
			var exclusions = MgrSettings.Instance.CfgTemplateFileExclusions;
			if (null != exclusions && 0 < exclusions.Length)
				foreach (var excl in exclusions)
					if (!FILE_EXCLUSIONS.Contains(excl))
						FILE_EXCLUSIONS.Add(excl);
		}

		/// <summary>
		/// Merges a template's archives into a client's config folder rather than replacing them.
		/// mozillaCfg.tar.gz is overwritten outright. If the client has no files.tar, the
		/// template's tar is copied as is. If it has one, the template tar is copied to
		/// tmpl_files.tar and extracted, and the tmp folder is added into the client's files.tar
		/// with AddOrUpdate. Missing source archives are not an error: the result is true unless an
		/// exception is thrown, which is logged and gives false.
		/// </summary>
		private static bool UpdateConfigFiles(string srcPath, string dstPath)
		{
			try
			{
				var srcTmpPath = Path.Combine(srcPath, "tmp");
				var dstTmpPath = Path.Combine(dstPath, "tmp");

				var mozillaCfgSrc = Path.Combine(srcPath, "mozillaCfg.tar.gz");
				var mozillaCfgDst = Path.Combine(dstPath, "mozillaCfg.tar.gz");
				if (File.Exists(mozillaCfgSrc))
				{
					ServerLog.LogDebug(@"Updating config files in '{0}'...", dstPath);
					File.Copy(mozillaCfgSrc, mozillaCfgDst, true);
					ServerLog.LogMessage(@"Successfully updated config file '{0}' from '{1}'.", "mozillaCfg.tar.gz", srcPath);
				}

				// When only the compressed form exists, it is extracted so files.tar can be used.
				// Refresh is needed because FileInfo caches Exists from when it was created.
				var filesTar = new SevenZip(Path.Combine(srcPath, "files.tar")); 
				var filesTarGz = new SevenZip(Path.Combine(srcPath, "files.tar.gz"));
				if (!filesTar.File.Exists && filesTarGz.File.Exists)
					filesTarGz.Extract();
				filesTar.File.Refresh();
				
				if (filesTar.File.Exists)
				{
					var dstFilesTar = new SevenZip(Path.Combine(dstPath, "files.tar"));
					var dstFilesTarGz = new SevenZip(Path.Combine(dstPath, "files.tar.gz"));
					// The client side is normalised the same way, so an existing client archive
					// stored only as files.tar.gz is merged into, not replaced.
					if (!dstFilesTar.File.Exists && dstFilesTarGz.File.Exists)
						dstFilesTarGz.Extract();
					dstFilesTar.File.Refresh();

					if (dstFilesTar.File.Exists)
					{
						var tmplFiles = new SevenZip(Path.Combine(dstPath, "tmpl_files.tar"));
						File.Copy(filesTar.File.FullName, tmplFiles.File.FullName, true);
						tmplFiles.File.Refresh();
						if (tmplFiles.File.Exists)
						{
							// Removes leftovers of an earlier run before extracting, so only the
							// current template's files are added to the client archive.
							if (Directory.Exists(dstTmpPath))
							{
								try { Directory.Delete(dstTmpPath, true); }
								catch {}
							}
							tmplFiles.Extract();
							dstFilesTar.AddOrUpdate(dstTmpPath);
							ServerLog.LogMessage(@"Successfully updated config file '{0}' from '{1}'.", "files.tar", srcPath);
						}
					}
					else
					{
						// The client has no archive to merge into, so the template tar becomes the
						// client's files.tar.
						File.Copy(filesTar.File.FullName, dstFilesTar.File.FullName, true);
						ServerLog.LogMessage(@"Successfully updated config file '{0}' from '{1}'.", "files.tar", srcPath);
					}
				}

				// Cleans up the tmp folder on every non-throwing path, including when nothing was
				// extracted. A failed delete is ignored.
				if (Directory.Exists(dstTmpPath))
				{
					try { Directory.Delete(dstTmpPath, true); }
					catch {}
				}

				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Deletes the FILE_EXCLUSIONS entries from a template's files.tar, extracting it from
		/// files.tar.gz first if needed. Gives true at once when no exclusions are configured.
		/// Gives false when the folder or both archives are missing, or when an exception is
		/// thrown. Otherwise it gives the result of SevenZip.Delete.
		/// </summary>
		private static bool RemoveFileExclusions(string cfgRoot)
		{
			Directory.GetCurrentDirectory();
			bool removedFiles = false;
			SevenZip filesTarGz = new SevenZip(Path.Combine(cfgRoot, "files.tar.gz"));
			SevenZip filesTarZip = new SevenZip(Path.Combine(cfgRoot, "files.tar"));


			if (FILE_EXCLUSIONS.Count < 1)
				return true;

			if (!Directory.Exists(cfgRoot))
			{
				ServerLog.LogError(@"Template configuration directory '{0}' does not exist.", cfgRoot);
				return false;
			}

			try
			{
				if (!filesTarZip.File.Exists)
				{
					if (filesTarGz.File.Exists)
					{
						filesTarGz.Extract();
					}
					else
					{
						ServerLog.LogWarning(@"Template configuration file '{0}' does not exist.", filesTarGz.File.FullName);
						return false;
					}
				}

				filesTarZip.File.Refresh();
				if (!filesTarZip.File.Exists)
				{
					ServerLog.LogWarning(@"'{0}' does not exist.", filesTarZip.File.FullName);
					return false;
				}

				removedFiles = filesTarZip.Delete(FILE_EXCLUSIONS.ToArray());
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			finally
			{
				// Once entries were removed, the compressed copy still holds the excluded files.
				// It is deleted so files.tar is the only archive left, and UpdateConfigFiles then
				// reads the filtered tar.
				if (removedFiles)
				{
					try
					{
						filesTarGz.File.Refresh();
						if (filesTarGz.File.Exists)
							filesTarGz.File.Delete();

					}
					catch (Exception ex)
					{
						ServerLog.LogException(ex);
					}
				}
			}

			return removedFiles;
		}

		/// <summary>
		/// Builds a template's archives from a client: a plain copy into the template folder, which
		/// is created if needed, then exclusion filtering. The &amp;&amp; short-circuits, so
		/// filtering is skipped when the copy fails, and a false from filtering makes the whole
		/// call false.
		/// </summary>
		public static bool GenTemplateCfgFiles(string srcId, string tmplName)
		{
			var srcPath = NxcCfgTemplate.GetConfigPath(srcId, false);
			var dstPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);
			return NxcCfgTemplate.CopyConfigFiles(srcPath, dstPath, CONFIG_FILES) && RemoveFileExclusions(dstPath);
		}

		/// <summary>
		/// Template to client uses the merging UpdateConfigFiles instead of a plain copy, so client
		/// archive entries are updated rather than the archive being replaced.
		/// </summary>
		public static bool CopyTemplateConfigFiles(string tmplName, string dstId)
		{
			var srcPath = NxcCfgTemplate.GetTemplatePath(tmplName, false);
			var dstPath = NxcCfgTemplate.GetConfigPath(dstId, true);
			return UpdateConfigFiles(srcPath, dstPath);
		}

		/// <summary>
		/// Client to client plain copy. FILE_EXCLUSIONS are not applied here.
		/// </summary>
		public static bool CloneConfigFiles(string srcId, string dstId)
		{
			var srcPath = NxcCfgTemplate.GetConfigPath(srcId, false);
			var dstPath = NxcCfgTemplate.GetConfigPath(dstId, true);
			return NxcCfgTemplate.CopyConfigFiles(srcPath, dstPath, CONFIG_FILES);
		}

		/// <summary>
		/// Generates the template registry from client srcUid using REG_EXCLUSIONS. It then
		/// optionally sets the group description, stamps the identity values, and, unless
		/// cloneNetSettings is set, filters the manifest. Exceptions are logged and give false. A
		/// missing manifest key only logs a warning. The result stays true even though the registry
		/// copy has already been written.
		/// </summary>
		public static bool GenerateFrom(int srcUid, string tmplName, bool cloneNetSettings, string tmplDesc = "")
		{
			try
			{
				var generated = NxcCfgTemplate.GenerateFrom(srcUid, null, tmplName, ClientPlatform.Linux, new RegistryExclusionCollection(REG_EXCLUSIONS));
				if (generated)
				{
					// The description is only written for a non-blank text and an existing
					// template group. Otherwise the group keeps whatever DAOConfigGroup already
					// holds.
					if (!string.IsNullOrWhiteSpace(tmplDesc))
					{
						ServerLog.LogDebug(Level.Debug, @"tmplName: {0}, cloneNetSettings: {1}, tmplDesc: {2}", 
							tmplName, cloneNetSettings, tmplDesc);
						var tmplGrpId = DAOConfigGroup.FindTemplateId(tmplName);
						if (0 < tmplGrpId)
						{
							ServerLog.LogDebug(Level.Debug, @"Setting template description: tmplDesc: {0}", tmplDesc);
							DAOConfigGroup.UpdateInfo(tmplGrpId, ConfigGroupType.Template, tmplName, tmplName, "", tmplDesc, ClientPlatform.Linux);
						}
					}

					var configKey = NxcCfgTemplate.OpenTemplateRegKey(tmplName, NXC_TEMPLATE_KEY, true);
					if (0 > configKey)
					{
						ServerLog.LogError(@"Failed to store template ID details for '{0}'.", tmplName);
						return false;
					}

					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_NAME_VALUE, tmplName);
					// A fresh GUID on every generation. Clients stamped with an earlier UUID
					// therefore no longer match in ClientHasTemplateUUID.
					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_UUID_VALUE, Guid.NewGuid().ToString());
					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_MANAGER_VERSION_VALUE, Assembly.GetExecutingAssembly().GetName().Version.ToString());
					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_DATE_VALUE, DateTime.Now.ToString());

					var configManifestKey = NxcCfgTemplate.OpenTemplateRegKey(tmplName, CONFIG_MANIFEST, false);
					if (0 > configManifestKey)
						ServerLog.LogWarning(@"Failed to locate template key '{0}'.", CONFIG_MANIFEST);
					else if (!cloneNetSettings)
					{
						// The manifest is the key's default (unnamed) value, a newline-separated
						// list. Lines starting with "network" in any case are dropped and the rest
						// rejoined with '\n'. Example: "display\nNetwork.conf\nsound" becomes
						// "display\nsound".
						var regVal = MgrRegistry.GetValue(configManifestKey, "");
						if (!regVal.String.IsEmpty())
						{
							var sb = new StringBuilder();
							var lines = from l in regVal.String.Split('\n') where !l.StartsWith("network", StringComparison.OrdinalIgnoreCase) select l;
							foreach (var l in lines)
								sb.AppendFormat("{0}{1}", (0 < sb.Length ? "\n" : ""), l);
							MgrRegistry.SetValue(configManifestKey, RegistryValueKind.String, "", sb.ToString());
							lines = null;
						}
					}
				}
				return generated;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Re-stamps an existing template with a new UUID, the current manager version and the
		/// date, leaving its name value as it is. Clients that recorded the old UUID stop matching.
		/// </summary>
		public static bool RefreshUuid(string tmplName)
		{
			try
			{
				var configKey = NxcCfgTemplate.OpenTemplateRegKey(tmplName, NXC_TEMPLATE_KEY, true);
				if (0 > configKey)
				{
					ServerLog.LogError(@"Failed to store template ID details for '{0}'.", tmplName);
					return false;
				}

				MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_UUID_VALUE, Guid.NewGuid().ToString());
				MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_MANAGER_VERSION_VALUE, Assembly.GetExecutingAssembly().GetName().Version.ToString());
				MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_DATE_VALUE, DateTime.Now.ToString());
				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Same as the name overload, but it acts only on a group that exists and is a Linux
		/// template. Any other group gives false without a log entry.
		/// </summary>
		public static bool RefreshUuid(int tmplGrpId)
		{
			try
			{
				var grp = MgrGroupConfig.GetGroup(tmplGrpId);
				if (grp != null && grp.Platform == ClientPlatform.Linux && grp.Type == ConfigGroupType.Template)
				{
					var configKey = NxcCfgTemplate.OpenTemplateRegKey(grp.Id, NXC_TEMPLATE_KEY, true);
					if (0 > configKey)
					{
						ServerLog.LogError(@"Failed to store template ID details for '{0}'.", grp.Name);
						return false;
					}

					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_UUID_VALUE, Guid.NewGuid().ToString());
					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_MANAGER_VERSION_VALUE, Assembly.GetExecutingAssembly().GetName().Version.ToString());
					MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_DATE_VALUE, DateTime.Now.ToString());
					return true;
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Tells whether a client records the template's current UUID. The client's value may be a
		/// comma-separated list, built by ApplyTo in append mode, and the match ignores case.
		/// Example: client "a1,b2" and template "B2" give true. Gives false when the template has
		/// no UUID, the client keys cannot be opened, or an exception is thrown.
		/// </summary>
		public static bool ClientHasTemplateUUID(string tmplName, int dstUid)
		{
			try
			{
				var clientRoot = MgrRegistry.OpenOrCreateRoot(dstUid);
				if (0 < clientRoot)
				{
					var clientConfigKey = MgrRegistry.OpenOrCreateKey(clientRoot, NXC_TEMPLATE_KEY);
					if (0 < clientConfigKey)
					{
						var tmplMgrUuid = NxcCfgTemplate.GetTemplateRegValue(tmplName, NXC_TEMPLATE_KEY, TEMPLATE_UUID_VALUE).String;
						if (!tmplMgrUuid.IsEmpty())
						{
							var clientUUID = MgrRegistry.GetValue(clientConfigKey, TEMPLATE_UUID_VALUE).String;
							var clientUuidList = clientUUID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

							if (clientUuidList != null && clientUuidList.Length > 0)
								return clientUuidList.Any(u => u.Equals(tmplMgrUuid, StringComparison.OrdinalIgnoreCase));
						}
					}
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Applies the template registry to client dstUid. On success it writes the identity values
		/// to the client and optionally restores the client's hostname. The result depends only on
		/// NxcCfgTemplate.ApplyTo. Failures in the later steps do not turn it to false.
		/// </summary>
		public static bool ApplyTo(string tmplName, int dstUid, bool appendTemplateInfo = false)
		{
			var exclusions = new RegistryExclusionCollection(REG_EXCLUSIONS);
			exclusions.AddRange(DISPLAY_STAT_EXCLUSIONS);
			if (appendTemplateInfo)
				exclusions.Add(TEMPLATE_INFO_EXCLUSION);

			if (NxcCfgTemplate.ApplyTo(tmplName, dstUid, null, exclusions))
			{
				var clientRoot = MgrRegistry.OpenOrCreateRoot(dstUid);
				if (0 < clientRoot)
				{
					var clientConfigKey = MgrRegistry.OpenOrCreateKey(clientRoot, NXC_TEMPLATE_KEY);
					if (0 < clientConfigKey)
					{
						// Append mode comma-joins each value onto the client's existing one.
						// Example: name "Base", then applying "Kiosk", gives "Base,Kiosk"; UUIDs
						// and versions are joined the same way, in the same order.
						if (appendTemplateInfo)
						{
							var regVal = MgrRegistry.GetValue(clientConfigKey, TEMPLATE_NAME_VALUE);
							MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_NAME_VALUE,
								(regVal.String.IsEmpty()) ? tmplName : $"{regVal.String},{tmplName}");
							var value = NxcCfgTemplate.GetTemplateRegValue(tmplName, NXC_TEMPLATE_KEY, TEMPLATE_UUID_VALUE).String;
							if (!value.IsEmpty())
							{
								regVal = MgrRegistry.GetValue(clientConfigKey, TEMPLATE_UUID_VALUE);
								MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_UUID_VALUE,
									(regVal.String.IsEmpty()) ? value : $"{regVal.String},{value}");
							}
							value = NxcCfgTemplate.GetTemplateRegValue(tmplName, NXC_TEMPLATE_KEY, TEMPLATE_MANAGER_VERSION_VALUE).String;
							if (!value.IsEmpty())
							{
								regVal = MgrRegistry.GetValue(clientConfigKey, TEMPLATE_MANAGER_VERSION_VALUE);
								MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_MANAGER_VERSION_VALUE,
									(regVal.String.IsEmpty()) ? value : $"{regVal.String},{value}");
							}
							
						}
						else
						{
							// Without append, each value is written only where the client's value
							// is empty. A client keeps the first template's identity until it is
							// cleared or rewritten by another path.
							if (MgrRegistry.GetValue(clientConfigKey, TEMPLATE_NAME_VALUE).String.IsEmpty())
								MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_NAME_VALUE, tmplName);
							var value = NxcCfgTemplate.GetTemplateRegValue(tmplName, NXC_TEMPLATE_KEY, TEMPLATE_UUID_VALUE).String;
							if (!value.IsEmpty() &&
								MgrRegistry.GetValue(clientConfigKey, TEMPLATE_UUID_VALUE).String.IsEmpty())
								MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_UUID_VALUE, value);
							value = NxcCfgTemplate.GetTemplateRegValue(tmplName, NXC_TEMPLATE_KEY, TEMPLATE_MANAGER_VERSION_VALUE).String;
							if (!value.IsEmpty() &&
								MgrRegistry.GetValue(clientConfigKey, TEMPLATE_MANAGER_VERSION_VALUE).String.IsEmpty())
								MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_MANAGER_VERSION_VALUE, value);
						}
						// The applied version and date are overwritten on every successful apply,
						// in both modes.
						MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, APPLIED_MANAGER_VERSION_VALUE, Assembly.GetExecutingAssembly().GetName().Version.ToString());
						MgrRegistry.SetValue(clientConfigKey, RegistryValueKind.String, TEMPLATE_DATE_VALUE, DateTime.Now.ToString());
					}
				}

				// Preserve the current local hostname instead of overwriting it with the template hostname, if desired.
				if (MgrSettings.Instance.TemplatePreserveCurrentHostname)
				{
					// look up hostname from key properties
					var propsKey = MgrRegistry.OpenOrCreateKey(clientRoot, "properties");
					// The client's Serial value from its properties key identifies its thin-client
					// record. That record's current name is written back as HOSTNAME, overriding
					// whatever hostname the template carried.
					if (0 < propsKey)
					{
						var serial = MgrRegistry.GetValue(propsKey, "Serial").String;
						if (!serial.IsEmpty())
						{
							var theClient = MgrThinClient.Instance.Get(serial);
							if (theClient != null)
							{
								ServerLog.LogDebug("Preserving current local hostname ({0})...", theClient.Name);
								SetHostname(dstUid, theClient.Name);
							}
						}
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Renames in this order: the group entry, then the repository folder, then the name value
		/// under NXC_TEMPLATE_KEY. The registry root is found by group id, so it does not move. A
		/// missing repository root only logs a warning. An exception is logged and gives false,
		/// with the steps already done left in place.
		/// </summary>
		public static bool Rename(string oldName, string newName)
		{
			var oldPath	= "";
			var id = -1;
			ConfigGroup entry = null;

			try
			{
				if (oldName.IsEmpty())
				{
					ServerLog.LogError("Invalid source template name.");
					return false;
				}
				if (newName.IsEmpty())
				{
					ServerLog.LogError("Invalid destination template name.");
					return false;
				}

				if (0 > (id = MgrGroupConfig.FindTemplateId(oldName)) || null == (entry = MgrGroupConfig.GetGroup(id)))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", oldName);
					return false;
				}

				MgrGroupConfig.RenameGroup(entry.Id, newName);
				if (!Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT))
				{
					ServerLog.LogWarning("Template repository root folder does not exist.");
				}
				else
				{
					oldPath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, oldName);
					if (Directory.Exists(oldPath))
						FileSystem.MoveDirectory(oldPath, Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, newName));
				}

				var templateRoot = MgrRegistry.OpenOrCreateRoot(id);
				if (0 > templateRoot)
				{
					ServerLog.LogWarning("Failed to locate template key '{0}'.", oldName);
					return false;
				}

				var configKey = MgrRegistry.OpenOrCreateKey(templateRoot, NXC_TEMPLATE_KEY);
				if (0 > configKey)
				{
					ServerLog.LogError("Failed to store template id for '{0}'.", oldName);
					return false;
				}

				MgrRegistry.SetValue(configKey, RegistryValueKind.String, TEMPLATE_NAME_VALUE, newName);
				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Copies a template by generating a new one from the source template's registry root,
		/// passing the group id where GenerateFrom expects a client uid. cloneNetSettings is true,
		/// so network manifest lines are kept. The archives are then copied from the source
		/// template folder.
		/// </summary>
		public static bool Copy(string sourceName, string destName)
		{
			var id = -1;
			ConfigGroup entry = null;

			try
			{
				if (sourceName.IsEmpty())
				{
					ServerLog.LogError("Invalid source template name.");
					return false;
				}
				if (destName.IsEmpty())
				{
					ServerLog.LogError("Invalid destination template name.");
					return false;
				}

				if (0 > (id = MgrGroupConfig.FindTemplateId(sourceName)) || null == (entry = MgrGroupConfig.GetGroup(id)))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", sourceName);
					return false;
				}

				if (GenerateFrom(id, destName, true, ""))
				{
					var srcPath = NxcCfgTemplate.GetTemplatePath(sourceName, false);
					var dstPath = NxcCfgTemplate.GetTemplatePath(destName, true);
					return NxcCfgTemplate.CopyConfigFiles(srcPath, dstPath, CONFIG_FILES);
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Writes HOSTNAME under NETWORK_KEY of the target root, creating the root and key if
		/// needed. Gives false for an empty hostname or when either one cannot be opened.
		/// </summary>
		public static bool SetHostname(int targetUid, string hostname)
		{
			int root = -1;
			int hostKey = -1;
			if (!hostname.IsEmpty())
			{
				if (0 < (root = MgrRegistry.OpenOrCreateRoot(targetUid, true)))
				{
					if (0 < (hostKey = MgrRegistry.CreateKey(root, NETWORK_KEY)))
					{
						MgrRegistry.SetValue(hostKey, RegistryValueKind.String, HOSTNAME_VALUE, hostname);
						return true;
					}
				}
			}
			return false; //error
		}

		/// <summary>
		/// Writes the template's registry out as files in its repository folder, packs them, wraps
		/// the folder in tar and gzip, and moves the result to the share. Early failures return
		/// false directly. The final result otherwise carries the outcome of the wallpaper step.
		/// </summary>
		public static bool Export(string tmplName, string exportName)
		{
			var retVal = true;
			var tmplGrpId = -1;
			var tmplKey = -1;
			
			var shareRootPath = ShareSettings.Instance.SharePath;

			if (tmplName.IsEmpty())
			{
				ServerLog.LogError(@"Invalid template configuration name.");
				return false;
			}
			
			if (0 > (tmplGrpId = MgrGroupConfig.FindTemplateId(tmplName)))
			{
				ServerLog.LogError(@"Failed to locate group entry for '{0}'.", tmplName);
				return false;
			}
			if (0 > (tmplKey = MgrRegistry.OpenOrCreateRoot(tmplGrpId)))
			{
				ServerLog.LogWarning(@"Failed to locate template key '{0}'.", tmplName);
				return false;
			}

			try
			{
				var cfgPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);
				var desktop = new CMDesktopProperties(tmplGrpId);

				var keys = MgrRegistry.EnumerateSubKeys(tmplKey);
				foreach (var key in keys)
				{
					// sessions.conf needs the desktop properties and its own exporter.
					// config.manifest is skipped because ExportConfigManifest writes it. Every
					// other root subkey becomes a file named after the key.
					if (key.EqualsIgnoreCase("sessions.conf"))
					{
						CMRegIni.ExportSessions(tmplGrpId, desktop, Path.Combine(cfgPath, key));
					}
					else if (!key.EqualsIgnoreCase("config.manifest"))
					{
						CMRegIni.ExportIni(tmplGrpId, key, Path.Combine(cfgPath, key));
					}
				}

				ObderenAgentManager.ExportConfigManifest(tmplGrpId, cfgPath);
				if (desktop.ShouldUpload())
					retVal = NxcRemoting.SetLinuxWallpaper(cfgPath, desktop.WallPaper);
				else
				{
					var wallpaper = NxcDesktopProperties.GetWallpaperFromSessions(tmplGrpId);
					if (!wallpaper.IsEmpty())
						retVal = NxcRemoting.SetLinuxWallpaper(cfgPath, wallpaper);
				}

				ObderenAgentManager.PackConfigFiles(cfgPath, true);

				var files = Directory.GetFiles(cfgPath);
				if (null == files || 1 > files.Length)
				{
					ServerLog.LogWarning("Failed to export template '{0}'.", tmplName);
					return false;
				}

				var exportNameNoTar = Path.GetFileNameWithoutExtension(exportName);
				// Example: exportName "MyTmpl.tar.gz" loses ".gz" and already ends in ".tar",
				// giving "<root>\MyTmpl.tar" and then "MyTmpl.tar.gz". A bare "MyTmpl" gets ".tar"
				// appended.
				var tarball = new SevenZip(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, exportNameNoTar) + (exportNameNoTar.EndsWith(".tar", StringComparison.OrdinalIgnoreCase) ? "" : ".tar"));
				tarball.AddOrUpdate(SevenZip.ArchiveType.TAR, cfgPath);
				var tarballGz = new SevenZip(tarball.File.FullName + ".gz");
				tarballGz.AddOrUpdate(SevenZip.ArchiveType.GZIP, tarball.File.Name);

				if (!ShareSettings.Instance.ShareAccessible)
				{
					ServerLog.LogError(@"Unable to access share path ""{0}"".", shareRootPath);
					return false;
				}
				// The impersonation is started only for a UNC path that is not local. The using
				// block disposes the object once the move is done.
				using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					if (NetPath.IsUnc(shareRootPath) && !NetPath.IsLocal(shareRootPath))
					{
						try { impersonator.NetImpersonate(); }
						catch (Exception ex)
						{
							ServerLog.LogException(ex);
							return false;
						}
					}
					// Overwrites any file of the same name on the share.
					FileSystem.MoveFile(tarballGz.File.FullName, Path.Combine(shareRootPath, Path.GetFileName(tarballGz.File.Name)), true);
				}
				
				tarballGz = null; tarball = null;

				ServerLog.LogMessage(@"Successfully exported template configuration ""{0}"" to file ""{1}""", tmplName, exportName);
				
			}
			catch (Exception ex)
			{
				ServerLog.LogWarning(@"Failed to export template '{0}'. ({1})", tmplName, ex.Message);
				return false;
			}

			return retVal;
		}

		/// <summary>
		/// Imports a tar, tar.gz or zip archive from the share. An archive with
		/// XmlConfigObject.json is handed to XmlConfigTemplate. Otherwise its first folder replaces
		/// the repository folder of that name and becomes a new Linux template group with a fresh
		/// registry root. On every exit, finally deletes the temp folder. The result is
		/// ExtractConfigFiles' outcome, or false on an early failure or exception.
		/// </summary>
		public static bool Import(string importFileName, WindowsIdentity user = null)
		{
			var retVal = true;
			var tmplGrpId = -1;
			var tmplKey = -1;

			var tempDir = "";
			var shareRootPath = ShareSettings.Instance.SharePath;

			try
			{
				if (!ShareSettings.Instance.ShareAccessible)
				{
					ServerLog.LogError(@"Unable to access share path ""{0}"".", shareRootPath);
					return false;
				}
				using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					if (NetPath.IsUnc(shareRootPath) && !NetPath.IsLocal(shareRootPath))
					{
						try { impersonator.NetImpersonate(); }
						catch (Exception ex)
						{
							ServerLog.LogException(ex);
							return false;
						}
					}

					// 1. Ensure that root repository folder exists
					if (!Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT))
						Directory.CreateDirectory(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT);

					// 2. Copy .tar-file into temp folder
					tempDir = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, Path.GetRandomFileName());

					// Only the last extension is checked, so "x.tar.gz" is accepted as ".gz". Only
					// the file name is used: the file is read from the share root, whatever folder
					// importFileName names.
					var importTarFileInfo = new FileInfo(Path.Combine(tempDir, Path.GetFileName(importFileName)));
					if (!importTarFileInfo.Extension.Equals(@".gz", StringComparison.OrdinalIgnoreCase) &&
						!importTarFileInfo.Extension.Equals(@".tar", StringComparison.OrdinalIgnoreCase) &&
						!importTarFileInfo.Extension.Equals(@".zip", StringComparison.OrdinalIgnoreCase))
					{
						ServerLog.LogError(@"Can not import template from ""{0}"". Only ""tar"", ""tar.gz"" or ""zip"" files are supported.", importFileName);
						return false;
					}
					// The folder name is random, so this delete is only a precaution. Errors are
					// ignored.
					try { IOHelper.DeleteDirectory(tempDir); }
					catch { }
					Directory.CreateDirectory(tempDir);

					File.Copy(Path.Combine(shareRootPath, importTarFileInfo.Name), importTarFileInfo.FullName, true);

					// 3. If .tar.gz, then extract temp file .tar.gz
					if (importTarFileInfo.Extension.Equals(@".gz", StringComparison.OrdinalIgnoreCase) ||
						importTarFileInfo.Extension.Equals(@".zip", StringComparison.OrdinalIgnoreCase))
					{
						var importTarGzFile = new SevenZip(importTarFileInfo.FullName);

						importTarGzFile.Extract();
					}

					// 4. Extract *.tar
					var tarFile = Directory.EnumerateFiles(tempDir, @"*.tar", System.IO.SearchOption.AllDirectories).FirstOrDefault();
					if (null == tarFile)
					{
						ServerLog.LogError(@"No template configuration archive found.");
						return false;
					}

					var tarArchive = new SevenZip(tarFile);
					if (tarArchive.Extract())
					{
						// remove .tar file on .tar-ball
						try { tarArchive.File.Delete(); }
						catch (Exception ex) { ServerLog.LogWarning(@"Failed to delete temporary file '{0}'. ({1})", tarArchive.File.FullName, ex); }
					}
					if (File.Exists(Path.Combine(tempDir, @"XmlConfigObject.json")))
					{
						return XmlConfigTemplate.ImportFromDir(user, tempDir);
					}
					// The first folder directly under the temp folder is taken as the template.
					// Its name becomes the template name and the repository folder name.
					var folderName = Directory.EnumerateDirectories(tempDir).FirstOrDefault();
					if (null == folderName)
					{
						ServerLog.LogWarning(@"Failed to import template configuration folder from ""{0}"".", importFileName);
						return false;
					}

					// 5. Delete and move old folder
					var importFolder = new DirectoryInfo(folderName);
					var exportFolder = new DirectoryInfo(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, importFolder.Name));

					// Any existing template folder of that name is removed before the move, so its
					// files are not merged with the imported ones.
					exportFolder.ForceDelete();
					FileSystem.MoveDirectory(importFolder.FullName, exportFolder.FullName, true);
					exportFolder.Refresh();

				// 6. Group entry
				if (0 < (tmplGrpId = MgrGroupConfig.FindTemplateId(exportFolder.Name)))
				{
					MgrGroupConfig.DeleteGroup(tmplGrpId);

					// We need to delete all data in the db for the template, so it can be inserted again
					if (-1 != (tmplKey = MgrRegistry.OpenOrCreateRoot(tmplGrpId)))
						MgrRegistry.DeleteKey(tmplKey);
				}                

				// The group is always recreated, under the Templates root, so the new template
				// gets a fresh id whether or not it existed before.
				if (0 > (tmplGrpId = DAOConfigGroup.Insert(MgrGroupConfig.GetRootId(ConfigGroupType.Templates), ConfigGroupType.Template, exportFolder.Name, exportFolder.Name, "", "", ClientPlatform.Linux)))
				{
					ServerLog.LogError(@"Failed to create group entry for '{0}'.", exportFolder.Name);
					return false;
				}

				// Clears any registry data already stored under the new id before the files are
				// imported into it.
				MgrRegistry.DeleteRoot(tmplGrpId);

				CMRegIni.ImportSessions(tmplGrpId, Path.Combine(exportFolder.FullName, @"sessions.conf"));
				CMRegIni.ImportIni(tmplGrpId, REGISTRY_INI, Path.Combine(exportFolder.FullName, REGISTRY_INI));
				CMRegIni.ImportIni(tmplGrpId, XPROP, Path.Combine(exportFolder.FullName, XPROP));
				CMRegIni.ImportIni(tmplGrpId, @"appsrv.ini", Path.Combine(exportFolder.FullName, @"appsrv.ini"));
				CMRegIni.ImportIni(tmplGrpId, @"wfclient.ini", Path.Combine(exportFolder.FullName, @"wfclient.ini"));
				CMRegIni.ImportIni(tmplGrpId, @"Info.txt", Path.Combine(exportFolder.FullName, @"Info.txt"));
				CMRegIni.ImportIni(tmplGrpId, @"Sessions.txt", Path.Combine(exportFolder.FullName, @"Sessions.txt"));

				// The remaining steps run only when the config archives extract. Sessions are
				// imported a second time from the extracted tmp config folder, after the top-level
				// file. The tmp folder is then removed.
				retVal = ObderenAgentManager.ExtractConfigFiles(exportFolder.FullName);
				if (retVal)
				{
					ObderenAgentManager.ImportConfigManifest(tmplGrpId, exportFolder.FullName);
					CMRegIni.ImportSessions(tmplGrpId, Path.Combine(exportFolder.FullName, NxcRemoting.TMP_CONFIG_FILES_DIR, @"sessions.conf"));
					ObderenAgentManager.GetWallpaper(exportFolder.FullName);
					NxcRemoting.DeleteTmpFilesDir(exportFolder.FullName);
				}
				ServerLog.LogMessage(@"Successfully imported template configuration ""{0}"" from ""{1}"".", exportFolder.Name, importFileName);
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogWarning(@"Failed to import template '{0}'. ({1})", importFileName, ex.Message);
				return false;
			}
			finally
			{
				if (!tempDir.IsEmpty() && Directory.Exists(tempDir))
				{
					try { Directory.Delete(tempDir, true); }
					catch { /* just ignore */ }
				}
			}
			return retVal;
		}
	}
}
