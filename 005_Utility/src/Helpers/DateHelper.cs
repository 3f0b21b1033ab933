/*
 * Date calculations as DateTime extensions. They count and add business days that skip Saturdays,
 * Sundays and listed holidays, turn times into minute counts since 1970, truncate to the minute or
 * hour, and find the starts of quarters, months, years and recent periods. BusinessDaysUntil works
 * by arithmetic on whole weeks plus a remainder. CalendarDayAfterAddingBusinessDays instead steps
 * one calendar day at a time. The float and period helpers build on ConvertDateToKey,
 * GetQuarterStart and GetMonthStart.
 */
using System;
using System.Linq;

namespace Utility.Helpers
{
    public static class DateHelper
    {
        public static int BusinessDaysUntil(this DateTime firstDay, DateTime lastDay, params DateTime[] bankHolidays)
        {
            firstDay = firstDay.Date;
            lastDay = lastDay.Date;

            // Both ends count. For example, the same weekday gives 1, and the same Saturday gives
            // 0.
            if (firstDay > lastDay)
                throw new ArgumentException("Incorrect last day " + lastDay);

            TimeSpan span = lastDay - firstDay;
            int businessDays = span.Days + 1;
            int fullWeekCount = businessDays / 7;
            if (businessDays > fullWeekCount * 7)
            {
                // Maps Sunday from 0 to 7, so the week runs Monday=1 through Sunday=7.
                int firstDayOfWeek = (int)firstDay.DayOfWeek == 0 ? 7 : (int)firstDay.DayOfWeek;
                int lastDayOfWeek = (int)lastDay.DayOfWeek == 0 ? 7 : (int)lastDay.DayOfWeek;
                // Unwraps a remainder that crosses a weekend. For example, Friday(5) to Monday(1)
                // becomes 5..8, which covers 6 and 7, so 4 days minus 2 gives 2.
                if (lastDayOfWeek < firstDayOfWeek)
                    lastDayOfWeek += 7;
                // A remainder starting Monday to Saturday loses two days if it reaches Sunday(7)
                // and one if it reaches only Saturday. A remainder starting on Sunday loses that
                // Sunday.
                if (firstDayOfWeek <= 6)
                {
                    if (lastDayOfWeek >= 7)
                        businessDays -= 2;
                    else if (lastDayOfWeek >= 6)
                        businessDays -= 1;
                }
                else if (firstDayOfWeek <= 7 && lastDayOfWeek >= 7)
                    businessDays -= 1;
            }

            // Each full seven-day block holds exactly two weekend days.
            businessDays -= fullWeekCount + fullWeekCount;

            // Each listed date inside the range lowers the count by one, with no check against
            // weekends or repeated entries.
            foreach (DateTime bankHoliday in bankHolidays)
            {
                DateTime bh = bankHoliday.Date;
                if (firstDay <= bh && bh <= lastDay)
                    --businessDays;
            }

            return businessDays;
        }

        public static DateTime CalendarDayAfterAddingBusinessDays(this DateTime firstDay, int businessDays, params DateTime[] bankHolidays)
        {
            DateTime day = firstDay;
            int businessDay = 0;
            // The loop keeps going while fewer business days have been counted or the current day
            // is a non-business day, so the result lands on a business day. For example, Friday
            // plus 1 gives Monday. Holidays are matched on the exact DateTime, including its time.
            while (businessDay < businessDays || (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday || bankHolidays.Contains(day)))
            {
                day = day.AddDays(1);
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && !bankHolidays.Contains(day))
                    businessDay++;
            }
            return day;
        }

        /// <summary>
        /// Gets an index into a non-negative time that is internally
        /// consistent (doesn't have problems of date-only timestamps for times
        /// at the start of a day; instead it uses the number of minutes since 1970,
        /// relative to {date}, which is consistent internally)
        /// </summary>
        /// <param name="date"></param>
        public static int ConvertDateToKey(this DateTime date)
        {
            var basedate = new DateTime(1970, 1, 1, 0, 0, 0);
            // Gives minutes since 1970-01-01 00:00, ignoring Kind and negative for earlier dates.
            // Convert.ToInt32 rounds half to even, so 00:00:30 gives 0. It throws
            // OverflowException beyond the Int32 range.
            return Convert.ToInt32(date.Subtract(basedate).TotalMinutes);
        }

        public static float ConvertDateToFloat(this DateTime date)
        {
            // Keys above 16,777,216 exceed float's exact integer range, so neighbouring minutes
            // can map to the same float.
            return ConvertDateToKey(date);
        }

        public static float ConvertDateToFloat(this DateTime? date)
        {
            if (date == null)
                return 0;
            return ConvertDateToFloat(date.Value);
        }

        /// <summary>
        /// Cuts off the seconds, so the time falls on the start of its minute.
        /// </summary>
        public static DateTime RoundToMinute(this DateTime dateTime) => new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerMinute, dateTime.Kind);

        /// <summary>
        /// False for default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public static bool HasValue(this DateTime date) => date != default;

        public static DateTime RoundToHour(this DateTime dateTime) => new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerHour, dateTime.Kind);

        public static DateTime AddWeeks(this DateTime dateTime, int numberOfWeeks)
        {
            return dateTime.AddDays(numberOfWeeks * 7);
        }

        public static int GetQuarter(this DateTime dateTime)
        {
            // Months 1-3 give 1, 4-6 give 2, and so on. For example, May gives (4/3)+1 = 2.
            return (dateTime.Month - 1) / 3 + 1;
        }

        public static bool IsSameWeek(this DateTime date1, DateTime date2)
        {
            if (date1>date2)
            {
                var tempDate = date2;
                date2 = date1;
                date1 = tempDate;
            }
            date1 = date1.Date;
            date2 = date2.Date;
            // Dates within 7 days count as the same week only if the later one has the same or a
            // higher DayOfWeek, with Sunday as 0. Two dates on the same day give true.
            return date2 - date1 < TimeSpan.FromDays(7) && (int)date2.DayOfWeek >= (int)date1.DayOfWeek;
        }

        public static DateTime GetQuarterStart(this DateTime date)
        {
            // Time and Kind are dropped. For example, August gives (7/3)*3+1 = 7, so July 1.
            return new DateTime(date.Year, ((date.Month - 1) / 3 * 3) + 1, 1);
        }

        public static DateTime GetMonthStart(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetYearStart(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime GetTwoQuarterStart(this DateTime date)
        {
            // Steps back one day into the previous quarter, then takes that quarter's start. For
            // example, Aug 15 gives Jul 1, then Jun 30, then Apr 1.
            return date.GetQuarterStart().AddDays(-1).GetQuarterStart();
        }

        public static DateTime GetThreeMonthsStart(this DateTime date)
        {
            // AddMonths clamps to month end, so May 31 gives Feb 28 or 29, and then Feb 1.
            return date.AddMonths(-3).GetMonthStart();
        }

        public static DateTime GetSixMonthsStart(this DateTime date)
        {
            return date.AddMonths(-6).GetMonthStart();
        }
    }
}
