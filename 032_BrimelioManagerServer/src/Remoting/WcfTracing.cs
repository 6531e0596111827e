/*
 * Turns on WCF diagnostic tracing once per process, writing three XML trace files derived from one
 * path: the global Trace output, a System.ServiceModel source and a message-logging source. Enable
 * resolves the path, creates the listeners and sources, writes a marker entry through each, and
 * hooks process exit and domain unload to flush and close the listeners. After a success, later
 * calls do nothing. A failure is logged at debug level and leaves the flag unset, so a later call
 * retries.
 */
using System;
using System.Diagnostics;
using System.IO;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Remoting
{
    public static class WcfTracing
    {
        public const string WCF_TRACE_LOG_FILENAME = "Server_WCF_Trace.svclog";

        private static XmlWriterTraceListener _sharedListener;
        private static XmlWriterTraceListener _svcModelListener;
        private static XmlWriterTraceListener _msgLogListener;
        /// <summary>
        /// Set only after every setup step has succeeded.
        /// </summary>
        private static bool _initialized;

        /// <summary>Enable WCF tracing for the server application</summary>
        /// <param name="logFilePath">Use null/empty to default near the app.</param>
        public static void Enable(string logFilePath = WCF_TRACE_LOG_FILENAME )
        {
            if (_initialized) return;

            try
            {
                // Normalize output path
                if (string.IsNullOrWhiteSpace(logFilePath))
                {
                    // A blank path falls back to the application base directory.
                    var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    Directory.CreateDirectory(baseDir);
                    logFilePath = Path.Combine(baseDir, WCF_TRACE_LOG_FILENAME);
                }
                else
                {
                    var dir = Path.GetDirectoryName(logFilePath);
                    // A bare file name such as the default resolves against the base directory
                    // rather than the working directory, for example
                    // <BaseDirectory>\Server_WCF_Trace.svclog.
                    if (string.IsNullOrWhiteSpace(dir)) dir = AppDomain.CurrentDomain.BaseDirectory;
                    Directory.CreateDirectory(dir);
                    logFilePath = Path.Combine(dir, Path.GetFileName(logFilePath));
                }

                // Make tracing flush frequently
                Trace.AutoFlush = true;

                // Dedicated XML writers (one per log feature)
                _sharedListener   = new XmlWriterTraceListener(Path.ChangeExtension(logFilePath, ".shared.svclog"));
                // ChangeExtension replaces ".svclog", so Server_WCF_Trace.svclog yields
                // Server_WCF_Trace.shared.svclog and Server_WCF_Trace.messages.svclog beside the
                // primary file.
                _svcModelListener = new XmlWriterTraceListener(logFilePath); // primary svclog
                _msgLogListener   = new XmlWriterTraceListener(Path.ChangeExtension(logFilePath, ".messages.svclog"));

                // Global trace
                if (!Trace.Listeners.Contains(_sharedListener))
                    Trace.Listeners.Add(_sharedListener);

                // === System.ServiceModel traces (ChannelFactory, binding/transport, basic activity) ===
                var smSwitch = new SourceSwitch("sm", "Verbose") { Level = SourceLevels.All };
                var smSrc    = new TraceSource("System.ServiceModel") {
                    Switch = smSwitch,
                };
                // Clearing removes the default listener, so the source writes only to its file.
                smSrc.Listeners.Clear();
                smSrc.Listeners.Add(_svcModelListener);

                // === System.ServiceModel.MessageLogging (envelopes & protocol exchanges) ===
                var mlSwitch = new SourceSwitch("ml", "Verbose") { Level = SourceLevels.All };
                var mlSrc    = new TraceSource("System.ServiceModel.MessageLogging") {
                    Switch = mlSwitch,
                };
                mlSrc.Listeners.Clear();
                mlSrc.Listeners.Add(_msgLogListener);

                // Emit a marker so you can see in the XML that tracing is active
                Trace.TraceInformation("WCF tracing enabled (global).");
                smSrc.TraceInformation("WCF tracing enabled (System.ServiceModel).");
                mlSrc.TraceInformation("WCF tracing enabled (MessageLogging).");

                Trace.Flush();
                smSrc.Flush();
                mlSrc.Flush();

                // Close/flush on process exit so shutdown-time traces are preserved
                AppDomain.CurrentDomain.ProcessExit += (_, __) => SafeClose();
                // Both events may fire. SafeClose swallows each failure, so a repeated close is
                // ignored.
                AppDomain.CurrentDomain.DomainUnload += (_, __) => SafeClose();

                _initialized = true;
                Log.LogDebug(Level.Debug, $"Server WCF tracing enabled. Log file: {logFilePath}");
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; _initialized stays false.
                Log.LogException(Level.Debug, ex, false, "Failed to enable WCF tracing.");
            }
        }

        /// <summary>
        /// Each listener is flushed and closed in its own try, so one failure does not stop the
        /// others.
        /// </summary>
        private static void SafeClose()
        {
            try { _sharedListener?.Flush(); _sharedListener?.Close(); } catch { }
            try { _svcModelListener?.Flush(); _svcModelListener?.Close(); } catch { }
            try { _msgLogListener?.Flush(); _msgLogListener?.Close(); } catch { }
        }
    }
}
