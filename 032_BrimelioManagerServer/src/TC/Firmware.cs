/*
 * Manages firmware images kept under the configured HTTP root and tracks which thin clients act as
 * peer firmware hosts. EnumInstalled builds the installed list from three sources on disk:
 * *.installed markers, *.tzupg files and valid firmware subdirectories. Find, IsInstalled and
 * IsCompatibleWith rescan the disk on every call through it. The two install methods copy an
 * archive into a random temp folder, empty the target, then either verify and extract a signed
 * .tzupg or extract by generation. Upgrades pass the found firmware to the agent manager chosen by
 * generation. The static dictionaries map "name_range" keys to client reference sets and host ids
 * to those keys; the Add and Remove methods fill them and FwHostLockExists reads and prunes them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// All members are static, so the two dictionaries below are process-wide state shared by every
    /// caller of the host-lock methods.
    /// </summary>
    public class Firmware
    {
        /// <summary>
        /// Locks all the thinclient Ids that are currently hosting a firmware.
        /// <Brimelio.Manager.Server.TC.Firmware+FwHostLock.Key, Brimelio.Manager.Server.TC.Firmware+FwHostLock />
        /// </summary>
        static ConcurrentDictionary<string, FwHostLock> FirmwareHostLocks = new ConcurrentDictionary<string, FwHostLock>();
        /// <summary>
        /// Keeps track of all the thinclient Ids and its firmware host connections.
        /// <tcId, Brimelio.Manager.Server.TC.Firmware+FwHostLock.Key />
        /// </summary>
        static ConcurrentDictionary<string, string> FirmwareHostIds = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Search for installed firmware and present Firmware Summary
        /// </summary>
        /// <returns>List&lt;FirmwareInfo&gt;</returns>
        public static List<FirmwareInfo> EnumInstalled(bool filterIntermediates = false)
        {
            // Entries are appended in source order (.installed markers, then .tzupg files, then
            // directories) without de-duplication, so a name present in two sources appears twice
            // and Find returns the earlier one.
            List<FirmwareInfo> installedList = new List<FirmwareInfo>();

            // Some secondary rootfs builds (usually dec/sec) has an "_dfw_" or "_inj_" or "_ltd_" 
            // suffix in the name
            List<string> filter = new List<string> { "_dfw_", "_ltd_", "_inj_" };

            // Any exception, such as a missing HTTP root folder, is logged and whatever was
            // collected before it is returned, so callers get a partial or empty list rather than
            // an error.
            try
            {
                // The HTTP root is read from settings on each call, so a settings change takes
                // effect on the next scan.
                DirectoryInfo dir = new DirectoryInfo(MgrSettings.Instance.NxcHTTPRoot);

                // Check for *.installed report FW deprecation
                FileInfo[] installedFiles = dir.GetFiles("*.installed");
                if (installedFiles != null && installedFiles.Any())
                {
                    // With filtering on, a name containing any filter substring in any case is
                    // dropped; for example "X_DFW_1.tzupg" matches "_dfw_" and is skipped.
                    if (filterIntermediates)
                        installedList.AddRange(
                            installedFiles
                            .Where(fi => !filter.Any(e => fi.Name.Contains(e, StringComparison.OrdinalIgnoreCase)))
                            .Select(fi => new FirmwareInfo(fi)));
                    else
                        installedList.AddRange(installedFiles.Select(fi => new FirmwareInfo(fi)));
                }

                // Check for *.tzupg firmware in root directory
                var files = dir.GetFiles("*.tzupg")?.Where(fi => FirmwareInfo.IsValidFileName(fi.FullName));
                // Besides the extension, each .tzupg must pass IsValidFileName on its full path
                // before it is counted as installed firmware.
                if (files != null && files.Any())
                {
                    // Materialised once so the IsValidFileName predicate is not rerun for each of
                    // the Select calls below.
                    var flist = files.ToList();
                    if (filterIntermediates)
                        installedList.AddRange(flist
                            .Where(fi => !filter.Any(e => fi.Name.Contains(e, StringComparison.OrdinalIgnoreCase)))
                            .Select(fi => new FirmwareInfo(fi)));
                    else
                        installedList.AddRange(flist.Select(fi => new FirmwareInfo(fi)));

                }

                // A subdirectory counts only if its name passes IsValidName and it has at least
                // one file directly inside it (GetFiles here does not recurse), so an empty
                // firmware folder is not listed.
                var subdir = dir.GetDirectories().Where(
                    d => d != null
                    && FirmwareInfo.IsValidName(d.Name)
                    && d.GetFiles().Any());
                if (subdir != null && subdir.Any())
                {
                    // Each listed directory triggers IsDFWCompatible, which opens up to four
                    // archives, so the cost of a scan grows with the number of firmware folders.
                    if (filterIntermediates)
                        installedList.AddRange(subdir
                            .Where(di => !filter.Any(e => di.Name.Contains(e, StringComparison.OrdinalIgnoreCase)))
                            .Select(di => new FirmwareInfo(di, IsDFWCompatible(di.FullName))));
                    else
                        installedList.AddRange(subdir.Select(di => new FirmwareInfo(di, IsDFWCompatible(di.FullName))));
                }

            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return installedList;
        }

        /// <summary>
        /// Compares names case-insensitively against the unfiltered list, so intermediate builds
        /// can be found too.
        /// </summary>
        public static FirmwareInfo Find(string fwName)
        {
            try
            {
                return EnumInstalled().FirstOrDefault(fw => fw.Name.EqualsIgnoreCase(fwName));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            // Null means either no installed firmware has that name or the scan threw; both cases
            // look the same to the caller.
            return null;
        }

        /// <summary>
        /// True only if an installed entry has this name and that same entry accepts the model and
        /// version; any failure gives false.
        /// </summary>
        public static bool IsCompatibleWith(string fwName, string model, Version version)
        {
            try
            {
                return EnumInstalled().Any(fw => fw.Name.EqualsIgnoreCase(fwName) && fw.IsCompatibleWith(model, version));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        public static bool IsInstalled(string fwPathOrName)
        {
            try
            {
                // The argument may be a full path or a file name; it is first reduced to the
                // firmware name, which is then compared case-insensitively with installed names.
                string fwName = FirmwareInfo.GetFirmwareName(fwPathOrName);
                return EnumInstalled()
                    .Any(fw => fw.Name.EqualsIgnoreCase(fwName));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Checks the agent's fw 'packages' (compatibles) to determine if it contains the
        /// dfw_upgrade.sh file.
        /// </summary>
        public static bool IsDFWCompatible(string fwPathOrName)
        {
            // Probes in order the agent image at the firmware folder top, then the desktop-base,
            // upgrade and core packages, and returns true at the first archive holding
            // dfw_upgrade.sh; missing files are skipped. Because Path.Combine drops earlier parts
            // when a later one is rooted, the full directory path passed by EnumInstalled is used
            // as is, while a bare name resolves under the HTTP root.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(MgrSettings.Instance.NxcHTTPRoot);

                FileInfo fi = new FileInfo(Path.Combine(dir.FullName, fwPathOrName, "usr.tzagent.squash"));
                if (fi.Exists && SevenZip.FileExists(fi.FullName, "dfw_upgrade.sh"))
                    return true;

                fi = new FileInfo(Path.Combine(dir.FullName, fwPathOrName, "packages", "desktop-base.squash"));
                if (fi.Exists && SevenZip.FileExists(fi.FullName, "dfw_upgrade.sh"))
                    return true;

                fi = new FileInfo(Path.Combine(dir.FullName, fwPathOrName, "packages", "upgrade.squash"));
                if (fi.Exists && SevenZip.FileExists(fi.FullName, "dfw_upgrade.sh"))
                    return true;

                fi = new FileInfo(Path.Combine(dir.FullName, fwPathOrName, "packages", "core.squash"));
                if (fi.Exists && SevenZip.FileExists(fi.FullName, "dfw_upgrade.sh"))
                    return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// The temp folder name is random and is created only after validation, so early returns
        /// leave nothing to clean. dirFinal starts as the HTTP root and is narrowed to a
        /// per-firmware folder for every generation except Gen3Dual.
        /// </summary>
        public static bool InstallFirmware(string fwFileName, bool overwriteExisting)
        {
            DirectoryInfo dirInstall = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            DirectoryInfo dirFinal = new DirectoryInfo(MgrSettings.Instance.NxcHTTPRoot);
            
            try
            {
                // The file name is checked before any share access, so an invalid name fails
                // without impersonation or copying.
                if (!FirmwareInfo.IsValidFileName(fwFileName))
                {
                    ServerLog.LogError("Invalid firmware filename specified.");
                    return false;
                }

                // CHECK SHARE ACCESSIBILITY

                string sharePath = ShareSettings.Instance.SharePath;
                // Share accessibility is read from settings; when it reports false nothing is
                // copied and the method returns false.
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                    return false;
                }

                // The impersonation object is disposed at the end of the using block. It is only
                // activated for a UNC share that is not local; local paths are read under the
                // current account.
                using (WinImpersonation impersonation =
                    new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
                    {
                        try
                        {
                            // A failure to impersonate is logged and returns false; the finally
                            // block below still runs its temp-folder cleanup.
                            impersonation.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex);
                            return false;
                        }
                    }

                    string fwName = FirmwareInfo.GetFirmwareName(fwFileName);
                    FirmwareGeneration fwGen = FirmwareInfo.GetGeneration(fwFileName);

                    // An installed firmware with overwriteExisting false counts as success without
                    // copying anything.
                    if (IsInstalled(fwName) && !overwriteExisting)
                        return true;

                    // LOCALIZE FIRMWARE ARCHIVE

                    dirInstall.Create();
                    // Only the file-name part of fwFileName names the local copy inside the temp
                    // folder.
                    FileInfo fi = new FileInfo(Path.Combine(dirInstall.FullName, Path.GetFileName(fwFileName)));

                    // A UNC argument is copied from where it points. Otherwise only its file name
                    // is looked up under the share path, so for "C:\any\fw.tzupg" the source
                    // becomes the share path joined with "fw.tzupg".
                    if (NetPath.IsUncPath(fwFileName))
                        System.IO.File.Copy(fwFileName, fi.FullName, true);
                    else
                        System.IO.File.Copy(Path.Combine(sharePath, fi.Name), fi.FullName, true);

                    // PRE-INSTALL CLEANUP

                    if (fwGen == FirmwareGeneration.Gen3Dual)
                    {
                        // We'll just wipe the root. It's a single firmware scenario anyway
                        // and none of the other firmware generations shall be installed here.
                        dirFinal.Create();
                        // Only top-level files of the HTTP root are deleted, which includes other
                        // .installed markers and .tzupg files; subdirectories are kept.
                        foreach (var tgz in dirFinal.GetFiles())
                        {
                            tgz.Delete();
                        }
                    }
                    else
                    {
                        // Every non-Gen3Dual generation installs into its own folder named after
                        // the firmware, created if missing and then emptied, so an overwrite
                        // starts from an empty folder.
                        dirFinal = new DirectoryInfo(Path.Combine(MgrSettings.Instance.NxcHTTPRoot, fwName));
                        dirFinal.Create();
                        dirFinal.Empty();
                    }

                    ServerLog.LogMessage("Install '{0}' to '{1}'", fi.FullName, dirFinal.FullName);

                    // The .tzupg check runs after cleanup, so this branch starts with an emptied
                    // target. A signed package is verified and extracted by the validator and
                    // returns before the generation switch, so no .installed marker is written; an
                    // installed .tzupg is later found through its folder.
                    if (System.IO.Path.GetExtension(fwFileName).Equals(".tzupg", StringComparison.OrdinalIgnoreCase))
                    {
                        string certPath = MgrSettings.Instance.GetFirmwareSignatureCertPath();
                        if (string.IsNullOrWhiteSpace(certPath) || !File.Exists(certPath))
                        {
                            ServerLog.LogError("Firmware signature certificate is not configured.");
                            // Signature failures are thrown rather than returned, and the catch
                            // below rethrows them, so callers must handle
                            // SignedFirmwareValidationException separately from a false result.
                            throw new SignedFirmwareValidationException("Firmware signature certificate is not configured.");
                        }

                        if (!FirmwareSignatureValidator.ExtractAndVerifySignedTzupg(
                            fi.FullName, dirFinal.FullName, out string reason, out _))
                        {
                            string failure = string.Format(
                                "Signed firmware validation failed for '{0}': {1}",
                                fwFileName,
                                reason);
                            ServerLog.LogError(failure);
                            throw new SignedFirmwareValidationException(failure);
                        }
                        return true;
                    }

                    // Generations not named in any case fall out of the switch to the final return
                    // false.
                    switch (fwGen)
                    {
                        case FirmwareGeneration.Gen3Dual:   // Old 4.0 CM Agent
                            if (!new TarGzArchive(fi).ExtractTo(dirFinal.FullName))
                                return false;

                            // The empty "<name>.installed" marker written into the HTTP root is
                            // how EnumInstalled lists Gen3Dual firmware, since its files sit in
                            // the root, not in a named folder.
                            File.Create(Path.Combine(dirFinal.FullName, fwName + ".installed")).Close();
                            return true;

                        case FirmwareGeneration.Gen5:    // OBDEREN 5.x
                        case FirmwareGeneration.Gen5A:   // OBDEREN 5.0+ B4 S
                        case FirmwareGeneration.Gen5C:   // OBDEREN 5.0+ 2GB-2GB
                        case FirmwareGeneration.Gen5D:   // OBDEREN 5.0+ 2GB-4GB / 4GB-2GB
                        case FirmwareGeneration.Gen5E:   // OBDEREN 5.0+ B4 L / 2GB-8GB
                            return new TarGzArchive(fi).ExtractTo(dirFinal.FullName);

                        case FirmwareGeneration.Gen2:    // Newer 4.0 CM Agent
                        case FirmwareGeneration.Gen3:
                            // The two true flags are passed through unchanged to
                            // SevenZip.ExtractArchiveTo.
                            return SevenZip.ExtractArchiveTo(fi.FullName, dirFinal.FullName, true, true);
                    }
                }
            }
            catch (SignedFirmwareValidationException ex)
            {
                // Logged, then rethrown with its original stack, unlike other failures, which are
                // turned into false below.
                ServerLog.LogException(ex, false);
                throw;
            }
            catch (Exception ex)
            {
                // Any other error, including copy or extraction exceptions, is logged and reported
                // as false.
                ServerLog.LogException(ex, false);
                return false;
            }

            finally
            {
                // Cleanup temp dir
                try { IOExtensions.ForceDelete(dirInstall); } catch { } 
            }
            // Reached only when the generation matches no case in the switch.
            return false;
        }

        /// <summary>
        /// Works like InstallFirmware but takes the source path and credentials directly and opens
        /// a network connection to the share root instead of using share settings and
        /// impersonation. Path and file-name format errors are thrown to the caller, not returned
        /// as false.
        /// </summary>
        public static bool InstallFirmwareFromUnc(string fwUncPath, string fullUsername, string password, bool overwriteExisting)
        {
            DirectoryInfo dirInstall = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            DirectoryInfo dirFinal = new DirectoryInfo(MgrSettings.Instance.NxcHTTPRoot);
            WNetConnection conn = null;
            string fwFileName = string.Empty;

            // Trailing spaces and slashes are trimmed first, so "\\host\share\fw.tzupg/" parses;
            // anything that is not an absolute UNC URI throws UriFormatException.
            if (
                !Uri.TryCreate(fwUncPath.TrimEnd(' ', '/', '\\'), UriKind.Absolute, out Uri uri)
                || !uri.IsUnc)
            {
                throw new UriFormatException(string.Format("The format of the specified UNC path \"{0}\" is not valid.", fwUncPath));
            }

            // For a UNC URI, LocalPath gives the backslash form, for example
            // "\\host\share\fw.tzupg".
            string sharePath = uri.LocalPath;

            if (!NetPath.IsLocal(sharePath))
            {
                // The connection targets the path root, such as "\\host\share", not the file
                // itself.
                conn = new WNetConnection(Path.GetPathRoot(sharePath), fullUsername, password);
                try
                {
                    if (!conn.Connect())
                    {
                        UnauthorizedAccessException ex = new UnauthorizedAccessException(
                            string.Format("Unable to access the specified UNC path \"{0}\".", conn.RemoteName));
                        ServerLog.LogException(ex, false);
                        // The exception is logged here and again by the catch below before it
                        // leaves the method, since this block is outside the try with the finally
                        // that disconnects.
                        throw ex;
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "Unable to access the specified UNC path \"{0}\".", conn.RemoteName);
                    throw ex;
                }
            }
            else if (NetPath.IsUncPath(sharePath))
            {
                // A UNC path that points at this machine is rewritten to a local path, so the copy
                // below reads the disk directly.
                sharePath = NetPath.GetLocalPath(sharePath);
            }

            fwFileName = Path.GetFileName(sharePath);

            // The name is taken from the last path segment after any local rewrite, and an invalid
            // name throws FormatException rather than returning false.
            if (!FirmwareInfo.IsValidFileName(fwFileName))
                throw new FormatException(
                    string.Format("The format of the specified firmware filename \"{0}\" is not valid", fwFileName));

            try
            {
                string fwName = FirmwareInfo.GetFirmwareName(fwFileName);
                FirmwareGeneration fwGen = FirmwareInfo.GetGeneration(fwFileName);

                if (IsInstalled(fwName) && !overwriteExisting)
                    return true;

                // LOCALIZE FIRMWARE ARCHIVE

                dirInstall.Create();
                FileInfo fi = new FileInfo(Path.Combine(dirInstall.FullName, fwFileName));
                // The archive is copied straight from the resolved path; no share settings are
                // read in this method.
                System.IO.File.Copy(sharePath, fi.FullName, true);

                // PRE-INSTALL CLEANUP

                if (fwGen == FirmwareGeneration.Gen3Dual)
                {
                    // We'll just wipe the root. It's a single firmware scenario anyway
                    // and none of the other firmware generations shall be installed here.
                    dirFinal.Create();
                    foreach (var tgz in dirFinal.GetFiles())
                    {
                        tgz.Delete();
                    }
                }
                else
                {
                    dirFinal = new DirectoryInfo(Path.Combine(MgrSettings.Instance.NxcHTTPRoot, fwName));
                    dirFinal.Create();
                    dirFinal.Empty();
                }

                ServerLog.LogMessage("Install '{0}' to '{1}'", fi.FullName, dirFinal.FullName);

                if (System.IO.Path.GetExtension(fwFileName).Equals(".tzupg", StringComparison.OrdinalIgnoreCase))
                {
                    string certPath = MgrSettings.Instance.GetFirmwareSignatureCertPath();
                    if (string.IsNullOrWhiteSpace(certPath) || !File.Exists(certPath))
                    {
                        ServerLog.LogError("Firmware signature certificate is not configured.");
                        throw new SignedFirmwareValidationException("Firmware signature certificate is not configured.");
                    }

                    if (!FirmwareSignatureValidator.ExtractAndVerifySignedTzupg(
                        fi.FullName, dirFinal.FullName, out string reason, out _))
                    {
                        string failure = string.Format(
                            "Signed firmware validation failed for '{0}': {1}",
                            fwFileName,
                            reason);
                        ServerLog.LogError(failure);
                        throw new SignedFirmwareValidationException(failure);
                    }
                    return true;
                }
                switch (fwGen)
                {
                    case FirmwareGeneration.Gen3Dual:   // Old 4.0 CM Agent
                        if (!new TarGzArchive(fi).ExtractTo(dirFinal.FullName))
                            return false;

                        File.Create(Path.Combine(dirFinal.FullName, fwName + ".installed")).Close();
                        return true;

                    case FirmwareGeneration.Gen5:    // OBDEREN 5.x
                    case FirmwareGeneration.Gen5A:   // OBDEREN 5.0+ B4 S
                    case FirmwareGeneration.Gen5C:   // OBDEREN 5.0+ 2GB-2GB
                    case FirmwareGeneration.Gen5D:   // OBDEREN 5.0+ 2GB-4GB / 4GB-2GB
                    case FirmwareGeneration.Gen5E:   // OBDEREN 5.0+ B4 L / 2GB-8GB
                        return new TarGzArchive(fi).ExtractTo(dirFinal.FullName);

                    case FirmwareGeneration.Gen2:    // Newer 4.0 CM Agent
                    case FirmwareGeneration.Gen3:
                        return SevenZip.ExtractArchiveTo(fi.FullName, dirFinal.FullName, true, true);
                }
            }
            catch (SignedFirmwareValidationException ex)
            {
                ServerLog.LogException(ex, false);
                throw;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
                return false;
            }

            finally
            {
                // Cleanup temp dir
                try { IOExtensions.ForceDelete(dirInstall); } catch { }
                // The network connection opened above is closed here after a successful Connect,
                // whatever the outcome of the install.
                if (conn != null && conn.Connected)
                {
                    conn.Disconnect();
                    conn = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the firmware is not found or has no directory, since there is nothing
        /// to remove; false only when an exception occurs.
        /// </summary>
        public static bool RemoveFirmware(string fwName)
        {
            try
            {
                FirmwareInfo fw = Find(fwName);
                if (fw != null && fw.Directory != null)
                {
                    // Refresh updates the cached Exists state, which may be stale from the earlier
                    // scan.
                    fw.Directory.Refresh();
                    if (fw.Directory.Exists)
                    {
                        // For Gen3Dual only the top-level files of its directory are deleted and
                        // subfolders stay; other generations have their whole folder removed.
                        if (fw.Generation == FirmwareGeneration.Gen3Dual)
                        {
                            foreach (var f in fw.Directory.GetFiles())
                            {
                                f.Delete();
                            }
                        }
                        else
                        {
                            fw.Directory.ForceDelete();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Upgrade the specified thinclient's firmware.
        /// </summary>
        public static bool UpgradeFirmware(string tcid, string fwName, bool doFactory = false, bool waitForOnline = false)
        {
            // The firmware must be listed by the disk scan and pass pre-deploy validation before
            // any agent manager is called.
            FirmwareInfo fw = Firmware.Find(fwName);
            if (fw == null)
            {
                ServerLog.LogError("Firmware '{0}' not found.", fwName);
                return false;
            }

            if (!FirmwareSignatureValidator.ValidateBeforeDeploy(fwName, out string preDeployFailure))
            {
                ServerLog.LogError("Pre-deploy validation failed for firmware '{0}': {1}", fwName, preDeployFailure);
                return false;
            }

            // The order of these tests matters. Gen3 and Gen3Dual, then Gen2, are taken out before
            // the range test. That test relies on the enum's numeric order to send the remaining
            // lower values, and Gen5 onward, to the OBDEREN agent. Values between Gen3 and Gen5 that
            // match nothing end in the error below.
            if (fw.Generation == FirmwareGeneration.Gen3 || fw.Generation == FirmwareGeneration.Gen3Dual)
            {
                // Only the Obderen branch receives doFactory; the CM and Wtc managers take just
                // the client id and firmware.
                return CMAgentManager.FirmwareUpgrade(tcid, fw);
            }
            else if (fw.Generation == FirmwareGeneration.Gen2)
            {
                return WtcAgentManager.FirmwareUpgrade(tcid, fw);
            }
            else if (fw.Generation < FirmwareGeneration.Gen3 || fw.Generation >= FirmwareGeneration.Gen5)
            {
                return ObderenAgentManager.FirmwareUpgrade(tcid, fw, doFactory);
            }

            // Reached only for generations between Gen3 and Gen5 that none of the tests above
            // match.
            ServerLog.LogError("Unable to determine firmware type for '{0}'.", fwName);
            return false;
        }

        /// <summary>
        /// Upgrade the thinclient using its peer (fileserver) as the host for Gen5 and
        /// above type firmwares.
        /// </summary>
        public static bool FirmwareUpgradeUsePeer(string tcid, string fwName, bool doFactory, string fwHost, string fwHostPath, int fwPort = 80)
        {
            // Performs the same lookup and pre-deploy checks as UpgradeFirmware, but hands only
            // the peer host, path and port to the agent, not the FirmwareInfo.
            FirmwareInfo fw = Find(fwName);
            if (fw == null)
            {
                ServerLog.LogError("Firmware '{0}' not found.", fwName);
                return false;
            }

            if (!FirmwareSignatureValidator.ValidateBeforeDeploy(fwName, out string preDeployFailure))
            {
                ServerLog.LogError("Pre-deploy validation failed for firmware '{0}': {1}", fwName, preDeployFailure);
                return false;
            }

            // Peer hosting is accepted only for Gen5 and enum values above it; every lower
            // generation is logged as undeterminable and returns false.
            if (fw.Generation >= FirmwareGeneration.Gen5)
            {
                return ObderenAgentManager.FirmwareUpgradeUsePeer(tcid, doFactory, fwHost, fwHostPath, fwPort);
            }
            else
            {
                ServerLog.LogError("Unable to determine firmware type for '{0}'.", fwName);
            }

            return false;
        }

        public static void AddFwHostId(string fwName, string ipRangeString, string hostId)
        {
            string key = FwHostLock.GetKeyString(fwName, ipRangeString);
            if (FirmwareHostLocks.ContainsKey(key))
            {
                // TryAdd leaves an existing mapping unchanged, so a host already mapped to another
                // key keeps its old key.
                FirmwareHostIds.TryAdd(hostId, key);
            }
            else
            {
                // A lock created here has no client references, so its RefCount is 0 until
                // AddFwClientReference is called for the same key.
                FwHostLock fwLock = new FwHostLock(fwName, ipRangeString);
                if (FirmwareHostLocks.TryAdd(fwLock.Key, fwLock))
                {
                    FirmwareHostIds.TryAdd(hostId, key);
                }
            }
        }

        public static void RemoveFwHostId(string hostId)
        {
            // Only the host mapping is removed; the lock entry stays until FwHostLockExists prunes
            // it.
            FirmwareHostIds.TryRemove(hostId, out _);
        }

        public static void AddFwClientReference(string fwName, string ipRangeString, string clientId)
        {
            // Uses the same key scheme as AddFwHostId, so host and client calls meet on one lock
            // entry when name and range match.
            string key = FwHostLock.GetKeyString(fwName, ipRangeString);
            if (FirmwareHostLocks.ContainsKey(key))
            {
                FirmwareHostLocks[key].AddClientReference(clientId);
            }
            else
            {
                FwHostLock fwLock = new FwHostLock(fwName, ipRangeString);
                if (FirmwareHostLocks.TryAdd(fwLock.Key, fwLock))
                {
                    // Reads the entry back through the dictionary after TryAdd; if another caller
                    // added the key first, TryAdd is false and this client is not recorded.
                    FirmwareHostLocks[fwLock.Key].AddClientReference(clientId);
                }
            }
        }

        public static void RemoveFwClientReference(string fwName, string ipRangeString, string clientId)
        {
            if (FirmwareHostLocks.TryGetValue(FwHostLock.GetKeyString(fwName, ipRangeString), out FwHostLock fwLock)
                && fwLock != null)
            {
                // After removing the given client, every other client whose thin client
                // MgrThinClient no longer reports locked is dropped too. ClientIdRefs is a
                // snapshot list, so removing inside the loop does not disturb it. The lock itself
                // stays, even when empty.
                fwLock.RemoveClientReference(clientId);

                // cleanup unused references
                foreach (string id in fwLock.ClientIdRefs)
                {
                    if (!MgrThinClient.Instance.IsLocked(id))
                        fwLock.RemoveClientReference(id);
                }
            }
        }

        /// <summary>
        /// Checks whether the specified thinclient is hosting a firmware.
        /// </summary>
        /// <remarks>
        /// If removeEmptyRef is true, empty references are also wiped.
        /// </remarks>
        public static bool FwHostLockExists(string tcid, bool removeEmptyRef = true)
        {
            // Returns true only when the host's key has a lock and RefCount is above 1, or is
            // exactly 1 while firmware updates are pending. Every other path returns false,
            // pruning entries along the way when removeEmptyRef is true.
            if (FirmwareHostIds.TryGetValue(tcid, out string fwString)
                && !fwString.IsEmpty())
            {
                ServerLog.LogDebug("FirmwareHostId Entry: {0}, {1}", tcid, fwString);

                if (FirmwareHostLocks.TryGetValue(fwString, out FwHostLock fwLock) && fwLock != null)
                {
                    ServerLog.LogDebug("FirmwareHostLock Entry: {0}, {1}, {2}", fwLock.FirmwareName, fwLock.IpRangeString, fwLock.RefCount);
                    if (fwLock.RefCount > 1)
                    {
                        return true;
                    }
                    else if (fwLock.RefCount == 1)
                    {
                        // With a single reference, pending firmware updates keep the lock alive;
                        // for example RefCount 1 with no updates pending returns false and, if
                        // allowed, removes the lock.
                        if (DAOThinClientOperationBase.AnyFwUpdatesPending())
                            return true;

                        if (removeEmptyRef)
                        {
                            ServerLog.LogDebug(Level.Trace,
                                "Removing non-referennced FirmwareHostLock Entry ({0}, {1}, {2}) ...",
                                fwLock.FirmwareName, fwLock.IpRangeString, fwLock.RefCount);

                            // Only the lock is removed here; host-id mappings to its key remain,
                            // and on a later call they are cleared by the missing-lock branch.
                            FirmwareHostLocks.TryRemove(fwString, out fwLock);
                        }
                    }
                    else
                    {
                        // With RefCount 0 the lock is kept while updates are pending, but the
                        // method still reports false.
                        if (!DAOThinClientOperationBase.AnyFwUpdatesPending() && removeEmptyRef)
                        {
                            ServerLog.LogDebug(Level.Trace,
                                "Removing non-referennced FirmwareHostLock Entry ({0}, {1}, {2}) ...",
                                fwLock.FirmwareName, fwLock.IpRangeString, fwLock.RefCount);

                            FirmwareHostLocks.TryRemove(fwString, out fwLock);

                            // Matching keys are collected into a list first, so removing them does
                            // not modify the dictionary during enumeration. The value match
                            // ignores case, while the dictionary's key lookups above are
                            // case-sensitive.
                            var hostIds = FirmwareHostIds
                                .Where(kvp => kvp.Value.EqualsIgnoreCase(fwString))
                                .Select(kvp => kvp.Key).ToList();

                            if (hostIds != null && hostIds.Count > 0)
                            {
                                ServerLog.LogDebug(Level.Trace,
                                    "Removing non-referennced FirmwareHostIds ({0}) ...", fwString);

                                foreach (var hostId in hostIds)
                                {
                                    FirmwareHostIds.TryRemove(hostId, out _);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Entry for 'fwString' doesn't exist
                    if (!DAOThinClientOperationBase.AnyFwUpdatesPending() && removeEmptyRef)
                    {
                        // Here the host points at a key with no lock, so every host id mapped to
                        // that key is dropped once no updates are pending.
                        var hostIds = FirmwareHostIds
                            .Where(kvp => kvp.Value.EqualsIgnoreCase(fwString))
                            .Select(kvp => kvp.Key).ToList();

                        if (hostIds != null && hostIds.Count > 0)
                        {
                            ServerLog.LogDebug(Level.Trace,
                                "Removing non-referennced FirmwareHostIds ({0}) ...", fwString);

                            foreach (var hostId in hostIds)
                            {
                                FirmwareHostIds.TryRemove(hostId, out _);
                            }
                        }
                    }
                }
            }
            // A host with no mapping, or an empty one, also ends here with false.
            return false;
        }

        /// <summary>
        /// Search for hosts that contains the specified thinclient's firmware.
        /// </summary>
        /// <returns>List&lt;ThinClient&gt;</returns>
        public static List<ThinClient> FindFirmwareHosts(string tcId, string fwName)
        {
            // Both an unregistered client and a missing firmware give null; a registered client
            // with installed firmware gets whatever the data layer returns.
            ThinClient tc = MgrThinClient.Instance.Get(tcId);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", tcId);
                return null; // If TC is not registered, no local FW restrictions
            }

            FirmwareInfo fw = Firmware.Find(fwName);
            if (fw == null || !fw.Exists)
            {
                ServerLog.LogError("Can not find firmware '{0}', it may not be installed.", fwName);
                return null;
            }

            // Hosts are matched by the firmware's version string, not by its name.
            return DAOThinClient.FindFirmwareHost(tc, fw.VersionString);
        }

        /// <summary>
        /// Groups the clients sharing one firmware and IP range; its Key equals the dictionary key
        /// it is stored under, because both come from GetKeyString.
        /// </summary>
        internal class FwHostLock
        {
            public string Key => GetKeyString(FirmwareName, IpRangeString);
            public string FirmwareName { get; private set; }
            public string IpRangeString { get; private set; }
            /// <summary>
            /// Returns a copy, so callers may remove references while iterating the result.
            /// </summary>
            public IEnumerable<string> ClientIdRefs => clientIds.ToList();
            public int RefCount => clientIds.Count;
            /// <summary>
            /// Ids compare case-insensitively, so "TC01" and "tc01" count as one reference and
            /// RefCount counts distinct ids.
            /// </summary>
            private HashSet<string> clientIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public FwHostLock(string firmwareName, string ipRangeString)
            {
                FirmwareName = firmwareName;
                IpRangeString = ipRangeString;
            }

            /// <summary>
            /// Empty ids are ignored with false; a duplicate id also returns false from HashSet.Add
            /// and leaves RefCount unchanged.
            /// </summary>
            public bool AddClientReference(string clientId)
            {
                if (!clientId.IsEmpty())
                    return clientIds.Add(clientId);
                return false;
            }

            /// <summary>
            /// False when the id is empty or not present.
            /// </summary>
            public bool RemoveClientReference(string clientId)
            {
                if (!clientId.IsEmpty())
                    return clientIds.Remove(clientId);
                return false;
            }

            /// <summary>
            /// Null when IsEmpty reports either part as empty; otherwise both are joined with an
            /// underscore, for example "fwA" and "lan1" give "fwA_lan1".
            /// </summary>
            public static string GetKeyString(string firmwareName, string ipRangeString) =>
                firmwareName.IsEmpty() || ipRangeString.IsEmpty() ?
                null :
                $"{firmwareName}_{ipRangeString}";

            /// <summary>
            /// Yields, for example, "fwA_lan1, [ tc1, tc2 ]"; the bracketed list is left out when
            /// no clients are referenced.
            /// </summary>
            public override string ToString()
            {
                StringBuilder str = new StringBuilder($"{FirmwareName}_{IpRangeString}");
                if (clientIds.Count > 0)
                {
                    str.Append($", [ {clientIds.StringJoin(", ")} ]");
                }
                return str.ToString();
            }
        }
    }

}
