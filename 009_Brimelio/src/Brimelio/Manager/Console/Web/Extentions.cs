namespace Brimelio.Manager.Console.Web
{
    using System;

    public static class Extentions
    {
        #region Variables
        #endregion

        #region Properties
        #endregion

        #region Constructors
        #endregion

        #region Methods
        /// <summary>
        /// Rounds Date/Time up to the next 15 minute mark
        /// </summary>
        /// <param name="value">The DateTime to round</param>
        /// <param name="roundAmount">What ammount of minutes to round to</param>
        public static DateTime RoundTime(this DateTime value, int roundAmount = 15)
        {
            // Rounds up to the next multiple of roundAmount minutes, counted from
            // DateTime.MinValue. With 15, 10:07 becomes 10:15 and 10:15 stays 10:15.
            long round = TimeSpan.FromMinutes(roundAmount).Ticks;
            // A zero roundAmount divides by zero and throws here.
            if (value.Ticks % round != 0)
            {
                // This constructor drops DateTime.Kind, so the result is Unspecified even when the
                // input was Utc or Local.
                return new DateTime((value.Ticks / round + 1) * round);
            }
            return value;
        }
        #endregion
    }
}
