/*
 * Reads and writes option text per task id in the taskopt table, one statement per method, and
 * does nothing or returns an empty string when there is no connection. DAOTask.Init drops a table
 * of this same name, and DAOTask keeps options in its own Options column.
 */
using MySql.Data.MySqlClient;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// No longer used. Task Options are combined with Tasks now.
    /// </summary>
    [System.Obsolete("No longer supportted. All task options are handled by DAOTask.")]
    public class DAOTaskOptions
    {
        #region INIT

        public const string TABLE_NAME = "taskopt";
        #endregion
        #region QUERIES

        /// <summary>
        /// Returns string.Empty both when there is no connection and when the task id has no row.
        /// </summary>
        public static string Get(int taskid)
        {
            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `opt` FROM {TABLE_NAME} WHERE `taskid` = {taskid}"))
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault("opt");
            return string.Empty;
        }

        #endregion
        #region MODIFY

        public static void Insert(int taskid, string opt)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(
                    $"INSERT IGNORE INTO {TABLE_NAME} (`taskid`, `opt`) VALUES({taskid}, @opt)",
                    new MySqlParameter("@opt", opt));
        }

        public static void Update(int taskid, string opt)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(
                    $"UPDATE {TABLE_NAME} SET `opt` = @opt WHERE `taskid` = {taskid}",
                    new MySqlParameter("@opt", opt));
        }

        /// <summary>
        /// Deletes every row whose taskid matches the given id.
        /// </summary>
        public static void Delete(int taskid)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(
                    $"DELETE FROM {TABLE_NAME} WHERE `taskid` = {taskid}");
        }
        #endregion
    }
}
