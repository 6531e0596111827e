/*
 * Reads and writes per-client configuration. Registry keys are resolved by walking from a group up
 * through its parents. Configuration files are read, written, added and removed inside a client's
 * configuration directory, which GetConfigPath picks as the template directory when the serial
 * names a template and the client directory otherwise. Every incoming file name goes through
 * CombineWithinDirectory, so it cannot resolve outside that directory. AddRemoveConfigFiles
 * changes the process-wide current directory and may open a network connection, and its finally
 * block restores or closes both.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Collections.Generic;

using Brimelio.Manager;
using Brimelio.Manager.CfgCloning;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;

namespace Brimelio.Manager.Server.ClientConfig
{
    public class MgrClientCfg
    {
        /// <summary>
        /// Fills one dictionary with the sub keys under path from the registry root of uid and of
        /// each ancestor, stopping when GetParent returns a negative id. The open calls pass false,
        /// so nothing is created while reading, and a level with no root or no such key is skipped.
        /// Every level writes into the same map, so what an id present at several levels ends up
        /// holding depends on GetSubKeyMap.
        /// </summary>
        public static Dictionary<int, string> GetGroupRegMap(int uid, string path)
        {
            Dictionary<int, string> regmap = new Dictionary<int, string>();

            /* Climb up through the parent groups and collect
                * the sub keys of the requested key from the
                * registry of each group;
                * */
            int grpid = uid;
            while (0 <= grpid)
            {
                int rootid = MgrRegistry.OpenOrCreateRoot(grpid, false);

                if (0 < rootid)
                {
                    int descid = MgrRegistry.OpenOrCreateKey(rootid, path, false);

                    if (0 < descid)
                    {
                        MgrRegistry.GetSubKeyMap(null, regmap, descid);
                    }
                }
                grpid = DAOConfigGroup.GetParent(grpid);
            }
            return regmap;
        }
        /// <summary>
        /// Returns the key id from the nearest level that has it, starting with the group's own
        /// root, so a group's own key shadows any ancestor's. Returns -1 when no level up the chain
        /// has the key.
        /// </summary>
        public static int FindExistingRegKey(int uid, string path)
        {
            /* Climb up to the parent group and try reading
             * from the registry of each group until we find
             * the key requested;
             * */
            int grpid = uid;
            while (0 <= grpid)
            {
                int rootid = MgrRegistry.OpenOrCreateRoot(grpid, false);

                if (0 < rootid)
                {
                    int descid = MgrRegistry.OpenOrCreateKey(rootid, path, false);

                    if (0 < descid)
                    {
                        return descid;
                    }
                }
                grpid = DAOConfigGroup.GetParent(grpid);
            }
            return -1;
        }

        /// <summary>
        /// A positive template id means serial names a template. bCreateIfNone is passed on to
        /// whichever path lookup is chosen.
        /// </summary>
        public static String GetConfigPath(String serial, Boolean bCreateIfNone = false)
        {
            if (0 < MgrGroupConfig.FindTemplateId(serial))
            {
                return NxcCfgTemplate.GetTemplatePath(serial, bCreateIfNone);
            }
            else
            {
                return NxcCfgTemplate.GetConfigPath(serial, bCreateIfNone);
            }
        }
        /// <summary>
        /// Returns null on any failure, including a missing or unreadable file and a name that
        /// leaves the directory, because the empty catch also takes the exception thrown by
        /// CombineWithinDirectory.
        /// </summary>
        public static byte[] GetConfigFile(String serial, String filename)
        {
            try
            {
                String fullPath = CombineWithinDirectory(MgrClientCfg.GetConfigPath(serial), filename);

                return File.ReadAllBytes(fullPath);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Unlike GetConfigFile, failures propagate to the caller. Missing directories, including
        /// subfolders named inside filename, are created first, and an existing file is
        /// overwritten.
        /// </summary>
        public static void PutConfigFile(String serial, String filename, byte[] buffer)
        {
            String fullPath = CombineWithinDirectory(MgrClientCfg.GetConfigPath(serial), filename);
            FileInfo fi = new FileInfo(fullPath);
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            File.WriteAllBytes(fi.FullName, buffer);
        }

        /// <summary>
        /// Both paths go through GetFullPath so that '..' segments are resolved before the prefix
        /// test, and case is ignored. The base gets a trailing separator so a sibling such as
        /// C:\cfg2 does not pass as inside C:\cfg. Example: base C:\cfg with ..\x.ini resolves to
        /// C:\x.ini and throws. A rooted name replaces the base in Path.Combine and is caught the
        /// same way. An empty filename resolves to the base itself and also throws.
        /// </summary>
        private static String CombineWithinDirectory(String baseDir, String filename)
        {
            String basePath = Path.GetFullPath(baseDir.IsEmpty() ? "." : baseDir);
            String fullPath = Path.GetFullPath(Path.Combine(basePath, filename));
            String prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The file name refers to a location outside the configuration directory: " + filename);
            }
            return fullPath;
        }

        /// <summary>
        /// The steps run in a fixed order: unpack the configuration files, delete the listed names
        /// from the target folder, move the source in, then update the pack with the removed names.
        /// </summary>
        public static void AddRemoveConfigFiles(String serial, String archiveSubpath, String sourcePath, List<String> filesToRemove)
        {
            // Saved because SetCurrentDirectory below is process-wide. The finally block puts it
            // back even when a step throws.
            String cwd = Directory.GetCurrentDirectory();
            ShareSettings ss = Brimelio.Manager.Settings.ShareSettings.Instance;
            Toolkit.WNetConnection conn = null;
            try
            {
                String cfgdir = "";
                if (0 < MgrGroupConfig.FindTemplateId(serial))
                {
                    cfgdir = NxcCfgTemplate.GetTemplatePath(serial, false);
                }
                else
                {
                    cfgdir = NxcCfgTemplate.GetConfigPath(serial, false);
                }
                ObderenAgentManager.ExtractConfigFiles(cfgdir);
                
                // Example: /a/b becomes a\b. An empty subpath targets the configuration directory
                // itself, and a non-empty one must stay inside it.
                String subpath = !archiveSubpath.IsEmpty() ? archiveSubpath.TrimStart(new char[] { '\\', '/' }).Replace('/', '\\') : "";
                DirectoryInfo di = new DirectoryInfo(subpath.IsEmpty() ? cfgdir : CombineWithinDirectory(cfgdir, subpath));
                if (!di.Exists)
                {
                    di.Create();
                }
                Directory.SetCurrentDirectory(di.FullName);
                // Names that do not exist are skipped. A name that resolves outside the target
                // folder throws and leaves the later names and the move undone.
                if (filesToRemove != null && filesToRemove.Count > 0)
                {
                    foreach (var filename in filesToRemove)
                    {
                        String removePath = CombineWithinDirectory(di.FullName, filename);
                        if (File.Exists(removePath))
                        {
                            File.Delete(removePath);
                        }
                    }
                }
                if (!sourcePath.IsEmpty())
                {
                    // A share of this machine is read at its local folder.
                    var srcpath = NetPath.GetLocalPath(sourcePath.Replace('/', '\\'));

                    // A path rooted at a drive or UNC root is used as given. A path that is
                    // relative or rooted at a single backslash is taken relative to the configured
                    // share: e.g. \pkg\a becomes pkg\a under ShareUncPath, or under its local
                    // folder when the share is on this machine.
                    if (Path.IsPathRooted(srcpath) && !Path.GetPathRoot(srcpath).Equals("\\"))
                    {
                        if (!NetPath.IsLocal(srcpath))
                        {
                            if (!Toolkit.WNetConnection.Exists(Path.GetPathRoot(srcpath)))
                            {
                                // conn is set only for a connection opened here, so the finally
                                // block never disconnects one that already existed.
                                conn = new Toolkit.WNetConnection(Path.GetPathRoot(srcpath), ss.Username, ss.Password);
                                conn.Connect();
                            }
                        }
                    }
                    else
                    {
                        srcpath = srcpath.TrimStart(new char[] { '\\', '/' });
                        if (NetPath.IsLocal(ss.ShareUncPath))
                        {
                            srcpath = Path.Combine(NetPath.GetLocalPath(ss.ShareUncPath), srcpath);
                        }
                        else
                        {
                            srcpath = Path.Combine(ss.ShareUncPath, srcpath);
                            if (!Toolkit.WNetConnection.Exists(Path.GetPathRoot(srcpath)))
                            {
                                conn = new Toolkit.WNetConnection(Path.GetPathRoot(srcpath), ss.Username, ss.Password);
                                conn.Connect();
                            }
                        }
                    }
                    // A directory's contents are merged into the target folder with overwrite, and
                    // a single file is moved in under its own name. A source that is neither is
                    // left alone.
                    if (Directory.Exists(srcpath))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.MoveDirectory(new DirectoryInfo(srcpath).FullName, di.FullName, true);
                    }
                    else if (File.Exists(srcpath))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(Path.GetFullPath(srcpath), Path.Combine(di.FullName, Path.GetFileName(srcpath)), true);
                    }
                    
                }
                // Gets an empty array when filesToRemove is null.
                ObderenAgentManager.UpdatePackConfigFiles(cfgdir, filesToRemove != null ? filesToRemove.ToArray() : new String[0]);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                if (conn != null && conn.Connected)
                {
                    conn.Disconnect();
                    conn = null;
                }
            }
        }
        public static List<String> GetConfigArchiveFileList(String serial, params String[] pathesOrFilters)
        {
            String CfgDir = CMAgentManager.GetConfigPath(serial, true).TrimEnd(new char[] { '\\' });

            return ObderenAgentManager.ListConfigFiles(CfgDir, pathesOrFilters); 
        }
    }
}
