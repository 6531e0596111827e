/*
 * Reads and writes rows of the client table, one row per thin client keyed by `id`, through the
 * shared DBConnection.Instance singleton. Every public method first checks
 * DBConnection.Instance.Connected and, when disconnected, does nothing or returns a neutral value
 * such as an empty string, false, 0 or an empty list, so callers cannot tell "not connected" from
 * "no such row". The getters each select a single column by id and read the first row only. The
 * writers either upsert a whole ThinClient snapshot or update one group of columns.
 * CreateDateTimeFunctions installs two SQL helpers for converting between stored FILETIME-style
 * tick counts and DATETIME values.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Stateless holder of static helpers; every statement is built by concatenating TABLE_NAME, so
    /// all methods target the same table.
    /// </summary>
    public class DAOThinClientBase
    {
        /// <summary>
        /// Spliced directly into each SQL string, so its value must be a valid unquoted table
        /// identifier.
        /// </summary>
        public const string TABLE_NAME = "client";
        /// <summary>
        /// Used only for the existence check; the CREATE statement hard-codes the function name, so
        /// renaming means editing both places.
        /// </summary>
        public const string TO_DATETIME_FUNCTION_NAME = "ToDateTime";
        public const string TO_FILETIME_FUNCTION_NAME = "ToFileTime";

        /// <summary>
        /// Creates each SQL function only if it is not already present in the BrimelioMgr schema,
        /// so repeated calls at startup leave existing definitions untouched.
        /// </summary>
        public static void CreateDateTimeFunctions()
        {
            try
            {
                // The existence check runs first, so a function already defined with a different
                // body is never replaced by this code.
                if (!DBConnection.Instance.FunctionExists(TO_DATETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // ToDateTime divides the tick count by 10 to get microseconds and adds them to
                    // 1601-01-01; for example, Ftime = 10000000 gives 1000000 microseconds, which
                    // is one second past that base date, returned as text.
                    string cmd =
                        @"
DROP FUNCTION IF EXISTS ToDateTime;

CREATE DEFINER=`root`@`localhost` FUNCTION `ToDateTime`(Ftime BIGINT) RETURNS VARCHAR(40) CHARSET utf8
    DETERMINISTIC
BEGIN
    DECLARE Result VARCHAR(40);
    SET Result = DATE_ADD('1601-01-01',INTERVAL (Ftime/10) MICROSECOND);
    RETURN (Result);
END
";
                    // The command text holds two statements, a DROP and a CREATE, sent as a single
                    // ExecuteCommand call.
                    DBConnection.Instance.ExecuteCommand(cmd);
                }

                // Checked independently of the first function, so a database missing only one
                // helper still gets that one created.
                if (!DBConnection.Instance.FunctionExists(TO_FILETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // ToFileTime takes whole seconds since 1970 via TIMESTAMPDIFF, multiplies by
                    // 1000, adds the fixed offset and multiplies by 10000; for '1970-01-01
                    // 00:00:01' the inner value is 1000 ms before the offset is added, and any
                    // fraction of a second is dropped.
                    string function =
                        @"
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
";
                    DBConnection.Instance.ExecuteCommand(function);
                }
            }
            catch (Exception ex)
            {
                // Any failure in either creation is logged and swallowed, so the caller continues
                // even if neither function exists.
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Returns every distinct last-known IP in sorted order; rows whose value is null come back
        /// as whatever GetStringOrDefault yields for them.
        /// </summary>
        public static List<string> GetIpAddressList()
        {
            List<string> result = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT DISTINCT `lastip` FROM " + TABLE_NAME + " ORDER BY `lastip`";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd))
                {
                    // HasRows guards the empty result; Read then advances row by row until the set
                    // is exhausted.
                    while (reader.HasRows && reader.Read())
                        result.Add(reader.GetStringOrDefault("lastip"));
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up one client's name; only the first matching row is read.
        /// </summary>
        public static string GetName(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `name` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("name");
                }
            }
            // An empty string stands for disconnected, an unknown id, or an empty name alike.
            return String.Empty;
        }

        public static string GetLastIP(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `lastip` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("lastip");
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reads the stored relay flag and falls back to false when the row is missing or the
        /// database is disconnected.
        /// </summary>
        public static bool WasUsingWsRelay(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `using_wsrelay` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetBooleanOrDefault("using_wsrelay");
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the platform column as a 16-bit integer by position and casts it to the enum; the
        /// cast performs no range check.
        /// </summary>
        public static ClientPlatform GetPlatform(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `platform` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return (ClientPlatform)reader.GetInt16(0);
                }
            }
            // A literal 0 converts implicitly to any enum, so a missing row yields the enum's zero
            // member.
            return 0;
        }

        /// <summary>
        /// Same pattern as GetPlatform, reading the agent column by position and casting it to
        /// AgentType.
        /// </summary>
        public static AgentType GetAgentType(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `agent` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return (AgentType)reader.GetInt16(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Parses the `hw` column, stored as four semicolon-separated numbers by InsertOrUpdate and
        /// UpdateHardwareInfo, into an array of hard-disk capacity and free space followed by RAM
        /// capacity and free space.
        /// </summary>
        public static double[] GetHardwareInfo(string id)
        {
            string hardwareString = String.Empty;
            // Starts as all zeros so every failure path, including a disconnected database, a
            // missing row or bad text, returns four zeros.
            double[] hardwareInfo = new double[4] { 0, 0, 0, 0 };

            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `hw` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        hardwareString = reader.GetStringOrDefault("hw");
                }

                try
                {
                    // Skips parsing when the row was absent or the column held only whitespace.
                    if (!String.IsNullOrWhiteSpace(hardwareString))
                    {
                        string[] temp = hardwareString.Split(';');
                        // Fewer than four parts leaves the zero array, and parts past the fourth
                        // are ignored; a non-numeric part throws, and the empty catch below then
                        // keeps the zeros.
                        if (temp.Length >= 4)
                            hardwareInfo = new double[4] { Convert.ToDouble(temp[0]), Convert.ToDouble(temp[1]), Convert.ToDouble(temp[2]), Convert.ToDouble(temp[3]) };
                    }
                }
                catch
                {
                }
            }

            return hardwareInfo;
        }

        /// <summary>
        /// Returns the stored version text for one client, or an empty string.
        /// </summary>
        public static string GetVersionString(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `vers` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("vers");
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Builds the id query dynamically; a null filter or the Unknown member means no
        /// restriction on that column.
        /// </summary>
        public static List<string> GetIdList(ClientPlatform? platformToFilter = null, AgentType? agentType = null)
        {
            List<string> result = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                // The always-true "1 = 1" lets each optional filter be appended as "AND ..."
                // without tracking whether it is the first condition.
                StringBuilder cmdBuilder = new StringBuilder(@"
SELECT DISTINCT `id`
FROM " + TABLE_NAME + @"
WHERE 1 = 1");

                // The filter value is written into the SQL as the enum's integer; with platform 2
                // and no agent filter, the text ends "WHERE 1 = 1 AND `platform` = 2".
                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    cmdBuilder.Append(String.Format(@"
AND `platform` = {0}", (int)platformToFilter.Value));

                // Applied independently of the platform filter, so both can combine into two AND
                // clauses.
                if (agentType.HasValue && agentType != AgentType.Unknown)
                    cmdBuilder.Append(String.Format(@"
AND `agent` = {0}", (int)agentType.Value));

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmdBuilder.ToString()))
                {
                    while (reader.HasRows && reader.Read())
                        result.Add(reader.GetString("id"));
                }
            }

            return result;
        }

        /// <summary>
        /// Runs a caller-supplied WHERE clause verbatim against the client table joined to
        /// ws_client (alias t2) and locks (alias t3, matched on its `name` column), so criteria may
        /// refer to columns through the t1, t2 and t3 aliases.
        /// </summary>
        public static List<string> GetIdList(string criteria)
        {
            List<string> result = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                // There is no DISTINCT here, so an id appears once for every joined row that
                // satisfies the criteria.
                string cmd = @"
SELECT t1.`id` FROM " + TABLE_NAME + @" AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN locks AS t3 ON t1.`id` = t3.`name`
WHERE " + criteria;

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd))
                {
                    while (reader.HasRows && reader.Read())
                        result.Add(reader.GetString("id"));
                }
            }

            return result;
        }

        /// <summary>
        /// EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true; names are matched
        /// with the column's own collation.
        /// </summary>
        public static bool NameExists(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT EXISTS (SELECT 1 FROM " + TABLE_NAME + " WHERE `name` = @name LIMIT 1)";

                var parameters = new MySqlParameter[] {
                    new MySqlParameter("@name", name)
                };

                object result = DBConnection.Instance.ExecuteScalar(cmd, parameters);
                // Returns false both when no row has that name and, further down, when the
                // database is disconnected.
                return Convert.ToBoolean(result);
            }
            return false;
        }

        /// <summary>
        /// Used by UpdateId as a guard; it returns false when disconnected, exactly as for a
        /// missing id.
        /// </summary>
        public static bool Exists(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT EXISTS (SELECT 1 FROM " + TABLE_NAME + " WHERE `id` = @id LIMIT 1)";

                object result = DBConnection.Instance.ExecuteScalar(cmd, new MySqlParameter("@id", id));
                return Convert.ToBoolean(result);
            }
            return false;
        }

        /// <summary>
        /// Counts distinct ids, not rows.
        /// </summary>
        public static int Count()
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT COUNT(DISTINCT `id`) FROM " + TABLE_NAME;

                object o = DBConnection.Instance.ExecuteScalar(cmd);
                // A DBNull scalar is mapped to 0 rather than passed to Convert.ToInt32.
                if (!Convert.DBNull.Equals(o))
                    return Convert.ToInt32(o);
            }

            return 0;
        }

        /// <summary>
        /// Upserts a full ThinClient snapshot; clients whose Id is "Unknown", compared
        /// case-insensitively, are never stored.
        /// </summary>
        public static void InsertOrUpdate(ThinClient tc, bool overwriteAll = false)
        {
            // The Unknown check prevents a placeholder id from creating or overwriting a real row.
            if (DBConnection.Instance.Connected && !tc.Id.EqualsIgnoreCase("Unknown"))
            {
                // The hardware values are written twice, as the combined `hw` text read by
                // GetHardwareInfo and again as four separate numeric columns.
                var parameters = new MySqlParameter[] {
                        new MySqlParameter("@id", tc.Id),
                        new MySqlParameter("@platform", (int)tc.Platform),
                        new MySqlParameter("@agent", (int)tc.AgentType),
                        new MySqlParameter("@authorized", tc.Authorized),
                        new MySqlParameter("@mac", tc.MAC),
                        new MySqlParameter("@wlan", tc.WLAN),
                        new MySqlParameter("@using_wsrelay", tc.UsingWsRelay),
                        new MySqlParameter("@lastip", tc.LastIP),
                        new MySqlParameter("@ipaddress", tc.IP),
                        new MySqlParameter("@name", tc.Name),
                        new MySqlParameter("@type", tc.Model),
                        new MySqlParameter("@vers", tc.VersionString),
                        new MySqlParameter("@hw", $"{tc.HDDCap};{tc.HDDFree};{tc.RAMCap};{tc.RAMFree}"),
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
                        new MySqlParameter("@time_stamp", tc.FtTimestamp),
                        new MySqlParameter("@hdd_cap", tc.HDDCap),
                        new MySqlParameter("@hdd_free", tc.HDDFree),
                        new MySqlParameter("@ram_cap", tc.RAMCap),
                        new MySqlParameter("@ram_free", tc.RAMFree),
                        new MySqlParameter("@firmware_addons", tc.FirmwareAddons ?? String.Empty),
                        new MySqlParameter("@last_vdi_login", tc.LastVdiUserLogin),
                        new MySqlParameter("@image_version", tc.ImageVersionDb ?? String.Empty),
                        new MySqlParameter("@license_type", tc.LicenseType.GetName()),
                        new MySqlParameter("@ewf_state_string", tc.EWFStateStringDb ?? String.Empty),
                        new MySqlParameter("@has_config", tc.HasConfig)
                    };

                // The two branches share the INSERT text and differ only in their duplicate-key
                // update: with overwriteAll the `info` column is replaced outright.
                if (overwriteAll)
                {
                    string insertCmd =
                        @"
INSERT IGNORE INTO " + TABLE_NAME + @" (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `info`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`, `hdd_cap`, `hdd_free`,
    `ram_cap`, `ram_free`, `firmware_addons`, `last_vdi_login`, `image_version`, `license_type`, `ewf_state_string`, `has_config`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @info, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp, @hdd_cap, @hdd_free, @ram_cap, @ram_free,
    @firmware_addons, @last_vdi_login, @image_version, @license_type, @ewf_state_string, @has_config)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name, `info` = @info,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp,
    `hdd_cap` = @hdd_cap, `hdd_free` = @hdd_free, `ram_cap` = @ram_cap, `ram_free` = @ram_free,
    `firmware_addons` = @firmware_addons, `last_vdi_login` = @last_vdi_login, `image_version` = @image_version,
    `license_type` = @license_type, `ewf_state_string` = @ewf_state_string";
                    DBConnection.Instance.ExecuteInsert(insertCmd, parameters);
                }
                else
                {
                    // Here `info` is left out of the duplicate-key update, so an existing row
                    // keeps its info text until the merge step below.
                    string insertCmd =
                        @"
INSERT IGNORE INTO " + TABLE_NAME + @" (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `info`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`, `hdd_cap`, `hdd_free`,
    `ram_cap`, `ram_free`, `firmware_addons`, `last_vdi_login`, `image_version`, `license_type`, `ewf_state_string`, `has_config`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @info, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp, @hdd_cap, @hdd_free, @ram_cap, @ram_free,
    @firmware_addons, @last_vdi_login, @image_version, @license_type, @ewf_state_string, @has_config)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp,
    `hdd_cap` = @hdd_cap, `hdd_free` = @hdd_free, `ram_cap` = @ram_cap, `ram_free` = @ram_free,
    `firmware_addons` = @firmware_addons, `last_vdi_login` = @last_vdi_login, `image_version` = @image_version,
    `license_type` = @license_type, `ewf_state_string` = @ewf_state_string";
                    DBConnection.Instance.ExecuteInsert(insertCmd, parameters);

                    // Merges the new info through UpdateInfo in append mode, which carries an
                    // existing "Comment" entry over into the incoming info; a blank InfoString
                    // leaves the stored text unchanged.
                    if (!String.IsNullOrWhiteSpace(tc.InfoString))
                        UpdateInfo(tc.Id, tc.InfoString);
                }
            }
        }

        /// <summary>
        /// Creates a minimal row, or on an existing id overwrites platform and agent and resets
        /// domain membership to false and the domain name to empty.
        /// </summary>
        public static void Insert(string id, ClientPlatform platform, AgentType agent)
        {
            if (DBConnection.Instance.Connected && !id.EqualsIgnoreCase("Unknown"))
            {
                // Columns not listed keep their table defaults on a fresh insert.
                string cmd =
                    @"
INSERT IGNORE INTO " + TABLE_NAME + @" (`id`, `platform`, `domain_membership`, `domain_name`, `agent`)
VALUES (@id, @platform, @domain_membership, @domain_name, @agent)
ON DUPLICATE KEY UPDATE `platform` = @platform, `domain_membership` = @domain_membership,
    `domain_name` = @domain_name, `agent` = @agent";

                var parameters = new MySqlParameter[] {
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@domain_membership", false),
                    new MySqlParameter("@domain_name", String.Empty),
                    new MySqlParameter("@agent", (int)agent)
                };

                DBConnection.Instance.ExecuteInsert(cmd, parameters);
            }
        }

        /// <summary>
        /// Deletes by id; an id with no row simply affects nothing.
        /// </summary>
        public static void Delete(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "DELETE FROM " + TABLE_NAME + " WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Writes the info text; with append true it carries over only the "Comment" key from the
        /// stored info into the new text, and every other stored key is replaced.
        /// </summary>
        public static void UpdateInfo(string id, string info, bool append = true)
        {
            if (DBConnection.Instance.Connected)
            {
                MySqlParameter infoParam = new MySqlParameter("@info", info);
                // With append false the text in info is written exactly as given.
                if (append)
                {
                    ClientInfo newClientInfo = new ClientInfo(info);
                    string selectCmd = "SELECT `info` FROM " + TABLE_NAME + " WHERE `id` = @id";

                    // The stored text is read before the update, so the Comment value comes from
                    // the row as it was.
                    string infoString = (string)DBConnection.Instance.ExecuteScalar(selectCmd, new MySqlParameter("@id", id));
                    if (!String.IsNullOrWhiteSpace(infoString))
                    {
                        ClientInfo currentClientInfo = new ClientInfo(infoString);
                        // A Comment in the stored text overrides any Comment present in the new
                        // text.
                        if (currentClientInfo.ContainsKey("Comment"))
                            newClientInfo["Comment"] = currentClientInfo["Comment"];

                        // When the stored info is blank this line is skipped, and the original
                        // info string is written unchanged, not its re-serialised form.
                        infoParam = new MySqlParameter("@info", newClientInfo.ToString());
                    }
                }

                string updateCmd = "UPDATE " + TABLE_NAME + " SET `info` = @info WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(updateCmd, infoParam, new MySqlParameter("@id", id));
            }
        }

        public static void UpdateName(string id, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `name` = @name WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@name", name), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Renames a client's key; nothing happens unless a row with oldId exists.
        /// </summary>
        public static void UpdateId(string oldId, string newId)
        {
            // The Exists call is a second round trip made before the UPDATE.
            if (DBConnection.Instance.Connected && Exists(oldId))
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `id` = @new_id WHERE `id` = @old_id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@new_id", newId), new MySqlParameter("@old_id", oldId));
            }
        }

        /// <summary>
        /// Sets platform and agent together in one statement.
        /// </summary>
        public static void UpdatePlatform(string id, ClientPlatform platform, AgentType agent)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `platform` = @platform, `agent` = @agent WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@platform", (int)platform), new MySqlParameter("@agent", (int)agent), new MySqlParameter("@id", id));
            }
        }

        public static void UpdateAuthorized(string id, bool authorized)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `authorized` = @authorized WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@authorized", authorized), new MySqlParameter("@id", id));
            }
        }

        public static void UpdateLastIP(string id, string lastIp)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `lastip` = @lastip WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@lastip", lastIp), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Overwrites name, model type and version together, so all three must be supplied.
        /// </summary>
        public static void UpdateGeneralInfo(string id, string name, string type, string version)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `name` = @name, `type` = @type, `vers` = @vers WHERE `id` = @id";
                var parameters = new MySqlParameter[]
                {
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@type", type),
                    new MySqlParameter("@vers", version),
                    new MySqlParameter("@id", id)
                };

                DBConnection.Instance.ExecuteCommand(cmd, parameters);
            }
        }

        /// <summary>
        /// Keeps the combined `hw` string and the four numeric columns in step by writing them in
        /// one statement.
        /// </summary>
        public static void UpdateHardwareInfo(string id, double hdcap, double hdfree, double ramcap, double ramfree)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `hw` = @hw, `hdd_cap` = @hdd_cap, `hdd_free` = @hdd_free, `ram_cap` = @ram_cap, `ram_free` = @ram_free WHERE `id` = @id";
                // The combined string is formatted with the current culture, matching how
                // GetHardwareInfo parses it.
                var parameters = new MySqlParameter[]
                {
                    new MySqlParameter("@hw", String.Format("{0};{1};{2};{3}", hdcap, hdfree, ramcap, ramfree)),
                    new MySqlParameter("@hdd_cap", hdcap),
                    new MySqlParameter("@hdd_free", hdfree),
                    new MySqlParameter("@ram_cap", ramcap),
                    new MySqlParameter("@ram_free", ramfree),
                    new MySqlParameter("@id", id)
                };

                DBConnection.Instance.ExecuteCommand(cmd, parameters);
            }
        }

        /// <summary>
        /// Updates the EWF state code for one client.
        /// </summary>
        public static void UpdateEWFState(string id, int ewf)
        {
            if (DBConnection.Instance.Connected)
            {
                // The integer is formatted straight into the SQL text while the id stays a
                // parameter.
                string cmd = String.Format("UPDATE {0} SET `ewf` = {1} WHERE `id` = @id",
                    TABLE_NAME, ewf);

                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Stores the preferred network adapter's MAC together with its wireless flag.
        /// </summary>
        public static void UpdatePreferredNIC(string id, string mac, bool wlan)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `mac` = @mac, `wlan` = @wlan WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@mac", mac), new MySqlParameter("@wlan", wlan), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The membership enum is stored as its integer value.
        /// </summary>
        public static void UpdateDomainInfo(string id, DomainMembership domainMembership, string domainName)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `domain_membership` = @domain_membership, `domain_name` = @domain_name WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@domain_membership", (int)domainMembership), new MySqlParameter("@domain_name", domainName), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the flag first, then stores fwHostPath under the "FwHostPath" key in the info
        /// text; the default empty path writes an empty value there.
        /// </summary>
        public static void UpdateFwHostEnabled(string id, bool enabled, string fwHostPath = "")
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `fwhost_enabled` = @fwhost_enabled WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@fwhost_enabled", enabled), new MySqlParameter("@id", id));

                // Reads the info after the flag update and parses it, so all existing keys,
                // including Comment, are kept.
                ClientInfo clientInfo = new ClientInfo(GetInfo(id));
                clientInfo["FwHostPath"] = fwHostPath;
                // append is false because the full, already-merged text is being written back.
                UpdateInfo(id, clientInfo.ToString(), false);
            }
        }

        /// <summary>
        /// Returns the raw info text that ClientInfo parses, or an empty string.
        /// </summary>
        public static string GetInfo(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `info` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("info");
                }
            }
            return String.Empty;
        }

        public static void UpdateIdleTime(string id, int idleTime)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `idle_time` = @idle_time WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@idle_time", idleTime), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The column is read as a 32-bit integer by position and widened to long.
        /// </summary>
        public static long GetIdleTime(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `idle_time` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetInt32(0);
                }
            }
            // Zero covers a missing row and a disconnected database alike.
            return 0;
        }

        /// <summary>
        /// Stores the tick count that GetTimestamp and GetLastResponded read back.
        /// </summary>
        public static void UpdateTimestamp(string id, long ftTimestamp)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `time_stamp` = @time_stamp WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@time_stamp", ftTimestamp), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Reads the stored tick count as a 64-bit integer; 0 means no row or no connection.
        /// </summary>
        public static long GetTimestamp(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `time_stamp` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetInt64(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts the stored timestamp with DateTime.FromFileTime, which treats it as
        /// 100-nanosecond intervals since 1601 UTC and returns local time.
        /// </summary>
        public static DateTime? GetLastResponded(string id)
        {
            try
            {
                long ts = GetTimestamp(id);
                // Zero and negative values are treated as "never responded"; a value too large for
                // FromFileTime throws and the empty catch turns it into null.
                if (ts > 0)
                    return DateTime.FromFileTime(ts);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Writes the template name and its applied-date text together.
        /// </summary>
        public static void UpdateTemplateInfo(string id, string templateName, string templateDate)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `template_name` = @template_name, `template_date` = @template_date WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@template_name", templateName), new MySqlParameter("@template_date", templateDate), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Reads the FwHost flag and falls back to false when no row matches.
        /// </summary>
        public static bool IsFwHostEnabled(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "SELECT `fwhost_enabled` FROM " + TABLE_NAME + " WHERE `id` = @id";

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(cmd, new MySqlParameter("@id", id)))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetBooleanOrDefault("fwhost_enabled");
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the deferral-support flag for one client.
        /// </summary>
        public static void UpdateSupportsDeferral(string id, bool value)
        {
            if (DBConnection.Instance.Connected)
            {
                string cmd = "UPDATE " + TABLE_NAME + " SET `supports_deferral` = @supports_deferral WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(cmd, new MySqlParameter("@supports_deferral", value), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Removes every client row at once through TruncateTable on the BrimelioMgr schema.
        /// </summary>
        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
        }
    }
}
