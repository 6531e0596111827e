/*
 * Keeps the client_op table of thin-client operation records. Init creates the table or migrates
 * its ruid column, then checks columns and indexes. The other methods insert rows as PENDING,
 * tagged with the acting user's SID and name, and then change status, error, message, type or
 * time, either by id or on the newest row for a tcid and type. Each single-row change ends in
 * NotifyUpdate, which reads the row back and pushes it to the console, while bulk deletes ask
 * MgrThinClient to refresh its job list instead. Inserts are serialized on _insertSync, and most
 * methods do nothing (Insert returns -1) while DBConnection.Instance is not connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySqlConnector;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.Remoting;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// All members are static and work on the shared DBConnection.Instance, so callers never create
    /// an instance.
    /// </summary>
    public class DAOThinClientOperation : DAOThinClientOperationBase
    {
        /// <summary>
        /// Brings the table to the expected layout, either by creating it fresh or by migrating and
        /// checking an existing one, and then trims old rows on both paths. As written it returns
        /// true in every case.
        /// </summary>
        public static bool Init()
        {
            if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
            {
                DBConnection.Instance.ExecSQL($@"
CREATE TABLE IF NOT EXISTS `client_op` (
	`id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	`ruid` CHAR(36) DEFAULT NULL,
	`tcid` VARCHAR(16) NOT NULL,
	`tcname` VARCHAR(64) NOT NULL,
	`optype` SMALLINT(6) NOT NULL,
	`opstatus` SMALLINT(6) NOT NULL,
	`optime` TIMESTAMP NOT NULL default CURRENT_TIMESTAMP,
	`user_sid` VARCHAR(255) DEFAULT NULL,
	`username` VARCHAR(260) DEFAULT NULL,
	`err` INT NOT NULL,
	`msg` TEXT,
    `params` TEXT
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }
            else
            {
                DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");

                // First migration path, for tables that still have `ruid_string`. The pairs of id
                // and value are saved to a temporary table first, because the same ALTER drops
                // `ruid_string`. They are then written back into `ruid` by joining on id.
                if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid_string", "BrimelioMgr"))
                {
                    // r picks MODIFY when `ruid` already exists next to `ruid_string` and ADD when
                    // it does not, since ADD on an existing column would make the ALTER fail.
                    var r = DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid", "BrimelioMgr");
                    DBConnection.Instance.ExecuteCommand($@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `id`, `ruid_string`
FROM client_op;

ALTER TABLE client_op
{(r ? "MODIFY" : "ADD")} COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `id`,
DROP COLUMN `ruid_string`;

UPDATE client_op AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`ruid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                }
                else if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid", "BrimelioMgr") && !DBConnection.Instance.GetColumnType(TABLE_NAME, "ruid", "BrimelioMgr").EqualsIgnoreCase("CHAR(36)"))
                {
                    // Second path: `ruid` exists with another type. Old values are saved by id,
                    // the column is retyped to CHAR(36), and each non-null value is rewritten as
                    // its hex split 8-4-4-4-rest and lowercased. For example, hex
                    // 0123456789ABCDEF0123456789ABCDEF becomes
                    // 01234567-89ab-cdef-0123-456789abcdef.
                    DBConnection.Instance.ExecuteCommand($@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `id`, `ruid`
FROM client_op;

ALTER TABLE client_op
MODIFY COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `id`;

UPDATE client_op AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`ruid` = LOWER(CONCAT(
			SUBSTR(HEX(tmp.`ruid`), 1, 8), '-',
			SUBSTR(HEX(tmp.`ruid`), 9, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 13, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 17, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 21)))
WHERE tmp.`ruid` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                }

                // These checks run after either migration. Their last argument names the column
                // each one follows, matching the order in the CREATE statement above, such as
                // `ruid` after `id` and `username` after `user_sid`.
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ruid", "CHAR(36)", false, "NULL", "id");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "user_sid", "VARCHAR(255)", false, "NULL", "optime");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "username", "VARCHAR(260)", false, "NULL", "user_sid");
                DBConnection.Instance.VerifyColumn(TABLE_NAME, "msg", "TEXT", false, "err");
                DBConnection.Instance.VerifyColumn(TABLE_NAME, "params", "TEXT", false, "msg");
                // The indexes fit the lookups below. The newest-row searches filter on tcid and
                // optype and sort by optime DESC, which idx_client_op_tcid_optype_optime covers.
                DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_op_optime", "optime DESC");
                DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_op_tcid_optime", "tcid", "optime DESC");
                DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_op_optype_optime", "optype", "optime DESC");
                DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_op_tcid_optype_optime", "tcid", "optype", "optime DESC");
            }
            // Passing no limits makes both trims read their count and age from MgrSettings. The
            // count trim runs first, then the age trim.
            RemoveExcessEntries(TABLE_NAME);
            RemoveExpiredEntries(TABLE_NAME);
            return true;
        }

        /// <summary>
        /// Adds a PENDING row with `ruid` left NULL and returns the id from ExecuteInsert, or -1
        /// when disconnected. The parameters are joined with ';', so ("a", "b") is stored as "a;b"
        /// and no parameters give an empty string.
        /// </summary>
        public static int Insert(string tcid, string tcname, Common.ThinClientOperationType type, params string[] parameters)
        {
            if (!DBConnection.Instance.Connected) return -1;

            // The principal is read before locking. The caller that WcfCallerCheck let in (WcfSecurityMode
            // None) comes first; without one or a current principal, `user_sid` and `username` are NULL.
            var principal = TzPermissionsPrincipalStore.Current;
            // This lock is shared by all three Insert overloads. Because the notification runs
            // inside it too, notifications for new rows come out in insert order.
            lock (_insertSync)
            {
                // For the SID, CallerSid wins. Failing that, a system principal records
                // LocalSystemSid.UID in place of any Windows identity, and otherwise the
                // principal's Windows user SID is used. The username comes from the WCF caller
                // first and then from the principal's identity.
                int id = DBConnection.Instance.ExecuteInsert(
                    $@"
INSERT IGNORE INTO client_op (`tcid`, `tcname`, `optype`, `opstatus`, `user_sid`, `username`, `params`)
VALUES(@tcid, @tcname, @optype, @opstatus, @user_sid, @username, @params)",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@tcname", tcname),
                    new MySqlParameter("@optype", (int)type),
                    new MySqlParameter("@opstatus", (int)Common.ThinClientOperationStatus.PENDING),
                    new MySqlParameter("@user_sid", WcfCallerCheck.CallerSid ?? (principal != null && principal.IsSystem ? TzPermissionsPrincipal.LocalSystemSid.UID : principal?.WindowsIdentity?.User?.Value)),
                    new MySqlParameter("@username", WcfCallerCheck.Caller?.Name ?? principal?.WindowsIdentity?.Name),
                    new MySqlParameter("@params", parameters.ToDelimitedString(";"))
                );

                // NotifyUpdate reads the new row back by id and pushes it to the console, which
                // needs the insert above to have run first.
                NotifyUpdate(id);
                return id;
            }
        }

        /// <summary>
        /// Takes the principal from the caller and never looks at WcfCallerCheck, so the identity
        /// recorded is the one passed in even inside a WCF call.
        /// </summary>
        public static int Insert(TzPermissionsPrincipal principal, string tcid, string tcname, Common.ThinClientOperationType type, params string[] parameters)
        {
            if (!DBConnection.Instance.Connected) return -1;

            // A null principal falls back to the current caller, as the overload above takes it.
            if (principal == null)
                return Insert(tcid, tcname, type, parameters);

            lock (_insertSync)
            {
                int id = DBConnection.Instance.ExecuteInsert(
                    $@"
INSERT IGNORE INTO client_op (`tcid`, `tcname`, `optype`, `opstatus`, `user_sid`, `username`, `params`)
VALUES(@tcid, @tcname, @optype, @opstatus, @user_sid, @username, @params)",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@tcname", tcname),
                    new MySqlParameter("@optype", (int)type),
                    new MySqlParameter("@opstatus", (int)Common.ThinClientOperationStatus.PENDING),
                    new MySqlParameter("@user_sid", principal != null && principal.IsSystem ? TzPermissionsPrincipal.LocalSystemSid.UID : principal?.WindowsIdentity?.User?.Value),
                    new MySqlParameter("@username", principal?.WindowsIdentity?.Name),
                    new MySqlParameter("@params", parameters.ToDelimitedString(";"))
                );

                NotifyUpdate(id);
                return id;
            }
        }

        /// <summary>
        /// Same as the first overload, but it also stores rootGroupUuid in `ruid` as
        /// Guid.ToString() text. That text is the 36-character lowercase hyphenated form the
        /// migrations produce, and a null Guid leaves the column NULL.
        /// </summary>
        public static int Insert(Guid? rootGroupUuid, string tcid, string tcname, Common.ThinClientOperationType type, params string[] parameters)
        {
            if (!DBConnection.Instance.Connected) return -1;

            var principal = TzPermissionsPrincipalStore.Current;
            lock (_insertSync)
            {
                int id = DBConnection.Instance.ExecuteInsert(
                    $@"
INSERT IGNORE INTO client_op (`ruid`, `tcid`, `tcname`, `optype`, `opstatus`, `user_sid`, `username`, `params`)
VALUES(@ruid, @tcid, @tcname, @optype, @opstatus, @user_sid, @username, @params)",
                    new MySqlParameter("@ruid", rootGroupUuid?.ToString()),
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@tcname", tcname),
                    new MySqlParameter("@optype", (int)type),
                    new MySqlParameter("@opstatus", (int)Common.ThinClientOperationStatus.PENDING),
                    new MySqlParameter("@user_sid", WcfCallerCheck.CallerSid ?? (principal != null && principal.IsSystem ? TzPermissionsPrincipal.LocalSystemSid.UID : principal?.WindowsIdentity?.User?.Value)),
                    new MySqlParameter("@username", WcfCallerCheck.Caller?.Name ?? principal?.WindowsIdentity?.Name),
                    new MySqlParameter("@params", parameters.ToDelimitedString(";"))
                );

                NotifyUpdate(id);
                return id;
            }
        }

        /// <summary>
        /// Sets type and status together and copies the status value into `err` as well. `msg` is
        /// written only when the built message is non-empty, so an empty or null message keeps the
        /// old text. Ids of 0 or less, such as the -1 from a failed Insert, are ignored.
        /// </summary>
        public static void Update(int id, Common.ThinClientOperationType type, Common.ThinClientOperationStatus status, string formatOrMessage = null, params object[] args)
        {
            ServerLog.LogDebug($"(OpId: {id}, Status: {status}) Entered...");
            if (!DBConnection.Instance.Connected || id <= 0)
                return;

            // With no args the text is used as is, so braces in it need no escaping. With args it
            // goes through string.Format, so ("{0} of {1}", 2, 5) gives "2 of 5".
            var message = !formatOrMessage.IsEmpty() ? (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args) : string.Empty;
            var sb = new StringBuilder($@"
UPDATE client_op SET `optype` = @optype, `opstatus` = @opstatus, `err` = @opstatus");
            if (!message.IsEmpty())
            {
                sb.Append(", `msg` = @msg");
            }
            sb.Append("\r\nWHERE `id` = @id");

            int result = DBConnection.Instance.ExecuteCommand(
                sb.ToString(),
                new MySqlParameter("@id", id),
                new MySqlParameter("@optype", (int)type),
                new MySqlParameter("@opstatus", (int)status),
                new MySqlParameter("@msg", message)
            );

            result = DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `optype` = @optype, `opstatus` = @opstatus, `err` = @opstatus{(!message.IsEmpty() ? ", `msg` = @msg" : string.Empty)} WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@optype", (int)type),
                new MySqlParameter("@opstatus", (int)status),
                new MySqlParameter("@msg", message)
            );
            // result is the affected-row count returned by ExecuteCommand, and it is logged to
            // help trace which status changes reached a row.
            ServerLog.LogDebug($"(OpId: {id}, Status: {status}) Command result: {result}");

            NotifyUpdate(id);
        }

        /// <summary>
        /// Changes only `optype`. Status, error and message stay as they were.
        /// </summary>
        public static void UpdateType(int id, Common.ThinClientOperationType type)
        {
            if (!DBConnection.Instance.Connected || id <= 0)
                return;

            DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `optype` = @optype WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@optype", (int)type)
            );

            NotifyUpdate(id);
        }

        /// <summary>
        /// Deletes one row with no id check, so an id that matches nothing deletes nothing. The
        /// whole console job list is then refreshed instead of sending a per-row notification.
        /// </summary>
        public static void Delete(int id)
        {
            if (!DBConnection.Instance.Connected)
                return;

            DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {id}");

            MgrThinClient.Instance.RefreshConsoleJobs();
        }

        /// <summary>
        /// Sets the validation row's optime to one second before the reference row's, so 10:00:05
        /// becomes 10:00:04. Sorting by optime DESC then puts the reference row first, and the
        /// newest-row lookups pick it. If refId matches no row, the join is empty and nothing
        /// changes.
        /// </summary>
        public static void SetOptimeBefore(int validationOpId, int referenceOpId)
        {
            if (!DBConnection.Instance.Connected || validationOpId <= 0 || referenceOpId <= 0)
                return;

            DBConnection.Instance.ExecuteCommand($@"
UPDATE client_op AS v
JOIN client_op AS r ON r.`id` = @refId
SET v.`optime` = DATE_SUB(r.`optime`, INTERVAL 1 SECOND)
WHERE v.`id` = @valId",
                new MySqlParameter("@valId", validationOpId),
                new MySqlParameter("@refId", referenceOpId)
            );

            NotifyUpdate(validationOpId);
        }

        /// <summary>
        /// Sets the status and copies it into `err`. Of the two statements, the one that also
        /// writes `msg` is used only for a non-empty message, so an empty one keeps the old text.
        /// </summary>
        public static void UpdateStatus(int id, Common.ThinClientOperationStatus status, string formatOrMessage = null, params object[] args)
        {
            int result = -1;

            ServerLog.LogDebug($"(OpId: {id}, Status: {status}) Entered...");
            if (!DBConnection.Instance.Connected || id <= 0)
                return;

            var message = !formatOrMessage.IsEmpty() ? (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args) : string.Empty;
            if (message.IsEmpty())
            {
                result = DBConnection.Instance.ExecuteCommand($"UPDATE client_op SET `opstatus` = @opstatus, `err` = @opstatus WHERE `id` = @id",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@opstatus", (int)status)
                );
            }
            else
            {
                result = DBConnection.Instance.ExecuteCommand(
                    $"UPDATE client_op SET `opstatus` = @opstatus, `err` = @opstatus, `msg` = @msg WHERE `id` = @id",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@opstatus", (int)status),
                    new MySqlParameter("@msg", message)
                );
            }
            // result stays -1 only if the update call itself returned that value; otherwise it
            // holds the affected-row count from whichever statement ran.
            ServerLog.LogDebug($"(OpId: {id}, Status: {status}) Command result: {result}");

            NotifyUpdate(id);
        }

        public static void UpdateError(int id, int error)
        {
            if (!DBConnection.Instance.Connected || id <= 0)
                return;

            DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `err` = @opstatus WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@opstatus", error)
            );

            NotifyUpdate(id);
        }

        /// <summary>
        /// Unlike UpdateStatus, a blank or whitespace message is still written, which clears `msg`
        /// to an empty string.
        /// </summary>
        public static void UpdateMessage(int id, string formatOrMessage, params object[] args)
        {
            string message = string.Empty;
            if (!DBConnection.Instance.Connected || id <= 0)
                return;

            if (!string.IsNullOrWhiteSpace(formatOrMessage))
            {
                message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
            }

            DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `msg` = @msg WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@msg", message)
            );

            NotifyUpdate(id);
        }

        /// <summary>
        /// Finds the newest row for the tcid whose optype is in the list. FIND_IN_SET matches
        /// against the comma-joined numbers, so types 3 and 7 become "3,7". An empty list gives "",
        /// which matches no row. onlyIfPending limits the search to IN_PROGRESS rows.
        /// </summary>
        public static void UpdateMessage(string tcid, List<Common.ThinClientOperationType> opTypes, bool onlyIfPending, string formatOrMessage, params object[] args)
        {
            int id = -1;
            string message = string.Empty;
            var intJobs = opTypes.Cast<int>();
            if (DBConnection.Instance.Connected)
            {
                using (var r = DBConnection.Instance.ExecuteReader(
                    $"SELECT `id` FROM client_op WHERE `tcid` = @tcid AND FIND_IN_SET (`optype`, @optypes) != 0{(onlyIfPending ? " AND `opstatus` = " + ((int)Common.ThinClientOperationStatus.IN_PROGRESS).ToString() : string.Empty)} ORDER BY `optime` DESC LIMIT 1",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@optypes", intJobs.StringJoin<int>(","))))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        id = r.GetInt32("id");
                    }
                }

                // When no row matched, id stays -1, so nothing is written and no notification is
                // sent.
                if (id > 0)
                {
                    if (!string.IsNullOrWhiteSpace(formatOrMessage))
                    {
                        message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
                    }

                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE client_op SET `msg` = @msg WHERE `id` = @id",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@msg", message)
                    );

                    NotifyUpdate(id);
                }
            }
        }

        /// <summary>
        /// Single-type form of the lookup above: the newest row for the tcid with this exact
        /// optype, optionally limited to IN_PROGRESS rows, after which `msg` is replaced.
        /// </summary>
        public static void UpdateMessage(string tcid, Common.ThinClientOperationType type, bool onlyIfPending, string formatOrMessage, params object[] args)
        {
            int id = -1;
            string message = string.Empty;
            if (DBConnection.Instance.Connected)
            {
                using (var r = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT `id` FROM client_op
WHERE `tcid` = @tcid
AND `optype` = @optype
{(onlyIfPending ? $"AND `opstatus` = {(int)Common.ThinClientOperationStatus.IN_PROGRESS}" : "")}
ORDER BY `optime` DESC LIMIT 1",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@optype", (int)type)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        id = r.GetInt32("id");
                    }
                }

                if (id > 0)
                {
                    if (!string.IsNullOrWhiteSpace(formatOrMessage))
                    {
                        message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
                    }

                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE client_op SET `msg` = @msg WHERE `id` = @id",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@msg", message)
                    );

                    NotifyUpdate(id);
                }
            }
        }

        /// <summary>
        /// Adds text to the end of the message with ' : ' as the separator. IF(LENGTH(`msg`)) turns
        /// an empty or NULL old message into NULL, which CONCAT_WS skips. So "" plus "b" gives "b",
        /// and "a" plus "b" gives "a : b". Blank input returns before any write.
        /// </summary>
        public static void AppendMessage(int id, string formatOrMessage, params object[] args)
        {
            if (!DBConnection.Instance.Connected || id <= 0 || string.IsNullOrWhiteSpace(formatOrMessage))
                return;

            string message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
            DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `msg` = CONCAT_WS(' : ', IF(LENGTH(`msg`), `msg`, NULL), @msg) WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@msg", message)
            );

            NotifyUpdate(id);
        }

        /// <summary>
        /// Appends to the newest matching row found by tcid and type, combining text the same way
        /// as the id form. If no row matches, or the text is blank, nothing is written.
        /// </summary>
        public static void AppendMessage(string tcid, Common.ThinClientOperationType type, bool onlyIfPending, string formatOrMessage, params object[] args)
        {
            int id = -1;
            if (DBConnection.Instance.Connected && !string.IsNullOrWhiteSpace(formatOrMessage))
            {
                using (var r = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT `id` FROM client_op
WHERE `tcid` = @tcid
AND `optype` = @optype
{(onlyIfPending ? $"AND `opstatus` = {(int)Common.ThinClientOperationStatus.IN_PROGRESS}" : "")}
ORDER BY `optime` DESC LIMIT 1",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@optype", (int)type)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        id = r.GetInt32("id");
                    }
                }

                if (id > 0)
                {
                    string message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE client_op SET `msg` = CONCAT_WS(' : ', IF(LENGTH(`msg`), `msg`, NULL), @msg) WHERE `id` = @id",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@msg", message)
                    );

                    NotifyUpdate(id);
                }
            }
        }

        /// <summary>
        /// Mirror of AppendMessage with the new text put first, so an old "a" plus a new "b" gives
        /// "b : a". An empty old message gives just "b".
        /// </summary>
        public static void PrependMessage(int id, string formatOrMessage, params object[] args)
        {
            if (!DBConnection.Instance.Connected || id <= 0 || string.IsNullOrWhiteSpace(formatOrMessage))
                return;

            string message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
            DBConnection.Instance.ExecuteCommand(
                $"UPDATE client_op SET `msg` = CONCAT_WS(' : ', @msg, IF(LENGTH(`msg`), `msg`, NULL)) WHERE `id` = @id",
                new MySqlParameter("@id", id),
                new MySqlParameter("@msg", message)
            );

            NotifyUpdate(id);
        }

        /// <summary>
        /// Prepends to the newest row for the tcid and type, optionally limited to IN_PROGRESS
        /// rows. Blank text or no match writes nothing.
        /// </summary>
        public static void PrependMessage(string tcid, Common.ThinClientOperationType type, bool onlyIfPending, string formatOrMessage, params object[] args)
        {
            int id = -1;
            if (DBConnection.Instance.Connected && !string.IsNullOrWhiteSpace(formatOrMessage))
            {
                using (var r = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT `id` FROM client_op
WHERE `tcid` = @tcid
AND `optype` = @optype
{(onlyIfPending ? $"AND `opstatus` = {(int)Common.ThinClientOperationStatus.IN_PROGRESS}" : "")}
ORDER BY `optime` DESC LIMIT 1",
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@optype", (int)type)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        id = r.GetInt32("id");
                    }
                }

                if (id > 0)
                {
                    string message = (args == null || args.Length == 0) ? formatOrMessage : string.Format(formatOrMessage, args);
                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE client_op SET `msg` = CONCAT_WS(' : ', @msg, IF(LENGTH(`msg`), `msg`, NULL)) WHERE `id` = @id",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@msg", message)
                    );

                    NotifyUpdate(id);
                }
            }
        }

        /// <summary>
        /// Given ids, it cancels only rows that exist and are still PENDING or IN_PROGRESS, leaving
        /// finished rows alone. Given none or null, it cancels every id GetIdList returns for type
        /// Any in those two states.
        /// </summary>
        public static void CancelOps(params int[] opIds)
        {
            if (opIds != null && opIds.Length > 0)
            {
                foreach (int id in opIds)
                {
                    var job = Get(id);
                    if (job != null)
                    {
                        if (job.Status == Common.ThinClientOperationStatus.PENDING || job.Status == Common.ThinClientOperationStatus.IN_PROGRESS)
                        {
                            UpdateStatus(id, ThinClientOperationStatus.CANCELLED);
                            // Status and message are written in two steps, so the console gets two
                            // notifications for each cancelled row.
                            UpdateMessage(id, "Operation cancelled.");
                        }
                    }
                }
            }
            else
            {
                var jobIds = GetIdList(Common.ThinClientOperationType.Any, Common.ThinClientOperationStatus.IN_PROGRESS, Common.ThinClientOperationStatus.PENDING);
                foreach (int id in jobIds)
                {
                    UpdateStatus(id, ThinClientOperationStatus.CANCELLED);
                    // Rows cancelled in bulk get a different message ("aborted") from those
                    // cancelled by id ("cancelled").
                    UpdateMessage(id, "Operation aborted.");
                }
            }
        }

        /// <summary>
        /// bForceAll empties the table. Otherwise it deletes rows whose status number lies strictly
        /// between IN_PROGRESS and DEFERRED, plus CANCELLED rows, which relies on the numeric order
        /// of the status values. Either way the auto-increment is reset and the console list
        /// refreshed.
        /// </summary>
        public static void Clear(bool bForceAll)
        {
            if (!DBConnection.Instance.Connected)
                return;

            if (bForceAll)
            {
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
            else
            {
                DBConnection.Instance.ExecuteCommand($@"
DELETE FROM {TABLE_NAME}
WHERE (`opstatus` > {(int)Common.ThinClientOperationStatus.IN_PROGRESS}
AND `opstatus` < {(int)Common.ThinClientOperationStatus.DEFERRED})
OR `opstatus` = {(int)Common.ThinClientOperationStatus.CANCELLED}");
            }
            DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");

            MgrThinClient.Instance.RefreshConsoleJobs();
        }

        /// <summary>
        /// The ids are joined into the IN list, so 4 and 9 give IN (4,9). With null or no ids
        /// nothing is deleted, but the console list is still refreshed.
        /// </summary>
        public static void ClearItems(params int[] jobIds)
        {
            if (!DBConnection.Instance.Connected)
                return;

            if (jobIds != null && jobIds.Length > 0)
            {
                DBConnection.Instance.ExecuteCommand($"DELETE FROM client_op WHERE `id` IN ({jobIds.StringJoin(",")})");
            }

            MgrThinClient.Instance.RefreshConsoleJobs();
        }

        /// <summary>
        /// Keeps the newest rows by optime. LIMIT N, 200000 selects the rows after the first N, so
        /// with N = 1000 and 1500 rows the 500 oldest are deleted, up to 200000 per call. The
        /// SELECT * wrapper makes a derived table, because MySQL will not take LIMIT in an IN
        /// subquery or read the table being deleted from directly.
        /// </summary>
        public static void RemoveExcessEntries(string tableName = "client_op", int maxEntries = -1)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($@"
DELETE FROM `{tableName}`
WHERE `id` IN (
    SELECT * FROM (
        SELECT `id`
        FROM `{tableName}`
        ORDER BY `optime` DESC
        LIMIT {(maxEntries > 0 ? maxEntries : MgrSettings.Instance.JobsLogMaxEntries)}, 200000
    ) AS t
)
");
                DBConnection.Instance.ResetAutoIncrement(tableName, "BrimelioMgr");

                MgrThinClient.Instance.RefreshConsoleJobs();
            }
        }

        /// <summary>
        /// A limit of 0 or less uses JobsLogDaysTillExpired. With 30, every row whose optime is
        /// more than 30 days before NOW() is deleted.
        /// </summary>
        public static void RemoveExpiredEntries(string tableName = "client_op", int daysTillExpired = -1)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($@"
DELETE FROM `{tableName}`
WHERE `optime` < NOW() - INTERVAL {(daysTillExpired > 0 ? daysTillExpired : MgrSettings.Instance.JobsLogDaysTillExpired)} DAY");
                DBConnection.Instance.ResetAutoIncrement(tableName, "BrimelioMgr");

                MgrThinClient.Instance.RefreshConsoleJobs();
            }
        }

        /// <summary>
        /// Reads the row back with Get and sends it as a one-item list, so the console receives the
        /// current database state rather than the values just written.
        /// </summary>
        private static void NotifyUpdate(int id)
        {
            MgrThinClient.Instance.NotifyConsoleJobsUpdate(new List<Common.ThinClientOperation>() { Get(id) });
        }
    }
}
