/*
 * Reads total and free memory figures from text with lines such as "MemTotal: 2048 kB". The static
 * Parse runs one precompiled pattern per key over the whole text and copies each parsed integer
 * into a new instance. The two properties just read and write their backing fields.
 */
namespace Brimelio.Manager.Server.TC
{
    using System.Text.RegularExpressions;

    public class TtcMemInfo
    {
        private int memTotal;
        private int memFree;

        public static TtcMemInfo Parse(string info)
        {
            TtcMemInfo info2 = new TtcMemInfo();
            int result = 0;
            Match match = null;
            // The value is the first non-blank run after the key at the start of a line, so
            // "MemTotal:   2048 kB" gives 2048 and drops the unit. A missing key, or a number that
            // does not fit in an int, leaves the property at 0.
            if ((match = rxMemTotal.Match(info)).Success && int.TryParse(match.Groups["value"].Value, out result))
            {
                info2.MemTotal = result;
            }
            if ((match = rxMemFree.Match(info)).Success && int.TryParse(match.Groups["value"].Value, out result))
            {
                info2.MemFree = result;
            }
            return info2;
        }

        private static Regex rxMemTotal = new Regex(@"(?:^MemTotal:[\s]*)(?'value'[^\s]+)", RegexOptions.Multiline | RegexOptions.ExplicitCapture);
        private static Regex rxMemFree = new Regex(@"(?:^MemFree:[\s]*)(?'value'[^\s]+)", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

        public int MemTotal
        {
            get
            {
                return this.memTotal;
            }
            set
            {
                this.memTotal = value;
            }
        }

        public int MemFree
        {
            get
            {
                return this.memFree;
            }
            set
            {
                this.memFree = value;
            }
        }
    }
}
