/*
 * A static facade over a registry kept in a database. Key operations are handed to DAORegKeys and
 * value operations to DAORegValues. Keys are addressed by integer ids, and child keys by a parent
 * id plus a name or path. Most members simply pass their arguments through. The members with logic
 * of their own are the dictionary-to-exclusion conversion, the values-then-subkeys copy in
 * DuplicateKey and the text export. GetExport writes a bracketed header and value block for the
 * given key, then one for each entry of its subkey map, and _GetExportValues formats each value
 * line by its kind. The class has no fields, so calls share no state here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;

namespace Brimelio.Manager.Server.DBRegistry
{
    public class MgrRegistry
    {
        /// <summary>
        /// A property rather than a constant, so each read returns the literal "(Default)".
        /// </summary>
        public static string DEFAULT_VALUE_NAME
        {
            get
            {
                return "(Default)";
            }
        }

        // KEYs
        public static int OpenOrCreateRoot(int grpid, bool create = false)
        {
            return DAORegKeys.OpenOrCreateRoot(grpid, create);
        }

        public static int OpenOrCreateRoot(string name, bool create = false)
        {
            return DAORegKeys.OpenOrCreateRoot(name, create);
        }

        public static void DeleteRoot(int uid)
        {
            DAORegKeys.DeleteRoot(uid);
        }

        public static void DeleteRoot(string name)
        {
            DAORegKeys.DeleteRoot(name);
        }

        public static bool KeyExists(int pid, string path)
        {
            return DAORegKeys.KeyExists(pid, path);
        }

        public static int CreateKey(int pid, string path)
        {
            // The same call as OpenOrCreateKey, with create forced to true; the key id comes back
            // from DAORegKeys.
            return DAORegKeys.OpenOrCreateKey(pid, path, true);
        }

        public static int OpenOrCreateKey(int pid, string path, bool create = false)
        {
            return DAORegKeys.OpenOrCreateKey(pid, path, create);
        }

        public static void RenameKey(int id, string newName)
        {
            DAORegKeys.RenameKey(id, newName);
        }

        public static void DeleteKey(int id)
        {
            DAORegKeys.DeleteKey(id);
        }

        public static void DeleteSubKey(int pid, string subkeyPath)
        {
            DAORegKeys.DeleteSubKey(pid, subkeyPath);
        }

        public static List<string> EnumerateSubKeys(int pid)
        {
            return DAORegKeys.EnumerateSubKeys(pid);
        }

        public static void RenameSubKey(int pid, string oldName, string newName)
        {
            DAORegKeys.RenameSubKey(pid, oldName, newName);
        }

        public static void DuplicateSubKeys(int idsrc, int iddst, bool overwrite)
        {
            DAORegKeys.DuplicateSubKeys(idsrc, iddst, overwrite);
        }

        public static void DuplicateSubKeys(int idsrc, int iddst, bool overwrite, Dictionary<string, List<string>> exclude)
        {
            // Each dictionary entry, a key string and its list of strings, becomes one
            // RegistryExclusion. An empty dictionary still produces an empty collection that is
            // passed on, and a null dictionary throws at the foreach.
            RegistryExclusionCollection exclusions = new RegistryExclusionCollection();
            foreach(var c in exclude)
            {
                exclusions.Add(new RegistryExclusion(c.Key, c.Value.ToArray()));
            }
            DAORegKeys.DuplicateSubKeys(idsrc, iddst, overwrite, exclusions);
        }

        public static void DuplicateSubKeys(int idsrc, int iddst, bool overwrite, RegistryExclusionCollection exclusions)
        {
            DAORegKeys.DuplicateSubKeys(idsrc, iddst, overwrite, exclusions);
        }

        public static void DuplicateKey(string keypath, int srckeyid, int destkeyid, bool overwrite, RegistryExclusionCollection exclusions)
        {
            RegistryExclusion ve = null;

            // Only get the key's values if an exclusion for the containing key doesn't exist
            if ((ve = exclusions.GetValueExclusions(keypath)) != null)
            {
                // When GetValueExclusions finds an entry for keypath, that single exclusion is
                // handed to the value copy; otherwise the overload without exclusions is used.
                DAORegValues.DuplicateValues(srckeyid, destkeyid, overwrite, ve);
            }
            else
            {
                DAORegValues.DuplicateValues(srckeyid, destkeyid, overwrite);
            }

            // Subkeys are copied after the values, and the whole exclusion collection, not just
            // ve, goes with them.
            DAORegKeys.DuplicateSubKeys(srckeyid, destkeyid, overwrite, exclusions);
        }

        // VALUESs
        public static bool ValueExists(int keyid, string name)
        {
            return DAORegValues.ValueExists(keyid, name);
        }

        public static RegistryValue GetValue(int keyid, string name)
        {
            return DAORegValues.GetValue(keyid, name);
        }

        public static void SetValue(int keyid, RegistryValueKind type, string name, string value)
        {
            // The value always arrives as a string, whatever its RegistryValueKind.
            DAORegValues.SetValue(keyid, type, name, value);
        }

        public static void AppendStringValue(int keyid, string name, string value)
        {
            DAORegValues.AppendStringValue(keyid, name, value);
        }

        public static void AppendStringValueLine(int keyid, string name, string value)
        {
            DAORegValues.AppendStringValueLine(keyid, name, value);
        }

        public static void RenameValue(int keyid, string oldName, string newName)
        {
            Data.DAORegValues.RenameValue(keyid, oldName, newName);
        }
        
        public static void DeleteValues(int keyid)
        {
            DAORegValues.DeleteValues(keyid);
        }

        public static void DeleteValue(int keyid, string name)
        {
            Data.DAORegValues.DeleteValue(keyid, name);
        }

        public static List<string> EnumerateValues(int keyid)
        {
            return DAORegValues.EnumerateValues(keyid);
        }

        public static void GetSubKeyMap(string parentPath, System.Collections.Generic.Dictionary<int, string> map, int pid)
        {
            // Fills the map supplied by the caller rather than returning a new one.
            DAORegKeys.GetSubKeyMap(parentPath, map, pid);
        }

        public static System.Collections.Generic.Dictionary<int, string> GetSubKeyMap(int keyid)
        {
            return DAORegKeys.GetSubKeyMap(keyid);
        }

        public static System.Collections.Generic.Dictionary<int, string> GetSubKeyMap(int pid, string subkeyName, RegistryExclusionCollection exclusions)
        {
            return DAORegKeys.GetSubKeyMap(pid, subkeyName, exclusions);
        }

        public static string GetExport(string prefixKey, int keyid)
        {
            var b = new StringBuilder();
            var map = DAORegKeys.GetSubKeyMap(keyid);
            
            // The root key's block has no blank line after it; each subkey block gets one at the
            // end of the loop.
            b.AppendLine("[" + prefixKey + "]");
            b.Append(_GetExportValues(keyid));

            foreach(var kvp in map)
            {
                // The map values are appended to prefixKey as paths. For example, prefix
                // "Root\App" and entry {42: "Sub\Child"} give the header [Root\App\Sub\Child],
                // followed by the values of key 42. Sections follow the dictionary's enumeration
                // order.
                b.AppendLine("[" + prefixKey + "\\" + kvp.Value + "]");
                b.Append(_GetExportValues(kvp.Key));
                b.AppendLine();
            }

            return b.ToString();
        }

        private static string _GetExportValues(int keyid)
        {
            RegistryValue rv;
            var b = new StringBuilder();
            StringBuilder bLine = null;
            string val = "";
            
            foreach (string name in DAORegValues.EnumerateValues(keyid))
            {
                rv = DAORegValues.GetValue(keyid, name);
                bLine = new StringBuilder("\"" + name + "\"=");
                
                if (rv.Type == RegistryValueKind.DWord)
                {
                    // Eight lowercase hex digits, for example 255 becomes dword:000000ff.
                    bLine.Append("dword:" + rv.DWord.ToString("x8"));
                }
                else if (rv.Type == RegistryValueKind.String)
                {
                    // Backslashes are doubled before quotes are escaped. If the order were
                    // reversed, the backslash added before each quote would be doubled too. For
                    // example, a"b\c is written as "a\"b\\c".
                    bLine.Append("\"" + rv.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                }
                else
                {
                    if (rv.Type == RegistryValueKind.Binary)
                    {
                        // Kinds not listed here get no prefix, so their bytes follow the "="
                        // directly.
                        bLine.Append("hex:");
                    }
                    else if (rv.Type == RegistryValueKind.ExpandString)
                    {
                        bLine.Append("hex(2):");
                    }
                    else if (rv.Type == RegistryValueKind.MultiString)
                    {
                        bLine.Append("hex(7):");
                    }
                    else if (rv.Type == RegistryValueKind.QWord)
                    {
                        bLine.Append("hex(b):");
                    }
                    // start adding writing the values to the bLine builder
                    for (int i = 0; i < rv.Binary.Length; i++)
                    {
                        // this is not the first value, so must have a comma between each value
                        if (i > 0)
                        {
                            bLine.Append(",");
                        }
                        // Each byte is written as two lowercase hex digits, for example 10 becomes
                        // 0a.
                        val = rv.Binary[i].ToString("x2");
                        // only allow a max length of 80 per line. Add the backslash after the final
                        // comma and start another line
                        if (bLine.Length + val.Length >= 79)
                        {
                            b.AppendLine(bLine + "\\");
                            // Continuation lines start with a two-space indent.
                            bLine = new StringBuilder("  ");
                        }
                        // add the 2 character string that represents the binary value
                        bLine.Append(val);
                    }
                }

                // Writes the final or only line. For a binary kind with no bytes, that line holds
                // just the name and the prefix.
                b.AppendLine(bLine.ToString());
            }

            return b.ToString();
        }
    }
}
