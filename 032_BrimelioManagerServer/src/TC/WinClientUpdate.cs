/*
 * Manages Windows client update packages: each update is a database record plus a folder of files
 * named after it under the share's repository folder. The CRUD methods keep record and folder in
 * step. Execute and ExecuteTzSa run an update on one thin client through two different agent
 * connections. Both lock the client entry and unlock it in a finally block. Both check that the
 * update name resolves to a path inside the repository folder before touching files, then stage
 * the payload on the client, build a command line and run it. Afterwards they may commit EWF
 * (Execute only), clean up and reboot. Export and Import move a record and its folder in and out
 * of a single archive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Linq;

using Microsoft.VisualBasic.FileIO;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.PelteVel;
using TSA = Brimelio.SecureAgent;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Windows client update utility class.
    /// </summary>
    public static class WinClientUpdate
    {
        #region Constants

        /// <summary>
        /// Extension of the key=value settings file that Export writes into the archive and that
        /// Import looks for among the archive entries.
        /// </summary>
        private const string EXPORT_CFG_EXT = ".cfg";

        /// <summary>
        /// Extension forced onto export archive names unless the given name already ends with it,
        /// compared case-insensitively.
        /// </summary>
        private const string ARCHIVE_EXT = ".tzu";

        /// <summary>
        /// Command line placeholder that gets replaced with the actual update file.
        /// </summary>
        public const string UPDATE_FILE_PLACEHOLDER = "<update_file>";

        /// <summary>
        /// Timeout handed to MgrDiscovery.WaitForOffline after a reboot request, in whatever unit
        /// that method expects.
        /// </summary>
        private const int DEFAULT_WAIT_TIMEOUT = 180;

        #endregion

        #region Private static methods

        /// <summary>
        /// Maps a file name to an UpdateFileType through its extension, as text with the leading
        /// dot, and falls back to Unknown when the name is empty, has no extension or the extension
        /// does not parse. TryParseUpdateFileType uses the same logic but reports success
        /// separately.
        /// </summary>
        private static UpdateFileType ParseUpdateFileType(string filename)
        {
            if (!filename.IsEmpty())
            {
                var extension = Path.GetExtension(filename);
                UpdateFileType fileType;
                if (!extension.IsEmpty() && EnumHelper.TryParse(extension, out fileType))
                {
                    return fileType;
                }
            }

            return UpdateFileType.Unknown;
        }

        /// <summary>
        /// Accepts a name only if it resolves to a path strictly inside the repository folder.
        /// Every method that builds a folder path from an update name calls this first.
        /// </summary>
        private static bool IsRepositoryFolderName(string name)
        {
            if (name.IsEmpty()) return false;

            // The base is normalised to end in exactly one separator. Without that, a sibling
            // folder whose name merely starts with the repository folder name would pass the
            // StartsWith test.
            var baseDir = Path.GetFullPath(Path.Combine(ShareSettings.Instance.SharePath, DirConst.WINUPDATES.Value))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.Combine returns the second argument unchanged when it is rooted, and
            // GetFullPath collapses ".." segments. An absolute name or one like "..\Other"
            // therefore resolves outside the base and fails the test below.
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, name));

            // The strict length check rejects a name that resolves to the base folder itself.
            // Example: with base "C:\share\WINUPDATES\", the name "Pkg1" gives
            // "C:\share\WINUPDATES\Pkg1" and passes. "..\Other" gives "C:\share\Other" and fails.
            return fullPath.Length > baseDir.Length && fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resolves update file type based upon the update file extension.
        /// </summary>
        /// <param name="filename">Full filename including path and extension which should denote update file type.</param>
        /// <param name="fileType">Out parameter that will hold the determined <see cref="UpdateFileType"/> if returned <c>true</c>.</param>
        /// <returns>Flag indicating success, true if determined, false if filename was null/empty or wasn't able to parse <see cref="UpdateFileType"/> from update file extension.</returns>
        public static bool TryParseUpdateFileType(string filename, out UpdateFileType fileType)
        {
            // The out value is Unknown on every failure path, so callers can read it even when
            // false is returned.
            fileType = UpdateFileType.Unknown;
            if (!filename.IsEmpty())
            {
                var extension = Path.GetExtension(filename);
                if (!extension.IsEmpty() && EnumHelper.TryParse(extension, out fileType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Formats command string based upon update file path and using <see cref="UpdateFileType"/> to return
        /// required command string for execution.
        /// </summary>
        /// <param name="fileType"><see cref="UpdateFileType"/> instance.</param>
        /// <param name="filePath">Update file path.</param>
        /// <returns>Command string to execute update file.</returns>
        /// <exception cref="ArgumentException">Thrown when method is passed <see cref="UpdateFileType.Unknown"/>.</exception>
        public static string FormatCommandString(this UpdateFileType fileType, string filePath)
        {
            // Unknown has no command template, so it is rejected before formatting.
            if (fileType == UpdateFileType.Unknown)
            {
                throw new ArgumentException(string.Format("Unsupported update file type: {0}", fileType));
            }

            // The enum's tag string is used as a format template with the file path substituted as
            // argument 0.
            return string.Format(fileType.GetTagString(), filePath);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get list of available update settings from repository database.
        /// </summary>
        /// <returns>List of <see cref="WinUpdate"/> records.</returns>
        public static List<WinUpdate> GetList()
        {
            // Thin pass-through to the data access layer; no share or folder access happens here.
            return DAOWinClientUpdate.GetList();
        }

        /// <summary>
        /// Checks if specified update setting exists.
        /// </summary>
        /// <param name="name">Name of update setting.</param>
        /// <returns>True if the update setting exists; otherwise false.</returns>
        public static bool Exists(string name)
        {
            return DAOWinClientUpdate.Exists(name);
        }

        /// <summary>
        /// Gets update settings from repository database by id.
        /// </summary>
        /// <param name="id">Id of update.</param>
        /// <returns><see cref="WinUpdate"/> instance if found; otherwise null.</returns>
        public static WinUpdate Get(int id)
        {
            return DAOWinClientUpdate.Get(id);
        }

        /// <summary>
        /// Gets update settings from repository database by name.
        /// </summary>
        /// <param name="name">Name of update.</param>
        /// <returns><see cref="WinUpdate"/> instance if found; otherwise null.</returns>
        public static WinUpdate Get(string name)
        {
            return DAOWinClientUpdate.Get(name);
        }

        /// <summary>
        /// Saves specified update settings to repository database.
        /// </summary>
        /// <param name="update"><see cref="WinUpdate"/> instance.</param>
        public static void Save(WinUpdate update)
        {
            // Update or Insert depending upon existence...
            if (Exists(update.Name))
            {
                // A record with this name already exists, so it is overwritten rather than
                // duplicated.
                DAOWinClientUpdate.Update(update);
            }
            else
            {
                // No record with this name exists yet, so a new one is inserted.
                DAOWinClientUpdate.Insert(update);
            }
        }

        /// <summary>
        /// Remove update settings from repository database by using name as a key.
        /// </summary>
        /// <param name="name">Name of update setting instance.</param>
        public static void Remove(string name)
        {
            // Path built with backslashes, so it assumes Windows-style share paths. It is computed
            // before the name check and only used after that check passes.
            var sharePath = ShareSettings.Instance.SharePath;
            var directory = string.Format(@"{0}\{1}\{2}", sharePath, DirConst.WINUPDATES.Value, name);

            // Remove from DB.
            DAOWinClientUpdate.Delete(name);

            // Also remove repository folder.
            try
            {
            // The database row is already deleted at this point. Every early return below only
            // skips the folder removal.
            if (!ShareSettings.Instance.ShareAccessible)
            {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                return;
            }

                // The folder is deleted only when the name resolves inside the repository folder,
                // so a name such as ".." cannot point the delete at the parent tree.
                if (!IsRepositoryFolderName(name))
                {
                    ServerLog.LogError("Invalid update name '{0}'.", name);
                    return;
                }

                // Share credentials are wrapped in a disposable impersonation scope. Disposing it
                // at the end of the using block ends any network impersonation started inside.
                using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    // Network impersonation is needed only for a UNC share on another machine.
                    // Local paths and local UNC paths are accessed with the process identity.
                    if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
                    {
                        try
                        {
                            impersonator.NetImpersonate();
                }
                catch (Exception ex)
                {
                            ServerLog.LogException(ex, true);
                    return;
                }
                    }

                    // Runs inside the impersonation scope so the delete uses the share credentials
                    // when they are in effect.
                    IOHelper.DeleteDirectory(directory);
                }
            }
            catch (Exception ex)
            {
                // Folder failures are logged and swallowed, so callers cannot tell that the record
                // was removed but the folder was not.
                ServerLog.LogException(ex, true, "Failed to remove update repository folder, '{0}'.", directory);
            }
        }

        /// <summary>
        /// Renames specified update setting and the associated repository folder.
        /// </summary>
        /// <param name="update"><see cref="WinUpdate"/> instance.</param>
        /// <param name="newName">New name to assign to update setting.</param>
        public static void Rename(WinUpdate update, string newName)
        {
            // Both folder paths are built from the name before update.Name is changed below.
            // oldName keeps the original for the later check.
            var sharePath = ShareSettings.Instance.SharePath;
            var directory = string.Format(@"{0}\{1}\{2}", sharePath, DirConst.WINUPDATES.Value, update.Name);
            var newDirectory = string.Format(@"{0}\{1}\{2}", sharePath, DirConst.WINUPDATES.Value, newName);
            var oldName = update.Name;

            // The new name is validated before anything changes, so an invalid name leaves the
            // record and folder untouched.
            if (!IsRepositoryFolderName(newName))
            {
                ServerLog.LogError("Invalid update name '{0}'.", newName);
                return;
            }

            // Remove from DB.
            DAOWinClientUpdate.Delete(update.Name);

            // Add back to DB with new name.
            update.Name = newName;
            // Save inserts under the new name, or updates if a record already carries it. The
            // caller's WinUpdate instance now holds the new name even if the folder move later
            // fails.
            Save(update);

            // Try to rename repository folder.
            try
            {
            // From here on only the folder is affected; the database already reflects the new
            // name.
            if (!ShareSettings.Instance.ShareAccessible)
            {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                    return;
                }

                // The old name is checked too, because the source of the move is built from it.
                if (!IsRepositoryFolderName(oldName))
                {
                    ServerLog.LogError("Invalid update name '{0}'.", oldName);
                    return;
                }

                using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    // Same rule as in Remove: impersonate only for a remote UNC share.
                    if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
                    {
                        try
                {
                            impersonator.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex, true);
                    return;
                }
            }

                    // A missing source folder is not an error; the rename then affects the
                    // database only.
                    if (Directory.Exists(directory))
                    {
                        // FileSystem.MoveDirectory with overwrite set merges into an existing
                        // target folder, replacing files with the same name.
                        FileSystem.MoveDirectory(directory, newDirectory, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged only. The database rename above has already taken
                // effect.
                ServerLog.LogException(ex, true, "Failed to rename update repository folder, '{0}' to '{1}'.", directory, newDirectory);
            }
        }

        /// <summary>
        /// Executes the specified update setting on the specified Brimelio Thin Client.
        /// </summary>
        /// <param name="tcid">Id of thin client to execute update on.</param>
        /// <param name="update"><see cref="WinUpdate"/> instance.</param>
        /// <returns>Flag indicating success.</returns>
        public static bool Execute(string tcid, WinUpdate update)
        {
            // Execute drives a legacy XtcRemoting agent connection. The payload reaches the client
            // either over a network drive mapped on the client or over the WebSocket relay (HTTP
            // download). The locals are declared up front because the finally block needs
            // mappedDrive, xtc and locked whatever path the method exits by.
            var sharePath = ShareSettings.Instance.SharePath;
            var shareUncPath = "";
            string driveLetter;
            ThinClient tc = null;
            XtcRemoting xtc = null;
            var success = false;
            var mappedDrive = "";
            // "." is the working directory passed to the process when the payload is not copied to
            // a client temp folder. It is replaced with the temp folder path when CopyToTemp is
            // set.
            var tempFolder = ".";
            var directory = "";
            var tempFilename = "";
            var commandLine = "";
            FileInfo updateFile = null;
            UpdateFileType fileType = UpdateFileType.Unknown;
            var exitCode = 0;
            // Becomes true only after LockId succeeds, so finally never unlocks an entry this call
            // did not lock, for example one another caller holds.
            var locked = false;

            try
            {
                // The UNC form of the share is what the client maps. It is read only when the
                // share is reachable.
                if (ShareSettings.Instance.ShareAccessible)
                {
                    shareUncPath = ShareSettings.Instance.ShareUncPath;
                }
                else
                {
                    ServerLog.LogError("'{0}' failed because unable to access share path \"{1}\".", update.Name, sharePath);
                    return false;
                }

                // Everything that touches the share, including the finally cleanup reached from
                // inside, runs within this impersonation scope.
                using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
                    {
                        try
                        {
                            impersonator.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex, true);
                            return false;
                        }
                    }

                    // Despite its name, driveLetter holds the server-side repository folder path
                    // under the share. It is created if missing and later used to list the package
                    // files.
                    driveLetter = Path.Combine(sharePath,DirConst.WINUPDATES.Value);
                    if (!Directory.Exists(driveLetter))
                    {
                        Directory.CreateDirectory(driveLetter);
                    }

                    // Lock TC entry.
                    if (MgrThinClient.Instance.IsLocked(tcid))
                    {
                        ServerLog.LogWarning("ID is locked. ({0})", tcid);
                        return false;
                    }

                    // Grabbing a copy of TC data so we can stop our lock quickly
                    tc = MgrThinClient.Instance.Get(tcid);
                    // The entry is checked for existence before locking, so an unknown id never
                    // leaves a lock behind.
                    if (null == tc)
            {
                        ServerLog.LogError("'{0}' Failed to load thin client entry '{1}'. The entry does not exist or the specified ID is invalid.", update.Name, tcid);
                        return false;
                    }

                    // Lock down this client so this connection goes perfectly.
                    MgrThinClient.Instance.LockId(tc.Id);
                    // Set right after LockId, so any return or exception from here on releases the
                    // lock in finally.
                    locked = true;
                    // The connection is opened by the original id string, while the lock used
                    // tc.Id. An unauthorized or failed connection returns false and finally
                    // unlocks.
                    xtc = XtcAgentManager.OpenConnection(tcid);
                    if ((null == xtc) || (!XtcAgentManager.IsAuthorized(xtc)))
                    {
                        return false;
                    }

                    // Test for if a user is logged in, and if GUI automation is intended
                    // For GUI automation, we need the ClientName for LogonUser API
                    if (xtc.IsUserLoggedOn() && (update.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount) && !string.IsNullOrWhiteSpace(xtc.GetActiveUserName()) && update.DomainName.IsEmpty())
                    {
                        // If currently logged on as user, automation "can be" supposed to be GUI automation
                        // If client was TRULY joined to a domain, it would be domain .... but good chance
                        // it is running in workgroup
                        update.DomainName = ".";
                    }

                    // if client is accessed over the internet
                    string httpTempPath = "";
                    string httpTempGuid = "";

                    // Relay clients download files over HTTP. Each run gets its own GUID-named
                    // folder under the HTTP root's WINUPDATES folder, so concurrent runs do not
                    // overwrite each other's files.
                    if (tc.UsingWsRelay)
                    {
                        Guid httpGuid = Guid.NewGuid();
                        httpTempGuid = httpGuid.ToString();

                        MgrSettings settings = MgrSettings.Instance;
                        // The HTTP root comes from MgrSettings, not from the share settings, so
                        // this folder may live outside the update repository.
                        String NxcWinUpdates = String.Format(@"{0}\{1}", settings.NxcHTTPRoot, DirConst.WINUPDATES.Value);
                        if (!Directory.Exists(NxcWinUpdates)) Directory.CreateDirectory(NxcWinUpdates);
                        httpTempPath = String.Format(@"{0}\{1}", NxcWinUpdates, httpTempGuid);
                        if (!Directory.Exists(httpTempPath)) Directory.CreateDirectory(httpTempPath);
                    }

                    // Copy distribution for execution on client
                    // ----------------------------------------------------------
                    if (!update.UpdateFile.IsEmpty())
                    {
                        // A relay client cannot map the share, so the mapping step is skipped
                        // entirely.
                        if ( tc.UsingWsRelay)
                        {
                            ServerLog.LogMessage("({0}, {1}) '{2}' Copy file using websocket, '{3}' -> '{4}'", tc.Name, tc.LastIP, update.Name, mappedDrive, shareUncPath);
                            // Forcing CopyToTemp sends relay runs through the per-file transfer
                            // loop below, the only path that delivers files to these clients. The
                            // change is made on the caller's WinUpdate instance.
                            update.CopyToTemp = true;
                        }
                        else
                        {
                        // Map a drive on the client
                            if (xtc.MapNetworkDrive(shareUncPath, Path.Combine(ShareSettings.Instance.Domain, ShareSettings.Instance.Username), ShareSettings.Instance.Password,
                            update.ExecutionLevel == ExecutionLevel.AsLoggedOnUser, out mappedDrive))
                        {
                            ServerLog.LogMessage("({0}, {1}) '{2}' Client successfully mapped network drive, '{3}' -> '{4}'", tc.Name, tc.LastIP, update.Name, mappedDrive, shareUncPath);
                        }
                        else
                        {
                            // The mapping is retried once with the IP-based UNC path. shareUncPath
                            // keeps that value for the rest of the run, including the CopyToTemp
                            // source paths.
                            ServerLog.LogWarning("({0}, {1}) '{2}' Client failed to map network drive, '{3}'. Attempting to map with IP address...", tc.Name, tc.IP, update.Name, shareUncPath);

                            // we tried with hostname, try again with ip
                            shareUncPath = ShareSettings.Instance.ShareIpUncPath;
                            // The last flag makes the client map the drive in the logged-on user's
                            // session when the update runs as that user, so the process can see
                            // the drive.
                            if (xtc.MapNetworkDrive(shareUncPath, Path.Combine(ShareSettings.Instance.Domain, ShareSettings.Instance.Username), ShareSettings.Instance.Password,
                                update.ExecutionLevel == ExecutionLevel.AsLoggedOnUser, out mappedDrive))
                            {
                                ServerLog.LogMessage("({0}, {1}) '{2}' Client successfully mapped network drive, '{3}' -> '{4}'", tc.Name, tc.LastIP, update.Name, mappedDrive, shareUncPath);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}) '{2}' Client failed to map network drive, '{3}'.", tc.Name, tc.LastIP, update.Name, shareUncPath);
                                return false;
                            }
                        }
                    }

                        // client now has a path to server
                        if (!IsRepositoryFolderName(update.Name))
                        {
                            // Checked only after the drive is mapped. A failure here returns, and
                            // finally still disconnects the mapped drive when WaitForExit or
                            // CopyToTemp is set.
                            ServerLog.LogError("({0}, {1}) Invalid update name '{2}'.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        // The stored UpdateFile is used only for its name and extension. The files
                        // actually run or copied come from the repository folder named after the
                        // update.
                        updateFile = new FileInfo(update.UpdateFile);
                        // Example: UpdateFile "setup.msi" gives Extension ".msi", which is parsed
                        // into an UpdateFileType. An unparsable extension leaves Unknown.
                        fileType = ParseUpdateFileType(updateFile.Extension);
                        // Default case: the client runs the file straight from its mapped drive,
                        // e.g. "Z:\<WINUPDATES>\<name>\setup.msi". For relay clients mappedDrive
                        // is empty, but CopyToTemp is forced, so this path is replaced below.
                        directory = string.Format(@"{0}\{1}\{2}", mappedDrive.TrimEnd(new char[] { '\\' }), DirConst.WINUPDATES.Value, update.Name);
                        tempFilename = Path.Combine(directory, updateFile.Name);

                        if (update.CopyToTemp)
                        {
                            // build temp folder
                            // ------------------------------------------------------
                            directory = string.Format(@"{0}\{1}\{2}", shareUncPath.TrimEnd(new char[] { '\\' }), DirConst.WINUPDATES.Value, update.Name);

                            // The temp folder lives on the client: the client's own TEMP variable
                            // plus a random name, created remotely through the agent.
                            tempFolder = Path.Combine(xtc.GetEnvVar("TEMP"), Path.GetRandomFileName());
                            if (!xtc.MakeDir(tempFolder))
                            {
                                ServerLog.LogError("({0}, {1}) '{2}' Failed to create client temp folder '{3}'.", tc.Name, tc.LastIP, update.Name, tempFolder);
                                return false;
                            }

                            // copy the update file...
                            // get list of files in update directory
                            var dirInfo = new DirectoryInfo(Path.Combine(driveLetter, update.Name));

                            // GetFiles without a search option lists only the top level, so
                            // subfolders of the package are not copied to the client.
                            foreach (FileInfo fileInfo in dirInfo.GetFiles())
                            {
                                var source = Path.Combine(directory, fileInfo.Name);
                                var dest = Path.Combine(tempFolder, fileInfo.Name);

                                if (tc.UsingWsRelay)
                                {
                                    ServerLog.LogMessage("({0}, {1}) '{2}' Transfer file '{3}' to client temp folder ('{4}' using the WebSocket).", tc.Name, tc.LastIP, update.Name, source, dest);

                                    // The relay source is the server-local repository folder, not
                                    // the UNC path in source, because the HTTP server serves files
                                    // from its own disk.
                                    string localDir = string.Format(@"{0}\{1}", driveLetter, update.Name);

                                    // The static upglock serializes these copies into the HTTP
                                    // folder across all concurrent Execute calls in the process.
                                    lock (upglock)
                                    {
                                        File.Copy(Path.Combine(localDir, fileInfo.Name),
                                                  Path.Combine(httpTempPath, fileInfo.Name), true);
                                    }

                                    // This executes the agent WSMessage for SendFile
                                    string httpuri = Uri.EscapeUriString(String.Format(@"/{0}/{1}/{2}", DirConst.WINUPDATES.Value, httpTempGuid, fileInfo.Name));  //path to fetch the file (without the App Domain)
                                    
                                    // The same GUID string names the wait handle and goes with the
                                    // send request. The loop blocks on that named handle until it
                                    // is signalled or 600000 ms (ten minutes) pass.
                                    Guid gv = Guid.NewGuid();
                                    string guidwait = gv.ToString();
                                    var WaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, guidwait);
                                    AgentConnections.SendFileWsRelay(tcid, fileInfo.Name, tempFolder, httpuri, guidwait);
                                    ServerLog.LogMessage("({0}, {1}) SendFileWsRelay '{2}' wait for response.", tc.Name, tc.LastIP, fileInfo.Name);
                                    // A timeout aborts the whole run without trying the remaining
                                    // files. The HTTP temp folder is not deleted on this path.
                                    if (!WaitHandle.WaitOne(Convert.ToInt32(600000)))
                                    {
                                        WaitHandle.Close();
                                        ServerLog.LogError("({0}, {1}) SendFileWsRelay '{2}' transfer timeout.", tc.Name, tc.LastIP, fileInfo.Name);
                                        return false;
                                    }
                                    else
                                    {
                                        WaitHandle.Close();
                                        ServerLog.LogMessage("({0}, {1}) SendFileWsRelay '{2}' transfer complete.", tc.Name, tc.LastIP, fileInfo.Name);
                                    }
                            }
                                else  // just copy files
                            if (xtc.CopyFile(source, dest))
                            {
                                        ServerLog.LogMessage("({0}, {1}) '{2}' Successfully copied update file '{3}' to client temp folder ('{4}').", tc.Name, tc.LastIP, update.Name, source, dest);
                                    }
                                    else
                                    {
                                        // A failed client-side copy is only logged; the loop goes
                                        // on with the other files and execution still follows.
                                        ServerLog.LogError("({0}, {1}) '{2}' Failed copy update file '{3}' to client temp folder ('{4}').", tc.Name, tc.LastIP, update.Name, source, dest);
                                    }
                                }  // end of for loop for files
                            // From here on the command refers to the copy in the client temp
                            // folder, not the one on the mapped drive.
                            tempFilename = Path.Combine(tempFolder, updateFile.Name);
                        }

                        ServerLog.LogDebug("({0}, {1}) '{2}' Executing '{3}'...", tc.Name, tc.LastIP, update.Name, tempFilename);

                        // Build executing command line...
                        // Build command line
                        if (fileType == UpdateFileType.RegFile && update.CommandLine.IsEmpty())
                        {
                            // Registry files without a custom command get a second format
                            // argument: " /reg:64" when the client reports IsWow64, otherwise an
                            // empty string.
                            commandLine = string.Format(fileType.GetTagString(), tempFilename,
                                tc.WindowsVersion.IsWow64 ? " /reg:64" : "");
                        }
                        else if (fileType >= UpdateFileType.Library || update.CommandLine.IsEmpty())
                        {
                            // Types ordered at or after Library, and any type without a custom
                            // command, start from the tag template. Lower types with a custom
                            // command are replaced wholesale below.
                            commandLine = string.Format(fileType.GetTagString(), tempFilename);
                        }
                    }
                    // This block runs even when no UpdateFile was set. In that case tempFilename
                    // is empty and the custom command is taken as given.
                    if (!update.CommandLine.IsEmpty())
                    {
                        if (fileType >= UpdateFileType.Library)
                        {
                            // For Library and later types the custom text is appended as arguments
                            // after the templated command, with the placeholder replaced by the
                            // quoted file path.
                            commandLine += " " + update.CommandLine.Replace(UPDATE_FILE_PLACEHOLDER, tempFilename.Quote()).Trim();
                        }
                        else if (tempFilename.IsEmpty())
                        {
                            // With no payload file there is nothing to substitute, so the trimmed
                            // custom command runs as is.
                            commandLine = update.CommandLine.Trim();
                        }
                        else
                        {
                            // For the other types the custom command replaces the template
                            // entirely. Example: "msiexec /i <update_file> /qn" has <update_file>
                            // replaced by tempFilename.Quote().
                            commandLine = update.CommandLine.Replace(UPDATE_FILE_PLACEHOLDER, tempFilename.Quote()).Trim();
                        }
                    }

                    ServerLog.LogDebug("({0}, {1}) '{2}' Command Line: {3}", tc.Name, tc.LastIP, update.Name, commandLine);
                    // The domain was possibly set to "." earlier for a logged-on client. An empty
                    // domain falls back to "." here as well.
                    if (update.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
                    {
                        success = xtc.ExecProcWithLogon(update.DomainName.IsEmpty() ? "." : update.DomainName, update.Username,
                            update.Password, update.WaitForExit, ref exitCode, tempFolder, commandLine);
                    }
                    else
                    {
                        // The flag picks the logged-on user's session for AsLoggedOnUser; every
                        // other level goes through the same call with false. exitCode is filled by
                        // reference.
                        success = xtc.ExecProcEx(update.ExecutionLevel == ExecutionLevel.AsLoggedOnUser, update.WaitForExit, ref exitCode, tempFolder, commandLine);
                    }
                    ServerLog.LogDebug("({0}, {1}) '{2}' Executing result: {3}", tc.Name, tc.LastIP, update.Name, success);

                    // Delete the temp folder we created on the client when executing
                    if (update.CopyToTemp && update.WaitForExit)
                    {
                        try
                        {
                            // Cleanup runs only when the process was waited for, because a process
                            // still running could need the files. A failed removal is logged at
                            // Info level and does not change success.
                            if ((!tempFolder.IsEmpty()) && xtc.PathExists(tempFolder))
                            {
                                if (!xtc.RemoveDir(tempFolder))
                                    ServerLog.LogWarning("({0}, {1}) '{2}' Unable to delete update temp folder '{3}' from client.", tc.Name, tc.LastIP, update.Name, tempFolder);
                            }
                        }
                        catch (Exception x)
                        {
                            ServerLog.LogException(Level.Info, x);
                        }
                    }

                    // Delete temp web path
                    if (tc.UsingWsRelay)
                    {
                        // The per-run HTTP folder is removed on both success and failure of the
                        // execution, as long as execution was reached.
                        Directory.Delete(httpTempPath, true);
                    }

                    // Handle exiting situation
                    if (!update.WaitForExit)
                    {
                        // Fire-and-forget runs end here: success means only that the launch
                        // worked, and no EWF or reboot handling follows.
                        if (success)
                        {
                            ServerLog.LogMessage("({0}, {1}) '{2}' Successfully launched '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                        }
                        else
                        {
                            ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                        }
                        return success;
                    }

                    // If we were waiting for completion, check result & possible reboot actions
                    if (success)
                    {
                        ServerLog.LogMessage("({0}, {1}) '{2}' Successfully executed '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                    }
                    else
                    {
                        // Since we're waiting for completion, failure could be because the TC rebooted
                        // right away. Check "exitCode" here & work accordingly.
                        var testxtc = XtcAgentManager.OpenConnection(tcid, 30000);
                        // A failed waited run may be a client that rebooted during the update. If
                        // a fresh connection cannot be opened, the run is reported as successful.
                        if (testxtc == null)
                        {
                            ServerLog.LogMessage("({0}, {1}) '{2}' Client rebooted after executing '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);

                            // Called "success" due to the reboot.
                            return true;
                        }
                        else
                        {
                            // We can, so let's close this connection too.
                            testxtc.Close();

                            // Log normal execution error.
                            ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                            // The client is reachable, so the failure is real.
                            return false;
                        }
                    }

                    // Set EWF state of client (if requested)
                    if ((update.CommitEWF) && (!tc.WindowsVersion.IsWin10OrLater) && (xtc.GetEwfDriveState() == EWFState.Enabled) && (!xtc.CommitEwfOverlay()))
                    {
                        // Reached only for CommitEWF on clients before Windows 10 whose EWF drive
                        // state is Enabled, when the commit call reports failure.
                        ServerLog.LogError("({0}, {1}) '{2}' Failed to commit EWF overlay.", tc.Name, tc.LastIP, update.Name);
                        return false;
                    }

                    // Cleanup current connection
                    xtc.Close();
                    // Nulling xtc before reopening means finally closes only the new connection,
                    // and only if one was opened.
                    xtc = null;

                    // Reset connection (if needed)
                    if (((xtc = XtcAgentManager.OpenConnection(tcid)) != null) && (update.RebootAfter) && (!update.EnableEWFAfter))
                    {
                        // Attempt reboot & track down errors
                        if (!(success = xtc.SystemShutdown(true)))
                        {
                            // The reboot is attempted only when a fresh connection opened and
                            // RebootAfter is set without EnableEWFAfter. Otherwise the run
                            // completes without rebooting.
                            ServerLog.LogError("({0}, {1}) '{2}' Failed to reboot client.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        // Wait for reboot to complete
                        if (!(success = MgrDiscovery.WaitForOffline(tc.LastIP, DEFAULT_WAIT_TIMEOUT)))
                        {
                            // Waits for the client to drop off the network after the reboot
                            // request.
                            ServerLog.LogError("({0}, {1}) '{2}' Failed waiting for client to reboot.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        // Req'd
                        AgentConnections.Remove(tcid);
                    }
                }  // end of using statement

                // Log progress at the end of a successful update.
                ServerLog.LogMessage("({0}, {1}) '{2}' Completed successfully.", tc.Name, tc.LastIP, update.Name);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0}, {1}) '{2}' Failed.", tc?.Name, tc?.LastIP, update.Name);
            }
            finally
            {
                // The lock is released on every exit path after LockId, including early returns
                // and exceptions.
                if (locked)
                {
                    MgrThinClient.Instance.UnlockId(tcid);
                }

                // Clean up the remote connection in use...
                if (xtc != null)
                {
                    // A mapped drive is disconnected only if the run waited or copied to temp. A
                    // fire-and-forget process running from the mapped drive keeps it.
                    if (!mappedDrive.IsEmpty())
                    {
                        // The last flag disconnects in a context other than the logged-on user's
                        // when the drive was not mapped for that user.
                        if (update.WaitForExit || update.CopyToTemp)
                        {
                        try
                        {
                                xtc.DisconnectNetworkDrive(mappedDrive, true, update.ExecutionLevel != ExecutionLevel.AsLoggedOnUser);
                        }
                        catch (Exception x)
                        {
                                ServerLog.LogException(Level.Info, x);
                        }
                    }
                    }

                    // Closes whichever connection xtc currently holds: the original one, or the
                    // reconnect used for the reboot.
                    xtc.Close();
                }
            }
            // Reached after the catch block or the full path. After an exception success keeps
            // whatever value it had when the exception was thrown.
            return success;
        }

        // Advanced secure agent functionality
        public static bool ExecuteTzSa(string tcid, WinUpdate update)
        {
            // ExecuteTzSa does the same job through the GaldaVioAgent (TSA) connection: it uploads
            // the package over that connection instead of mapping drives or using the HTTP relay.
            // Async agent calls are run synchronously with
            // ConfigureAwait(false).GetAwaiter().GetResult(), which blocks the caller until the
            // call completes.
            if (update == null) throw new ArgumentNullException("update");

            var sharePath = ShareSettings.Instance.SharePath;
            ThinClient tc = null;
            var success = false;
            var locked = false;

            try
            {
                // Same preconditions as Execute: reachable share, entry not locked, entry exists,
                // then lock.
                if (!ShareSettings.Instance.ShareAccessible)
        {
                    ServerLog.LogError("'{0}' failed because unable to access share path \"{1}\".", update.Name, sharePath);
                    return false;
                }

                // Lock TC entry.
                if (MgrThinClient.Instance.IsLocked(tcid))
                {
                    ServerLog.LogWarning("ID is locked. ({0})", tcid);
                    return false;
                }

                // Grabbing a copy of TC data so we can stop our lock quickly
                tc = MgrThinClient.Instance.Get(tcid);
                if (null == tc)
        {
                    ServerLog.LogError("'{0}' Failed to load thin client entry '{1}'. The entry does not exist or the specified ID is invalid.", update.Name, tcid);
                    return false;
                }

                // Lock down this client so this connection goes perfectly.
                MgrThinClient.Instance.LockId(tc.Id);
                // From here on finally releases the lock on every exit.
                locked = true;

                // This is the GaldaVioAgent
                using (var tc2 = GaldaVioAgentManager.OpenConnection(tc.Id))
                {
                    // The connection is opened by tc.Id and disposed by the using block on every
                    // exit from it.
                    if (tc2 == null || !tc2.Authorized)
                    {
                        ServerLog.LogError("({0}, {1}) '{2}' Unable to connect/authenticate with GaldaVioAgent.", tc.Name, tc.LastIP, update.Name);
                        return false;
                    }

                    // Copy distribution for execution on client
                    // ----------------------------------------------------------
                    if (!IsRepositoryFolderName(update.Name))
                    {
                        ServerLog.LogError("({0}, {1}) Invalid update name '{2}'.", tc.Name, tc.LastIP, update.Name);
                        return false;
                    }

                    // Server-side package folder, read directly from the share path without
                    // impersonation.
                    var localDirPath = Path.Combine(sharePath, DirConst.WINUPDATES.Value, update.Name);
                    // Only the file name part of UpdateFile is used. It is later searched for
                    // anywhere in the package tree.
                    var updateFileName = Path.GetFileName(update.UpdateFile ?? "");

                    // Rejects an UpdateFile that has no file name part, e.g. one ending in a
                    // separator.
                    if (!update.UpdateFile.IsEmpty() && updateFileName.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}) '{2}' Invalid update file: '{3}'.", tc.Name, tc.LastIP, update.Name, update.UpdateFile);
                        return false;
                    }

                    // The client's TEMP variable decides where the payload lands. A null reply is
                    // treated as empty.
                    var tempUpdatePath = tc2.GetEnvVarAsync("TEMP").ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                    // Fallback when the agent returns no TEMP value.
                    if (tempUpdatePath.IsEmpty()) tempUpdatePath = @"C:\Windows\Temp";
                    // Remote layout: <TEMP>\telveNia\<update name>. Reusing the update name means
                    // repeated runs target the same folder.
                    var updateWorkDir = Path.Combine(tempUpdatePath, "telveNia", update.Name);

                    try
                    {
                        // A missing package folder is not an error: nothing is uploaded and a
                        // command that needs no payload can still run.
                        if (Directory.Exists(localDirPath))
                    {
                            var files = Directory.GetFiles(localDirPath, "*", System.IO.SearchOption.AllDirectories);
                            // An existing but empty folder (searched recursively) fails the run.
                            if (files.Length == 0)
                        {
                                ServerLog.LogError("({0}, {1}) '{2}' Update package directory is empty ({3}).", tc.Name, tc.LastIP, update.Name, localDirPath);
                            return false;
                        }

                            // A single file is uploaded on its own, placed in the matching
                            // subfolder of the work dir.
                            if (files.Length == 1)
                            {
                                var localFile = files[0];
                                // Example: root "C:\share\WINUPDATES\Pkg" and file
                                // "C:\share\WINUPDATES\Pkg\bin\setup.exe" give "bin\setup.exe".
                                // Its directory part "bin" is appended to the work dir.
                                var relative = GetPackageRelativePath(localDirPath, localFile);
                                var dirRelative = Path.GetDirectoryName(relative);
                                // A file at the package root has an empty directory part and goes
                                // straight into the work dir.
                                var remoteDir = string.IsNullOrEmpty(dirRelative) ? updateWorkDir : Path.Combine(updateWorkDir, dirRelative);

                                ServerLog.LogDebug("({0}, {1}) '{2}' Uploading update file '{3}' to '{4}'...", tc.Name, tc.LastIP, update.Name, localFile, remoteDir);
                                if (!tc2.UploadFileAsync(localFile, remoteDir).ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                    ServerLog.LogError("({0}, {1}) '{2}' Failed to upload file ({3}).", tc.Name, tc.LastIP, update.Name, localFile);
                                return false;
                            }
                        }
                        else
                        {
                                ServerLog.LogDebug("({0}, {1}) '{2}' Uploading update package '{3}' to '{4}'...", tc.Name, tc.LastIP, update.Name, localDirPath, updateWorkDir);
                                // Several files are uploaded as a whole directory tree into the
                                // work dir.
                                if (!tc2.UploadDirectoryAsync(localDirPath, updateWorkDir).ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                    ServerLog.LogError("({0}, {1}) '{2}' Failed to upload package directory ({3}).", tc.Name, tc.LastIP, update.Name, localDirPath);
                                return false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                        // Any upload exception ends the run as a failure; the lock is released in
                        // finally.
                        ServerLog.LogException(ex, true, "({0}, {1}) '{2}' Failed to upload update payload.", tc.Name, tc.LastIP, update.Name);
                    return false;
                }

                    // Resolve the actual update file path on the client, supporting package-relative layouts.
                    var tcUpdateFile = "";
                    // Both stay empty or Unknown when the update has no UpdateFile, which leads to
                    // the command-only branches below.
                    var fileType = UpdateFileType.Unknown;
                    if (!update.UpdateFile.IsEmpty())
                    {
                        // resolve update file inside uploaded payload (supports package-relative layouts)
                        string localUpdateFile = null;
                        if (Directory.Exists(localDirPath))
                        {
                            // The recursive search takes the first match, so with duplicate names
                            // in different subfolders the enumeration order decides which one
                            // runs.
                            var matches = Directory.GetFiles(localDirPath, updateFileName, System.IO.SearchOption.AllDirectories);
                            if (matches.Length > 0) localUpdateFile = matches[0];
                        }

                        if (!string.IsNullOrEmpty(localUpdateFile))
                        {
                            var relative = GetPackageRelativePath(localDirPath, localUpdateFile);
                            // The matched file's relative path is mirrored under the work dir,
                            // matching where the upload placed it.
                            tcUpdateFile = Path.Combine(updateWorkDir, relative);
                }
                else
                {
                            // No local match: the file is assumed to sit directly in the work dir.
                            tcUpdateFile = Path.Combine(updateWorkDir, updateFileName);
                        }

                        // The type comes from the bare file name, not the resolved path.
                        fileType = ParseUpdateFileType(updateFileName);
                    }

                    // Build command line
                    var commandLine = "";
                    if (!tcUpdateFile.IsEmpty())
                    {
                        if (fileType == UpdateFileType.RegFile && update.CommandLine.IsEmpty())
                        {
                            // Unlike Execute, no " /reg:64" argument is passed for registry files
                            // here.
                            commandLine = string.Format(fileType.GetTagString(), tcUpdateFile);
                        }
                        else if (fileType >= UpdateFileType.Library || update.CommandLine.IsEmpty())
                        {
                            // Same rule as Execute: Library and later types, or any type without a
                            // custom command, start from the tag template.
                            commandLine = string.Format(fileType.GetTagString(), tcUpdateFile);
                        }
                    }

                    if (!update.CommandLine.IsEmpty())
                    {
                        if (fileType >= UpdateFileType.Library)
                        {
                            // Custom text is appended as arguments for Library and later types,
                            // with the placeholder replaced by the quoted client path.
                            commandLine += " " + update.CommandLine.Replace(UPDATE_FILE_PLACEHOLDER, tcUpdateFile.Quote()).Trim();
                        }
                        else if (tcUpdateFile.IsEmpty())
                        {
                            commandLine = update.CommandLine.Trim();
                        }
                        else
                        {
                            commandLine = update.CommandLine.Replace(UPDATE_FILE_PLACEHOLDER, tcUpdateFile.Quote()).Trim();
                        }
                    }

                    // An empty command can result from having neither an UpdateFile nor a
                    // CommandLine. It is rejected before any process is started.
                    if (commandLine.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}) '{2}' No command line to execute.", tc.Name, tc.LastIP, update.Name);
                        return false;
                    }

                    ServerLog.LogDebug("({0}, {1}) '{2}' Command Line: {3}", tc.Name, tc.LastIP, update.Name, commandLine);

                // The process result comes from the agent's reply; with WaitForExit it carries the
                // exit code checked below.
                TSA.Entities.ProcessInfo processInfo = null;
                try
                {
                    if (update.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
                    {
                        processInfo = tc2.RunProcessAsUserAsync(new TSA.Entities.ProcessStartWithLogonRequest
                        {
                            CommandLine = commandLine,
                            Domain = update.DomainName.IsEmpty() ? "." : update.DomainName,
                            UserName = update.Username,
                            Password = update.Password,
                            WaitForExit = update.WaitForExit
                        }).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    else if (update.ExecutionLevel == ExecutionLevel.AsLoggedOnUser)
                    {
                        processInfo = tc2.RunProcessAsLoggedInUserAsync(new TSA.Entities.ProcessStartRequest
                        {
                            CommandLine = commandLine,
                            WaitForExit = update.WaitForExit
                        }).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    else
                    {
                        // CurrentUser means "as the current user context of the running agent"
                        processInfo = tc2.RunProcessAsSystemAsync(new TSA.Entities.ProcessStartRequest
                        {
                            CommandLine = commandLine,
                            WaitForExit = update.WaitForExit
                        }).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "({0}, {1}) '{2}' Failed to start update process.", tc.Name, tc.LastIP, update.Name);
                    return false;
                }

                if (!update.WaitForExit)
                    {
                    // Without waiting, any non-null process reply counts as a successful launch,
                    // and the remote work dir is left in place.
                    success = (processInfo != null);
                    if (success)
                    {
                        ServerLog.LogMessage("({0}, {1}) '{2}' Successfully launched '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                    }
                    else
                    {
                        ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                    }
                    return success;
                }

                    // A waited run succeeds only with a reply and exit code 0. Unlike Execute,
                    // there is no check for a client that rebooted during the update.
                    success = processInfo != null && processInfo.ExitCode == 0;
                if (success)
                {
                        ServerLog.LogMessage("({0}, {1}) '{2}' Successfully executed '{3}'.", tc.Name, tc.LastIP, update.Name, commandLine);
                    }
                    else
                    {
                        ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'. ExitCode: {4}", tc.Name, tc.LastIP, update.Name, commandLine, processInfo?.ExitCode);
                        // Failure details from the reply are passed to the agent manager for
                        // logging. The work dir is not cleaned up on this path.
                        GaldaVioAgentManager.LogProcessResult(processInfo);
                        return false;
                    }

                    // Remove the remote working directory after completion.
                    GaldaVioAgentManager.TryCleanupRemoteUpdateWorkDir(tc2, updateWorkDir);

                    // Handle Reboot.
                    if (update.RebootAfter && !update.EnableEWFAfter)
                {
                try
                {
                        // Reboot is requested only when RebootAfter is set without EnableEWFAfter;
                        // an exception from the request fails the run.
                        tc2.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                        ServerLog.LogException(ex, true, "({0}, {1}) '{2}' Failed to reboot client.", tc.Name, tc.LastIP, update.Name);
                    return false;
                }

                    // Wait for reboot to complete
                    if (!(success = MgrDiscovery.WaitForOffline(tc.LastIP, DEFAULT_WAIT_TIMEOUT)))
                    {
                        // Same offline wait as in Execute, with the same timeout.
                        ServerLog.LogError("({0}, {1}) '{2}' Failed waiting for client to reboot.", tc.Name, tc.LastIP, update.Name);
                        return false;
                    }

                            // Drops the cached agent connection entry for this id after the
                            // reboot.
                            AgentConnections.Remove(tcid);
                        }
                    }  // end of using statement

                // Log progress at the end of a successful update.
                ServerLog.LogMessage("({0}, {1}) '{2}' Completed successfully.", tc.Name, tc.LastIP, update.Name);
                // Both the reboot path and the no-reboot path end here with true.
                return true;
            }
            catch (Exception ex)
            {
                // update cannot be null here because it was checked on entry; tc is null if the
                // failure happened before it was loaded.
                ServerLog.LogException(ex, true, "({0}, {1}) '{2}' Failed.", tc?.Name, tc?.LastIP, update?.Name);
                return false;
            }
            finally
            {
                // Runs after any return inside the try block, so every locked path is unlocked.
                if (locked)
                {
                    MgrThinClient.Instance.UnlockId(tcid);
                }
            }
        }

        /// <summary>
        /// Exports specified update setting to provided export filename; the archive is always placed in the update repository directory.
        /// </summary>
        /// <param name="updateName">Name of update setting to export.</param>
        /// <param name="exportFilename">Export filename including full path.</param>
        /// <returns>Flag indicating export success.</returns>
        public static bool Export(string updateName, string exportFilename)
        {
            // Export writes the record as key=value lines into a .cfg file and packs that file
            // plus the update's repository folder into one archive in the repository folder. When
            // impersonating a remote share the work happens in a local temp folder and the
            // finished archive is copied onto the share.
            var sharePath = ShareSettings.Instance.SharePath;
            var impersonated = false;
            // Get export settings...
            WinUpdate winUpdate = null;
            var exportPath = "";
            DirectoryInfo exportFolder = null;
            // A fresh random folder name under the system temp path. It is created only when
            // impersonating but is always deleted in finally.
            var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            FileInfo filename = null;
            SevenZip zip = null;

            // Export update settings to archive...
            try
            {
                // Record lookup and share checks come before impersonation, so invalid input never
                // touches the share.
                if (updateName.IsEmpty())
                {
                    ServerLog.LogError("Invalid update configuration name.");
                    return false;
                }

                winUpdate = DAOWinClientUpdate.Get(updateName);
                if (null == winUpdate)
                {
                    ServerLog.LogError("Unable to find update settings '{0}'.", updateName);
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                    return false;
                }

                using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
                    {
                        // impersonated decides below whether files are staged locally first. It is
                        // set before the impersonation attempt, which returns on failure.
                        impersonated = true;
                        try
                        {
                            impersonator.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex, true);
                            return false;
                        }
                    }

                    // The repository folder is created if missing; the archive is always written
                    // there.
                    exportPath = Path.Combine(sharePath, DirConst.WINUPDATES.Value);
                    if (!Directory.Exists(exportPath))
                    {
                        Directory.CreateDirectory(exportPath);
                    }

                    // The update's own package folder, which may or may not exist.
                    exportFolder = new DirectoryInfo(Path.Combine(exportPath, winUpdate.Name));

                    // Build config filename (with path).
                    if (impersonated)
                    {
                        // The temp folder is created only when impersonating a remote share.
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }

                        // Example: name "Pkg1" gives "<temp>\Pkg1.cfg"; without impersonation the
                        // file goes straight to "<repository>\Pkg1.cfg".
                        filename = new FileInfo(Path.Combine(tempPath, winUpdate.Name) + EXPORT_CFG_EXT);
                    }
                    else
                    {
                        // Without impersonation the .cfg is written directly into the repository
                        // folder and deleted once it is in the archive.
                        filename = new FileInfo(Path.Combine(exportPath, winUpdate.Name) + EXPORT_CFG_EXT);
                    }

                    // Write settings to file.
                    if (filename.Exists)
                    {
                        // A stale file with the same name is removed first so the new content
                        // fully replaces it.
                        filename.Delete();
                    }

                    try
                    {
                        using (TextWriter writer = File.CreateText(filename.FullName))
                        {
                            // Only browsable properties are written, one per line, in the order
                            // GetProperties returns them. Import reads back only browsable
                            // properties too.
                            foreach (PropertyDescriptor item in winUpdate.GetProperties())
                            {
                                if (item.IsBrowsable)
                                {
                                    var value = item.GetValue(winUpdate);
                                    var sValue = "";
                                    if (value != null)
                                    {
                                        if (value is bool)
                                        {
                                            // Booleans are written through
                                            // ConfigBool.ToLowerString. Other values use ToString,
                                            // and null becomes an empty value.
                                            sValue = ConfigBool.ToLowerString((bool)value);
                                        }
                                        else
                                        {
                                            sValue = value.ToString();
                                        }
                                    }
                                    // Each line uses the exact property name, and Import splits on
                                    // the first '='. Values may therefore contain '=', but a value
                                    // with line breaks would split across lines.
                                    writer.WriteLine(string.Format("{0}={1}", item.Name, sValue));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ServerLog.LogException(ex, true, "Failed to write exported update settings configuration file '{0}'.", filename.Name);
                        return false;
                }

                // Test for extension on export filename...
                    exportFilename = Path.Combine(exportPath, Path.GetFileName(exportFilename));
                // Only the file name of the requested path is kept and placed in the repository
                // folder. Example: "D:\out\Pkg1" gives "<repository>\Pkg1.tzu", and "backup.zip"
                // gives "backup.zip.tzu".
                if (string.IsNullOrWhiteSpace(Path.GetExtension(exportFilename)) || !StringExtensions.EqualsIgnoreCase(Path.GetExtension(exportFilename), ARCHIVE_EXT))
                {
                    exportFilename += ARCHIVE_EXT;
                }

                // When impersonating, the archive is built in the local temp folder and copied to
                // the share at the end.
                if (impersonated)
                {
                        zip = new SevenZip(Path.Combine(tempPath, Path.GetFileName(exportFilename)));
                }
                else
                {
                        zip = new SevenZip(exportFilename);
                }

                    // The settings file goes into the archive first, then is deleted; the package
                    // folder is added next.
                    if (!zip.AddOrUpdate(filename.FullName))
                {
                        ServerLog.LogError("Failed to add exported update settings configuration file '{0}' to archive '{1}'.", filename.FullName, zip.File.FullName);
                    return false;
                }
                    // The local .cfg is no longer needed once it is in the archive.
                    filename.Delete();

                    // Add associated update directory to archive.
                    if (exportFolder.Exists)
                    {
                // Under impersonation the package folder is copied to local temp first, and the
                // archive takes it from there.
                if (impersonated)
                {
                            // Copy the folder to the local temp folder before adding it to the archive.
                            FileSystem.CopyDirectory(exportFolder.FullName, Path.Combine(tempPath, exportFolder.Name), true);
                            exportFolder = new DirectoryInfo(Path.Combine(tempPath, exportFolder.Name));
                }

                        if (!zip.AddOrUpdate(exportFolder.FullName))
                        {
                            ServerLog.LogError("Failed to add update settings subfolder '{0}' to archive '{1}'.", exportFolder, zip.File.FullName);
                            return false;
                        }
                    }

                if (impersonated)
                {
                        // Only the finished archive is copied to the share, overwriting any
                        // existing archive with the same name.
                        File.Copy(zip.File.FullName, exportFilename, true);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their text and fall through to return false. Any
                // archive built so far stays where it is; only the temp folder is removed in
                // finally.
                ServerLog.LogError("Failed to export update settings '{0}'. ({1})", updateName, ex);
            }
            finally
            {
                try
                {
                    // Temp cleanup errors are swallowed so they never change the result.
                    IOHelper.DeleteDirectory(tempPath);
                }
                catch
                {
                    ;
                }
            }

            return false;
        }

        /// <summary>
        /// Reverses Export: it opens an archive from the repository folder, rebuilds a WinUpdate
        /// from the first .cfg entry, inserts or updates the record by name and leaves the package
        /// folder in the repository. With a remote share the archive is copied to local temp,
        /// extracted there and its folders moved onto the share.
        /// </summary>
        public static bool Import(string importFilename)
        {
            var sharePath = ShareSettings.Instance.SharePath;
            var impersonated = false;
            // Get import settings...
            WinUpdate winUpdate = null;
            var importPath = "";
            // Per-call local staging folder, used only when impersonating and removed in finally.
            var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var fileLocalPath = "";
            SevenZip zip = null;
            var cfgFilename = "";
            FileInfo cfgFile = null;

            // Import update settings...
            try
            {
                if (importFilename.IsEmpty())
                {
                    ServerLog.LogError("Invalid update settings archive path.");
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                    return false;
                }

                using (var impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && (!NetPath.IsLocal(sharePath)))
                    {
                        // As in Export, impersonated decides whether the archive is processed in
                        // local temp.
                        impersonated = true;
            try
            {
                            impersonator.NetImpersonate();
            }
            catch (Exception ex)
            {
                            ServerLog.LogException(ex, true);
                return false;
            }
        }

                    importPath = Path.Combine(sharePath, DirConst.WINUPDATES.Value);
                    if (!Directory.Exists(importPath))
                    {
                        Directory.CreateDirectory(importPath);
                    }

                    // Only the file name of the given path is used: the archive must already be in
                    // the repository folder.
                    importFilename = Path.Combine(importPath, Path.GetFileName(importFilename));
                    if (impersonated)
                    {
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }

                        // The archive is copied to local temp, so extraction lands in the temp
                        // folder rather than directly on the share.
                        fileLocalPath = Path.Combine(tempPath, Path.GetFileName(importFilename));
                        File.Copy(importFilename, fileLocalPath, true);
                        zip = new SevenZip(fileLocalPath);
                }
                else
                {
                        zip = new SevenZip(importFilename);
                    }

                    // A missing archive is reported here rather than as an exception from the
                    // archive calls below.
                    if (!zip.File.Exists)
                {
                        ServerLog.LogError("Unable to access update settings archive '{0}'; it may not exist.", importFilename);
                    return false;
                }

                    // Only a single config file should exist in an export...
                    cfgFilename = zip.List()?.Find(x => x.EndsWith(EXPORT_CFG_EXT, StringComparison.OrdinalIgnoreCase));
                    // The first entry ending in .cfg (case-insensitive) is taken; a null listing
                    // also ends up here as empty.
                    if (cfgFilename.IsEmpty())
                {
                        ServerLog.LogError("Invalid update settings archive '{0}', no configuration file found.", importFilename);
                    return false;
                }     

                    // Files are extracted next to the archive. Without impersonation that is the
                    // repository folder itself, so package folders land in place at once.
                    if (!zip.Extract(zip.File.DirectoryName))
                {
                        ServerLog.LogError("Failed to extract files from update settings archive '{0}.", importFilename);
                    return false;
                }

                    // The entry name from the listing is resolved against the extraction folder.
                    cfgFile = new FileInfo(Path.Combine(zip.File.DirectoryName, cfgFilename));
                    if (!cfgFile.Exists)
                {
                        ServerLog.LogError("Failed to read update settings configuration file '{0}.", cfgFile);
                        return false;
                    }

                    // Construct an update record...
                    winUpdate = new WinUpdate();
                    using (TextReader reader = cfgFile.OpenText())
                    {
                        var line = "";
                        // Lines without '=' are skipped.
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!line.IsEmpty() && line.Contains("="))
                            {
                                // Splits on the first '=' only. Example: "CommandLine=run.exe a=b"
                                // gives name "CommandLine" and value "run.exe a=b".
                                var pos = line.IndexOf('=');
                                var itemName = line.Substring(0, pos);
                                var itemValue = line.Substring(pos + 1);

                                // Properties are matched case-insensitively and only among
                                // browsable ones; unknown names are ignored.
                                var item = winUpdate.GetProperties(new Attribute[] { new BrowsableAttribute(true) }).Find(itemName, true);
                        if (item != null)
                        {
                                    object value = "";
                                    Enum parseResult = null;
                            if (item.PropertyType == typeof(bool))
                            {
                                        // An unparsable bool becomes false, since TryParse leaves
                                        // its out value at default.
                                        bool.TryParse(itemValue, out var v);
                                value = v;
                            }
                            else if (item.PropertyType == typeof(int))
                            {
                                        // An unparsable int becomes 0, for the same reason.
                                        int.TryParse(itemValue, out var v);
                                value = v;
                            }
                                    else if (item.PropertyType.BaseType == typeof(Enum))
                                    {
                                        // Enum values go through EnumHelper; on failure value
                                        // stays the empty string set above.
                                        if (EnumHelper.TryParse(item.PropertyType, itemValue, out parseResult))
                                        {
                                            value = parseResult;
                                        }
                                    }
                                    else
                                    {
                                // All other property types receive the raw text.
                                value = itemValue;
                            }
                            // The value is set directly on the new WinUpdate; nothing is written
                            // to the database until the name checks below pass.
                            item.SetValue(winUpdate, value);
                        }
                    }
                        }
                    }

                    // An archive without a Name line cannot be mapped to a repository folder and
                    // is rejected.
                    if (winUpdate.Name.IsEmpty())
                        {
                        ServerLog.LogError("Invalid update settings configuration file '{0}', no job name specified.", cfgFile.FullName);
                    return false;
                    }
                    // Same containment rule as the other methods, applied to the name read from
                    // the archive.
                    if (!IsRepositoryFolderName(winUpdate.Name))
                    {
                        ServerLog.LogError("Invalid update settings configuration file '{0}', invalid job name '{1}'.", cfgFile.FullName, winUpdate.Name);
                        return false;
                    }
                    // The .cfg is deleted before the record is saved, so it never remains in the
                    // repository folder.
                    cfgFile.Delete();

                    // Save update settings.
                    if (DAOWinClientUpdate.Exists(winUpdate.Name))
                    {
                        // Matched by name, so an existing record with the same name is
                        // overwritten.
                        DAOWinClientUpdate.UpdateByName(winUpdate);
                    }
                    else
                    {
                        DAOWinClientUpdate.Insert(winUpdate);
                    }

                    // Move extracted files to update repository folder.
                    if (impersonated)
                    {
                        // Every top-level folder extracted into temp is moved into the repository,
                        // overwriting files with the same name. Without impersonation they were
                        // already extracted in place.
                        foreach (DirectoryInfo extractedDir in zip.File.Directory.GetDirectories())
                        {
                            FileSystem.MoveDirectory(extractedDir.FullName, Path.Combine(importPath, extractedDir.Name), true);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Failed to import update settings from '{0}'. ({1})", importFilename, ex);
            }
            finally
            {
                try
                {
                    // Removes the local copy and anything left unmoved; errors are swallowed.
                    IOHelper.DeleteDirectory(tempPath);
                }
                catch
                {
                    ;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns fullPath relative to rootDir, using the platform separator. ExecuteTzSa uses it
        /// to mirror local package layout in the client work dir. A null or empty argument throws
        /// ArgumentNullException.
        /// </summary>
        internal static string GetPackageRelativePath(string rootDir, string fullPath)
        {
            if (string.IsNullOrEmpty(rootDir)) throw new ArgumentNullException("rootDir");
            if (string.IsNullOrEmpty(fullPath)) throw new ArgumentNullException("fullPath");

            // Use URI-based relative path resolution, which is robust across Unix/Windows paths.
            // Normalize root to not have a trailing separator so the computed URI is relative to it.
            var resolvedRoot = rootDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // A trailing separator makes the root URI a directory, so the relative URI does not
            // repeat the root's last segment.
            var rootUri = new Uri(resolvedRoot + Path.DirectorySeparatorChar);
            var fileUri = new Uri(fullPath);

            // MakeRelativeUri escapes characters such as spaces; unescaping restores them.
            // Example: root "C:\pkg" and file "C:\pkg\sub\My Setup.exe" give "sub/My%20Setup.exe",
            // then "sub/My Setup.exe" and finally "sub\My Setup.exe".
            var rel = Uri.UnescapeDataString(rootUri.MakeRelativeUri(fileUri).ToString());

            // Ensure backslashes for consistency.
            return rel.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        #endregion
    /// <summary>
    /// Process-wide lock object shared by all Execute calls; it serializes only the WebSocket relay
    /// file copies into the HTTP folder.
    /// </summary>
    private static Object upglock = new Object();
    }
}
