/*
 * Describes the time and date settings under "System": the timezone, a custom-time switch followed
 * by two ValueName entries for the time and the 24-hour format, an NTP server and a date.
 */
using System;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("datetime", "Time and Date")]
    public class XMLValues_DateTime
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        public XMLValueAttribute TimeZone = new XMLValueAttribute { Name = "timezone", Description = "Selected timezone for the system time" };
        public XMLValueAttribute UseCustomTime = new XMLValueAttribute { Name = "customtime", Description = "Use custom time for the thin client", Type = "bool" };
        /// <summary>
        /// Only these two entries use the ValueName-based descriptor; the custom time and the date
        /// below are untyped text.
        /// </summary>
        public XMLValueTypeAttribute CustomTime = new XMLValueTypeAttribute { ValueName = "time", Description = "Custom time to use for the system" };
        public XMLValueTypeAttribute Use24Hour = new XMLValueTypeAttribute { ValueName = "twentyFourHour", Description = "Use the 24 hour clock system", Type = "bool" };
        public XMLValueAttribute TimeServer = new XMLValueAttribute { Name = "timeserver", Description = "Use a specific NTP server to get the time" };
        public XMLValueAttribute Date = new XMLValueAttribute { Name = "date", Description = "User specified date" };
    }
}
