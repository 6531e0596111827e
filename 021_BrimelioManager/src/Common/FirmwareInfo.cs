/*
 * Wraps one firmware package on disk, either an archive file (.installed or .tzupg) or an unpacked
 * directory, and reads its model, version and add-on name from the package name using the regular
 * expressions below. The constructors choose file or directory by extension and then set the
 * generation, either fixed to CMLX for .installed or taken from the major version number. The
 * instance compatibility checks look at the files in the package's directory. The static helpers
 * work on path strings alone, and the static IsCompatibleWith also opens the archive. The
 * name-derived properties run their regex again on every read, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class FirmwareInfo : IFirmwareInfo
    {
        #region File Extension Constants 

        public const string LX_INSTALLED_EXT = ".installed";
        public const string LX_FILE_EXT      = ".tar";
        public const string TAR_GZ_EXT       = ".tar.gz";
        public const string FWUPDATE_INI     = "FWUpdate.ini";
        public const string SUPPORTED_CE_MODEL = "WTC-1000"; // which CE models currently supported
        public const string CE_FILE_EXT      = ".cmcefp";
        public const string WTC_FILE_EXT     = ".zip";
        public const string TZUPG_EXT        = ".tzupg";

        #endregion

        /// <summary>
        /// Lowest device version accepted for CE firmware. Both compatibility checks compare it
        /// inclusively (MIN_CE_VERSION &lt;= version).
        /// </summary>
        public static readonly Version MIN_CE_VERSION = new Version("5.2.00");

        /// <summary>
        /// Add-on names: a model ending in "Addon", with an optional token and underscore before
        /// it, then '_' or '-', a name, '_' and a version of 3 or 4 numeric parts. For
        /// "Addon_Tools_7.1.0" the model is "Addon", the name is "Tools" and numeric is "7.1.0".
        /// The greedy name group backs off to the last underscore that is followed by digits.
        /// </summary>
        public static readonly Regex FwAddonNameRegEx = new Regex(@"^(?<model>(?:[^_\s]+)?_?(?:Addon))[_-](?<name>[^\s]+)_(?<ver_string>(?<numeric>\d+(?:\.\d+){2,3})\.?(?<rev_string>(?<rev_prefix>[a-zA-Z]+)?(?<rev_num>\S+)?))$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex FirmwareNameRegEx = new Regex(@"^(?<model>[^_\s]+)(?:_(?<extended_model>[^_\s]+))*_(?<ver_string>(?<numeric>\d+(?:\.\d+){2,3})\.?(?<rev_string>(?<rev_prefix>[a-zA-Z]+)?(?<rev_num>\S+)?))$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The same version shape as the name patterns, but anchored on the bare version text, and
        /// rev_num allows only word characters.
        /// </summary>
        public static readonly Regex VersionRegEx = new Regex(@"^(?<numeric>\d+(?:\.\d+){2,3})\.?(?<rev_string>(?<rev_prefix>[a-zA-Z]+)?(?<rev_num>\w+)?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #region Private Members

        protected FileInfo      fileInfo = null;           // set if this object represents an compressed (.tzupg, .installed) firmware archive
        protected DirectoryInfo dirInfo = null;            // set if this object represents an uncompressed firmware directory
        /// <summary>
        /// Set by every constructor except the FileInfo one when it gets another extension. In that
        /// case neither fileInfo nor dirInfo is set, and this keeps its default value.
        /// </summary>
        protected FirmwareGeneration generation;

        #endregion

        #region Properties

        public string Name
        {
            get 
            {
                return fileInfo != null 
                    ? Path.GetFileNameWithoutExtension(fileInfo.Name) 
                    : (dirInfo != null ? dirInfo.Name : "");
            }
        }

        public bool Exists
        {
            get { return fileInfo != null ? (fileInfo.Exists) : (dirInfo != null ? dirInfo.Exists : false); }
        }

        public string FullName
        {
            get { return fileInfo != null ? fileInfo.FullName : (dirInfo != null ? dirInfo.FullName : ""); }
        }

        /// <summary>
        /// The add-on pattern is tried first. If it matches but the parse fails, the firmware
        /// pattern is not tried, because of the else. The numeric group always has 3 or 4 digit
        /// runs, so TryParse fails only when a part exceeds the int range.
        /// </summary>
        public Version Version
        {
            get
            {
                Version ver = null;
                Match match = null;
                if ((match = FwAddonNameRegEx.Match(Name)).Success)
                {
                    if (System.Version.TryParse(match.Groups["numeric"].Value, out ver))
                        return ver;
                }
                else if ((match = FirmwareNameRegEx.Match(Name)).Success)
                {
                    if (System.Version.TryParse(match.Groups["numeric"].Value, out ver))
                        return ver;
                }

                return null;
            }
        }

        /// <summary>
        /// Order matters here. For "X_Addon-Tools_7.1.0" the firmware pattern would give model "X",
        /// but the add-on pattern is checked first and gives "X_Addon".
        /// </summary>
        public string ModelString
        {
            get
            {
                Match match = null;
                if ((match = FwAddonNameRegEx.Match(Name)).Success)
                    return match.Groups["model"].Value;
                if ((match = FirmwareNameRegEx.Match(Name)).Success)
                    return match.Groups["model"].Value;

                return "";
            }
        }

        public string VersionString
        {
            get
            {
                Match match = null;
                if ((match = FwAddonNameRegEx.Match(Name)).Success)
                    return match.Groups["ver_string"].Value;
                if ((match = FirmwareNameRegEx.Match(Name)).Success)
                    return match.Groups["ver_string"].Value;

                return "";
            }
        }

        public FirmwareGeneration Generation
        {
            get { return generation; }
        }

        public DirectoryInfo Directory 
        { 
            get { return dirInfo; } 
        }

        /// <summary>
        /// Only the DirectoryInfo constructor sets this, so packages opened from a path or a
        /// FileInfo report false.
        /// </summary>
        public bool SupportsDeferral 
        { 
            get; 
            protected set; 
        }

        public bool IsAddon
        {
            get { return FwAddonNameRegEx.IsMatch(Name); }
        }

        public string AddonName
        {
            get 
            {
                Match match = null;
                if ((match = FwAddonNameRegEx.Match(Name)).Success)
                    return match.Groups["name"].Value;

                return "";
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The first TrimEnd removes trailing spaces and '/', and the second also removes '\'. This
        /// way "C:\fw\NOS-64_2.1.0\ " ends on its last folder name, and Path.GetExtension and
        /// DirectoryInfo.Name see that folder.
        /// </summary>
        public FirmwareInfo(string path)
        {
            if (path == null)
                throw new ArgumentNullException();
            path = path.TrimEnd(' ', '/').TrimEnd(' ', '\\', '/');

            string extension = Path.GetExtension(path);
            if (extension.EqualsIgnoreCase(LX_INSTALLED_EXT))
            {
                fileInfo = new FileInfo(path);
                generation = FirmwareGeneration.CMLX;
            }
            else if (extension.EqualsIgnoreCase(TZUPG_EXT))
            {
                fileInfo = new FileInfo(path);
                // DetermineGeneration reads Version, which reads Name from fileInfo. So fileInfo
                // must be assigned first, or the generation comes out as 0.
                DetermineGeneration();
            }
            else
            {
                dirInfo = new DirectoryInfo(path);
                DetermineGeneration();
            }
        }

        public FirmwareInfo(FileInfo fwfileInfo)
        {
            if (fwfileInfo == null)
                throw new ArgumentNullException();

            if (fwfileInfo.Extension.EqualsIgnoreCase(LX_INSTALLED_EXT))
            {
                fileInfo = fwfileInfo;
                generation = FirmwareGeneration.CMLX;
            }
            else if (fwfileInfo.Extension.EqualsIgnoreCase(TZUPG_EXT))
            {
                fileInfo = fwfileInfo;
                DetermineGeneration();
            }
        }

        public FirmwareInfo(DirectoryInfo fwDirInfo, bool supportsDeferral = false)
        {
            if (fwDirInfo == null)
                throw new ArgumentNullException();

            dirInfo = fwDirInfo;
            SupportsDeferral = supportsDeferral;
            DetermineGeneration();
        }
        #endregion

        protected void DetermineGeneration()
        {
            generation = (FirmwareGeneration)(Version != null ? Version.Major : 0);
        }

        /// <summary>
        /// For a file package this scans its sibling files; for a directory it scans the files
        /// inside it. A null parent directory gives an empty list. model must be non-null, because
        /// EndsWith is called on it.
        /// </summary>
        public bool IsCompatibleWith(string model, Version version)
        {
            FileInfo[] fia = (fileInfo != null ? fileInfo.Directory : dirInfo)?.GetFiles() ?? new FileInfo[0];
            // A model ending in "o" right after "48" or "48q" is also tried with a "v" ending, so
            // "XY-48o" is also checked as "XY-48v". The lookbehind is case sensitive. altModel is
            // null when model does not end in "o".
            string altModel = model.EndsWith("o", StringComparison.OrdinalIgnoreCase) ? Regex.Replace(model, @"(?<=48q|48)o$", "v") : null;

            // CE firmware needs no model-named file. It needs only a non-empty directory, the one
            // supported model and a version at or above MIN_CE_VERSION.
            if(generation == FirmwareGeneration.CMCE)
                return ((fia.Any() && SUPPORTED_CE_MODEL.EqualsIgnoreCase(model) 
                        && MIN_CE_VERSION <= version));

            if(fia.Any(fi => fi.Name.EqualsIgnoreCase(model) || fi.Name.EqualsIgnoreCase(model + TAR_GZ_EXT)))
                return true;
            if(!altModel.IsEmpty() && fia.Any(fi => fi.Name.EqualsIgnoreCase(altModel) || fi.Name.EqualsIgnoreCase(altModel + TAR_GZ_EXT)))
                return true;
            // If no file named after the model or altModel (bare or with .tar.gz) is found, the
            // check falls back to matching platforms.
            return IsFwModelCompatibleWith(model);
        }

        /// <summary>
        /// This method checks if a modelstring is compatible with the FW. 
        /// </summary>
        /// <returns>true if compatible</returns>
        public bool IsFwModelCompatibleWith(string modelString)
        {
            XmlConfigPlatform fwXcp = XmlConfigPlatform.None;           // firmware XmlConfigPlatform
            if (!modelString.IsEmpty())
            {
                Regex regex = new Regex(@"^(?:(?'nos_fw'NOS-64)|(?'pkos_fw'PKOS-64|RPOS-64))(?:TAA)?(?:Q?D?(?'nos_type'[CMROV]))?(?'ext'.*)$", RegexOptions.IgnoreCase);
                Match m = regex.Match(ModelString);
                if (m.Success)
                {
                    XmlConfigPlatform thisXcp = ThinClient.GetXmlConfigPlatform(modelString);     // thin client
                    if(!m.Groups["nos_fw"].Value.IsEmpty())
                    {
                        // ToUpper is needed because the regex ignores case, so a lowercase type
                        // letter such as "m" can match.
                        switch (m.Groups["nos_type"].Value?.ToUpper())
                        {
                            case "C": fwXcp = XmlConfigPlatform.NOS_C; break;
                            case "M":
                            case "R": fwXcp = XmlConfigPlatform.NOS_M; break;
                            case "O":
                            case "V": fwXcp = XmlConfigPlatform.NOS_V; break;
                            default: break;
                        }
                    }
                    else if(!m.Groups["pkos_fw"].Value.IsEmpty())
                    {
                        switch (m.Groups["pkos_fw"].Value?.ToUpper())
                        {
                            case "PKOS-64": fwXcp = XmlConfigPlatform.PKOS; break;
                            case "RPOS-64": fwXcp = XmlConfigPlatform.RPOS; break;
                            default: break;
                        }
                    }

                    // The result is true only when both platforms are known and equal. Every other
                    // case falls through to false.
                    if (fwXcp != XmlConfigPlatform.None                         // firmware is recognized
                        && thisXcp != XmlConfigPlatform.None)                    // this model is recognized
                        return fwXcp.Equals(thisXcp);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null, not an empty list, when the listing fails. The exception is logged, for
        /// example when the directory is null or missing.
        /// </summary>
        public List<String> GetCompatibleModels()
        {
            try
            {
                DirectoryInfo dir = fileInfo != null ? fileInfo.Directory : dirInfo;

                if (generation == FirmwareGeneration.CMCE)
                    return new List<String>() { SUPPORTED_CE_MODEL };

                // Each .tar.gz name is cut at its first dot, so "NOS-64QDM.tar.gz" gives
                // "NOS-64QDM". A model containing a dot would be cut short.
                FileInfo[] files = dir.GetFiles();
                if (files != null)
                    return files.Where(fi => fi.Name.EndsWith(TAR_GZ_EXT, StringComparison.OrdinalIgnoreCase))
                                .Select(fi => fi.Name.Remove(fi.Name.IndexOf('.'))).ToList();
            }
            catch (Exception e)
            {
                Logging.Log.LogException(e, false);
            }

            return null;
        }

        public static string GetFirmwareName(string fwPath)
        {
            if (fwPath.IsEmpty())
                return "";

            // strip directory and check/remove extensions, if necessary
            string name = Path.GetFileName(fwPath.Trim(' ', '\\', '/'));
            string extension = Path.GetExtension(name);
            if (extension.EqualsIgnoreCase(CE_FILE_EXT) ||
                extension.EqualsIgnoreCase(LX_FILE_EXT) ||
                extension.EqualsIgnoreCase(WTC_FILE_EXT) ||
                extension.EqualsIgnoreCase(TZUPG_EXT))
                return Path.GetFileNameWithoutExtension(name);

            return name;
        }

        /// <summary>
        /// Accepts the name with or without an extension. The name is tested as given first, then
        /// without its last extension.
        /// </summary>
        public static bool IsValidName(string fwName)
        {
            if (fwName.IsEmpty())
                return false;

            string name = Path.GetFileName(fwName.Trim(' ', '\\', '/'));
            return name.Contains("_") && (FirmwareNameRegEx.IsMatch(name)
                                        || FirmwareNameRegEx.IsMatch(Path.GetFileNameWithoutExtension(name)));
        }

        /// <summary>
        /// Needs one of the four package extensions plus a stem that matches FirmwareNameRegEx.
        /// Unlike IsValidName, a bare name with no extension is rejected.
        /// </summary>
        public static bool IsValidFileName(string fwPath)
        {
            if (fwPath.IsEmpty())
                return false;

            // strip off directory path if specified, check extensions
            string fileName = Path.GetFileName(fwPath.Trim(' ', '\\', '/'));
            string extension = Path.GetExtension(fileName);
            if (extension.EqualsIgnoreCase(CE_FILE_EXT) ||
                extension.EqualsIgnoreCase(LX_FILE_EXT) ||
                extension.EqualsIgnoreCase(WTC_FILE_EXT) ||
                extension.EqualsIgnoreCase(TZUPG_EXT))
            {
                if(fileName.Contains("_"))
                    return FirmwareNameRegEx.IsMatch(Path.GetFileNameWithoutExtension(fileName));
            }
            return false;
        }

        /// <summary>
        /// A null path makes Trim throw inside the try, so it is logged and null is returned. The
        /// Version constructor can also throw on an oversized part, which takes the same path.
        /// </summary>
        public static Version GetVersion(string fwPath)
        {
            Match m = null;
            try
            {
                // strip off directory path if specified, check extensions
                string fileName = Path.GetFileName(fwPath.Trim(' ', '\\', '/'));
                if (IsValidFileName(fileName))                                      // bail if not format XXXXX_XXXX.XXX.##.####.###[x].###
                {
                    m = FirmwareNameRegEx.Match(GetFirmwareName(fileName));
                    if (m != null && m.Success)
                        return new Version(m.Groups["numeric"].Value);
                }
            }
            catch (Exception x)
            {
                Logging.Log.LogException(x, false);
            }

            return null;
        }

        /// <summary>
        /// A .cmcefp file is CE by extension alone, with no version check. Other package files use
        /// their major version: "NOS-64_11.2.0.3.tar" gives the value 11.
        /// </summary>
        public static FirmwareGeneration GetGeneration(string fwPath)
        {
            if(fwPath.IsEmpty())
            {
                Logging.Log.LogError("Empty firmware file name specified.");
                return FirmwareGeneration.NONE;
            }

            // strip off directory path if specified, check extensions
            string fileName = Path.GetFileName(fwPath.Trim(' ', '\\', '/'));
            string extension = Path.GetExtension(fileName);
            Version ver = null;
            if(extension.EqualsIgnoreCase(CE_FILE_EXT))               // Device: CE; .cmcefp; XXXXX_####.##.##.###[x]
                return FirmwareGeneration.CMCE;
            if((ver = GetVersion(fileName)) != null)
            {
                if (extension.EqualsIgnoreCase(LX_FILE_EXT) ||          // Device: LX; .tar; XXXXX_XXXX.XXX.##.####.###[x]_XXXX-X###[x][v].tar
                    extension.EqualsIgnoreCase(WTC_FILE_EXT) ||         // Device: WTC; .zip; XXXXX_XXXX.XXX.##.####.###[x]_XXXX-X###[x][v].zip
                    extension.EqualsIgnoreCase(TZUPG_EXT))              // Device: LX; .tzupg; XXXXX_XXXX.XXX.##.####.###[x]_XXXX-X###[x][v].tzupg
                    return (FirmwareGeneration)ver.Major;
            }

            return FirmwareGeneration.NONE;
        }

        /// <summary>
        /// Unlike the other helpers this keeps the directory part, because the archive itself must
        /// be opened. Only leading spaces and forward slashes and trailing separators are trimmed.
        /// </summary>
        public static bool IsCompatibleWith(string fwPath, string model, Version version)
        {
            if(fwPath.IsEmpty())
            {
                Logging.Log.LogError("Empty firmware file name specified.");
                return false;
            }

            // strip off trailing directory path if specified, check extensions
            string fileName = fwPath.TrimStart(' ', '/').TrimEnd(' ', '\\', '/');
            
            try
            {
                // The generation is checked before the extension, so a .tar whose major version
                // equals WTC is probed with SevenZip rather than as a tar. Any other case,
                // including .tzupg files, returns false.
                FirmwareGeneration gen = FirmwareInfo.GetGeneration(fileName);
                if(gen == FirmwareGeneration.CMCE)
                    return (SevenZip.FileExists(fileName, FWUPDATE_INI)               // Device: CE; confirm contains file FWUpdate.ini
                           && SUPPORTED_CE_MODEL.EqualsIgnoreCase(model)           // WTC-1000; only media controllers
                           && MIN_CE_VERSION <= version);
                else if(gen == FirmwareGeneration.WTC)
                    return SevenZip.FileExists(fileName, model);    
                else if (Path.GetExtension(fileName).EqualsIgnoreCase(LX_FILE_EXT))
                {
                    using (TarGzArchive tgza = new TarGzArchive(fileName))
                        return tgza.Contains(model + TAR_GZ_EXT); // Device: LX; contains archive within named XXXXXXXXX_XXXX.XXX.##.####.###[x].tar.gz
                }
            }
            catch (Exception x)
            {
                // Archive errors are logged with the flag set to true, unlike the other catch
                // blocks here, and then the check returns false.
                Logging.Log.LogException(x, true);
            }
            return false;
        }

        /// <summary>
        /// The \.? sits inside ver_string, so an extension is captured too. "NOS-64_2.1.0.5.tar"
        /// gives "2.1.0.5.tar", so pass names through GetFirmwareName first.
        /// </summary>
        public static string ParseVersionString(string fwName)
        {
            Match m = FirmwareNameRegEx.Match(fwName);
            if (m.Success)
                return m.Groups["ver_string"].Value;

            return "";
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
