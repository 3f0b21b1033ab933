/*
 * Computes a set of bar-based market indicators as independent static methods. Each takes a list
 * of bars, sometimes with extra series or named constants, and mostly returns float arrays aligned
 * index for index with the bars. Many methods share one shape: an early return when
 * FastMathPredictive.GetValues reports too few bars, a pass that builds per-bar helper series,
 * then a sliding window that averages or min-max scales them. Private helpers do the inner work:
 * GetCOTIndexByDate and GetCOTValue feed COTIndex, GetUOscSums feeds UltimateOscillator, and
 * ProcessShort and ProcessLong update WilStop's state through ref parameters. TurningPoints reuses
 * PR and BlastOff, and SeasonallyAdjustedPrice relies on ValidSeasonalDuration, Displace and
 * ShiftDataRight. No state survives between calls; everything lives in locals and the returned
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Utility.Helpers;
using Utility.Logging;

namespace Shared
{
    /// <summary>
    /// Various market indicator methods based on published trading formulas.
    /// </summary>
    public static class Williams
    {
        /// <summary>
        /// Calculates COT (Commitments of Traders) index for given number of periods.
        /// </summary>
        /// <returns>Commercial, Large and Small.</returns>
        public static float[][] COTIndex(IList<IBar> bars, int periods, List<COTData> cotData)
        {
            // With no COT records, or fewer records than one window needs, the result is null
            // rather than an empty array, so callers must check for null.
            if (cotData == null || cotData.Count < periods)
            {
                return null;
            }
            // Row 0 is filled from the type-0 index, row 1 from type 1 and row 2 from type 2. A
            // bar with no report in range keeps 0.
            float[][] returnValues =
            {
                new float[bars.Count],
                new float[bars.Count],
                new float[bars.Count]
            };
            // All three lists are built from the same cotData dates and hold the same keys in the
            // same order, so the single cursor below can index all three.
            SortedList<DateTime, float> cotIndLarge = GetCOTIndexByDate(cotData, periods, 0);
            SortedList<DateTime, float> cotIndCommercial = GetCOTIndexByDate(cotData, periods, 1);
            SortedList<DateTime, float> cotIndSpeculative = GetCOTIndexByDate(cotData, periods, 2);
            // The cursor only moves forward across the bar loop, so bars are expected in ascending
            // start-date order.
            int cotIndIndex = 0;
            for (int i = 0; i < bars.Count; i++)
            {
                // The cast requires every bar to be an IPredictiveBar. Date drops the time of day,
                // so intraday bars compare against report dates at day granularity.
                DateTime barDate = ((IPredictiveBar)bars[i]).StartTime.Date;
                // When this loop ends, cotIndIndex is one past the last report dated on or before
                // the bar, so Keys[cotIndIndex - 1] is the latest report that applies.
                while (cotIndIndex < cotIndLarge.Count && barDate >= cotIndLarge.Keys[cotIndIndex])
                {
                    cotIndIndex++;
                }
                // A cursor still at 0 means the bar comes before the first indexed report date,
                // and its outputs stay 0.
                if (cotIndIndex != 0)
                {
                    DateTime cotDate = cotIndLarge.Keys[cotIndIndex - 1];
                    // A report covers only the seven days starting on its date. For report date D,
                    // bars dated D through D+6 take its values, and a bar on D+7 or later stays 0
                    // unless a newer report exists.
                    if (barDate < cotDate || barDate >= cotDate.AddDays(7.0))
                    {
                        continue;
                    }
                    returnValues[0][i] = cotIndLarge.Values[cotIndIndex - 1];
                    returnValues[1][i] = cotIndCommercial.Values[cotIndIndex - 1];
                    returnValues[2][i] = cotIndSpeculative.Values[cotIndIndex - 1];
                }
            }
            return returnValues;
        }

        /// <summary>
        /// Returns COT (Commitments of Traders) data in the form of a map, with dates as keys and index values as values.
        /// </summary>
        static SortedList<DateTime, float> GetCOTIndexByDate(List<COTData> cotData, int periods, int type)
        {
            // Keys are report dates. SortedList.Add throws ArgumentException if two records share
            // a date.
            SortedList<DateTime, float> cotIndex = new SortedList<DateTime, float>();
            // Starts at periods - 1 so that every entry has a full window. The first periods - 1
            // records get no entry; for example, periods 26 and 30 records give entries for
            // records 25 to 29 only.
            for (int i = periods - 1; i < cotData.Count; i++)
            {
                // Find highest and lowest COT value for the X-period range.
                float highestCOTValue = float.MinValue;
                float lowestCOTValue = float.MaxValue;
                // The window is inclusive and holds exactly periods records, ending at the current
                // one.
                for (int p = i - periods + 1; p <= i; p++)
                {
                    float typeSpeculative = GetCOTValue(type, cotData[p]);
                    highestCOTValue = Math.Max(typeSpeculative, highestCOTValue);
                    lowestCOTValue = Math.Min(typeSpeculative, lowestCOTValue);
                }
                // Gives the current value's position between the window low and high on a 0 to 1
                // scale. For example, low 10, high 30 and value 25 give 0.75.
                float index = (GetCOTValue(type, cotData[i]) - lowestCOTValue) / (highestCOTValue - lowestCOTValue);
                // When all values in the window are equal, the range is zero and NaN is stored for
                // that date instead of the ratio.
                if (highestCOTValue - lowestCOTValue != 0)
                {
                    cotIndex.Add(cotData[i].Date, index);
                }
                else
                {
                    cotIndex.Add(cotData[i].Date, float.NaN);
                }
            }
            return cotIndex;
        }

        /// <summary>
        /// Returns value ofspecified COT (Commitments of Traders) type.
        /// </summary>
        static float GetCOTValue(int type, COTData data)
        {
            // The type code chooses the field: 0 reads Commercial, 1 reads Large, 2 reads Small,
            // and any other code throws ArgumentException.
            switch (type)
            {
                case 0:
                    return data.Commercial;
                case 1:
                    return data.Large;
                case 2:
                    return data.Small;
                default:
                    throw new ArgumentException("TaldaDexPredictive.Williams.GetCOTValue: invalid COT type");
            }
        }

        /// <summary>
        /// Returns Williams Accumulation/Distribution values for given bars (R8-2).
        /// </summary>
        /// <returns>Accumulation/Distribution</returns>
        internal static float[] AD(IList<IBar> bars)
        {
            // ad[0] is never written and stays 0 because the loop starts at bar 1. Each later
            // entry is a running total that never resets.
            float[] ad = new float[bars.Count];
            float incAccumulation = 0.0f;              // Accumulation base

            // Each bar is compared with the previous one. An up close adds close minus the true
            // low, a down close adds close minus the true high, and an unchanged close adds
            // nothing.
            for (int i = 1; i < bars.Count; i++)
            {
                IBar bar = bars[i];
                IBar prev = bars[i - 1];
                float incr = 0.0f;

                if (bar.ClosePrice > prev.ClosePrice)
                {
                    // Example: a close of 12 with a true low of 9 adds 3 to the running total.
                    incr = bar.ClosePrice - FastMathHelper.GetTrueLow(bar, prev);
                }
                else if (bar.ClosePrice < prev.ClosePrice)
                {
                    incr = bar.ClosePrice - FastMathHelper.GetTrueHigh(bar, prev);
                }

                // The increment is added before it is stored, so ad[i] includes bar i's own
                // contribution.
                incAccumulation += incr;
                ad[i] = incAccumulation;
            }

            return ad;
        }

        /// <summary>
        /// Returns Percent R indicator values (R10-1, R11-1, R12-1).
        /// </summary>
        /// <param name="bars">List of bars</param>
        /// <param name="periods">Periods</param>
        internal static float[] PR(IList<IBar> bars, int periods)
        {
            // When GetValues reports false for periods + 1 bars, its array is returned as
            // produced, with no %R values computed.
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] r))
            {
                return r;
            }

            // Each output from index periods - 1 onward scans the last periods bars for the
            // highest high and the lowest low.
            for (int i = periods - 1; i < bars.Count; i++)
            {
                float maxRange = Single.MinValue;
                float minRange = Single.MaxValue;
                for (int beginIndex = i - periods + 1; beginIndex <= i; beginIndex++)
                {
                    maxRange = Math.Max(bars[beginIndex].HighPrice, maxRange);
                    minRange = Math.Min(bars[beginIndex].LowPrice, minRange);
                }

                // A flat window (highest high equal to lowest low) leaves r[i] at whatever
                // GetValues initialised it to, which avoids a zero divisor.
                if (maxRange != minRange)
                {
                    // Example: high 20, low 10 and close 17 give 100 × 7 / 10 = 70. The result
                    // lies between 0 and 100 whenever the close lies within the window's range.
                    r[i] = 100.0f * (bars[i].ClosePrice - minRange) / (maxRange - minRange);
                }
            }

            return r;
        }

        /// <summary>
        /// Returns Psychological Indicator values (R13-1, R14-1).
        /// </summary>
        /// <returns>Psychological Indicator</returns>
        internal static (float[], float[], float[], float[], float[], float[]) PSI(IList<IBar> bars, int shortPeriods, int longPeriods, IEnumerable<(string Name, float Value)> constantValues)
        {
            // When constantValues is null, or has no "Lower" or "Upper" entry, that level is null.
            // Every comparison against a null level is false, so the gap counters below never
            // reset.
            float? lower = constantValues?.Where(v => StringHelper.IsSame(v.Name, "Lower")).Select(v => (float?)v.Value).FirstOrDefault();
            // Only the first entry whose name matches "Upper" under StringHelper.IsSame is used;
            // later duplicates are ignored.
            float? upper = constantValues?.Where(v => StringHelper.IsSame(v.Name, "Upper")).Select(v => (float?)v.Value).FirstOrDefault();
            // On short input only the PSI array is returned, and the other five tuple members are
            // null.
            if (!FastMathPredictive.GetValues(bars.Count, longPeriods, out float[] psiValues))
            {
                return (psiValues, null, null, null, null, null);
            }

            // The Boolean results of these GetValues calls are ignored; only the arrays they
            // produce are used.
            FastMathPredictive.GetValues(bars.Count, 1, out float[] rangeCurrent);
            FastMathPredictive.GetValues(bars.Count, 1, out float[] priceDelta);
            FastMathPredictive.GetValues(bars.Count, 1, out float[] roc);

            FastMathPredictive.GetValues(bars.Count, bars.Count + 1, out float[] gap8);
            FastMathPredictive.GetValues(bars.Count, bars.Count + 1, out float[] gap12);
            FastMathPredictive.GetValues(bars.Count, bars.Count + 1, out float[] gap20);
            FastMathPredictive.GetValues(bars.Count, bars.Count + 1, out float[] gap40);
            FastMathPredictive.GetValues(bars.Count, bars.Count + 1, out float[] deviations);

            // Index 0 of both series keeps its initial value because bar 0 has no predecessor.
            // priceDelta is open minus close, so it is positive on a falling bar.
            for (int i = 1; i < bars.Count; i++)
            {
                IBar bar = bars[i];
                IBar prev = bars[i - 1];
                priceDelta[i] = bar.OpenPrice - bar.ClosePrice;
                rangeCurrent[i] = FastMathHelper.GetTrueRange(bar, prev);
            }

            // Both series are smoothed over shortPeriods with simple averages before their ratio
            // is taken.
            float[] psm5 = FastMathHelper.MovingAverage(priceDelta, shortPeriods, MovingAverageType.Simple);
            float[] pstr5 = FastMathHelper.MovingAverage(rangeCurrent, shortPeriods, MovingAverageType.Simple);

            for (int i = 1; i < bars.Count; i++)
            {
                float psmAtI = psm5[i];
                float pstrAtI = pstr5[i];
                // roc is the average open-minus-close divided by the average true range, and 0
                // when the average range is zero. For example, averages 0.5 and 2 give 0.25.
                roc[i] = pstrAtI != 0.0f ? psmAtI / pstrAtI : 0.0f;
            }

            // The counters start as NaN, and NaN plus a count stays NaN. Each gap output therefore
            // stays NaN until its condition first holds and resets that counter to 0.
            float gap8Running = float.NaN;
            float gap12Running = float.NaN;
            float gap20Running = float.NaN;
            float gap40Running = float.NaN;
            // Starts at longPeriods - 1 so that each window holds longPeriods roc values.
            for (int i = longPeriods - 1; i < bars.Count; i++)
            {
                float maxRange = Single.MinValue;
                float minRange = Single.MaxValue;
                for (int p = i - longPeriods + 1; p <= i; p++)
                {
                    maxRange = Math.Max(roc[p], maxRange);
                    minRange = Math.Min(roc[p], minRange);
                }

                float pstmM = roc[i];
                // The deviation defaults to NaN and keeps it when the window is flat.
                deviations[i] = Single.NaN;
                // A flat roc window skips the scaling step, leaving psiValues[i] as GetValues
                // initialised it.
                if (maxRange - minRange != 0.0f)
                {
                    // The latest roc is min-max scaled to 0 to 100 over the window. For example,
                    // min -0.2, max 0.6 and roc 0.2 give 50.
                    float pstm = 100.0f * (pstmM - minRange) / (maxRange - minRange);
                    psiValues[i] = pstm;

                    // Deviation.
                    float prevPstm = psiValues.ElementAtOrDefault(i - 1);
                    // Equal consecutive PSI values give a deviation of 0 directly. Otherwise it is
                    // CalculateRateOfChange from the previous value to the new one, times 100.
                    // With longPeriods 1, the first bar reads index -1, and ElementAtOrDefault
                    // supplies 0 there.
                    deviations[i] = prevPstm == pstm ? 0 : FastMathHelper.CalculateRateOfChange(prevPstm, pstm) * 100.0f;

                    // Find how many bars since PSI above upper level.
                    if (pstm > upper)
                    {
                        gap8Running = 0.0f;
                    }
                    // Find how many bars since PSI below lower level.
                    if (pstm < lower)
                    {
                        gap12Running = 0.0f;
                    }
                    // Find how many bars since PSI below upper level.
                    if (pstm < upper)
                    {
                        gap20Running = 0.0f;
                    }
                    // Find how many bars since PSI above lower level.
                    if (pstm > lower)
                    {
                        gap40Running = 0.0f;
                    }

                    gap8[i] = gap8Running;
                    gap12[i] = gap12Running;
                    gap20[i] = gap20Running;
                    gap40[i] = gap40Running;
                }
                // The counters advance by the bar's AggregateCount, with a floor of 1, so a bar
                // standing for several underlying bars counts as that many.
                int count = Math.Max(bars[i].AggregateCount, 1);
                // These writes come after any reset and before the increment. The bar that
                // triggers a reset reports 0, and its own count appears from the next bar on. For
                // example, a reset bar with AggregateCount 3 makes the next bar report 3.
                gap8[i] = gap8Running;
                gap12[i] = gap12Running;
                gap20[i] = gap20Running;
                gap40[i] = gap40Running;
                gap8Running += count;
                gap12Running += count;
                gap20Running += count;
                gap40Running += count;
            }

            // Tuple order is PSI, then the gaps since above Upper, below Lower, below Upper and
            // above Lower, then deviations.
            return (psiValues, gap8, gap12, gap20, gap40, deviations);
        }

        /// <summary>
        /// Returns the moving average of close minus open and its streak count (MM16-1).
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="periods">Moving average periods</param>
        /// <returns>Average and streak count</returns>
        internal static (float[], float[]) EMAI(IList<IBar> bars, int periods)
        {
            // On short input the same array is returned as both tuple members.
            if (!FastMathPredictive.GetValues(bars.Count, periods, out float[] moveMOO))
            {
                return (moveMOO, moveMOO);
            }

            // Only the final element of streakCount is set below; all other entries keep their
            // GetValues values.
            FastMathPredictive.GetValues(bars.Count, periods, out float[] streakCount);

            // The window total is seeded from the first periods bars. The first average stored is
            // at index periods; index periods - 1 is not written.
            float total = 0.0f;
            for (int i = 0; i < periods; i++)
            {
                total += bars[i].ClosePrice - bars[i].OpenPrice;
            }

            for (int i = periods; i < bars.Count; i++)
            {
                IBar current = bars[i];
                IBar beginning = bars[i - periods];
                // A sliding sum: drop the oldest bar's close-minus-open and add the newest bar's.
                // For example, with periods 3 and diffs 1, 2, -1, 4, the seed is 2, and at i=3 the
                // total becomes 2 - 1 + 4 = 5, giving 5/3.
                total = total - (beginning.ClosePrice - beginning.OpenPrice) + (current.ClosePrice - current.OpenPrice);
                moveMOO[i] = total / periods;
            }

            // Calculate streak count.
            int lastSign = Math.Sign(moveMOO[bars.Count - 1]);
            int firstSignChange = bars.Count - 1;
            int streakOffset = 1;
            // Walks back from the last bar while each average has the same sign as the newest one,
            // or is zero, stopping before index periods. Zeros let the walk continue but do not
            // lengthen the streak. For example, Count 10 with positive averages at 9, 8 and 7 and
            // a negative one at 6 gives a streak of 3. If the newest average is zero, the streak
            // stays 1.
            for (int i = firstSignChange; i > periods && (Math.Sign(moveMOO[i]) == lastSign || Math.Sign(moveMOO[i]) == 0); i--)
            {
                if (Math.Sign(moveMOO[i]) != default(int))
                {
                    streakOffset = bars.Count - i;
                }
            }
            // The default of 1 stands when the loop found no earlier matching bar.
            streakCount[bars.Count - 1] = streakOffset;

            return (moveMOO, streakCount);
        }

        /// <summary>
        /// Returns Ultimate Oscillator values (R41-1).
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="shortPeriods">Periods to use for the short oscillator</param>
        /// <param name="mediumPeriods">Periods to use for the medium oscillator</param>
        /// <param name="longPeriods">Periods to use for the long oscillator</param>
        /// <returns>Ultimate Oscillator values</returns>
        internal static float[] UltimateOscillator(IList<IBar> bars, int shortPeriods, int mediumPeriods, int longPeriods)
        {
            // Periods must satisfy 1 <= short <= medium <= long; anything else throws
            // ArgumentException before any bars are read.
            if (shortPeriods < 1 || shortPeriods > mediumPeriods || mediumPeriods > longPeriods)
            {
                throw new ArgumentException("Invalid periods for Ultimate Oscillator");
            }

            if (!FastMathPredictive.GetValues(bars.Count, longPeriods, out float[] uosc))
            {
                return uosc;
            }

            // Starts at longPeriods rather than longPeriods - 1 because GetUOscSums also reads the
            // bar before each window. The longest window then begins at bar 1 and reads bar 0 as
            // its predecessor.
            for (int i = longPeriods; i < bars.Count; i++)
            {
                GetUOscSums(bars, i, shortPeriods, out float sumBP1, out float sumTR1);
                GetUOscSums(bars, i, mediumPeriods, out float sumBP2, out float sumTR2);
                GetUOscSums(bars, i, longPeriods, out float sumBP3, out float sumTR3);

                // If any window's true-range sum is zero, uosc[i] keeps its GetValues value.
                if (sumTR1 != 0.0f && sumTR2 != 0.0f && sumTR3 != 0.0f)
                {
                    // The weights are long/short and long/medium, and the long window weighs 1.
                    // For example, periods 7, 14 and 28 give weights 4, 2 and 1, so the result is
                    // 100 × (4a + 2b + c) / 7.
                    float fastWeight = Convert.ToSingle(longPeriods, CultureInfo.InvariantCulture.NumberFormat) / shortPeriods;
                    float mediumWeight = Convert.ToSingle(longPeriods, CultureInfo.InvariantCulture.NumberFormat) / mediumPeriods;
                    float averages = fastWeight * (sumBP1 / sumTR1) + mediumWeight * (sumBP2 / sumTR2) + sumBP3 / sumTR3;
                    uosc[i] = 100.0f * averages / (fastWeight + mediumWeight + 1.0f);
                }
            }

            return uosc;
        }

        /// <summary>
        /// Utility that sums (over [Index - Periods + 1 .. Index] range) true range data needed for Ultimate Oscillator calculation.
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="index">Last (right-most) bar</param>
        /// <param name="periods">Periods</param>
        /// <param name="sumBP">Result becomes sum of first term (Close - L) in Williams code for Ultimate Oscillator</param>
        /// <param name="sumTR">Result becomes sum of second term (H - L) in Williams code for Ultimate Oscillator</param>
        static void GetUOscSums(IList<IBar> bars, int index, int periods, out float sumBP, out float sumTR)
        {
            // Both sums are reset on every call, so the out values hold only this window's totals.
            sumBP = 0.0f;
            sumTR = 0.0f;

            // Each k reads bars[k - 1], so index - periods must be at least 0.
            for (int k = index - periods + 1; k <= index; k++)
            {
                IBar previous = bars[k - 1];
                IBar current = bars[k];

                float trueRange = FastMathHelper.GetTrueRange(current, previous);
                float trueLow = FastMathHelper.GetTrueLow(current, previous);
                // This is the buying-pressure term, summed alongside the true range; their ratio
                // forms one window's average in UltimateOscillator.
                float bp = current.ClosePrice - trueLow;

                sumBP += bp;
                sumTR += trueRange;
            }
        }

        /// <summary>
        /// Price/open interest/volume (POIV) values (M40-1)
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <returns>POIV values</returns>
        internal static float[] POIV(IList<IBar> bars)
        {
            float[] poiv = new float[bars.Count];
            // Bar 0 has no predecessor, so it gets 0 and both running totals start from bar 1.
            poiv[0] = 0.0f;                // No volume at the beginning

            // The running volume total gains the bar's volume on an up close, loses it on a down
            // close and is unchanged on an equal close.
            float poivVolume = 0.0f;       // Positive = up-volume, Negative = down-volume
            float poivr = 0.0f;            // Intermediate result
            // Tracks the lowest running volume seen so far. It is updated before use, so it
            // includes the current bar.
            float min_Volume = Single.MaxValue;

            for (int i = 1; i < bars.Count; i++)
            {
                IBar bar = bars[i];
                IBar prev = bars[i - 1];

                // Handling relationship with previous bar.
                if (bar.ClosePrice > prev.ClosePrice)
                {
                    poivVolume += bar.Volume;
                }
                else if (bar.ClosePrice < prev.ClosePrice)
                {
                    poivVolume -= bar.Volume;
                }

                // Handle shifting of min_Volume.
                if (poivVolume < min_Volume)
                {
                    min_Volume = poivVolume;
                }

                // Calculate POIV.
                float v1 = poivVolume + (100.0f - min_Volume);
                float high = FastMathHelper.GetTrueHigh(bar, prev);
                float low = FastMathHelper.GetTrueLow(bar, prev);
                float hl = high - low;

                // Check to avoid divide by zero.
                if (hl != 0.0f)
                {
                    // Open interest times the close change divided by the true range accumulates
                    // across bars. Bars with zero true range add nothing but still get an output.
                    poivr = poivr + bar.OpenInterest * (bar.ClosePrice - prev.ClosePrice) / hl;
                }
                // Each output is the accumulated open-interest term plus this bar's shifted volume
                // level.
                poiv[i] = poivr + v1;
            }

            return poiv;
        }

        /// <summary>
        /// Returns the WilTrend (R42-1), WilTop (R42-2) and WilBottom (R42-3) values.
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="periods">Periods</param>
        /// <returns>WilTrend, WilTop & WilBottom</returns>
        internal static (float[], float[], float[]) WilTrend(IList<IBar> bars, int periods)
        {
            // All three arrays start as NaN. wilTop and wilBottom get at most one value, at the
            // last index.
            float[] wilValue = ValueHelper.AsArray<float>(Single.NaN, bars.Count);
            float[] wilTop = ValueHelper.AsArray<float>(Single.NaN, bars.Count);
            float[] wilBottom = ValueHelper.AsArray<float>(Single.NaN, bars.Count);
            // Too few periods or bars logs a message and returns the all-NaN arrays.
            if (periods < 2)
            {
                Log.Info("Insufficient periods (" + periods + ") for WilTrend");
                return (wilValue, wilTop, wilBottom);
            }
            if (periods >= bars.Count)
            {
                Log.Info("Insufficient bars (" + bars.Count + ") for WilTrend");
                return (wilValue, wilTop, wilBottom);
            }

            // Default multiplier value.
            float multiplier = 2.236f;

            // trend holds +1 or -1 and trendRaw holds the previous bar's trend. trendRaw starts at
            // 0, so the first processed bar is handled as the start of an up trend.
            float trend = 1.0F;
            float trendRaw = 0.0f;
            float r1 = 0.0f;
            float r2 = 0.0f;
            float lastr1 = 0.0f;
            float lastr2 = 0.0f;
            float pivot2 = 0.0f;
            float value = 0.0f;

            // Prepopulate wilTrend with NaNs.
            for (int n = 0; n < periods; n++)
            {
                wilValue[n] = Single.NaN;
            }

            // Bar n's window uses bars n - periods + 1 to n and reads each bar's predecessor; n >=
            // periods keeps every index at 0 or above.
            for (int n = periods; n < bars.Count; n++)
            {
                IBar bar = bars[n];
                float pivot = (bar.HighPrice + bar.LowPrice) / 2f;
                float trueRangeSum = 0.0f;
                for (int j = n - periods + 1; j <= n; j++)
                {
                    trueRangeSum += FastMathHelper.GetTrueRange(bars[j], bars[j - 1]);
                }

                float avgRange = trueRangeSum / periods;
                // range2 is the average true range times the multiplier: the distance kept between
                // the extreme midpoint and the stop.
                float range2 = avgRange * multiplier;

                if (trend == 0 && r1 == 0f)
                {
                    range2 = avgRange;
                    r1 = pivot;
                    pivot2 = r1 - range2;
                    r2 = r1 + range2;
                }

                // The trend turns up when the midpoint rises above r2 and turns down when it falls
                // below pivot2. The down test runs second, so it decides if both hold.
                if (pivot > r2)
                {
                    trend = 1.0f;
                }
                if (pivot < pivot2)
                {
                    trend = -1.0f;
                }
                // At a new up trend the extreme resets to this midpoint, and the stop is set
                // range2 below it.
                if (trend == 1.0f && trendRaw != 1.0f)
                {
                    r1 = pivot;
                    pivot2 = r1 - range2;
                    value = pivot2;
                    r2 = pivot2;
                }
                else if (trend == 1.0f)
                {
                    // In a continuing up trend the extreme only rises, and the stop is ratcheted
                    // so it never falls below the previous stop. For example, previous stop 95,
                    // extreme 100 and range2 6 give 94, which is raised to 95.
                    if (pivot > r1)
                    {
                        r1 = pivot;
                    }
                    pivot2 = r1 - range2;
                    if (pivot2 < lastr1)
                    {
                        pivot2 = lastr1;
                    }
                    value = pivot2;
                    r2 = pivot2;
                }
                // Comparing with Epsilon acts as trendRaw != -1 for the values trend can hold.
                if (trend == -1.0f && Math.Abs(trendRaw - (-1.0f)) > Single.Epsilon)
                {
                    r1 = pivot;
                    r2 = r1 + range2;
                    value = r2;
                    pivot2 = r2;
                }
                else if (trend == -1.0f)
                {
                    // In a continuing down trend this mirrors the up case: the extreme only falls,
                    // and the stop is capped at the previous stop so it never rises.
                    if (pivot < r1)
                    {
                        r1 = pivot;
                    }
                    r2 = r1 + range2;
                    if (r2 > lastr2)
                    {
                        r2 = lastr2;
                    }
                    value = r2;
                    pivot2 = r2;
                }

                // Only positive stop levels are written; any other value leaves that bar NaN.
                if (value > 0.0f)
                {
                    wilValue[n] = value;
                }

                // Remember trend.
                trendRaw = trend;
                // The final stops are carried into the next bar's ratchet checks.
                lastr1 = pivot2;
                lastr2 = r2;
            }

            // Calculate the count back to last reversal.
            int trendChangeIndex = bars.Count - 1;
            // The flag is true when the last close is below the last WilTrend value. A NaN trend
            // value makes the comparison false.
            bool lastCloseUp = bars.ElementAtOrDefault(trendChangeIndex)?.ClosePrice < wilValue.ElementAtOrDefault(trendChangeIndex);
            bool correctDirection = lastCloseUp;
            // The post-decrement runs even on the test that fails. On a side change the index
            // rests on the first bar on the other side. If there is no change, it ends at periods
            // - 1. For example, Count 10 with the last three closes on one side and bar 6 on the
            // other gives a count of 3. With no change and periods 3, the count is 7.
            while (correctDirection == lastCloseUp && trendChangeIndex-- > periods)
            {
                correctDirection = bars.ElementAtOrDefault(trendChangeIndex)?.ClosePrice < wilValue.ElementAtOrDefault(trendChangeIndex);
            }
            if (lastCloseUp)
            {
                // A last close below the trend writes the count into wilTop; otherwise it goes
                // into wilBottom. The other array stays NaN.
                wilTop[bars.Count - 1] = bars.Count - 1 - trendChangeIndex;
            }
            else
            {
                wilBottom[bars.Count - 1] = bars.Count - 1 - trendChangeIndex;
            }

            return (wilValue, wilTop, wilBottom);
        }

        /// <summary>
        /// Williams Stop values (R43-1).
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <returns>Williams Stop values.</returns>
        internal static float[] WilStop(IList<IBar> bars)
        {
            float[] gsValue = new float[bars.Count];

            for (int i = 0; i < bars.Count; i++)
            {
                // Every output starts as NaN, and bars 0 and 1 are never overwritten.
                gsValue[i] = Single.NaN;
            }
            if (bars.Count < 3)
            {
                return gsValue;
            }

            // gsDir is 0 until a breakout, then 1 for long or -1 for short. w and l start as the
            // lowest low and highest high of the first three bars. Later ProcessShort and
            // ProcessLong overwrite both with the current stop level.
            int gsDir = 0;
            float gsHlClose = 0.0f;
            int gsHlCount = 0;
            // willstop stays NaN until a Process call sets it, and each bar copies the latest
            // value.
            float willstop = Single.NaN;
            float w = Single.MaxValue;
            float l = Single.MinValue;

            for (int n = 0; n < 3; n++)
            {
                w = Math.Min(w, bars[n].LowPrice);
                l = Math.Max(l, bars[n].HighPrice);
            }

            // Bar 2 helped set w and l, so the strict breakout tests cannot pass there. The
            // direction can be set from bar 3 at the earliest.
            for (int n = 2; n < bars.Count; n++)
            {
                IBar bar = bars[n];
                IBar previous = bars[n - 1];

                // While the direction is undecided, a low below w sets short and a high above l
                // sets long. gsHlClose follows each bar's close until then.
                if (gsDir == 0)
                {
                    if (bar.LowPrice < w)
                    {
                        gsDir = -1;
                    }
                    else if (bar.HighPrice > l)
                    {
                        gsDir = 1;
                    }
                    gsHlClose = bar.ClosePrice;
                }
                // Bars with a lower high and a higher low than the previous bar are skipped
                // entirely. The branch runs on the same bar that first sets a direction.
                if (!(bar.HighPrice < previous.HighPrice && bar.LowPrice > previous.LowPrice) && gsDir != 0)
                {
                    if (gsDir == 1)
                    {
                        // Note the argument order: l goes to the short-stop parameter and w to the
                        // long-stop parameter. Each Process call therefore moves both breakout
                        // levels onto the new stop.
                        if (bar.LowPrice < w)
                        {
                            gsDir = -1;
                            ProcessShort(bars, n, ref gsHlClose, ref gsHlCount, ref l, ref w, ref willstop);
                        }
                        else if (gsDir == 1)
                        {
                            // In a long with no break below w, ProcessLong may trail the stop
                            // upward on a new closing high.
                            ProcessLong(bars, n, ref gsHlClose, ref gsHlCount, ref l, ref w, ref willstop);
                        }
                    }
                    else
                    {
                        if (bar.HighPrice > l)
                        {
                            gsDir = 1;
                            // In a short, a high above l flips to long; otherwise ProcessShort may
                            // trail the stop.
                            ProcessLong(bars, n, ref gsHlClose, ref gsHlCount, ref l, ref w, ref willstop);
                        }
                        else if (gsDir == -1)
                        {
                            ProcessShort(bars, n, ref gsHlClose, ref gsHlCount, ref l, ref w, ref willstop);
                        }
                    }
                }

                // Bars that change nothing still output the last stop, so the line carries
                // forward.
                gsValue[n] = willstop;
            }

            return gsValue;
        }

        /// <summary>
        /// Process if current signal is short (support Williams Stop code).
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="cur">Current bar</param>
        /// <param name="hlCloseIn">Intermediate value of High/Low close</param>
        /// <param name="hlCountIn">Intermediate value of High/Low count</param>
        /// <param name="ssIn">Intermediate value of short stop</param>
        /// <param name="lsIn">Intermediate value of long stop</param>
        /// <param name="willStopIn">WilStop value</param>
        static void ProcessShort(IList<IBar> bars, int cur,
            ref float hlCloseIn, ref int hlCountIn,
            ref float ssIn, ref float lsIn, ref float willStopIn)
        {
            IBar bar = bars[cur];
            IBar prev = bars[cur - 1];
            // Only a close at or below the recorded close, a new closing low, updates anything.
            // Otherwise every ref value is left untouched.
            if (bar.ClosePrice > hlCloseIn)
            {
                return;
            }

            hlCloseIn = bar.ClosePrice;
            int j = 1;
            hlCountIn = 1;
            // The stop starts at the current bar's true high and then takes the highest true high
            // among up to two earlier bars that IsInsideBar does not flag.
            ssIn = FastMathHelper.GetTrueHigh(bar, prev);
            // j < cur keeps bars[cur - j - 1] at index 0 or above. For example, cur 5 checks at
            // most the pairs (4,3), (3,2), (2,1) and (1,0).
            while (hlCountIn < 3 && j < cur)
            {
                if (!FastMathHelper.IsInsideBar(bars[cur - j], bars[cur - j - 1]))
                {
                    hlCountIn++;
                    float high = FastMathHelper.GetTrueHigh(bars[cur - j], bars[cur - j - 1]);
                    if (high > ssIn)
                    {
                        ssIn = high;
                    }
                    // The long level and the output move only when an earlier qualifying bar is
                    // found. With none, only ssIn changes.
                    lsIn = ssIn;
                    willStopIn = ssIn;
                }
                j++;
            }
        }

        /// <summary>
        /// Process if current signal is long (support Williams Stop code).
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="cur">Current bar</param>
        /// <param name="hlCloseIn">Intermediate value of High/Low close</param>
        /// <param name="hlCountIn">Intermediate value of High/Low count</param>
        /// <param name="ssIn">Intermediate value of short stop</param>
        /// <param name="lsIn">Intermediate value of long stop</param>
        /// <param name="willStopIn">WilStop value</param>
        static void ProcessLong(IList<IBar> bars, int cur,
            ref float hlCloseIn, ref int hlCountIn,
            ref float ssIn, ref float lsIn, ref float willStopIn)
        {
            IBar bar = bars[cur];
            IBar prev = bars[cur - 1];
            // Mirrors ProcessShort: only a close at or above the recorded close, a new closing
            // high, updates anything.
            if (bar.ClosePrice < hlCloseIn)
            {
                return;
            }

            hlCloseIn = bar.ClosePrice;
            int j = 1;
            hlCountIn = 1;
            // The stop starts at the current bar's true low and then takes the lowest true low
            // among up to two earlier bars that IsInsideBar does not flag.
            lsIn = FastMathHelper.GetTrueLow(bar, prev);
            while (hlCountIn < 3 && j < cur)
            {
                if (!FastMathHelper.IsInsideBar(bars[cur - j], bars[cur - j - 1]))
                {
                    hlCountIn = hlCountIn + 1;
                    float low = FastMathHelper.GetTrueLow(bars[cur - j], bars[cur - j - 1]);
                    if (low < lsIn)
                    {
                        lsIn = low;
                    }
                    // The short level and the output move only when an earlier qualifying bar is
                    // found. With none, only lsIn changes.
                    ssIn = lsIn;
                    willStopIn = lsIn;
                }
                j++;
            }
        }

        /// <summary>
        /// VixFix indicator values.
        /// </summary>
        internal static float[] VixFix(IList<IBar> bars)
        {
            // The window length is fixed; no periods parameter is taken.
            int period = 22;
            if (!FastMathPredictive.GetValues(bars.Count, period + 1, out float[] vixFix))
            {
                return vixFix;
            }

            // Each output is the distance from the window's highest high down to this bar's low,
            // as a fraction of that high. For example, highest 50 and low 45 give 0.1.
            for (int i = period - 1; i < bars.Count; i++)
            {
                float wvfUpGreenPlot = float.MinValue;

                // WVF green plot
                for (int beginIndex = i - period + 1; beginIndex <= i; beginIndex++)
                {
                    wvfUpGreenPlot = Math.Max(bars[beginIndex].HighPrice, wvfUpGreenPlot);
                }

                // A zero highest high leaves the GetValues value in place, which avoids dividing
                // by zero.
                if (wvfUpGreenPlot != 0.0f)
                {
                    vixFix[i] = (wvfUpGreenPlot - bars[i].LowPrice) / wvfUpGreenPlot;
                }
            }

            return vixFix;
        }

        /// <summary>
        /// Returns Pro-Go Public Direction levels (M41-1).
        /// </summary>
        internal static float[] ProGoPublic(IList<IBar> bars, int periods)
        {
            // Asks for periods + 2 bars because each window also reads the close of the bar before
            // its first bar.
            if (!FastMathPredictive.GetValues(bars.Count, periods + 2, out float[] scenterLine))
            {
                return scenterLine;
            }

            // Starting at periods puts the earliest window bar at 1, so its prior close is
            // bars[0].
            for (int i = periods; i < bars.Count; i++)
            {
                float diffPriorClosesToCurOpens = 0.0f;
                for (int beginIndex = i - periods + 1; beginIndex <= i; beginIndex++)
                {
                    // Calculate the different between open and prior close.
                    diffPriorClosesToCurOpens += bars[beginIndex - 1].ClosePrice - bars[beginIndex].OpenPrice;
                }
                // The average of prior close minus open is positive when bars tend to open below
                // the previous close. For example, gaps of 1, -1 and 3 over 3 periods give 1.
                scenterLine[i] = diffPriorClosesToCurOpens / periods;
            }

            return scenterLine;
        }

        /// <summary>
        /// Returns the Pro-Go Professional Direction levels (M41-2).
        /// </summary>
        internal static float[] ProGoProf(IList<IBar> bars, int periods)
        {
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] scenterLine))
            {
                return scenterLine;
            }

            // Each output from periods - 1 onward is the window's average close minus open, so
            // rising bars make it positive.
            for (int i = periods - 1; i < bars.Count; i++)
            {
                float diffProfCloseToOpen = 0.0f;
                for (int beginIndex = i - periods + 1; beginIndex <= i; beginIndex++)
                {
                    // Calculate the different between open and close.
                    diffProfCloseToOpen += bars[beginIndex].ClosePrice - bars[beginIndex].OpenPrice;
                }
                scenterLine[i] = diffProfCloseToOpen / periods;
            }

            return scenterLine;
        }

        /// <summary>
        /// Returns COT index levels (R42-1).
        /// </summary>
        internal static float[] COTProxy1(IList<IBar> bars, int periods)
        {
            // Same window bounds as ProGoProf, with open-minus-close and high-minus-low sums taken
            // together.
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] cotIndex))
            {
                return cotIndex;
            }

            for (int i = periods - 1; i < bars.Count; i++)
            {
                float netPos = 0.0f;
                float openInt = 0.0f;
                for (int beginIndex = i - periods + 1; beginIndex <= i; beginIndex++)
                {
                    netPos += bars[beginIndex].OpenPrice - bars[beginIndex].ClosePrice;
                    openInt += bars[beginIndex].HighPrice - bars[beginIndex].LowPrice;
                }
                // The ratio is mapped to 50 ± 50. When every bar opens at its high and closes at
                // its low, netPos equals openInt and the result is 100. Mirrored bars give 0.
                cotIndex[i] = netPos / openInt * 50 + 50;
            }
            return cotIndex;
        }

        /// <summary>
        /// Returns COT index levels (R42-2).
        /// </summary>
        internal static float[] COTProxy(IList<IBar> bars, int periods)
        {
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] cotIndex))
            {
                return cotIndex;
            }

            // The clone starts with the GetValues values, so windows not written below keep them.
            float[] cotIndexTemp = cotIndex.Clone() as float[];

            for (int i = periods - 1; i < bars.Count; i++)
            {
                float netPos = 0.0f;
                float openInt = 0.0f;
                for (int beginIndex = i - periods + 1; beginIndex <= i; beginIndex++)
                {
                    netPos += bars[beginIndex].OpenPrice - bars[beginIndex].ClosePrice;
                    openInt += bars[beginIndex].HighPrice - bars[beginIndex].LowPrice;
                }
                // Raw ratio of summed open-minus-close to summed high-minus-low, before rescaling.
                cotIndexTemp[i] = netPos / openInt;
            }

            // Despite the name, the scaling window below spans INDEX_IN_MONTHS_BACK + 1 raw
            // ratios, from i - 100 to i.
            const int INDEX_IN_MONTHS_BACK = 100;

            for (int i = 0; i < cotIndex.Length; i++)
            {
                // The output is fully reset to NaN, so every bar before the first scaled index
                // stays NaN.
                cotIndex[i] = float.NaN;
            }

            // The first index is chosen so the earliest window value is cotIndexTemp[periods - 1],
            // the first raw ratio written. For example, periods 10 starts at i = 109 and scans 9
            // to 109.
            for (int i = INDEX_IN_MONTHS_BACK - 1 + periods; i < bars.Count; i++)
            {
                float indexMin = float.MaxValue;
                float indexMax = float.MinValue;
                for (int j = i - INDEX_IN_MONTHS_BACK; j <= i; j++)
                {
                    indexMin = Math.Min(indexMin, cotIndexTemp[j]);
                    indexMax = Math.Max(indexMax, cotIndexTemp[j]);
                }
                // The latest raw ratio is min-max scaled to 0 to 100 over that window.
                cotIndex[i] = 100.0f * (cotIndexTemp[i] - indexMin) / (indexMax - indexMin);
            }
            return cotIndex;
        }

        /// <summary>
        /// Returns values for the "Blast Off" indicator (R50-1).
        /// </summary>
        internal static float[] BlastOff(IList<IBar> bars)
        {
            // Initialise result array.
            const int PERIODS = 2;
            // With fewer than two bars the zero-filled array is returned, so a single bar yields
            // [0] rather than NaN.
            float[] blastOff = new float[bars.Count];

            // Abort calculation if needed.
            if (bars.Count < PERIODS)
            {
                return blastOff;
            }

            // Initialise intermediate results.
            blastOff[0] = Single.NaN;

            // Process every bar.
            for (int i = 1; i < bars.Count; i++)
            {
                // Gather information.
                IBar bar = bars[i];
                IBar prev = bars[i - 1];

                float dHighLow = Math.Abs(bar.OpenPrice - bar.ClosePrice);
                float dTrueHlClose = FastMathHelper.GetTrueRange(bar, prev);

                if (dTrueHlClose > 0.0f)
                {
                    // The candle body as a percentage of true range. For example, open 10, close
                    // 12 and true range 4 give 50. A zero true range leaves 0.
                    blastOff[i] = 100.0f * dHighLow / dTrueHlClose;
                }
            }

            return blastOff;
        }

        /// <summary>
        /// Returns the Turning Points indicator value and signals (M43-1, M43-2, M43-3, M43-4).
        /// </summary>
        internal static (float[], float[], float[], float[], float[]) TurningPoints(IList<IBar> bars, IEnumerable<(string Name, float Value)> constantValues)
        {
            // The window lengths for the close-minus-low average and the average true range.
            const int KperiodsSma = 7;
            const int atr1Periods = 7;

            // Calculate closing minus low.
            float[] closingMinusLow = new float[bars.Count];

            // Calculate closing minus opening.
            float[] closeOpenOsc = new float[bars.Count];
            float[] turningPoints = new float[bars.Count];
            turningPoints[0] = float.NaN;

            // Process all bars and build dependant indicator values.
            for (int i = 0; i < bars.Count; i++)
            {
                closingMinusLow[i] = bars[i].ClosePrice - bars[i].LowPrice;
                closeOpenOsc[i] = Math.Abs(bars[i].ClosePrice - bars[i].OpenPrice);
            }

            // Compute indicators needed as sub-computations.
            float[] ksma = FastMathHelper.SimpleMovingAverage(closingMinusLow, KperiodsSma);
            float[] pr1 = PR(bars, 4);
            float[] atr1 = FastMath.AverageTrueRange(bars, atr1Periods);
            float[] blastOff = BlastOff(bars);
            float[] minStreakCount = new float[bars.Count];
            float[] maxStreakCount = new float[bars.Count];
            float[] approachingMinStreakCount = new float[bars.Count];
            float[] approachingMaxStreakCount = new float[bars.Count];
            // Missing levels stay null, so every comparison with them is false and the matching
            // streak counters never reset.
            float? oversold = constantValues?.Where(v => StringHelper.IsSame(v.Name, "Oversold")).Select(v => (float?)v.Value).FirstOrDefault();
            float? overbought = constantValues?.Where(v => StringHelper.IsSame(v.Name, "Overbought")).Select(v => (float?)v.Value).FirstOrDefault();
            float minCount = float.NaN;
            float maxCount = float.NaN;
            float approachingMinCount = float.NaN;
            float approachingMaxCount = float.NaN;

            for (int i = 1; i < bars.Count; i++)
            {
                // True range of the current bar.
                float trueRange = FastMathHelper.GetTrueRange(bars[i], bars[i - 1]);

                // Running check to protect against divide-by-zero situations.
                if (trueRange != 0.0f && atr1[i] != 0.0f)
                {
                    // When the true range is non-zero, blastOff[i] equals the same body
                    // percentage, so avf1 is twice it. For example, body 1 and true range 4 give
                    // 25 + 25 = 50. Then ksma 2, ATR 4 and %R 60 give (0.5 + 50) / 2 + 60 = 85.25.
                    float avf1 = closeOpenOsc[i] / trueRange * 100.0f + blastOff[i];

                    // Invoke formula.
                    turningPoints[i] = (ksma[i] / atr1[i] + avf1) / 2.0f + pr1[i];
                }
                else
                {  // Avoid dvide-by-zero.
                    // A NaN value fails every comparison below, so no counter resets on this bar.
                    turningPoints[i] = float.NaN;
                }

                // Reset local streaks.
                if (turningPoints[i] > overbought)
                {
                    // Each counter resets to 0 when its test holds. Because each starts as NaN,
                    // its output stays NaN until the first reset.
                    minCount = 0.0f;
                }
                if (turningPoints[i] < oversold)
                {
                    approachingMinCount = 0.0f;
                }
                if (turningPoints[i] < overbought)
                {
                    approachingMaxCount = 0.0f;
                }
                if (turningPoints[i] > oversold)
                {
                    maxCount = 0.0f;
                }

                // The post-increment stores the count before adding 1, so a reset bar reports 0
                // and the next bar 1. minStreakCount follows values above overbought,
                // maxStreakCount values below oversold, approachingMinStreakCount values below
                // overbought and approachingMaxStreakCount values above oversold. Index 0 of each
                // stays 0.
                minStreakCount[i] = minCount++;
                maxStreakCount[i] = approachingMinCount++;
                approachingMinStreakCount[i] = approachingMaxCount++;
                approachingMaxStreakCount[i] = maxCount++;
            }
            return (turningPoints, minStreakCount, maxStreakCount, approachingMinStreakCount, approachingMaxStreakCount);
        }

        /// <summary>
        /// Returns the Cycle Forecast indicator (R51-1).
        /// </summary>
        internal static float[] CycleForecast(IList<IBar> bars, IList<IBar> futureBars)
        {
            // A bounds check against bars only. Indices reaching into futureBars are not valid
            // here.
            bool ValidIndex(int tested) => 0 <= tested && tested < bars.Count;

            // Periods.
            const int period1 = 21;
            // Lookbacks of 21, 42 and 63 bars. The loop starts at the longest, so all three
            // lookbacks exist.
            const int period2 = 42;
            const int period3 = 63;

            // Output.
            int count = bars.Count + (futureBars != null ? futureBars.Count : 0);
            // The output has extra NaN slots for any future bars; none of those slots is filled by
            // the loop.
            float[] futdif = ValueHelper.AsArray<float>(float.NaN, count);

            // Calculate.
            for (int i = period3; i < bars.Count; i++)
            {
                IBar bar = bars[i];

                // Skip problematic values.
                if (!ValidIndex(i - period1) || !ValidIndex(i - period2) || !ValidIndex(i - period3))
                {
                    continue;
                }

                // Compute.
                IBar bar1 = bars[i - period1];
                IBar bar2 = bars[i - period2];
                IBar bar3 = bars[i - period3];
                // Three percent changes to the current close are averaged. For example, closes
                // 100, 110 and 88 against a current 110 give 10, 0 and 25, averaging about 11.67.
                float prC1 = (bar.ClosePrice / bar1.ClosePrice - 1f) * 100f;
                float prC2 = (bar.ClosePrice / bar2.ClosePrice - 1f) * 100f;
                float prC3 = (bar.ClosePrice / bar3.ClosePrice - 1f) * 100f;
                float avgPr = (prC1 + prC2 + prC3) / 3f;

                // Output.
                if (avgPr != 0f)
                {
                    // An average of exactly zero stays NaN.
                    futdif[i] = avgPr;
                }
            }

            // Shift right.
            FastMathHelper.ShiftRight(132, futdif);
            // ShiftRight's return value is not used, so its effect reaches the caller through
            // futdif itself.
            return futdif;
        }

        /// <summary>
        /// Returns the Williams Value indicator values (M40-1).
        /// </summary>
        /// <returns>Value.</returns>
        public static float[] WillVal(IList<IBar> bars, IList<IBar> benchmarkBars)
        {
            const int PeriodsEma2 = 2;
            const int PeriodsEma22 = 22;
            const int PeriodsEma104 = 104;
            // Asks for 105 bars, one more than the longest window.
            if (!FastMathPredictive.GetValues(bars.Count, PeriodsEma104 + 1, out float[] willVal))
            {
                return willVal;
            }

            float[] money = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                // benchmarkBars is indexed in step with bars and must be at least as long. For
                // example, closes 50 and 200 give 25.
                money[i] = 100.0f * bars[i].ClosePrice / benchmarkBars[i].ClosePrice;
            }

            float[] emaRes2 = FastMathHelper.MovingAverage(money, PeriodsEma2, MovingAverageType.Exponential);
            float[] emaRes22 = FastMathHelper.MovingAverage(money, PeriodsEma22, MovingAverageType.Exponential);
            float[] moneyStep = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                // moneyStep is the fast exponential average of the relative price minus the slow
                // one.
                moneyStep[i] = emaRes2[i] - emaRes22[i];
            }

            for (int i = PeriodsEma104 - 1; i < bars.Count; i++)
            {
                float maxMoney = Single.MinValue;
                float minMoney = Single.MaxValue;
                for (int j = i - PeriodsEma104 + 1; j <= i; j++)
                {
                    maxMoney = Math.Max(maxMoney, moneyStep[j]);
                    minMoney = Math.Min(minMoney, moneyStep[j]);
                }
                float moneyMaxMin = maxMoney - minMoney;
                if (moneyMaxMin != 0.0f)
                {
                    // Min-max scaling over 104 bars puts the latest step on a 0 to 100 scale. A
                    // flat window keeps the GetValues value.
                    willVal[i] = 100.0f * (moneyStep[i] - minMoney) / moneyMaxMin;
                }
            }

            return willVal;
        }

        /// <summary>
        /// Returns the Williams %COT indicator values (R42-3).
        /// </summary>
        /// <returns>%COT.</returns>
        public static float[] WillCo(IList<IBar> bars, float[] cotComm, int periods)
        {
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] willCo))
            {
                return willCo;
            }

            float[] comm = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                // cotComm is indexed by bar and must have at least bars.Count entries. Bars with
                // zero open interest leave comm at 0, and that 0 still takes part in the window
                // min and max.
                float openInterest = bars[i].OpenInterest;
                if (openInterest != 0.0f)
                {
                    comm[i] = cotComm[i] / openInterest;
                }
            }

            for (int i = periods - 1; i < bars.Count; i++)
            {
                float maxComm = Single.MinValue;
                float minComm = Single.MaxValue;
                for (int j = i - periods + 1; j <= i; j++)
                {
                    maxComm = Math.Max(maxComm, comm[j]);
                    minComm = Math.Min(minComm, comm[j]);
                }

                if (maxComm != minComm)
                {
                    // For example, window min 0.1, max 0.5 and current 0.4 give 75.
                    willCo[i] = 100.0f * (comm[i] - minComm) / (maxComm - minComm);
                }
            }
            return willCo;
        }

        /// <summary>
        /// Williams %COT TEST INDEXES.
        /// </summary>
        public static float[] WillCoTest(IList<IBar> bars, float[][] cotComm, int periods)
        {
            if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] willCo))
            {
                return willCo;
            }

            float[] comm = new float[bars.Count];

            for (int i = 0; i < bars.Count; i++)
            {
                // comm is the first series' share of the three-series total. For example, 30, 50
                // and 20 give 0.3. A zero total leaves 0.
                float totalCot = (cotComm[0][i] + cotComm[1][i] + cotComm[2][i]);
                if (totalCot != 0.0f)
                {
                    comm[i] = cotComm[0][i] / totalCot;
                }
            }
            for (int i = periods - 1; i < bars.Count; i++)
            {
                float maxComm = Single.MinValue;
                float minComm = Single.MaxValue;
                for (int j = i - periods + 1; j <= i; j++)
                {
                    maxComm = Math.Max(maxComm, comm[j]);
                    minComm = Math.Min(minComm, comm[j]);
                }

                if (maxComm != minComm)
                {
                    // Same min-max scaling as WillCo, applied to that share.
                    willCo[i] = 100.0f * (comm[i] - minComm) / (maxComm - minComm);
                }
            }

            return willCo;
        }

        /// <summary>
        /// Williams' AD Line.
        /// </summary>
        /// <returns>AD Line.</returns>
        public static float[] ADLine(IList<IBar> bars, IEnumerable<IBar> adBars)
        {
            // Every AD value is this starting level plus the running sum of adBars closes.
            const float beginning = 5000f;
            float[] adValue = new float[bars.Count];
            // With no bars the empty array is returned.
            if (bars.Count < 1)
            {
                return adValue;
            }

            // adBars is enumerated here, again by First and again in the foreach, so it must
            // support repeated enumeration.
            if (adBars.Count() < 1)
            {
                for (int i = 0; i < bars.Count; i++)
                {
                    adValue[i] = Single.NaN;
                }
                return adValue;
            }

            // Keys are integer positions shared by both series. barIndex is the first main bar's
            // key, and the cast requires IPredictiveBar.
            int barIndex = ((IPredictiveBar)bars.First()).Key;

            int firstValidIndex = ((IPredictiveBar)adBars.First()).Key;
            Dictionary<int, float> adLine = new Dictionary<int, float>();
            float curValue = beginning;
            // The running sum covers every AD bar, including those before barIndex, so stored
            // values carry that earlier history. Only keys at or after barIndex are kept, and
            // Dictionary.Add throws on a repeated key. For example, closes 3, -1 and 2 at keys 5,
            // 6 and 7 with barIndex 6 store 6→5002 and 7→5004.
            foreach (IBar curADBar in adBars)
            {
                curValue += curADBar.ClosePrice;
                if (((IPredictiveBar)curADBar).Key >= barIndex)
                {
                    adLine.Add(((IPredictiveBar)curADBar).Key, curValue);
                }
            }

            for (int i = 0; i < bars.Count; i++)
            {
                int curOffset = ((IPredictiveBar)bars[i]).Key;

                // No value before the first AD bar.
                if (curOffset < firstValidIndex)
                {
                    // Bars keyed before the first AD bar get NaN.
                    adValue[i] = Single.NaN;
                    continue;
                }

                // Try to find corresponding value with key.
                if (adLine.TryGetValue(curOffset, out float value))
                {
                    adValue[i] = value;
                }
                else if (i > 0)
                {
                    // A missing key repeats the previous output, so gaps are filled forward.
                    adValue[i] = adValue[i - 1];
                }
                else
                {
                    // Only the first bar, when it has no matching key, falls back to the starting
                    // level.
                    adValue[i] = beginning;
                }
            }
            return adValue;
        }

        /// <summary>
        /// Williams' Momentum Reversal.
        /// </summary>
        /// <param name="bars">Bars</param>
        /// <param name="values">Momentum Reversal.</param>
        /// <param name="index">The 'index' output for the Momentum Reversal.</param>
        internal static void WilMomentum(IList<IBar> bars, out float[] values, out float[] index)
        {
            const int shortMATerm = 2;
            const int oscillatorMATerm = 13;
            const int longMATerm = 44;
            const int momentumMATerm = 21;
            // index is allocated before the length check, so it is a zero-filled array even on
            // early return.
            index = new float[bars.Count];
            if (!FastMathPredictive.GetValues(bars.Count, longMATerm, out values))
            {
                return;
            }

            // The oscillator is the 2-bar simple average of the close minus the 44-bar one.
            float[] shortMA = FastMath.MovingAverage(bars, BarField.Close, shortMATerm, MovingAverageType.Simple);
            float[] longMA = FastMath.MovingAverage(bars, BarField.Close, longMATerm, MovingAverageType.Simple);
            float[] oscillator = new float[bars.Count];

            for (int i = 0; i < bars.Count; i++)
            {
                oscillator[i] = shortMA[i] - longMA[i];
            }

            // Despite the variable name, this is a 21-bar simple average of the oscillator;
            // momentum is that average minus the oscillator.
            float[] expMoveAvg = FastMathHelper.MovingAverage(oscillator, momentumMATerm, MovingAverageType.Simple);
            float[] momentum = new float[bars.Count];

            for (int i = 0; i < bars.Count; i++)
            {
                momentum[i] = expMoveAvg[i] - oscillator[i];
            }

            // A 13-bar simple average of momentum; each value is this average minus momentum.
            float[] momAvg = FastMathHelper.MovingAverage(momentum, oscillatorMATerm, MovingAverageType.Simple);

            // Values start at index 44. Earlier entries keep their GetValues values.
            for (int i = longMATerm; i < bars.Count; i++)
            {
                float value = momAvg[i] - momentum[i];
                values[i] = value;
                // Three consecutive values are needed, so the index signal starts two bars later.
                if (i >= longMATerm + 2)
                {
                    if (values[i] > 0.0f && values[i - 1] > 0.0f && values[i - 2] > 0.0f)
                    {
                        // Among three positive values, 1 marks a dip in the middle one; among
                        // three negatives, -1 marks a peak in the middle. Anything else gives 0.
                        // For example, 5, 3, 4 gives 1.
                        index[i] = values[i] > values[i - 1] && values[i - 1] < values[i - 2] ? 1 : 0;
                    }
                    else if (values[i] < 0.0f && values[i - 1] < 0.0f && values[i - 2] < 0.0f)
                    {
                        index[i] = values[i] < values[i - 1] && values[i - 1] > values[i - 2] ? -1 : 0;
                    }
                }
            }

            (float minResult, float maxResult) = values.Where(x => ValueHelper.IsNumber(x)).MinMax().Value;
            // The bounds are made symmetric about zero using the larger magnitude. For example,
            // min -3 and max 5 give -5 to 5.
            float maxValue = Math.Max(Math.Abs(minResult), Math.Abs(maxResult));
            maxResult = maxValue;
            minResult = -maxValue;
            // index was computed from the unscaled values above, before this rescaling.
            Statistical.ScaleLinear(values, minResult, maxResult);
        }

        /// <summary>
        /// Adjusted data by seasonality.
        /// </summary>
        /// <param name="bars">Bars.</param>
        /// <param name="pattern">Pattern</param>
        public static float[] SeasonallyAdjustedPrice(IList<IBar> bars, float[] pattern)
        {
            // No pattern or no bars gives null.
            if (pattern.IsNone() || bars.IsNone())
            {
                return null;
            }

            var output = new float[pattern.Length];
            // Aligns the pattern to end one position past the last bar. For example, 100 bars and
            // a 30-value pattern give start 71, mapping bars 71 to 99 to pattern[0..28], while
            // pattern[29] gets NaN.
            int start = Math.Max(0, bars.Count - pattern.Length + 1);
            // Only 5-minute, 15-minute and hourly bars are accepted, judged from the first bar
            // alone.
            if (!ValidSeasonalDuration(((IPredictiveBar)bars[0]).Duration))
            {
                return null;
            }

            // Bars in the first aligned year are neither summed nor adjusted; their outputs are
            // NaN.
            int firstYear = ((IPredictiveBar)bars[start]).StartTime.Year;
            int absFirstYear = firstYear;
            // The copy is shifted so all values are at least 1, leaving the caller's pattern
            // untouched. The per-year pattern sums used as divisors are then positive.
            var clone = pattern.Clone() as float[];
            Displace(clone);

            // Despite the names, these hold per-year sums, not averages, of pattern values and
            // closes.
            var yearAverageIntradayPattern = new Dictionary<int, float>();
            var yearAveragePrice = new Dictionary<int, float>();

            for (int staticPatternIndex = 0; staticPatternIndex < clone.Length; staticPatternIndex++)
            {
                if (staticPatternIndex + start >= bars.Count)
                {
                    break;
                }
                IBar curBar = bars[start + staticPatternIndex];
                DateTime start8By15Time = ((IPredictiveBar)curBar).StartTime;
                // A year is added only when it exceeds the last one seen, so each year is added
                // once and bars are expected in ascending time order.
                if (start8By15Time.Year > absFirstYear)
                {
                    absFirstYear = start8By15Time.Year;
                    yearAverageIntradayPattern.Add(absFirstYear, 0);
                    yearAveragePrice.Add(absFirstYear, 0);
                }

                if (absFirstYear != firstYear)
                {
                    yearAverageIntradayPattern[absFirstYear] += clone[staticPatternIndex];
                    yearAveragePrice[absFirstYear] += curBar.ClosePrice;
                }
            }

            for (int by8Min15Index = 0; by8Min15Index < clone.Length; by8Min15Index++)
            {
                // Pattern positions with no bar behind them get NaN.
                if (by8Min15Index >= bars.Count - start)
                {
                    output[by8Min15Index] = Single.NaN;
                    continue;
                }

                IBar curDayBar = bars[by8Min15Index + start];
                int curYear = ((IPredictiveBar)curDayBar).StartTime.Year;
                if (curYear == firstYear)
                {
                    output[by8Min15Index] = Single.NaN;
                    continue;
                }

                float baseTendency = curDayBar.ClosePrice / yearAveragePrice[curYear];
                float averagePatternedTendency = clone[by8Min15Index] / yearAverageIntradayPattern[curYear];

                // The close moves by how far its share of the year's close sum differs from the
                // pattern's share of the year's pattern sum, scaled back by the close sum. For
                // example, close 10, close sum 1000, pattern 3 and pattern sum 200 give 10 + (0.01
                // - 0.015) × 1000 = 5.
                output[by8Min15Index] = curDayBar.ClosePrice + (baseTendency - averagePatternedTendency) * yearAveragePrice[curYear];
            }
            // Places the adjusted values at offset start in an array as long as bars.
            return ShiftDataRight(output, start, bars.Count);
        }

        /// <summary>
        /// Shift seasonal data right for display.
        /// </summary>
        public static float[] ShiftDataRight(float[] originalValues, int startIndex, int count)
        {
            // Null or empty input, a non-positive count or a negative start gives null.
            if (originalValues.IsNone() || count <= 0 || startIndex < 0)
            {
                return null;
            }

            // count - startIndex must not exceed the input length. For example, start 3 and count
            // 6 give NaN, NaN, NaN, v0, v1, v2.
            float[] results = new float[count];

            // Shift the values in the output array to the proper position.
            for (int i = 0; i < count; i++)
            {
                if (i < startIndex)
                {
                    results[i] = Single.NaN;
                }
                else
                {
                    results[i] = originalValues[i - startIndex];
                }
            }
            return results;
        }

        /// <summary>
        /// Only these three durations are accepted for seasonal adjustment.
        /// </summary>
        static bool ValidSeasonalDuration(BarDuration duration)
        {
            return duration == BarDuration.Minute5 || duration == BarDuration.Minute15 || duration == BarDuration.Hour;
        }

        /// <summary>
        /// Any minimum of 0 or below is moved to 1 by adding 1 - min to every entry. For example,
        /// -2, 0, 3 becomes 1, 3, 6. Positive data is left as it is.
        /// </summary>
        static void Displace(float[] values)
        {
            float min = values.Min();
            if (min > 0)
            {
                return;
            }

            for (int i = 0; i < values.Length; i++)
            {
                values[i] += 1F - min;
            }
        }
    }
}
