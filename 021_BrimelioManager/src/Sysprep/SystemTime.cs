/*
 * Holds a date and time as eight 16-bit fields in the field order of the Win32 SYSTEMTIME
 * structure. It is built from the UTC value of a DateTime and converts back to a DateTime in UTC
 * or local time. Equality compares every field, including DayOfWeek.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Sysprep
{
	[StructLayout(LayoutKind.Sequential)]
	[Serializable]
	public struct SystemTime : IEquatable<SystemTime>
	{

		/// <summary>
		/// Builds the structure from the UTC value of the given date.
		/// </summary>
		/// <param name="dt"></param>
		public SystemTime(DateTime dt)
		{
			// Local and Unspecified values are shifted to UTC first. For example, 10:00 local at
			// UTC+2 stores Hour 8.
			dt = dt.ToUniversalTime();
			Year = (short)dt.Year;
			Month = (short)dt.Month;
			DayOfWeek = (short)dt.DayOfWeek;
			Day = (short)dt.Day;
			Hour = (short)dt.Hour;
			Minute = (short)dt.Minute;
			Second = (short)dt.Second;
			Milliseconds = (short)dt.Millisecond;
		}

		public DateTime ToDateTime()
		{
			// DayOfWeek is ignored and the result has Kind Unspecified. Out-of-range fields, such
			// as Year 0, throw ArgumentOutOfRangeException.
			return new DateTime(Year, Month, Day, Hour, Minute, Second, Milliseconds);
		}

		public DateTime ToLocalTime()
		{
			// ToLocalTime treats the Unspecified value as UTC, which matches how the constructor
			// stored it.
			return ToDateTime().ToLocalTime();
		}

		#region IEquatable<SystemTime> Members

		public override bool Equals(object obj)
		{
			return obj is SystemTime && Equals((SystemTime)obj);
		}

		public bool Equals(SystemTime other)
		{
			return Year == other.Year &&
				   Month == other.Month &&
				   DayOfWeek == other.DayOfWeek &&
				   Day == other.Day &&
				   Hour == other.Hour &&
				   Minute == other.Minute &&
				   Second == other.Second &&
				   Milliseconds == other.Milliseconds;
		}

		public static bool operator ==(SystemTime a, SystemTime b)
		{
			// Each operand is boxed separately here, so neither check succeeds and the result
			// comes from Equals.
			if (ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false;
			return a.Equals(b);
		}

		public static bool operator !=(SystemTime a, SystemTime b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			try
			{
				// Formats with the current culture. Invalid fields are logged and give an empty
				// string.
				return ToDateTime().ToString();
			}
			catch (ArgumentOutOfRangeException ex)
			{
				Log.LogException(ex, true);
			}

			return "";
		}

		#endregion

		[MarshalAs(UnmanagedType.U2)]
		public short Year;

		[MarshalAs(UnmanagedType.U2)]
		public short Month;

		[MarshalAs(UnmanagedType.U2)]
		public short DayOfWeek;

		[MarshalAs(UnmanagedType.U2)]
		public short Day;

		[MarshalAs(UnmanagedType.U2)]
		public short Hour;

		[MarshalAs(UnmanagedType.U2)]
		public short Minute;

		[MarshalAs(UnmanagedType.U2)]
		public short Second;

		[MarshalAs(UnmanagedType.U2)]
		public short Milliseconds;
	}
}
