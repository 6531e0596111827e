/*
 * Keeps a repository of BIOS files in a subfolder of the configured share, plus a
 * semicolon-separated manifest file that caches the info read from each file. EnumInstalled
 * reconciles that manifest with the folder's contents on every call, and Find, IsInstalled and
 * IsCompatibleWith all query through it, so each lookup rescans the folder. The two install
 * methods copy a single BIOS file, or the recognized files from an extracted archive, into the
 * repository and then record the info with AddToManifest; RemoveBios deletes the file and then its
 * manifest entry. No state lives in fields: the folder and the manifest on disk are the shared
 * state, and share writes run inside a WinImpersonation block that impersonates only when the
 * share is a remote UNC path. FlashBios passes the request on to another manager for NOS clients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server
{
    /// <summary>
    /// Every member is static and nothing is cached between calls, so callers always see what is
    /// currently on disk in the repository folder.
    /// </summary>
    public class BiosManager
    {
        #region Constants

        /// <summary>
        /// Folder name under ShareSettings.Instance.SharePath that holds the BIOS files and the
        /// manifest; it is public, so other code can build the same path.
        /// </summary>
        public const string REPO_SUB_PATH = @"BiosPackages";
        /// <summary>
        /// The manifest sits in the repository folder, so EnumInstalled must exclude this name when
        /// it lists BIOS files.
        /// </summary>
        private const string BIOS_MANIFEST_FILENAME = "BIOS_manifest.dat";

        #endregion

        #region Static Methods

        /// <summary>
        /// Resolves both paths to absolute form before comparing, so ".." segments cannot escape
        /// the base. For example, base "C:\Share" and path "C:\Share\..\Other\x.bin" resolve to
        /// "C:\Share\" and "C:\Other\x.bin", which gives false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // An empty or null base means the process's current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator keeps a sibling such as "C:\ShareX\a.bin" from matching
                // the base "C:\Share" through a plain prefix test.
                root += Path.DirectorySeparatorChar;
            }

            // The comparison ignores case, which matches Windows file-system semantics.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns an empty dictionary when the file does not exist and null when reading throws.
        /// Callers use the null to tell a failure apart from an empty manifest.
        /// </summary>
        private static SortedDictionary<string, BiosInfo> ReadManifest(string manifestPath)
        {
            // Keys are compared without regard to case, so "A.BIN" and "a.bin" count as one entry
            // and the values come out ordered by name.
            SortedDictionary<string, BiosInfo> dict = new SortedDictionary<string, BiosInfo>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (File.Exists(manifestPath))
                {
                    ServerLog.LogDebug("Reading BIOS manifest \"{0}\"...", manifestPath);

                    string[] lines = File.ReadAllLines(manifestPath);
                    if (lines != null && lines.Length > 0)
                    {
                        for (int I = 0; I < lines.Length; I++)
                        {
                            // A record is kept only if it splits into exactly four fields, so a
                            // blank line, a malformed line or any field that itself contains ';'
                            // makes the line drop out silently.
                            string[] parts = lines[I].Split(';');
                            if (parts.Length == 4)
                            {
                                // The first field is the key. A later line with the same name
                                // replaces an earlier one.
                                dict[parts[0]] = new BiosInfo(parts[0], parts[1], parts[2], parts[3]);
                            }
                        }

                        ServerLog.LogMessage("Successfully read BIOS manifest.");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
                return null;
            }

            return dict;
        }

        /// <summary>
        /// Replaces the whole manifest with the given entries, one BiosInfo.ToString() line each.
        /// The file reads back only if ToString yields the four ';'-separated fields that
        /// ReadManifest expects. Returns true once every line is written, and false for a null
        /// array or when an exception is logged.
        /// </summary>
        private static bool WriteManifest(string manifestPath, params BiosInfo[] biosInfos)
        {
            try
            {
                if (biosInfos != null)
                {
                    FileInfo manifestFile = new FileInfo(manifestPath);
                    // An existing file is truncated rather than appended to, so the manifest
                    // always matches exactly the array passed in.
                    using (StreamWriter sw = new StreamWriter(manifestFile.Exists ? manifestFile.Open(FileMode.Truncate) : manifestFile.Create()))
                    {
                        for (int I = 0; I < biosInfos.Length; I++)
                        {
                            // Null entries are skipped rather than written as empty lines.
                            if (biosInfos[I] != null)
                            {
                                sw.WriteLine(biosInfos[I].ToString());
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// A read-modify-write of the manifest. Each given entry is inserted or replaces the entry
        /// with the same name, ignoring case, and the result is written back through WriteManifest.
        /// </summary>
        private static bool AddToManifest(string manifestPath, params BiosInfo[] biosInfos)
        {
            try
            {
                if (biosInfos != null)
                {
                    // A failed read counts the same as a missing file, so the rewritten manifest
                    // then holds only the entries passed in.
                    SortedDictionary<string, BiosInfo> dict = ReadManifest(manifestPath) ?? new SortedDictionary<string, BiosInfo>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < biosInfos.Length; i++)
                    {
                        if (biosInfos[i] != null)
                        {
                            dict[biosInfos[i].Name] = biosInfos[i];
                        }
                    }

                    // Values come out of the SortedDictionary in name order, so the file is
                    // rewritten sorted.
                    return WriteManifest(manifestPath, dict.Values.ToArray());
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Removes entries by name, ignoring case. Null, empty and unknown names are skipped, and
        /// the manifest is still rewritten even if nothing changed.
        /// </summary>
        private static bool RemoveFromManifest(string manifestPath, params string[] biosNames)
        {
            try
            {
                if (biosNames != null)
                {
                    // As in AddToManifest, a read failure counts as an empty manifest.
                    SortedDictionary<string, BiosInfo> dict = ReadManifest(manifestPath) ?? new SortedDictionary<string, BiosInfo>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in biosNames)
                    {
                        if (!string.IsNullOrEmpty(name) && dict.ContainsKey(name))
                        {
                            dict.Remove(name);
                        }
                    }

                    return WriteManifest(manifestPath, dict.Values.ToArray());
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Brings the manifest in line with the files actually in the repository folder and returns
        /// its entries, sorted by name. Returns null if anything throws or if the final re-read
        /// fails.
        /// </summary>
        public static List<BiosInfo> EnumInstalled()
        {
            SortedDictionary<string, BiosInfo> manifest = new SortedDictionary<string, BiosInfo>(StringComparer.OrdinalIgnoreCase);

            bool updated = false;

            try
            {
                // The repository folder is created on first use, so the folder listing below never
                // fails for lack of it.
                DirectoryInfo biosDirectory = new DirectoryInfo(Path.Combine(ShareSettings.Instance.SharePath, REPO_SUB_PATH));
                if (!biosDirectory.Exists)
                {
                    biosDirectory.Create();
                    // Refresh updates the cached Exists state of the DirectoryInfo after Create.
                    biosDirectory.Refresh();
                }

                // GetFiles runs once and lists only top-level files. The Where is lazy, so each
                // later loop filters the same array again.
                var biosFiles = biosDirectory.GetFiles()?.Where(f => !f.Name.Equals(BIOS_MANIFEST_FILENAME, StringComparison.OrdinalIgnoreCase));
                string manifestPath = Path.Combine(biosDirectory.FullName, BIOS_MANIFEST_FILENAME);

                if (!File.Exists(manifestPath))
                {
                    // With no manifest, every file is parsed. Files that ReadBiosInfo does not
                    // recognize (null) are left out, and if none are recognized no manifest is
                    // written.
                    ServerLog.LogDebug("Generating new BIOS manifest...");

                    // Creating a new manifest, so we must enum all files and create the structure from scratch.
                    foreach (FileInfo biosFile in biosFiles)
                    {
                        BiosInfo biosInfo = BiosInfo.ReadBiosInfo(biosFile.FullName);
                        if (biosInfo != null)
                        {
                            manifest[biosInfo.Name] = biosInfo;
                            updated = true;
                        }
                    }
                }
                else
                {
                    // If this read fails, manifest becomes null and the ContainsKey call below
                    // throws, so the method ends in the catch and returns null.
                    manifest = ReadManifest(manifestPath);

                    // Manifest already exists but we need to update it if any new BIOS files are detected or if any files are missing.
                    // In either case the manifest file should be updated.
                    foreach (FileInfo biosFile in biosFiles)
                    {
                        // Files are matched to manifest keys by file name. Only files whose names
                        // are not yet keys get parsed, which avoids re-reading known files on
                        // every call.
                        if (!manifest.ContainsKey(biosFile.Name))
                        {
                            BiosInfo biosInfo = BiosInfo.ReadBiosInfo(biosFile.FullName);
                            if (biosInfo != null)
                            {
                                ServerLog.LogDebug("Adding BIOS info for \"{0}\" to manifest...", biosFile.Name);
                                manifest[biosInfo.Name] = biosInfo;
                                updated = true;
                            }
                        }
                    }

                    // Now check for missing files...
                    foreach (string key in manifest.Keys.Except(biosFiles.Select(f => f.Name), StringComparer.OrdinalIgnoreCase).ToList())
                    {
                        ServerLog.LogDebug("Removing old BIOS info for \"{0}\" from manifest...", key);
                        manifest.Remove(key);
                        updated = true;
                    }
                }

                // The manifest is rewritten only when something changed, so a plain listing leaves
                // the file untouched.
                if (updated)
                {
                    // New or removed files detected. Update manifest...
                    ServerLog.LogDebug("Writing updated BIOS manifest...");
                    WriteManifest(manifestPath, manifest.Values.ToArray());
                }

                // The result comes from a fresh read of the file rather than the in-memory
                // dictionary, so it shows exactly what the manifest now holds. When no manifest
                // exists, this read returns an empty dictionary and the result is an empty list.
                return ReadManifest(manifestPath)?.Values.ToList();
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return null;
        }

        /// <summary>
        /// Looks the name up through a full EnumInstalled scan, then fills in FilePath on the
        /// returned object. RemoveBios depends on that path to delete the file.
        /// </summary>
        public static BiosInfo Find(string biosName)
        {
            try
            {
                // If EnumInstalled returns null, this line throws, the catch logs the exception,
                // and the method returns null.
                BiosInfo biosInfo = EnumInstalled().FirstOrDefault(b => b.Name.EqualsIgnoreCase(biosName));
                if (biosInfo != null)
                {
                    // Have to set the FilePath property manually as EnumInstalled() sets it to String.Empty.
                    DirectoryInfo biosDirectory = new DirectoryInfo(Path.Combine(ShareSettings.Instance.SharePath, REPO_SUB_PATH));
                    if (biosDirectory.Exists)
                    {
                        // The name is used as a GetFiles search pattern, so the first match wins.
                        // If nothing matches, FilePath becomes an empty string rather than null.
                        biosInfo.FilePath = biosDirectory.GetFiles(biosInfo.Name)?.FirstOrDefault()?.FullName ?? string.Empty;
                    }
                }

                return biosInfo;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return null;
        }

        /// <summary>
        /// True only if an installed entry has this name (ignoring case) and its own
        /// IsCompatibleWith accepts the model. Any exception, including a null result from
        /// EnumInstalled, gives false.
        /// </summary>
        public static bool IsCompatibleWith(string biosName, string model)
        {
            try
            {
                return EnumInstalled().Any(b => b.Name.EqualsIgnoreCase(biosName) && b.IsCompatibleWith(model));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Same lookup as IsCompatibleWith without the model check. Each call rescans the folder
        /// through EnumInstalled.
        /// </summary>
        public static bool IsInstalled(string biosName)
        {
            try
            {
                return EnumInstalled().Any(b => b.Name.EqualsIgnoreCase(biosName));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Installs a file that already lies inside the share: either a single BIOS file, which is
        /// moved into the repository, or a .tar/.gz/.zip archive, whose recognized files are copied
        /// in. The info is then added to the manifest. The return value is AddToManifest's result,
        /// or false on any rejection or exception.
        /// </summary>
        public static bool InstallBios(string biosPackageName, bool overwriteExisting)
        {
            BiosInfo biosInfo = null;

            // The random name gives each call its own extraction folder under the temp path. It is
            // created only for archives, and the finally block removes it on every exit path.
            DirectoryInfo tmp = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            try
            {
                if (string.IsNullOrWhiteSpace(biosPackageName))
                {
                    ServerLog.LogError("Invalid BIOS filename specified.");
                    return false;
                }

                string localPath = ShareSettings.Instance.SharePath;
                // The share is checked before any impersonation or file access, so an unreachable
                // share fails early with a logged error.
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", localPath);
                    return false;
                }

                using (WinImpersonation impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    // Network impersonation is attempted only for a UNC share on another machine.
                    // For a local share, the using block just scopes the impersonator object.
                    if (NetPath.IsUnc(localPath) && !NetPath.IsLocal(localPath))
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

                    string binRepoPath = Path.Combine(localPath, REPO_SUB_PATH);
                    string manifestPath = Path.Combine(binRepoPath, BIOS_MANIFEST_FILENAME);
                    // A name that does not start with the share path is taken as relative to the
                    // share. Either way, the containment check below rejects anything that
                    // resolves outside the share.
                    FileInfo biosFile = !biosPackageName.StartsWith(localPath) ? new FileInfo(Path.Combine(localPath, biosPackageName)) : new FileInfo(biosPackageName);
                    if (!IsInsideFolder(localPath, biosFile.FullName))
                    {
                        ServerLog.LogError("Invalid BIOS filename specified.");
                        return false;
                    }

                    // The archive test uses only the file extension, ignoring case. Any other
                    // extension is handled as a raw BIOS file.
                    if (biosFile.Extension.EqualsIgnoreCase(".tar") || biosFile.Extension.EqualsIgnoreCase(".gz") || biosFile.Extension.EqualsIgnoreCase(".zip"))
                    {
                        bool foundBlob = false;
                        if (!tmp.Exists)
                        {
                            tmp.Create();
                        }

                        SevenZip.ExtractArchiveTo(biosFile.FullName, tmp.FullName, true, true);
                        tmp.Refresh();

                        // Only top-level files of the extracted tree are examined. Each one that
                        // ReadBiosInfo recognizes is copied to the repository under its own file
                        // name.
                        FileInfo[] biosPackageFiles = tmp.GetFiles();
                        foreach (FileInfo bpFile in biosPackageFiles)
                        {
                            BiosInfo bpInfo = BiosInfo.ReadBiosInfo(bpFile.FullName);
                            if (bpInfo != null)
                            {
                                // When several files are recognized, biosInfo keeps the last one,
                                // so only that entry is added to the manifest here. The other
                                // copied files get picked up later by EnumInstalled's
                                // reconciliation.
                                biosInfo = bpInfo;
                                foundBlob = true;
                                // With overwriteExisting false, an existing target makes CopyTo
                                // throw. That ends the install in the catch with false, after
                                // earlier files may already have been copied.
                                bpFile.CopyTo(Path.Combine(binRepoPath, bpFile.Name), overwriteExisting);
                            }
                        }

                        // The archive itself stays where it was. Only the extracted copies are
                        // deleted.
                        tmp.Delete(true);

                        if (!foundBlob)
                        {
                            ServerLog.LogError("No recognized BIOS files found in the specified archive, '{0}'.", biosPackageName);
                            return false;
                        }
                    }
                    else
                    {
                        biosInfo = BiosInfo.ReadBiosInfo(biosFile.FullName);
                        if (biosInfo != null)
                        {
                            // The target name comes from the parsed info rather than from the
                            // source file name. The check below rejects a name that would resolve
                            // outside the repository folder.
                            string targetPath = Path.Combine(binRepoPath, biosInfo.Name);
                            if (!IsInsideFolder(binRepoPath, targetPath))
                            {
                                ServerLog.LogError("'{0}' is not a recognized BIOS file.", biosFile.FullName);
                                return false;
                            }

                            // Copying and then deleting the source turns the install into a move.
                            // If the copy throws, the source is left in place.
                            biosFile.CopyTo(targetPath, overwriteExisting);
                            biosFile.Delete();
                        }
                        else
                        {
                            ServerLog.LogError("'{0}' is not a recognized BIOS file.", biosFile.FullName);
                            // An unrecognized single file is deleted from the share before
                            // returning false.
                            biosFile.Delete();
                            return false;
                        }
                    }

                    // On each successful branch above, biosInfo is non-null here, so control
                    // reaches AddToManifest. The final return false is reached only through an
                    // exception.
                    if (biosInfo != null)
                    {
                        ServerLog.LogMessage("Installed BIOS file '{0}' into '{1}'.", biosPackageName, binRepoPath);
                        return AddToManifest(manifestPath, biosInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }
            finally
            {
                try
                {
                    // Cleanup errors are swallowed so they cannot replace the method's result or a
                    // pending exception.
                    tmp.ForceDelete();
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Like InstallBios, but the source is given as a UNC path that may sit on another machine
        /// and is reached with the supplied credentials. Argument and access problems found before
        /// the try block are thrown to the caller rather than returned as false.
        /// </summary>
        public static bool InstallBiosFromUnc(string biosUncPath, string fullUsername, string password, bool overwriteExisting)
        {
            BiosInfo biosInfo = null;

            DirectoryInfo tmp = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            WNetConnection wnc = null;

            if (string.IsNullOrWhiteSpace(biosUncPath))
            {
                ServerLog.LogError("Invalid BIOS UNC path specified.");
                return false;
            }

            // Trailing spaces and slashes are trimmed before parsing, and only an absolute URI
            // that parses as UNC is accepted.
            if (!Uri.TryCreate(biosUncPath.TrimEnd(' ', '/', '\\'), UriKind.Absolute, out Uri uri) || !uri.IsUnc)
            {
                throw new UriFormatException(string.Format("The format of the specified UNC path \"{0}\" is not valid.", biosUncPath));
            }

            // LocalPath turns the URI back into a Windows "\\server\share\..." path.
            string sourcePath = uri.LocalPath;
            if (!NetPath.IsLocal(sourcePath))
            {
                // The connection targets the root of the source path (the "\\server\share" part),
                // so any file under it can then be opened with the supplied credentials.
                wnc = new WNetConnection(Path.GetPathRoot(sourcePath), fullUsername, password);
                try
                {
                    if (!wnc.Connect())
                    {
                        UnauthorizedAccessException ex = new UnauthorizedAccessException(string.Format("Unable to access the specified UNC path \"{0}\".", wnc.RemoteName));
                        ServerLog.LogException(ex, false);
                        // Failure is logged here and logged again by the catch below, which then
                        // rethrows to the caller. This exit is outside the try/finally, so the
                        // finally block does not run for it.
                        throw ex;
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "Unable to access the specified UNC path \"{0}\".", wnc.RemoteName);
                    throw ex;
                }
            }
            else if (NetPath.IsUncPath(sourcePath))
            {
                // A UNC path that names this machine is converted to its local path, so the
                // containment check below compares local paths.
                sourcePath = NetPath.GetLocalPath(sourcePath);
            }

            // A source on this machine must lie inside the share folder.
            if (wnc == null && !IsInsideFolder(ShareSettings.Instance.SharePath, sourcePath))
            {
                throw new UnauthorizedAccessException(string.Format("Unable to access the specified UNC path \"{0}\".", biosUncPath));
            }

            // Used only for log messages. The manifest entry comes from the parsed info.
            string biosPackageName = Path.GetFileName(sourcePath);

            try
            {

                if (string.IsNullOrWhiteSpace(biosUncPath))
                {
                    ServerLog.LogError("Invalid BIOS file path specified.");
                    return false;
                }

                string localPath = ShareSettings.Instance.SharePath;
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", localPath);
                    return false;
                }

                using (WinImpersonation impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(localPath) && !NetPath.IsLocal(localPath))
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

                    string binRepoPath = Path.Combine(localPath, REPO_SUB_PATH);
                    string manifestPath = Path.Combine(binRepoPath, BIOS_MANIFEST_FILENAME);

                    // From here on, the steps match InstallBios, except that the source is the
                    // resolved sourcePath rather than a path inside the share.
                    FileInfo srcFile = new FileInfo(sourcePath);
                    if (srcFile.Extension.EqualsIgnoreCase(".tar") || srcFile.Extension.EqualsIgnoreCase(".gz") || srcFile.Extension.EqualsIgnoreCase(".zip"))
                    {
                        bool foundBlob = false;
                        if (!tmp.Exists)
                        {
                            tmp.Create();
                        }

                        SevenZip.ExtractArchiveTo(srcFile.FullName, tmp.FullName, true, true);
                        tmp.Refresh();

                        FileInfo[] biosPackageFiles = tmp.GetFiles();
                        foreach (FileInfo bpFile in biosPackageFiles)
                        {
                            BiosInfo bpInfo = BiosInfo.ReadBiosInfo(bpFile.FullName);
                            if (bpInfo != null)
                            {
                                biosInfo = bpInfo;
                                foundBlob = true;
                                // As in InstallBios, every recognized file is copied, but only the
                                // last one's info reaches AddToManifest.
                                bpFile.CopyTo(Path.Combine(binRepoPath, bpFile.Name), overwriteExisting);
                            }
                        }

                        tmp.Delete(true);

                        if (!foundBlob)
                        {
                            ServerLog.LogError("No recognized BIOS files found in the specified archive, '{0}'.", biosPackageName);
                            return false;
                        }
                    }
                    else
                    {
                        biosInfo = BiosInfo.ReadBiosInfo(srcFile.FullName);
                        if (biosInfo != null)
                        {
                            string targetPath = Path.Combine(binRepoPath, biosInfo.Name);
                            if (!IsInsideFolder(binRepoPath, targetPath))
                            {
                                ServerLog.LogError("'{0}' is not a recognized BIOS file.", srcFile.FullName);
                                return false;
                            }

                            srcFile.CopyTo(targetPath, overwriteExisting);
                            // The source is deleted after copying, which removes it from the
                            // remote share as well when one was connected.
                            srcFile.Delete();
                        }
                        else
                        {
                            ServerLog.LogError("'{0}' is not a recognized BIOS file.", srcFile.FullName);
                            // An unrecognized source file is also deleted before returning false.
                            srcFile.Delete();
                            return false;
                        }
                    }

                    if (biosInfo != null)
                    {
                        ServerLog.LogMessage("Installed BIOS file '{0}' into '{1}'.", biosPackageName, binRepoPath);
                        return AddToManifest(manifestPath, biosInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }
            finally
            {
                try
                {
                    tmp.ForceDelete();
                }
                catch { }
                finally
                {
                    // The network connection is closed after temp cleanup. Both happen even when
                    // that cleanup throws.
                    if (wnc != null && wnc.Connected)
                    {
                        wnc.Disconnect();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes a BIOS file and its manifest entry. Returns RemoveFromManifest's result, or
        /// false when the name is not found, the share is unreachable, or an exception is logged.
        /// </summary>
        public static bool RemoveBios(string biosName)
        {
            try
            {
                // Find is the only lookup that fills in FilePath, so the delete below depends on
                // it. It runs before any impersonation.
                BiosInfo biosInfo = Find(biosName);
                if (biosInfo != null)
                {
                    // Get the path.
                    string localPath = ShareSettings.Instance.SharePath;
                    if (!ShareSettings.Instance.ShareAccessible)
                    {
                        ServerLog.LogError("Unable to access share path \"{0}\".", localPath);
                        return false;
                    }

                    using (WinImpersonation impersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                    {
                        if (NetPath.IsUnc(localPath) && !NetPath.IsLocal(localPath))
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

                        string repoPath = Path.Combine(localPath, REPO_SUB_PATH);
                        string manifestPath = Path.Combine(repoPath, BIOS_MANIFEST_FILENAME);

                        // If Find found no matching file, FilePath is empty and File.Delete
                        // throws. The catch then returns false and the manifest is left unchanged.
                        File.Delete(biosInfo.FilePath);

                        ServerLog.LogMessage("Deleted BIOS file '{0}'.", biosInfo.Name);

                        // The file is deleted before the manifest entry, so a failure at this
                        // point leaves an entry without a file. The next EnumInstalled call drops
                        // that entry.
                        return RemoveFromManifest(manifestPath, biosInfo.Name);
                    }
                }
                else
                {
                    ServerLog.LogWarning("Unable to find BIOS file '{0}'.", biosName);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Looks up a registered client by its id and forwards the flash to
        /// ObderenAgentManager.FlashBios only when its platform is NOS. An unknown id or any other
        /// platform is logged and returns false.
        /// </summary>
        public static bool FlashBios(string tcid, string biosName)
        {
            ThinClient client = MgrThinClient.Instance.Get(tcid);

            if (client == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", tcid);
                return false;
            }
            else if (client.Platform == ClientPlatform.NOS)
            {
                // Whether the BIOS is installed or compatible is not checked here. The delegate's
                // result is returned unchanged.
                return ObderenAgentManager.FlashBios(tcid, biosName);
            }

            ServerLog.LogError("({0}) Remotely flashing BIOS is only supported currently on NOS or PKOS devices.", tcid);
            return false;
        }

        #endregion
    }
}
