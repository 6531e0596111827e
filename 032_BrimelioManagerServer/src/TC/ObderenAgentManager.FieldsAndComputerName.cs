/*
 * Renames a registered thin client and records the new name on the server. SetComputerName checks
 * the client, picks a host (the live connection's host string or the last known IP), and reads the
 * client's current name with GetInfo. It then holds the client's id lock and takes one of two
 * paths. If the client supports the set_name CGI method, that method does the rename. Otherwise
 * the client's configuration text file is downloaded, edited, uploaded and frozen. Either success
 * path updates the database name and can trigger a shutdown; SetCfgComputerName mirrors the name
 * into the server-side configuration for clients without XML configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;
using System.Collections.Concurrent;

namespace Brimelio.Manager.Server.TC
{
    internal partial class ObderenAgentManager
    {
        #region Static Fields
        /// <summary>
        /// These mutexes are unnamed, so they only coordinate threads inside this server process;
        /// being static, one instance of each is shared by every caller.
        /// </summary>
        private static Mutex _getConfigMutex = new Mutex();
        private static Mutex _sendConfigMutex = new Mutex();
        private static Mutex _findFwHostMutex = new Mutex();
        /// <summary>
        /// File-name lists shared by the configuration transfer code of this partial class; they
        /// are static arrays, so their contents are seen by every caller.
        /// </summary>
        private static string[] TAR_FILES = { "files.tar.gz", "mozillaCfg.tar.gz" };
        private static string[] CITRIX_FILES = { "appsrv.ini", "wfclient.ini" };
        private static string[] OPTIONAL_FILES = { "editions", "Info.txt", "Sessions.txt", "javacache.tar.gz" };
        private static string[] EXCLUDE_KEYS = { "properties", "xprop" };

        /// <summary>
        /// Matches "wp", one or more digits and ".jpg", for example "wp12.jpg"; it is not anchored,
        /// so it also matches inside a longer name such as "xwp3.jpg.bak".
        /// </summary>
        private static readonly Regex RxDefaultWp = new Regex(@"wp[0-9]+\.jpg");
        /// <summary>
        /// Captures a number in angle brackets as code and the rest of the line as msg; for example
        /// "&lt;3&gt;Done" gives code "3" and msg "Done".
        /// </summary>
        private static Regex rxUpgLogEntry = new Regex(@"<(?'code'\d+)>(?'msg'.+)");
        /// <summary>
        /// Captures a word, a colon and one whitespace character, then another word; for example
        /// "yes: set_name" gives secured "yes" and name "set_name".
        /// </summary>
        private static Regex rxMethodEntry = new Regex(@"(?'secured'\w+):\s(?'name'\w+)");

        // Regular expression for extracting MD5 hash from MD5SUMS files
        static readonly Regex rxMd5Checksum = new Regex(@"(?'md5Value'[a-fA-F0-9]{32})", RegexOptions.Compiled);

        /// <summary>
        /// Read once when the type is initialized, so later changes to DiscoveryTimeout in the
        /// settings are not picked up by this field.
        /// </summary>
        private static int _timeout = MgrSettings.Instance.DiscoveryTimeout;
        #endregion

        /// <summary>
        /// Writes the new host name into the server-side registry configuration of a client that
        /// lacks XML configuration; XML-capable clients return true at once and nothing is written.
        /// For the rest, the client's configuration group and its registry root must both resolve
        /// to positive ids, or the method logs a warning and returns false. The name is then
        /// written under two keys, and only the key written second decides the result.
        /// </summary>
        public static bool SetCfgComputerName(ThinClient tc, string name)
        {
            // -1 marks that no registry key has been created yet; a key counts as created only
            // when CreateKey returns a positive id.
            int recordId = -1;
            if (tc.SupportsXmlConfig)
            {
                return true;
            }
            else
            {
                // A result of zero or less means the client belongs to no configuration group.
                int cid = DAOConfigGroup.FindThinClient(tc.Id);

                if (cid <= 0)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);

                    return false;
                }

                int rootId = MgrRegistry.OpenOrCreateRoot(cid);
                if (rootId <= 0)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);

                    return false;
                }

                // Both branches write the same two values and differ only in order. Here the V10
                // key decides the result, and a failure to create the V9 key above it is ignored.
                if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16))
                {
                    // Changes take effect on next bootup
                    if (0 < (recordId = MgrRegistry.CreateKey(rootId, V9_HOSTNAME_KEY)))
                    {
                        MgrRegistry.SetValue(recordId, RegistryValueKind.String, V9_HOSTNAME_VALUE, name);
                    }
                    if (0 < (recordId = MgrRegistry.CreateKey(rootId, V10_COMPNAME_KEY)))
                    {
                        MgrRegistry.SetValue(recordId, RegistryValueKind.String, V10_COMPNAME_VALUE, name);
                        return true;
                    }
                }
                else
                {
                    // Changes take effect on next bootup
                    if (0 < (recordId = MgrRegistry.CreateKey(rootId, V10_COMPNAME_KEY)))
                    {
                        MgrRegistry.SetValue(recordId, RegistryValueKind.String, V10_COMPNAME_VALUE, name);
                    }
                    // In this branch the V9 key is written second, so it alone decides the result.
                    if (0 < (recordId = MgrRegistry.CreateKey(rootId, V9_HOSTNAME_KEY)))
                    {
                        MgrRegistry.SetValue(recordId, RegistryValueKind.String, V9_HOSTNAME_VALUE, name);
                        return true;
                    }
                }
            }
            // Reached when the deciding key could not be created, even if the other key was
            // written.
            return false;
        }
        /// <summary>
        /// Renames a live client and returns true only if the chosen rename path succeeds. Most
        /// failed checks log and return false, but a client whose id is already locked raises
        /// IdLockedException. Exceptions raised after the lock is taken are logged and turned into
        /// false.
        /// </summary>
        public static bool SetComputerName(ThinClient tc, string newName, bool reboot = true, int opId = 0,
            bool canDefer = false,
            int acceptTimeout = 0,
            int idlePeriod = 0,
            bool onReboot = false,
            int maxDeferralTime = 0)
        {
            // Stays false unless the CGI call, or the config upload, succeeds.
            bool result = false;

            int index = -1;
            string host = string.Empty;
            bool wsRelay = false;

            if (tc == null)
            {
                ServerLog.LogWarning("(New Name: '{0}') Specified client is null. Client may not be registered.", newName);

                return false;
            }

            // A live agent connection supplies both the host string and the WebSocket relay flag;
            // without one, the last IP is used and the relay flag stays false.
            ConnectionInfo cInfo = AgentConnections.GetInfo(tc.Id);
            if (cInfo != null)
            {
                host = cInfo.HostString;
                wsRelay = cInfo.UsingWsRelay;
            }
            else
            {
                host = tc.LastIP;
            }

            if (newName.IsEmpty())
            {
                ServerLog.LogDebug("({0}, {1}, {2}) New name is empty.", tc.Name, tc.Id, host);

                return false;
            }

            // Throws instead of returning false, so callers can tell a client that is busy with
            // another task apart from a failed rename.
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, host);

                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, host);

                return false;
            }
            // The host is replaced by the result of OndemandPort before any request goes to the
            // client, so GetInfo and every later call use that value.
            host = OndemandPort(tc, host);

            ServerLog.LogDebug("({0}, {1}, {2}) Renaming client to '{3}'...", tc.Name, tc.Id, host, newName);

            TzProduct prod = GetInfo(host);
            if (prod == null)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Unable to verify current client name.", tc.Name, tc.Id, host);

                return false;
            }

            // The comparison ignores case, so renaming a client named "PC01" to "pc01" is refused
            // as unnecessary.
            if (newName.EqualsIgnoreCase(prod.Name))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client does not need to be renamed.", tc.Name, tc.Id, host);

                return false;
            }

            // The finally block releases the lock on every path, including exceptions; on reboot
            // paths UnlockId is called once early and again in finally.
            try
            {
                // The lock is taken only after all checks have passed, so early returns never
                // leave the id locked.
                MgrThinClient.Instance.LockId(tc.Id);

                #region Named Methods

                if (SupportsMethod(host, MethodName.set_name))
                {
                    // Success depends on reboot
                    string response = string.Empty;
                    // Success needs both a true return from the CGI call and a non-empty response
                    // body; an empty reply counts as failure.
                    result = (HttpAgent.GetCgiResponse(false, host, MethodName.set_name.Cgi(), out response, new string[] { "name=" + newName }) && !response.IsEmpty());
                    if (result)
                    {
                        // Update to new name
                        DAOThinClient.UpdateName(tc.Id, newName);

                        // The return value is ignored, so the database name is updated even if the
                        // server-side config write fails.
                        SetCfgComputerName(tc, newName); //set all config under database

                        // The lock is released before the shutdown request is made, not after.
                        if (reboot)
                        {
                            MgrThinClient.Instance.UnlockId(tc.Id);
                            // Initiate the client shutdown
                            if (canDefer || idlePeriod > 0) // If defer or more constraint on idle period
                            {
                                // Either condition picks the deferrable path; for example canDefer
                                // false with idlePeriod 300 still uses DeferrableShutdown.
                                DeferrableShutdown(tc.Id, opId, true, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);
                            }
                            else
                            {
                                SystemShutdown(tc.Id, true);
                            }
                        }
                    }
                }

                #endregion Named Methods

                #region Text Files

                else
                {
                    // Temporary directory for the downloaded configuration files; it is deleted
                    // once the text-file path finishes without an exception.
                    string tmp = GetTempConfigPath(true);
                    // The version selects the format: the v10 branch edits the [system\tcname.cfg]
                    // section of the registry ini, the v9 branch edits sessions.conf.
                    if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16))
                    {
                        #region v10 Method

                        if (_GetConfigFiles_v10(host, tmp, wsRelay))
                        {
                            string path = PathExtensions.AppendPath(tmp, REGISTRY_INI);
                            if (File.Exists(path))
                            {
                                // Lines are read and written as ASCII, so any non-ASCII character
                                // in the file or in the new name is stored as '?'.
                                List<string> content = new List<string>(File.ReadAllLines(path, Encoding.ASCII));
                                if (content.Count > 0)
                                {
                                    // The header must equal the whole line, ignoring only case; a
                                    // header with trailing spaces is not found and the rename is
                                    // refused.
                                    index = content.FindIndex(x => x.Equals(@"[system\tcname.cfg]", StringComparison.OrdinalIgnoreCase));

                                    if (-1 < index)
                                    {
                                        // The scan stops at the next section header, at the end
                                        // of the file, or at the first name= line. If this
                                        // section has no name= line, one is added directly
                                        // after the section header.
                                        for (int i = index + 1; index >= 0 && i <= content.Count; i++)
                                        {
                                            // Worked case: for lines "[system\tcname.cfg]",
                                            // "name=1old", "[x]" the header is at 0, i=1 matches
                                            // name= and becomes "name=1" plus the new name. For
                                            // lines "[system\tcname.cfg]", "[x]", i=1 is a header,
                                            // so the line is inserted at 1. Because i runs up to
                                            // Count, one of the two branches always runs.
                                            if (i == content.Count || (content[i].StartsWith("[") && content[i].EndsWith("]")))
                                            {
                                                // Insert the value directly after the section header
                                                content.Insert(index + 1, "name=1" + newName);
                                                break;
                                            }
                                            else if (content[i].StartsWith("name=", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Replace the existing value
                                                content[i] = "name=1" + newName;
                                                break;
                                            }
                                        }

                                        // The edited file overwrites the downloaded copy in place,
                                        // and that copy is what the upload sends.
                                        File.WriteAllLines(path, content.ToArray(), Encoding.ASCII);

                                        // Assigning inside the condition makes the upload's
                                        // outcome the method result, so a failed upload returns
                                        // false even though the file was edited.
                                        if (result = _PutConfigFiles_v10(host, tmp, wsRelay))
                                        {
                                            // Reconfigure the client
                                            _Freeze(host);

                                            // Update to new name
                                            DAOThinClient.UpdateName(tc.Id, newName);

                                            // Unlike the named-method path, this path always shuts
                                            // down at once; canDefer, idlePeriod and the other
                                            // deferral arguments are not consulted.
                                            if (reboot)
                                            {
                                                MgrThinClient.Instance.UnlockId(tc.Id);
                                                // Initiate the client shutdown
                                                SystemShutdown(tc.Id, true);
                                            }
                                        }
                                        else
                                        {
                                            ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration files to client.", tc.Name, tc.Id, host);
                                        }
                                    }
                                    else
                                    {
                                        // The section header was not found, so nothing is written
                                        // or uploaded.
                                        ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because retrieved configuration may be corrupt.", tc.Name, tc.Id, host);
                                    }
                                }
                                else
                                {
                                    // An empty downloaded file is treated the same as a missing
                                    // section.
                                    ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because retrieved configuration may be corrupt.", tc.Name, tc.Id, host);
                                }
                            }
                            else
                            {
                                ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because configuration does not exist.", tc.Name, tc.Id, host);
                            }
                        }
                        else
                        {
                            ServerLog.LogWarning("({0}, {1}, {2}) Unable to obtain configuration files from client.", tc.Name, tc.Id, host);
                        }

                        #endregion v10 Method
                    }
                    else
                    {
                        #region v9 Method

                        // The v9 branch uses the non-v10 transfer helpers and the same
                        // insert-or-replace scan, but on the HOSTNAME= key of sessions.conf.
                        if (_GetConfigFiles(host, tmp, wsRelay))
                        {
                            string path = PathExtensions.AppendPath(tmp, "sessions.conf");
                            if (File.Exists(path))
                            {
                                List<string> content = new List<string>(File.ReadAllLines(path, Encoding.ASCII));
                                if (content.Count > 0)
                                {
                                    // Exact whole-line match on the registry section header,
                                    // ignoring case.
                                    index = content.FindIndex(x => x.Equals(@"[HKEY_LOCAL_MACHINE\Software\CompuMaster\Network]", StringComparison.OrdinalIgnoreCase));

                                    if (-1 < index)
                                    {
                                        // Stops at the next header or the end of the file to
                                        // insert, or at the first HOSTNAME= line to replace, as in
                                        // the v10 branch.
                                        for (int i = index + 1; index >= 0 && i <= content.Count; i++)
                                        {
                                            if (i == content.Count || (content[i].StartsWith("[") && content[i].EndsWith("]")))
                                            {
                                                // Insert the value directly after Hostname section
                                                content.Insert(index + 1, "HOSTNAME=1" + newName);
                                                break;
                                            }
                                            else if (content[i].StartsWith("HOSTNAME=", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Replace the existing value
                                                content[i] = "HOSTNAME=1" + newName;
                                                break;
                                            }
                                        }

                                        File.WriteAllLines(path, content.ToArray(), Encoding.ASCII);

                                        // The result takes the upload's outcome; freeze, database
                                        // update and shutdown follow only on success.
                                        if (result = _PutConfigFiles(host, tmp, wsRelay))
                                        {
                                            // Reconfigure the client
                                            _Freeze(host);

                                            // Update to new name
                                            DAOThinClient.UpdateName(tc.Id, newName);

                                            if (reboot)
                                            {
                                                MgrThinClient.Instance.UnlockId(tc.Id);
                                                // Initiate the client shutdown
                                                SystemShutdown(tc.Id, true);
                                            }
                                        }
                                        else
                                        {
                                            ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration files to client.", tc.Name, tc.Id, host);
                                        }
                                    }
                                    else
                                    {
                                        ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because retrieved configuration may be corrupt.", tc.Name, tc.Id, host);
                                    }
                                }
                                else
                                {
                                    ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because retrieved configuration may be corrupt.", tc.Name, tc.Id, host);
                                }
                            }
                            else
                            {
                                ServerLog.LogWarning("({0}, {1}, {2}) Unable to rename client because configuration does not exist.", tc.Name, tc.Id, host);
                            }
                        }
                        else
                        {
                            ServerLog.LogWarning("({0}, {1}, {2}) Unable to obtain configuration files from client.", tc.Name, tc.Id, host);
                        }

                        #endregion v9 Method
                    }

                    // Cleanup
                    Toolkit.IOHelper.DeleteDirectory(tmp);
                }

                #endregion Text Files
            }
            catch (Exception ex)
            {
                // Any exception thrown after the lock is taken is logged here and reported as
                // false; IdLockedException is thrown before this try and so reaches the caller.
                ServerLog.LogException(ex, true, "({0}, {1}, {2})", tc.Name, tc.Id, host);
                result = false;
            }
            finally
            {
                // Runs on every exit from the try, so the id is never left locked by this method.
                MgrThinClient.Instance.UnlockId(tc.Id);
            }

            return result;
        }
        /// <summary>
        /// Looks the client up by id and returns false if it is not registered; otherwise it passes
        /// every argument unchanged to the ThinClient overload.
        /// </summary>
        public static bool SetComputerName(string id, string newName, bool reboot = true, int opId = 0,
           bool canDefer = false,
           int acceptTimeout = 0,
           int idlePeriod = 0,
           bool onReboot = false,
           int maxDeferralTime = 0)
        {
            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);

                return false;
            }

            return SetComputerName(tc, newName, reboot, opId, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
        }
    }

    /// <summary>
    /// Pairs an address with the event used to signal that its discovery work has finished. The
    /// event is held by reference, so a Set through this object is seen by whoever created the
    /// event.
    /// </summary>
    public class DiscoveryState
    {
        public string address;
        public ManualResetEvent doneEvent;

        public DiscoveryState(string address, ManualResetEvent doneEvent)
        {
            this.address = address;
            this.doneEvent = doneEvent;
        }
    }
}
