/*
 * Converts between REGEDIT4-style text files and the registry tree stored for a group. Import
 * replaces the given subkey under the group's root: it deletes the subkey, recreates it, and reads
 * the file line by line. Each '[name]' header opens a child key, and each quoted name=data line is
 * stored under the current key with a type chosen from the form of the data. Export writes the
 * subkey's children back out using the same line forms that Import reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Server.Data;


namespace Brimelio.Manager.Server.TC {
  public class CMReg4 {
    /// <summary>
    /// Matches a key header such as '[Software\WM]' and captures the text between the brackets.
    /// </summary>
    private static Regex _reg_key = new Regex(@"^\[(.*)\]$");
    /// <summary>
    /// Captures the quoted value name and everything after the '='.
    /// </summary>
    private static Regex _reg_val = new Regex(@"^""(.*)""=(.*)$");
    private static Regex _reg_val_sz = new Regex(@"^""(.*)""$");
    /// <summary>
    /// The greedy first group splits at the last colon, e.g. 'dword:00000001' gives type 'dword'
    /// and data '00000001'.
    /// </summary>
    private static Regex _reg_val_type = new Regex(@"^(.*):(.*)$");
    

    public static void Import(int uid, string subkey, string path) {

      Match m = null;

      try {
        StreamReader reader = File.OpenText(path);

        ServerLog.LogMessage("Import " + path);

        string strLine;
        string vname, vbyte, vretrn, vdata, vtyp;
        int rid = DAORegKeys.OpenRoot(uid);

        // Deleting and then reopening the subkey means values that are not in the file do not
        // survive an import.
        if (rid > 0) {
          DAORegKeys.DeleteKey(DAORegKeys.OpenKey(rid, subkey, false));

          int kid = DAORegKeys.OpenKey(rid, subkey);

          if (kid > 0) {
            // Stays -1 until the first header, so value lines that come before any header are
            // skipped.
            int vid = -1;

            strLine = reader.ReadLine();

            while (strLine != null) {
              m = _reg_key.Match(strLine);
              if (m.Success) {
                vid = DAORegKeys.OpenKey(kid, m.Groups[1].Value.Trim());
              } else if (vid > 0) {
                m = _reg_val.Match(strLine);
                if (m.Success) {
                  vname = m.Groups[1].Value;
                  vretrn = m.Groups[2].Value;
                  // A trailing backslash continues the data onto the following lines. Each part is
                  // trimmed and joined without the backslashes, e.g. 'hex:01,02,\' then '  03'
                  // gives 'hex:01,02,03'.
                  if (vretrn.EndsWith((@"\"))) {
                    vdata = vretrn.TrimEnd(new char[] { '\\' }).Trim();
                    strLine = reader.ReadLine();
                    while(strLine != null && strLine.EndsWith("\\")) {
                      vdata += strLine.TrimEnd(new char[] { '\\' }).Trim();
                      strLine = reader.ReadLine();
                    }
                    if (strLine != null) {
                      vdata += strLine.Trim();
                    }
                  } else if (vretrn.EndsWith(",")) {
                    vdata = vretrn.Trim();
                    strLine = reader.ReadLine();
                    while (strLine != null && strLine.EndsWith(",")) {
                      vdata += strLine.Trim();
                      strLine = reader.ReadLine();
                    }
                    if (strLine != null) {
                      vdata += strLine.Trim();
                    }
                  } else {
                    vdata = vretrn.Trim();
                  }

                  // Quoted data is stored as REG_SZ. Otherwise only the 'hex', 'multi_sz' and
                  // 'dword' prefixes are stored, and any other prefix is skipped.
                  m = _reg_val_sz.Match(vdata);
                  if (m.Success) {
                    vbyte = m.Groups[1].Value.Trim();
                    DAORegValues.SetValue(vid, RegistryValue.REG_SZ, vname, vbyte);
                  } else {
                    m = _reg_val_type.Match(vdata);
                    if (m.Success) {
                      vtyp = m.Groups[1].Value;
                      vbyte = m.Groups[2].Value.Trim();

                      if (vtyp.Equals("hex")) {
                        DAORegValues.SetValue(vid, RegistryValue.REG_BINARY, vname, vbyte);
                      } else if (vtyp.Equals("multi_sz")) {
                        DAORegValues.SetValue(vid, RegistryValue.REG_MULTI_SZ, vname, vbyte);
                      } else if (vtyp.Equals("dword")) {
                        DAORegValues.SetValue(vid, RegistryValue.REG_DWORD, vname, vbyte);
                      }
                    }
                  }
                }
              }

              // After a continuation, strLine holds the last line already consumed, so this read
              // moves past it.
              strLine = reader.ReadLine();
            }
          }
        }

        reader.Close();

      } catch (Exception e) {
        ServerLog.LogException(e);
      }
    }

    /// <summary>
    /// The REGEDIT4 header is written only after both the root and the subkey are found. When
    /// either is missing, the file is left empty.
    /// </summary>
    public static void Export(int uid, string subkey, string path) {
      int i, keyid, parid, subid;
      string vname;
      ArrayList vlist;
      TextWriter writer;
      RegistryValue rval;

      Dictionary<int, string> kmap = new Dictionary<int, string>();

      try {
        writer = new StreamWriter(path);
        ServerLog.LogMessage("Export " + path);

        parid = DAORegKeys.OpenRoot(uid);

        if (parid > 0) {
          subid = DAORegKeys.OpenKey(parid, subkey, false);
          if (subid > 0) {
            kmap = DAORegKeys.GetSubKeyMap(subid);

            writer.WriteLine("REGEDIT4");
            writer.WriteLine();

            foreach (KeyValuePair<int, string> kpair in kmap) {
              
              // Key names are written as GetSubKeyMap returns them, and a blank line ends each
              // key's block.
              writer.WriteLine("[" + kpair.Value + "]");

              vlist = DAORegValues.EnumerateValues(kpair.Key);
              
              for (i = 0; i < vlist.Count; i++) {
                vname = (string)vlist[i];
                rval = DAORegValues.GetValue(kpair.Key, vname);
                
                // Values of any type other than these four are left out of the file.
                if (rval.Type == RegistryValue.REG_SZ) {
                  writer.WriteLine("\"" + vname + "\"=\"" + rval.Value + "\"");
                } else if (rval.Type == RegistryValue.REG_DWORD) {
                  writer.WriteLine("\"" + vname + "\"=dword:" + rval.Value);
                } else if (rval.Type == RegistryValue.REG_BINARY) {
                  writer.WriteLine("\"" + vname + "\"=hex:" + rval.Value);
                } else if (rval.Type == RegistryValue.REG_MULTI_SZ) {
                  writer.WriteLine("\"" + vname + "\"=multi_sz:" + rval.Value);
                }
              }

              writer.WriteLine();
            }
          }
        }

        writer.Close();

      } catch (Exception e) {
        ServerLog.LogException(e);
      }
    }

  }
}
