/*
 * Facility codes numbered from Kernel (0) to Local7 (17); LogBase.SyslogMsg sends every message as
 * Local0.
 */
namespace Brimelio.Manager.Logging
{
    public enum Facility
    {
        Kernel = 0,
        User = 1,
        Mail = 2,
        Daemon = 3,
        Auth = 4,
        Syslog = 5,
        Lpr = 6,
        News = 7,
        UUCP = 8,
        Cron = 9,
        Local0 = 10,
        Local1 = 11,
        Local2 = 12,
        Local3 = 13,
        Local4 = 14,
        Local5 = 15,
        Local6 = 16,
        Local7 = 17
    }
}
