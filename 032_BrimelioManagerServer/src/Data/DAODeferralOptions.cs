/*
 * Keeps one row of deferral settings per group in the deferral_options table and maps those rows
 * to DeferralOptions objects. Init must run first: it creates the table or brings an existing one
 * to the expected columns, defaults and primary key, and records in TableExists whether the table
 * is there afterwards. Every other method goes through the shared DBConnection.Instance and does
 * nothing, or returns an empty or negative result, while it is not connected. InsertOrUpdate picks
 * between an INSERT and Update by calling Exists first.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
    public class DAODeferralOptions
    {
        /// <summary>
        /// Set only by Init, after its checks or creation succeed; if Init throws, it keeps its
        /// previous value, which starts as false.
        /// </summary>
        public static bool TableExists { get; private set; }

        public const string TABLE_NAME = "deferral_options";

        private static void CreateTable()
        {
            // groupId is the primary key, so each group has at most one row; every setting column
            // defaults to 0.
            string sql = @"
CREATE TABLE `deferral_options` (
    `groupId` INT(11) NOT NULL PRIMARY KEY,
    `canDefer` TINYINT(1) NULL DEFAULT '0',
    `acceptTimeout` INT(11) NULL DEFAULT '0',
    `idlePeriod` INT(11) NULL DEFAULT '0',
    `onReboot` TINYINT(1) NULL DEFAULT '0',
    `maxDeferralTime` INT(11) NULL DEFAULT '0'
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
";

            DBConnection.Instance.ExecSQL(sql);
        }

        public static bool Init()
        {
            try
            {
                // A missing table is created with the full current layout; an existing one goes
                // through the verification branch instead.
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    CreateTable();
                }
                else
                {
                    // The column checks run in table order, and each call passes the name of the
                    // column before it.
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "groupId", "INT(11)", true);
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "canDefer", "TINYINT(1)", false, "0", "groupId");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "acceptTimeout", "INT(11)", false, "0", "canDefer");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "idlePeriod", "INT(11)", false, "0", "acceptTimeout");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "onReboot", "TINYINT(1)", false, "0", "idlePeriod");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "maxDeferralTime", "INT(11)", false, "0", "onReboot");
                    // A separate index named groupId is dropped before the primary key on groupId
                    // is ensured.
                    if (DBConnection.Instance.IndexExists(TABLE_NAME, "groupId", "BrimelioMgr"))
                        DBConnection.Instance.DropIndex(TABLE_NAME, "groupId", "BrimelioMgr");
                    DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, new string[] { "groupId" });
                }

                // Re-read from the database rather than assumed, so a creation that did not take
                // effect leaves this false.
                TableExists = DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr");
                
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is logged and turned into a false result, so the
                // caller can continue with other tables.
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        public static List<DeferralOptions> GetList()
        {
            List<DeferralOptions> retVal = new List<DeferralOptions>();
            // When not connected, the caller gets an empty list, not null.
            if (DBConnection.Instance.Connected)
            {
                // The LEFT JOIN keeps option rows whose groupId has no match in client; GroupName
                // then comes from GetStringOrDefault with "" as the default.
                using (var dr = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name` AS `groupName`
FROM deferral_options as t1
LEFT JOIN client as t2 ON t1.`groupId` = t2.`id`
ORDER BY `groupId`"))
                {
                    while (dr != null && dr.HasRows && dr.Read())
                    {
                        int groupId = dr.GetIntOrDefault("groupId", -1);
                        // Rows whose groupId is missing (read as -1), zero or negative are
                        // skipped, so the list holds only positive group ids, in ascending order.
                        if (groupId > 0)
                        {
                            DeferralOptions reg = new DeferralOptions(groupId,
                                dr.GetBooleanOrDefault("canDefer", false),
                                dr.GetIntOrDefault("acceptTimeout", 0),
                                dr.GetIntOrDefault("idlePeriod", 0),
                                dr.GetBooleanOrDefault("onReboot", false), 
                                dr.GetIntOrDefault("maxDeferralTime", 0))
                            {
                                GroupName = dr.GetStringOrDefault("groupName", "")
                            };
                            retVal.Add(reg);
                        }
                    }
                }
            }
            
            return retVal;
        }

        public static bool Exists(int groupId)
        {
            // SELECT EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true; when
            // disconnected the query is not sent and the result is false.
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `groupId` = {groupId} LIMIT 1)"));
        }

        public static bool Exists(DeferralOptions settings)
        {
            // A null settings object counts as not existing.
            return settings != null && Exists(settings.GroupId);
        }

        public static DeferralOptions Get(int groupId)
        {
            // Stays null when disconnected, when no row matches, or when the stored groupId is not
            // positive.
            DeferralOptions retVal = null;
            if (DBConnection.Instance.Connected)
            {
                using (var dr = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name` AS `groupName`
FROM " + TABLE_NAME + @" as t1
LEFT JOIN " + "client" + @" as t2 ON t1.`groupId` = t2.`id`
WHERE t1.`groupId` = " + groupId))
                {
                    // Only the first row is read; groupId is the primary key, so at most one can
                    // match.
                    if (dr != null && dr.HasRows && dr.Read())
                    {
                        int gId = dr.GetIntOrDefault("groupId", -1);
                        if (gId > 0)
                        {
                            retVal = new DeferralOptions(gId,
                                dr.GetBooleanOrDefault("canDefer", false),
                                dr.GetIntOrDefault("acceptTimeout", 0),
                                dr.GetIntOrDefault("idlePeriod", 0),
                                dr.GetBooleanOrDefault("onReboot", false), 
                                dr.GetIntOrDefault("maxDeferralTime", 0))
                            {
                                GroupName = dr.GetStringOrDefault("groupName", "")
                            };
                        }
                    }
                }
            }

            return retVal;
        }

        public static void InsertOrUpdate(int groupId, DeferralOptions settings)
        {
            // settings is dereferenced below, so it must not be null.
            if (DBConnection.Instance.Connected)
            {
                // The existence check and the write are two separate statements.
                if (!Exists(settings.GroupId))
                {
                    DBConnection.Instance.ExecuteCommand(@"
INSERT INTO deferral_options (`groupId`, `canDefer`, `acceptTimeout`, `idlePeriod`, `onReboot`, `maxDeferralTime`)
    VALUES(@groupId, @canDefer, @acceptTimeout, @idlePeriod, @onReboot, @maxDeferralTime)", new [] {
                            new MySqlParameter("@groupId", groupId),
                            new MySqlParameter("@canDefer", settings.CanDefer),
                            new MySqlParameter("@acceptTimeout", settings.AcceptTimeout),
                            new MySqlParameter("@idlePeriod", settings.IdlePeriod),
                           new MySqlParameter("@onReboot", settings.OnReboot),
                            new MySqlParameter("@maxDeferralTime", settings.MaxDeferralTime)
                        });
                }
                else
                {
                    Update(settings);
                }
            }
        }

        public static void Update(DeferralOptions settings)
        {
            if (DBConnection.Instance.Connected)
            {
                // Only the five setting columns change; the key is left as it is. If no row has
                // this groupId, nothing is written.
                DBConnection.Instance.ExecuteCommand(@"
UPDATE deferral_options SET `canDefer` = @canDefer, `acceptTimeout` = @acceptTimeout, `idlePeriod` = @idlePeriod, `onReboot` = @onReboot,
    `maxDeferralTime` = @maxDeferralTime
WHERE `groupId` = @groupId", new[] {
                            new MySqlParameter("@groupId", settings.GroupId),
                            new MySqlParameter("@canDefer", settings.CanDefer),
                            new MySqlParameter("@acceptTimeout", settings.AcceptTimeout),
                            new MySqlParameter("@idlePeriod", settings.IdlePeriod),
                            new MySqlParameter("@onReboot", settings.OnReboot),
                            new MySqlParameter("@maxDeferralTime", settings.MaxDeferralTime)
                        });
            }
        }

        public static void Remove(int groupId)
        {
            // Deleting a groupId with no row has no effect.
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `groupId` = {groupId}");
            }
        }

        public static void Remove(DeferralOptions settings)
        {
            // A null settings object is ignored.
            if (settings != null)
            {
                Remove(settings.GroupId);
            }
        }

        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes the settings of every group at once.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
