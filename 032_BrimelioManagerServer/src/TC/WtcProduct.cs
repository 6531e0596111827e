/*
 * Holds one thin client's identity and hardware details and builds them from a text report of
 * "Key: value" lines. Parse runs one case-insensitive multiline regex per field against the whole
 * text, trims each matched value and stores it. Fields whose line is absent keep their
 * empty-string or zero defaults. Sizes are read as MB numbers and stored multiplied by 1024.
 */
using System;
using System.Text.RegularExpressions;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    public class WtcProduct
    {
        private string id = "";
        private string name = "";
        private string model = "";
        private string fwVer = "";
        private string mac = "";
        private string agentVer = "";
        private string cpuModel = "";
        private int hdCap = 0;
        private string hdDev = "";
        private int ramCap = 0;
        private int ramFree = 0;

        /// <summary>
        /// Each pattern anchors at a line start (Multiline) with optional leading spaces. It
        /// captures everything up to the newline, including any trailing carriage return, which
        /// Trim removes later. Only the first matching line in the text is used.
        /// </summary>
        static Regex rxId = new Regex(@"(?:^\s*ClientID\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxName = new Regex(@"(?:^\s*Hostname\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxModel = new Regex(@"(?:^\s*Model\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxFwVer = new Regex(@"(?:^\s*Build\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxMac = new Regex(@"(?:^\s*MAC Address\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Unlike the other patterns, this key must start the line with no leading spaces and no
        /// space before the colon; for example "agent-version: 1.4" captures " 1.4".
        /// </summary>
        static Regex rxAgentVer = new Regex(@"(?:^agent-version:)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxCpuModel = new Regex(@"(?:^\s*CPU\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxHdDev = new Regex(@"(?:^\s*Hard Disk\s*:\s*)(?'value'[^\n]+)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// The greedy capture backs off to the last whitespace-plus-"MB" on the line, so "Disk
        /// Size: 16384 MB" captures "16384". A line without that suffix does not match at all.
        /// </summary>
        static Regex rxHdCap = new Regex(@"(?:^\s*Disk Size\s*:\s*)(?'value'[^\n]+)(?:\sMB)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxRamCap = new Regex(@"(?:^\s*Usable RAM\s*:\s*)(?'value'[^\n]+)(?:\sMB)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static Regex rxRamFree = new Regex(@"(?:^\s*RAM Free\s*:\s*)(?'value'[^\n]+)(?:\sMB)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);

        public WtcProduct()
        {
            
        }
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        public string FirmwareVersion 
        {
            get { return fwVer; }
            set { fwVer = value; }
        }

        public string MAC 
        {
            get { return mac; }
            set { mac = value; }
        }

        public string AgentVersion
        {
            get { return agentVer; }
            set { agentVer = value; }
        }

        public string CPUModel
        {
            get { return cpuModel; }
            set { cpuModel = value; }
        }

        public string HDDev
        {
            get { return hdDev; }
            set { hdDev = value; }
        }

        public int HDCapacity
        {
            get { return hdCap; }
            set { hdCap = value; }
        }

        public int RAMCapacity
        {
            get { return ramCap; }
            set { ramCap = value; }
        }

        public int RAMFree
        {
            get { return ramFree; }
            set { ramFree = value; }
        }


        /// <summary>
        /// Returns null for empty input and otherwise a new object, even when no line matches.
        /// </summary>
        public static WtcProduct Parse(string info)
        {
            WtcProduct wtc = new WtcProduct();
            int intVal = 0;
            Match match = null;

            if (info.IsEmpty())
            {
                return null;
            }

            if ((match = rxId.Match(info)).Success)
            {   
                wtc.ID = match.Groups["value"].Value.Trim();
            }

            if ((match = rxName.Match(info)).Success)
            {
                wtc.Name = match.Groups["value"].Value.Trim();
            }

            if ((match = rxModel.Match(info)).Success)
            {
                wtc.Model = match.Groups["value"].Value.Trim();
            }

            if ((match = rxFwVer.Match(info)).Success)
            {
                wtc.FirmwareVersion = match.Groups["value"].Value.Trim();
            }

            if ((match = rxMac.Match(info)).Success)
            {
                // The MAC text also goes through CleanUpMAC before it is stored.
                wtc.MAC = match.Groups["value"].Value.Trim().CleanUpMAC();
            }

            if ((match = rxAgentVer.Match(info)).Success)
            {
                wtc.AgentVersion = match.Groups["value"].Value.Trim();
            }
            
            if ((match = rxCpuModel.Match(info)).Success)
            {
                wtc.CPUModel = match.Groups["value"].Value.Trim();
            }

            if ((match = rxHdDev.Match(info)).Success)
            {
                wtc.HDDev = match.Groups["value"].Value.Trim();
            }

            // Each size field is set only when its line matches and the captured text parses as an
            // int. "16384 MB" stores 16384 × 1024 = 16777216, while "16.0 MB" fails TryParse and
            // leaves 0.
            if ((match = rxHdCap.Match(info)).Success && Int32.TryParse(match.Groups["value"].Value.Trim(), out intVal))
            {
                wtc.HDCapacity = intVal * 1024;
            }

            if ((match = rxRamCap.Match(info)).Success && Int32.TryParse(match.Groups["value"].Value.Trim(), out intVal))
            {
                wtc.RAMCapacity = intVal * 1024;
            }

            if ((match = rxRamFree.Match(info)).Success && Int32.TryParse(match.Groups["value"].Value.Trim(), out intVal))
            {
                wtc.RAMFree = intVal * 1024;
            }

            return wtc;
        }
    }
}
