/*
 * Fetches Commitments of Traders (COT) records for a symbol from the bars provider and lines them
 * up with daily or weekly price bars. GetCOTData turns them into three float series with one value
 * per bar, matched by the Monday of each bar's week. GetCOTIndexData returns the raw records for a
 * window widened by a number of weeks. The only shared state is the provider passed to the
 * constructor; both methods call it directly and read the first and last bar, so the bar list must
 * be non-empty.
 */
using System;
using System.Collections.Generic;
using DataModel;
using MDBroker;
using Shared;
using Utility.Logging;

namespace BusinessServer
{
    class COTMgr
    {
        private readonly BarsDataProvider _mdb;

        public COTMgr(BarsDataProvider mdb)
        {
            _mdb = mdb;
        }

        /// <summary>
        /// Returns three arrays, each as long as the bar list: commercial, large and scaled small
        /// positions. They are all zeros when no records come back, and NaN at bars whose week has
        /// no record.
        /// </summary>
        public float[][] GetCOTData(Symbol symbol, IList<IBar> bars, int smallMultiplier)
        {
            // Only the first bar's duration is checked, and other durations give null rather than
            // empty arrays.
            if (bars[0].Duration != BarDuration.Day && bars[0].Duration != BarDuration.Week)
            {
                return null;
            }

            List<COTData> cot;
            DateTime startTime = bars[0].StartTime;
            DateTime endTime = bars[bars.Count - 1].StartTime;

            try
            {
                cot = _mdb.DirectGetCOTData(symbol, startTime, endTime);
            }
            catch (Exception ex)
            {
                // A failed fetch is logged and treated like an empty result, so callers get
                // zero-filled arrays instead of an exception.
                cot = new List<COTData>();
                Log.Error(ex);
            }

            int count = bars.Count;
            var result = new[]
            {
                new float[count],  // Commercial  
                new float[count],  // Large 
                new float[count],  // Small
            };

            // New float arrays start at zero, so this early return yields all-zero series.
            if (cot.Count == 0)
            {
                return result;
            }

            // convert to a dictionary for quick lookup
            var cotByDate = new Dictionary<DateTime, COTData>();
            foreach (var item in cot)
            {
                // Add throws on a second record with the same date, and that exception is not
                // caught here.
                cotByDate.Add(item.Date, item);
            }

            for (int i = 0; i < count; i++)
            {
                // Align to Monday
                DateTime copTime = bars[i].StartTime.Date;
                // Each bar date is mapped to a Monday, with time of day dropped. Tuesday to
                // Saturday step back to the Monday of the same week, for example Thursday minus 3
                // days.
                DateTime copDay = DateTime.MinValue;
                switch (copTime.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        copDay = copTime;
                        break;
                    case DayOfWeek.Tuesday:
                        copDay = copTime.AddDays(-1);
                        break;
                    case DayOfWeek.Wednesday:
                        copDay = copTime.AddDays(-2);
                        break;
                    case DayOfWeek.Thursday:
                        copDay = copTime.AddDays(-3);
                        break;
                    case DayOfWeek.Friday:
                        copDay = copTime.AddDays(-4);
                        break;
                    case DayOfWeek.Saturday:
                        copDay = copTime.AddDays(-5);
                        break;
                    case DayOfWeek.Sunday:
                        // Sunday moves forward to the next day's Monday rather than back six days.
                        copDay = copTime.AddDays(1);
                        break;
                }

                // The lookup needs a record whose Date equals that Monday exactly, at midnight.
                if (cotByDate.TryGetValue(copDay, out var copData))
                {
                    result[0][i] = copData.Commercial;
                    result[1][i] = copData.Large;
                    // Only the small series is scaled: a Small of 1.5 with smallMultiplier 10
                    // stores 15.
                    result[2][i] = copData.Small * smallMultiplier;
                }
                else
                {
                    result[0][i] = float.NaN;
                    result[1][i] = float.NaN;
                    result[2][i] = float.NaN;
                }
            }

            return result;
        }

        public List<COTData> GetCOTIndexData(Symbol symbol, IList<IBar> bars, int lookback)
        {
            if (bars[0].Duration != BarDuration.Day && bars[0].Duration != BarDuration.Week)
            {
                return null;
            }

            List<COTData> cot = null;
            // The start moves back lookback weeks, so lookback 52 begins 364 days before the first
            // bar.
            DateTime startTime = bars[0].StartTime.AddDays(-lookback * 7);
            DateTime endTime = bars[bars.Count - 1].StartTime;

            try
            {
                cot = _mdb.DirectGetCOTData(symbol, startTime, endTime);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Unlike GetCOTData, a failed fetch gives null here, not an empty list.
            return cot;
        }
    }
}
