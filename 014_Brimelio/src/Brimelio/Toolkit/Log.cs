using System.Diagnostics;

namespace Brimelio.Toolkit
{
    /// <summary>
    /// Process-wide single instance holding an EventLog bound to the "telveNia Manager" log; callers
    /// pass their own source per message.
    /// </summary>
    public class Log
    {
        public static Log GetInstance()
        {
            if (Log._pInstance == null)
                Log._pInstance = new Log();

            return Log._pInstance;
        }

        public void Info(string src, string msg)
        {
            // A source is registered on first use so that its entries go to the "telveNia Manager"
            // log; creating a source usually needs administrative rights.
            if (!EventLog.SourceExists(src))
                EventLog.CreateEventSource(src, this._pLog.Log);

            // WriteEntry picks the log from the source's registration, not from _pLog.
            EventLog.WriteEntry(src, msg, EventLogEntryType.Information);
        }

        public void Warning(string src, string msg)
        {
            if (!EventLog.SourceExists(src))
                EventLog.CreateEventSource(src, this._pLog.Log);

            EventLog.WriteEntry(src, msg, EventLogEntryType.Warning);
        }

        public void Error(string src, string msg)
        {
            if (!EventLog.SourceExists(src))
                EventLog.CreateEventSource(src, this._pLog.Log);

            EventLog.WriteEntry(src, msg, EventLogEntryType.Error);
        }


        private Log()
        {
            _pLog = new EventLog();

            // Log and Source are set between BeginInit and EndInit so they are applied together.
            _pLog.BeginInit();

            this._pLog.Log = "telveNia Manager";
            this._pLog.Source = "";

            _pLog.EndInit();
        }

        void logEvent(string src, string msg, EventLogEntryType type)
        {
            if (!EventLog.SourceExists(src))
                EventLog.CreateEventSource(src, _pLog.Log);

            EventLog.WriteEntry(src, msg, type);
        }

        EventLog _pLog = null;

        static Log _pInstance = null;
    }

}
