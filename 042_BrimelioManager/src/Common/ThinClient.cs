/*
 * Holds the state of one managed client device, as loaded from stored columns and a reported
 * key/value info bag, and turns it into display strings, report values, search matches, equality
 * checks and a property-grid view. Raw strings such as the version, hardware, info and template
 * columns are parsed by property setters into typed fields. Derived getters then read those fields
 * or the ClientInfo bag. The InfoString setter and several getters branch on Platform, so Platform
 * should be assigned before InfoString. The ICustomTypeDescriptor members build a per-instance
 * filtered property list that Match and Clone also go through, while Equals and GetHashCode rest
 * on Id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Reflection;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using System.Net;
using Brimelio.Manager.Toolkit.CustomAttributes;
using System.Text.RegularExpressions;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Brimelio.Manager.Common.ClientPlatform;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Two instances can be equal under Equals (same Id and GroupId) and still differ under
    /// MemeberwiseEquals, which compares almost every stored and derived value.
    /// </summary>
    [Serializable()]
    public class ThinClient : ICloneable, IEquatable<ThinClient>, ICustomTypeDescriptor
    {
        #region Constants

        /// <summary>
        /// Default for name, model, user name, IP and last IP. HasIP returns false while IP still
        /// holds it, because it does not parse as an address.
        /// </summary>
        public const string UNKNOWN_VALUE = "Unknown";

        /// <summary>
        /// Tab characters sort before letters, so when categories are ordered by name, more leading
        /// tabs place a category earlier: General with six tabs comes first and Status with two
        /// comes last.
        /// </summary>
        public const string CATEGORY_GENERAL = "\t\t\t\t\t\tGeneral";
        public const string CATEGORY_TEMPLATE_INFO = "\t\t\t\t\tTemplate Configuration";
        public const string CATEGORY_WININFO = "\t\t\t\t\tWindows Information";
        public const string CATEGORY_NETWORK = "\t\t\t\tNetwork";
        public const string CATEGORY_HARDWARE = "\t\t\tResources";
        public const string CATEGORY_STATUS = "\t\tStatus";

        public const string XP_AGENT_DMP = "<AGENT_DMP_PASSWORD>";

        public const string TIMESTAMP_VALUENAME = "timestamp";
        public const string OSVERSION_VALUENAME = "OSVersion";
        public const string WIN_MODEL_VALUENAME = "Model";
        public const string PXERELAY_VALUENAME = "PXERelayEnabled";
        public const string VNCPROMPT_VALUENAME = "VNCPromptEnabled";
        public const string COMMENT_VALUENAME = "Comment";
        public const string FW_HOST_PATH_VALUENAME = "FwHostPath";
        public const string TAG_VALUENAME = "Tag";

        public const string ZERO_VERSION = "0.0.0";
        /// <summary>
        /// Unanchored, so the version may be embedded in other text. For "12.3.1.b45", major=12,
        /// minor=3, build=1, the letters are skipped and revision=45. For "12.3.1" the revision
        /// group is empty and a three-part Version is built.
        /// </summary>
        public static readonly Regex rxValidVersion = new Regex(@"(?<major>\d+)\.(?<minor>\d+)\.(?<build>\d+)\.?[a-zA-Z]*(?<revision>\d+)*");

        #endregion

        #region Protected Members

        protected ClientPlatform platform;
        protected AgentType agentType;
        protected int grpId;
        protected DateTime? templateAppliedDate;
        protected WinClientVersion winVersion;
        protected DomainMembership domainMembership;
        protected bool alive;
        protected bool authorized;
        protected bool locked;

        /// <summary>
        /// Windows FILETIME count (100-nanosecond intervals since 1601 UTC) as read by
        /// DateTime.FromFileTime; zero or less means no timestamp, which makes the Timestamp getter
        /// fall back to the info bag.
        /// </summary>
        protected long ftTimestamp;
        protected IPEndPoint ipEndPoint;
        protected bool usingWsRelay;
        protected bool wlan;

        /// <summary>
        /// Filled only by the HwString setter from its semicolon list. CapacityToString treats
        /// these values as kilobytes when it formats them.
        /// </summary>
        protected double hddCap;
        protected double hddFree;
        protected double ramCap;
        protected double ramFree;
        protected bool pxeRelayEnabled;
        protected bool vncPromptEnabled;

        protected bool isUpgradeServer;
        protected bool fwHostEnabled;
        protected bool supportsDeferral;

        protected string id = "";
        protected string name = UNKNOWN_VALUE;
        protected string model = UNKNOWN_VALUE;
        protected string versionString = ZERO_VERSION;
        protected string grpName = "";
        protected string userName = UNKNOWN_VALUE;
        protected string domainName = "";
        protected EWFState ewfState = EWFState.NotAvailable;

        protected string mac = "";
        protected string ip = UNKNOWN_VALUE;
        protected string lastIp = UNKNOWN_VALUE;
        protected string privateIp = "";
        protected string wsAgentVersionString = ZERO_VERSION;

        protected string hwString = "";
        /// <summary>
        /// Key/value bag behind Tag, Comment, FwHostPath, FirmwareAddons, BIOS, VDI and license
        /// properties. The Info and InfoString setters replace it as a whole.
        /// </summary>
        protected ClientInfo info = new ClientInfo();
        protected string regCode = "";

        /// <summary>
        /// -1 is what IdleTimeString stores for empty or non-integer text; IdleMinutes passes it
        /// through unchanged.
        /// </summary>
        protected int idleTime = -1;

        protected static string[] FIELDS = { "CE/Linux serial number" };

        #endregion

        #region Constructors

        public ThinClient()
        {
        }

        /// <summary>
        /// Only the identity is set; other fields keep their defaults, so VersionString stays
        /// "0.0.0" and Name stays "Unknown".
        /// </summary>
        public ThinClient(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Copies through the public properties, so setter logic runs again on the copy:
        /// VersionString is revalidated, HwString re-derives the hdd and ram numbers, and
        /// InfoString parses into a new ClientInfo. Hdd and ram values are therefore rebuilt from
        /// HwString alone and come out as zero when HwString is empty.
        /// </summary>
        public ThinClient(ThinClient other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            // Platform has to be set before InfoString below, because the InfoString setter
            // chooses between raw OS-version text and full parsing based on Platform.
            this.Platform = other.Platform;
            this.Model = other.Model;
            this.AgentType = other.AgentType;
            this.VersionString = other.VersionString;
            this.GroupId = other.GroupId;
            this.GroupName = other.GroupName;
            this.template_name = other.template_name;
            this.TemplateAppliedDate = other.TemplateAppliedDate;
            this.WindowsVersion = other.WindowsVersion;
            this.Username = other.Username;
            this.DomainMembership = other.DomainMembership;
            this.DomainName = other.DomainName;
            this.EWFState = other.EWFState;
            this.Alive = other.Alive;
            this.Authorized = other.Authorized;
            this.Locked = other.Locked;
            this.FtTimestamp = other.FtTimestamp;
            this.MAC = other.MAC;
            this.IP = other.IP;
            this.LastIP = other.LastIP;
            this.PrivateIP = other.PrivateIP;
            this.IpEndPoint = other.IpEndPoint;
            this.UsingWsRelay = other.UsingWsRelay;
            this.WsAgentVersionString = other.WsAgentVersionString;
            this.WLAN = other.WLAN;
            this.HwString = other.HwString;
            // Runs after WindowsVersion, so an OSVersion entry in the info text overwrites the
            // copied WindowsVersion with a freshly parsed one.
            this.InfoString = other.InfoString;
            this.PXERelayEnabled = other.PXERelayEnabled;
            this.VNCPromptEnabled = other.VNCPromptEnabled;
            this.RegistrationCode = other.RegistrationCode;
            this.IsUpgradeServer = other.IsUpgradeServer;
            this.FwHostEnabled = other.FwHostEnabled;
            this.SupportsDeferral = other.SupportsDeferral;
            this.HtmlGuiVersion = other.HtmlGuiVersion;
            this.XmlConfigVersion = other.XmlConfigVersion;
            this.IdleTime = other.IdleTime;
            this.IsUserBusy = other.IsUserBusy;
        }

        #endregion

        #region Properties

        [Browsable(false)]
        [ReportField("ID String")]
        [DbFieldName("id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Browsable(false)]
        [ReportField("Name")]
        [DbFieldName("name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [Browsable(false)]
        [DbFieldName("platform")]
        public ClientPlatform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        /// <summary>
        /// Short platform label used in lists and in Match. Windows uses the parsed OS version's
        /// short name; Linux is refined from the model code and major firmware version; every other
        /// case, and any Linux case no rule catches, falls back to the enum display name.
        /// </summary>
        [Browsable(false)]
        public string PlatformName
        {
            get
            {
                if (Platform == ClientPlatform.Windows && WindowsVersion != null)
                    return WindowsVersion.ShortName;

                if (Platform == ClientPlatform.Linux)
                {
                    // hw_code tries two digits first and otherwise takes word characters,
                    // optionally followed by a dash. For "10-48C" model_code is "48"; for
                    // "PKOS-72" hw_code is "PKOS" and model_code is "72".
                    var m = Regex.Match(Model, @"(?<hw_code>(\d{2}|\w+))-?(?<model_code>\d{2})(?<variant_code>\w*)");
                    if (m.Success)
                    {
                        // A case only returns when TcVersionHelper.IsMajor accepts the firmware
                        // Version. For example, model code "48" with a version IsMajor does not
                        // accept for 10, 11 or 16 breaks out and ends at the generic display name.
                        switch (m.Groups["model_code"].Value)
                        {
                            case "00":
                                if (TcVersionHelper.IsMajor(this.Version, 12))
                                    return LinuxPlatform.TBT.ToString();
                                break;

                            case "48":
                                {
                                    if (TcVersionHelper.IsMajor(this.Version, 10, 11))
                                        return LinuxPlatform.NOS.ToString();
                                    else if (TcVersionHelper.IsMajor(this.Version, 16))
                                        return LinuxPlatform.NOS.ToString();
                                    break;
                                }

                            case "02":
                            case "72":
                                if (TcVersionHelper.IsMajor(this.Version, 12))
                                    return LinuxPlatform.PKOS.ToString();
                                else if (TcVersionHelper.IsMajor(this.Version, 16))
                                    return LinuxPlatform.PKOS.ToString();
                                break;
                        }
                    }
                    else
                    {
                        // Reached only when the model has no two-digit code at all, e.g. a bare
                        // "NOS..." string. The enum names are then compared as case-insensitive
                        // prefixes.
                        if (Model.StartsWith(LinuxPlatform.NOS.ToString(), StringComparison.OrdinalIgnoreCase))
                            return LinuxPlatform.NOS.ToString();
                        if (Model.StartsWith(LinuxPlatform.PKOS.ToString(), StringComparison.OrdinalIgnoreCase))
                            return LinuxPlatform.PKOS.ToString();
                    }
                }

                return this.Platform.GetDisplayName();
            }
        }

        [Browsable(false)]
        [ReportField("Platform")]
        [DisplayName("Platform")]
        public string PlatformFullName
        {
            // Windows shows the full product name when a version was parsed and otherwise the enum
            // display name; all other platforms reuse PlatformName.
            get
            {
                if (this.Platform == ClientPlatform.Windows)
                {
                    if (WindowsVersion != null)
                        return WindowsVersion.ProductName;
                    else
                        return this.Platform.GetDisplayName();
                }
                else
                    return PlatformName;
            }
        }

        [Browsable(false)]
        [ReportField("Model")]
        [DbFieldName("type")]
        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        [Browsable(false)]
        [DbFieldName("agent")]
        public AgentType AgentType
        {
            get { return agentType; }
            set { agentType = value; }
        }

        [Browsable(false)]
        public Version Version
        {
            get
            {
                // 0.0.0 is returned when the stored string does not match or a component overflows
                // int; the empty catch turns that parse failure into the default.
                Version ver = new Version(0, 0, 0);

                try
                {
                    var m = rxValidVersion.Match(versionString);

                    if (m.Success)
                    {
                        string major = m.Groups["major"].Value;
                        string minor = m.Groups["minor"].Value;
                        string build = m.Groups["build"].Value;
                        string revision = m.Groups["revision"].Value;

                        if (!revision.IsEmpty())
                        {
                            ver = new Version(int.Parse(major), int.Parse(minor), int.Parse(build), int.Parse(revision));
                        }
                        else
                        {
                            ver = new Version(int.Parse(major), int.Parse(minor), int.Parse(build));
                        }
                    }
                }
                catch { }

                return ver;
            }
            set
            {
                // Writes the field directly and skips the VersionString validation;
                // Version.ToString always yields a dotted form that rxValidVersion accepts.
                versionString = value.ToString();
            }
        }

        [Browsable(false)]
        [ReportField("Agent/Firmware Version")]
        [DbFieldName("vers")]
        public string VersionString
        {
            get { return versionString; }
            set
            {
                // Empty or non-matching input is stored as "0.0.0", so versionString always holds
                // text the Version getter can match.
                if (!value.IsEmpty() && rxValidVersion.IsMatch(value))
                    versionString = value;
                else
                    versionString = ZERO_VERSION;
            }
        }

        [Browsable(false)]
        [DbFieldName("grpId")]
        public int GroupId
        {
            get { return grpId; }
            set { grpId = value; }
        }

        [Browsable(false)]
        [ReportField("Group Name")]
        [DbFieldName("grpName")]
        public string GroupName
        {
            get { return grpName; }
            set { grpName = value; }
        }

        [Browsable(false)]
        [DbFieldName("template_name")]
        public string template_name { get; set; }

        [Browsable(false)]
        [ReportField("Configuration Template")]
        public string TemplateName
        {
            // Only Linux and PHAROS devices expose a template name. An optional "~" or "¦"
            // followed by 18 digits is removed, so "Office~123456789012345678" is shown as
            // "Office".
            get { return (platform == ClientPlatform.Linux || platform == ClientPlatform.PHAROS) && !template_name.IsEmpty() ? Regex.Replace(template_name, @"[~¦]?\d{18}", "") : ""; }
        }

        [Browsable(false)]
        [DbFieldName("template_date")]
        public string TemplateAppliedDateString
        {
            // Empty unless the platform is Linux or PHAROS and a date is set. The setter parses
            // with the current culture, and empty or unparsable text clears the date to null.
            get { return (platform == ClientPlatform.Linux || platform == ClientPlatform.PHAROS) && templateAppliedDate != null ? templateAppliedDate.ToString() : ""; }
            set
            {
                DateTime applyDate;
                if (!value.IsEmpty() && DateTime.TryParse(value, out applyDate))
                    templateAppliedDate = applyDate;
                else
                    templateAppliedDate = null;
            }
        }

        [Browsable(false)]
        [ReportField("Template Applied Date")]
        public DateTime? TemplateAppliedDate { get { return (platform == ClientPlatform.Linux || platform == ClientPlatform.PHAROS) ? templateAppliedDate : null; } set { templateAppliedDate = value; } }

        [Browsable(false)]
        [ReportField("Windows Image Version")]
        public string ImageVersion { get { return (platform == ClientPlatform.Windows) && !string.IsNullOrWhiteSpace(Info[WIN_MODEL_VALUENAME]) ? Info[WIN_MODEL_VALUENAME] : ""; } }

        [Browsable(false)]
        public WinClientVersion WindowsVersion
        {
            get { return winVersion; }
            set { winVersion = value; }
        }

        [Browsable(false)]
        [ReportField("Active Username")]
        public string Username
        {
            get { return userName; }
            set { userName = value; }
        }

        [Browsable(false)]
        [ReportField("Domain Membership")]
        [DbFieldName("domain_membership")]
        public DomainMembership DomainMembership
        {
            get { return domainMembership; }
            set { domainMembership = value; }
        }

        [Browsable(false)]
        [ReportField("Domain/Workgroup Name")]
        [DbFieldName("domain_name")]
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        [Browsable(false)]
        [DbFieldName("ewf")]
        public EWFState EWFState
        {
            get { return ewfState; }
            set { ewfState = value; }
        }

        [Browsable(false)]
        [ReportField("EWF State")]
        public string EWFStateString
        {
            get { return EWFState.GetDisplayName(); }
        }

        [Browsable(false)]
        [ReportField("Online")]
        public bool Alive
        {
            get { return alive; }
            set { alive = value; }
        }

        [Browsable(false)]
        [DbFieldName("authorized")]
        public bool Authorized
        {
            get { return authorized; }
            set { authorized = value; }
        }

        [Browsable(false)]
        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        [Browsable(false)]
        [DbFieldName("lockId")]
        public string DbLockId
        {
            get
            {
                // Persists the lock as the client's own id. Reading it back locks the client only
                // when the stored text equals this id ignoring case, e.g. id "ABC" with stored
                // "abc" gives locked, and an empty value gives unlocked.
                return locked ? id : "";
            }
            set
            {
                locked = !value.IsEmpty() && this.id.EqualsIgnoreCase(value);
            }
        }

        [Browsable(false)]
        public ThinClientStatus Status
        {
            // Online state is checked first, and the WebSocket relay then takes precedence over
            // ownership: a relayed client is WsClientOnline or WsClientOffline whatever Authorized
            // holds.
            get
            {
                if (alive)
                {
                    if (UsingWsRelay)
                    {
                        return ThinClientStatus.WsClientOnline;
                    }
                    else
                    {
                        if (Authorized)
                            return ThinClientStatus.OnlineOwned;
                        else
                            return ThinClientStatus.OnlineNotOwned;
                    }
                }
                else
                {
                    if (UsingWsRelay)
                    {
                        return ThinClientStatus.WsClientOffline;
                    }
                    else
                    {
                        if (Authorized)
                            return ThinClientStatus.OfflineOwned;
                        else
                            return ThinClientStatus.OfflineNotOwned;
                    }
                }
            }
        }

        [Browsable(false)]
        [DbFieldName("time_stamp")]
        public long FtTimestamp
        {
            get { return ftTimestamp; }
            set { ftTimestamp = value; }
        }

        [Browsable(false)]
        public DateTime Timestamp
        {
            get
            {
                DateTime ts = DateTime.MinValue;
                try
                {
                    // FromFileTime throws for out-of-range values; the catch then returns MinValue
                    // without trying the info bag.
                    if (ftTimestamp > 0 && (ts = DateTime.FromFileTime(ftTimestamp)) < DateTime.MaxValue)
                        return ts;
                    else if (!string.IsNullOrWhiteSpace(Info[TIMESTAMP_VALUENAME]))
                    {
                        long ft = 0;
                        if (long.TryParse(Info[TIMESTAMP_VALUENAME], out ft))
                        {
                            // The parsed number is written back into ftTimestamp, so later reads,
                            // TimestampString and MemeberwiseEquals see it. TimestampString itself
                            // never consults the info bag, so it stays empty until this getter has
                            // run.
                            return DateTime.FromFileTime(ftTimestamp = ft);
                        }
                    }
                }
                catch
                { }
                return DateTime.MinValue;
            }
            set
            {
                // MinValue and MaxValue are treated as "no time" and leave the stored FILETIME
                // unchanged; other values are converted from local time with ToFileTime.
                if (value > DateTime.MinValue && value < DateTime.MaxValue)
                    ftTimestamp = value.ToFileTime();
            }
        }

        [Browsable(false)]
        [ReportField("Last Responded")]
        public string TimestampString
        {
            get
            {
                // Shows the local time in the current culture's default format, or an empty string
                // when no positive FILETIME is stored.
                if (ftTimestamp > 0 && DateTime.FromFileTime(ftTimestamp) < DateTime.MaxValue)
                {
                    try
                    {
                        var ts = DateTime.FromFileTime(ftTimestamp);
                        return ts.ToString();
                    }
                    catch (Exception ex) { Log.LogException(Level.Debug, ex, true); }
                }
                return "";
            }
        }

        [Browsable(false)]
        [ReportField("MAC Address")]
        [DbFieldName("mac")]
        public string MAC
        {
            get { return mac; }
            set { mac = value; }
        }


        [Browsable(false)]
        [ReportField("Wireless MAC Address")]
        public string WirelessMAC
        {
            get
            {
                try
                {
                    // Walks hardware.network_interfaces in the extended JSON and takes the first
                    // interface whose type is "wireless", ignoring case. With no such interface
                    // the null-conditional chain stops before CleanUpMAC, so the result is null
                    // rather than empty; a thrown exception gives an empty string.
                    return Info?.ExtendedInfo?["hardware"]?[@"network_interfaces"]?.FirstOrDefault(i => i.Value<string>("type").EqualsIgnoreCase("wireless"))?.Value<string>(@"hw_addr").CleanUpMAC();
                }
                catch { }
                return string.Empty;
            }
        }

        [Browsable(false)]
        [ReportField("Wireless IP Address")]
        public string WirelessIP
        {
            get
            {
                try
                {
                    // Same lookup as WirelessMAC, but the ?? turns a missing interface or missing
                    // address into an empty string.
                    return Info?.ExtendedInfo?["hardware"]?[@"network_interfaces"]?.FirstOrDefault(i => i.Value<string>("type").EqualsIgnoreCase("wireless"))?.Value<string>(@"ipaddr") ?? String.Empty;
                }
                catch { }
                return string.Empty;
            }
        }

        [Browsable(false)]
        [ReportField("Wireless Connected")]
        public bool? WirelessConnected
        {
            get
            {
                try
                {
                    // Tri-state result: "up" gives true, "down" gives false, and any other or
                    // missing state or a thrown exception gives null.
                    var state = Info?.ExtendedInfo?["hardware"]?[@"network_interfaces"]?.FirstOrDefault(i => i.Value<string>("type").EqualsIgnoreCase("wireless"))?.Value<string>(@"state");
                    if (!string.IsNullOrWhiteSpace(state))
                    {
                        if (state.EqualsIgnoreCase("up"))
                            return true;
                        else if (state.EqualsIgnoreCase("down"))
                            return false;
                    }
                }
                catch { }
                return null;
            }
        }

        [Browsable(false)]
        [ReportField("IP Address")]
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }

        [Browsable(false)]
        public uint IpAsUint
        {
            get
            {
                string strIp = new string(ip.TakeWhile(c => !c.Equals(':')).ToArray());
                return (uint)NetUtils.IPv4StringToUint(strIp);
            }
        }

        [Browsable(false)]
        public System.Version IpAsVersion
        {
            get
            {
                if (alive)
                {
                    string strIp = new string(ip.TakeWhile(c => !c.Equals(':')).ToArray());

                    System.Version ipVersion = null;
                    if (System.Version.TryParse(strIp, out ipVersion))
                        return ipVersion;
                }

                return null;
            }
        }

        [Browsable(false)]
        [ReportField("Last known IP address")]
        [DbFieldName("lastip")]
        public string LastIP
        {
            // The port suffix is trimmed both when storing and when reading, and an empty input is
            // stored as "".
            get { return lastIp.TrimPortSpecification(); }
            set { lastIp = !value.IsEmpty() ? value.TrimPortSpecification() : ""; }
        }

        [Browsable(false)]
        [ReportField("Private IP address")]
        [DbFieldName("private_ip")]
        public string PrivateIP
        {
            get { return privateIp.TrimPortSpecification(); }
            set { privateIp = !value.IsEmpty() ? value.TrimPortSpecification() : ""; }
        }

        [Browsable(false)]
        [ReportField("IP Endpoint")]
        public IPEndPoint IpEndPoint
        {
            get { return ipEndPoint; }
            set { ipEndPoint = value; }
        }

        [Browsable(false)]
        [ReportField("Connected via WebSocket")]
        [DbFieldName("using_wsrelay")]
        public bool UsingWsRelay
        {
            get { return usingWsRelay; }
            set { usingWsRelay = value; }
        }

        [Browsable(false)]
        public Version WsAgentVersion
        {
            get
            {
                // Same regex parsing and 0.0.0 fallback as the Version property, applied to the
                // WebSocket agent version string.
                Version ver = new Version(0, 0, 0);

                try
                {
                    var m = rxValidVersion.Match(wsAgentVersionString);

                    if (m.Success)
                    {
                        string major = m.Groups["major"].Value;
                        string minor = m.Groups["minor"].Value;
                        string build = m.Groups["build"].Value;
                        string revision = m.Groups["revision"].Value;

                        if (!revision.IsEmpty())
                        {
                            ver = new Version(int.Parse(major), int.Parse(minor), int.Parse(build), int.Parse(revision));
                        }
                        else
                        {
                            ver = new Version(int.Parse(major), int.Parse(minor), int.Parse(build));
                        }
                    }
                }
                catch { }

                return ver;
            }
            set
            {
                wsAgentVersionString = value.ToString();
            }
        }

        [Browsable(false)]
        [ReportField("WS Agent version")]
        [DbFieldName("version")]
        public string WsAgentVersionString
        {
            get { return wsAgentVersionString; }
            set
            {
                // As with VersionString, empty or non-matching text is stored as "0.0.0".
                if (!value.IsEmpty() && rxValidVersion.IsMatch(value))
                    wsAgentVersionString = value;
                else
                    wsAgentVersionString = ZERO_VERSION;
            }
        }

        [Browsable(false)]
        [ReportField("Using WLAN")]
        [DbFieldName("wlan")]
        public bool WLAN { get { return wlan ? true : !string.IsNullOrEmpty(WirelessMAC); } set { wlan = value; } }

        public static string CapacityToMbString(double capacity)
        {
            // Input is in kilobytes and the integer cast truncates: 2048 gives "2 MB", while
            // anything under 1024 gives 0 and an empty string.
            int mb = (int)(capacity / 1024);
            if (mb > 0)
            {
                return mb + " MB";
            }
            else
            {
                return "";
            }
        }

        public static string CapacityToString(double capacity)
        {
            int suffix = 0;
            double result = capacity;
            double tmp = 0;

            // Capacities below 1 KB yield an empty string, and so does a capacity of 0 when
            // nothing was reported.
            if (capacity < 1)
                return "";

            // Divides by 1024 while the quotient stays at least 1. For 3145728 KB: 3072 (suffix
            // 1), then 3 (suffix 2), then 3/1024 < 1 stops the loop, giving "3.00 GB".
            while (1 <= (tmp = result / 1024))
            {
                result = tmp;
                suffix++;
            }

            // KB and MB are shown with no decimals ("F00" rounds, so 1023.6 KB prints as "1024
            // KB"); GB and TB use two decimals.
            switch (suffix)
            {
                case 0: return result.ToString("F00") + " KB";
                case 1: return result.ToString("F00") + " MB";
                case 2: return result.ToString("F02") + " GB";
                case 3: return result.ToString("F02") + " TB";
            }

            // Reached when suffix is 4 or more, i.e. the value is still at least 1024 after
            // reaching TB.
            return result.ToString("F00") + " KB";
        }

        [Browsable(false)]
        [DbFieldName("hw")]
        public string HwString
        {
            get { return hwString; }
            set
            {
                try
                {
                    if (!value.IsEmpty())
                    {
                        // Expected format is "hddCap;hddFree;ramCap;ramFree". Fields beyond the
                        // fourth are ignored, and each number is parsed with the current culture.
                        string[] dia = value.Split(';');
                        if (dia.Length >= 4)
                        {
                            hddCap = Convert.ToDouble(dia[0]);
                            hddFree = Convert.ToDouble(dia[1]);
                            ramCap = Convert.ToDouble(dia[2]);
                            ramFree = Convert.ToDouble(dia[3]);
                            // hwString is only replaced once all four conversions succeed. If a
                            // later conversion throws, the values converted before it stay updated
                            // and the old hwString remains.
                            hwString = value;
                        }
                        else
                        {
                            // With fewer than four fields the numbers are zeroed, but hwString
                            // keeps its previous text.
                            hddCap = 0.0;
                            hddFree = 0.0;
                            ramCap = 0.0;
                            ramFree = 0.0;
                        }
                    }
                    else
                    {
                        hwString = "";
                        hddCap = 0.0;
                        hddFree = 0.0;
                        ramCap = 0.0;
                        ramFree = 0.0;
                    }
                }
                catch (Exception ex) { Log.LogException(ex, true); }
            }
        }

        [Browsable(false)]
        public double HDDCap
        {
            get { return hddCap; }
            set { hddCap = value; }
        }

        [Browsable(false)]
        [ReportField("Drive Capacity")]
        public string HDDCapString
        {
            get { return CapacityToString(hddCap); }
        }

        [Browsable(false)]
        public double HDDFree
        {
            get { return hddFree; }
            set { hddFree = value; }
        }

        [Browsable(false)]
        [ReportField("Drive Free Space")]
        public string HDDFreeString
        {
            // Shows free space with its share of capacity, e.g. hddFree 1048576 and hddCap 4194304
            // give "1.00 GB (25%)".
            get { return string.Format("{0} ({1:F0}%)", CapacityToString(hddFree), 100.0 * hddFree / hddCap); }
        }

        [Browsable(false)]
        public double RAMCap
        {
            get { return ramCap; }
            set { ramCap = value; }
        }

        [Browsable(false)]
        [ReportField("RAM Total")]
        public string RAMCapString
        {
            get { return CapacityToString(ramCap); }
        }

        [Browsable(false)]
        public double RAMFree
        {
            get { return ramFree; }
            set { ramFree = value; }
        }

        [Browsable(false)]
        [ReportField("RAM Free")]
        public string RAMFreeString
        {
            get { return string.Format("{0} ({1:F0}%)", CapacityToString(ramFree), 100.0 * ramFree / ramCap); }
        }

        [Browsable(false)]
        public ClientInfo Info
        {
            get { return info; }
            set
            {
                try
                {
                    // The new bag is stored first, and winVersion is re-parsed only from a
                    // non-blank OSVersion entry; without one, winVersion keeps its previous value.
                    // Exceptions are swallowed.
                    info = value;
                    if (info.ContainsKey(OSVERSION_VALUENAME) && !string.IsNullOrWhiteSpace(info[OSVERSION_VALUENAME]))
                    {
                        winVersion = WinClientVersion.Parse(info[OSVERSION_VALUENAME]);
                    }
                }
                catch { }
            }
        }

        [Browsable(false)]
        [DbFieldName("info")]
        public string InfoString
        {
            get { return null != info ? info.ToString() : ""; }
            set
            {
                // The bag is reset before parsing, so unparsable or empty text leaves an empty
                // ClientInfo rather than the old contents.
                info = new ClientInfo();
                try
                {
                    if (!value.IsEmpty())
                    {
                        // For Windows, single-line text is taken as the raw OS version string;
                        // multi-line text, and text for any other platform, goes through
                        // ClientInfo.ParseString.
                        if (platform == ClientPlatform.Windows && !value.Contains("\n"))
                        {
                            info[OSVERSION_VALUENAME] = value;
                        }
                        else
                        {
                            info.ParseString(value);
                        }

                        // Unlike the Info setter, any OSVersion key, even a blank one, is passed
                        // to WinClientVersion.Parse.
                        if (info.ContainsKey(OSVERSION_VALUENAME))
                        {
                            winVersion = WinClientVersion.Parse(info[OSVERSION_VALUENAME]);
                        }
                    }
                }
                catch { }
            }
        }

        [Browsable(false)]
        public bool PXERelayEnabled
        {
            get
            {
                bool bValue = false;
                // A parseable "PXERelayEnabled" entry in the info bag wins and is also cached into
                // the field; the setter only changes the field, so a value set here is overridden
                // on the next read while the bag holds a boolean.
                if (bool.TryParse(info[PXERELAY_VALUENAME], out bValue))
                    return pxeRelayEnabled = bValue;
                return pxeRelayEnabled;
            }
            set
            {
                pxeRelayEnabled = value;
            }
        }

        [Browsable(false)]
        public bool VNCPromptEnabled
        {
            get
            {
                bool bValue = false;
                // Same precedence as PXERelayEnabled: a boolean in the info bag overrides and
                // refreshes the stored flag.
                if (bool.TryParse(info[VNCPROMPT_VALUENAME], out bValue))
                    return vncPromptEnabled = bValue;
                return vncPromptEnabled;
            }
            set
            {
                vncPromptEnabled = value;
            }
        }

        [Browsable(false)]
        [ReportField("Registration Code")]
        [DbFieldName("reg_code")]
        public string RegistrationCode
        {
            get { return regCode; }
            // Empty input is normalised to "", and FilterProperties hides this property while it
            // is empty.
            set { regCode = !value.IsEmpty() ? value : ""; }
        }

        [Browsable(false)]
        [ReportField("Tag")]
        public string Tag
        {
            get
            {
                string t = Info[TAG_VALUENAME];
                return !t.IsEmpty() ? t : "";
            }

            set
            {
                // Non-empty values are trimmed and stored in the info bag; an empty value removes
                // the key, so the getter then returns "".
                if (!value.IsEmpty())
                    Info[TAG_VALUENAME] = value.Trim();
                else if (info.ContainsKey(TAG_VALUENAME))
                    info.Remove(TAG_VALUENAME);
            }
        }

        [DisplayName("Comment")]
        [ReportField("Comment")]
        public string Comment
        {
            get
            {
                string t = Info[COMMENT_VALUENAME];
                return !t.IsEmpty() ? t : "";
            }

            set
            {
                // Same storage rule as Tag: the value is trimmed into the info bag, and an empty
                // value deletes the "Comment" key.
                if (!value.IsEmpty())
                    Info[COMMENT_VALUENAME] = value.Trim();
                else if (info.ContainsKey(COMMENT_VALUENAME))
                    info.Remove(COMMENT_VALUENAME);
            }
        }

        [Browsable(false)]
        [DbFieldName("upgrade_server")]
        public bool IsUpgradeServer
        {
            get { return isUpgradeServer; }
            set { isUpgradeServer = value; }
        }

        [Browsable(false)]
        public string FwHostPath
        {
            get
            {
                string fwHost = Info[FW_HOST_PATH_VALUENAME];
                return !fwHost.IsEmpty() ? fwHost : "";
            }

            set
            {
                // Slashes, backslashes, spaces and tabs are trimmed from both ends, e.g. "
                // /share/fw/ " is stored as "share/fw".
                if (!value.IsEmpty())
                    Info[FW_HOST_PATH_VALUENAME] = value.Trim(new char[] { '/', '\\', ' ', '\t' });
                else if (info.ContainsKey(FW_HOST_PATH_VALUENAME))
                    info.Remove(FW_HOST_PATH_VALUENAME);
            }
        }

        [Browsable(false)]
        [DbFieldName("fwhost_enabled")]
        public bool FwHostEnabled
        {
            get { return fwHostEnabled; }
            set { fwHostEnabled = value; }
        }

        [Browsable(false)]
        [DbFieldName("supports_deferral")]
        public bool SupportsDeferral
        {
            get { return supportsDeferral; }
            set { supportsDeferral = value; }
        }

        [Browsable(true)]
        [ReportField("HTML GUI version")]
        [DbFieldName("htmlgui_version")]
        public string HtmlGuiVersion { get; set; }

        [Browsable(true)]
        [ReportField("XML Config version")]
        [DbFieldName("xmlconfig_version")]
        public string XmlConfigVersion { get; set; }

        [Browsable(true)]
        [ReportField("Supports XML Config")]
        public bool SupportsXmlConfig => TcVersionHelper.IsVersionOrLater(XmlConfigVersion, "1.0");

        [Browsable(false)]
        [DbFieldName("idle_time")]
        public int IdleTime
        {
            get { return idleTime; }
            set { idleTime = value; }
        }

        [Browsable(false)]
        public string IdleTimeString
        {
            get { return IdleTime.ToString(); }
            set
            {
                int idleTimeValue = 0;
                // Empty or non-integer text sets -1 rather than 0, so "no value" can be told apart
                // from zero idle time.
                if (!value.IsEmpty() && int.TryParse(value, out idleTimeValue))
                    IdleTime = idleTimeValue;
                else
                    IdleTime = -1;
            }
        }

        [Browsable(true)]
        public int IdleMinutes
        {
            get
            {
                // Zero and the -1 marker pass through unchanged; positive values are divided by 60
                // with integer division, so 150 gives 2.
                if (idleTime <= 0)
                    return idleTime;
                return idleTime / 60;
            }
        }

        [Browsable(true)]
        public bool IsUserBusy { get; set; }

        [Browsable(true)]
        [DisplayName("Firmware Addons")]
        public string FirmwareAddons { get => Info[nameof(FirmwareAddons)]; set => Info[nameof(FirmwareAddons)] = value; }

        [Browsable(true)]
        [ReportField("Last VDI User")]
        [DisplayName("VDI Login")]
        public string LastVdiUserLogin { get => Info[nameof(LastVdiUserLogin)]; set => Info[nameof(LastVdiUserLogin)] = value; }

        [Browsable(false)]
        public List<TemplateInfo> Templates { get; set; }

        [Browsable(true)]
        [ReportField("BIOS Model")]
        [DisplayName("BIOS Model")]
        public string BiosModel { get => Info[nameof(BiosModel)]; set => Info[nameof(BiosModel)] = value; }

        [Browsable(true)]
        [ReportField("BIOS Version")]
        [DisplayName("BIOS Version")]
        public string BiosVersion { get => Info[nameof(BiosVersion)]; set => Info[nameof(BiosVersion)] = value; }

        [Browsable(true)]
        [ReportField("License Type")]
        [DisplayName("License Type")]
        public RposLicenseType LicenseType { get => Enum.TryParse(this.Info[nameof(LicenseType)], out RposLicenseType val) ? val : RposLicenseType.NONE; set => this.Info[nameof(LicenseType)] = ((int)value >= 1 && (int)value <= 2) ? value.ToString() : ""; }

        #endregion

        #region Methods

        public bool Match(string criteria)
        {
            // Accepts "name op value" with ==, =, != or a '<' followed by one or more '>'. The
            // value keeps optional quotes around word characters only, so "name='lobby pc'"
            // captures "'lobby" and compares against "lobby". The pattern is unanchored, so any
            // text after the first such expression is ignored.
            Regex rxCriteria1 = new Regex(@"(?<name>\w+)\s*(?<op>==|=|!=|<>+)\s*(?<value>['""]*\w*['""]*)");
            Match m = rxCriteria1.Match(criteria);
            if (m.Success)
            {
                string propName = m.Groups["name"].Value;
                string op = m.Groups["op"].Value;
                string value = m.Groups["value"].Value;
                // Uses this instance's filtered list, so properties FilterProperties hides, such
                // as Alive or an empty Tag, cannot be matched.
                PropertyDescriptorCollection pds = this.GetProperties();

                foreach (PropertyDescriptor pd in pds)
                {
                    // Name and display name are compared for equality or as a prefix, so one
                    // criterion can hit several properties, e.g. "ip" reaches IP, IpAsUint and
                    // IpAsVersion, and the first hit that satisfies the operator returns true.
                    if (pd.Name.EqualsIgnoreCase(propName) || pd.Name.StartsWith(propName, StringComparison.OrdinalIgnoreCase) || pd.DisplayName.EqualsIgnoreCase(propName) || pd.DisplayName.StartsWith(propName, StringComparison.OrdinalIgnoreCase))
                    {
                        string propValue = Convert.ToString(pd.GetValue(this));
                        // A quoted value means exact equality ignoring case once the quotes are
                        // trimmed; an unquoted value means substring containment.
                        if (value.StartsWith("'") || value.StartsWith("\""))
                        {
                            if (op.Equals("=") || op.Equals("=="))
                            {
                                if (propValue.Equals(value.Trim(new char[] { '\'', '"' }), StringComparison.OrdinalIgnoreCase))
                                    return true;
                            }
                            if (op.Equals("!=") || op.Equals("<>"))
                            {
                                if (!propValue.Equals(value.Trim(new char[] { '\'', '"' }), StringComparison.OrdinalIgnoreCase))
                                    return true;
                            }
                        }
                        else
                        {
                            // The value may be empty ("Tag=" matches the pattern), and every
                            // string contains "", so such an equality criterion returns true for
                            // any matching property.
                            if (op.Equals("=") || op.Equals("=="))
                            {
                                if (propValue.Contains(value, StringComparison.OrdinalIgnoreCase))
                                    return true;
                            }

                            if (op.Equals("!=") || op.Equals("<>"))
                            {
                                if (!propValue.Contains(value, StringComparison.OrdinalIgnoreCase))
                                    return true;
                            }
                        }
                    }
                }

                return false;
            }
            else
            {
                // Without an operator, the criterion is a case-insensitive free-text search across
                // identity, address, version, domain, group and platform fields, e.g. "10.0" hits
                // any client whose IP or last IP contains it.
                if (MAC.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        IP.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        LastIP.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        Name.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        Model.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        VersionString.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        DomainName.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        GroupName.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        Platform.GetDisplayName().Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                        PlatformName.Contains(criteria, StringComparison.OrdinalIgnoreCase)) { return true; }

                return false;
            }
        }

        public bool HasIP()
        {
            IPAddress tempIP = null;
            // True only when IP parses as an address; the default "Unknown" gives false.
            if (IPAddress.TryParse(ip, out tempIP))
                return true;
            else
                return false;
        }

        #region ICloneable Members

        public object Clone()
        {
            // Starts with a shallow copy, so reference fields are at first shared with the source.
            // Each descriptor reported writable then has its setter run again with the source
            // value. Because TypeDescriptor uses this class's own GetProperties, only the filtered
            // set takes part, and setters that parse text (InfoString, HwString) rebuild state
            // while setters that just store a reference leave it shared.
            var clonedObj = (ThinClient)MemberwiseClone();
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
            {
                if (!prop.IsReadOnly)
                {
                    prop.SetValue(clonedObj, prop.GetValue(this));
                }
            }
            return clonedObj;
        }

        #endregion

        #region IEquatable<ThinClient> Members


        public bool MemeberwiseEquals(ThinClient other)
        {
            if (other == (ThinClient)null)
                return false;

            // Compares stored and derived values, including TemplateName, ImageVersion, Tag and
            // Comment. Alive, Locked, Username, IdleTime, HDDFree and RAMFree are not compared, so
            // online state and live usage changes do not count as a difference. IpEndPoint is
            // compared with ==, which for IPEndPoint compares references.
            return (this.Id.EqualsIgnoreCase(other.Id) &&
                    this.Name.EqualsIgnoreCase(other.Name) &&
                    this.Platform == other.Platform &&
                    this.Model.EqualsIgnoreCase(other.Model) &&
                    this.AgentType == other.AgentType &&
                    this.VersionString.EqualsIgnoreCase(other.VersionString) &&
                    this.GroupId == other.GroupId &&
                    this.GroupName.EqualsIgnoreCase(other.GroupName) &&
                    this.TemplateName.EqualsIgnoreCase(other.TemplateName) &&
                    this.TemplateAppliedDate == other.TemplateAppliedDate &&
                    this.ImageVersion.EqualsIgnoreCase(other.ImageVersion) &&
                    this.WindowsVersion == other.WindowsVersion &&
                    this.DomainMembership == other.DomainMembership &&
                    this.DomainName.EqualsIgnoreCase(other.DomainName) &&
                    this.EWFState == other.EWFState &&
                    this.Authorized == other.Authorized &&
                    this.FtTimestamp == other.FtTimestamp &&
                    this.MAC.EqualsIgnoreCase(other.MAC) &&
                    this.IP.EqualsIgnoreCase(other.IP) &&
                    this.LastIP.EqualsIgnoreCase(other.LastIP) &&
                    this.PrivateIP.EqualsIgnoreCase(other.PrivateIP) &&
                    this.IpEndPoint == other.IpEndPoint &&
                    this.UsingWsRelay == other.UsingWsRelay &&
                    this.WsAgentVersionString.EqualsIgnoreCase(other.WsAgentVersionString) &&
                    this.WLAN == other.WLAN &&
                    this.HDDCap == other.HDDCap &&
                    this.RAMCap == other.RAMCap &&
                    this.PXERelayEnabled == other.PXERelayEnabled &&
                    this.VNCPromptEnabled == other.VNCPromptEnabled &&
                    this.RegistrationCode.EqualsIgnoreCase(other.RegistrationCode) &&
                    this.Tag.EqualsIgnoreCase(other.Tag) &&
                    this.Comment.EqualsIgnoreCase(other.Comment) &&
                    this.IsUpgradeServer == other.IsUpgradeServer &&
                    this.FwHostEnabled == other.FwHostEnabled &&
                    this.SupportsDeferral == other.SupportsDeferral &&
                    this.HtmlGuiVersion.EqualsIgnoreCase(other.HtmlGuiVersion) &&
                    this.XmlConfigVersion.EqualsIgnoreCase(other.XmlConfigVersion) &&
                    this.IsUserBusy == other.IsUserBusy);
        }

        #endregion

        #region IEquatable<ThinClient> Members

        public override bool Equals(object obj)
        {
            // The reference check covers the same-instance case cheaply; any other ThinClient goes
            // through the typed Equals.
            if (object.ReferenceEquals(this, obj))
                return true;

            if (obj is ThinClient)
                return this.Equals(obj as ThinClient);

            return false;
        }

        public bool Equals(ThinClient other)
        {
            if (object.ReferenceEquals(this, other))
                return true;

            // This goes through the overloaded operator, which checks ReferenceEquals first, so it
            // does not call back into Equals.
            if (other == (ThinClient)null)
                return false;

            // Identity is the Id ignoring case plus GroupId: "abc" in group 3 equals "ABC" in
            // group 3 but not "abc" in group 4, even though both have the same hash code.
            if (this.Id.EqualsIgnoreCase(other.Id))
                return this.GroupId.Equals(other.GroupId);

            return false;
        }

        #endregion

        #region Operator overloads

        public static bool operator ==(ThinClient a, ThinClient b)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            // Reached only with two distinct non-null instances, so Equals applies the Id and
            // GroupId rule.
            return a.Equals(b);
        }

        public static bool operator !=(ThinClient a, ThinClient b)
        {
            return !(a == b);
        }

        /// <summary>
        /// The hash is built from Id alone, ignoring case as Equals does, without GroupId.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Id);
        }

        #endregion

        public override string ToString()
        {
            // Uses the raw lastIp field, e.g. "Lobby" (abc), 10.0.0.5.
            return string.Format("\"{0}\" ({1}), {2}", name, id, lastIp);
        }
        #endregion

        #region ICustomTypeDescriptor Members
        public AttributeCollection GetAttributes()
        {
            // Passing true makes TypeDescriptor skip this object's own ICustomTypeDescriptor
            // implementation; without it these calls would come back into the same methods and
            // recurse.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Builds the per-instance property list: each descriptor is wrapped in an
        /// EditablePropertyDescriptor so its attributes can be changed for this object only.
        /// Properties are then hidden or relabelled according to connection type, platform and
        /// which values are present.
        /// </summary>
        protected PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection propCollection)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in propCollection)
            {
                EditablePropertyDescriptor newProp = new EditablePropertyDescriptor(pd);
                if (newProp.Name.Equals("Alive")) continue;
                // IpEndPoint and the WebSocket agent version are listed only for clients connected
                // through the WebSocket relay.
                if (newProp.Name.Equals("IpEndPoint") && !this.UsingWsRelay) continue;
                if (newProp.Name.Equals("WsAgentVersionString") && !this.UsingWsRelay) continue;
                if (newProp.Name.Equals("TimestampString"))
                {
                    // Last-response time is moved into the Status category with an Online or
                    // Offline suffix, e.g. "Status: Offline", so the category header shows the
                    // connection state.
                    newProp[typeof(CategoryAttribute)] = new CategoryAttribute(CATEGORY_STATUS + (Alive ? ": Online" : ": Offline"));
                }

                // The template category is listed only for Linux clients with a stored template
                // name; PHAROS clients are excluded here even though TemplateName also serves
                // them.
                if (newProp.Category.Equals(CATEGORY_TEMPLATE_INFO) && !(this.Platform == ClientPlatform.Linux && !this.template_name.IsEmpty())) continue;
                if (newProp.Name.Equals("RegistrationCode") && this.RegistrationCode.IsEmpty()) continue;
                if (newProp.Name.Equals("Tag") && this.Tag.IsEmpty()) continue;

                if (this.Platform == ClientPlatform.Windows)
                {
                    if (newProp.Name.Equals("VersionString"))
                        newProp[typeof(DisplayNameAttribute)] = new DisplayNameAttribute("Agent version");
                    else if (newProp.Name.Equals("DomainName"))
                    {
                        // DomainName is hidden for membership values ordered below Domain; the
                        // rest are labelled "Domain name" for Domain and "Workgroup name" for any
                        // value above it.
                        if (this.DomainMembership < DomainMembership.Domain) continue;
                        newProp[typeof(DisplayNameAttribute)] = new DisplayNameAttribute(this.DomainMembership == DomainMembership.Domain ? "Domain name" : "Workgroup name");
                    }
                }
                else
                {
                    // Non-Windows clients lose the whole Windows information category, and their
                    // version is labelled as firmware rather than agent version.
                    if (newProp.Category.Equals(CATEGORY_WININFO)) continue;
                    if (newProp.Name.Equals("VersionString"))
                        newProp[typeof(DisplayNameAttribute)] = new DisplayNameAttribute("Firmware version");
                }

                list.Add((PropertyDescriptor)newProp);
            }

            return new PropertyDescriptorCollection(list.ToArray());
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Both overloads apply the same filter, so a property grid that passes attribute
            // filters sees the same hiding and relabelling.
            return this.FilterProperties(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return this.FilterProperties(TypeDescriptor.GetProperties(this, true));
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion

        public static XmlConfigPlatform GetXmlConfigPlatform(string modelString)
        {
            if (!string.IsNullOrWhiteSpace(modelString))
            {
                // Anchored and case-insensitive: either a two-digit hardware prefix with no dash,
                // or RPOS/PKOS with an optional dash, then a two-digit model code, optional "TAA",
                // optional Q and D, one letter from C, M, R, O, V, and any remaining text.
                Regex rx = new Regex(@"^(?:(?'hw_prefix'\d{2})|(?'pkos_type'RPOS|PKOS)-?)(?'mod_code'\d{2})(?:TAA)?(?:Q?D?(?'nos_type'[CMROV]))?(?'ext'.*)$", RegexOptions.IgnoreCase);
                Match m = rx.Match(modelString);
                if (m.Success)
                {
                    var modExt = m.Groups["ext"].Value;
                    var pkosType = m.Groups["pkos_type"].Value;
                    if (!string.IsNullOrEmpty(pkosType))
                    {
                        // The captured RPOS or PKOS text is mapped to the enum member of the same
                        // name, ignoring case, so "pkos-72" yields PKOS.
                        return (XmlConfigPlatform)System.Enum.Parse(typeof(XmlConfigPlatform), pkosType, true);
                    }
                    else
                    {
                        var modCode = m.Groups["mod_code"].Value;
                        if (!string.IsNullOrEmpty(modCode))
                        {
                            // Model codes 02 and 72 are PKOS whatever letter follows, e.g. "1072C"
                            // gives PKOS.
                            if (modCode.Equals("02") || modCode.Equals("72"))
                            {
                                return XmlConfigPlatform.PKOS;
                            }
                            else
                            {
                                // Upper-cased because the regex accepts lowercase letters: "1048c"
                                // gives NOS_C, "1048QDV" gives NOS_V, and "1048R" gives NOS_M.
                                var nosType = m.Groups["nos_type"].Value?.ToUpper();
                                if (!string.IsNullOrEmpty(nosType))
                                {
                                    switch (nosType)
                                    {
                                        case "C":
                                            return XmlConfigPlatform.NOS_C;
                                        case "M":
                                        case "R":
                                            return XmlConfigPlatform.NOS_M;
                                        case "O":
                                        case "V":
                                            return XmlConfigPlatform.NOS_V;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returned for blank or non-matching input and for codes with no recognised letter,
            // e.g. "1048" or "1048X".
            return XmlConfigPlatform.None;
        }
    }
}
