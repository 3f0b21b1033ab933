/*
 * Computes composite trading-indicator outputs from price bars and the float series of child
 * indicators. Evaluate is the entry point: it maps a formula name to one calculator, which fills
 * some of 12 output slots and leaves the rest null. The single-value formulas (Trend, Cross,
 * TripleCrossover and their kin) walk back from the last bar and return one-element arrays. The
 * scoring formulas (AICoreStrength, AIMomentum, CoveredCall, SNRBounce) build per-bar component
 * series of small integer scores. CalculateSum merges those components into a per-bar total, and
 * CalculateCombinedResult or its neutral-value variant packs them into an up/down bit mask.
 * Nothing is kept between calls; all working state lives in locals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Utility.Helpers;


namespace Shared
{
    public static class FastMathCompound
    {
        /// <summary>
        /// Names of child indicators that AICoreStrength looks up in the children array by their
        /// ToString text, so each member name must match a child's name exactly.
        /// </summary>
        public enum CoreFormulaInput
        {
            NeuralX,
            PMALong,
            TCrossLong,
            C,
            XTMediumDiff,
            XTLongDiff,
            MACD,
            RSI
        }

        /// <summary>
        /// Clients reporting a version below this get the V1 AICoreStrength rules; clients with no
        /// version, or with this version or later, get V2.
        /// </summary>
        private static readonly Version AICoreV2ClientVersion = new Version(10, 0, 2311, 215);

        /// <summary>
        /// Window length for CalculateProximity: only the last 300 high, low and close values are
        /// scored, and earlier bars are padded with NaN.
        /// </summary>
        private const int NUMBER_OF_BARS = 300;

        /// <summary>
        /// Returns the 12 output slots plus a headers object. An unknown formula leaves every slot
        /// null. Cases that index inputs directly throw when too few inputs are supplied, while
        /// cases that go through Parameter get null for a missing input.
        /// </summary>
        public static (float[][] outputs, object outputHeaders) Evaluate(IList<IBar> bars, string[] children, string formula, float[][] inputs, string indicatorAbbreviation, Func<string, string> getParameterValue, CalcOptions options)
        {
            // ElementAtOrDefault yields null rather than throwing when the index is past the end
            // of inputs.
            float[] Parameter(int index) => inputs.ElementAtOrDefault(index);
            // Reads a named parameter through the caller's callback and converts it with To,
            // falling back to defaultValue; the null-conditional call tolerates a null callback.
            T NamedParameter<T>(string name, [Optional] T defaultValue) => (getParameterValue?.Invoke(name)).To(defaultValue);

            // Finds the child's position in children and reads the input at that position plus
            // shift, so inputs must be ordered like children. MACD uses shift 1 to reach the
            // series right after its average line. Returns null when the child is absent.
            float[] FindChildIndicatorOutput(CoreFormulaInput input, [Optional, DefaultParameterValue(0)] int shift)
            {
                var index = children.IndexOf(input.ToString());
                return index == -1 ? null : Parameter(index + shift);
            }

            // Used by CoveredCall and SNRBounce; in CoveredCall it limits the IV-rank series to
            // computing only the final value.
            bool lastOnly = options.LastOnly;
            // Twelve slots cover the widest formula, SNRBounce, which writes indexes up to 11.
            float[][] o = new float[12][];
            object samples = null;

            switch (formula)
            {
                // One outputs data
                case "Cross":
                    Cross(inputs[0], inputs[1], out o[0], out o[1], out o[2]);
                    break;
                case "DiffInd":
                    DiffIndicators(inputs[0], inputs[1], out o[0], out o[1], out o[2]);
                    break;
                case "Gain":
                    Gain(inputs[0], 1, out o[0]);
                    break;
                case "PRangeTrend":
                    PredictedRangeTrend(inputs[0], inputs[1], inputs[2], inputs[3], out o[0]);
                    break;
                case "Trend":
                    // Volume trends skip a trailing zero volume. A second input adds the equal-run
                    // SimpleTrend result in slots 2 and 3.
                    Trend(inputs[0], out o[0], out o[1], indicatorAbbreviation == "TrendVolume");
                    if (inputs.Length > 1) SimpleTrend(inputs[1], out o[2], out o[3], indicatorAbbreviation == "TrendVolume");
                    break;
                case "CrossTrend":
                    Trend(inputs[0], out o[0], out o[1], indicatorAbbreviation == "TrendVolume");
                    break;
                case "TripleCrossover":
                    // The VP variant scans forward over the last 100 bars instead of counting the
                    // run backwards.
                    if (options.UseVPCalculations)
                        TripleCrossoverVP(inputs[0], inputs[1], inputs[2], out o[0], out o[1], out o[2]);
                    else
                        TripleCrossover(inputs[0], inputs[1], inputs[2], out o[0], out o[1], out o[2]);
                    break;
                case "TripleCross":
                case "TripleCrossAlt":
                    // Both names only return copies of the three inputs.
                    TripleCross(inputs[0], inputs[1], inputs[2], out o[0], out o[1], out o[2]);
                    break;
                case "XPTrend":
                {
                    TradeShark(inputs[0], inputs[1], out o[0], out o[1], out o[2], out o[3], out o[4], out o[5], out o[6], out o[7]);
                    break;
                }

                // Many outputs data
                case "AICoreStrength":
                    var neuralXMax = FindChildIndicatorOutput(CoreFormulaInput.NeuralX, 0);
                    var pmaLong = FindChildIndicatorOutput(CoreFormulaInput.PMALong, 0);
                    var tCrossLong = FindChildIndicatorOutput(CoreFormulaInput.TCrossLong, 0);
                    var closingPrice = FindChildIndicatorOutput(CoreFormulaInput.C, 0);
                    var mediumDiff = FindChildIndicatorOutput(CoreFormulaInput.XTMediumDiff, 0);
                    var longDiff = FindChildIndicatorOutput(CoreFormulaInput.XTLongDiff, 0);
                    var macd_ma = FindChildIndicatorOutput(CoreFormulaInput.MACD, 0);
                    var macd_trigger = FindChildIndicatorOutput(CoreFormulaInput.MACD, 1);
                    var rsi = FindChildIndicatorOutput(CoreFormulaInput.RSI, 0);

                    // Defaults to V2; only a known client version older than AICoreV2ClientVersion
                    // downgrades to V1.
                    var version = AICoreStrengthVersion.V2;
                    if (options?.ClientVersion != null && options.ClientVersion < AICoreV2ClientVersion)
                        version = AICoreStrengthVersion.V1;

                    (o[0], o[1], o[2], o[3], o[4], o[5], o[6], o[7]) = AICoreStrength(neuralXMax, pmaLong, tCrossLong, closingPrice, mediumDiff, longDiff, macd_ma, macd_trigger, rsi, version);
                    break;
                case "AIMomentum":
                    // Inputs 0 to 7 are, in order, open, high, low, close, neuralX, longDiff, atr
                    // and vix.
                    AIMomentum(out o[0], out o[1], out o[2], out o[3], out o[4], out o[5], out o[6],
                        Parameter(0), Parameter(1), Parameter(2), Parameter(3), Parameter(4), Parameter(5), Parameter(6), Parameter(7));
                    break;
                case "CoveredCall":
                    // IV weights come from inputs 3 to 7, volatility from input 2, and the IV
                    // range bounds from inputs 8 and 9. The nested tuple puts best in slot 7 and
                    // combined in slot 8.
                    var ivW1 = Parameter(3);
                    var ivW2 = Parameter(4);
                    var ivW3 = Parameter(5);
                    var ivW4 = Parameter(6);
                    var ivW5 = Parameter(7);
                    var v = Parameter(2);
                    var ivMin = Parameter(8);
                    var ivMax = Parameter(9);
                    var macdDiffInput = Parameter(0);
                    var longDiff1 = Parameter(1);

                    (o[0], o[1], o[2], o[3], o[4], o[5], o[6], (o[7], o[8])) = CoveredCall(bars, macdDiffInput, longDiff1, v, ivW1, ivW2, ivW3, ivW4, ivW5, ivMin, ivMax, lastOnly);
                    break;
                case "SNRBounce":
                    // Used when the parameter callback gives no value: a combined score of 5 or
                    // more counts as bullish, -5 or less as bearish, over 14-bar windows.
                    var bullishThreshold = NamedParameter("BullishThreshold", 5);
                    var bearishThreshold = NamedParameter("BearishThreshold", -5);
                    var countPeriods = NamedParameter("CountPeriods", 14);

                    // Slot 9 is skipped and stays null; the bullish and bearish counts land in
                    // slots 10 and 11.
                    SNRBounce(bars, out o[0], out o[1], out o[2], out o[3], out o[4], out o[5], out o[6], out o[7], out o[8], out o[10], out o[11],
                        Parameter(0), Parameter(1), Parameter(2), Parameter(3), lastOnly, bullishThreshold, bearishThreshold, countPeriods);
                    break;
                case "BullBearGauge":
                    BullBear(bars, out o[0]);
                    break;
                case "IVRankGauge":
                    // Up to five IV series from inputs 0 to 4; IVRankGauge drops any that are null
                    // or empty.
                    IVRankGauge(bars, out o[0], 
                        Parameter(0), Parameter(1), Parameter(2), Parameter(3), Parameter(4));
                    break;
            }

            // samples is never assigned, so the headers part is always null.
            return (o, samples);
        }

        /// <summary>
        /// Produces a 0–100 rank of each day's average IV within the past year's range. Example: a
        /// range of 20 to 40 and an average of 25 gives 100 * 5 / 20 = 25. A zero average becomes
        /// NaN. Bars older than the window are NaN-padded so the output length equals bars.Count.
        /// </summary>
        private static void IVRankGauge(IList<IBar> bars, out float[] ivRank, params IEnumerable<float>[] ivArrays)
        {
            ivRank = null;
            if(ivArrays.IsNone())
                return;
            var ivs = ivArrays.Where(array => !array.IsNone());
            if (ivs.IsNone())
                return;

            // The window reaches 364 days back from the current clock time and is matched against
            // bar start times, so the result depends on when the method runs.
            var minMaxStartDate = DateTime.Now.AddDays(-364);
            var lastYearBarCount = bars.Where(b => b.StartTime >= minMaxStartDate).Count();

            if (lastYearBarCount == 0)
                return;

            // Assumes the newest values sit at the end of each IV array, aligned with the last
            // bars.
            var trimedIVArrays = ivs.Select(array => array.TakeLast(lastYearBarCount));

            // For each position, collects the numeric values across all arrays, or a single 0 when
            // none is numeric. These queries are deferred and run again on every enumeration.
            var groupedByDay = trimedIVArrays.ElementAt(0).Select((value, index) =>
            {
                var day = trimedIVArrays.Where(iv => ValueHelper.IsNumber(iv.ElementAt(index))).Select(iv => iv.ElementAt(index)).DefaultIfEmpty(0);
                return day;
            });

            var ivAvg = groupedByDay.Select(day => day.Average());
            var minMaxPairs = groupedByDay.Select(day => day.MinMax());

            // Only strictly positive daily extremes count, so the zero placeholders for empty days
            // never set the range.
            var ivMin = minMaxPairs.Where(pair => pair.HasValue && pair.Value.Item1 > 0).MinOrDefault(pair => pair.Value.Item1);
            var ivMax = minMaxPairs.Where(pair => pair.HasValue && pair.Value.Item2 > 0).Select(pair => pair.Value.Item2).DefaultIfEmpty(0).Max();

            // With no positive bound, or a minimum not below the maximum, ivRank stays null.
            if (ivMin == 0 || ivMax == 0 || ivMin >= ivMax)                
                return;
                
            var result = ivAvg.Select(iv => iv == 0 ? float.NaN : 100 * (iv - ivMin) / (ivMax - ivMin));
            ivRank = result.PrependConstant(float.NaN, bars.Count - lastYearBarCount).ToArray();
        }

        /// <summary>
        /// Scores each bar on seven signals around support and resistance. It then reports their
        /// per-bar sum (combined), their bit-packed mask with 0 as neutral (SNRBounce), and rolling
        /// counts of bullish and bearish sums. Every output stays null when bars is empty; a single
        /// component stays null when its own input series is empty.
        /// </summary>
        private static void SNRBounce(IList<IBar> bars, out float[] proximity, out float[] lastDay, out float[] macdDiff, out float[] macdDiffChange, out float[] termDiff, out float[] neuralXStrengthDiff, out float[] pHighLowRatio, out float[] combined, out float[] SNRBounce, out float[] bullishCount, out float[] bearishCount,
                                            float[] macdDiffInput, float[] mediumDiff, float[] longDiff, float[] neuralXStrength, bool lastOnly, int bullishThreshold, int bearishThreshold, int countPeriods)
		{
            // Every out parameter must be assigned before the early return.
            proximity = lastDay = macdDiff = macdDiffChange = termDiff = neuralXStrengthDiff = pHighLowRatio = combined = SNRBounce = bullishCount = bearishCount = null;

            if (bars.IsNone())
			{
				return;
			}

            var o = bars.Select(b => b.OpenPrice).ToArray();
            var h = bars.Select(b => b.HighPrice).ToArray();
            var l = bars.Select(b => b.LowPrice).ToArray();
            var c = bars.Select(b => b.ClosePrice).ToArray();

            proximity = CalculateProximity(bars, h, l, c, lastOnly);

            // 1 when the close is above the open, otherwise -1; the lambda's first parameter is
            // the open and its second the close, whatever their names.
            lastDay = o.IsNone() || c.IsNone() || o.Length != c.Length ? null : o.Zip(c, (h, l) => l > h ? 1f : -1f).ToArray();
            // A MACD difference of 1 or more scores -1; anything lower scores 0.
            macdDiff = macdDiffInput.IsNone() ? null : macdDiffInput.Select(m => m >= 1 ? -1f : 0f).ToArray();
            // 1 when the MACD difference held or rose from the previous bar, -1 when it fell, 0
            // for the first bar.
            macdDiffChange = macdDiffInput.IsNone() ? null : macdDiffInput.Select((m, index) => index != 0 ? (m - macdDiffInput[index - 1] >= 0 ? 1f : -1f) : 0f).ToArray();
            // 1 when the medium difference is above the long one, otherwise -1; Zip stops at the
            // shorter series.
            termDiff = mediumDiff.IsNone() ? null : mediumDiff.Zip(longDiff, (m, l) => m > l ? 1f : -1f).ToArray();
            // Only a strict rise over the previous bar scores 1; a flat or falling value scores
            // -1, and the first bar scores 0.
            neuralXStrengthDiff = neuralXStrength.IsNone() ? null : neuralXStrength.Select((n, index) => index == 0 ? 0f : (n > neuralXStrength[index - 1] ? 1f : -1f)).ToArray();
            // pHighLowRatio is still null here, so null is what comes back when the helper skips
            // its calculation.
            pHighLowRatio = CalculatePHighLowRatio(bars, pHighLowRatio, h, l);

            // Sums run over the length of proximity, the first non-null component; shorter
            // components add nothing past their end.
            combined = CalculateSum(proximity, lastDay, macdDiff, macdDiffChange, termDiff, neuralXStrengthDiff, pHighLowRatio);

            // With neutral value 0, a zero component sets both its up bit and its down bit.
            var combinedResult = CalculateCombinedResultWithNeutralValue(0, proximity, lastDay, macdDiff, macdDiffChange, termDiff, neuralXStrengthDiff, pHighLowRatio);            
            SNRBounce = combinedResult;
            // Counts how many combined sums in each countPeriods window reach bullishThreshold; a
            // null result from ApplySlidingWindowFunction passes through the ?. operator.
            bullishCount = combined.ApplySlidingWindowFunction(countPeriods, items => items.Select(i => i >= bullishThreshold ? 1 : 0).Sum())?.ToArray(); ;
            bearishCount = combined.ApplySlidingWindowFunction(countPeriods, items => items.Select(i => i <= bearishThreshold ? 1 : 0).Sum())?.ToArray(); ;            
            
		}

        /// <summary>
        /// Compares each bar's predicted high and low with the actual ones: 1 when both predictions
        /// are above the actuals, -1 when both are below, 0 for a mixed or equal case. Example: PH
        /// 105 over H 104 and PL 99 over L 98 scores 1. Actual prices are trimmed from the end to
        /// the predicted lengths, and the result is NaN-padded at the front to highPrice's length.
        /// </summary>
        private static float[] CalculatePHighLowRatio(IList<IBar> bars, float[] pHighLowRatio, float[] highPrice, float[] lowPrice)
        {
            var pHigh = bars.Select(b => b.PHigh).ToArray();
            var pLow = bars.Select(b => b.PLow).ToArray();

            if (pHigh.IsAny() || pLow.IsAny() || pHigh.Count() == pLow.Count())
            {
                var high = highPrice.TakeLast(pHigh.Count());
                var low = lowPrice.TakeLast(pLow.Count());

                var h = pHigh.Zip(high, (ph, h) => new { PH = ph, H = h });
                var l = pLow.Zip(low, (pl, l) => new { PL = pl, L = l });

                var result = h.Zip(l, (hPair, lPair) =>
                {
                    if (hPair.PH > hPair.H && lPair.PL > lPair.L)
                        return 1f;
                    if (hPair.PH < hPair.H && lPair.PL < lPair.L)
                        return -1f;
                    return 0f;
                });

                pHighLowRatio = result.PrependConstant(float.NaN, highPrice.Length - result.Count()).ToArray();
            }

            return pHighLowRatio;
        }

        /// <summary>
        /// Scores how close each price is to its swing resistance and support, measured in a 10-bar
        /// simple average of true range. Resistance adds -1 or -2 and support adds +1 or +2, so the
        /// summed score runs from -2 to 2. Example with ATR 2 and close 100: resistance at 101.5
        /// gives r = 1.5, between 1 and 2, so -1; support at 99.5 is 0.5 away, within 1, so +2; the
        /// bar scores 1.
        /// </summary>
        public static float[] CalculateProximity(IList<IBar> bars, float[] highPrice, float[] lowPrice, float[] closePrice, bool lastOnly)
        {
            if (bars.IsNone())
            {
                return null;
            }

            // Only the last NUMBER_OF_BARS prices are scored, and avgTrueRange is indexed by
            // position in this window.
            var highPriceLimited = highPrice.TakeLast(NUMBER_OF_BARS).ToArray();
            var lowPriceLimited = lowPrice.TakeLast(NUMBER_OF_BARS).ToArray();
            var closePriceLimited = closePrice.TakeLast(NUMBER_OF_BARS).ToArray();

            // True range needs the previous close, so the first bar of the window gets 0.
            var highLowDiff = highPriceLimited.Select((h, index) => index > 0 ? FastMathHelper.GetTrueRange(h, lowPriceLimited[index], closePriceLimited[index - 1]) : 0).ToArray();
            var avgTrueRange = FastMathHelper.MovingAverage(highLowDiff.ToArray(), 10, MovingAverageType.Simple);
            // Levels are computed for the full bar list, so they are read at k, the position in
            // the full series, not at the window index i.
            var resistanceLevels = Swing.CalculateResistanceLevels(bars, lastOnly);
            
            var resistanceDiff = closePriceLimited.Select((c, i) =>
            {
                var k = i;
                // With more than 300 bars, k moves the window index to the end of the full arrays;
                // for example, 500 closes and i = 0 give k = 200.
                if (bars.Count > NUMBER_OF_BARS)
                    k = closePrice.Length - NUMBER_OF_BARS + i;
                
                // A bar without a numeric resistance level contributes 0.
                if (!resistanceLevels[k].IsNumber())
                    return 0f;

                var ATR = avgTrueRange[i];
                var r = resistanceLevels[k] - c;
                
                // If the level is above price
                if (r > 0)
                {
                    // out
                    if (r > ATR) 
                        return 0f;
                    // close
                    if (r <= ATR && r > 0.5 * ATR) 
                        return -1f;
                    // high
                    if (r <= 0.5 * ATR) 
                        return -2f;
                    
                    // Reached only when ATR is NaN, because every comparison above is then false.
                    return 0f;
                }

                // The level is below the price. so the level is a support
                // high - at or close to support
                if (Math.Abs(r) <= 0.5 * ATR) 
                    return -2f;
                
                // The price is too far from the level so it is not relevant.
                return 0f;
            }).ToArray();

            var supportLevels = Swing.CalculateSupportLevels(bars, lastOnly);
            
            var supportDiff = closePriceLimited.Select((c, i) =>
            {
                var k = i;
                
                if (bars.Count > NUMBER_OF_BARS)
                    k = closePrice.Length - NUMBER_OF_BARS + i;
                
                if (!supportLevels[k].IsNumber())
                    return 0f;
                
                // The support side reaches out to 1.5 ATR, wider than the 1 ATR used for
                // resistance, and its scores are positive.
                var supD = c - supportLevels[k];
                var ATR = avgTrueRange[i];
                
                // If the price is above the support level
                if (supD > 0)
                {
                    // out
                    if (supD > 1.5 * ATR)
                        return 0f;
                    
                    // close
                    if (supD <= 1.5 * ATR && supD > 0.5 * ATR)
                        return 1f;
                    
                    // high
                    if (supD <= 0.5 * ATR)
                        return 2f;
                    
                    // As on the resistance side, only a NaN ATR reaches this line.
                    return 0f;
                }

                // The price is below the support level
                // high - at or close to support
                if (Math.Abs(supD) <= 0.5 * ATR)
                    return 2f;
                
                // The price is too far from the level so it is not relevant.
                return 0f;
            }).ToArray();

            // NaN padding in front lines the result up with bars; bars.Count must equal the length
            // of the price arrays.
            var resultProximity = ValueHelper.AsArray(float.NaN, bars.Count - resistanceDiff.Length)
                .Concat(resistanceDiff.Zip(supportDiff, (r, s) => r + s))
                .ToArray();

            return resultProximity;
        }

        /// <summary>
        /// Scores the past year of bars on seven signals and returns each series NaN-padded to
        /// bars.Count. It also returns best, the filtered sum, and combined, the bit mask with 0.1
        /// as neutral. Returns the default tuple, all nulls, when bars is empty or fewer than 2
        /// bars fall inside the window.
        /// </summary>
        private static (float[] trendStrength, float[] crossingTrendAbove, float[] pullback, float[] crossingTrendBelow, float[] gap, float[] lowVIX, float[] ivRank, (float[] best, float[] combined) result) CoveredCall(
                                                    IList<IBar> bars, 
                                                    float[] macdDiffInput, float[] longDiff, float[] v, float[] ivW1, float[] ivW2, float[] ivW3, float[] ivW4, float[] ivW5, float[] ivMin, float[] ivMax,
                                                    bool lastOnly)
        {
            if (bars.IsNone())
                return default;

            // The window starts 364 days before today's date and counts bars that start on or
            // after it.
            var startDate = DateTime.Today.AddDays(-364);
            var calculationBarCount = bars.Where(b => b.StartTime >= startDate).Count();

            if (calculationBarCount < 2)
                return default;

            var o = bars.Select(b => b.OpenPrice).TakeLast(calculationBarCount).ToArray();
            var h = bars.Select(b => b.HighPrice).TakeLast(calculationBarCount).ToArray();
            var l = bars.Select(b => b.LowPrice).TakeLast(calculationBarCount).ToArray();
            var c = bars.Select(b => b.ClosePrice).TakeLast(calculationBarCount).ToArray();

            int howManyNaNsToPrepend = bars.Count - calculationBarCount;
            // Pads NaN for the bars before the window to restore the full length; a null result
            // stays null.
            float[] PrependNaNs(IEnumerable<float> result) => result?.PrependConstant(float.NaN, howManyNaNsToPrepend).ToArray();
            
            // Only the window's bars are passed, so resistance levels line up index for index with
            // the trimmed prices.
            var trendStrength = PrependNaNs(CalculateResistanceProximity(bars.TakeLast(calculationBarCount).ToList(), h, l, c, lastOnly));
            // 1 when the close is not above the open, 0 for a rising bar.
            var crossingTrendAbove = PrependNaNs(o.IsNone() || c.IsNone() || o.Length != c.Length ? null : o.Zip(c, (o, c) => c > o ? 0f : 1f));
            // 1 when the MACD difference is zero or positive.
            var pullback = PrependNaNs(macdDiffInput.IsNone() ? null : macdDiffInput.TakeLast(calculationBarCount).Select(m => m >= 0 ? 1f : 0f));

            // 1 when the MACD difference fell from the previous bar inside the window; 0 otherwise
            // and for the window's first bar.
            var crossingTrendBelow = PrependNaNs(macdDiffInput.IsNone() ? null : macdDiffInput.TakeLast(calculationBarCount).Select((m, index) => index == 0 ? 0f : ((m - macdDiffInput.TakeLast(calculationBarCount).ElementAt(index - 1)) >= 0 ? 0f : 1f)));
            // 1 when the long difference is positive.
            var gap = PrependNaNs(longDiff.IsNone() ? null : longDiff.TakeLast(calculationBarCount).Select(l => l > 0 ? 1f : 0f));
            var directionAboveBelow = o.Zip(c, (o, c) => c > o ? 1f : c < o ? -1f : 0f);
            // Below 1,000,000 the value is the neutral 0.1; otherwise it is the negated bar
            // direction, so a rising bar gives -1 and a falling bar gives 1.
            var lowVIX = PrependNaNs(v.IsNone() ? null : v.TakeLast(calculationBarCount).Zip(directionAboveBelow, (hb, g) => hb < 1000000f ? 0.1f : -g));

            // In lastOnly mode only the final IV rank is computed and earlier entries are zeros;
            // otherwise CalculateIVRankValues builds the whole series, which may be null.
            var IVRankValues = lastOnly ? ValueHelper.AsArray(0f, crossingTrendAbove.Length) : CalculateIVRankValues(ivMin, ivMax, ivW1, ivW2, ivW3, ivW4, ivW5);
            if (lastOnly)
            {
                // A missing series becomes NaN here, which makes CalculateIVRankLastValue return
                // NaN.
                var lastIVRank = CalculateIVRankLastValue(ivMin?.Last() ?? float.NaN, ivMax?.Last() ?? float.NaN, ivW1?.Last() ?? float.NaN, ivW2?.Last() ?? float.NaN, ivW3?.Last() ?? float.NaN, ivW4?.Last() ?? float.NaN, ivW5?.Last() ?? float.NaN);
                IVRankValues[IVRankValues.Length - 1] = lastIVRank;
            }

            // The neutral 0.1 must not add to the sum, so it is mapped to 0 before summing; the
            // mask still treats it as neutral.
            var lowVIXForSum = lowVIX.Select(value => value == 0.1f ? 0f : value).ToArray();
            float[] combined = CalculateCombinedResultWithNeutralValue(0.1f, trendStrength, crossingTrendAbove, pullback, crossingTrendBelow, gap, lowVIX, IVRankValues);
            // Inside the window the numeric components sum to between -1 and 8, because
            // trendStrength adds up to 2, lowVIX adds -1 to 1 and the rest add 0 or 1. Each sum is
            // then passed through GreaterThan(0f) and SmallerThan(7f).
            float[] best = CalculateSum(trendStrength, crossingTrendAbove, pullback, crossingTrendBelow, gap, lowVIXForSum, IVRankValues).Select(s => s.GreaterThan(0f).SmallerThan(7f)).ToArray();

            return (trendStrength, crossingTrendAbove, pullback, crossingTrendBelow, gap, lowVIX, IVRankValues, (best, combined));
        }

        private static void BullBear(IList<IBar> bars, out float[] values)
		{
			values = null;

			if (bars.IsNone())
			{
				return;
			}
		}

        /// <summary>
        /// Marks 1 where the day's average IV is positive and below the midpoint of the lowest
        /// ivMin and the highest ivMax over all days, and 0 elsewhere. Example: min 20 and max 40
        /// give midpoint 30, so an average of 25 scores 1 and 35 scores 0. Returns null for a
        /// missing range series, no usable IV arrays, or a zero or inverted range.
        /// </summary>
        private static float[] CalculateIVRankValues(IEnumerable<float> ivMin, IEnumerable<float> ivMax, params IEnumerable<float>[] ivArrays)
        {
            if (ivMin.IsNone() || ivMax.IsNone())
                return null;

            if (ivArrays.IsNone())
                return null;

            var ivs = ivArrays.Where(array => !array.IsNone()).ToArray();
            if (ivs.IsNone())
                return null;

            var ivAvg = ivs.ElementAt(0).Select((value, index) =>
                        {
                            // Every IV array must hold at least as many values as the first one;
                            // ElementAt throws otherwise.
                            var day = ivs.Select(iv => iv.ElementAt(index));
                            return day.Where(x => x.IsNumber()).DefaultIfEmpty(0).Average();
                        });

            var min = ivMin.Where(v => v.IsNumber()).DefaultIfEmpty(0).Min();
            var max = ivMax.Where(v => v.IsNumber()).DefaultIfEmpty(0).Max();

            if (min == 0 || max == 0 || min >= max)
                return null;

            var result = ivAvg.Select(iv => iv > 0 && iv < (min + max) / 2 ? 1f : 0f);
            return result.ToArray();
        }

        /// <summary>
        /// Single-value form of CalculateIVRankValues: averages the numeric IV values and returns 1
        /// below the midpoint of ivMin and ivMax, 0 at or above it, and NaN when the range or all
        /// the values are unusable. Unlike the series form, a zero or negative average still scores
        /// 1.
        /// </summary>
        private static float CalculateIVRankLastValue(float ivMin, float ivMax, params float[] ivValues)
        {
            if (!ivMin.IsNumber() || !ivMax.IsNumber() || ivMax <= ivMin)
                return float.NaN;

            if (ivValues.IsNone())
                return float.NaN;

            if (ivValues.Where(v => v.IsNumber()).IsNone())
                return float.NaN;

            var ivAvg = ivValues.Where(v => v.IsNumber()).Average();
            var result = ivAvg < (ivMin + ivMax) / 2 ? 1f : 0f;
            return result;
        }

        /// <summary>
        /// Resistance half of CalculateProximity, with positive scores and no 300-bar window. A
        /// close within half an ATR of the level on either side scores 2; a close between half an
        /// ATR and one ATR below it scores 1; anything else scores 0. resistanceLevels is read at
        /// the price index, so bars and prices must cover the same bars.
        /// </summary>
        private static float[] CalculateResistanceProximity(IList<IBar> bars, float[] highPrice, float[] lowPrice, float[] closePrice, bool lastOnly)
        {
            var resistanceLevels = Swing.CalculateResistanceLevels(bars, lastOnly);
            float[] highLowDiff = highPrice.Select((h, index) => index > 0 ? FastMathHelper.GetTrueRange(h, lowPrice[index], closePrice[index - 1]) : 0).ToArray();
            float[] avgTrueRange = FastMathHelper.MovingAverage(highLowDiff.ToArray(), 10, MovingAverageType.Simple);

            float[] resistanceDiff = closePrice.Select((c, i) =>
            {
                float r = resistanceLevels[i] - c;
                float ATR = avgTrueRange[i];
                if (r > 0)
                {
                    if (r > ATR) return 0f; //out
                    if (r <= ATR && r > 0.5 * ATR) return 1f; //close
                    if (r <= 0.5 * ATR) return 2f; //high
                    // Reached only when ATR is NaN.
                    return 0f;
                }

                //high - at or close to resistance
                if (Math.Abs(r) <= 0.5 * ATR) return 2f;

                //Price too below resistance not relevant for proximity
                return 0f;
            }).ToArray();

            return resistanceDiff;
        }

        /// <summary>
        /// Builds five component series scored 1, -1 or 0: trend against an 18-bar average,
        /// pullback, gap, wide-range day and VIX level. It then packs them into aIMomentum and sums
        /// them into combined. Every output stays null without open prices, and each component is
        /// null when its own inputs are missing.
        /// </summary>
        private static void AIMomentum(out float[] upTrend, out float[] pullBack, out float[] gap, out float[] highRangeDay, out float[] lowVIX, out float[] combined, out float[] aIMomentum,
            float[] openPrice, float[] highPrice, float[] lowPrice, float[] closePrice, float[] neuralX, float[] longDiff, float[] atr, float[] vix)
        {
            upTrend = pullBack = gap = highRangeDay = lowVIX = combined = aIMomentum = null;
            if(openPrice.IsNone())
                return;

            upTrend = CalculateUpTrend(closePrice);
            pullBack = CalculatePullBack(neuralX, longDiff);
            gap = CalculateGap(openPrice, highPrice, lowPrice, closePrice);
            highRangeDay = CalculateHighRangeDay(highPrice, lowPrice, closePrice, openPrice);
            lowVIX = CalculateLowVIX(vix);
            aIMomentum = CalculateCombinedResult(upTrend, pullBack, gap, highRangeDay, lowVIX);
            combined = CalculateSum(upTrend, pullBack, gap, highRangeDay, lowVIX);
        }

        /// <summary>
        /// 1 below 20, -1 above 20, 0 at exactly 20.
        /// </summary>
        private static float[] CalculateLowVIX(float[] vix)
        {
            if(vix.IsNone())
                return null;

            return vix.Select(v => (float) (v < 20 ? 1 : v > 20 ? -1 : 0)).ToArray();
        }

        /// <summary>
        /// Flags wide-range candles. A rising bar whose high-low range exceeds 1.4 times the 10-bar
        /// average true range scores 1, a falling bar scores -1, and anything else scores 0.
        /// Example: with ATR 10, a rising bar with range 15 scores 1, since 15 &gt; 14.
        /// </summary>
        private static float[] CalculateHighRangeDay(float[] highPrice, float[] lowPrice, float[] closePrice, float[] openPrice)
        {
            if (highPrice.IsNone() || lowPrice.IsNone() || closePrice.IsNone())
                return null;

            var highLowDiff = highPrice.Select((h, index) => index > 0 ? FastMathHelper.GetTrueRange(h, lowPrice[index], closePrice[index - 1]) : 0).ToArray();
            var atr = FastMathHelper.MovingAverage(highLowDiff.ToArray(), 10, MovingAverageType.Simple);
            // A bar with open equal to close counts as neither rising nor falling, so it scores 0.
            var positiveCandleWithRange = highPrice
                .Zip(lowPrice, (high, low) => high - low)
                .Zip(openPrice.Zip(closePrice, (open, close) => open < close), (range, positive) => positive ? range : 0)
                .Zip(atr, (range, atr) => range > 1.4 * atr ? 1f : 0f);
            var negativeCandleWithRange = highPrice
                .Zip(lowPrice, (high, low) => high - low)
                .Zip(openPrice.Zip(closePrice, (open, close) => open > close), (range, negative) => negative ? range : 0f)
                .Zip(atr, (range, atr) => range > 1.4 * atr ? -1f : 0f);

            var result = positiveCandleWithRange.Zip(negativeCandleWithRange, (b, s) => b + s);
            return result.ToArray();
        }

        /// <summary>
        /// 1 for a rising bar whose low is above the previous high, -1 for a falling bar whose high
        /// is below the previous low, 0 otherwise; the first bar never counts as a gap.
        /// </summary>
        private static float[] CalculateGap(float[] openPrice, float[] highPrice, float[] lowPrice, float[] closePrice)
        {
            if (openPrice.IsNone() || highPrice.IsNone() || lowPrice.IsNone() || closePrice.IsNone())
                return null;

            var lowHigherThanPreviousHigh = lowPrice.Select((l, index) => index != 0 && l > highPrice[index - 1]).ToList(); 
            var highLowerThanPreviousLow = highPrice.Select((h, index) => index != 0 &&  h < lowPrice[index - 1]).ToList(); 

            var buyingGap = closePrice
                .Select((c, index) => c > openPrice[index] && lowHigherThanPreviousHigh[index] ? 1f : 0f)
                .ToArray();

            var sellingGap = closePrice
                .Select((c, index) => c < openPrice[index] && highLowerThanPreviousLow[index] ? -1f : 0f)
                .ToArray();

            return buyingGap.Zip(sellingGap, (b, s) => b + s).ToArray();
        }

        /// <summary>
        /// Marks the bar where neuralX changes sign. A move from negative to positive scores 1 only
        /// while longDiff is negative; a move from positive to negative scores -1 only while
        /// longDiff is positive. A step to or from exactly 0 does not count.
        /// </summary>
        private static float[] CalculatePullBack(float[] neuralX, float[] longDiff)
        {
            if (neuralX.IsNone() || longDiff.IsNone())
                return null;

            var buyingSignalRaised = neuralX.Select((n, index) => index != 0 && (n > 0 && neuralX.ElementAt(index - 1) < 0));
            var sellingSignalRaised = neuralX.Select((n, index) => index != 0 && (n < 0 && neuralX.ElementAt(index - 1) > 0)); ;

            var buyingPullback = buyingSignalRaised.Zip(longDiff, (n, tcl) => n && tcl < 0 ? 1f : 0f).ToArray();
            var sellingPullback = sellingSignalRaised.Zip(longDiff, (n, tcl) => n && tcl > 0 ? -1f : 0f).ToArray();

            var pullBack = buyingPullback.Zip(sellingPullback, (b, s) => b + s).ToArray();
            return pullBack;
        }

        /// <summary>
        /// 1 when the close is above its 18-bar simple average, -1 below, and 0 when equal or when
        /// the average is NaN.
        /// </summary>
        private static float[] CalculateUpTrend(float[] closePrice)
        {
            if (closePrice.IsNone())
                return null;

            var ma = FastMathHelper.MovingAverage(closePrice, 18, MovingAverageType.Simple);
            var result = closePrice.Zip(ma, (p, ma) => p > ma ? 1f : p < ma ? -1f : 0f);
            return result.ToArray();
        }

        /// <summary>
        /// Turns six inputs into per-bar ranks of 1, -1 or 0, with NaN where the input is not a
        /// number, then packs them into combinedRank and sums them into combined. V1 uses plain
        /// above/below tests, while V2 also requires the value to keep moving the same way as on
        /// the previous bar. When pmaLong or tCrossLong is null, the lifted comparison with null is
        /// false and the cross rank is 0.
        /// </summary>
        private static (float[] neuralXMax, float[] crossLong, float[] crossShort, float[] xtCross, float[] macdMARank, float[] rsiRank, float[] combinedRank, float[] combined)
            AICoreStrength(float[] neuralXMax, float[] pmaLong, float[] tCrossLong, float[] closingPrice, float[] mediumDiff, float[] longDiff, float[] macd_ma, float[] macd_trigger, float[] rsi, AICoreStrengthVersion version)
        {
            // neural x max
            var neuralXRank = neuralXMax != null ? neuralXMax.Select(x => ValueHelper.IsNumber(x) ? x > 0 ? 1 : x < 0 ? -1 : 0 : float.NaN).ToArray() : null;

            //cross long
            var crossLongRank = closingPrice != null ? closingPrice.Select((c, i) => ValueHelper.IsNumber(c) ? c > pmaLong?.ElementAtOrDefault(i) ? 1 : c < pmaLong?.ElementAtOrDefault(i) ? -1 : 0 : float.NaN).ToArray() : null;
            //cross short
            var crossShortRank = closingPrice != null ? closingPrice.Select((c, i) => ValueHelper.IsNumber(c) ? c > tCrossLong?.ElementAtOrDefault(i) ? 1 : c < tCrossLong?.ElementAtOrDefault(i) ? -1 : 0 : float.NaN).ToArray() : null;
            //xt fast, medium, slow
            float[] xtCrossRank;
            switch (version)
            {
                case AICoreStrengthVersion.V1:
                    // V1: 1 when medium is above long, -1 when below, 0 when equal or on the first
                    // bar.
                    xtCrossRank = UpDown(mediumDiff, longDiff);
                    break;
                case AICoreStrengthVersion.V2:
                    // V2: 1 only when medium is above long and rose from the previous bar, -1 when
                    // it is below and falling, 0 otherwise, and NaN on the first bar. Example:
                    // medium 5 over long 3 after 4 gives 1; the same after 6 gives 0.
                    xtCrossRank = mediumDiff?.Select((m, i) => i == 0 || !ValueHelper.IsNumber(m) ? float.NaN : m > longDiff?.ElementAtOrDefault(i) && m > mediumDiff.ElementAtOrDefault(i - 1) ? 1
                                                                : m < longDiff?.ElementAtOrDefault(i) && m < mediumDiff.ElementAtOrDefault(i - 1) ? -1 : 0).ToArray();
                    break;
                default:
                    // Rejects any version value that has no rule.
                    throw new ArgumentOutOfRangeException(nameof(version));
            }

            //macd
            float[] macdRank;
            switch (version)
            {
                case AICoreStrengthVersion.V1:
                    // V1 compares the MACD average with its trigger line.
                    macdRank = UpDown(macd_ma, macd_trigger);
                    break;
                case AICoreStrengthVersion.V2:
                    // V2 applies the same rising-above and falling-below rule to the MACD average
                    // and its trigger.
                    macdRank = macd_ma?.Select((m, i) => i == 0 || !ValueHelper.IsNumber(m) ? float.NaN : m > macd_trigger?.ElementAtOrDefault(i) && m > macd_ma.ElementAtOrDefault(i - 1) ? 1
                                                                : m < macd_trigger?.ElementAtOrDefault(i) && m < macd_ma.ElementAtOrDefault(i - 1) ? -1 : 0).ToArray();
                    break;                
                default:
                    throw new ArgumentOutOfRangeException(nameof(version));
            }
            
            //rsi
            float[] rsiRank;
            switch (version)
            {
                case AICoreStrengthVersion.V1:
                    // V1 splits at 50.
                    rsiRank = rsi?.Select(x => ValueHelper.IsNumber(x) ? x > 50 ? 1 : x < 50 ? -1 : 0 : float.NaN).ToArray();
                    break;
                case AICoreStrengthVersion.V2:
                    // V2 scores 1 only for a rising RSI between 60 and 90 and -1 for a falling RSI
                    // between 10 and 40. Example: 65 after 62 scores 1, 65 after 70 scores 0, and
                    // 95 scores 0.
                    rsiRank = rsi?.Select((x, i) => i == 0 || !ValueHelper.IsNumber(x) ? float.NaN : (x >= 60 && x <= 90) && x > rsi.ElementAtOrDefault(i - 1) ? 1
                                                                : (x <= 40 && x >= 10) && x < rsi.ElementAtOrDefault(i - 1) ? -1 : 0).ToArray();
                    break;                
                default:
                    throw new ArgumentOutOfRangeException(nameof(version));
            }

            // With six items, neuralXRank sets the highest of the six bits in each field.
            var combinedRank = CalculateCombinedResult(neuralXRank, crossLongRank, crossShortRank, xtCrossRank, macdRank, rsiRank);
            var combined = CalculateSum(neuralXRank, crossLongRank, crossShortRank, xtCrossRank, macdRank, rsiRank);
            return (neuralXRank, crossLongRank, crossShortRank, xtCrossRank, macdRank, rsiRank, combinedRank, combined);
        }


        /// <summary>
        /// Works like CalculateCombinedResult, except that an item equal to neutralValue sets both
        /// its up and its down bit. A value of exactly 2 or -2 also sets a flag bit just above the
        /// item bits, at position items.Length. Example with three items [2, 0, -1] and neutral 0:
        /// up bits 110 plus flag 1000 give 14, down bits 011 give 3, and 14 &lt;&lt; 8 plus (3 ^
        /// 0xFF = 252) is 3836.
        /// </summary>
        private static float[] CalculateCombinedResultWithNeutralValue(float neutralValue, params float[][] items)
		{
			// The length comes from the first non-null item; First throws when every item is null.
			var result = ValueHelper.AsArray(0f, items.First(i => i != null).Length);

			for (var i = 0; i < result.Length; i++)
			{
				var upCount = 0;
				var downCount = 0;

				var hasBrokenUptrend = false;
				var hasBrokenDowntrend = false;

				foreach (var item in items)
				{
					// Shifting before each item puts the first item in the highest item bit; a
					// null item leaves its bit clear.
					upCount <<= 1;
					downCount <<= 1;

					if (item != null)
					{
						// Tested before the ±1 checks, so a neutral 0 or 0.1 never counts as a
						// direction. NaN fails every test and sets no bit.
						if (item[i] == neutralValue)
						{
							upCount |= 0b1;
							downCount |= 0b1;
						}
						else if (item[i] >= 1)
						{
							upCount |= 0b1;

							if (item[i] == 2)
							{
								hasBrokenUptrend = true;
							}
						}
						else if (item[i] <= -1)
						{
							downCount |= 0b1;

							if (item[i] == -2)
							{
								hasBrokenDowntrend = true;
							}
						}
					}
				}

				if (hasBrokenUptrend)
				{
					upCount |= 0b1 << items.Length;
				}
				if (hasBrokenDowntrend)
				{
					downCount |= 0b1 << items.Length;
				}

				// Up bits sit above bit 8, and down bits are inverted in the low byte, so an item
				// with no down signal shows as 1 there. With seven items plus the flag, the down
				// field still fits in that byte.
				result[i] = (upCount << 8) + (downCount ^ 0xFF);
			}

			return result;
		}

		/// <summary>
		/// Packs per-bar directions into one number. Each item gives one up bit (value ≥ 1) and one
		/// down bit (value ≤ -1), and the first item takes the highest position. Example with [1,
		/// -1, 0]: up bits 100 = 4, down bits 010 = 2, so 4 &lt;&lt; 8 plus (2 ^ 0xFF = 253) gives
		/// 1277. Every non-null item must be at least as long as the first one.
		/// </summary>
		private static float[] CalculateCombinedResult(params float[][] items)
		{
			var result = ValueHelper.AsArray(0f, items.First(i => i != null).Length);

			for (var i = 0; i < result.Length; i++)
			{
				var upCount = 0;
				var downCount = 0;

				foreach (var item in items)
				{
					upCount <<= 1;
					downCount <<= 1;

					if (item != null)
					{
						if (item[i] >= 1)
						{
							upCount |= 0b1;
						}
						else if (item[i] <= -1)
						{
							downCount |= 0b1;
						}
					}
				}

				// Same packing as the neutral-value variant, without the flag bit.
				result[i] = (upCount << 8) + (downCount ^ 0xFF);
			}

			return result;
		}

        /// <summary>
        /// Adds the items index by index over the length of the first non-null item; shorter items
        /// stop adding past their end, and longer ones are cut off. Each value goes through
        /// EnsureNumber before it is added, and First throws when all items are null.
        /// </summary>
        public static float[] CalculateSum(params float[][] items)
        {
            var result = ValueHelper.AsArray(0f, items.First(i => i != null).Length);

            for (var i = 0; i < result.Length; i++)
            {
                foreach (var item in items)
                {
                    if (item != null && i < item.Length)
                    {
                        result[i] += item[i].EnsureNumber();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Per index, gives 1 when m is above l, -1 when below, 0 at index 0 or when the two are
        /// effectively equal, and NaN where m is not a number. With a positive threshold,
        /// effectively equal means within that percentage of l; e.g. threshold 1 treats m = 101 and
        /// l = 100 as equal, since 100 * 1 / 100 = 1. Returns null when either series is null.
        /// </summary>
        public static float[] UpDown(float[] m, float[] l, float crossoverThreshold = 0f)
		{
			if (m == null || l == null)
			{
				return null;
			}

			bool EffectivelyEqual(float x1, float x2)
			{
                // Without a threshold, or when l is 0 and the percentage would divide by zero,
                // equality is exact.
                if(crossoverThreshold <= 0 || x2 == 0)
                    return x1 == x2;

                return 100 * Math.Abs((x1 - x2) / x2) <= crossoverThreshold;
            }

            var result = m.Select((xm, i) => !xm.IsNumber() ? float.NaN : i == 0 || EffectivelyEqual(xm, l[i]) ? 0 : (xm > l[i] ? 1 : -1)).ToArray();
			return result;
		}

		/// <summary>
		/// Non-numbers give 0, which also keeps Math.Sign from throwing on NaN.
		/// </summary>
		public static float Sign(float value)
		{
			if (!ValueHelper.IsNumber(value))
			{
				return 0f;
			}

			return Math.Sign(value);
		}

		/// <summary>
		/// Marks crossovers. Each 0 in UpDown's output is replaced with the last non-zero direction
		/// before it, and then 1 or -1 is emitted where the direction changes, 0 elsewhere.
		/// Example: UpDown [0, 1, 0, -1] fills to [0, 1, 1, -1] and yields [0, 1, 0, -1].
		/// </summary>
		public static float[] CrossingUpDown(float[] m, float[] l, float crossoverThreshold = 0f)
		{
			if (m == null || l == null)
			{
				return null;
			}

			var upDown = UpDown(m, l, crossoverThreshold);
			// This query is deferred, so EnsureNotZero scans backwards again each time an element
			// is read.
			var upDownNoZeroes = upDown.Select((x, i) => x != 0 ? x : EnsureNotZero(upDown, i));
			return upDownNoZeroes.Select((c, i) => i <= 0 || !EffectivelyDifferent(c, upDownNoZeroes.ElementAt(i - 1)) ? 0f : (c < 0 ? -1 : c > 0 ? 1 : 0)).ToArray();
		}

		/// <summary>
		/// Exact comparison; a NaN never equals its neighbour, but it still emits 0 because neither
		/// sign test holds.
		/// </summary>
		private static bool EffectivelyDifferent(float x, float prev)
		{
			return x != prev; //No threshold applicable as this function returns directions
		}

		/// <summary>
		/// Searches backwards from just before index for the latest non-zero value, returning 0
		/// when there is none or when index is 0.
		/// </summary>
		private static float EnsureNotZero(float[] values, int index)
		{
			if (index == 0)
				return 0;

			for (var i = index - 1; i >= 0; i--)
			{
				var v = values[i];
				if (v != 0)
				{
					return v;
				}
			}

			return 0;
		}

		/// <summary>
		/// Per bar, diffs is series 1 minus series 2, and pctMax gives each diff as a percent of
		/// the largest absolute diff. rate is the bar-to-bar change in the diff as a percent of the
		/// previous series-2 value, rounded to two decimals. Example: diffs 1 then 3 with a
		/// previous series-2 value of 50 give rate 100 * 2 / 50 = 4, and a largest absolute diff of
		/// 4 makes a diff of -2 read -50. Series 2 must be at least as long as series 1.
		/// </summary>
		private static void DiffIndicators(float[] indicatorValues1, float[] indicatorValues2, out float[] diffs, out float[] pctMax, out float[] rate)
		{
			var count = indicatorValues1.Length;

			diffs = new float[count];
			pctMax = new float[count];
			rate = new float[count];

			if (count == 0)
			{
				return;
			}

			// Calculate the diff values
			var maxDiff = 0.0f;
			for (var i = 0; i < count; i++)
			{
				var diff = indicatorValues1[i] - indicatorValues2[i];
				var absDiff = Math.Abs(diff);
				if (absDiff > maxDiff)
				{
					maxDiff = absDiff;
				}

				diffs[i] = diff;
			}

			// Avoid max is 0
			if (maxDiff == 0)
			{
				// When every diff is zero, pctMax and rate stay all zeros.
				return;
			}

			// Calculate the pct max values
			for (var i = 0; i < count; i++)
			{
				pctMax[i] = diffs[i] * 100 / maxDiff;
			}

			// Calculate the rate values
			for (var i = 1; i < count; i++)
			{
				var prevDiff = diffs[i - 1];
				var prevIndicatorValue = indicatorValues2[i - 1];
				// A zero previous value leaves that rate at 0 instead of dividing by zero.
				if (prevIndicatorValue != 0)
				{
					rate[i] = (float)Math.Round(100 * (diffs[i] - prevDiff) / prevIndicatorValue, 2);
				}
			}
		}

		/// <summary>
		/// Reports the current direction of a series and how many steps it has lasted, as
		/// single-element arrays. It walks back from the last value and extends the run until
		/// GetDirection reports a break. A flat latest step reports 3 after a rising run and 4
		/// after a falling one. Example: [1, 2, 3, 3] has a flat last step and then two rises,
		/// giving direction 3 and period 3. Fewer than 3 values leave both outputs 0.
		/// </summary>
		private static void Trend(float[] inputs, out float[] directions, out float[] periods, bool isTrendVolume)
		{
			var count = inputs.Length;

			directions = new float[1];
			periods = new float[1];

			if (count < 3)
			{
				return;
			}

			var i = count - 1;

			// For volume, a final zero value is skipped and the walk starts one bar earlier.
			if (isTrendVolume && inputs[i] == 0)
			{
				i--;
			}

			var currentDirection = GetDirection(inputs[i], inputs[i - 1], TrendDirection.None, out var _);
			var prevDirection = currentDirection;
			var lastDirection = currentDirection;

			var period = 1;
			// Ends after comparing inputs[1] with inputs[0]; lastDirection keeps the first
			// non-flat direction found going back.
			while (--i > 0)
			{
				var direction = GetDirection(inputs[i], inputs[i - 1], prevDirection, out var breaksTrend);
				if (lastDirection == TrendDirection.None && direction != TrendDirection.None)
				{
					lastDirection = direction;
				}
				if (breaksTrend)
					break;
				period++;
				prevDirection = direction;
			}



			if (currentDirection == TrendDirection.None && lastDirection != TrendDirection.None)
			{
				if (lastDirection == TrendDirection.Up)
				{
					directions[0] = 3;
				}
				else
				{
					directions[0] = 4;
				}
			}
			else
			{
				// Otherwise the TrendDirection value itself is written, which also covers a series
				// with no direction at all.
				directions[0] = (int)currentDirection;
			}

			periods[0] = period;
		}

		/// <summary>
		/// Counts how many of the latest values repeat, then compares the earliest value of that
		/// run with the one before it: 1 for higher, 2 for lower, 0 for equal. Example: [4, 5, 5,
		/// 5] gives period 3 and direction 1. Fewer than 3 values leave zeros.
		/// </summary>
		private static void SimpleTrend(float[] inputs, out float[] directions, out float[] periods, bool isTrendVolume)
		{
			var count = inputs.Length;

			directions = new float[1];
			periods = new float[1];

			if (count < 3)
			{
				return;
			}

			var i = count - 1;

			if (isTrendVolume && inputs[i] == 0)
			{
				i--;
			}

			var period = 1;
			// i > 1 keeps i - 1 valid for the final comparison, and the post-decrement runs only
			// after the equality test passes.
			while (i > 1 && inputs[i] == inputs[i - 1] && i-- > 0)
			{
				period++;
			}

			directions[0] = inputs[i] > inputs[i - 1] ? 1 : inputs[i] < inputs[i - 1] ? 2 : 0;
			periods[0] = period;
		}

		/// <summary>
		/// Public overload without the volume rule.
		/// </summary>
		public static void Trend(float[] inputs, out float[] directions, out float[] periods)
		{
			Trend(inputs, out directions, out periods, false);
		}

		/// <summary>
		/// Builds a full direction series, feeding each step's result back in as the previous
		/// direction for the next step; index 0 is 0.
		/// </summary>
		public static void Directions(float[] inputs, out float[] directions)
		{
			var count = inputs.Length;

			directions = new float[count];

			if (count == 0)
			{
				return;
			}

			directions[0] = 0;

			if (count == 1)
			{
				return;
			}

			for (var i = 1; i < count; i++)
			{
				directions[i] = (int)GetDirection(inputs[i], inputs[i - 1], (TrendDirection)(int)directions[i - 1], out var _);
			}
		}

		/// <summary>
		/// Returns Up or Down by comparing val1 with val2, and sets breaksTrend when the result
		/// opposes the previous direction, fresh or not. Equal values after a plain Up or Down
		/// break the run and return None; otherwise the previous direction carries over, so flat
		/// steps extend a None or fresh run.
		/// </summary>
		private static TrendDirection GetDirection(float val1, float val2, TrendDirection previousDirection, out bool breaksTrend)
		{
			if (val1 > val2)
			{
				breaksTrend = previousDirection == TrendDirection.Down || previousDirection == TrendDirection.FreshDown;
				return TrendDirection.Up;
			}

			if (val1 < val2)
			{
				breaksTrend = previousDirection == TrendDirection.Up || previousDirection == TrendDirection.FreshUp;
				return TrendDirection.Down;
			}

			if (previousDirection == TrendDirection.Up || previousDirection == TrendDirection.Down)
			{
				breaksTrend = true;
				return TrendDirection.None;
			}

			breaksTrend = false;
			return previousDirection;
		}

		/// <summary>
		/// Uses the same backward run count as Trend, but compares the two series at each index, so
		/// the direction says which series is on top. A flat latest comparison reports 3 after Up
		/// and 4 otherwise, including when no direction was found. periods and valuesAt are set
		/// only when the walk broke before index 0; valuesAt is inputs1 at the first bar of the
		/// current run. Example: with 10 values and a break at index 6, period is 3 and valuesAt is
		/// inputs1[7].
		/// </summary>
		private static void Cross(float[] inputs1, float[] inputs2, out float[] directions, out float[] periods, out float[] valuesAt)
		{
			var count = inputs1.Count();
			directions = new float[1];
			periods = new float[1];
			valuesAt = new float[1];

			if (count < 2)
			{
				return;
			}

			var i = count - 1;

			// The literal 0 converts to TrendDirection's zero value and serves as the starting
			// direction.
			var currentDirection = GetDirection(inputs1[i], inputs2[i], 0, out var _);
			var prevDirection = currentDirection;
			var lastDirection = currentDirection;

			var period = 1;
			while (--i > 0)
			{
				var direction = GetDirection(inputs1[i], inputs2[i], prevDirection, out var breaksTrend);
				if (lastDirection == TrendDirection.None && direction != TrendDirection.None)
				{
					lastDirection = direction;
				}
				if (breaksTrend)
					break;
				period++;
				prevDirection = direction;
			}

			if (currentDirection == TrendDirection.None)
			{
				if (lastDirection == TrendDirection.Up)
				{
					directions[0] = 3;
				}
				else
				{
					directions[0] = 4;
				}
			}
			else
			{
				directions[0] = (int)currentDirection;
			}

			if (i > 0)
			{
				//Found previous date of valuesAt
				periods[0] = period;
				var intervalIndex = count - period;
				if (intervalIndex >= 0)
				{
					valuesAt[0] = inputs1[intervalIndex];
				}
				else
				{
					valuesAt[0] = float.NaN;
				}
			}
			else
			{
				// A run reaching back to the first comparison has no known start, so both outputs
				// are NaN.
				periods[0] = float.NaN;
				valuesAt[0] = float.NaN;
			}
		}

		/// <summary>
		/// Percentage change against the value periodsBack steps earlier, so 100 to 105 gives 5.
		/// The first periodsBack entries stay 0, a zero base gives NaN, and fewer than 2 values
		/// leave all zeros.
		/// </summary>
		public static void Gain(float[] inputs, int periodsBack, out float[] gains)
		{
			var count = inputs.Length;

			gains = new float[inputs.Length];

			if (count < 2)
			{
				return;
			}

			for (var i = periodsBack; i < count; i++)
			{
				var current = inputs[i];
				var old = inputs[i - periodsBack];
				gains[i] = old == 0 ? float.NaN : (((current - old) * 100) / old);
			}
		}

		/// <summary>
		/// Uses the backward run count of Cross with the three-series GetDirection, where the short
		/// series must be above or below both others. Mixed readings turn the run into its fresh
		/// form without breaking it, so periods includes them.
		/// </summary>
		private static void TripleCrossover(float[] inputs1, float[] inputs2, float[] inputs3, out float[] directions, out float[] periods, out float[] valuesAt)
		{
			var count = inputs1.Length;
			directions = new float[1];
			periods = new float[1];
			valuesAt = new float[1];

			if (count < 2)
			{
				return;
			}

			var i = count - 1;

			var currentDirection = GetDirection(inputs1[i], inputs2[i], inputs3[i], 0, out var _);
			var prevDirection = currentDirection;
			var lastDirection = currentDirection;

			var period = 1;
			while (--i > 0)
			{
				var direction = GetDirection(inputs1[i], inputs2[i], inputs3[i], prevDirection, out var breaksTrend);
				if (lastDirection == TrendDirection.None && direction != TrendDirection.None)
				{
					lastDirection = direction;
				}
				if (breaksTrend)
					break;
				period++;
				prevDirection = direction;
			}

			if (currentDirection == TrendDirection.None)
			{
				if (lastDirection == TrendDirection.Up)
				{
					directions[0] = 3;
				}
				else
				{
					directions[0] = 4;
				}
			}
			else
			{
				directions[0] = (int)currentDirection;
			}

			if (i > 0)
			{
				//Found previous date of valuesAt
				periods[0] = period;
				var intervalIndex = count - period;
				if (intervalIndex >= 0)
				{
					valuesAt[0] = inputs1[intervalIndex];
				}
				else
				{
					valuesAt[0] = float.NaN;
				}
			}
			else
			{
				// No break was found in the data, so the run start is unknown.
				periods[0] = float.NaN;
				valuesAt[0] = float.NaN;
			}
		}

		/// <summary>
		/// Scans at most the last 100 bars forward and records the latest switch into Up (short
		/// above both others) or Down (short below both). Mixed readings keep the current state.
		/// With no switch, periods and valuesAt stay NaN and the direction is None's value.
		/// </summary>
		private static void TripleCrossoverVP(float[] inputs1, float[] inputs2, float[] inputs3, out float[] directions, out float[] periods, out float[] valuesAt)
		{
			var count = inputs1.Length;
			directions = new float[1];
			periods = new[] {float.NaN};
			valuesAt = new[] {float.NaN};

			if (count < 2)
			{
				return;
			}

			var start = Math.Max(count - 100, 0);

			var state = TrendDirection.None;
			for (var i = start; i < count; i++)
			{
                var valueAt1 = inputs1.ElementAtOrDefault(i);
                var valueAt2 = inputs2.ElementAtOrDefault(i);
                var valueAt3 = inputs3.ElementAtOrDefault(i);

				if (valueAt1 == double.MinValue || valueAt2 == double.MinValue || valueAt3 == double.MinValue)
					continue;

                // Uptrend
				if (valueAt1 > valueAt2 && valueAt1 > valueAt3)
				{
					if (state != TrendDirection.Up)
					{
						state = TrendDirection.Up;
						// count - i counts from the switch bar through the last bar; a switch at
						// index 45 of 50 gives 5.
						periods[0] = count - i;
						valuesAt[0] = valueAt1;
					}
					continue;
				}

                // Downtrend
                if (valueAt1 < valueAt2 && valueAt1 < valueAt3)
                {
                    if (state != TrendDirection.Down)
                    {
                        state = TrendDirection.Down;
                        periods[0] = count - i;
                        valuesAt[0] = valueAt1;
                    }
                }
            }

            directions[0] = (int)state;
		}

		/// <summary>
		/// Up when the short value is above both others and Down when below both, with breaksTrend
		/// set on a reversal. Any other mix never breaks: None stays None, a down run becomes
		/// FreshDown, and anything else becomes FreshUp.
		/// </summary>
		private static TrendDirection GetDirection(float valShort, float valMedium, float valLong, TrendDirection previousDirection, out bool breaksTrend)
		{
			if (valShort > valMedium && valShort > valLong)
			{
				breaksTrend = (previousDirection == TrendDirection.Down ||
							   previousDirection == TrendDirection.FreshDown);
				return TrendDirection.Up;
			}

			if (valShort < valMedium && valShort < valLong)
			{
				breaksTrend = (previousDirection == TrendDirection.Up ||
							   previousDirection == TrendDirection.FreshUp);
				return TrendDirection.Down;
			}

			breaksTrend = false;
			if (previousDirection == TrendDirection.None)
				return TrendDirection.None;

			if (previousDirection == TrendDirection.Down || previousDirection == TrendDirection.FreshDown)
				return TrendDirection.FreshDown;

			return TrendDirection.FreshUp;
		}

		/// <summary>
		/// Looks only at the last bar: 1 when the predicted low is under the actual low, plus 2
		/// when the predicted high is over the actual high, so 3 means the prediction spans the
		/// bar. A null input or an empty series gives 0. The other arrays must be at least as long
		/// as phigh.
		/// </summary>
		private static void PredictedRangeTrend(float[] phigh, float[] high, float[] plow, float[] low, out float[] values)
		{
			values = new float[1];

			if (phigh == null || high == null || plow == null || low == null)
			{
				return;
			}

			var count = phigh.Length;

			if (count < 1)
			{
				return;
			}

			var i = count - 1;

			var lowResult = plow[i] < low[i] ? 1 : 0;
			var highResult = phigh[i] > high[i] ? 2 : 0;

			values[0] = lowResult + highResult;
		}

		/// <summary>
		/// Chosen by Evaluate from the client version; V1 ranks by level only, and V2 also by
		/// momentum.
		/// </summary>
		enum AICoreStrengthVersion
		{
			V1,
			V2
		}

		/// <summary>
		/// Copies the two series into per-bar bands. values3 and values6 always hold the first
		/// series, values4 the lower of the two and values5 the higher. pmaROC and amaROC are 100
		/// times CalculateRateOfChange from the previous bar, and 0 on the first bar. Series 2 must
		/// be at least as long as series 1.
		/// </summary>
		private static void TradeShark(float[] indicatorValues1, float[] indicatorValues2, out float[] values1, out float[] values2, out float[] values3, out float[] values4, out float[] values5, out float[] values6, out float[] pmaROC, out float[] amaROC)
		{
			var count = indicatorValues1.Length;
			values1 = new float[count];
			values2 = new float[count];
			values3 = new float[count];
			values4 = new float[count];
			values5 = new float[count];
			values6 = new float[count];
			pmaROC = new float[count];
			amaROC = new float[count];

			var prevPma = 0f;
			var prevAma = 0f;
			for (var i = 0; i < count; i++)
			{
				var pma = indicatorValues1[i];
				var ama = indicatorValues2[i];

				values1[i] = pma;
				values2[i] = ama;
				if (pma >= ama)
				{
					values3[i] = pma;
					values4[i] = ama;
					values5[i] = pma;
					values6[i] = pma;
				}
				else
				{
					values3[i] = pma;
					values4[i] = pma;
					values5[i] = ama;
					values6[i] = pma;
				}

				if (i == 0)
				{
					pmaROC[i] = 0;
					amaROC[i] = 0;
				}
				else
				{
					pmaROC[i] = 100f * FastMathHelper.CalculateRateOfChange(prevPma, pma);
					amaROC[i] = 100f * FastMathHelper.CalculateRateOfChange(prevAma, ama);
				}

				prevPma = pma;
				prevAma = ama;
			}
		}

		/// <summary>
		/// Returns copies made by Array.Clone; because float is a value type, the outputs share no
		/// storage with the inputs.
		/// </summary>
		private static void TripleCross(float[] inputs1, float[] inputs2, float[] inputs3, out float[] outputs1, out float[] outputs2, out float[] outputs3)
		{
			outputs1 = (float[]) inputs1.Clone();
			outputs2 = (float[]) inputs2.Clone();
			outputs3 = (float[]) inputs3.Clone();
		}
	}
}
