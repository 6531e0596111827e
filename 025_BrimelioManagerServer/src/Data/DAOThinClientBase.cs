/*
 * Reads and writes per-client rows of the MySQL `client` table through the shared
 * DBConnection.Instance singleton, and installs two SQL helper functions that convert between
 * Windows FILETIME values and DATETIME. Every data method first checks
 * DBConnection.Instance.Connected. When there is no connection, readers return empty strings,
 * empty lists, false, zero or an enum default, and writers do nothing, so callers never see an
 * error for a missing connection. Row values flow in through ThinClient in InsertOrUpdate or
 * through the narrower Update methods, and flow out through the Get methods. The `hw` and `info`
 * columns hold packed strings that matching writer and reader methods split and rebuild.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using MySql.Data.MySqlClient;
using Brimelio.Manager.Common;
using Brimelio.Manager.Data;
using Brimelio.Manager.Exceptions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// All members are static and keep no state of their own, so every call issues its own query
	/// against the current connection.
	/// </summary>
	public class DAOThinClientBase
	{
		#region Properties

        /// <summary>
        /// Used only by the string.Format statements and Clear; the other queries spell out
        /// `client` directly, so changing this value does not move them.
        /// </summary>
        public const string TABLE_NAME = "client";
        #endregion

        #region Functions

        public const string TO_DATETIME_FUNCTION_NAME = "ToDateTime";
        public const string TO_FILETIME_FUNCTION_NAME = "ToFileTime";

        /// <summary>
        /// Creates each function only when FunctionExists reports it missing from the BrimelioMgr
        /// schema, so calling this at every startup is harmless and a half-installed pair is
        /// completed. Any exception from the check or the DDL is passed to ServerLog.LogException
        /// instead of reaching the caller.
        /// </summary>
        public static void CreateDateTimeFunctions()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(TO_DATETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // DROP FUNCTION IF EXISTS runs before CREATE in the same batch, which removes
                    // a leftover definition the check did not see. Ftime is taken in 100-ns units
                    // and divided by 10 to get microseconds after 1601-01-01, so Ftime =
                    // 10,000,000 yields 1,000,000 microseconds, which is '1601-01-01 00:00:01'.
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS ToDateTime;

CREATE DEFINER=`root`@`localhost` FUNCTION `ToDateTime`(Ftime BIGINT) RETURNS VARCHAR(40) CHARSET utf8
    DETERMINISTIC
BEGIN
    DECLARE Result VARCHAR(40);
    SET Result = DATE_ADD('1601-01-01',INTERVAL (Ftime/10) MICROSECOND);
    RETURN (Result);
END
");
                }

                if (!DBConnection.Instance.FunctionExists(TO_FILETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // The offset since 1970 is counted in whole seconds and multiplied by 1000 to
                    // get milliseconds, so fractions of a second are dropped. The fixed constant
                    // is added, and the sum is multiplied by 10000 to give 100-ns units. For DTime
                    // = '1970-01-01 00:00:10' the offset is 10 s = 10,000 ms, and the result is
                    // (11644473600000 + 10000) * 10000.
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS ToFileTime;

CREATE DEFINER=`root`@`localhost` FUNCTION `ToFileTime`(DTime DATETIME) RETURNS BIGINT
    DETERMINISTIC
BEGIN
    DECLARE Result BIGINT;
    DECLARE MsecBetween1601And1970 BIGINT;
    DECLARE MsecBetween1970AndDate BIGINT;

    SET MsecBetween1601And1970 = 11644473600000;

    SET MsecBetween1970AndDate = TIMESTAMPDIFF(SECOND,'1970-01-01 00:00:00',DTime)* 1000;

    SET Result = (MsecBetween1601And1970 + MsecBetween1970AndDate) * 10000;

    RETURN (Result);
END
");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        public static List<string> GetIpAddressList()
        {
            var ipAddresses = new List<string>();
            
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT DISTINCT `lastip` FROM client ORDER BY `lastip`"))
                {
                    // HasRows is false for an empty result, which ends the loop at once and leaves
                    // the list empty.
                    while (rs.HasRows && rs.Read())
                    {
                        ipAddresses.Add(rs.GetStringOrDefault("lastip"));
                    }
                }
            }
            
            return ipAddresses;
        }

        /// <summary>
        /// Returns the name of the first matching row, or an empty string when the id is absent or
        /// there is no connection.
        /// </summary>
        public static string GetName(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `name` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetStringOrDefault("name");
                    }
                }
            }
            
            return string.Empty;
        }

        public static string GetLastIP(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `lastip` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetStringOrDefault("lastip");
                    }
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// An absent id gives false, the same value as a stored false, so a caller cannot tell the
        /// two apart.
        /// </summary>
        public static bool WasUsingWsRelay(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `using_wsrelay` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetBooleanOrDefault("using_wsrelay");
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// The stored small integer is cast straight to the enum. When no row exists, Windows is
        /// returned, the same value GetIdList treats as "no platform filter".
        /// </summary>
        public static ClientPlatform GetPlatform(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `platform` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return (ClientPlatform)rs.GetInt16("platform");
                    }
                }
            }
            
            return ClientPlatform.Windows;
        }

        /// <summary>
        /// Same pattern as GetPlatform, with Manager as the fallback for an unknown id. GetIdList
        /// also treats Manager as "no agent filter".
        /// </summary>
        public static AgentType GetAgentType(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `agent` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return (AgentType)rs.GetInt16("agent");
                    }
                }
            }
            
            return AgentType.Manager;
        }

        /// <summary>
        /// Returns four numbers in the order InsertOrUpdate packs them: HDD capacity, HDD free, RAM
        /// capacity and RAM free. The result is all zeros when the row is missing, the text is
        /// blank, fewer than four fields exist or a field fails to parse.
        /// </summary>
        public static double[] GetHardwareInfo(string id)
        {
            var info = string.Empty;
            // This zero-filled array is the fallback value, so callers always get an array of
            // length four.
            var hardwareInfo = new double[4];

            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `hw` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        info = rs.GetStringOrDefault("hw");
                    }
                }

                try
                {
                    if (!string.IsNullOrWhiteSpace(info))
                    {
                        // For example, "500;120.5;8;3" splits into four fields and gives [500,
                        // 120.5, 8, 3]. Fields after the fourth are ignored.
                        var split = info.Split(';');

                        if (split.Length >= 4)
                        {
                            hardwareInfo = new double[4]
                            {
                                Convert.ToDouble(split[0]),
                                Convert.ToDouble(split[1]),
                                Convert.ToDouble(split[2]),
                                Convert.ToDouble(split[3])
                            };
                        }
                    }
                }
                catch
                {

                }
            }

            return hardwareInfo;
        }

        public static string GetVersionString(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `vers` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetStringOrDefault("vers");
                    }
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Both filters are added as literal integer comparisons after "WHERE 1 = 1", which lets
        /// each AND clause be appended on its own. A null filter adds no clause. Passing Windows or
        /// Manager also adds no clause, so GetIdList(ClientPlatform.Windows) returns ids of every
        /// platform.
        /// </summary>
        public static List<string> GetIdList(ClientPlatform? platformToFilter = null, AgentType? agentType = null)
        {
            var list = new List<string>();
            
            if (DBConnection.Instance.Connected)
            {
                var cmd = new StringBuilder(@"
SELECT DISTINCT `id`
FROM client
WHERE 1 = 1");

                // For example, a Linux-style platform value of 2 would append "AND `platform` =
                // 2". Only a non-null value other than Windows reaches this branch.
                if (platformToFilter != null && platformToFilter != ClientPlatform.Windows)
                {
                    cmd.Append(string.Format(@"
AND `platform` = {0}", (int)platformToFilter.Value));
                }
                if (agentType != null && agentType != AgentType.Manager)
                {
                    cmd.Append(string.Format(@"
AND `agent` = {0}", (int)agentType.Value));
                }

                using (var rs = DBConnection.Instance.ExecuteReader(cmd.ToString()))
                {
                    while (rs.HasRows && rs.Read())
                    {
                        list.Add(rs.GetString("id"));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The caller's text is placed verbatim after WHERE. It can refer to the client columns
        /// through alias t1, to ws_client through t2 (joined on id) and to locks through t3 (joined
        /// where locks.name equals the client id). Because the joins are LEFT joins, a client with
        /// no match in ws_client or locks is still returned when the criteria allow it.
        /// </summary>
        public static List<string> GetIdList(string criteria)
        {
            var list = new List<string>();
            
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader(@"
SELECT t1.`id` FROM client AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN locks AS t3 ON t1.`id` = t3.`name`
WHERE " + criteria))
                {
                    while (rs.HasRows && rs.Read())
                    {
                        list.Add(rs.GetString("id"));
                    }
                }
            }
            
            return list;
        }

        /// <summary>
        /// LIKE makes % and _ inside name act as wildcards, so "PC%" matches any name that starts
        /// with PC. EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
        /// </summary>
        public static bool NameExists(string name)
        {
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM client WHERE `name` LIKE @name LIMIT 1)", new MySqlParameter("@name", name)));
        }

        /// <summary>
        /// Used by UpdateId as a guard before renaming. It returns false without a connection, just
        /// as it does for an absent id.
        /// </summary>
        public static bool Exists(string id)
        {
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM client WHERE `id` = @id LIMIT 1)", new MySqlParameter("@id", id)));
        }

        /// <summary>
        /// Counts distinct ids and returns 0 when the scalar is DBNull or there is no connection.
        /// </summary>
        public static int Count()
        {
            if (DBConnection.Instance.Connected)
            {
                var count = DBConnection.Instance.ExecuteScalar("SELECT COUNT(DISTINCT `id`) FROM client");
                if (!DBNull.Value.Equals(count))
                {
                    return Convert.ToInt32(count);
                }
            }

            return 0;
        }

        /// <summary>
        /// Skips ids equal to "Unknown" in any letter case, as Insert does. Both branches insert a
        /// full row for a new id. For an existing id they differ only in whether `info` is
        /// overwritten.
        /// </summary>
        public static void InsertOrUpdate(ThinClient tc, bool overwriteAll = false)
        {
            if (DBConnection.Instance.Connected && !tc.Id.EqualsIgnoreCase("Unknown"))
            {
                // The same parameter array serves both statements. `hw` is packed as
                // HDDCap;HDDFree;RAMCap;RAMFree, the layout GetHardwareInfo splits.
                var parms = new []
                {
                    new MySqlParameter("@id", tc.Id),
                    new MySqlParameter("@platform", (int)tc.Platform),
                    new MySqlParameter("@agent", (int)tc.AgentType),
                    new MySqlParameter("@authorized", tc.Authorized),
                    new MySqlParameter("@mac", tc.MAC),
                    new MySqlParameter("@wlan", tc.WLAN),
                    new MySqlParameter("@using_wsrelay", tc.UsingWsRelay),
                    new MySqlParameter("@lastip", tc.LastIP),
                    new MySqlParameter("@name", tc.Name),
                    new MySqlParameter("@type", tc.Model),
                    new MySqlParameter("@vers", tc.VersionString),
                    new MySqlParameter("@hw", tc.HDDCap + ";" + tc.HDDFree + ";" + tc.RAMCap + ";" + tc.RAMFree),
                    new MySqlParameter("@ewf", (int)tc.EWFState),
                    new MySqlParameter("@domain_membership", (int)tc.DomainMembership),
                    new MySqlParameter("@domain_name", tc.DomainName),
                    new MySqlParameter("@info", tc.InfoString),
                    new MySqlParameter("@template_name", tc.template_name),
                    new MySqlParameter("@template_date", tc.TemplateAppliedDateString),
                    new MySqlParameter("@upgrade_server", tc.IsUpgradeServer),
                    new MySqlParameter("@fwhost_enabled", tc.FwHostEnabled),
                    new MySqlParameter("@supports_deferral", tc.SupportsDeferral),
                    new MySqlParameter("@htmlgui_version", tc.HtmlGuiVersion),
                    new MySqlParameter("@xmlconfig_version", tc.XmlConfigVersion),
                    new MySqlParameter("@idle_time", tc.IdleTime),
                    new MySqlParameter("@time_stamp", tc.FtTimestamp)
                };

                // With overwriteAll set, `info` is replaced outright, which also discards any
                // stored Comment entry.
                if (overwriteAll)
                {
                    DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `info`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @info, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name, `info` = @info,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp", parms);
                }
                else
                {
                    // This update clause leaves `info` out, so an existing row keeps its stored
                    // info unless the step below rewrites it.
                    DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `info`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @info, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp", parms);

                    // UpdateInfo is called with append left true, which carries the stored Comment
                    // over into the new info. A blank InfoString leaves the stored info untouched.
                    if (!string.IsNullOrWhiteSpace(tc.InfoString))
                    {
                        UpdateInfo(tc.Id, tc.InfoString);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a minimal row for a new id. On a duplicate id it resets domain membership to
        /// false and the domain name to empty, and rewrites platform and agent. All other columns
        /// keep their current values.
        /// </summary>
        public static void Insert(string id, ClientPlatform platform, AgentType agent)
        {
            if (DBConnection.Instance.Connected && !id.EqualsIgnoreCase("Unknown"))
            {
                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `domain_membership`, `domain_name`, `agent`)
VALUES (@id, @platform, @domain_membership, @domain_name, @agent)
ON DUPLICATE KEY UPDATE `platform` = @platform, `domain_membership` = @domain_membership,
    `domain_name` = @domain_name, `agent` = @agent",
                    new MySqlParameter("@id", id), new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@domain_membership", false), new MySqlParameter("@domain_name", string.Empty),
                    new MySqlParameter("@agent", (int)agent));
            }
        }

        public static void Delete(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM client WHERE `id` = @id", new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// With append true, the new info is parsed into a ClientInfo, and a Comment found in the
        /// stored info replaces any Comment in the new one. The result is then serialized and
        /// written. For example, new "A=1" with a stored Comment "x" is written with A=1 plus
        /// Comment=x. With append false, the given text is written unchanged.
        /// </summary>
        public static void UpdateInfo(string id, string info, bool append = true)
        {
            if (DBConnection.Instance.Connected)
            {
                var parm = new MySqlParameter("@info", info);

                if (append)
                {
                    // Keep the comment that is already stored in the database
                    var info1 = new ClientInfo(info);

                    // ExecuteScalar returns null when no row matches. That case, like a blank
                    // stored value, skips the merge and writes the caller's text as given.
                    var info2 = (string)DBConnection.Instance.ExecuteScalar("SELECT `info` FROM client WHERE `id` = @id", new MySqlParameter("@id", id));

                    if (!string.IsNullOrWhiteSpace(info2))
                    {
                        var info3 = new ClientInfo(info2);
                        if (info3.ContainsKey("Comment"))
                        {
                            info1["Comment"] = info3["Comment"];
                        }

                        // The serialized ClientInfo is used only when stored info existed.
                        // Otherwise the original parameter built from the raw text stays in place.
                        parm = new MySqlParameter("@info", info1.ToString());
                    }
                }

                DBConnection.Instance.ExecuteCommand("UPDATE client SET `info` = @info WHERE `id` = @id", parm, new MySqlParameter("@id", id));
            }
        }

        public static void UpdateName(string id, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `name` = @name WHERE `id` = @id", new MySqlParameter("@name", name), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The rename is skipped when the old id is absent. The Exists check is a separate query,
        /// made before the UPDATE runs.
        /// </summary>
        public static void UpdateId(string oldId, string newId)
        {
            if (DBConnection.Instance.Connected && Exists(oldId))
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `id` = @newId WHERE `id` = @oldId",
                    new MySqlParameter("@newId", newId),
                    new MySqlParameter("@oldId", oldId));
            }
        }

        public static void UpdatePlatform(string id, ClientPlatform platform, AgentType agent)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `platform` = @platform, `agent` = @agent WHERE `id` = @id",
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@agent", (int)agent),
                    new MySqlParameter("@id", id));
            }
        }

        public static void UpdateAuthorized(string id, bool authorized)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `authorized` = @authorized WHERE `id` = @id",
                    new MySqlParameter("@authorized", authorized),
                    new MySqlParameter("@id", id));
            }
        }

        public static void UpdateLastIP(string id, string lastIp)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `lastip` = @lastip WHERE `id` = @id", new MySqlParameter("@lastip", lastIp), new MySqlParameter("@id", id));
            }
        }

        public static void UpdateGeneralInfo(string id, string name, string type, string version)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `name` = @name, `type` = @type, `vers` = @vers WHERE `id` = @id",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@type", type),
                    new MySqlParameter("@vers", version),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The four doubles are formatted with the current culture into a quoted literal in the
        /// same a;b;c;d layout that GetHardwareInfo parses, so both sides must run under a culture
        /// with the same decimal separator.
        /// </summary>
        public static void UpdateHardwareInfo(string id, double hdcap, double hdfree, double ramcap, double ramfree)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(string.Format("UPDATE {0} SET `hw` = '{1};{2};{3};{4}' WHERE `id` = @id", TABLE_NAME, hdcap, hdfree, ramcap, ramfree), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The integer is formatted directly into the statement text. Only the id goes through a
        /// parameter.
        /// </summary>
        public static void UpdateEWFState(string id, int ewf)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(string.Format("UPDATE {0} SET `ewf` = {1} WHERE `id` = @id", TABLE_NAME, ewf), new MySqlParameter("@id", id));
            }
        }

        public static void UpdatePreferredNIC(string id, string mac, bool wlan)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `mac` = @mac, `wlan` = @wlan WHERE `id` = @id",
                    new MySqlParameter("@mac", mac),
                    new MySqlParameter("@wlan", wlan),
                    new MySqlParameter("@id", id));
            }
        }

        public static void UpdateDomainInfo(string id, DomainMembership domainMembership, string domainName)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `domain_membership` = @domain_membership, `domain_name` = @domain_name WHERE `id` = @id",
                    new MySqlParameter("@domain_membership", (int)domainMembership),
                    new MySqlParameter("@domain_name", domainName),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Runs two statements in sequence: the flag update, then a read-modify-write of `info`.
        /// The stored info is parsed, FwHostPath is set (to an empty string when no path is given),
        /// and the whole text is written back with append false. Any stored Comment survives
        /// because it came from the stored text itself.
        /// </summary>
        public static void UpdateFwHostEnabled(string id, bool enabled, string fwHostPath = "")
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `fwhost_enabled` = @fwhost_enabled WHERE `id` = @id", new MySqlParameter("@fwhost_enabled", enabled), new MySqlParameter("@id", id));

                var clientInfo = new ClientInfo(GetInfo(id));
                clientInfo["FwHostPath"] = fwHostPath;
                UpdateInfo(id, clientInfo.ToString(), false);
            }
        }

        /// <summary>
        /// Returns the raw packed info text, or an empty string when there is no row or no
        /// connection. UpdateFwHostEnabled builds on this value.
        /// </summary>
        public static string GetInfo(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `info` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetStringOrDefault("info");
                    }
                }
            }
            
            return string.Empty;
        }

        public static void UpdateIdleTime(string id, int idleTime)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `idle_time` = @idle_time WHERE `id` = @id",
                    new MySqlParameter("@idle_time", idleTime),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The column is read as a 32-bit integer and widened to long. An absent id or no
        /// connection gives 0.
        /// </summary>
        public static long GetIdleTime(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `idle_time` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetInt32("idle_time");
                    }
                }
            }
            
            return 0L;
        }

        /// <summary>
        /// The value is expected in 100-ns FILETIME units, since GetLastResponded converts it with
        /// DateTime.FromFileTime.
        /// </summary>
        public static void UpdateTimestamp(string id, long ftTimestamp)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `time_stamp` = @time_stamp WHERE `id` = @id",
                    new MySqlParameter("@time_stamp", ftTimestamp),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Returns 0 for an absent id, which GetLastResponded treats as "never responded".
        /// </summary>
        public static long GetTimestamp(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `time_stamp` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetInt64("time_stamp");
                    }
                }
            }
            
            return 0L;
        }

        /// <summary>
        /// Returns null when the timestamp is zero or negative. It also returns null when
        /// FromFileTime throws for a value outside the DateTime range, because the empty catch
        /// swallows that exception. A positive value is converted to local time, so
        /// 116444736000000000 maps to 1970-01-01 00:00 UTC shown in the server's time zone.
        /// </summary>
        public static DateTime? GetLastResponded(string id)
        {
            try
            {
                var ts = GetTimestamp(id);
                if (ts > 0L)
                {
                    return DateTime.FromFileTime(ts);
                }
            }
            catch
            {

            }
            
            return null;
        }

        public static void UpdateTemplateInfo(string id, string templateName, string templateDate)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `template_name` = @template_name, `template_date` = @template_date WHERE `id` = @id",
                    new MySqlParameter("@template_name", templateName),
                    new MySqlParameter("@template_date", templateDate),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// An absent id or no connection yields false, the same as a stored false.
        /// </summary>
        public static bool IsFwHostEnabled(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var rs = DBConnection.Instance.ExecuteReader("SELECT `fwhost_enabled` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (rs.HasRows && rs.Read())
                    {
                        return rs.GetBooleanOrDefault("fwhost_enabled");
                    }
                }
            }
            
            return false;
        }

        public static void UpdateSupportsDeferral(string id, bool value)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `supports_deferral` = @supports_deferral WHERE `id` = @id", new MySqlParameter("@supports_deferral", value), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Truncates the whole table in the BrimelioMgr schema, removing every client row at once.
        /// </summary>
        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
        #endregion
    }
}
