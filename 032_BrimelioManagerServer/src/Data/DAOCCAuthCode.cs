/*
 * Keeps authorization codes and their descriptions in the cc_authorization table of the
 * BrimelioMgr schema, through the shared DBConnection instance. Init creates the table if it is
 * missing and otherwise checks its engine. The other methods read, test, add, rename and delete
 * rows by code. Each of them first checks Connected and returns an empty list or false when
 * disconnected. The bool returned by the write methods reflects only that check, not whether a row
 * changed.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// Authorization codes with descriptions, keyed by code, in the BrimelioMgr schema.
	/// </summary>
	public class DAOCCAuthCode
	{
		private const string TABLE_NAME = "cc_authorization";

		public static bool Init()
		{
			try
			{
				if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
				{
					DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `cc_authorization` (
    `code` VARCHAR(64) NOT NULL PRIMARY KEY,
    `description` VARCHAR(128) NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
				}
				else
				{
					DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
				}

				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex, true);
			}

			return false;
		}

		/// <summary>
		/// Reads columns by position, so it relies on code and description being the first and
		/// second columns, as Init creates them. Rows come back sorted by code.
		/// </summary>
		public static List<AuthorizationCode> GetList()
		{
			var authCodes = new List<AuthorizationCode>();
			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} ORDER BY `code`"))
				{
					while (reader?.HasRows == true && reader.Read())
					{
						var code = reader.GetString(0); // code
						var desc = reader.GetString(1); // description

						var authCode = new AuthorizationCode(code, desc);

						authCodes.Add(authCode);
					}
				}
			}

			return authCodes;
		}

		/// <summary>
		/// The EXISTS query returns 1 or 0, which Convert.ToBoolean turns into true or false. The
		/// code is passed as given.
		/// </summary>
		public static bool Exists(AuthorizationCode code)
		{
			if (!DBConnection.Instance.Connected) return false;

			var value = DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `code` = @code LIMIT 1)",
				new MySqlParameter("@code", code.Code));
			return Convert.ToBoolean(value);
		}

		/// <summary>
		/// INSERT IGNORE leaves an existing row with the same code untouched, yet the method still
		/// returns true.
		/// </summary>
		public static bool Insert(AuthorizationCode code)
		{
			if (DBConnection.Instance.Connected)
			{
				var parameters = new MySqlParameter[2];
				parameters[0] = new MySqlParameter("@code", code.Code);
				parameters[1] = new MySqlParameter("@description", code.Description);
				DBConnection.Instance.ExecuteInsert($"INSERT IGNORE INTO {TABLE_NAME} (`code`, `description`) VALUES(@code, @description)", parameters);
				return true;
			}

			return false;
		}

		/// <summary>
		/// This can change the primary key itself: the row found by oldCode takes newCode and the
		/// new description. For example, updating "A1" to "B2" still leaves one row, now keyed
		/// "B2".
		/// </summary>
		public static bool Update(AuthorizationCode oldCode, AuthorizationCode newCode)
		{
			if (DBConnection.Instance.Connected)
			{
				var parameters = new MySqlParameter[3];
				parameters[0] = new MySqlParameter("@newCode", newCode.Code);
				parameters[1] = new MySqlParameter("@description", newCode.Description);
				parameters[2] = new MySqlParameter("@oldCode", oldCode.Code);
				DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `code` = @newCode, `description` = @description WHERE `code` = @oldCode", parameters);
				return true;
			}

			return false;
		}

		public static bool Delete(AuthorizationCode code)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `code` = @code",
					new MySqlParameter("@code", code.Code));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes every row with a plain DELETE; the table itself is kept.
		/// </summary>
		public static bool DeleteAll()
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME}");
				return true;
			}

			return false;
		}
	}
}
