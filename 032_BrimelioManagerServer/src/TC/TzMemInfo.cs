/*
 * Holds total and free memory figures read from text with "MemTotal:" and "MemFree:" lines. Parse
 * takes the first token after each label, and a missing label or a non-integer token leaves that
 * field at 0.
 */
using System;
using System.Text.RegularExpressions;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	public class TzMemInfo
	{
		private int memTotal;
		private int memFree;

		public TzMemInfo()
		{
		}

		public int MemTotal
		{
			get { return memTotal; }
			set { memTotal = value; }
		}

		public int MemFree
		{
			get { return memFree; }
			set { memFree = value; }
		}

		/// <summary>
		/// Multiline makes ^ match at each line start, and the value stops at the first whitespace,
		/// so "MemTotal:   2048 kB" captures 2048 without the unit.
		/// </summary>
		private static Regex rxMemTotal = new Regex(@"(?:^MemTotal:[\s]*)(?'value'[^\s]+)", RegexOptions.Multiline | RegexOptions.ExplicitCapture);
		private static Regex rxMemFree = new Regex(@"(?:^MemFree:[\s]*)(?'value'[^\s]+)", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

		public static TzMemInfo Parse(string info)
		{
			TzMemInfo memInfo = new TzMemInfo();
			Match m = null;
			int value = 0;
			
			if ((m = rxMemTotal.Match(info)).Success && Int32.TryParse(m.Groups["value"].Value, out value)) {
				memInfo.MemTotal = value;
			}

			if ((m = rxMemFree.Match(info)).Success && Int32.TryParse(m.Groups["value"].Value, out value)) {
				memInfo.MemFree = value;
			}

			return memInfo;
		}
	}
}
