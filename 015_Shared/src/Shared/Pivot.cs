/*
 * Computes pivot-point support and resistance levels and Fibonacci retracement levels as arrays
 * that cover the given bars followed by any future bars. Pivots walks forward from the index
 * chosen by GetStart and collects each period's bars. When IsNextPeriod reports a boundary, it
 * turns the finished period into levels through a Calc method, which reads open, high, low and
 * close from GetActualOHLC or, for the Daily range, from GetPredictedOHLC. It then writes those
 * levels to every bar of the following period. PFibRet walks backward to find the latest trend
 * between a high and a low and projects retracement ratios past the trend's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace Shared
{
    internal static class Pivot
    {
        /// <summary>
        /// Levels at a bar come from the previous completed period, so the first period collected
        /// after start shows NaN.
        /// </summary>
        internal static ( float[] R3, float[] R2, float[] R1, float[] Midpoint, float[] S1, float[] S2, float[] S3) Pivots(
            IList<IBar> bars, IList<IBar> futureBars,
            PivotRange range,
            PivotType type,
            bool showHistory,
            bool everydayTrading)
        {
            const bool useHistorical = true;

            // A null futureBars counts as no future bars.
            var totalCount = bars.Count + (futureBars?.Count ?? 0);

            var r3 = new float[totalCount];
            var r2 = new float[totalCount];
            var r1 = new float[totalCount];
            var midpoint = new float[totalCount];
            var s1 = new float[totalCount];
            var s2 = new float[totalCount];
            var s3 = new float[totalCount];

            // With fewer than two bars, the arrays are returned as allocated, holding zeros rather
            // than NaN.
            if (bars.Count < 2)
            {
                return (r3, r2, r1, midpoint, s1, s2, s3);
            }

            float localR3 = float.NaN, localR2 = float.NaN, localR1 = float.NaN, localP = float.NaN, localS1 = float.NaN, localS2 = float.NaN, localS3 = float.NaN;

            // GetStart returns either -1 or the index of a bar that opens a period, which is at
            // least 1, so the bar before start always exists.
            var start = GetStart(bars, futureBars, range, showHistory, everydayTrading);
            for (var i = 0; i < start; i++)
            {
                r3[i] = float.NaN;
                r2[i] = float.NaN;
                r1[i] = float.NaN;
                midpoint[i] = float.NaN;
                s1[i] = float.NaN;
                s2[i] = float.NaN;
                s3[i] = float.NaN;
            }

            // A negative start means too few period boundaries were found. Bars without a daily
            // duration are also rejected, and both cases give NaN everywhere.
            if (start < 0 || bars[0].Duration != BarDuration.Day)
            {
                // too much data to calculate
                for (var i = 0; i < totalCount; i++)
                {
                    r3[i] = float.NaN;
                    r2[i] = float.NaN;
                    r1[i] = float.NaN;
                    midpoint[i] = float.NaN;
                    s1[i] = float.NaN;
                    s2[i] = float.NaN;
                    s3[i] = float.NaN;
                }

                return (r3, r2, r1, midpoint, s1, s2, s3);
            }

            var currentPeriod = new List<IBar>();

            // Indexes run through bars first and then through futureBars, so a future bar at i
            // sits at i - bars.Count.
            for (var i = start; i < totalCount; i++)
            {
                var bar = i < bars.Count ? bars[i] : futureBars![i - bars.Count];

                // At i == bars.Count, the previous bar is the last real bar, so the first future
                // bar can open a new period.
                var barDate = (i - 1 < bars.Count ? bars[i - 1] : futureBars![i - bars.Count - 1]).StartTime.Date;
                // At i == start this is always a boundary, but currentPeriod is still empty, so
                // collection begins here and nothing is calculated yet.
                if (IsNextPeriod(barDate, bar.StartTime.Date, range, everydayTrading))
                {
                    if (currentPeriod.Count > 0)
                    {
                        // The Daily range uses predicted values, which fold the last bar's PHigh,
                        // PLow and PClose into the period; other ranges use actual values only. An
                        // unmatched type keeps the previous levels.
                        switch (type)
                        {
                            case PivotType.Pivot:
                            {
                                if (range == PivotRange.Daily)
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) =
                                        CalcStandardPivotP(currentPeriod);
                                }
                                else
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) = CalcStandardPivot(currentPeriod);
                                }

                                break;
                            }
                            case PivotType.Fibonacci:
                            {
                                if (range == PivotRange.Daily)
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) =
                                        CalcFibonacciPivotP(currentPeriod);
                                }
                                else
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) =
                                        CalcFibonacciPivot(currentPeriod);
                                }

                                break;
                            }
                            case PivotType.Demark:
                            {
                                if (range == PivotRange.Daily)
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) = CalcDemarkPivotP(currentPeriod);
                                   
                                }
                                else
                                {
                                    (localP, localR1, localR2, localR3, localS1, localS2, localS3) = CalcDemarkPivot(currentPeriod);
                                }

                                break;
                            }
                        }

                        // useHistorical is a constant true, so only showHistory decides this. NaN
                        // on the old period's last bar leaves a gap, so a plotted line does not
                        // join one period's levels to the next.
                        if (showHistory && useHistorical)
                        {
                            r1[i - 1] = float.NaN;
                            r2[i - 1] = float.NaN;
                            r3[i - 1] = float.NaN;
                            s1[i - 1] = float.NaN;
                            s2[i - 1] = float.NaN;
                            s3[i - 1] = float.NaN;
                            midpoint[i - 1] = float.NaN;
                        }
                        // The bar at i is added after the clear, so it becomes the first bar of
                        // the new period.
                        currentPeriod.Clear();
                    }
                }

                currentPeriod.Add(bar);
                // Bars before the first completed period still carry the NaN starting levels.
                r3[i] = localR3;
                r2[i] = localR2;
                r1[i] = localR1;
                midpoint[i] = localP;
                s1[i] = localS1;
                s2[i] = localS2;
                s3[i] = localS3;
            }

            return (r3, r2, r1, midpoint, s1, s2, s3);
        }

       
        /// <summary>
        /// Walking forward, start holds the latest boundary and prevStart the one before it. With
        /// showHistory, the first boundary is returned as soon as a second one appears, so every
        /// complete period gets drawn. Otherwise the second-to-last boundary is returned, and its
        /// period supplies levels for the last one; but if the first future bar opens a new period,
        /// the last boundary is returned so the last real period feeds the future bars. Example:
        /// boundaries at 5, 10 and 15 with no future bars return 10, or 5 with showHistory.
        /// </summary>
        private static int GetStart(IList<IBar> bars, IList<IBar>? futureBars, PivotRange range, bool showHistory, bool everydayTrading)
        {
            var start = -1;
            var prevStart = -1;
            for (var i = 1; i < bars.Count(); i++)
            {
                var bar = bars[i];
                if (IsNextPeriod(bars[i - 1].StartTime.Date,
                        bar.StartTime.Date, range, everydayTrading))
                {
                    if (start > 0 & showHistory)
                    {
                        return start;
                    }

                    prevStart = start;

                    start = i;
                }
            }

            if (futureBars!.IsAny())
            {
                if (IsNextPeriod(bars.Last().StartTime.Date,
                        futureBars!.First().StartTime.Date, range, everydayTrading))
                {
                    return start;
                }
            }
            
            return prevStart;
        }
        
 

        /// <summary>
        /// For the Daily range, bars are grouped by week: a boundary falls when the weekday number
        /// drops, as from Saturday (6) to Sunday (0). Without everydayTrading, a bar after a Friday
        /// or on a Saturday also starts a period, so Friday to Monday is a boundary while Monday to
        /// Tuesday is not.
        /// </summary>
        private static bool IsNextPeriod(DateTime prevDate, DateTime curDate, PivotRange range, bool everydayTrading)
        {
            switch (range)
            {
                case PivotRange.Daily:
                    if (!everydayTrading)
                    {
                        if (prevDate.DayOfWeek == DayOfWeek.Friday)
                        {
                            return true;
                        }
                        else if (curDate.DayOfWeek == DayOfWeek.Saturday)
                        {
                            return true;
                        }
                    }

                    return curDate.DayOfWeek < prevDate.DayOfWeek;
                case PivotRange.Monthly:
                    return curDate.Month != prevDate.Month;
                case PivotRange.Quarterly:
                    // Only a change into the first month of a calendar quarter counts.
                    return prevDate.Month != curDate.Month
                           && (curDate.Month == 1 || curDate.Month == 4 || curDate.Month == 7 || curDate.Month == 10);
                case PivotRange.Annually:
                    return curDate.Year != prevDate.Year;
            }

            // Any other range never reports a boundary.
            return false;
        }
        
        private static ( float P, float R1, float R2, float R3, float S1, float S2, float S3)
            CalcStandardPivot(IList<IBar> bars)
        {
            var (open, maximum, minimum, close) = GetActualOHLC(bars);

            // Classic floor pivots. Example: high 110, low 90 and close 100 give P 100, R1 110, R2
            // 120, R3 130, S1 90, S2 80 and S3 70.
            var p = (maximum + minimum + close) / 3;
            var range = maximum - minimum;
            var r1 = 2 * p - minimum;
            var r2 = p + range;
            var r3 = r1 + range;

            var s1 = 2 * p - maximum;
            var s2 = p - range;
            var s3 = s1 - range;
            return (p, r1, r2, r3, s1, s2, s3);
        }

        /// <summary>
        /// Uses the same formulas as CalcStandardPivot, applied to the predicted range and close.
        /// </summary>
        private static  ( float P, float R1, float R2, float R3, float S1, float S2, float S3) CalcStandardPivotP(IList<IBar> bars)
        {
            var (open, maximum, minimum, close) = GetPredictedOHLC(bars);

            var p = (maximum + minimum + close) / 3;
            var range = maximum - minimum;
            var r1 = 2 * p - minimum;
            var r2 = p + range;
            var r3 = r1 + range;

            var s1 = 2 * p - maximum;
            var s2 = p - range;
            var s3 = s1 - range;
            return (p, r1, r2, r3, s1, s2, s3);
        }

        private static ( float P, float R1, float R2, float R3, float S1, float S2, float S3) CalcFibonacciPivot(
            IList<IBar> bars)
        {
            var (open, maximum, minimum, close) = GetActualOHLC(bars);

            var p = (maximum + minimum + close) / 3;
            var range = maximum - minimum;
            // Levels sit 38.2%, 61.8% and 100% of the range above and below P. Example: high 110,
            // low 90 and close 100 give R1 107.64, R2 112.36, R3 120, S1 92.36, S2 87.64 and S3
            // 80.
            var r1 = p + 0.382f * range;
            var r2 = p + 0.618f * range;
            var r3 = p + range;

            var s1 = p - 0.382f * range;
            var s2 = p - 0.618f * range;
            var s3 = p - range;
            return (p, r1, r2, r3, s1, s2, s3);
        }

        /// <summary>
        /// Same as CalcFibonacciPivot, but on predicted values.
        /// </summary>
        private static ( float P, float R1, float R2, float R3, float S1, float S2, float S3) CalcFibonacciPivotP(
            IList<IBar> bars)
        {
            var (open, maximum, minimum, close) = GetPredictedOHLC(bars);

            var p = (maximum + minimum + close) / 3;
            var range = maximum - minimum;
            var r1 = p + 0.382f * range;
            var r2 = p + 0.618f * range;
            var r3 = p + range;

            var s1 = p - 0.382f * range;
            var s2 = p - 0.618f * range;
            var s3 = p - range;
            return (p, r1, r2, r3, s1, s2, s3);
        }

        private static  ( float P, float R1, float R2, float R3, float S1, float S2, float S3) CalcDemarkPivot(
            IList<IBar> bars)
        {
            var (op, mx, mn, cl) = GetActualOHLC(bars);

            // The weighting doubles the low when close is below open, the high when close is above
            // open, and the close when they are equal. Example: open 95, high 110, low 90 and
            // close 100 give X 410, P 102.5, R1 115 and S1 95.
            var x = cl < op ? mx + 2 * mn + cl :
                cl > op ? 2 * mx + mn + cl : mx + mn + 2 * cl;
            var p = x / 4;
            var r1 = x / 2 - mn;
            var s1 = x / 2 - mx;

            // This method yields only one resistance and one support, so the outer levels are NaN.
            return (p, r1, float.NaN, float.NaN, s1, float.NaN, float.NaN);
        }

        /// <summary>
        /// Predicted-value version of CalcDemarkPivot.
        /// </summary>
        private static  ( float P, float R1, float R2, float R3, float S1, float S2, float S3) CalcDemarkPivotP(
            IList<IBar> bars)
        {
            var (op, mx, mn, cl) = GetPredictedOHLC(bars);

            var x = cl < op ? mx + 2 * mn + cl :
                cl > op ? 2 * mx + mn + cl : mx + mn + 2 * cl;
            var p = x / 4;
            var r1 = x / 2 - mn;
            var s1 = x / 2 - mx;

            return (p, r1, float.NaN, float.NaN, s1, float.NaN, float.NaN);
        }

        /// <summary>
        /// Takes the highest high, the lowest low, the first open and the last close, skipping NaN
        /// separately for each field. The guards return NaN for all four on an empty period, or
        /// when IsNone holds for any field's NaN-filtered bars; the Max, Min, First and Last calls
        /// below throw on an empty sequence.
        /// </summary>
        private static ( float Open, float High, float Low, float Close) GetActualOHLC(IList<IBar> bars)
        {
            if (bars.Count == 0)
            {
                return (float.NaN, float.NaN, float.NaN, float.NaN);
            }

            if (bars.Where(b => !float.IsNaN(b.High)).IsNone() ||
                bars.Where(b => !float.IsNaN(b.Low)).IsNone() ||
                bars.Where(b => !float.IsNaN(b.Close)).IsNone() ||
                bars.Where(b => !float.IsNaN(b.Open)).IsNone())
            {
                return (float.NaN, float.NaN, float.NaN, float.NaN);
            }

            var aHigh = bars.Where(b => !float.IsNaN(b.High)).Select(b => b.High).ToList().Max();
            var aLow = bars.Where(b => !float.IsNaN(b.Low)).Select(b => b.Low).ToList().Min();
            var aClose = bars.Where(b => !float.IsNaN(b.Close)).Last().Close;
            var aOpen = bars.Where(b => !float.IsNaN(b.Open)).First().Open;

            return (aOpen, aHigh, aLow, aClose);
        }

        /// <summary>
        /// Extends the period range with the last bar's predicted high and low. A missing predicted
        /// close falls back to the last bar's actual close.
        /// </summary>
        private static ( float Open, float High, float Low, float Close) GetPredictedOHLC(IList<IBar> bars)
        {
            // A one-bar period gives NaN, so at the Daily range it produces NaN levels for the
            // next period.
            if (bars.Count < 2)
            {
                return (float.NaN, float.NaN, float.NaN, float.NaN);
            }

            // Unlike GetActualOHLC, this reads HighPrice, LowPrice and OpenPrice and does not
            // filter out NaN.
            var maxHighPrice = bars.Max(b => b.HighPrice);
            var minLowPrice = bars.Min(b => b.LowPrice);
            var lastBar = bars.Last();
            if (lastBar.PHigh.HasValue)
                maxHighPrice = Math.Max(maxHighPrice, lastBar.PHigh.Value);
            if (lastBar.PLow.HasValue) minLowPrice = Math.Min(minLowPrice, lastBar.PLow.Value);
            var openPrice = bars.First().OpenPrice;
            var close = lastBar.PClose ?? lastBar.Close;
            return (openPrice, maxHighPrice, minLowPrice, close);
        }

        /// <summary>
        /// Returns the high line, the low line, a straight trend line and retracement lines. The
        /// tuple's sixth, seventh and eighth entries hold the 61.8%, 76.4% and 50% levels, in that
        /// order.
        /// </summary>
        internal static ( float[] PFibRetTR0, float[] PFibRetTR1, float[] PFibRetTR2, float[] PFibRetTR3, float[] PFibRetTR4, float[] PFibRetTR5, float[] PFibRetTR6,
            float[] PFibRetTR7) PFibRet(IList<IBar> bars, IList<IBar> futureBars, bool showHistory, FibonacciPeriod period, bool everydayTrading)
        {
            var numberValues = bars.Count + (futureBars?.Count ?? 0);
            var pFib5D = new float[numberValues];
            // With fewer than two bars, all eight results are null rather than NaN arrays.
            if (bars.Count < 2)
            {
                return (null, null, null, null, null, null, null, null);
            }

            // Seeding with the last bar's predicted high and low at index bars.Count puts them on
            // the first future slot; a real bar replaces them only by going beyond them.
            var highValue = bars.Last().PHigh ?? float.NaN;
            var lowValue = bars.Last().PLow ?? float.NaN;
            var highBarIndex = bars.Count;
            var lowBarIndex = bars.Count;
            int chgTrendvalue; int reversePoints;

            // chgTrendvalue is the minimum number of bars between the high and the low for a trend
            // to be accepted, and reversePoints is the size of the window checked before the
            // current bar. Quarter gives 92 with everydayTrading, otherwise 64.
            switch (period)
            {
                case FibonacciPeriod.Week:
                    (chgTrendvalue, reversePoints) =  (everydayTrading ? 7: 5, 2);
                    break;
                case FibonacciPeriod.Month:
                    (chgTrendvalue, reversePoints) =  (everydayTrading ? 31 : 22, 5);
                    break;
                case FibonacciPeriod.Quarter:
                    (chgTrendvalue, reversePoints) =  (everydayTrading ? 31*3-1 : 22*3-2, 10);
                    break;
                default:
                    (chgTrendvalue, reversePoints) =  (everydayTrading ? 7: 5, 30);
                    break;
            }

            // The walk runs from newest to oldest, and the strict comparisons keep the newest bar
            // when values tie.
            for (var i = bars.Count - 1; i >= 0; i--)
            {
                var bar = bars[i];

                if (float.IsNaN(highValue) || bar.High > highValue)
                {
                    highValue = bar.High;
                    highBarIndex = i;
                }

                if (float.IsNaN(lowValue) || bar.Low < lowValue)
                {
                    lowValue = bar.Low;
                    lowBarIndex = i;
                }

                // The window is the reversePoints bars just before i; for i below reversePoints,
                // Skip with a negative count skips nothing, so the window is the first bars of the
                // list. The walk stops once no bar in the window breaks the extreme that begins
                // the trend and the high and low are at least chgTrendvalue bars apart.
                if (lowBarIndex < highBarIndex && bars.Skip(i - reversePoints).Take(reversePoints).All(b => b.Low >= lowValue))
                {
                    if (Math.Abs(highBarIndex - lowBarIndex) >= chgTrendvalue)
                        break;
                }
                else if (lowBarIndex > highBarIndex &&
                         bars.Skip(i - reversePoints).Take(reversePoints).All(b => b.High <= highValue))
                {
                    if (Math.Abs(highBarIndex - lowBarIndex) >= chgTrendvalue)
                        break;
                }
            }

            var trendEndIndex = Math.Max(lowBarIndex, highBarIndex);
            var trendStartIndex = Math.Min(lowBarIndex, highBarIndex);
            float endTrendValue, startTrendValue;
            // A low at or after the high makes a downtrend running from the high to the low;
            // otherwise it is an uptrend from the low to the high.
            if (lowBarIndex >= highBarIndex)
            {
                startTrendValue = highValue;
                endTrendValue = lowValue;
            }
            else
            {
                endTrendValue = highValue;
                startTrendValue = lowValue;
            }


            float[] pOP0;
            float[] pOP2;
            float[] tRPattern;
            var iterator = Enumerable.Range(0, trendEndIndex - trendStartIndex + 1);
            // The trend line is NaN before the trend start and interpolates linearly between the
            // two extremes. Example: start index 10 at 90 and end index 14 at 110 give 90, 95,
            // 100, 105 and 110.
            tRPattern = Enumerable.Repeat(float.NaN, trendStartIndex)
                .Concat(iterator.Select(x => startTrendValue + (endTrendValue - startTrendValue) * x / (trendEndIndex - trendStartIndex)))
                .Concat(Enumerable.Repeat(float.NaN, numberValues - trendEndIndex)).ToArray();

            // Each extreme line begins at its own bar and carries that value to the end. A seeded
            // predicted extreme at bars.Count with no future bars leaves its line entirely NaN.
            pOP0 = Enumerable.Repeat(float.NaN, highBarIndex)
                .Concat(Enumerable.Repeat(highValue, numberValues - highBarIndex)).ToArray();
            pOP2 = Enumerable.Repeat(float.NaN, lowBarIndex)
                .Concat(Enumerable.Repeat(lowValue, numberValues - lowBarIndex)).ToArray();
            // Retracements begin one bar after the trend end and measure back from the end value
            // toward the start. Example: an uptrend from 90 to 110 gives 105.28, 102.36, 100,
            // 97.64 and 94.72 for the 23.6% to 76.4% ratios.
            var retStart = Math.Min(trendEndIndex + 1, numberValues);
            float[] pFibRetTr3 = Enumerable.Repeat(float.NaN, retStart)
                .Concat(Enumerable.Repeat((startTrendValue - endTrendValue) * 0.236f + endTrendValue, numberValues - retStart)).ToArray();
            var pFibRetTr4 = Enumerable.Repeat(float.NaN, retStart)
                .Concat(Enumerable.Repeat((startTrendValue - endTrendValue) * 0.382f + endTrendValue, numberValues - retStart)).ToArray();
            var pFibRetTr5 = Enumerable.Repeat(float.NaN, retStart)
                .Concat(Enumerable.Repeat((startTrendValue - endTrendValue) * 0.5f + endTrendValue, numberValues - retStart)).ToArray();
            var pFibRetTr6 = Enumerable.Repeat(float.NaN, retStart)
                .Concat(Enumerable.Repeat((startTrendValue - endTrendValue) * 0.618f + endTrendValue, numberValues - retStart)).ToArray();
            var pFibRetTr7 = Enumerable.Repeat(float.NaN, retStart)
                .Concat(Enumerable.Repeat((startTrendValue - endTrendValue) * 0.764f + endTrendValue, numberValues - retStart)).ToArray();


            // Checked with the Daily range. When the check fails or the bars are not daily, only
            // the high and low lines are blanked; the trend and retracement lines are returned
            // unchanged.
            var start = GetStart(bars, futureBars, PivotRange.Daily, showHistory, everydayTrading);
            if (start < 0|| bars[0].Duration != BarDuration.Day)
            {
                // too much data to calculate
                for (var i = 0; i < numberValues; i++)
                {
                    pFib5D[i] = float.NaN;
                    pOP0[i] = float.NaN;
                    pOP2[i] = float.NaN;
                }

                return (pOP0, pOP2, tRPattern, pFibRetTr3, pFibRetTr4, pFibRetTr6, pFibRetTr7, pFibRetTr5);
            }

            return (pOP0, pOP2, tRPattern, pFibRetTr3, pFibRetTr4, pFibRetTr6, pFibRetTr7, pFibRetTr5);
        }
    }
}
