using System;
using System.Linq;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Task
{
	/// <summary>
	/// Class for checking when a time based task is to execute. Time is defined by minute, hour
	/// day of month, month, year, and day of week.
	/// </summary>
	internal class CronRule
	{
		private int _min;
		private int _hour;
		private string _dom;
		private string _month;
		private string _year;
		private string _dow;

		/// <summary>
		/// Constructor for CronRule.
		/// </summary>
		/// <param name="min">Minute to execute(0-59)</param>
		/// <param name="hour">Hour to execute(0-23)</param>
		/// <param name="dom">Day of Month to execute(1-31)</param>
		/// <param name="month">Month to execte(1-12)</param>
		/// <param name="year">Year to execute(1970-2037)</param>
		/// <param name="dow">Day of week to execute(0-6)*</param>
		public CronRule(int min, int hour, string dom, string month, string year, string dow)
		{
			_min = min;
			_hour = hour;
			_dom = dom;
			_month = month;
			_year = year;
			_dow = dow;
		}

		/// <summary>
		/// True if current date time range is valid.
		/// </summary>
		/// <returns></returns>
		public bool CheckStartDateTime()
		{
			int iDOM;
			int iMonth;
			int iYear;
			DateTime dtNow = DateTime.Now;
			
			// A list or range starts at its first value.
			//Day of Month
			iDOM = (_dom.Equals("*") ? DateTime.Today.Day : CronParser.Parse(_dom, 1, 31).Cast<int>().Min());
			//Month
			iMonth = (_month.Equals("*") ? DateTime.Today.Month : CronParser.Parse(_month, 1, 12).Cast<int>().Min());
			//Year
			iYear = (_year.Equals("*") ? DateTime.Today.Year : CronParser.Parse(_year, 1970, 2037).Cast<int>().Min());
			//StartDateTime
			iDOM = Math.Min(iDOM, DateTime.DaysInMonth(iYear, iMonth));
			DateTime dtStart = new DateTime(iYear, iMonth, iDOM, _hour, _min, 0);

			// Compares only against the start date and time; no end of range is checked.
			return (dtNow >= dtStart);
		}

		/// <summary>
		/// Checks if the current time matches the execution time.
		/// </summary>
		/// <returns>True if can execute</returns>
		public bool CheckTime()
		{
			DateTime now = DateTime.Now;

			// Matches only the exact minute, so the caller must poll at least once a minute or the
			// run is missed.
			if (_min != now.Minute) return false;
			if (_hour != now.Hour) return false;
				
			return true;
		}

		/// <summary>
		/// Checks if the current day of week matches the execution day.
		/// </summary>
		/// <returns>True if can execute</returns>
		public bool CheckDayOfWeek()
		{
			// The day-of-week list is parsed again on every call; the range 0-6 follows the
			// DayOfWeek enum, with Sunday as 0.
			if (!CronParser.Parse(_dow, (int)DayOfWeek.Sunday, (int)DayOfWeek.Saturday).Contains((int)DateTime.Today.DayOfWeek)) return false;
			return true;
		}

		/// <summary>
		/// Checks if the current date time matches the execution time.
		/// </summary>
		/// <returns>True if time formats check out</returns>
		public bool CheckNow()
		{
			return CheckDateTime(DateTime.Now);
		}

		/// <summary>
		/// Check the last execution time so as to never execute the same task more than once.
		/// </summary>
		/// <param name="lastExec"></param>
		/// <returns></returns>
		public bool CheckLastExec(string lastExec)
		{
			DateTime dtNow = DateTime.Now;
			DateTime dtLast;

			//dtLast might be null.
			if (!DateTime.TryParse(lastExec, out dtLast))
			{
				return true;
			}
			
			//Make sure we do not execute this twice.
			//Minute
			if (dtNow.Minute != dtLast.Minute) return true;
			//Hour
			if (dtNow.Hour != dtLast.Hour) return true;
			//Day
			if (dtNow.Date != dtLast.Date) return true;

			return false;
		}

		/// <summary>
		/// Checks if the date time given matches the execution time.
		/// </summary>
		/// <param name="dt">Date Time</param>
		/// <returns>True if can execute</returns>
		public bool CheckDateTime(DateTime dt)
		{
			//Minute
			if (_min != dt.Minute) return false;
			//Hour
			if (_hour != dt.Hour) return false;
			//Day of Month
			if (!(CronParser.Parse(_dom, 1, 31).Contains((int)dt.Day))) return false;
			//Month
			if (!(CronParser.Parse(_month, 1, 12).Contains((int)dt.Month))) return false;
			//Year
			if (!_year.Equals("*")) if (!_year.Equals(dt.Year.ToString())) return false;
			//Day of Week
			if (!(CronParser.Parse(_dow, (int)DayOfWeek.Sunday, (int)DayOfWeek.Saturday).Contains((int)dt.DayOfWeek))) return false;

			return true;
		}
	}
}
