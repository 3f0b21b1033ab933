using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    public static class Booker
    {
        /// <summary>
        /// Produces six output lines: buy lines 0 to 2 in values[0..2] and sell lines 0 to 2 in
        /// values[3..5]. Points with no line are NaN.
        /// </summary>
        internal static void Knoxville(IList<IBar> bars, out float[][] values)
        {
            float[][] buyLines = new float[3][];
            float[][] sellLines = new float[3][];

            for (int j = 0; j < 3; j++)
            {
                buyLines[j] = new float[bars.Count];
                sellLines[j] = new float[bars.Count];
                for (int i = 0; i < bars.Count; i++)
                {
                    buyLines[j][i] = float.NaN;
                    sellLines[j][i] = float.NaN;
                }
            }

            // candlesBack is how far back a line's anchor may be searched. The first bar checked is
            // candlesBack + 2 so the i - 2 lookups stay in range.
            var candlesBack = 50;
            var rsiPeriod = 21;
            var rsiMomDiff = 20;
            var rsi = Industry.RelativeStrengthIndexNonP(bars, BarField.Close, rsiPeriod);
            var momentum = FastMathHelper.Momentum(bars, BarField.Close, rsiMomDiff);

            // The end bars of the last lines drawn, kept from bar to bar for sell and buy lines.
            int sellLast1 = 0, sellLast2 = 0, sellLast3 = 0, buyLast1 = 0, buyLast2 = 0, buyLast3 = 0;

            // The loop stops two bars before the end because each check reads bars[index + 1].
            for (int i = candlesBack + 2; i < bars.Count - 2; i++)
            {
                RSISellCheck(bars, rsi, i, sellLines, candlesBack, momentum, ref sellLast1, ref sellLast2, ref sellLast3);
                RSIBuyCheck(bars, rsi, i, buyLines, candlesBack, momentum, ref buyLast1, ref buyLast2, ref buyLast3);
            }

            values = new float[6][];
            values[0] = buyLines[0];
            values[1] = buyLines[1];
            values[2] = buyLines[2];
            values[3] = sellLines[0];
            values[4] = sellLines[1];
            values[5] = sellLines[2];
        }

        private static void RSISellCheck(IList<IBar> bars, float[] rsi, int index, float[][] sellLines, int candlesBack, float[] momentum,
            ref int last1, ref int last2, ref int last3)
        {
            // last1 to last3 are the end bars of the last lines drawn. An anchor before last1 goes
            // to line 1 (useAlt) and one before last2 to line 2 (useAlt2), so a new line does not
            // overwrite the one it overlaps; one before last3 goes back to line 0.
            bool useAlt = false;
            bool useAlt2 = false;

            // A peak is considered only when RSI is at least 50.
            if (rsi[index] < 50)
            {
                sellLines[0][index] = float.NaN;
                return;
            }

            // The candidate must be the highest high from index - 2 through index + 1.
            for (int i = index + 1; i >= index - 2; i--)
            {
                if (bars[i].HighPrice > bars[index].HighPrice)
                {
                    sellLines[0][index] = float.NaN;
                    return; //See if this is the highest high of the bars around it, if not return
                }
            }
            // Anchors are searched from 4 bars back to candlesBack bars back. Any higher high in
            // between cancels the search.
            for (int i = index - 4; i >= index - candlesBack; i--)
            {
                if (i < last1) useAlt = true; //This is for line 2, only check this if this candle hasn't been used for another line
                if (i < last2)
                {
                    useAlt = false;
                    useAlt2 = true; //This is for line 3, only check this if this candle hasn't been used for another line
                }
                if (i < last3) useAlt2 = false;

                if (i == index - candlesBack) //Reached the last possible candle to use for this line and no line has been drawn, return
                {
                    sellLines[0][index] = float.NaN;
                    return;
                }
                if (bars[i].HighPrice > bars[index].HighPrice)
                {
                    sellLines[0][index] = float.NaN;
                    return;
                }
                bool isLocalHigh = true;
                // The anchor must be the highest high within two bars on each side.
                for (int j = i + 2; j >= i - 2; j--)
                {
                    if (bars[j].HighPrice > bars[i].HighPrice)
                    {
                        isLocalHigh = false;
                        break;
                    }
                }
                if (isLocalHigh) //If this is a high of a candle
                {
                    bool rsiCheck = false;
                    for (int k = index + 1; k >= i; k--)
                    {
                        if (rsi[k] > 70) //Make sure the RSI is above 70 between the end of our line and the current candle
                        {
                            rsiCheck = true;
                            break;
                        }
                    }
                    // A sell line needs RSI above 70 somewhere in the span and momentum not higher
                    // than at the anchor, which is bearish divergence.
                    if (rsiCheck && !(momentum[index] > momentum[i]))
                    {
                        last1 = index;
                        if (useAlt) last2 = index;
                        if (useAlt2) last3 = index;
                        //Draw a line from i to the last line, expand until index
                        LineDraw(bars, index, i, false, useAlt, useAlt2, sellLines, candlesBack);
                        return;
                    }
                }
            }
        }

        private static void RSIBuyCheck(IList<IBar> bars, float[] rsi, int index, float[][] buyLines, int candlesBack, float[] momentum,
            ref int last1, ref int last2, ref int last3)
        {
            bool useAlt = false;
            bool useAlt2 = false;

            // A trough is considered only when RSI is at most 50.
            if (rsi[index] > 50)
            {
                buyLines[0][index] = float.NaN;
                return;
            }

            // The candidate must be the lowest low from index - 2 through index + 1.
            for (int i = index + 1; i >= index - 2; i--)
            {
                if (bars[i].LowPrice < bars[index].LowPrice)
                {
                    buyLines[0][index] = float.NaN;
                    return; //See if this is the lowest low of the bars around it, if not return
                }
            }
            for (int i = index - 4; i >= index - candlesBack; i--)
            {
                if (i < last1) useAlt = true; //This is for line 2, only check this if this candle hasn't been used for another line
                if (i < last2)
                {
                    useAlt = false;
                    useAlt2 = true; //This is for line 3, only check this if this candle hasn't been used for another line
                }
                if (i < last3) useAlt2 = false;

                if (i == index - candlesBack) //Reached the last possible candle to use for this line and no line has been drawn, return
                {
                    buyLines[0][index] = float.NaN;
                    return;
                }
                if (bars[i].LowPrice < bars[index].LowPrice)
                {
                    buyLines[0][index] = float.NaN;
                    return;
                }
                bool isLocalLow = true;
                for (int j = i + 2; j >= i - 2; j--)
                {
                    if (bars[j].LowPrice < bars[i].LowPrice)
                    {
                        isLocalLow = false;
                        break;
                    }
                }
                if (isLocalLow) //If this is a low of a candle
                {
                    bool rsiCheck = false;
                    for (int k = index + 1; k >= i; k--)
                    {
                        // RSI must have been oversold somewhere between the anchor and index + 1.
                        if (rsi[k] < 30) //Make sure the RSI is below 30 between the end of our line and the current candle
                        {
                            rsiCheck = true;
                            break;
                        }
                    }
                    // A buy line needs momentum not lower than at the anchor, which is bullish
                    // divergence.
                    if (rsiCheck && !(momentum[index] < momentum[i]))
                    {
                        last1 = index;
                        if (useAlt) last2 = index;
                        if (useAlt2) last3 = index;
                        //Draw a line from i to the last line, expand until index
                        LineDraw(bars, index, i, true, useAlt, useAlt2, buyLines, candlesBack);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// start is the newer bar and finish the older one. The line is written backwards from
        /// start to finish into the line chosen by the flags.
        /// </summary>
        private static void LineDraw(IList<IBar> bars, int start, int finish, bool isBuy, bool useAlt,
            bool useAlt2, float[][] lines, int candlesBack)
        {
            if ((start - finish) == 0) return;

            if (isBuy)
            {
                // The step is negative per bar walked backwards. val is incremented before the
                // first write, so the line is offset by one step from the exact prices at both
                // ends.
                float jump = ((float)(bars[start].LowPrice - bars[finish].LowPrice)) / (finish - start);
                float val = bars[start].LowPrice;
                for (int i = 0; i <= (start - finish); i++)
                {
                    val += jump;
                    if (!useAlt && !useAlt2) lines[0][start - i] = val;
                    if (useAlt) lines[1][start - i] = val;
                    if (useAlt2) lines[2][start - i] = val;
                }
            }
            else
            {
                float jump = ((float)(bars[start].HighPrice - bars[finish].HighPrice)) / (finish - start);
                float val = bars[start].HighPrice;
                for (int i = 0; i <= (start - finish); i++)
                {
                    val += jump;
                    if (!useAlt && !useAlt2) lines[0][start - i] = val;
                    if (useAlt) lines[1][start - i] = val;
                    if (useAlt2) lines[2][start - i] = val;
                }
            }
            //Null everything else
            for (int i = finish - 1; i >= candlesBack; i--)
            {
                if ((!useAlt && !useAlt2 && float.IsNaN(lines[0][i])) || (useAlt && float.IsNaN(lines[1][i])) || (useAlt2 && float.IsNaN(lines[2][i]))) break;
                if (!useAlt && !useAlt2) lines[0][i] = float.NaN;
                if (useAlt) lines[1][i] = float.NaN;
                if (useAlt2) lines[2][i] = float.NaN;
            }
        }

        /**********************************************************/
        /**********************Red Hopper**************************/
        /**********************************************************/

        internal static float[] RedHopper(IList<IBar> bars)
        {
            int oBand = 30;
            int obBand = 70;

            // the longest period the indicators need data for
            int numData = 26;
            int fastPeriods = 12;
            int signalPeriods = 9;

            float[] paddedVals;
            // GetValues decides whether enough bars exist. If it returns false, its padded array
            // is returned as is.
            if (!FastMathPredictive.GetValues(bars.Count, numData, out paddedVals))
            {
                return paddedVals;
            }

            Industry.MACDNonP(bars, BarField.Close, fastPeriods, numData, signalPeriods, out float[] macdLine, out float[] signalLine, out float[] histogram);
            Industry.StochasticNonP(bars, BarField.Close, 70, 10, 10, MovingAverageType.Simple, out float[] fastK, out float[] slowK, out float[] slowD);

            var longDone = false;
            var shortDone = false;

            // The loop starts at bar 70 to match the stochastic's 70-period lookback, so earlier
            // bars keep their initial values.
            for (int i = 70; i < bars.Count; i++)
            {
                // Long when both stochastic lines are below 30 with a positive MACD histogram.
                // Short is the mirror case: above 70 with a negative histogram.
                if (slowK[i] < oBand && slowD[i] < oBand && histogram[i] > 0)
                {
                    // Only the first bar of each qualifying run is marked. The flag resets once
                    // conditions lapse or the opposite signal fires.
                    if (!longDone)
                    {
                        paddedVals[i] = 1;
                    }
                    longDone = true;
                    shortDone = false;
                }
                else if (slowK[i] > obBand && slowD[i] > obBand && histogram[i] < 0)
                {
                    if (!shortDone)
                    {
                        paddedVals[i] = -1;
                    }
                    shortDone = true;
                    longDone = false;
                }
                else
                {
                    shortDone = false;
                    longDone = false;
                }
            }
            return paddedVals;
        }
    }
}
