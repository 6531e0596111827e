using System;
using System.Data;
using System.Threading.Tasks;
using MySqlConnector;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// One-call command helpers over MySqlConnector. The overloads taking a connection string open
    /// and close their own connection; a reader returned from one closes its connection when it is
    /// disposed.
    /// </summary>
    public static class MySqlConnectorHelper
    {
        public static int ExecuteNonQuery(string connectionString, string commandText, params MySqlParameter[] parameters)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteNonQuery(connection, commandText, parameters);
            }
        }

        /// <summary>
        /// The id that the last statement on this thread to generate one (an AUTO_INCREMENT insert)
        /// generated, through ExecuteNonQuery or DBConnection.ExecuteInsert; 0 before any.
        /// </summary>
        [ThreadStatic]
        public static long LastInsertedId;

        public static int ExecuteNonQuery(MySqlConnection connection, string commandText, params MySqlParameter[] parameters)
        {
            using (var command = CreateCommand(connection, commandText, parameters))
            {
                int rows = command.ExecuteNonQuery();
                if (command.LastInsertedId > 0)
                    LastInsertedId = command.LastInsertedId;
                return rows;
            }
        }

        public static async Task<int> ExecuteNonQueryAsync(string connectionString, string commandText, params MySqlParameter[] parameters)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                await connection.OpenAsync().ConfigureAwait(false);
                using (var command = CreateCommand(connection, commandText, parameters))
                    return await command.ExecuteNonQueryAsync().ConfigureAwait(false);
            }
        }

        public static object ExecuteScalar(string connectionString, string commandText, params MySqlParameter[] parameters)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteScalar(connection, commandText, parameters);
            }
        }

        public static object ExecuteScalar(MySqlConnection connection, string commandText, params MySqlParameter[] parameters)
        {
            using (var command = CreateCommand(connection, commandText, parameters))
                return command.ExecuteScalar();
        }

        public static MySqlDataReader ExecuteReader(string connectionString, string commandText, params MySqlParameter[] parameters)
        {
            var connection = new MySqlConnection(connectionString);
            try
            {
                connection.Open();
                using (var command = CreateCommand(connection, commandText, parameters))
                    return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public static MySqlDataReader ExecuteReader(MySqlConnection connection, string commandText, params MySqlParameter[] parameters)
        {
            using (var command = CreateCommand(connection, commandText, parameters))
                return command.ExecuteReader();
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string commandText, MySqlParameter[] parameters)
        {
            var command = new MySqlCommand(commandText, connection);
            if (parameters != null)
                foreach (var parameter in parameters)
                    if (parameter != null)
                        command.Parameters.Add(parameter);
            return command;
        }
    }
}
