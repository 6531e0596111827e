/*
 * Moves a per-uid registry tree between MgrRegistry and a registry file using the inherited WinReg
 * parsing and formatting without overrides, so hex data wraps with the base two-space indent and
 * the hex(7) tag. ImportRegistry runs a line-driven loop: it clears and recreates the import root,
 * creates a key for each [path] header, and passes other lines to ImportParseValue. ExportRegistry
 * writes UTF-16 text headed by the REGEDIT5 signature, with HKCU keys before HKLM keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using TC = Brimelio.Manager.Server.TC;
namespace Brimelio.Manager.Server.TC
{
    public class WtcRegistry : WinReg
    {
        private static WtcRegistry _instance = null;
        /// <summary>
        /// Null, so every key and value in the file is imported.
        /// </summary>
        protected static readonly RegistryExclusionCollection ImportExclusions = null;
        /// <summary>
        /// Used both to filter the key map handed to GetSubKeyMap and, per value, inside
        /// ExportRegistry.
        /// </summary>
        protected static readonly RegistryExclusionCollection ExportExclusions = new RegistryExclusionCollection()
        {
            new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\.*\\Parms", RegexOptions.IgnoreCase | RegexOptions.Compiled), true) // writable on the fly excludes 
        };
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static WtcRegistry Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WtcRegistry();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Returns true after reading the whole file into a freshly recreated import root. It
        /// returns false after logging if the configuration root is missing or an exception occurs,
        /// and false without a log entry if the root key cannot be created. Value lines that appear
        /// before the first header are skipped because keyId starts at -1.
        /// </summary>
        public bool ImportRegistry(int uid, string importRoot, string importPath)
        {
            Match match = null;
            string textLine = "";
            string keyPath = "";
            int configEntryId = -1;
            int rootId = -1;
            int keyId = -1;
            try
            {
                if ((configEntryId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.OpenOrCreateRoot(uid, true)) <= 0)
                {
                    ServerLog.LogError("Failed to locate configuration entry. {UID:{0})", uid);
                    return false;
                }
                ServerLog.LogMessage("Importing '{0}'...", importPath);
                
                using (StreamReader importReader = File.OpenText(importPath))
                {
                    // Deleting first makes the import a full replacement of the previous tree.
                    Brimelio.Manager.Server.DBRegistry.MgrRegistry.DeleteKey(Brimelio.Manager.Server.DBRegistry.MgrRegistry.OpenOrCreateKey(configEntryId, importRoot, false));
                    if ((rootId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.CreateKey(configEntryId, importRoot)) > 0)
                    {
                        while (!importReader.EndOfStream && !((textLine = importReader.ReadLine()) == null))
                        {
                            if (textLine.IsEmpty())
                            {
                                continue;
                            }
                            if ((match = rxRegKeyLine.Match(textLine)).Success) // start of new key section
                            {
                                keyPath = match.Groups["keyPath"].Value.Trim();
                                if (ImportExclusions == null || ImportExclusions.Count < 1 || !ImportExclusions.ShouldExcludeKey(keyPath))
                                {
                                    keyId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.CreateKey(rootId, keyPath);
                                }
                                else
                                {
                                    keyPath = "";
                                    keyId = -1;
                                }
                            }
                            else if (keyId > 0 && !keyPath.IsEmpty()) 
                            {
                                // ImportParseValue can read continuation lines from importReader,
                                // so the loop continues after the last line of a multi-line value.
                                ImportParseValue(importReader, keyId, keyPath, textLine, ImportExclusions);
                            }
                        }
                        ServerLog.LogMessage("Import '{0}' complete.", importPath);
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                ServerLog.LogException(ex, false);
            }
            return false;
        }
        /// <summary>
        /// Returns false after logging when either root cannot be opened or an exception occurs,
        /// leaving any partly written file in place; File.Create overwrites an existing file.
        /// </summary>
        public bool ExportRegistry(int uid, string exportRoot, string exportPath)
        {
            int configEntryId = -1;
            int rootId = -1;
            try
            {
                if ((configEntryId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.OpenOrCreateRoot(uid, false)) <= 0)
                {
                    ServerLog.LogError("Failed to locate configuration entry. {UID:{0})", uid);
                    return false;
                }
                if ((rootId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.OpenOrCreateKey(configEntryId, exportRoot, false)) <= 0)
                {
                    ServerLog.LogError("Failed to locate export root '{0}'.", exportRoot);
                    return false;
                }
                ServerLog.LogMessage("Exporting '{0}'...", exportPath);
                using (FileStream exportStream = File.Create(exportPath))
                {
                    // StreamWriter writes the UTF-16 little-endian byte order mark at the start of
                    // the new file.
                    using (StreamWriter exportWriter = new StreamWriter(exportStream, Encoding.Unicode)) // WYSE Terminals use UCS-2LE for Registry files
                    {  
                        // Appending NewLine to WriteLine leaves one blank line between the header
                        // and the first key.
                        exportWriter.WriteLine(WinReg.REGEDIT5_HEADER + Environment.NewLine);
                        // Each key is written as its [path] header, its values not excluded by
                        // ExportExclusions, and a blank separator line.
                        foreach (KeyValuePair<int, string> kvp in Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetSubKeyMap(rootId, WtcRegistry.HKCU, WtcRegistry.ExportExclusions)) // export includes only HKCU keys
                        {
                            exportWriter.WriteLine("[" + kvp.Value + "]");
                            foreach (string valueName in Brimelio.Manager.Server.DBRegistry.MgrRegistry.EnumerateValues(kvp.Key))
                            {
                                if (ExportExclusions == null || ExportExclusions.Count < 1 || !ExportExclusions.ShouldExcludeValue(kvp.Value, valueName))
                                {
                                    ExportWriteValue(exportWriter, kvp.Key, valueName);
                                }
                            }
                            exportWriter.WriteLine();
                        }
                        foreach (KeyValuePair<int, string> kvp in Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetSubKeyMap(rootId, WtcRegistry.HKLM, WtcRegistry.ExportExclusions)) // export includes only HKLM keys
                        {
                            exportWriter.WriteLine("[" + kvp.Value + "]");
                            foreach (string valueName in Brimelio.Manager.Server.DBRegistry.MgrRegistry.EnumerateValues(kvp.Key))
                            {
                                if (ExportExclusions == null || ExportExclusions.Count < 1 || !ExportExclusions.ShouldExcludeValue(kvp.Value, valueName))
                                {
                                    ExportWriteValue(exportWriter, kvp.Key, valueName);
                                }
                            }
                            exportWriter.WriteLine();
                        }
                        ServerLog.LogMessage("Export '{0}' complete.", exportPath);
                        // Returning disposes the writer, which flushes its buffer to the file.
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return false;
        }
	}
}
