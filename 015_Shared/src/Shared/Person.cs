/*
 * Derives indicator series from a list of bars, each output array lined up index for index with
 * the input bars. OBVCrossover builds on-balance volume, smooths it with a short and a long simple
 * moving average, and tracks how many bars their difference has held its sign since the last
 * crossover. LastConditionalChange marks bars whose close breaks outside the prior bar's range.
 * The two methods share no state.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    public static class Person
    {
        /// <summary>
        /// Returns OBV's short and long averages, their difference, the run counter since the
        /// averages last crossed, and the rate of change of the difference.
        /// </summary>
        public static ( float[] ShortAverage, float[] LongAverage, float[] Difference, float[] counter, float[] ROC) OBVCrossover(IList<IBar> bars,
            int periodsShort, int periodsLong)
        {
            var obv = Industry.OnBalanceVolume(bars);
            var obvSMA12 = FastMathHelper.SimpleMovingAverage(obv, periodsShort);
            var obvSMA26 = FastMathHelper.SimpleMovingAverage(obv, periodsLong);
            var result = new float[bars.Count];
            var counter = new float[bars.Count];
            // previousSign stays NaN until the first nonzero difference, and no integer sign
            // equals NaN, so no crossover can be detected before then.
            var previousSign = float.NaN;
            // Stays NaN until the first crossover, and incrementing NaN keeps it NaN, so counter
            // entries before that crossover are NaN.
            var previousDiffResult = float.NaN;
            var roc = new float[bars.Count];
            var previousValue = float.NaN;
            for (var i = 0; i < bars.Count; i++)
            {
                var diffResult = obvSMA12[i] - obvSMA26[i];
                // A crossover is a sign opposite to the last nonzero one. Example: differences -2,
                // -1, 3, 4 give counter NaN, NaN, 1, 2.
                if (Math.Sign(diffResult) == -previousSign)
                {
                    previousDiffResult = 1;
                }

                // A zero difference keeps the remembered sign, so -1, 0, -1 is not a crossover,
                // while -1, 0, 1 resets the counter at the 1.
                if (diffResult != 0) previousSign = Math.Sign(diffResult);
                counter[i] = previousDiffResult;
                previousDiffResult++;
                result[i] = diffResult;


                // Each rate compares this bar's difference with the previous bar's; the first bar
                // passes NaN as the previous value.
                roc[i] = 100*FastMathHelper.CalculateRateOfChange(previousValue, diffResult);
                previousValue = diffResult;
            }

            return (obvSMA12, obvSMA26, result, counter, roc);
        }

        /// <summary>
        /// Expects at least one bar, because index 0 is written before the loop; the first bar has
        /// no prior bar, so it is NaN in both outputs.
        /// </summary>
        internal static void LastConditionalChange(IList<IBar> bars, out float[] highs, out float[] lows)
        {
            highs = new float[bars.Count];
            lows = new float[bars.Count];
            highs[0] = float.NaN;
            lows[0] = float.NaN;
            for (var i = 1; i < bars.Count; i++)
            {
                var bar = bars[i];
                var priorBar = bars[i-1];
                
                // A close above the prior high stores this bar's low in lows, and a close below
                // the prior low stores its high in highs; every other bar is NaN in that array.
                if (bar.ClosePrice > priorBar.HighPrice)
                {
                    lows[i] = bar.LowPrice;
                }
                else
                {
                    lows[i] = float.NaN;
                }
                if (bar.ClosePrice < priorBar.LowPrice)
                {
                    highs[i] = bar.HighPrice;
                }
                else
                {
                    highs[i] = float.NaN;
                }
            }
        }
        
        
    }
}
