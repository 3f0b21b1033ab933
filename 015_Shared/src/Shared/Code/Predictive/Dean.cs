/*
 * Computes Ichimoku cloud lines from bar highs and lows, then walks back from the newest bar to
 * measure how long the current cloud state has lasted. Each line is the midpoint of the highest
 * high and lowest low over its period, and span A averages tenkan and kijun. The backward walk
 * counts trailing bars sharing the same span A versus span B ordering, and trailing bars trading
 * wholly above or below the cloud. The lines are then padded with NaN for future bars, and the
 * last real tenkan and kijun values give rates of change and a direction sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using TaldaDex.Code;

namespace Shared.Code.Predictive
{
    public static class Dean
    {
        public static void CalculateIchimokuAICloud(IList<IBar> bars, IList<IBar> futureBars, int tenkanPeriod, int kijunPeriod, int senkouPeriod, bool addLookForward, out float[] senkouSpanA, out float[] senkouSpanB, out float[] dir, out float[] days, out float[] daysAbove, out float[] daysBelow, out float[] tenkan, out float[] kijun, out float[] baseConversionDirection, out float[] tenkanROC, out float[] kijunROC)
        {
            // Scalar results are one-element arrays, so an empty bar list returns zeros for them
            // and null for the lines.
            senkouSpanA = senkouSpanB = tenkan = kijun = null;
            dir = new[] { 0.0f };
            days = new[] { 0.0f };
            daysAbove = new[] { 0.0f };
            daysBelow = new[] { 0.0f };

            baseConversionDirection = new[] { 0.0f };
            tenkanROC = new[] { 0.0f };
            kijunROC = new[] { 0.0f };

            if (bars.IsNone())
            {
                return;
            }

            tenkan = CalculateIchimokuLine(bars, tenkanPeriod);

            kijun = CalculateIchimokuLine(bars, kijunPeriod);

            senkouSpanB = CalculateIchimokuLine(bars, senkouPeriod);

            senkouSpanA = ValueHelper.AsArray(float.NaN, tenkan.Length);
            for (int i = 0; i < senkouSpanB.Length; i++)
            {
                senkouSpanA[i] = (tenkan[i] + kijun[i]) / 2;
            }

            var directionFlag = true;
            int? previousDiff = null;
            var currDays = 0;

            var aboveFlag = true;
            var aboveCount = 0;

            var belowFlag = true;
            var belowCount = 0;

            var length = senkouSpanB.Length;

            // Walks from the newest bar backwards and stops once all three runs have ended.
            while (length-- > 0 && (directionFlag || aboveFlag || belowFlag))
            {
                var sa = senkouSpanA[length];
                var sb = senkouSpanB[length];

                // -2 marks a bar where either span is NaN, so such bars form their own run.
                var diff = ValueHelper.IsNumber(sa) && ValueHelper.IsNumber(sb) ? sa.CompareTo(sb) : -2;

                if (directionFlag)
                {
                    // Recorded before the check, so three matching trailing bars then a different
                    // one leaves days at 3.
                    days[0] = currDays;
                    currDays += 1;

                    directionFlag = previousDiff == null || previousDiff == diff;
                    if (directionFlag)
                    {
                        dir[0] = diff;
                    }

                    previousDiff = diff;
                }

                if (aboveFlag)
                {
                    // A NaN span makes this comparison false, which ends the run.
                    aboveFlag = bars[length].HighPrice > Math.Max(senkouSpanA[length], senkouSpanB[length]);
                    if (aboveFlag)
                    {
                        aboveCount = aboveCount + 1;
                    }
                }

                if (belowFlag)
                {
                    belowFlag = bars[length].LowPrice < Math.Min(senkouSpanA[length], senkouSpanB[length]);
                    if (belowFlag)
                    {
                        belowCount = belowCount + 1;
                    }
                }
            }

            daysAbove[0] = aboveCount;
            daysBelow[0] = belowCount;

            // add back the bars we lose for the calculations
            var futureBarCount = futureBars?.Count() ?? 0;
            if (futureBarCount > 0)
            {
                tenkan = tenkan.AppendConstant(float.NaN, futureBarCount)?.ToArray();
                kijun = kijun.AppendConstant(float.NaN, futureBarCount)?.ToArray();

                if (addLookForward)
                {
                    // Both spans shift right by the smaller of the kijun period and the future
                    // count.
                    var additionalKijun = Math.Min(kijunPeriod, futureBarCount);
                    senkouSpanA = senkouSpanA.PrependConstant(float.NaN, additionalKijun)?.ToArray();
                    // With the look forward on, both spans are shifted by the same amount, at most
                    // the future count, so the two keep the same length.
                    senkouSpanB = senkouSpanB.PrependConstant(float.NaN, additionalKijun)?.ToArray();

                    // The shortfall is padded at the end so the spans grow by exactly the future
                    // count, e.g. 30 future bars with kijun 26 prepend 26 and append 4.
                    var missing = futureBarCount - kijunPeriod;
                    if (missing > 0)
                    {
                        senkouSpanA = senkouSpanA.AppendConstant(float.NaN, missing)?.ToArray();
                        senkouSpanB = senkouSpanB.AppendConstant(float.NaN, missing)?.ToArray();
                    }
                }
                else
                {
                    senkouSpanA = senkouSpanA.AppendConstant(float.NaN, futureBarCount)?.ToArray();
                    senkouSpanB = senkouSpanB.AppendConstant(float.NaN, futureBarCount)?.ToArray();
                }
            }

            if (tenkan.Length - futureBarCount >= 2)
            {
                // ROC is measured on the last two entries before the padding appended for future
                // bars.
                tenkanROC[0] = 100.0f * FastMathHelper.CalculateRateOfChange(tenkan[tenkan.Length - futureBarCount - 2], tenkan[tenkan.Length - futureBarCount - 1]);
            }

            if (kijun.Length - futureBarCount >= 2)
            {
                kijunROC[0] = 100.0f * FastMathHelper.CalculateRateOfChange(kijun[kijun.Length - futureBarCount - 2], kijun[kijun.Length - futureBarCount - 1]);
            }

            // Only the last real entries are compared; 1 means kijun is above tenkan, -1 below, 0
            // equal.
            if (kijun.Length > futureBarCount && tenkan.Length > futureBarCount)
            {
                var bc = kijun[kijun.Length - futureBarCount - 1] - tenkan[tenkan.Length - futureBarCount - 1];
                baseConversionDirection[0] = bc > 0 ? 1 : (bc < 0 ? -1 : 0);
            }
        }

        private static float[] CalculateIchimokuLine(IList<IBar> bars, int period)
        {
            // Uses PHigh and PLow when set, otherwise the bar's high and low prices.
            var (highest, lowest) = Vector.HighestLowest(period, new Vector(bars.Select(b => b.PHigh ?? b.HighPrice)), new Vector(bars.Select(b => b.PLow ?? b.LowPrice)));

            return highest.Zip(lowest, (h, l) => (h + l) / 2).ToArray();
        }
    }
}
