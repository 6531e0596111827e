/*
 * Returns the trimmed text after a leading "<...>" tag, so "<ID> abc " gives "abc"; any other
 * input comes back unchanged.
 */
using System;
using System.Text.RegularExpressions;


namespace Brimelio.Manager.NxcApi
{
	public class NxcIni
	{
		private static Regex _reg_val_ini = new Regex(@"^<(.*)>(.*)$");

		public static String ExtractValue(String value)
		{
			Match match = NxcIni._reg_val_ini.Match(value);
			if (match.Success)
			{
				return match.Groups[2].Value.Trim();
			}
			return value;
		}
	}
}
