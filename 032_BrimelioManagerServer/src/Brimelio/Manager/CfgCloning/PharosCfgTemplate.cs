/*
 * Builds, edits, reads, applies, renames, copies, exports and imports device configuration
 * templates, each kept as a single .ttmp archive in its own folder under
 * NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT. Generation fetches a source device's desired and
 * reported JSON, merges trusted brokers, prunes reported entries listed in ExcludeJsonPaths,
 * overlays reported onto desired and drops the hostname, then zips desired.json, default.json and
 * info.json with SevenZip and renames the zip to .ttmp. The other operations extract that archive,
 * work on the three JSON files and delete them afterwards. Most operations first check the name
 * with IsValidTemplateName and pair the folder with a group row created through
 * DAOConfigGroup.Insert. The second namespace holds a plain property class.
 */
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using System.Reflection;

namespace Brimelio.Manager.CfgCloning
{
	public class PharosCfgTemplate
	{
		private static string[] CONFIG_FILES = 
			new string[] { "desired.json","default.json","info.json" };

		public const string TEMPLATE_NAME_VALUE = "template_name";
		public const string TEMPLATE_UUID_VALUE = "template_uuid";
		public const string TEMPLATE_MANAGER_VERSION_VALUE = "template_manager_version";
		public const string APPLIED_MANAGER_VERSION_VALUE = "template_manager_version";
		public const string TEMPLATE_DATE_VALUE = "template_date_applied";

		public const string TEMPLATE_DESIRED = "desired.json";
		public const string TEMPLATE_DEFAULT = "default.json";
		public const string TEMPLATE_INFO = "info.json";

		/// <summary>
		/// JSONPath expressions for Json.NET's SelectTokens that PruneReported strips from the
		/// reported config before it is merged into desired. [*] matches every array element, so an
		/// entry such as "$.display[*]" removes whole elements. Because it comes before
		/// "$.display[*].serial", the child paths that follow then find nothing left to match.
		/// </summary>
		private static readonly string[] ExcludeJsonPaths = {

			"$.audio.input[*]",
			"$.audio.input[*].deviceName",

			"$.audio.input[*].mute",
			"$.audio.input[*].volume",
			"$.audio.opusSupportedStreams[*]",
			"$.brokering.brokerInUse",
			"$.certificates.birthCertificate.data",
			"$.display[*]",
			"$.display[*].connector",
			"$.display[*].productName",
			"$.display[*].serial",

			"$.display[*].vendor",
			"$.imaging.supportedCodecs[*]",
			"$.kmp.relativeMouseEnabled",
			"$.network.interfaces[*].linkLayer.connectionState",
			"$.network.interfaces[*].linkLayer.interfaceFlags[*]",
			"$.network.interfaces[*].linkLayer.macAddress",
			"$.network.interfaces[*].linkLayer.mtu",
			"$.network.interfaces[*].linkLayer.speed",
			"$.network.interfaces[*].wireless.activeAccessPoint",
			"$.network.interfaces[*].wireless.activeAccessPoint.SSID",

			"$.network.interfaces[*].wireless.activeAccessPoint.channel",
			"$.network.interfaces[*].wireless.activeAccessPoint.encryption",
			"$.network.interfaces[*].wireless.activeAccessPoint.signalStrength",
			"$.os.pendingVersion.hash",
			"$.os.pendingVersion.number",
			"$.os.type",
			"$.trust.lastConnected",
			"$.trust.trustState",
			"$.usb.devices[*].bridgingTypeOptions",
			"$.usb.devices[*].busNum",

			"$.usb.devices[*].massStorage",
			"$.usb.devices[*].maxChildren",
			"$.usb.devices[*].name",
			"$.usb.devices[*].numInterfaces",
			"$.usb.devices[*].path",
			"$.usb.devices[*].removable",
			"$.usb.devices[*].usbType"

		};

		/// <summary>
		/// Resolves both paths to absolute form, trims any trailing separators and appends exactly
		/// one, then does a case-insensitive prefix test. The added separator keeps sibling folders
		/// apart: with base "C:\repo", the path "C:\repo2" becomes "C:\repo2\", which does not
		/// start with "C:\repo\". The path "C:\repo\..\x" resolves to "C:\x\" and is also rejected.
		/// An empty base means the current directory.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(seps) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path).TrimEnd(seps) + Path.DirectorySeparatorChar;
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Accepts a name only when combining it with the repository root stays inside the root. A
		/// name like "..\other" is rejected, and so is a rooted name, because Path.Combine then
		/// returns the rooted name on its own.
		/// </summary>
		private static bool IsValidTemplateName(string name)
		{
			string root = NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT;
			return name != null && IsInsideFolder(root, Path.Combine(root, name));
		}

		/// <summary>
		/// Returns true only after the bundle is written and the group row is inserted. Invalid
		/// names, a failed insert and any exception, including a JSON parse error on the fetched
		/// configs, all return false after logging.
		/// </summary>
		public static bool GenTemplateFile(string srcId, string tmplName, string description)
		{
			try
			{
				if (!IsValidTemplateName(tmplName))
				{
					ServerLog.LogError("Invalid template name '{0}'.", tmplName);
					return false;
				}

				string dstPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);
				bool defaultOk;

				/* fetch device configs */
				JObject jdesired = JObject.Parse(TtcAgentManager.GetConfig(srcId, "desired", out defaultOk));
				JObject jreported = JObject.Parse(TtcAgentManager.GetConfig(srcId, "reported", out defaultOk));
				ServerLog.LogMessage("Template '{0}': loaded desired ({1} bytes) and reported ({2} bytes).",
									 tmplName, jdesired.ToString().Length, jreported.ToString().Length);

				// The merged broker list starts with the reported entries in their reported order.
				// The index-wise Merge below therefore overlays each reported broker onto the same
				// broker, and desired-only entries stay after them.
				MergeTrustedBrokers(jdesired, jreported, tmplName);

				// Pruning happens before the overlay, so the excluded device values never reach
				// desired.json.
				PruneReported(jreported, tmplName);

				// With MergeArrayHandling.Merge, arrays are combined element by element by index,
				// not appended. Reported scalars overwrite desired ones, while
				// MergeNullValueHandling.Ignore keeps a reported null from erasing a desired
				// value.
				jdesired.Merge(jreported, new JsonMergeSettings
				{
					MergeArrayHandling = MergeArrayHandling.Merge,
					MergeNullValueHandling = MergeNullValueHandling.Ignore
				});

				/* drop hostname to prevent duplicates */
				var propHostname = (jdesired["network"] as JObject)?.Property("hostname");
				if (propHostname != null)
				{
					propHostname.Remove();
					ServerLog.LogMessage($"Template '{tmplName}': removed network.hostname to avoid device‑specific data.");
				}

				// The default config is kept as the raw string from the device and written to the
				// bundle unparsed.
				string jdefault = TtcAgentManager.GetConfig(srcId, "default", out defaultOk);

				/* ------------------------------------------------------------ */
				/* Write nxCloud Template files in one step                     */
				/* ------------------------------------------------------------ */
				WriteTemplateBundle(dstPath, tmplName, jdesired, jdefault);

				/* create group entry */
				if (DAOConfigGroup.Insert(
						MgrGroupConfig.GetRootId(ConfigGroupType.ConfigManager),
						ConfigGroupType.TempCloneConfig,
						tmplName,
						tmplName,
						string.Empty,
						description,
						ClientPlatform.PHAROS) < 0)
				{
					ServerLog.LogError("Failed to create group entry for '{0}'.", tmplName);
					return false;
				}

			}
			catch (Exception ex)
			{
				ServerLog.LogMessage("Failed to create template '{0}'. ({1})", tmplName, ex.Message);
				return false;
			}

			ServerLog.LogMessage("Template '{0}' generation succeeded.", tmplName, string.Empty);
			return true;
		}

		/// <summary>
		/// SelectTokens is lazy, so ToList collects every match before anything is removed;
		/// otherwise the tree would change under the running query. A match whose parent is a
		/// JProperty is dropped together with its key. Array elements have a JArray parent and are
		/// removed directly.
		/// </summary>
		private static void PruneReported(JObject reported, string tmplName)
		{
			foreach (var path in ExcludeJsonPaths)
			{
				var tokens = reported.SelectTokens(path).ToList();
				foreach (var tok in tokens)
				{
					var prop = tok.Parent as JProperty;
					if (prop != null)
						prop.Remove();
					else
						tok.Remove();
				}
			}
		}

		// 1. merge trustedBrokers dedupe into jdesired
		static void MergeTrustedBrokers(JObject jdesired, JObject jreported, string tmplName)
		{
			// 1. pull reported brokers array (or empty)
			var reportedBrokers = jreported["brokering"]?["trustedBrokers"] as JArray
								  ?? new JArray();

			// 2. pull desired brokers array (or empty)
			var desiredBrokers = jdesired["brokering"]?["trustedBrokers"] as JArray;
			// Brokers are deduplicated by the pair (address, alias), with a missing field counted
			// as empty. For example, desired [{address:"a"}] against reported [{address:"a",
			// alias:""}] gives one entry. Non-object entries in desired are ignored, but all
			// reported entries are copied.
			if (desiredBrokers == null)
				desiredBrokers = new JArray();

			// 3. copy reported into a new array
			var mergedBrokers = new JArray(reportedBrokers);

			// 4. append any desired entries not already present (dedupe by address/alias)
			foreach (var dj in desiredBrokers.OfType<JObject>())
			{
				string addr = dj["address"]?.ToString() ?? string.Empty;
				string alias = dj["alias"]?.ToString() ?? string.Empty;
				bool exists = mergedBrokers
					.OfType<JObject>()
					.Any(m =>
						(m["address"]?.ToString() ?? string.Empty) == addr &&
						(m["alias"]?.ToString() ?? string.Empty) == alias
					);
				if (!exists)
					mergedBrokers.Add(dj);
			}

			// 5. if nothing at all, skip writing
			if (mergedBrokers.Count == 0)
				return;

			// 6. push the merged array into jdesired
			var desiredBcast = jdesired["brokering"] as JObject ?? new JObject();
			// When brokering is absent or not an object, a new object is created here, and the
			// assignment on the next line attaches it to jdesired.
			desiredBcast["trustedBrokers"] = mergedBrokers;
			jdesired["brokering"] = desiredBcast;
		}

		/// <summary>
		/// Writes the three JSON files, packs them into &lt;tmplName&gt;.zip, renames that to
		/// &lt;tmplName&gt;.ttmp and deletes the loose files, so the folder ends up with the
		/// archive rather than the JSON files.
		/// </summary>
		private static void WriteTemplateBundle(
			string dstPath,
			string tmplName,
			JObject jdesired,
			string defaultJson)
		{
			// 1) ensure directory
			Directory.CreateDirectory(dstPath);

			// 2) build paths
			string desiredPath = Path.Combine(dstPath, TEMPLATE_DESIRED);
			string defaultPath = Path.Combine(dstPath, TEMPLATE_DEFAULT);
			string infoPath = Path.Combine(dstPath, TEMPLATE_INFO);

			// 3) build info JSON manually
			string infoJson =
				"{\n" +
				$"  \"uuid\": \"{Guid.NewGuid()}\",\n" +
				$"  \"mgrVersion\": \"{Assembly.GetExecutingAssembly().GetName().Version}\",\n" +
				$"  \"date\": \"{DateTime.UtcNow:O}\"\n" +
				"}";

			// 4) write the three files
			File.WriteAllText(desiredPath, jdesired.ToString());
			File.WriteAllText(defaultPath, defaultJson);
			// info.json is built by hand. It gets a fresh GUID on every generation, the executing
			// assembly's version, and the UTC time in round-trip ("O") format, for example
			// 2000-01-01T00:00:00.0000000Z.
			File.WriteAllText(infoPath, infoJson);

			// 5) zip them back up in one go
			var zipFile = Path.Combine(dstPath, tmplName + ".zip");
			var sevenZ = new SevenZip(new FileInfo(zipFile));
			sevenZ.AddOrUpdate(new[] { desiredPath, defaultPath, infoPath });

			// 6) rename to .ttmp via Move (but delete first if it already exists)
			var ttmpFile = Path.Combine(dstPath, tmplName + ".ttmp");
			// File.Move throws when the target already exists, so an older archive of the same
			// template is deleted first.
			if (File.Exists(ttmpFile))
			{
				File.Delete(ttmpFile);
			}
			File.Move(zipFile, ttmpFile);

			// 7) cleanup
			File.Delete(desiredPath);
			File.Delete(defaultPath);
			File.Delete(infoPath);

			ServerLog.LogMessage(
				"Template '{0}': bundle written to '{1}'.",
				tmplName, ttmpFile);
		}

		public static bool CopyTemplateConfigFiles(string tmplName, string dstId)
		{
			return false;
		}

		public static bool CloneConfigFiles(string srcId, string dstId)
		{
			return false;
		}

		/// <summary>
		/// Replaces one config inside an existing template. type "desired" overwrites desired.json;
		/// any other value overwrites default.json. The hostname is removed from the received JSON
		/// before the name is even checked.
		/// </summary>
		public static bool WriteTemplate(
			string config,
			string tmplName,
			string type)
		{
			bool bRet = false;

			try
			{
				/* GUI sends both default and current config */
				JObject jConfig = JObject.Parse(config);
				JObject jnetwork = (JObject)jConfig["network"];
				if (jnetwork != null)
				{
					if (jnetwork.Property("hostname") != null)
					{
						(jnetwork.Property("hostname")).Remove();
					}
				}

				if (!IsValidTemplateName(tmplName))
				{
					ServerLog.LogWarning("Invalid template name '{0}'.", tmplName);
					return false;
				}

				string dstPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);

				string srcFile = dstPath + "\\" + tmplName + ".ttmp";

				// The archive is extracted into the template folder itself, next to the .ttmp, so
				// the received file written below overwrites the extracted copy.
				if (!SevenZip.ExtractArchiveTo(srcFile, dstPath, true, true))
				{
					ServerLog.LogWarning("Failed to expand template '{0}'.", tmplName);
					return false;
				}

				string pDesired = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_DESIRED);
				string pDefault = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_DEFAULT);
				string pInfo = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_INFO);

				/* save the received configuration in a single file */
				File.WriteAllText(Path.Combine(dstPath, type == "desired" ? PharosCfgTemplate.TEMPLATE_DESIRED : PharosCfgTemplate.TEMPLATE_DEFAULT), jConfig.ToString());

				/* zip new agent configuration */
				SevenZip sevenZip = new SevenZip(new FileInfo(Path.Combine(dstPath, tmplName) + ".zip"));

				string[] opts = new string[] { pDesired, pDefault, pInfo };
				// All three paths are packed again, including the two files that were only
				// extracted, so the new archive keeps the other config and info.json unchanged.
				sevenZip.AddOrUpdate(opts);

				// The old .ttmp is deleted before the move because File.Move will not overwrite
				// it.
				File.Delete(srcFile);

				/* Rename to TTMP */
				File.Move(Path.Combine(dstPath, tmplName) + ".zip", Path.Combine(dstPath, tmplName) + ".ttmp");

				File.Delete(pDesired);
				File.Delete(pDefault);
				File.Delete(pInfo);

				bRet = true;
			}
			catch (Exception ex)
			{
				ServerLog.LogWarning("Failed to create template '{0}'. ({1})", tmplName, ex.Message);
				return false;
			}

			return bRet;
		}

		/// <summary>
		/// Returns the desired or default JSON text. An invalid name, any other type value, or any
		/// exception returns an empty string. If extraction fails and the file is missing,
		/// ReadAllText throws, which is caught and also yields an empty string.
		/// </summary>
		public static string ReadTemplate(string tmplName, string type)
		{
			string cfg = "";

			try
			{
				if (!IsValidTemplateName(tmplName))
				{
					ServerLog.LogWarning("Invalid template name '{0}'.", tmplName);
					return cfg;
				}

				string dstPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);

				SevenZip.ExtractArchiveTo(dstPath + "\\" + tmplName + ".ttmp", dstPath, true, true);

				string pDesired = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_DESIRED);
				string pDefault = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_DEFAULT);
				string pInfo = Path.Combine(dstPath, PharosCfgTemplate.TEMPLATE_INFO);

				string file = "";
				if (type == "desired") file = pDesired;
				else if (type == "default") file = pDefault;

				if (file.Length > 0)
					cfg = File.ReadAllText(file);


				// The extracted files are removed after reading, so only the archive stays in the
				// folder.
				File.Delete(pDesired);
				File.Delete(pDefault);
				File.Delete(pInfo);

			}
			catch (Exception ex)
			{
				ServerLog.LogWarning("Failed to read template '{0}'. ({1})", tmplName, ex.Message);
			}

			return cfg;
		}

		/// <summary>
		/// Pushes a template to a device in a fixed order: optional factory cleanup, then the
		/// default config, then the desired config, then an optional hostname change. The first
		/// failing step returns false, and the steps already done are not undone.
		/// </summary>
		public static bool ApplyTo(string tmplName, string dstId,
								   bool changeHostname, string newHostName, bool cleanup = false)
		{
			try
			{
				if (!IsValidTemplateName(tmplName))
				{
					ServerLog.LogWarning("Invalid template name '{0}'.", tmplName);
					return false;
				}

				string tmplPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);
				string archive = Path.Combine(tmplPath, tmplName + ".ttmp");
				// The archive is extracted into a random subfolder, for example
				// "<name>_x3k2a1b0.c4d", so the template folder's own files are not touched while
				// applying.
				string tempPath = Path.Combine(tmplPath, tmplName + "_" + Path.GetRandomFileName());

				/* expand archive */
				if (!SevenZip.ExtractArchiveTo(archive, tempPath, true, true))
				{
					ServerLog.LogWarning("Failed to expand template '{0}'.", tmplName);
					return false;
				}

				/* apply the configuration */
				string desired = File.ReadAllText(Path.Combine(tempPath, PharosCfgTemplate.TEMPLATE_DESIRED));
				string @default = File.ReadAllText(Path.Combine(tempPath, PharosCfgTemplate.TEMPLATE_DEFAULT));
				string info = File.ReadAllText(Path.Combine(tempPath, PharosCfgTemplate.TEMPLATE_INFO));

				/* clean up staging area */
				Directory.Delete(tempPath, true);

				/* cleanup previous configuration (for full push) */
				if ((cleanup == true) && (TtcAgentManager.Factory(
					dstId,
					false, false) == false))
				{
					ServerLog.LogError("Template {0} apply: Failed to cleanup old configuration to '{1}'.", tmplName, dstId);
					return false;
				}

				/* end-product: send desired and save as default */
				if (TtcAgentManager.SetConfig(dstId, @default, "default", true) == false)
				{
					ServerLog.LogError("Template {0} apply: Failed to send default configuration to '{1}'.", tmplName, dstId);
					return false;
				}

				// The archive variable is reused to carry the config name
				// "template_desired_<tmplName>", which is passed to SetConfig in place of
				// "desired".
				archive = "template_desired_" + tmplName;

				if (TtcAgentManager.SetConfig(dstId, desired, archive, true) == false)
				{
					ServerLog.LogError("Template {0} apply: Failed to send desired configuration to '{1}'.", tmplName, dstId);
					return false;
				}

				if ((changeHostname == true) &&
					(TtcAgentManager.SetComputerName(dstId, newHostName, false) == false))
				{
					ServerLog.LogError("Template {0} apply: Failed to set hostname to '{1}'.", tmplName, dstId);
					return false;
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogWarning("Failed to apply template '{0}'. ({1})", tmplName, ex.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks both names, renames the group row, then moves the folder to the new name and
		/// renames the archive inside it. If the repository root or the old folder is missing, it
		/// still returns true after the row has been renamed.
		/// </summary>
		public static bool Rename(string oldName, string newName)
		{
			string cfgPath = "";
			int id = -1;
			ConfigGroup group = null;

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

				if (!IsValidTemplateName(oldName))
				{
					ServerLog.LogError("Invalid source template name.");
					return false;
				}

				if (!IsValidTemplateName(newName))
				{
					ServerLog.LogError("Invalid destination template name.");
					return false;
				}

				if ((0 > (id = MgrGroupConfig.FindTemplateId(oldName))) || (null == (group = MgrGroupConfig.GetGroup(id))))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", oldName);
					return false;
				}

				/* rename group entry */
				MgrGroupConfig.RenameGroup(group.Id, newName);

				/* Move to new folder */
				if (!Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT))
				{
					ServerLog.LogWarning("Template repository root folder does not exist.");
					return true; /* Doesn't really matter since it's automatically created later */
				}

				cfgPath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, oldName);
				if (Directory.Exists(cfgPath))
				{
					string destPath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, newName);
					string archPath = destPath + "\\" + oldName + ".ttmp";
					string renPath = destPath + "\\" + newName + ".ttmp";

					/* Rename folder to match new name */
					FileSystem.MoveDirectory(cfgPath, destPath);

					// MoveDirectory keeps file names, so the archive inside is still
					// <oldName>.ttmp and is renamed to match the folder.
					if (Directory.Exists(destPath))
					{
						/* Rename archive to match new name */
						File.Move(archPath, renPath);
					}
					else
					{
						ServerLog.LogWarning("Renamed template folder does not exist.");
					}
				}
				else
				{
					ServerLog.LogWarning("Template folder does not exist.");
					return true; /* Doesn't really matter since it's automatically created later */
				}

				return true;
			}
			catch (Exception e)
			{
				// Exceptions raised while moving come after RenameGroup, so in that case the row
				// keeps the new name while false is returned.
				ServerLog.LogException(e);
			}

			return false;
		}

		/// <summary>
		/// Inserts a group row for the destination, with empty path and description, before
		/// copying. A negative insert result skips the copy. File.Copy is called without overwrite,
		/// so an existing destination archive throws; the exception is logged and false is
		/// returned.
		/// </summary>
		public static bool Copy(string sourceName, string destName)
		{
			string sourcePath = "";
			string destPath = "";
			string copyPath = "";
			string renPath = "";
			int id = -1;
			ConfigGroup group = null;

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

				if (!IsValidTemplateName(sourceName))
				{
					ServerLog.LogError("Invalid source template name.");
					return false;
				}

				if (!IsValidTemplateName(destName))
				{
					ServerLog.LogError("Invalid destination template name.");
					return false;
				}

				if ((0 > (id = MgrGroupConfig.FindTemplateId(sourceName))) || (null == (group = MgrGroupConfig.GetGroup(id))))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", sourceName);
					return false;
				}

				/* create group entry */
				if (0 <= DAOConfigGroup.Insert(
					MgrGroupConfig.GetRootId(ConfigGroupType.ConfigManager),
					ConfigGroupType.TempCloneConfig,
					destName,
					destName,
					"",
					"",
					ClientPlatform.PHAROS))
				{
					/* Copy to new folder */
					sourcePath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, sourceName);
					destPath = NxcCfgTemplate.GetTemplatePath(destName, true);
					copyPath = sourcePath + "\\" + sourceName + ".ttmp";
					renPath = destPath + "\\" + destName + ".ttmp";

					File.Copy(copyPath, renPath);

					// Success is confirmed by checking that the copied archive exists.
					return File.Exists(renPath);
				}

				ServerLog.LogError("Failed to create group entry for '{0}'.", destName);
			}
			catch (Exception e)
			{
				ServerLog.LogException(e);
			}

			return false;
		}

		public static bool Export(string tmplName, string exportName)
		{
			string[] files;
			string archPath;
			int id = -1;
			string sharePath = ShareSettings.Instance.SharePath;

			if (tmplName.IsEmpty())
			{
				ServerLog.LogError("Invalid template configuration name.");
				return false;
			}

			if (0 > (id = MgrGroupConfig.FindTemplateId(tmplName)))
			{
				ServerLog.LogError("Failed to locate group entry for '{0}'.", tmplName);
				return false;
			}

			try
			{
				if (!IsValidTemplateName(tmplName))
				{
					ServerLog.LogError("Invalid template configuration name.");
					return false;
				}

				archPath = NxcCfgTemplate.GetTemplatePath(tmplName, true);

				files = Directory.GetFiles(archPath);

				// The template folder must contain at least one file. Only <tmplName>.ttmp is
				// exported, whatever else is there.
				if ((null == files) || (1 > files.Length))
				{
					ServerLog.LogWarning("Failed to export template '{0}'.", tmplName);
					return false;
				}

				if (!(ShareSettings.Instance.ShareAccessible))
				{
					ServerLog.LogError($"Unable to access share path \"{sharePath}\".");
					return false;
				}

				using (WinImpersonation impersonate = new WinImpersonation(
					ShareSettings.Instance.FullUsername,
					ShareSettings.Instance.Password))
				{
					// Network impersonation is started only for a UNC share that is not local. For
					// local paths the impersonation object is created but NetImpersonate is not
					// called.
					if (NetPath.IsUnc(sharePath) && !(NetPath.IsLocal(sharePath)))
					{
						try
						{
							impersonate.NetImpersonate();
						}
						catch (Exception e)
						{
							ServerLog.LogException(e, true);
							return false;
						}
					}

					// The export name must resolve inside the share folder; a name such as
					// "..\x.ttmp" is rejected.
					if (exportName == null || !IsInsideFolder(sharePath, Path.Combine(sharePath, exportName)))
					{
						ServerLog.LogError($"Can not export template to \"{exportName}\". Invalid file name.");
						return false;
					}

					// The copy overwrites any existing file of the same name on the share.
					FileSystem.CopyFile(Path.Combine(archPath, tmplName) + ".ttmp", Path.Combine(sharePath, exportName), true);
					ServerLog.LogMessage($"Successfully exported template configuration \"{tmplName}\" to file \"{exportName}\"");
					return true;
				}
			}
			catch (Exception e)
			{
				ServerLog.LogWarning("Failed to export template '{0}'. ({1})", tmplName, e.Message);
				return false;
			}
		}

		/// <summary>
		/// Copies a .ttmp file from the share into a folder named after the file (without
		/// extension) and registers it as a template, replacing any group row with that name.
		/// </summary>
		public static bool Import(string importName)
		{
			bool bRet = true;
			int id = -1;
			string tmplPath = "";
			string sharePath = ShareSettings.Instance.SharePath;

			try
			{
				if (!(ShareSettings.Instance.ShareAccessible))
				{
					ServerLog.LogError($"Unable to access share path \"{sharePath}\".");
					return false;
				}

				using (WinImpersonation impersonate = new WinImpersonation(
					ShareSettings.Instance.FullUsername,
					ShareSettings.Instance.Password))
				{
					if (NetPath.IsUnc(sharePath) && !(NetPath.IsLocal(sharePath)))
					{
						try
						{
							impersonate.NetImpersonate();
						}
						catch (Exception e)
						{
							ServerLog.LogException(e, true);
							return false;
						}
					}

					if (!(Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT)))
					{
						Directory.CreateDirectory(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT);
					}

					FileInfo archive = new FileInfo(Path.Combine(tmplPath, importName));
					// The extension check ignores case, so "Lab.TTMP" is accepted and imported as
					// template "Lab".
					if (!Path.GetExtension(importName).Equals(".ttmp", StringComparison.OrdinalIgnoreCase))
					{
						ServerLog.LogError($"Can not import template from \"{importName}\". Only \"ttmp\" files are supported.");
						return false;
					}

					if (!IsInsideFolder(sharePath, Path.Combine(sharePath, importName)))
					{
						ServerLog.LogError($"Can not import template from \"{importName}\". Invalid file name.");
						return false;
					}

					string tmplName = Path.GetFileNameWithoutExtension(importName);
					tmplPath = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, tmplName);
					// A second containment check keeps the file's target inside the new template
					// folder, not just inside the share.
					if (!IsInsideFolder(tmplPath, Path.Combine(tmplPath, importName)))
					{
						ServerLog.LogError($"Can not import template from \"{importName}\". Invalid file name.");
						return false;
					}
					Directory.CreateDirectory(tmplPath);
					File.Copy(Path.Combine(sharePath, importName), Path.Combine(tmplPath, importName), true);

					/* replace existing group entry */
					if (0 < (id = MgrGroupConfig.FindTemplateId(tmplName)))
					{
						MgrGroupConfig.DeleteGroup(id);
					}

					if (0 > (id = DAOConfigGroup.Insert(
							MgrGroupConfig.GetRootId(ConfigGroupType.ConfigManager),
							ConfigGroupType.TempCloneConfig,
							tmplName,
							tmplName,
							"",
							"",
							ClientPlatform.PHAROS)))
					{
						ServerLog.LogError("Failed to create group entry for '{0}'.", tmplName);
						return false;
					}

					ServerLog.LogMessage($"Successfully imported template configuration \"{tmplName}\" from \"{importName}\".");

				}
			}
			catch (Exception e)
			{
				ServerLog.LogWarning("Failed to import template '{0}'. ({1})", importName, e.Message);
				return false;
			}

			return bRet;
		}
	}
}

namespace Brimelio.Manager.Server.TC
{
	/// <summary>
	/// Holds per-transfer values and a public Mutex field, with no behaviour of its own; all values
	/// are set and read by callers.
	/// </summary>
	public class TccFileTransfer
	{
		public int size { get; set; }
		public string hash { get; set; }
		public string finalsize { get; set; }
		public string filename { get; set; }
		public int written { get; set; }

		public Mutex mutex;

		public Stream filestream { get; set; }
	}
}
