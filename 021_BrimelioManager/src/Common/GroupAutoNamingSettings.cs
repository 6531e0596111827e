using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common
{
    /// <summary>Naming pattern settings for a group.</summary>
    [Serializable]
    [DefaultProperty("GroupId")]
    public class GroupAutoNamingSettings
        : IAutoNamingSettings, IEquatable<GroupAutoNamingSettings>, ICloneable
    {
        /// <summary>Prefix to be combined with a GUID to create a globally unique named mutex.</summary>
        public const string MutexName = "GroupAutoNaming_BE5A878F-56CF-4BBB-BEF0-B73CCA014CD3";
        /// <summary>
        /// Keyword text is compared case-insensitively everywhere (see ValidKeywords).
        /// </summary>
        public const string IndexKeyword = "index";
        public const string MacKeyword = "mac";

        public static readonly HashSet<string> ValidKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { IndexKeyword, MacKeyword };
        public static readonly Regex InvalidCharsRegex = new Regex(@"[^a-zA-Z0-9-\.<>]");
        /// <summary>
        /// An optional prefix starting with a letter or digit, an optional &lt;index[:N]&gt; or
        /// &lt;mac[:N]&gt;, and an optional suffix ending with a letter or digit. Example:
        /// "TC-&lt;index:4&gt;-A" gives prefix "TC-", keyword "index", digits "4" and suffix "-A".
        /// The colon is optional, so "&lt;index4&gt;" also gives digits "4".
        /// </summary>
        public static readonly Regex NamingPatternRegex = new Regex(@"^(?'prefix'[a-zA-Z0-9][a-zA-Z0-9-\.]*)?(<(?'keyword'(?:index)|(?:mac)):?(?'digits'\d*)>)?(?'suffix'[a-zA-Z0-9-\.]*[a-zA-Z0-9])?$", RegexOptions.IgnoreCase|RegexOptions.Compiled);
        /// <summary>
        /// Rejects a pattern that begins or ends with anything other than a letter, digit or angle
        /// bracket, e.g. "-TC&lt;index&gt;".
        /// </summary>
        public static readonly Regex StartsOrEndsInvalidCharsRegex = new Regex(@"(?:^[^a-zA-Z0-9<>]+.*)|(?:.*[^a-zA-Z0-9<>]+$)");
        /// <summary>
        /// One field of ToCsvString's text: quoted, with its quotes doubled, or else plain up to the
        /// next comma, so text without quoted fields splits as at every comma.
        /// </summary>
        private static readonly Regex CsvFieldRegex = new Regex(@"(?<=^|,)(?:""((?:[^""]|"""")*)""(?=,|$)|[^,]*)");

        /// <summary>Gets or sets the ID of the associated group.</summary>
        [Browsable(false)]
        [DbFieldName("group_id")]
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>Name of the associated group.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Group Name")]
        [Description("Group associated to the Auto-Naming Rule")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [DbFieldName("groupName")]
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>Naming pattern of the computer naming settings.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Naming Pattern")]
        [Description("Naming Pattern")]
        [DefaultValue("")]
        [DbFieldName("naming_pattern")]
        public string NamingPattern
        {
            get { return namingPattern; }
            // Assigning the pattern re-parses it and rebuilds Prefix, Keyword, DigitsString,
            // Suffix, NameLength and the internal match regex and format string.
            set { UpdateNamingPattern(value); }
        }

        public string Prefix { get; protected set; }
        public string Keyword { get; protected set; }
        public string DigitsString { get; protected set; }
        public int DigitCount { get { return digitCount; } }
        public string Suffix { get; protected set; }

        public bool UsingIndex => !Keyword.IsEmpty() && IndexKeyword.EqualsIgnoreCase(Keyword);
        public bool UsingMac => !Keyword.IsEmpty() && MacKeyword.EqualsIgnoreCase(Keyword);

        public string NewName { get; set; }

        /// <summary>
        /// Checks syntax only. Length limits are enforced by ShouldRename and IsValidPattern.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(namingPattern)
                                    && NamingPatternRegex.IsMatch(namingPattern)
                                    && !StartsOrEndsInvalidCharsRegex.IsMatch(namingPattern);

        /// <summary>
        /// Prefix length plus suffix length plus digit count. For "TC-&lt;index:4&gt;-A" this is 3
        /// + 2 + 4 = 9.
        /// </summary>
        public int NameLength { get; protected set; }

        /// <summary>Enables or disables joining of the client to the Active Directory domain.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Join Domain")]
        [Description("Join Client to Domain")]
        [DefaultValue("")]
        [DbFieldName("join_domain")]
        public bool JoinDomain { get; set; }

        /// <summary>Name of the Active Directory domain to join.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Domain Name")]
        [Description("Domain Name to be Joined")]
        [DefaultValue("")]
        [DbFieldName("domain_name")]
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        /// <summary>Name of the Active Directory organizational unit to add the client to once it has successfully joined the domain.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Domain OU")]
        [Description("Domain organizational unit to populate with the joined client account")]
        [DefaultValue("")]
        [DbFieldName("domain_ou")]
        public string DomainOu
        {
            get { return domainOu; }
            set { domainOu = value; }
        }

        /// <summary>User name used to join the Active Directory domain.</summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("User Name")]
        [Description("Name of User with Permissions to Perform the Domain Operation")]
        [DefaultValue("")]
        [DbFieldName("username")]
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// User password used to join the Active Directory domain on Windows clients.
        /// </summary>
        [Category("Group AutoNaming Settings")]
        [DisplayName("Password")]
        [Description("Password of User with Permissions to Perform the Domain Operation")]
        [DefaultValue("")]
        // NOTE Password is not bound to the DB.
        // The EncryptedPass property is what stores the encrypted password in the DB.
        public string Password
        {
            get
            {
                // A buffer whose first byte is zero is reported as no password.
                if (passBuffer != null && passBuffer.Length > 0 && passBuffer[0] > 0)
                {
                    return DecryptString(passBuffer);
                }
                return string.Empty;
            }
            set
            {
                // Null or empty input clears the stored password. A failed encryption also leaves
                // it null (see EncryptString).
                if (!value.IsEmpty())
                {
                    passBuffer = EncryptString(value);
                }
                else
                {
                    passBuffer = null;
                }
            }
        }

        [Browsable(false)]
        [DbFieldName("password")]
        public string EncryptedPass
        {
            get
            {
                if (passBuffer == null || passBuffer.Length < 1)
                    return string.Empty;

                return ByteBuffer.ByteArrayToHexString(passBuffer);
            }
            set
            {
                passBuffer = value.IsEmpty() ? null : ByteBuffer.HexStringToByteArray(value);
            }
        }

        [Browsable(false)]
        [DbFieldName("next_index")]
        public int NextIndex
        {
            get { return nextIndex; }
            // Zero or negative values are stored as 1.
            set { nextIndex = value > 0 ? value : 1; }
        }

        /// <summary>
        /// Set once GetEffectiveName consumes an index; nothing in this class resets it.
        /// </summary>
        public bool ShouldUpdateDbIndex { get; protected set; }

        #region Private Fields

        private static readonly Crypto cr = new Crypto(635491506291279371);

        private int groupId = -1;
        private string groupName = string.Empty;
        private string namingPattern = string.Empty;
        private string domainName = string.Empty;
        private string domainOu = string.Empty;
        private string username = string.Empty;
        private int nextIndex = 1;
        /// <summary>
        /// Caps the digit count. ShouldRename also uses it as the MAC length when taking the last
        /// digitCount MAC characters.
        /// </summary>
        private const int MAX_DIGIT_COUNT = 12;
        private int digitCount;
        private string rxNamingPattern;
        private string namingFormatString;
        private byte[] passBuffer;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an empty GroupAutoNamingSettings.
        /// </summary>
        public GroupAutoNamingSettings() { }

        /// <summary>
        /// Initializes a new GroupAutoNamingSettings.
        /// </summary>
        /// <param name="groupId">ID of the group the naming pattern typically applies to.</param>
        /// <param name="namingPattern">Optional. Pattern to be used when renaming Terminal Clients.</param>
        /// <param name="joinDomain">Optional. Indicates whether the client should be joined to the specified Active Directory domain after renaming.</param>
        /// <param name="domainName">Optional. Name of the Active Directory domain to join. Required if joinDomain is true; otherwise N/A.</param>
        /// <param name="domainOu">Optional. Name of the organizational unit to populate with the client once it has been successfully joined. Required if joinDomain is true; otherwise N/A.</param>
        /// <param name="username">Optional. Username used to join the Active Directory domain. Required if joinDomain is true; otherwise N/A.</param>
        /// <param name="password">Optional. Password used to join the Active Directory domain. Required if joinDomain is true; otherwise N/A.</param>
        public GroupAutoNamingSettings(int groupId, string namingPattern = "", bool joinDomain = false, string domainName = "", string domainOu = "", string username = "", string password = "")
        {
            this.GroupId = groupId;
            this.NamingPattern = namingPattern;
            this.JoinDomain = joinDomain;
            this.DomainName = domainName;
            this.DomainOu = domainOu;
            this.Username = username;
            this.Password = password;
        }

        /// <summary>
        /// The raw value is stored even when invalid, so IsValid and the exception messages can
        /// report it. Parsed parts are rebuilt only for a valid pattern.
        /// </summary>
        private bool UpdateNamingPattern(string value)
        {
            NameLength = 0;
            if (!string.IsNullOrWhiteSpace(namingPattern = value))
            {
                if (IsValid)
                {
                    Match match = NamingPatternRegex.Match(namingPattern);
                    if (match.Success)
                    {
                        Prefix = match.Groups["prefix"].Value;
                        Keyword = match.Groups["keyword"].Value;
                        DigitsString = match.Groups["digits"].Value;
                        Suffix = match.Groups["suffix"].Value;

                        StringBuilder rxBuilder = new StringBuilder("^");
                        StringBuilder namingFormatBuilder = new StringBuilder();
                        if (!Prefix.IsEmpty())
                        {
                            rxBuilder.Append(Prefix);
                            namingFormatBuilder.Append(Prefix);
                            NameLength += Prefix.Length;
                        }

                        if (!Suffix.IsEmpty())
                        {
                            NameLength += Suffix.Length;
                        }

                        if (!Keyword.IsEmpty()
                                && ValidKeywords.Contains(Keyword))
                        {
                            // A missing or non-numeric count, or one above 12, becomes 12. So
                            // "<mac>" and "<mac:20>" both use 12 characters.
                            if (!int.TryParse(DigitsString, out digitCount)
                                || digitCount > MAX_DIGIT_COUNT)
                                digitCount = MAX_DIGIT_COUNT;

                            if (UsingIndex)
                            {
                                rxBuilder.Append(@"\d");
                                // Opens a zero-padded numeric item; the width and closing brace
                                // are added below. "{0:D4}" turns 7 into "0007".
                                namingFormatBuilder.Append("{0:D");
                            }
                            else
                            {
                                // MAC characters are inserted unpadded as "{0}".
                                rxBuilder.Append(@"[0-9a-zA-Z]");
                                namingFormatBuilder.Append("{0}");
                            }

                            if (digitCount > 0)
                            {
                                // The tripled braces escape to a literal quantifier, e.g. "{4}".
                                rxBuilder.Append(string.Format("{{{0}}}", digitCount));
                                if (UsingIndex)
                                {
                                    // Closes the format item as "4}", completing "{0:D4}".
                                    namingFormatBuilder.Append($"{digitCount}}}");
                                }
                            }
                            else
                            {
                                rxBuilder.Append("+");
                            }

                            NameLength += digitCount;
                        }

                        if (!Suffix.IsEmpty())
                        {
                            rxBuilder.Append(Suffix);
                            namingFormatBuilder.Append(Suffix);
                        }

                        rxBuilder.Append("$");

                        // For "TC-<index:4>-A" this gives regex "^TC-\d{4}-A$" and format
                        // "TC-{0:D4}-A".
                        rxNamingPattern = rxBuilder.ToString();
                        namingFormatString = namingFormatBuilder.ToString();
                        return true;
                    }
                }
            }

            rxNamingPattern = null;
            Prefix = null;
            Keyword = null;
            DigitsString = null;
            Suffix = null;
            return false;
        }

        /// <summary>
        /// Unlike the setter, a keyword with no digit count, or one above 12, returns false instead
        /// of defaulting to 12. An over-length name throws rather than returning false, so false
        /// means only a malformed or blank pattern.
        /// </summary>
        public static bool IsValidPattern(string patternString, bool isWindows = true)
        {
            int nameLength = 0;
            if (!string.IsNullOrWhiteSpace(patternString))
            {
                Match match = NamingPatternRegex.Match(patternString);
                if (match.Success && !StartsOrEndsInvalidCharsRegex.IsMatch(patternString))
                {
                    string prefix = match.Groups["prefix"].Value;
                    string keyword = match.Groups["keyword"].Value;
                    string digits = match.Groups["digits"].Value;
                    string suffix = match.Groups["suffix"].Value;
                    if (!prefix.IsEmpty())
                        nameLength += prefix.Length;

                    if (!keyword.IsEmpty() && ValidKeywords.Contains(keyword))
                    {
                        if (!int.TryParse(digits, out int digitCount) || digitCount > MAX_DIGIT_COUNT)
                            return false;

                        nameLength += digitCount;
                    }

                    if (!suffix.IsEmpty())
                        nameLength += suffix.Length;

                    if (isWindows)
                    {
                        // Windows computer names are limited to 15 characters; other platforms
                        // here allow 64.
                        if (nameLength > AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH)
                        {
                            throw new ArgumentOutOfRangeException(nameof(patternString), "Only a maximum of 15 characters are supported for Windows computer names.");
                        }

                        return nameLength <= AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH;
                    }

                    if (nameLength > AutoNamingSettings.LINUX_MAX_NAME_LENGTH)
                    {
                        throw new ArgumentOutOfRangeException(nameof(patternString), "Only a maximum of 64 characters are supported for Linux computer names.");
                    }

                    return nameLength <= AutoNamingSettings.LINUX_MAX_NAME_LENGTH;
                }
            }

            return false;
        }

        /// <summary>
        /// Both blank counts as equivalent and one blank as not. Otherwise the parts are compared:
        /// the colon is ignored, so "&lt;index4&gt;" equals "&lt;index:4&gt;", but digits compare
        /// exactly, so "&lt;index:04&gt;" differs. Trimming applies only to the part comparison.
        /// </summary>
        public static bool ArePatternsEquivalent(string left, string right)
        {
            if (string.Equals(left, right, StringComparison.OrdinalIgnoreCase))
                return true;

            if (string.IsNullOrWhiteSpace(left) && string.IsNullOrWhiteSpace(right))
                return true;

            if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
                return false;

            Match leftMatch = NamingPatternRegex.Match(left.Trim());
            Match rightMatch = NamingPatternRegex.Match(right.Trim());
            if (!leftMatch.Success || !rightMatch.Success)
                return false;

            return leftMatch.Groups["prefix"].Value.Equals(rightMatch.Groups["prefix"].Value, StringComparison.OrdinalIgnoreCase)
                && leftMatch.Groups["keyword"].Value.Equals(rightMatch.Groups["keyword"].Value, StringComparison.OrdinalIgnoreCase)
                && leftMatch.Groups["digits"].Value.Equals(rightMatch.Groups["digits"].Value, StringComparison.Ordinal)
                && leftMatch.Groups["suffix"].Value.Equals(rightMatch.Groups["suffix"].Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A decryption failure is logged and yields an empty string, which reads the same as no
        /// password.
        /// </summary>
        private static string DecryptString(byte[] buffer)
        {
            try
            {
                return cr.DecryptString(buffer);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
            }
            return string.Empty;
        }

        /// <summary>
        /// An encryption failure is logged and yields null, so the password setter stores nothing.
        /// </summary>
        private static byte[] EncryptString(string plaintext)
        {
            try
            {
                return cr.EncryptString(plaintext);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
            }
            return null;
        }
        #endregion

        #region IAutoNamingSettings
        /// <summary>
        /// Null tc or a blank name gives false. An invalid or over-length pattern throws. A name
        /// not fitting the pattern needs a rename. A fitting name needs one only for a MAC pattern
        /// when the name lacks the MAC's last digitCount characters.
        /// </summary>
        public bool ShouldRename(ThinClient tc, string currentName)
        {
            if (tc != null
                && !string.IsNullOrWhiteSpace(currentName))
            {
                if (!IsValid)
                {
                    throw new ArgumentException("The specified naming pattern '" + namingPattern + "' is invalid or contains invalid characters.", nameof(namingPattern));
                }

                if (tc.Platform == ClientPlatform.Windows)
                {
                    if (NameLength > AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH)
                        throw new ArgumentOutOfRangeException(nameof(namingPattern), $"The length of specified name '{namingPattern}' is too long for Windows devices. ($15 max)");
                }
                else if (NameLength > AutoNamingSettings.LINUX_MAX_NAME_LENGTH)
                {
                    throw new ArgumentOutOfRangeException(nameof(namingPattern), $"The length of specified name '{namingPattern}' is too long. ($64 max)");
                }

                if (!string.IsNullOrWhiteSpace(rxNamingPattern))
                {
                    if (Regex.IsMatch(currentName, rxNamingPattern, RegexOptions.IgnoreCase))
                    {
                        // With a 12-character MAC and digitCount 6, Substring(6) is the last six
                        // characters.
                        string macPatternString = tc.MAC.Substring(MAX_DIGIT_COUNT - this.digitCount);
                        // If it's using the MAC, but the current name doesn't match the MAC, then it should be renamed
                        // Otherwise, no rename is needed
                        return UsingMac && !currentName.Contains(macPatternString, StringComparison.OrdinalIgnoreCase);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as the overload above, applied to tc.Name.
        /// </summary>
        public bool ShouldRename(ThinClient tc)
        {
            if (tc != null)
            {
                if (!IsValid)
                {
                    throw new ArgumentException("The specified naming pattern '" + namingPattern + "' is invalid or contains invalid characters.", nameof(namingPattern));
                }

                if (tc.Platform == ClientPlatform.Windows)
                {
                    if (NameLength > AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH)
                        throw new ArgumentOutOfRangeException(nameof(namingPattern), $"The length of specified name '{namingPattern}' is too long for Windows devices. ($15 max)");
                }
                else if (NameLength > AutoNamingSettings.LINUX_MAX_NAME_LENGTH)
                {
                    throw new ArgumentOutOfRangeException(nameof(namingPattern), $"The length of specified name '{namingPattern}' is too long. ($64 max)");
                }

                if (!string.IsNullOrWhiteSpace(rxNamingPattern))
                {
                    if (Regex.IsMatch(tc.Name, rxNamingPattern, RegexOptions.IgnoreCase))
                    {
                        string macPatternString = tc.MAC.Substring(MAX_DIGIT_COUNT - this.digitCount);
                        // If it's using the MAC, but the current name doesn't match the MAC, then it should be renamed
                        // Otherwise, no rename is needed
                        return UsingMac && !tc.Name.Contains(macPatternString, StringComparison.OrdinalIgnoreCase);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a name only for a valid index pattern and an index of at least 1; otherwise
        /// empty.
        /// </summary>
        public string GetFormattedName(int index)
        {
            if (IsValid
                && UsingIndex
                && index > 0
                && !string.IsNullOrWhiteSpace(namingFormatString))
            {
                return namingFormatString.Format(index);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the last digitCount characters of mac, e.g. "001122AABBCC" with 4 gives "BBCC". A
        /// mac shorter than digitCount makes Substring throw.
        /// </summary>
        public string GetFormattedName(string mac)
        {
            if (IsValid
                && UsingMac
                && !string.IsNullOrWhiteSpace(mac)
                && !string.IsNullOrWhiteSpace(namingFormatString))
            {
                string macPatternString = (digitCount > 0 ? mac.Substring(mac.Length - digitCount, digitCount) : mac);
                return string.Format(namingFormatString, macPatternString);
            }

            return string.Empty;
        }

        /// <summary>
        /// Each call with an index pattern consumes a new index, so repeated calls produce
        /// different names. The result is also stored in NewName and cut to 15 (Windows) or 64
        /// characters.
        /// </summary>
        public string GetEffectiveName(ThinClient tc)
        {
            if (IsValid && !string.IsNullOrWhiteSpace(namingFormatString))
            {
                if (tc != null)
                {
                    if (UsingIndex)
                    {
                        // The current index is used, then advanced; ShouldUpdateDbIndex flags that
                        // the new value must be saved.
                        NewName = namingFormatString.Format(this.nextIndex++);
                        ShouldUpdateDbIndex = true;
                    }
                    else
                    {
                        NewName = string.Format(namingFormatString, (digitCount > 0 ? tc.MAC.Substring(tc.MAC.Length - digitCount, digitCount) : tc.MAC));
                    }

                    if (tc.Platform == ClientPlatform.Windows)
                    {
                        if (NewName.Length > AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH)
                        {
                            // Example: "ABCDEF-{0}" with a 12-character MAC is 19 long, so the
                            // excess is 4 and MAC.Substring(4) leaves 8 characters, for 15 in
                            // total. An excess as long as the MAC part, or an index name, is
                            // simply truncated.
                            int excessLength = NewName.Length - AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH;
                            int macLength = digitCount > 0 ? digitCount : tc.MAC.Length;
                            if (UsingMac && excessLength > 0 && excessLength < macLength)
                            {
                                // If we're only a little too long, then we can use fewer digits
                                // Grab fewer chars from the MAC
                                NewName = string.Format(namingFormatString, tc.MAC.Substring(tc.MAC.Length - macLength + excessLength));
                            }
                            else
                            {
                                NewName = NewName.Substring(0, AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH);
                            }
                        }
                    }
                    else
                    {
                        if (NewName.Length > AutoNamingSettings.LINUX_MAX_NAME_LENGTH)
                        {
                            // Same shortening rule as the Windows branch, against a 64-character
                            // limit.
                            int excessLength = NewName.Length - AutoNamingSettings.LINUX_MAX_NAME_LENGTH;
                            int macLength = digitCount > 0 ? digitCount : tc.MAC.Length;
                            if (UsingMac && excessLength > 0 && excessLength < macLength)
                            {
                                // If we're only a little too long, then we can use fewer digits
                                // Grab fewer chars from the MAC
                                NewName = string.Format(namingFormatString, tc.MAC.Substring(tc.MAC.Length - macLength + excessLength));
                            }
                            else
                            {
                                NewName = NewName.Substring(0, AutoNamingSettings.LINUX_MAX_NAME_LENGTH);
                            }
                        }
                    }
                }
                else
                {
                    NewName = string.Empty;
                }
            }
            else
            {
                // we've got nothing
                NewName = string.Empty;
            }

            return NewName;
        }
        #endregion

        #region equality and comparison operators

        /// <summary>
        /// Determines if thennaming pattern options are the same as the specifed object.
        /// </summary>
        /// <param name="obj">the object to be compared</param>
        /// <returns>
        /// @dot.ignore
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            
            return obj is GroupAutoNamingSettings && Equals(obj as GroupAutoNamingSettings);
        }

        /// <summary>
        /// Determines if the naming pattern options are the same as the specifed object.
        /// </summary>
        /// <param name="other">the GroupAutoNamingSettings object to be compared</param>
        /// <returns>
        /// @dot.ignore
        /// </returns>
        public bool Equals(GroupAutoNamingSettings other)
        {
            // GroupName and NextIndex are not compared. The password is compared case-sensitively
            // after decryption.
            if (ReferenceEquals(this, other))
                return true;

            if (other == null)
                return false;

            return this.GroupId.Equals(other.GroupId)
                && this.NamingPattern.EqualsIgnoreCase(other.NamingPattern)
                && this.JoinDomain.Equals(other.JoinDomain)
                && this.DomainName.EqualsIgnoreCase(other.DomainName)
                && this.DomainOu.EqualsIgnoreCase(other.DomainOu)
                && this.Username.EqualsIgnoreCase(other.Username)
                && this.Password.Equals(other.Password);
        }

        /// <summary>
        /// Determines if the two GroupAutoNamingSetting objects are equal.
        /// </summary>
        /// <param name="a">the first GroupAutoNamingSetting to be compared.</param>
        /// <param name="b">the second GroupAutoNamingSetting object to be compared.</param>
        /// <returns>
        /// @dot.ignore
        /// </returns>
        public static bool operator ==(GroupAutoNamingSettings a, GroupAutoNamingSettings b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Determines if the two GroupAutoNamingSetting objects are equal.
        /// </summary>
        /// <param name="a">the first GroupAutoNamingSetting object to be compared.</param>
        /// <param name="b">the second GroupAutoNamingSetting object to be compared.</param>
        /// <returns>
        /// @dot.ignore
        /// </returns>
        public static bool operator !=(GroupAutoNamingSettings a, GroupAutoNamingSettings b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Gets the hash code for the GroupAutoNamingSetting object.
        /// </summary>
        /// <returns>the hashcode for the GroupAutoNamingSetting</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
        #region Serialization
        /// <summary>
        /// Converts the naming pattern setting associated with the group to a csv string.
        /// </summary>
        /// <returns>Returns the naming pattern options as a string.</returns>
        public string ToCsvString()
        {
            StringBuilder builder = new StringBuilder();
            // A field holding a comma, or starting with a quote, is quoted with its quotes doubled,
            // as TryParse reads it; other fields are written as-is. Domain fields appear only when
            // JoinDomain is true, and the password only after a username, in encrypted hex form.
            string Field(string value) => value != null && (value.Contains(",") || value.StartsWith("\"")) ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
            builder.Append($"{GroupId},{Field(GroupName)},{NamingPattern}");
            if (JoinDomain)
            {
                builder.Append($",{ConfigBool.ToLowerString(JoinDomain)},{Field(DomainName)}");

                // With an OU the user and password fields are always written, empty or not, as
                // TryParse finds the OU only among eight fields.
                if (!DomainOu.IsEmpty())
                    builder.Append($",{Field(DomainOu)},{Field(Username)},{(Username.IsEmpty() || Password.IsEmpty() ? "" : EncryptedPass)}");
                else if (!Username.IsEmpty())
                {
                    builder.Append($",{Field(Username)}");

                    if (!Password.IsEmpty())
                        builder.Append($",{EncryptedPass}");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts the naming pattern setting associated with the group to a string.
        /// </summary>
        /// <returns>Returns the naming pattern options as a string.</returns>
        public override string ToString()
        {
            // Credentials are left out of this text.
            return $"{{{GroupId},{GroupName},{NamingPattern},{JoinDomain},{DomainName},{NextIndex}}}";
        }

        /// <summary>
        /// Attempts to parse the specified string to return a GroupAutoNamingSetting object.
        /// </summary>
        /// <param name="valueString">the string to be parsed for conversion to a GroupAutoNamingSetting</param>
        /// <param name="settings">the output GroupAutoNamingSettings object.</param>
        /// <returns>Returns true if the string was parsed as a GroupAutoNamingSettings object.</returns>
        public static bool TryParse(string valueString, out GroupAutoNamingSettings settings)
        {
            // Needs at least three comma-separated fields, the first an integer group ID; a quoted
            // field may hold commas. Later fields are optional, and an unparsable JoinDomain stays
            // false. Any exception is logged, and the result is false with null settings.
            settings = null;
            try
            {
                if (!valueString.IsEmpty() && valueString.Contains(","))
                {
                    string[] split = CsvFieldRegex.Matches(valueString).Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : m.Value).ToArray();
                    if (split.Length > 2)
                    {
                        int gid = -1;
                        if (int.TryParse(split[0], out gid))
                        {
                            // Passing the pattern through the constructor runs the pattern parser.
                            // NextIndex starts at 1.
                            settings = new GroupAutoNamingSettings(gid, split[2]) { GroupName = split[1] };
                            bool jd = false;
                            if (split.Length > 3 && bool.TryParse(split[3], out jd))
                            {
                                settings.JoinDomain = jd;
                            }
                            if (split.Length > 4)
                            {
                                settings.DomainName = split[4];
                            }
                            int offset = split.Length > 7 ? 1 : 0;
                            if (offset > 0)
                            {
                                settings.DomainOu = split[5];
                            }
                            if (split.Length > 5 + offset)
                            {
                                settings.Username = split[5 + offset];
                            }
                            if (split.Length > 6 + offset)
                            {
                                settings.EncryptedPass = split[6 + offset];
                            }

                            return true;
                        }
                        else
                        {
                            Log.LogError("Failed to parse Group ID from auto-naming entry \"{0}\".", valueString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                settings = null;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// The copy shares passBuffer, but the password setters replace that array rather than
        /// changing it, so later sets on one copy don't affect the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
