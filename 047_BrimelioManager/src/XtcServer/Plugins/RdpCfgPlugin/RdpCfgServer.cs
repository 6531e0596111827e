/*
 * Pushes Remote Desktop connection files and their shortcuts from server-side registry data to a
 * client agent, and removes ones that were deleted. RegisterClient and PushConfig each open an
 * agent connection for the host and check for the RDP client executable with HasRdpClient. They
 * close that connection before returning. PushConfig, which also runs on logon, starts the
 * remoting client if needed and finds the user's group. It then calls RemoveOldConnections, and
 * for each connection turns its registry values into a temporary .rdp file with GenerateRdpFile,
 * sends it, and follows it with a shortcut built by GenerateRdpShortcut. RegisterClient only opens
 * the plugin's registration key under the agent's group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.XtcServer.Plugins.RdpCfgPlugin
{
    public class RdpCfgServer : IXtcSrvPlugin
    {
        public static string _name = "RdpCfgServer";
        /// <summary>
        /// Remoting client used for group lookups and registry reads. RegisterClient and PushConfig
        /// start it if it is not running, and GenerateRdpFile relies on being called after that.
        /// </summary>
        RemotingClient _remoting = RemotingClient.GetInstance();

        public RdpCfgServer()
        {
        }

        /// <summary>
        /// Checks to see if the remote client has an RDP client installed
        /// </summary>
        public bool HasRdpClient(PelteVel.XtcRemoting agent)
        {
            // The first path segment is resolved as an environment variable on the agent and the
            // remaining segments are appended. For Windows\system32\mstsc.exe, the value of
            // Windows is joined with system32 and mstsc.exe. An empty or missing value means there
            // is no client.
            string exePath = Resources.RDP_CLIENT_PATH;
            string[] exeArr = exePath.Split(new char[] { '\\' });
            string root = agent.GetEnvVar(exeArr[0]);
            if (String.IsNullOrEmpty(root)) return false;
            for (int i = 1; i < exeArr.Length; i++) root = Path.Combine(root, exeArr[i]);
            return agent.PathExists(root);
        }

        /// <summary>
        /// Writes each value of registry key keyid to a new temporary file, one line per value.
        /// DWORD values (type 4) become name:i:number and string values (type 1) become
        /// name:s:text; other types leave just name:. For example, a DWORD desktopwidth of 1024
        /// becomes desktopwidth:i:1024. The caller owns the file and must delete it. On any
        /// exception the error is logged, tmpFileName is set to empty and false is returned.
        /// </summary>
        private bool GenerateRdpFile(int keyid, out string tmpFileName)
        {
            try
            {
                tmpFileName = Path.GetTempFileName();
                FileInfo fi = new FileInfo(tmpFileName);
                fi.Attributes = FileAttributes.Temporary;
                StreamWriter writer = File.AppendText(tmpFileName);
                ArrayList alName = _remoting.Reg_EnumerateValues(keyid);
                RegistryValue regVal = null;
                foreach (string name in alName)
                {
                    // The Shortcuts value is kept out of the file; PushConfig reads shortcut
                    // choices from a Shortcuts key instead.
                    if (name == Resources.SHORTCUTS) continue;
                    // Values that cannot be read are skipped rather than failing the whole file.
                    if ((regVal = _remoting.Reg_GetValue(keyid, name)) == null) continue;
                    string strToWrite = name + ":";
                    if (regVal.Type == 4) strToWrite += "i:" + regVal.DWord;
                    else if (regVal.Type == 1) strToWrite += "s:" + regVal.Value;
                    writer.WriteLine(strToWrite);
                }
                writer.Flush();
                writer.Close();
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Failed to generate RDP file. (" + ex.Message + ")");
                tmpFileName = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds connName.lnk in the local temp directory, pointing at target, which here is the
        /// remote .rdp path. The icon is taken from target and the working directory is set to its
        /// folder. Errors are logged and reported as false with an empty name.
        /// </summary>
        private bool GenerateRdpShortcut(out string tmpFileName, string connName, string target)
        {
            MgrShortcut shortcut = null;
            try
            {
                tmpFileName = Path.Combine(Path.GetTempPath(), connName + ".lnk");
                shortcut = new MgrShortcut(tmpFileName, target);
                shortcut.IconLocation = target;
                shortcut.Description = "Microsoft RDP Connection";
                shortcut.WorkingDirectory = Path.GetDirectoryName(target);
                shortcut.Create();
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Failed to create shortcut. (" + ex.Message + ")");
                tmpFileName = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes from the agent the shortcuts and .rdp files of every connection named in the
        /// group's removed-connections map. For each name, four shortcut locations are checked for
        /// name.lnk, and then name.rdp under the RDP file path. A failed delete is logged and the
        /// loop carries on.
        /// </summary>
        void RemoveOldConnections(int grpId, PelteVel.XtcRemoting agent)
        {
            string preMsg = "(" + agent.RemoteAddress + ") ";
            string rdpFile = "";
            string rdpLink = "";
            string[] pathArr = null;

            string[] userShortPathArr = new string[] {
                Resources.ALL_USERS_DESKTOP,
                Resources.ALL_USERS_START_MENU,
                Resources.USER_DESKTOP,
                Resources.USER_START_MENU
            };

            Dictionary<int, string> removedConnDict = null;
            // find removed connections
            removedConnDict = _remoting.ClientCfg_GetGroupRegMap(grpId, Resources.REMOVED_CONNECTIONS_KEY);
            switch (removedConnDict.Count)
            {
            case 0: return;
            default: break;
            }

            // look for removed connections
            foreach (KeyValuePair<int, string> kvp in removedConnDict)
            {
                // check for shortcuts and translate path types to real paths
                foreach (string shortPath in userShortPathArr)
                {
                    // Only the first two segments take part. For %USERPROFILE%\Desktop and a
                    // connection Server1, the user's value of %USERPROFILE% is joined with Desktop
                    // and Server1.lnk.
                    pathArr = shortPath.Split(new char[] { '\\' });
                    if (pathArr.Length >= 2)
                    {
                        rdpLink = Path.Combine(Path.Combine(agent.GetUserEnvVar(pathArr[0]), pathArr[1]), kvp.Value + ".lnk");
                        if (agent.PathExists(rdpLink))
                        {
                            switch (agent.DeleteFile(rdpLink))
                            {
                            case false:
                                ServerLog.LogError(preMsg + "Failed to delete remote file \"" + rdpLink + "\"");
                                break;
                            default: break;
                            }
                        }
                    }
                }

                // remove the rdp file
                rdpFile = Path.Combine(Resources.RDP_FILE_PATH, kvp.Value + ".rdp");
                if (agent.PathExists(rdpFile))
                {
                    switch (agent.DeleteFile(rdpFile))
                    {
                    case false:
                        ServerLog.LogError(preMsg + "Failed to delete remote file \"" + rdpFile + "\"");
                        break;
                    default: break;
                    }
                }
            }
        }

        public string GetName()
        {
            return _name;
        }

        /// <summary>
        /// Marks the agent as having this plugin by opening a key named after RdpConfig._name under
        /// the client registration key of the agent's group. Nothing is done when the RDP client is
        /// absent, and lookup failures are only logged as warnings.
        /// </summary>
        public void RegisterClient(string host)
        {
            string preMsg = "(" + host + ") ";
            int grpId = -1, regId = -1;

            PelteVel.XtcRemoting agent = null;
            if ((agent = PelteVel.XtcRemoting.Instance(host)) == null)
            {
                ServerLog.LogError(preMsg + "RPC connection failed.");
                return;
            }

            if (HasRdpClient(agent))
            {
                if (_remoting.Running == false) _remoting.Start();
                // The group is found by XTC ID alone, with empty computer and user. Reg_OpenRoot
                // runs only if a group was found, and -1 from either call marks failure.
                if ((grpId = _remoting.UserGroup_FindGroupId(agent.GetXtcIdString(), "", "")) == -1 ||
                    (regId = _remoting.Reg_OpenRoot(grpId)) == -1)
                {
                    ServerLog.LogWarning(preMsg + "Failed to find client ID.");
                }
                else
                {
                    if (_remoting.Reg_OpenKey(regId, Path.Combine(Resources.ClientRegistrationKey, RdpConfig._name), true) == -1)
                    {
                        ServerLog.LogWarning(preMsg + "Failed to register client plugin.");
                    }
                }
            }
            agent.CloseConnection();
        }

        /// <summary>
        /// No pull is done; success is reported.
        /// </summary>
        public bool PullConfig(string host)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a group and at least one connection were found, even if single
        /// files fail to send. A failed connection, a missing RDP client, an unknown group or an
        /// empty connection map gives false.
        /// </summary>
        public bool PushConfig(string host)
        {
            string preMsg = "(" + host + ") ";
            PelteVel.XtcRemoting agent;

            int grpId = -1, keyId = -1;
            string computer = "", user = "";

            string rdpFile = "";
            string rdpFileRemote = "";
            string rdpLink = "";
            string rdpLinkRemote = "";

            Dictionary<int, string> remoteMap = null;
            RegistryValue useShortcutVal = null;

            if ((agent = PelteVel.XtcRemoting.Instance(host)) == null)
            {
                ServerLog.LogError(preMsg + "RPC connection failed.");
                return false;
            }
            if (HasRdpClient(agent) == false)
            {
                agent.CloseConnection();
                return false;
            }

            computer = agent.GetComputerNameW();
            user = agent.GetActiveUserName();
            if (_remoting.Running == false) _remoting.Start();

            // Unlike RegisterClient, this lookup also passes the computer and active user names.
            if ((grpId = _remoting.UserGroup_FindGroupId(agent.GetXtcIdString(), computer, user)) == -1)
            {
                ServerLog.LogWarning(preMsg + "No RDP connections found.");
            }
            else
            {
                // remove connections from agent
                RemoveOldConnections(grpId, agent);

                // find other connections
                remoteMap = _remoting.ClientCfg_GetGroupRegMap(grpId, Resources.CONNECTIONS_KEY);
                switch (remoteMap.Count)
                {
                case 0:
                    ServerLog.LogWarning(preMsg + "No RDP connections found.");
                    break;
                default:
                    foreach (KeyValuePair<int, string> kvp in remoteMap)
                    {
                        if (kvp.Value.Contains("\\")) continue; // host group user override
                        if (!GenerateRdpFile(kvp.Key, out rdpFile)) continue;
                        if (String.IsNullOrEmpty(rdpFile)) continue;

                        rdpFileRemote = Path.Combine(Resources.RDP_FILE_PATH, kvp.Value + ".rdp");
                        // The local temp file is deleted whether or not the send succeeds. On
                        // failure, this connection's shortcuts are skipped.
                        switch (agent.SendFile(rdpFile, rdpFileRemote, true, false))
                        {
                        case false:
                            ServerLog.LogMessage(preMsg + "Failed to send \"" + rdpFile + "\" to remote path \"" + rdpFileRemote + "\"");
                            File.Delete(rdpFile);
                            continue;
                        default:
                            File.Delete(rdpFile);
                            break;
                        }

                        // Shortcut choices live in a Shortcuts key under the connection's key;
                        // without that key no shortcut work is done.
                        if ((keyId = _remoting.Reg_OpenKey(kvp.Key, Resources.SHORTCUTS, false)) == -1) continue;
                        ArrayList alNames = _remoting.Reg_EnumerateValues(keyId);
                        switch (alNames.Count)
                        {
                        case 0: break;
                        default:
                            // One local shortcut is built per connection and copied to each
                            // location. If it cannot be made, this connection's shortcut step
                            // ends.
                            if (!GenerateRdpShortcut(out rdpLink, kvp.Value, rdpFileRemote) || String.IsNullOrEmpty(rdpLink)) continue;
                            foreach (string name in alNames)
                            {
                                // Reg_GetValue can return null; such entries are skipped.
                                if ((useShortcutVal = _remoting.Reg_GetValue(keyId, name)) == null) continue;
                                // Each value name is a location such as %USERPROFILE%\Desktop. It
                                // is resolved as in RemoveOldConnections from its first two
                                // segments, with the link's file name appended.
                                string[] pathArr = name.Split(new char[] { '\\' });
                                if (pathArr.Length >= 2)
                                {
                                    rdpLinkRemote = Path.Combine(Path.Combine(agent.GetUserEnvVar(pathArr[0]), pathArr[1]), Path.GetFileName(rdpLink));
                                    // A DWORD of 1 sends the shortcut to that location. Any other
                                    // value deletes an existing one, so turning a location off
                                    // removes the link on the next push.
                                    switch (useShortcutVal.DWord)
                                    {
                                    case 1:
                                        switch (agent.SendFile(rdpLink, rdpLinkRemote, true, true))
                                        {
                                        case false:
                                            ServerLog.LogMessage(preMsg + "Failed to send \"" + rdpLink + "\" to remote path \"" + rdpLinkRemote + "\"");
                                            break;
                                        default: break;
                                        }
                                        break;
                                    default:
                                        if (agent.PathExists(rdpLinkRemote))
                                        {
                                            switch (agent.DeleteFile(rdpLinkRemote))
                                            {
                                            case false:
                                                ServerLog.LogError(preMsg + "Failed to delete remote file \"" + rdpLinkRemote + "\"");
                                                break;
                                            default: break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            // The local link is removed only after every location has been
                            // handled.
                            File.Delete(rdpLink);
                            break;
                        }
                    }
                    agent.CloseConnection();
                    return true;
                }
            }
            agent.CloseConnection();
            return false;
        }

        /// <summary>
        /// Startup needs no work and reports success.
        /// </summary>
        public bool ProcessStartup(string host)
        {
            return true;
        }

        /// <summary>
        /// Each logon runs a full push, including removal of deleted connections.
        /// </summary>
        public bool ProcessLogon(string host)
        {
            return this.PushConfig(host);
        }

        public bool ProcessLogoff(string host)
        {
            // current setup doesn't require any special handling
            return true;
        }

        /// <summary>
        /// Shutdown needs no work and reports success.
        /// </summary>
        public bool ProcessShutdown(string host)
        {
            return true;
        }
    }
}
