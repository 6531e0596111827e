/*
 * Reads thin-client operation records from the client_op table through the shared DBConnection
 * singleton. Filtered queries build SQL in a StringBuilder from a base WHERE clause, append one
 * AND clause per filter that is set, then order by optime descending so the newest come first.
 * Full-record queries left-join the client table to add each operation's lastip and copy every
 * column into a ThinClientOperation; id queries read only the id column. Each method checks
 * Connected first and returns false, an empty list, an empty object, an empty string or Unknown
 * when the connection is down or no row matches.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    public class DAOThinClientOperationBase
    {
        /// <summary>
        /// Several queries below write client_op literally instead of using this constant, so
        /// renaming the table means editing both.
        /// </summary>
        public const string TABLE_NAME = "client_op";
        public static object _insertSync = new object();

        /// <summary>
        /// The EXISTS subquery yields 0 or 1, which Convert.ToBoolean maps to false or true; a
        /// disconnected database gives false.
        /// </summary>
        public static bool Exists(int id)
        {
            bool retVal = false;
            if (DBConnection.Instance.Connected)
            {
                object obj = DBConnection.Instance.ExecuteScalar(string.Format(
                    "SELECT EXISTS (SELECT 1 FROM {0} WHERE `id` = '{1}' LIMIT 1)",
                    TABLE_NAME, id));

                retVal = Convert.ToBoolean(obj);
            }

            return retVal;
        }
        /// <summary>
        /// Loads one operation together with its client's lastip. The left join keeps operations
        /// whose tcid has no client row, and lastip is then read as empty. With no match or no
        /// connection a new default ThinClientOperation is returned rather than null, so callers
        /// cannot test the result for null.
        /// </summary>
        public static ThinClientOperation Get(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(string.Format(@"
SELECT op.*, tc.lastip FROM {0} as op
LEFT JOIN {1} as tc ON op.`tcid` = tc.`id`
WHERE op.`id` = {2}", TABLE_NAME, "client", id)))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        // optype and opstatus are cast straight to the enums, so a number with no
                        // named member becomes an unnamed enum value instead of an error; optime
                        // becomes text through DateTime.ToString, so its format follows the
                        // current culture.
                        var cop = new ThinClientOperation()
                        {
                            Id = reader.GetIntOrDefault("id", 0),
                            RootUuidString = reader.GetStringOrDefault("ruid", ""),
                            ThinClientId = reader.GetStringOrDefault("tcid", ""),
                            ThinClientName = reader.GetStringOrDefault("tcname", ""),
                            Type = (ThinClientOperationType)reader.GetIntOrDefault("optype", 0),
                            Status = (ThinClientOperationStatus)reader.GetIntOrDefault("opstatus", 0),
                            Time = reader.GetDateTime("optime").ToString(),
                            UserSidString = reader.GetStringOrDefault("user_sid", ""),
                            Username = reader.GetStringOrDefault("username", ""),
                            Error = reader.GetIntOrDefault("err", 0),
                            Message = reader.GetStringOrDefault("msg", ""),
                            Parameters = reader.GetStringOrDefault("params", null).CsvStringToStringList(),
                            ThinClientIp = reader.GetStringOrDefault("lastip", "")
                        };

                        return cop;
                    }
                }
            }
            return new ThinClientOperation();
        }
        /// <summary>
        /// Returns at most count operations, newest first; count is written into the LIMIT clause,
        /// so a count of 0 returns an empty list.
        /// </summary>
        public static List<ThinClientOperation> GetOpList(int count)
        {
            List<ThinClientOperation> opList = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                // WHERE 1 = 1 lets later clauses start with AND without checking whether an
                // earlier condition exists.
                var sb = new StringBuilder(@"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE 1 = 1");
                sb.Append(string.Format(@"
ORDER BY `optime` DESC
LIMIT {0}", count));

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var op = new ThinClientOperation()
                            {
                                Id = reader.GetIntOrDefault("id", 0),
                                RootUuidString = reader.GetStringOrDefault("ruid", ""),
                                ThinClientId = reader.GetStringOrDefault("tcid", ""),
                                ThinClientName = reader.GetStringOrDefault("tcname", ""),
                                Type = (ThinClientOperationType)reader.GetIntOrDefault("optype", 0),
                                Status = (ThinClientOperationStatus)reader.GetIntOrDefault("opstatus", 0),
                                Time = reader.GetDateTime("optime").ToString(),
                                UserSidString = reader.GetStringOrDefault("user_sid", ""),
                                Username = reader.GetStringOrDefault("username", ""),
                                Error = reader.GetIntOrDefault("err", 0),
                                Message = reader.GetStringOrDefault("msg", ""),
                                Parameters = reader.GetStringOrDefault("params", null).CsvStringToStringList(),
                                ThinClientIp = reader.GetStringOrDefault("lastip", "")
                            };

                            opList.Add(op);
                        }
                    }
                }
            }

            return opList;
        }
        /// <summary>
        /// Each filter is added only when it is above its None or Unknown default, so a call with
        /// no arguments returns every operation, newest first.
        /// </summary>
        public static List<ThinClientOperation> GetOpList(ThinClientOperationType type = ThinClientOperationType.None,
                                                          ThinClientOperationStatus status = ThinClientOperationStatus.Unknown)
        {
            List<ThinClientOperation> opList = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder(string.Format(@"
SELECT op.*, tc.lastip FROM {0} as op
LEFT JOIN {1} as tc ON op.`tcid` = tc.`id`
WHERE 1 = 1", TABLE_NAME, "client"));

                if (type > ThinClientOperationType.None)
                    sb.Append($@"
AND `optype` = {(int)type}");

                // A status matches either column: status 6, for example, selects rows whose
                // opstatus is 6 or whose err is 6, which fits how GetStatus lets err stand in for
                // opstatus.
                if (status > ThinClientOperationStatus.Unknown)
                    sb.Append($@"
AND (`opstatus` = {(int)status} OR `err` = {(int)status})");

                sb.Append(@"
ORDER BY `optime` DESC");

                // The finished SQL goes to ExecuteReader without parameters, because every filter
                // value is already written into the text.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var op = new ThinClientOperation()
                            {
                                Id = reader.GetIntOrDefault("id", 0),
                                RootUuidString = reader.GetStringOrDefault("ruid", ""),
                                ThinClientId = reader.GetStringOrDefault("tcid", ""),
                                ThinClientName = reader.GetStringOrDefault("tcname", ""),
                                Type = (ThinClientOperationType)reader.GetIntOrDefault("optype", 0),
                                Status = (ThinClientOperationStatus)reader.GetIntOrDefault("opstatus", 0),
                                Time = reader.GetDateTime("optime").ToString(),
                                UserSidString = reader.GetStringOrDefault("user_sid", ""),
                                Username = reader.GetStringOrDefault("username", ""),
                                Error = reader.GetIntOrDefault("err", 0),
                                Message = reader.GetStringOrDefault("msg", ""),
                                Parameters = reader.GetStringOrDefault("params", null).CsvStringToStringList(),
                                ThinClientIp = reader.GetStringOrDefault("lastip", "")
                            };

                            opList.Add(op);
                        }
                    }
                }
            }

            return opList;
        }
        /// <summary>
        /// Lists one client's operations. tcid is bound as a parameter, while status and types are
        /// written into the SQL as integers.
        /// </summary>
        public static List<ThinClientOperation> GetOpList(string tcid,
                                                          ThinClientOperationStatus status = ThinClientOperationStatus.Unknown,
                                                          params ThinClientOperationType[] types)
        {
            List<ThinClientOperation> opList = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder($@"
SELECT op.*, tc.lastip FROM {TABLE_NAME} as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE `tcid` = @tcid");

                if (status > ThinClientOperationStatus.Unknown)
                    sb.Append($@"
AND (`opstatus` = {(int)status} OR `err` = {(int)status})");

                if (types != null && types.Length > 0)
                {
                    // Types at or below None are dropped before the IN list is joined, so passing
                    // None together with two real types gives an IN list of just those two types'
                    // numbers.
                    var inClause = types
                        .Where(t => t > ThinClientOperationType.None)
                        .Select(t => (int)t);

                    sb.Append($@"
AND `optype` IN ({inClause.StringJoin(",")})");
                }

                sb.Append(@"
ORDER BY `optime` DESC");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var op = new ThinClientOperation()
                            {
                                Id = reader.GetIntOrDefault("id", 0),
                                RootUuidString = reader.GetStringOrDefault("ruid", ""),
                                ThinClientId = reader.GetStringOrDefault("tcid", ""),
                                ThinClientName = reader.GetStringOrDefault("tcname", ""),
                                Type = (ThinClientOperationType)reader.GetIntOrDefault("optype", 0),
                                Status = (ThinClientOperationStatus)reader.GetIntOrDefault("opstatus", 0),
                                Time = reader.GetDateTime("optime").ToString(),
                                UserSidString = reader.GetStringOrDefault("user_sid", ""),
                                Username = reader.GetStringOrDefault("username", ""),
                                Error = reader.GetIntOrDefault("err", 0),
                                Message = reader.GetStringOrDefault("msg", ""),
                                Parameters = reader.GetStringOrDefault("params", null).CsvStringToStringList(),
                                ThinClientIp = reader.GetStringOrDefault("lastip", "")
                            };

                            opList.Add(op);
                        }
                    }
                }
            }

            return opList;
        }
        /// <summary>
        /// Uses the same ordering and LIMIT as GetOpList(count) but reads only ids and skips the
        /// client join.
        /// </summary>
        public static List<int> GetIdList(int count)
        {
            List<int> opList = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder(@"
SELECT `id` FROM client_op WHERE 1 = 1");
                sb.Append(string.Format(@"
ORDER BY `optime` DESC
LIMIT {0}", count));

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            opList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }

            return opList;
        }
        /// <summary>
        /// statusArgs widen the match: an id qualifies when any given status equals either its
        /// opstatus or its err.
        /// </summary>
        public static List<int> GetIdList(ThinClientOperationType type = ThinClientOperationType.None,
                                          params ThinClientOperationStatus[] statusArgs)
        {
            List<int> opIdList = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder(@"
SELECT `id` FROM client_op
WHERE 1 = 1");

                if (type > ThinClientOperationType.None)
                    sb.Append($@"
AND `optype` = {(int)type}");

                if (statusArgs != null && statusArgs.Length > 0)
                {
                    // For statuses a and b this appends AND ((opstatus = a OR opstatus = b) OR
                    // (err = a OR err = b)); the outer parentheses keep the OR group inside the
                    // AND, so it cannot override the optype filter.
                    sb.Append(@"
AND ((" + string.Join(" OR ", statusArgs.Select(s => $"`opstatus` = {(int)s}")) + @")
OR (" + string.Join(" OR ", statusArgs.Select(s => $"`err` = {(int)s}")) + @"))");
                }

                sb.Append(@"
ORDER BY `optime` DESC");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            opIdList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }

            return opIdList;
        }
        /// <summary>
        /// True when the client has at least one operation of this type whose opstatus is
        /// InProgress. err is not consulted here, unlike in the status filters above, and all three
        /// values are bound as parameters.
        /// </summary>
        public static bool IsInProgress(string tcid, ThinClientOperationType type)
        {
            bool retVal = false;

            if (DBConnection.Instance.Connected)
            {
                var obj = DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (
    SELECT 1
    FROM client_op
    WHERE `tcid` = @tcid
    AND `optype` = @optype
    AND `opstatus` = @opstatus
    LIMIT 1)",
                new MySqlParameter("@tcid", tcid), new MySqlParameter("@optype", (int)type), new MySqlParameter("@opstatus", (int)ThinClientOperationStatus.InProgress));

                retVal = Convert.ToBoolean(obj);
            }

            return retVal;
        }
        /// <summary>
        /// Applies the same filters as the tcid overload of GetOpList but returns only ids, newest
        /// first, as a List typed as IEnumerable.
        /// </summary>
        public static IEnumerable<int> Find(string tcid,
                                            ThinClientOperationStatus status = ThinClientOperationStatus.Unknown,
                                            params ThinClientOperationType[] types)
        {
            List<int> opIdList = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder(@"
SELECT `id`
FROM client_op
WHERE `tcid` = @tcid");

                if (status > ThinClientOperationStatus.Unknown)
                    sb.Append($@"
AND (`opstatus` = {(int)status} OR `err` = {(int)status})");

                if (types != null && types.Length > 0)
                {
                    var inClause = types
                        .Where(t => t > ThinClientOperationType.None)
                        .Select(t => (int)t);

                    sb.Append($@"
AND `optype` IN ({inClause.StringJoin(",")})");
                }

                sb.Append(@"
ORDER BY `optime` DESC");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            opIdList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }

            return opIdList;
        }
        /// <summary>
        /// Here type is compared with != None instead of &gt; None, so every value other than None
        /// adds an optype clause.
        /// </summary>
        public static IEnumerable<int> Find(string tcid,
                                            ThinClientOperationType type = ThinClientOperationType.None,
                                            ThinClientOperationStatus status = ThinClientOperationStatus.Unknown)
        {
            List<int> opIdList = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder(@"
SELECT `id`
FROM client_op
WHERE `tcid` = @tcid");

                if (type != ThinClientOperationType.None)
                    sb.Append($@"
AND `optype` = {(int)type}");

                if (status > ThinClientOperationStatus.Unknown)
                    sb.Append($@"
AND (`opstatus` = {(int)status} OR `err` = {(int)status})");

                sb.Append(@"
ORDER BY `optime` DESC");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            opIdList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }

            return opIdList;
        }
        /// <summary>
        /// Reports whether any Software or firmware-update operation is still Ready or InProgress.
        /// With the default empty tcid it checks all clients; otherwise it checks only that client.
        /// </summary>
        public static bool AnyFwUpdatesPending(string tcid = "")
        {
            if (DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder($@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME}
    WHERE optype IN ({(int)ThinClientOperationType.Software}, {(int)ThinClientOperationType.FirmwareCachedUpdate}, {(int)ThinClientOperationType.FirmwareUpdate}, {(int)ThinClientOperationType.FirmwareWipeUpdate})
    AND opstatus IN ({(int)ThinClientOperationStatus.Ready}, {(int)ThinClientOperationStatus.InProgress})");

                // Only a non-empty tcid narrows the check to one client; an empty one leaves the
                // query covering every client.
                if (!tcid.IsEmpty())
                    sb.Append(@"
    AND tcid = @tcid");

                sb.Append(@"
    LIMIT 1)");

                // The @tcid parameter is passed even when its clause was left out of the SQL; a
                // DBNull result falls through to false.
                var obj = DBConnection.Instance.ExecuteScalar(sb.ToString(), new MySqlParameter("@tcid", tcid));
                if (!Convert.IsDBNull(obj))
                {
                    return Convert.ToBoolean(obj);
                }
            }

            return false;
        }
        /// <summary>
        /// Returns err as the status when err is above 4, and otherwise returns opstatus. For
        /// example, err 7 with opstatus 2 gives status 7, while err 3 with opstatus 2 gives 2. A
        /// missing row or a disconnected database gives Unknown.
        /// </summary>
        public static ThinClientOperationStatus GetStatus(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `opstatus`, `err` FROM {TABLE_NAME} WHERE `id` = {id}"))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        var error = reader.GetIntOrDefault("err", 0);
                        if (error > 4)
                            return (ThinClientOperationStatus)error;

                        return (ThinClientOperationStatus)reader.GetIntOrDefault("opstatus", 0);
                    }
                }
            }
            return ThinClientOperationStatus.Unknown;
        }
        /// <summary>
        /// Returns one operation's msg text, or an empty string when the row is missing or the
        /// database is disconnected.
        /// </summary>
        public static string GetMessage(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `msg` FROM {TABLE_NAME} WHERE `id` = {id}"))
                {
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("msg", "");
                }
            }
            return string.Empty;
        }
    }
}
