/*
 * Pushes BlueZone iSeries display and printer session settings from the manager's configuration
 * group registry to a remote client. For each push it checks the client's install folder and user
 * logon, and exports the group's BlueZone keys into a REGEDIT4 file. It then turns off BlueZone
 * profile mode, copies the file into the user's temp folder and imports it silently with regedit.
 * Last, it sends or deletes desktop shortcut files. HasBzADisplayClient stores the install folder
 * in sInstalledPath, and GenerateShortcuts later reads it as the shortcut target folder, so the
 * display check must run first. Startup and logon events run the push on a new thread, and
 * registration creates per-client plugin keys.
 */
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.XtcServer;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;

namespace Brimelio.Manager.Plugins.BlueZonePlugin.Server
{
    public class BlueZoneCfgServer : IXtcSrvPlugin
    {
        const string Name = "BlueZoneCfgServer";
        RemotingClient rem;
        /// <summary>
        /// Connects on first access and replaces a connection whose channel has faulted, stopping
        /// the old one first. Callers still call Start themselves when Running is false.
        /// </summary>
        RemotingClient Remoting {
            get
            {
                if(rem == null) rem = RemotingClient.ConnectToLocalServer();
                else if (rem.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    rem.Stop();
                    rem = RemotingClient.ConnectToLocalServer();
                }
                return rem;
            }
        }

        #region private functions

        /// <summary>
        /// Install folder found by the last successful HasBzADisplayClient call. GenerateShortcuts
        /// uses it as the shortcut target folder, icon source and working directory, and it stays
        /// empty until a display client has been found.
        /// </summary>
        private string sInstalledPath = string.Empty;

        /// <summary>
        /// Returns true when the client's registry names a BlueZone install folder that contains
        /// the iSeries display executable. A null agent, a missing value, a missing file or any
        /// exception gives false, and exceptions are logged as warnings.
        /// </summary>
        private bool HasBzADisplayClient(XtcRemoting agent)
        {
            if (agent != null)
            {
                string logTitle = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    RemoteRegistryValue valInstPath = agent.ReadRegValue(Resources.BlueZoneInstallationKey, Resources.InstallationDirectoryValue, false);
                    if (valInstPath != null)
                    {
                        if (agent.PathExists(Path.Combine(valInstPath.StringValue, Resources.iSeriesDisplayExe)))
                        {
                            // Side effect that later shortcut generation depends on.
                            this.sInstalledPath = valInstPath.StringValue;
                            ServerLog.LogDebug(Level.Debug, "{0} Located BlueZone display session executable.", logTitle);
                            return true;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Level.Warning, Ex, true, logTitle);
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as HasBzADisplayClient but for the printer executable, and it does not record
        /// the install folder.
        /// </summary>
        private bool HasBzAPrinterClient(XtcRemoting agent)
        {
            if (agent != null)
            {
                string logTitle = string.Format("({0}, {1}) ", agent.Name, agent.Address);
                try
                {
                    RemoteRegistryValue valInstPath = agent.ReadRegValue(Resources.BlueZoneInstallationKey, Resources.InstallationDirectoryValue, false);
                    if (valInstPath != null)
                    {
                        if (agent.PathExists(Path.Combine(valInstPath.StringValue, Resources.iSeriesPrinterExe)))
                        {
                            ServerLog.LogDebug(Level.Debug, "{0} Located BlueZone printer session executable.", logTitle);
                            return true;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Level.Warning, Ex, true, logTitle);
                }
            }
            return false;
        }

        /// <summary>
        /// Turns off profile mode so the registry import is the configuration that is used. Returns
        /// true when the value is already off, or when it was set and the write succeeded.
        /// </summary>
        private bool SetRegistryConfigMode(XtcRemoting agent)
        {
            if (agent != null)
            {
                string logTitle = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    // A missing value counts as failure, which makes PushConfig stop before
                    // sending anything.
                    RemoteRegistryValue valProfMode = agent.ReadRegValue(Resources.BlueZoneInstallationKey, Resources.ProfileModeValue, false);
                    if (valProfMode == null)
                    {
                        ServerLog.LogWarning("{0} Failed to locate BlueZone Profile Mode registry value.", logTitle);
                        return false;
                    }
                    else
                    {
                        // ToBoolean reads only the first byte of the stored data, so any non-zero
                        // first byte means profile mode is on.
                        if (BitConverter.ToBoolean(valProfMode.Data, 0))
                        {
                            // GetBytes(false) yields a single zero byte, so the value is written
                            // back as one byte.
                            valProfMode.Data = BitConverter.GetBytes(false);

                            // A false result from the write falls through to the failure log below
                            // and returns false.
                            if (agent.WriteRegValue(valProfMode))
                            {
                                ServerLog.LogDebug(Level.Debug, "{0} Successfully updated BlueZone Profile Mode registry value.", logTitle);
                                return true;
                            }
                        }
                        else
                            return true;
                    }
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Level.Warning, Ex, true, logTitle);
                }
                ServerLog.LogDebug(Level.Debug, "{0} Failed to update BlueZone Profile Mode registry value.", logTitle);
            }
            return false;
        }

        /// <summary>
        /// Lists the subkey names under the user's BlueZone config key that contain the display or
        /// printer key base, which are the sessions the client already has. Any failure gives an
        /// empty list, and GenerateCfgFile then exports every session key itself rather than only
        /// its subkeys.
        /// </summary>
        private List<string> EnumExistingSessions(XtcRemoting agent)
        {
            if (agent != null)
            {
                string logTitle = string.Format("({0}, {1}) ", agent.Name, agent.Address);
                try
                {
                    using (RemoteRegistryKey key = agent.OpenRegKey(Resources.BlueZoneUserConfigKey, false, false))
                    {
                        if (key != null)
                        {
                            return
                                (from k in agent.EnumRegSubKeys(key)
                                    where k.Name.Contains(Resources.iSeriesDisplayKeyBase) || k.Name.Contains(Resources.iSeriesPrinterKeyBase)
                                 select k.Name).ToList();
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Level.Warning, Ex, true, logTitle);
                }
                ServerLog.LogDebug(Level.Debug, "{0} Failed to enumerate BlueZone sessions.", logTitle);
            }
            return new List<string>();
        }

        /// <summary>
        /// Writes the group's BlueZone registry map into a new temporary REGEDIT4 file and returns
        /// its path through tmpCfgFileName; the caller must delete the file. It returns false with
        /// an empty name for a non-positive group id or an empty map. If an exception occurs after
        /// the file is created, it returns false while the name still points to that file.
        /// </summary>
        public bool GenerateCfgFile(int grpid, List<string> existingSessions, out string tmpCfgFileName)
        {
            Dictionary<int, string> bzCfgKeyMap = null;
            StreamWriter cfgFileWriter;
            int subkey = -1;
            int iSubkey = -1;

            tmpCfgFileName = string.Empty;

            if (grpid <= 0) return false;

            try
            {
                // Map keys are manager registry key handles, and values are key paths relative to
                // the BlueZone key.
                bzCfgKeyMap = Remoting.ClientCfg_GetGroupRegMap(grpid, Resources.BlueZoneKey);

                if (bzCfgKeyMap.Count < 1)
                    return false;

                // GetTempFileName creates an empty file, so AppendText writes from its start.
                tmpCfgFileName = System.IO.Path.GetTempFileName();

                FileInfo fi = new FileInfo(tmpCfgFileName);
                fi.Attributes = FileAttributes.Temporary;

                cfgFileWriter = File.AppendText(tmpCfgFileName);

                cfgFileWriter.WriteLine("REGEDIT4");
                cfgFileWriter.WriteLine();

                foreach (var kvp in bzCfgKeyMap)
                {
                    // Only direct child keys are handled, and entries whose path contains a
                    // backslash are skipped.
                    if (kvp.Value.Contains("\\"))
                        continue;

                    // For a session the client already has, only its Session and Connection
                    // subkeys are exported, so a regedit import leaves other values already under
                    // that session key in place. For a new session the key itself is exported; for
                    // example, value X with handle 7 is exported as BlueZoneUserConfigKey\X from
                    // handle 7.
                    if (existingSessions.Contains(kvp.Value))
                    {
                        // A handle of -1 skips that subkey's export without failing the file.
                        if ((subkey = Remoting.Reg_OpenKey(kvp.Key, Resources.SessionSubkey, false)) != -1)
                            cfgFileWriter.WriteLine(Remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + @"\" + kvp.Value + @"\" + Resources.SessionSubkey, subkey));

                        if ((iSubkey = Remoting.Reg_OpenKey(kvp.Key, Resources.ConnectionSubkey, false)) != -1)
                            cfgFileWriter.WriteLine(Remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + @"\" + kvp.Value + @"\" + Resources.ConnectionSubkey, iSubkey));
                    }
                    else
                        cfgFileWriter.WriteLine(Remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + @"\" + kvp.Value, kvp.Key));
                }

                cfgFileWriter.WriteLine();

                cfgFileWriter.Flush();
                cfgFileWriter.Close();

                return true;
            }
            catch (Exception Ex)
            {
                ServerLog.LogException(Level.Warning, Ex, true);
            }

            return false;
        }

        /// <summary>
        /// Builds the desktop shortcut actions for the group. Link names from the group's
        /// removed-keys map are collected first. Each current session with a non-empty
        /// create-shortcut value becomes a Create entry, with a temporary .lnk file, or a Remove
        /// entry, and its name is dropped from the old list. Names left over become Remove entries,
        /// and any exception empties the list so nothing is changed on the client.
        /// </summary>
        private List<BzDesktopShorcut> GenerateShortcuts(int grpid)
        {
            Dictionary<int, string> subKeyList = null;
            Dictionary<int, string> removedSubKeyList = null;
            List<BzDesktopShorcut> shortcuts = new List<BzDesktopShorcut>();
            List<string> oldShorcuts = new List<string>();
            RegistryValue shortcutValue = null;
            bool bCreateShortcut = false;
            string Session = string.Empty, LinkFileName = string.Empty, LocalFile = string.Empty;

            if (grpid <= 0) return shortcuts;

            try
            {
                /* 
                 * Add old desktop shortcuts to the list for removal.
                 */

                removedSubKeyList = Remoting.ClientCfg_GetGroupRegMap(grpid, Resources.BlueZoneRemovedKey);

                if (removedSubKeyList.Count > 0)
                {
                    foreach (var kvp in removedSubKeyList)
                    {
                        if (kvp.Value.Contains("\\"))
                            continue;

                        if (kvp.Value.StartsWith(Resources.iSeriesDisplayKeyBase))
                        {
                            // Example: a key named iSeriesDisplayKeyBase followed by 3 gives
                            // session 3 and a link name formatted from "BlueZone Display S" and
                            // "3".
                            Session = kvp.Value.Replace(Resources.iSeriesDisplayKeyBase, string.Empty);
                            LinkFileName = WshShortcut.FormatFileName("BlueZone Display S", Session);
                        }
                        else if (kvp.Value.StartsWith(Resources.iSeriesPrinterKeyBase))
                        {
                            Session = kvp.Value.Replace(Resources.iSeriesPrinterKeyBase, string.Empty);
                            LinkFileName = WshShortcut.FormatFileName("BlueZone Printer P", Session);
                        }

                        oldShorcuts.Add(LinkFileName);
                    }
                }

                /* 
                 * Add new desktop shortcuts to the list.
                 */

                subKeyList = Remoting.ClientCfg_GetGroupRegMap(grpid, Resources.BlueZoneKey);

                if (subKeyList.Count > 0)
                {
                    foreach (var kvp in subKeyList)
                    {
                        if (kvp.Value.Contains("\\"))
                            continue;

                        // A session whose create-shortcut value is empty gets no entry at all, so
                        // its existing desktop shortcut is left alone.
                        shortcutValue = Remoting.Reg_GetValue(kvp.Key, Resources.CreateDesktopShortcutValue);

                        if (!StringExtensions.IsEmpty(shortcutValue.Value))
                        {
                            // Only the first byte of the binary data decides the flag.
                            bCreateShortcut = BitConverter.ToBoolean(shortcutValue.Binary, 0);

                            if (kvp.Value.StartsWith(Resources.iSeriesDisplayKeyBase))
                            {
                                Session = kvp.Value.Replace(Resources.iSeriesDisplayKeyBase, string.Empty);
                                LinkFileName = WshShortcut.FormatFileName("BlueZone Display S", Session);

                                if(bCreateShortcut)
                                    LocalFile = GenerateShortcutFile(LinkFileName, this.sInstalledPath, Resources.iSeriesDisplayExe, "/S" + Session, "BlueZone iSeries Display Session");
                            }
                            else if (kvp.Value.StartsWith(Resources.iSeriesPrinterKeyBase))
                            {
                                Session = kvp.Value.Replace(Resources.iSeriesPrinterKeyBase, string.Empty);
                                LinkFileName = WshShortcut.FormatFileName("BlueZone Printer P", Session);

                                if (bCreateShortcut)
                                    LocalFile = GenerateShortcutFile(LinkFileName, this.sInstalledPath, Resources.iSeriesPrinterExe, "/P" + Session, "BlueZone iSeries Printer Session");
                            }

                            // The current setting wins over an old removal entry with the same
                            // link name.
                            if (oldShorcuts.Contains(LinkFileName)) oldShorcuts.Remove(LinkFileName);

                            shortcuts.Add(new BzDesktopShorcut(LinkFileName, bCreateShortcut ? LocalFile : String.Empty, (bCreateShortcut ? BzDesktopShorcut.Action.Create : BzDesktopShorcut.Action.Remove)));
                        }
                    }
                }

                foreach(string oldShortcut in oldShorcuts)
                {
                    shortcuts.Add(new BzDesktopShorcut(oldShortcut, String.Empty, BzDesktopShorcut.Action.Remove));
                }
            }
            catch (Exception Ex)
            {
                // A partial list is discarded so the caller does not act on half of the group's
                // shortcuts.
                shortcuts.Clear();
                ServerLog.LogException(Level.Warning, Ex, true);
            }

            return shortcuts;
        }

        /// <summary>
        /// Creates a .lnk file in the local temp folder that points at exe inside path, using that
        /// folder as the working directory and the executable as the icon, and returns its full
        /// path. It returns an empty string if creation fails. The GUID prefix, 32 hex digits with
        /// no dashes, keeps files from parallel pushes apart.
        /// </summary>
        private string GenerateShortcutFile(string shortcutFilename, string path, string exe, string args, string description)
        {
            string target = Path.Combine(path, exe);

            try
            {
                // Names that lack the .lnk ending are passed through WshShortcut.FormatFileName
                // first.
                if (!shortcutFilename.EndsWith(".lnk"))
                    shortcutFilename = WshShortcut.FormatFileName(shortcutFilename);

                string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + shortcutFilename);

                WshShortcut myShortcut = new WshShortcut(fileName, target);
                myShortcut.Arguments = args;
                myShortcut.IconLocation = target;
                myShortcut.WorkingDirectory = path;

                myShortcut.Description = description;
                myShortcut.Create();

                return fileName;
            }
            catch (Exception Ex)
            {
                ServerLog.LogException(Ex, true);
            }

            return string.Empty;
        }

        /// <summary>
        /// Thread entry for startup and logon: waits half a second, then runs PushConfig for the
        /// host passed as the thread argument, and discards its result.
        /// </summary>
        private void PushConfigJob(object objData)
        {
            Thread.Sleep(500);
            PushConfig(objData as string);
        }

        #endregion

        #region IXtcSrvPlugin

        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Connects to the client agent, finds its thin-client configuration group and opens that
        /// group's registry root. It then creates a registration key for each BlueZone client type
        /// found there: display, printer or both. It stops with a debug log when the group id or
        /// the root handle is not positive.
        /// </summary>
        public void RegisterClient(string host)
        {
            int gid = -1, rootId = -1, subkeyId = -1;

            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (agent == null)
                {
                    ServerLog.LogWarning("({0}) RPC connection failed.", host);
                    return;
                }

                string logTitle = string.Format("({0}, {1})", agent.Name, agent.Address);

                try
                {
                    // The local server connection is started on demand before any registry call.
                    if (Remoting.Running == false) 
                        Remoting.Start(true);

                    if((gid = Remoting.ConfigGroup_FindThinClientGroupId(agent.ID)) <= 0 || (rootId = Remoting.Reg_OpenRoot(gid, true)) <= 0 )
                    {
                        ServerLog.LogDebug(Level.Debug, "{0} Failed to find client ID.", logTitle);
                        return;
                    }

                    if (this.HasBzADisplayClient(agent))
                    {
                        if ((subkeyId = Remoting.Reg_CreateKey(rootId, Path.Combine(Resources.ClientRegistrationKey, @"BzIDisplayCfg") )) <= 0)
                            ServerLog.LogWarning("{0} Failed to register iSeries display client plugin.", logTitle);
                    }

                    if (this.HasBzAPrinterClient(agent))
                    {
                        if ((subkeyId = Remoting.Reg_CreateKey(rootId, Path.Combine(Resources.ClientRegistrationKey, @"BzIPrinterCfg"))) <= 0)
                            ServerLog.LogWarning("{0} Failed to register iSeries printer client plugin.", logTitle);
                    }
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Ex, true, logTitle);
                }
            }
        }

        /// <summary>
        /// Nothing is read back from clients; this always reports success.
        /// </summary>
        public bool PullConfig(string host)
        {
            return true;
        }

        /// <summary>
        /// Runs the full push for one host. It returns true once the import and shortcut steps have
        /// run, even if the file copy, the regedit import or a shortcut transfer failed, because
        /// those failures are only logged. It returns false on a failed connection, a missing
        /// display or printer executable, no logged-on user, no group, a failed or empty config
        /// file, a failed profile-mode change, no temp path, or an exception.
        /// </summary>
        public bool PushConfig(string host)
        {
            int grpId;
            string remoteUserHome;
            string pkgFile = string.Empty;
            string remotePath;
            string remoteSharedDir;
            string remoteShortcutFile;
            List<string> existingSessions;
            List<BzDesktopShorcut> shortcuts = null;

            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (agent == null)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }

                string logTitle = string.Format("({0}, {1}) ", agent.Name, agent.Address);
                try
                {
                    // Both executables must be present, and the display check also sets
                    // sInstalledPath for the shortcuts.
                    if (this.HasBzADisplayClient(agent) == false || this.HasBzAPrinterClient(agent) == false)
                        return false;

                    if (agent.IsUserLoggedOn() == false)
                    {
                        ServerLog.LogWarning("{0} Cannot push BlueZone settings because a user is not logged on.", logTitle);
                        return false;
                    }

                    // Must run before GenerateCfgFile, which uses this list to decide per session
                    // whether to export only the Session and Connection subkeys.
                    existingSessions = EnumExistingSessions(agent);

                    // The active user name serves as the user for the group lookup; the variable
                    // is reused later for the desktop folder.
                    remoteUserHome = agent.GetActiveUserName();

                    if (Remoting.Running == false) Remoting.Start(true);

                    if ((grpId = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, remoteUserHome)) <= 0)
                        return false;

                    if (GenerateCfgFile(grpId, existingSessions, out pkgFile) == false || StringExtensions.IsEmpty(pkgFile))
                        return false;

                    // Done before the file is sent, so a client whose profile mode cannot be
                    // changed receives no configuration.
                    if (SetRegistryConfigMode(agent) == false)
                        return false;

                    if(String.IsNullOrWhiteSpace(remoteSharedDir = agent.GetUserTempPath()))
                    {
                        ServerLog.LogWarning("{0} Failed to obtain destination path.", logTitle);
                        return false;
                    }

                    remotePath = Path.Combine(remoteSharedDir, Resources.BzISeriesConfigFile);

                    // A failed copy is only logged, and the push continues to the import step.
                    if (agent.SendFile(pkgFile, remotePath, true, true) == false)
                    {
                        ServerLog.LogWarning("{0} Failed to push BlueZone configuration.", logTitle);
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Debug, "{0} Successfully pushed BlueZone configuration.", logTitle);
                    }

                    // regedit -s imports without prompting. The path is quoted because the user's
                    // temp folder can contain spaces.
                    if (agent.ExecProc(true, "regedit.exe", "-s", remotePath.Quote()) == false)
                    {
                        ServerLog.LogWarning("{0} Failed to update client BlueZone configuration.", logTitle);
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Debug, "{0} Successfully updated client BlueZone configuration.", logTitle);
                    }

                    try
                    {
                        File.Delete(pkgFile); /* May fail, don't care. */
                    }
                    catch { }

                    /* Desktop shortcuts */

                    shortcuts = GenerateShortcuts(grpId);

                    // Shortcuts go to the Desktop folder under the client user's profile variable,
                    // and an empty profile value skips all shortcut work.
                    if (shortcuts.Count > 0)
                    {
                        remoteUserHome = agent.GetUserEnvVar(Resources.UserProfileVar);
                        if (!StringExtensions.IsEmpty(remoteUserHome))
                        {
                            remoteUserHome = Path.Combine(remoteUserHome, "Desktop");

                            if (shortcuts.Count > 0)
                            {
                                foreach (BzDesktopShorcut Shortcut in shortcuts)
                                {
                                    remoteShortcutFile = Path.Combine(remoteUserHome, Shortcut.LinkFileName);

                                    // Create entries copy the local temp .lnk to the desktop under
                                    // its link name and then delete the local copy. Remove entries
                                    // delete the desktop file only when it exists.
                                    if (Shortcut.ShortcutAction == BzDesktopShorcut.Action.Create)
                                    {
                                        agent.SendFile(Shortcut.LocalFile, remoteShortcutFile, true, true);

                                        try
                                        {
                                            File.Delete(Shortcut.LocalFile); /* May fail, don't care. */
                                        }
                                        catch { }
                                    }
                                    else if (agent.PathExists(remoteShortcutFile))
                                        agent.DeleteFile(remoteShortcutFile);
                                }
                            }
                        }
                    }

                    return true;
                }
                catch (Exception Ex)
                {
                    ServerLog.LogException(Ex, true);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns at once while the push runs on a new thread, so its outcome is not reported to
        /// the caller.
        /// </summary>
        public bool ProcessStartup(string host)
        {
            Thread PushCfgThread = new Thread(new ParameterizedThreadStart(this.PushConfigJob));
            PushCfgThread.Start(host);

            return true;
        }

        /// <summary>
        /// Same as startup: each logon starts a fresh push in the background.
        /// </summary>
        public bool ProcessLogon(string host)
        {
            Thread PushCfgThread = new Thread(new ParameterizedThreadStart(this.PushConfigJob));
            PushCfgThread.Start(host);

            return true;
        }

        /// <summary>
        /// No work is done at logoff or shutdown; both just report success.
        /// </summary>
        public bool ProcessLogoff(string host)
        {
            return true;
        }

        public bool ProcessShutdown(string host)
        {
            return true;
        }

        #endregion
    }

}
