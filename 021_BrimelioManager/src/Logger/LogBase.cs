/*
 * Sends messages to the Windows event log and to syslog on the loopback address, tagging each one
 * with the source and a section name.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace Brimelio.Manager.Logger
{
    class LogBase
    {
        SyslogClient _slClient;
        string _source = "";

        public LogBase()
        {
            // If the syslog client cannot be created, the error goes to the event log and
            // _slClient stays null; _source is still empty here, even for the source constructor.
            try { _slClient = new SyslogClient(IPAddress.Loopback); }
            catch (Exception ex) { Event(EventLogEntryType.Error, _source + "Log", ex.Message); }
        }

        public LogBase(string source)
            : this()
        {
            _source = source;
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// The event source name combines source and section, for example "Mgr [Db]", and is
        /// registered under the log named by _source the first time it is used.
        /// </summary>
        public void Event(EventLogEntryType type, string section, string msg)
        {
            string logName = _source + " [" + section + "]";

            if (!EventLog.SourceExists(logName))
            {
                EventLog.CreateEventSource(logName, _source);
            }

            EventLog.WriteEntry(logName, msg, type);
        }

        public void SyslogMsg(SyslogLevel level, string section, string msg)
        {
            _slClient.SendMsg(SyslogFacility.Daemon, level, _source + " [" + section + "] : " + msg);
        }
    }
}
