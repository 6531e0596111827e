/*
 * Maps client update records between WinUpdate objects and a MySQL table through the shared
 * DBConnection singleton, with each record's file operations kept in a second table linked by
 * updateId. Init must run first: it reshapes the schema and records whether the file-operation
 * table exists, and that flag decides whether ReadObject, Insert, Update, UpdateByName and Delete
 * also touch file operations. Reads go through ReadObject, which builds one WinUpdate from the
 * current row and then loads its file operations. Writes pass values as parameters and, on update,
 * replace the row's whole set of file operations.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using System;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// All members are static, so the schema flag below is shared by every caller and is set only
    /// by Init.
    /// </summary>
    public class DAOWinClientUpdate
    {
        /// <summary>
        /// Dropped on every Init call; nothing else here reads or writes it.
        /// </summary>
        const string OLD_TABLE_NAME = "xtc_patch";
        public const string TABLE_NAME = "win_client_update";
        /// <summary>
        /// Init only checks for this table and never creates it, so file operations are stored only
        /// where it already exists.
        /// </summary>
        const string FILE_OP_TABLE_NAME = "win_update_file_op";
        /// <summary>
        /// Set once in Init and false until then; if Init is skipped or throws before setting it,
        /// file operations are neither loaded nor saved.
        /// </summary>
        static bool _fileOpTableExists;

        /// <summary>
        /// Returns true only when every step runs without an exception; any exception is logged
        /// through ServerLog and the method returns false, leaving the steps that already ran in
        /// place.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // The drop runs on every call, before the create and verify steps, not only the
                // first time.
                DBConnection.Instance.DropTable(OLD_TABLE_NAME, "BrimelioMgr");

                // Create table if it doesn't exist
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    // The created table has no enableEWFAfter column; within Init the only step
                    // that names it is the verify call after commitEWF, and the reads and writes
                    // below use that column.
                    string sql = @"
CREATE TABLE IF NOT EXISTS `win_client_update` (
    `id` INT AUTO_INCREMENT PRIMARY KEY,
    `copyToTemp` TINYINT(1) NOT NULL DEFAULT 0,
    `waitForExit` TINYINT(1) NOT NULL DEFAULT 1,
    `rebootAfter` TINYINT(1) NOT NULL DEFAULT 0,
    `execLevel` TINYINT NOT NULL DEFAULT 0,
    `flushReboot` TINYINT(1) NOT NULL DEFAULT 0,
    `disableEWF` TINYINT(1) NOT NULL DEFAULT 0,
    `commitEWF` TINYINT(1) NOT NULL DEFAULT 0,
    `name` TEXT NOT NULL,
    `updateFile` TEXT NOT NULL,
    `cmdLine` TEXT NOT NULL,
    `domain` TEXT NOT NULL,
    `username` TEXT NOT NULL,
    `password` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
                    // Runs only when TableExists reports the table missing, so an existing table
                    // keeps its rows and is brought in line by the verify calls that follow.
                    DBConnection.Instance.ExecSQL(sql);
                }

                // Dropped alongside the old table; unlike FILE_OP_TABLE_NAME it has no constant
                // and is not read anywhere here.
                DBConnection.Instance.DropTable("xtc_file_copy", "BrimelioMgr");
                // Read after the drops, so the flag reflects the schema at this moment; a file-op
                // table created later is not seen until Init runs again.
                _fileOpTableExists = DBConnection.Instance.TableExists(FILE_OP_TABLE_NAME, "BrimelioMgr");

                // Verify table structure
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "copyToTemp", "TINYINT(1)", true, "0", "id");

                // Only waitForExit gets an explicit existence check with InsertColumn; the other
                // columns go straight to VerifyColumnAndDefaultValue.
                if(!DBConnection.Instance.ColumnExists(TABLE_NAME, "waitForExit", "BrimelioMgr"))
                {
                    // The default "1" matches the CREATE statement's default for this column.
                    DBConnection.Instance.InsertColumn(TABLE_NAME, "waitForExit", "TINYINT(1)", true, "1", "copyToTemp");
                }
                else
                {
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "waitForExit", "TINYINT(1)", true, "1", "copyToTemp");
                }

                // Each call passes the column before it as its last argument, chaining copyToTemp,
                // waitForExit, rebootAfter, execLevel, flushReboot, disableEWF, commitEWF,
                // enableEWFAfter in the CREATE statement's order; keep that chain intact when
                // adding a column.
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "rebootAfter", "TINYINT(1)", true, "0", "waitForExit");
                // execLevel is a plain TINYINT rather than TINYINT(1) because ReadObject casts it
                // to the ExecutionLevel enum instead of reading it as a boolean.
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "execLevel", "TINYINT", true, "0", "rebootAfter");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "flushReboot", "TINYINT(1)", true, "0", "execLevel");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "disableEWF", "TINYINT(1)", true, "0", "flushReboot");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "commitEWF", "TINYINT(1)", true, "0", "disableEWF");
                DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "enableEWFAfter", "TINYINT(1)", true, "0", "commitEWF");

                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");
                return true;
            }
            catch(Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Returns false both when no row has this name and when the connection is down, so callers
        /// cannot tell the two apart.
        /// </summary>
        public static bool Exists(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                // EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true.
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `name` = @name LIMIT 1)",
                    new MySqlParameter("@name", name)));
            }
            return false;
        }

        /// <summary>
        /// The reader must already sit on a row of TABLE_NAME; a null reader gives null. The
        /// OrDefault helpers get false, 0 or an empty string as fallbacks, while id is read with
        /// plain GetInt32.
        /// </summary>
        static WinUpdate ReadObject(MySqlDataReader reader)
        {
            if (reader != null)
            {
                // The stored execLevel number is cast to ExecutionLevel without a range check, so
                // a value such as 5 becomes an enum value whether or not one is defined for it.
                WinUpdate update = new WinUpdate(reader.GetInt32("id"))
                {
                    CopyToTemp = reader.GetBooleanOrDefault("copyToTemp", false),
                    WaitForExit = reader.GetBooleanOrDefault("waitForExit", false),
                    RebootAfter = reader.GetBooleanOrDefault("rebootAfter", false),
                    ExecutionLevel = (ExecutionLevel)reader.GetIntOrDefault("execLevel", 0),
                    FlushReboot = reader.GetBooleanOrDefault("flushReboot", false),
                    DisableEWF = reader.GetBooleanOrDefault("disableEWF", false),
                    CommitEWF = reader.GetBooleanOrDefault("commitEWF", false),
                    EnableEWFAfter = reader.GetBooleanOrDefault("enableEWFAfter", false),
                    Name = reader.GetStringOrDefault("name", ""),
                    UpdateFile = reader.GetStringOrDefault("updateFile", ""),
                    CommandLine = reader.GetStringOrDefault("cmdLine", ""),
                    DomainName = reader.GetStringOrDefault("domain", ""),
                    Username = reader.GetStringOrDefault("username", ""),
                    Password = reader.GetStringOrDefault("password", ""),
                };

                // File operations are loaded only when Init found their table; otherwise
                // FileOperations keeps whatever the WinUpdate constructor put there.
                if(_fileOpTableExists)
                {
                    // update.Id is an int placed straight into the SQL text, so for id 7 the query
                    // ends with WHERE updateId = 7. This second reader opens while the caller's
                    // reader is still on its row.
                    using (MySqlDataReader opReader = DBConnection.Instance.ExecuteReader($"SELECT `id`, op, sourcePath, targetPath FROM {FILE_OP_TABLE_NAME} WHERE updateId = {update.Id}"))
                    {
                        while (opReader.Read())
                        {
                            // The query has no ORDER BY, so operations arrive in whatever order
                            // the database returns them; UpdateId comes from the parent, not from
                            // the row.
                            WinUpdateFileOperation op = new WinUpdateFileOperation(opReader.GetInt32("id"))
                            {
                                UpdateId = update.Id,
                                Operation = (FileOperation)opReader.GetInt32("op"),
                                SourcePath = opReader.GetString("sourcePath"),
                                TargetPath = opReader.GetString("targetPath")
                            };

                            update.FileOperations.Add(op);
                        }
                    }
                }

                return update;
            }
            return null;
        }

        /// <summary>
        /// Returns the first row with this id, or null when disconnected or no row matches.
        /// </summary>
        public static WinUpdate Get(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} WHERE `id` = {id}"))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With no ORDER BY, if several rows share the name, the database decides which one comes
        /// back; Delete relies on this method to find its row.
        /// </summary>
        public static WinUpdate Get(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} WHERE `name` = @name",
                    new MySqlParameter("@name", name)))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Never returns null: the list is empty when disconnected or the table has no rows.
        /// </summary>
        public static List<WinUpdate> GetList()
        {
            List<WinUpdate> updateList = new List<WinUpdate>();

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} ORDER BY `name`"))
                {
                    // HasRows is false for an empty result, which ends the loop at once; otherwise
                    // Read advances until the rows run out.
                    while (reader.HasRows && reader.Read())
                    {
                        WinUpdate join = ReadObject(reader);
                        if (join != null)
                        {
                            updateList.Add(join);
                        }
                    }
                }
            }
            return updateList;
        }

        /// <summary>
        /// Returns -1 when disconnected, otherwise whatever ExecuteInsert returns for the new row;
        /// the Id already on update is not written, so the table assigns one.
        /// </summary>
        public static int Insert(WinUpdate update)
        {
            int id = -1;

            if (DBConnection.Instance.Connected)
            {
                // INSERT IGNORE makes MySQL skip a row it cannot insert, for example on a
                // duplicate key, instead of raising an error.
                id = DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO win_client_update (
    `copyToTemp`, `waitForExit`, `rebootAfter`, `execLevel`, `flushReboot`, `disableEWF`, `commitEWF`, `enableEWFAfter`,
    `name`, `updateFile`, `cmdLine`, `domain`, `username`, `password`)
VALUES (
    @copyToTemp, @waitForExit, @rebootAfter, @execLevel, @flushReboot, @disableEWF, @commitEWF, @enableEWFAfter,
    @name, @updateFile, @cmdLine, @domain, @username, @password)",
                    new MySqlParameter("@copyToTemp", update.CopyToTemp),
                    new MySqlParameter("@waitForExit", update.WaitForExit),
                    new MySqlParameter("@rebootAfter", update.RebootAfter),
                    new MySqlParameter("@execLevel", update.ExecutionLevel),
                    new MySqlParameter("@flushReboot", update.FlushReboot),
                    new MySqlParameter("@disableEWF", update.DisableEWF),
                    new MySqlParameter("@commitEWF", update.CommitEWF),
                    new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter),
                    new MySqlParameter("@name", update.Name),
                    new MySqlParameter("@updateFile", update.UpdateFile),
                    new MySqlParameter("@cmdLine", update.CommandLine),
                    new MySqlParameter("@domain", update.DomainName),
                    new MySqlParameter("@username", update.Username),
                    new MySqlParameter("@password", update.Password));

                // Each operation is linked through the id just returned, not through
                // fileOp.UpdateId or update.Id; the operations' own ids are not written, so the
                // table assigns new ones.
                if (_fileOpTableExists)
                {
                    foreach(WinUpdateFileOperation fileOp in update.FileOperations)
                    {
                        DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)
VALUES (@updateId, @op, @sourcePath, @targetPath)",
                            new MySqlParameter("@updateId", id),
                            new MySqlParameter("@op", fileOp.Operation),
                            new MySqlParameter("@sourcePath", fileOp.SourcePath),
                            new MySqlParameter("@targetPath", fileOp.TargetPath));
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Matches the row by update.Id and overwrites every column, so properties left at their
        /// defaults replace the stored values too.
        /// </summary>
        public static void Update(WinUpdate update)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(@"
UPDATE win_client_update SET `copyToTemp` = @copyToTemp, `waitForExit` = @waitForExit, `rebootAfter` = @rebootAfter,
    `execLevel` = @execLevel, `flushReboot` = @flushReboot, `disableEWF` = @disableEWF, `commitEWF` = @commitEWF, `enableEWFAfter` = @enableEWFAfter,
    `name` = @name, `updateFile` = @updateFile, `cmdLine` = @cmdLine, `domain` = @domain, `username` = @username, `password` = @password
WHERE `id` = @id",
                    new MySqlParameter("@id", update.Id),
                    new MySqlParameter("@copyToTemp", update.CopyToTemp),
                    new MySqlParameter("@waitForExit", update.WaitForExit),
                    new MySqlParameter("@rebootAfter", update.RebootAfter),
                    new MySqlParameter("@execLevel", update.ExecutionLevel),
                    new MySqlParameter("@flushReboot", update.FlushReboot),
                    new MySqlParameter("@disableEWF", update.DisableEWF),
                    new MySqlParameter("@commitEWF", update.CommitEWF),
                    new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter),
                    new MySqlParameter("@name", update.Name),
                    new MySqlParameter("@updateFile", update.UpdateFile),
                    new MySqlParameter("@cmdLine", update.CommandLine),
                    new MySqlParameter("@domain", update.DomainName),
                    new MySqlParameter("@username", update.Username),
                    new MySqlParameter("@password", update.Password));

                // File operations are replaced, not merged: every row for this id is deleted and
                // FileOperations is written back, so an empty list clears them all. For id 7 with
                // two operations, the old rows for 7 go and two new rows with updateId 7 are
                // added.
                if (_fileOpTableExists)
                {
                    DBConnection.Instance.ExecuteCommand($"DELETE FROM {FILE_OP_TABLE_NAME} WHERE updateId = {update.Id}");

                    foreach (WinUpdateFileOperation fileOp in update.FileOperations)
                    {
                        DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)
VALUES (@updateId, @op, @sourcePath, @targetPath)",
                            new MySqlParameter("@updateId", update.Id),
                            new MySqlParameter("@op", fileOp.Operation),
                            new MySqlParameter("@sourcePath", fileOp.SourcePath),
                            new MySqlParameter("@targetPath", fileOp.TargetPath));
                    }
                }
            }
        }

        /// <summary>
        /// Matches by name, and SET uses the same name parameter, so this method cannot rename a
        /// record; Update can.
        /// </summary>
        public static void UpdateByName(WinUpdate update)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(@"
UPDATE win_client_update SET `copyToTemp` = @copyToTemp, `waitForExit` = @waitForExit, `rebootAfter` = @rebootAfter,
    `execLevel` = @execLevel, `flushReboot` = @flushReboot, `disableEWF` = @disableEWF, `commitEWF` = @commitEWF, `enableEWFAfter` = @enableEWFAfter,
    `name` = @name, `updateFile` = @updateFile, `cmdLine` = @cmdLine, `domain` = @domain, `username` = @username, `password` = @password
WHERE `name` = @name",
                    new MySqlParameter("@copyToTemp", update.CopyToTemp),
                    new MySqlParameter("@waitForExit", update.WaitForExit),
                    new MySqlParameter("@rebootAfter", update.RebootAfter),
                    new MySqlParameter("@execLevel", update.ExecutionLevel),
                    new MySqlParameter("@flushReboot", update.FlushReboot),
                    new MySqlParameter("@disableEWF", update.DisableEWF),
                    new MySqlParameter("@commitEWF", update.CommitEWF),
                    new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter),
                    new MySqlParameter("@name", update.Name),
                    new MySqlParameter("@updateFile", update.UpdateFile),
                    new MySqlParameter("@cmdLine", update.CommandLine),
                    new MySqlParameter("@domain", update.DomainName),
                    new MySqlParameter("@username", update.Username),
                    new MySqlParameter("@password", update.Password));

                if (_fileOpTableExists)
                {
                    // The id lookup runs only when the file-op table exists, and it writes the
                    // found id into the caller's object, so update.Id changes as a side effect.
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `id` FROM {TABLE_NAME} WHERE `name` = @name",
                        new MySqlParameter("@name", update.Name)))
                    {
                        if (reader.Read())
                        {
                            update.Id = reader.GetInt32("id");
                        }
                    }

                    // The same delete-then-insert replacement as in Update, keyed by the id just
                    // looked up.
                    DBConnection.Instance.ExecuteCommand($"DELETE FROM {FILE_OP_TABLE_NAME} WHERE `updateId` = {update.Id}");

                    foreach (WinUpdateFileOperation fileOp in update.FileOperations)
                    {
                        DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)
VALUES (@updateId, @op, @sourcePath, @targetPath)",
                            new MySqlParameter("@updateId", update.Id),
                            new MySqlParameter("@op", fileOp.Operation),
                            new MySqlParameter("@sourcePath", fileOp.SourcePath),
                            new MySqlParameter("@targetPath", fileOp.TargetPath));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when disconnected or when no row has this name, since Get then returns
        /// null; Get also loads file operations that go unused here.
        /// </summary>
        public static void Delete(string name)
        {
            WinUpdate update = null;
            if (null != (update = Get(name)))
            {
                // The main row goes first and its file operations after; both use the id Get
                // found, so only one row is removed even if several share the name.
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {update.Id}");

                if(_fileOpTableExists)
                {
                    DBConnection.Instance.ExecuteCommand($"DELETE FROM {FILE_OP_TABLE_NAME} WHERE updateId = {update.Id}");
                }
            }
        }
    }
}
