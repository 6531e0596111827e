/*
 * Server-side plugin that copies a config group's stored RDP connections onto a Windows client as
 * .rdp files and shortcuts, and can read such files back into stored settings. Each public entry
 * point connects an XtcRemoting agent to the host, checks through HasRdpClient that the RDP client
 * program exists there, starts the lazily created local RemotingClient if it is not running, and
 * resolves a group id. A push first removes the connections recorded by the previous push, files
 * and registry keys alike. For each top-level connection it then builds an .rdp file and a
 * shortcut in a temporary folder, sends them, and records their remote paths under a
 * per-connection registry key on the client. Those recorded paths are what RemoveOldConnections
 * deletes and what ReadConnectionSettings reads on a pull. Failures are logged through ServerLog
 * and mostly end in a false return instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.RdpCfgPlugin.Properties;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.XtcServer;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Server
{
    public class RdpCfgServer : IXtcSrvPlugin
    {
        public const string NAME = "RdpCfgServer";
        public const string RDP_FILE_EXT = ".rdp";

        private RemotingClient rem;

        /// <summary>
        /// Creates the client on first use and replaces it, after stopping it, once its channel is
        /// Faulted, so later calls get a usable connection. It is not started here: callers check
        /// Running and call Start themselves.
        /// </summary>
        private RemotingClient Remoting
        {
            get
            {
                if (rem == null)
                {
                    rem = RemotingClient.ConnectToLocalServer();
                }
                else if (rem.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    rem.Stop();
                    rem = RemotingClient.ConnectToLocalServer();
                }
                return rem;
            }
        }

        public RdpCfgServer()
        {
        }

        /// <summary>
        /// ClientExePath is split on backslashes, and its first segment, with spaces and percent
        /// signs trimmed, is read as an environment variable on the client. For example,
        /// "%SomeVar%\Dir\app.exe" reads SomeVar, then appends "Dir" and "app.exe" to its value. An
        /// unset or empty variable returns false without checking the path.
        /// </summary>
        public bool HasRdpClient(XtcRemoting agent)
        {
            if (agent == null)
            {
                return false;
            }

            string[] parts = Resources.ClientExePath.Split(new char[] { '\\' });
            string path = agent.GetEnvVar(parts[0].Trim(' ', '%'));

            if (path.IsEmpty())
            {
                return false;
            }

            for (int i = 1; i < parts.Length; i++)
            {
                path = Path.Combine(path, parts[i]);
            }
            return agent.PathExists(path);
        }

        /// <summary>
        /// Every value under each recorded connection subkey is taken as a remote file path and
        /// deleted; these are the config and shortcut paths written by SendConnectionConfig. The
        /// subkey is deleted afterwards. Exceptions are logged and swallowed, so the push that
        /// calls this goes on.
        /// </summary>
        private void RemoveOldConnections(XtcRemoting agent, int uid)
        {
            if (agent == null)
            {
                return;
            }

            string msg = string.Format("({0}, {1})", agent.Name, agent.Address);

            try
            {
                using (RemoteRegistryKey key = agent.OpenRegKey(Resources.ConnectionsRegPath, false, false))
                {
                    if (key != null)
                    {
                        foreach (RemoteRegistryKey subKey in agent.EnumRegSubKeys(key))
                        {
                            foreach (RemoteRegistryValue val in agent.EnumRegValues(subKey))
                            {
                                agent.DeleteFile(val.StringValue);
                            }
                            agent.DeleteRegKey(subKey, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "{0} Error occurred removing old connections.", msg);
            }
        }

        /// <summary>
        /// Returns false as soon as the .rdp file or the shortcut cannot be built, or the .rdp file
        /// cannot be sent. A shortcut that fails to send only clears success, and the remaining
        /// work continues. The temporary folder is deleted in the finally block on every exit,
        /// including these early returns.
        /// </summary>
        private bool SendConnectionConfig(XtcRemoting agent, int keyId, string connectionName)
        {
            bool success = true;
            string msg = string.Format("({0}, {1})", agent.Name, agent.Address);
            // A random folder name under the temp path keeps concurrent pushes from colliding on
            // files named after the same connection.
            DirectoryInfo tempFileDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            FileInfo rdpFile = null;
            FileInfo rdpShortcut = null;
            string remoteRdpFile = "";
            string remoteRdpShortcut = "";
            string remoteShortcutFolder = "";

            try
            {
                tempFileDir.Create();

                /* build RDP file */
                try
                {
                    rdpFile = new FileInfo(Path.Combine(tempFileDir.FullName, connectionName + RDP_FILE_EXT));
                    remoteRdpFile = Path.Combine(Resources.RdpFilePath, rdpFile.Name);

                    using (StreamWriter writer = rdpFile.CreateText())
                    {
                        // Writes one RDP-format line per stored value, leaving out the shortcuts
                        // entry and the additional-settings value. A DWord named "screen mode id"
                        // with value 2 becomes "screen mode id:i:2"; every other type is written
                        // as a string, "name:s:text".
                        foreach (string valueName in Remoting.Reg_EnumerateValues(keyId).Where(n => !n.Equals(Resources.ShortcutsKey) && !n.Equals(Resources.AdditionalSettingsValueName)))
                        {
                            RegistryValue value = Remoting.Reg_GetValue(keyId, valueName);

                            if (value.Type == Microsoft.Win32.RegistryValueKind.DWord)
                            {
                                writer.WriteLine(string.Format("{0}:i:{1}", valueName, value.DWord));
                            }
                            else
                            {
                                writer.WriteLine(string.Format("{0}:s:{1}", valueName, value.String));
                            }
                        }
                        // The additional settings are appended verbatim after the typed lines, so
                        // they may hold several raw RDP lines of their own.
                        RegistryValue addlValue = Remoting.Reg_GetValue(keyId, Resources.AdditionalSettingsValueName);
                        if (!addlValue.String.IsEmpty())
                        {
                            writer.WriteLine(addlValue.String);
                        }
                        writer.Flush();
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "{0} Failed to build config file '{1}'.", msg, rdpFile != null ? rdpFile.FullName : connectionName);
                    return false;
                }

                /* build RDP shortcut */
                try
                {
                    // The shortcut is built locally but points at the client program path and at
                    // the remote .rdp location, with the remote file's folder as its working
                    // directory, so it resolves only once both are on the client.
                    rdpShortcut = new FileInfo(Path.Combine(tempFileDir.FullName, WshShortcut.FormatFileName(connectionName)));

                    new WshShortcut(rdpShortcut.FullName, Resources.ClientExePath.Quote())
                    {
                        Arguments = remoteRdpFile.Quote(),
                        IconLocation = Resources.ClientExePath,
                        Description = Resources.ShortcutDescription,
                        WorkingDirectory = Path.GetDirectoryName(remoteRdpFile)
                    }.Create();
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "{0} Failed to create shortcut '{1}'.", msg, rdpShortcut.FullName);
                    return false;
                }

                // Major version 6 or higher selects the Public profile folders below; older
                // versions use the All Users profile layout.
                WinClientVersion version = agent.GetOsVersionInfo();

                // The per-connection key is created before the send; if the .rdp send fails, the
                // method returns with that key present but without a config path recorded in it.
                using (RemoteRegistryKey subKey = agent.CreateRegKey(Path.Combine(Resources.ConnectionsRegPath, connectionName), false))
                {
                    /* send RDP file to client */
                    if (agent.SendFile(rdpFile.FullName, remoteRdpFile, true, false))
                    {
                        agent.WriteRegStringValue(subKey, Resources.ConfigFileRegValue, remoteRdpFile); 
                    }
                    else
                    {
                        ServerLog.LogWarning("{0} Failed to send config file '{1}' to remote path '{2}'.", msg, rdpFile.FullName, remoteRdpFile);
                        return false;
                    }

                    /* send shortcuts as needed */
                    int shortcutKeyId = Remoting.Reg_OpenKey(keyId, Resources.ShortcutsKey, false);
                    // Each value in the shortcuts subkey is a flag; only values reading as Boolean
                    // true are deployed. Names are matched case-insensitively against the three
                    // known shortcut kinds, and any other name is skipped.
                    if (shortcutKeyId > 0)
                    {
                        foreach (string valueName in Remoting.Reg_EnumerateValues(shortcutKeyId))
                        {
                            if (Remoting.Reg_GetValue(shortcutKeyId, valueName)?.Boolean == true)
                            {
                                remoteShortcutFolder = "";

                                /* create desktop shortcut */
                                if (valueName.EqualsIgnoreCase(Resources.DesktopShortcutRegValue))
                                {
                                    if (version.Major >= 6)
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.PublicEnvVar), Resources.DesktopFolder);
                                    }
                                    else
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.DesktopFolder);
                                    }
                                    remoteRdpShortcut = Path.Combine(remoteShortcutFolder, rdpShortcut.Name);

                                    // A failed send clears success while later sends are still
                                    // attempted; the registry path is written only when this
                                    // send succeeds.
                                    if (agent.SendFile(rdpShortcut.FullName, remoteRdpShortcut, true, false))
                                    {
                                        agent.WriteRegStringValue(subKey, Resources.DesktopShortcutRegValue, remoteRdpShortcut);
                                    }
                                    else
                                    {
                                        success = false;
                                        ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", msg, rdpShortcut.FullName, remoteRdpShortcut);
                                    }
                                }
                                /* create start menu shortcut */
                                else if (valueName.EqualsIgnoreCase(Resources.StartMenuShortcutRegValue))
                                {
                                    // Start-menu and startup shortcuts are always placed under the
                                    // All Users profile path; the OS version only chooses which
                                    // subpath is appended to it.
                                    if (version.Major >= 6)
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.PublicStartMenuSubpath);
                                    }
                                    else
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.StartMenuFolder);
                                    }

                                    remoteRdpShortcut = Path.Combine(remoteShortcutFolder, rdpShortcut.Name);

                                    if (agent.SendFile(rdpShortcut.FullName, remoteRdpShortcut, true, false))
                                    {
                                        agent.WriteRegStringValue(subKey, Resources.StartMenuShortcutRegValue, remoteRdpShortcut);
                                    }
                                    else
                                    {
                                        success = false;
                                        ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", msg, rdpShortcut.FullName, remoteRdpShortcut);
                                    }
                                }
                                /* create windows startup shortcut */
                                else if (valueName.EqualsIgnoreCase(Resources.WindowsStartupShortcutRegValue))
                                {
                                    if (version.Major >= 6)
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile),
                                            Resources.PublicStartMenuSubpath, Resources.PublicStartupSubpath);
                                    }
                                    else
                                    {
                                        remoteShortcutFolder = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile),
                                            Resources.StartMenuFolder, Resources.PublicStartupSubpath);
                                    }

                                    remoteRdpShortcut = Path.Combine(remoteShortcutFolder, rdpShortcut.Name);

                                    if (agent.SendFile(rdpShortcut.FullName, remoteRdpShortcut, true, false))
                                    {
                                        agent.WriteRegStringValue(subKey, Resources.WindowsStartupShortcutRegValue, remoteRdpShortcut);
                                    }
                                    else
                                    {
                                        success = false;
                                        ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", msg, rdpShortcut.FullName, remoteRdpShortcut);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Clean-up errors are ignored so they cannot replace the method's result or hide
                // an exception already in flight.
                try
                {
                    tempFileDir.Refresh();
                    if (tempFileDir.Exists)
                    {
                        tempFileDir.Delete(true);
                    }
                }
                catch { }
            }
            return success;
        }

        #region IXtcPlugin methods

        public string GetName()
        {
            return NAME;
        }

        /// <summary>
        /// Called per host. It registers the plugin for the host's thin-client group by creating
        /// "&lt;ClientRegistrationKey&gt;\RdpConfig", which is the key RdpConfig.HasClient looks
        /// for. Hosts without the RDP client are skipped silently. The || operator opens the root
        /// only after a positive group id is found.
        /// </summary>
        public void RegisterClient(string host)
        {
            int gid = -1;
            int root = -1;
            int client = -1;

            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (agent == null)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return;
                }

                string msg = string.Format("({0}, {1})", agent.Name, agent.Address);

                try
                {
                    if (!HasRdpClient(agent))
                    {
                        return;
                    }

                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    if ((gid = Remoting.ConfigGroup_FindThinClientGroupId(agent.ID)) <= 0 ||
                        (root = Remoting.Reg_OpenRoot(gid, true)) <= 0)
                    {
                        ServerLog.LogWarning("{0} Failed to find client ID.", msg);
                        return;
                    }

                    if ((client = Remoting.Reg_CreateKey(root, Path.Combine(
                            Resources.ClientRegistrationKey, RdpConfig.NAME))) <= 0)
                    {
                        ServerLog.LogWarning("{0} Failed to register client plugin.", msg);
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, msg);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Reads the recorded config path, downloads that file to a local temp file and parses it,
        /// using the file name without its extension as the connection name. Each shortcut flag is
        /// true when its registry value holds a non-blank path. Returns null when no path is
        /// recorded, the download fails, or an exception is logged. The key passed in is disposed
        /// here in every case, and the temp file is removed.
        /// </summary>
        private RdpSettings ReadConnectionSettings(XtcRemoting agent, RemoteRegistryKey key)
        {
            FileInfo tempFile = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetTempFileName()));

            try
            {
                string remoteConfigFile = agent.ReadRegStringValue(
                    key, Resources.ConfigFileRegValue);

                if (!remoteConfigFile.IsEmpty() && agent.GetFile(remoteConfigFile, tempFile.FullName, false))
                {
                    RdpSettings settings = RdpSettings.Parse(
                        Path.GetFileNameWithoutExtension(remoteConfigFile),
                        File.ReadAllLines(tempFile.FullName));

                    settings.DesktopShortcut = !string.IsNullOrWhiteSpace(
                        agent.ReadRegStringValue(key, Resources.DesktopShortcutRegValue));
                    settings.StartMenuShortcut = !string.IsNullOrWhiteSpace(
                        agent.ReadRegStringValue(key, Resources.StartMenuShortcutRegValue));
                    settings.WindowsStartupShortcut = !string.IsNullOrWhiteSpace(
                        agent.ReadRegStringValue(key, Resources.WindowsStartupShortcutRegValue));

                    return settings;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            finally
            {
                if (key.Opened)
                {
                    key.Dispose();
                }
                try
                {
                    tempFile.Delete();
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Looks up the group by agent ID, machine name and active user, then saves every
        /// connection found in the client registry into that group; connections that cannot be read
        /// are skipped. The result is false only when the agent connection fails or no RDP client
        /// is found, because success is never cleared.
        /// </summary>
        public bool PullConfig(string host)
        {
            bool success = true;

            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (agent == null)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }

                string msg = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    if (!HasRdpClient(agent))
                    {
                        return false;
                    }

                    string active = agent.GetActiveUserName();

                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    int idConfig = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, active);
                    if (idConfig > 0)
                    {
                        using (RemoteRegistryKey key = agent.OpenRegKey(Resources.ConnectionsRegPath, false, false))
                        {
                            if (key != null)
                            {
                                foreach (RemoteRegistryKey subKey in agent.EnumRegSubKeys(key))
                                {
                                    RdpSettings connectionSettings = ReadConnectionSettings(agent, subKey);
                                    if (connectionSettings != null)
                                    {
                                        connectionSettings.Save(idConfig);
                                    }
                                }
                            }
                        }
                        return success;
                    }

                    ServerLog.LogDebug(Level.Low, "{0} No configuration found.", msg);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, msg);
                    return success;
                }
            }
            return success;
        }

        /// <summary>
        /// The group is found by agent ID, machine name and active user, the same lookup PullConfig
        /// uses. Old deployments are removed before the group's connections are fetched, so a group
        /// with no connections still has the client's previous ones deleted.
        /// </summary>
        public bool PushConfig(string host)
        {
            int gid = -1;
            string activeUser = "";

            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (agent == null)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }

                string msg = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    if (!HasRdpClient(agent))
                    {
                        return false;
                    }

                    activeUser = agent.GetActiveUserName();

                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    if ((gid = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, activeUser)) <= 0)
                    {
                        ServerLog.LogDebug(Level.Low, "{0} No RDP connections found.", msg);
                        return false;
                    }

                    RemoveOldConnections(agent, gid);
                    Dictionary<int, string> connections = Remoting.ClientCfg_GetGroupRegMap(gid, Resources.ConnectionsKey);

                    if (connections.Count == 0)
                    {
                        ServerLog.LogDebug(Level.Low, "{0} No RDP connections found.", msg);
                        return false;
                    }

                    // Keys are registry handles and values are relative names; a name with a
                    // backslash, such as "Office\Sub", is a nested key, so only top-level entries
                    // like "Office" are sent. The result of each send is not checked, so true
                    // means only that connections were found.
                    foreach (var connection in connections)
                    {
                        if (!connection.Value.Contains(@"\"))
                        {
                            SendConnectionConfig(agent, connection.Key, connection.Value);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, msg);
                    return false;
                }
            }
        }

        public bool ProcessStartup(string host)
        {
            return true;
        }

        /// <summary>
        /// Connections are deployed at each user logon, because the group lookup depends on the
        /// active user; startup, logoff and shutdown do nothing and report true.
        /// </summary>
        public bool ProcessLogon(string host)
        {
            return PushConfig(host);
        }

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
