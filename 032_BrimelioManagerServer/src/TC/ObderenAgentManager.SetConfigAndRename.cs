/*
 * Pushes a client's stored configuration group to an online agent and then optionally restarts it.
 * Each of the four configuration methods follows the same path. It validates the client, resolves
 * the host, optionally renames it and locks its ID. It then exports the registry subkeys of the
 * group into files under the client's config folder, adds the wallpaper or the wizard-done marker,
 * and packs and uploads the files. Finally it unlocks the ID, freezes the agent and reboots it
 * either at once or through a deferral. The variants differ only in how the name is chosen and how
 * the reboot is decided. SystemShutdown is the immediate reboot they call, and it refuses a locked
 * ID, so the configuration methods must release their lock before calling it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Json;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Server;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;
namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Class that handles OBDEREN Agent
    /// </summary>
    partial class ObderenAgentManager
    {
        #region Instance Methods
        
        /// <summary>
        /// Set the OBDEREN configuration with reboot option and deferral option.
        /// </summary>
        /// <param name="id">agent ID</param>
        /// <param name="groupId">Configuration Group ID</param>
        /// <param name="opId">operation DB key</param>
        /// <param name="reboot">Reboot client after update completion</param>
        public static bool DeferrableSetConfig(string id, int groupId, int opId, bool reboot = true)
        {
            // Starts as true so that it only becomes false when the upload step reports failure;
            // every earlier failure returns false directly.
            bool ret = true;
            int iKey = -1;
            string wallpaperFileName = string.Empty;
            CMDesktopProperties desktopProps = null;
            string loginHost = string.Empty;
            bool usingWsRelay = false;

            #region Validation

            // Every later step works on the resolved ThinClient and its Id, not on the raw id
            // argument.
            ThinClient client = MgrThinClient.Instance.Get(id);

            if (null == client)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // A live connection entry supplies both the host string and the relay flag. Without
            // one, the last known IP is used and usingWsRelay stays false, so uploads then go
            // direct.
            ConnectionInfo state = AgentConnections.GetInfo(client.Id);

            if (null != state)
            {
                loginHost = state.HostString;
                usingWsRelay = state.UsingWsRelay;
            }
            else
            {
                loginHost = client.LastIP;
            }

            // A locked ID throws IdLockedException instead of returning false, so callers must
            // tell "busy with another task" apart from an ordinary failure.
            if (MgrThinClient.Instance.IsLocked(client.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", client.Name, client.Id, loginHost);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = client.Id };
            }

            if (!client.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", client.Name, client.Id, loginHost);
                return false;
            }

            // A key of zero or below means the client belongs to no configuration group. Both this
            // key and the registry root derived from it must be positive before anything is
            // written.
            int key = DAOConfigGroup.FindThinClient(client.Id);

            if (key <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }

            int groupKey = MgrRegistry.OpenOrCreateRoot(key);
            
            if (groupKey <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }
            #endregion

            // All later transfers, freeze and wallpaper calls use the host value that OndemandPort
            // returns for this client, not the raw host resolved above.
            loginHost = OndemandPort(client, loginHost);

            try
            {
                #region Check for CN change

                // The computer name stored in the configuration is compared case-insensitively
                // with the client's current name. A rename is only issued when the two differ and
                // the stored name is not empty. For example, "ROOM-12" against "room-12" causes no
                // rename.
                string agentCn = GetCfgComputerName(client);

                if (!StringExtensions.IsEmpty(agentCn)
                    && !StringExtensions.EqualsIgnoreCase(agentCn, client.Name))
                {
                    SetComputerName(client, agentCn);
                }

                #endregion

                // The lock is taken only after the rename step, so the rename runs while the ID is
                // still unlocked. The same reason string is passed to each UnlockId call.
                MgrThinClient.Instance.LockId(client.Id, "SetConfig");

                #region Export Configs in Registry

                // All exported files and the packed archive are written under this per-client
                // folder. Every branch below appends file names to it.
                string root = GetConfigPath(client.Id, true);

                // Desktop properties are loaded only for major versions 9 and 12. The wallpaper
                // block below touches desktopProps only under the same version test.
                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    desktopProps = new CMDesktopProperties(key);
                    ServerLog.LogDebug("Wallpaper : {0}", desktopProps.WallPaper);
                }

                // Each subkey of the group's registry root becomes one exported file named after
                // the subkey. The name decides which exporter runs and where the file goes.
                foreach (string subKey in
                    MgrRegistry.EnumerateSubKeys(groupKey))
                {
                    if (StringExtensions.EqualsIgnoreCase(subKey, "sessions.conf"))
                    {
                        // For the 10, 11 and 16 version check, the sessions file goes into the
                        // temporary config-files subfolder instead of the root. The folder is
                        // created first, so the export does not fail on a missing directory.
                        if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                        {
                            DirectoryInfo confFolder = new DirectoryInfo(root.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!confFolder.Exists)
                                confFolder.Create();
                            CMRegIni.ExportSessions(key, desktopProps, confFolder.FullName.AppendPath(subKey));
                        }
                        else
                            CMRegIni.ExportSessions(key, desktopProps, root.AppendPath(subKey));
                    }
                    else if (StringExtensions.EqualsIgnoreCase(subKey, REGISTRY_INI))
                    {
                        // REGISTRY_INI is exported with the flag set to true, while every other
                        // plain subkey is exported with false.
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), true);
                    }
                    else if (!StringExtensions.EqualsIgnoreCase(subKey, CONFIG_MANIFEST)
                        && !EXCLUDE_KEYS.Contains(subKey, StringComparer.OrdinalIgnoreCase))
                    {
                        // The manifest key and any name in EXCLUDE_KEYS, compared ordinal and
                        // case-insensitively, are skipped here. The manifest is written separately
                        // below, only for versions 9 and 12.
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), false);
                    }
                }

                #endregion

                #region Copy Wallpaper

                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    // Versions 9 and 12 receive a config manifest and a wallpaper. All other
                    // versions get UpdateWizardDone in the else branch instead.
                    ExportConfigManifest(key, root);

                    // The wallpaper from the desktop properties takes priority when it should be
                    // uploaded. Otherwise the WALLPAPER value under the sessions.conf WM registry
                    // path is used as a fallback.
                    if (desktopProps.ShouldUpload())
                    {
                        SetWallpaper(loginHost, root, desktopProps.WallPaper);
                    }
                    else if (0 < (iKey = MgrRegistry.OpenOrCreateKey(groupKey, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM")))
                    {
                        // Only the file-name part of the stored value is kept. For example, a
                        // value of C:\img\bg.jpg yields bg.jpg. An empty result skips the
                        // wallpaper copy.
                        wallpaperFileName = Path.GetFileName(MgrRegistry.GetValue(iKey, "WALLPAPER").String);
                        if (!StringExtensions.IsEmpty(wallpaperFileName))
                        {
                            SetWallpaper(loginHost, root, wallpaperFileName);
                        }
                    }
                }
                else
                {
                    UpdateWizardDone(root);
                }
                #endregion

                // The packing must follow all exports and the wallpaper step, because the upload
                // below sends what is in root at this point.
                PackConfigFiles(root);

                // The same 10, 11 and 16 version check that placed sessions.conf in the subfolder
                // also selects the matching upload routine. The two choices must stay in step.
                if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                {
                    ret = _PutConfigFiles_v10(loginHost, root, usingWsRelay);
                }
                else
                    ret = _PutConfigFiles(loginHost, root, usingWsRelay);

                // The ID is released before the freeze and reboot because SystemShutdown throws
                // IdLockedException for a locked ID. The finally block releases it again on every
                // exit path, including exceptions.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfig");

                #region Freeze and Reboot the Client

                if (ret)
                {
                    // The freeze, the reboot and the archive cleanup run only after a successful
                    // upload. After a failed upload the method returns false and leaves
                    // files.tar.gz in root.
                    _Freeze(loginHost);

                    if (reboot)
                    {
                        // A deferral is only considered when a positive group id is given and its
                        // stored options exist and ask for deferral. For example, groupId 0, or
                        // options with ShouldUseDeferral false, lead to an immediate
                        // SystemShutdown.
                        if (groupId > 0)
                        {
                            DeferralOptions defOpts = (DAODeferralOptions.Get(groupId));

                            if (null != defOpts && defOpts.ShouldUseDeferral)
                            {
                                DeferrableShutdown(client.Id, opId, true, defOpts);
                            }
                            else
                            {
                                SystemShutdown(client.Id, true);
                            }
                        }
                        else
                        {
                            SystemShutdown(client.Id, true);
                        }
                    }

                    // The packed archive is removed after the freeze and any reboot request, so it
                    // does not persist in the client's config folder once delivered.
                    string files_tar_gz_archive = root.AppendPath("files.tar.gz");
                    if (File.Exists(files_tar_gz_archive))
                        File.Delete(files_tar_gz_archive);
                }

                #endregion
            }
            finally
            {
                // Releasing here covers exceptions thrown by any export, pack or upload call, so a
                // failure cannot leave the client locked.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfig");
            }
            return ret;
        }

        /// <summary>
        /// Set the OBDEREN configuration and computer name with reboot option.
        /// </summary>
        /// <param name="id">agent ID</param>
        /// <param name="newName">Computer Name</param>
        /// <param name="reboot">Reboot client after update completion</param>
        public static bool SetConfigAndRename(string id, string newName, bool reboot = true)
        {
            // Mirrors DeferrableSetConfig, except that the name comes from the caller and a reboot
            // is always immediate when requested.
            bool ret = true;
            int iKey = -1;
            CMDesktopProperties desktopProps = null;
            string wallpaperFileName = string.Empty;
            string loginHost = string.Empty;
            bool usingWsRelay = false;

            #region Validation

            ThinClient client = MgrThinClient.Instance.Get(id);

            if (null == client)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // As in the other variants, a missing connection entry falls back to LastIP with the
            // relay flag off.
            ConnectionInfo state = AgentConnections.GetInfo(client.Id);

            if (null != state)
            {
                loginHost = state.HostString;
                usingWsRelay = state.UsingWsRelay;
            }
            else
            {
                loginHost = client.LastIP;
            }

            // This check runs before the client is known to be alive, so a locked offline client
            // throws rather than returning false.
            if (MgrThinClient.Instance.IsLocked(client.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", client.Name, client.Id, loginHost);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = client.Id };
            }

            if (!client.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", client.Name, client.Id, loginHost);
                return false;
            }

            int key = DAOConfigGroup.FindThinClient(client.Id);

            if (key <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }

            int groupKey = MgrRegistry.OpenOrCreateRoot(key);

            if (groupKey <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }
            #endregion

            loginHost = OndemandPort(client, loginHost);

            try
            {
                #region Rename DT

                // An empty newName skips the rename and keeps the current name. A non-empty name
                // that SetComputerName rejects aborts the whole call with false, before the lock
                // is taken and before anything is exported.
                if (!StringExtensions.IsEmpty(newName) &&
                    !SetComputerName(client, newName))
                {
                    return false;
                }

                #endregion

                // The lock reason differs from DeferrableSetConfig's "SetConfig", and the matching
                // unlock calls below must pass the same string.
                MgrThinClient.Instance.LockId(client.Id, "SetConfigAndRename");

                #region Export Configs in Registry

                string root = GetConfigPath(client.Id, true);

                // desktopProps stays null for versions other than 9 and 12, and the sessions
                // export is then given null.
                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    desktopProps = new CMDesktopProperties(key);
                    ServerLog.LogDebug("Wallpaper : {0}", desktopProps.WallPaper);
                }

                foreach (string subKey in
                    MgrRegistry.EnumerateSubKeys(groupKey))
                {
                    if (StringExtensions.EqualsIgnoreCase(subKey, "sessions.conf"))
                    {
                        // The 10, 11 and 16 version check places the sessions file in the
                        // temporary subfolder. The upload below uses the v10 routine for the same
                        // versions.
                        if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                        {
                            DirectoryInfo confFolder = new DirectoryInfo(root.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!confFolder.Exists)
                                confFolder.Create();
                            CMRegIni.ExportSessions(key, desktopProps, confFolder.FullName.AppendPath(subKey));
                        }
                        else
                            CMRegIni.ExportSessions(key, desktopProps, root.AppendPath(subKey));
                    }
                    else if (StringExtensions.EqualsIgnoreCase(subKey, REGISTRY_INI))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), true);
                    }
                    else if (!StringExtensions.EqualsIgnoreCase(subKey, CONFIG_MANIFEST)
                        && !EXCLUDE_KEYS.Contains(subKey, StringComparer.OrdinalIgnoreCase))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), false);
                    }
                }

                #endregion

                #region Copy Wallpaper

                // The manifest is written here rather than in the export loop, which skips
                // CONFIG_MANIFEST.
                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    ExportConfigManifest(key, root);

                    if (desktopProps.ShouldUpload())
                    {
                        SetWallpaper(loginHost, root, desktopProps.WallPaper);
                    }
                    else if (0 < (iKey = MgrRegistry.OpenOrCreateKey(groupKey, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM")))
                    {
                        wallpaperFileName = Path.GetFileName(MgrRegistry.GetValue(iKey, "WALLPAPER").String);
                        if (!StringExtensions.IsEmpty(wallpaperFileName))
                        {
                            SetWallpaper(loginHost, root, wallpaperFileName);
                        }
                    }
                }
                else
                {
                    UpdateWizardDone(root);
                }
                #endregion

                // Everything written to root so far, including the wallpaper, is packed here
                // before the upload.
                PackConfigFiles(root);

                if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                {
                    ret = _PutConfigFiles_v10(loginHost, root, usingWsRelay);
                }
                else
                    ret = _PutConfigFiles(loginHost, root, usingWsRelay);

                // Unlocking here lets SystemShutdown below pass its own lock check.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");

                #region Freeze and Reboot the Client

                if (ret)
                {
                    _Freeze(loginHost);

                    if (reboot)
                    {
                        // This variant has no deferral path: a requested reboot always goes
                        // through SystemShutdown at once.
                        SystemShutdown(client.Id, true);
                    }

                    // The archive is deleted only on the success path. A failed upload leaves it
                    // in root until the next run.
                    string files_tar_gz_archive = root.AppendPath("files.tar.gz");
                    if (File.Exists(files_tar_gz_archive))
                        File.Delete(files_tar_gz_archive);
                }

                #endregion
            }
            finally
            {
                // Also runs on the early return after a rejected rename, when the lock has not yet
                // been taken.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");
            }
            return ret;
        }

        /// <summary>
        /// Set the OBDEREN configuration and computer name with reboot option and deferral option.
        /// </summary>
        /// <param name="id">agent ID</param>
        /// <param name="newName">Computer Name</param>
        /// <param name="opId">operation DB key</param>
        /// <param name="reboot">Reboot client after update completion</param>
        /// <param name="canDefer">True if can defered</param>
        public static bool DeferrableSetConfigAndRename(string id, string newName, int opId, bool reboot = true,
                                                            bool canDefer = true, int acceptTimeout = 0, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            // Same flow as SetConfigAndRename. The only difference is the reboot decision, which
            // uses the caller-supplied deferral parameters instead of stored group options.
            bool ret = true;
            int iKey = -1;
            CMDesktopProperties desktopProps = null;
            string wallpaperFileName = string.Empty;
            string loginHost = string.Empty;
            bool usingWsRelay = false;

            #region Validation

            ThinClient client = MgrThinClient.Instance.Get(id);

            if (null == client)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // The host and relay flag chosen here are passed to every upload and wallpaper call
            // below, after OndemandPort has adjusted the host.
            ConnectionInfo state = AgentConnections.GetInfo(client.Id);

            if (null != state)
            {
                loginHost = state.HostString;
                usingWsRelay = state.UsingWsRelay;
            }
            else
            {
                loginHost = client.LastIP;
            }

            // Callers of this overload must also handle IdLockedException, because the lock test
            // throws instead of returning false.
            if (MgrThinClient.Instance.IsLocked(client.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", client.Name, client.Id, loginHost);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = client.Id };
            }

            if (!client.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", client.Name, client.Id, loginHost);
                return false;
            }

            // The configuration key found here feeds the desktop properties, the ini exports and
            // the manifest. groupKey is used only to enumerate subkeys and find the wallpaper key.
            int key = DAOConfigGroup.FindThinClient(client.Id);

            if (key <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }

            int groupKey = MgrRegistry.OpenOrCreateRoot(key);

            if (groupKey <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }
            #endregion

            loginHost = OndemandPort(client, loginHost);

            try
            {
                #region Rename DT

                // A failed rename returns false before any file is exported or uploaded, so the
                // configuration is not pushed under the old name.
                if (!StringExtensions.IsEmpty(newName) &&
                    !SetComputerName(client, newName))
                {
                    return false;
                }
                #endregion

                MgrThinClient.Instance.LockId(client.Id, "SetConfigAndRename");

                #region Export Configs in Registry

                string root = GetConfigPath(client.Id, true);

                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    desktopProps = new CMDesktopProperties(key);
                    ServerLog.LogDebug("Wallpaper : {0}", desktopProps.WallPaper);
                }

                // The export rules match the other variants: sessions.conf is placed by version,
                // REGISTRY_INI is exported with true, and the manifest and excluded keys are
                // skipped.
                foreach (string subKey in
                    MgrRegistry.EnumerateSubKeys(groupKey))
                {
                    if (StringExtensions.EqualsIgnoreCase(subKey, "sessions.conf"))
                    {
                        if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                        {
                            DirectoryInfo confFolder = new DirectoryInfo(root.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!confFolder.Exists)
                                confFolder.Create();
                            CMRegIni.ExportSessions(key, desktopProps, confFolder.FullName.AppendPath(subKey));
                        }
                        else
                            CMRegIni.ExportSessions(key, desktopProps, root.AppendPath(subKey));
                    }
                    else if (StringExtensions.EqualsIgnoreCase(subKey, REGISTRY_INI))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), true);
                    }
                    else if (!StringExtensions.EqualsIgnoreCase(subKey, CONFIG_MANIFEST)
                        && !EXCLUDE_KEYS.Contains(subKey, StringComparer.OrdinalIgnoreCase))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), false);
                    }
                }

                #endregion

                #region Copy Wallpaper

                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    ExportConfigManifest(key, root);

                    // ShouldUpload decides between the properties' wallpaper and the registry
                    // fallback. Exactly one of the two paths can call SetWallpaper.
                    if (desktopProps.ShouldUpload())
                    {
                        SetWallpaper(loginHost, root, desktopProps.WallPaper);
                    }
                    else if (0 < (iKey = MgrRegistry.OpenOrCreateKey(groupKey, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM")))
                    {
                        wallpaperFileName = Path.GetFileName(MgrRegistry.GetValue(iKey, "WALLPAPER").String);
                        if (!StringExtensions.IsEmpty(wallpaperFileName))
                        {
                            SetWallpaper(loginHost, root, wallpaperFileName);
                        }
                    }
                }
                else
                {
                    UpdateWizardDone(root);
                }
                #endregion

                PackConfigFiles(root);

                // The upload result alone decides whether the freeze and reboot happen. The export
                // calls above return nothing that is checked here.
                if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                {
                    ret = _PutConfigFiles_v10(loginHost, root, usingWsRelay);
                }
                else
                    ret = _PutConfigFiles(loginHost, root, usingWsRelay);

                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");

                #region Freeze and Reboot the Client

                if (ret)
                {
                    _Freeze(loginHost);

                    if (reboot)
                    {
                        // A deferred shutdown is used when deferral is allowed or when an idle
                        // period is set. For example, canDefer false with idlePeriod 30 still
                        // defers. Only canDefer false with an idle period of 0 or below reboots at
                        // once.
                        if (canDefer || idlePeriod > 0)
                        {
                            // acceptTimeout, idlePeriod and maxDeferralTime are passed through
                            // unchanged. Their defaults of 0 are forwarded as they are.
                            DeferrableShutdown(client.Id, opId, true, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);
                        }
                        else
                        {
                            SystemShutdown(client.Id, true);
                        }
                    }

                    string files_tar_gz_archive = root.AppendPath("files.tar.gz");
                    if (File.Exists(files_tar_gz_archive))
                        File.Delete(files_tar_gz_archive);
                }

                #endregion
            }
            finally
            {
                // Unlock on every exit, matching the "SetConfigAndRename" reason string used for
                // the lock.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");
            }
            return ret;
        }

        /// <summary>
        /// Set the OBDEREN configuration and computer name with reboot option and deferral option.
        /// </summary>
        /// <param name="id">agent ID</param>
        /// <param name="newName">Computer Name</param>
        /// <param name="groupId">Configuration Group ID</param>
        /// <param name="opId">operation DB key</param>
        /// <param name="reboot">Reboot client after update completion</param>
        public static bool DeferrableSetConfigAndRename(string id, string newName, int groupId, int opId, bool reboot = true)
        {
            // Same flow as the other rename variants. The deferral choice is read from the stored
            // options of groupId, as in DeferrableSetConfig.
            bool ret = true;
            int iKey = -1;
            CMDesktopProperties desktopProps = null;
            string wallpaperFileName = string.Empty;
            string loginHost = string.Empty;
            bool usingWsRelay = false;

            #region Validation

            ThinClient client = MgrThinClient.Instance.Get(id);

            if (null == client)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // A connection entry supplies the relay flag. Without one, the upload goes direct to
            // LastIP.
            ConnectionInfo state = AgentConnections.GetInfo(client.Id);

            if (null != state)
            {
                loginHost = state.HostString;
                usingWsRelay = state.UsingWsRelay;
            }
            else
            {
                loginHost = client.LastIP;
            }

            if (MgrThinClient.Instance.IsLocked(client.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", client.Name, client.Id, loginHost);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = client.Id };
            }

            if (!client.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", client.Name, client.Id, loginHost);
                return false;
            }

            int key = DAOConfigGroup.FindThinClient(client.Id);

            if (key <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }

            int groupKey = MgrRegistry.OpenOrCreateRoot(key);

            if (groupKey <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", client.Name, client.Id, loginHost);
                return false;
            }
            #endregion

            // The adjusted host from OndemandPort replaces loginHost for the freeze, wallpaper and
            // upload calls below.
            loginHost = OndemandPort(client, loginHost);

            try
            {
                #region Rename DT

                // A non-empty newName must be accepted by SetComputerName, otherwise the method
                // returns false without taking the lock.
                if (!StringExtensions.IsEmpty(newName) &&
                    !SetComputerName(client, newName))
                {
                    return false;
                }
                #endregion

                MgrThinClient.Instance.LockId(client.Id, "SetConfigAndRename");

                #region Export Configs in Registry

                // The config folder for this client is the common base for the exported ini files,
                // the sessions file, the manifest and the archive.
                string root = GetConfigPath(client.Id, true);

                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    desktopProps = new CMDesktopProperties(key);
                    ServerLog.LogDebug("Wallpaper : {0}", desktopProps.WallPaper);
                }

                foreach (string subKey in
                    MgrRegistry.EnumerateSubKeys(groupKey))
                {
                    if (StringExtensions.EqualsIgnoreCase(subKey, "sessions.conf"))
                    {
                        if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                        {
                            DirectoryInfo confFolder = new DirectoryInfo(root.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!confFolder.Exists)
                                confFolder.Create();
                            CMRegIni.ExportSessions(key, desktopProps, confFolder.FullName.AppendPath(subKey));
                        }
                        else
                            CMRegIni.ExportSessions(key, desktopProps, root.AppendPath(subKey));
                    }
                    else if (StringExtensions.EqualsIgnoreCase(subKey, REGISTRY_INI))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), true);
                    }
                    else if (!StringExtensions.EqualsIgnoreCase(subKey, CONFIG_MANIFEST)
                        && !EXCLUDE_KEYS.Contains(subKey, StringComparer.OrdinalIgnoreCase))
                    {
                        CMRegIni.ExportIni(key, subKey, root.AppendPath(subKey), false);
                    }
                }

                #endregion

                #region Copy Wallpaper

                if (client.Version.Major == 9 || client.Version.Major == 12)
                {
                    ExportConfigManifest(key, root);

                    if (desktopProps.ShouldUpload())
                    {
                        SetWallpaper(loginHost, root, desktopProps.WallPaper);
                    }
                    else if (0 < (iKey = MgrRegistry.OpenOrCreateKey(groupKey, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM")))
                    {
                        wallpaperFileName = Path.GetFileName(MgrRegistry.GetValue(iKey, "WALLPAPER").String);
                        if (!StringExtensions.IsEmpty(wallpaperFileName))
                        {
                            SetWallpaper(loginHost, root, wallpaperFileName);
                        }
                    }
                }
                else
                {
                    UpdateWizardDone(root);
                }
                #endregion

                // Packing runs once, after every file has been written under root, and its output
                // is what the upload sends.
                PackConfigFiles(root);
                if (TcVersionHelper.IsMajor(client.Version, 10, 11, 16))
                {
                    ret = _PutConfigFiles_v10(loginHost, root, usingWsRelay);
                }
                else
                    ret = _PutConfigFiles(loginHost, root, usingWsRelay);

                // This explicit unlock must come before the shutdown calls below, because
                // SystemShutdown throws for a locked ID.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");

                #region Freeze and Reboot the Client

                if (ret)
                {
                    _Freeze(loginHost);

                    if (reboot)
                    {
                        // Deferral depends on stored options for a positive groupId. A missing
                        // options record or a disabled flag falls back to an immediate reboot,
                        // just as a groupId of 0 or below does.
                        if (groupId > 0)
                        {
                            DeferralOptions defOpts = (DAODeferralOptions.Get(groupId));

                            if (null != defOpts && defOpts.ShouldUseDeferral)
                            {
                                DeferrableShutdown(client.Id, opId, true, defOpts);
                            }
                            else
                            {
                                SystemShutdown(client.Id, true);
                            }
                        }
                        else
                        {
                            SystemShutdown(client.Id, true);
                        }
                    }

                    // The archive is cleaned up only after the freeze and reboot request on the
                    // success path.
                    string files_tar_gz_archive = root.AppendPath("files.tar.gz");
                    if (File.Exists(files_tar_gz_archive))
                        File.Delete(files_tar_gz_archive);
                }

                #endregion
            }
            finally
            {
                // The second unlock after the explicit one above also covers exceptions and early
                // returns.
                MgrThinClient.Instance.UnlockId(client.Id, "SetConfigAndRename");
            }
            return ret;
        }

        /// <summary>
        /// Force Shutdown the OBDEREN Agent
        /// </summary>
        /// <param name="id">Agent intenal Id</param>
        /// <param name="reboot">Reboot the client</param>
        public static bool SystemShutdown(string id, bool reboot)
        {
            // Unlike the configuration methods, this one resolves the host through GetIpString and
            // never reads the relay flag.
            string host = string.Empty;

            ThinClient client = MgrThinClient.Instance.Get(id);

            if (null == client)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // A null, empty or whitespace address from the live connections falls back to the
            // client's last known IP.
            if (string.IsNullOrWhiteSpace(host = AgentConnections.GetIpString(client.Id)))
            {
                host = client.LastIP;
            }
            // A locked ID throws here, which is why the configuration methods unlock before
            // calling in.
            if (MgrThinClient.Instance.IsLocked(client.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", client.Name, client.Id, host);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = client.Id };
            }

            if (!client.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", client.Name, client.Id, host);
                return false;
            }

            // The same OndemandPort adjustment as in the configuration methods is applied before
            // the shutdown request is sent.
            host = OndemandPort(client, host);

            // On success the agent's connection entry is removed, because the client is going
            // down. On failure the entry is kept and false is returned.
            bool success = _Shutdown(host, reboot);
            if (success)
                AgentConnections.Remove(client.Id,true);
            return success;
        }
        
        #endregion
    }
}
