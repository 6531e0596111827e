/*
 * Stores Windows client update definitions in MySQL and maps each row to a WinUpdate, along with
 * its file operations from a second table. Init must run first: it drops the older tables, creates
 * or upgrades win_client_update column by column, and records whether win_update_file_op exists.
 * Every read and write then consults that flag to decide whether to touch file operations. Reads
 * and writes check the shared DBConnection singleton's Connected flag and quietly return null,
 * false, an empty list or -1 when it is down.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
	public class DAOWinClientUpdate
	{
		private const string OLD_TABLE_NAME = "xtc_patch";

		public const string TABLE_NAME = "win_client_update";

		private const string FILE_OP_TABLE_NAME = "win_update_file_op";

		/// <summary>
		/// Set only by Init and never creates the file-op table itself. Until Init runs it keeps
		/// the default false, so every method skips file operations.
		/// </summary>
		private static bool _fileOpTableExists;

		/// <summary>
		/// Returns true only when every schema step completes. Any exception is logged and turned
		/// into false, and steps that ran before the failure stay applied.
		/// </summary>
		public static bool Init()
		{
			try
			{
				DBConnection.Instance.DropTable("xtc_patch", "BrimelioMgr");
				// The CREATE runs only when the table is missing; the column checks below then
				// bring both new and older tables to the same layout.
				if (!DBConnection.Instance.TableExists("win_client_update", "BrimelioMgr"))
				{
					DBConnection.Instance.ExecSQL("\r\nCREATE TABLE IF NOT EXISTS `win_client_update` (\r\n\t`id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,\r\n\t`copyToTemp` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`waitForExit` TINYINT(1) NOT NULL DEFAULT 1,\r\n\t`rebootAfter` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`execLevel` TINYINT NOT NULL DEFAULT 0,\r\n\t`flushReboot` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`disableEWF` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`commitEWF` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`enableEWFAfter` TINYINT(1) NOT NULL DEFAULT 0,\r\n\t`name` TEXT NOT NULL,\r\n\t`updateFile` TEXT NOT NULL,\r\n\t`cmdLine` TEXT NOT NULL,\r\n\t`domain` TEXT NOT NULL,\r\n\t`username` TEXT NOT NULL,\r\n\t`password` TEXT NOT NULL\r\n) ENGINE = InnoDB DEFAULT CHARSET = latin1;\r\n");
				}
				DBConnection.Instance.DropTable("xtc_file_copy", "BrimelioMgr");
				// Read once here and cached for the process, so a file-op table created later is
				// only seen after Init runs again.
				_fileOpTableExists = DBConnection.Instance.TableExists("win_update_file_op", "BrimelioMgr");
				DBConnection.Instance.VerifyTableEngine("win_client_update", "InnoDB", "BrimelioMgr");
				// Each call names the column that the checked one should follow, which chains the
				// flag columns in the order copyToTemp, waitForExit, rebootAfter and onward to
				// enableEWFAfter.
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "copyToTemp", "TINYINT(1)", notNull: true, "0", "id");
				// A missing waitForExit column is inserted with default 1, matching the CREATE
				// statement, so existing rows get 1 rather than 0.
				if (!DBConnection.Instance.ColumnExists("win_client_update", "waitForExit", "BrimelioMgr"))
				{
					DBConnection.Instance.InsertColumn("win_client_update", "waitForExit", "TINYINT(1)", notNull: true, "1", "copyToTemp");
				}
				else
				{
					DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "waitForExit", "TINYINT(1)", notNull: true, "1", "copyToTemp");
				}
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "rebootAfter", "TINYINT(1)", notNull: true, "0", "waitForExit");
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "execLevel", "TINYINT", notNull: true, "0", "rebootAfter");
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "flushReboot", "TINYINT(1)", notNull: true, "0", "execLevel");
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "disableEWF", "TINYINT(1)", notNull: true, "0", "flushReboot");
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "commitEWF", "TINYINT(1)", notNull: true, "0", "disableEWF");
				DBConnection.Instance.VerifyColumnAndDefaultValue("win_client_update", "enableEWFAfter", "TINYINT(1)", notNull: true, "0", "commitEWF");
				DBConnection.Instance.ResetAutoIncrement("win_client_update", "BrimelioMgr");
				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex, true);
			}
			return false;
		}

		public static bool Exists(string name)
		{
			if (DBConnection.Instance.Connected)
			{
				// SELECT EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true; a
				// disconnected database also reports false.
				return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM win_client_update WHERE `name` = @name LIMIT 1)", new MySqlParameter("@name", name)));
			}
			return false;
		}

		/// <summary>
		/// Expects the reader to already sit on a row and reads the current row only; a null reader
		/// gives null. Every flag is read with false as the second argument and each text column
		/// with an empty string.
		/// </summary>
		private static WinUpdate ReadObject(MySqlDataReader reader)
		{
			if (reader != null)
			{
				WinUpdate winUpdate = new WinUpdate(reader.GetInt32("id"))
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
					Password = reader.GetStringOrDefault("password", "")
				};
				// Issues a second query for the child rows while the caller's reader is still
				// open, keyed by the Id just read from the row.
				if (_fileOpTableExists)
				{
					// The Id comes from an int column, so interpolating it places only digits into
					// the SQL text.
					using (MySqlDataReader mySqlDataReader = DBConnection.Instance.ExecuteReader($"SELECT `id`, op, sourcePath, targetPath FROM {"win_update_file_op"} WHERE updateId = {winUpdate.Id}"))
					{
						while (mySqlDataReader.Read())
						{
							WinUpdateFileOperation item = new WinUpdateFileOperation(mySqlDataReader.GetInt32("id"))
							{
								UpdateId = winUpdate.Id,
								Operation = (FileOperation)mySqlDataReader.GetInt32("op"),
								SourcePath = mySqlDataReader.GetString("sourcePath"),
								TargetPath = mySqlDataReader.GetString("targetPath")
							};
							winUpdate.FileOperations.Add(item);
						}
					}
				}
				return winUpdate;
			}
			return null;
		}

		public static WinUpdate Get(int id)
		{
			if (DBConnection.Instance.Connected)
			{
				// Returns the first row read, or null when the id matches nothing or the database
				// is disconnected.
				using (MySqlDataReader mySqlDataReader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {"win_client_update"} WHERE `id` = {id}"))
				{
					if (mySqlDataReader != null && mySqlDataReader.HasRows && mySqlDataReader.Read())
					{
						return ReadObject(mySqlDataReader);
					}
				}
			}
			return null;
		}

		public static WinUpdate Get(string name)
		{
			if (DBConnection.Instance.Connected)
			{
				// The created table puts no unique key on name, so when names repeat, the row the
				// reader returns first is the one used.
				using (MySqlDataReader mySqlDataReader = DBConnection.Instance.ExecuteReader("SELECT * FROM win_client_update WHERE `name` = @name", new MySqlParameter("@name", name)))
				{
					if (mySqlDataReader != null && mySqlDataReader.HasRows && mySqlDataReader.Read())
					{
						return ReadObject(mySqlDataReader);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Always returns a list, which is empty when disconnected or when no rows exist. Rows come
		/// back sorted by name, and a row that ReadObject cannot map is skipped.
		/// </summary>
		public static List<WinUpdate> GetList()
		{
			List<WinUpdate> list = new List<WinUpdate>();
			if (DBConnection.Instance.Connected)
			{
				using (MySqlDataReader mySqlDataReader = DBConnection.Instance.ExecuteReader("SELECT * FROM win_client_update ORDER BY `name`"))
				{
					while (mySqlDataReader != null && mySqlDataReader.HasRows && mySqlDataReader.Read())
					{
						WinUpdate winUpdate = ReadObject(mySqlDataReader);
						if (winUpdate != null)
						{
							list.Add(winUpdate);
						}
					}
				}
			}
			return list;
		}

		public static int Insert(WinUpdate update)
		{
			// Stays -1 when disconnected, which the caller receives as the result.
			int updateId = -1;
			if (DBConnection.Instance.Connected)
			{
				// Whatever ExecuteInsert returns is used as the parent key for the child rows
				// below. With INSERT IGNORE a row hitting an ignorable error is skipped rather
				// than throwing.
				updateId = DBConnection.Instance.ExecuteInsert("\r\nINSERT IGNORE INTO win_client_update (\r\n    `copyToTemp`, `waitForExit`, `rebootAfter`, `execLevel`, `flushReboot`, `disableEWF`, `commitEWF`, `enableEWFAfter`,\r\n    `name`, `updateFile`, `cmdLine`, `domain`, `username`, `password`)\r\nVALUES (\r\n    @copyToTemp, @waitForExit, @rebootAfter, @execLevel, @flushReboot, @disableEWF, @commitEWF, @enableEWFAfter,\r\n    @name, @updateFile, @cmdLine, @domain, @username, @password)", new MySqlParameter("@copyToTemp", update.CopyToTemp), new MySqlParameter("@waitForExit", update.WaitForExit), new MySqlParameter("@rebootAfter", update.RebootAfter), new MySqlParameter("@execLevel", update.ExecutionLevel), new MySqlParameter("@flushReboot", update.FlushReboot), new MySqlParameter("@disableEWF", update.DisableEWF), new MySqlParameter("@commitEWF", update.CommitEWF), new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter), new MySqlParameter("@name", update.Name), new MySqlParameter("@updateFile", update.UpdateFile), new MySqlParameter("@cmdLine", update.CommandLine), new MySqlParameter("@domain", update.DomainName), new MySqlParameter("@username", update.Username), new MySqlParameter("@password", update.Password));
				if (_fileOpTableExists)
				{
					// The operations' own Id values are not written; each child row takes the
					// parent key from updateId plus the operation, source and target.
					foreach (WinUpdateFileOperation fileOperation in update.FileOperations)
					{
						DBConnection.Instance.ExecuteInsert("\r\nINSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)\r\nVALUES (@updateId, @op, @sourcePath, @targetPath)", new MySqlParameter("@updateId", updateId), new MySqlParameter("@op", fileOperation.Operation), new MySqlParameter("@sourcePath", fileOperation.SourcePath), new MySqlParameter("@targetPath", fileOperation.TargetPath));
					}
				}
			}
			return updateId;
		}

		/// <summary>
		/// Finds the row by Id and overwrites every column, including name, so a rename goes
		/// through this method.
		/// </summary>
		public static void Update(WinUpdate update)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand("\r\nUPDATE win_client_update SET `copyToTemp` = @copyToTemp, `waitForExit` = @waitForExit, `rebootAfter` = @rebootAfter,\r\n    `execLevel` = @execLevel, `flushReboot` = @flushReboot, `disableEWF` = @disableEWF, `commitEWF` = @commitEWF, `enableEWFAfter` = @enableEWFAfter,\r\n    `name` = @name, `updateFile` = @updateFile, `cmdLine` = @cmdLine, `domain` = @domain, `username` = @username, `password` = @password\r\nWHERE `id` = @id", new MySqlParameter("@id", update.Id), new MySqlParameter("@copyToTemp", update.CopyToTemp), new MySqlParameter("@waitForExit", update.WaitForExit), new MySqlParameter("@rebootAfter", update.RebootAfter), new MySqlParameter("@execLevel", update.ExecutionLevel), new MySqlParameter("@flushReboot", update.FlushReboot), new MySqlParameter("@disableEWF", update.DisableEWF), new MySqlParameter("@commitEWF", update.CommitEWF), new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter), new MySqlParameter("@name", update.Name), new MySqlParameter("@updateFile", update.UpdateFile), new MySqlParameter("@cmdLine", update.CommandLine), new MySqlParameter("@domain", update.DomainName), new MySqlParameter("@username", update.Username), new MySqlParameter("@password", update.Password));
				if (_fileOpTableExists)
				{
					// The delete runs before the inserts so the stored set ends up equal to
					// update.FileOperations. Inserting first would leave the old rows next to the
					// new ones, and an empty list clears all operations.
					DBConnection.Instance.ExecuteCommand($"DELETE FROM {"win_update_file_op"} WHERE updateId = {update.Id}");
					foreach (WinUpdateFileOperation fileOperation in update.FileOperations)
					{
						DBConnection.Instance.ExecuteInsert("\r\nINSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)\r\nVALUES (@updateId, @op, @sourcePath, @targetPath)", new MySqlParameter("@updateId", update.Id), new MySqlParameter("@op", fileOperation.Operation), new MySqlParameter("@sourcePath", fileOperation.SourcePath), new MySqlParameter("@targetPath", fileOperation.TargetPath));
					}
				}
			}
		}

		/// <summary>
		/// Matches rows by name and writes the same name back, so this method cannot rename. When
		/// several rows share the name, all of them receive the new values.
		/// </summary>
		public static void UpdateByName(WinUpdate update)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand("\r\nUPDATE win_client_update SET `copyToTemp` = @copyToTemp, `waitForExit` = @waitForExit, `rebootAfter` = @rebootAfter,\r\n    `execLevel` = @execLevel, `flushReboot` = @flushReboot, `disableEWF` = @disableEWF, `commitEWF` = @commitEWF, `enableEWFAfter` = @enableEWFAfter,\r\n    `name` = @name, `updateFile` = @updateFile, `cmdLine` = @cmdLine, `domain` = @domain, `username` = @username, `password` = @password\r\nWHERE `name` = @name", new MySqlParameter("@copyToTemp", update.CopyToTemp), new MySqlParameter("@waitForExit", update.WaitForExit), new MySqlParameter("@rebootAfter", update.RebootAfter), new MySqlParameter("@execLevel", update.ExecutionLevel), new MySqlParameter("@flushReboot", update.FlushReboot), new MySqlParameter("@disableEWF", update.DisableEWF), new MySqlParameter("@commitEWF", update.CommitEWF), new MySqlParameter("@enableEWFAfter", update.EnableEWFAfter), new MySqlParameter("@name", update.Name), new MySqlParameter("@updateFile", update.UpdateFile), new MySqlParameter("@cmdLine", update.CommandLine), new MySqlParameter("@domain", update.DomainName), new MySqlParameter("@username", update.Username), new MySqlParameter("@password", update.Password));
				if (_fileOpTableExists)
				{
					// The caller's object may carry no valid Id, so the key is looked up by name.
					// The first row read wins, and when none matches, update.Id keeps the value
					// passed in.
					using (MySqlDataReader mySqlDataReader = DBConnection.Instance.ExecuteReader("SELECT `id` FROM win_client_update WHERE `name` = @name", new MySqlParameter("@name", update.Name)))
					{
						if (mySqlDataReader != null && mySqlDataReader.Read())
						{
							update.Id = mySqlDataReader.GetInt32("id");
						}
					}
					// Replaces the file operations under whichever Id was settled above, deleting
					// the old set before inserting the new one.
					DBConnection.Instance.ExecuteCommand($"DELETE FROM {"win_update_file_op"} WHERE `updateId` = {update.Id}");
					foreach (WinUpdateFileOperation fileOperation in update.FileOperations)
					{
						DBConnection.Instance.ExecuteInsert("\r\nINSERT IGNORE INTO win_update_file_op (`updateId`, `op`, `sourcePath`, `targetPath`)\r\nVALUES (@updateId, @op, @sourcePath, @targetPath)", new MySqlParameter("@updateId", update.Id), new MySqlParameter("@op", fileOperation.Operation), new MySqlParameter("@sourcePath", fileOperation.SourcePath), new MySqlParameter("@targetPath", fileOperation.TargetPath));
					}
				}
			}
		}

		/// <summary>
		/// Goes through Get(name), so a disconnected database or an unknown name leaves everything
		/// unchanged. Only the first matching row and its file operations are removed.
		/// </summary>
		public static void Delete(string name)
		{
			WinUpdate winUpdate = null;
			if (null != (winUpdate = Get(name)))
			{
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {"win_client_update"} WHERE `id` = {winUpdate.Id}");
				if (_fileOpTableExists)
				{
					// Child rows are removed after the parent, using the Id captured by the
					// earlier lookup.
					DBConnection.Instance.ExecuteCommand($"DELETE FROM {"win_update_file_op"} WHERE updateId = {winUpdate.Id}");
				}
			}
		}
	}
}
