/*
 * Fallback tables, keyed by lowercase config name, that give the remote-support platform list and
 * the client-app and connection-only flags for configs whose XML lacks those attributes. Lookups
 * use the dictionary's default comparer, so keys are case-sensitive, and a name missing from a
 * table yields "" or false rather than an exception.
 */
using System.Collections.Generic;

namespace Brimelio.Manager.Console.Web.XML
{
    public static class LegacySchema
    {

        /// <summary>
        /// Values are semicolon lists for PlatformSupport.ParseSupportedPlatforms: "all" means
        /// every platform and "none" means no platform. "windowmanager" is not a token that parser
        /// recognizes, so that entry also parses to an empty list.
        /// </summary>
        private static Dictionary<string, string> remoteSupport = new Dictionary<string, string>()
        {
            { "chrome", "pkos;rpos" },
            { "vmware", "nos_v;pkos;rpos" },
            { "imprivata", "nos_v;nos_c;pkos;rpos" },
            { "citrix", "nos_c;pkos;rpos" },
            { "smartcardutility", "all" },
            { "clientvnc", "pkos;rpos" },
            { "cisco", "all" },
            { "firefox", "pkos;rpos" },
            { "openoffice", "none" },
            { "shellscript", "pkos;rpos" },
            { "rdp", "nos_m;pkos;rpos" },
            { "icaglobal", "nos_c;pkos;rpos" },
            { "none", "windowmanager" },
            { "vnclauncher", "pkos;rpos" },
            { "datetime", "all" },
            { "cloudagent", "all" },
            { "systeminfo", "all" },
            { "autoshutdown", "all" },
            { "sidebar", "pkos;rpos" },
            { "desktop", "all" },
            { "vncsettings", "all" },
            { "networkshare", "pkos;rpos" },
            { "power", "all" },
            { "security", "all" },
            { "printers", "none" },
            { "display", "all" },
            { "networkconfig", "all" },
            { "sound", "all" },
            { "usbdevices", "all" },
            { "touchscreen", "all" },
            { "mouse", "all" },
            { "smartcardservice", "all" },
            { "keyboard", "all" }
        };

        /// <summary>
        /// Every listed entry is true, so being a client app here simply means being in this table.
        /// </summary>
        private static Dictionary<string, bool> isClientApp = new Dictionary<string, bool>()
        {
            { "chrome", true },
            { "vmware", true },
            { "citrix", true },
            { "clientvnc", true },
            { "firefox", true },
            { "openoffice", true },
            { "shellscript", true },
            { "rdp", true },
            { "vnclauncher", true }
        };

        /// <summary>
        /// A false entry and a missing entry both make GetConnectionOnly return false; rdp and
        /// vmware give false just as an unlisted imprivata does.
        /// </summary>
        private static Dictionary<string, bool> connectionOnly = new Dictionary<string, bool>()
        {
            { "chrome", true },
            { "vmware", false },
            { "citrix", false },
            { "clientvnc", true },
            { "firefox", true },
            { "openoffice", true },
            { "shellscript", true },
            { "rdp", false },
            { "vnclauncher", true }
        };

        public static string GetRemoteSupport(string configName)
        {
            if (!remoteSupport.ContainsKey(configName))
            {
                return "";
            }
            return remoteSupport[configName];
        }

        public static bool IsClientApp(string configName)
        {
            if (!isClientApp.ContainsKey(configName))
            {
                return false;
            }
            return isClientApp[configName];
        }

        public static bool GetConnectionOnly(string configName)
        {
            if (!connectionOnly.ContainsKey(configName))
            {
                return false;
            }
            return connectionOnly[configName];
        }

    }

}
