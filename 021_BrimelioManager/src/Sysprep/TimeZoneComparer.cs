using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Sysprep
{
	/// <summary>
	/// Orders time zone display names such as "(UTC-08:00) Pacific Time" by their UTC offset, west
	/// to east, then by text. A name without an offset counts as UTC.
	/// </summary>
	public class TimeZoneComparer : IComparer<string>
	{
		private static readonly Regex rxOffset = new Regex( @"^\((?:UTC|GMT)(?<sign>[+-])(?<h>\d{1,2}):(?<m>\d{2})\)" );

		public int Compare( string x, string y )
		{
			int result = GetOffsetMinutes( x ).CompareTo( GetOffsetMinutes( y ) );
			return result != 0 ? result : string.CompareOrdinal( x, y );
		}

		private static int GetOffsetMinutes( string displayName )
		{
			var match = rxOffset.Match( displayName ?? "" );
			if( !match.Success )
				return 0;
			int minutes = int.Parse( match.Groups["h"].Value ) * 60 + int.Parse( match.Groups["m"].Value );
			return match.Groups["sign"].Value == "-" ? -minutes : minutes;
		}
	}
}
