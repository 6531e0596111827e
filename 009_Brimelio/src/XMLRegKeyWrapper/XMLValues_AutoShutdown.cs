/*
 * Declares the auto shutdown settings group as a class tagged with a lowercase identifier and a
 * readable title, whose public fields each hold a descriptor for one stored value.
 */
using System;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("autoshutdown", "Auto Shutdown")]
    public class XMLValues_AutoShutdown
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        public XMLValueAttribute EnableAutoShutdown = new XMLValueAttribute { Name = "enabled", Description = "Enable auto shutdown or reboot of the thin client", Type = "bool" };
        /// <summary>
        /// Unlike its two neighbours this entry sets no Type, so the time text keeps the
        /// descriptor's default type.
        /// </summary>
        public XMLValueAttribute ShutdownTime = new XMLValueAttribute { Name = "time", Description = "Time to shutdown or reboot the thin client" };
        public XMLValueAttribute EnableReboot = new XMLValueAttribute { Name = "reboot", Description = "Enable rebooting of the thin client instead of shutdown", Type = "bool" };
    }
}
