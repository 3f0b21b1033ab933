/*
 * Works on time-bucketed price bars. It snaps any timestamp to the start of the bar that contains
 * it, for durations from one minute to one month, and steps forward or back by whole bars. From
 * those steps it derives range windows and lookback or lookforward dates that skip weekends and
 * exchange holidays. It also lines one bar series up with another's timestamps, folds fine bars
 * into coarser ones, and reads plain, derived or predicted (P-prefixed) field values.
 * GetDurationStart is the base most time methods route through. The only mutable shared state is a
 * pair of culture date and time patterns, cached on the first GetDateFormat call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace Shared
{
    public static class BarHelper
    {
        public static readonly string PConesName = "PCONE";
        public static readonly string EarningsName = "EARNINGS";
        public static readonly string ElectionIndicatorKeyName = "ELECTION";
        public static readonly string CustomDataKeyName = "CUSTOMDATA";
        public static readonly string EarningsIsUpdatingHistoryPropertyName = "IsUpdatingHistory";
        public static readonly string TrendCrossPointsStyleKey = "TrendCrossPoint";
        public static readonly string PredictedTrueRangeSeriesStyleKey = "PredictedTrueRangeKey";

        /// <summary>
        /// Origin for the integer minute keys used by ConvertDateToKey and ConvertKeyToDate; on the
        /// way back a key of 0 means "no date", not this instant.
        /// </summary>
        private static readonly DateTime baseDate = new DateTime(1970, 1, 1);
        /// <summary>
        /// One-element array holding the enum's default (zero) value; GetValidBarRanges offers it
        /// as the only range for BarDuration.None.
        /// </summary>
        private static readonly BarRange[] noneRange = new BarRange[1];

        /// <summary>
        /// Ranges offered for every minute duration: Custom first, then windows from one hour up to
        /// one week.
        /// </summary>
        private static readonly BarRange[] minuteRanges = new BarRange[] {
            BarRange.Custom,
            BarRange.Hour1,
            BarRange.Hour4,
            BarRange.Hour8,
            BarRange.Day1,
            BarRange.Day2,
            BarRange.Day3,
            BarRange.Week1
        };

        /// <summary>
        /// Ranges for hourly durations begin at one day, because shorter windows would hold only a
        /// handful of bars.
        /// </summary>
        private static readonly BarRange[] hourRanges = new BarRange[] {
            BarRange.Custom,
            BarRange.Day1,
            BarRange.Day2,
            BarRange.Day3,
            BarRange.Week1,
            BarRange.Week2,
            BarRange.Week3,
            BarRange.Month1
        };

        /// <summary>
        /// Daily ranges run from three days to ten years.
        /// </summary>
        private static readonly BarRange[] dayRanges = new BarRange[] {
            BarRange.Custom,
            BarRange.Day3,
            BarRange.Week1,
            BarRange.Week2,
            BarRange.Week3,
            BarRange.Month1,
            BarRange.Month2,
            BarRange.Month3,
            BarRange.Month6,
            BarRange.Month9,
            BarRange.Year1,
            BarRange.Year2,
            BarRange.Year3,
            BarRange.Year4,
            BarRange.Year5,
            BarRange.Year10
        };

        /// <summary>
        /// Weekly ranges start at two weeks, so a window always spans more than one bar.
        /// </summary>
        private static readonly BarRange[] weekRanges = new BarRange[] {
            BarRange.Custom,
            BarRange.Week2,
            BarRange.Week3,
            BarRange.Month1,
            BarRange.Month2,
            BarRange.Month3,
            BarRange.Month6,
            BarRange.Month9,
            BarRange.Year1,
            BarRange.Year2,
            BarRange.Year3,
            BarRange.Year4,
            BarRange.Year5,
            BarRange.Year10
        };

        /// <summary>
        /// Monthly ranges start at two months and go up to ten years.
        /// </summary>
        private static readonly BarRange[] monthRanges = new BarRange[] {
            BarRange.Custom,
            BarRange.Month2,
            BarRange.Month3,
            BarRange.Month6,
            BarRange.Month9,
            BarRange.Year1,
            BarRange.Year2,
            BarRange.Year3,
            BarRange.Year4,
            BarRange.Year5,
            BarRange.Year10
        };

        /// <summary>
        /// Captured once from CurrentCulture on the first GetDateFormat call and never refreshed,
        /// so later culture changes are not reflected.
        /// </summary>
        private static string _shortTime;

        private static string _shortDate;

        #region GetMatchingBars

        /// <summary>
        /// Returns exactly one new bar per primary bar, in primary order. Each carries the
        /// secondary bar with the same StartTime or, failing that, the latest earlier one,
        /// restamped with the primary time. Both lists are expected in ascending time order; the
        /// index i only moves forward, so the walk is linear. Example: secondary 10:00, 10:05,
        /// 10:15, 10:20 and primary 10:10 stop i at 10:15, so the copy comes from 10:05.
        /// </summary>
        public static IList<IBar> GetMatchingBars(IList<IBar> primaryBars, IList<IBar> secondaryBars)
        {
            var matchingBars = new List<IBar>();

            // No primary bars means nothing to align to, so the empty list goes back at once.
            if (primaryBars.IsNone())
            {
                return matchingBars;
            }

            // A null secondary list is treated as empty, which sends every primary bar down the
            // blank-bar path below.
            if (secondaryBars == null)
            {
                secondaryBars = new List<IBar>();
            }

            var i = 0;
            foreach (var primaryBar in primaryBars)
            {
                // With no secondary data, each result is a blank bar from New() that carries only
                // the primary bar's time.
                if (secondaryBars.Count() == 0)
                {
                    var none = primaryBar.New();
                    none.StartTime = primaryBar.StartTime;
                    matchingBars.Add(none);
                    continue;
                }

                // Stops at the first secondary bar not earlier than the primary bar, or at the
                // last index; the i + 1 guard keeps i in range.
                while (i + 1 < secondaryBars.Count && secondaryBars[i].StartTime < primaryBar.StartTime)
                {
                    i++;
                }

                var matchingBar = primaryBar.New();
                // An exact time match copies that bar. When i reached the last index, the last
                // secondary bar is copied even if it starts after the primary bar.
                if (secondaryBars[i].StartTime == primaryBar.StartTime || i == secondaryBars.Count - 1)
                {
                    // same time or last secondaryBars are not advanced
                    matchingBar.Copy(secondaryBars[i]);
                }
                else if (i > 0)
                {
                    // secondaryBars[i] starts after the primary bar, so the bar before it is the
                    // latest one not later than the primary time.
                    matchingBar.Copy(secondaryBars[i - 1]);
                }
                else
                {
                    // The first secondary bar already starts after this primary bar; there is no
                    // earlier bar, so the first one is used.
                    matchingBar.Copy(secondaryBars[0]);
                }

                // Restamped after Copy so the result lines up with the primary bar whatever time
                // was copied in.
                matchingBar.StartTime = primaryBar.StartTime;
                matchingBars.Add(matchingBar);
            }

            return matchingBars;
        }

        /// <summary>
        /// Searches an ascending key list with halving probes. It returns the index of an exact
        /// match, otherwise the index of the next larger key. A key before the first entry gives 0,
        /// a key past the last entry gives the last index, and an empty list gives -1. Example:
        /// keys 10, 20, 30, 40 and dateKey 25 probe index 2 (30, too high), then index 1 (20), then
        /// return 2.
        /// </summary>
        public static int GetNearestDateIndex(int dateKey, IList<int> listKeys)
        {
            if (listKeys.Count < 1)
            {
                return -1; // no date to compare to
            }
            if (listKeys.Count == 1)
            {
                return 0;
            }

            var low = 0;
            var high = listKeys.Count - 1; // last date
            var current = listKeys[low];
            while (current < dateKey)
            {
                // low and high are adjacent and listKeys[low] is still below dateKey, so high is
                // the upper neighbour.
                if (high - low < 2)
                {
                    return high;
                }
                var oldLow = low;
                // Probe the midpoint between low and high, rounded up so the probe always moves at
                // least one step.
                low = low + (high - oldLow + 1) / 2;
                if (listKeys[low] <= dateKey)
                {
                    current = listKeys[low];
                }
                else
                {
                    // The probe overshot dateKey: shrink high to the probe and retry from the
                    // previous low.
                    high = low;
                    low = oldLow;
                }
            }

            return low;
        }

        /// <summary>
        /// Same search as GetNearestDateIndex, over bar start times, after snapping date to the
        /// start of its bar. Unlike that method, a date after the last bar gives -1 rather than the
        /// last index. A date before the first bar gives 0.
        /// </summary>
        public static int GetNearestBarDateIndex(DateTime date, BarDuration duration, IList<DateTime> barDates)
        {
            // Snapping first makes any time inside a bar compare equal to that bar's start, so it
            // matches exactly.
            var durationStart = GetDurationStart(duration, date);
            if (barDates.Count < 1)
            {
                return -1;
            }

            if (durationStart < barDates[0])
            {
                return 0;
            }

            if (durationStart > barDates[barDates.Count - 1])
            {
                return -1;
            }

            var low = 0;
            var high = barDates.Count - 1;
            var current = barDates[low];
            while (current < durationStart)
            {
                if (high - low < 2)
                {
                    return high;
                }
                var oldLow = low;
                low = low + (high - oldLow + 1) / 2;
                if (barDates[low] <= durationStart)
                {
                    current = barDates[low];
                }
                else
                {
                    high = low;
                    low = oldLow;
                }
            }

            return low;
        }
        #endregion

        #region GetDurationTime
        /// <summary>
        /// Fixed length of one bar. Month is approximated as 31 days, which is why the stepping
        /// methods use AddMonths for months instead. None has zero length; values not listed throw.
        /// </summary>
        public static TimeSpan GetDurationTime(BarDuration duration)
        {
            switch (duration)
            {
                case BarDuration.None:
                    return TimeSpan.FromSeconds(0);
                case BarDuration.Minute:
                    return TimeSpan.FromMinutes(1);
                case BarDuration.Minute5:
                    return TimeSpan.FromMinutes(5);
                case BarDuration.Minute15:
                    return TimeSpan.FromMinutes(15);
                case BarDuration.Minute30:
                    return TimeSpan.FromMinutes(30);
                case BarDuration.Hour:
                    return TimeSpan.FromHours(1);
                case BarDuration.Hour4:
                    return TimeSpan.FromHours(4);
                case BarDuration.Day:
                    return TimeSpan.FromDays(1.0);
                case BarDuration.Week:
                    return TimeSpan.FromDays(7.0);
                case BarDuration.Month:
                    return TimeSpan.FromDays(31.0); // not consistent number
                default:
                    throw new ArgumentException();
            }
        }

        #endregion

        #region GetDurationStart
        /// <summary>
        /// Floors dateTime to the start of the bar that contains it. DateTime.MinValue passes
        /// through unchanged, so that sentinel survives and no step goes below the smallest
        /// DateTime. None throws here, unlike in GetDurationTime.
        /// </summary>
        public static DateTime GetDurationStart(BarDuration duration, DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return dateTime;
            }
            DateTime start;
            switch (duration)
            {
                case BarDuration.Minute:
                    start = dateTime.RoundToMinute();
                    break;
                case BarDuration.Minute5:
                    start = dateTime.RoundToMinute();
                    // Step back a minute at a time to a multiple of five, e.g. 10:37 becomes
                    // 10:35.
                    while (start.Minute % 5 != 0)
                    {
                        start = start.AddMinutes(-1);
                    }
                    break;
                case BarDuration.Minute15:
                    start = dateTime.RoundToMinute();
                    while (start.Minute % 5 != 0)
                    {
                        start = start.AddMinutes(-1);
                    }
                    // From a 5-aligned minute, 5-minute steps reach a multiple of 15 within two
                    // steps, e.g. 10:44 becomes 10:40, then 10:35, then 10:30.
                    while (start.Minute % 15 != 0)
                    {
                        start = start.AddMinutes(-5);
                    }
                    break;
                case BarDuration.Minute30:
                    start = dateTime.RoundToMinute();
                    while (start.Minute % 5 != 0)
                    {
                        start = start.AddMinutes(-1);
                    }
                    while (start.Minute % 15 != 0)
                    {
                        start = start.AddMinutes(-5);
                    }
                    // 15-aligned minutes are 0, 15, 30 or 45, so at most one 15-minute step is
                    // needed, e.g. 10:59 becomes 10:55, then 10:45, then 10:30.
                    while (start.Minute % 30 != 0)
                    {
                        start = start.AddMinutes(-15);
                    }
                    break;
                case BarDuration.Hour:
                    start = dateTime.RoundToHour();
                    break;
                case BarDuration.Hour4:
                    start = dateTime.RoundToHour();
                    // Step back to an hour that is a multiple of four, e.g. hour 14 becomes 12.
                    while (start.Hour % 4 != 0)
                    {
                        start = start.AddHours(-1);
                    }
                    break;
                case BarDuration.Day:
                    start = dateTime.Date;
                    break;
                case BarDuration.Week:
                    // Weeks start on Saturday, and GetWeekStart keeps the time of day, so a weekly
                    // start is not forced to midnight.
                    start = GetWeekStart(dateTime);
                    break;
                case BarDuration.Month:
                    // First day of the month at midnight.
                    start = new DateTime(dateTime.Year, dateTime.Month, 1);
                    break;
                default:
                    throw new ArgumentException("Invalid BarDuration: " + duration.ToString());
            }
            return start;
        }
        #endregion

        #region GetRangeStartTime

        /// <summary>
        /// Computes the first bar start of a window that ends at endTime. It subtracts the range
        /// length, then moves to the next bar start, so the window holds roughly one range worth of
        /// whole bars. Example: Day duration, Week1 and an endTime of Friday midnight subtract
        /// seven days to the prior Friday, and the next start is Saturday midnight. For Custom, the
        /// given startTime is returned, or MinValue if none was given.
        /// </summary>
        public static DateTime GetRangeStartTime(
            BarDuration duration,
            BarRange range,
            DateTime? startTime = null,
            DateTime? endTime = null)
        {
            // A missing endTime or MinValue means "up to today" and is handled by the else branch.
            if (endTime != null && endTime != DateTime.MinValue)
            {
                switch (range)
                {
                    case BarRange.Custom:
                        break;
                    case BarRange.Hour1:
                        startTime = GetNextStartTime(duration, endTime.Value.AddHours(-1));
                        break;
                    case BarRange.Hour4:
                        startTime = GetNextStartTime(duration, endTime.Value.AddHours(-4));
                        break;
                    case BarRange.Hour8:
                        startTime = GetNextStartTime(duration, endTime.Value.AddHours(-8));
                        break;
                    case BarRange.Day1:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-1));
                        break;
                    case BarRange.Day2:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-2));
                        break;
                    case BarRange.Day3:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-3));
                        break;
                    case BarRange.Week1:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-7));
                        break;
                    case BarRange.Week2:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-14));
                        break;
                    case BarRange.Week3:
                        startTime = GetNextStartTime(duration, endTime.Value.AddDays(-21));
                        break;
                    case BarRange.Month1:
                        startTime = GetNextStartTime(duration, endTime.Value.AddMonths(-1));
                        break;
                    case BarRange.Month2:
                        startTime = GetNextStartTime(duration, endTime.Value.AddMonths(-2));
                        break;
                    case BarRange.Month3:
                        startTime = GetNextStartTime(duration, endTime.Value.AddMonths(-3));
                        break;
                    case BarRange.Month6:
                        startTime = GetNextStartTime(duration, endTime.Value.AddMonths(-6));
                        break;
                    case BarRange.Month9:
                        startTime = GetNextStartTime(duration, endTime.Value.AddMonths(-9));
                        break;
                    case BarRange.Year1:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-1));
                        break;
                    case BarRange.Year2:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-2));
                        break;
                    case BarRange.Year3:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-3));
                        break;
                    case BarRange.Year4:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-4));
                        break;
                    case BarRange.Year5:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-5));
                        break;
                    case BarRange.Year10:
                        startTime = GetNextStartTime(duration, endTime.Value.AddYears(-10));
                        break;
                    default:
                        throw new ArgumentException(string.Format("Invalid BarRange: {0}", range));
                }
            }
            else
            {
                // Recurses once with today's midnight as a concrete endTime, so the first branch
                // runs on the second call.
                return GetRangeStartTime(duration, range, startTime, DateTime.Now.Date);
            }
            return startTime ?? DateTime.MinValue;
        }
        #endregion GetRangeStartTime

        #region GetRangeEndTime
        /// <summary>
        /// Mirror of GetRangeStartTime: it adds the range to startTime, then steps back one bar to
        /// get the last bar start inside the window. Example: Day duration, Week1 and a start of
        /// Saturday midnight add seven days to the next Saturday, and the previous start is Friday
        /// midnight. Custom has no length and throws here.
        /// </summary>
        public static DateTime GetRangeEndTime(BarDuration duration, BarRange range, DateTime startTime)
        {
            switch (range)
            {
                case BarRange.Hour1:
                    return GetPreviousStartTime(duration, startTime.AddHours(1));
                case BarRange.Hour4:
                    return GetPreviousStartTime(duration, startTime.AddHours(4));
                case BarRange.Hour8:
                    return GetPreviousStartTime(duration, startTime.AddHours(8));
                case BarRange.Day1:
                    return GetPreviousStartTime(duration, startTime.AddDays(1));
                case BarRange.Day2:
                    return GetPreviousStartTime(duration, startTime.AddDays(2));
                case BarRange.Day3:
                    return GetPreviousStartTime(duration, startTime.AddDays(3));
                case BarRange.Week1:
                    return GetPreviousStartTime(duration, startTime.AddDays(7));
                case BarRange.Week2:
                    return GetPreviousStartTime(duration, startTime.AddDays(14));
                case BarRange.Week3:
                    return GetPreviousStartTime(duration, startTime.AddDays(21));
                case BarRange.Month1:
                    return GetPreviousStartTime(duration, startTime.AddMonths(1));
                case BarRange.Month2:
                    return GetPreviousStartTime(duration, startTime.AddMonths(2));
                case BarRange.Month3:
                    return GetPreviousStartTime(duration, startTime.AddMonths(3));
                case BarRange.Month6:
                    return GetPreviousStartTime(duration, startTime.AddMonths(6));
                case BarRange.Month9:
                    return GetPreviousStartTime(duration, startTime.AddMonths(9));
                case BarRange.Year1:
                    return GetPreviousStartTime(duration, startTime.AddYears(1));
                case BarRange.Year2:
                    return GetPreviousStartTime(duration, startTime.AddYears(2));
                case BarRange.Year3:
                    return GetPreviousStartTime(duration, startTime.AddYears(3));
                case BarRange.Year4:
                    return GetPreviousStartTime(duration, startTime.AddYears(4));
                case BarRange.Year5:
                    return GetPreviousStartTime(duration, startTime.AddYears(5));
                case BarRange.Year10:
                    return GetPreviousStartTime(duration, startTime.AddYears(10));
                default:
                    throw new ArgumentException("Invalid BarRange: " + range.ToString());
            }
        }
        #endregion GetRangeEndTime

        #region StartTime increment
        /// <summary>
        /// Snaps startTime to its bar, then adds one bar, e.g. Minute15 turns 10:37 into 10:30 and
        /// then 10:45. Months use AddMonths because GetDurationTime gives a fixed 31 days.
        /// </summary>
        public static DateTime GetNextStartTime(BarDuration duration, DateTime startTime)
        {
            startTime = GetDurationStart(duration, startTime);
            return duration != BarDuration.Month ?
                startTime.Add(GetDurationTime(duration)) :
                startTime.AddMonths(+1);
        }

        /// <summary>
        /// Snaps, then steps back one bar. Stepping below DateTime.MinValue throws inside the try;
        /// that error is logged and the snapped start is returned instead. The snap itself sits
        /// outside the try, so its exceptions still propagate.
        /// </summary>
        public static DateTime GetPreviousStartTime(BarDuration duration, DateTime startTime)
        {
            startTime = GetDurationStart(duration, startTime);
            try
            {
                return duration != BarDuration.Month ?
                    startTime.Add(-GetDurationTime(duration)) :
                    startTime.AddMonths(-1);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return startTime;
            }
        }

        /// <summary>
        /// Inclusive last second of the bar containing startTime, e.g. Hour and 10:20 give
        /// 10:59:59. Aggregate uses this as the group boundary.
        /// </summary>
        public static DateTime GetEndTime(BarDuration duration, DateTime startTime)
        {
            return GetNextStartTime(duration, startTime).AddSeconds(-1);
        }
        #endregion

        /// <summary>
        /// Relies on the enum's numeric order: Day and every member numbered above it count as day
        /// or longer. The lookback methods make the same assumption with &lt; and &gt; against Day.
        /// </summary>
        public static bool IsDayDuration(BarDuration duration)
        {
            return (byte)duration >= (byte)BarDuration.Day;
        }

        /// <summary>
        /// True only for Day, Minute30 and Minute.
        /// </summary>
        public static bool IsPrimaryDuration(this BarDuration duration)
        {
            return duration == BarDuration.Day ||
                duration == BarDuration.Minute30 ||
                duration == BarDuration.Minute;
        }

        /// <summary>
        /// Maps a duration to its base family: the minute family to Minute, the hour family to
        /// Hour, and Day, Week and Month to Day.
        /// </summary>
        public static BarDuration GetPrimaryDuration(BarDuration duration)
        {
            switch (duration)
            {
                case BarDuration.None:
                    return BarDuration.None;
                case BarDuration.Minute:
                    return BarDuration.Minute;
                case BarDuration.Minute5:
                    return BarDuration.Minute;
                case BarDuration.Minute15:
                    return BarDuration.Minute;
                case BarDuration.Minute30:
                    return BarDuration.Minute;
                case BarDuration.Hour:
                    return BarDuration.Hour;
                case BarDuration.Hour4:
                    return BarDuration.Hour;
                case BarDuration.Day:
                    return BarDuration.Day;
                case BarDuration.Week:
                    return BarDuration.Day;
                case BarDuration.Month:
                    return BarDuration.Day;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Display label for a duration; values not listed throw.
        /// </summary>
        public static string GetDurationText(BarDuration duration)
        {
            switch (duration)
            {
                case BarDuration.Minute:
                    return "1 minute";
                case BarDuration.Minute5:
                    return "5 minute";
                case BarDuration.Minute15:
                    return "15 minute";
                case BarDuration.Minute30:
                    return "30 minute";
                case BarDuration.Hour:
                    return "1 hour";
                case BarDuration.Hour4:
                    return "4 hour";
                case BarDuration.Day:
                    return "1 day";
                case BarDuration.Week:
                    return "1 week";
                case BarDuration.Month:
                    return "1 month";
                case BarDuration.None:
                    return "None";
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Parses the field name through EnumUtils. With a non-null option whose UseActualValues is
        /// true, predicted fields are swapped for their actual counterparts. A null option leaves
        /// the parsed field as it is.
        /// </summary>
        public static BarField GetBarField(string name, CalcOptions option = null)
        {
            var field = EnumUtils.ParseEnum<BarField>(name);
            if (option?.UseActualValues == true)
                return GetActualField(field);
            else
                return field;
        }

        /// <summary>
        /// PTypical, PTypical2 and PTypical3 all collapse to Typical. Fields with no actual
        /// counterpart, such as PStrength, come back unchanged.
        /// </summary>
        private static BarField GetActualField(BarField field)
        {
            switch (field)
            {
                case BarField.PHigh:
                    return BarField.High;
                case BarField.PLow:
                    return BarField.Low;
                case BarField.PTypical:
                case BarField.PTypical2:
                case BarField.PTypical3:
                    return BarField.Typical;
                case BarField.PClose:
                    return BarField.Close;
                default:
                    return field;
            }
        }

        /// <summary>
        /// Walks back periods bars from start. After each step, intraday bars on an exchange with
        /// trading hours that land before the open jump to the previous day's last bar, and then
        /// weekends and holidays are skipped. For Day duration the result is pushed 4% further back
        /// and cut to midnight. Example: a walk that spans 70 days gives -70 * 0.04 = -2.8 days
        /// extra. With periods of 0, start is returned unchanged, or start.Date for Day.
        /// </summary>
        public static DateTime GetLookbackDate(
            DateTime start,
            BarDuration duration,
            int periods,
            IExchange exchange,
            bool everydayTrading)
        {
            var previous = start;
            for (var i = 0; i < periods; i++)
            {
                previous = GetPreviousStartTime(duration, previous);
                if (duration < BarDuration.Day && !exchange.Is24_7 && previous.TimeOfDay < exchange.BeginTrading)
                {
                    // Takes the previous day's close minus one second and snaps it, giving the
                    // last bar that starts before the close, e.g. Hour and a 16:00 close give
                    // 15:00.
                    previous = GetDurationStart(duration, previous.Date.AddDays(-1).Add(exchange.EndTrading).AddSeconds(-1));
                }
                previous = GetPreviousWorkingDate(previous, duration, exchange, everydayTrading);
            }

            if (duration == BarDuration.Day)
            {
                // increase look back for daily bars
                var days = (previous - start).TotalDays * 0.04;
                return previous.AddDays(days).Date;
            }
            return previous;
        }

        /// <summary>
        /// Moves start back until it is off weekends and exchange holidays. This is a no-op for
        /// durations longer than Day or when everydayTrading is set. Weekends are skipped even for
        /// a 24/7 exchange. Example: Hour, Sunday 10:00 and a 16:00 close go to Saturday's 15:00
        /// bar, which is still a weekend, and then to Friday 15:00.
        /// </summary>
        public static DateTime GetPreviousWorkingDate(DateTime start, BarDuration duration, IExchange exchange, bool everydayTrading)
        {
            if (duration > BarDuration.Day || everydayTrading)
            {
                return start;
            }
            while (start.DayOfWeek == DayOfWeek.Saturday ||
                start.DayOfWeek == DayOfWeek.Sunday ||
                exchange.Holidays.Contains(start.Date))
            {
                // loop until working date found
                if (duration == BarDuration.Day)
                {
                    // Daily bars simply move to the previous midnight.
                    start = start.Date.AddDays(-1);
                }
                else if (exchange.Is24_7)
                {
                    // Snapping the day's midnight and stepping back one bar gives the last bar of
                    // the previous calendar day.
                    start = GetPreviousStartTime(duration, start.Date);
                }
                else
                {
                    // The bar before the previous day's close, so the result stays inside that
                    // day's session.
                    start = GetPreviousStartTime(duration, start.Date.AddDays(-1).Add(exchange.EndTrading));
                }
            }

            return start;
        }

        /// <summary>
        /// DayOfWeek runs from Sunday = 0 to Saturday = 6 and Friday is 5, so Saturday gives -1 and
        /// is lifted to 6. A Friday input counts as the first Friday, and each further order adds a
        /// week. Example: a Wednesday with order 1 adds 2 days; with order 3 it adds 16. The time
        /// of day of a supplied date is kept.
        /// </summary>
        public static DateTime GetNextFriday(int order, DateTime? date = null)
        {
            var today = date.GetValueOrDefault(DateTime.Today);
            var daysTillFriday = 5 - (int)today.DayOfWeek;
            if (daysTillFriday < 0)
                daysTillFriday += 7;
            return today.AddDays(daysTillFriday + (order - 1) * 7);
        }

        /// <summary>
        /// Moves to the Friday on or after date. That Friday is the third of its month when 14 days
        /// earlier is still in the month but 21 days earlier is not. A non-Friday input is
        /// therefore judged by the Friday that follows it.
        /// </summary>
        public static bool IsThirdFriday(DateTime date)
        {
            date = GetNextFriday(1, date);
            var month = date.AddDays(-14);
            if (month.Month == date.Month)
            {
                month = date.AddDays(-21);
                return month.Month != date.Month;
            }
            return false;
        }

        public static bool IsMonthlyExpiration(DateTime optionDate)
        {
            return IsThirdFriday(optionDate);
        }

        /// <summary>
        /// Forward mirror of GetLookbackDate. An intraday step that reaches or passes the close
        /// jumps to the next day's open, taken as is without snapping. There is no 4% extension.
        /// </summary>
        public static DateTime GetLookforwardDate(
            DateTime start,
            BarDuration duration,
            int periods,
            IExchange exchange,
            bool everydayTrading)
        {
            var next = start;
            for (var i = 0; i < periods; i++)
            {
                next = GetNextStartTime(duration, next);
                if (duration < BarDuration.Day && !exchange.Is24_7 && next.TimeOfDay >= exchange.EndTrading)
                {
                    next = next.Date.AddDays(1).Add(exchange.BeginTrading);
                }
                next = GetNextWorkingDate(next, duration, exchange, everydayTrading);
            }
            return next;
        }

        /// <summary>
        /// Moves start forward past weekends and exchange holidays. Daily bars and 24/7 exchanges
        /// go to the next midnight; other intraday bars go to the next day's open.
        /// </summary>
        public static DateTime GetNextWorkingDate(DateTime start, BarDuration duration, IExchange exchange, bool everydayTrading)
        {
            if (duration > BarDuration.Day || everydayTrading)
            {
                return start;
            }
            while (start.DayOfWeek == DayOfWeek.Saturday ||
                start.DayOfWeek == DayOfWeek.Sunday ||
                exchange.Holidays.Contains(start.Date))
            {
                // loop until working date found
                if (duration == BarDuration.Day || exchange.Is24_7)
                {
                    start = start.Date.AddDays(1);
                }
                else
                {
                    start = start.Date.AddDays(1).Add(exchange.BeginTrading);
                }
            }

            return start;
        }

        /// <summary>
        /// Finds the first bar whose calendar day is on or after each date and returns second minus
        /// first. This is negative when date2 is earlier, and null when either date is past every
        /// bar. Bars are expected in ascending order. Example: daily bars Monday to Friday at
        /// indices 0 to 4, with date1 Tuesday and date2 Thursday, give 3 - 1 = 2.
        /// </summary>
        public static int? GetIndexDifference(List<IBar> bars, DateTime date1, DateTime date2)
        {
            int first = -1;
            int second = -1;
            for (var i = 0; i < bars.Count; i++)
            {
                if (first == -1)
                {
                    if (bars[i].StartTime.Date >= date1.Date)
                    {
                        first = i;
                    }
                }
                if (second == -1)
                {
                    if (bars[i].StartTime.Date >= date2.Date)
                    {
                        second = i;
                    }
                }

                if (first != -1 && second != -1)
                {
                    return second - first;
                }
            }
            return null;
        }

        /// <summary>
        /// First bar whose calendar day is on or after date's, compared by date only; null when
        /// every bar is earlier.
        /// </summary>
        public static int? GetIndex(List<IBar> bars, DateTime date)
        {
            for (var i = 0; i < bars.Count; i++)
            {
                if (bars[i].StartTime.Date >= date.Date)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a fresh list on each call, so callers can change it without touching the shared
        /// tables. Durations with no case give an empty list.
        /// </summary>
        public static List<BarRange> GetValidBarRanges(BarDuration duration)
        {
            var result = new List<BarRange>();
            switch (duration)
            {
                case BarDuration.None:
                    result.AddRange(noneRange);
                    break;
                case BarDuration.Minute:
                case BarDuration.Minute5:
                case BarDuration.Minute15:
                case BarDuration.Minute30:
                    result.AddRange(minuteRanges);
                    break;
                case BarDuration.Hour:
                case BarDuration.Hour4:
                    result.AddRange(hourRanges);
                    break;
                case BarDuration.Day:
                    result.AddRange(dayRanges);
                    break;
                case BarDuration.Week:
                    result.AddRange(weekRanges);
                    break;
                case BarDuration.Month:
                    result.AddRange(monthRanges);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Custom is valid for every duration except None, whose only valid value is the enum's
        /// zero value.
        /// </summary>
        public static bool IsBarRangeValid(BarDuration duration, BarRange barRange)
        {
            return GetValidBarRanges(duration).Contains(barRange);
        }

        /// <summary>
        /// Date-time format for labelling bars: intraday durations show date and time, Day and Week
        /// show the date, and Month uses a fixed month/year pattern regardless of culture. None
        /// gives an empty string.
        /// </summary>
        public static string GetDateFormat(BarDuration duration)
        {
            var shortDate = _shortDate ?? (_shortDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            var shortTime = _shortTime ?? (_shortTime = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);

            switch (duration)
            {
                case BarDuration.Minute:
                case BarDuration.Minute5:
                case BarDuration.Minute15:
                case BarDuration.Minute30:
                case BarDuration.Hour:
                case BarDuration.Hour4:
                    return shortDate + " " + shortTime;

                case BarDuration.Day:
                case BarDuration.Week:
                    return shortDate;

                case BarDuration.Month:
                    return "MM/yyyy";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Weeks begin on Saturday: each day subtracts the days back to the preceding Saturday, and
        /// the time of day is kept, e.g. Wednesday 14:00 becomes the prior Saturday 14:00.
        /// </summary>
        public static DateTime GetWeekStart(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                    return date;
                case DayOfWeek.Sunday:
                    return date.AddDays(-1);
                case DayOfWeek.Monday:
                    return date.AddDays(-2);
                case DayOfWeek.Tuesday:
                    return date.AddDays(-3);
                case DayOfWeek.Wednesday:
                    return date.AddDays(-4);
                case DayOfWeek.Thursday:
                    return date.AddDays(-5);
                case DayOfWeek.Friday:
                    return date.AddDays(-6);
                default:
                    throw new ArgumentException("BarHelper.GetWeekStart: invalid day of week");
            }
        }

        #region Private methods

        /// <summary>
        /// Builds a fresh bar with the source's values and a new start time. The generic
        /// GetMatchingBars uses it to fill gaps without sharing an instance.
        /// </summary>
        private static TBar CopyBarFrom<TBar>(TBar sourceBar, DateTime barDateTime)
            where TBar : IPredictiveBar, new()
        {
            var destBar = new TBar();
            destBar.Copy(sourceBar);
            destBar.StartTime = barDateTime;

            return destBar;
        }

        #endregion

        #region PredictiveBar

        /// <summary>
        /// Reads one field. Predicted fields that have no value read as 0, and PMedian treats each
        /// missing side as 0. Derived fields are computed, e.g. Typical with High 12, Low 8 and
        /// Close 10 gives 30 / 3 = 10. AcquisitionsPerShare and DebtCashRatio exist only on PBar;
        /// any other bar gives NaN. Fields not listed throw.
        /// </summary>
        public static float GetValue(this IBar bar, BarField barField)
        {
            switch (barField)
            {
                case BarField.Open:
                    return bar.OpenPrice;
                case BarField.High:
                    return bar.HighPrice;
                case BarField.Low:
                    return bar.LowPrice;
                case BarField.Close:
                    return bar.ClosePrice;
                case BarField.Volume:
                    return bar.Volume;
                case BarField.OpenInterest:
                    return bar.OpenInterest;
                case BarField.PHigh:
                    return bar.PHigh.GetValueOrDefault();
                case BarField.PLow:
                    return bar.PLow.GetValueOrDefault();
                case BarField.PTypical:
                    return bar.PTypical.GetValueOrDefault();
                case BarField.PStrength:
                    return bar.PStrength.GetValueOrDefault();
                case BarField.PTypical2:
                    return bar.PTypical2.GetValueOrDefault();
                case BarField.PTypical3:
                    return bar.PTypical3.GetValueOrDefault();
                case BarField.PClose:
                    return bar.PClose.GetValueOrDefault();
                case BarField.PRelativeStrength:
                    return bar.PRelativeStrength.GetValueOrDefault();
                case BarField.MidPoint:
                    return (bar.HighPrice + bar.LowPrice) / 2;
                case BarField.CenterPoint:
                    return (bar.OpenPrice + bar.ClosePrice) / 2;
                case BarField.Typical:
                    return (bar.HighPrice + bar.LowPrice + bar.ClosePrice) / 3;
                case BarField.Range:
                    return bar.HighPrice - bar.LowPrice;
                case BarField.Change:
                    return bar.ClosePrice - bar.OpenPrice;
                case BarField.PMedian:
                    return (bar.PHigh.GetValueOrDefault() + bar.PLow.GetValueOrDefault()) / 2;
                case BarField.AcquisitionsPerShare:
                    return (bar as PBar)?.AcquisitionsPerShare ?? float.NaN;
                case BarField.DebtCashRatio:
                    return (bar as PBar)?.DebtCashRatio ?? float.NaN;
            }
            throw new ArgumentException(barField.ToString());
        }

        /// <summary>
        /// The predicted counterpart of a field (High gives PHigh, ...); a field without one gives
        /// its actual value.
        /// </summary>
        public static float GetPredictedValue(this IBar bar, BarField barField)
        {
            switch (barField)
            {
                case BarField.High:
                    return bar.GetValue(BarField.PHigh);
                case BarField.Low:
                    return bar.GetValue(BarField.PLow);
                case BarField.Close:
                    return bar.GetValue(BarField.PClose);
                case BarField.Typical:
                    return bar.GetValue(BarField.PTypical);
                case BarField.MidPoint:
                    // MidPoint's predicted form is PMedian, which GetValue builds from PHigh and
                    // PLow.
                    return bar.GetValue(BarField.PMedian);
                default:
                    return bar.GetValue(barField);
            }
        }

        /// <summary>
        /// Sets all eight predicted fields back to null.
        /// </summary>
        public static void ClearPrediction<TBar>(this TBar bar)
            where TBar : IPredictiveBar
        {
            bar.PHigh = null;
            bar.PLow = null;
            bar.PTypical = null;
            bar.PTypical2 = null;
            bar.PTypical3 = null;
            bar.PClose = null;
            bar.PStrength = null;
            bar.PRelativeStrength = null;
        }

        #endregion PredictiveBar

        #region Key Helper
        /// <summary>
        /// Minutes elapsed since the 1970 origin, e.g. one day later gives 1440. Earlier dates give
        /// negative keys. Convert.ToInt32 rounds any fractional minute to the nearest integer, and
        /// throws OverflowException beyond the int range.
        /// </summary>
        public static int ConvertDateToKey(DateTime startDate)
        {
            return Convert.ToInt32(startDate.Subtract(baseDate).TotalMinutes);
        }

        public static DateTime ConvertKeyToDate(int key)
        {
            // Key 0 maps to DateTime.MinValue, so the origin instant itself does not round-trip.
            return key != 0 ? baseDate.AddMinutes(key) : DateTime.MinValue;
        }

        public static DateTime GetDate(this IBar bar)
        {
            // Reads bar.Key as a minute key of this kind.
            return ConvertKeyToDate(bar.Key);
        }

        public static DateTime ConvertKeyToDate(float key)
        {
            // NaN is treated as key 0, so it gives MinValue. Other values are truncated toward
            // zero by the cast.
            return ConvertKeyToDate(float.IsNaN(key) ? 0 : (int)key);
        }
        #endregion

        #region Get Matching Bars
        //
        //                     ___
        //               ___       bars
        //                               barsToMatch
        //          ___      ___  ___
        //                              ___
        //    1     2        3    4     5
        public static IEnumerable<TBar> GetMatchingBars<TBar>(
            IEnumerable<IBar> primaryBars,
            IEnumerable<TBar> barsToMatch)
            where TBar : IPredictiveBar, new()
        {
            // Generic alignment: for each primary bar, the barsToMatch element with the same
            // StartTime is reused as the same instance. Otherwise a copy of the latest earlier
            // element is restamped, and before the first element a copy of the first is used. Both
            // sequences are expected in ascending order. Example with the diagram: primary 2 gets
            // a copy of bar 1, primary 3 reuses bar 3, and primary 5 gets a copy of bar 4, the
            // last one.
            if (barsToMatch.IsNone())
            {
                // With nothing to match, each primary bar yields a blank TBar carrying only
                // SymbolId, Duration and StartTime. The Select is lazy and runs only when the
                // result is enumerated.
                return primaryBars.Select(pb => new TBar { SymbolId = pb.SymbolId, Duration = pb.Duration, StartTime = pb.StartTime });
            }

            // Count() walks primaryBars once before the foreach walks it again.
            var matchingBars = new List<TBar>(primaryBars.Count());

            // enumerate and get each bar.
            var enumerator = barsToMatch.GetEnumerator();
            // Positions the enumerator on the first element so bar and lastBar start from it.
            enumerator.MoveNext();

            var bar = enumerator.Current;

            // sets default to first bar in case we don't find a match
            var lastBar = bar;

            foreach (var primaryBar in primaryBars)
            {
                // Advances past bars earlier than the primary bar, keeping the last one passed in
                // lastBar. Once barsToMatch runs out, bar and lastBar both stay on its final
                // element.
                while (primaryBar.StartTime > bar.StartTime)
                {
                    // less than primary bar - continue to next bar
                    lastBar = bar;
                    if (enumerator.MoveNext())
                    {
                        // get next
                        bar = enumerator.Current;
                    }
                    else
                    {
                        // end of bars or no actual bars
                        break;
                    }
                }

                // An exact time match reuses the bar itself; any other case copies lastBar and
                // restamps it.
                var matchingBar = primaryBar.StartTime == bar.StartTime ?
                    bar :
                    CopyBarFrom(lastBar, primaryBar.StartTime);

                matchingBars.Add(matchingBar);
            }

            return matchingBars;
        }
        #endregion

        #region StartTime
        /// <summary>
        /// Extension form of GetNextStartTime with the arguments swapped; it snaps the time, then
        /// adds one bar.
        /// </summary>
        public static DateTime GetNextStartTime(this DateTime startTime, BarDuration duration)
        {
            var durationStart = GetDurationStart(duration, startTime);

            return duration != BarDuration.Month ?
                durationStart.Add(GetDurationTime(duration)) :
                durationStart.AddMonths(+1);
        }

        /// <summary>
        /// Extension form of GetPreviousStartTime, without the try/catch, so stepping below
        /// DateTime.MinValue throws here.
        /// </summary>
        public static DateTime GetPreviousStartTime(this DateTime startTime, BarDuration duration)
        {
            var durationStart = GetDurationStart(duration, startTime);

            return duration != BarDuration.Month ?
                durationStart.Add(-GetDurationTime(duration)) :
                durationStart.AddMonths(-1);
        }

        /// <summary>
        /// True when dateTo falls in the same bar as today's midnight, false when HasValue()
        /// reports no value. For Month that is any day this month; for Hour, only a dateTo from
        /// 00:00 to 00:59 today.
        /// </summary>
        public static bool GetIsCustomDateToNow(DateTime? dateTo, BarDuration barDuration)
        {
            if (!dateTo.HasValue())
            {
                return false;
            }

            return GetDurationStart(barDuration, DateTime.Now.Date) == GetDurationStart(barDuration, dateTo.Value);
        }

        #endregion

        #region Aggregate
        /// <summary>
        /// Folds ascending bars into coarser aggregateDuration bars. A group starts at the snapped
        /// start of its first bar and takes every bar up to GetEndTime; a bar past that end closes
        /// the group and opens the next. Example: 5-minute bars from 10:00 to 10:55 aggregated to
        /// Hour form one 10:00 bar ending at 10:59:59. Predicted fields are copied only onto the
        /// final aggregate bar, from the last input bar.
        /// </summary>
        public static IEnumerable<TBar> Aggregate<TBar>(IEnumerable<TBar> bars, BarDuration aggregateDuration)
            where TBar : IBar, new()
        {
            var aggregateBars = new List<TBar>();

            if (bars.IsNone())
            {
                return aggregateBars;
            }

            TBar aggregateBar = default(TBar);
            // Starting at MinValue guarantees the first bar opens a group.
            var aggregateEndTime = DateTime.MinValue;

            foreach (var bar in bars)
            {
                if (bar.StartTime > aggregateEndTime)
                {
                    // Skips the add on the first pass, when no group exists yet.
                    if (aggregateBar != null)
                    {
                        aggregateBars.Add(aggregateBar);
                    }

                    aggregateBar = NewAggregateBar(aggregateDuration, bar);
                    aggregateEndTime = BarHelper.GetEndTime(aggregateBar.Duration, aggregateBar.StartTime);
                }

                Aggregate(bar, aggregateBar);
            }

            // LastOrDefault enumerates bars a second time to find the source of the predicted
            // values.
            var lastBar = bars.LastOrDefault();

            aggregateBar.PHigh = lastBar.PHigh;
            aggregateBar.PLow = lastBar.PLow;
            aggregateBar.PClose = lastBar.PClose;
            aggregateBar.PRelativeStrength = lastBar.PRelativeStrength;
            aggregateBar.PStrength = lastBar.PStrength;
            aggregateBar.PTypical = lastBar.PTypical;
            aggregateBar.PTypical2 = lastBar.PTypical2;
            aggregateBar.PTypical3 = lastBar.PTypical3;

            aggregateBars.Add(aggregateBar);

            return aggregateBars;
        }

        /// <summary>
        /// Merges one bar into its aggregate. Close is always taken from the latest bar. The first
        /// bar sets open, high, low, volume and open interest; later bars widen high and low. Up to
        /// and including Day, volume and open interest are summed. For longer durations they are
        /// kept as a running mean: daily volumes 100, 200 and 300 give 100, then (100 * 1 + 200) /
        /// 2 = 150, then (150 * 2 + 300) / 3 = 200.
        /// </summary>
        private static void Aggregate(IBar bar, IBar aggregateBar)
        {
            // aggregateBar.AggregateCount is incremented and the old value is returned
            var count = aggregateBar.AggregateCount++;

            // ClosePrice is always the most recent close
            aggregateBar.ClosePrice = bar.ClosePrice;

            // count is the value before the increment, so 0 marks the first bar folded into this
            // aggregate.
            if (count == 0)
            {
                // first bar for this aggregate bar
                aggregateBar.OpenPrice = bar.OpenPrice;
                aggregateBar.HighPrice = bar.HighPrice;
                aggregateBar.LowPrice = bar.LowPrice;
                aggregateBar.Volume = bar.Volume;
                aggregateBar.OpenInterest = bar.OpenInterest;
            }
            else
            {
                aggregateBar.HighPrice = Math.Max(aggregateBar.HighPrice, bar.HighPrice);
                aggregateBar.LowPrice = Math.Min(aggregateBar.LowPrice, bar.LowPrice);

                if (aggregateBar.Duration <= BarDuration.Day)
                {
                    // intraday bars are a sum for all the intraday bars
                    aggregateBar.Volume += bar.Volume;
                    aggregateBar.OpenInterest += bar.OpenInterest;
                }
                else
                {
                    // multi-day bars are an average daily volume
                    double totalVolume = aggregateBar.Volume * count + bar.Volume;
                    double totalOpenInterest = aggregateBar.OpenInterest * count + bar.OpenInterest;

                    // AggregateCount already includes this bar, so it is the divisor of the new
                    // mean.
                    aggregateBar.Volume = (float)(totalVolume / aggregateBar.AggregateCount);
                    aggregateBar.OpenInterest = (float)(totalOpenInterest / aggregateBar.AggregateCount);
                }
            }
        }

        /// <summary>
        /// Sets only Duration, the snapped StartTime and SymbolId. It relies on a fresh TBar
        /// reporting AggregateCount 0, so that the first bar Aggregate folds in sets the prices.
        /// </summary>
        private static TBar NewAggregateBar<TBar>(BarDuration aggregateDuration, TBar bar)
            where TBar : IBar, new()
        {
            return new TBar
            {
                Duration = aggregateDuration,
                StartTime = GetDurationStart(aggregateDuration, bar.StartTime),
                SymbolId = bar.SymbolId
            };
        }

        #endregion

    }
}
