/*
 * Holds a Windows version description (platform, version numbers, service pack, suite flags,
 * product type, CPU architecture, WOW64 flag, edition and release id) and derives display names
 * from it. Values come from an OSVERSIONINFOEX structure, from explicit constructor arguments, or
 * from name=value text via Parse, which reads the same format that ToString writes. ShortName and
 * ProductName are computed by BuildShortName and BuildProductName on first read and then cached.
 * Nothing refreshes these caches when other properties change, so set every field before either
 * name is read. Equality and hashing compare the raw fields, not the derived names.
 */
namespace Brimelio.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using Microsoft.Win32;

    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Toolkit;

    /// <summary>
    /// Mutable value object: any setter can be called at any time, and the Is... predicates are
    /// recomputed from the current fields on every read, unlike the two cached names.
    /// </summary>
    [Serializable]
    public class WinClientVersion : IEquatable<WinClientVersion>
    {
        /// <summary>
        /// Product name compared case-insensitively by Is2016Ltsb and BuildShortName; a 10.0
        /// workstation whose ProductName matches it gets the short name WE10 even without the
        /// embedded suite bit.
        /// </summary>
        const string WIN10_ENTERPRISE_2016_LTSB = "Windows 10 Enterprise 2016 LTSB";
        const string WIN11_IOT_ENTERPRISE_LTSC = "Windows 11 IoT Enterprise LTSC";
        /// <summary>
        /// Build threshold used by IsWin11OrLater, BuildShortName and BuildProductName: a 10.0
        /// build at or above 22000 counts as Windows 11, e.g. 10.0.22621 does and 10.0.19045 does
        /// not.
        /// </summary>
        const int WIN11_MIN_BUILD = 22000;
        const int WIN11_LTSC_2024_BUILD = 26100;

        private System.PlatformID platformId = System.PlatformID.Win32NT;
        /// <summary>
        /// Defaults to 0.0.0 so that Major, Minor and Build read 0 on a fresh instance; the Version
        /// and VersionString setters restore this same value instead of storing null or unparsable
        /// text.
        /// </summary>
        private Version version = new Version(0, 0, 0);
        private string csdVersion = "";
        /// <summary>
        /// Bit flags combined with |; SuiteStrings and Parse fill it from names or hex text, and
        /// the Is... predicates and name builders test single bits with HasFlag.
        /// </summary>
        private ProductSuite suiteMask = 0;
        /// <summary>
        /// Workstation by default, so a fresh instance takes the workstation branches in both name
        /// builders.
        /// </summary>
        private ProductType type = ProductType.NT_Workstation;
        private Version spVersion = new Version(0, 0);
        private Architecture architecture;
        private string editionId = "";
        private int releaseId = 0;

        /// <summary>
        /// Lazy caches filled by BuildShortName and BuildProductName. An empty string means not yet
        /// built, so a build that leaves a name empty is simply run again on the next read.
        /// </summary>
        private string shortName = "";
        private string productName = "";

        public System.PlatformID PlatformId
        {
            get { return this.platformId; }
            set { this.platformId = value; }
        }

        public Version Version
        {
            get { return this.version; }
            set { this.version = value != null ? value : new Version(0, 0, 0); }
        }

        /// <summary>
        /// The null checks in Major, Minor and Build guard the field directly; both Version setters
        /// already replace null with 0.0.0.
        /// </summary>
        public int Major
        {
            get
            {
                if (this.version == null)
                {
                    return 0;
                }

                return this.version.Major;
            }
        }

        public int Minor
        {
            get
            {
                if (this.version == null)
                {
                    return 0;
                }

                return this.version.Minor;
            }
        }

        /// <summary>
        /// Version.Build is -1 when the version was created from only two parts, e.g. VersionString
        /// "6.1" gives Major 6, Minor 1, Build -1, which fails every build comparison against
        /// WIN11_MIN_BUILD.
        /// </summary>
        public int Build
        {
            get
            {
                if (this.version == null)
                {
                    return 0;
                }

                return this.version.Build;
            }
        }

        public string VersionString
        {
            get { return this.version.ToString(); }
            // Any exception, from the empty test or from Version parsing, is swallowed, and empty
            // or unparsable input falls through to 0.0.0; e.g. "10.0.x" leaves 0.0.0, not the
            // previous value.
            set
            {
                try
                {
                    if (!value.IsEmpty())
                    {
                        this.version = new Version(value);
                        return;
                    }
                }
                catch
                {
                }

                this.version = new Version(0, 0, 0);
            }
        }

        public string CSDVersion
        {
            get { return this.csdVersion; }
            set { this.csdVersion = value; }
        }

        public ProductSuite SuiteMask
        {
            get { return this.suiteMask; }
            set { this.suiteMask = value; }
        }

        public IEnumerable<string> SuiteStrings
        {
            // Write-only: replaces the whole mask rather than adding to it, OR-ing in each name
            // that EnumHelper.TryParse accepts and silently skipping the rest; an empty sequence
            // leaves the mask 0.
            set
            {
                this.suiteMask = 0;
                foreach (string strSuite in value)
                {
                    ProductSuite suite = 0;
                    if (EnumHelper.TryParse(strSuite, out suite))
                    {
                        this.suiteMask |= suite;
                    }
                }
            }
        }


        public ProductType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public Version ServicePackVersion
        {
            get { return this.spVersion; }
            // Null becomes 0.0, so ServicePackMajor reads 0 and BuildProductName falls back to
            // CSDVersion for the service pack suffix.
            set { this.spVersion = value != null ? value : new Version(0, 0); }
        }

        public int ServicePackMajor
        {
            get
            {
                if (this.ServicePackVersion == null)
                {
                    return 0;
                }

                return this.ServicePackVersion.Major;
            }
        }

        public int ServicePackMinor
        {
            get
            {
                if (this.ServicePackVersion == null)
                {
                    return 0;
                }

                return this.ServicePackVersion.Minor;
            }
        }

        public string SPVersionString
        {
            get { return this.ServicePackVersion.ToString(); }
            // Same rule as VersionString: empty or unparsable text, or any exception, yields 0.0;
            // e.g. "3" has too few parts for Version and yields 0.0.
            set
            {
                try
                {
                    if (!value.IsEmpty())
                    {
                        this.ServicePackVersion = new Version(value);
                        return;
                    }
                }
                catch
                {
                }

                this.ServicePackVersion = new Version(0, 0);
            }
        }

        public Architecture CPUArchitecture
        {
            get { return this.architecture; }
            set { this.architecture = value; }
        }

        public string EditionID
        {
            get { return this.editionId; }
            // Whatever IsEmpty reports as empty is stored as "", which is what ToString tests
            // before writing the EditionID entry.
            set { this.editionId = !value.IsEmpty() ? value : ""; }
        }

        public int ReleaseId
        {
            get { return this.releaseId; }
            set { this.releaseId = value; }
        }

        public bool IsWow64 { get; set; }

        /// <summary>
        /// The embedded checks combine the EmbeddedNT suite bit with exact major.minor pairs: 5.1
        /// for IsXPe, 6.1 for IsWES7, 6.2 for IsWE8.
        /// </summary>
        public bool IsXPe { get { return this.IsEmbedded && this.Major == 5 && this.Minor == 1; } }
        public bool IsWES7 { get { return this.IsEmbedded && this.Major == 6 && this.Minor == 1; } }
        public bool IsWE8 { get { return this.IsEmbedded && this.Major == 6 && this.Minor == 2; } }
        public bool IsEmbedded { get { return this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT); } }

        public bool IsWes7OrLater
        {
            // Only the 6.x branch requires the embedded bit; any major above 6 returns true on its
            // own, so a non-embedded 10.0 workstation counts here.
            get { return ((this.IsEmbedded && this.Major == 6 && this.Minor >= 1) || this.Major > 6); }
        }

        public bool IsWE8OrLater
        {
            // Same pattern as IsWes7OrLater, but the non-embedded fallback starts at major 10, so
            // a non-embedded 6.3 gives false while any 10.x gives true.
            get { return ((this.IsEmbedded && this.Major == 6 && this.Minor >= 2) || this.IsWin10OrLater); }
        }

        public bool IsWin10OrLater
        {
            get { return this.Major >= 10; }
        }

        public bool IsWin11OrLater
        {
            // Minor >= 0 holds for every version with at least two parts, so the result turns on
            // major and build: 10.0.22000 is true, while a two-part 11.0 has Build -1 and is
            // false.
            get { return this.Major >= 10 && this.Minor >= 0 && this.Build >= WIN11_MIN_BUILD; }
        }

        public bool Is2016Ltsb
        {
            // Reading ProductName here can run BuildProductName and cache its result; the
            // comparison ignores case.
            get { return this.Major == 10 && this.ProductName.EqualsIgnoreCase(WIN10_ENTERPRISE_2016_LTSB); }
        }

        public string ShortName
        {
            // Built only while the cache is empty; once non-empty the name is kept for the life of
            // the instance, since only BuildShortName writes shortName.
            get
            {
                if (this.shortName.IsEmpty())
                {
                    this.BuildShortName();
                }

                return this.shortName;
            }
        }

        public string ProductName
        {
            get
            {
                if (this.productName.IsEmpty())
                {
                    this.BuildProductName();
                }

                return this.productName;
            }

            // Empty values are ignored, so a caller cannot clear a stored name; a non-empty value
            // replaces a built or parsed name and is what Is2016Ltsb and BuildShortName then see.
            set
            {
                if (!value.IsEmpty())
                {
                    this.productName = value;
                }
            }
        }

        /// <summary>
        /// Leaves every other field at its default: version 0.0.0, service pack 0.0, workstation
        /// type, empty strings and a zero suite mask.
        /// </summary>
        public WinClientVersion(PlatformID platformId = System.PlatformID.Win32NT)
        {
            this.PlatformId = platformId;
        }

        /// <summary>
        /// Copies the native structure field by field, casting its numeric platform, suite and
        /// product type fields straight to the enums without range checks.
        /// </summary>
        public WinClientVersion(OSVERSIONINFOEX osInfo, Architecture architecture, bool isWow64)
            : this((PlatformID)osInfo.dwPlatformId)
        {
            // Three parts are always given here, so Build reflects dwBuildNumber instead of -1.
            this.Version = new Version((int)osInfo.dwMajorVersion, (int)osInfo.dwMinorVersion, (int)osInfo.dwBuildNumber);
            this.CSDVersion = osInfo.szCSDVersion;
            this.SuiteMask = (ProductSuite)osInfo.wSuiteMask;
            this.Type = (ProductType)osInfo.wProductType;
            this.ServicePackVersion = new Version(osInfo.wServicePackMajor, osInfo.wServicePackMinor);
            this.CPUArchitecture = architecture;
            this.IsWow64 = isWow64;
        }

        /// <summary>
        /// Builds the same state from separate values for callers without a native structure;
        /// CSDVersion is stored as passed.
        /// </summary>
        public WinClientVersion(System.PlatformID platformId, int major, int minor, int build, string CSDVersion, ProductSuite suiteMask, ProductType type, int spMajor, int spMinor, Architecture architecture, bool isWow64)
            : this(platformId)
        {
            this.Version = new Version(major, minor, build);
            this.CSDVersion = CSDVersion;
            this.SuiteMask = suiteMask;
            this.Type = type;
            this.ServicePackVersion = new Version(spMajor, spMinor);
            this.CPUArchitecture = architecture;
            this.IsWow64 = isWow64;
        }

        /// <summary>
        /// Picks a compact name from major, minor, product type, suite flags and architecture, then
        /// marks WOW64 processes. Called from ShortName while the cache is empty; it may read
        /// ProductName, which builds and caches the product name first.
        /// </summary>
        protected void BuildShortName()
        {
            switch (this.Major)
            {
                case 10:
                    // Any 10.x with a non-zero minor gets the generic name, whatever its type.
                    if (this.Minor == 0)
                    {
                        if (this.Type == ProductType.NT_Workstation || this.Type == ProductType.NT_Workstation)
                        {
                            // For a 10.0 workstation, the embedded bit or the LTSB product name
                            // wins over the build test.
                            if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT) || this.ProductName.EqualsIgnoreCase(WIN10_ENTERPRISE_2016_LTSB))
                            {
                                this.shortName = "WE10";
                            }
                            else
                            {
                                if (this.Build >= WIN11_MIN_BUILD)
                                {
                                    this.shortName = "WIN 11";
                                }
                                else
                                {
                                    this.shortName = "WIN 10";
                                }
                            }
                        }
                        else if (this.Type == ProductType.NT_Server || this.Type == ProductType.NT_Server)
                        {
                            // Only three exact server builds get names, in separate ifs; any other
                            // build, or a domain controller type, leaves shortName empty, so
                            // ShortName returns "" and retries on the next read.
                            if (this.Build == 14393)
                            {
                                this.shortName = "WS 2016";
                            }
                            if (this.Build == 17763)
                            {
                                this.shortName = "WS 2019";
                            }
                            if (this.Build == 20348)
                            {
                                this.shortName = "WS 2022";
                            }
                        }
                    }
                    else
                    {
                        // Windows x.1 is not yet released
                        this.shortName = "Windows";
                    }
                    break;
                case 6:
                    // For 6.x, any type other than workstation, including a domain controller,
                    // takes the server name.
                    switch (this.Minor)
                    {
                        case 3:
                            if (this.Type == ProductType.NT_Workstation)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                {
                                    this.shortName = "WE8.1";
                                }
                                else
                                {
                                    this.shortName = "WIN 8.1";
                                }
                            }
                            else
                            {
                                this.shortName = "WS 2012R2";
                            }
                            break;
                        case 2:
                            if (this.Type == ProductType.NT_Workstation)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                {
                                    this.shortName = "WE8";
                                }
                                else
                                {
                                    this.shortName = "WIN 8";
                                }
                            }
                            else
                            {
                                this.shortName = "WS 2012";
                            }
                            break;
                        case 1:
                            if (this.Type == ProductType.NT_Workstation)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                {
                                    this.shortName = "WES7";
                                }
                                else
                                {
                                    this.shortName = "WIN 7";
                                }
                            }
                            else
                            {
                                this.shortName = "WS 2008 R2";
                            }
                            break;
                        case 0:
                            if (this.Type == ProductType.NT_Workstation)
                            {
                                this.shortName = "Vista";
                            }
                            else
                            {
                                this.shortName = "WS 2008";
                            }
                            break;
                        default:
                            this.shortName = "Windows";
                            break;
                    }
                    break;
                case 5:
                    switch (this.Minor)
                    {
                        case 2:
                            // 5.2 is XP Pro x64 only for an AMD64 workstation; every other type or
                            // architecture is named Server 2003.
                            if (this.Type == ProductType.NT_Workstation && this.CPUArchitecture == Architecture.AMD64)
                            {
                                this.shortName = "XP Pro x64";
                            }
                            else
                            {
                                this.shortName = "Server 2003";
                            }
                            break;
                        case 1:
                            // 5.1 is decided by the embedded bit alone; product type is not
                            // consulted.
                            if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                            {
                                this.shortName = "XPe";
                            }
                            else
                            {
                                this.shortName = "XP";
                            }
                            break;
                        case 0:
                            if (this.Type == ProductType.NT_Workstation)
                            {
                                this.shortName = "Win 2000";
                            }
                            else
                            {
                                this.shortName = "WS 2000";
                            }
                            break;
                        default:
                            this.shortName = "Windows";
                            break;
                    }
                    break;
                case 4:
                    if (this.Type == ProductType.NT_Workstation)
                    {
                        if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                        {
                            this.shortName = "NTe";
                        }
                        else
                        {
                            this.shortName = "WIN NT";
                        }
                    }
                    else
                    {
                        this.shortName = "NT Server";
                    }
                    break;
                default:
                    // We don't build names for versions earlier than NT 4.0
                    this.shortName = "Windows";
                    break;
            }

            // The suffix is skipped for majors 11 and above and for an empty name; e.g. a
            // non-embedded 6.1 workstation with IsWow64 set becomes "WIN 7 (x64)".
            if (this.Major < 11 && this.IsWow64 && !this.shortName.IsEmpty())
            {
                this.shortName += " (x64)";
            }
        }

        /// <summary>
        /// Builds a descriptive name in stages for Win32NT: a base name from major and minor, an
        /// edition suffix from type, suite flags and architecture, then a service pack suffix.
        /// Win32Windows and Win32s get only a base name, and the 64-bit marker is added last for
        /// every platform. Called from ProductName while the cache is empty.
        /// </summary>
        protected void BuildProductName()
        {
            switch (this.platformId)
            {
                case System.PlatformID.Win32NT:

                    // The major-version blocks are independent ifs, not else-ifs; majors 7 to 9
                    // and above 10 match none of them and enter the suffix stages with an empty
                    // name.
                    if (this.Major == 10)
                    {
                        if (this.Minor == 0)
                        {
                            if (this.Type == ProductType.NT_Workstation || this.Type == ProductType.NT_Workstation)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                {
                                    this.productName = "Windows Embedded 10 2016 LTSB";
                                }
                                else
                                {
                                    // The edition text is whatever WindowsEdition.EditionName
                                    // returns for EditionID, placed after "Windows 10 " or
                                    // "Windows 11 " according to the build threshold.
                                    this.productName = (this.Build < WIN11_MIN_BUILD ? "Windows 10 " : "Windows 11 ") + WindowsEdition.EditionName(this.EditionID);
                                }
                            }
                            else if (this.Type == ProductType.NT_Server || this.Type == ProductType.NT_Server)
                            {
                                // As in BuildShortName, only three exact server builds are named;
                                // other builds or a domain controller leave the base name empty.
                                if (this.Build == 14393)
                                {
                                    this.productName = "Windows Server 2016";
                                }
                                if (this.Build == 17763)
                                {
                                    this.productName = "Windows Server 2019";
                                }
                                if (this.Build == 20348)
                                {
                                    this.productName = "Windows Server 2022";
                                }
                            }
                        }
                        else
                        {
                            // Windows x.1 is not yet released
                            this.productName = "Windows";
                        }
                    }

                    // 6.x follows the same mapping as BuildShortName: workstation versus any other
                    // type chooses client or server names, and the embedded bit splits client
                    // names for 6.1 to 6.3.
                    if (this.Major == 6)
                    {
                        switch (this.Minor)
                        {
                            case 3:
                                if (this.Type == ProductType.NT_Workstation)
                                {
                                    if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                    {
                                        this.productName = "Windows Embedded 8.1";
                                    }
                                    else
                                    {
                                        this.productName = "Windows 8.1";
                                    }
                                }
                                else
                                {
                                    this.productName = "Windows Server 2012 R2";
                                }
                                break;
                            case 2:
                                if (this.Type == ProductType.NT_Workstation)
                                {
                                    if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                    {
                                        this.productName = "Windows Embedded 8";
                                    }
                                    else
                                    {
                                        this.productName = "Windows 8";
                                    }
                                }
                                else
                                {
                                    this.productName = "Windows Server 2012";
                                }
                                break;
                            case 1:
                                if (this.Type == ProductType.NT_Workstation)
                                {
                                    if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                    {
                                        this.productName = "Windows Embedded Standard 7";
                                    }
                                    else
                                    {
                                        this.productName = "Windows 7";
                                    }
                                }
                                else
                                {
                                    this.productName = "Windows Server 2008 R2";
                                }
                                break;
                            case 0:
                                if (this.Type == ProductType.NT_Workstation)
                                {
                                    this.productName = "Windows Vista";
                                }
                                else
                                {
                                    this.productName = "Windows Server 2008";
                                }
                                break;
                            default:
                                this.productName = "Windows";
                                break;
                        }
                    }

                    if (this.Major == 5)
                    {
                        switch (this.Minor)
                        {
                            case 2:
                                if (this.Type == ProductType.NT_Workstation && this.CPUArchitecture == Architecture.AMD64)
                                {
                                    this.productName = "Windows XP Professional x64 Edition";
                                }
                                else
                                {
                                    this.productName = "Windows Server 2003";
                                }
                                break;
                            case 1:
                                if (this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT))
                                {
                                    this.productName = "Windows XP Embedded";
                                }
                                else
                                {
                                    this.productName = "Windows XP";
                                }
                                break;
                            case 0:
                                // 5.0 gets one base name for every type; the server suffix stage
                                // below tells the editions apart.
                                this.productName = "Windows 2000";
                                break;
                            default:
                                this.productName = "Windows";
                                break;
                        }
                    }

                    if (this.Major <= 4)
                    {
                        // We don't build names for versions earlier than NT 4.0
                        this.productName = "Windows NT";
                    }

                    // Workstation suffix stage: skipped for embedded systems and for AMD64, and it
                    // applies to every major including 6 and 10; e.g. a 5.1 x86 workstation
                    // without the Personal bit becomes "Windows XP Professional".
                    if (this.Type == ProductType.NT_Workstation && !this.SuiteMask.HasFlag(ProductSuite.EmbeddedNT) && this.CPUArchitecture != Architecture.AMD64)
                    {
                        if (this.Major == 4)
                        {
                            this.productName += " Workstation 4.0";
                        }
                        else if (this.SuiteMask.HasFlag(ProductSuite.Personal))
                        {
                            this.productName += " Home Edition";
                        }
                        else
                        {
                            this.productName += " Professional";
                        }
                    }
                    else if (this.Type == ProductType.NT_Server || this.Type == ProductType.NT_DomainController)
                    {
                        // Server and domain controller suffixes exist only for 5.2, 5.0 and majors
                        // up to 4; other majors keep their base name. For 5.2, architecture is
                        // checked first: AMD64 with Enterprise gives "Windows Server 2003
                        // Enterprise x64 Edition", and IA64 with neither DataCenter nor Enterprise
                        // adds nothing.
                        if (this.Major == 5 && this.Minor == 2)
                        {
                            if (this.CPUArchitecture == Architecture.IA64)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.DataCenter))
                                {
                                    this.productName += " Datacenter Edition for Itanium-based Systems";
                                }
                                else if (this.SuiteMask.HasFlag(ProductSuite.Enterprise))
                                {
                                    this.productName += " Enterprise Edition for Itanium-based Systems";
                                }
                            }
                            else if (this.CPUArchitecture == Architecture.AMD64)
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.DataCenter))
                                {
                                    this.productName += " Datacenter x64 Edition";
                                }
                                else if (this.SuiteMask.HasFlag(ProductSuite.Enterprise))
                                {
                                    this.productName += " Enterprise x64 Edition";
                                }
                                else
                                {
                                    this.productName += " Standard x64 Edition";
                                }
                            }
                            else
                            {
                                if (this.SuiteMask.HasFlag(ProductSuite.DataCenter))
                                {
                                    this.productName += " Datacenter Edition";
                                }
                                else if (this.SuiteMask.HasFlag(ProductSuite.Enterprise))
                                {
                                    this.productName += " Enterprise Edition";
                                }
                                // https://docs.microsoft.com/en-us/windows/desktop/api/sysinfoapi/ns-sysinfoapi-_osversioninfoexa
                                // ...Windows Server 2003, Standard Edition is indicated only if the wSuiteMask member does not have the VER_SUITE_BLADE 
                                // or VER_SUITE_COMPUTE_SERVER flag set...
                                else if (this.SuiteMask.HasFlag(ProductSuite.Blade))
                                {
                                    this.productName += " Web Edition";
                                }
                                else
                                {
                                    this.productName += " Standard Edition";
                                }
                            }
                        }
                        else if (this.Major == 5 && this.Minor == 0)
                        {
                            // E.g. a 5.0 server with the Enterprise bit becomes "Windows 2000
                            // Advanced Server"; DataCenter is tested first, so it wins when both
                            // bits are set.
                            if (this.SuiteMask.HasFlag(ProductSuite.DataCenter))
                            {
                                this.productName += " Datacenter Server";
                            }
                            else if (this.SuiteMask.HasFlag(ProductSuite.Enterprise))
                            {
                                this.productName += " Advanced Server";
                            }
                            else
                            {
                                this.productName += " Server";
                            }
                        }
                        else if (this.Major <= 4)
                        {
                            if (this.SuiteMask.HasFlag(ProductSuite.Enterprise))
                            {
                                this.productName += " Server 4.0, Enterprise Edition";
                            }
                            else
                            {
                                this.productName += " Server 4.0";
                            }
                        }
                    }

                    // NT 4 reporting exactly "Service Pack 6" gets no service pack suffix; every
                    // other case prefers the numeric ServicePackMajor and falls back to the text
                    // after the "Service Pack " prefix in CSDVersion.
                    if (this.Major != 4 || !this.CSDVersion.Equals("Service Pack 6", StringComparison.OrdinalIgnoreCase))
                    {
                        if (this.ServicePackMajor > 0)
                        {
                            this.productName += string.Format(" SP{0}", this.ServicePackMajor);
                        }
                        else if (this.CSDVersion.StartsWith("Service Pack ", StringComparison.OrdinalIgnoreCase))
                        {
                            // E.g. ServicePackMajor 0 with CSDVersion "Service Pack 1a" appends "
                            // SP1a", while ServicePackMajor 3 would already have appended " SP3"
                            // above.
                            this.productName += string.Format(" SP{0}", this.CSDVersion.Substring("Service Pack ".Length));
                        }
                    }

                    break;

                case System.PlatformID.Win32Windows:
                    // The second character of CSDVersion is the letter tested. Shorter text adds
                    // no suffix.
                    if (this.Major == 4 && this.Minor == 0)
                    {
                        this.productName = "Windows 95";
                        if (this.CSDVersion.Length > 1 && (this.CSDVersion[1] == 'C' || this.CSDVersion[1] == 'B'))
                        {
                            this.productName += " OSR2";
                        }
                    }

                    if (this.Major == 4 && this.Minor == 10)
                    {
                        this.productName = "Windows 98";
                        if (this.CSDVersion.Length > 1 && (this.CSDVersion[1] == 'A' || this.CSDVersion[1] == 'B'))
                        {
                            this.productName += " SE";
                        }
                    }

                    if (this.Major == 4 && this.Minor == 90)
                    {
                        this.productName = "Windows Millennium Edition";
                    }
                    break;

                // This name ends in a newline character, which stays in the cached name and in
                // ToString output.
                case System.PlatformID.Win32S:
                    this.productName = "Win32s\n";
                    break;
            }

            // Appended after the service pack, e.g. "Windows Server 2008 R2 SP1" becomes "Windows
            // Server 2008 R2 SP1 64-bit"; an empty name stays empty, so ProductName retries the
            // build on the next read.
            if (this.IsWow64 && !this.productName.IsEmpty())
            {
                this.productName += " 64-bit";
            }
        }

        /// <summary>
        /// Reads text in the format ToString writes: entries split on newline or semicolon, each
        /// entry split into name and value at "=". Names match case-insensitively and unknown names
        /// are ignored. Input that IsEmpty reports as empty returns a default Win32NT instance, and
        /// non-empty text without "platformid" returns null. A parse failure stops the loop, is
        /// logged, and the fields read so far are returned.
        /// </summary>
        public static WinClientVersion Parse(string strVersionInfo)
        {
            WinClientVersion result = new WinClientVersion(System.PlatformID.Win32NT);
            string[] lines = null;
            string[] nameValue = null;
            string name = "";
            string value = "";

            try
            {
                if (!strVersionInfo.IsEmpty())
                {
                    if (!strVersionInfo.ToLower().Contains("platformid"))
                    {
                        // No platformid...this is probably not even OS version info
                        return null;
                    }

                    // WindowsServer2003 seems to use \n as a value delimiter, so we treat \n or ; as a value delimiter
                    lines = strVersionInfo.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Set before the loop so the platform is Win32NT unless a PlatformId entry
                    // says otherwise.
                    result.PlatformId = System.PlatformID.Win32NT;

                    if (lines.Length > 0)
                    {
                        foreach (string line in lines)
                        {
                            nameValue = line.Split('=');

                            // Only entries with exactly one "=" are used; an entry whose value
                            // itself contains "=" splits into three parts and is skipped.
                            if (nameValue.Length == 2)
                            {
                                name = nameValue[0].Trim('\"');
                                // Names lose surrounding quotes only, while values also lose
                                // spaces and tabs, so "ProductName"="Windows 7" yields the name
                                // ProductName and the value Windows 7.
                                value = nameValue[1].Trim('\"', ' ', '\t');

                                if (name.Equals("PlatformId", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Enum.Parse accepts a member name or a number and throws on
                                    // anything else, which ends the loop through the catch below.
                                    result.PlatformId = (System.PlatformID)Enum.Parse(typeof(System.PlatformID), value);
                                }
                                else if (name.Equals("WinVer", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Unlike the VersionString setter, an unparsable WinVer throws
                                    // here instead of falling back to 0.0.0.
                                    result.Version = new Version(value);
                                }
                                else if (name.Equals("CSDVersion", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.CSDVersion = (string)value;
                                }
                                else if (name.Equals("ServicePack", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.ServicePackVersion = new Version(value);
                                }
                                else if (name.Equals("SuiteMask", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The mask is always read as hexadecimal, with or without the
                                    // 0x prefix: both "0x00000110" and "110" give 0x110.
                                    if (value.StartsWith("0x"))
                                    {
                                        result.SuiteMask = (ProductSuite)uint.Parse(value.Remove(0, 2), NumberStyles.HexNumber);
                                    }
                                    else
                                    {
                                        result.SuiteMask = (ProductSuite)uint.Parse(value, NumberStyles.HexNumber);
                                    }
                                }
                                else if (name.Equals("ProductType", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.Type = (ProductType)Enum.Parse(typeof(ProductType), value);
                                }
                                else if (name.Equals("ProcessorArchitecture", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.CPUArchitecture = (Architecture)Enum.Parse(typeof(Architecture), value);
                                }
                                else if (name.Equals("IsWow64", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Boolean.Parse accepts True or False in any letter case,
                                    // matching what ToString writes.
                                    result.IsWow64 = Boolean.Parse(value);
                                }
                                else if (name.Equals("EditionID", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.EditionID = value;
                                }
                                else if (name.Equals("ReleaseId", StringComparison.OrdinalIgnoreCase) && !value.IsEmpty())
                                {
                                    // An empty ReleaseId is skipped rather than parsed, leaving 0,
                                    // which ToString in turn omits.
                                    result.ReleaseId = Int32.Parse(value);
                                }
                                else if (name.Equals("ProductName", StringComparison.OrdinalIgnoreCase) && !value.IsEmpty())
                                {
                                    // Goes through the ProductName setter, so this value fills the
                                    // cache and BuildProductName never runs for this instance.
                                    result.ProductName = value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries after the failing one are not read; fields set before it stay in the
                // returned object.
                Log.LogException(Level.Debug, ex, true);
            }

            return result;
        }

        /// <summary>
        /// Writes each field as "Name"=value; in the order Parse understands, leaving out an empty
        /// CSDVersion, an empty EditionID and a ReleaseId of 0. Reading ProductName here runs
        /// BuildProductName when no name is cached.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("\"PlatformId\"={0};", this.PlatformId);
            builder.AppendFormat("\"WinVer\"={0};", this.Version);
            if (!this.CSDVersion.IsEmpty())
            {
                builder.AppendFormat("\"CSDVersion\"={0};", this.CSDVersion);
            }
            builder.AppendFormat("\"ServicePack\"={0};", this.SPVersionString);
            // The mask is narrowed to 16 bits and padded to eight hex digits, e.g. 0x110 is
            // written as 0x00000110, which Parse reads back after stripping the prefix.
            builder.AppendFormat("\"SuiteMask\"=0x{0};", ((ushort)this.SuiteMask).ToString("x8"));
            builder.AppendFormat("\"ProductType\"={0};", this.Type);
            builder.AppendFormat("\"ProcessorArchitecture\"={0};", this.CPUArchitecture);
            builder.AppendFormat("\"IsWow64\"={0};", this.IsWow64);
            if (!this.EditionID.IsEmpty())
            {
                builder.AppendFormat("\"EditionID\"={0};", this.EditionID);
            }
            if (this.ReleaseId > 0)
            {
                builder.AppendFormat("\"ReleaseId\"={0};", this.ReleaseId);
            }
            // ProductName is the last entry, quoted and with no trailing semicolon; Parse strips
            // the quotes, but a name containing a semicolon or equals sign is split apart by
            // Parse.
            builder.AppendFormat("\"ProductName\"=\"{0}\"", this.ProductName);

            return builder.ToString();
        }

        /// <summary>
        /// A null argument or another type becomes null through as and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as WinClientVersion);
        }

        /// <summary>
        /// Compares every stored field. CSDVersion and EditionID ignore case and treat null as "",
        /// and the cached ShortName and ProductName are not compared, so two instances with
        /// different assigned product names can be equal.
        /// </summary>
        public bool Equals(WinClientVersion other)
        {
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            // Checks run in nested ifs, and any mismatch falls through to the final false.
            if (this.PlatformId.Equals(other.PlatformId) 
                && this.Version.Equals(other.Version))
            {
                if (String.Equals(this.CSDVersion ?? "", other.CSDVersion ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    if (this.SuiteMask.Equals(other.SuiteMask))
                    {
                        if (this.Type.Equals(other.Type))
                        {
                            if (this.ServicePackVersion.Equals(other.ServicePackVersion) 
                                && this.CPUArchitecture.Equals(other.CPUArchitecture))
                            {
                                if (String.Equals(this.EditionID ?? "", other.EditionID ?? "", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (this.ReleaseId.Equals(other.ReleaseId))
                                    {
                                        return (this.IsWow64 == other.IsWow64);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Hashes only fields that Equals compares exactly and leaves out the case-insensitive
        /// strings, so equal instances get equal hashes; adding CSDVersion or EditionID would need
        /// a case-insensitive hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.PlatformId.GetHashCode();
                hash = hash * 31 + (this.Version != null ? this.Version.GetHashCode() : 0);
                hash = hash * 31 + this.SuiteMask.GetHashCode();
                hash = hash * 31 + this.Type.GetHashCode();
                hash = hash * 31 + this.ReleaseId;
                hash = hash * 31 + this.IsWow64.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Object.Equals handles two nulls and a single null before calling the virtual Equals, so
        /// both operators accept null operands.
        /// </summary>
        public static bool operator ==(WinClientVersion left, WinClientVersion right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(WinClientVersion left, WinClientVersion right)
        {
            return !Object.Equals(left, right);
        }
    }
}
