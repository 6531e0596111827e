/*
 * Orders lists of ThinClient objects by a named column, optionally putting online clients ahead of
 * offline ones. SortThinClientsEnhanced checks the column and direction against the public
 * whitelists, then runs a LINQ OrderBy whose key is a TcComparerValue built by GetTcComparerValue.
 * GetSortValueForColumn supplies the raw value for the column. TcComparerValue.CompareTo applies
 * the online and connection-type rules first, then hands the two raw values to CompareValues,
 * which picks a timestamp, boolean, numeric, IP, size, version or alphanumeric comparison.
 * Failures are logged and give either a tie or the caller's list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Standalone sorting service for ThinClient objects
    /// </summary>
    public static class ThinClientSortingService
    {
        // Valid sort columns
        public static readonly string[] ValidSortColumns = new string[] {
            // Core identification and properties
            "Id", "Name", "GroupName", "GroupId", "Status", "Alive", "IsUserBusy", "UserBusy",
            "Authorized", "Locked",
            
            // Network properties
            "IP", "LastIP", "PrivateIP", "MAC", "WirelessMAC", "WirelessIP", "IpEndPointString",
            
            // System properties
            "Platform", "PlatformName", "PlatformFullName", "Model", "Type",
            "AgentType", "Version", "VersionString", "ImageVersion", 
            "WindowsImage", "WsAgentVersionString", "HtmlGuiVersion", "XmlConfigVersion",
            
            // Template and configuration
            "LastAppliedTemplate", "Template", "TemplateName", "template_name", 
            "TemplateApplied", "TemplateAppliedDateString",
            
            // Storage and memory
            "SystemDrive", "HDDCapString", "HDDFreeString", "DriveSpaceFree", 
            "RAM", "RAMCapString", "RAMFreeString",
            
            // Timestamps and activity
            "LastResponded", "TimestampString", "LastSeen", 
            "IdleTime", "IdleTimeString", "IdleMinutes",
            
            // Features and status
            "Addons", "FirmwareAddons", "Comment", "Info", 
            "LastUser", "LastVdiUserLogin", "WriteFilter", "EWFStateString",
            
            // Licensing and registration
            "LicenseType", "Tag", "RegistrationCode", "RegCode",
            
            // Connectivity
            "UsingWsRelay", "WLAN", "WirelessConnected", "WsRelayIP", "WsRelayPort",

            // Additional properties
            "Username", "DomainName", "DomainMembership", "SerialNumber", 
            "BiosModel", "BiosVersion", "SupportsXmlConfig", "SupportsDeferral", 
            "IsUpgradeServer", "FwHostPath", "FwHostEnabled", "PXERelayEnabled", "VNCPromptEnabled",

            // Legacy names
            "Agent", "OrgId"
        };

        // Valid sort directions
        public static readonly string[] ValidSortDirections = new string[] { 
            "asc", "desc"
        };

        /// <summary>
        /// Sort key for a ThinClient, comparable to other sort keys
        /// </summary>
        private class TcComparerValue : IComparable<TcComparerValue>
        {
            /// <summary>
            /// True when the client counts as online; GetTcComparerValue takes this from Alive, and
            /// for name sorts also from a recent timestamp.
            /// </summary>
            public bool IsAlive { get; set; }
            /// <summary>
            /// Set only when the client is alive and connected through the WebSocket relay;
            /// together with IsRegularOnline it splits online clients into two exclusive groups,
            /// and both are false for offline clients.
            /// </summary>
            public bool IsSecureConnectedOnline { get; set; }
            public bool IsRegularOnline { get; set; }
            /// <summary>
            /// Raw column value from GetSortValueForColumn, never null because GetTcComparerValue
            /// replaces null with an empty string; its runtime type decides which branch of
            /// CompareValues applies.
            /// </summary>
            public object SortValue { get; set; }
            public bool SortAsc { get; set; }
            /// <summary>
            /// When false, CompareTo ignores the three online flags and orders purely by SortValue.
            /// </summary>
            public bool SortByOnline { get; set; }
            public bool IsTimestamp { get; set; }
            /// <summary>
            /// Column name as requested; CompareValues reads it only to decide whether the IP
            /// comparison applies.
            /// </summary>
            public string FieldType { get; set; }

            /// <summary>
            /// With online sorting, online clients precede offline ones in both directions. Among
            /// online clients, regular connections precede relay connections when ascending and
            /// follow them when descending. Ties within a group fall through to CompareValues. Each
            /// branch applies the direction itself, so callers always sort ascending by this key.
            /// </summary>
            public int CompareTo(TcComparerValue other)
            {
                // A null key sorts before this one.
                if (other == null) return 1;
                
                try
                {
                    // Online/offline prioritization (if enabled)
                    if (SortByOnline)
                    {
                        // If both are online, apply connection type priority
                        if (IsAlive && other.IsAlive)
                        {
                            // Regular connections come before secure (wsrelay) ones in ascending order
                            if (IsSecureConnectedOnline && other.IsRegularOnline)
                                return SortAsc ? 1 : -1;  // Secure comes last in ascending, first in descending
                            // Mirror of the previous case, so swapping the operands flips the sign
                            // and the ordering stays consistent.
                            if (IsRegularOnline && other.IsSecureConnectedOnline)
                                return SortAsc ? -1 : 1;  // Regular comes first in ascending, last in descending
                            
                            // Both same type, compare values normally
                            return CompareValues(SortValue, other.SortValue, SortAsc, IsTimestamp, FieldType);
                        }
                        
                        // One online, one offline - always show online first
                        if (IsAlive && !other.IsAlive)
                            return -1; // This is online, so it comes first
                        // Example: an offline client compared with an online one returns 1 whether
                        // SortAsc is true or false, so offline clients stay at the end of a
                        // descending list too.
                        if (!IsAlive && other.IsAlive)
                            return 1; // Other is online, so it comes first
                        
                        // Both offline, compare normally
                        return CompareValues(SortValue, other.SortValue, SortAsc, IsTimestamp, FieldType);
                    }
                    else
                    {
                        // When online sorting disabled, just compare values directly
                        return CompareValues(SortValue, other.SortValue, SortAsc, IsTimestamp, FieldType);
                    }
                }
                catch (Exception ex)
                {
                    // A failed comparison is logged and reported as equal, so the sort continues
                    // with the two clients treated as tied.
                    ServerLog.LogError($"Error in TcComparerValue.CompareTo: {ex.Message}");
                    return 0;
                }
            }

            /// <summary>
            /// Picks a comparison by testing, in a fixed order, the timestamp flag, booleans,
            /// numbers, IP columns, size strings, version strings and finally the alphanumeric
            /// fallback; the first match wins. Every branch except the fallback negates its result
            /// for descending order, while the fallback receives sortAsc and negates internally.
            /// </summary>
            private int CompareValues(object x, object y, bool sortAsc, bool isTimestamp, string fieldType = null)
            {
                try
                {
                    // Handle timestamp comparison (chronological order)
                    if (isTimestamp)
                    {
                        // Empty or unparseable text becomes DateTime.MinValue, so clients without
                        // a timestamp sort first ascending and last descending.
                        DateTime dtX = ParseDateTime(x?.ToString());
                        DateTime dtY = ParseDateTime(y?.ToString());
                        int result = dtX.CompareTo(dtY);
                        return sortAsc ? result : -result;
                    }

                    // Handle boolean values first
                    if (x is bool boolX && y is bool boolY)
                    {
                        // Booleans order false before true, so an ascending sort on Alive lists
                        // offline clients first.
                        int result = boolX.CompareTo(boolY);
                        return sortAsc ? result : -result;
                    }

                    // Check if both values are numeric
                    bool isNumericX = IsNumeric(x);
                    // Numeric strings count too: "9" and "10" both parse as doubles and compare as
                    // 9 < 10 instead of character by character.
                    bool isNumericY = IsNumeric(y);
                    
                    if (isNumericX && isNumericY)
                    {
                        // This test runs before the version test, so a two-part value such as
                        // "1.10" is read as the double 1.1 and sorts before "1.9"; only values
                        // with more than one dot reach the version branch.
                        double numX = Convert.ToDouble(x);
                        double numY = Convert.ToDouble(y);
                        int result = numX.CompareTo(numY);
                        return sortAsc ? result : -result;
                    }

                    // Handle IP addresses specially only for actual IP field types
                    if (fieldType != null && fieldType.ToLower().Contains("ip"))
                    {
                        // Applies to any column whose lowercased name contains "ip", such as IP,
                        // LastIP, PrivateIP, WirelessIP and IpEndPointString.
                        string strX = x?.ToString();
                        string strY = y?.ToString();
                        
                        // Check if IPs are valid (not null/empty/Unknown)
                        bool validX = !string.IsNullOrEmpty(strX) && strX != "Unknown" && strX != "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz" && IsIPAddress(strX);
                        // The sentinel string that GetSortValueForColumn returns for a missing or
                        // "Unknown" address is rejected here, as is any text IPAddress cannot
                        // parse.
                        bool validY = !string.IsNullOrEmpty(strY) && strY != "Unknown" && strY != "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz" && IsIPAddress(strY);
                        
                        // A valid address is placed before an invalid or missing one when
                        // ascending, and after it when descending.
                        if (validX && validY)
                        {
                            // Both valid, use numerical IP comparison
                            uint ipX = ParseIPAddress(strX);
                            uint ipY = ParseIPAddress(strY);
                            int result = ipX.CompareTo(ipY);
                            return sortAsc ? result : -result;
                        }
                        else if (validX && !validY)
                        {
                            // X has valid IP, Y doesn't - valid IP first
                            return sortAsc ? -1 : 1;
                        }
                        else if (!validX && validY)
                        {
                            // Y has valid IP, X doesn't - valid IP first
                            return sortAsc ? 1 : -1;
                        }
                        else
                        {
                            // Neither has valid IP, fall back to string comparison
                            int result = string.Compare(strX ?? "", strY ?? "", StringComparison.OrdinalIgnoreCase);
                            // When neither side is a valid address, including two sentinel values,
                            // the texts are compared ordinally, ignoring case.
                            return sortAsc ? result : -result;
                        }
                    }

                    // Handle disk sizes (RAMCapString, HDDCapString, etc.)
                    if (IsSizeString(x?.ToString()) && IsSizeString(y?.ToString()))
                    {
                        // Both sides must contain a number followed by KB, MB, GB or TB; for
                        // example "8 GB" becomes 8 × 1024³ = 8589934592 bytes and sorts after "512
                        // MB" at 536870912.
                        long sizeX = ParseSizeString(x?.ToString());
                        long sizeY = ParseSizeString(y?.ToString());
                        int result = sizeX.CompareTo(sizeY);
                        return sortAsc ? result : -result;
                    }

                    // Handle version strings for VersionString and ImageVersion
                    if (IsVersion(x?.ToString()) && IsVersion(y?.ToString()))
                    {
                        // Version.TryParse needs two to four dotted components, so "10.0.19041.1"
                        // and "10.0.17763.2" compare component by component, third part first
                        // deciding here.
                        Version verX = ParseVersion(x?.ToString());
                        Version verY = ParseVersion(y?.ToString());
                        int result = verX.CompareTo(verY);
                        return sortAsc ? result : -result;
                    }

                    // Use alpha-numerically string comparison for names and other text
                    int strCompResult = SortAlphaNumStrings(x?.ToString() ?? "", y?.ToString() ?? "", sortAsc, convertToLower: true);
                    // All remaining values, including mixed pairs where only one side is numeric
                    // or boolean, are compared as lowercased text, with an empty string in place
                    // of null.
                    return strCompResult;
                }
                catch (Exception ex)
                {
                    // Any exception, for example from a numeric conversion, is logged and the pair
                    // is treated as equal.
                    ServerLog.LogError($"Error in CompareValues: {ex.Message}");
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the caller's own list when it is empty or when the column or direction is
        /// missing or not whitelisted, a new empty list when clients is null, and a new sorted list
        /// otherwise.
        /// </summary>
        public static List<ThinClient> SortThinClientsEnhanced(List<ThinClient> clients, string sortColumn, string sortDirection, bool sortByOnline = true, int timeoutSeconds = 30)
        {
            if (clients == null || clients.Count == 0)
                return clients ?? new List<ThinClient>();
            
            if (string.IsNullOrEmpty(sortColumn) || string.IsNullOrEmpty(sortDirection))
                return clients;

            // The column check below ignores case, so "name" and "Name" both pass; the trimmed
            // column is passed on as typed and lowercased later where needed.
            string columnId = sortColumn.Trim();
            string direction = sortDirection.Trim().ToLower();

            // Validate inputs
            if (!ValidSortColumns.Any(col => col.Equals(columnId, StringComparison.OrdinalIgnoreCase)))
            {
                ServerLog.LogWarning($"Invalid sort column: {columnId}. Using default order.");
                return clients;
            }

            // The direction was lowercased above, so "DESC" passes this exact match.
            if (!ValidSortDirections.Contains(direction))
            {
                ServerLog.LogWarning($"Invalid sort direction: {direction}. Using default order.");
                return clients;
            }

            try
            {
                // Create TcComparerValue wrappers for each client
                bool isAscending = direction == "asc";
                
                // OrderBy compares the wrappers through TcComparerValue.CompareTo and is a stable
                // sort, so clients with equal keys keep their incoming order; the call always
                // sorts ascending because each key carries the direction.
                var sortedClients = clients.OrderBy(tc => GetTcComparerValue(tc, columnId, isAscending, sortByOnline)).ToList();
                return sortedClients;
            }
            catch (Exception ex)
            {
                ServerLog.LogError($"Error sorting thin clients: {ex.Message}");
                // On failure the unsorted original list is returned, so callers still get every
                // client.
                return clients;
            }
        }

        /// <summary>
        /// Sorts by the specified column with online clients first
        /// </summary>
        public static List<ThinClient> SortThinClients(List<ThinClient> clients, string sortColumn, string sortDirection, int timeoutSeconds = 30)
        {
            return SortThinClientsEnhanced(clients, sortColumn, sortDirection, true, timeoutSeconds);
        }

        /// <summary>
        /// Pure sorting method without online prioritization - just sorts by the specified column
        /// </summary>
        public static List<ThinClient> SortThinClientsPure(List<ThinClient> clients, string sortColumn, string sortDirection, int timeoutSeconds = 30)
        {
            return SortThinClientsEnhanced(clients, sortColumn, sortDirection, false, timeoutSeconds);
        }

        /// <summary>
        /// Creates a TcComparerValue from a ThinClient for the specified sort column
        /// </summary>
        private static TcComparerValue GetTcComparerValue(ThinClient tc, string sortColumn, bool sortAsc, bool sortByOnline)
        {
            try
            {
                // Any column without a matching case yields an empty string for every client,
                // leaving the order to the online flags and the stable sort.
                object sortValue = GetSortValueForColumn(tc, sortColumn);
                
                // Handle null sort values - ensure they sort consistently
                if (sortValue == null)
                {
                    sortValue = string.Empty;
                }
                
                // When sorting by name, treat clients seen within the last 3 minutes as online
                bool isAlive = tc.Alive;
                // For name sorts only, a client not marked Alive still counts as online if its
                // FtTimestamp falls within the last three minutes.
                if (sortColumn.Equals("name", StringComparison.OrdinalIgnoreCase) && !tc.Alive)
                {
                    // The limit is expressed as a file time so it can be compared directly with
                    // FtTimestamp; a larger timestamp means the client was seen more recently than
                    // the limit.
                    long aliveLimit = DateTime.Now.AddMinutes(-3).ToFileTime();
                    if (tc.FtTimestamp > aliveLimit)
                    {
                        isAlive = true;
                    }
                }
                
                // Determine client types for sorting
                bool isSecureConnectedOnline = isAlive && tc.UsingWsRelay;
                // Both flags depend on isAlive, so an offline relay client is neither
                // secure-online nor regular-online and falls into the offline group in CompareTo.
                bool isRegularOnline = isAlive && !tc.UsingWsRelay;
                
                return new TcComparerValue
                {
                    IsAlive = isAlive,
                    IsSecureConnectedOnline = isSecureConnectedOnline,
                    IsRegularOnline = isRegularOnline,
                    SortValue = sortValue,
                    SortAsc = sortAsc,
                    SortByOnline = sortByOnline,
                    IsTimestamp = IsTimestampField(sortColumn),
                    FieldType = sortColumn // Store the original field type for better type detection
                };
            }
            catch (Exception ex)
            {
                // On error the client gets an offline key with an empty value, so it sorts among
                // the offline clients instead of aborting the whole sort.
                ServerLog.LogError($"Error in GetTcComparerValue: {ex.Message}");
                // Return a safe default
                return new TcComparerValue
                {
                    IsAlive = false,
                    IsSecureConnectedOnline = false,
                    IsRegularOnline = false,
                    SortValue = string.Empty,
                    SortAsc = sortAsc,
                    SortByOnline = sortByOnline,
                    IsTimestamp = false,
                    FieldType = sortColumn
                };
            }
        }

        /// <summary>
        /// Gets the value to sort by for a specific column from ThinClient object
        /// </summary>
        private static object GetSortValueForColumn(ThinClient tc, string columnId)
        {
            // A null client yields an empty string, the same value as an unknown column.
            if (tc == null) return string.Empty;

            // Convert to lowercase for case-insensitive matching
            string mappedColumn = columnId.ToLower();

            // Switches on the lowercased column, and several aliases share a case, for example
            // Model and Type, or LastResponded, TimestampString and LastSeen. String properties
            // are coalesced to empty, while flags and counts are returned boxed as their own
            // types, which lets CompareValues use its boolean and numeric branches.
            switch (mappedColumn)
            {
                case "id":
                    return tc.Id ?? string.Empty;
                case "name":
                    return tc.Name ?? string.Empty;
                case "groupname":
                    return tc.GroupName ?? string.Empty;
                case "groupid":
                    return tc.GroupId;
                case "status":
                    return tc.Status.ToString();
                case "alive":
                    return tc.Alive;
                case "isuserbusy":
                case "userbusy":
                    return tc.IsUserBusy;
                case "authorized":
                    return tc.Authorized;
                case "locked":
                    return tc.Locked;
                case "ip":
                    {
                        string ipAddress = tc.IP;
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "Unknown")
                            return "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                        return ipAddress;
                    }
                case "lastip":
                    {
                        string ipAddress = tc.LastIP;
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "Unknown")
                            return "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                        return ipAddress;
                    }
                case "privateip":
                    {
                        string ipAddress = tc.PrivateIP;
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "Unknown")
                            return "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                        return ipAddress;
                    }
                case "mac":
                    return tc.MAC ?? string.Empty;
                case "wirelessmac":
                    return tc.WirelessMAC ?? string.Empty;
                case "wirelessip":
                    {
                        string ipAddress = tc.WirelessIP;
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "Unknown")
                            return "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                        return ipAddress;
                    }
                case "ipendpointstring":
                    // An absent endpoint uses the same sentinel as the other IP columns.
                    return tc.IpEndPoint?.ToString() ?? "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                case "platform":
                    // Platform, AgentType and LicenseType sort by the text GetName returns, so
                    // their order follows that text rather than the underlying enum value.
                    return tc.Platform.GetName();
                case "platformname":
                    return tc.PlatformName ?? string.Empty;
                case "platformfullname":
                    return tc.PlatformFullName ?? string.Empty;
                case "model":
                case "type":
                    return tc.Model ?? string.Empty;
                case "agenttype":
                case "agent":
                    return tc.AgentType.GetName();
                case "version":
                case "versionstring":
                    return tc.VersionString ?? string.Empty;
                case "imageversion":
                case "windowsimage":
                    return tc.ImageVersion ?? string.Empty;
                case "wsagentversionstring":
                    return tc.WsAgentVersionString ?? string.Empty;
                case "htmlguiversion":
                    return tc.HtmlGuiVersion ?? string.Empty;
                case "xmlconfigversion":
                    return tc.XmlConfigVersion ?? string.Empty;
                case "lastappliedtemplate":
                    return tc.LastAppliedTemplate ?? string.Empty;
                case "template":
                case "templatename":
                    return tc.TemplateName ?? string.Empty;
                case "template_name":
                    return tc.template_name ?? string.Empty;
                case "templateapplied":
                    // The date is turned into text with ToString and this column is not in
                    // IsTimestampField, so it goes through the text comparisons rather than the
                    // chronological one.
                    return tc.TemplateAppliedDate?.ToString() ?? string.Empty;
                case "templateapplieddatestring":
                    return tc.TemplateAppliedDateString ?? string.Empty;
                case "systemdrive":
                case "hddcapstring":
                    return tc.HDDCapString ?? string.Empty;
                case "hddfreestring":
                case "drivespacefree":
                    return tc.HDDFreeString ?? string.Empty;
                case "ram":
                    return tc.RAMCap;
                case "ramcapstring":
                    return tc.RAMCapString ?? string.Empty;
                case "ramfreestring":
                    return tc.RAMFreeString ?? string.Empty;
                case "lastresponded":
                case "timestampstring":
                case "lastseen":
                    // These three names are recognised by IsTimestampField, so their text is
                    // parsed as dates before comparison.
                    return tc.TimestampString ?? string.Empty;
                case "idletime":
                    return tc.IdleTime;
                case "idletimestring":
                    return tc.IdleTimeString ?? string.Empty;
                case "idleminutes":
                    // Same value as idletime, so both columns order identically.
                    return tc.IdleTime;
                case "addons":
                case "firmwareaddons":
                    return tc.FirmwareAddons ?? string.Empty;
                case "comment":
                    return tc.Comment ?? string.Empty;
                case "info":
                    return tc.InfoString ?? string.Empty;
                case "lastuser":
                case "lastvdiuserlogin":
                case "lastvdiuser":
                    return tc.LastVdiUserLogin ?? string.Empty;
                case "writefilter":
                case "ewfstatestring":
                    return tc.EWFStateString ?? string.Empty;
                case "licensetype":
                    return tc.LicenseType.GetName();
                case "tag":
                    return tc.Tag ?? string.Empty;
                case "registrationcode":
                case "regcode":
                    return tc.RegistrationCode ?? string.Empty;
                case "usingwsrelay":
                    return tc.UsingWsRelay;
                case "wlan":
                    return tc.WLAN;
                case "wirelessconnected":
                    return tc.WirelessConnected;
                case "wsrelayip":
                    // WsRelayIP, WsRelayPort and SerialNumber return constants, so every client
                    // ties and the order depends only on the online grouping and incoming order.
                    return string.Empty;
                case "wsrelayport":
                    return 0;
                case "username":
                    return tc.Username ?? string.Empty;
                case "domainname":
                    return tc.DomainName ?? string.Empty;
                case "domainmembership":
                    return tc.DomainMembership.ToString();
                case "serialnumber":
                    return string.Empty;
                case "biosmodel":
                    return tc.BiosModel ?? string.Empty;
                case "biosversion":
                    return tc.BiosVersion ?? string.Empty;
                case "supportsxmlconfig":
                    return tc.SupportsXmlConfig;
                case "supportsdeferral":
                    return tc.SupportsDeferral;
                case "isupgradeserver":
                    return tc.IsUpgradeServer;
                case "fwhostpath":
                    return tc.FwHostPath ?? string.Empty;
                case "fwhostenabled":
                    return tc.FwHostEnabled;
                case "pxerelayenabled":
                    return tc.PXERelayEnabled;
                case "vncpromptenabled":
                    return tc.VNCPromptEnabled;

                default:
                    // Any column without a case gives an empty string for every client.
                    return string.Empty;
            }
        }


        #region Helper Methods

        private static bool IsTimestampField(string columnId)
        {
            string[] timestampFields = {
                "timestampstring", "templateapplieddatestring", "lastresponded", "lastseen"
            };
            // Matched on the lowercased column, so "LastSeen" and "TemplateAppliedDateString" are
            // both treated as timestamps.
            return timestampFields.Contains(columnId.ToLower());
        }
        /// <summary>
        /// Alpha-numerically string comparison function - handles mixed alpha-numeric sorting
        /// </summary>
        private static int SortAlphaNumStrings(string strA, string strB, bool sortAsc = true, bool convertToLower = true)
        {
            // Strings with the same letters are ordered by their digits as integers, so "tc9"
            // precedes "tc10"; otherwise the whole lowercased strings are compared ordinally
            // ignoring case. The direction is applied here, unlike in the other CompareValues
            // branches.
            try
            {
                // charPattern strips everything except letters and numPattern everything except
                // digits; both are built on each call.
                Regex charPattern = new Regex("[^a-zA-Z]", RegexOptions.IgnoreCase);
                Regex numPattern = new Regex("[^0-9]", RegexOptions.IgnoreCase);

                // Convert both strings to lower case if required
                string strMatchA = convertToLower ? 
                    (int.TryParse(strA, out _) ? strA.ToLower() : strA?.ToLower() ?? string.Empty) : 
                    (int.TryParse(strA, out _) ? strA : strA ?? string.Empty);
                string strMatchB = convertToLower ? 
                    (int.TryParse(strB, out _) ? strB.ToLower() : strB?.ToLower() ?? string.Empty) : 
                    (int.TryParse(strB, out _) ? strB : strB ?? string.Empty);

                // Return '0' if strings are equal
                if (strMatchA == strMatchB)
                    return 0;

                // Keep only the letters
                string strMatchACharOnly = charPattern.Replace(strMatchA, "");
                // Example: "TC-01" and "tc_7" both reduce to "tc", so the digit rule decides their
                // order.
                string strMatchBCharOnly = charPattern.Replace(strMatchB, "");

                // If both have equal letter components, sort by numbers first
                if (strMatchACharOnly == strMatchBCharOnly)
                {
                    // Now, keep only the digits
                    string strMatchANumOnly = numPattern.Replace(strMatchA, "");
                    // Digits are joined from anywhere in the string, so "a1b2" yields 12.
                    string strMatchBNumOnly = numPattern.Replace(strMatchB, "");

                    int numA, numB;
                    // If both numbers are integers, compare them as integers
                    if (int.TryParse(strMatchANumOnly, out numA) && int.TryParse(strMatchBNumOnly, out numB))
                    {
                        // For "tc-01" against "tc_7" this compares 1 with 7 and returns -1 when
                        // ascending.
                        int result = (numA == numB) ? 0 : (numA > numB) ? 1 : -1;
                        return sortAsc ? result : -result;
                    }
                    else
                    {
                        // Returns based on which is higher
                        int result = string.IsNullOrEmpty(strMatchANumOnly) ? -1 : 1;
                        // Reached when either digit part is empty or too large for int; the result
                        // is -1 when A has no digits and 1 otherwise, so "tc" precedes "tc5"
                        // ascending.
                        return sortAsc ? result : -result;
                    }
                }

                // If the letters are not equal, sort alphabetically
                {
                    // Compares the full lowercased strings, digits included, so "alpha2" precedes
                    // "beta1".
                    int result = string.Compare(strMatchA, strMatchB, StringComparison.OrdinalIgnoreCase);
                    return sortAsc ? result : -result;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError($"Error in SortAlphaNumStrings: {ex.Message}");
                return 0;
            }
        }

        private static uint ParseIPAddress(string ip)
        {
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip, out var address))
                return 0;

            byte[] bytes = address.GetAddressBytes();
            if (bytes.Length == 4)
                return BitConverter.ToUInt32(Enumerable.Reverse(bytes).ToArray(), 0);

            return 0;
        }

        /// <summary>
        /// Reads the first number-and-unit pair using binary multiples, so "1.5 GB" becomes
        /// 1610612736; text without a KB, MB, GB or TB unit returns 0.
        /// </summary>
        private static long ParseSizeString(string sizeStr)
        {
            if (string.IsNullOrEmpty(sizeStr))
                return 0;

            var match = Regex.Match(sizeStr, @"(\d+(?:\.\d+)?)\s*(KB|MB|GB|TB)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                double value = double.Parse(match.Groups[1].Value);
                string unit = match.Groups[2].Value.ToUpper();

                switch (unit)
                {
                    case "KB": return (long)(value * 1024);
                    case "MB": return (long)(value * 1024 * 1024);
                    case "GB": return (long)(value * 1024 * 1024 * 1024);
                    case "TB": return (long)(value * 1024 * 1024 * 1024 * 1024);
                }
            }

            return 0;
        }

        /// <summary>
        /// Uses DateTime.TryParse with the current culture and falls back to DateTime.MinValue for
        /// empty or unreadable text.
        /// </summary>
        private static DateTime ParseDateTime(string dateStr)
        {
            if (string.IsNullOrEmpty(dateStr) || !DateTime.TryParse(dateStr, out var result))
                return DateTime.MinValue;

            return result;
        }

        private static Version ParseVersion(string versionStr)
        {
            if (string.IsNullOrEmpty(versionStr) || !Version.TryParse(versionStr, out var version))
                return new Version(0, 0, 0, 0);

            return version;
        }

        /// <summary>
        /// Boxed int, long, double, float and decimal count directly, and strings count when
        /// double.TryParse accepts them; booleans and other types do not.
        /// </summary>
        private static bool IsNumeric(object value)
        {
            if (value == null) return false;

            return value is int || value is long || value is double || value is float || value is decimal ||
                   (value is string str && double.TryParse(str, out _));
        }

        private static bool IsIPAddress(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            return IPAddress.TryParse(value, out _);
        }

        /// <summary>
        /// Matches anywhere in the text, so "8 GB RAM" qualifies; the pattern matches the one
        /// ParseSizeString uses, so any string accepted here also parses there.
        /// </summary>
        private static bool IsSizeString(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            return Regex.IsMatch(value, @"\d+(?:\.\d+)?\s*(KB|MB|GB|TB)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Gate for ParseVersion; values without a dot, such as "7", fail here and fall through to
        /// the text comparison.
        /// </summary>
        private static bool IsVersion(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            return Version.TryParse(value, out _);
        }
        #endregion
    }
}
