/*
 * Builds technical-indicator series from a list of price bars and turns them into signal arrays.
 * TrendW averages 24 trend-state series, each -1, 0 or 1: 12 from moving-average crossovers and 12
 * from close-price channels. It scales the average to -100..100. OBOS averages 5 P2AY and 7 BC4Y
 * oscillator series and negates them, DB adds both families together, and TWLTDiff and
 * CombinedIndex merge TrendW's signal with a second condition. Every value series passes through
 * GetIndicatorIndexes, which maps it to -1/0/1 by a threshold under one of three modes.
 * SetThresholdLines supplies constant upper and lower guide lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Shared
{
    internal static class Schwager
    {
        /// <summary>
        /// Runs TrendW and OBOS in plain threshold mode, with no long-only clipping and neither
        /// early flag. It then keeps a bar's signal only where both agree: 1 when both indexes are
        /// positive, -1 when both are negative.
        /// </summary>
        internal static float[] CombinedIndex(IList<IBar> bars, int thresholdTW, int thresholdOBOS)
        {
            TrendW(bars, thresholdTW, false, false, false, out _, out var twIndex, out _, out _);
            OBOS(bars, thresholdOBOS, false, false, false, out _, out var obosIndex, out _, out _);

            var result = new float[bars.Count];

            for (int i = 0; i < bars.Count; i++)
            {
                // Mixed signs, zeros and NaN warm-up values all fail both tests, so those bars
                // keep the array's default of 0.
                if ((twIndex[i] > 0) && (obosIndex[i] > 0))
                    result[i] = 1;
                else if ((twIndex[i] < 0) && (obosIndex[i] < 0))
                    result[i] = -1;
            }

            return result;
        }

        /// <summary>
        /// Fills the 24 per-bar trend states from the two weight tables, averages them per bar and
        /// scales by 100. It then converts that average into a signal with GetIndicatorIndexes. The
        /// upper and lower outputs are the constant threshold lines for the same bar count.
        /// </summary>
        internal static void TrendW(IList<IBar> bars, int threshold, bool longOnly, bool earlyReversal, bool earlyExit, out float[] values, out float[] twIndex, out float[] upper, out float[] lower)
        {
            (upper, lower) = SetThresholdLines(threshold, bars.Count, longOnly);

            // Closes are copied into an array once, so all 24 series read the same data without
            // touching the bar list again.
            var closePrices = bars.Select(b => b.ClosePrice).ToArray();

            // Outer arrays
            var results = new float[24][];

            // Each parallel iteration writes only its own slot of results, so the iterations share
            // no mutable state. The static weight lists are only read here.
            Parallel.For(0, 12, i =>
            {
                var (w1, w2, w3) = cxxyWeights[i];
                results[i] = CXXY(closePrices, w1, w2, w3);
            });

            // Slots 12 to 23 hold the channel series, so the loop index is shifted back by 12 to
            // read cn1yWeights from its start.
            Parallel.For(12, 24, i =>
            {
                var (w1, w2) = cn1yWeights[i - 12];
                results[i] = CN1Y(closePrices, w1, w2);
            });

            // Sum
            var vals = new float[bars.Count];
            // Each series is NaN during its warm-up. Any NaN among the 24 makes the bar's sum NaN,
            // so values stay NaN until the longest series starts. With these tables that is the
            // (9,135,1) crossover, at index 134.
            for (int i = 0; i < bars.Count; i++)
            {
                float sum = 0;
                for (int j = 0; j < 24; j++)
                {
                    sum += results[j][i];
                }
                // Example: 18 series at +1 and 6 at -1 give a sum of 12, and 100 * 12/24 = 50.
                // Unanimous states give exactly +100 or -100.
                vals[i] = 100 * (sum / 24);
            }


            values = vals;
            // When both early flags are set, the index is a zero-filled array rather than the
            // result of GetIndicatorIndexes.
            twIndex = earlyExit && earlyReversal ? new float[bars.Count] : GetIndicatorIndexes(values, threshold, longOnly, earlyReversal, earlyExit);
        }

        /// <summary>
        /// Averages the 5 P2AY and the 7 BC4Y series, each in [-1, 1], weights the two families
        /// equally and scales by -100. It then derives the signal from the result in the same way
        /// as TrendW.
        /// </summary>
        internal static void OBOS(IList<IBar> bars, int threshold, bool longOnly, bool earlyReversal, bool earlyExit, out float[] values, out float[] obosIndex, out float[] upper, out float[] lower)
        {
            (upper, lower) = SetThresholdLines(threshold, bars.Count, longOnly);

            var closePrices = bars.Select(b => b.ClosePrice).ToArray();
            var lowPrices = bars.Select(b => b.LowPrice).ToArray();
            var highPrices = bars.Select(b => b.HighPrice).ToArray();

            // Outer arrays
            var p2ayResults = new float[5][];
            // The P2AY and BC4Y series are computed in two separate parallel loops, each writing
            // only its own slot.
            Parallel.For(0, 5, i =>
            {
                var (w1, w2, w3, w4, w5) = p2ayWeights[i];
                p2ayResults[i] = P2AY(closePrices, lowPrices, highPrices, w1, w2, w3, w4, w5);
            });

            var bc4yResults = new float[7][];
            Parallel.For(0, 7, i =>
            {
                var (w1, w2, w3) = bc4yWeights[i];
                bc4yResults[i] = BC4Y(lowPrices, highPrices, w1, w2, w3);
            });

            // Sum
            var vals = new float[bars.Count];
            // Each bar is summed independently and writes only vals[j], so this loop can also run
            // in parallel.
            Parallel.For(0, bars.Count, j =>
            {
                float sum = 0;
                for (int i = 0; i < 5; i++)
                {
                    sum += p2ayResults[i][j];
                }

                float bcsum = 0;
                for (int i = 0; i < 7; i++)
                {
                    bcsum += bc4yResults[i][j];
                }

                // Example: a P2AY average of 0.4 and a BC4Y average of 0.2 give -100 * (0.4 +
                // 0.2)/2 = -30. Both oscillators go negative when closes sit near the top of their
                // range or highs break out, so the negation makes OBOS positive there.
                vals[j] = -100 * ((sum / 5 + bcsum / 7) / 2);
            });


            values = vals;
            obosIndex = GetIndicatorIndexes(values, threshold, longOnly, earlyReversal, earlyExit);
        }

        /// <summary>
        /// Computes the same 24 trend series and 12 oscillator series as TrendW and OBOS, but in
        /// sequential loops, and adds them into one value per bar. The signal in the returned tuple
        /// is derived from that combined value.
        /// </summary>
        internal static (float[] values, float[] obosIndex, float[] upper, float[] lower) DB(IList<IBar> bars, int threshold, bool longOnly, bool earlyReversal, bool earlyExit)
        {
            var (upper, lower) = SetThresholdLines(threshold, bars.Count, longOnly);

            var closePrices = bars.Select(b => b.ClosePrice).ToArray();
            var lowPrices = bars.Select(b => b.LowPrice).ToArray();
            var highPrices = bars.Select(b => b.HighPrice).ToArray();

            // Outer arrays
            var results = new float[24][];
            // Same weight tables and same slot layout as TrendW: crossovers in slots 0 to 11,
            // channels in 12 to 23.
            for (int i = 0; i < 12; i++)
            {
                var (w1, w2, w3) = cxxyWeights[i];
                results[i] = CXXY(closePrices, w1, w2, w3);
            }
            for (int i = 12; i < 24; i++)
            {
                var (w1, w2) = cn1yWeights[i - 12];
                results[i] = CN1Y(closePrices, w1, w2);
            }

            var p2ayResults = new float[5][];
            for (int i = 0; i < 5; i++)
            {
                var (w1, w2, w3, w4, w5) = p2ayWeights[i];
                p2ayResults[i] = P2AY(closePrices, lowPrices, highPrices, w1, w2, w3, w4, w5);
            }

            var bc4yResults = new float[7][];
            for (int i = 0; i < 7; i++)
            {
                var (w1, w2, w3) = bc4yWeights[i];
                bc4yResults[i] = BC4Y(lowPrices, highPrices, w1, w2, w3);
            }

            // Sum
            var vals = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                float sumTw = 0;
                for (int j = 0; j < 24; j++)
                {
                    sumTw += results[j][i];
                }

                float sumObos1 = 0;
                for (int j = 0; j < 5; j++)
                {
                    sumObos1 += p2ayResults[j][i];
                }
                float sumObos2 = 0;
                for (int j = 0; j < 7; j++)
                {
                    sumObos2 += bc4yResults[j][i];
                }

                // The trend part spans -100..100. The oscillator part is 100 * 0.5 * (avg1 +
                // avg2), also -100..100, so the total spans -200..200. Example: a trend sum of 12,
                // a P2AY sum of 2 and a BC4Y sum of 0 give 100 * (0.5 + 0.5 * 0.4) = 70. The
                // oscillator half enters here with the opposite sign to OBOS's own values.
                vals[i] = 100 * (sumTw / 24 + 0.5f * (sumObos1 / 5 + sumObos2 / 7));
            }

            var obosIndex = GetIndicatorIndexes(vals, threshold, longOnly, earlyReversal, earlyExit);


            return (vals, obosIndex, upper, lower);
        }

        /// <summary>
        /// Combines TrendW's signal with the gap between TradeShark.PTrendLongVP and a 15-bar
        /// simple moving average of lows. The result is one state per bar, and upper and lower are
        /// passed through from TrendW.
        /// </summary>
        internal static void TWLTDiff(IList<IBar> bars, int thresholdTW, bool longOnly, bool earlyReversal, bool earlyExit, bool dualCondition, out float[] values, out float[] upper, out float[] lower)
        {
            var tl = TradeShark.PTrendLongVP(bars, CalcOptions.Default);
            var ltMa15 = FastMathPredictive.MovingAverage(bars, BarField.Low, 15, MovingAverageType.Simple);
            var minusTwLt = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                // A gap of zero or above counts as the up side in the tests below, and a gap below
                // zero counts as the down side.
                minusTwLt[i] = tl[i] - ltMa15[i];
            }

            // The long-only and early flags go to TrendW, so twAlgo is already clipped and shaped
            // by those modes before it is combined here.
            TrendW(bars, thresholdTW, longOnly, earlyReversal, earlyExit, out var _, out var twAlgo, out upper, out lower);

            values = new float[bars.Count];
            for (int i = 0; i < bars.Count; i++)
            {
                float tw = twAlgo[i];
                float val = minusTwLt[i];

                // Dual mode needs both conditions to agree: 1 for an up signal with a non-negative
                // gap, -1 for the mirror case unless long-only. Everything else gives 0. A NaN in
                // either input fails every comparison and gives 0.
                if (dualCondition)
                {
                    if ((tw > 0) && (val >= 0))
                        values[i] = 1;
                    else if ((tw < 0) && (val < 0) && (!longOnly))
                        values[i] = -1;
                    else
                        values[i] = 0;
                }
                else
                {
                    // Graded mode: agreement gives ±2, and a neutral TrendW signal (exactly 0)
                    // follows the gap's side with ±1. Long-only suppresses every negative grade,
                    // and disagreement or NaN gives 0.
                    if ((tw > 0) && (val >= 0))
                        values[i] = 2;
                    else if ((tw < 0) && (val < 0) && (!longOnly))
                        values[i] = -2;
                    else if ((tw == 0) && (val >= 0))
                        values[i] = 1;
                    else if ((tw == 0) && (val < 0) && (!longOnly))
                        values[i] = -1;
                    else
                        values[i] = 0;
                }
            }
        }

        /// <summary>
        /// Labels the kind of threshold or zero-line crossing that GetMRCE finds between two
        /// consecutive values. GetIndicatorIndex_EarlyExit maps UZ and UT to 1, DZ and DMT to -1,
        /// and the rest other than None to 0; None keeps the prior signal.
        /// </summary>
        private enum CrossOver
        {
            None = 0,
            UZ = 1,
            DZ = 2,
            UT = 3,
            DT = 4,
            UMT = 5,
            DMT = 6,
        }

        /// <summary>
        /// Parameters for CXXY, in the order short period, long period, bars of confirmation. Every
        /// entry needs 1 bar of confirmation, and every short period is below its long period, so
        /// CXXY's argument check passes.
        /// </summary>
        private static List<Tuple<int, int, int>> cxxyWeights = new()
        {
            new Tuple<int, int, int>(5,  75,  1),
            new Tuple<int, int, int>(7,  105, 1),
            new Tuple<int, int, int>(9,  135, 1),
            new Tuple<int, int, int>(5,  51,  1),
            new Tuple<int, int, int>(9,  91,  1),
            new Tuple<int, int, int>(11, 111, 1),
            new Tuple<int, int, int>(13, 131, 1),
            new Tuple<int, int, int>(9,  45,  1),
            new Tuple<int, int, int>(13, 65,  1),
            new Tuple<int, int, int>(17, 85,  1),
            new Tuple<int, int, int>(21, 105, 1),
            new Tuple<int, int, int>(25, 125, 1)
        };

        /// <summary>
        /// Parameters for CN1Y. Both numbers are equal in each entry, so the channel lookback and
        /// the warm-up length are the same.
        /// </summary>
        private static List<Tuple<int, int>> cn1yWeights = new()
        {
            new Tuple<int, int>(15, 15),
            new Tuple<int, int>(25, 25),
            new Tuple<int, int>(35, 35),
            new Tuple<int, int>(45, 45),
            new Tuple<int, int>(50, 50),
            new Tuple<int, int>(55, 55),
            new Tuple<int, int>(60, 60),
            new Tuple<int, int>(65, 65),
            new Tuple<int, int>(75, 75),
            new Tuple<int, int>(85, 85),
            new Tuple<int, int>(95, 95),
            new Tuple<int, int>(105, 105)
        };

        /// <summary>
        /// Parameters for P2AY, in the order range lookback, step scale, base level, averaging
        /// length, percent scale. See P2AY for how each one is used.
        /// </summary>
        private static List<Tuple<int, int, int, int, int>> p2ayWeights = new()
        {
            new Tuple<int, int, int, int, int>(75, 20, 60, 150, 20),
            new Tuple<int, int, int, int, int>(75, 35, 60, 150, 20),
            new Tuple<int, int, int, int, int>(75, 50, 60, 150, 20),
            new Tuple<int, int, int, int, int>(150, 20, 60, 150, 30),
            new Tuple<int, int, int, int, int>(150, 35, 60, 150, 30)
       };

        /// <summary>
        /// Parameters for BC4Y, in the order channel lookback, step size, four-bar change limit.
        /// Only the lookback varies between entries.
        /// </summary>
        private static List<Tuple<int, int, int>> bc4yWeights = new()
        {
            new Tuple<int, int, int>(25, 5, 10),
             new Tuple<int, int, int>(30, 5, 10),
              new Tuple<int, int, int>(35, 5, 10),
               new Tuple<int, int, int>(40, 5, 10),
                new Tuple<int, int, int>(45, 5, 10),
                 new Tuple<int, int, int>(50, 5, 10),
                  new Tuple<int, int, int>(55, 5, 10)
        };

        /// <summary>
        /// Returns a state of -1, 0 or 1 per bar from the sign of (short SMA − long SMA) of closes.
        /// A state flips only after that sign has held for crossPeriods bars in a row. It throws
        /// when the short period exceeds the long one.
        /// </summary>
        private static float[] CXXY(float[] closePrices, int shortPeriods, int longPeriods, int crossPeriods)
        {
            if (shortPeriods > longPeriods)
                throw new ArgumentException("Schwager.CXXY longPeriods");

            // When GetValues reports false, the array it produced is returned as is and no
            // crossover is computed.
            if (!FastMathPredictive.GetValues(closePrices.Length, longPeriods, out var cxxy))
                return cxxy;

            for (int i = 0; i < cxxy.Length; i++)
                cxxy[i] = float.NaN;

            int iMoving = 0;
            int uTime = 0;
            int dTime = 0;
            // The first bar with a full long window is index longPeriods − 1. Earlier bars stay
            // NaN. Example: the (5,75,1) entry first writes at index 74.
            for (int i = longPeriods - 1; i < closePrices.Length; i++)
            {
                float sum = 0;
                for (int j = i - shortPeriods + 1; j <= i; j++)
                    sum += closePrices[j];
                float StarMA = sum / shortPeriods;

                sum = 0;
                for (int j = i - longPeriods + 1; j <= i; j++)
                    sum += closePrices[j];
                float LongMA = sum / longPeriods;

                float MARes = StarMA - LongMA;
                // In a down state only uTime counts, and in an up state only dTime counts. The
                // opposite counter restarts on any bar that breaks the run, so a flip needs
                // crossPeriods consecutive confirming bars.
                if (iMoving < 0)
                {
                    if (MARes >= 0)
                        uTime++;
                    else
                        uTime = 0;
                    if (uTime >= crossPeriods)
                    {
                        iMoving = 1;
                        uTime = 0;
                        dTime = 0;
                    }
                }
                else if (iMoving > 0)
                {
                    if (MARes <= 0)
                        dTime++;
                    else
                        dTime = 0;
                    if (dTime >= crossPeriods)
                    {
                        iMoving = -1;
                        dTime = 0;
                        uTime = 0;
                    }
                }
                else
                {
                    // From the neutral start both tests run in order. With crossPeriods 1 and a
                    // difference of exactly 0, the state is first set to 1 and then to -1 on the
                    // same bar, so it ends at -1.
                    if (MARes >= 0)
                        uTime++;
                    else
                        uTime = 0;
                    if (uTime >= crossPeriods)
                    {
                        iMoving = 1;
                        uTime = 0;
                        dTime = 0;
                    }

                    if (MARes <= 0)
                        dTime++;
                    else
                        dTime = 0;

                    if (dTime >= crossPeriods)
                    {
                        iMoving = -1;
                        dTime = 0;
                        uTime = 0;
                    }
                }

                // After warm-up the state is written on every bar and carries over unchanged while
                // no flip is confirmed.
                cxxy[i] = iMoving;
            }

            return cxxy;
        }

        private static float[] VR3Y(IList<IBar> bars, int shortPeriods, int longPeriods, int shortPeriods2, int longPeriods2, int v1, int v2, int up, int low)
        {
            if ((shortPeriods > longPeriods) || (shortPeriods2 > longPeriods) || (longPeriods2 > longPeriods))
                throw new ArgumentException("Schwager.VR3Y longPeriods");

            if (!FastMathPredictive.GetValues(bars.Count, longPeriods, out var vr3Y))
                return vr3Y;

            var iMoving = 0;
            bool UP = false;
            bool Down = false;
            var HealthyUp = up / 10f;
            var HealthyDown = low / 10f;


            for (int i = longPeriods - 1; i < bars.Count; i++)
            {
                // average true range over both periods
                float sum = 0;
                for (int j = i - v1 + 1; j <= i; j++)
                    sum += FastMathHelper.GetTrueRange(bars[j], bars[j - 1]);
                float a1 = sum / v1;

                sum = 0;
                for (int j = i - v2 + 1; j <= i; j++)
                    sum += FastMathHelper.GetTrueRange(bars[j], bars[j - 1]);
                float a2 = sum / v2;

                if (a1 == 0)
                    a1 = 0.5f;

                if (a2 == 0)
                    a2 = 1;

                float vr = a1 / a2;


                // combo trends
                // short trend minus long trend
                sum = 0;
                for (int j = i - shortPeriods + 1; j <= i; j++)
                    sum += bars[j].ClosePrice;
                float s1 = sum / shortPeriods;

                sum = 0;
                for (int j = i - longPeriods + 1; j <= i; j++)
                    sum += bars[j].ClosePrice;

                float l1 = sum / longPeriods;

                sum = 0;
                for (int j = i - shortPeriods2 + 1; j <= i; j++)
                    sum += bars[j].ClosePrice;
                float s2 = sum / shortPeriods2;

                sum = 0;
                for (int j = i - longPeriods2 + 1; j <= i; j++)
                    sum += bars[j].ClosePrice;

                float l2 = sum / longPeriods2;

                var trendStrongMASSub = s1 - l1;
                var trendWeakMASSub = s2 - l2;

                if (iMoving == 0)
                {
                    if (trendWeakMASSub >= 0)
                    {
                        if (vr > HealthyUp)
                        {
                            iMoving = 1;
                            UP = false;
                            Down = true;
                        }
                    }
                    else if (vr > HealthyUp)
                    {
                        iMoving = -1;
                        UP = false;
                        Down = true;
                    }

                }
                else if (iMoving == 1)
                {
                    if (vr < HealthyDown)
                    {
                        UP = true;
                        Down = false;
                    }
                    else if (vr > HealthyUp)
                    {
                        UP = false;
                        Down = true;
                    }

                    if (UP)
                    {
                        if (trendStrongMASSub < 0)
                        {
                            iMoving = 0;
                            UP = false;
                            Down = false;
                        }
                    }
                    else if (Down)
                    {
                        if (trendWeakMASSub < 0)
                        {
                            iMoving = -1;
                            UP = false;
                            Down = false;
                        }
                    }
                }
                else if (iMoving == -1)
                {
                    if (vr < HealthyDown)
                    {
                        UP = true;
                        Down = false;
                    }
                    else if (vr > HealthyUp)
                    {
                        UP = false;
                        Down = true;
                    }

                    if (UP)
                    {
                        if (trendStrongMASSub > 0)
                        {
                            iMoving = 0;
                            UP = false;
                            Down = false;
                        }
                    }
                    else if (Down)
                    {
                        if (trendWeakMASSub > 0)
                        {
                            iMoving = 1;
                            UP = false;
                            Down = false;
                        }
                    }
                }

                vr3Y[i] = iMoving;
            }

            return vr3Y;
        }

        /// <summary>
        /// Tracks a close-price channel breakout state. It starts at +1 or -1 from the first
        /// comparison, then flips up when a close reaches the highest of the previous nnn1 closes,
        /// and down when it reaches their lowest. Once started it is never 0. It throws when nnn1
        /// exceeds nnn2.
        /// </summary>
        private static float[] CN1Y(float[] closePrices, int nnn1, int nnn2)
        {
            if (nnn1 > nnn2)
                throw new ArgumentException("Schwager.CN1Y nnn2");

            if (!FastMathPredictive.GetValues(closePrices.Length, nnn2, out var cn1y))
                return cn1y;

            for (int i = 0; i < cn1y.Length; i++)
                cn1y[i] = float.NaN;

            int iMoving = 0;
            // Calculation starts at index nnn1, the first bar with nnn1 earlier closes. Indexes
            // below that stay NaN.
            for (int i = nnn1; i < closePrices.Length; i++)
            {
                float maxClose = float.MinValue;
                float minClose = float.MaxValue;
                // The window covers the nnn1 closes before bar i and excludes bar i itself, so the
                // current close can equal or break the extremes.
                for (int j = i - nnn1; j <= i - 1; j++)
                {
                    float close = closePrices[j];

                    if (close > maxClose)
                        maxClose = close;

                    if (close < minClose)
                        minClose = close;
                }


                {
                    float close = closePrices[i];
                    // The state needs a full opposite breakout to flip: equal to the max to go up,
                    // equal to the min to go down. From neutral, the first bar compares the close
                    // with the close nnn1 bars back, and ties go to +1.
                    if (iMoving == -1)
                    {
                        if (close >= maxClose)
                            iMoving = 1;
                    }
                    else if (iMoving == 1)
                    {
                        if (close <= minClose)
                            iMoving = -1;
                    }
                    else if (close < closePrices[i - nnn1])
                        iMoving = -1;
                    else
                        iMoving = 1;
                }

                cn1y[i] = iMoving;
            }

            return cn1y;
        }

        /// <summary>
        /// Builds a stepped oscillator in [-1, 1]. It measures where the close sits in its recent
        /// high/low range, in units of a percentage of the average bar range. It then moves a state
        /// in steps of 10 along a ladder of levels derived from t1 and i1.
        /// </summary>
        private static float[] P2AY(float[] closePrices, float[] lowPrices, float[] highPrices, int n1, int i1, int t1, int a1, int p1)
        {
            int maxPeriods = Math.Max(n1, a1);
            if (!FastMathPredictive.GetValues(closePrices.Length, maxPeriods, out var result))
                return result;

            for (int i = 0; i < result.Length; i++)
                result[i] = float.NaN;

            int sigTime = 0;
            float deviations = 0;
            float prevDeviations = 0;
            float currentState = 0;

            float constantIDivTen = i1 / 10f;
            float factorPDivHundred = p1 / 100f;
            // The ladder levels sit i1/10 apart above t1. Example: for (75,20,60,150,20) the step
            // is 2, so t90..t170 are 62, 64, …, 78.
            float t170 = t1 + 9 * constantIDivTen;
            float t160 = t1 + 8 * constantIDivTen;
            float t150 = t1 + 7 * constantIDivTen;
            float t140 = t1 + 6 * constantIDivTen;
            float t130 = t1 + 5 * constantIDivTen;
            float t120 = t1 + 4 * constantIDivTen;
            float t110 = t1 + 3 * constantIDivTen;
            float t100 = t1 + 2 * constantIDivTen;
            float t90 = t1 + 1 * constantIDivTen;

            // Calculation starts one bar after the longer of the range and averaging windows, so
            // every earlier index reached by the loops below exists. Earlier bars stay NaN.
            for (int i = maxPeriods + 1; i < closePrices.Length; i++)
            {
                float maxClose = float.MinValue;
                float minClose = float.MaxValue;
                // The range window spans n1 + 1 bars, from i − n1 through i, and so includes the
                // current close.
                for (int j = i - n1; j <= i; j++)
                {
                    if (closePrices[j] > maxClose)
                        maxClose = closePrices[j];

                    if (closePrices[j] < minClose)
                        minClose = closePrices[j];
                }

                float sum = 0;
                // Each bar's range is stretched to include the previous close, so a gap between
                // bars counts toward the range. av is the mean of the last a1 such ranges.
                for (int j = 1; j <= a1; j++)
                {
                    var low = Math.Min(closePrices[i - j], lowPrices[i - j + 1]);
                    var high = Math.Max(closePrices[i - j], highPrices[i - j + 1]);
                    sum = sum + (high - low);
                }
                float av = sum / a1;

                prevDeviations = deviations;
                // The numerator equals 2·close − max − min: positive in the upper half of the
                // range, negative in the lower. Example: close 105 in a 100..110 range with av 5
                // and p1 20 gives (5 − 5)/1 = 0, and close 108 gives 6/1 = 6.
                deviations = (closePrices[i] - minClose - (maxClose - closePrices[i])) / (av * factorPDivHundred);

                // sigTime latches at 1 on the first change of sign between consecutive deviations
                // and is never reset. Until that first crossing the state stays 0, and so does the
                // output.
                if (((prevDeviations > 0) && (deviations < 0)) || ((prevDeviations < 0) && (deviations > 0)))
                    sigTime = 1;

                // The upward checks are tried first, from the highest level down. Only if none
                // matches are the downward checks tried, and the first matching branch alone
                // changes the state. The state's sign is always opposite to the sign of the
                // deviation, and a deviation of exactly 0 leaves the state unchanged.
                if (sigTime == 1)
                {
                    float currentAbs = Math.Abs(deviations);
                    float currentStateAbs = Math.Abs(currentState);
                    // Example with levels 60..78: a deviation of +70 from state 0 fails 78, 76,
                    // 74, 72 and 70 (70 is not above 70), then matches 68. The state becomes -50
                    // and the output is -0.5.
                    if ((currentAbs > t170) && (currentStateAbs < 100))
                    {
                        if (deviations > 0)
                            currentState = -100;
                        else if (deviations < 0)
                            currentState = 100;
                    }
                    else if ((currentAbs > t160) && (currentStateAbs < 90))
                    {
                        if (deviations > 0)
                            currentState = -90;
                        else if (deviations < 0)
                            currentState = 90;
                    }
                    else if ((currentAbs > t150) && (currentStateAbs < 80))
                    {
                        if (deviations > 0)
                            currentState = -80;
                        else if (deviations < 0)
                            currentState = 80;
                    }
                    else if ((currentAbs > t140) && (currentStateAbs < 70))
                    {
                        if (deviations > 0)
                            currentState = -70;
                        else if (deviations < 0)
                            currentState = 70;
                    }
                    else if ((currentAbs > t130) && (currentStateAbs < 60))
                    {
                        if (deviations > 0)
                            currentState = -60;
                        else if (deviations < 0)
                            currentState = 60;
                    }
                    else if ((currentAbs > t120) && (currentStateAbs < 50))
                    {
                        if (deviations > 0)
                            currentState = -50;
                        else if (deviations < 0)
                            currentState = 50;
                    }
                    else if ((currentAbs > t110) && (currentStateAbs < 40))
                    {
                        if (deviations > 0)
                            currentState = -40;
                        else if (deviations < 0)
                            currentState = 40;
                    }
                    else if ((currentAbs > t100) && (currentStateAbs < 30))
                    {
                        if (deviations > 0)
                            currentState = -30;
                        else if (deviations < 0)
                            currentState = 30;
                    }
                    else if ((currentAbs > t90) && (currentStateAbs < 20))
                    {
                        if (deviations > 0)
                            currentState = -20;
                        else if (deviations < 0)
                            currentState = 20;
                    }
                    else if ((currentAbs > t1) && (currentState == 0))
                    {
                        if (deviations > 0)
                            currentState = -10;
                        else if (deviations < 0)
                            currentState = 10;
                    }

                    else if ((currentAbs < t1 - 50) && (currentStateAbs >= 10))
                    {
                        // A deviation below t1 − 50 sends any non-zero state straight to 0,
                        // whatever its level. The later branches each step the state down by 10
                        // when the deviation falls 50 below the level it reached.
                        if (deviations > 0)
                            currentState = 0;
                        else if (deviations < 0)
                            currentState = 0;
                    }
                    else if ((currentAbs < t90 - 50) && (currentStateAbs >= 20))
                    {
                        if (deviations > 0)
                            currentState = -10;
                        else if (deviations < 0)
                            currentState = 10;
                    }
                    else if ((currentAbs < t100 - 50) && (currentStateAbs >= 30))
                    {
                        if (deviations > 0)
                            currentState = -20;
                        else if (deviations < 0)
                            currentState = 20;
                    }
                    else if ((currentAbs < t110 - 50) && (currentStateAbs >= 40))
                    {
                        if (deviations > 0)
                            currentState = -30;
                        else if (deviations < 0)
                            currentState = 30;
                    }
                    else if ((currentAbs < t120 - 50) && (currentStateAbs >= 50))
                    {
                        if (deviations > 0)
                            currentState = -40;
                        else if (deviations < 0)
                            currentState = 40;
                    }
                    else if ((currentAbs < t130 - 50) && (currentStateAbs >= 60))
                    {
                        if (deviations > 0)
                            currentState = -50;
                        else if (deviations < 0)
                            currentState = 50;
                    }
                    else if ((currentAbs < t140 - 50) && (currentStateAbs >= 70))
                    {
                        if (deviations > 0)
                            currentState = -60;
                        else if (deviations < 0)
                            currentState = 60;
                    }
                    else if ((currentAbs < t150 - 50) && (currentStateAbs >= 80))
                    {
                        if (deviations > 0)
                            currentState = -70;
                        else if (deviations < 0)
                            currentState = 70;
                    }
                    else if ((currentAbs < t160 - 50) && (currentStateAbs >= 90))
                    {
                        if (deviations > 0)
                            currentState = -80;
                        else if (deviations < 0)
                            currentState = 80;
                    }
                    else if ((currentAbs < t170 - 50) && (currentStateAbs >= 100))
                    {
                        if (deviations > 0)
                            currentState = -90;
                        else if (deviations < 0)
                            currentState = 90;
                    }
                }

                if (currentState < -100)
                    currentState = -100;

                if (currentState > 100)
                    currentState = 100;

                // The state is a multiple of 10 between -100 and 100, so the output is in tenths
                // from -1 to 1.
                result[i] = currentState / 100;
            }

            return result;
        }

        /// <summary>
        /// Builds a channel-breakout score kept between -100 and 100. A new high below the
        /// channel's top pushes it down by nnn2, a new low pushes it up by nnn2, and the opposite
        /// breakout resets it to 0. Each bar's step is limited against the score four bars earlier.
        /// The output is the score divided by 100.
        /// </summary>
        private static float[] BC4Y(float[] lowPrices, float[] highPrices, int nnn1, int nnn2, int nnn3)
        {
            if (!FastMathPredictive.GetValues(lowPrices.Length, nnn1, out var result))
                return result;

            for (int i = 0; i < result.Length; i++)
                result[i] = float.NaN;

            // prices keeps the unscaled score of every bar, so the four-bar look-back can read
            // earlier scores.
            var prices = new float[lowPrices.Length];

            float price = 0;
            float sum = 0;
            float diff = 0;
            for (int i = nnn1; i < lowPrices.Length; i++)
            {
                float maxHigh = float.MinValue;
                float minLow = float.MaxValue;

                // The channel is the highest high and lowest low of the nnn1 bars before bar i,
                // not including bar i.
                for (int j = i - nnn1; j <= i - 1; j++)
                {
                    if (highPrices[j] > maxHigh)
                        maxHigh = highPrices[j];
                    if (lowPrices[j] < minLow)
                        minLow = lowPrices[j];
                }

                float upperBand = maxHigh;
                float lowerBand = minLow;

                // Negative score: it moves further down by nnn2 when only the high breaks the
                // channel, and resets to 0 when only the low breaks. If both break on the same bar
                // neither rule applies.
                if (price < 0)
                {
                    if (highPrices[i] <= upperBand || lowPrices[i] >= lowerBand)
                    {
                        if (highPrices[i] > upperBand)
                        {
                            price -= nnn2;
                        }
                        else if (lowPrices[i] < lowerBand)
                        {
                            price = 0;
                        }
                    }

                    // sum becomes the score from four bars back only when all four previous scores
                    // are negative. Otherwise it is 0, and the first check always assigns it.
                    for (int j = 1; j <= 4; j++)
                    {
                        if (prices[i - j] >= 0)
                        {
                            sum = 0;
                            break;
                        }

                        sum = prices[i - 4];
                    }

                    // Example with nnn3 10: a score of -40 against a sum of -20 gives a diff of
                    // 20, so the score is moved to -40 + 10 = -30, within 10 of the earlier score.
                    diff = Math.Abs(price - sum);
                    if (diff > nnn3 && price != 0)
                    {
                        price = price + diff - nnn3;
                    }
                }
                else if (price > 0)
                {
                    // Positive score: the mirror case. It moves further up by nnn2 when only the
                    // low breaks the channel, and resets to 0 when only the high breaks.
                    if (highPrices[i] <= upperBand || lowPrices[i] >= lowerBand)
                    {
                        if (lowPrices[i] < lowerBand)
                        {
                            price = price + nnn2;
                        }
                        else if (highPrices[i] > upperBand)
                        {
                            price = 0;
                        }
                    }

                    for (int j = 1; j <= 4; j++)
                    {
                        if (prices[i - j] <= 0)
                        {
                            sum = 0;
                            break;
                        }

                        sum = prices[i - 4];
                    }

                    // The signed diff caps the score at sum + nnn3. Example: a sum of 20 and a
                    // score of 35 with nnn3 10 gives a diff of 15, so the score becomes 30.
                    diff = price - sum;
                    if (diff > nnn3 && price != 0)
                    {
                        price = price - (diff - nnn3);
                    }
                }
                else if (highPrices[i] <= upperBand || lowPrices[i] >= lowerBand)
                {
                    // Zero score: a low-only breakout starts it at +nnn2 and a high-only breakout
                    // at -nnn2, each limited the same way. Example: nnn2 5 gives 5, which is an
                    // output of 0.05.
                    if (lowPrices[i] < lowerBand)
                    {
                        price = price + nnn2;
                        for (int j = 1; j <= 4; j++)
                        {
                            if (prices[i - j] <= 0)
                            {
                                sum = 0;
                                break;
                            }

                            sum = prices[i - 4];
                        }

                        diff = price - sum;
                        if (diff > nnn3)
                        {
                            price = price - (diff - nnn3);
                        }
                    }
                    else if (highPrices[i] > upperBand)
                    {
                        price = price - nnn2;
                        for (int j = 1; j <= 4; j++)
                        {
                            if (prices[i - j] >= 0)
                            {
                                sum = 0;
                                break;
                            }

                            sum = prices[i - 4];
                        }

                        diff = Math.Abs(price - sum);
                        if (diff > nnn3)
                        {
                            price = price + (diff - nnn3);
                        }
                    }
                }

                if (price < -100)
                    price = -100;

                if (price > 100)
                    price = 100;

                // The first computed bar (i equal to nnn1) is forced to 0, so every series starts
                // from a zero score. Bars before it stay NaN.
                if (i <= nnn1)
                    price = 0;

                prices[i] = price;

                result[i] = price / 100;
            }

            return result;
        }

        /// <summary>
        /// Chooses the signal mode. Both early flags together give an all-NaN array, early reversal
        /// and early exit each have their own routine, and otherwise plain threshold mapping is
        /// used.
        /// </summary>
        private static float[] GetIndicatorIndexes(float[] vals, int threshold, bool longOnly, bool earlyReversal, bool earlyExit)
        {
            if (earlyReversal & earlyExit)
            {
                var warmup = new float[vals.Length];

                for (int i = 0; i < warmup.Length; i++)
                    warmup[i] = float.NaN;

                return warmup;
            }
            else if (earlyReversal)
            {
                return GetIndicatorIndexes_EarlyReversal(vals, threshold, longOnly);
            }
            else if (earlyExit)
            {
                return GetIndicatorIndexes_EarlyExit(vals, threshold, longOnly);
            }
            else
            {
                return GetIndicatorIndexes_Standard(vals, threshold, longOnly);
            }
        }

        /// <summary>
        /// Maps each value on its own through the threshold. Long-only turns -1 into 0, while NaN
        /// fails the &lt; 0 test and stays NaN.
        /// </summary>
        private static float[] GetIndicatorIndexes_Standard(float[] vals, int threshold, bool longOnly)
        {
            var result = new float[vals.Length];

            for (int i = 0; i < vals.Length; i++)
            {
                result[i] = GetIndicatorIndex_Standard(vals[i], threshold);
                if ((longOnly) && (result[i] < 0))
                    result[i] = 0;
            }

            return result;
        }

        /// <summary>
        /// Like the standard mapping, but a neutral bar takes the opposite of the last non-zero
        /// signal. Leaving a band above the threshold therefore signals -1 instead of 0.
        /// </summary>
        private static float[] GetIndicatorIndexes_EarlyReversal(float[] vals, int threshold, bool longOnly)
        {
            var result = new float[vals.Length];

            float lastNonZeroValue = 0;
            for (int i = 0; i < vals.Length; i++)
            {
                float val = vals[i];
                float index = GetIndicatorIndex_Standard(val, threshold);
                if (index == 0)
                {
                    // lastNonZeroValue starts at 0, so early neutral bars give 0. A NaN index also
                    // counts as non-zero, so neutral bars right after warm-up give NaN until a ±1
                    // appears.
                    result[i] = lastNonZeroValue * -1;
                }
                else
                {
                    lastNonZeroValue = index;
                    result[i] = index;
                }

                if ((longOnly) && (result[i] < 0))
                    result[i] = 0;
            }

            return result;
        }

        /// <summary>
        /// Derives each signal from the crossing between the previous and the current value,
        /// holding the last signal when nothing is crossed.
        /// </summary>
        private static float[] GetIndicatorIndexes_EarlyExit(float[] vals, int threshold, bool longOnly)
        {
            // due to the nature of the early exit calc : we cannot evaluate/return zero at the start
            var result = new float[vals.Length];

            // result[0] keeps the default 0 because it has no prior value. NaN values match no
            // crossing, so 0 is carried through warm-up.
            for (int i = 1; i < vals.Length; i++)
            {
                var priorVal = vals[i - 1];
                var currentVal = vals[i];

                // The previous result, after any long-only clipping, is what a bar with no
                // crossing inherits.
                var val = GetIndicatorIndex_EarlyExit(priorVal, currentVal, threshold, result[i - 1]);
                result[i] = val;

                if ((longOnly) && (result[i] < 0))
                    result[i] = 0;
            }

            return result;
        }

        /// <summary>
        /// Example with threshold 20: 25 gives 1, -25 gives -1 and 10 gives 0. A negative threshold
        /// leaves no neutral band, because every value not above it gives -1.
        /// </summary>
        private static float GetIndicatorIndex_Standard(float value, int threshold)
        {
            if (float.IsNaN(value))
                return float.NaN;

            if (value > threshold)
                return 1;
            else if (threshold < 0)
                return -1;
            else if (value < -threshold)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Turns a crossing label into a signal: an up cross of zero or the threshold gives 1, a
        /// down cross of zero or of -T gives -1, a pull back inside the band gives 0, and None
        /// repeats lastValue.
        /// </summary>
        private static float GetIndicatorIndex_EarlyExit(float prior, float current, float threshold, float lastValue)
        {
            var di = GetMRCE(prior, current, threshold);
            if (di == CrossOver.None)
                return lastValue;
            else if ((di == CrossOver.UZ) || (di == CrossOver.UT))
                return 1;
            else if ((di == CrossOver.DZ) || (di == CrossOver.DMT))
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Classifies the move from prior to current against the levels T, 0 and -T, and the first
        /// matching test wins. With T 20: 10→25 is UT, 25→15 is DT, -5→5 is UZ, 5→-5 is DZ, -25→-15
        /// is UMT, -5→-25 is DMT, and -25→0 is UT.
        /// </summary>
        private static CrossOver GetMRCE(float prior, float current, float T)
        {
            if (current > T && prior <= T)
                return CrossOver.UT;

            if (current == T && prior <= 0)
                return CrossOver.UZ;

            if (current < T && current > 0)
            {
                if (prior >= T)
                    return CrossOver.DT;
                if (prior <= 0)
                    return CrossOver.UZ;
            }

            if (current == 0)
            {
                if (prior >= T)
                    return CrossOver.DT;
                if (prior <= -T)
                    return CrossOver.UT;
            }

            if (current < 0 && current > -T)
            {
                if (prior >= 0)
                    return CrossOver.DZ;
                if (prior <= -T)
                    return CrossOver.UMT;
            }

            if (current == -T && prior >= 0)
                return CrossOver.DZ;

            if (current < -T && prior >= -T)
                return CrossOver.DMT;

            return CrossOver.None;
        }

        /// <summary>
        /// Builds two constant lines of the given length: the upper at the threshold and the lower
        /// at its negative. The lower line is NaN when the threshold is negative or long-only is
        /// set.
        /// </summary>
        private static (float[] upper, float[] lower) SetThresholdLines(int threshold, int size, bool longOnly)
        {
            var upper = new float[size];
            var lower = new float[size];

            float lowerLevel = (threshold < 0 || longOnly) ? float.NaN : -threshold;
            for (int i = 0; i < size; i++)
            {
                upper[i] = threshold;
                lower[i] = lowerLevel;
            }

            return (upper, lower);
        }
    }
}
