/*
 * Turns a list of bars into per-bar float series through four static calculations that share no
 * state. Each method returns early with null outputs when bars.IsNone() holds. Otherwise it
 * combines series from FastMath, FastMathHelper, Industry and Statistical, applies its own
 * thresholds, and fills results by bar index so they line up with the input. Positions where a
 * value cannot yet be formed are left as NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Shared;
using Utility.Helpers;
using TaldaDex;

namespace Shared.Code.Predictive
{
    public class TraderGPS
    {


        public const string SlopeValueKey = "SlopeValue";
        public const string SumOpenSlopeValueKey = "SumOpenSlope";

        /// <summary>
        /// Rescales the running average true range from FastMath into a percentage of each bar's
        /// close, overwriting that array in place. For example, an ATR of 2 at a close of 50
        /// becomes 4. A close of zero gives an infinite or NaN entry, because float division does
        /// not throw.
        /// </summary>
        public static float[] CalculateMariner(IList<IBar> bars, int periods)
        {

            if (bars.IsNone()) { return null; }

            var atr = FastMath.RunningMovingAverageTrueRange(bars, periods);

            for (int i = 0; i < bars.Count; i++)
            {
                var close = bars[i].GetValue(BarField.Close);

                atr[i] = (100f * atr[i]) / close;
            }

            return atr;
        }

        /// <summary>
        /// Each output is a simple moving average over modelPeriod bars of an RSI on closes. p1
        /// uses rsiPeriod1 and p2 uses rsiPeriod2. The final outputs are the arrays returned by the
        /// moving average.
        /// </summary>
        internal static void CalculateNautilus(IList<IBar> bars, int rsiPeriod1, int rsiPeriod2, int modelPeriod, out float[] p1, out float[] p2)
        {
            p1 = p2 = null;
            if (bars.IsNone()) { return; }

            p1 = ValueHelper.AsArray(float.NaN, bars.Count);
            p2 = ValueHelper.AsArray(float.NaN, bars.Count);

            var rsi1 = Industry.RelativeStrengthIndexNonP(bars, BarField.Close, rsiPeriod1);
            var rsi2 = Industry.RelativeStrengthIndexNonP(bars, BarField.Close, rsiPeriod2);

            p1 = FastMathHelper.SimpleMovingAverage(rsi1, modelPeriod);
            p2 = FastMathHelper.SimpleMovingAverage(rsi2, modelPeriod);
        }

        /// <summary>
        /// p1 is a bounded transform of an averaged open/close slope and p3 is a trailing sum of
        /// that slope. colorCondition compares the two inside a standard-deviation band. p2 is
        /// returned as all zeros.
        /// </summary>
        internal static void CalculateLighthouse(IList<IBar> bars, int modelPeriod, int length, int sipPeriod, out float[] p1, out float[] p2, out float[] p3, out float[] colorCondition)
        {
            p1 = p2 = p3 = colorCondition = null;
            if (bars.IsNone()) { return; }

            p2 = ValueHelper.AsArray(0f, bars.Count);

            var ralph1 = ValueHelper.AsArray(float.NaN, bars.Count);
            var ralph2 = ValueHelper.AsArray(float.NaN, bars.Count);
            var ralph3 = ValueHelper.AsArray(float.NaN, bars.Count);

            // Slopes start at modelPeriod + 1 because each one looks that many bars back and ends
            // at the previous bar. With modelPeriod 3, bar 10 uses (open[9] - open[6]) / 3, the
            // average change per step. Earlier entries stay NaN.
            var indice = modelPeriod + 1;

            for (int i = indice; i < bars.Count; i++)
            {
                ralph1[i] = (bars[i-1].OpenPrice - bars[i-indice].OpenPrice) / modelPeriod;
                ralph2[i] = (bars[i-1].ClosePrice - bars[i-indice].ClosePrice) / modelPeriod;
                ralph3[i] = (ralph1[i] + ralph2[i]) / 2;
            }

            var jerry1 = ValueHelper.AsArray(float.NaN, bars.Count);
            var jerry2 = ValueHelper.AsArray(float.NaN, bars.Count);
            var jerryMa1 = FastMathHelper.SimpleMovingAverage(ralph3, modelPeriod);
            var jka = ValueHelper.AsArray(float.NaN, bars.Count);

            for (int i = 1; i < bars.Count; i++)
            {
                // jerry1 blends the current slope with the prior bar's moving average of slopes.
                // jerry2 maps it through 100 - 100 / (1 + x), so x = 1 gives 50, x = 0 gives 0,
                // and large positive x approaches 100.
                jerry1[i] = (ralph3[i] + jerryMa1[i - 1]) / 2;
                jerry2[i] = 100 - 100 / (1 + jerry1[i]);
                if (ValueHelper.IsNumber(jerry2[i]))
                {
                    jka[i] = 0;
                    // Sums ralph3 over the sipPeriod + 1 bars before i, not bar i itself, and
                    // skips negative indices. A NaN slope in the window makes the sum NaN. With
                    // sipPeriod 2 at bar 10, it adds ralph3[9], [8] and [7].
                    for (var k = 1; k <= sipPeriod + 1; k ++)
                    {
                        if (i - k >= 0)
                        {
                            jka[i] = jka[i] + ralph3[i - k];
                        }
                    }
                }
                else
                {
                    jka[i] = float.NaN;
                }
            }

            var tony = ValueHelper.AsArray(float.NaN, bars.Count);

            for (int i = length; i < bars.Count; i++)
            {
                // Standard deviation of the length jerry2 values from i - length through i - 1;
                // bars before length stay NaN.
                tony[i] = Statistical.Stdev(jerry2.Skip(i - length).Take(length).ToArray());
            }

            colorCondition = ValueHelper.AsArray(float.NaN, bars.Count);

            // A value inside the band jka ± tony on either side gives 1; outside it, a positive
            // jerry2 gives -1 and anything else gives 0. Comparisons with NaN are false, so a NaN
            // jka or tony falls through to the sign test, and a NaN jerry2 gives 0. Example: with
            // jka 40 and tony 5, jerry2 43 gives 1 and jerry2 50 gives -1.
            for (int i = 0; i < bars.Count; i++)
            {
                if (jerry2[i] > jka[i] && jerry2[i] < (jka[i] + tony[i]))
                {
                    colorCondition[i] = 1;
                }
                else if (jerry2[i] < jka[i] && jerry2[i] > (jka[i] - tony[i]))
                {
                    colorCondition[i] = 1;
                }
                else if (jerry2[i] > 0)
                {
                    colorCondition[i] = -1;
                }
                else
                {
                    colorCondition[i] = 0;
                }

            }

            p1 = jerry2;
            p3 = jka;
        }

        /// <summary>
        /// CCI is built from typical prices, their cciPeriod average and their mean absolute
        /// deviation. A cross up through 50 with RSI above 52 sets result to -1 and stores the
        /// bar's low. A cross down through -50 with RSI below 48 sets +1 and stores the bar's high.
        /// Every other bar, including bar 0, which has no prior CCI, stays NaN in both outputs.
        /// </summary>
        internal static void CalculateHandyman(IList<IBar> bars, int cciPeriod, int rsiPeriod, out float[] result, out float[] barValue)
        {
            result = barValue = null;
            if (bars.IsNone()) { return; }

            result = ValueHelper.AsArray(float.NaN, bars.Count);
            barValue = ValueHelper.AsArray(float.NaN, bars.Count);

            var typical = bars.Select(b => b.Typical).ToArray();
            var typicalSimpleMa = FastMathHelper.SimpleMovingAverage(typical, cciPeriod);
            var meanAbsoluteDeviation = FastMathHelper.MeanAbsoluteDeviation(typical, typicalSimpleMa, cciPeriod);
            var cci = FastMathHelper.CommodityChannelIndex(typical, typicalSimpleMa, meanAbsoluteDeviation);

            var rsi = Industry.RelativeStrengthIndex(bars, rsiPeriod).Item1;

            for (int i = 1; i < bars.Count; i++)
            {
                // The prior bar must be at or below 50, so only the crossing bar fires, not every
                // bar that stays above.
                if (cci[i] > 50 && cci[i-1] <= 50 && rsi[i] > 52)
                {
                    result[i] = -1;
                    barValue[i] = bars[i].LowPrice;
                }
                else if (cci[i] < -50 && cci[i - 1] >= -50 && rsi[i] < 48)
                {
                    result[i] = +1;
                    barValue[i] = bars[i].HighPrice;
                }
            }
        }
    }
}
