/*
 * Severities where a lower number is more severe; SyslogClient sends levels at or below its
 * threshold.
 */
namespace Brimelio.Manager.Logging
{
    public enum Level
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Info = 6,
        Debug = 7
    }
}
