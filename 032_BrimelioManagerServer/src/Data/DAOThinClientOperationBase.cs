/*
 * Reads thin-client operation records from the client_op table through the shared DBConnection
 * singleton and turns them into ThinClientOperation objects, id lists, booleans or single fields.
 * Every method first checks DBConnection.Instance.Connected; when it is false, the method returns
 * a fallback (false, null, an empty list, an empty operation, ANY or an empty string) without
 * querying. The five full-record readers join client on tcid to pick up lastip, and each builds
 * its objects with the same column-to-property mapping, so a schema change must be copied into all
 * five. Status filters compare a code against both opstatus and err, because GetStatus reads err
 * as a value of the same status enum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySqlConnector;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Stateless data-access class made only of static members, so every caller shares the
    /// DBConnection singleton and no instance is ever needed.
    /// </summary>
    public class DAOThinClientOperationBase
    {
        public static object _insertSync = new object();

        /// <summary>
        /// Only Exists, AnyFwUpdatesPending, GetStatus and GetMessage format this constant into
        /// their SQL; the other queries spell client_op out, so renaming the table means changing
        /// both places.
        /// </summary>
        public const string TABLE_NAME = "client_op";

        /// <summary>
        /// Checks whether a client operation exists with the given ID.
        /// </summary>
        /// <param name="id">The ID to check</param>
        /// <returns><see langword="true"/> if exists, otherwise <see langword="false"/></returns>
        public static bool Exists(int id)
        {
            // The && short-circuits, so no query runs while disconnected and the result is false.
            // EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
            return DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                 string.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE `id` = '{1}' LIMIT 1)", TABLE_NAME, id)));
        }

        /// <summary>
        /// Gets <see cref="ThinClientOperation"/> with the given ID.
        /// </summary>
        /// <param name="id">The ID of the operation</param>
        /// <returns>The operation retrieved</returns>
        /// <exception cref="MySqlException"></exception>
        public static ThinClientOperation Get(int id)
        {
            // When there is no connection or no matching row, the method falls through to an empty
            // ThinClientOperation rather than null, so callers cannot test for null to detect a
            // missing id.
            if (DBConnection.Instance.Connected)
            {
                // The LEFT JOIN keeps the operation even when its client row is missing; in that
                // case lastip comes back NULL and only ThinClientIp is affected.
                const string sql = @"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE op.`id` = @id";
                // The id is passed as a MySqlParameter, so the value is never formatted into the
                // SQL text.
                using (var dataReader = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@id", id)))
                {
                    // The reader may come back null, and the code checks for that before HasRows
                    // so that neither case throws here.
                    if (dataReader != null && dataReader.HasRows)
                    {
                        // The return inside the loop means only the first row is ever mapped, even
                        // if several rows were to match.
                        while (dataReader.Read())
                        {
                            // Time is the DateTime formatted by ToString() with the current
                            // culture, so its text layout depends on the server's culture
                            // settings. Params is stored as a CSV string and split into a list,
                            // and the numeric type and status columns are cast directly to their
                            // enums.
                            var result = new ThinClientOperation
                            {
                                Id = dataReader.GetIntOrDefault("id"),
                                RootUuidString = dataReader.GetStringOrDefault("ruid"),
                                ThinClientId = dataReader.GetStringOrDefault("tcid"),
                                ThinClientName = dataReader.GetStringOrDefault("tcname"),
                                Type = (ThinClientOperationType)dataReader.GetIntOrDefault("optype"),
                                Status = (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus"),
                                Time = dataReader.GetDateTime("optime").ToString(),
                                UserSidString = dataReader.GetStringOrDefault("user_sid"),
                                Username = dataReader.GetStringOrDefault("username"),
                                Error = dataReader.GetIntOrDefault("err"),
                                Message = dataReader.GetStringOrDefault("msg"),
                                Parameters = dataReader.GetStringOrDefault("params").CsvStringToStringList(),
                                ThinClientIp = dataReader.GetStringOrDefault("lastip")
                            };

                            return result;
                        }
                    }
                }
            }

            // Default object for the not-connected and not-found cases; its fields hold whatever
            // ThinClientOperation's constructor sets.
            return new ThinClientOperation();
        }

        /// <summary>
        /// Gets the last operation from the given thin Client ID.
        /// </summary>
        /// <param name="tcid">The Thin Client ID</param>
        /// <returns>A <see cref="ThinClientOperation"/> instance representing the last Thin Client Operation from the given ID</returns>
        /// <exception cref="MySqlException"></exception>
        public static ThinClientOperation GetLastClientOp(string tcid)
        {
            // Unlike Get, this method returns null when nothing is found, so callers must check
            // for null before using the result.
            if (DBConnection.Instance.Connected)
            {
                // ORDER BY optime DESC with LIMIT 1 picks the newest operation for this client. If
                // two operations share the same optime, which one wins is decided by MySQL.
                const string sql = @"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE op.`tcid` = @tcid
ORDER BY op.`optime` DESC
LIMIT 1";
                using (var dataReader = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid)))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        // Because of LIMIT 1 there is at most one row, and the loop returns on it.
                        while (dataReader.Read())
                        {
                            var result = new ThinClientOperation
                            {
                                Id = dataReader.GetIntOrDefault("id"),
                                RootUuidString = dataReader.GetStringOrDefault("ruid"),
                                ThinClientId = dataReader.GetStringOrDefault("tcid"),
                                ThinClientName = dataReader.GetStringOrDefault("tcname"),
                                Type = (ThinClientOperationType)dataReader.GetIntOrDefault("optype"),
                                Status = (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus"),
                                Time = dataReader.GetDateTime("optime").ToString(),
                                UserSidString = dataReader.GetStringOrDefault("user_sid"),
                                Username = dataReader.GetStringOrDefault("username"),
                                Error = dataReader.GetIntOrDefault("err"),
                                Message = dataReader.GetStringOrDefault("msg"),
                                Parameters = dataReader.GetStringOrDefault("params").CsvStringToStringList(),
                                ThinClientIp = dataReader.GetStringOrDefault("lastip")
                            };

                            return result;
                        }
                    }
                }
            }

            // Reached when disconnected or when the client has no operations.
            return null;
        }

        /// <summary>
        /// Gets a list of operations.
        /// </summary>
        /// <param name="count">The amount of <see cref="ThinClientOperation"/> instances to retrieve.</param>
        /// <returns>A list of type <see cref="ThinClientOperation"/> containing the latest given amount of client operations from the database.</returns>
        public static List<ThinClientOperation> GetOpList(int count)
        {
            // The list is created before the connection check, so a disconnected database yields
            // an empty list rather than null.
            var ls = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                // WHERE 1 = 1 lets any later clause start with AND without tracking whether it is
                // the first condition.
                var sql = new StringBuilder(@"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE 1 = 1");

                // count is formatted straight into LIMIT, so it must be a non-negative integer for
                // the SQL to parse. For example, count = 20 gives "LIMIT 20", which returns the 20
                // newest operations.
                sql.Append(string.Format(@"
ORDER BY `optime` DESC
LIMIT {0}", count));

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString()))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        // Each row becomes one ThinClientOperation, and the list keeps the
                        // newest-first order set by the ORDER BY.
                        while (dataReader.Read())
                        {
                            var tcOp = new ThinClientOperation
                            {
                                Id = dataReader.GetIntOrDefault("id"),
                                RootUuidString = dataReader.GetStringOrDefault("ruid"),
                                ThinClientId = dataReader.GetStringOrDefault("tcid"),
                                ThinClientName = dataReader.GetStringOrDefault("tcname"),
                                Type = (ThinClientOperationType)dataReader.GetIntOrDefault("optype"),
                                Status = (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus"),
                                Time = dataReader.GetDateTime("optime").ToString(),
                                UserSidString = dataReader.GetStringOrDefault("user_sid"),
                                Username = dataReader.GetStringOrDefault("username"),
                                Error = dataReader.GetIntOrDefault("err"),
                                Message = dataReader.GetStringOrDefault("msg"),
                                Parameters = dataReader.GetStringOrDefault("params").CsvStringToStringList(),
                                ThinClientIp = dataReader.GetStringOrDefault("lastip")
                            };

                            ls.Add(tcOp);
                        }
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Gets a list of operations, with the option of filtering for a certain operation type and status.
        /// </summary>
        /// <returns>A list of type <see cref="ThinClientOperation"/> containing client operations.</returns>
        public static List<ThinClientOperation> GetOpList(ThinClientOperationType type = ThinClientOperationType.NONE, ThinClientOperationStatus status = ThinClientOperationStatus.ANY)
        {
            // This overload has no LIMIT, so it returns every operation that matches the filters.
            var ls = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE 1 = 1");

                // Only types ordered above NONE add a filter, so NONE (the default) means all
                // types.
                if (type > ThinClientOperationType.NONE)
                {
                    sql.Append(string.Format(@"
AND `optype` = {0}", (int)type));
                }

                // A status above ANY matches rows whose opstatus or whose err equals that code.
                // For example, passing IN_PROGRESS returns rows in that state, and also rows whose
                // err column holds the IN_PROGRESS value.
                if (status > ThinClientOperationStatus.ANY)
                {
                    sql.Append(string.Format(@"
AND (`opstatus` = {0} OR `err` = {1})", (int)status, (int)status));
                }

                // Newest first; this clause must be appended after every AND clause, or the SQL
                // would be invalid.
                sql.Append(@"
ORDER BY `optime` DESC");

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString()))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            var tcOp = new ThinClientOperation
                            {
                                Id = dataReader.GetIntOrDefault("id"),
                                RootUuidString = dataReader.GetStringOrDefault("ruid"),
                                ThinClientId = dataReader.GetStringOrDefault("tcid"),
                                ThinClientName = dataReader.GetStringOrDefault("tcname"),
                                Type = (ThinClientOperationType)dataReader.GetIntOrDefault("optype"),
                                Status = (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus"),
                                Time = dataReader.GetDateTime("optime").ToString(),
                                UserSidString = dataReader.GetStringOrDefault("user_sid"),
                                Username = dataReader.GetStringOrDefault("username"),
                                Error = dataReader.GetIntOrDefault("err"),
                                Message = dataReader.GetStringOrDefault("msg"),
                                Parameters = dataReader.GetStringOrDefault("params").CsvStringToStringList(),
                                ThinClientIp = dataReader.GetStringOrDefault("lastip")
                            };

                            ls.Add(tcOp);
                        }
                    }
                }
            }

            return ls;
        }


        /// <summary>
        /// Gets a list of operations.
        /// </summary>
        /// <returns>A list of type <see cref="ThinClientOperation"/> containing client operations.</returns>
        public static List<ThinClientOperation> GetOpList(string tcid, ThinClientOperationStatus status = ThinClientOperationStatus.ANY, params ThinClientOperationType[] types)
        {
            // tcid is bound as a parameter, while the status and type codes are enum integers
            // written into the SQL text.
            var ls = new List<ThinClientOperation>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT op.*, tc.lastip FROM client_op as op
LEFT JOIN client as tc ON op.`tcid` = tc.`id`
WHERE `tcid` = @tcid");

                // Same either-column status match as the previous overload, but here it is limited
                // to one client.
                if (status > ThinClientOperationStatus.ANY)
                {
                    sql.Append(string.Format(@"
AND (`opstatus` = {0} OR `err` = {1})", (int)status, (int)status));
                }

                // A null or empty types array adds no type filter. Entries at or below NONE are
                // dropped before joining, so when types is given, at least one entry must be above
                // NONE, or the IN list would be empty.
                if (types != null && types.Length > 0)
                {
                    // Example: types {A, B} whose integer codes are 3 and 5 produce "AND `optype`
                    // IN (3,5)".
                    var typeIds = types.Where(t => t > ThinClientOperationType.NONE)
                        .Select(t => ((int)t))
                        .StringJoin(",");
                    sql.Append(@"
AND `optype` IN (" + typeIds + ")");
                }

                sql.Append(@"
ORDER BY `optime` DESC");

                // The parameter is supplied even when only tcid is filtered, because @tcid appears
                // in the base WHERE clause.
                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            var tcOp = new ThinClientOperation
                            {
                                Id = dataReader.GetIntOrDefault("id"),
                                RootUuidString = dataReader.GetStringOrDefault("ruid"),
                                ThinClientId = dataReader.GetStringOrDefault("tcid"),
                                ThinClientName = dataReader.GetStringOrDefault("tcname"),
                                Type = (ThinClientOperationType)dataReader.GetIntOrDefault("optype"),
                                Status = (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus"),
                                Time = dataReader.GetDateTime("optime").ToString(),
                                UserSidString = dataReader.GetStringOrDefault("user_sid"),
                                Username = dataReader.GetStringOrDefault("username"),
                                Error = dataReader.GetIntOrDefault("err"),
                                Message = dataReader.GetStringOrDefault("msg"),
                                Parameters = dataReader.GetStringOrDefault("params").CsvStringToStringList(),
                                ThinClientIp = dataReader.GetStringOrDefault("lastip")
                            };

                            ls.Add(tcOp);
                        }
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Gets a list of operation IDs.
        /// </summary>
        /// <param name="count">The amount of IDs to retrieve.</param>
        /// <returns>A list containing the IDs of the latest given amount of client operations from the database.</returns>
        public static List<int> GetIdList(int count)
        {
            // Same selection as GetOpList(int count), but only the id column is read, which keeps
            // the result light for callers that load records later.
            var ls = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT `id` FROM client_op WHERE 1 = 1");

                // count goes straight into LIMIT here as well, so it must be a non-negative
                // integer.
                sql.Append(string.Format(@"
ORDER BY `optime` DESC
LIMIT {0}", count));

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString()))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // GetInt32 is used rather than GetIntOrDefault, on the basis that id
                            // is always set for every row.
                            ls.Add(dataReader.GetInt32("id"));
                        }
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Gets a list of operation IDs.
        /// </summary>
        /// <returns>A list containing the IDs of client operations.</returns>
        public static List<int> GetIdList(ThinClientOperationType type = ThinClientOperationType.NONE, params ThinClientOperationStatus[] statusArgs)
        {
            // Filters by an optional type and any number of statuses; there is no tcid filter and
            // no LIMIT.
            var ls = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT `id` FROM client_op
WHERE 1 = 1");

                // Same rule as GetOpList: NONE or below means no type filter.
                if (type > ThinClientOperationType.NONE)
                {
                    sql.Append(string.Format(@"
AND `optype` = {0}", (int)type));
                }

                // Each status is matched against opstatus or err. With statusArgs {QUEUED,
                // IN_PROGRESS} the clause becomes "AND ((`opstatus` = QUEUED OR `opstatus` =
                // IN_PROGRESS) OR (`err` = QUEUED OR `err` = IN_PROGRESS))", with the enum
                // integers in place of the names. Unlike the single-status overloads, ANY is not
                // excluded here and is compared like any other code.
                if (statusArgs != null && statusArgs.Length > 0)
                {
                    sql.Append(@"
AND ((" + string.Join(" OR ", statusArgs.Select(s => string.Format("`opstatus` = {0}", (int)s))) + @")
OR (" + string.Join(" OR ", statusArgs.Select(s => string.Format("`err` = {0}", (int)s))) + "))");
                }

                sql.Append(@"
ORDER BY `optime` DESC");

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString()))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            ls.Add(dataReader.GetInt32("id"));
                        }
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Checks for a given operation type whether the client has a operation with that type with 'In Progress' status.
        /// </summary>
        /// <returns><see langword="true"/> if in progress, otherwise <see langword="false"/></returns>
        public static bool IsInProgress(string tcid, ThinClientOperationType type)
        {
            // Returns false when disconnected, so a lost connection reads as "not in progress".
            if (DBConnection.Instance.Connected)
            {
                // Only opstatus is checked here, not err, so a row whose err holds IN_PROGRESS
                // does not count.
                const string sql = @"
SELECT EXISTS (
    SELECT 1
    FROM client_op
    WHERE `tcid` = @tcid
    AND `optype` = @optype
    AND `opstatus` = @opstatus
    LIMIT 1)";

                // All three values are bound as parameters; the enums are cast to int to match the
                // integer columns.
                var parameters = new[]
                {
                    new MySqlParameter("@tcid", tcid),
                    new MySqlParameter("@optype", (int)type),
                    new MySqlParameter("@opstatus", (int)ThinClientOperationStatus.IN_PROGRESS),
                };

                var result = DBConnection.Instance.ExecuteScalar(sql, parameters);

                // EXISTS returns 0 or 1, which becomes false or true.
                return Convert.ToBoolean(result);
            }
            return false;
        }

        /// <summary>
        /// Find specific operations by their status, if provided, and their type, if provided.
        /// </summary>
        public static IEnumerable<int> Find(string tcid, ThinClientOperationStatus status = ThinClientOperationStatus.ANY, params ThinClientOperationType[] types)
        {
            // Returns only ids, newest first; the list type is exposed as IEnumerable<int>.
            var ls = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT `id`
FROM client_op
WHERE `tcid` = @tcid");

                // A status above ANY matches either column, the same as in GetOpList(string, ...).
                if (status > ThinClientOperationStatus.ANY)
                {
                    sql.Append(string.Format(@"
AND (`opstatus` = {0} OR `err` = {1})", (int)status, (int)status));
                }

                // Same type handling as GetOpList(string, ...): entries at or below NONE are
                // dropped, so a non-empty types argument needs at least one entry above NONE.
                if (types != null && types.Length > 0)
                {
                    var opTypes = types.Where(t => t > ThinClientOperationType.NONE)
                        .Select(t => ((int)t))
                        .StringJoin(",");
                    sql.Append(@"
AND `optype` IN (" + opTypes + ")");
                }

                sql.Append(@"
ORDER BY `optime` DESC");

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            ls.Add(dataReader.GetInt32("id"));
                        }
                    }
                }
            }

            return ls;
        }
        
        /// <summary>
        /// Find specific operations by their status, if provided, and their type, if provided.
        /// </summary>
        public static IEnumerable<int> Find(string tcid, ThinClientOperationType type = ThinClientOperationType.NONE, params ThinClientOperationStatus[] status)
        {
            // This overload takes one type and many statuses, the reverse of the previous Find, so
            // overload resolution depends on the argument types the caller passes.
            var ls = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new StringBuilder(@"
SELECT `id`
FROM client_op
WHERE `tcid` = @tcid");

                // This check uses != rather than >, so any type other than NONE, including values
                // ordered below it, adds a type filter.
                if (type != ThinClientOperationType.NONE)
                {
                    sql.Append(string.Format(@"
AND `optype` = {0}", (int)type));
                }

                if (status != null && status.Length > 0)
                {
                    // If any entry is ANY, the whole status filter is skipped. For example,
                    // {QUEUED, ANY} returns operations in every status.
                    if (!status.Any(s => s == ThinClientOperationStatus.ANY))
                    {
                        // The same joined list is used for both columns. Example: statuses with
                        // codes 1 and 2 give "AND (`opstatus` IN (1,2) OR `err` IN (1,2))".
                        var statuses = status.Select(s => ((int)s)).StringJoin(",");
                        sql.Append(@"
AND (`opstatus` IN (" + statuses + ") OR `err` IN (" + statuses + "))");
                    }
                }

                sql.Append(@"
ORDER BY `optime` DESC");

                using (var dataReader = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    // The null and HasRows checks are folded into the loop condition, so an empty
                    // or null reader ends the loop before Read is called.
                    while (dataReader != null && dataReader.HasRows && dataReader.Read())
                    {
                        ls.Add(dataReader.GetInt32("id"));
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Checks if any pending firmware update operations are tasked
        /// for any thin clients.
        /// <param name="tcid">Checks for a specific Thin Client ID</param>
        /// </summary>
        public static bool AnyFwUpdatesPending(string tcid = "")
        {
            // Returns false when disconnected, which callers will read as "no updates pending".
            if (DBConnection.Instance.Connected)
            {
                // Matches the three firmware image operation types while they are QUEUED or
                // IN_PROGRESS; the enum integers are interpolated into the SQL text.
                var sql = new StringBuilder($@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME}
    WHERE optype IN ({(int)ThinClientOperationType.FwImageClassicType}, {(int)ThinClientOperationType.FwImageCraneEVFc}, {(int)ThinClientOperationType.FwImageCraneEVMixed})
    AND opstatus IN ({((int)ThinClientOperationStatus.QUEUED)}, {((int)ThinClientOperationStatus.IN_PROGRESS)})");

                // With the default empty tcid, no client filter is added and the check covers all
                // thin clients.
                if (!tcid.IsEmpty())
                {
                    sql.Append(@"
    AND tcid = @tcid");
                }

                // The closing LIMIT and parenthesis must come last, because the optional tcid
                // clause has to sit inside the EXISTS subquery.
                sql.Append(@"
    LIMIT 1)");

                // The @tcid parameter is passed even when the SQL does not reference it.
                var result = DBConnection.Instance.ExecuteScalar(sql.ToString(), new MySqlParameter("@tcid", tcid));
                // A DBNull result falls through to false instead of being handed to
                // Convert.ToBoolean.
                if (!Convert.IsDBNull(result))
                {
                    return Convert.ToBoolean(result);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a status of a operation.
        /// </summary>
        /// <returns>A <see cref="ThinClientOperationStatus"/> value.</returns>
        public static ThinClientOperationStatus GetStatus(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                // id is an int, so formatting it into the SQL only ever produces a number.
                var sql = $"SELECT `opstatus`, `err` FROM {TABLE_NAME} WHERE `id` = {id}";
                using (var dataReader = DBConnection.Instance.ExecuteReader(sql))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // Important error values should be prioritized over "normal" statuses.
                            var error = dataReader.GetIntOrDefault("err");
                            // An err above 4 is cast to the status enum and returned in place of
                            // opstatus. For example, err = 7 returns status 7, while err = 3 (or
                            // 0) returns the opstatus value instead.
                            if (error > 4)
                            {
                                return (ThinClientOperationStatus)error;
                            }

                            return (ThinClientOperationStatus)dataReader.GetIntOrDefault("opstatus");
                        }
                    }
                }
            }

            // ANY doubles as the "unknown" result when disconnected or when no row has this id.
            return ThinClientOperationStatus.ANY;
        }

        /// <summary>
        /// Gets the message of an operation.
        /// </summary>
        /// <returns>A string.</returns>
        public static string GetMessage(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                // Reads only the msg column of the row with this id.
                var sql = $"SELECT `msg` FROM {TABLE_NAME} WHERE `id` = {id}";
                using (var dataReader = DBConnection.Instance.ExecuteReader(sql))
                {
                    if (dataReader != null && dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // The first row's message is returned as soon as it is read.
                            return dataReader.GetStringOrDefault("msg");
                        }
                    }
                }
            }

            // An empty string is returned both when disconnected and when no row exists, so
            // callers cannot tell those cases apart from a blank message.
            return string.Empty;
        }
    }
}
