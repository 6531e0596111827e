/*
 * Holds one managed thin client's state for storage, reports, property-grid display and search.
 * Attribute-tagged properties map fields to database columns and report columns, and several
 * setters check or parse their input before storing it. The ClientInfo key/value store sits beside
 * the plain fields: Tag, Comment, FwHostPath and the PXE/VNC flags live in it, and its OS version
 * entry fills WindowsVersion. ParseExtendedInfoAndRemove reads a JSON "ExtendedInfo" entry into
 * wireless, license, template, VDI and BIOS properties, then shrinks that entry. The
 * ICustomTypeDescriptor members filter and relabel properties for each instance, and Match and
 * Clone also work through that filtered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class ThinClient : ICloneable, IEquatable<ThinClient>, ICustomTypeDescriptor
    {
        /// <summary>
        /// Not anchored, so the first "d.d.d" run anywhere in the string is taken. After the build
        /// number it allows an optional dot, any letters and optional revision digits. For example,
        /// "12.5.1.b34" gives major 12, minor 5, build 1, revision 34, and "11.2.0" leaves revision
        /// empty.
        /// </summary>
        public static readonly Regex rxValidVersion = new Regex(@"(?<major>\d+)\.(?<minor>\d+)\.(?<build>\d+)\.?[a-zA-Z]*(?<revision>\d+)*");
        protected static string[] FIELDS = new string[] { "CE/Linux serial number" };

        public const string UNKNOWN_VALUE = "Unknown";

        /// <summary>
        /// Each category value has a different count of leading tab characters, six for General
        /// down to two for Status. The tabs are part of the value, so comparisons such as those in
        /// FilterProperties must use these constants and not the bare words.
        /// </summary>
        public const string CATEGORY_GENERAL = "\t\t\t\t\t\tGeneral";
        public const string CATEGORY_TEMPLATE_INFO = "\t\t\t\t\tTemplate Configuration";
        public const string CATEGORY_WININFO = "\t\t\t\t\tWindows Information";
        public const string CATEGORY_NETWORK = "\t\t\t\tNetwork";
        public const string CATEGORY_HARDWARE = "\t\t\tResources";
        public const string CATEGORY_STATUS = "\t\tStatus";

        public const string XP_AGENT_DMP = "<XP_AGENT_SECRET>";

        public const string TIMESTAMP_VALUENAME = "timestamp";
        public const string OSVERSION_VALUENAME = "OSVersion";
        public const string WIN_MODEL_VALUENAME = "Model";
        public const string PXERELAY_VALUENAME = "PXERelayEnabled";
        public const string VNCPROMPT_VALUENAME = "VNCPromptEnabled";
        public const string COMMENT_VALUENAME = "Comment";
        public const string FW_HOST_PATH_VALUENAME = "FwHostPath";
        public const string TAG_VALUENAME = "Tag";

        public const string ZERO_VERSION = "0.0.0";

        [Browsable(false)]
        [ReportField("ID String")]
        [DbFieldName("id")]
        public string Id { get { return id; } set { id = value; } }

        /// <summary>
        /// Id and GroupId together decide identity in Equals, and the hash code comes from Id
        /// alone.
        /// </summary>
        protected string id = "";
        
        [DbFieldName("name")]
        [ReportField("Name")]
        [Browsable(false)]
        public string Name { get { return name; } set { name = value; } }
        protected string name = UNKNOWN_VALUE;

        [DbFieldName("platform")]
        [Browsable(false)]
        public ClientPlatform Platform { get { return platform; } set { platform = value; } }
        protected ClientPlatform platform;

        [Browsable(false)]
        public string PlatformName
        {
            // Windows clients with a parsed WindowsVersion report its short name. Linux clients
            // are sorted by the model code inside Model and the major version from Version. Any
            // other case falls back to the enum display name.
            get
            {
                if (Platform == ClientPlatform.Windows && null != WindowsVersion)
                    return WindowsVersion.ShortName;

                if (Platform == ClientPlatform.Linux)
                {
                    // hw_code tries two digits first and otherwise takes a run of word characters,
                    // so "4800C" gives model_code "00" and "NOS-48" gives model_code "48".
                    // Backtracking lets "PKOS72" split into "PKOS" and "72". The pattern is not
                    // anchored and matches most models that contain two digits after a word
                    // character.
                    var rx = new Regex(@"(?<hw_code>(\d{2}|\w+))-?(?<model_code>\d{2})(?<variant_code>\w*)");
                    var match = rx.Match(Model);
                    if (match.Success)
                    {
                        // A code such as "48" only maps to a platform name together with a
                        // matching major version. "48" with major 16 gives NOS, and "48" with
                        // major 14 breaks out of the switch.
                        switch (match.Groups["model_code"].Value)
                        {
                            case "00":
                                if (TcVersionHelper.IsMajor(Version, 12))
                                    return LinuxPlatform.TBT.ToString();
                                break;

                            case "48":
                                if (TcVersionHelper.IsMajor(Version, 10, 11))
                                    return LinuxPlatform.NOS.ToString();
                                if (TcVersionHelper.IsMajor(Version, 16))
                                    return LinuxPlatform.NOS.ToString();
                                break;

                            case "02":
                            case "72":
                                if (TcVersionHelper.IsMajor(Version, 12))
                                    return LinuxPlatform.PKOS.ToString();
                                if (TcVersionHelper.IsMajor(Version, 16))
                                    return LinuxPlatform.PKOS.ToString();
                                break;
                        }

                        // Once the regex has matched, an unmapped code or version returns the
                        // generic display name here. The StartsWith checks below run only when the
                        // regex found no match at all, for example for the default "Unknown".
                        return EnumHelper.GetDisplayName(Platform);
                    }

                    if (Model.StartsWith(LinuxPlatform.NOS.ToString(), StringComparison.OrdinalIgnoreCase))
                        return LinuxPlatform.NOS.ToString();

                    if (Model.StartsWith(LinuxPlatform.PKOS.ToString(), StringComparison.OrdinalIgnoreCase))
                        return LinuxPlatform.PKOS.ToString();

                }

                return EnumHelper.GetDisplayName(Platform);
            }
        }

        [DisplayName("Platform")]
        [Browsable(false)]
        [ReportField("Platform")]
        public string PlatformFullName
        {
            get
            {
                // For Windows clients the full product name is preferred over the short name. All
                // other platforms reuse PlatformName unchanged.
                if (Platform == ClientPlatform.Windows)
                    return WindowsVersion != null ? WindowsVersion.ProductName : EnumHelper.GetDisplayName(Platform);

                return PlatformName;
            }
        }

        [DbFieldName("type")]
        [ReportField("Model")]
        [Browsable(false)]
        public string Model { get { return model; } set { model = value; } }
        protected string model = UNKNOWN_VALUE;
        
        [Browsable(false)]
        [DbFieldName("agent")]
        public AgentType AgentType { get { return agentType; } set { agentType = value; } }
        protected AgentType agentType;

        [Browsable(false)]
        public Version Version
        {
            get
            {
                // The result is rebuilt from versionString on every read, and anything that fails
                // to parse yields 0.0.0. An int.Parse overflow on a very long digit run throws
                // inside the try and is swallowed, so it also gives 0.0.0.
                var value = new Version(0, 0, 0);
                try
                {
                    var match = rxValidVersion.Match(this.versionString);
                    if (match.Success)
                    {
                        string major = match.Groups["major"].Value;
                        string minor = match.Groups["minor"].Value;
                        string build = match.Groups["build"].Value;
                        string revision = match.Groups["revision"].Value;

                        // Version has separate three-part and four-part constructors, so the
                        // revision is only passed when the regex captured digits for it.
                        if (!revision.IsEmpty())
                            value = new Version(int.Parse(major), int.Parse(minor), int.Parse(build), int.Parse(revision));
                        else
                            value = new Version(int.Parse(major), int.Parse(minor), int.Parse(build));
                    }
                }
                catch { }

                return value;
            }

            // The setter writes the field directly and does not go through VersionString's check.
            // Version.ToString always yields dotted digits that rxValidVersion accepts.
            set { this.versionString = value.ToString(); }
        }

        /// <summary>
        /// Both this default and the ZERO_VERSION fallback read back as Version 0.0.0.
        /// </summary>
        protected string versionString = @"0.0.0";

        [Browsable(false)]
        [ReportField("Agent/Firmware Version")]
        [DbFieldName("vers")]
        public string VersionString
        {
            get { return versionString; }
            set
            {
                // Input that is empty or has no "d.d.d" run is replaced by ZERO_VERSION. A valid
                // value is stored exactly as given, with any prefix or suffix, and Version
                // extracts the numbers again when read.
                if (!value.IsEmpty() && rxValidVersion.IsMatch(value))
                    versionString = value;
                else
                    versionString = ZERO_VERSION;
            }
        }

        [Browsable(false)]
        [DbFieldName("grpId")]
        public int GroupId { get { return grpId; } set { grpId = value; } }
        protected int grpId;

        [Browsable(false)]
        [ReportField("Group Name")]
        [DbFieldName("grpName")]
        public string GroupName { get { return grpName; } set { grpName = value; } }
        protected string grpName = "";

        [Browsable(false)]
        [DbFieldName("template_name")]
        public string template_name { get; set; }
        
        [Browsable(false)]
        [ReportField("Configuration Template")]
        public string TemplateName
        {
            // The name is shown only for Linux clients. An 18-digit run, with an optional single
            // marker character before it, is removed wherever it appears, so
            // "Office~123456789012345678" shows as "Office".
            get { return Platform == ClientPlatform.Linux && !StringExtensions.IsEmpty(template_name) ? Regex.Replace(template_name, @"[~�]?\d{18}", "") : ""; }
        }

        [DbFieldName("template_date")]
        [Browsable(false)]
        public string TemplateAppliedDateString
        {
            // Returns text only for Linux clients that have a date, formatted with the current
            // culture by the nullable DateTime's ToString.
            get { return Platform == ClientPlatform.Linux && templateAppliedDate.HasValue ? templateAppliedDate.ToString() : ""; }   
            set
            {
                DateTime dt;
                // Text that TryParse rejects clears the stored date and does not keep the old one.
                // Parsing uses the current culture, so the same culture is needed to read back
                // what the getter wrote.
                if (!StringExtensions.IsEmpty(value) && DateTime.TryParse(value, out dt))
                    templateAppliedDate = dt;
                else
                    templateAppliedDate = null;
            }
        }

        [ReportField("Template Applied Date")]
        [Browsable(false)]
        public DateTime? TemplateAppliedDate
        {
            // The stored date is kept for any platform, but it is only exposed for Linux. The copy
            // constructor reads it through this getter, so a copy of a non-Linux client starts
            // without a date.
            get { return Platform == ClientPlatform.Linux ? templateAppliedDate : null; }
            set { templateAppliedDate = value; }
        }

        protected DateTime? templateAppliedDate;

        [Browsable(false)]
        [ReportField("Windows Image Version")]
        public string ImageVersion { get; protected set; } = "";

        [Browsable(false)]
        [DbFieldName("image_version")]
        public string ImageVersionDb { get { return imageVersionDb; } set { imageVersionDb = value; } }
        protected string imageVersionDb = "";

        [Browsable(false)]
        public WinClientVersion WindowsVersion { get { return winVersion; } set { winVersion = value; } }
        protected WinClientVersion winVersion;

        [Browsable(false)]
        [ReportField("Active Username")]
        public string Username { get { return userName; } set { userName = value; } }
        protected string userName = UNKNOWN_VALUE;

        [ReportField("Last Applied Template")]
        [Browsable(false)]
        public string LastAppliedTemplate { get; set; } = String.Empty;

        [ReportField("Domain Membership")]
        [Browsable(false)]
        [DbFieldName("domain_membership")]
        public DomainMembership DomainMembership { get { return domainMembership; } set { domainMembership = value; } }
        protected DomainMembership domainMembership;

        [Browsable(false)]
        [DbFieldName("domain_name")]
        [ReportField("Domain/Workgroup Name")]
        public string DomainName { get { return domainName; } set { domainName = value; } }
        protected string domainName = "";

        [DbFieldName("ewf")]
        [Browsable(false)]
        public EWFState EWFState { get { return ewfState; } set { ewfState = value; } }
        protected EWFState ewfState = EWFState.NotAvailable;

        [ReportField("EWF State")]
        [Browsable(false)]
        public string EWFStateString
        {
            get { return EnumHelper.GetDisplayName(this.EWFState); }
        }

        [DbFieldName("ewf_state_string")]
        [Browsable(false)]
        public string EWFStateStringDb { get { return ewfStateStringDb; } set { ewfStateStringDb = value; } }
        protected string ewfStateStringDb = "";

        [Browsable(false)]
        [ReportField("Online")]
        [DbFieldName("alive")]
        public bool Alive { get { return alive; } set { alive = value; } }
        protected bool alive;

        [DbFieldName("authorized")]
        [Browsable(false)]
        public bool Authorized { get { return authorized; } set { authorized = value; } }
        protected bool authorized;

        [Browsable(false)]
        public bool Locked { get { return locked; } set { locked = value; } }
        protected bool locked;

        [Browsable(false)]
        [DbFieldName("lockId")]
        public string DbLockId
        {
            // The database lock column holds the id of the client it locks. Reading gives our own
            // id when locked and an empty string otherwise.
            get { return !locked ? "" : id; }
            // A row counts as locked only when its lock id equals this client's id, ignoring case.
            // Any other value, empty or null, clears the lock, so Id must be set before this
            // column is loaded.
            set { locked = !string.IsNullOrEmpty(value) && id.EqualsIgnoreCase(value); }
        }

        [Browsable(false)]
        public ThinClientStatus Status
        {
            get
            {
                // A WebSocket relay connection takes precedence over authorization: a relayed
                // client reports WsClientOnline or WsClientOffline whatever Authorized holds.
                // Otherwise the status is online or offline combined with owned or not owned.
                if (alive)
                    return usingWsRelay ? ThinClientStatus.WsClientOnline : authorized ? ThinClientStatus.OnlineOwned : ThinClientStatus.OnlineNotOwned;
                return usingWsRelay ? ThinClientStatus.WsClientOffline : authorized ? ThinClientStatus.OfflineOwned : ThinClientStatus.OfflineNotOwned;
            }
        }

        [DbFieldName("time_stamp")]
        [Browsable(false)]
        public long FtTimestamp { get { return ftTimestamp; } set { ftTimestamp = value; } }
        protected long ftTimestamp;

        [Browsable(false)]
        public DateTime Timestamp
        {
            get
            {
                DateTime dt = DateTime.MinValue;

                try
                {
                    // A positive stored FILETIME wins and is converted to local time. Values out
                    // of FromFileTime's range throw and end up as MinValue through the catch.
                    if (ftTimestamp > 0)
                        if ((dt = DateTime.FromFileTime(ftTimestamp)) < DateTime.MaxValue)
                            return dt;

                    // With no stored value, the "timestamp" entry in Info is parsed as a FILETIME
                    // and cached into ftTimestamp, so later reads and TimestampString use it
                    // without going back to Info.
                    if (!string.IsNullOrWhiteSpace(Info[TIMESTAMP_VALUENAME]))
                        if (long.TryParse(Info[TIMESTAMP_VALUENAME], out var value))
                            return DateTime.FromFileTime(ftTimestamp = value);
                }
                catch { }

                return DateTime.MinValue;
            }
            // MinValue and MaxValue are ignored rather than stored, so assigning either leaves the
            // previous timestamp in place.
            set{ if (value > DateTime.MinValue && value < DateTime.MaxValue) ftTimestamp = value.ToFileTime(); }
        }

        [ReportField("Last Responded")]
        [Browsable(false)]
        public string TimestampString
        {
            get
            {
                // Reads only ftTimestamp and not the Info fallback, so it stays empty until
                // Timestamp has been read or FtTimestamp assigned.
                if (ftTimestamp > 0 && DateTime.FromFileTime(ftTimestamp) < DateTime.MaxValue)
                {
                    try
                    {
                        var dt = DateTime.FromFileTime(ftTimestamp);
                        return dt.ToString();
                    }
                    catch (Exception ex)
                    {
                        Log.LogException(Level.Debug, ex, true);
                    }
                }

                return "";
            }
        }

        [Browsable(false)]
        [ReportField("MAC Address")]
        [DbFieldName("mac")]
        public string MAC { get { return mac; } set { mac = value; } }
        protected string mac = "";

        [ReportField("Wireless MAC Address")]
        [Browsable(false)]
        public string WirelessMAC { get; protected set; } = string.Empty;
        
        [ReportField("Wireless Connected")]
        [Browsable(false)]
        public bool? WirelessConnected { get; protected set; }

        [ReportField("Wireless IP Address")]
        [Browsable(false)]
        public string WirelessIP { get; protected set; } = string.Empty;

        [Browsable(false)]
        [ReportField("IP Address")]
        public string IP { get { return ip; } set { ip = value; } }
        protected string ip = UNKNOWN_VALUE;

        [Browsable(false)]
        public uint IpAsUint
        {
            get
            {
                return NetUtils.IPv4StringToUint(
                    new string(ip.TakeWhile(c => !c.Equals(':')).ToArray())
                );
            }
        }

        [Browsable(false)]
        public Version IpAsVersion
        {
            get
            {
                if (alive)
                {
                    var ipString = new string(ip.TakeWhile(c => !c.Equals(':')).ToArray());
                    Version value;
                    if (Version.TryParse(ipString, out value))
                        return value;
                }

                return null;
            }
        }

        [DbFieldName("lastip")]
        [ReportField("Last known IP address")]
        [Browsable(false)]
        public string LastIP { get { return lastIp.TrimPortSpecification(); } set { lastIp = !value.IsEmpty() ? value.TrimPortSpecification() : ""; } }
        protected string lastIp = UNKNOWN_VALUE;

        [ReportField("IP address of alive client")]
        [Browsable(false)]
        [DbFieldName("ipaddress")]
        public string IpAddress { get { return ipAddress.TrimPortSpecification(); } set { ipAddress = !value.IsEmpty() ? value.TrimPortSpecification() : ""; } }
        protected string ipAddress = "Unknown";

        [ReportField("Private IP address")]
        [DbFieldName("private_ip")]
        [Browsable(false)]
        public string PrivateIP { get { return privateIp.TrimPortSpecification(); } set { privateIp = !value.IsEmpty() ? value.TrimPortSpecification() : ""; } }
        protected string privateIp = "";

        [Browsable(false)]
        [ReportField("IP Endpoint")]
        public IPEndPoint IpEndPoint { get { return ipEndPoint; }  set { ipEndPoint = value; } }
        protected IPEndPoint ipEndPoint;

        [DbFieldName("using_wsrelay")]
        [ReportField("Connected via WebSocket")]
        [Browsable(false)]
        public bool UsingWsRelay { get { return usingWsRelay; } set { usingWsRelay = value; } }
        protected bool usingWsRelay;

        [Browsable(false)]
        public Version WsAgentVersion
        {
            get
            {
                var value = new Version(0, 0, 0);
                try
                {
                    var match = rxValidVersion.Match(this.wsAgentVersionString);
                    if (match.Success)
                    {
                        string major = match.Groups["major"].Value;
                        string minor = match.Groups["minor"].Value;
                        string build = match.Groups["build"].Value;
                        string revision = match.Groups["revision"].Value;

                        if (!revision.IsEmpty())
                            value = new Version(int.Parse(major), int.Parse(minor), int.Parse(build), int.Parse(revision));
                        else
                            value = new Version(int.Parse(major), int.Parse(minor), int.Parse(build));
                    }
                }
                catch { }
                return value;
            }

            set { this.wsAgentVersionString = value.ToString(); }
        }

        protected string wsAgentVersionString = @"0.0.0";

        [Browsable(false)]
        [ReportField("WS Agent version")]
        [DbFieldName("version")]
        public string WsAgentVersionString
        {
            get { return wsAgentVersionString; }
            set
            {
                if (!value.IsEmpty() && rxValidVersion.IsMatch(value))
                    wsAgentVersionString = value;
                else
                    wsAgentVersionString = ZERO_VERSION;
            }
        }

        [ReportField("Using WLAN")]
        [DbFieldName("wlan")]
        [Browsable(false)]
        public bool WLAN { get { return wlan || !String.IsNullOrEmpty(this.WirelessMAC); } set { wlan = value; } }
        protected bool wlan;

        public static string CapacityToMbString(double capacity)
        {
            // Takes KB and truncates to whole MB, so 2047 gives "1 MB" and anything under 1024
            // gives an empty string.
            int value = (int)(capacity / 1024);
            return value > 0 ? value + " MB" : "";
        }

        public static string CapacityToString(double capacity)
        {
            int filesizeType = 0;
            double capacityHumanUnit = capacity;
            double checkHumanUnit;

            // Input is in KB, and values below 1 give an empty string. The loop divides by 1024
            // while the result stays at least 1. For example, 500 gives "500 KB", 2048 gives "2
            // MB", and 3,145,728 gives "3.00 GB". Only GB and TB keep decimals.
            if (capacity < 1)
                return "";

            // checkHumanUnit holds the next larger unit; the loop moves up only while that value
            // is still at least 1, and filesizeType counts the divisions.
            for (filesizeType = 0; 1 <= (checkHumanUnit = capacityHumanUnit / 1024); filesizeType++)
                capacityHumanUnit = checkHumanUnit;

            // "F00" formats like "F0", with no decimals. For example 1600 KB becomes 1.5625 MB and
            // shows as "2 MB".
            switch (filesizeType)
            {
                case 0:
                    return capacityHumanUnit.ToString("F00") + " KB";
                case 1:
                    return capacityHumanUnit.ToString("F00") + " MB";
                case 2:
                    return capacityHumanUnit.ToString("F02") + " GB";
                case 3:
                    return capacityHumanUnit.ToString("F02") + " TB";
                default:
                    return capacityHumanUnit.ToString("F00") + " KB";
            }
        }

        [Browsable(false)]
        [DbFieldName("hw")]
        public string HwString
        {
            get { return hwString; }
            set
            {
                // A parse failure is logged and not rethrown. Fields assigned before the failing
                // item keep their new values, and hwString keeps its old text.
                try
                {
                    if (!value.IsEmpty())
                        {
                        string[] hwItems = value.Split(';');

                        // hwString is only replaced when all four numbers parse.
                        if (hwItems.Length >= 4)
                        {
                            hddCap = Convert.ToDouble(hwItems[0]);
                            hddFree = Convert.ToDouble(hwItems[1]);

                            ramCap = Convert.ToDouble(hwItems[2]);
                            ramFree = Convert.ToDouble(hwItems[3]);

                            hwString = value;
                        }
                        else
                        {
                            // With fewer than four items the four numbers are zeroed but hwString
                            // is left as it was.
                            hddCap = 0;
                            hddFree = 0;
                            ramCap = 0;
                            ramFree = 0;
                        }
                    }
                    else
                    {
                        hwString = "";
                        hddCap = 0;
                        hddFree = 0;
                        ramCap = 0;
                        ramFree = 0;
                    }
                }
                catch (Exception ex) { Log.LogException(ex, true); }
            }
        }
        protected string hwString = "";

        [Browsable(false)]
        [DbFieldName("hdd_cap")]
        public double HDDCap
        {
            get { return hddCap; }
            set
            {
                hddCap = value;
            }
        }

        [ReportField("Drive Capacity")]
        [Browsable(false)]
        public string HDDCapString
        {
            get { return CapacityToString(hddCap); }
        }

        [Browsable(false)]
        [DbFieldName("hdd_free")]
        public double HDDFree
        {
            get { return hddFree; }
            set { hddFree = value; }
        }

        [Browsable(false)]
        [ReportField("Drive Free Space")]
        public string HDDFreeString
        {
            // The figures are KB; for example hddCap 1,048,576 and hddFree 262,144 give "256 MB
            // (25%)". RAMFreeString builds its text the same way from the RAM fields.
            get { return string.Format("{0} ({1:F0}%)", CapacityToString(hddFree), hddFree * 100 / hddCap); }
        }

        [Browsable(false)]
        [DbFieldName("ram_cap")]
        public double RAMCap
        {
            get { return ramCap; }
            set { ramCap = value; }
        }

        [ReportField("RAM Total")]
        [Browsable(false)]
        public string RAMCapString
        {
            get { return CapacityToString(ramCap); }
        }

        [DbFieldName("ram_free")]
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
            get { return string.Format("{0} ({1:F0}%)", CapacityToString(ramFree), ramFree * 100 / ramCap); }
        }

        protected double hddCap;
        protected double hddFree;
        protected double ramCap;
        protected double ramFree;

        [Browsable(false)]
        public ClientInfo Info
        {
            get { return info; }

            set
            {
                try
                {
                    // The new ClientInfo is stored before its OS version entry is read. A failure
                    // in WinClientVersion.Parse is swallowed, leaving the new info together with
                    // the previous WindowsVersion.
                    info = value;

                    if (info.ContainsKey(OSVERSION_VALUENAME) && !string.IsNullOrWhiteSpace(info[OSVERSION_VALUENAME]))
                        winVersion = WinClientVersion.Parse(info[OSVERSION_VALUENAME]);
                }
                catch { }
            }   
        }

        protected ClientInfo info = new ClientInfo();

        [Browsable(false)]
        [DbFieldName("info")]
        public string InfoString
        {
            get
            {
                return info != null ? info.ToString() : "";
            }

            set
            {
                // Each assignment starts a fresh ClientInfo, so keys from the previous value never
                // carry over, even when parsing fails part way.
                info = new ClientInfo();

                try
                {
                    if (!value.IsEmpty())
                    {
                        // A Windows value with no newline and no '=' is taken as the OS version
                        // string itself rather than a key/value list (a single entry such as
                        // "Comment=x" is a list). Platform must therefore be assigned before
                        // InfoString.
                        if (platform == ClientPlatform.Windows && !value.Contains("\n") && !value.Contains("="))
                        {
                            info[OSVERSION_VALUENAME] = value;
                        }
                        else
                        {
                            info.ParseString(value);
                        }

                        // WindowsVersion is refreshed from the parsed text only when an OS version
                        // key exists. Otherwise the earlier WindowsVersion stays.
                        if (info.ContainsKey(OSVERSION_VALUENAME))
                            winVersion = WinClientVersion.Parse(info[OSVERSION_VALUENAME]);
                    }
                }
                catch { }
            }
        }

        [Browsable(false)]
        public bool PXERelayEnabled
        {
            // A parsable value in Info overrides the field and is cached into it. The setter
            // writes only the field, so an assigned value is visible only while Info has no
            // parsable entry for this key. VNCPromptEnabled below works the same way.
            get { bool value; return bool.TryParse(info[PXERELAY_VALUENAME], out value) ? pxeRelayEnabled = value : pxeRelayEnabled; }
            set { pxeRelayEnabled = value; }
        }
        protected bool pxeRelayEnabled;

        [Browsable(false)]
        public bool VNCPromptEnabled
        {
            get { bool value; return bool.TryParse(info[VNCPROMPT_VALUENAME], out value) ? vncPromptEnabled = value : vncPromptEnabled; }
            set { vncPromptEnabled = value; }
        }
        protected bool vncPromptEnabled;

        [ReportField("Registration Code")]
        [Browsable(false)]
        [DbFieldName("reg_code")]
        public string RegistrationCode { get { return regCode; } set { regCode = !value.IsEmpty() ? value : ""; } }
        protected string regCode = "";

        [Browsable(false)]
        [ReportField("Tag")]
        public string Tag
        {
            get { string value = Info[TAG_VALUENAME]; return !value.IsEmpty() ? value : ""; }
            set
            {
                // Tag is kept inside Info, so it is saved and copied through InfoString. A
                // non-empty value is trimmed before storing, and an empty one removes the key.
                // Comment follows the same pattern.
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
            get { string value = Info[COMMENT_VALUENAME]; return !value.IsEmpty() ? value : ""; }
            set
            {
                if (!value.IsEmpty())
                    Info[COMMENT_VALUENAME] = value.Trim();
                else if (info.ContainsKey(COMMENT_VALUENAME))
                    info.Remove(COMMENT_VALUENAME);
            }
        }

        [DbFieldName("upgrade_server")]
        [Browsable(false)]
        public bool IsUpgradeServer { get { return isUpgradeServer; } set { isUpgradeServer = value; } }
        protected bool isUpgradeServer;

        [Browsable(false)]
        public string FwHostPath
        {
            get { string value = Info[FW_HOST_PATH_VALUENAME]; return !value.IsEmpty() ? value : ""; }
            set
            {
                if (!value.IsEmpty())
                    Info[FW_HOST_PATH_VALUENAME] = value.Trim(new char[] { '/', '\\', ' ', '\t' });
                else if (info.ContainsKey(FW_HOST_PATH_VALUENAME))
                    info.Remove(FW_HOST_PATH_VALUENAME);
            }
        }

        [DbFieldName("fwhost_enabled")]
        [Browsable(false)]
        public bool FwHostEnabled { get { return fwHostEnabled; } set { fwHostEnabled = value; } }
        protected bool fwHostEnabled;

        [Browsable(false)]
        [DbFieldName("supports_deferral")]
        public bool SupportsDeferral { get { return supportsDeferral; } set { supportsDeferral = value; } }
        protected bool supportsDeferral;

        /// <summary>
        /// Indexible string-based property containing the html version number.
        /// </summary>
        [DataMember(Order = 100)]
        [Browsable(true)]
        [ReportField("HTML GUI version")]
        [DbFieldName("htmlgui_version")]
        public string HtmlGuiVersion { get; set; }

        /// <summary>
        /// Indexible string-based property containing the XML config version number.
        /// </summary>
        [DataMember(Order = 101)]
        [Browsable(true)]
        [ReportField("XML Config version")]
        [DbFieldName("xmlconfig_version")]
        public string XmlConfigVersion { get; set; }

        /// <summary>
        /// True when TcVersionHelper.IsVersionOrLater reports XmlConfigVersion as "1.0" or later.
        /// </summary>
        [Browsable(true)]
        [ReportField("Supports XML Config")]
        public bool SupportsXmlConfig => TcVersionHelper.IsVersionOrLater(this.XmlConfigVersion, "1.0");

        [DbFieldName("idle_time")]
        [Browsable(false)]
        public int IdleTime { get { return idleTime; } set { idleTime = value; } }
        /// <summary>
        /// -1 means no idle time is known; IdleTimeString also stores -1 for empty or non-numeric
        /// text.
        /// </summary>
        protected int idleTime = -1;

        [Browsable(false)]
        public string IdleTimeString
        {
            get { return IdleTime.ToString(); }
            set
            {
                int time;

                if (!StringExtensions.IsEmpty(value) && int.TryParse(value, out time))
                    IdleTime = time;
                else
                    IdleTime = -1;
            }
        }

        [Browsable(true)]
        public int IdleMinutes { get { return idleTime > 0 ? idleTime / 60 : idleTime; } }

        [Browsable(true)]
        public bool IsUserBusy { get; set; }

        [ReportField("Has Config")]
        [DbFieldName("has_config")]
        [Browsable(true)]
        public bool HasConfig { get; set; }

        [Browsable(false)]
        public List<TemplateInfo> Templates { get; set; }

        [Browsable(true)]
        [ReportField("License Type")]
        [DisplayName("License Type")]
        public RposLicenseType LicenseType { get; set; }

        [Browsable(true)]
        [DbFieldName("firmware_addons")]
        [DisplayName("Firmware Addons")]
        public string FirmwareAddons { get; set; } = string.Empty;

        [Browsable(true)]
        [ReportField("Last VDI User")]
        [DisplayName("VDI Login")]
        public string LastVdiUserLogin { get; set; } = string.Empty;

        [Browsable(true)]
        [DisplayName("BIOS Model")]
        [ReportField("BIOS Model")]
        public string BiosModel { get; set; } = string.Empty;

        [ReportField("BIOS Version")]
        [DisplayName("BIOS Version")]
        [Browsable(true)]
        public string BiosVersion { get; set; } = string.Empty;

        public ThinClient() { }

        public ThinClient(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Copies field by field through the public setters, so each value goes through the same
        /// checks and parsing as a database load.
        /// </summary>
        public ThinClient(ThinClient other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            // Platform must be set before InfoString, because the InfoString setter treats a bare
            // string as the OS version only on Windows.
            this.Platform = other.Platform;
            this.Model = other.Model;
            this.AgentType = other.AgentType;
            // Goes through the VersionString check; the source value already passed it, so it is
            // kept as it is.
            this.VersionString = other.VersionString;
            this.GroupId = other.GroupId;
            this.GroupName = other.GroupName;
            this.template_name = other.template_name;
            // The list is new, but the TemplateInfo items in it are shared with the source.
            this.Templates = other.Templates != null ? new List<TemplateInfo>(other.Templates) : null;
            this.LastAppliedTemplate = other.LastAppliedTemplate;
            // Read through the Linux-only getter, so for other platforms the copy gets null.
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
            // The source's derived WLAN value, which includes its wireless MAC check, becomes this
            // copy's stored flag.
            this.WLAN = other.WLAN;
            // Re-parses the source's hardware string to fill the four capacity fields again.
            this.HwString = other.HwString;
            this.InfoString = other.InfoString;
            // Set after InfoString so the field copy follows the info parsed just before. On read,
            // a parsable Info entry still takes precedence.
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

        public bool Match(string criteria)
        {
            // Accepts criteria such as "name = 'lab01'" or "model!=48". "==" is tried before "=",
            // and a value may be wrapped in quotes. Text that does not fit this shape falls
            // through to the free-text search in the else branch.
            var rx = new Regex(@"(?<name>\w+)\s*(?<op>==|=|!=|<>+)\s*(?<value>['""]*\w*['""]*)");
            var match = rx.Match(criteria);
            if (match.Success)
            {
                string name = match.Groups["name"].Value;
                string op = match.Groups["op"].Value;
                string value = match.Groups["value"].Value;

                // Walks the filtered descriptors from GetProperties. A name matches when it equals
                // or is a prefix of a property name or display name, so "plat" checks Platform,
                // PlatformName and PlatformFullName in turn, and the first property that satisfies
                // the operator returns true.
                foreach (PropertyDescriptor pd in GetProperties())
                {
                    if (pd.Name.EqualsIgnoreCase(name) || pd.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase) || pd.DisplayName.EqualsIgnoreCase(name) || pd.DisplayName.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                    {
                        string pdValue = Convert.ToString(pd.GetValue(this));
                        // Quoted values compare as whole strings ignoring case, after the quote
                        // characters are trimmed from both ends.
                        if (value.StartsWith("'") || value.StartsWith("\""))
                        {
                            if ((op.Equals("=") || op.Equals("==")) && pdValue.Equals(value.Trim(new char[] { '\'', '"' }), StringComparison.OrdinalIgnoreCase))
                                return true;

                            if ((op.Equals("!=") || op.Equals("<>")) && !pdValue.Equals(value.Trim(new char[] { '\'', '"' }), StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                        else
                        {
                            // Unquoted values are substring tests, so "name=lab" matches "lab01".
                            // An empty value is contained in every string, so "name=" matches any
                            // property with a matching name.
                            if ((op.Equals("=") || op.Equals("==")) && pdValue.Contains(value, StringComparison.OrdinalIgnoreCase))
                                return true;

                            if ((op.Equals("!=") || op.Equals("<>")) && !pdValue.Contains(value, StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                    }
                }

                return false;
            }
            else
            {
                // Free-text search: true when the criteria text occurs, ignoring case, in any of
                // these address, name, model, version, domain, group or platform fields.
                return MAC.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    IP.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    LastIP.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    Name.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    Model.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    VersionString.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    DomainName.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    GroupName.Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    EnumHelper.GetDisplayName(Platform).Contains(criteria, StringComparison.OrdinalIgnoreCase) ||
                    PlatformName.Contains(criteria, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Checks only that the stored IP parses as an address; the default "Unknown" gives false.
        /// </summary>
        public bool HasIP() { IPAddress value; return IPAddress.TryParse(ip, out value); }

        //
        // Summary:
        //     Creates a shallow copy of this ThinClient object
        //
        // Returns:
        //     A shallow copy of this object
        public object Clone()
        {
            // MemberwiseClone copies every field first. Then each writable property that the
            // filtered descriptor list exposes is written onto the copy through its setter, so
            // parsing setters run again for the copy. Properties are visited in descriptor order,
            // and a later setter can overwrite fields filled by an earlier one.
            var other = (ThinClient)MemberwiseClone();

            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
                if (!pd.IsReadOnly)
                    pd.SetValue(other, pd.GetValue(this));

            return other;
        }

        //
        // Summary:
        //     Determines if another ThinClient is memberwise-equal to this ThinClient
        //
        // Parameters:
        //   other:
        //     The other ThinClient
        //
        // Returns:
        //     True if members are the same, otherwise false.
        public bool MemeberwiseEquals(ThinClient other)
        {
            if (other == null)
                return false;

            // Compares the stored fields that matter for change detection: strings ignoring case,
            // enums, numbers and flags by value. WindowsVersion and IpEndPoint are compared with
            // ==, and free space and the Alive flag are not part of it.
            return Id.EqualsIgnoreCase(other.Id) &&
                    Name.EqualsIgnoreCase(other.Name) &&
                    Platform == other.Platform &&
                    Model.EqualsIgnoreCase(other.Model) &&
                    AgentType == other.AgentType &&
                    VersionString.EqualsIgnoreCase(other.VersionString) &&
                    GroupId == other.GroupId &&
                    GroupName.EqualsIgnoreCase(other.GroupName) &&
                    TemplateName.EqualsIgnoreCase(other.TemplateName) &&
                    TemplateAppliedDate == other.TemplateAppliedDate &&
                    ImageVersion.EqualsIgnoreCase(other.ImageVersion) &&
                    WindowsVersion == other.WindowsVersion &&
                    DomainMembership == other.DomainMembership &&
                    DomainName.EqualsIgnoreCase(other.DomainName) &&
                    EWFState == other.EWFState &&
                    Authorized == other.Authorized &&
                    FtTimestamp == other.FtTimestamp &&
                    MAC.EqualsIgnoreCase(other.MAC) &&
                    IP.EqualsIgnoreCase(other.IP) &&
                    LastIP.EqualsIgnoreCase(other.LastIP) &&
                    PrivateIP.EqualsIgnoreCase(other.PrivateIP) &&
                    IpEndPoint == other.IpEndPoint &&
                    UsingWsRelay == other.UsingWsRelay &&
                    WsAgentVersionString.EqualsIgnoreCase(other.WsAgentVersionString) &&
                    WLAN == other.WLAN &&
                    HDDCap == other.HDDCap &&
                    RAMCap == other.RAMCap &&
                    PXERelayEnabled == other.PXERelayEnabled &&
                    VNCPromptEnabled == other.VNCPromptEnabled &&
                    RegistrationCode.EqualsIgnoreCase(other.RegistrationCode) &&
                    Tag.EqualsIgnoreCase(other.Tag) &&
                    Comment.EqualsIgnoreCase(other.Comment) &&
                    IsUpgradeServer == other.IsUpgradeServer &&
                    FwHostEnabled == other.FwHostEnabled &&
                    SupportsDeferral == other.SupportsDeferral &&
                    HtmlGuiVersion.EqualsIgnoreCase(other.HtmlGuiVersion) &&
                    XmlConfigVersion.EqualsIgnoreCase(other.XmlConfigVersion) &&
                    IsUserBusy == other.IsUserBusy;
        }

        public override bool Equals(object obj)
        {
            // obj is typed object here, so this == is a reference comparison and does not call the
            // ThinClient operator.
            if (this == obj)
                return true;

            return (obj is ThinClient) && this.Equals(obj as ThinClient);
        }

        public bool Equals(ThinClient other)
        {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;

            // Two clients are equal when their Ids match ignoring case and their GroupIds are
            // equal; no other field takes part.
            if (this.Id.EqualsIgnoreCase(other.Id))
                return this.GroupId.Equals(other.GroupId);

            return false;
        }

        public static bool operator ==(ThinClient a, ThinClient b)
        {
            if (ReferenceEquals(a, b))
                return true;
            // The object casts keep these null checks from calling this operator again.
            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(ThinClient a, ThinClient b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Hashes the Id ignoring case, which agrees with Equals: clients that are equal always
            // share an Id up to case.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Id);
        }

        public override string ToString()
        {
            return string.Format("\"{0}\" ({1}), {2}", name, id, lastIp);
        }

        public static JObject BuildTrimmedExtendedInfoForUi(JObject full)
        {
            // Keeps only the software.config_info.templates, software.firmware.addons and
            // software.vdi.login_history arrays from the full document, under a new "software"
            // root. It returns null for a null input, a missing software object or when none of
            // the three arrays exists.
            if (full == null) return null;

            var sw = full["software"] as JObject;
            if (sw == null) return null;

            var outSw = new JObject();

            // software.config_info.templates
            {
                var ci = sw["config_info"] as JObject;
                var templates = ci?["templates"] as JArray;
                if (templates != null)
                    outSw["config_info"] = new JObject { ["templates"] = templates };
            }

            // software.firmware.addons
            {
                var fw = sw["firmware"] as JObject;
                var addons = fw?["addons"] as JArray;
                if (addons != null)
                    outSw["firmware"] = new JObject { ["addons"] = addons };
            }

            // software.vdi.login_history
            {
                var vdi = sw["vdi"] as JObject;
                var loginHist = vdi?["login_history"] as JArray;
                // An empty login history is left out, while empty templates or addons arrays are
                // kept.
                if (loginHist != null && loginHist.Count > 0)
                    outSw["vdi"] = new JObject { ["login_history"] = loginHist };
            }

            // With no kept sections the caller gets null rather than an empty "software" object.
            if (!outSw.HasValues) return null;

            // return in UI-friendly shape with root "software"
            return new JObject { ["software"] = outSw };
        }

        public bool ParseExtendedInfoAndRemove()
        {
            // Does nothing and returns false when there is no "ExtendedInfo" entry or it cannot be
            // read as a JSON object. These early returns come before the try/finally, so the entry
            // is then left untouched.
            if (info == null || !info.ContainsKey("ExtendedInfo"))
                return false;
            JObject extended = null;
            try
            {
                // info.ExtendedInfo supplies the parsed JObject. A throw from it is treated as
                // absent data.
                extended = info.ExtendedInfo;
                if (extended is null)
                    return false;
            }
            catch
            {
                return false;
            }
            try
            {
                try
                {
                    // Uses the first interface whose "type" is "wireless", ignoring case, and
                    // takes its hw_addr through CleanUpMAC. Each section below has its own try, so
                    // one bad section does not stop the rest.
                    var wirelessMac = extended?["hardware"]?["network_interfaces"]?.FirstOrDefault(i =>
                            i.Value<string>("type").EqualsIgnoreCase("wireless"))
                        ?.Value<string>("hw_addr");

                    WirelessMAC = wirelessMac.CleanUpMAC() ?? string.Empty;
                }
                catch
                {
                }

                try
                {
                    // The IP is always overwritten: a missing interface or address sets WirelessIP
                    // to "". A second call therefore clears it, because the trimmed entry written
                    // in finally has no hardware section.
                    var wirelessIp = (string)extended?["hardware"]?["network_interfaces"]?
                        .FirstOrDefault(i => i.Value<string>("type").EqualsIgnoreCase("wireless"))?
                        .Value<string>("ipaddr");

                    if (wirelessIp is null)
                        wirelessIp = string.Empty;

                    WirelessIP = wirelessIp;
                }
                catch
                {
                }

                try
                {
                    var wirelessState = (string)extended?["hardware"]?["network_interfaces"]?
                        .FirstOrDefault(i => i.Value<string>("type").EqualsIgnoreCase("wireless"))?
                        .Value<string>("state");

                    if (wirelessState is null)
                        wirelessState = string.Empty;

                    var stateString = wirelessState;
                    if (!StringExtensions.IsEmpty(stateString))
                    {
                        // "up" gives true, "down" gives false, and any other non-empty state gives
                        // null. A missing or empty state leaves the previous value.
                        this.WirelessConnected = stateString.EqualsIgnoreCase("up")
                            ? true
                            : stateString.EqualsIgnoreCase("down")
                                ? false
                                : null as bool?;
                    }
                }
                catch
                {
                }

                // Try to map software.license.type to enum
                try
                {
                    // An unknown license name falls back to NONE, while a missing license leaves
                    // LicenseType unchanged.
                    var t = (string)extended?["software"]?["license"]?["type"];
                    if (!string.IsNullOrEmpty(t))
                    {
                        var lt = RposLicenseType.NONE;
                        LicenseType = EnumHelper.TryParse(t, out lt) ? lt : RposLicenseType.NONE;
                    }
                }
                catch
                {
                }

                // Firmware addons
                try
                {
                    // navigate: software.firmware.addons : string[]
                    if (extended?["software"]?["firmware"]?["addons"] is JArray addonsArr)
                    {
                        // Normalize: trim, drop empties/nulls, ordinal-ignore-case distinct
                        var addons = addonsArr
                            .Select(t => t.Value<string>())
                            .Where(s => !string.IsNullOrWhiteSpace(s))
                            .Select(s => s.Trim())
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .ToList();

                        // For example [" a ", "A", "", "b"] becomes "a;b": blanks are dropped,
                        // trimmed names deduplicate ignoring case, and the first spelling wins. If
                        // none remain, FirmwareAddons keeps its previous value.
                        if (addons.Count > 0)
                            FirmwareAddons = string.Join(";", addons);
                    }
                }
                catch
                {
                }

                try
                {
                    // software.vdi.login_history : [ { client, username, domain, login_time }, ... ]
                    var hist = extended?["software"]?["vdi"]?["login_history"] as JArray;
                    if (hist != null && hist.Count > 0)
                    {
                        // Only the last array entry is used, giving "client:domain/user" when a
                        // domain is present, for example "T1:CORP/user1", and "client:user"
                        // otherwise.
                        var last = hist.Last();
                        var client = last.Value<string>("client");
                        var domain = last.Value<string>("domain");
                        var username = last.Value<string>("username");
                        
                        if (!domain.IsEmpty())
                            LastVdiUserLogin = $"{client}:{domain}/{username}";
                        else
                            LastVdiUserLogin = $"{client}:{username}";
                    }
                }
                catch { }

                try
                {
                    // software.config_info.templates[]
                    var tplArr = extended?["software"]?["config_info"]?["templates"] as JArray;
                    if (tplArr != null && tplArr.Count > 0)
                    {
                        // If any array element is not a JSON object, the cast throws during
                        // ToList, before anything is assigned, so Templates and the names stay as
                        // they were.
                        Templates = tplArr.Cast<JObject>().Select(o => new TemplateInfo(o)).ToList();

                        // friendly names for UI
                        template_name = string.Join(", ", Templates.Select(t => t.Name));
                        var last = Templates.LastOrDefault();
                        if (last != null)
                        {
                            // The last template fills LastAppliedTemplate and the date only when
                            // it carries an applied date. Otherwise the earlier values stay.
                            if (last.AppliedDateTime.HasValue)
                            {
                                LastAppliedTemplate = last.Name;
                                TemplateAppliedDate = last.AppliedDateTime;
                            }
                        }
                    }
                }
                catch { }

                // hardware.bios.model
                try
                {
                    // A missing or empty BIOS model leaves the previous BiosModel; BIOS version
                    // below works the same way.
                    var biosModel = (string)extended?["hardware"]?["bios"]?["model"] ?? string.Empty;
                    if (!StringExtensions.IsEmpty(biosModel))
                        BiosModel = biosModel;
                }
                catch { }

                // hardware.bios.version
                try
                {
                    var biosVersion = (string)extended?["hardware"]?["bios"]?["version"] ?? string.Empty;
                    if (!StringExtensions.IsEmpty(biosVersion))
                        BiosVersion = biosVersion;
                }
                catch { }

                // True means the extended data was read, even if some sections failed inside their
                // own try blocks.
                return true;

            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return false;
            }
            finally
            {
                // ALWAYS (even if we returned false or threw):
                try
                {
                    // The full document is replaced by its trimmed form as compact JSON, or
                    // removed when nothing is kept, so later InfoString reads and saves carry only
                    // templates, addons and login history.
                    var trimmed = BuildTrimmedExtendedInfoForUi(extended);

                    if (trimmed != null && trimmed.HasValues)
                        info["ExtendedInfo"] = trimmed.ToString(Formatting.None);
                    else
                        info.RemoveExtendedInfo();
                }
                catch { }
            }

        }
        
        public AttributeCollection GetAttributes()
        {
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

        protected PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection propCollection)
        {
            List<PropertyDescriptor> pds = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor basePD in propCollection)
            {
                // Each descriptor is wrapped so its attributes can be changed for this instance
                // alone. The rules below then hide or relabel properties based on the current
                // platform, relay use, online state and field values.
                EditablePropertyDescriptor pd = new EditablePropertyDescriptor(basePD);

                // Alive is never listed; its state shows up as the Online or Offline suffix on the
                // TimestampString category.
                if (pd.Name.Equals("Alive"))
                    continue;
                if (pd.Name.Equals("IpEndPoint") && !this.UsingWsRelay)
                    continue;
                if (pd.Name.Equals("WsAgentVersionString") && !this.UsingWsRelay)
                    continue;

                // Gives, for example, "\t\tStatus: Online" for a live client, keeping the Status
                // tab prefix.
                if (pd.Name.Equals("TimestampString"))
                    pd[typeof(CategoryAttribute)] = new CategoryAttribute(CATEGORY_STATUS + (this.Alive ? ": Online" : ": Offline"));

                // Template properties appear only for Linux clients that have a template name.
                if (pd.Category.Equals(CATEGORY_TEMPLATE_INFO) && (this.platform != ClientPlatform.Linux || StringExtensions.IsEmpty(this.template_name)))
                    continue;

                if (pd.Name.Equals("RegistrationCode") && StringExtensions.IsEmpty(this.RegistrationCode))
                    continue;

                if (pd.Name.Equals(ThinClient.TAG_VALUENAME) && StringExtensions.IsEmpty(this.Tag))
                    continue;

                if (this.Platform == ClientPlatform.Windows)
                {
                    if (pd.Name.Equals("VersionString"))
                        pd[typeof(DisplayNameAttribute)] = new DisplayNameAttribute("Agent version");
                    else if (pd.Name.Equals("DomainName"))
                    {
                        // For Windows, DomainName is hidden for membership values ordered before
                        // Domain. It is labeled "Domain name" for Domain itself and "Workgroup
                        // name" for values after it.
                        if (this.DomainMembership < DomainMembership.Domain)
                            continue;

                        pd[typeof(DisplayNameAttribute)] = new DisplayNameAttribute(this.DomainMembership == DomainMembership.Domain ? "Domain name" : "Workgroup name");
                    }
                }
                else
                {
                    // Non-Windows clients never show the Windows information category, and their
                    // version is labeled as firmware rather than agent.
                    if (pd.Category.Equals(CATEGORY_WININFO))
                        continue;

                    if (pd.Name.Equals("VersionString"))
                        pd[typeof(DisplayNameAttribute)] = new DisplayNameAttribute("Firmware version");
                }

                pds.Add(pd);
            }

            return new PropertyDescriptorCollection(pds.ToArray());
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The true argument makes TypeDescriptor skip this class's own ICustomTypeDescriptor,
            // so the call does not loop back into GetProperties.
            return FilterProperties(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return FilterProperties(TypeDescriptor.GetProperties(this, true));
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public static XmlConfigPlatform GetXmlConfigPlatform(string modelString)
        {
            if (!string.IsNullOrWhiteSpace(modelString))
            {
                // Anchored, ignoring case. A model starts either with two hardware digits or with
                // RPOS/PKOS and an optional dash, then a two-digit module code, an optional "TAA",
                // and an optional Q/D letter run ending in a NOS type letter. For example
                // "4800QDM" gives hw 48, module 00 and type M.
                Regex rx = new Regex(@"^(?:(?'hw_prefix'\d{2})|(?'pkos_type'RPOS|PKOS)-?)(?'mod_code'\d{2})(?:TAA)?(?:Q?D?(?'nos_type'[CMROV]))?(?'ext'.*)$", RegexOptions.IgnoreCase);
                Match m = rx.Match(modelString);
                if (m.Success)
                {
                    string pkType = m.Groups["pkos_type"].Value;
                    // A named prefix decides at once: "pkos-48" parses ignoring case to
                    // XmlConfigPlatform.PKOS, whatever the module code is.
                    if (!string.IsNullOrEmpty(pkType))
                        return (XmlConfigPlatform)Enum.Parse(typeof(XmlConfigPlatform), pkType, true);

                    string modType = m.Groups["mod_code"].Value;
                    if (!string.IsNullOrEmpty(modType))
                    {
                        // Module codes "02" and "72" map to PKOS even with a numeric hardware
                        // prefix, as in "4872".
                        if (modType.Equals("02") || modType.Equals("72")) 
                            return XmlConfigPlatform.PKOS;

                        // Upper-cased because the case-insensitive regex also captures "c", "m"
                        // and so on. C maps to NOS_C, M or R to NOS_M, and O or V to NOS_V.
                        string nosType = m.Groups["nos_type"].Value?.ToUpper();
                        if (!string.IsNullOrEmpty(nosType))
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

            // Reached for blank input, non-matching text, or a numeric model with no type letter,
            // such as "4800".
            return XmlConfigPlatform.None;
        }
    }
}
