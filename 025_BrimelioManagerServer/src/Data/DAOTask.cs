/*
 * Keeps scheduled tasks in the scheduled_tasks table and moves rows from the older task table into
 * it. Init drops the taskopt table, creates scheduled_tasks if needed, then runs MigrateOldTable,
 * which reads old rows through GetTaskList_Old, writes each one through Insert and deletes it from
 * the old table. GetTaskList reads tasks, optionally only those due at a given time, and the
 * Update methods change one row by Id, either whole or a single column. The query and modify
 * methods check Connected first and do nothing or return a fallback value when there is no
 * connection. The methods ending in _Old work on the old table's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using MySql.Data.MySqlClient;

namespace Brimelio.Manager.Server.Data
{
    public class DAOTask
    {
        /// <summary>
        /// Name of the older table whose rows MigrateOldTable moves into TABLE_NAME before dropping
        /// it.
        /// </summary>
        public const string OLD_TABLE_NAME = "task";
        public const string TABLE_NAME = "scheduled_tasks";

        #region INIT


        /// <summary>
        /// The steps run in a fixed order: drop the old options table, create the new table if
        /// missing, migrate the old rows, then call ResetAutoIncrement on the new table once the
        /// migrated rows are in it. MigrateOldTable catches and logs its own exceptions, so a
        /// failed migration still lets Init return true; false means that the drop, the creation or
        /// the reset threw.
        /// </summary>
        public static bool Init()
        {
            try
            {
                DBConnection.Instance.DropTable("taskopt", "BrimelioMgr");
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    string sql = @"
CREATE TABLE IF NOT EXISTS `scheduled_tasks` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` VARCHAR(64) NOT NULL,
    `IsGroup` TINYINT(1) NOT NULL,
    `GroupId` INT NOT NULL,
    `ClientId` VARCHAR(16) NOT NULL,
    `TargetName` VARCHAR(128) NOT NULL,
    `Action` SMALLINT(6) NOT NULL,
    `StartDateTime` DATETIME NOT NULL,
    `Frequency` SMALLINT(6) NOT NULL,
    `DaysOfWeek` VARCHAR(32) NOT NULL,
    `Interval` INT NOT NULL,
    `Status` TINYINT(1) NOT NULL,
    `LastExec` datetime,
    `Options` TEXT NOT NULL,
    `Message` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;";

                    DBConnection.Instance.ExecSQL(sql);
                }

                MigrateOldTable();
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");
                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            return false;
        }
        #endregion
        #region MIGRATION

        /// <summary>
        /// Insert does not pass Id, so each moved row gets a fresh Id from AUTO_INCREMENT rather
        /// than keeping its old one. Sorting by the old Id makes the new rows arrive in the same
        /// order as before.
        /// </summary>
        public static void MigrateOldTable()
        {
            try
            {
                if (DBConnection.Instance.TableExists(OLD_TABLE_NAME, "BrimelioMgr"))
                {
                    ServerLog.LogDebug(Level.MINIMAL, "Migrating old table 'task' to new table 'scheduled_tasks'...");
                    var records = GetTaskList_Old();
                    // An old table that exists but has no rows skips the loop and is still dropped
                    // below.
                    if (records != null && records.Count > 0)
                    {
                        // Each record goes through Insert, which reads StartDateTime.Value, so an
                        // old record whose StartDateTime is unset throws here; the catch below
                        // then skips the drop, leaving the old table, with only the records not yet
                        // moved, to be tried again on the next start.
                        foreach (var record in records.OrderBy(t => t.Id))
                        {
                            Insert(record);
                            DBConnection.Instance.ExecuteCommand($"DELETE FROM {OLD_TABLE_NAME} WHERE `id` = @id", new MySqlParameter("@id", record.Id));
                        }

                        ServerLog.LogDebug(Level.MINIMAL, $"Successfully migrated {records.Count} records to new table.");
                    }

                    DBConnection.Instance.DropTable(OLD_TABLE_NAME, "BrimelioMgr");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
        }

        #endregion
        #region QUERIES

        /// <summary>
        /// Reads the old table's column layout, where the schedule is spread over minute, hour,
        /// day, month and year fields and the frequency sits in the type column. LastExec is stored
        /// there as text, so a value that DateTime.TryParse cannot read becomes null. The list is
        /// empty rather than null when there is no connection or no rows.
        /// </summary>
        public static List<ScheduledTask> GetTaskList_Old()
        {
            List<ScheduledTask> result = new List<ScheduledTask>();

            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    "SELECT * FROM task ORDER BY `name`"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        var task = new ScheduledTask
                        {
                            Id = reader.GetIntOrDefault("id"),
                            Name = reader.GetStringOrDefault("name"),
                            Frequency = (TaskFrequency)reader.GetIntOrDefault("type"),
                            IsGroup = reader.GetBooleanOrDefault("isgrp"),
                            GroupId = reader.GetIntOrDefault("grpid"),
                            ClientId = reader.GetStringOrDefault("tcid"),
                            TargetName = reader.GetStringOrDefault("tgname"),
                            Minute = reader.GetIntOrDefault("min"),
                            Hour = reader.GetIntOrDefault("hour"),
                            DayString = reader.GetStringOrDefault("dom"),
                            MonthString = reader.GetStringOrDefault("month"),
                            YearString = reader.GetStringOrDefault("year"),
                            DaysOfWeekIntString = reader.GetStringOrDefault("dow"),
                            Interval = reader.GetIntOrDefault("intv"),
                            Action = (TaskAction)reader.GetIntOrDefault("exec"),
                            LastExec = (DateTime.TryParse(reader.GetStringOrDefault("lastexec"), out DateTime last) 
                                ? (DateTime?)last : null),
                            Options = new TaskOptions(reader.GetStringOrDefault("options")),
                            Status = (TzTaskStatus)reader.GetIntOrDefault("status"),
                            Message = reader.GetStringOrDefault("message")
                        };
                        result.Add(task);
                    }
                }
            return result;
        }

        

        /// <summary>
        /// With no dateTime every row is returned; with one, a row is kept only when its ShouldRun
        /// returns true for that time. Rows come back ordered by Name, and the list is empty rather
        /// than null when there is no connection.
        /// </summary>
        public static List<ScheduledTask> GetTaskList(DateTime? dateTime = null)
        {
            List<ScheduledTask> result = new List<ScheduledTask>();

            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    "SELECT * FROM scheduled_tasks ORDER BY `name`"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        var task = new ScheduledTask
                        {
                            Id = reader.GetIntOrDefault("Id"),
                            Name = reader.GetStringOrDefault("Name"),
                            IsGroup = reader.GetBooleanOrDefault("IsGroup"),
                            GroupId = reader.GetIntOrDefault("GroupId"),
                            ClientId = reader.GetStringOrDefault("ClientId"),
                            TargetName = reader.GetStringOrDefault("TargetName"),
                            Action = (TaskAction)reader.GetIntOrDefault("Action"),
                            StartDateTime = reader.GetDateTimeOrDefault("StartDateTime"),
                            Frequency = (TaskFrequency)reader.GetIntOrDefault("Frequency"),
                            DaysOfWeekIntString = reader.GetStringOrDefault("DaysOfWeek"),
                            Interval = reader.GetIntOrDefault("Interval"),
                            Status = (TzTaskStatus)reader.GetIntOrDefault("Status"),
                            LastExec = (DateTime?)reader.GetDateTimeOrDefault("LastExec"),
                            Options = new TaskOptions(reader.GetStringOrDefault("Options")),
                            Message = reader.GetStringOrDefault("Message")
                        };
                        if (!dateTime.HasValue || task.ShouldRun(dateTime))
                            result.Add(task);
                    }
                }
            return result;
        }

        #endregion
        #region MODIFY

        /// <summary>
        /// Returns what ExecuteInsert returns for the old table, or -1 when there is no connection.
        /// It writes Day, Month and Year, while GetTaskList_Old reads the same columns back into
        /// DayString, MonthString and YearString.
        /// </summary>
        public static int Insert_Old(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
                return DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO task (`name`, `type`, `isgrp`, `grpid`, `tcid`, `tgname`, `min`, `hour`,
    `dom`, `month`, `year`, `dow`, `intv`, `exec`, `options`, `status`, `message`)
VALUES(@name, @type, @isgrp, @grpid, @tcid, @tgname, @min, @hour, @dom, @month,
    @year, @dow, @intv, @exec, @options, @status, @message)",
                    new MySqlParameter("@name", task.Name),
                    new MySqlParameter("@type", (int)task.Frequency),
                    new MySqlParameter("@isgrp", task.IsGroup),
                    new MySqlParameter("@grpid", task.GroupId),
                    new MySqlParameter("@tcid", task.ClientId),
                    new MySqlParameter("@tgname", task.TargetName),
                    new MySqlParameter("@min", task.Minute),
                    new MySqlParameter("@hour", task.Hour),
                    new MySqlParameter("@dom", task.Day),
                    new MySqlParameter("@month", task.Month),
                    new MySqlParameter("@year", task.Year),
                    new MySqlParameter("@dow", task.DaysOfWeekIntString),
                    new MySqlParameter("@intv", task.Interval),
                    new MySqlParameter("@exec", (int)task.Action),
                    new MySqlParameter("@options", task.Options.ToString()),
                    new MySqlParameter("@status", task.Status),
                    new MySqlParameter("@message", task.Message));
            return -1;
        }

        /// <summary>
        /// The Id column is left to AUTO_INCREMENT and LastExec is not written, so a new row starts
        /// with a NULL LastExec. StartDateTime must hold a value, because reading .Value of an
        /// unset one throws InvalidOperationException before the statement runs. Returns what
        /// ExecuteInsert returns, or -1 when there is no connection.
        /// </summary>
        public static int Insert(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
                return DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO scheduled_tasks (`Name`, `IsGroup`, `GroupId`, `ClientId`, `TargetName`, `Action`,
    `StartDateTime`, `Frequency`, `DaysOfWeek`, `Interval`, `Status`, `Options`, `Message`)
VALUES(@Name, @IsGroup, @GroupId, @ClientId, @TargetName, @Action, @StartDateTime,
    @Frequency, @DaysOfWeek, @Interval, @Status, @Options, @Message)",
                    new MySqlParameter("@Name", task.Name),
                    new MySqlParameter("@IsGroup", task.IsGroup),
                    new MySqlParameter("@GroupId", task.GroupId),
                    new MySqlParameter("@ClientId", task.ClientId),
                    new MySqlParameter("@TargetName", task.TargetName),
                    new MySqlParameter("@Action", (int)task.Action),
                    new MySqlParameter("@StartDateTime", task.StartDateTime.Value),
                    new MySqlParameter("@Frequency", (int)task.Frequency),
                    new MySqlParameter("@DaysOfWeek", task.DaysOfWeekIntString),
                    new MySqlParameter("@Interval", task.Interval),
                    new MySqlParameter("@Status", task.Status),
                    new MySqlParameter("@Options", task.Options.ToString()),
                    new MySqlParameter("@Message", task.Message));
            return -1;
        }

        /// <summary>
        /// Overwrites every old-table column of the row whose id matches task.Id.
        /// </summary>
        public static void Update_Old(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(@"
UPDATE task SET `name` = @name, `type` = @type, `isgrp` = @isgrp, `grpid` = @grpid,
    `tcid` = @tcid, `tgname` = @tgname, `min` = @min, `hour` = @hour, `dom` = @dom,
    `month` = @month, `year` = @year, `dow` = @dow, `intv` = @intv, `exec` = @exec,
    `options` = @options, `status` = @status, `message` = @message
WHERE `id` = @id",
                    new MySqlParameter("@id", task.Id),
                    new MySqlParameter("@name", task.Name),
                    new MySqlParameter("@type", (int)task.Frequency),
                    new MySqlParameter("@isgrp", task.IsGroup),
                    new MySqlParameter("@grpid", task.GroupId),
                    new MySqlParameter("@tcid", task.ClientId),
                    new MySqlParameter("@tgname", task.TargetName),
                    new MySqlParameter("@min", task.Minute),
                    new MySqlParameter("@hour", task.Hour),
                    new MySqlParameter("@dom", task.Day),
                    new MySqlParameter("@month", task.Month),
                    new MySqlParameter("@year", task.Year),
                    new MySqlParameter("@dow", task.DaysOfWeekIntString),
                    new MySqlParameter("@intv", task.Interval),
                    new MySqlParameter("@exec", (int)task.Action),
                    new MySqlParameter("@options", task.Options.ToString()),
                    new MySqlParameter("@status", (int)task.Status),
                    new MySqlParameter("@message", task.Message));
        }

        /// <summary>
        /// Every column except Id and LastExec is overwritten from task, so LastExec changes only
        /// through UpdateLastExec. A task.Id with no matching row updates nothing, and, as in
        /// Insert, an unset StartDateTime throws.
        /// </summary>
        public static void Update(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(@"
UPDATE scheduled_tasks SET `Name` = @Name, `IsGroup` = @IsGroup, `GroupId` = @GroupId, `ClientId` = @ClientId,
    `TargetName` = @TargetName, `Action` = @Action, `StartDateTime` = @StartDateTime,
    `Frequency` = @Frequency, `DaysOfWeek` = @DaysOfWeek, `Interval` = @Interval, `Status` = @Status,
    `Options` = @Options, `Message` = @Message WHERE `Id` = @Id",
                    new MySqlParameter("@Id", task.Id),
                    new MySqlParameter("@Name", task.Name),
                    new MySqlParameter("@IsGroup", task.IsGroup),
                    new MySqlParameter("@GroupId", task.GroupId),
                    new MySqlParameter("@ClientId", task.ClientId),
                    new MySqlParameter("@TargetName", task.TargetName),
                    new MySqlParameter("@Action", (int)task.Action),
                    new MySqlParameter("@StartDateTime", task.StartDateTime.Value),
                    new MySqlParameter("@Frequency", (int)task.Frequency),
                    new MySqlParameter("@DaysOfWeek", task.DaysOfWeekIntString),
                    new MySqlParameter("@Interval", task.Interval),
                    new MySqlParameter("@Status", task.Status),
                    new MySqlParameter("@Options", task.Options.ToString()),
                    new MySqlParameter("@Message", task.Message));
        }

        /// <summary>
        /// Writes only LastExec and leaves the row's Status and Message as they are.
        /// </summary>
        public static void UpdateLastExec(int id, DateTime last)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(
                    "UPDATE scheduled_tasks SET `LastExec` = @LastExec WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@LastExec", last));
        }

        /// <summary>
        /// The message is built only when formatOrMessage is not empty. With args it goes through
        /// string.Format, so ("Failed: {0}", "timeout") gives "Failed: timeout"; without args it is
        /// stored as given, braces and all. An empty message leaves the stored Message unchanged
        /// and writes only Status.
        /// </summary>
        public static void UpdateStatus(int id, TzTaskStatus status, string formatOrMessage = "", params object[] args)
        {
            if (DBConnection.Instance.Connected)
            {
                string msg = !formatOrMessage.IsEmpty() ? (args?.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage)
                    : string.Empty;
                if (msg.IsEmpty())
                    DBConnection.Instance.ExecuteCommand(
                    "UPDATE scheduled_tasks SET `Status` = @Status WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Status", (int)status));
                else
                    DBConnection.Instance.ExecuteCommand(
                    "UPDATE scheduled_tasks SET `Status` = @Status, `Message` = @Message WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Status", (int)status),
                    new MySqlParameter("@Message", msg));
            }
        }

        /// <summary>
        /// Returns CANCELED both when there is no connection and when no row has this id, so a
        /// deleted task reads as canceled. The int id is placed directly into the SQL text rather
        /// than passed as a parameter.
        /// </summary>
        public static TzTaskStatus GetCurrentStatus(int id)
        {
            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `Status` FROM {TABLE_NAME} WHERE `Id` = {id}"))
                    if (reader.HasRows && reader.Read())
                        return (TzTaskStatus)reader.GetInt32(0);
            return TzTaskStatus.CANCELED;
        }

        /// <summary>
        /// Returns an empty string when there is no connection or the row is missing.
        /// </summary>
        public static string GetMessage(int id)
        {
            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `Message` FROM {TABLE_NAME} WHERE `Id` = {id}"))
                    if (reader.HasRows && reader.Read())
                        return reader.GetString(0);
            return string.Empty;
        }

        /// <summary>
        /// Unlike UpdateStatus, an empty formatOrMessage is still written here, so it clears
        /// Message to an empty string; string.Format is applied only when args are given.
        /// </summary>
        public static void UpdateMessage(int id, string formatOrMessage, params object[] args)
        {
            if (DBConnection.Instance.Connected)
            {
                string msg = !formatOrMessage.IsEmpty() ? (args?.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage)
                    : string.Empty;
                DBConnection.Instance.ExecuteCommand(
                    "UPDATE scheduled_tasks SET `Message` = @Message WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Message", msg));
            }
        }

        /// <summary>
        /// CONCAT adds the text to the end of the stored message on the server, with no separator,
        /// so appending "B" to "A" leaves "AB". An empty formatOrMessage makes the call do nothing.
        /// </summary>
        public static void AppendMessage(int id, string formatOrMessage, params object[] args)
        {
            if (DBConnection.Instance.Connected && !formatOrMessage.IsEmpty())
            {
                string msg = (args?.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage);
                DBConnection.Instance.ExecuteCommand(
                    "UPDATE scheduled_tasks SET `Message` = CONCAT(`Message`, @Message) WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Message", msg));
            }
        }

        /// <summary>
        /// Removes only the row with this Id and touches no other table.
        /// </summary>
        public static void Delete(int id)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `Id` = {id}");
        }
        #endregion
    }
}
