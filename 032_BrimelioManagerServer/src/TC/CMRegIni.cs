/*
 * Copies configuration between text files and the MgrRegistry key store, which is addressed by
 * integer key ids; a non-positive id means there is nothing to work on. Import replaces a subkey
 * with the contents of an ini-style or reg-style file: [section] lines become child keys,
 * name=value lines become string or typed values, and a DOCTYPE-headed XML block becomes a single
 * value. Export writes a key and its direct children back as ini text. ExportSessions writes the
 * typed name=<digit><data> form that Import's reg mode reads. The wrappers check the file and
 * resolve a per-uid root before delegating.
 */
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Holds only a name; the protected field lets subclasses set it directly.
    /// </summary>
    public class UpdateIniEntry
    {
        protected string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public UpdateIniEntry()
        {
        }

        public UpdateIniEntry(string name)
        {
            this.name = name;
        }
    }

    public class CMRegIni
    {
        const string PROPERTIES_KEY = "properties";

        /// <summary>
        /// Section header: optional leading whitespace, then the text between brackets; e.g. "
        /// [Display]" gives path "Display".
        /// </summary>
        static Regex rxRegKey = new Regex(@"^\s*\[(?'path'[^\]]*)\]");
        /// <summary>
        /// The name stops at the first '=' and may not contain '&lt;', and the single digit right
        /// after '=' is the value kind; e.g. "Port=45900" gives name "Port", type 4 and data
        /// "5900".
        /// </summary>
        static Regex rxRegValue = new Regex(@"^\s*(?'name'[^<=]*)=(?'type'[0-9]{1})(?'data'.*)");
        /// <summary>
        /// Same name rule as the reg pattern; because the name may not contain '&lt;', an XML line
        /// such as "&lt;a b=c&gt;" never matches.
        /// </summary>
        static Regex rxIniValue = new Regex(@"^\s*(?'name'[^<=]*)=(?'data'.*)");
        /// <summary>
        /// On import this starts an embedded XML block; on export, a value name that matches it is
        /// written as its stored text alone.
        /// </summary>
        static Regex rxXpropDoc = new Regex(@"^\s*<\!DOCTYPE[^>]*>");
        /// <summary>
        /// The negative lookahead keeps closing tags from counting as a start.
        /// </summary>
        static Regex rxXmlElementStart = new Regex(@"^\s*<(?!/)(?<element>\w+)[^>]*>");
        static Regex rxXmlElementEnd = new Regex(@"^\s*</(?<element>\w+)[^>]*>");

        /// <summary>
        /// Stores the id as string value "Serial" under "properties" in the uid's root, creating
        /// both if needed. A non-positive key id at either step stops without logging.
        /// </summary>
        public static void SetSerial(int uid, string id)
        {
            ServerLog.LogMessage("Id : " + id);

            int parentKeyId = MgrRegistry.OpenOrCreateRoot(uid, true);
            if (parentKeyId > 0)
            {
                int keyId = MgrRegistry.CreateKey(parentKeyId, PROPERTIES_KEY);
                if (keyId > 0)
                {
                    MgrRegistry.SetValue(keyId, RegistryValueKind.String, "Serial", id);
                }
            }
        }
    
        /// <summary>
        /// A missing or empty file returns before the store is touched, so existing data is kept.
        /// Otherwise the existing subkey is deleted and recreated, so an import replaces rather
        /// than merges.
        /// </summary>
        public static void Import(int parentKeyId, bool regFile, string subkeyPath, string filePath)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                if (file.Exists == false || file.Length == 0)
                {
                    return;
                }

                using (StreamReader fileReader = File.OpenText(filePath))
                {
                    ServerLog.LogMessage("Import " + filePath);
                    if (parentKeyId > 0)
                    {
                        int keyId = MgrRegistry.OpenOrCreateKey(parentKeyId, subkeyPath, false);
                        MgrRegistry.DeleteKey(keyId);

                        int subkeyId = MgrRegistry.CreateKey(parentKeyId, subkeyPath);
                        int lastKeyId = -1;
                        if (subkeyId > 0)
                        {
                            string line;

                            while ((line = fileReader.ReadLine()) != null)
                            {
                                var match = rxRegKey.Match(line);
                                if (match.Success)
                                {
                                    // Sections become direct children of the subkey, not nested.
                                    // Each later value goes to the latest section, or to the
                                    // subkey itself before any section appears.
                                    lastKeyId = MgrRegistry.CreateKey(subkeyId, match.Groups["path"].Value.Trim());
                                }
                                else if (regFile)
                                {
                                    // In reg mode only typed lines are stored; other lines, XML
                                    // blocks included, are skipped.
                                    if ((match = rxRegValue.Match(line)).Success)
                                    {
                                        int valueType = 0;
                                        if (int.TryParse(match.Groups["type"].Value, out valueType))
                                        {
                                            // The digit is cast straight to RegistryValueKind,
                                            // e.g. 1 is String and 4 is DWord; the data is passed
                                            // on as trimmed text.
                                            MgrRegistry.SetValue(lastKeyId > 0 ? lastKeyId : subkeyId, (RegistryValueKind)valueType, match.Groups["name"].Value.Trim(), match.Groups["data"].Value.Trim());
                                        }
                                        else
                                        {
                                            MgrRegistry.SetValue(lastKeyId > 0 ? lastKeyId : subkeyId, RegistryValueKind.String, match.Groups["name"].Value.Trim(), match.Groups["data"].Value.Trim());
                                        }
                                    }
                                }
                                else if (rxXpropDoc.IsMatch(line))
                                {
                                    // The trimmed DOCTYPE line becomes the value name, and the
                                    // value holds that line plus the element through its matching
                                    // end tag.
                                    string name = line.Trim();
                                    StringBuilder xmlContent = new StringBuilder();

                                    xmlContent.AppendLine(line.TrimEnd());
                                    // End of file right after the DOCTYPE line ends the whole
                                    // import.
                                    if ((line = fileReader.ReadLine()) == null)
                                    {
                                        break;
                                    }

                                    // If the next line is not an opening tag, it is consumed and
                                    // nothing is stored for this DOCTYPE.
                                    if ((match = rxXmlElementStart.Match(line)).Success)
                                    {
                                        xmlContent.AppendLine(line.TrimEnd());

                                        string element = match.Groups["element"].Value;
                                        while ((line = fileReader.ReadLine()) != null)
                                        {
                                            // The end tag is matched by element name, ignoring
                                            // case. If the file ends before it, nothing is stored.
                                            if ((match = rxXmlElementEnd.Match(line)).Success && match.Groups["element"].Value.EqualsIgnoreCase(element))
                                            {
                                                xmlContent.AppendLine(line.TrimEnd());
                                                MgrRegistry.SetValue(lastKeyId > 0 ? lastKeyId : subkeyId, RegistryValueKind.String, name, xmlContent.ToString());
                                                break;
                                            }
                                            xmlContent.AppendLine(line.TrimEnd());
                                        }
                                    }
                                }
                                else if ((match = rxIniValue.Match(line)).Success)
                                {
                                    // Every ini value is stored as a string.
                                    MgrRegistry.SetValue(lastKeyId > 0 ? lastKeyId : subkeyId, RegistryValueKind.String, match.Groups["name"].Value.Trim(), match.Groups["data"].Value.Trim());
                                }
                            }

                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // Covers a file removed between the existence check and the open; other failures
                // are logged and swallowed.
                return;
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, false);
            }
        }

        /// <summary>
        /// The check comes before OpenOrCreateRoot(uid, true) so a missing file creates no root.
        /// </summary>
        public static void ImportIni(int uid, string keyPath, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            Import(MgrRegistry.OpenOrCreateRoot(uid, true), false, keyPath, filePath);
        }


        public static void ImportSubKeyIni(int parentKeyId, string subkeyPath, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            Import(parentKeyId, false, subkeyPath, filePath);
        }

        /// <summary>
        /// The writer creates or truncates the file before the key is checked, so a missing key or
        /// a non-positive parent leaves an empty file. The key's own values come first with no
        /// header. Then each direct child that has at least one value is written as a [name]
        /// section followed by a blank line; deeper levels are not written. Values carry no type
        /// digits, so the output matches Import's ini mode.
        /// </summary>
        public static void Export(int parentKeyId, string subkeyPath, string filePath, bool unixFormat = false)
        {
            try
            {
                using (StreamWriter fileWriter = new StreamWriter(filePath, false, Encoding.ASCII))
                {

                    if (unixFormat == true)
                    {
                        // Otherwise the writer keeps the platform's default newline.
                        fileWriter.NewLine = "\n";
                    }

                    ServerLog.LogMessage("Export " + filePath);
                    if (parentKeyId > 0)
                    {
                        int keyId = 0;
                        if ((keyId = MgrRegistry.OpenOrCreateKey(parentKeyId, subkeyPath, false)) > 0)
                        {
                            var values = MgrRegistry.EnumerateValues(keyId);
                            foreach (var value in values)
                            {
                                var reg = MgrRegistry.GetValue(keyId, value);
                                // Round-trips the XML block, whose stored text already begins with
                                // its DOCTYPE line.
                                if (rxXpropDoc.IsMatch(value))
                                {
                                    fileWriter.WriteLine(reg.Value);
                                }
                                else
                                {
                                    fileWriter.WriteLine("{0}={1}", value, reg.Value);
                                }
                            }

                            var subkeys = MgrRegistry.GetSubKeyMap(keyId);
                            foreach (var subkey in subkeys)
                            {
                                List<string> subkeyValues = MgrRegistry.EnumerateValues(subkey.Key);
                                if (subkeyValues.Count > 0)
                                {
                                    fileWriter.WriteLine("[{0}]", subkey.Value);
                                    foreach (var value in subkeyValues)
                                    {
                                        var reg = MgrRegistry.GetValue(subkey.Key, value);
                                        if (rxXpropDoc.IsMatch(value))
                                        {
                                            fileWriter.WriteLine(reg.Value);
                                        }
                                        else
                                        {
                                            fileWriter.WriteLine("{0}={1}", value, reg.Value);
                                        }
                                    }
                                    fileWriter.WriteLine();
                                }
                            }
                            fileWriter.WriteLine();
                        }
                    }
                }
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, false);
            }
        }

        public static void ExportIni(int uid, string keyPath, string filePath, bool unixFormat = false)
        {
            Export(MgrRegistry.OpenOrCreateRoot(uid, false), keyPath, filePath, unixFormat);
        }

        public static void ExportSubKeyIni(int parentKeyId, string subkeyPath, string filePath, bool unixFormat = false)
        {
            Export(parentKeyId, subkeyPath, filePath, unixFormat);
        }

        /// <summary>
        /// Reg-mode import into "sessions.conf", the same name that ExportSessions passes to
        /// GetGroupRegMap.
        /// </summary>
        public static void ImportSessions(int uid, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            Import(MgrRegistry.OpenOrCreateRoot(uid, true), true, "sessions.conf", filePath);
        }

        /// <summary>
        /// Writes each mapped key as a typed section, skipping entries whose path is "END". Two
        /// paths take their text from the desk and time exporters. The desktop path falls back to
        /// the generic section when desk is null or has no configuration. The output ends with a
        /// fixed "[\END]" section whose "dummy=1dummy" line reads back as String (1) data "dummy".
        /// </summary>
        public static void ExportSessions(int uid, CMDesktopProperties desk, string filePath)
        {
            RegistryValue value;
            CMTimeProperties time = new CMTimeProperties(uid);
            try
            {
                using (StreamWriter fileWriter = new StreamWriter(filePath, false, Encoding.ASCII))
                {
                    ServerLog.LogMessage("Export " + filePath);
                    //Start printing sessions
                    foreach (var key in MgrClientCfg.GetGroupRegMap(uid, "sessions.conf"))
                    {
                        if (key.Value.Equals("END", System.StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        if (key.Value.EqualsIgnoreCase("HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\WM") && desk != null && desk.HasConfiguration)
                        {
                            fileWriter.Write(desk.GetRegExport(key.Key));
                        }
                        else if (key.Value.EqualsIgnoreCase("HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Network"))
                        {
                            fileWriter.Write(time.GetRegExport(key.Key));
                        }
                        else
                        {
                            fileWriter.WriteLine("[{0}]", key.Value);
                            foreach (string name in MgrRegistry.EnumerateValues(key.Key))
                            {
                                value = MgrRegistry.GetValue(key.Key, name);
                                // The type's integer is written right before the data with no
                                // separator, e.g. a DWord printing as 5900 gives "Port=45900",
                                // which rxRegValue splits apart again on import.
                                fileWriter.WriteLine("{0}={1}{2}", name, (int)value.Type, value.Value);
                            }
                            fileWriter.WriteLine();
                        }
                    }
                    fileWriter.WriteLine("[\\END]");
                    fileWriter.WriteLine("dummy=1dummy");
                    fileWriter.WriteLine();
                }
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, false);
            }
        }     
    }
}
