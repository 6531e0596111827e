/*
 * Manages the firmware files served from the NxcHTTPRoot folder. InstallFirmware takes a .tar
 * archive from the share path, empties the folder, extracts the archive into it with SevenZip, and
 * then creates an empty '<name>.installed' marker file. InstalledVersion and IsInstalled read that
 * marker back. The two compatibility checks look for a '<model>.tar.gz' entry, either inside an
 * archive on the share or among the extracted files.
 */
using System;
using System.Security;
using System.IO;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Server;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC {
  public class CMFirmware {

    /// <summary>
    /// Returns the marker's name without its extension, or an empty string when there is no marker.
    /// With several markers, the first one GetFiles returns is used.
    /// </summary>
    public static string InstalledVersion() {
      string[] installed = Directory.GetFiles(MgrSettings.GetInstance().NxcHTTPRoot, "*.installed");

      if (installed.Length < 1) {
        return "";
      }

      return Path.GetFileNameWithoutExtension(installed[0]);
    }

    public static bool IsCompatibleWith(string fwName, string model) {
      string path, entity;

      entity = model + ".tar.gz";

      try {        
        // Leading and trailing slashes are trimmed so that Path.Combine does not treat fwName as
        // rooted and drop the share path.
        path = Path.Combine(ShareSettings.GetInstance().SharePath, fwName.Trim("/\\".ToCharArray()));

        return SevenZip.FileExists(path, entity);
      } catch (Exception e) {
        ServerLog.LogException(e);
      }

      return false;
    }

    /// <summary>
    /// For 'v2_x.tar', both 'v2_x.installed' and 'v2.tar.gz' must exist in the HTTP root. The text
    /// before the first underscore names the extracted archive.
    /// </summary>
    public static bool IsInstalled(string fwName) {
      string path1 = Path.GetFileNameWithoutExtension(fwName) + ".installed";
      string path2 = Path.GetFileNameWithoutExtension(fwName);
      path2 = path2.Substring(0, path2.IndexOf('_')) + ".tar.gz";

      return File.Exists(Path.Combine(MgrSettings.GetInstance().NxcHTTPRoot, path1)) && 
             File.Exists(Path.Combine(MgrSettings.GetInstance().NxcHTTPRoot, path2));
    }

    public static bool IsInstalledCompatWith(string model) {
      FileInfo fi = new FileInfo(Path.Combine(MgrSettings.GetInstance().NxcHTTPRoot, model + ".tar.gz"));
      return fi.Exists;
    }

    public static bool InstallFirmware(string fwName) {
      bool r = false;
      string file;
      DirectoryInfo di = new DirectoryInfo(MgrSettings.GetInstance().NxcHTTPRoot);
      FileInfo[] files = null;

      // Only names whose extension is exactly '.tar' are accepted.
      if (string.IsNullOrEmpty(fwName) || !Path.GetExtension(fwName).Equals(".tar")) {
        ServerLog.LogError("Empty or invalid firmware file name specified.");
        return false;
      }

      try {
        file = Path.Combine(ShareSettings.GetInstance().SharePath, fwName.Trim("/\\".ToCharArray()));
        ServerLog.LogError("Install '" + file + "' to '" + di + "'");

        // Returns early, leaving the folder untouched, when the marker and archive already exist.
        if (IsInstalled(file)) return true;

        // Every file in the folder is deleted first, so only one firmware's files remain.
        // Subdirectories are not removed.
        if (!di.Exists) {
          di.Create();
        } else {
          files = di.GetFiles();
          foreach (FileInfo fi in files) {
            fi.Delete();
          }  
        }

        SevenZip.ExtractAllTo(file, di.FullName);

        // The marker is written after extraction, so an extraction that throws leaves no marker
        // behind.
        File.Create(Path.Combine(di.FullName, Path.GetFileNameWithoutExtension(fwName) + ".installed")).Close();
        r = true;

      } catch (Exception e) {
        ServerLog.LogException(e);
      }

      return r;
    }
     
  }
}
