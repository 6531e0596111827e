/*
 * Formats log lines and delivers them to one of two sinks: a SyslogClient aimed at the loopback
 * address, or the Windows event log. Each instance owns its client, created in the constructor. If
 * that creation fails, the client stays null, SyslogMsg does nothing, and the failure is reported
 * once through Event. Neither sending method lets an exception escape, so a bad format string or
 * an unavailable sink drops the message without telling the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Diagnostics;

namespace Brimelio.Manager.Logging
{
    public class LogBase
    {
        private String source           = "";

        /// <summary>
        /// Prefix of every syslog line; the trailing space separates it from the source or section
        /// that follows.
        /// </summary>
        private String logName          = "TaldaRo ";

        public String Source 
        {
            get { return source; }
            // Null is normalised to an empty string.
            set { source = !String.IsNullOrEmpty(value) ? value : ""; }
        }

        public String LogName
        {
            get { return logName; }
        }

        public static Boolean DebugLogging
        {
            get { return SyslogClient.DebugLogging; }
        }

        public LogBase()
        {
            // Create a new syslog client
            try
            {
                logClient = new SyslogClient(IPAddress.Loopback);
            }
            catch (Exception ex)
            {
                Event(EventLogEntryType.Error, @"Log", ex.Message);
            }
        }

        /// <summary>
        /// this() runs first, so the client is created, and any failure is reported through Event,
        /// before the source is set. The assignment writes the field directly and skips the
        /// setter's null handling.
        /// </summary>
        public LogBase(String source)
            : this()
        {
            this.source = source;
        }

        /// <summary>
        /// Registers the source under the Application log if it is missing, then writes Source,
        /// "[section] " and the message. Registration and writing share one try, so any failure
        /// there discards the entry.
        /// </summary>
        public void Event(EventLogEntryType type, String section, String messageOrFormat, params object[] args)
        {
            StringBuilder msg = new StringBuilder(Source);
            
            try
            {
                // Register event source (if not registered yet)
                if (!String.IsNullOrEmpty(source) && !EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, @"Application");

                if (!String.IsNullOrEmpty(section))
                    msg.AppendFormat(@"[{0}] ", section);

                if (args != null && args.Length > 0)
                    msg.AppendFormat(messageOrFormat, args);
                else
                    msg.Append(messageOrFormat);

                // Write event into event log
                EventLog.WriteEntry(source, msg.ToString(), type);
            }
            catch {}
        }

        public void SyslogMsg(Level level, String section, String messageOrFormat, params object[] args)
        {
            // Skipped when the constructor could not create the client. A format error in
            // messageOrFormat or args is caught below, so that message is lost rather than thrown.
            if (logClient != null)
            {
                // Each line looks like "TaldaRo Source [Class::Method] : message".
                StringBuilder msg = new StringBuilder(LogName);

                try
                {
                    // Visually separate if source provided
                    if (!String.IsNullOrEmpty(Source))
                        msg.AppendFormat(@"{0} ", source.Trim());

                    if (!String.IsNullOrEmpty(section))
                        msg.AppendFormat(@"[{0}] : ", section.Trim());
                                        
                    if (args != null && args.Length > 0)
                        msg.AppendFormat(messageOrFormat, args);
                    else
                        msg.Append(messageOrFormat);

                    // Always sent with facility Local0; each \n is replaced with \r\n first.
                    logClient.SendMsg(Facility.Local0, level, msg.ToString().Replace("\n", "\r\n"));
                }
                catch {}
            }
        }

        private SyslogClient logClient = null;
    }
}
