using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// The constructor is private and only Instance calls it, so there is exactly one object and
    /// every caller shares its fields: both connection string builders, the kept connection, the
    /// cancellation source, the reconnect flag and the connection event.
    /// </summary>
    public class DBConnection : IDisposable
    {
        /// <summary>
        /// Caps the retry loop in Open; a failed service restart inside the loop breaks out before
        /// the cap is reached.
        /// </summary>
        private const int MAX_CONNECT_ATTEMPTS = 3;
        /// <summary>
        /// Forced as the Database of both builders and used as the default databaseName throughout;
        /// AddIndex, AddPrimaryKey with a column list, VerifyPrimaryKey, VerifyIndex and
        /// ReadIndexInfo hard-code it. DDL that names a table without a schema resolves here too,
        /// through the connection's default database.
        /// </summary>
        public const string DEFAULT_TABLE_SCHEMA = "BrimelioMgr";

        /// <summary>
        /// Table engines, named as MySQL names them.
        /// </summary>
        public enum DBEngine { InnoDB, MyISAM, MEMORY }

        /// <summary>
        /// Column types, named as MySQL names them.
        /// </summary>
        public enum SQLDataType { TINYINT, SMALLINT, INT, BIGINT, VARCHAR, CHAR, TEXT, MEDIUMTEXT, DATETIME, TIMESTAMP, JSON }

        /// <summary>
        /// Builder behind ConnectionString. Open reads Server and Database from it for its log line
        /// and may remove its database key after a failed try; LogConnectionStats reads the pool
        /// bounds from it.
        /// </summary>
        private MySqlConnectionStringBuilder csBuilder;
        /// <summary>
        /// Builder behind ScalarConnectionString, kept separate so the short timeouts and smaller
        /// pool never change the general string.
        /// </summary>
        private MySqlConnectionStringBuilder csScalarBuilder;
        /// <summary>
        /// The one connection this object keeps open. The command helpers don't run on it; its
        /// StateChange events drive ConnectionEstablished and reconnection, and ReadIndexInfo
        /// queries through it.
        /// </summary>
        private MySqlConnection connection;
        /// <summary>
        /// Created on demand. Close cancels it, which ends any WaitForConnection wait; because Open
        /// creates a source only when the field is null, a cancelled source stays in place and Open
        /// keeps returning false before any connect try.
        /// </summary>
        private CancellationTokenSource cancelSource;

        /// <summary>
        /// Filled on the first read of Instance and not cleared by anything in this class.
        /// </summary>
        private static DBConnection g_instance = null;
        /// <summary>
        /// Parses one index column spec: optional backticks around a name of letters, digits and
        /// underscores, an optional (length) prefix and an optional ASC or DESC, with spaces
        /// allowed around the parts. Matching ignores case. Example: '`Host`(32) desc' yields name
        /// Host, len 32 and dir desc.
        /// </summary>
        private static readonly Regex ColSpecRx = new Regex(@"^\s*`?(?<name>[A-Za-z0-9_]+)`?\s*(\((?<len>\d+)\))?\s*(?<dir>ASC|DESC)?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Both getter and setter apply the same fixed options on top of the source string, so a
        /// Database, pool size or timeout written in the settings string is overridden by the
        /// values below.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // An empty builder, as left by the setter given an empty value, counts like a
                // missing one, so this read falls back to the settings string.
                if (csBuilder == null || csBuilder.ConnectionString.IsEmpty())
                {
                    MgrSettings mgrSettings = MgrSettings.Instance;

                    csBuilder = new MySqlConnectionStringBuilder(mgrSettings.DBConnectionString);
                    // Always the fixed schema; the helpers that write table names without a schema
                    // depend on this default database.
                    csBuilder.Database = DEFAULT_TABLE_SCHEMA;
                    // With TreatTinyAsBoolean off, TINYINT(1) columns come back as integers rather
                    // than bool, so reads and Convert calls on such columns see 0 and 1.
                    csBuilder.TreatTinyAsBoolean = false;
                    // AllowUserVariables lets statements and scripts use @name session variables
                    // without the driver rejecting them as undefined parameters.
                    csBuilder.AllowUserVariables = true;
                    // Pool of 5 to 200 sessions; a pooled session older than 900 seconds (15
                    // minutes) is discarded when returned instead of reused, and opening gives up
                    // after 30 seconds.
                    csBuilder.Pooling = true;
                    csBuilder.MinimumPoolSize = 5;
                    csBuilder.MaximumPoolSize = 200;
                    csBuilder.ConnectionLifeTime = 900;
                    csBuilder.ConnectionTimeout = 30;
                    csBuilder.SslMode = MySqlSslMode.None;
                    // Mono's WCF leaves an ambient transaction on a thread that opens a channel (its
                    // transaction-flow element); the data layer uses none, so it never enlists.
                    csBuilder.AutoEnlist = false;

                    // Insert at index 0 puts each added version ahead of TLSv1.2, so the joined
                    // text lists versions oldest first, comma-separated.
                    var l = new List<string>() { "TLSv1.2" };
                    if (mgrSettings.AllowTls11)
                        l.Insert(0, "TLSv1.1");
                    if (mgrSettings.AllowTls11)
                        l.Insert(0, "TLSv1.0");

                    csBuilder.TlsVersion = l.StringJoin(",");
                }
                return csBuilder.ConnectionString;
            }
            // Parsing happens before the field is replaced, so an unparseable value throws before
            // assignment and leaves the previous builder in place; every exception here is
            // swallowed, so a bad string is not reported to the caller.
            set 
            {
                try
                {
                    if (!value.IsEmpty())
                    {
                        MgrSettings mgrSettings = MgrSettings.Instance;

                        csBuilder = new MySqlConnectionStringBuilder(value);
                        csBuilder.Database = DEFAULT_TABLE_SCHEMA;
                        csBuilder.TreatTinyAsBoolean = false;
                        csBuilder.AllowUserVariables = true;
                        csBuilder.Pooling = true;
                        csBuilder.MinimumPoolSize = 5;
                        csBuilder.MaximumPoolSize = 200;
                        csBuilder.ConnectionLifeTime = 900;
                        csBuilder.ConnectionTimeout = 30;
                        csBuilder.SslMode = MySqlSslMode.None;
                        csBuilder.AutoEnlist = false;

                        var l = new List<string>() { "TLSv1.2" };
                        if (mgrSettings.AllowTls11)
                            l.Insert(0, "TLSv1.1");
                        if (mgrSettings.AllowTls11)
                            l.Insert(0, "TLSv1.0");

                        csBuilder.TlsVersion = l.StringJoin(",");

                        // Logs a copy with Password replaced, so the live builder keeps the real
                        // password.
                        ServerLog.LogDebug(Level.All, "Connection String: " + new MySqlConnectionStringBuilder(csBuilder.ConnectionString) { Password = "*****" }.ConnectionString);
                    }
                    else
                        csBuilder.Clear();
                }
                catch { }
            }
        }

        /// <summary>
        /// Used by ExecuteScalar, ExecuteScalar_ST, the Exists lookups and the single-value column
        /// reads. Same source string and forced schema as ConnectionString, but up to 100 pooled
        /// sessions, a 5-second default command timeout, a 15-second connect timeout and
        /// ConnectionLifeTime 0, which puts no age limit on pooled sessions. Because its text
        /// differs from the general string, the driver pools its sessions separately.
        /// </summary>
        protected string ScalarConnectionString
        {
            get
            {
                if (csScalarBuilder == null || csScalarBuilder.ConnectionString.IsEmpty())
                {
                    MgrSettings mgrSettings = MgrSettings.Instance;

                    csScalarBuilder = new MySqlConnectionStringBuilder(mgrSettings.DBConnectionString);
                    csScalarBuilder.Database = DEFAULT_TABLE_SCHEMA;
                    csScalarBuilder.TreatTinyAsBoolean = false;
                    csScalarBuilder.AllowUserVariables = true;
                    csScalarBuilder.MaximumPoolSize = 100;
                    // A command that doesn't set its own timeout is cut off after 5 seconds and
                    // surfaces as an exception, which the callers turn into null or false.
                    csScalarBuilder.DefaultCommandTimeout = 5;
                    csScalarBuilder.ConnectionTimeout = 15;
                    csScalarBuilder.ConnectionLifeTime = 0;
                    csScalarBuilder.SslMode = MySqlSslMode.None;
                    csScalarBuilder.AutoEnlist = false;

                    var l = new List<string>() { "TLSv1.2" };
                    if (mgrSettings.AllowTls11)
                        l.Insert(0, "TLSv1.1");
                    if (mgrSettings.AllowTls11)
                        l.Insert(0, "TLSv1.0");

                    csScalarBuilder.TlsVersion = l.StringJoin(",");
                }
                return csScalarBuilder.ConnectionString;
            }
            // Same parse, override and swallow rules as the ConnectionString setter, using the
            // scalar settings.
            set
            {
                try
                {
                    if (!value.IsEmpty())
                    {
                        MgrSettings mgrSettings = MgrSettings.Instance;

                        csScalarBuilder = new MySqlConnectionStringBuilder(value);
                        csScalarBuilder.Database = DEFAULT_TABLE_SCHEMA;
                        csScalarBuilder.TreatTinyAsBoolean = false;
                        csScalarBuilder.AllowUserVariables = true;
                        csScalarBuilder.MaximumPoolSize = 100;
                        csScalarBuilder.DefaultCommandTimeout = 5;
                        csScalarBuilder.ConnectionTimeout = 15;
                        csScalarBuilder.ConnectionLifeTime = 0;
                        csScalarBuilder.SslMode = MySqlSslMode.None;
                        csScalarBuilder.AutoEnlist = false;

                        var l = new List<string>() { "TLSv1.2" };
                        if (mgrSettings.AllowTls11)
                            l.Insert(0, "TLSv1.1");
                        if (mgrSettings.AllowTls11)
                            l.Insert(0, "TLSv1.0");

                        csScalarBuilder.TlsVersion = l.StringJoin(",");

                        ServerLog.LogDebug(Level.All, "Connection String: " + new MySqlConnectionStringBuilder(csScalarBuilder.ConnectionString) { Password = "*****" }.ConnectionString);
                    }
                    else
                        csScalarBuilder.Clear();
                }
                catch { }
            }
        }

        /// <summary>
        /// True only while the kept connection exists and reports Open; the pooled sessions the
        /// command helpers use have no effect on it.
        /// </summary>
        public bool Connected => connection != null && connection.State == System.Data.ConnectionState.Open;

        /// <summary>
        /// Once Close has cancelled the source, this token is already cancelled, so a wait on it
        /// throws OperationCanceledException at once.
        /// </summary>
        private CancellationToken CancelToken
        {
            get
            {
                if (cancelSource == null)
                {
                    cancelSource = new CancellationTokenSource();
                }
                return cancelSource.Token;
            }
        }

        /// <summary>
        /// Set by Close before it closes the connection and cleared by Open before each try. While
        /// set, the StateChange handler doesn't reopen and WaitForConnection returns false without
        /// waiting.
        /// </summary>
        private bool CloseInitiated { get; set; } = false;
        /// <summary>
        /// Manual-reset, so it stays set for as long as the kept connection is up and every waiter
        /// passes straight through; the state handler resets it on Closed or Broken.
        /// </summary>
        private ManualResetEventSlim ConnectionEstablished = new ManualResetEventSlim(false);

        /// <summary>
        /// Every read, not just the first, calls Open when the kept connection is down and no stop
        /// is under way, so a read can block for Open's whole retry cycle. The object is returned
        /// even when Open failed; callers that need a live link check Connected.
        /// </summary>
        public static DBConnection Instance
        {
            get
            {
                if (g_instance == null)
                {
                    // The constructor only parses the connection string; the Open call below makes
                    // the first connection.
                    g_instance = new DBConnection();
                }

                if (!g_instance.Connected)
                {
                    if (!DBAdmin.StopInitiated && !DBAdmin.ServiceStopping)
                    {
                        g_instance.Open();
                    }
                }
                return g_instance;
            }
        }

        #region construct/open/close/dispose

        /// <summary>
        /// Goes through the ConnectionString setter, so the settings string is parsed, the fixed
        /// options applied and the masked string logged.
        /// </summary>
        private DBConnection()
        {
            this.ConnectionString = MgrSettings.Instance.DBConnectionString;
        }

        /// <summary>
        /// Open is synchronized on this object, so when this event fires on another thread it waits
        /// for any Open or Close in progress before reconnecting.
        /// </summary>
        private void connection_StateChange(object sender, StateChangeEventArgs e)
        {
            ServerLog.LogDebug(Level.All, $"MySqlConnection State: {e.CurrentState}{(CloseInitiated ? " (command)" : "")}");
            switch (e.CurrentState)
            {
                case ConnectionState.Open:
                    // Releases every thread blocked in WaitForConnection.
                    ConnectionEstablished.Set();
                    break;
                case ConnectionState.Closed:
                case ConnectionState.Broken:
                    {
                        // Reset first, so a command that fails from now on blocks in
                        // WaitForConnection until a reconnect succeeds.
                        ConnectionEstablished.Reset();

                        // Close sets the flag before it closes the connection, so its own Closed
                        // event doesn't start a reconnect.
                        if (!CloseInitiated)
                        {
                            Open();
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Synchronized locks this object for the whole call, including the sleeps and the connect
        /// timeouts, so only one thread connects at a time while Close, other Open calls and the
        /// state handler wait. Returns true only when the kept connection ends up Open; false when
        /// a stop is under way, Close has cancelled the token, the string can't be read or every
        /// try fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Open(string connString = null)
        {
            // A non-empty connString replaces the current string through the setter, with the same
            // fixed options; without one the existing builder is reused.
            if (!connString.IsEmpty())
            {
                this.ConnectionString = connString;
            }

            // Already open: nothing to do, so repeated Instance reads cost only this check.
            if (this.Connected)
            {
                return true;
            }

            // Close here also cancels the token, so later Open calls return false at the
            // cancellation check even after the stop flags clear.
            if ((DBAdmin.StopInitiated || DBAdmin.ServiceStopping))
            {
                Close();
                return false;
            }

            if (cancelSource == null)
                cancelSource = new CancellationTokenSource();
            else
                if (cancelSource.IsCancellationRequested)
                    return false;

            // Reading ConnectionString here rebuilds csBuilder if it is missing, so the next block
            // can read Server and Database from it.
            ServerLog.LogDebug("Connection string: " + new MySqlConnectionStringBuilder(this.ConnectionString) { Password = "*****" }.ConnectionString);

            var db = string.Empty;

            try
            {
                // Example: server db1 with the fixed schema gives 'db1:BrimelioMgr'; once the
                // database key has been removed after a failed try, just 'db1'.
                db = csBuilder.Server + (!csBuilder.Database.IsEmpty() ? ":" + csBuilder.Database : "");
                ServerLog.LogMessage("Connecting to database " + db + " ...");
            }
            catch (Exception e)
            {
                ServerLog.LogError($"Failed to load database connection string. ({e.Message})");

                return false;
            }

            // Up to MAX_CONNECT_ATTEMPTS tries. Only an OdbcException or MySqlException leads to
            // another try; any other exception closes and returns false at once. A try that opens without error but
            // is not Open afterwards moves straight to the next one with no pause. With the 30
            // second connect timeout, three failing tries take about 3 × (30 s + 1 s) ≈ 93
            // seconds, all while holding the instance lock.
            for (int i = 0; i < MAX_CONNECT_ATTEMPTS; i++)
            {
                try
                {
                    if (DBAdmin.StopInitiated || DBAdmin.ServiceStopping)
                    {
                        Close();
                        return false;
                    }

                    // Cleared before each try so the handler attached below reconnects if this
                    // connection later drops.
                    CloseInitiated = false;

                    // Each try builds a new connection object from the current string, so a
                    // database key removed after the previous try already applies here.
                    connection = new MySqlConnection(this.ConnectionString);
                    connection.Open();
                    // Subscribed only after Open returns, so the opening transition never reaches
                    // the handler; the Connected check below sets ConnectionEstablished for that
                    // case instead.
                    connection.StateChange += connection_StateChange;

                    // Adds one second to every successful connect, with the instance lock still
                    // held.
                    Thread.Sleep(1000);

                    ServerLog.LogDebug($"DataSource: {connection.DataSource}\r\nDatabase: {connection.Database}\r\nServerVersion: {connection.ServerVersion}\r\nState: {connection.State}");

                    if (Connected)
                    {
                        ConnectionEstablished.Set();
                        // A Database equal to the text 'null' is left out of the message.
                        ServerLog.LogMessage("Successfully connected to database" + (connection.Database != "null" ? $" '{connection.Database}'" : "") + " on " + connection.DataSource);
                        return true;
                    }
                }
                catch (Exception ex) when (ex is OdbcException || ex is MySqlException)
                {
                    ServerLog.LogException(ex);

                    // On ODBC native error 1049 the database key is removed from csBuilder; the
                    // next try rereads ConnectionString, which still has text and so isn't
                    // rebuilt, and connects with no default database. The key stays removed for
                    // later connects too.
                    if (ex is OdbcException odbcEx)
                    foreach (OdbcError odbcErr in odbcEx.Errors)
                    {
                        if (odbcErr.NativeError == 1049)
                        {
                            //Database not found
                            if (csBuilder.ContainsKey("database"))
                            {
                                csBuilder.Remove("database");
                                break;
                            }
                        }
                    }

                    // Before the next try: a stop in progress ends with Close and false; if
                    // DBAdmin reports the service stopped, a restart is attempted, and a failed
                    // restart breaks out to the maximum-attempts path below.
                    try
                    {
                        if (DBAdmin.StopInitiated || DBAdmin.ServiceStopping)
                        {
                            Close();
                            return false;
                        }
                        else if (DBAdmin.ServiceStopped)
                        {
                            ServerLog.LogWarning("Attempting to restart MySQL service...");

                            if (!DBAdmin.Start())
                                break;
                        }
                    }
                    catch (Exception sex)
                    {
                        // An exception from the stop checks or the restart ends the whole connect
                        // instead of retrying.
                        ServerLog.LogException(sex, false);
                        Close();
                        return false;
                    }

                    Thread.Sleep(1000);
                    ServerLog.LogWarning("Attempting to reconnect...");
                    continue;
                }
                catch (Exception ex)
                {
                    // Close cancels the token, so after this path later Open calls also return
                    // false at the cancellation check.
                    ServerLog.LogException(ex);
                    Close();
                    return false;
                }
            }

            // Reached by running out of tries or by a failed service restart; the Close below also
            // cancels the token, so this object doesn't reconnect afterwards.
            ServerLog.LogError("Database connection failed : Reached maximum reconnection attempts.");
            Close();
            return false;
        }

        /// <summary>
        /// Used by the retry loops of the command, reader and scalar methods: true means run the
        /// statement again, false means log and give up. It discards pooled sessions, logs pool
        /// statistics, then blocks with no timeout until ConnectionEstablished is set by the state
        /// handler or Open, or Close cancels the token. Because the event stays set while the kept
        /// connection is open, a failure that didn't break that connection passes straight through
        /// and the caller reruns after one second.
        /// </summary>
        private bool WaitForConnection()
        {
            // Once Close has run, it never waits, so callers stop retrying.
            if (!CloseInitiated)
            {
                try
                {
                    // Clearing every pool throws away sessions opened before the failure, so the
                    // rerun statement gets a freshly opened session.
                    MySqlConnection.ClearAllPools();

                    LogConnectionStats();

                    ServerLog.LogWarning("Waiting for connection...");

                    // A cancellation from Close throws OperationCanceledException, which the catch
                    // below turns into false.
                    ConnectionEstablished.Wait(CancelToken);

                    Thread.Sleep(1000);
                    ServerLog.LogWarning("DB connection restablished.");

                    return true;
                }
                catch (OperationCanceledException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Diagnostics only: opens a throwaway session from the general string and logs its state,
        /// the configured pool bounds and the server's thread status rows. Every error, including a
        /// failed connect, is swallowed, so it never throws into the caller's catch block.
        /// </summary>
        private void LogConnectionStats()
        {
            try
            {
                using (var temp = new MySqlConnection(this.ConnectionString))
                {
                    temp.Open();
                    ServerLog.LogDebug(Level.All, $"Connection String: {temp.ConnectionString}");
                    ServerLog.LogDebug(Level.All, $"Connection State: {temp.State}");
                    ServerLog.LogDebug(Level.All, $"Max Pool Size: {csBuilder.MaximumPoolSize}, Min Pool Size: {csBuilder.MinimumPoolSize}");

                    // SHOW STATUS LIKE 'Threads%' returns name and value rows such as
                    // Threads_connected, logged one per line.
                    using (var rdr = MySqlConnectorHelper.ExecuteReader(temp, "SHOW STATUS LIKE 'Threads%';"))
                    {
                        while (rdr != null && rdr.HasRows && rdr.Read())
                        {
                            ServerLog.LogDebug(Level.All, $"{rdr["Variable_name"]}: {rdr["Value"]}");
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Synchronized with Open, so it waits for a connect in progress to end. Order matters: the
        /// flag is set before the connection closes so the resulting Closed event doesn't reopen,
        /// and the token is cancelled so blocked WaitForConnection calls return false. Every
        /// exception is swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Close()
        {
            try
            {
                CloseInitiated = true;

                cancelSource?.Cancel();

                // Only a connection that isn't already Closed is closed and the field set to null.
                if (connection != null && connection.State != System.Data.ConnectionState.Closed)
                {
                    connection.Close();
                    connection = null;
                    ServerLog.LogMessage("Database connection closed.");
                }
            }
            catch { }
        }

        #endregion

        #region exec sql / commands / queries

        /// <summary>
        /// Goes through ExecuteScalar and its retry rules. A server with no default schema returns
        /// SQL NULL, which arrives as DBNull; that and a failed query, which returns null, both
        /// give an empty string.
        /// </summary>
        public string GetCurrentDbName()
        {
            object result = ExecuteScalar("SELECT DATABASE();");

            if (result != null && !result.Equals(Convert.DBNull))
            {
                ServerLog.LogDebug(Level.All, $"Current DB: {result}");

                return result as string;
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits a script into statements by line: lines starting with -- are dropped, the rest
        /// accumulate until a line ends with ';', and the collected text runs as one command on a
        /// session from ConnectionString. 'SELECT 1; ' with a trailing space doesn't end a
        /// statement, so it joins the next one, and text after the last such line never runs. The
        /// first failure throws out, leaving earlier statements applied.
        /// </summary>
        private void ExecSQL(System.IO.TextReader reader)
        {
            var sb = new StringBuilder();
            string line = string.Empty;

            while ((line = reader.ReadLine()) != null)
            {
                // Only a line starting exactly with -- is skipped; an indented comment line, or --
                // after code on the same line, stays in the statement text.
                if (!line.StartsWith("--"))
                {
                    sb.AppendLine(line);

                    if (line.EndsWith(";"))
                    {
                        MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, sb.ToString());
                        sb.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// string.Format runs only when format arguments are given, so braces in a plain command
        /// pass through unchanged but must be doubled when arguments are supplied; a bad format
        /// throws FormatException, which is logged and returns false. There is no reconnect wait
        /// here, unlike ExecuteCommand.
        /// </summary>
        public bool ExecSQL(string cmdOrFormat, params object[] formatParams)
        {
            try
            {
                using (var scriptReader = new System.IO.StringReader(
                    (formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat)))
                {
                    ExecSQL(scriptReader);
                }
                return true;
            }
            catch (MySqlException ex)
            {
                // Both catches log and return false; statements that ran before the failure stay
                // applied.
                ServerLog.LogException(ex);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }

            return false;
        }

        /// <summary>
        /// Same line rules as ExecSQL; a missing or unreadable file throws inside the try and
        /// returns false after logging.
        /// </summary>
        public bool ExecSQLFile(string filePath)
        {
            try
            {
                using (var scriptReader = new System.IO.StreamReader(filePath))
                {
                    ExecSQL(scriptReader);
                }
                return true;
            }
            catch (MySqlException ex)
            {
                ServerLog.LogException(ex);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }

            return false;
        }

        /// <summary>
        /// Returns the affected-row count from MySqlConnectorHelper. A failure and a stopped
        /// service both return 0, the same as a statement that changed no rows, so the value alone
        /// can't tell them apart. A MySqlException is only logged here; a rerun after
        /// WaitForConnection happens only for an ODBC error whose first SQLSTATE is 08S01, thrown
        /// directly or as an inner exception.
        /// </summary>
        public int ExecuteCommand_ST(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand_ST");

            // Each pass runs the statement once; continue after a successful wait reruns it, and
            // every other path reaches the break and returns 0. The loop counts no attempts, so
            // reruns go on while the error and the successful wait keep repeating.
            while (true)
            {
                try
                {
                    // With the service not running nothing executes and nothing throws, so the
                    // loop breaks and 0 is returned.
                    if (DBAdmin.ServiceRunning)
                        return MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    // Only the first error in the collection is checked; any other SQLSTATE is
                    // logged without a rerun.
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    // An InvalidOperationException wrapping an ODBC error gets the same 08S01 test
                    // as a direct one; any other is logged as it stands.
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    // Catches every remaining exception type, again unwrapping one level of ODBC
                    // inner exception for the 08S01 test.
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return 0;
        }

        /// <summary>
        /// The values are spliced into the SQL text by string.Format and the command runs without
        /// parameters, so any quoting the values need must already be in the format text.
        /// </summary>
        public int ExecuteCommandF_ST(string cmdOrFormat, params object[] formatParams)
        {
            return this.ExecuteCommand_ST((formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat), null);
        }
        
        /// <summary>
        /// Async form of ExecuteCommand_ST with the same catches, rerun rules and 0 result; only
        /// the statement itself is awaited.
        /// </summary>
        public async Task<int> ExecuteCommandAsync_ST(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand_ST");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return await MySqlConnectorHelper.ExecuteNonQueryAsync(this.ConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return 0;
        }
        
        /// <summary>
        /// Same loop as ExecuteCommand_ST, plus a rerun for a MySqlException with ErrorCode
        /// 0x80004005 when WaitForConnection succeeds. Any other MySqlException, and that one when
        /// the wait fails, logs pool and thread statistics before the exception itself. 0 on
        /// failure or a stopped service.
        /// </summary>
        public int ExecuteCommand(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    // ErrorCode is an int; the cast to uint lets it equal the hex constant, whose
                    // value 2,147,500,037 is above int.MaxValue.
                    if ((uint)mex.ErrorCode == 0x80004005)
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : {mex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    LogConnectionStats();

                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return 0;
        }
        
        /// <summary>
        /// Async form of ExecuteCommand. Here a MySqlException without the 0x80004005 code is
        /// logged as a warning rather than through LogException, and pool statistics are logged
        /// after both kinds; the result is still 0 on failure.
        /// </summary>
        public async Task<int> ExecuteCommandAsync(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteCommand");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return await MySqlConnectorHelper.ExecuteNonQueryAsync(this.ConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    if ((uint)mex.ErrorCode == 0x80004005)
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : {mex.Message}");

                        if (WaitForConnection())
                            continue;
                    }
                    else
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (MySqlException) {mex.Message}");

                    LogConnectionStats();
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return 0;
        }

        /// <summary>
        /// Format-then-run variant of ExecuteCommand; the explicit null makes sqlParams null rather
        /// than an empty array.
        /// </summary>
        public int ExecuteCommandF(string cmdOrFormat, params object[] formatParams)
        {
            return this.ExecuteCommand((formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat), null);
        }

        /// <summary>
        /// Runs the insert on a connection of its own, not through the helper, so LastInsertedId is
        /// read from the command that did the insert. Returns that id cast to int when at least one
        /// row changed; -1 when none changed, the service isn't running or the statement failed. A
        /// MySqlException has no code test here and goes to the general catch with no rerun.
        /// </summary>
        public int ExecuteInsert(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteInsert");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                    {
                        using (var temp = new MySqlConnection(this.ConnectionString))
                        {
                            temp.Open();

                            // The state check guards the command; if the connection isn't Open
                            // nothing runs and the loop ends with -1.
                            if (temp.State == System.Data.ConnectionState.Open)
                            {
                                MySqlCommand cmd = temp.CreateCommand();
                                cmd.CommandText = cmdText;

                                if (sqlParams != null && sqlParams.Length > 0)
                                    cmd.Parameters.AddRange(sqlParams);

                                // The count is positive only if a row changed: an INSERT IGNORE
                                // that skipped a duplicate key affects 0 rows and yields -1
                                // without any error.
                                if (cmd.ExecuteNonQuery() > 0)
                                {
                                    // The stored id changes only for a positive value, so
                                    // GetLastInsertId keeps the previous id after an insert that
                                    // produced none.
                                    if (cmd.LastInsertedId > 0)
                                        MySqlConnectorHelper.LastInsertedId = cmd.LastInsertedId;
                                    // An id above int.MaxValue (2,147,483,647) doesn't fit; in the
                                    // default unchecked context 3,000,000,000 becomes
                                    // -1,294,967,296.
                                    return (int)cmd.LastInsertedId;
                                }
                            }
                        }
                    }
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return -1;
        }

        /// <summary>
        /// Format-then-run variant of ExecuteInsert; values are spliced into the text and no
        /// parameters are sent.
        /// </summary>
        public int ExecuteInsertF(string cmdOrFormat, params object[] formatParams)
        {
            return this.ExecuteInsert((formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat), null);
        }

        /// <summary>
        /// Returns an open reader from the helper, or null when the service isn't running or the
        /// query failed, so callers test for null, as the column helpers do, and dispose the reader
        /// when done. Rerun rules match ExecuteCommand, including the 0x80004005 MySqlException
        /// case.
        /// </summary>
        public MySqlDataReader ExecuteReader(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteReader");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return MySqlConnectorHelper.ExecuteReader(this.ConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    if ((uint)mex.ErrorCode == 0x80004005)
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : {mex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    LogConnectionStats();

                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return null;
        }

        /// <summary>
        /// Format-then-run variant of ExecuteReader; the same null result on failure applies.
        /// </summary>
        public MySqlDataReader ExecuteReaderF(string cmdOrFormat, params object[] formatParams)
        {
            return this.ExecuteReader((formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat), null);
        }

        /// <summary>
        /// First column of the first row, read over the scalar string with its 5-second command
        /// timeout. null means failure or a stopped service, while SQL NULL arrives as DBNull,
        /// which is why GetCurrentDbName tests for both. Rerun rules match ExecuteCommand.
        /// </summary>
        public object ExecuteScalar(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteScalar");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    if ((uint)mex.ErrorCode == 0x80004005)
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : {mex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    LogConnectionStats();

                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return null;
        }

        /// <summary>
        /// Format-then-run variant of ExecuteScalar.
        /// </summary>
        public object ExecuteScalarF(string cmdOrFormat, params object[] formatParams)
        {
            return this.ExecuteScalar((formatParams != null && formatParams.Length > 0 ? string.Format(cmdOrFormat, formatParams) : cmdOrFormat), null);
        }

        /// <summary>
        /// Same connection string, rerun rules, logging and results as ExecuteScalar.
        /// </summary>
        public object ExecuteScalar_ST(string cmdText, params MySqlParameter[] sqlParams)
        {
            string caller = CallerInfo.GetCallerTypeAndMethod("ExecuteScalar");

            while (true)
            {
                try
                {
                    if (DBAdmin.ServiceRunning)
                        return MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, cmdText, sqlParams);
                }
                catch (MySqlException mex)
                {
                    if ((uint)mex.ErrorCode == 0x80004005)
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : {mex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    LogConnectionStats();

                    ServerLog.LogException(mex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (OdbcException oex)
                {
                    if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                    {
                        ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {oex.Message}");

                        if (WaitForConnection())
                            continue;
                    }

                    ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (InvalidOperationException ioe)
                {
                    if (ioe.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {ioe.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(ioe, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }
                catch (Exception e)
                {
                    if (e.InnerException is OdbcException oex)
                    {
                        if (oex.Errors[0] != null && oex.Errors[0].SQLState == "08S01")
                        {
                            ServerLog.LogWarning($"[Caller: {caller}] Command: '{cmdText}' Failed : (OdbcException) {e.Message}");

                            if (WaitForConnection())
                                continue;
                        }

                        ServerLog.LogException(oex, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                    }
                    else
                        ServerLog.LogException(e, ServerLog.DebugLogging, $"[Caller: {caller}] Command: '{cmdText}' Failed");
                }

                break;
            }

            return null;
        }

        /// <summary>
        /// An insert that returned -1 or produced no id leaves the stored value as it was, and the
        /// cast to int wraps ids above int.MaxValue the same way ExecuteInsert does.
        /// </summary>
        public int GetLastInsertId()
        {
            // Each statement runs on a pooled session of its own, where LAST_INSERT_ID() would not
            // see an earlier insert; the id kept from the last insert on this thread is read instead.
            return (int)MySqlConnectorHelper.LastInsertedId;
        }

        /// <summary>
        /// EXISTS returns 0 or 1, which Convert.ToBoolean turns into false or true. Every error, a
        /// lost connection included, is swallowed and reads as false, so a failed lookup looks like
        /// a missing database; this path has no rerun loop.
        /// </summary>
        public bool DatabaseExists(string databaseName)
        {
            try
            {
                return Convert.ToBoolean(MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString,
                        "SELECT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @db LIMIT 1)",
                        new MySqlParameter("@db", databaseName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Skips the CREATE when the lookup finds the schema, and IF NOT EXISTS covers one created
        /// in between. Only an OdbcException is caught; a MySqlException or any other error from
        /// the CREATE reaches the caller. Because a failed lookup reads as false, a lookup error
        /// leads to a CREATE attempt.
        /// </summary>
        public bool CreateDatabase(string databaseName)
        {
            if (!this.DatabaseExists(databaseName))
            {
                string commandText = "CREATE DATABASE IF NOT EXISTS `" + databaseName + "`";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A missing table counts as empty. Otherwise one row is probed with EXISTS; if
        /// ExecuteScalar fails and returns null, Convert.ToBoolean(null) is false and the table is
        /// reported empty too.
        /// </summary>
        public bool IsTableEmpty(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (TableExists(tableName, databaseName))
            {
                return !Convert.ToBoolean(ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM `" + databaseName + "`.`" + tableName + "` LIMIT 1)"));
            }

            return true;
        }

        /// <summary>
        /// No error handling: every exception reaches the caller.
        /// </summary>
        public void TruncateTable(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, "TRUNCATE TABLE `" + databaseName + "`.`" + tableName + "`");
        }

        /// <summary>
        /// Sets AUTO_INCREMENT to the current maximum of the table's auto-increment column, or 0
        /// when the table is empty. MySQL raises a value at or below the largest one in use to that
        /// maximum plus one, so with a maximum of 42 the next insert gets 43, and on an empty table
        /// it gets 1. A table with no auto-increment column is left alone.
        /// </summary>
        public void ResetAutoIncrement(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string incColumnName = string.Empty;
            int resetIndex = 0;
            string commandText = string.Empty;

            try
            {
                // The column is found through INFORMATION_SCHEMA; the string cast gives null when
                // no row matches, and the empty test then skips the reset.
                incColumnName = (string)ExecuteScalar(
                        "\r\nSELECT COLUMN_NAME\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND EXTRA = 'AUTO_INCREMENT'",
                        new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName));

                if (!incColumnName.IsEmpty())
                {
                    // The MAX result is unboxed to int; Math.Max keeps a negative maximum from
                    // being written.
                    if (!IsTableEmpty(tableName, databaseName))
                        resetIndex = Math.Max(0, (int)ExecuteScalar("SELECT MAX(`" + incColumnName + "`) FROM `" + databaseName + "`.`" + tableName + "`"));

                    commandText = string.Format("ALTER TABLE `{2}`.`{0}` AUTO_INCREMENT = {1}", tableName, resetIndex, databaseName);

                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                }
            }
            catch (OdbcException oex)
            {
                // Only an OdbcException is caught and logged with the statement text; other
                // exceptions reach the caller.
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
        }

        /// <summary>
        /// Both names are qualified with the same database, so the table is renamed within one
        /// schema. Only an OdbcException is caught; other errors reach the caller.
        /// </summary>
        public bool RenameTable(string oldTableName, string newTableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "RENAME TABLE `" + databaseName + "`.`" + oldTableName + "` TO `" + databaseName + "`.`" + newTableName + "`";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// A missing table is a success. Since a failed lookup reads as false, a lookup error also
        /// skips the drop and returns true.
        /// </summary>
        public bool DropTable(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            if (TableExists(tableName, databaseName))
            {
                string commandText = "DROP TABLE IF EXISTS `" + databaseName + "`.`" + tableName + "`";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Names go in as parameters and are matched as the catalog stores them; a failed lookup is
        /// swallowed and reads as false.
        /// </summary>
        public bool TableExists(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                return Convert.ToBoolean(MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString,
                        "\r\nSELECT EXISTS (\r\n    SELECT 1\r\n    FROM INFORMATION_SCHEMA.TABLES\r\n    WHERE TABLE_SCHEMA = @db\r\n    AND TABLE_NAME = @tbl\r\n    LIMIT 1)",
                        new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Reads the table's engine and, when it differs from engine ignoring case or no row comes
        /// back, issues ALTER TABLE ... ENGINE, which rebuilds the table. Returns true after a
        /// successful ALTER; for a missing table the ALTER fails, which is logged and returns
        /// false. The engine text is written into the SQL as given, for example one of the DBEngine
        /// names.
        /// </summary>
        public bool VerifyTableEngine(string tableName, string engine = "InnoDB", string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                using (var reader = MySqlConnectorHelper.ExecuteReader(this.ConnectionString,
                    "\r\nSELECT ENGINE\r\nFROM INFORMATION_SCHEMA.TABLES\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\n",
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        if (reader.GetString("ENGINE").EqualsIgnoreCase(engine))
                            return true;
                    }
                }

                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString,
                    "\r\nALTER TABLE `" + databaseName + "`.`" + tableName + "` ENGINE = " + engine);
                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        #region verify column(s)

        /// <summary>
        /// Exact match on schema, table and column through parameters; a failed lookup reads as
        /// false.
        /// </summary>
        public bool ColumnExists(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                return Convert.ToBoolean(MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString,
                    "\r\nSELECT EXISTS (\r\n    SELECT 1\r\n    FROM INFORMATION_SCHEMA.COLUMNS\r\n    WHERE TABLE_SCHEMA = @db\r\n    AND TABLE_NAME = @tbl\r\n    AND COLUMN_NAME = @col\r\n    LIMIT 1)",
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@col", columnName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// COLUMN_TYPE is the full type text, such as varchar(64) or int unsigned, the form the
        /// Verify methods compare against columnType ignoring case. null when there is no such
        /// column or the query fails.
        /// </summary>
        public string GetColumnType(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "\r\nSELECT column_type\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND COLUMN_NAME = @col";

            try
            {
                return MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, commandText,
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@col", columnName)) as string;
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{commandText}' : {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// ORDINAL_POSITION is 1-based; -1 means not found or failed. Unlike its neighbours this
        /// goes through ExecuteReader, so a lost link takes that method's rerun path.
        /// </summary>
        public int GetColumnPosition(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "\r\nSELECT ORDINAL_POSITION\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND COLUMN_NAME = @col";

            try
            {
                using (var reader = this.ExecuteReader(commandText,
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@col", columnName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetInt32("ORDINAL_POSITION");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{commandText}' : {ex.Message}");
            }

            return -1;
        }

        /// <summary>
        /// Inverse of GetColumnPosition: index 1 names the first column. The Verify methods pass
        /// Position - 1 to find the column just before, so for a first column they ask for 0 and
        /// get null.
        /// </summary>
        public string GetColumnAtPosition(string tableName, int index, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = $"\r\nSELECT COLUMN_NAME\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND ORDINAL_POSITION = {index}";

            try
            {
                return MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, commandText,
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName)) as string;
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{commandText}' : {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// CHARACTER_MAXIMUM_LENGTH is NULL for non-text columns and arrives as DBNull, so
        /// Convert.ToInt64 throws and the error is logged before -1 is returned. A missing column
        /// gives null and returns -1 without logging.
        /// </summary>
        public long GetColumnMaxLength(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "\r\nSELECT CHARACTER_MAXIMUM_LENGTH\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND COLUMN_NAME = @col";

            try
            {
                object result = MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, commandText,
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@col", columnName));

                if (result != null)
                    return Convert.ToInt64(result);
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{commandText}' : {ex.Message}");
            }

            return -1;
        }

        /// <summary>
        /// Reads one column's catalog row into a DbColumnInfo: every field goes into its string
        /// indexer under the catalog name, then the typed properties are set by column position in
        /// the SELECT. null when the column doesn't exist or the read fails.
        /// </summary>
        public DbColumnInfo GetColumnInfo(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "\r\nSELECT ORDINAL_POSITION, COLUMN_TYPE, IS_NULLABLE, CHARACTER_MAXIMUM_LENGTH, COLUMN_DEFAULT, EXTRA, GENERATION_EXPRESSION\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl\r\nAND COLUMN_NAME = @col\r\n";

            try
            {
                using (var reader = MySqlConnectorHelper.ExecuteReader(this.ConnectionString, commandText,
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@col", columnName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        DbColumnInfo result = new DbColumnInfo();

                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // GetValue gives DBNull for SQL NULL and DBNull.ToString() is empty,
                            // so NULL fields are stored in the indexer as empty strings.
                            object oValue = reader.GetValue(i);
                            result[reader.GetName(i)] = (oValue != null ? oValue.ToString() : null);
                        }

                        result.Position = reader.GetInt32(0);
                        result.ColumnType = reader.GetString(1);
                        // IS_NULLABLE holds YES or NO.
                        result.IsNullable = reader.GetString(2).Equals("YES", StringComparison.OrdinalIgnoreCase);

                        // Clamped to int: a LONGTEXT's 4,294,967,295 becomes 2,147,483,647.
                        if (!reader.IsDBNull(3))
                            result.CharMaxLength = (int)Math.Min(reader.GetInt64(3), int.MaxValue);
                        // A NULL default is stored as the text "NULL", never as null. The verify
                        // methods match it against an expected default of "NULL" or null.
                        if (reader.IsDBNull(4))
                            result.DefaultValue = "NULL";
                        else
                            result.DefaultValue = reader.GetString(4);
                        // EXTRA can list several attributes, so a substring test finds
                        // auto_increment among them.
                        if (!reader.IsDBNull(5))
                            result.IsAutoIncrement = reader.GetString(5).Contains("auto_increment");

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{commandText}' : {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// All columns of a table keyed by name, optionally filtered by a LIKE pattern on
        /// COLUMN_TYPE such as 'varchar%'. Unlike GetColumnInfo, a NULL default leaves DefaultValue
        /// unassigned instead of the text NULL. Returns an empty dictionary when the table has no
        /// columns or doesn't exist, null on error.
        /// </summary>
        public Dictionary<string, DbColumnInfo> EnumerateColumns(string tableName, string columnType = "", string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            var selectCmd = new StringBuilder("\r\nSELECT ORDINAL_POSITION, COLUMN_NAME, COLUMN_TYPE, IS_NULLABLE, CHARACTER_MAXIMUM_LENGTH, COLUMN_DEFAULT, EXTRA, GENERATION_EXPRESSION\r\nFROM INFORMATION_SCHEMA.COLUMNS\r\nWHERE TABLE_SCHEMA = @db\r\nAND TABLE_NAME = @tbl");

            try
            {
                var results = new Dictionary<string, DbColumnInfo>();

                if (!string.IsNullOrWhiteSpace(columnType))
                    selectCmd.Append("\r\nAND COLUMN_TYPE LIKE @type");

                using (var reader = MySqlConnectorHelper.ExecuteReader(this.ConnectionString, selectCmd.ToString(),
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@type", columnType)))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        var result = new DbColumnInfo();

                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object oValue = reader.GetValue(i);
                            result[reader.GetName(i)] = (oValue != null ? oValue.ToString() : null);
                        }

                        result.Position = reader.GetInt32("ORDINAL_POSITION");
                        result.ColumnName = reader.GetStringOrDefault("COLUMN_NAME", "");
                        result.ColumnType = reader.GetString("COLUMN_TYPE");
                        result.IsNullable = reader.GetString("IS_NULLABLE").Equals("YES", StringComparison.OrdinalIgnoreCase);

                        if (!reader.IsDBNull("CHARACTER_MAXIMUM_LENGTH"))
                            result.CharMaxLength = (int)Math.Min(reader.GetInt64("CHARACTER_MAXIMUM_LENGTH"), int.MaxValue);
                        if (!reader.IsDBNull("COLUMN_DEFAULT"))
                            result.DefaultValue = reader.GetString("COLUMN_DEFAULT");
                        if (!reader.IsDBNull("EXTRA"))
                            result.IsAutoIncrement = reader.GetString("EXTRA").Contains("auto_increment");

                        // Keys use the catalog's spelling and the dictionary's default comparer,
                        // so lookups are case-sensitive.
                        results[result.ColumnName] = result;
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ServerLog.LogError($@"'{selectCmd}' : {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Reads the column's catalog row and compares type ignoring case, nullability, default
        /// and, when precedingColumn is non-empty, the column just before it. Any mismatch rewrites
        /// the column through ModifyColumn; a missing column is created. Returns true when the
        /// column already matched or the DDL ran, false when the DDL failed or an error was logged.
        /// </summary>
        public bool VerifyColumnAndDefaultValue(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                // An empty databaseName falls back to the fixed schema.
                if (databaseName.IsEmpty())
                    databaseName = DEFAULT_TABLE_SCHEMA;

                var columnInfo = GetColumnInfo(tableName, columnName, databaseName);

                if (columnInfo != null)
                {
                    bool bMatch = columnInfo.ColumnType.EqualsIgnoreCase(columnType);
                    bMatch = bMatch && columnInfo.IsNullable.Equals(!notNull);

                    // Defaults compare as text ignoring case: an expected 0 matches a stored 0,
                    // and an expected null matches no default, which GetColumnInfo stores as the
                    // text NULL.
                    if (defaultValue != null)
                    {
                        if (columnInfo.DefaultValue != null)
                            bMatch = bMatch && columnInfo.DefaultValue.EqualsIgnoreCase(defaultValue);
                        else
                            bMatch = false;
                    }
                    else
                        bMatch = bMatch && (columnInfo.DefaultValue == null || columnInfo.DefaultValue == "NULL");

                    // Example: with precedingColumn 'Name' and the column at position 4, position
                    // 3 must be Name, otherwise ModifyColumn moves it with AFTER.
                    if (!precedingColumn.IsEmpty())
                        bMatch = bMatch && precedingColumn.Equals(GetColumnAtPosition(tableName, (columnInfo.Position - 1), databaseName), StringComparison.OrdinalIgnoreCase);

                    if (bMatch)
                        return true;
                    else
                        return ModifyColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else
                {
                    // null and empty differ here: null appends the column at the end through
                    // AddColumn, while an empty string goes to InsertColumn, which writes FIRST
                    // for it.
                    if (precedingColumn != null)
                        return InsertColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                    else
                        return AddColumn(databaseName, tableName, columnName, columnType, notNull, defaultValue);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Same checks for a table in the fixed schema; the DDL it falls back to names the table
        /// without a schema, which resolves to the same schema through the connection's default
        /// database.
        /// </summary>
        public bool VerifyColumnAndDefaultValue(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                DbColumnInfo columnInfo = GetColumnInfo(tableName, columnName, DBConnection.DEFAULT_TABLE_SCHEMA);

                if (columnInfo != null)
                {
                    bool bMatch = columnInfo.ColumnType.EqualsIgnoreCase(columnType);
                    bMatch = bMatch && columnInfo.IsNullable.Equals(!notNull);

                    if (defaultValue != null)
                    {
                        if (columnInfo.DefaultValue != null)
                            bMatch = bMatch && columnInfo.DefaultValue.EqualsIgnoreCase(defaultValue);
                        else
                            bMatch = false;
                    }
                    else
                        bMatch = bMatch && (columnInfo.DefaultValue == null || columnInfo.DefaultValue == "NULL");

                    if (!precedingColumn.IsEmpty())
                        bMatch = bMatch && precedingColumn.Equals(GetColumnAtPosition(tableName, (columnInfo.Position - 1), DBConnection.DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);

                    if (bMatch)
                        return true;
                    else
                        return ModifyColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else
                {
                    if (precedingColumn != null)
                        return InsertColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                    else
                        return AddColumn(tableName, columnName, columnType, notNull, defaultValue);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Expects INT(11) NOT NULL with auto_increment, comparing the type text with 'INT(11)'
        /// ignoring case. A missing column is added as the first column; any mismatch rewrites it
        /// with MODIFY. The table name carries no schema, so the connection's default database
        /// applies.
        /// </summary>
        public bool VerifyAutoIncrementColumn(string tableName, string columnName)
        {
            try
            {
                string columnType = "INT(11)";

                DbColumnInfo columnInfo = GetColumnInfo(tableName, columnName, DBConnection.DEFAULT_TABLE_SCHEMA);

                if (columnInfo == null)
                {
                    string commandText = "ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` INT(11) NOT NULL AUTO_INCREMENT FIRST";
                    try
                    {
                        MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                        return true;
                    }
                    catch (OdbcException oex)
                    {
                        ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                    }
                }
                else if (columnInfo.ColumnType.EqualsIgnoreCase(columnType) && columnInfo.IsNullable.Equals(false) && columnInfo.IsAutoIncrement.Equals(true))
                    return true;
                else
                {
                    string commandText = "ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` INT(11) NOT NULL AUTO_INCREMENT";
                    try
                    {
                        MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                        return true;
                    }
                    catch (OdbcException oex)
                    {
                        ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Checks type, nullability and position only. The default is neither compared nor written,
        /// and the ModifyColumn overload it uses writes no DEFAULT clause, so a rewrite leaves the
        /// column with no default. notNull defaults to true.
        /// </summary>
        public bool VerifyColumn(string tableName, string columnName, string columnType, bool notNull=true, string precedingColumn = null)
        {
            try
            {
                var columnInfo = GetColumnInfo(tableName, columnName, DBConnection.DEFAULT_TABLE_SCHEMA);

                if (columnInfo != null)
                {
                    bool bMatch = columnInfo.ColumnType.EqualsIgnoreCase(columnType);
                    bMatch = bMatch && columnInfo.IsNullable.Equals(!notNull);

                    if (!precedingColumn.IsEmpty())
                        bMatch = bMatch && precedingColumn.Equals(GetColumnAtPosition(tableName, (columnInfo.Position - 1), DBConnection.DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);

                    if (bMatch)
                        return true;
                    else
                        return ModifyColumn(tableName, columnName, columnType, notNull, precedingColumn);
                }
                else
                {
                    if (precedingColumn != null)
                        return InsertColumn(tableName, columnName, columnType, notNull, precedingColumn);
                    else
                        return AddColumn(tableName, columnName, columnType, notNull);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Runs the same type, nullability, default and position comparison as
        /// VerifyColumnAndDefaultValue against the fixed schema, and falls back to ModifyColumn,
        /// InsertColumn or AddColumn with the given default in the same way.
        /// </summary>
        public bool VerifyAutoGenerationColumn(string tableName, string columnName, string columnType, string genExpression, 
            bool notNull, string defaultValue, string precedingColumn = null)
        {
            try
            {
                DbColumnInfo columnInfo = GetColumnInfo(tableName, columnName, DBConnection.DEFAULT_TABLE_SCHEMA);

                if (columnInfo != null)
                {
                    bool bMatch = columnInfo.ColumnType.EqualsIgnoreCase(columnType);
                    bMatch = bMatch && columnInfo.IsNullable.Equals(!notNull);

                    if (defaultValue != null)
                    {
                        if (columnInfo.DefaultValue != null)
                            bMatch = bMatch && columnInfo.DefaultValue.EqualsIgnoreCase(defaultValue);
                        else
                            bMatch = false;
                    }
                    else
                        bMatch = bMatch && (columnInfo.DefaultValue == null || columnInfo.DefaultValue == "NULL");

                    if (!precedingColumn.IsEmpty())
                        bMatch = bMatch && precedingColumn.Equals(GetColumnAtPosition(tableName, (columnInfo.Position - 1), DBConnection.DEFAULT_TABLE_SCHEMA), StringComparison.OrdinalIgnoreCase);

                    if (bMatch)
                        return true;
                    else
                        return ModifyColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                }
                else
                {
                    if (precedingColumn != null)
                        return InsertColumn(tableName, columnName, columnType, notNull, defaultValue, precedingColumn);
                    else
                        return AddColumn(tableName, columnName, columnType, notNull, defaultValue);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        #endregion verify column(s)

        /// <summary>
        /// Schema-qualified form of the AddColumn below; the column goes at the end. Type and
        /// default go into the SQL as raw text: type VARCHAR(64) with default '' gives ADD COLUMN
        /// `x` VARCHAR(64) NOT NULL DEFAULT ''.
        /// </summary>
        public bool AddColumn(string databaseName, string tableName, string newColumnName, string newColumnType, bool notNull, string defaultValue)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD COLUMN `" + newColumnName + "` " + newColumnType);
            if (notNull)
                commandText.Append(" NOT NULL");
            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// The table is not schema-qualified, so it resolves in the connection's default database,
        /// which ConnectionString always sets to DEFAULT_TABLE_SCHEMA. DEFAULT is written only
        /// when defaultValue is not null, and then it must be a SQL literal or expression.
        /// </summary>
        public bool AddColumn(string tableName, string newColumnName, string newColumnType, bool notNull, string defaultValue)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + newColumnName + "` " + newColumnType);
            if (notNull)
                commandText.Append(" NOT NULL");
            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// No DEFAULT clause is written; the new column goes at the end of the table in the
        /// connection's default schema.
        /// </summary>
        public bool AddColumn(string tableName, string columnName, string columnType, bool notNull = true)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Like AddColumn, but placed: AFTER precedingColumn, or FIRST when it is null or empty.
        /// </summary>
        public bool InsertColumn(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");
            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            if (precedingColumn.IsEmpty())
                commandText.Append(" FIRST");
            else
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Same placement rules with the table resolved in the connection's default schema.
        /// </summary>
        public bool InsertColumn(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");
            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            if (precedingColumn.IsEmpty())
                commandText.Append(" FIRST");
            else
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Placement variant with no DEFAULT clause; notNull defaults to true.
        /// </summary>
        public bool InsertColumn(string tableName, string columnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` ADD COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            if (precedingColumn.IsEmpty())
                commandText.Append(" FIRST");
            else
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// MODIFY replaces the whole column definition. NOT NULL is written only when notNull is
        /// set, so otherwise the column becomes nullable. Attributes not restated here, such as
        /// AUTO_INCREMENT or a comment, are removed. DEFAULT is written with defaultValue as raw
        /// SQL when defaultValue is not null. Without precedingColumn, the column keeps its place.
        /// </summary>
        public bool ModifyColumn(string databaseName, string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Form without a schema; the same full-replacement rule as the overload above applies.
        /// </summary>
        public bool ModifyColumn(string tableName, string columnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            if (defaultValue != null)
                commandText.Append(" DEFAULT " + defaultValue);

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// No DEFAULT clause is written, so the rewritten column loses any default it had.
        /// </summary>
        public bool ModifyColumn(string tableName, string columnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` MODIFY COLUMN `" + columnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// CHANGE renames and redefines in one statement: old name, new name (pass the same name to
        /// keep it), then the definition, which replaces the old one as with MODIFY. AFTER is
        /// written only when precedingColumn is non-empty.
        /// </summary>
        public bool ChangeColumn(string databaseName, string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + databaseName + "`.`" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            commandText.Append(" DEFAULT " + defaultValue);

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        public bool ChangeColumn(string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull, string defaultValue, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            commandText.Append(" DEFAULT " + defaultValue);

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Rename and redefine with no DEFAULT clause, so any previous default is dropped with the
        /// old definition.
        /// </summary>
        public bool ChangeColumn(string tableName, string oldColumnName, string newColumnName, string columnType, bool notNull = true, string precedingColumn = null)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + tableName + "` CHANGE COLUMN `" + oldColumnName + "` `" + newColumnName + "` " + columnType);
            if (notNull)
                commandText.Append(" NOT NULL");

            if (!precedingColumn.IsEmpty())
                commandText.Append(" AFTER `" + precedingColumn + "`");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// No existence check: dropping a column that isn't there is a server error. Only an
        /// OdbcException is caught; other errors reach the caller.
        /// </summary>
        public bool DropColumn(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            var commandText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP COLUMN `" + columnName + "`";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Needs a non-blank database and table and at least one name, otherwise false without
        /// contacting the server. All names go into one ALTER TABLE statement, with a DROP COLUMN
        /// clause on its own line for each.
        /// </summary>
        public bool DropColumns(string databaseName, string tableName, params string[] columnNames)
        {
            if (!string.IsNullOrWhiteSpace(databaseName)
                && !string.IsNullOrWhiteSpace(tableName)
                && columnNames != null && columnNames.Length > 0)
            {
                var commandText = new StringBuilder("\r\nALTER TABLE `" + databaseName + "`.`" + tableName + "`");
                foreach (var columnName in columnNames)
                    commandText.Append("\r\nDROP COLUMN `" + columnName + "`");

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// MySQL names every primary key constraint PRIMARY, so a non-empty keyName matches only
        /// when it is PRIMARY; leave it empty to ask whether the table has any primary key at all.
        /// </summary>
        public bool PrimaryKeyExists(string tableName, string keyName = "", string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            var commandText = new StringBuilder("\r\nSELECT EXISTS (\r\n    SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS\r\n    WHERE CONSTRAINT_TYPE = 'PRIMARY KEY'\r\n    AND TABLE_SCHEMA = @db\r\n    AND TABLE_NAME = @tbl");

            if (!keyName.IsEmpty())
                commandText.Append("\r\n    AND CONSTRAINT_NAME = @key");

            commandText.Append("\r\n    LIMIT 1)");

            try
            {
                return Convert.ToBoolean(MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, commandText.ToString(),
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@tbl", tableName), new MySqlParameter("@key", keyName)));
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Single-column key in the given schema; fails on the server if the table already has a
        /// primary key.
        /// </summary>
        public bool AddPrimaryKey(string tableName, string columnName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            var commandText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` ADD CONSTRAINT PRIMARY KEY (`" + columnName + "`)";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Names are trimmed of spaces, tabs, single quotes and backticks, then each is
        /// backtick-quoted: ' `Id` ' and 'Name' give (`Id`,`Name`). Always the fixed schema.
        /// Overload resolution prefers the single-column overload above whenever the arguments fit
        /// it, so a call with exactly three strings binds there and takes the third as a database;
        /// pass an array, as VerifyPrimaryKey does, to reach this one.
        /// </summary>
        public bool AddPrimaryKey(string tableName, params string[] columnNames)
        {
            if (columnNames == null || columnNames.Length == 0)
            {
                return false;
            }

            string keyCols = "`" + columnNames.Select(s => s.Trim(new char[] { ' ', '\t', '\'', '`' })).StringJoin("`,`") + "`";

            var commandText = "ALTER TABLE `" + DEFAULT_TABLE_SCHEMA + "`.`" + tableName + "` ADD CONSTRAINT PRIMARY KEY (" + keyCols + ")";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Fails on the server when the table has no primary key; only an OdbcException is caught
        /// here.
        /// </summary>
        public bool DropPrimaryKey(string tableName, string databaseName = DEFAULT_TABLE_SCHEMA)
        {
            var commandText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP PRIMARY KEY";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }
        
        /// <summary>
        /// Reads the current primary key from STATISTICS as backtick-quoted names in key order,
        /// with (n) after a name that has a prefix length, for example `Id`,`Seq`. If that equals
        /// the trimmed and quoted columnNames ignoring case, nothing changes; otherwise the old key
        /// is dropped and a new one added. The drop's result isn't checked: if it fails, the add
        /// fails too and false is returned.
        /// </summary>
        public bool VerifyPrimaryKey(string tableName, params string[] columnNames)
        {
            string queryCmd = @"
SELECT
  GROUP_CONCAT(
    CONCAT('`', s.column_name, '`',
           IF(s.sub_part IS NOT NULL, CONCAT('(', s.sub_part, ')'), ''))
    ORDER BY s.seq_in_index
    SEPARATOR ','
  ) AS columns
FROM information_schema.statistics AS s
WHERE s.table_schema = @db
  AND s.table_name   = @tbl
  AND INDEX_NAME = 'PRIMARY'
GROUP BY s.index_name
ORDER BY (s.index_name = 'PRIMARY') DESC, s.index_name;
";
            try
            {
                if (columnNames == null || columnNames.Length == 0)
                {
                    ServerLog.LogError($@"No column name(s) specified for PRIMARY KEY.");
                    return false;
                }
                
                string columns = null;
                using (MySqlDataReader reader = MySqlConnectorHelper.ExecuteReader(this.ConnectionString, queryCmd,
                    new MySqlParameter("@db", DBConnection.DEFAULT_TABLE_SCHEMA), new MySqlParameter("@tbl", tableName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        columns = reader.GetString("columns");
                    }
                }

                // An empty result means the table has no primary key yet, so it goes straight to
                // AddPrimaryKey.
                if (!string.IsNullOrWhiteSpace(columns))
                {
                    string keyColumns = "`" + columnNames.Select(s => s.Trim(new char[] { ' ', '\t', '\'', '`' })).StringJoin("`,`") + "`";
                    if (columns.Equals(keyColumns, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    //Else, Index or primary key definition changed ...
                    this.DropPrimaryKey(tableName);
                }
                
                return this.AddPrimaryKey(tableName, columnNames);
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{queryCmd}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }
        
        #region Simple Index Helpers
        /// <summary>
        /// Without columnNames, true if an index of that name exists. With them, the index's column
        /// names, comma-joined in index order with no spaces, must equal columnNames joined the
        /// same way: 'Host' and 'Port' give Host,Port. Prefix lengths and direction aren't part of
        /// that text and the names aren't trimmed. Since databaseName comes before the params list,
        /// callers must pass it to give columns. Errors read as false.
        /// </summary>
        public bool IndexExists(string tableName, string indexName,
                                string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA,
                                params string[] columnNames)
        {
            object exists = null;

            try
            {
                var ps = new[] {
                    new MySqlParameter("@db",   databaseName),
                    new MySqlParameter("@tbl",  tableName),
                    new MySqlParameter("@name", indexName)
                };

                if (columnNames != null && columnNames.Length > 0)
                {
                    string spec = columnNames.StringJoin(",");

                    exists = MySqlConnectorHelper.ExecuteScalar(
                        this.ScalarConnectionString,
                        "\r\nSELECT EXISTS(\r\n" +
                        "    SELECT 1\r\n" +
                        "    FROM (\r\n" +
                        "        SELECT INDEX_NAME,\r\n" +
                        "                GROUP_CONCAT(COLUMN_NAME ORDER BY SEQ_IN_INDEX) AS COLS\r\n" +
                        "        FROM INFORMATION_SCHEMA.STATISTICS\r\n" +
                        "        WHERE TABLE_SCHEMA = @db\r\n" +
                        "        AND TABLE_NAME = @tbl\r\n" +
                        "        AND INDEX_NAME = @name\r\n" +
                        "        GROUP BY INDEX_NAME\r\n" +
                        "    ) x\r\n" +
                        "    WHERE x.COLS = @cols\r\n" +
                        "    LIMIT 1)",
                        ps.Concat(new[] { new MySqlParameter("@cols", spec) }).ToArray());
                }
                else
                {
                    exists = MySqlConnectorHelper.ExecuteScalar(
                        this.ScalarConnectionString,
                        "\r\nSELECT EXISTS(\r\n" +
                        "    SELECT 1\r\n" +
                        "    FROM INFORMATION_SCHEMA.STATISTICS\r\n" +
                        "    WHERE TABLE_SCHEMA = @db\r\n" +
                        "    AND TABLE_NAME = @tbl\r\n" +
                        "    AND INDEX_NAME = @name\r\n" +
                        "    LIMIT 1)",
                        ps);
                }
                return Convert.ToBoolean(exists);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Queries through the kept connection rather than a pooled session, so it needs Connected
        /// to be true; otherwise the command throws to the caller. Returns Exists false, Visible
        /// true and empty text when the index isn't found. MIN over is_visible yields NO if any
        /// part reports NO, since NO sorts before YES.
        /// </summary>
        private (bool Exists, bool Visible, string ColumnsCanonical) ReadIndexInfo(string table, string index)
        {
            using (var cmd = new MySqlCommand(
                "\r\nSELECT\r\n" +
                "  -- Canonical text: `col`(len) ASC|DESC joined by ', '\r\n" +
                "  GROUP_CONCAT(\r\n" +
                "    CONCAT('`', s.column_name, '`',\r\n" +
                "           IF(s.sub_part IS NOT NULL, CONCAT('(', s.sub_part, ')'), ''),\r\n" +
                "           ' ',\r\n" +
                "           CASE WHEN s.collation = 'D' THEN 'DESC' ELSE 'ASC' END)\r\n" +
                "    ORDER BY s.seq_in_index\r\n" +
                "    SEPARATOR ', ') AS columns_canonical,\r\n" +
                "  -- 'YES' or 'NO'; same for all parts of the index\r\n" +
                "  MIN(s.is_visible) AS is_visible\r\n" +
                "FROM information_schema.statistics AS s\r\n" +
                "WHERE s.table_schema = @db\r\n" +
                "  AND s.table_name   = @tbl\r\n" +
                "  AND s.index_name   = @idx\r\n" +
                "GROUP BY s.index_name;", this.connection)) 
            {
                cmd.Parameters.AddWithValue("@db", DBConnection.DEFAULT_TABLE_SCHEMA);
                cmd.Parameters.AddWithValue("@tbl", table);
                cmd.Parameters.AddWithValue("@idx", index);

                using (var r = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (r.Read())
                    {
                        // The canonical text reads like `Filename`(64) ASC, `UID` DESC; a NULL
                        // aggregate becomes an empty string in the returned tuple.
                        var canon = r.IsDBNull("columns_canonical") ? null : r.GetString("columns_canonical");
                        // Any value other than NO counts as visible.
                        var vis = !string.Equals(r.GetString("is_visible"), "NO", StringComparison.OrdinalIgnoreCase);
                        return (true, vis, canon ?? string.Empty);
                    }
                }
            }
            return (false, true, string.Empty);
        }

        /// <summary>
        /// The table name carries no schema, so it resolves in the connection's default database.
        /// An invisible index is still maintained but ignored by the optimizer; this makes it
        /// usable again.
        /// </summary>
        private void MakeIndexVisible(string tableName, string index)
        {
            MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString,
                "ALTER TABLE `" + tableName + "` ALTER INDEX `" + index + "` VISIBLE;");
        }

        // Accepts like: "Filename", "Filename(64)", "`Filename`(64)", "Filename DESC", "Host(32) ASC"
        private static string NormalizeOneSpecForDDL(string spec)
        {
            // Produces the quoted form with an explicit direction: 'Host(32)' becomes `Host`(32)
            // ASC and 'Filename desc' becomes `Filename` DESC, keeping the name's case. A null, or
            // a spec the pattern rejects such as a name with a hyphen, throws ArgumentException.
            var m = ColSpecRx.Match(spec ?? string.Empty);
            if (!m.Success)
                throw new ArgumentException($"Invalid column spec: '{spec}'");

            var name = m.Groups["name"].Value;
            var len = m.Groups["len"]?.Value;
            var dir = m.Groups["dir"]?.Value;

            var sb = new StringBuilder();
            sb.Append('`').Append(name).Append('`');
            if (!string.IsNullOrEmpty(len))
                sb.Append('(').Append(len).Append(')');
            sb.Append(' ').Append(string.IsNullOrEmpty(dir) ? "ASC" : dir.ToUpperInvariant());

            return sb.ToString();
        }

        // Build `col`(len) ASC|DESC, ... from variadic specs, canonically
        private static string NormalizeSpecsForDDL(string[] specs)
        {
            // Select is lazy, so an invalid spec throws inside string.Join, here, before any SQL
            // is built.
            var parts = specs.Select(NormalizeOneSpecForDDL);
            return string.Join(", ", parts);
        }

        // Canonical text from INFORMATION_SCHEMA (COLUMNS_CANONICAL) → uppercase & no spaces for comparison
        private static string NormalizeSpecForComparison(string canonical)
        {
            // Example: `Filename`(64) ASC, `UID` DESC becomes FILENAME(64)ASC,UIDDESC; null gives
            // an empty string. Both sides of EnsureIndex's comparison pass through here, so
            // quoting, spacing and case differences don't count.
            if (canonical == null) return string.Empty;
            var noTicks = canonical.Replace("`", "");
            var collapsed = System.Text.RegularExpressions.Regex.Replace(noTicks, @"\s+", "");
            return collapsed.ToUpperInvariant();
        }

        /// <summary>
        /// Always in the fixed schema. Specs are normalized before the try, so an invalid spec
        /// throws ArgumentException to the caller instead of returning false. Example: 'Host(32)'
        /// and 'Port DESC' give ADD INDEX `name` (`Host`(32) ASC, `Port` DESC).
        /// </summary>
        public bool AddIndex(string tableName, string indexName, params string[] columnSpecs)
        {
            if (columnSpecs == null || columnSpecs.Length == 0)
                return false;

            string colSpec = NormalizeSpecsForDDL(columnSpecs);
            string commandText = "ALTER TABLE `" + DBConnection.DEFAULT_TABLE_SCHEMA + "`.`" + tableName + "` ADD INDEX `" + indexName + "` (" + colSpec + ")";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($"'{commandText}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Fails on the server when no index has that name; OdbcException and other errors are
        /// logged and return false.
        /// </summary>
        public bool DropIndex(string tableName, string indexName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            string commandText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP INDEX `" + indexName + "`";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($"'{commandText}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Makes a named index exist with exactly the given specs and be visible. Unlike
        /// VerifyIndex, the comparison includes prefix lengths and direction, taken from the
        /// canonical text ReadIndexInfo builds. Normalizing runs before the try, so an invalid spec
        /// throws to the caller; errors inside the try, including a kept connection that isn't
        /// open, are logged and return false.
        /// </summary>
        public bool EnsureIndex(string tableName, string indexName, params string[] columnSpecs)
        {
            if (columnSpecs == null || columnSpecs.Length == 0)
            {
                ServerLog.LogError($"No column specs provided for index {indexName}");
                return false;
            }

            // Expected canonical string from our normalized specs
            // e.g. "`Filename` ASC, `UID` ASC"
            string expected = NormalizeSpecsForDDL(columnSpecs);
            // Both the expected and the actual text go through the same comparison normalization,
            // so only names, lengths and directions decide equality.
            string expectedCanon = NormalizeSpecForComparison(expected);

            try
            {
                // One catalog read gives existence, visibility and the current definition
                // together.
                var (exists, visible, actualCanon) = ReadIndexInfo(tableName, indexName);

                if (exists)
                {
                    // Make sure it's visible; if not, flip it visible
                    if (!visible)
                    {
                        // Visibility is set before the definition check; a wrong definition is
                        // dropped anyway and the re-added index starts out visible.
                        MakeIndexVisible(tableName, indexName);
                        visible = true; // we just made it visible
                    }

                    // Compare definitions
                    var actualCanonNorm = NormalizeSpecForComparison(actualCanon);
                    // The drop that follows on a mismatch isn't checked; if it fails, AddIndex
                    // fails on the duplicate name and false is returned.
                    if (string.Equals(actualCanonNorm, expectedCanon, StringComparison.OrdinalIgnoreCase))
                    {
                        // nothing to do
                        return true;
                    }

                    // Wrong definition → drop & re-add
                    DropIndex(tableName, indexName);
                }

                // Create it
                return AddIndex(tableName, indexName, columnSpecs);
            }
            catch (MySqlException mex)
            {
                ServerLog.LogError($"EnsureIndex failed for `{tableName}`.`{indexName}`: {mex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Compares only names and prefix lengths, in index order, against the trimmed and quoted
        /// columnNames; direction is in neither text, so a change of ASC or DESC isn't detected. On
        /// a mismatch the index is dropped and re-added through AddIndex, which gives each name
        /// ASC; with no index yet it is added directly.
        /// </summary>
        public bool VerifyIndex(string tableName, string indexName, params string[] columnNames)
        {
            string queryCmd = @"
SELECT
  GROUP_CONCAT(
    CONCAT('`', s.column_name, '`',
           IF(s.sub_part IS NOT NULL, CONCAT('(', s.sub_part, ')'), ''))
    ORDER BY s.seq_in_index
    SEPARATOR ','
  ) AS columns
FROM information_schema.statistics AS s
WHERE s.table_schema = @db
  AND s.table_name   = @tbl
  AND INDEX_NAME = @idx
GROUP BY s.index_name
ORDER BY (s.index_name = @idx) DESC, s.index_name;
";
            try
            {
                if (columnNames == null || columnNames.Length == 0)
                {
                    ServerLog.LogError($@"No column name(s) specified for INDEX.");
                    return false;
                }

                string columns = null;
                using (MySqlDataReader reader = MySqlConnectorHelper.ExecuteReader(this.ConnectionString, queryCmd,
                    new MySqlParameter("@db", DBConnection.DEFAULT_TABLE_SCHEMA), new MySqlParameter("@tbl", tableName), new MySqlParameter("@idx", indexName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        columns = reader.GetString("columns");
                    }
                }

                // An empty result means no index of that name exists, so it goes straight to
                // AddIndex.
                if (!string.IsNullOrWhiteSpace(columns))
                {
                    string keyColumns = "`" + columnNames.Select(s => s.Trim(new char[] { ' ', '\t', '\'', '`' })).StringJoin("`,`") + "`";
                    if (columns.Equals(keyColumns, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    //Else, Index or primary key definition changed ...
                    this.DropIndex(tableName, indexName);
                }

                return this.AddIndex(tableName, indexName, columnNames);
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{queryCmd}' : {oex.Message}");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }
        #endregion Simple Index Helpers

        #region Advanced Key/Index methods

        /// <summary>
        /// The table name carries no schema. Column names are written as given, joined with ', ',
        /// so they may carry their own backticks or prefix lengths, such as `Host` and Path(100).
        /// Without a keyName, MySQL names the key after its first column.
        /// </summary>
        public bool AddUniqueKey(string tableName, string keyName, params string[] columnNames)
        {
            var commandText = new StringBuilder();
            commandText.Append("ALTER TABLE `" + tableName + "` ADD UNIQUE KEY");

            if (!keyName.IsEmpty())
                commandText.Append(" `" + keyName + "`");

            if (columnNames != null && columnNames.Length > 0)
                commandText.Append(" (" + columnNames.StringJoin(", ") + ")");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Same as AddUniqueKey with a schema-qualified table; an empty databaseName means the
        /// fixed schema.
        /// </summary>
        public bool AddDbTableUniqueKey(string databaseName, string tableName, string keyName, params string[] columnNames)
        {
            var commandText = new StringBuilder("ALTER TABLE `" + (!databaseName.IsEmpty() ? databaseName : DBConnection.DEFAULT_TABLE_SCHEMA) + "`.`" + tableName + "` ADD UNIQUE KEY");

            if (!keyName.IsEmpty())
                commandText.Append(" `" + keyName + "`");

            if (columnNames != null && columnNames.Length > 0)
                commandText.Append(" (" + columnNames.StringJoin(", ") + ")");

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText.ToString());
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        /// <summary>
        /// DROP KEY removes the index with the given name; a name that doesn't exist is a server
        /// error.
        /// </summary>
        public bool DropKey(string tableName, string indexColumnName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            var commandText = "ALTER TABLE `" + databaseName + "`.`" + tableName + "` DROP KEY `" + indexColumnName + "`";

            try
            {
                MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                return true;
            }
            catch (OdbcException oex)
            {
                ServerLog.LogError($@"'{commandText}' : {oex.Message}");
            }
            return false;
        }

        #endregion Key/Index methods

        #region add/drop stored procedure/function/trigger methods

        /// <summary>
        /// Matches by substring, not exact name: LIKE with % on both sides means 'Purge' also finds
        /// 'PurgeOld', and an underscore in the name matches any single character. Errors read as
        /// false.
        /// </summary>
        public bool StoredProcedureExists(string procedureName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                return Convert.ToBoolean(
                    MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, "\r\nSELECT EXISTS (\r\n    SELECT 1\r\n    FROM INFORMATION_SCHEMA.ROUTINES\r\n    WHERE ROUTINE_SCHEMA = @db\r\n    AND ROUTINE_TYPE = 'PROCEDURE'\r\n    AND ROUTINE_NAME LIKE CONCAT('%', @name, '%')\r\n    LIMIT 1)",
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@name", procedureName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// An empty name returns false without contacting the server; IF EXISTS makes an absent
        /// procedure a success.
        /// </summary>
        public bool DropStoredProcedure(string procedureName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            if (!procedureName.IsEmpty())
            {
                string commandText = "DROP PROCEDURE IF EXISTS `" + databaseName + "`.`" + procedureName + "`";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// Sends DROP and CREATE together in one command, so the procedure is replaced as a whole,
        /// with the body wrapped in BEGIN and END. Empty parameter entries are dropped: 'IN a INT',
        /// '' and 'OUT b INT' give (IN a INT, OUT b INT). If the CREATE fails after the DROP ran,
        /// the old procedure is gone.
        /// </summary>
        public bool CreateStoredProcedure(string databaseName, string procedureName, string body, params string[] parameters)
        {
            if (!procedureName.IsEmpty() && !body.IsEmpty())
            {
                if (databaseName.IsEmpty())
                    databaseName = DBConnection.DEFAULT_TABLE_SCHEMA;

                string commandText = @"
DROP PROCEDURE IF EXISTS `" + databaseName + "`.`" + procedureName + @"`;

CREATE PROCEDURE `" + databaseName + "`.`" + procedureName + "`(" + (parameters != null && parameters.Length > 0 ? parameters.Where(p => !p.IsEmpty()).StringJoin(", ") : "") + ")\r\nBEGIN\r\n" + body + "\r\nEND\r\n";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// Substring match as in StoredProcedureExists, restricted to routines of type FUNCTION.
        /// </summary>
        public bool FunctionExists(string funcName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                return Convert.ToBoolean(
                    MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, "\r\nSELECT EXISTS (\r\n    SELECT 1\r\n    FROM INFORMATION_SCHEMA.ROUTINES\r\n    WHERE ROUTINE_SCHEMA = @db\r\n    AND ROUTINE_TYPE = 'FUNCTION'\r\n    AND ROUTINE_NAME LIKE CONCAT('%', @name, '%')\r\n    LIMIT 1)",
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@name", funcName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// An empty name returns false; IF EXISTS makes an absent function a success.
        /// </summary>
        public bool DropFunction(string funcName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            if (!funcName.IsEmpty())
            {
                string commandText = "DROP FUNCTION IF EXISTS `" + databaseName + "`.`" + funcName + "`";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// Same drop-then-create shape as CreateStoredProcedure, with the body between BEGIN and
        /// END right after the parameter list.
        /// </summary>
        public bool CreateFunction(string databaseName, string funcName, string body, params string[] parameters)
        {
            if (!funcName.IsEmpty() && !body.IsEmpty())
            {
                if (databaseName.IsEmpty())
                    databaseName = DBConnection.DEFAULT_TABLE_SCHEMA;

                string commandText = @"
DROP FUNCTION IF EXISTS `" + databaseName + "`.`" + funcName + @"`;

CREATE FUNCTION `" + databaseName + "`.`" + funcName + "`(" + (parameters != null && parameters.Length > 0 ? parameters.Where(p => !p.IsEmpty()).StringJoin(", ") : "") + ")\r\nBEGIN\r\n" + body + "\r\nEND\r\n";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// Substring match on the trigger name within the schema, as in StoredProcedureExists.
        /// </summary>
        public bool TriggerExists(string triggerName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            try
            {
                return Convert.ToBoolean(
                    MySqlConnectorHelper.ExecuteScalar(this.ScalarConnectionString, "\r\nSELECT EXISTS (\r\n    SELECT 1\r\n    FROM INFORMATION_SCHEMA.`TRIGGERS`\r\n    WHERE TRIGGER_SCHEMA = @db\r\n    AND TRIGGER_NAME LIKE CONCAT('%', @name, '%')\r\n    LIMIT 1)",
                    new MySqlParameter("@db", databaseName), new MySqlParameter("@name", triggerName)));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// An empty name returns false; IF EXISTS makes an absent trigger a success.
        /// </summary>
        public bool DropTrigger(string triggerName, string databaseName = DBConnection.DEFAULT_TABLE_SCHEMA)
        {
            if (!triggerName.IsEmpty())
            {
                var commandText = "DROP TRIGGER IF EXISTS `" + databaseName + "`.`" + triggerName + "`";

                try
                {
                    MySqlConnectorHelper.ExecuteNonQuery(this.ConnectionString, commandText);
                    return true;
                }
                catch (OdbcException oex)
                {
                    ServerLog.LogError($@"'{commandText}' : {oex.Message}");
                }
            }
            return false;
        }

        #endregion add/drop stored procedure/function/trigger methods

        #endregion

        #region IDispose

        /// <summary>
        /// Close runs first, which cancels the token, then the source is disposed. Since the only
        /// object is the one Instance hands out, disposing it affects every caller.
        /// </summary>
        public void Dispose()
        {
            Close();
            cancelSource?.Dispose();
        }
        #endregion

        #region Synchronous Create Table Script

        /// <summary>
        /// Static and synchronized, so it locks the DBConnection type rather than the instance and
        /// doesn't wait for Open or Close. It connects with the settings string minus its database
        /// keys, so the script can create the schema it then uses, and none of the options forced
        /// on ConnectionString apply. false for an empty script, an unreadable string, a failed
        /// connect or a connection not reporting Open.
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
            try
            {
                csBuilder = new MySqlConnectionStringBuilder(MgrSettings.Instance.DBConnectionString);
                // Both spellings of the database key are removed, so neither one leaves a default
                // schema on the connection.
                if (csBuilder.ContainsKey("database"))
                    csBuilder.Remove("database");
                if (csBuilder.ContainsKey("initial catalog"))
                    csBuilder.Remove("initial catalog");

                ServerLog.LogDebug("Connection string: " + new MySqlConnectionStringBuilder(csBuilder.ConnectionString) { Password = "*****" }.ConnectionString);
                if (ServerLog.DebugLogging)
                {
                    foreach (string setting in csBuilder.Keys)
                    {
                        // Each setting is logged on its own line with the password value masked,
                        // only when debug logging is on.
                        ServerLog.LogDebug(string.Format("{0}: {1}", setting, setting.EqualsIgnoreCase("password") ? "*****" : csBuilder[setting]));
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
                using (var conn = new MySqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();

                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        using (var scriptReader = new System.IO.StringReader(sqlScript))
                        {
                            var sb = new StringBuilder();
                            string line = string.Empty;

                            while ((line = scriptReader.ReadLine()) != null)
                            {
                                // Same line rules as ExecSQL: only lines starting with -- are
                                // skipped, and a statement ends at a line whose last character is
                                // ';'.
                                if (!line.StartsWith("--"))
                                {
                                    // Lines are joined with line breaks, so one line's last token
                                    // never fuses with the next line's first. Unlike ExecSQL, a
                                    // failing statement is logged and skipped, and the script goes on.
                                    sb.AppendLine(line);

                                    if (line.EndsWith(";"))
                                    {
                                        try
                                        {
                                            // Runs on this method's single open connection, so
                                            // session state such as USE or SET from an earlier
                                            // statement carries over to later ones.
                                            MySqlConnectorHelper.ExecuteNonQuery(conn, sb.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            ServerLog.LogException(ex, messageOrFormat: "SQL table creation script execution failed.");
                                            ServerLog.LogDebug(Level.Emphasis, string.Format("Faulting SQL: \"{0}\"", sb.ToString()));
                                        }
                                        finally
                                        {
                                            sb.Clear();
                                        }
                                    }
                                }
                            }

                            // true once the whole script has been read, whatever happened to its
                            // statements.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, messageOrFormat: "SQL table creation script execution failed.");
            }
            return false;
        }

        #endregion Synchronous Create Table Script
    }
}
