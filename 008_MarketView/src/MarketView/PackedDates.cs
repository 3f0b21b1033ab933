using System;

namespace MarketView
{
    /// <summary>
    /// Dates that indicator series carry packed into one number: year and day of year (yyyyddd), or
    /// day of year and year (dddyyyy). A number that is no such date gives DateTime.MinValue.
    /// </summary>
    internal static class PackedDates
    {
        public static DateTime YearAndDayToDateTime(this int value) => FromYearAndDay(value / 1000, value % 1000);

        public static DateTime YearAndDayToDateTime(this float value) => float.IsNaN(value) ? DateTime.MinValue : ((int)value).YearAndDayToDateTime();

        public static DateTime DayAndYearToDateTime(this int value) => FromYearAndDay(value % 10000, value / 10000);

        /// <summary>
        /// A date other than the minimum and maximum DateTime values.
        /// </summary>
        public static bool IsValid(this DateTime value) => value != DateTime.MinValue && value != DateTime.MaxValue;

        private static DateTime FromYearAndDay(int year, int day)
        {
            if (year < 1 || year > 9999 || day < 1 || day > 366)
                return DateTime.MinValue;
            var date = new DateTime(year, 1, 1).AddDays(day - 1);
            return date.Year == year ? date : DateTime.MinValue;
        }
    }
}
