using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brimelio.LogViewer.LogUtils
{
    /// <summary>
    /// Level of a log entry; the view colours each line by the level of its entry.
    /// </summary>
    public enum EntryLevel
    {
        Normal, Debug, Warning, Error
    }

    /// <summary>
    /// Collects log entries (a first line and its continuation lines) into the lines shown and
    /// the level of each line (Script), leaving out entries that do not hold the filter text.
    /// </summary>
    public class LogParser
    {
        /// <summary>
        /// The time stamp that starts a syslog line, "MM-dd-yy HH:mm:ss:fff" or with a four-digit
        /// year.
        /// </summary>
        public static readonly Regex RxEntry = new Regex(@"^\d{2}-\d{2}-\d{2}(\d{2})? \d{2}:\d{2}:\d{2}[:.]\d{3}", RegexOptions.Compiled);

        /// <summary>
        /// The level after the time stamp, by name ("&lt;Error&gt;") or as syslog priority ("&lt;11&gt;").
        /// </summary>
        static readonly Regex RxLevel = new Regex(@"<(?<level>[A-Za-z]+|\d{1,3})>");

        public LineBuffer StringList { get; } = new LineBuffer();
        public List<EntryLevel> Script { get; } = new List<EntryLevel>();
        public string FilterString { get; set; } = "";

        public void AddEntry(List<string> lines)
        {
            if (lines == null || lines.Count == 0)
                return;

            if (!string.IsNullOrWhiteSpace(FilterString) && !lines.Exists(l => l.IndexOf(FilterString, StringComparison.OrdinalIgnoreCase) >= 0))
                return;

            EntryLevel level = GetLevel(lines[0]);
            foreach (string line in lines)
            {
                StringList.Add(line);
                Script.Add(level);
            }
        }

        public static EntryLevel GetLevel(string line)
        {
            Match m = RxLevel.Match(line);
            if (!m.Success)
                return EntryLevel.Normal;

            string level = m.Groups["level"].Value;
            int severity;
            if (int.TryParse(level, out severity))
                severity %= 8;
            else
            {
                switch (level.ToLowerInvariant())
                {
                    case "emergency": case "alert": case "critical": case "error": severity = 3; break;
                    case "warning": severity = 4; break;
                    case "debug": severity = 7; break;
                    default: severity = 6; break;
                }
            }

            if (severity <= 3)
                return EntryLevel.Error;
            if (severity == 4)
                return EntryLevel.Warning;
            if (severity == 7)
                return EntryLevel.Debug;
            return EntryLevel.Normal;
        }
    }

    /// <summary>
    /// The last search: text and case rule, kept between Find, FindNext and FindPrevious.
    /// </summary>
    public class FindData
    {
        public string Text = "";
        public bool MatchCase;
    }
}
