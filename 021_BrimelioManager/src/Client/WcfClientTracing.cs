/*
 * Turns on System.ServiceModel tracing for the client process by writing XML trace files, one for
 * general WCF traces and one for message logging. Enable resolves a log path and creates its
 * directory. It then attaches XmlWriterTraceListeners to new trace sources and writes a start
 * entry to each. The static _enabled flag makes every later call return at once after one call has
 * succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Client
{
    public static class WcfClientTracing
    {
        public const string WCF_TRACE_LOG_FILENAME = "WCF_Client_Trace.svclog";
        private static bool _enabled;

        public static void Enable(string logFilePath = null)
        {
            if (_enabled)
                return;

            try
            {
                // With no path given, the file goes into the application base directory. A bare
                // file name with no directory part is placed there as well.
                if (string.IsNullOrWhiteSpace(logFilePath))
                {
                    string baseExeDir = AppDomain.CurrentDomain.BaseDirectory;
                    Directory.CreateDirectory(baseExeDir);
                    logFilePath = Path.Combine(baseExeDir, WCF_TRACE_LOG_FILENAME);
                }
                else
                {
                    string dir = Path.GetDirectoryName(logFilePath);
                    if (string.IsNullOrWhiteSpace(dir))
                        dir = AppDomain.CurrentDomain.BaseDirectory;

                    Directory.CreateDirectory(dir);
                    logFilePath = Path.Combine(dir, Path.GetFileName(logFilePath));
                }

                // ensure directory exists
                if (string.IsNullOrWhiteSpace(logFilePath))
                    logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wcf-client.svclog");

                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));

                Trace.AutoFlush = true;

                // main WCF trace listener
                var traceListener = new XmlWriterTraceListener(logFilePath);
                // The message log sits beside the main file with its extension replaced, so
                // WCF_Client_Trace.svclog gives WCF_Client_Trace.messages.svclog.
                var messageListener = new XmlWriterTraceListener(
                    Path.ChangeExtension(logFilePath, ".messages.svclog"));

                if (!Trace.Listeners.Contains(traceListener))
                    Trace.Listeners.Add(traceListener);

                var wcfSource = new TraceSource("System.ServiceModel")
                {
                    Switch = new SourceSwitch("sm", "Verbose")
                    {
                        Level = SourceLevels.All
                    }
                };
                wcfSource.Listeners.Clear();
                wcfSource.Listeners.Add(traceListener);

                var messageSource = new TraceSource("System.ServiceModel.MessageLogging")
                {
                    Switch = new SourceSwitch("ml", "Verbose")
                    {
                        Level = SourceLevels.All
                    }
                };
                messageSource.Listeners.Clear();
                messageSource.Listeners.Add(messageListener);

                // prove that tracing started
                wcfSource.TraceInformation("Client WCF tracing enabled.");
                messageSource.TraceInformation("Client WCF message logging enabled.");
                Trace.Flush();

                // The flag is set only after every step has succeeded, so a failed attempt leaves
                // tracing off and a later call tries again.
                _enabled = true;
                // LogDebug sends nothing unless debug logging is on, so this confirmation can be
                // missing from syslog even though the level passed is Warning.
                Log.LogDebug(Level.Warning, "Client-side WCF tracing enabled. Log file: " + logFilePath);
            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, so the caller cannot tell from the call
                // itself whether tracing started.
                Log.LogException(Level.Warning, ex, false, "Failed to enable client-side WCF tracing.");
            }
        }
    }
}
