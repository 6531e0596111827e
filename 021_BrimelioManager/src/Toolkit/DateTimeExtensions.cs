using System;
using System.Globalization;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for operations related to <see cref="System.DateTime"/> and <see cref="System.TimeSpan"/>.
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Zeros the seconds portion of <see cref="System.DateTime"/> instance.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns></returns>
		public static DateTime ZeroSeconds(this DateTime dateTime)
		{
			// Seconds and any sub-second part are dropped. Date keeps the original Kind.
			return dateTime.Date.Add(new TimeSpan(dateTime.Hour, dateTime.Minute, 0));
		}

		/// <summary>
		/// Zeros the seconds portion of <see cref="System.TimeSpan"/> instance.
		/// </summary>
		/// <param name="timeOfDay">The time of day.</param>
		/// <returns></returns>
		public static TimeSpan ZeroSeconds(this TimeSpan timeOfDay)
		{
			// Days and sub-second parts are dropped too: 1.02:03:04 becomes 02:03:00.
			return new TimeSpan(timeOfDay.Hours, timeOfDay.Minutes, 0);
		}

		/// <summary>
		/// converts a DateTime into mysql DateTime string.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		public static string ToMySqlDateTime(this DateTime dateTime)
		{
			// H is an unpadded 24-hour hour, so 9:05 prints as "9:05:00". Invariant culture keeps
			// the '-' and ':' separators fixed.
			return dateTime.ToString("yyyy-MM-dd H:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
