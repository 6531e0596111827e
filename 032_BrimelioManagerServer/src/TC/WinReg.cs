/*
 * Holds the shared parsing and formatting for text registry files used by CMWinCeReg and
 * WtcRegistry. Its regular expressions split an input line into a key header, a value name with
 * its data, and a type tag. ImportParseValue applies them to one value line, pulls any
 * continuation lines from the caller's reader, and stores the result through MgrRegistry.SetValue.
 * On export, ExportWriteValue reads one value from MgrRegistry and picks a text form by type and
 * content. Comma-separated hex data goes to the virtual ExportWriteHexValue, which derived classes
 * can replace to change wrapping and indentation.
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
    public class WinReg
    {
        protected const string REGEDIT4_HEADER = "REGEDIT4";
        protected const string REGEDIT5_HEADER = "Windows Registry Editor Version 5.00";
        public const string HKCU = "HKEY_CURRENT_USER";
        public const string HKLM = "HKEY_LOCAL_MACHINE";
        protected const string DEFAULT_VALUENAME = "(Default)";
        protected const string ExpTypeExpandSz = "hex(2)";
        protected const string ExpTypeBinary = "hex";
        protected const string ExpTypeDWord = "dword";
        protected const string ExpTypeMultiSz = "hex(7)";
        protected const string ExpTypeQWord = "hex(b)";
        protected const string CMExpTypeMultiSz = "multi_sz";
        /// <summary>
        /// Target line width for wrapped hex data; each hex writer applies its own margin against
        /// it.
        /// </summary>
        protected const int MaxHexWidth = 80;
        /// <summary>
        /// Anchored to the whole line, so a header with leading spaces or nested brackets is not
        /// treated as a key line.
        /// </summary>
        protected static readonly Regex rxRegKeyLine = new Regex(@"^\[(?'keyPath'[^\[\]]*)\]$", RegexOptions.Compiled);
        /// <summary>
        /// The name is @ or a quoted string without inner quotes; everything after the = that
        /// follows it is kept as the raw data.
        /// </summary>
        protected static readonly Regex rxRegValueLine = new Regex(@"^(?'valueName'@|""[^""]*"")=(?'valueData'.*)$", RegexOptions.Compiled);
        protected static readonly Regex rxRegStringValue = new Regex(@"^""(?'valueData'.*)""$", RegexOptions.Compiled);
        /// <summary>
        /// The type tag is everything before the first colon, e.g. hex(2):41,00 gives type hex(2)
        /// and data 41,00.
        /// </summary>
        protected static readonly Regex rxRegOtherValue = new Regex(@"^(?'valueType'[^:]*):(?'valueData'.*)$", RegexOptions.Compiled);
        protected static readonly Regex rxRegMoreStringValue = new Regex(@"^\s*""(?'valueData'.*)""$", RegexOptions.Compiled);
        /// <summary>
        /// Maps file type tags to value kinds on import and, searched by value, kinds back to tags
        /// on export. multi_sz is not a key here and is handled by name in ImportParseValue.
        /// </summary>
        protected static readonly Dictionary<string, RegistryValueKind> ExportTypes = new Dictionary<string, RegistryValueKind>()
        {
            {"hex(2)", RegistryValueKind.ExpandString},
            {"hex", RegistryValueKind.Binary},
            {"dword", RegistryValueKind.DWord},
            {"hex(7)", RegistryValueKind.MultiString},
            {"hex(b)", RegistryValueKind.QWord}
        };
        /// <summary>
        /// Lines that fail rxRegValueLine are ignored, as are lines whose data is neither a quoted
        /// string nor type:data, for instance "name"=-. The exclusion check uses the name before @
        /// is turned into (Default). An unknown type tag makes the ExportTypes lookup throw, so the
        /// exception is logged and the value is not stored.
        /// </summary>
        protected virtual void ImportParseValue(StreamReader reader, int keyId, string keyPath, string line, RegistryExclusionCollection exclusions)
        {
            Match match = null;
            string valueName = "";
            string valueData = "";
            string valueType = "";
            string tmpValueData = "";
            StringBuilder moreValueData = null;
            try
            {
                match = rxRegValueLine.Match(line); // split line into parts
                if (match.Success && match.Groups.Count > 0)
                {
                    valueName = match.Groups["valueName"].Value.Trim('"');
                    valueData = match.Groups["valueData"].Value;
                    if (exclusions != null && exclusions.Count > 0 && exclusions.ShouldExcludeValue(keyPath, valueName))
                    {
                        return;
                    }
                    if (valueName.Equals("@"))
                    {
                        valueName = WinReg.DEFAULT_VALUENAME;
                    }
                    // identify and process line format
                    if ((match = rxRegStringValue.Match(valueData)).Success) // String
                    {
                        // Trim runs on the captured text, so it also removes spaces just inside
                        // the quotes.
                        valueData = match.Groups["valueData"].Value.Trim(); // just remove the trailing CRLF
                        Brimelio.Manager.Server.DBRegistry.MgrRegistry.SetValue(keyId, RegistryValueKind.String, valueName, valueData);
                    }
                    else if ((match = rxRegOtherValue.Match(valueData)).Success) // Other data
                    {
                        valueType = match.Groups["valueType"].Value;
                        valueData = match.Groups["valueData"].Value.Trim(); // straight from export file, trim any CR/LF, etc.
                        // Binary continuation: each following line is trimmed and appended without
                        // its trailing backslash until a line lacks one; a blank line or end of
                        // file also stops the loop, and that blank line is consumed. For example
                        // hex:01,02,\ followed by "  03,04" gives 01,02,03,04.
                        if (valueData.EndsWith("\\")) // multiline binary data
                        {
                            moreValueData = new StringBuilder(valueData.TrimEnd('\\').Trim());
                            while (!string.IsNullOrWhiteSpace(tmpValueData = reader.ReadLine()))
                            {
                                tmpValueData = tmpValueData.Trim();
                                moreValueData.Append(tmpValueData.TrimEnd('\\'));
                                if (!tmpValueData.EndsWith("\\"))
                                {
                                    break;
                                }                                
                            }
                            valueData = moreValueData.ToString();
                        }
                        else if (valueData.EndsWith(",")) // multiline string data
                        {
                            // String-list continuation: the trailing comma of each line is
                            // replaced by a newline, so multi_sz: "a", followed by "b" is stored
                            // as "a"\n"b"\n with the quotes kept.
                            moreValueData = new StringBuilder(valueData.TrimEnd(',') + "\n");
                            while (!string.IsNullOrWhiteSpace(tmpValueData = reader.ReadLine()))
                            {
                                tmpValueData = tmpValueData.Trim();
                                moreValueData.Append(tmpValueData.TrimEnd(',') + "\n");
                                if (!tmpValueData.EndsWith(","))
                                {
                                    break;
                                }
                            }
                            valueData = moreValueData.ToString();
                        }
                        // multi_sz is checked by name because it has no entry in
                        // WinReg.ExportTypes.
                        if (valueType.Equals(WinReg.CMExpTypeMultiSz))
                        {
                            Brimelio.Manager.Server.DBRegistry.MgrRegistry.SetValue(keyId, RegistryValueKind.MultiString, valueName, valueData);
                        }
                        else
                        {
                            Brimelio.Manager.Server.DBRegistry.MgrRegistry.SetValue(keyId, WinReg.ExportTypes[valueType], valueName, valueData);
                        }

                    }
                 }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
        }
        /// <summary>
        /// Two-space continuation indent for the base hex writer; CMWinCeReg hides it with a
        /// six-space field.
        /// </summary>
        protected string Indent
        {
            get { return "  "; }
        }
        /// <summary>
        /// Starts the data on the same line as "name"=type: and breaks with a trailing backslash
        /// once the line length plus three reaches MaxHexWidth. For name Foo the prologue is 10
        /// characters, so with two-digit entries the first line holds 23 of them (10 + 69 = 79).
        /// Each two-space-indented line after it holds 25.
        /// </summary>
        protected virtual void ExportWriteHexValue(StreamWriter writer, string valueName, RegistryValue regValue)
        {
            StringBuilder valueProlog = new StringBuilder(string.Format("\"{0}\"={1}:", valueName,
                                        ExportTypes.First(x => x.Value.Equals(regValue.Type)).Key));
            string[] values = regValue.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length < 1)
            {
                writer.WriteLine(valueProlog);
                return;
            }
            for (int i = 0; i <= values.GetUpperBound(0); i++)
            {
                if ((valueProlog.Length + 3) >= WinReg.MaxHexWidth && i <= values.GetUpperBound(0))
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
        /// Writes one value in this order of checks: "-" bare, strings quoted with (Default) as @,
        /// and comma-hex text through ExportWriteHexValue. After that come ExpandString quoted,
        /// DWord as eight hex digits, and MultiString as aligned quoted elements under the multi_sz
        /// tag. A value that GetValue does not return, or whose type fits no branch, produces no
        /// output; exceptions are logged and swallowed.
        /// </summary>
        protected virtual void ExportWriteValue(StreamWriter writer, int keyId, string valueName)
        {
            RegistryValue value = null;
            try
            {
                if ((value = Brimelio.Manager.Server.DBRegistry.MgrRegistry.GetValue(keyId, valueName)) != null)
                {
                    // In .reg syntax a bare - marks a value for deletion, so it is written without
                    // quotes.
                    if (value.Value.Equals("-"))
                    {
                        writer.WriteLine("\"{0}\"={1}", valueName, value.Value);

                    }
                     else if (value.Type == RegistryValueKind.String)
                    {
                        if (valueName.EqualsIgnoreCase(WinReg.DEFAULT_VALUENAME))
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
                        // Because this test comes before the type checks, any non-string value
                        // whose text matches CsvHexRegEx is written in hex form, including
                        // ExpandString and MultiString values, which then get the hex(2) or hex(7)
                        // tag.
                        ExportWriteHexValue(writer, valueName, value);
                    }
                    else if (value.Type == RegistryValueKind.ExpandString) // hex(2)
                    {
                        writer.WriteLine("\"{0}\"=\"{1}\"", valueName, value.Value);
                    }
                    else if (value.Type == RegistryValueKind.DWord) // dword
                    {
                        writer.WriteLine("\"{0}\"={1}:{2:x8}", valueName, WinReg.ExpTypeDWord, (uint)value.DWord);
                    }
                    else if (value.Type == RegistryValueKind.MultiString) // hex(7)
                    {
                        string[] lines = value.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        string prologue = string.Format("\"{0}\"={1}: ", valueName, WinReg.CMExpTypeMultiSz);
                        int prologueLen = prologue.Length;
                        writer.Write(prologue);
                        for(int i = 0; i <= lines.GetUpperBound(0); i++)
                        {
                            writer.Write("{0}{1}{2}", (lines[i].StartsWith("\"") ? "" : "\""), lines[i], (lines[i].EndsWith("\"") ? "" : "\""));
                            if(i < lines.GetUpperBound(0))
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
    }
}
