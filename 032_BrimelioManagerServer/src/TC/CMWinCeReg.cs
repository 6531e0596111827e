/*
 * Moves a per-uid registry tree between the database-backed MgrRegistry store and a text registry
 * file in the dialect this class writes. ImportRegistry clears and recreates the import root, then
 * walks the file line by line. Each [key] header becomes a key, and every other line goes to the
 * inherited ImportParseValue, which may read more continuation lines from the same reader.
 * ExportRegistry writes an ASCII file that starts with the WinCeDeleteKeys resource, then every
 * HKLM subkey and then every HKCU subkey under the export root. Each value is rendered by
 * ExportWriteValue, and comma-separated hex data by the overridden ExportWriteHexValue. The
 * class-level ExportTypes and Indent hide the base members, so hex output here tags MultiString
 * data multi_sz and indents continuation lines by six spaces.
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
using Brimelio.Manager.Server.Properties;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using TC = Brimelio.Manager.Server.TC;
namespace Brimelio.Manager.Server.TC
{
    public class CMWinCeReg : WinReg
    {
        private const string HklmDisplayViaKey = @"HKEY_LOCAL_MACHINE\Drivers\Display\VIA";
        private const string HklmSoftwareKey = @"HKEY_LOCAL_MACHINE\SOFTWARE";
        private const string EndKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\CompuMaster";
        private const string EndValueName = "END";
        private const string IcaConnKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\WBT\Clients\Registration\ICA\Connections";
        /// <summary>
        /// Matches any path strictly below the ICA connections key, case-insensitively, because the
        /// escaped prefix must be followed by a backslash and then any text.
        /// </summary>
        private static readonly Regex rxIcaConnKey = new Regex(Regex.Escape(CMWinCeReg.IcaConnKeyPath) + @"\\.*", RegexOptions.IgnoreCase);
        /// <summary>
        /// Hides the base Indent property: inside this class's own methods this.Indent is this
        /// six-space field, while code in WinReg still sees the two-space property.
        /// </summary>
        protected string Indent = "      ";
        /// <summary>
        /// Hides WinReg.ExportTypes for code in this class and differs only in tagging MultiString
        /// as multi_sz instead of hex(7); ImportParseValue reads WinReg.ExportTypes explicitly, so
        /// this table only affects the type tag written by ExportWriteHexValue.
        /// </summary>
        protected static readonly Dictionary<string, RegistryValueKind> ExportTypes = new Dictionary<string, RegistryValueKind>()
        {
            {"hex(2)", RegistryValueKind.ExpandString},
            {"hex", RegistryValueKind.Binary},
            {"dword", RegistryValueKind.DWord},
            {"multi_sz", RegistryValueKind.MultiString},
            {"hex(b)", RegistryValueKind.QWord}
        };
        /// <summary>
        /// The optional backslash followed by .* lets the VIA display key itself and any path
        /// beginning with it match, case-insensitively.
        /// </summary>
        protected static readonly List<Regex> Inclusions = new List<Regex>()
        {
            new Regex(Regex.Escape(HklmDisplayViaKey) + @"\\{0,1}.*", RegexOptions.IgnoreCase)
        };
        /// <summary>
        /// Left null, so the guards in ImportRegistry short-circuit and no key or value is skipped
        /// on import.
        /// </summary>
        protected static readonly RegistryExclusionCollection ImportExclusions = null;
        /// <summary>
        /// Passed to GetSubKeyMap when collecting keys for export and checked per value in
        /// ExportRegistry; the .* lets any text, including further backslashes, stand between Comm
        /// and Parms.
        /// </summary>
        protected static readonly RegistryExclusionCollection ExportExclusions = new RegistryExclusionCollection()
        {
            new RegistryExclusion(Wildcard.FromRegex(@"HKEY_LOCAL_MACHINE\\Comm\\.*\\Parms", RegexOptions.IgnoreCase | RegexOptions.Compiled), true) // writable on the fly excludes 
        };
        private static CMWinCeReg _instance = null;
        /// <summary>
        /// Created on first access and returned unchanged afterwards.
        /// </summary>
        public static CMWinCeReg Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CMWinCeReg();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Returns true once the file has been read to its end into a recreated root. It returns
        /// false after logging when the configuration root cannot be opened, and false without a
        /// log entry when the root key cannot be created. Exceptions from file or database access
        /// are logged and also give false, possibly after part of the file has already been stored.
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
                    // Removes whatever the import root held before recreating it, so an import
                    // replaces the previous tree instead of merging into it.
                    Brimelio.Manager.Server.DBRegistry.MgrRegistry.DeleteKey(Brimelio.Manager.Server.DBRegistry.MgrRegistry.OpenOrCreateKey(configEntryId, importRoot, false));
                    if ((rootId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.CreateKey(configEntryId, importRoot)) > 0)
                    {
                        // Lines before the first [key] header, such as a file signature, are
                        // dropped because keyId is still -1. ImportParseValue may advance
                        // importReader past continuation lines, so the next ReadLine resumes after
                        // the whole value.
                        while (!importReader.EndOfStream && !((textLine = importReader.ReadLine()) == null))
                        {
                            if (textLine.IsEmpty())
                            {
                                continue;
                            }
                            // A header must be exactly [path] with no leading spaces or inner
                            // brackets; for example [HKEY_LOCAL_MACHINE\Foo] creates key
                            // HKEY_LOCAL_MACHINE\Foo beneath the import root.
                            if ((match = rxRegKeyLine.Match(textLine)).Success) // start of new key section
                            {
                                keyPath = match.Groups["keyPath"].Value.Trim();
                                if (ImportExclusions == null || ImportExclusions.Count < 1 || !ImportExclusions.ShouldExcludeKey(keyPath))
                                {
                                    keyId = Brimelio.Manager.Server.DBRegistry.MgrRegistry.CreateKey(rootId, keyPath);
                                }
                                else
                                {
                                    // Clearing both makes the following value lines fall through
                                    // unparsed until the next header.
                                    keyPath = "";
                                    keyId = -1;
                                }
                            }
                            else if (keyId > 0 && !keyPath.IsEmpty()) 
                            {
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
        /// Writes "name"=type: and, if there is data, a trailing backslash so the bytes start on
        /// the next line at a six-space indent. A line is closed with a backslash once its length
        /// plus one reaches MaxHexWidth. With two-digit entries each adds three characters, so a
        /// line holds 25 of them (6 + 75 = 81) before the backslash. If regValue.Type has no
        /// ExportTypes entry, First throws before anything is written, and the catch in
        /// ExportWriteValue logs it.
        /// </summary>
        protected override void ExportWriteHexValue(StreamWriter writer, string valueName, RegistryValue regValue)
        {
            writer.Write("\"{0}\"={1}:", valueName, ExportTypes.First(x => x.Value.Equals(regValue.Type)).Key);
            // Empty entries are dropped, so an empty or comma-only value writes just the prologue
            // line.
            string[] values = regValue.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length < 1)
            {
                writer.WriteLine();
                return;
            }
            writer.WriteLine("\\");
            StringBuilder valueProlog = new StringBuilder(this.Indent);
            for (int i = 0; i <= values.GetUpperBound(0); i++)
            {
                if ((valueProlog.Length + 1) >= CMWinCeReg.MaxHexWidth && i <= values.GetUpperBound(0))
                {
                    writer.WriteLine(valueProlog.ToString() + "\\");
                    valueProlog = new StringBuilder(this.Indent);
                }
                valueProlog.Append(values[i]);
                if (i < values.GetUpperBound(0))
                {
                    valueProlog.Append(',');
                }
                else
                {
                    writer.WriteLine(valueProlog.ToString());
                }
            }
        }
        /// <summary>
        /// The branch order decides the format. A stored value of "-" is written bare whatever its
        /// type, and strings are quoted. Any value whose text matches the comma-hex pattern then
        /// goes to ExportWriteHexValue before the ExpandString, DWord and MultiString checks are
        /// reached. Types that pass none of these write nothing, and exceptions are logged so the
        /// export continues with the next value.
        /// </summary>
        protected override void ExportWriteValue(StreamWriter writer, int keyId, string valueName)
        {
            RegistryValue value = null;
            try
            {
                if ((value = Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetValue(keyId, valueName)) != null)
                {
                    if (value.Value.Equals("-"))
                    {
                        writer.WriteLine("\"{0}\"={1}", valueName, value.Value);

                    }
                    else if (value.Type == RegistryValueKind.String)
                    {
                        // The stored name (Default), in any letter case, is written as @, the
                        // reverse of the @ mapping in ImportParseValue.
                        if (valueName.EqualsIgnoreCase(CMWinCeReg.DEFAULT_VALUENAME))
                        {
                            writer.WriteLine("@=\"{0}\"", value.Value);
                        }
                        else
                        {
                            writer.WriteLine("\"{0}\"=\"{1}\"", valueName, value.Value);
                        }
                    }
                    else if (RegistryValue.CsvHexRegEx.IsMatch(value.Value)) // hex(2), hex, hex(b), hex(7) [ctrl_v2 excludes hex(7)]
                    {
                        ExportWriteHexValue(writer, valueName, value);
                    }
                    else if (value.Type == RegistryValueKind.ExpandString) // hex(2)
                    {
                        writer.WriteLine("\"{0}\"=\"{1}\"", valueName, value.Value);
                    }
                    else if (value.Type == RegistryValueKind.DWord) // dword
                    {
                        // The DWord is printed as eight lowercase hex digits, e.g. 255 becomes
                        // dword:000000ff.
                        writer.WriteLine("\"{0}\"={1}:{2:x8}", valueName, CMWinCeReg.ExpTypeDWord, (uint)value.DWord);
                    }
                    else if (value.Type == RegistryValueKind.MultiString) // hex(7)
                    {
                        // Each stored line becomes a quoted element, and later elements are padded
                        // with spaces to the prologue length so they line up; for name A the
                        // prologue "A"=multi_sz: is 14 characters. Quotes already present are kept
                        // and not doubled, matching the quoted lines ImportParseValue stores.
                        // Empty lines are dropped.
                        string[] lines = value.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        string prologue = string.Format("\"{0}\"={1}: ", valueName, CMWinCeReg.CMExpTypeMultiSz);
                        int prologueLen = prologue.Length;
                        writer.Write(prologue);
                        for (int i = 0; i <= lines.GetUpperBound(0); i++)
                        {
                            writer.Write("{0}{1}{2}", (lines[i].StartsWith("\"") ? "" : "\""), lines[i], (lines[i].EndsWith("\"") ? "" : "\""));
                            if (i < lines.GetUpperBound(0))
                            {
                                writer.WriteLine(",");
                                writer.Write("{0," + prologueLen.ToString() + "}", "");
                            }
                        }
                        writer.WriteLine();
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
        }
        /// <summary>
        /// Returns true after all keys are written. It returns false after logging if the
        /// configuration root or export root cannot be opened, or if any exception occurs, in which
        /// case the file may already be partly written. File.Create replaces an existing file, and
        /// the ASCII encoding turns characters outside 7-bit ASCII into question marks.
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
                    using (StreamWriter exportWriter = new StreamWriter(exportStream, Encoding.ASCII)) 
                    {
                        // The WinCeDeleteKeys resource text is written verbatim before any key
                        // section.
                        exportWriter.WriteLine(Resources.WinCeDeleteKeys);
                        // HKLM keys are written before HKCU keys; each key gets its [path] header,
                        // its values not excluded by ExportExclusions, and a blank separator line.
                        foreach (KeyValuePair<int, string> kvp in Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetSubKeyMap(rootId, CMWinCeReg.HKLM, CMWinCeReg.ExportExclusions)) // export includes only HKLM keys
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
                        foreach (KeyValuePair<int, string> kvp in Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetSubKeyMap(rootId, CMWinCeReg.HKCU, CMWinCeReg.ExportExclusions)) // export includes only HKCU keys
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
                        // Returning here disposes the writer and stream, which flushes the
                        // buffered text to the file.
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
