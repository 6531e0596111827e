/*
 * Reads a bundled time-zone table into ObderenTimeZone records. It keeps per-configuration time
 * settings (zone, NTP server, refresh interval) in a remote registry-style store reached through
 * RemotingClient, and exposes them as a console plugin. The static constructor of
 * ObderenTimeSettings parses the zone table once, and every settings instance and lookup shares
 * that list. Load opens the key through OpenRegKey and resolves the stored zone name with
 * FindTimeZone. Save writes the three values back, Delete removes them, and Copy is a Load
 * followed by a Save. ObderenTimeConfig shows ObderenTimeConfigForm for New and Edit, saves on OK,
 * and calls ClientCfg_UpdateConfigUuid after a delete or when the form reports changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.TimeConfig
{
    /// <summary>
    /// One row of the zone table. Every field is kept as the raw text captured by rxTimezoneEntry,
    /// and nothing is converted to numbers.
    /// </summary>
    public class ObderenTimeZone: ICloneable, System.IEquatable<ObderenTimeZone>
    {
        /// <summary>
        /// Each entry has six fields, each ended by a semicolon and a tab, and none may contain a
        /// semicolon. These are followed by optional tabs, any number of "Link to " prefixes, and
        /// the rest of the line as LinkTo, which must end in CRLF. For example
        /// "A;\tB;\tC;\tD;\tE;\tF;\tLink to G\r\n" gives Name C and LinkTo G. Multiline lets ^
        /// match at every line start, and a last line without CRLF never matches.
        /// </summary>
        static Regex rxTimezoneEntry = new Regex(@"^(?<Country>[^;]*);\t(?<Coordinates>[^;]*);\t(?<Name>[^;]*);\t(?<Comment>[^;]*);\t(?<Offset>[^;]*);\t(?<DstOffset>[^;]*);\t*(?:Link to )*(?<LinkTo>[^\r\n]*)\r\n", RegexOptions.Multiline | RegexOptions.Compiled);

        // ObderenTimeZone.country
        // ObderenTimeZone.Country
        public string Country {
            get {
                return this.country;
            }
            set {
                this.country = value;
            }
        }
        /// <summary>
        /// Fields start as "" rather than null, so a bare new ObderenTimeZone() (FindTimeZone's
        /// fallback) compares and prints as empty strings.
        /// </summary>
        private string country = "";

        // ObderenTimeZone.name
        // ObderenTimeZone.Name
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }
        private string name = "";

        // ObderenTimeZone.comment
        // ObderenTimeZone.Comment
        public string Comment {
            get {
                return this.comment;
            }
            set {
                this.comment = value;
            }
        }
        private string comment = "";

        // ObderenTimeZone.offset
        // ObderenTimeZone.Offset
        public string Offset {
            get {
                return this.offset;
            }
            set {
                this.offset = value;
            }
        }
        private string offset = "";

        // ObderenTimeZone.dstOffset
        // ObderenTimeZone.DstOffset
        public string DstOffset {
            get {
                return this.dstOffset;
            }
            set {
                this.dstOffset = value;
            }
        }
        private string dstOffset = "";

        // ObderenTimeZone.aliasOf
        // ObderenTimeZone.AliasOf
        public string AliasOf {
            get {
                return this.aliasOf;
            }
            set {
                this.aliasOf = value;
            }
        }
        private string aliasOf = "";

        // ObderenTimeZone.Value
        public string Value {
            get {
                // An alias entry reports the zone it links to, and any other entry reports its own
                // name.
                if (this.aliasOf.IsEmpty()) {
                    return this.name;
                } else {
                    return this.aliasOf;
                }
            }
        }

        // ObderenTimeZone.DisplayName
        public string DisplayName {
            get {
                // The name is padded to 32 columns so offsets line up in a list. Name
                // "Europe/Paris" with Offset "+01:00" becomes the name, 20 spaces, then
                // "(UTC+01:00)". Longer names are not cut, so they push their offset right.
                return string.Format("{0}(UTC{1})", Name.PadRight(32), Offset);
            }
        }

        // ObderenTimeZone.#ctor()
        public ObderenTimeZone() {
        }

        // ObderenTimeZone.Parse(string)
        public static ObderenTimeZone Parse(string text) {
            // The text is trimmed, which strips any trailing CRLF, so one is appended because the
            // pattern requires it.
            Match m = rxTimezoneEntry.Match(text.Trim() + "\r\n");
            // Only the first matching line is used, so with multi-line input the first well-formed
            // entry wins.
            if (m.Success) {
                return new ObderenTimeZone {
                    Country = m.Groups["Country"].Value,
                    Name = m.Groups["Name"].Value,
                    Comment = m.Groups["Comment"].Value,
                    Offset = m.Groups["Offset"].Value,
                    DstOffset = m.Groups["DstOffset"].Value,
                    AliasOf = m.Groups["LinkTo"].Value,
                };
            }
            // Callers must expect null when the text does not fit the entry pattern.
            return null;
        }

        // ObderenTimeZone.ParseZoneTab(string)
        public static List<ObderenTimeZone> ParseZoneTab(string text) {
            // Lines that do not match are skipped without error, so empty or malformed text gives
            // an empty or shorter list. The result is sorted by name with the default,
            // culture-aware string comparison.
            return rxTimezoneEntry.Matches(text).OfType<Match>().Select(m =>
                    new ObderenTimeZone {
                        Country = m.Groups["Country"].Value,
                        Name = m.Groups["Name"].Value,
                        Comment = m.Groups["Comment"].Value,
                        Offset = m.Groups["Offset"].Value,
                        DstOffset = m.Groups["DstOffset"].Value,
                        AliasOf = m.Groups["LinkTo"].Value,
                    }
                ).OrderBy(tz => tz.name).ToList();
        }

        // ObderenTimeZone.Clone()
        public object Clone() {
            // A shallow copy, which gives an independent object here because every field is an
            // immutable string.
            return this.MemberwiseClone();
        }

        // ObderenTimeZone.Equals(object)
        public override bool Equals(object obj) {
            if (((object)obj) == null) {
                return false;
            }

            ObderenTimeZone obderenObj = (obj as ObderenTimeZone);
            if (((object)obderenObj) == null) {
                return false;
            }

            return Equals(obderenObj);
        }

        // ObderenTimeZone.Equals(ObderenTimeZone)
        public bool Equals(ObderenTimeZone other) {
            // This null test goes through the overloaded == operator, which casts to object, so it
            // does not recurse back into Equals.
            if (other == ((ObderenTimeZone)null)) {
                return false;
            }

            // All six fields must match, ignoring case, so a zone and an alias of it with the same
            // name are still different.
            return Country.EqualsIgnoreCase(other.Country) &&
                Name.EqualsIgnoreCase(other.Name) &&
                Comment.EqualsIgnoreCase(other.Comment) &&
                Offset.EqualsIgnoreCase(other.Offset) &&
                DstOffset.EqualsIgnoreCase(other.DstOffset) &&
                AliasOf.EqualsIgnoreCase(other.AliasOf);
        }

        // ObderenTimeZone.==(ObderenTimeZone, ObderenTimeZone)
        public static bool operator ==(ObderenTimeZone a, ObderenTimeZone b) {
            // Comparing as object avoids calling this operator again; the reference test also
            // makes two nulls equal.
            if (((object)a) == ((object)b)) {
                return true;
            }

            if (((object)a) == null || ((object)b) == null) {
                return false;
            }

            return a.Equals(b);
        }

        // ObderenTimeZone.!=(ObderenTimeZone, ObderenTimeZone)
        public static bool operator !=(ObderenTimeZone a, ObderenTimeZone b) {
            return !(a == b);
        }

        // ObderenTimeZone.GetHashCode()
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        // ObderenTimeZone.ToString()
        public override string ToString() {
            // Save stores this text, so the store holds only the zone name.
            return Name;
        }
    }

    /// <summary>
    /// One configuration's time settings. Instances start with the default zone, an empty server
    /// and interval 0.
    /// </summary>
    public class ObderenTimeSettings: ICloneable, System.IEquatable<ObderenTimeSettings>
    {
        // ObderenTimeSettings..cctor()
        static ObderenTimeSettings() {
            // These are the value names that Delete removes; Exists looks only for the time-zone
            // name.
            ObderenTimeSettings.valueNames = new List<string> { TIMEZONE_VALUE_NAME, NTP_SERVER_VALUE_NAME, REFRESH_INTERVAL_VALUE_NAME };
            ObderenTimeSettings.TimeZoneList = new List<ObderenTimeZone>();
            // The bundled table is parsed once per process. The instance constructor and
            // FindTimeZone depend on this list being filled.
            ObderenTimeSettings.TimeZoneList = ObderenTimeZone.ParseZoneTab(Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.zone);
        }

        // ObderenTimeSettings.REG_KEY
        public const string REG_KEY = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Network";

        // ObderenTimeSettings.TIMEZONE_VALUE_NAME
        public const string TIMEZONE_VALUE_NAME = "TIMEZONE";

        // ObderenTimeSettings.NTP_SERVER_VALUE_NAME
        public const string NTP_SERVER_VALUE_NAME = "TIMESERVER";

        // ObderenTimeSettings.REFRESH_INTERVAL_VALUE_NAME
        public const string REFRESH_INTERVAL_VALUE_NAME = "TIMEREFRESH";

        // ObderenTimeSettings.DEFAULT_REFRESH_INTERVAL
        public const int DEFAULT_REFRESH_INTERVAL = 2;

        // ObderenTimeSettings.valueNames
        private static readonly List<string> valueNames;

        // ObderenTimeSettings.ntpServer
        private string ntpServer = "";

        // ObderenTimeSettings.UseNTP
        public bool UseNTP {
            get {
                // There is no separate NTP switch: an empty server means NTP is off, and any text
                // turns it on.
                return !ntpServer.IsEmpty();
            }
        }

        // ObderenTimeSettings.TimeServer
        public string TimeServer {
            get {
                return ntpServer;
            }
            set {
                ntpServer = value;
            }
        }

        // ObderenTimeSettings.RefreshInterval
        public int RefreshInterval {get;set;}

        // ObderenTimeSettings.TimeZone
        public ObderenTimeZone TimeZone {get;set;}

        // ObderenTimeSettings.DEFAULT_TIMEZONE
        public const string DEFAULT_TIMEZONE = "America/Phoenix";

        /// <summary>
        /// A list shared by all instances and sorted by zone name; changing it affects every later
        /// lookup.
        /// </summary>
        public static List<ObderenTimeZone> TimeZoneList;

        // ObderenTimeSettings.#ctor()
        public ObderenTimeSettings()
            : base() {
            // On a new instance the auto-property is always null here, so the default zone is
            // looked up. If the table lacks that name, Find leaves TimeZone null.
            if (this.TimeZone == ((ObderenTimeZone)null)) {
                this.TimeZone = TimeZoneList.Find(x => x.Name.Equals(DEFAULT_TIMEZONE, StringComparison.OrdinalIgnoreCase));
            }
        }

        // ObderenTimeSettings.OpenRegKey(int, bool)
        public static int OpenRegKey(int uid, bool create = false) {
            // Handles are positive on success. A root handle of zero or less turns into -1, so
            // callers only test 0 < result. With create set, the root and key are created when
            // missing.
            int hkRoot = -1;
            RemotingClient cli = RemotingClient.Instance;
            if (0 < (hkRoot = cli.Reg_OpenRoot(uid, create))) {
                return cli.Reg_OpenKey(hkRoot, REG_KEY, create);
            }
            return -1;
        }

        // ObderenTimeSettings.FindTimeZone(string)
        private static ObderenTimeZone FindTimeZone(string tzName) {
            // Never returns null: an unknown name, or an alias whose target is missing, gives an
            // empty zone with Name "".
            ObderenTimeZone tz = TimeZoneList.Find(x => x.Name.EqualsIgnoreCase(tzName));
            if (tz == ((ObderenTimeZone)null)) {
                tz = new ObderenTimeZone();
            }
            else if (!tz.AliasOf.IsEmpty()) {
                // Only one alias step is followed: if X links to Y, the entry named Y is returned
                // as it is, even if Y is itself an alias.
                string realName = tz.AliasOf;
                tz = TimeZoneList.Find(x => x.Name.Equals(realName, StringComparison.OrdinalIgnoreCase));
                if (tz == ((ObderenTimeZone)null)) {
                    tz = new ObderenTimeZone();
                }
            }
            return tz;
        }

        // ObderenTimeSettings.Exists(int)
        public static bool Exists(int uid) {
            int hkKey = -1;
            RemotingClient cli = RemotingClient.Instance;
            try {
                // The value list is read only when the key opened. Any exception is logged and the
                // method answers false.
                return 0 < (hkKey = OpenRegKey(uid)) &&
                    cli.Reg_EnumerateValues(hkKey).Contains(TIMEZONE_VALUE_NAME);
            }
            catch (Exception ex) {
                Logging.ConsoleLog.LogException(ex, true);
            }
            return false;
        }

        // ObderenTimeSettings.Load(int)
        public static ObderenTimeSettings Load(int uid) {
            int hkKey = -1;
            RemotingClient cli = RemotingClient.Instance;
            // The object starts from the constructor defaults. If the key cannot be opened, or a
            // read throws partway, the defaults or partly loaded values are returned instead of an
            // error.
            ObderenTimeSettings config = new ObderenTimeSettings();
            try {
                if (0 < (hkKey = OpenRegKey(uid))) {
                    // Alias names are resolved here, so a later Save writes the target zone's name
                    // rather than the alias.
                    config.TimeZone = FindTimeZone(cli.Reg_GetValue(hkKey, TIMEZONE_VALUE_NAME).String);
                    config.TimeServer = cli.Reg_GetValue(hkKey, NTP_SERVER_VALUE_NAME).String;
                    config.RefreshInterval = cli.Reg_GetValue(hkKey, REFRESH_INTERVAL_VALUE_NAME).DWord;
                }
            }
            catch (Exception ex) {
                Logging.ConsoleLog.LogException(ex, true);
            }
            return config;
        }

        // ObderenTimeSettings.Save(int)
        public void Save(int uid) {
            int hkKey = -1;
            RemotingClient cli = RemotingClient.Instance;
            // The key is created if absent. If it still cannot be opened, nothing is written and
            // no error is raised.
            if (0 < (hkKey = OpenRegKey(uid, true))) {
                cli.Reg_SetValue(hkKey, RegistryValueKind.String, TIMEZONE_VALUE_NAME, this.TimeZone.ToString());
                cli.Reg_SetValue(hkKey, RegistryValueKind.String, NTP_SERVER_VALUE_NAME, this.TimeServer);
                // A positive interval is stored as its decimal text, e.g. 5 becomes "5". Zero or a
                // negative value is stored as an empty string.
                cli.Reg_SetValue(hkKey, RegistryValueKind.String, REFRESH_INTERVAL_VALUE_NAME, this.RefreshInterval > 0 ? RefreshInterval.ToString() : "");
            }
        }

        // ObderenTimeSettings.Delete(int)
        public static void Delete(int uid) {
            int hkKey = -1;
            if (0 < (hkKey = OpenRegKey(uid))) {
                // Only the three known values are removed; the key itself stays.
                foreach (string name in valueNames) {
                    RemotingClient.Instance.Reg_DeleteValue(hkKey, name);
                }
            }
        }

        // ObderenTimeSettings.Copy(int, int)
        public static void Copy(int srcid, int dstid) {
            // Because this goes through Load, a source with no settings still writes the defaults
            // to the destination.
            ObderenTimeSettings config = ObderenTimeSettings.Load(srcid);
            config.Save(dstid);
        }

        // ObderenTimeSettings.Clone()
        public object Clone() {
            // A shallow copy: the clone shares the same ObderenTimeZone object as the original.
            return this.MemberwiseClone();
        }

        // ObderenTimeSettings.Equals(object)
        public override bool Equals(object obj) {
            if (((object)obj) == null) {
                return false;
            }

            ObderenTimeSettings obderenObj = (obj as ObderenTimeSettings);
            if (((object)obderenObj) == null) {
                return false;
            }

            return Equals(obderenObj);
        }

        // ObderenTimeSettings.Equals(ObderenTimeSettings)
        public bool Equals(ObderenTimeSettings other) {
            // As in ObderenTimeZone, this test uses the overloaded operator, which handles null
            // without recursion.
            if (other == ((ObderenTimeSettings)null)) {
                return false;
            }

            // RefreshInterval takes no part in the comparison, so settings that differ only in
            // interval count as equal. The server name is compared without regard to case.
            return this.TimeZone.Equals(other.TimeZone) &&
                this.UseNTP.Equals(other.UseNTP) &&
                this.TimeServer.EqualsIgnoreCase(other.TimeServer);
        }

        // ObderenTimeSettings.==(ObderenTimeSettings, ObderenTimeSettings)
        public static bool operator ==(ObderenTimeSettings a, ObderenTimeSettings b) {
            if (((object)a) == ((object)b)) {
                return true;
            }

            if (((object)a) == null || ((object)b) == null) {
                return false;
            }

            return a.Equals(b);
        }

        // ObderenTimeSettings.!=(ObderenTimeSettings, ObderenTimeSettings)
        public static bool operator !=(ObderenTimeSettings a, ObderenTimeSettings b) {
            return !(a == b);
        }

        // ObderenTimeSettings.GetHashCode()
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// The console plugin entry point. It drives the dialog and settings storage for one
    /// configuration id at a time.
    /// </summary>
    public class ObderenTimeConfig: IMgrConsolePlugin
    {
        // ObderenTimeConfig.PLUGIN_NAME
        public const string PLUGIN_NAME = "ObderenTimeDate_v9";

        // ObderenTimeConfig.DESCRIPTION
        public const string DESCRIPTION = "Time";

        // ObderenTimeConfig.#ctor()
        public ObderenTimeConfig()
            : base() {
        }

        // ObderenTimeConfig.GetPluginName()
        public string GetPluginName() {
            return PLUGIN_NAME;
        }

        // ObderenTimeConfig.GetDescription()
        public string GetDescription() {
            return DESCRIPTION;
        }

        // ObderenTimeConfig.GetIcon(MgrConsolePluginIconType)
        public Image GetIcon(MgrConsolePluginIconType type) {
            // SMALL and ALT_LARGE get their own images, and every other icon type falls back to
            // the 32-pixel image.
            if (type == MgrConsolePluginIconType.SMALL) {
                return Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.time16;
            } else if (type == MgrConsolePluginIconType.ALT_LARGE) {
                return Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.time32_alt;
            }
            return Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.time32;
        }

        // ObderenTimeConfig.New(IMgrConsole, int)
        public void New(IMgrConsole console, int uid) {
            ObderenTimeConfigForm form = new ObderenTimeConfigForm();
            // Settings are saved whenever the dialog ends with OK. The configuration id is only
            // marked as updated when the form reports changed values.
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console)) {
                form.Settings.Save(uid);
                if (form.ValuesChanged) {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        // ObderenTimeConfig.Edit(IMgrConsole, int, string)
        public void Edit(IMgrConsole console, int uid, string name) {
            ObderenTimeConfigForm form = new ObderenTimeConfigForm();
            // Stored values are loaded before the dialog opens, so the form edits what is already
            // there rather than the defaults.
            form.Settings = ObderenTimeSettings.Load(uid);
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console)) {
                form.Settings.Save(uid);
                if (form.ValuesChanged) {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        // ObderenTimeConfig.Delete(int, string)
        public void Delete(int uid, string name) {
            ObderenTimeSettings.Delete(uid);
            // Deleting always marks the configuration as updated, even if no values were present.
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        // ObderenTimeConfig.Copy(int, string, int)
        public void Copy(int srcid, string name, int dstid) {
            // Unlike Delete, copying does not mark the destination configuration as updated.
            ObderenTimeSettings.Copy(srcid, dstid);
        }

        // ObderenTimeConfig.CanDo(int, MgrConsolePluginOperation)
        public bool CanDo(int uid, MgrConsolePluginOperation op) {
            // Only DELETE can be refused: default-template groups keep their time settings. An
            // unknown group, or any other operation, is allowed.
            if (op == MgrConsolePluginOperation.DELETE) {
                ConfigGroup cg = RemotingClient.Instance.ConfigGroup_Get(uid);
                if (cg != ((ConfigGroup)null) && cg.Type == ConfigGroupType.XmlConfig_Default_Template) {
                    return false;
                }
            }
            return true;
        }

        // ObderenTimeConfig.HasClient(int)
        public bool HasClient(int uid) {
            int hkRoot = -1;
            RemotingClient cli = RemotingClient.Instance;
            // True only when the root opens, the time key opens, and the key named by SystemRegKey
            // does not open. The checks short-circuit in that order.
            return 0 < (hkRoot = cli.Reg_OpenRoot(uid, false)) &&
                0 < cli.Reg_OpenKey(hkRoot, ObderenTimeSettings.REG_KEY, false) &&
                0 > cli.Reg_OpenKey(hkRoot, Properties.Resources.SystemRegKey, false);
        }

        // ObderenTimeConfig.Exists(int, string)
        public bool Exists(int uid, string name) {
            return ObderenTimeSettings.Exists(uid);
        }

        // ObderenTimeConfig.GetPlatformName()
        public string GetPlatformName() {
            return Resources.PlatformName;
        }

        // ObderenTimeConfig.EnumerateConnections(int)
        public List<ClientConnection> EnumerateConnections(int uid) {
            // The name argument plays no part. One connection is listed when a time-zone value is
            // stored, and none otherwise.
            if (Exists(uid, "")) {
                return new List<ClientConnection> { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
            }
            return new List<ClientConnection>();
        }
    }
}
