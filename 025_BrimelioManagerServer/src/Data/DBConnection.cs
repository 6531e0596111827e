/*
 * Wraps a single shared MySQL connection behind a lazily created singleton, with query helpers and
 * schema-maintenance helpers built on top of it. Instance creates the object, whose constructor
 * loads the connection string from MgrSettings, and it calls Open whenever the connection is down
 * and neither DBAdmin stop flag is set. Open retries, can ask DBAdmin to start the database
 * service, and hooks StateChange so a dropped connection is reopened unless Close started it. The
 * Execute* helpers check DBAdmin.ServiceRunning and Connected, run through MySqlHelper, mostly on
 * fresh connections built from ConnectionString, and retry through WaitForConnection when an error
 * counts as a lost link. The schema helpers run directly on the shared connection and report
 * failure through false, null or -1, usually after logging, while the static ExecCreateScript
 * opens its own connection with no default database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;

using MySql.Data.MySqlClient;
using MySql.Data.Types;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// One instance is kept in g_instance and handed out through Instance, since the constructor is
    /// private. Methods marked Synchronized lock on the instance (Open, Close) or on the type
    /// (ExecCreateScript), while the Execute* helpers and the schema helpers take no lock of their
    /// own.
    /// </summary>
    public class DBConnection : IDisposable
    {
        #region Private Members
        /// <summary>
        /// Number of passes Open makes through its connect loop before giving up; a failed
        /// DBAdmin.Start ends the loop early.
        /// </summary>
        private const int MAX_CONNECT_ATTEMPTS = 3;

        /// <summary>
        /// Schema used as the default databaseName by the table, column, key and routine helpers,
        /// and substituted when callers pass an empty database name to the overloads that check for
        /// one.
        /// </summary>
        public const string DEFAULT_TABLE_SCHEMA = "BrimelioMgr";

        /// <summary>
        /// Parsed connection string shared by every accessor. The getter rebuilds it from
        /// MgrSettings only when it is null or empty, and Open removes its database key after MySQL
        /// error 1049, so later connections built from ConnectionString carry no default schema
        /// until the setter replaces the builder.
        /// </summary>
        private MySqlConnectionStringBuilder csBuilder = null;
        /// <summary>
        /// Shared connection opened by Open and dropped by Close. ExecuteCommand_ST, ExecSQL,
        /// GetLastInsertId and the schema helpers run on it directly; the other Execute* helpers
        /// only require it to be open before they use a connection of their own.
        /// </summary>
        private MySqlConnection connection = null;
        /// <summary>
        /// Set while the shared connection is open and reset when it closes or breaks;
        /// WaitForConnection blocks on it, so retried commands resume only after the StateChange
        /// handler or Open has reconnected.
        /// </summary>
        private ManualResetEventSlim ConnectionEstablished = new ManualResetEventSlim(false);

        /// <summary>
        /// Lazily created singleton returned by Instance.
        /// </summary>
        private static DBConnection g_instance = null;
        #endregion // Private Members

        #region Public Properties
        public string ConnectionString
        {
            get
            {
                // Rebuilds from settings on first use and after the setter has cleared the
                // builder, so assigning an empty string makes the next read fall back to
                // MgrSettings.DBConnectionString.
                if (this.csBuilder == null || this.csBuilder.ConnectionString.IsEmpty())
                {
                    MgrSettings settings = MgrSettings.Instance;
                    this.csBuilder = new MySqlConnectionStringBuilder(settings.DBConnectionString);
                    this.csBuilder.TreatTinyAsBoolean = false;
                    this.csBuilder.AllowUserVariables = true;

                    // TLS versions offered to the server. Trace: with AllowTls11 false the list
                    // stays TLSv1.2,TLSv1.3; with it true, TLSv1.1 is inserted at the front and
                    // then TLSv1.0 ahead of it, giving TLSv1.0,TLSv1.1,TLSv1.2,TLSv1.3.
                    List<string> TlsVersions = new List<string> { "TLSv1.2", "TLSv1.3" };
                    if (settings.AllowTls11)
                        TlsVersions.Insert(0, "TLSv1.1");
                    if (settings.AllowTls11)
                        TlsVersions.Insert(0, "TLSv1.0");

                    // The list is joined with commas into the connector's TlsVersion option, so
                    // the protocol choice is part of the connection string every later connection
                    // uses.
                    this.csBuilder.TlsVersion = TlsVersions.StringJoin(",");
                }
                return this.csBuilder.ConnectionString;
            }
            set
            {
                // Every exception is swallowed. An unparsable value throws before the assignment,
                // so the previous builder stays in place; an empty value on an instance with no
                // builder yet also ends here because Clear is called on a null field, and the
                // getter then builds from settings.
                try
                {
                    if(value.IsEmpty() == false)
                    {
                        this.csBuilder = new MySqlConnectionStringBuilder(value);
                        this.csBuilder.TreatTinyAsBoolean = false;
                        this.csBuilder.AllowUserVariables = true;

                        MgrSettings settings = MgrSettings.Instance;

                        List<string> TlsVersions = new List<string> { "TLSv1.2", "TLSv1.3" };
                        if (settings.AllowTls11)
                            TlsVersions.Insert(0, "TLSv1.1");
                        if (settings.AllowTls11)
                            TlsVersions.Insert(0, "TLSv1.0");

                        this.csBuilder.TlsVersion = TlsVersions.StringJoin(",");
                    }
                    else
                    {
                        // Clearing keeps the builder object but empties its text, which the getter
                        // treats as the signal to reload from settings.
                        this.csBuilder.Clear();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// True only when a connection object exists and reports Open; a Broken or Closed
        /// connection counts as disconnected. Instance and the Execute* helpers test this before
        /// doing any work.
        /// </summary>
        public bool Connected
        {
            get {
                return (this.connection != null && this.connection.State == ConnectionState.Open);
            }
        }

        /// <summary>
        /// Set by Close and cleared by Open at the start of each attempt. The StateChange handler
        /// reads it to tell a requested close from a lost link, and WaitForConnection refuses to
        /// wait while it is set.
        /// </summary>
        private bool CloseInitiated
        {
            get;
            set;
        }
        #endregion // Public Properties

        #region Public Methods
        /// <summary>
        /// Creates the singleton on first access and reconnects it on any access that finds it
        /// disconnected, unless DBAdmin reports a stop in progress. Because Open retries and
        /// sleeps, reading Instance can block for several seconds; the instance is returned even
        /// when Open fails, so callers must check Connected or the helper results.
        /// </summary>
        public static DBConnection Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new DBConnection();
                }
                if (g_instance.Connected == false && !DBAdmin.StopInitiated && !DBAdmin.ServiceStopping)
                {
                    g_instance.Open();
                }
                return g_instance;
            }
        }


        /// <summary>
        /// Private so that instances come only from Instance. Assigning through the setter applies
        /// the connector options and the TLS list to the configured string.
        /// </summary>
        private DBConnection()
        {
            // Initialize the connection string.
            this.ConnectionString = MgrSettings.Instance.DBConnectionString;
        }

        /// <summary>
        /// Produces a loggable copy of a connection string with any password replaced by asterisks.
        /// A string the builder cannot parse yields an empty string, so the debug line then shows
        /// nothing after its prefix rather than the raw text.
        /// </summary>
        private static string MaskPassword(string connString)
        {
            try
            {
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connString);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "********";
                }
                return builder.ConnectionString;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Handler attached to the shared connection by Open. An Open transition releases waiters
        /// on ConnectionEstablished; a Broken or Closed transition blocks new waiters and, unless
        /// Close set CloseInitiated first, calls Open to reconnect. Close sets the flag before
        /// closing for exactly this reason, otherwise its own close event would start a reconnect.
        /// </summary>
        private void connection_StateChange(object sender, StateChangeEventArgs e)
        {
            // Transitions that follow a Close call get a prefix in the log so requested closes can
            // be told apart from lost links.
            ServerLog.LogDebug(Level.Debug, string.Format("MySqlConnection State: {0}{1}", ((CloseInitiated == true) ? "(Command initiated) " : string.Empty), e.CurrentState));

            switch (e.CurrentState)
            {
                case ConnectionState.Open:
                    {
                        this.ConnectionEstablished.Set();
                        break;
                    }
                case ConnectionState.Broken:
                case ConnectionState.Closed:
                    {
                        this.ConnectionEstablished.Reset();
                        if (!this.CloseInitiated)
                        {
                            // Open is synchronized on the instance, so this reconnect waits for
                            // any Open or Close already in progress. If it fails, the event stays
                            // reset and callers already inside WaitForConnection keep waiting.
                            this.Open();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Connects the shared connection and returns true once it is open. A non-empty connString
        /// first replaces the current one. It returns at once when already connected, and closes
        /// and returns false whenever DBAdmin reports a stop, checked before logging, at the start
        /// of each attempt and after each MySQL error. Otherwise it makes up to
        /// MAX_CONNECT_ATTEMPTS attempts, each with a new MySqlConnection built from
        /// ConnectionString; every failure inside the loop calls Close before returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Open(string connString = null)
        {
            // Reinitialize the connection string if a new, valid string is specified.
            if (connString.IsEmpty() == false)
            {
                this.ConnectionString = connString;
            }

            if (this.Connected == true)
            {
                return true;
            }
            if (DBAdmin.StopInitiated || DBAdmin.ServiceStopping)
            {
                Close();
                return false;
            }

            ServerLog.LogDebug("Connection string: " + MaskPassword(this.ConnectionString));

            try
            {
                // Any exception while reading the server and database names from the builder is
                // logged and ends Open with false before any connection attempt is made.
                ServerLog.LogMessage("Connecting to database " + csBuilder.Server + (csBuilder.Database.IsEmpty() == false ? ":" + csBuilder.Database : "") + " ...");
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Failed to load database connection string. (" + ex.Message + ")");
                return false;
            }

            // Force a connection attempt MAX_CONNECT_ATTEMPTS times.
            for (Int32 i = 0; i < MAX_CONNECT_ATTEMPTS; i++)
            {
                try
                {
                    if (DBAdmin.StopInitiated || DBAdmin.ServiceStopping)
                    {
                        Close();
                        return false;
                    }

                    // Cleared before connecting so that later Broken or Closed events on this
                    // connection are treated as lost links and trigger a reconnect.
                    this.CloseInitiated = false;

                    // Create the connection object.
                    this.connection = new MySqlConnection(this.ConnectionString);
                    this.connection.Open();

                    // Attached only after Open succeeds, so the handler never sees this first
                    // transition to Open; the success path below sets ConnectionEstablished itself
                    // for that reason. A connection that throws while opening never gets the
                    // handler.
                    this.connection.StateChange += connection_StateChange;

                    // Slight delay to let the connection actually open and initialize values
                    Thread.Sleep(1000);

                    // Diagnostic dump of the live connection's data source, schema, server version
                    // and state, written after the one-second pause.
                    ServerLog.LogDebug(
                                    string.Format("DataSource: {0}\nDatabase: {1}\nServerVersion: {2}\nState: {3}",
                                                    this.connection.DataSource,
                                                    this.connection.Database,
                                                    this.connection.ServerVersion,
                                                    this.connection.State
                                                 )
                                 );

                    // Checked again after the pause; if the connection is no longer open, the loop
                    // moves straight to the next attempt without the extra delay that follows a
                    // MySqlException.
                    if (this.Connected == true)
                    {
                        ServerLog.LogMessage("Successfully connected to database" + (this.connection.Database != "null" ? " \'" + this.connection.Database + "\'" : "") + " on " + this.connection.DataSource);
                        this.ConnectionEstablished.Set();
                        return true;
                    }
                }
                catch (MySqlException ex)
                {
                    // The attempt counter still advances after a connector error, so three of them
                    // in a row exhaust the loop.
                    ServerLog.LogException(ex, true);

                    // Deal with non-existent database by simply redirecting to the system db. (may not be "mysql")
                    // MySQL error 1049 means an unknown database. Removing the database key
                    // lets the next attempt connect with no default schema, so the server can
                    // still be reached and the schema created.
                    if (ex.Number == 1049 && csBuilder.ContainsKey("database") == true)
                    {
                        this.csBuilder.Remove("database");
                    }

                    // Check to see if the MySQL service is not running and was stopped/shutdown if we should attempt to restart it.
                    try
                    {
                        // A stop request that arrived during the failed attempt ends Open here
                        // instead of retrying.
                        if (DBAdmin.StopInitiated || DBAdmin.ServiceStopping)
                        {
                            Close();
                            return false;
                        }
                        // When DBAdmin reports the database service stopped, Open tries to start
                        // it before the next attempt; if Start returns false the loop breaks and
                        // control falls through to the maximum-attempts error and Close.
                        if (DBAdmin.ServiceStopped)
                        {
                            ServerLog.LogWarning("Attempting to restart MySQL service...");

                            if (DBAdmin.Start() == false)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception xcp)
                    {
                        // A failure while checking or starting the service ends this call: it is
                        // logged, the connection is closed and false is returned.
                        ServerLog.LogException(xcp, false);
                        Close();
                        return false;
                    }
                    // Pause between attempts so a just-started or recovering server has time to
                    // accept connections.
                    Thread.Sleep(1000);
                    ServerLog.LogWarning("Attempting to reconnect...");
                }
                catch (Exception xcp)
                {
                    // Any exception that is not a MySqlException aborts Open at once instead of
                    // using up the remaining attempts.
                    ServerLog.LogException(xcp, true);
                    Close();
                    return false;
                }
            }
            // Reached when every attempt ended without an open connection or when a service
            // restart failed.
            ServerLog.LogError("Database connection failed : Reached maximum reconnection attempts.");
            Close();
            return false;
        }

        /// <summary>
        /// Blocks the calling Execute* helper until the StateChange handler or Open signals that
        /// the shared connection is open again, then returns true so the helper retries its
        /// command. It returns false without waiting when there is no connection object or when
        /// Close has been requested. The wait has no timeout, so it returns only after the event is
        /// set or the wait throws.
        /// </summary>
        private bool WaitForConnection()
        {
            // Close drops the connection reference, so after a completed Close this returns false
            // and the helper gives up instead of waiting.
            if (this.connection == null)
            {
                ServerLog.LogError("The ODBC connection instance is not valid or has been disposed.");
                return false;
            }

            if (!this.CloseInitiated)
            {
                try
                {
                    ServerLog.LogWarning("Waiting for connection...");

                    this.ConnectionEstablished.Wait();

                    // Give some time to initialize stuff
                    Thread.Sleep(1000);

                    ServerLog.LogWarning("ODBC connection restablished.");

                    return true;
                }
                catch (Exception xcp)
                {
                    ServerLog.LogException(xcp, true);
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the close as requested before touching the connection so the StateChange handler
        /// does not reconnect, closes the shared connection if it is not already closed, and drops
        /// the reference. Exceptions are swallowed, so Open's failure paths and Dispose can call it
        /// in any state. A connection already in the Closed state keeps its reference, and
        /// CloseInitiated stays set until the next Open.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Close()
        {
            try
            {
                CloseInitiated = true;
                if (this.connection != null && this.connection.State != ConnectionState.Closed)
                {
                    // Kill the connection.
                    this.connection.Close();
                    this.connection = null;

                    ServerLog.LogMessage("Database connection closed.");
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks the server for its default schema through ExecuteScalar, which runs on a fresh
        /// connection built from ConnectionString, so the answer reflects the database key in
        /// csBuilder. After that key has been removed following error 1049, SELECT DATABASE()
        /// returns NULL, which arrives as DBNull and becomes an empty string; a failed query, where
        /// ExecuteScalar returns null, gives the same empty string.
        /// </summary>
        public string GetCurrentDbName()
        {
            object result = this.ExecuteScalar("SELECT DATABASE();");

            if (result != null && !result.Equals(Convert.DBNull))
            {
                ServerLog.LogDebug(Level.Debug, string.Format("Current DB: {0}", result));
                return (result as string);
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits a script into statements by line and runs each one on the shared connection.
        /// Lines are appended with line breaks until a line ends with a semicolon, then the
        /// accumulated text is executed and the buffer cleared. Example: the lines 'CREATE TABLE t
        /// (', '  id INT', ');' run as one statement. Text after the last semicolon-ended line is
        /// never executed, and an exception stops the script with earlier statements already
        /// applied.
        /// </summary>
        private void ExecSQL(TextReader reader)
        {
            StringBuilder cmdText = new StringBuilder();
            string line = string.Empty;
            while ((line = reader.ReadLine()) != null)
            {
                // Only whole-line comments starting at the first character are dropped; an
                // indented -- line or a trailing comment stays in the statement text.
                if (line.StartsWith("--"))
                    continue;

                cmdText.AppendLine(line);
                if (line.EndsWith(";"))
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                    cmdText.Clear();
                }
            }
        }

        /// <summary>
        /// Runs SQL text through the line splitter above and reports success as a bool.
        /// String.Format is applied only when formatParams is non-empty, so braces in plain SQL
        /// pass through untouched, while with arguments literal braces must be doubled. Example:
        /// ("DELETE FROM t WHERE id = {0};", 5) runs DELETE FROM t WHERE id = 5;. Any exception,
        /// including a format error or a failing statement, is logged and yields false.
        /// </summary>
        public bool ExecSQL(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            try
            {
                if (formatParams != null && formatParams.Length > 0)
                {
                    cmdText = string.Format(cmdOrFormat, formatParams);
                }
                using (StringReader cmdReader = new StringReader(cmdText))
                {
                    ExecSQL(cmdReader);
                }
                return true;
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, false);
            }
            return false;
        }

        /// <summary>
        /// Same splitting and execution as ExecSQL, reading the script from a file; a missing or
        /// unreadable file is logged like a SQL failure and returns false.
        /// </summary>
        public bool ExecSQLFile(string filePath)
        {
            try
            {
                using (StreamReader cmdReader = new StreamReader(filePath))
                {
                    ExecSQL(cmdReader);
                }
                return true;
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, false);
            }
            return false;
        }

        /// <summary>
        /// Runs a non-query on the shared connection itself, unlike ExecuteCommand, which uses a
        /// fresh connection from ConnectionString, so session state such as LAST_INSERT_ID and user
        /// variables carries over to later calls on the shared connection, for example
        /// GetLastInsertId. Returns the affected-row count, or 0 when the checks fail or the
        /// command fails, so 0 does not tell failure from no rows. A MySqlException is only logged;
        /// only ODBC link failures wait and retry.
        /// </summary>
        public int ExecuteCommand_ST(string cmdText, params MySqlParameter[] sqlParams)
        {
            // Resolved once before the loop so every log line, including those from retries, names
            // the same caller.
            string callerInfo = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand_ST");

            // The loop body runs once unless a handler below reaches continue after
            // WaitForConnection returns true; every other path reaches break and the sentinel
            // return.
            while (true)
            {
                try
                {
                    // When either DBAdmin.ServiceRunning or Connected is false, nothing runs and
                    // nothing is thrown, so control goes straight to break and the method returns
                    // 0.
                    if (DBAdmin.ServiceRunning && this.Connected)
                    {
                        return MySqlHelper.ExecuteNonQuery(this.connection, cmdText, sqlParams);
                    }
                }
                catch (MySqlException xcp)
                {
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (OdbcException xcp)
                {
                    // SQLSTATE 08S01 is the ODBC communication-link-failure state; only that state
                    // is treated as a lost connection worth waiting for, and any other ODBC error
                    // is logged and ends the call.
                    if (xcp.Errors[0] != null && xcp.Errors[0].SQLState.Equals("08S01"))
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (InvalidOperationException xcp)
                {
                    // Some failures arrive wrapped; an inner OdbcException is classified the same
                    // way as a direct one, and otherwise the outer exception is logged as is.
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                catch (Exception xcp)
                {
                    // Same unwrapping as the InvalidOperationException branch, applied to any
                    // other exception type that reaches this point.
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                break;
            }
            return 0;
        }

        /// <summary>
        /// Formatted variant of ExecuteCommand_ST: with arguments the text is built by
        /// String.Format, e.g. ("UPDATE t SET n = {0}", 3) becomes UPDATE t SET n = 3, and it runs
        /// on the shared connection with no MySqlParameter values. Without arguments the text is
        /// used as is.
        /// </summary>
        public int ExecuteCommandF_ST(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            if (formatParams != null && formatParams.Length > 0)
            {
                cmdText = string.Format(cmdOrFormat, formatParams);
            }
            return this.ExecuteCommand_ST(cmdText, null);
        }

        /// <summary>
        /// Runs a non-query through MySqlHelper on a connection built from ConnectionString, so it
        /// shares no session state with the shared connection, which only has to be open for the
        /// call to proceed. Returns the affected-row count, or 0 on any failure or when the service
        /// or connection check fails.
        /// </summary>
        public int ExecuteCommand(string cmdText, params MySqlParameter[] sqlParams)
        {
            string callerInfo = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand");

            while (true)
            {
                try
                {
                    // Gated on the shared connection being open even though the command itself
                    // runs on a separate connection that MySqlHelper opens for this call from the
                    // connection string.
                    if (DBAdmin.ServiceRunning && this.Connected)
                    {
                        return MySqlHelper.ExecuteNonQuery(this.ConnectionString, cmdText, sqlParams);
                    }
                }
                catch (MySqlException xcp)
                {
                    // Only a failure to reach the host is treated as a lost connection: the call waits
                    // for the shared connection to come back and then retries. Any other
                    // MySqlException is logged, and the method returns 0.
                    if (xcp.Number == (int)MySqlErrorCode.UnableToConnectToHost)
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (OdbcException xcp)
                {
                    if (xcp.Errors[0] != null && xcp.Errors[0].SQLState.Equals("08S01"))
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (InvalidOperationException xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                catch (Exception xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                break;
            }
            return 0;
        }

        /// <summary>
        /// Formats the text as ExecuteCommandF_ST does and runs it through ExecuteCommand on a
        /// fresh connection, with the same 0 sentinel.
        /// </summary>
        public int ExecuteCommandF(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            if (formatParams != null && formatParams.Length > 0)
            {
                cmdText = string.Format(cmdOrFormat, formatParams);
            }
            return this.ExecuteCommand(cmdText, null);
        }

        public int ExecuteInsert(string cmdText, params MySqlParameter[] sqlParams)
        {
            string callerInfo = CallerInfo.GetCallerTypeAndMethod("ExecuteInsert");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning && this.Connected)
                    {
                        using (MySqlConnection conn = new MySqlConnection(this.ConnectionString))
                        {
                            conn.Open();
                            // Covers an Open call that returns without reaching the Open state;
                            // the using block then ends and the method returns -1.
                            if (conn.State == ConnectionState.Open)
                            {
                                MySqlCommand cmd = conn.CreateCommand();
                                cmd.CommandText = cmdText;

                                if (sqlParams != null && sqlParams.Length > 0)
                                {
                                    cmd.Parameters.AddRange(sqlParams);
                                }
                                // Example: an INSERT that adds one row to a table whose
                                // auto-increment counter stood at 42 returns 42, while an INSERT
                                // IGNORE that skips a duplicate affects 0 rows and returns -1.
                                if (cmd.ExecuteNonQuery() >= 1)
                                {
                                    return (Int32)cmd.LastInsertedId;
                                }
                            }
                        }
                    }
                }
                catch (OdbcException xcp)
                {
                    if (xcp.Errors[0] != null && xcp.Errors[0].SQLState.Equals("08S01"))
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (InvalidOperationException xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                catch (Exception xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                break;
            }
            return -1;
        }

        /// <summary>
        /// Formatted variant of ExecuteInsert; the built text runs with no parameters and the same
        /// -1 sentinel applies.
        /// </summary>
        public int ExecuteInsertF(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            if (formatParams != null && formatParams.Length > 0)
            {
                cmdText = string.Format(cmdOrFormat, formatParams);
            }
            return this.ExecuteInsert(cmdText, null);
        }

        /// <summary>
        /// Returns a data reader from MySqlHelper for a query run against ConnectionString rather
        /// than the shared connection, retrying after WaitForConnection on link failures. It
        /// returns null when the service or connection check fails or the query fails without a
        /// retry, so callers must be ready for null and should dispose the reader they get.
        /// </summary>
        public MySqlDataReader ExecuteReader(string cmdText, params MySqlParameter[] sqlParams)
        {
            string callerInfo = CallerInfo.GetCallerTypeAndMethod("ExecuteReader");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning && this.Connected)
                    {
                        return MySqlHelper.ExecuteReader(this.ConnectionString, cmdText, sqlParams);
                    }
                }
                catch (MySqlException xcp)
                {
                    if (xcp.Number == (int)MySqlErrorCode.UnableToConnectToHost)
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (OdbcException xcp)
                {
                    if (xcp.Errors[0] != null && xcp.Errors[0].SQLState.Equals("08S01"))
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (InvalidOperationException xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                catch (Exception xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Formatted variant of ExecuteReader with no parameters; null carries the same meaning.
        /// </summary>
        public MySqlDataReader ExecuteReaderF(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            if (formatParams != null && formatParams.Length > 0)
            {
                cmdText = string.Format(cmdOrFormat, formatParams);
            }
            return this.ExecuteReader(cmdText, null);
        }

        /// <summary>
        /// Returns the first column of the first row via MySqlHelper on a fresh connection from
        /// ConnectionString. A SQL NULL arrives as DBNull, while null means no row, a failure, or a
        /// failed service or connection check; GetCurrentDbName and IsTableEmpty depend on these
        /// two cases being handled differently.
        /// </summary>
        public object ExecuteScalar(string cmdText, params MySqlParameter[] sqlParams)
        {
            string callerInfo = CallerInfo.GetCallerTypeAndMethod("ExecuteScalar");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning && this.Connected)
                    {
                        return MySqlHelper.ExecuteScalar(this.ConnectionString, cmdText, sqlParams);
                    }
                }
                catch (MySqlException xcp)
                {
                    if (xcp.Number == (int)MySqlErrorCode.UnableToConnectToHost)
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (OdbcException xcp)
                {
                    if (xcp.Errors[0] != null && xcp.Errors[0].SQLState.Equals("08S01"))
                    {
                        ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                        if (WaitForConnection() == true)
                            continue;
                    }
                    ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                }
                catch (InvalidOperationException xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                catch (Exception xcp)
                {
                    OdbcException odbcException = xcp.InnerException as OdbcException;
                    if (odbcException != null)
                    {
                        if (odbcException.Errors[0] != null && odbcException.Errors[0].SQLState.Equals("08S01"))
                        {
                            ServerLog.LogWarning("[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed : (OdbcException) " + xcp.Message);
                            if (WaitForConnection() == true)
                                continue;
                        }
                        ServerLog.LogException(odbcException, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                    else
                    {
                        ServerLog.LogException(xcp, ServerLog.DebugLogging, "[Caller: " + callerInfo + "] Command: '" + cmdText + "' Failed");
                    }
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Formatted variant of ExecuteScalar with no parameters.
        /// </summary>
        public object ExecuteScalarF(string cmdOrFormat, params object[] formatParams)
        {
            string cmdText = cmdOrFormat;
            if (formatParams != null && formatParams.Length > 0)
            {
                cmdText = string.Format(cmdOrFormat, formatParams);
            }
            return this.ExecuteScalar(cmdText, null);
        }

        /// <summary>
        /// Reads LAST_INSERT_ID() on the shared connection. The server keeps that value per
        /// connection, so it reflects only inserts run on the shared connection, for example
        /// through ExecuteCommand_ST or ExecSQL, not those made by ExecuteInsert or ExecuteCommand
        /// on their own connections; with no insert on this connection it is 0. There is no retry
        /// or catch, so errors reach the caller.
        /// </summary>
        public Int32 GetLastInsertId()
        {
            return Convert.ToInt32(MySqlHelper.ExecuteScalar(this.connection, "SELECT last_insert_id()"));
        }

        /// <summary>
        /// EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true. Any error,
        /// including a closed shared connection, is swallowed and reported as false, the same
        /// answer as a schema that is not there.
        /// </summary>
        public bool DatabaseExists(string databaseName)
        {
            try
            {
                string checkSql = "SELECT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @databaseName LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql, new MySqlParameter("@databaseName", databaseName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Creates the schema only when DatabaseExists reports it absent, and returns true in every
        /// other case. Because a failed existence check also reads as absent, the CREATE carries IF
        /// NOT EXISTS, so a false negative leaves an existing schema untouched. Only OdbcException
        /// is caught; other exceptions from the connector reach the caller.
        /// </summary>
        public bool CreateDatabase(string databaseName)
        {
            if (!DatabaseExists(databaseName))
            {
                string cmdText = "CREATE DATABASE IF NOT EXISTS `" + databaseName + "`";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A table that does not exist counts as empty. For an existing table, the LIMIT 1 probe
        /// inside EXISTS gives 1 as soon as any row is found, and the negation turns that into
        /// false. The probe runs through ExecuteScalar, so if it fails and returns null,
        /// Convert.ToBoolean(null) is false and the table is reported empty.
        /// </summary>
        public bool IsTableEmpty(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            return (TableExists(tableName, databaseName) ? !Convert.ToBoolean(ExecuteScalar("SELECT EXISTS (SELECT 1 FROM `" + databaseName + "`.`" + tableName + "` LIMIT 1)")) : true);
        }

        /// <summary>
        /// Reopens the shared connection object directly when it is not open, bypassing Open's
        /// retries and stop checks, then truncates the table if the connection came up. Nothing is
        /// caught, so failures propagate to the caller. TRUNCATE also restarts the table's
        /// auto-increment counter.
        /// </summary>
        public void TruncateTable(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (this.connection.State != ConnectionState.Open)
            {
                this.connection.Open();
            }
            if (this.connection.State == ConnectionState.Open)
            {
                string cmdText = "TRUNCATE TABLE `" + databaseName + "`.`" + tableName + "`";
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
            }
        }

        /// <summary>
        /// Sets a table's AUTO_INCREMENT counter from its current data: it looks up the column
        /// flagged AUTO_INCREMENT, takes its largest value, or 0 for an empty table, and issues
        /// ALTER TABLE ... AUTO_INCREMENT with that number, which the server raises to the maximum
        /// plus one when it is not above the maximum. Example: ids 1 to 42 give AUTO_INCREMENT = 42
        /// and the next insert gets 43; an empty table gives 0 and inserts start at 1. Does nothing
        /// when disconnected or no such column exists.
        /// </summary>
        public void ResetAutoIncrement(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            int nextIndex = 0;
            string reseedSql = string.Empty;
            string identityColumn = string.Empty;
            try
            {
                if (Connected)
                {
                    identityColumn = (string)ExecuteScalar("\nSELECT COLUMN_NAME\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND EXTRA = 'AUTO_INCREMENT'",
                                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName));
                    if (!identityColumn.IsEmpty())
                    {
                        if (!IsTableEmpty(tableName, databaseName))
                        {
                            // Runs through Instance and ExecuteScalar on a fresh connection;
                            // Math.Max keeps the value from going below 0 when the column holds
                            // only negative numbers.
                            nextIndex = Math.Max(0, (int)DBConnection.Instance.ExecuteScalar("SELECT MAX(`" + identityColumn + "`) FROM `" + databaseName + "`.`" + tableName + "`"));
                        }
                        reseedSql = String.Format("ALTER TABLE `{0}`.`{1}` AUTO_INCREMENT = {2}", databaseName, tableName, nextIndex);
                        MySqlHelper.ExecuteNonQuery(this.connection, reseedSql);
                    }
                }
            }
            catch (OdbcException OdEx)
            {
                // Only OdbcException is caught and logged with the reseed text, which is still
                // empty if the failure happened before the ALTER was built.
                ServerLog.LogError("'" + reseedSql + "' : " + OdEx.Message);
            }
        }

        /// <summary>
        /// Renames within one schema, qualifying both names with databaseName. An OdbcException is
        /// logged and gives false; other exceptions reach the caller.
        /// </summary>
        public bool RenameTable(string oldTableName, string newTableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "RENAME TABLE `" + databaseName + "`.`" + oldTableName + "` TO `" + databaseName + "`.`" + newTableName + "`";

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the table is gone or was never there. Because TableExists reports
        /// false on any error, a failed check also returns true without issuing the DROP.
        /// </summary>
        public bool DropTable(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (TableExists(tableName, databaseName))
            {
                string cmdText = "DROP TABLE IF EXISTS `" + databaseName + "`.`" + tableName + "`";

                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parameterized lookup in INFORMATION_SCHEMA.TABLES on the shared connection; with no
        /// TABLE_TYPE filter it matches views as well as base tables. Any error is swallowed and
        /// reads as false.
        /// </summary>
        public bool TableExists(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.TABLES\n    WHERE TABLE_SCHEMA = @databaseName\n    AND TABLE_NAME = @tableName\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Same pattern against INFORMATION_SCHEMA.COLUMNS for a single column; errors read as
        /// false.
        /// </summary>
        public bool ColumnExists(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.COLUMNS\n    WHERE TABLE_SCHEMA = @databaseName\n    AND TABLE_NAME = @tableName\n    AND COLUMN_NAME = @columnName\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@columnName", columnName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns the full COLUMN_TYPE text, such as varchar(64) or int(11) unsigned, or null when
        /// the column does not exist or the query fails, the failure being logged.
        /// </summary>
        public string GetColumnType(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "\nSELECT column_type\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND COLUMN_NAME = @columnName";

            try
            {
                return MySqlHelper.ExecuteScalar(this.connection, cmdText,
                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@columnName", columnName)) as string;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("'" + cmdText + "' : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the 1-based ORDINAL_POSITION of a column, or -1 when it does not exist. The
        /// query goes through ExecuteReader on a fresh connection; if that returns null, reading
        /// HasRows throws, and the catch logs it and also yields -1.
        /// </summary>
        public int GetColumnPosition(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "\nSELECT ORDINAL_POSITION\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND COLUMN_NAME = @columnName";

            try
            {
                using (MySqlDataReader DbR = ExecuteReader(cmdText,
                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@columnName", columnName)))
                {
                    if (DbR.HasRows && DbR.Read())
                    {
                        return DbR.GetInt32("ORDINAL_POSITION");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("'" + cmdText + "' : " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Inverse of GetColumnPosition: returns the column name at a 1-based position, or null.
        /// The index is formatted into the SQL as a number. The Verify methods pass Position - 1 to
        /// find the preceding column; for the first column that is 0, which matches nothing, so the
        /// null result never equals a named preceding column.
        /// </summary>
        public string GetColumnAtPosition(string tableName, int index, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = String.Format("\nSELECT COLUMN_NAME\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND ORDINAL_POSITION = {0}", index);

            try
            {
                return MySqlHelper.ExecuteScalar(this.connection, cmdText,
                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName)) as string;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("'" + cmdText + "' : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns CHARACTER_MAXIMUM_LENGTH as Int64, e.g. 255 for varchar(255), or -1 when the
        /// column does not exist. For non-character columns the value is SQL NULL, which arrives as
        /// DBNull rather than null, so Convert.ToInt64 throws and the catch logs an error and
        /// returns -1.
        /// </summary>
        public Int64 GetColumnMaxLength(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "\nSELECT CHARACTER_MAXIMUM_LENGTH\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND COLUMN_NAME = @columnName";

            try
            {
                object result = MySqlHelper.ExecuteScalar(this.connection, cmdText,
                                    new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@columnName", columnName));
                if (result != null)
                {
                    return Convert.ToInt64(result);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("'" + cmdText + "' : " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Reads one column's definition into a DbColumnInfo on the shared connection. Every
        /// selected field is first stored in the object's string indexer under its column name,
        /// DBNull becoming an empty string, so GENERATION_EXPRESSION is reachable only there; the
        /// typed properties are then set by ordinal from the first six fields. Returns null when
        /// the column does not exist or the read fails, which the Verify methods treat as a column
        /// to add.
        /// </summary>
        public DbColumnInfo GetColumnInfo(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "\nSELECT ORDINAL_POSITION, COLUMN_TYPE, IS_NULLABLE, CHARACTER_MAXIMUM_LENGTH, COLUMN_DEFAULT, EXTRA, GENERATION_EXPRESSION\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName\nAND COLUMN_NAME = @columnName\n";

            try
            {
                using (MySqlDataReader DbR = MySqlHelper.ExecuteReader(this.connection, cmdText,
                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@columnName", columnName)))
                {
                    if (DbR.HasRows && DbR.Read())
                    {
                        DbColumnInfo colInfo = new DbColumnInfo();
                        for (int i=0; i < DbR.FieldCount; i++)
                        {
                            object value = DbR.GetValue(i);
                            colInfo[DbR.GetName(i)] = value != null ? value.ToString() : null;
                        }
                        // Ordinals follow the SELECT list: 0 position, 1 type, 2 nullability, 3
                        // maximum length, 4 default, 5 extra.
                        colInfo.Position = DbR.GetInt32(0);
                        colInfo.ColumnType = DbR.GetString(1);
                        // IS_NULLABLE holds YES or NO; anything other than YES counts as NOT NULL.
                        colInfo.IsNullable = (DbR.GetString(2).Equals("YES", StringComparison.OrdinalIgnoreCase));
                        if (!DbR.IsDBNull(3))
                        {
                            // Clamped because the length can exceed Int32: a longtext column
                            // reports 4294967295, which is stored here as 2147483647.
                            colInfo.CharMaxLength = (int)Math.Min(DbR.GetInt64(3), int.MaxValue);
                        }
                        if (!DbR.IsDBNull(4))
                        {
                            colInfo.DefaultValue = DbR.GetString(4);
                        }
                        if (!DbR.IsDBNull(5))
                        {
                            // EXTRA lists column attributes as text; the flag comes from a
                            // case-sensitive substring search for auto_increment.
                            colInfo.IsAutoIncrement = DbR.GetString(5).Contains("auto_increment");
                        }
                        return colInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("'" + cmdText + "' : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns every column of a table keyed by COLUMN_NAME, each filled like GetColumnInfo but
        /// read by column name and with ColumnName set. A non-blank columnType adds a LIKE filter,
        /// so patterns work, e.g. 'varchar%' keeps only varchar columns. A table that does not
        /// exist yields an empty dictionary, while any read or conversion error is logged and
        /// yields null.
        /// </summary>
        public Dictionary<string, DbColumnInfo> EnumerateColumns(string tableName, string columnType = "", string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            StringBuilder cmdText = new StringBuilder("\nSELECT ORDINAL_POSITION, COLUMN_NAME, COLUMN_TYPE, IS_NULLABLE, CHARACTER_MAXIMUM_LENGTH, COLUMN_DEFAULT, EXTRA, GENERATION_EXPRESSION\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE TABLE_SCHEMA = @databaseName\nAND TABLE_NAME = @tableName");
            List<MySqlParameter> sqlParams = new List<MySqlParameter> { new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName) };

            try
            {
                Dictionary<string, DbColumnInfo> cInfo = new Dictionary<string, DbColumnInfo>();

                // Blank or whitespace-only columnType means no type filter and no extra parameter.
                if (!string.IsNullOrWhiteSpace(columnType))
                {
                    cmdText.Append("\nAND COLUMN_TYPE LIKE @columnType");
                    sqlParams.Add(new MySqlParameter("@columnType", columnType));
                }

                using (MySqlDataReader DbR = MySqlHelper.ExecuteReader(this.connection, cmdText.ToString(), sqlParams.ToArray()))
                {
                    while (DbR.HasRows && DbR.Read())
                    {
                        DbColumnInfo colInfo = new DbColumnInfo();
                        for (int i = 0; i < DbR.FieldCount; i++)
                        {
                            object value = DbR.GetValue(i);
                            colInfo[DbR.GetName(i)] = value != null ? value.ToString() : null;
                        }
                        colInfo.Position = DbR.GetInt32("ORDINAL_POSITION");
                        colInfo.ColumnName = DbR.GetStringOrDefault("COLUMN_NAME", "");
                        colInfo.ColumnType = DbR.GetString("COLUMN_TYPE");
                        colInfo.IsNullable = DbR.GetString("IS_NULLABLE").Equals("YES", StringComparison.OrdinalIgnoreCase);
                        if (!DbR.IsDBNull("CHARACTER_MAXIMUM_LENGTH"))
                        {
                            colInfo.CharMaxLength = DbR.GetInt32("CHARACTER_MAXIMUM_LENGTH");
                        }
                        if (!DbR.IsDBNull("COLUMN_DEFAULT"))
                        {
                            colInfo.DefaultValue = DbR.GetString("COLUMN_DEFAULT");
                        }
                        if (!DbR.IsDBNull("EXTRA"))
                        {
                            colInfo.IsAutoIncrement = DbR.GetString("EXTRA").Contains("auto_increment");
                        }
                        // Column names are unique within a table, so this assignment does not
                        // overwrite an entry read earlier from the same result.
                        cInfo[colInfo.ColumnName] = colInfo;
                    }
                }

                return cInfo;
            }
            catch (Exception ex)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, ex.Message));
            }
            return null;
        }

        /// <summary>
        /// Makes a column match a wanted definition, changing the schema only when needed. An
        /// existing column is compared on type ignoring case, nullability, default and, when
        /// precedingColumn is non-empty, position; any difference leads to ModifyColumn with the
        /// full definition. A column that does not exist is inserted with InsertColumn when
        /// precedingColumn is not null, or appended with AddColumn when it is null. Returns true
        /// when it already matched or the ALTER succeeded.
        /// </summary>
        public bool VerifyColumnAndDefaultValue(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                if (databaseName.IsEmpty())
                {
                    // An empty name falls back to the default schema for both the lookup and any
                    // ALTER below.
                    databaseName = DEFAULT_TABLE_SCHEMA;
                }

                DbColumnInfo info = this.GetColumnInfo(tableName, columnName, databaseName);

                if (info != null)
                {
                    // Check existing column type and set as new type if wrong.
                    var match = info.ColumnType.EqualsIgnoreCase(columnType) && info.IsNullable.Equals(!notNull);

                    // With a wanted default, the column must have one whose text equals it
                    // ignoring case; with defaultValue null, the column must have no default at
                    // all. Example: wanted 0 with stored 0 keeps match, while wanted 0 with no
                    // stored default sets match to false.
                    if (defaultValue != null)
                    {
                        if (info.DefaultValue != null)
                        {
                            match = match && info.DefaultValue.EqualsIgnoreCase(defaultValue);
                        }
                        else
                        {
                            match = false;
                        }
                    }
                    else
                    {
                        match = match && info.DefaultValue == null;
                    }

                    // Position is checked only when a preceding column is named: the column now at
                    // Position - 1 must carry that name, compared ignoring case. An empty
                    // precedingColumn skips the check.
                    if(!precedingColumn.IsEmpty())
                    {
                        match = match && precedingColumn.Equals(this.GetColumnAtPosition(tableName, info.Position - 1, databaseName), StringComparison.OrdinalIgnoreCase);
                    }

                    if(match == true)
                    {
                        return true;
                    }

                    // The default value or column definition mismatch, so modify the column
                    return this.ModifyColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else if (precedingColumn != null)
                {
                    // precedingColumn is tested against null here, not emptiness: an empty string
                    // reaches InsertColumn, which writes FIRST, while null falls through to
                    // AddColumn, which appends at the end.
                    return this.InsertColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                // GetColumnInfo also returns null after a failed read, so a lookup error leads
                // here to an ADD COLUMN attempt.
                return this.AddColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue);
            }
            catch (Exception xcp)
            {
                // Exceptions from the lookups or the builders, including the ones the builders do
                // not catch themselves, are logged and turn into false.
                ServerLog.LogException(xcp, true);
            }
            return false;
        }

        /// <summary>
        /// Same comparison and outcome as the overload above, with the lookups fixed to
        /// DEFAULT_TABLE_SCHEMA. The ALTER builders it calls name the table without a schema, so
        /// they act on the shared connection's default database; lookup and change refer to the
        /// same table only when that database is DEFAULT_TABLE_SCHEMA.
        /// </summary>
        public bool VerifyColumnAndDefaultValue(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                DbColumnInfo info = this.GetColumnInfo(tableName, columnName, DEFAULT_TABLE_SCHEMA);

                if (info != null)
                {
                    // Check existing column type and set as new type if wrong.
                    var match = info.ColumnType.EqualsIgnoreCase(columnType) && info.IsNullable.Equals(!notNull);

                    if (defaultValue != null)
                    {
                        if (info.DefaultValue != null)
                        {
                            match = match && info.DefaultValue.EqualsIgnoreCase(defaultValue);
                        }
                        else
                        {
                            match = false;
                        }
                    }
                    else
                    {
                        match = match && info.DefaultValue == null;
                    }

                    if(!precedingColumn.IsEmpty())
                    {
                        match = match && precedingColumn.Equals(this.GetColumnAtPosition(tableName, info.Position - 1, DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);
                    }

                    if(match == true)
                    {
                        return true;
                    }

                    // The default value or column definition mismatch, so modify the column
                    return this.ModifyColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else if (precedingColumn != null)
                {
                    return this.InsertColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                return this.AddColumn(tableName, columnName, columnType, notNull, defaultValue);
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, true);
            }
            return false;
        }

        /// <summary>
        /// Ensures a column is INT(11) NOT NULL AUTO_INCREMENT. An existing column differing in
        /// type, nullability or the auto-increment flag is modified in place; an absent one is
        /// added as the first column. MySQL allows one AUTO_INCREMENT column per table and requires
        /// it to be indexed, so the ALTER can be refused; an OdbcException is logged by the inner
        /// catch, any other exception by the outer one, and the method returns false.
        /// </summary>
        public bool VerifyAutoIncrementColumn(string tableName, string columnName)
        {
            try
            {
                // Compared against COLUMN_TYPE ignoring case, so a stored int(11) matches this
                // text.
                string newColumnType = "INT(11)";

                // The lookup uses DEFAULT_TABLE_SCHEMA, while the ALTER statements below name the
                // table unqualified and so act in the shared connection's default database.
                DbColumnInfo info = this.GetColumnInfo(tableName, columnName, DEFAULT_TABLE_SCHEMA);

                if (info != null)
                {
                    // Check existing column type and set as new type if wrong.
                    if (info.ColumnType.EqualsIgnoreCase(newColumnType) && info.IsNullable.Equals(false)
                        && info.IsAutoIncrement.Equals(true))
                    {
                        return true;
                    }

                    // The default value or column definition mismatch, so modify the column
                    string modSql = "ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` " + newColumnType + " NOT NULL AUTO_INCREMENT";

                    try
                    {
                        MySqlHelper.ExecuteNonQuery(this.connection, modSql);
                        return true;
                    }
                    catch (OdbcException modEx)
                    {
                        ServerLog.LogError("'" + modSql + "' : " + modEx.Message);
                    }
                }
                else
                {
                    string addSql = "ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + newColumnType + " NOT NULL AUTO_INCREMENT FIRST";
                    try
                    {
                        MySqlHelper.ExecuteNonQuery(this.connection, addSql.ToString());
                        return true;
                    }
                    catch (OdbcException addEx)
                    {
                        ServerLog.LogError("'" + addSql + "' : " + addEx.Message);
                    }
                }
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, true);
            }
            return false;
        }

        /// <summary>
        /// Like VerifyColumnAndDefaultValue without default handling: type, nullability and, when
        /// given, position are compared, and a mismatch or absent column leads to the ModifyColumn,
        /// InsertColumn or AddColumn overloads that write no DEFAULT clause. Because MODIFY COLUMN
        /// restates the whole definition, a column changed here keeps no default it had before.
        /// </summary>
        public bool VerifyColumn(string tableName, string columnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            try
            {
                DbColumnInfo info = this.GetColumnInfo(tableName, columnName, DEFAULT_TABLE_SCHEMA);

                if (info != null)
                {
                    // Check existing column type and set as new type if wrong.
                    var match = info.ColumnType.EqualsIgnoreCase(columnType) && info.IsNullable.Equals(!notNull);

                    if(!precedingColumn.IsEmpty())
                    {
                        match = match && precedingColumn.Equals(this.GetColumnAtPosition(tableName, info.Position - 1, DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);
                    }

                    if(match == true)
                    {
                        return true;
                    }

                    // With five arguments C# picks the overload whose parameters are all supplied,
                    // so precedingColumn goes to the no-default ModifyColumn rather than into the
                    // defaultValue slot of the six-parameter one.
                    return this.ModifyColumn(tableName, columnName, columnType, notNull, precedingColumn);
                }
                else if (precedingColumn != null)
                {
                    // Same overload choice as above: the five-parameter InsertColumn, where an
                    // empty precedingColumn gives FIRST.
                    return this.InsertColumn(tableName, columnName, columnType, notNull, precedingColumn);
                }
                return this.AddColumn(tableName, columnName, columnType, notNull);
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, true);
            }
            return false;
        }

        /// <summary>
        /// Compares the column's type, nullability, default and position and applies the same add,
        /// insert or modify choice as the DEFAULT_TABLE_SCHEMA overload of
        /// VerifyColumnAndDefaultValue, returning true when the column already matches or the
        /// change succeeded.
        /// </summary>
        public bool VerifyAutoGenerationColumn(string tableName, string columnName, string columnType, string genExpression, bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                DbColumnInfo info = this.GetColumnInfo(tableName, columnName, DEFAULT_TABLE_SCHEMA);

                if (info != null)
                {
                    var match = info.ColumnType.EqualsIgnoreCase(columnType) && info.IsNullable.Equals(!notNull);

                    if (defaultValue != null)
                    {
                        if (info.DefaultValue != null)
                        {
                            match = match && info.DefaultValue.EqualsIgnoreCase(defaultValue);
                        }
                        else
                        {
                            match = false;
                        }
                    }
                    else
                    {
                        match = match && info.DefaultValue == null;
                    }

                    if(!precedingColumn.IsEmpty())
                    {
                        match = match && precedingColumn.Equals(this.GetColumnAtPosition(tableName, info.Position - 1, DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);
                    }

                    if(match == true)
                    {
                        return true;
                    }

                    return this.ModifyColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else if (precedingColumn != null)
                {
                    return this.InsertColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                return this.AddColumn(tableName, columnName, columnType, notNull, defaultValue);
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, true);
            }
            return false;
        }

        /// <summary>
        /// Appends a column at the end of a schema-qualified table. defaultValue goes into the SQL
        /// verbatim, so string defaults must carry their own quotes: 'none' with quotes gives
        /// DEFAULT 'none', 0 gives DEFAULT 0, and null omits the clause. With notNull false no
        /// nullability keyword is written and the server's default applies.
        /// </summary>
        public bool AddColumn(string databaseName, string tableName, string newColumnName, string newColumnType, bool notNull, string defaultValue)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD COLUMN `" + newColumnName + "` " + newColumnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(string.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Same statement without a schema prefix, so the table is resolved in the shared
        /// connection's default database.
        /// </summary>
        public bool AddColumn(string tableName, string newColumnName, string newColumnType, bool notNull, string defaultValue)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + newColumnName + "` " + newColumnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(string.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Adds a column with no DEFAULT clause; notNull defaults to true, giving for example ALTER
        /// TABLE `t` ADD COLUMN `c` INT NOT NULL.
        /// </summary>
        public bool AddColumn(string tableName, string columnName, string columnType, bool notNull = true)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if(notNull)
            {
                cmdText.Append(" NOT NULL");
            }

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Adds a column at a chosen place: after precedingColumn when it is non-empty, otherwise
        /// as the first column. Example: precedingColumn name gives ... AFTER `name`, while null or
        /// an empty string gives ... FIRST. The default is written verbatim as in AddColumn.
        /// </summary>
        public bool InsertColumn(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            if (precedingColumn.IsEmpty())
            {
                cmdText.Append(" FIRST");
            }
            else
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Unqualified-table variant of the insert above; the table is resolved in the shared
        /// connection's default database.
        /// </summary>
        public bool InsertColumn(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            if (precedingColumn.IsEmpty())
            {
                cmdText.Append(" FIRST");
            }
            else
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Insert with no DEFAULT clause, reached from VerifyColumn; an empty precedingColumn again
        /// means FIRST.
        /// </summary>
        public bool InsertColumn(string tableName, string columnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if(notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if(precedingColumn.IsEmpty())
            {
                cmdText.Append(" FIRST");
            }
            else
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Rewrites a column's definition with MODIFY COLUMN, which replaces the whole definition,
        /// so anything not passed here is not kept: no default when defaultValue is null, no NOT
        /// NULL when notNull is false. Without a precedingColumn no AFTER clause is written and the
        /// column keeps its place; unlike InsertColumn, an empty value never moves it to FIRST.
        /// </summary>
        public bool ModifyColumn(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            if (!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Unqualified-table variant of the modify above, with the same rules for default,
        /// nullability and position.
        /// </summary>
        public bool ModifyColumn(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (defaultValue != null)
            {
                cmdText.Append(" DEFAULT " + defaultValue);
            }
            if (!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// No-default variant used by VerifyColumn; any default the column had is dropped by the
        /// MODIFY.
        /// </summary>
        public bool ModifyColumn(string tableName, string columnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if(notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if(!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Renames a column and redefines it in one CHANGE COLUMN statement; the new name may equal
        /// the old one. The DEFAULT clause is written in every case with defaultValue appended as
        /// given, and AFTER is added only for a non-empty precedingColumn.
        /// </summary>
        public bool ChangeColumn(string databaseName, string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            cmdText.Append(" DEFAULT " + defaultValue);
            if (!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Unqualified-table variant of the rename above, with the same unconditional DEFAULT
        /// clause.
        /// </summary>
        public bool ChangeColumn(string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            cmdText.Append(" DEFAULT " + defaultValue);
            if (!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Rename with no DEFAULT clause; notNull defaults to true and the column keeps its place
        /// unless precedingColumn is given.
        /// </summary>
        public bool ChangeColumn(string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
            {
                cmdText.Append(" NOT NULL");
            }
            if (!precedingColumn.IsEmpty())
            {
                cmdText.Append(" AFTER `" + precedingColumn + "`");
            }
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Drops one column from a schema-qualified table; an OdbcException is logged and gives
        /// false, other exceptions reach the caller.
        /// </summary>
        public bool DropColumn(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP COLUMN `" + columnName + "`";
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Builds one ALTER TABLE statement with a DROP COLUMN line per name. Returns false without
        /// contacting the server when the schema or table is blank or no column names are given.
        /// </summary>
        public bool DropColumns(string databaseName, string tableName, params string[] columnNames)
        {
            if (!string.IsNullOrWhiteSpace(databaseName) && !string.IsNullOrWhiteSpace(tableName) && columnNames != null && columnNames.Length > 0)
            {
                StringBuilder cmdText = new StringBuilder("\nALTER TABLE `" + databaseName + "`.`" + tableName + "`");
                foreach(string columnName in columnNames)
                {
                    cmdText.Append("\nDROP COLUMN `" + columnName + "`");
                }

                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
                }
            }
            return false;
        }

        /// <summary>
        /// Looks the index up by name in INFORMATION_SCHEMA.STATISTICS, which has one row per
        /// indexed column, hence the EXISTS; a primary key appears there under the name PRIMARY.
        /// Errors read as false.
        /// </summary>
        public bool KeyExists(string tableName, string keyName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.STATISTICS\n    WHERE TABLE_SCHEMA = @databaseName\n    AND TABLE_NAME = @tableName\n    AND INDEX_NAME = @keyName\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName), new MySqlParameter("@keyName", keyName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Adds a unique index to a table in the shared connection's default database. An empty
        /// keyName leaves the name out so the server picks one; column names are joined with ', '
        /// exactly as given, without backticks, e.g. ("a", "b") gives ... ADD UNIQUE KEY `k` (a,
        /// b).
        /// </summary>
        public bool AddUniqueKey(string tableName, string keyName, params string[] columnNames)
        {
            StringBuilder cmdText = new StringBuilder();
            cmdText.Append("ALTER TABLE `" + tableName + "` ADD UNIQUE KEY");
            if (!keyName.IsEmpty())
            {
                cmdText.Append(" `" + keyName + "`");
            }
            if (columnNames != null && columnNames.Length > 0)
            {
                cmdText.Append(" (" + columnNames.StringJoin(", ") + ")");
            }

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Schema-qualified variant of AddUniqueKey; an empty databaseName falls back to
        /// DEFAULT_TABLE_SCHEMA.
        /// </summary>
        public bool AddDbTableUniqueKey(string databaseName, string tableName, string keyName, params string[] columnNames)
        {
            StringBuilder cmdText = new StringBuilder("ALTER TABLE `" + (!databaseName.IsEmpty() ? databaseName : DEFAULT_TABLE_SCHEMA) + "`.`" + tableName + "` ADD UNIQUE KEY");
            if (!keyName.IsEmpty())
            {
                cmdText.Append(" `" + keyName + "`");
            }
            if (columnNames != null && columnNames.Length > 0)
            {
                cmdText.Append(" (" + columnNames.StringJoin(", ") + ")");
            }

            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText.ToString());
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError(String.Format("'{0}' : {1}", cmdText, OdEx.Message));
            }
            return false;
        }

        /// <summary>
        /// Drops an index by name; in MySQL DROP KEY is a synonym of DROP INDEX.
        /// </summary>
        public bool DropKey(string tableName, string indexColumnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP KEY `" + indexColumnName + "`";
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Checks TABLE_CONSTRAINTS for a PRIMARY KEY on the table, optionally also by constraint
        /// name. MySQL names every primary key constraint PRIMARY, so keyName PRIMARY keeps the
        /// match and any other non-empty name makes the result false. Errors read as false.
        /// </summary>
        public bool PrimaryKeyExists(string tableName, string keyName = "", string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                List<MySqlParameter> sqlParams = new List<MySqlParameter> { new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@tableName", tableName) };
                StringBuilder cmdText = new StringBuilder("\nSELECT EXISTS (\n    SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS\n    WHERE CONSTRAINT_TYPE = 'PRIMARY KEY'\n    AND TABLE_SCHEMA = @databaseName\n    AND TABLE_NAME = @tableName");
                if (!keyName.IsEmpty())
                {
                    cmdText.Append("\n    AND CONSTRAINT_NAME = @keyName");
                    sqlParams.Add(new MySqlParameter("@keyName", keyName));
                }
                cmdText.Append("\n    LIMIT 1)");
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, cmdText.ToString(), sqlParams.ToArray()));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Adds a single-column primary key; the server refuses it when the table already has one,
        /// which PrimaryKeyExists can test beforehand.
        /// </summary>
        public bool AddPrimaryKey(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD CONSTRAINT PRIMARY KEY (`" + columnName + "`)";
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Removes the table's primary key; MySQL refuses this when that key is the only index on
        /// an AUTO_INCREMENT column.
        /// </summary>
        public bool DropPrimaryKey(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string cmdText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP PRIMARY KEY";
            try
            {
                MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                return true;
            }
            catch (OdbcException OdEx)
            {
                ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Matches procedure names by substring with LIKE '%name%', so sp_get also finds
        /// sp_get_user, and _ or % in the name act as wildcards. Errors read as false.
        /// </summary>
        public bool StoredProcedureExists(string procedureName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.ROUTINES\n    WHERE ROUTINE_SCHEMA = @databaseName\n    AND ROUTINE_TYPE = 'PROCEDURE'\n    AND ROUTINE_NAME LIKE CONCAT('%', @procedureName, '%')\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@procedureName", procedureName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// IF EXISTS makes an absent procedure a success; an empty name returns false without any
        /// SQL.
        /// </summary>
        public bool DropStoredProcedure(string procedureName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (!procedureName.IsEmpty())
            {
                string cmdText = "DROP PROCEDURE IF EXISTS `" + databaseName + "`.`" + procedureName + "`";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces a procedure with one command text: DROP PROCEDURE IF EXISTS, then CREATE
        /// PROCEDURE with the parameter list and the body between BEGIN and END. Each parameter
        /// entry is a full declaration such as IN p_id INT, and empty entries are filtered out. The
        /// text goes to the connector whole rather than through ExecSQL, whose split at line-final
        /// semicolons would cut the body apart. Returns false when the name or body is empty.
        /// </summary>
        public bool CreateStoredProcedure(string databaseName, string procedureName, string body, params string[] parameters)
        {
            if (!procedureName.IsEmpty() && !body.IsEmpty())
            {
                if(databaseName.IsEmpty())
                {
                    databaseName = DEFAULT_TABLE_SCHEMA;
                }
                // Example: with an empty databaseName, name p, parameters (IN a INT, empty) and
                // body SELECT a; give CREATE PROCEDURE `BrimelioMgr`.`p`(IN a INT) followed by
                // BEGIN, SELECT a; and END.
                string cmdText = "\nDROP PROCEDURE IF EXISTS `" + databaseName + "`.`" + procedureName + "`;\n\nCREATE PROCEDURE `" + databaseName + "`.`" + procedureName + "`(" + (parameters != null && parameters.Length > 0 ? parameters.Where(p => !p.IsEmpty()).StringJoin(", ") : "") + ")\nBEGIN\n" + body + "\nEND\n";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Same substring LIKE match as StoredProcedureExists, restricted to ROUTINE_TYPE FUNCTION;
        /// errors read as false.
        /// </summary>
        public bool FunctionExists(string funcName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.ROUTINES\n    WHERE ROUTINE_SCHEMA = @databaseName\n    AND ROUTINE_TYPE = 'FUNCTION'\n    AND ROUTINE_NAME LIKE CONCAT('%', @funcName, '%')\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@funcName", funcName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Same pattern as DropStoredProcedure, for a stored function.
        /// </summary>
        public bool DropFunction(string funcName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (!funcName.IsEmpty())
            {
                string cmdText = "DROP FUNCTION IF EXISTS `" + databaseName + "`.`" + funcName + "`";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Builds DROP FUNCTION IF EXISTS followed by CREATE FUNCTION with the filtered parameter
        /// list and the body between BEGIN and END, sent as one command text as
        /// CreateStoredProcedure does; an empty databaseName falls back to DEFAULT_TABLE_SCHEMA.
        /// </summary>
        public bool CreateFunction(string databaseName, string funcName, string body, params string[] parameters)
        {
            if (!funcName.IsEmpty() && !body.IsEmpty())
            {
                if(databaseName.IsEmpty())
                {
                    databaseName = DEFAULT_TABLE_SCHEMA;
                }
                string cmdText = "\nDROP FUNCTION IF EXISTS `" + databaseName + "`.`" + funcName + "`;\n\nCREATE FUNCTION `" + databaseName + "`.`" + funcName + "`(" + (parameters != null && parameters.Length > 0 ? parameters.Where(p => !p.IsEmpty()).StringJoin(", ") : "") + ")\nBEGIN\n" + body + "\nEND\n";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Substring LIKE match on trigger names within the schema, in the same way as the routine
        /// checks; errors read as false.
        /// </summary>
        public bool TriggerExists(string triggerName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                string checkSql = "\nSELECT EXISTS (\n    SELECT 1\n    FROM INFORMATION_SCHEMA.`TRIGGERS`\n    WHERE TRIGGER_SCHEMA = @databaseName\n    AND TRIGGER_NAME LIKE CONCAT('%', @triggerName, '%')\n    LIMIT 1)";
                return Convert.ToBoolean(MySqlHelper.ExecuteScalar(this.connection, checkSql,
                                            new MySqlParameter("@databaseName", databaseName), new MySqlParameter("@triggerName", triggerName)));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Drops a trigger by name with IF EXISTS; an empty name returns false without any SQL.
        /// </summary>
        public bool DropTrigger(string triggerName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (!triggerName.IsEmpty())
            {
                string cmdText = "DROP TRIGGER IF EXISTS `" + databaseName + "`.`" + triggerName + "`";
                try
                {
                    MySqlHelper.ExecuteNonQuery(this.connection, cmdText);
                    return true;
                }
                catch (OdbcException OdEx)
                {
                    ServerLog.LogError("'" + cmdText + "' : " + OdEx.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs a schema-creation script on a separate connection with no default database, so the
        /// script can create and select its own schemas even when the configured one does not exist
        /// yet. Statements are split at lines ending in ';' with whole-line -- comments dropped; a
        /// failing statement is logged with its SQL and the script goes on. Returns true once the
        /// whole script has been read, even if some statements failed, and false for an empty
        /// script, an unparsable connection string or a failure to connect.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool ExecCreateScript(string sqlScript)
        {
            if (sqlScript.IsEmpty())
            {
                ServerLog.LogError("Empty or invalid SQL table creation script specified.");
                return false;
            }

            MySqlConnectionStringBuilder csBuilder = null;

            // Init connection info without a default database
            try
            {
                csBuilder = new MySqlConnectionStringBuilder(MgrSettings.Instance.DBConnectionString);
                // The builder accepts initial catalog as another name for the database setting, so
                // both keys are checked and removed.
                if (csBuilder.ContainsKey("database"))
                {
                    csBuilder.Remove("database");
                }
                if (csBuilder.ContainsKey("initial catalog"))
                {
                    csBuilder.Remove("initial catalog");
                }

                ServerLog.LogDebug("Connection string: " + MaskPassword(csBuilder.ConnectionString));
                if (ServerLog.DebugLogging)
                {
                    foreach (string key in csBuilder.Keys)
                    {
                        // Keys containing password, or named pwd, are masked in the per-key debug
                        // dump.
                        bool isPassword = key.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0 || key.Equals("pwd", StringComparison.OrdinalIgnoreCase);
                        ServerLog.LogDebug(String.Format("{0}: {1}", key, isPassword ? (object)"********" : csBuilder[key]));
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Failed to load database connection string. (" + ex.Message + ")");
                return false;
            }

            try
            {
                using (MySqlConnection conn = new MySqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();

                    // If Open returns without reaching the Open state, the method falls through to
                    // the final false.
                    if (conn.State == ConnectionState.Open)
                    {
                        using (StringReader cmdReader = new StringReader(sqlScript))
                        {
                            StringBuilder cmdText = new StringBuilder();
                            string line = string.Empty;
                            while ((line = cmdReader.ReadLine()) != null)
                            {
                                if (line.StartsWith("--"))
                                    continue;

                                cmdText.Append(line);
                                if (line.EndsWith(";"))
                                {
                                    try
                                    {
                                        MySqlHelper.ExecuteNonQuery(conn, cmdText.ToString());
                                    }
                                    catch (Exception xcp)
                                    {
                                        ServerLog.LogException(xcp, true, "SQL table creation script execution failed.");
                                        ServerLog.LogDebug(Level.Error, string.Format("Faulting SQL: \"{0}\"", cmdText));
                                    }
                                    finally
                                    {
                                        // Cleared in finally so a failed statement's text is not
                                        // prepended to the next one.
                                        cmdText.Clear();
                                    }
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception xcp)
            {
                ServerLog.LogException(xcp, true, "SQL table creation script execution failed.");
            }
            return false;
        }
        #endregion // Public Methods

        #region IDisposable Implementation
        /// <summary>
        /// Only closes the shared connection; the instance stays in g_instance, and the next read
        /// of Instance finds it disconnected and calls Open again, which clears CloseInitiated,
        /// unless DBAdmin reports a stop.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }
        #endregion // IDisposable Implementation
    } // DBConnection class
} // Brimelio.Manager.Server.Data namespace
