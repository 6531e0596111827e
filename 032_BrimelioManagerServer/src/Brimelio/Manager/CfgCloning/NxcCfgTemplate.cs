/*
 * Manages configuration templates: named groups under the template root, each with registry keys
 * and a folder on disk. Templates can be built from a source configuration, applied to a
 * destination, listed, renamed, copied and deleted. The static constructor fixes the repository
 * root beside the running assembly and makes sure its "_templates" subfolder exists, and the path
 * helpers rely on that. GenerateFrom and ApplyTo follow one pattern: resolve a root id, use every
 * subkey when no key names are given, then duplicate each key that is not excluded, logging
 * failures and carrying on. The registry helpers turn a template name into a group id, then a root
 * id, then a key id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.ClientConfig;

namespace Brimelio.Manager.CfgCloning
{
	public class NxcCfgTemplate
	{
		public const string CFG_TEMPLATES_KEY = "ConfigTemplates";
		public const string GROUP_DESCRIPTION = "Configuration Template";

		public static readonly string REPOSITORY_ROOT;
		public static readonly string TEMPLATE_REPOSITORY_ROOT;

		static NxcCfgTemplate()
		{
			// The root follows the executing assembly, so an assembly in folder D gives
			// D\repository and D\repository\_templates.
			REPOSITORY_ROOT = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "repository");
			TEMPLATE_REPOSITORY_ROOT = Path.Combine(REPOSITORY_ROOT, "_templates");
			if (!Directory.Exists(TEMPLATE_REPOSITORY_ROOT))
				Directory.CreateDirectory(TEMPLATE_REPOSITORY_ROOT);
		}


		#region  General API

		/// <summary>
		/// Gives the folder for a configuration id under the repository root. The folder is created
		/// only when bCreateIfNotExist is true; otherwise the path may not exist.
		/// </summary>
		public static string GetConfigPath(string id, bool bCreateIfNotExist = false)
		{
			string path = Path.Combine(REPOSITORY_ROOT, id);

			// The non-short-circuit & still evaluates Directory.Exists every time, but the outcome
			// matches &&.
			if (!Directory.Exists(path) & bCreateIfNotExist)
				Directory.CreateDirectory(path);

			return path;
		}


		/// <summary>
		/// Retrieves the folder path for a specified configuration template
		/// </summary>
		/// <param name="tmplName">Name of the configuration template.</param>
		/// <param name="bCreateIfNotExist">Determines if the storage repository folder will be created if it doesn't exist.</param>
		/// <value>Returns the path where (custom) configuration templates and params files are stored.</value>
		public static string GetTemplatePath(string tmplName, bool bCreateIfNotExist = false)
		{
			string path = Path.Combine(TEMPLATE_REPOSITORY_ROOT, tmplName);

			if (!Directory.Exists(path) & bCreateIfNotExist)
				Directory.CreateDirectory(path);

			return path;
		}


		/// <summary>
		/// Copies specified cfg files to the specified destination folder. If the file of interest is not present
		/// it will be quietly ignored.
		/// </summary>
		/// <param name="srcPath">Path to read file from.</param>
		/// <param name="dstPath">Path to copy file to.</param>
		/// <param name="files">Array of file names to copy.</param>
		/// <value>TrueIf all file copy operations are successful. False otherwise.</value>
		public static bool CopyConfigFiles(string srcPath, string dstPath, string[] files)
		{
			// If an exception occurs partway through, the files copied before it stay in dstPath
			// and the method returns false.
			try
			{
				foreach (string file in files)
				{
					FileInfo fileInfo = new FileInfo(Path.Combine(srcPath, file));

					// Source files that are missing are skipped without affecting the result. An
					// existing destination file is overwritten because CopyTo is passed true.
					if (fileInfo.Exists)
						fileInfo.CopyTo(Path.Combine(dstPath, file), true);
				}
			}
			catch
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// A directory that does not exist counts as deleted and returns true. Only an exception
		/// from IOHelper.DeleteDirectory gives false.
		/// </summary>
		public static bool DeleteConfigDirectory(string cfgDir)
		{
			if (Directory.Exists(cfgDir))
			{
				try
				{
					IOHelper.DeleteDirectory(cfgDir);
				}
				catch
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Builds the template named tmplName from the configuration root of srcUid. It inserts a
		/// group under the template root, empties that group's registry root, and copies the chosen
		/// keys into it. It returns false on the first setup failure, or true only if every
		/// non-excluded key was copied.
		/// </summary>
		public static bool GenerateFrom(int srcUid, string[] keyNames, string tmplName, ClientPlatform platform, RegistryExclusionCollection exclusions)
		{
			bool bRetval = true;
			int srcRootId = -1;
			int srcKeyId = -1;
			int tmplGrpId = -1;
			int tmplRootId = -1;
			int tmplKeyId = -1;

			try
			{
				if (tmplName.IsEmpty())
				{
					ServerLog.LogError("Invalid template configuration name.");
					return false;
				}

				// The source root is opened with create false, so a source with no root stops here
				// instead of being created empty.
				if (0 > (srcRootId = MgrRegistry.OpenOrCreateRoot((int)srcUid, false)))
				{
					ServerLog.LogError("Failed to open root entry for '{0}'.", srcUid);
					return false;
				}

				// Search for the src configuration group entry 

				ConfigGroup group = DAOConfigGroup.Get(srcUid);

				// When the source group is a configuration set, the template takes its type,
				// description and platform. Otherwise it becomes a configuration set with a blank
				// description and the platform argument.
				if (group != null && group.Type == ConfigGroupType.ConfigurationSet)
					tmplGrpId = DAOConfigGroup.Insert(MgrGroupConfig.GetRootId(ConfigGroupType.TemplateRoot), group.Type, tmplName, tmplName, "", group.Description, group.Platform);
				else
					tmplGrpId = DAOConfigGroup.Insert(MgrGroupConfig.GetRootId(ConfigGroupType.TemplateRoot), ConfigGroupType.ConfigurationSet, tmplName, tmplName, "", "", platform);

				if (tmplGrpId < 0)
				{
					ServerLog.LogError("Failed to create group entry for '{0}'.", tmplName);
					return false;
				}

				// A null or empty keyNames means every subkey of the source root is copied.
				if (keyNames == null || keyNames.Length < 1)
					keyNames = MgrRegistry.EnumerateSubKeys(srcRootId).ToArray();


			    // Any registry root under the new group id and any XML template with this name are
			    // removed first, so the template starts empty.
			    MgrRegistry.DeleteRoot(tmplGrpId);
				XmlConfigTemplate.Delete(tmplName);					
									
                if (0 > ( tmplRootId = MgrRegistry.OpenOrCreateRoot( tmplGrpId, true )))
				{
					ServerLog.LogWarning("Failed to create template key '{0}'.", tmplName);
					return false;
				}

				ServerLog.LogDebug("srcUid = " + srcUid + ", srcRootId = " + srcRootId + ", tmplName = " + tmplName + ", tmplGrpId = " + tmplGrpId + ", tmplRootId = " + tmplRootId);

				// Excluded keys are skipped. A missing source key or a target key that cannot be
				// created sets the result to false but does not stop the loop, so every bad key
				// gets logged.
				foreach (string keyName in keyNames)
				{
					if (!exclusions.ShouldExcludeKey(keyName))
					{
						if (0 > (srcKeyId = MgrRegistry.OpenOrCreateKey(srcRootId, keyName, false)))
						{
							ServerLog.LogError("Specified source key '{0}' does not exist.", keyName);
							bRetval = false; // Continue to detect other errors
						}
						else if (0 > (tmplKeyId = MgrRegistry.CreateKey(tmplRootId, keyName)))
						{
							ServerLog.LogError("Failed to create specified target key '{0}'.", keyName);
							bRetval = false; // Continue to detect other errors
						}
						else
							MgrRegistry.DuplicateKey(keyName, srcKeyId, tmplKeyId, true, exclusions);		// Delete preexisting key 
					}
				}
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true);
				bRetval = false;
			}
			return bRetval;
		}


		/// <summary>
		/// Copies the chosen keys of template tmplName into the root of dstUid. There is no
		/// try/catch here, so exceptions from the registry calls reach the caller.
		/// </summary>
		public static bool ApplyTo(string tmplName, int dstUid, string[] keyNames, RegistryExclusionCollection exclusions)
		{
			bool bRetval = true;
			int tmplGrpId = -1;
			int tmplRootId = -1;
			int tmplKeyId = -1;
			int dstRootId = -1;
			int dstKeyId = -1;

			if (tmplName.IsEmpty())
			{
				ServerLog.LogError("Invalid template configuration name.");
				return false;
			}

			if (0 > (tmplGrpId = MgrGroupConfig.FindTemplateId(tmplName)))
			{
				ServerLog.LogError("Failed to locate group entry for '{0}'.", tmplName);
				return false;
			}

			// The template root is opened with create false, so a group that has no registry root
			// fails at this point.
			if (0 > (tmplRootId = MgrRegistry.OpenOrCreateRoot(tmplGrpId, false)))
			{
				ServerLog.LogWarning("Failed to locate template key '{0}'.", tmplName);
				return false;
			}

			if (keyNames == null || keyNames.Length < 1)
				keyNames = MgrRegistry.EnumerateSubKeys(tmplRootId).ToArray();

			// The destination root is created on demand when dstUid has none yet.
			dstRootId = MgrRegistry.OpenOrCreateRoot(dstUid, true);

			ServerLog.LogDebug("tmplName = " + tmplName + ", tmplGrpId = " + tmplGrpId + ", tmplRootId = " + tmplRootId + ", dstRootId = " + dstRootId);

			foreach (string keyName in keyNames)
			{
				if (!exclusions.ShouldExcludeKey(keyName))
				{
					// A missing template key only logs a warning and leaves the result true.
					// GenerateFrom treats a missing source key as a failure.
					if (0 > (tmplKeyId = MgrRegistry.OpenOrCreateKey(tmplRootId, keyName, false)))
					{
						ServerLog.LogWarning("Specified template source key '{0}' does not exist.", keyName);
						// Continue to detect other errors
					}
					else if (0 > (dstKeyId = MgrRegistry.CreateKey(dstRootId, keyName)))
					{
						ServerLog.LogError("Failed to create specified target key '{0}'.", keyName);
						bRetval = false; // Continue to detect other errors
					}
					else
						MgrRegistry.DuplicateKey(keyName, tmplKeyId, dstKeyId, true, exclusions);		// Delete preexisting key 
				}
			}
			return bRetval;
		}


		/// <summary>
		/// Lists every group under the template root. A null id list gives an empty list, and ids
		/// whose group lookup returns null are skipped.
		/// </summary>
		public static List<ConfigGroup> Enumerate()
		{
			List<ConfigGroup> templates = new List<ConfigGroup>();
			List<int> cfgids = MgrGroupConfig.GetGroupIdList(MgrGroupConfig.GetRootId(ConfigGroupType.TemplateRoot));
			ConfigGroup group = null;

			if (cfgids != null)
			{
				foreach (int cfgid in cfgids)
				{
					if (null != (group = MgrGroupConfig.GetGroup(cfgid)))
						templates.Add(group);
				}
			}
			return templates;
		}


		public static List<ConfigGroup> Enumerate(ClientPlatform platform)
		{
			List<ConfigGroup> templates = new List<ConfigGroup>();
			List<int> cfgids = MgrGroupConfig.GetGroupIdList(MgrGroupConfig.GetRootId(ConfigGroupType.TemplateRoot));
			ConfigGroup group = null;

			if (cfgids != null)
			{
				foreach (int cfgid in cfgids)
				{
					if (null != (group = MgrGroupConfig.GetGroup(cfgid)))
					{
						// Any, and Unknown (what the console passes for no platform), match every template regardless of its platform.
						if (platform == ClientPlatform.Any || platform == ClientPlatform.Unknown || platform == group.Platform)
							templates.Add(group);
					}
				}
			}
			return templates;
		}


		/// <summary>
		/// Enumerates the configuration tables.
		/// </summary>
		/// <param name="tmplIds">Ids of the template groups to return.</param>
		/// <returns></returns>
		public static List<ConfigGroup> Enumerate(List<int> tmplIds)
		{
			List<ConfigGroup> templates = new List<ConfigGroup>();
			ConfigGroup group = null;

			if (tmplIds != null)
			{
				foreach (int tmplId in tmplIds)
				{
					if (null != (group = MgrGroupConfig.GetGroup(tmplId)))
						templates.Add(group);
				}
			}
			return templates;
		}


		/// <summary>
		/// Determines if a configuration template exists.
		/// </summary>
		/// <param name="tmplName">The specific template name to check.</param>
		/// <returns></returns>
		public static bool Exists(string tmplName)
		{
			// Only -1 means the template is absent; any other id, including other negatives,
			// counts as present.
			return (-1 != DAOConfigGroup.FindTemplateId(tmplName));
		}


		/// <summary>
		/// Renames the template group and moves its folder. It returns false on an invalid name, an
		/// unknown template or any exception.
		/// </summary>
		public static bool Rename(string oldName, string newName)
		{
			string dirPath = "";
			int tmplGrpId = -1;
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

				// First do group database work

				if (0 > (tmplGrpId = MgrGroupConfig.FindTemplateId(oldName)) || null == (group = MgrGroupConfig.GetGroup(tmplGrpId)))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", oldName);
					return false;
				}

				// Linux templates are passed whole to LinuxCfgTemplate before any database change
				// is made here.
				if(group.Platform == ClientPlatform.Linux)
					return LinuxCfgTemplate.Rename(oldName, newName);
              
				// The database name changes before the folder moves. If the move then throws, the
				// group keeps its new name and the method returns false.
				MgrGroupConfig.RenameGroup(group.Id, newName);

				// rename the physical file templates folder.
				if(Directory.Exists(TEMPLATE_REPOSITORY_ROOT) == false)
					ServerLog.LogWarning("Template repository root folder does not exist.");
				else
				{
					dirPath = Path.Combine(TEMPLATE_REPOSITORY_ROOT, oldName);
					// A template with no folder is renamed in the database only, and this still
					// counts as success.
					if(Directory.Exists(dirPath))
						FileSystem.MoveDirectory(dirPath, Path.Combine(TEMPLATE_REPOSITORY_ROOT, newName));
				}
				return true;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true);
			}
			return false;
		}


		/// <summary>
		/// Looks up the source template's group after checking both names. Linux templates are
		/// copied by LinuxCfgTemplate, and its result is returned.
		/// </summary>
		public static bool Copy(string sourceName, string destName)
		{
			int tmplGrpId = -1;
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

				// First do group database work
				if (0 > (tmplGrpId = MgrGroupConfig.FindTemplateId(sourceName)) || null == (group = MgrGroupConfig.GetGroup(tmplGrpId)))
				{
					ServerLog.LogError("Template group entry not found for '{0}'.", sourceName);
					return false;
				}

				// Linux config templates are copied by the Linux template handler
				if (group.Platform == ClientPlatform.Linux)
					return LinuxCfgTemplate.Copy(sourceName, destName);
		
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true);
			}
			return false;
		}


		/// <summary>
		/// Removes the registry root, then the group, then the folder, in that order. The result
		/// reflects only the folder deletion, so a missing folder still returns true.
		/// </summary>
		public static bool Delete(string tmplName)
		{
			int tmplGrpId = -1;

			if (0 > (tmplGrpId = DAOConfigGroup.FindTemplateId(tmplName)))
			{
				ServerLog.LogError("Failed to locate group entry for '{0}'.", tmplName);
				return false;
			}

			MgrRegistry.DeleteRoot(tmplGrpId);
			MgrGroupConfig.DeleteGroup(tmplGrpId);
			return DeleteConfigDirectory(GetTemplatePath(tmplName, false));
		}

		#endregion


		#region Registry Helpers


		/// <summary>
		/// Resolves a key under a template group's root. A negative group id or a missing root
		/// returns -1. The root is never created here; the key is created only when create is true.
		/// </summary>
		public static int OpenTemplateRegKey(int tmplGrpId, string keyPath, bool create = false)
		{		
			if (tmplGrpId < 0)
			{
				ServerLog.LogError("Failed to locate group entry for UID: '{0}'.", tmplGrpId);
				return -1;
			}

			int tmplRootId = MgrRegistry.OpenOrCreateRoot(tmplGrpId, false);

			if (tmplRootId < 0)
			{
				ServerLog.LogWarning("Failed to locate template key '{0}'.", tmplGrpId);
				return -1;
			}

			return MgrRegistry.OpenOrCreateKey(tmplRootId, keyPath, create);
		}


		public static int OpenTemplateRegKey(string tmplName, string keyPath, bool create = false)
		{
			if (tmplName.IsEmpty())
			{
				ServerLog.LogError("Invalid template configuration name.");
				return -1;
			}

			// The name is resolved through MgrGroupConfig here, while Exists and Delete use
			// DAOConfigGroup.FindTemplateId.
			int tmplGrpId = MgrGroupConfig.FindTemplateId(tmplName);

			if (tmplGrpId < 0)
			{
				ServerLog.LogError("Failed to locate group entry for '{0}'.", tmplName);
				return -1;
			}

			return OpenTemplateRegKey(tmplGrpId, keyPath, create);
		}


		public static RegistryValue GetTemplateRegValue(string tmplName, string keyPath, string valueName)
		{
			int keyId = OpenTemplateRegKey(tmplName, keyPath, false);

			// A key id of 0 is treated like a failure, and an empty RegistryValue is returned.
			if (keyId > 0)
				return MgrRegistry.GetValue(keyId, valueName);

			return new RegistryValue();
		}


		public static void SetTemplateRegValue(string tmplName, string keyPath, string valueName, string value, RegistryValueKind regValueType = RegistryValueKind.String)
		{
			// The create parameter keeps its default of false, so the value is written only when
			// the key already exists. Otherwise nothing happens and nothing is reported.
			int keyId = OpenTemplateRegKey(tmplName, keyPath);

			if (keyId > 0)
				MgrRegistry.SetValue(keyId, regValueType, valueName, value);
		}


		public static void SetTemplateRegValue(int tmplGrpId, string keyPath, string valueName, string value, RegistryValueKind regValueType = RegistryValueKind.String)
		{
			// Like the name-based overload, but it starts from a group id. It writes nothing if
			// the group, root or key is missing.
			int keyId = OpenTemplateRegKey(tmplGrpId, keyPath, false);

			if (keyId > 0)
				MgrRegistry.SetValue(keyId, regValueType, valueName, value);
		}

		#endregion
	}

}
