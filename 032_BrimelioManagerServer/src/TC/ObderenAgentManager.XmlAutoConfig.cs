/*
 * Drives configuration of managed thin clients, mainly through XML Config auto-configuration and
 * also through an older per-key file upload. ProcessXmlAutoConfig finds the client's host and, if
 * no config object exists yet, retrieves the client's current config. It then asks
 * _GetAutoConfigValues which auto-config group values differ from the client's manifest, and may
 * reset the client to factory settings first. With changes to apply, it locks the client id,
 * records an operation, and exports, packs, uploads and commits the values, then records template
 * info through _UpdateClientTemplatesInfo. Its finally block releases the lock and, if an
 * operation was recorded, reboots or refreshes the client and sets the final status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Helper methods for managed thin clients, mostly related to XML Config.
    /// </summary>
    internal partial class ObderenAgentManager
    {
        //=================
        // XML Config
        //=================

        protected static void _UpdateClientTemplatesInfo(ThinClient tc, string host, Dictionary<string, ThinClientGroup> uidMap, bool clearHistory = false)
        {
            // A null or empty map means no group lists a config object, so nothing is sent and the
            // client is not refreshed.
            if (!uidMap.IsNullOrEmpty())
            {
                DateTime now = DateTime.Now;
                // Every template gets the same 'now' stamp. The null-conditional chain turns a
                // null GetTemplates result into null, which the next check handles like an empty
                // set and returns without sending anything.
                HashSet<TemplateInfo> templates = DAOXmlConfigObject.GetTemplates(uidMap.Keys.ToArray())?.Select(t => new TemplateInfo(t.Name, t.DateModified, now))?.ToHashSet();
                if (templates == null || templates.Count == 0)
                    return;

                // With clearHistory the client's recorded list is replaced by the current groups'
                // templates alone. ProcessXmlAutoConfig passes shouldFactory here, so a soft
                // factory reset leads to this path.
                if (clearHistory)
                {
                    SendConfigInfo(host, templates.ToArray());
                    MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                }
                else
                {
                    // Merge keeps the client's entries that TemplateInfoComparer finds no match
                    // for in the fresh set, then adds the fresh set, so a template in both keeps
                    // only its new entry and date. Example: the client lists A and B and the
                    // groups give B and C; the result is A, the new B, and C.
                    HashSet<TemplateInfo> updatedTemplates = new HashSet<TemplateInfo>();
                    if (tc.Templates != null && tc.Templates.Count > 0)
                        updatedTemplates.AddRange(tc.Templates.Except(templates, TemplateInfoComparer.Instance));
                    updatedTemplates.AddRange(templates);
                    SendConfigInfo(host, updatedTemplates.ToArray());
                    MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                }
            }
        }

        protected static List<XmlConfigRegKey> _GetAutoConfigValues(ThinClient tc, string host, out Dictionary<string, ThinClientGroup> uidMap, out bool clearConns, bool shouldRetrieve = false)
        {
            // clearConns must hold a value on every return path; only GetAggregateConfigValues can
            // change it afterwards.
            clearConns = false;

            List<ThinClientGroup> gList = DAOLogicalThinClient.GetXmlClientAutoConfigGroupList(tc.Id);
            if (gList.IsNullOrEmpty())
            {
                // Both outputs are null here, and ProcessXmlAutoConfig passes the null map on to
                // _UpdateClientTemplatesInfo, which then does nothing.
                ServerLog.LogDebug(Level.HIGHEST, $"({tc.Name}, {tc.Id}, {host}) Client doesn't belong to any auto-configuration groups.");
                uidMap = null;
                return null;
            }

            // Maps each config object id to the group that lists it. If two groups list the same
            // id, the first group listing it is kept.
            uidMap = gList.Where(g => !g.XmlConfigObjectIds.IsNullOrEmpty())
                          .SelectMany(g => g.XmlConfigObjectIds, (g, id) => new KeyValuePair<string, ThinClientGroup>(id, g))
                          .GroupBy(kvp => kvp.Key)
                          .ToDictionary(grp => grp.Key, grp => grp.First().Value);

            string destDir = GetConfigPath(tc.Id, true);

            // Compare manifest from client with the manifest stored in client's template/config entry to
            // determine the list of configuration keys to be downloaded from client later.
            var manifest = _GetXmlConfigManifest(host, destDir);
            // A missing manifest returns null but leaves uidMap filled. ProcessXmlAutoConfig
            // treats that like 'no changes' and still records template info for that map.
            if (manifest == null)
            {
                ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to get XML Config manifest.");
                return null;
            }

            // Get registry keys that require configuration/auto-configuration.
            // * Only keys with valid/recognizable values are eligible for auto-config.
            // * Keys with exact paths that match entries on interim exclusions list are excluded/skipped.
            List<XmlConfigRegKey> valueList = DAOXmlRegistry.GetAggregateConfigValues(uidMap.Keys.ToList(), out clearConns, manifest)
                                                            .Where(v => v != null
                                                                     && !XmlConfigRegKey.KeyPathExclusions.Contains(v.FullPath)
                                                                     && v.IsValidValue)?
                                                            .ToList();
            // The diff log pairs each remaining value's template hash with the hash the client
            // manifest holds for the same path. An empty manifest hash is printed when the
            // manifest has no entry for that path.
            if (ServerLog.DebugLogging)
            {
                foreach (var v in valueList)
                {
                    manifest.TryGetValue(v.FullPath, out string hashStr);
                    ServerLog.LogDebug($"({tc.Name}, {tc.Id}, {host}) Diff: <{v.FullPath}> - Template: <{v.Md5Hash}> :: Manifest: <{hashStr ?? string.Empty}>");
                }
            }

            // Read from custom JSON list of XML configs in the extended client information.
            if (((Dictionary<string, string>)tc.Info).ContainsKey("ExtendedInfo"))
                tc.Templates = TemplateInfo.ParseJsonList(tc.Info["ExtendedInfo"]);
            // Clean up config diff results based on the names of config objects and the names listed in custom tc.Templates
            if (tc.Templates != null && tc.Templates.Count > 0)
            {
                // The loop runs over a copy so that removing from valueList does not break the
                // enumeration. A value is dropped when its config object, compared by
                // TemplateInfoComparer, is already in tc.Templates. Each value costs one
                // DAOXmlConfigObject.Get lookup.
                foreach (var v in valueList.ToList())
                {
                    TemplateInfo tempInfo = new TemplateInfo(DAOXmlConfigObject.Get(v.KeyId));
                    if (tc.Templates.Contains(tempInfo, TemplateInfoComparer.Instance))
                        valueList.Remove(v);
                }
            }

            // An empty result is returned as null, so callers need only one check for 'nothing to
            // apply'.
            if (valueList.IsNullOrEmpty())
                return null;

            // The client's current config is retrieved only when there is something to apply.
            // ProcessXmlAutoConfig passes true unless it already retrieved the initial config
            // earlier in the same run.
            if (shouldRetrieve)
                GetXmlConfig(tc);

            return _CleanUpConfigDiffs(tc, valueList);
        }

        /// <summary>
        /// Returns true when the upload and commit succeed, or when a FactorySet procedure call is
        /// started instead. Returns false when there is nothing to apply, the client is unusable or
        /// locked, or a step fails.
        /// </summary>
        public static bool ProcessXmlAutoConfig(ThinClient tc)
        {
            // opId stays -1 until an operation row is inserted. The finally block acts only when
            // opId > 0, so returns before the insert post no reboot, refresh or status there.
            int opId = -1;
            bool clearConns = false;
            bool retrievedConfig = false;
            bool shouldReboot = false;
            bool shouldFactory = false;
            string host = string.Empty;
            bool usingWsRelay = false;
            string destDir = string.Empty;
            bool success = true;
            // locked becomes true only after LockId, so the finally block unlocks only an id this
            // call locked.
            bool locked = false;

            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return false;
            }

            if (!tc.SupportsXmlConfig)
            {
                ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Client does not support XML Config architecture.");
                return false;
            }

            // The live agent connection supplies the host string and relay flag. Without one, the
            // last known IP is used and usingWsRelay stays false.
            var info = AgentConnections.GetInfo(tc.Id);
            if (info != null)
            {
                host = info.HostString;
                usingWsRelay = info.UsingWsRelay;
            }
            else
            {
                host = tc.LastIP;
            }

            // From here on, every call uses the host value returned by OndemandPort for "lhttp".
            host = OndemandPort(tc, host, "lhttp");
            if (!tc.Alive)
            {
                ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) Client is not online.");
                return false; // Client must be online
            }

            // retrievedConfig is true only if this retrieval succeeded. It keeps the first
            // _GetAutoConfigValues call from retrieving the config a second time.
            if (!DAOXmlConfigObject.Exists(tc.Id))
            {
                ServerLog.LogMessage($"({tc.Name}, {tc.Id}, {host}) Retrieving initial configuration...");
                retrievedConfig = GetXmlConfig(tc);
            }

            try
            {
                // ~~~~~~~~~~~~~~~~~~~~~~~~
                //     Initial Attempt
                // ~~~~~~~~~~~~~~~~~~~~~~~~
                List<XmlConfigRegKey> valueList = _GetAutoConfigValues(tc, host, out var uidMap, out clearConns, !retrievedConfig);
                if (valueList.IsNullOrEmpty())
                {
                    // Even with nothing to apply, the template info is sent, and history is kept
                    // because clearHistory is false.
                    _UpdateClientTemplatesInfo(tc, host, uidMap);
                    ServerLog.LogDebug(Level.HIGHEST, $"({tc.Name}, {tc.Id}, {host}) No configuration changes found.");
                    return false;
                }

                // List is not empty. Requires another round of auto-config
                if (MgrThinClient.Instance.IsLocked(tc.Id))
                {
                    // The lock check runs only once there is work to do. Another task holds the
                    // id, so the client is left untouched.
                    ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) ID has been locked by another task.");
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, $"Remote operation failed. (ERROR: {nameof(IdLockedException)} - '{tc.Name}' has been locked by another process.)");
                    return false;
                }

                // A factory reset is required
                if (uidMap != null && uidMap.Values.Any(g => g.FactoryBeforeAutoConfig))
                {
                    // The reset is skipped when the client's last recorded operation is already a
                    // FactorySet, so repeated runs do not reset the client each time.
                    ThinClientOperation lastOp = DAOThinClientOperationBase.GetLastClientOp(tc.Id);
                    if (lastOp == null || (lastOp.Type != ThinClientOperationType.FactorySet))
                    {
                        // Attempt a soft-factory reset first
                        if (SupportsMethod(host, MethodName.soft_factory))
                        {
                            // After a successful soft reset, the configured-client entry is
                            // deleted and a reboot is flagged for the finally block, which acts on
                            // it once an operation row exists. The diff is recomputed with
                            // retrieval because the client's config has changed. If nothing
                            // differs, templates are recorded with history cleared.
                            if ((shouldFactory = _SoftFactory(tc, host)))
                            {   // factory set operation forces reboot
                                MgrThinClient.Instance.DeleteConfiguredClient(tc);
                                shouldReboot = true;
                                valueList = _GetAutoConfigValues(tc, host, out uidMap, out clearConns, true);
                                if (valueList.IsNullOrEmpty())
                                {
                                    _UpdateClientTemplatesInfo(tc, host, uidMap, shouldFactory);
                                    ServerLog.LogDebug(Level.HIGHEST, $"({tc.Name}, {tc.Id}, {host}) No configuration changes found.");
                                    return false;
                                }
                            }
                            else
                            {
                                // A failed soft reset ends the run before any lock is taken or
                                // operation is recorded.
                                return false;
                            }
                        }
                        else
                        {
                            // Without soft_factory support, a FactorySet call is started with
                            // "True" as its argument and the method returns true at once. No lock
                            // is taken and no operation row is created.
                            RemoteCalls.BeginProcedureCall(tc.Id, ThinClientOperationType.FactorySet, new[] { bool.TrueString });
                            return true;
                        }
                    }
                }

                MgrThinClient.Instance.LockId(tc.Id, nameof(ProcessXmlAutoConfig));
                locked = true;
                // The operation id carries the progress messages and the final status written in
                // the finally block.
                opId = DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.XmlConfig);

                // Prepare local temp copy of client configuration
                destDir = GetConfigPath(tc.Id, true);
                string packDir;
                // The selected values are exported under destDir, and packDir receives the folder
                // to pack. A false result or an empty packDir sets success to false, which the
                // finally block reports as FAILED.
                if (!ExportXmlConfigRegistry(tc.Id, destDir, out packDir, valueList) || packDir.IsEmpty())
                {
                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to export XML Config registry.");
                    success = false;
                    return success;
                }

                // A packing failure also returns through the finally block with a FAILED status.
                if (!PackXmlConfigFiles(packDir))
                {
                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to pack XML Config registry files.");
                    success = false;
                    return success;
                }

                // ~~~~~~~~~~~~~~~~~~~~~~~~
                //        Set
                // ~~~~~~~~~~~~~~~~~~~~~~~~

                if (!(success &= _PutXmlConfigFiles(host, packDir, usingWsRelay)))
                    return success;

                // Template info is updated only after the files were uploaded and committed.
                DAOThinClientOperation.UpdateMessage(opId, $"Sending configuration to '{tc.Name}' ...");

                // Commit config
                success &= _CommitXmlConfig(host, clearConns);

                // A failed commit returns before template info is recorded and before packDir is
                // removed. clearConns, from the aggregated values, was passed to the commit.
                if (!success)
                {
                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to commit XML Config registry.");
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, $"Failed to commit XML Config registry for '{tc.Name}'.");
                    return success;
                }

                // Retrieve and update client templates/config info
                _UpdateClientTemplatesInfo(tc, host, uidMap, shouldFactory);

                // packDir is deleted only on this success path; failed paths leave it on disk.
                TryDeleteDirectory(packDir);
                //--------------------------//
                //   Succeeded Upload
                //--------------------------//
            }
            finally
            {
                if (locked)
                    MgrThinClient.Instance.UnlockId(tc.Id, nameof(ProcessXmlAutoConfig));
                if (opId > 0)
                {
                    // Once an operation row exists, a client that had a soft reset is shut down
                    // with true and any other client is refreshed. The final status then follows
                    // success, even after an early return.
                    if (shouldReboot)
                    {
                        DAOThinClientOperation.UpdateMessage(opId, $"Rebooting '{tc.Name}' ...");
                        _Shutdown(host, true);
                    }
                    else
                    {
                        MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                    }
                    if (success)
                    {
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.SUCCEEDED, $"Successfully applied auto-configuration to '{tc.Name}'.");
                    }
                    else
                    {
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, $"Failed to apply auto-configuration to '{tc.Name}'.");
                    }
                }
            }
            return success;
        }

        public static bool DeleteXmlConfig(ThinClient tc)
        {
            // A null client passes a null id to the string overload.
            return DeleteXmlConfig(tc?.Id);
        }

        public static bool DeleteXmlConfig(string id)
        {
            // Only an id with a config object is deleted. The order is the config directory, then
            // the registry values by config object id, then the object itself. HasConfig is
            // cleared only if the object delete succeeds; an unknown id returns false.
            int cfId = DAOXmlConfigObject.FindConfigObjectId(id);
            if (cfId > 0)
            {
                MgrGroupConfig.DeleteConfigDirectory(GetConfigPath(id, false));
                DAOXmlRegistry.DeleteValues(cfId);
                bool success = DAOXmlConfigObject.Delete(id);
                if (success)
                    DAOThinClient.UpdateHasConfig(id, false);
                return success;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the client is unregistered, offline, or has no config group or
        /// registry root, and throws IdLockedException when the id is locked. Otherwise it returns
        /// the upload result. The deferral arguments are passed on to DeferrableShutdown.
        /// </summary>
        public static bool DeferrableSetConfig(string id, int opId, bool reboot = true, bool canDefer = true, int acceptTimeout = 0, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            bool success = true;
            int key = -1;
            CMDesktopProperties frmDP = null;
            string back = string.Empty;
            string host = string.Empty;
            bool usingWsRelay = false;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false; // Client must be registered
            }

            var info = AgentConnections.GetInfo(tc.Id);
            if (info != null)
            {
                host = info.HostString;
                usingWsRelay = info.UsingWsRelay;
            }
            else
            {
                host = tc.LastIP;
            }

            // The lock check comes before the online check, so a locked client throws even when it
            // is offline.
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, host);
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, host);
                return false; // Client must be online
            }

            int cgId = DAOConfigGroup.FindThinClient(tc.Id);
            if (cgId <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, host);
                return false;
            }
            int root = MgrRegistry.OpenOrCreateRoot(cgId, false);
            if (root <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, host);
                return false;
            }

            host = OndemandPort(tc, host, "lhttp");
            try
            {
                // When the configured computer name is non-empty and differs from the client's
                // name, ignoring case, the client is renamed before export.
                string cfName = GetCfgComputerName(tc);
                if (!cfName.IsEmpty() && !cfName.EqualsIgnoreCase(tc.Name))
                {
                    SetComputerName(tc, cfName);
                }
                MgrThinClient.Instance.LockId(tc.Id, "SetConfig");
                string tempDir = GetConfigPath(tc.Id, true); // Local working directory.
                // frmDP is built only for major versions 9 and 12. For other versions it stays
                // null and is passed to ExportSessions as null.
                if (tc.Version.Major == 9 || tc.Version.Major == 12)
                {
                    frmDP = new CMDesktopProperties(cgId);
                    ServerLog.LogDebug("Wallpaper : {0}", frmDP.WallPaper);
                }

                // Each subkey of the group's registry root is written to tempDir as its own file,
                // named after the key.
                foreach (string keyName in MgrRegistry.EnumerateSubKeys(root))
                {
                    if (keyName.EqualsIgnoreCase("sessions.conf")) // EXPORT SESSIONS
                    {
                        // For major versions 10, 11 and 16, sessions.conf goes into the
                        // TMP_CONFIG_FILES_DIR subfolder, which is created if it does not exist.
                        if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16)) // New TP
                        {
                            DirectoryInfo di = new DirectoryInfo(tempDir.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!di.Exists)
                            {
                                di.Create();
                            }
                            CMRegIni.ExportSessions(cgId, frmDP, di.FullName.AppendPath(keyName));
                        }
                        else
                        {
                            CMRegIni.ExportSessions(cgId, frmDP, tempDir.AppendPath(keyName));
                        }
                    }
                    else if (keyName.EqualsIgnoreCase(REGISTRY_INI))
                    {   // Export Global Keys
                        CMRegIni.ExportIni(cgId, keyName, tempDir.AppendPath(keyName), true);
                    }
                    else if (!keyName.EqualsIgnoreCase(CONFIG_MANIFEST) && !EXCLUDE_KEYS.Contains(keyName, StringComparer.OrdinalIgnoreCase)) // EXPORT KEYS EXCEPT THIS BACKUP STUFF
                    {
                        // Other keys are exported unless they are the config manifest or in
                        // EXCLUDE_KEYS, compared ignoring case. Only REGISTRY_INI gets the extra
                        // true argument.
                        CMRegIni.ExportIni(cgId, keyName, tempDir.AppendPath(keyName));
                    }
                }

                // Versions 9 and 12 also export the manifest and a wallpaper. They upload
                // frmDP.WallPaper when ShouldUpload is true; otherwise they use the file name of
                // the WALLPAPER value under the sessions.conf key, if that key exists and the name
                // is non-empty. Other versions call UpdateWizardDone instead.
                if (tc.Version.Major == 9 || tc.Version.Major == 12)
                {
                    ExportConfigManifest(cgId, tempDir);
                    if (frmDP.ShouldUpload())
                    {
                        SetWallpaper(host, tempDir, frmDP.WallPaper);
                    }
                    else if ((key = MgrRegistry.OpenOrCreateKey(root, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM", false)) > 0)
                    {
                        back = Path.GetFileName(MgrRegistry.GetValue(key, "WALLPAPER").String);
                        if (!back.IsEmpty())
                        {
                            SetWallpaper(host, tempDir, back);
                        }
                    }
                }
                else
                {
                    UpdateWizardDone(tempDir);
                }

                // Files are packed before the upload function is chosen by major version: 10, 11
                // and 16 use _PutConfigFiles_v10, and every other version uses _PutConfigFiles.
                PackConfigFiles(tempDir);

                // Call appropriate upload function.
                if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16))
                    success = _PutConfigFiles_v10(host, tempDir, usingWsRelay);
                else
                    success = _PutConfigFiles(host, tempDir, usingWsRelay);

                // The id is released before the freeze and shutdown steps. The finally block
                // unlocks again on every path, including when an exception is thrown.
                MgrThinClient.Instance.UnlockId(tc.Id, "SetConfig");

                // Trigger softShutdown if succeeded
                if (success)
                {
                    // After a successful upload the client is frozen. With reboot, a deferrable
                    // shutdown runs when canDefer is true or idlePeriod is positive, otherwise an
                    // immediate SystemShutdown. Example: canDefer false with idlePeriod 300 still
                    // defers.
                    _Freeze(host);
                    if (reboot)
                    {
                        if (canDefer || idlePeriod > 0)
                            DeferrableShutdown(tc.Id, opId, true, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);
                        else
                            SystemShutdown(tc.Id, true);
                    }
                    // The packed archive is removed only after a successful upload; on failure it
                    // stays in tempDir.
                    string packedPath = tempDir.AppendPath("files.tar.gz");
                    if (File.Exists(packedPath))
                    {
                        File.Delete(packedPath);
                    }
                }
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, "SetConfig");
            }
            return success;
        }
    }
}
