/*
 * Persists scheduled tasks in the scheduled_tasks table of the BrimelioMgr database and carries
 * rows over from the older task table. Init drops the old options table, creates or checks
 * scheduled_tasks, runs MigrateOldTable, which reads old rows through GetTaskList_Old and writes
 * each with Insert, and then resets the auto-increment counter. After that, GetTaskList loads
 * tasks, optionally filtered by ScheduledTask.ShouldRun, while the Update, status and message
 * methods change single rows by Id. Every query method goes through the shared
 * DBConnection.Instance and, while it is disconnected, does nothing or returns an empty or default
 * value. DAOTaskOptions keeps accessors for the old taskopt table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using MySqlConnector;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Static methods only; it holds no state of its own, and all task state lives in the table.
    /// </summary>
    public class DAOTask
    {
        /// <summary>
        /// The earlier table, read and dropped by the migration and written only by the _Old
        /// methods.
        /// </summary>
        public const string OLD_TABLE_NAME = "task";
        public const string TABLE_NAME = "scheduled_tasks";

        /// <summary>
        /// Returns true once the table is ready, and any exception from the table steps is logged
        /// and turns into false. MigrateOldTable catches its own exceptions, so a failed migration
        /// still lets Init return true.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // delete the old options table
                DBConnection.Instance.DropTable(DAOTaskOptions.TABLE_NAME, "BrimelioMgr");

                // CREATE runs only when the table is missing; an existing table only goes through
                // VerifyTableEngine, so its columns are not altered here.
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    DBConnection.Instance.ExecSQL(@"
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
) ENGINE = InnoDB DEFAULT CHARSET = latin1;");
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
                }

                // Must follow the create step, since Insert writes every migrated row into
                // scheduled_tasks.
                MigrateOldTable();

                // Runs last, after any migrated rows have been inserted.
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");

                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return false;
        }

        /// <summary>
        /// Copies every old row into scheduled_tasks, then drops the old table, even when it held
        /// no rows. Copied rows get fresh ids from AUTO_INCREMENT. If anything throws before the
        /// drop, the old table stays with only the rows not yet copied, and the next call copies
        /// those.
        /// </summary>
        public static void MigrateOldTable()
        {
            try
            {
                if (DBConnection.Instance.TableExists(OLD_TABLE_NAME, "BrimelioMgr"))
                {
                    ServerLog.LogDebug(Level.Info, "Migrating old table 'task' to new table 'scheduled_tasks'...");
                    // All old rows are read before any delete, so the whole old table is held in
                    // memory while rows are copied.
                    List<ScheduledTask> oldTasks = GetTaskList_Old();
                    if (oldTasks != null && oldTasks.Count > 0)
                    {
                        // GetTaskList_Old returns rows sorted by name, so they are re-sorted by
                        // old Id here; e.g. old ids 7, 3, 12 are inserted as 3, 7, 12 and take
                        // increasing new ids in that order.
                        foreach (ScheduledTask task in oldTasks.OrderBy(t => t.Id))
                        {
                            Insert(task);
                            // The delete follows the insert for the same task, so a row leaves the
                            // old table only after its insert call has returned without throwing.
                            DBConnection.Instance.ExecuteCommand("DELETE FROM task WHERE `id` = @id", new MySqlParameter("@id", task.Id));
                        }
                        ServerLog.LogDebug(Level.Info, string.Format("Successfully migrated {0} records to new table.", oldTasks.Count));
                    }
                    DBConnection.Instance.DropTable(OLD_TABLE_NAME, "BrimelioMgr");
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so Init carries on to the auto-increment reset
                // and returns true.
                ServerLog.LogException(e, true);
            }
        }

        /// <summary>
        /// Maps the old column layout: type becomes Frequency, exec becomes Action, and the
        /// schedule comes as Minute, Hour and day, month, year and day-of-week strings;
        /// StartDateTime is not set here. Returns an empty list when disconnected or when the table
        /// has no rows.
        /// </summary>
        public static List<ScheduledTask> GetTaskList_Old()
        {
            var list = new List<ScheduledTask>();

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader("SELECT * FROM task ORDER BY `name`"))
                {
                    // The null and HasRows checks make an absent or empty result end the loop at
                    // once, leaving the list empty.
                    while (r != null && r.HasRows && r.Read())
                    {
                        ScheduledTask task = new ScheduledTask()
                        {
                            Id = r.GetIntOrDefault("id"),
                            Name = r.GetStringOrDefault("name"),
                            Frequency = (TaskFrequency)r.GetIntOrDefault("type"),
                            IsGroup = r.GetBooleanOrDefault("isgrp"),
                            GroupId = r.GetIntOrDefault("grpid"),
                            ClientId = r.GetStringOrDefault("tcid"),
                            TargetName = r.GetStringOrDefault("tgname"),
                            Minute = r.GetIntOrDefault("min"),
                            Hour = r.GetIntOrDefault("hour"),
                            DayString = r.GetStringOrDefault("dom"),
                            MonthString = r.GetStringOrDefault("month"),
                            YearString = r.GetStringOrDefault("year"),
                            DaysOfWeekIntString = r.GetStringOrDefault("dow"),
                            Interval = r.GetIntOrDefault("intv"),
                            Action = (TaskAction)r.GetIntOrDefault("exec")
                        };

                        DateTime dt;
                        // lastexec is read as text and parsed, so an empty or unparsable value
                        // leaves LastExec null instead of throwing.
                        task.LastExec = DateTime.TryParse(r.GetStringOrDefault("lastexec"), out dt) ? (DateTime?)dt : null;
                        // Options come back from the string the _Old writers store from
                        // Options.ToString().
                        task.Options = new TaskOptions(r.GetStringOrDefault("options"));
                        task.Status = (TzTaskStatus)r.GetIntOrDefault("status");
                        task.Message = r.GetStringOrDefault("message");

                        list.Add(task);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Wraps ScheduledTask.ShouldRun(). If a DateTime filter is specified, only tasks that
        /// should run at that time will be included.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static List<ScheduledTask> GetTaskList(DateTime? dateTime = null)
        {
            var list = new List<ScheduledTask>();
            
            if (DBConnection.Instance.Connected)
            {
                // Rows come sorted by Name, and the filter below keeps that order.
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader("SELECT * FROM scheduled_tasks ORDER BY `name`"))
                {
                    while (r != null && r.HasRows && r.Read())
                    {
                        // The column names read here must match the CREATE TABLE in Init.
                        ScheduledTask task = new ScheduledTask()
                        {
                            Id = r.GetIntOrDefault("Id"),
                            Name = r.GetStringOrDefault("Name"),
                            IsGroup = r.GetBooleanOrDefault("IsGroup"),
                            GroupId = r.GetIntOrDefault("GroupId"),
                            ClientId = r.GetStringOrDefault("ClientId"),
                            TargetName = r.GetStringOrDefault("TargetName"),
                            Action = (TaskAction)r.GetIntOrDefault("Action"),
                            StartDateTime = r.GetDateTimeOrDefault("StartDateTime"),
                            Frequency = (TaskFrequency)r.GetIntOrDefault("Frequency"),
                            DaysOfWeekIntString = r.GetStringOrDefault("DaysOfWeek"),
                            Interval = r.GetIntOrDefault("Interval"),
                            Status = (TzTaskStatus)r.GetIntOrDefault("Status"),
                            LastExec = r.GetDateTimeOrDefault("LastExec"),
                            Options = new TaskOptions(r.GetStringOrDefault("Options")),
                            Message = r.GetStringOrDefault("Message"),
                        };

                        // ShouldRun is checked per row in memory, so every row is still read from
                        // the database whatever the filter.
                        if (dateTime != null)
                        {
                            if (task.ShouldRun(dateTime))
                            {
                                list.Add(task);
                            }
                        }
                        else // all tasks in this case
                        {
                            list.Add(task);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Writes to the old task table that the migration drops; returns ExecuteInsert's result
        /// when connected and -1 otherwise.
        /// </summary>
        public static int Insert_Old(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
            {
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
            }
            return -1;
        }

        /// <summary>
        /// Id is left to AUTO_INCREMENT and LastExec is not written, so it starts NULL.
        /// StartDateTime must be set, since .Value throws on a null Nullable. Returns
        /// ExecuteInsert's result, or -1 when disconnected; INSERT IGNORE turns row errors into
        /// warnings instead of exceptions.
        /// </summary>
        public static int Insert(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
            {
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
            }
            return -1;
        }

        /// <summary>
        /// Rewrites every column of the old row with this id, with the same column mapping as
        /// Insert_Old.
        /// </summary>
        public static void Update_Old(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
            {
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
        }

        /// <summary>
        /// Overwrites all columns but Id and LastExec for the row with task.Id, and an unknown Id
        /// changes nothing. Like Insert, it needs StartDateTime to be set.
        /// </summary>
        public static void Update(ScheduledTask task)
        {
            if (DBConnection.Instance.Connected)
            {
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
        }

        /// <summary>
        /// Sets only LastExec, leaving Status and Message as they are.
        /// </summary>
        public static void UpdateLastExec(int id, DateTime last)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE scheduled_tasks SET `LastExec` = @LastExec WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@LastExec", last));
            }
        }

        /// <summary>
        /// Message is overwritten only when the built text is non-empty, so an empty format keeps
        /// the stored message. E.g. UpdateStatus(4, s, "Copied {0} files", 12) stores "Copied 12
        /// files", while UpdateStatus(4, s) changes Status alone.
        /// </summary>
        public static void UpdateStatus(int id, TzTaskStatus status, string formatOrMessage = "", params object[] args)
        {
            if (DBConnection.Instance.Connected)
            {
                // string.Format runs only when args are given, so without args a message
                // containing braces is stored as written.
                string msg = !formatOrMessage.IsEmpty() ? (args != null && args.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage) : string.Empty;
                if (msg.IsEmpty())
                {
                    DBConnection.Instance.ExecuteCommand("UPDATE scheduled_tasks SET `Status` = @Status WHERE `Id` = @Id",
                        new MySqlParameter("@Id", id),
                        new MySqlParameter("@Status", (int)status));
                }
                else
                {
                    DBConnection.Instance.ExecuteCommand("UPDATE scheduled_tasks SET `Status` = @Status, `Message` = @Message WHERE `Id` = @Id",
                        new MySqlParameter("@Id", id),
                        new MySqlParameter("@Status", (int)status),
                        new MySqlParameter("@Message", msg));
                }
                
            }
        }

        /// <summary>
        /// Reads Status from the table on each call; returns Inactive when the row is missing or
        /// the connection is down, so those cases look the same as a stored Inactive status.
        /// </summary>
        public static TzTaskStatus GetCurrentStatus(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `Status` FROM {0} WHERE `Id` = {1}", TABLE_NAME, id)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        return (TzTaskStatus)r.GetInt32(0);
                    }
                }
            }
            return TzTaskStatus.Inactive;
        }

        /// <summary>
        /// Returns the stored message, or an empty string when the row is missing or the connection
        /// is down.
        /// </summary>
        public static string GetMessage(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `Message` FROM {0} WHERE `Id` = {1}", TABLE_NAME, id)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        return r.GetString(0);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike UpdateStatus, an empty format still writes, which sets Message to an empty
        /// string.
        /// </summary>
        public static void UpdateMessage(int id, string formatOrMessage, params object[] args)
        {
            if (DBConnection.Instance.Connected)
            {
                string msg = !formatOrMessage.IsEmpty() ? (args != null && args.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage) : string.Empty;
                DBConnection.Instance.ExecuteCommand("UPDATE scheduled_tasks SET `Message` = @Message WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Message", msg));
            }
        }

        /// <summary>
        /// Appends inside the database with CONCAT, so no read is needed, and an empty format does
        /// nothing. E.g. a stored "A;" plus "B;" gives "A;B;". Message is declared NOT NULL in
        /// Init's CREATE TABLE, so CONCAT does not meet a NULL there.
        /// </summary>
        public static void AppendMessage(int id, string formatOrMessage, params object[] args)
        {
            if (DBConnection.Instance.Connected && !formatOrMessage.IsEmpty())
            {
                string msg = args != null && args.Length > 0 ? string.Format(formatOrMessage, args) : formatOrMessage;
                DBConnection.Instance.ExecuteCommand("UPDATE scheduled_tasks SET `Message` = CONCAT(`Message`, @Message) WHERE `Id` = @Id",
                    new MySqlParameter("@Id", id),
                    new MySqlParameter("@Message", msg));
            }
        }

        /// <summary>
        /// Removes one task by Id; an unknown Id deletes nothing and raises no error.
        /// </summary>
        public static void Delete(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(string.Format("DELETE FROM {0} WHERE `Id` = {1}", TABLE_NAME, id));
            }
        }
    }

    /// <summary>
    /// Accessors for the old taskopt table, keyed by task id; DAOTask.Init drops this table on each
    /// call.
    /// </summary>
    [Obsolete("No longer supportted. All task options are handled by DAOTask.")]
    public class DAOTaskOptions
    {
        public const string TABLE_NAME = "taskopt";

        /// <summary>
        /// Returns opt from the first row for the task, since the loop returns on its first pass,
        /// or an empty string when there is none.
        /// </summary>
        public static string Get(int taskid)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `opt` FROM {0} WHERE `taskid` = {1}", TABLE_NAME, taskid)))
                {
                    while (r != null && r.HasRows && r.Read())
                    {
                        return r.GetStringOrDefault("opt");
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// INSERT IGNORE makes MySQL skip, without an error, an insert that would break a key of
        /// the table; Update changes an existing row.
        /// </summary>
        public static void Insert(int taskid, string opt)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
                    string.Format("INSERT IGNORE INTO {0} (`taskid`, `opt`) VALUES({1}, @opt)", TABLE_NAME, taskid),
                    new MySqlParameter("@opt", opt));
            }
        }

        /// <summary>
        /// Changes opt on every row with this task id; an unknown id changes nothing.
        /// </summary>
        public static void Update(int taskid, string opt)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
                    string.Format("UPDATE {0} SET `opt` = @opt WHERE `taskid` = {1}", TABLE_NAME, taskid),
                    new MySqlParameter("@opt", opt));
            }
        }

        /// <summary>
        /// Removes all rows for the task id.
        /// </summary>
        public static void Delete(int taskid)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
                    string.Format("DELETE FROM {0} WHERE `taskid` = {1}", TABLE_NAME, taskid));
            }
        }
    }
}
