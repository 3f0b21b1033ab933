/*
 * Finds cup-and-handle shapes in a bar series. GetCupAndHandlePatterns walks a start index
 * forward. For each start, FindCupAndHandlePattern tries windows of 10, 11 and so on up to 49 bars
 * and stops at the first one IsCupAndHandle accepts. Scanning then resumes just past that window,
 * so found patterns never overlap. IsCupAndHandle splits a window in half and reads pivots, a
 * pivot being a bar whose high or low lies strictly beyond the two bars on each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Utility.Helpers;

namespace TaldaDex.Code
{
    public class ChartPatterns
    {
        /// <summary>
        /// StartIndex and EndIndex are inclusive positions in the full series, while the four pivot
        /// indexes are offsets within Bars, because IsCupAndHandle only sees the window.
        /// </summary>
        public class CupAndHandle
        {
            public int StartIndex { get; set; }
            public int EndIndex { get; set; }
            public DateTime StartTime { get; set; }
            public List<IBar> Bars { get; set; }
            public float LeftPeak { get; set; }
            public float HandlePeak { get; set; }
            public float HandleLow { get; set; }
            public float RightTrough { get; set; }
            public int LeftPeakIndex { get; set; }
            public int HandlePeakIndex { get; set; }
            public int HandleLowIndex { get; set; }
            public int RightTroughIndex { get; set; }
        }

        private const int MIN_PERIOD = 10;
        private const int MAX_PERIOD = 50;

        public static IDictionary<DateTime, CupAndHandle> GetCupAndHandlePatterns(IList<IBar> bars)
        {
            var patterns = new List<CupAndHandle>();
            int i = 0;
            while (i < bars.Count)
            {
                int j; DateTime stime;
                (j, stime) = FindCupAndHandlePattern(bars, i, MAX_PERIOD, 
                        out var leftPeak, out var handlePeak, out var handleLow, out var rightTrough,
                        out var leftPeakIndex, out var handlePeakIndex, out var handleLowIndex, out var rightTroughIndex);
                // j is 0 on a miss; on a hit it is at least i + 9, since an accepted window has 10
                // or more bars.
                if (j > i)
                {
                    patterns.Add(new CupAndHandle()
                    {
                        StartIndex = i, EndIndex = j, StartTime = stime,
                        Bars = bars.Skip(i).Take(j - i + 1).ToList(),
                        LeftPeak = leftPeak, HandlePeak = handlePeak, HandleLow = handleLow, RightTrough = rightTrough,
                            LeftPeakIndex = leftPeakIndex, HandlePeakIndex = handlePeakIndex, HandleLowIndex = handleLowIndex, RightTroughIndex = rightTroughIndex
                    });
                    i = j + 1;
                }
                else
                {
                    i++;
                }
            }
            // ToDictionary throws ArgumentException if two patterns' first bars share a StartTime.
            return patterns.ToDictionary(item => item.StartTime, item => item);
        }

        /// <summary>
        /// Returns the inclusive end index and first-bar time of the shortest accepted window
        /// starting at startIndex, or (0, DateTime.MinValue) when none is accepted.
        /// </summary>
        private static (int, DateTime) FindCupAndHandlePattern(IList<IBar> bars, int startIndex, int period,
                out float leftPeak, out float handlePeak, out float handleLow, out float rightTrough,
                out int leftPeakIndex, out int handlePeakIndex, out int handleLowIndex, out int rightTroughIndex)
        {
            // The out parameters must be assigned even when the loop runs no times, as happens
            // when period is not above MIN_PERIOD.
            leftPeak = handlePeak = handleLow = rightTrough = Single.NaN;
            leftPeakIndex = handlePeakIndex = handleLowIndex = rightTroughIndex = 0;
            for (int p = MIN_PERIOD; p < period; p++)
            {
                // Near the end of the series Take returns fewer than p bars, so once fewer than 10
                // bars remain every try is rejected.
                var data = bars.Skip(startIndex).Take(p).ToList();
                if (IsCupAndHandle(data, out leftPeak, out handlePeak, out handleLow, out rightTrough,
                        out leftPeakIndex, out handlePeakIndex, out handleLowIndex, out rightTroughIndex))
                {
                    // This is the index of the last bar of the window, e.g. start 20 with 12 bars
                    // gives 31, so the caller's Take(j - i + 1) takes exactly the window.
                    return (startIndex + data.Count() - 1, data.First().StartTime);
                }
            }
            return (0, DateTime.MinValue);
        }

        /// <summary>
        /// A bar qualifies only if its High is strictly above both of the two bars before and the
        /// two after; the first two and last two bars can never qualify, and a tie with a neighbour
        /// disqualifies.
        /// </summary>
        private static bool IsHighPivot(List<IBar> bars, int i)
        {
            if (i <= 1 || i >= bars.Count() - 2)
                return false;

            var high = bars[i].High;
            return high > bars[i - 1].High && high > bars[i - 2].High && high > bars[i + 1].High && high > bars[i + 2].High;
        }

        private static bool IsLowPivot(List<IBar> bars, int i)
        {
            if (i <= 1 || i >= bars.Count() - 2)
                return false;

            var low = bars[i].Low;
            return low < bars[i - 1].Low && low < bars[i - 2].Low && low < bars[i + 1].Low && low < bars[i + 2].Low;
        }

        public static bool IsCupAndHandle(List<IBar> bars,
                out float leftPeak, out float handlePeak, out float handleLow, out float rightTrough,
                out int leftPeakIndex, out int handlePeakIndex, out int handleLowIndex, out int rightTroughIndex)
        {
            leftPeak = handlePeak = handleLow = rightTrough = Single.NaN;
            leftPeakIndex = handlePeakIndex = handleLowIndex = rightTroughIndex = 0;
            int cnt = bars?.Count() ?? 0;

            // Null lists and windows under 10 bars are rejected with NaN levels and zero indexes.
            if (bars == null || cnt < MIN_PERIOD)
                return false;

            // The left half gets cnt / 2 bars and the handle half the rest, e.g. 15 bars split 7
            // and 8; pivots are searched within each half separately, so each half's own edge bars
            // cannot be pivots.
            var leftBars = bars.Take(cnt / 2).ToList();
            leftPeak = leftBars.Where((b, i) => IsHighPivot(leftBars, i)).MaxOrDefault(bar => bar.High);
            var handleData = bars.Skip(cnt / 2).ToList();
            handlePeak = handleData.Where((bar, i) => IsHighPivot(handleData, i)).MaxOrDefault(bar => bar.High);
            handleLow = handleData.Where((b, i) => IsLowPivot(handleData, i)).MinOrDefault(bar => bar.Low);

            float tempHandlePeak = handlePeak;
            // The right segment starts at the first bar, after the handle half's first bar, whose
            // High reaches the handle peak; its lowest Low becomes the right trough.
            var rightData = handleData.Skip(1).SkipWhile(bar => bar.High < tempHandlePeak).ToList();
            if (rightData.IsNone())
                return false;
            rightTrough = rightData.Min(bar => bar.Low);

            // Accepted only when the left peak is above the handle peak, the handle low is not
            // below the right trough, and the handle peak is above the right trough.
            if (leftPeak > handlePeak && handleLow >= rightTrough && handlePeak > rightTrough)
            {
                float tempLeftPeak = leftPeak;
                float tempHandleLow = handleLow;
                float tempRightTrough = rightTrough;
                // Each index belongs to the first bar whose value exactly equals its level, so
                // ties go to the earliest bar.
                leftPeakIndex = bars.Select((b, i) => (b, i)).Take(cnt / 2).First(bandI => bandI.b.High == tempLeftPeak).i;
                handlePeakIndex = handleData.Select((b, i) => (b, i)).First(bandI => bandI.b.High == tempHandlePeak).i + cnt / 2;
                handleLowIndex = handleData.Select((b, i) => (b, i)).First(bandI => bandI.b.Low == tempHandleLow).i + cnt / 2;
                // rightData is a suffix of handleData, so its offset there is handleData.Count -
                // rightData.Count; e.g. cnt 20, 10 handle bars, 4 right bars and a trough at
                // position 1 give 1 + 10 + 6 = 17.
                rightTroughIndex = rightData.Select((b, i) => (b, i)).First(bandI => bandI.b.Low == tempRightTrough).i + cnt / 2 + handleData.Count - rightData.Count;
                return true;
            }

            return false;
        }
    }
}
