/*
 * Keeps BlueZone iSeries settings on remote hosts in step with group settings held by the manager.
 * A remote agent for the host first checks the host's registry and disk for the display and
 * printer executables. RegisterClient then marks the found clients under the host's group. On
 * startup or logon a worker thread waits 500 ms and runs PushConfig, which turns the group's
 * registry map into a REGEDIT4 file, copies it to the user's temp folder and imports it silently
 * with regedit. It then creates or deletes .lnk shortcuts on the user's desktop.
 * HasBzADisplayClient stores the install folder in a shared field, and GenerateShortcuts reads it
 * later, so that check must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using PelteVel;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Plugins.BlueZonePlugin;
using Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.XtcServer.Plugins.BlueZonePlugin
{
    /// <summary>
    /// Class for managing settings and registry values for a desktop BlueZone Shortcut
    /// </summary>
    public class BzDesktopShorcut
    {
        /// <summary>
        /// BlueZone Desktop shortcut enumerations
        /// </summary>
        public enum Action : int
        {
            /// <summary>
            /// Create follows with the value 1; PushConfig tests this field to choose between
            /// sending a link file and deleting one.
            /// </summary>
            Remove = 0,
            Create
        };

        #region properties

        /// <summary>
        /// Only the file name; PushConfig joins it to the user's Desktop folder on the client.
        /// </summary>
        private string _sLinkFileName = "";

        public string LinkFileName
        {
            get { return _sLinkFileName; }
            set { _sLinkFileName = value; }
        }

        /// <summary>
        /// Server-side path of the generated .lnk file, which PushConfig sends and then deletes;
        /// empty for Remove entries and when generation failed.
        /// </summary>
        private string _sLocalFile = "";

        public string LocalFile
        {
            get { return _sLocalFile; }
            set { _sLocalFile = value; }
        }

        /// <summary>
        /// Decides whether PushConfig sends LocalFile to the desktop or deletes LinkFileName there.
        /// </summary>
        private Action _action;

        public Action ShortcutAction
        {
            get { return _action; }
            set { _action = value; }
        }

        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="sLinkFileName">shortcut file name</param>
        /// <param name="sLocalFile">local file incase it needs to be sent to the client</param>
        /// <param name="action">BlueZone Desktop shortcut enumerations</param>
        public BzDesktopShorcut(string sLinkFileName, string sLocalFile, Action action)
        {
            // Values are stored as given with no checks; GenerateShortcuts passes an empty local
            // file for removals.
            _sLinkFileName = sLinkFileName;
            _sLocalFile = sLocalFile;
            _action = action;
        }
    }

    /// <summary>
    /// BlueZone configuration server plug-in
    /// </summary>
    public class BlueZoneCfgServer : IXtcSrvPlugin
    {
        #region properties

        /// <summary>
        /// Returned by GetName.
        /// </summary>
        private const string _name = "BlueZoneCfgServer";
        /// <summary>
        /// Set only by HasBzADisplayClient when the display executable is found.
        /// GenerateShortcutFile uses it as the shortcut working directory and to build the target
        /// path. PushConfig runs that check before GenerateShortcuts, so the value comes from the
        /// host being pushed.
        /// </summary>
        private string _sInstalledPath = "";
        /// <summary>
        /// Used for all group registry lookups and exports; RegisterClient and PushConfig start it
        /// if it is not Running.
        /// </summary>
        private RemotingClient _remoting = RemotingClient.GetInstance();

        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        public BlueZoneCfgServer()
        { 
        }

        #region private methods

        /// <summary>
        /// True when the BlueZone install folder named in the remote registry holds the display
        /// executable. On success that folder is stored for later shortcut building; any exception
        /// gives false.
        /// </summary>
        private bool HasBzADisplayClient(XtcRemoting agent)
        {
            string sHost = "(" + agent.RemoteAddress + ") ";
            RemoteRegistryKey blueZoneInstKey = new RemoteRegistryKey(Resources.BlueZoneInstallationKey);
            RemoteRegistryValue regValue = null;

            if (null == blueZoneInstKey)
            {
                return false;
            }

            try
            {
                // A missing value returns null, which falls through to false.
                regValue = agent.ReadRegValue(blueZoneInstKey, Resources.InstallationDirectoryValue);

                if (null != regValue && agent.PathExists(Path.Combine(regValue.StringValue, Resources.iSeriesDisplayExe)))
                {
                    // This side effect is what GenerateShortcuts relies on for shortcut targets.
                    _sInstalledPath = regValue.StringValue;
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same check as the display version but for the printer executable; it does not store the
        /// install folder.
        /// </summary>
        private bool HasBzAPrinterClient(XtcRemoting agent)
        {
            string sHost = "(" + agent.RemoteAddress + ") ";
            RemoteRegistryKey blueZoneInstKey = new RemoteRegistryKey(Resources.BlueZoneInstallationKey);
            RemoteRegistryValue regValue = null;

            if (null == blueZoneInstKey)
            {
                return false;
            }

            try
            {
                regValue = agent.ReadRegValue(blueZoneInstKey, Resources.InstallationDirectoryValue);

                if (null != regValue && agent.PathExists(Path.Combine(regValue.StringValue, Resources.iSeriesPrinterExe)))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Makes sure the remote profile mode value reads false before the import runs. Only the
        /// first byte of Data is tested: for example, Data {1,0,0,0} reads as true and is replaced
        /// by the single byte 0 from GetBytes(false), then written back. A value already false
        /// returns true with no write.
        /// </summary>
        private bool SetRegistryConfigMode(XtcRemoting agent)
        {
            string sHost = "(" + agent.RemoteAddress + ") ";
            RemoteRegistryValue regValue = null;

            try
            {
                regValue = agent.ReadRegValue(Resources.BlueZoneInstallationKey, Resources.ProfileModeValue);
                if (null == regValue)
                {
                    // Without the value there is nothing to switch, so PushConfig stops before
                    // sending the import file.
                    ServerLog.LogMessage(sHost + "Failed to locate BlueZone Profile Mode registry value.");
                    return false;
                }

                // An empty Data array makes ToBoolean throw, which the catch turns into false.
                if (BitConverter.ToBoolean(regValue.Data, 0))
                {
                    regValue.Data = BitConverter.GetBytes(false);
                    if (agent.WriteRegValue(regValue))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Enumerate existing iSeries sessions
        /// </summary>
        /// <param name="agent">remote connection server</param>
        /// <returns>collection of sessions</returns>
        private ArrayList EnumExistingSessions(XtcRemoting agent)
        {
            // Collects the names of client subkeys under the BlueZone user config key that belong
            // to display or printer sessions. GenerateCfgFile uses this list to tell existing
            // sessions from new ones.
            string sHost = "(" + agent.RemoteAddress + ") ";
            RemoteRegistryKey userConfigKey = null;
            ArrayList subKeys = new ArrayList();
            ArrayList iSeriesSessions = new ArrayList();

            try
            {
                // read the user config key
                if (null == (userConfigKey = agent.OpenRegKey(Resources.BlueZoneUserConfigKey)))
                {
                    // A missing user config key means no sessions, so an empty list is returned.
                    return iSeriesSessions;
                }

                agent.EnumRegSubKeys(userConfigKey, subKeys);
                if (subKeys.Count > 0)
                {
                    foreach (RemoteRegistryKey key in subKeys)
                    {
                        // Contains matches the base string anywhere in the key name, not just at
                        // its start.
                        if (key.Name.Contains(Resources.iSeriesDisplayKeyBase) || key.Name.Contains(Resources.iSeriesPrinterKeyBase))
                        {
                            iSeriesSessions.Add(key.Name);
                        }
                    }
                }
            }
            catch
            {
            }

            return iSeriesSessions;
        }

        /// <summary>
        /// Generate iSeries BlueZone registry import file
        /// </summary>
        /// <param name="grpId">group identifier</param>
        /// <param name="tmpCfgFileName">temp filename</param>
        /// <returns>true / false if import file written</returns>
        public bool GenerateCfgFile(int grpId, ArrayList existingSessions, out string tmpCfgFileName)
        {
            // Builds the import file from the group's BlueZone registry map, one export block per
            // top-level session name.
            System.IO.FileInfo fInfo;
            Dictionary<int, string> configs = null;
            StreamWriter sw = null;
            int keyIdInstall = -1;
            int keyIdUUID = -1;
            tmpCfgFileName = "";

            // -1 means no group was found; the out name stays empty and no file is made.
            if (-1 == grpId)
            {
                return false;
            }

            try
            {
                // create temp file to send to client for import
                configs = _remoting.ClientCfg_GetGroupRegMap(grpId, Resources.BlueZoneKey);

                // An empty map gives false before any temp file is created.
                if (configs.Count < 1)
                {
                    return false;
                }

                // GetTempFileName creates an empty file, so AppendText writes from its start; the
                // Temporary attribute is set on it.
                tmpCfgFileName = System.IO.Path.GetTempFileName();
                fInfo = new System.IO.FileInfo(tmpCfgFileName);
                fInfo.Attributes = System.IO.FileAttributes.Temporary;
                sw = System.IO.File.AppendText(tmpCfgFileName);
                // The REGEDIT4 header and a blank line are the format regedit expects before key
                // blocks.
                sw.WriteLine(@"REGEDIT4");
                sw.WriteLine();

                foreach (KeyValuePair<int, string> kvp in configs)
                {
                    // Entries with a backslash are nested paths and are skipped here; only
                    // top-level session names get a block.
                    if (!kvp.Value.Contains("\\"))
                    {
                        // For a session that already exists on the client, only the Session and
                        // Connection subkeys are exported under its client path, rather than the
                        // whole session key.
                        if (existingSessions.Contains(kvp.Value))
                        {
                            // Reg_OpenKey with create set to false returns -1 when the subkey is
                            // absent, and that export is then skipped.
                            if (-1 != (keyIdInstall = _remoting.Reg_OpenKey(kvp.Key, Resources.SessionSubkey, false)))
                            {
                                sw.WriteLine(_remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + "\\" + kvp.Value + @"\" + Resources.SessionSubkey, keyIdInstall));
                            }

                            if (-1 != (keyIdUUID = _remoting.Reg_OpenKey(kvp.Key, Resources.ConnectionSubkey, false)))
                            {
                                sw.WriteLine(_remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + "\\" + kvp.Value + @"\" + Resources.ConnectionSubkey, keyIdUUID));
                            }
                        }
                        else
                        {
                            // A session the client lacks is exported whole from its group key id.
                            sw.WriteLine(_remoting.Reg_GetExport(Resources.BlueZoneUserConfigKey + "\\" + kvp.Value, kvp.Key));
                        }
                    }
                }

                // The writer is flushed and closed before returning, because PushConfig sends and
                // then deletes this file.
                sw.WriteLine();
                sw.Flush();
                sw.Close();

                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Generate client side desktop shortcuts
        /// </summary>
        /// <param name="grpId">group identifier</param>
        /// <returns>collection of shortcuts</returns>
        private ArrayList GenerateShortcuts(int grpId)
        {
            // Builds the desktop shortcut work list: one entry per configured session, plus
            // removals for sessions recorded under the removed key.
            Dictionary<int, string> configs = null;
            Dictionary<int, string> removedConfigs = null;
            ArrayList shortcutCollection = new ArrayList();
            ArrayList shortcutsToRemove = new ArrayList();
            RegistryValue regValue = null;
            bool bCreateShortcut = false;
            string sName = "";
            string sIndex = "";
            string sLocalShortcut = "";

            if (-1 == grpId)
            {
                return shortcutCollection;
            }

            try
            {
                // Names of removed sessions are gathered first, so that sessions still configured
                // can cancel them below.
                removedConfigs = _remoting.ClientCfg_GetGroupRegMap(grpId, Resources.BlueZoneRemovedKey);
                if (removedConfigs.Count > 0)
                {
                    foreach (KeyValuePair<int, string> kvp in removedConfigs)
                    {
                        if (!kvp.Value.Contains("\\"))
                        {
                            if (kvp.Value.StartsWith(Resources.iSeriesDisplayKeyBase))
                            {
                                // The index is the name with the base string removed. For example,
                                // base K and name K3 give index 3 and the link name "BlueZone
                                // Display S3.lnk". Replace removes every occurrence, not just the
                                // prefix.
                                sIndex = kvp.Value.Replace(Resources.iSeriesDisplayKeyBase, "");
                                sName = "BlueZone Display S" + sIndex + ".lnk";
                            }
                            else if (kvp.Value.StartsWith(Resources.iSeriesPrinterKeyBase))
                            {
                                sIndex = kvp.Value.Replace(Resources.iSeriesPrinterKeyBase, "");
                                sName = "BlueZone Printer P" + sIndex + ".lnk";
                            }

                            shortcutsToRemove.Add(sName);
                        }
                    }
                }

                configs = _remoting.ClientCfg_GetGroupRegMap(grpId, Resources.BlueZoneKey);
                if (configs.Count > 0)
                {
                    foreach (KeyValuePair<int, string> kvp in configs)
                    {
                        if (!kvp.Value.Contains("\\"))
                        {
                            // Sessions whose CreateDesktopShortcut value is empty get no entry at
                            // all, neither create nor remove.
                            regValue = _remoting.Reg_GetValue(kvp.Key, Resources.CreateDesktopShortcutValue);
                            if (!String.IsNullOrEmpty(regValue.Value))
                            {
                                // Only the first byte of the binary data decides: nonzero means
                                // create, zero means remove.
                                bCreateShortcut = BitConverter.ToBoolean(regValue.Binary, 0);

                                if (kvp.Value.StartsWith(Resources.iSeriesDisplayKeyBase))
                                {
                                    sIndex = kvp.Value.Replace(Resources.iSeriesDisplayKeyBase, "");
                                    sName = "BlueZone Display S" + sIndex + ".lnk";
                                    if (bCreateShortcut)
                                    {
                                        // The /S plus index argument matches the session name, so
                                        // the shortcut opens that display session.
                                        sLocalShortcut = GenerateShortcutFile(sName, _sInstalledPath, Resources.iSeriesDisplayExe, "/S" + sIndex, "BlueZone iSeries Display Session");
                                    }
                                }
                                else if (kvp.Value.StartsWith(Resources.iSeriesPrinterKeyBase))
                                {
                                    sIndex = kvp.Value.Replace(Resources.iSeriesPrinterKeyBase, "");
                                    sName = "BlueZone Printer P" + sIndex + ".lnk";
                                    if (bCreateShortcut)
                                    {
                                        sLocalShortcut = GenerateShortcutFile(sName, _sInstalledPath, Resources.iSeriesPrinterExe, "/P" + sIndex, "BlueZone iSeries Printer Session");
                                    }
                                }

                                // A session that is still configured overrides an older removal of
                                // the same link name, so that name is not queued twice.
                                if (shortcutsToRemove.Contains(sName))
                                {
                                    shortcutsToRemove.Remove(sName);
                                }

                                // Create entries carry the generated local file; Remove entries
                                // carry an empty one.
                                shortcutCollection.Add(new BzDesktopShorcut(sName, bCreateShortcut ? sLocalShortcut : "", bCreateShortcut ? BzDesktopShorcut.Action.Create : BzDesktopShorcut.Action.Remove));
                            }
                        }
                    }
                }

                // Removals with no matching configured session are added after all configured
                // ones.
                for (int i = 0; i < shortcutsToRemove.Count; i++)
                {
                    shortcutCollection.Add(new BzDesktopShorcut(shortcutsToRemove[i] as string, "", BzDesktopShorcut.Action.Remove));
                }
            }
            catch
            {
                // Any failure empties the list, so PushConfig skips all shortcut work for this
                // push.
                shortcutCollection.Clear();
            }

            return shortcutCollection;
        }

        /// <summary>
        /// Generate client side shortcut
        /// </summary>
        /// <param name="shortcutFilename">shortcut file name</param>
        /// <param name="path">shortcut path</param>
        /// <param name="exe">executable name</param>
        /// <param name="args">shortcut arguments</param>
        /// <param name="description"></param>
        /// <returns>local file name</returns>
        private string GenerateShortcutFile(string shortcutFilename, string path, string exe, string args, string description)
        {
            string sLocalShortcut = "";
            MgrShortcut shortcut = null;
            // Target is the install folder joined with the executable; an empty folder leaves only
            // the executable name.
            string targetFile = System.IO.Path.Combine(path, exe);

            try
            {
                // Adds the .lnk extension when the caller left it off.
                if (!shortcutFilename.EndsWith(".lnk"))
                {
                    shortcutFilename += ".lnk";
                }

                // The file is built in the server temp folder under a unique name, so each push
                // sends its own local file.
                sLocalShortcut = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + shortcutFilename);
                // The shortcut uses the executable as both target and icon and the install folder
                // as its working directory; Create writes the file to the server temp path.
                shortcut = new MgrShortcut(sLocalShortcut, targetFile);
                shortcut.Arguments = args;
                shortcut.IconLocation = targetFile;
                shortcut.WorkingDirectory = path;
                shortcut.Description = description;
                shortcut.Create();

                return sLocalShortcut;
            }
            catch (Exception e)
            {
                // On failure the error is logged and an empty path returned, which becomes an
                // empty LocalFile on a Create entry.
                ServerLog.LogException(e);
            }

            return "";
        }

        /// <summary>
        /// Thread delegate to configure the client's registry with a delay
        /// </summary>
        /// <param name="objData">host name</param>
        private void PushConfigJob(object objData)
        {
            // wait for iSeries client to come up
            Thread.Sleep(500);

            // A non-string argument becomes null through the as cast.
            PushConfig(objData as string);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Return the name of the server plugin
        /// </summary>
        /// <returns>name of plugin</returns>
        public string GetName()
        {
            // Same constant for every instance.
            return _name;
        }

        /// <summary>
        /// Manage the client's registration
        /// </summary>
        /// <param name="host">host name</param>
        public void RegisterClient(string host)
        {
            string sHost = "(" + host + ") ";
            int groupId = -1;
            int keyId = -1;
            XtcRemoting agent = null;

            try
            {
                // Instance returns null when no connection could be made to the host.
                if (null == (agent = XtcRemoting.Instance(host)))
                {
                    ServerLog.LogError(sHost + "RPC connection failed.");
                    return;
                }

                if (!_remoting.Running)
                {
                    _remoting.Start();
                }

                // Both the group id and its registry root must be found. The lookup here passes
                // empty computer and user names, unlike PushConfig.
                if (-1 == (groupId = _remoting.UserGroup_FindGroupId(agent.GetXtcIdString(), "", "")) || -1 == (keyId = _remoting.Reg_OpenRoot(groupId)))
                {
                    ServerLog.LogWarning(sHost + "Failed to find client ID.");
                    return;
                }

                // determine if bluezone is installed and what clients to "mark" as installed
                if (HasBzADisplayClient(agent))
                {
                    // Create set to true adds a key named after the console plugin under the
                    // client registration key, for example R\BzIDisplayCfg for key R, marking the
                    // display client as installed.
                    if (-1 == _remoting.Reg_OpenKey(keyId, Path.Combine(Resources.ClientRegistrationKey, BzIDisplayCfg._name), true))
                    {
                        ServerLog.LogWarning(sHost + "Failed to register iSeries display client plugin.");
                    }
                }

                if (HasBzAPrinterClient(agent))
                {
                    // Same marker for the printer client under its own console plugin name.
                    if (-1 == _remoting.Reg_OpenKey(keyId, Path.Combine(Resources.ClientRegistrationKey, BzIPrinterCfg._name), true))
                    {
                        ServerLog.LogWarning(sHost + "Failed to register iSeries printer client plugin.");
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            finally
            {
                // Runs on every exit, including the early returns, so a connected agent is closed.
                if (null != agent && agent.Connected)
                {
                    agent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Pull configuration from this host
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if config successfully pulled</returns>
        public bool PullConfig(string host)
        {
            // Nothing is pulled from the host; success is reported anyway.
            return true;
        }

        /// <summary>
        /// Push configuration to this host
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if config pushed</returns>
        public bool PushConfig(string host)
        {
            // Sends the group's BlueZone settings and shortcuts to the logged-on user of the host.
            // Steps run in order: client checks, session listing, group lookup, import file,
            // profile mode, copy and import, then shortcuts.
            string sHost = "(" + host + ") ";
            int groupId = -1;
            string sComputerName = "";
            string sActiveUserName = "";
            string sTmpCfgFileName = "";
            XtcRemoting agent = null;
            ArrayList existingSessions;
            ArrayList bzFileCollection = null;

            try
            {
                if (null == (agent = XtcRemoting.Instance(host)))
                {
                    ServerLog.LogError(sHost + "RPC connection failed.");
                    return false;
                }

                // Both clients must be installed; this call also refreshes the install folder used
                // for shortcuts.
                if (!HasBzADisplayClient(agent) || !HasBzAPrinterClient(agent))
                {
                    return false;
                }

                // A logged-on user is required, because the files go to that user's temp folder
                // and desktop.
                if (!agent.IsUserLoggedOn())
                {
                    ServerLog.LogWarning(sHost + "Cannot push BlueZone settings because a user is not logged on.");
                    return false;
                }

                // Existing sessions are read from the client before the file is built, so
                // GenerateCfgFile can choose partial or full exports.
                existingSessions = EnumExistingSessions(agent);

                sComputerName = agent.GetComputerNameW();
                sActiveUserName = agent.GetActiveUserName();

                if (!_remoting.Running)
                {
                    _remoting.Start();
                }

                // The group is found by agent id, computer name and active user name.
                if (-1 == (groupId = _remoting.UserGroup_FindGroupId(agent.GetXtcIdString(), sComputerName, sActiveUserName)))
                {
                    return false;
                }

                // send the registry import file
                if (false == GenerateCfgFile(groupId, existingSessions, out sTmpCfgFileName) || String.IsNullOrEmpty(sTmpCfgFileName))
                {
                    return false;
                }

                // Runs only after the import file exists; a false result stops the push before
                // anything is copied.
                if (!SetRegistryConfigMode(agent))
                {
                    return false;
                }

                // The import file is written to the user's temp folder on the client under a fixed
                // name.
                string sTmpPath = agent.GetUserTempPath();
                if (String.IsNullOrEmpty(sTmpPath))
                {
                    ServerLog.LogError(sHost + "Failed to obtain destination path.");
                    return false;
                }

                string sDestinationcfgFileName = Path.Combine(sTmpPath, Resources.BzISeriesConfigFile);
                // A failed copy is logged but does not stop the regedit step.
                if (!agent.SendFile(sTmpCfgFileName, sDestinationcfgFileName, true, true))
                {
                    ServerLog.LogError(sHost + "Failed to push BlueZone configuration.");
                }

                // The -s switch makes regedit import without prompting the user.
                if (!agent.ExecProc("regedit.exe -s \"" + sDestinationcfgFileName + "\"", true))
                {
                    ServerLog.LogError(sHost + "Failed to update client BlueZone configuration. (Error: " + agent.LastError.ToString() + ")");
                }

                // clean up temp file
                try
                {
                    // The server copy is no longer needed once sent; delete errors are ignored.
                    System.IO.File.Delete(sTmpCfgFileName);
                }
                catch
                {
                }

                // send / remove shortcut files
                bzFileCollection = GenerateShortcuts(groupId);
                if (bzFileCollection.Count > 0)
                {
                    // Shortcut work needs the user profile variable; without it no shortcuts are
                    // sent or removed.
                    string sUserProfileEnvVar = agent.GetUserEnvVar(Resources.UserProfileVar);
                    if (!String.IsNullOrEmpty(sUserProfileEnvVar))
                    {
                        string sDestinationPath = Path.Combine(sUserProfileEnvVar, "Desktop");

                        if (bzFileCollection.Count > 0)
                        {
                            foreach (BzDesktopShorcut sc in bzFileCollection)
                            {
                                string sDestinationFile = Path.Combine(sDestinationPath, sc.LinkFileName);

                                // For Create entries the file is sent and the server copy deleted;
                                // for Remove entries the link is deleted only if it exists on the
                                // client.
                                if (sc.ShortcutAction == BzDesktopShorcut.Action.Create)
                                {
                                    agent.SendFile(sc.LocalFile, sDestinationFile, true, true);
                                    try
                                    {
                                        System.IO.File.Delete(sc.LocalFile);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (agent.PathExists(sDestinationFile))
                                {
                                    agent.DeleteFile(sDestinationFile);
                                }
                            }
                        }
                    }
                }

                // True once these steps have run; copy and import failures above are only logged.
                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            finally
            {
                // Closes the agent on every exit path where it is still connected.
                if (null != agent && agent.Connected)
                {
                    agent.CloseConnection();
                }
            }

            return false;
        }

        /// <summary>
        /// Process client boot
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if processed client bootup</returns>
        public bool ProcessStartup(string host)
        {
            // Each call starts a new thread that waits 500 ms before pushing. The method returns
            // true at once, and the push result is not reported back.
            Thread jobThread = new Thread(PushConfigJob);
            jobThread.Start(host);

            return true;
        }

        /// <summary>
        /// Process client logon
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if processed client logon</returns>
        public bool ProcessLogon(string host)
        {
            // Same delayed push as startup, on its own new thread.
            Thread jobThread = new Thread(PushConfigJob);
            jobThread.Start(host);

            return true;
        }

        /// <summary>
        /// Process client logoff
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if processed client logoff</returns>
        public bool ProcessLogoff(string host)
        {
            // No work on logoff.
            return true;
        }

        /// <summary>
        /// Process client shutdown
        /// </summary>
        /// <param name="host">host name</param>
        /// <returns>true / false if processed client shutdown</returns>
        public bool ProcessShutdown(string host)
        {
            // No work on shutdown.
            return true;
        }

        #endregion
    }
}
