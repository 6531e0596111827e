using System;

namespace Brimelio.Manager.Server.Task
{
	/// <summary>
	/// Class for checking when a time based task is to execute. Time is defined by minute, hour
	/// day of month(accepts just 1), month, year, and day of week.
	/// </summary>
	internal class TimeInterval
	{
		private int _min;
		private int _hour;
		private int _dom;
		private int _month;
		private int _year;
		private System.Collections.ArrayList _dayOfWeek;
		private DateTime _dtStart;
		private DateTime _dtLast;
		private int _iInterval;

		/// <summary>
		/// Constructor for TimeInterval.
		/// </summary>
		/// <param name="min">Minute to execute</param>
		/// <param name="hour">Hour to execute</param>
		/// <param name="dom">Day of Month to execute*</param>
		/// <param name="month">Month to execte. Just 1.</param>
		/// <param name="year">Year to execute</param>
		/// <param name="dow">Day of week to execute</param>
		/// <param name="interval">Minute interval</param>
		/// <param name="last">Date and time of last execution</param>
		public TimeInterval(int min, int hour, string dom, string month, string year, string dow, int interval, DateTime last)
		{
			_min = min;
			_hour = hour;
			// A "*" is resolved once, at construction, to today's date, so the start date does not
			// move forward on later days.
			_dom = (dom.Equals("*") ? DateTime.Today.Day : Int32.Parse(dom));
			_month = (month.Equals("*") ? DateTime.Today.Month : Int32.Parse(month));
			_year = (year.Equals("*") ? DateTime.Today.Year : Int32.Parse(year));
			// Only the day-of-week list is kept; CheckNow consults it on every check.
			_dayOfWeek = Brimelio.Manager.Common.CronParser.Parse(dow, (int)DayOfWeek.Sunday, (int)DayOfWeek.Saturday);
			// Throws ArgumentOutOfRangeException if the parsed fields do not form a real date, for
			// example day 31 with month 2.
			_dtStart = new DateTime(_year, _month, _dom, _hour, _min, 0);
			_iInterval = interval;
			_dtLast = last;
		}

		/// <summary>
		/// Check if the task can execute now.
		/// </summary>
		/// <returns>true - Task can execute, false - Not yet.</returns>
		public bool CheckNow()
		{
			//Check StartDateTime
			//If the datetime is not past StartDateTime then do not execute task.
			if (DateTime.Now < _dtStart) return false;

			//Check Day of Week
			if (!_dayOfWeek.Contains((int)DateTime.Now.DayOfWeek)) return false;

			// Next due time is the last run plus the interval; for example a last run at 10:00
			// with an interval of 15 gives 10:15.
			DateTime chk = _dtLast.AddMinutes((double)_iInterval);

			//Check Interval
			if (DateTime.Now.Ticks >= chk.Ticks)
			{
				// Stores the actual check time rather than chk, so later runs are spaced from when
				// the check happened, not from the ideal schedule.
				_dtLast = DateTime.Now;
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
