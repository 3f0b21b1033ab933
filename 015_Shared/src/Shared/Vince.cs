/*
 * Computes indicators over a list of bars, each as a static method with no shared state that
 * returns one float array per output. TimeOsc and PriceOsc build an oscillator, from when the
 * trailing window set its high and low or from bull and bear ranges, and then derive run counters
 * from it. VolumeBarRules and RedCompression score each bar against its trailing window.
 * ForwardFeedback and CycleDetermination project closes forward into extra slots sized by
 * futureBars. TimeOsc, PriceOsc and RedCompression start from FastMathPredictive.GetValues and
 * return its array when it reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace Shared
{
    public static class Vince
    {
        /// <summary>
        /// Returns, per bar, an oscillator in -1 to 1 based on how long ago the trailing window's
        /// high and low were set, its percent change from the previous bar, and a count of
        /// consecutive bars whose percent changes share a sign. A negative periods requests the
        /// value in rvCycleD[4][0], which is used only when it is at least 4; otherwise the
        /// absolute value of periods is used.
        /// </summary>
        internal static (float[] OutReal, float[] OutInteger, float[] ChangePct) TimeOsc(IList<IBar> bars, int periods, float[][] rvCycleD)
        {
            //check if the periods has been optimised in the rvCycleD
            if (periods < 0 && rvCycleD != null)
            {
                //get the new periods
                var newPeriods = (int)(rvCycleD.ElementAtOrDefault(4)?.ElementAtOrDefault(0) ?? 0f);

                //we can safely override the value
                if (newPeriods >= 4)
                    periods = newPeriods;
            }

            //now we can continue
            periods = Math.Abs(periods);

            // When GetValues reports false, its array is returned with zero-filled companions of
            // the same length, and no bar is indexed.
            if (!FastMathPredictive.GetValues(bars.Count, periods, out float[] vals))
                return (vals, new float[vals.Length], new float[vals.Length]);

            var consecutive = new float[vals.Length];
            var perChange = new float[vals.Length];

            // These counters are kept across the whole loop rather than per window, so each bar
            // continues the run carried from the previous bar.
            int barsSinceHigh = MathConstants.zero_integer;
            int barsSinceLow = MathConstants.zero_integer;
            int sameSignCount = MathConstants.zero_integer;

            // Each bar from periods - 1 onward scans the periods bars that end at it; earlier
            // slots keep whatever GetValues put there.
            for (int i = periods - 1; i < bars.Count; i++)
            {
                var highest = float.MinValue;
                var lowest = float.MaxValue;

                for (var j = i - periods + 1; j <= i; j++)
                {
                    //highest              
                    if (bars[j].HighPrice > highest)
                        highest = bars[j].HighPrice;
                    //lowest
                    if (bars[j].LowPrice < lowest)
                        lowest = bars[j].LowPrice;
                }

                // barsSinceHigh and barsSinceLow count bars since the window's highest high and
                // lowest low, resetting to 0 on the bar that sets it.
                barsSinceHigh++;
                // Because the test is exact equality, the counter resets whenever this bar matches
                // the window extreme, even when an older bar in the window ties it.
                if (bars[i].HighPrice == highest)
                    barsSinceHigh = 0;

                barsSinceLow++;
                if (bars[i].LowPrice == lowest)
                    barsSinceLow = 0;

                // Both counts are capped at periods, so vals stays within -1 to 1. With periods
                // 10, barsSinceLow 10 and barsSinceHigh 0, the value is 1.
                var OsciPeriod = Math.Min(barsSinceLow, periods) - Math.Min(barsSinceHigh, periods);
                vals[i] = OsciPeriod / ((float)periods);

                perChange[i] = float.NaN;
                // The change is measured against the magnitude of the previous value, so its sign
                // comes from the difference alone: going from -0.5 to -0.2 gives 0.3 * 100 / 0.5 =
                // 60. It stays NaN on the first computed bar and wherever the previous value is
                // zero.
                if (i > periods - ComparisonTypes.one_integer && vals[i - ComparisonTypes.one_integer] != MathConstants.zeroValue)
                    perChange[i] = (vals[i] - vals[i - ComparisonTypes.one_integer]) * 100f / Math.Abs(vals[i - ComparisonTypes.one_integer]);

                // The sign comparison starts one bar later because it needs two percent changes;
                // both pass through EnsureNumber with ComparisonTypes.zeroValue before Math.Sign,
                // and a sign flip restarts the run at one.
                if (i > periods)
                {
                    //check that the current value and the previous value are the same sign
                    if (Math.Sign(perChange[i].EnsureNumber(ComparisonTypes.zeroValue)) == Math.Sign(perChange[i - ComparisonTypes.one_integer].EnsureNumber(ComparisonTypes.zeroValue)))
                        sameSignCount++;
                    else
                        sameSignCount = ComparisonTypes.one_integer;
                }

                // Bars before the sign comparison starts record zero here.
                consecutive[i] = sameSignCount;
            }

            return (OutReal: vals, OutInteger: consecutive, ChangePct: perChange);
        }

        /// <summary>
        /// Splits each bar's range into bull and bear movement relative to the previous close,
        /// takes a simple moving average of each over periods, and reports the bull share from 0 to
        /// 100. The two counters add up AggregateCount, at least one per bar, since the share last
        /// reached Overbought and since it last fell to Oversold; both thresholds are looked up by
        /// name in constantValues.
        /// </summary>
        internal static (float[] OutReal, float[] OutInteger, float[] SmoothedPositive) PriceOsc(IList<IBar> bars, int periods, IEnumerable<(string FieldName, float FieldValue)> constantValues)
        {
            // Both counters start as NaN arrays and are returned unchanged when GetValues reports
            // false.
            var rsiPos = Constants.NAN_float.AsArray(bars.Count);
            var rsiNeg = Constants.NAN_float.AsArray(bars.Count);

            if (!FastMathPredictive.GetValues(bars.Count, periods, out float[] vals))
                return (vals, rsiPos, rsiNeg);

            // A missing entry or a null constantValues leaves the threshold null; any comparison
            // with a null float? is false, so that counter never resets.
            float? oversold = constantValues?.Where(v => v.FieldName.IsSame("Oversold")).Select(v => (float?)v.FieldValue).FirstOrDefault();
            float? overbought = constantValues?.Where(v => v.FieldName.IsSame("Overbought")).Select(v => (float?)v.FieldValue).FirstOrDefault();

            // Starting at NaN keeps each counter NaN until its first reset, because NaN plus a
            // count stays NaN.
            float cummulativeVal = float.NaN;
            float cummulativeRv = float.NaN;

            var postiveMove = new float[bars.Count];
            var negativeMove = new float[bars.Count];

            // Index 0 has no previous close, so its moves stay 0 and still enter the averages.
            for (var i = 1; i < bars.Count; i++)
            {
                // Example of an up bar: previous close 10, high 12, low 9 and close 11 give bulls
                // 12 - 9 = 3 and bears (10 - 9) + (12 - 11) = 2; if those were the averages, the
                // share would be 100 * 3 / 5 = 60.
                var prevBar = bars[i - 1];
                var thisBar = bars[i];

                //get the bull and bear averages
                if (thisBar.ClosePrice < prevBar.ClosePrice)
                {
                    //down day
                    postiveMove[i] = thisBar.HighPrice - prevBar.ClosePrice + (thisBar.ClosePrice - thisBar.LowPrice); //Bulls
                    negativeMove[i] = thisBar.HighPrice - thisBar.LowPrice; //Bears
                }
                else
                {
                    //up or unchanged
                    postiveMove[i] = thisBar.HighPrice - thisBar.LowPrice; //bulls
                    negativeMove[i] = prevBar.ClosePrice - thisBar.LowPrice + (thisBar.HighPrice - thisBar.ClosePrice); //bears
                }
            }
            var bullAverage = FastMathHelper.MovingAverage(postiveMove, periods, MovingAverageType.Simple);
            var bearAverage = FastMathHelper.MovingAverage(negativeMove, periods, MovingAverageType.Simple);
            for (var i = periods - 1; i < bars.Count; i++)
            {
                var bullBearSum = bullAverage[i] + bearAverage[i];

                var aggregateCount = Math.Max(bars[index: i].AggregateCount, ComparisonTypes.one_integer);

                // A zero sum leaves vals[i] as GetValues left it.
                if (bullBearSum != MathConstants.zeroValue) vals[i] = 100 * bullAverage[i] / bullBearSum;

                //check for a reset
                if (vals[i] >= overbought)
                    cummulativeVal = MathConstants.zero_integer;
                else
                    cummulativeVal += aggregateCount;

                rsiPos[i] = cummulativeVal;

                //check for a reset
                if (vals[i] <= oversold)
                    cummulativeRv = MathConstants.zero_integer;
                else
                    cummulativeRv += aggregateCount;

                rsiNeg[i] = cummulativeRv;
            }

            // The Overbought counter is returned as OutInteger and the Oversold counter as
            // SmoothedPositive.
            return (OutReal: vals, OutInteger: rsiPos, SmoothedPositive: rsiNeg);
        }

        /// <summary>
        /// Signs each bar's volume by where it sits among the previous periods volumes: positive
        /// when at least two earlier volumes were higher and at least two were lower, negative
        /// otherwise. With periods 5, volume 100 and earlier volumes 120, 90, 80, 130, 100, two are
        /// higher and two are lower (the equal one counts for neither), so the result is +100.
        /// </summary>
        internal static float[] VolumeBarRules(IList<IBar> bars, int periods)
        {
            var cdirection = new float[bars.Count];
            // With too few bars every slot is zero; otherwise the first periods slots hold the
            // raw, unsigned volume because they have no full window before them.
            if (bars.Count <= periods) return cdirection;

            for (int i = ComparisonTypes.zero; i < periods; i++)
                cdirection[i] = bars[i].Volume;

            for (int i = periods; i < bars.Count; i++)
            {
                var volume = bars[i].Volume;

                int higherCount = MathConstants.zero_integer;
                int lowerCount = MathConstants.zero_integer;

                for (int x = i - periods; x < i; x++)
                {
                    var prevVolume = bars[x].Volume;

                    if (prevVolume > volume)
                        higherCount++;
                    else if (prevVolume < volume)
                        lowerCount++;
                }

                // A bar near the top or bottom of its window gets its volume negated.
                if (higherCount < 2 || lowerCount < 2)
                {
                    cdirection[i] = -volume;
                }
                else
                {
                    cdirection[i] = volume;
                }
            }

            return cdirection;
        }

        /// <summary>
        /// For each bar from periods - 1 onward, copies the closes of the trailing window oldest
        /// first, passes them to Statistical.ComputeStdDev, and stores 100 times its second result
        /// divided by its first.
        /// </summary>
        internal static float[] RedCompression(IList<IBar> bars, int periods)
        {
            if (FastMathPredictive.GetValues(bars.Count, periods, out float[] cCompress) == false)
                return cCompress;

            for (int i = periods - 1; i < bars.Count; i++)
            {
                float[] close = new float[periods];

                int j = 0;

                for (int k = i - periods + 1; k <= i; k++)
                {
                    close[j++] = bars[k].ClosePrice;
                }

                var (avgDev, stdDev, _, _) = Statistical.ComputeStdDev(close);

                // When the first result is zero, the slot keeps the value from GetValues and no
                // division takes place.
                if (avgDev != MathConstants.zero_integer)
                {
                    cCompress[i] = 100.0f * stdDev / avgDev;
                }
            }

            return cCompress;
        }

        /// <summary>
        /// Runs an error-correcting forecast over the closes, shifts it two bars later, then
        /// measures the latest run of bars in which the forecast stayed on the same side of the
        /// close. The run's total AggregateCount goes only into the last slot of buy (forecast
        /// above close) or sell (forecast below); every other slot stays NaN, and both get zero on
        /// an exact match.
        /// </summary>
        internal static (float[] MediumVal, float[] OutInteger, float[] OutFloat) ForwardFeedback(IList<IBar> bars, IList<IBar> futureBars, float k)
        {
            var finSize = bars.Count + (futureBars?.Count ?? 0);

            // vals covers the bars plus the future slots; index 0 is never forecast and stays NaN.
            var vals = new float[finSize];

            for (int i = 0; i < finSize; i++)
                vals[i] = float.NaN;

            // Valid only for indexes below bars.Count, because it reads the close of the same bar.
            int CompareToClose(int i) => vals[i].CompareTo(bars[i].ClosePrice);

            var buy = Constants.NAN_float.AsArray(finSize);
            var sell = Constants.NAN_float.AsArray(finSize);

            var fwdPred = bars[MathConstants.zero_integer].ClosePrice;
            float exSmooth = MathConstants.zero_integer;

            // Each step feeds the error into a running sum scaled by k and into a direct
            // correction scaled by sqrt(2k). With k 0.5, prediction 10 and close 12: error 2,
            // exSmooth 1, resVal 10 + 2 * 1 = 12, new prediction 13.
            for (int i = 1; i < bars.Count; i++)
            {
                float error = bars[i].ClosePrice - fwdPred;
                exSmooth += error * k;

                var resVal = fwdPred + error * (float)Math.Sqrt(k * 2);

                fwdPred = exSmooth + resVal;
                vals[i] = fwdPred;
            }

            //apply the lag
            FastMathHelper.ShiftRight(2, vals);

            // Every slot from two past the last bar onward is set back to NaN, so at most two
            // lagged values reach the future area.
            for (int i = bars.Count + 2; i < vals.Length; i++)
                vals[i] = float.NaN;

            var agg = Math.Max(bars.Last().AggregateCount, ComparisonTypes.one_integer);
            var j = 1;

            // Walks back from the last bar while each bar compares with its close the same way as
            // the bar before it, adding that bar's AggregateCount (at least one). The count guard
            // keeps the earlier index at zero or above.
            while (bars.Count - j > ComparisonTypes.zero && CompareToClose(bars.Count - j) == CompareToClose(bars.Count - (j + ComparisonTypes.one_integer)))
            {
                j++;
                agg += Math.Max(bars[index: bars.Count - j].AggregateCount, ComparisonTypes.one_integer);
            }

            //check the direction
            if (CompareToClose(bars.Count - j) > ComparisonTypes.zero)
                buy[finSize - 1] = agg;
            else if (CompareToClose(bars.Count - j) < ComparisonTypes.zero)
                sell[finSize - 1] = agg;
            else
                (buy[finSize - 1], sell[finSize - 1]) = (MathConstants.zeroValue, MathConstants.zeroValue);

            return (MediumVal: vals, OutInteger: buy, OutFloat: sell);
        }

        /// <summary>
        /// Removes the trend from the last periods closes, weights seven lags by how little the
        /// detrended series changes over each, and projects closes into the future slots as a
        /// weighted average of earlier values at those lags. P holds the combined projection,
        /// Pcdline the projection from the dominant lag alone, and S and Scdline carry the dominant
        /// lag and its weight in marked slots.
        /// </summary>
        internal static (float[] P, float[] Pcdline, float[] S, float[] Scdline) CycleDetermination(IList<IBar> bars, IList<IBar> futureBars, int periods)
        {
            // 28 / 2 / 2 is 7, the number of lags examined.
            const int MAXFLT = 28 / 2 / 2;
            const int T_MAX_COUNT = MAXFLT;

            var finCount = bars.Count + (futureBars?.Count ?? 0);

            float[] p = new float[finCount];
            float[] b = new float[finCount];
            float[] s = new float[finCount];
            float[] g = new float[finCount];

            // Only the slots for existing bars are set to NaN here; future slots start at 0 and
            // are filled below or by the padding loop.
            for (int i = 0; i < bars.Count; i++)
            {
                p[i] = float.NaN;
                b[i] = float.NaN;
                s[i] = float.NaN;
                g[i] = float.NaN;
            }

            // The slope needs one close before the window, hence periods + 1 bars.
            // The projection also needs periods of at least 16 when future bars are present.
            if (bars.Count - 1 < periods || (futureBars?.Count > 0 && periods < 16))
            {
                Log.Info($"Insufficient bars ({bars.Count}) for RVCycle with {periods} periods");
                //pad the rest
                for (int i = bars.Count; i < finCount; i++)
                {
                    p[i] = float.NaN;
                    b[i] = float.NaN;
                    s[i] = float.NaN;
                    g[i] = float.NaN;
                }

                return (P: p, Pcdline: b, S: s, Scdline: g);
            }

            // With enough bars but no future bars there is nothing to project, and all four arrays
            // come back NaN.
            if (futureBars == null || futureBars.Count == 0)
            {
                return (P: p, Pcdline: b, S: s, Scdline: g);
            }

            var number_of_bars = periods + futureBars.Count;

            var m = new float[periods];

            for (int tCount = 0; tCount < periods; tCount++)
            {
                m[tCount] = bars[bars.Count - periods + tCount].ClosePrice;
            }

            // The slope runs from the close just before the window to the last close, spread over
            // periods steps; subtracting slope * (t + 1) removes that trend from each close in the
            // window.
            var closeBeforeWindow = bars[bars.Count - periods - 1].ClosePrice;
            var slope = (m[periods - 1] - closeBeforeWindow) / (periods);

            var a = new float[periods];
            for (int tCount = 0; tCount < periods; tCount++)
            {
                a[tCount] = m[tCount] - (slope * (tCount + 1));
            }

            // Row t holds the change in the detrended series over lags 1 to 7 ending at t; lags
            // that reach before the window stay 0. Only the first periods rows are filled and
            // read.
            var l = new float[number_of_bars][];
            for (int tCount = 0; tCount < periods; tCount++)
            {
                l[tCount] = new float[T_MAX_COUNT];

                for (int i = 0; i < T_MAX_COUNT; i++)
                {
                    int f = tCount - i - ComparisonTypes.one_integer;

                    if (f >= ComparisonTypes.zero)
                    {
                        l[tCount][i] = a[tCount] - a[f];
                    }
                }
            }

            var h = new float[T_MAX_COUNT];
            for (int tCount = 0; tCount < T_MAX_COUNT; tCount++)
            {
                int lag = (tCount + 1);
                // For lag L the normaliser is L * (periods - L), which is positive because periods
                // is at least 16 here; with periods 16 and lag 1 it is 15. A small normalised
                // change gives a large weight, and the 0.000001 keeps a zero change finite.
                float normaliser = (float)(lag) * (periods - lag);
                float sumVal = 0.0f;

                for (int iCount = 0; iCount < periods; iCount++)
                {
                    sumVal += l[iCount][tCount];
                }

                h[tCount] = 1.0f / (Math.Abs(sumVal / normaliser) + 0.000001f);
            }

            var c = h.Sum();

            // d rescales the weights to sum to one, and the first largest weight selects the
            // dominant lag index.
            var d = new float[T_MAX_COUNT];

            for (int i = 0; i < T_MAX_COUNT; i++)
            {
                d[i] = h[i] / c;
            }

            int dominantLagIndex = ComparisonTypes.zero_integer;
            float maxWeight = float.MinValue;

            for (int i = 0; i < T_MAX_COUNT; i++)
            {
                if (d[i] > maxWeight)
                {
                    maxWeight = d[i];
                    dominantLagIndex = i;
                }
            }

            float r = 0f;
            float q = 0f;

            // The pass with i = -1 evaluates the model at the last bar to set the offsets; later
            // passes fill the future slots in order.
            for (int i = -ComparisonTypes.one_integer; i < futureBars.Count(); i++)
            {
                float[] outGain = new float[T_MAX_COUNT];

                int j = bars.Count + i;

                for (int lagIndex = ComparisonTypes.zero_integer; lagIndex < T_MAX_COUNT; lagIndex++)
                {
                    // Each lag averages two earlier values, three and two bars back plus two per
                    // lag index. At the last bar with lag index 6 the older value is 15 bars back,
                    // which is why periods must be at least 16. Positions within the bars read
                    // from the window m, later ones from projections already written to p.
                    var j1 = j - MathConstants.two - lagIndex * MathConstants.two;
                    var j2 = j - 3 - lagIndex * MathConstants.two;

                    float v1 = j1 < bars.Count ? m[j1 - bars.Count + periods] : p[j1];
                    float v2 = j2 < bars.Count ? m[j2 - bars.Count + periods] : p[j2];

                    outGain[lagIndex] = ((d[lagIndex] * v2) + (d[lagIndex] * v1)) / MathConstants.two;
                }

                if (i == -ComparisonTypes.one_integer)
                {
                    var lastClose = bars[bars.Count - 1].ClosePrice;
                    // q shifts the combined projection so it equals the last close at the
                    // calibration point; r does the same for the dominant lag's average divided by
                    // its weight.
                    q = lastClose - outGain.Sum();

                    // Offset r and line b are only set when the dominant lag index is above zero.
                    // With dominantLagIndex = 0, r stays 0 and b holds NaN.
                    if (dominantLagIndex > ComparisonTypes.zero_integer)
                    {
                        r = lastClose - (outGain[dominantLagIndex] / d[dominantLagIndex]);
                    }
                }
                else
                {
                    p[j] = outGain.Sum() + q;

                    if (dominantLagIndex > ComparisonTypes.zero_integer)
                    {
                        b[j] = outGain[dominantLagIndex] / d[dominantLagIndex] + r;
                    }
                    else
                    {
                        b[j] = float.NaN;
                    }
                }
            }

            // The dominant lag index and its weight also replace the NaN in the first two slots of
            // g, and are written to the last slots of g and s.
            g[MathConstants.zero_integer] = dominantLagIndex;
            g[ComparisonTypes.one_integer] = d[dominantLagIndex];
            g[finCount - 1] = dominantLagIndex;
            s[finCount - 1] = d[dominantLagIndex];

            return (P: p, Pcdline: b, S: s, Scdline: g);
        }
    }
}
