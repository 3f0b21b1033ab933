/*
 * Turns an indicator definition and price bars into per-bar series (float[][]) plus an optional
 * extra object, such as found patterns or source data. Calculate is the entry point. Compound
 * formulas are unpacked into indicator/item pairs, each indicator is computed by recursing into
 * Calculate, and the chosen items are combined. Other indicators go first to HandleSpecialCases,
 * which handles by abbreviation the ones that need market, seasonal, COT, sentiment or pattern
 * data; the rest are evaluated from their translated formula. Many special cases call Calculate
 * again for helper indicators obtained through getIndicator. The shared state is a lock-guarded
 * static cache of index bars and the IsThreeStateNeuralX switch.
 */
using DataModel;
using Shared;
using Shared.Code.Predictive;
using Shared.TODataService;
using Slps;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utility.Helpers;
using Utility.Logging;
using TaldaDex.Code.Predictive;
using AISentiment = TaldaDex.Code.Predictive.AISentiment;
using ChartPatterns = TaldaDex.Code.ChartPatterns;
using HeikinAshiCalculationParameters = TaldaDex.Code.HeikinAshiCalculationParameters;
using Heikinashi = TaldaDex.Code.Heikinashi;
using ZigZagHarmonicPatterns = TaldaDex.Code.ZigZagHarmonicPatterns;

namespace BusinessServer
{
    public static class CalculateIndicator
    {
        /// <summary>
        /// Keyed by index symbol Id; each entry remembers the requested date range and the bars
        /// fetched for it. Only GetIndexBars touches it, under syncGetBars. Nothing in this class
        /// removes entries, so it holds one range per index symbol for the life of the process.
        /// </summary>
        private static Dictionary<long, RetrievedBars> indexBarsCache = new Dictionary<long, RetrievedBars>();
        /// <summary>
        /// Lock object for indexBarsCache; Dictionary is not thread-safe, so every read and write
        /// of the cache goes through this lock.
        /// </summary>
        private static readonly object syncGetBars = new object();

        /// <summary>
        /// Abbreviation that may appear in a compound formula in place of a real indicator;
        /// Calculate swaps it for TCrossShort before looking the indicator up.
        /// </summary>
        public static readonly string TripleCrossPlaceHolderAbbreviation = "TCDummy";

        /// <summary>
        /// When false, UnpackCompoundFormula remaps the item options of NeuralX references (0 to 3
        /// and 1 to 4); when true, the options are used as written.
        /// </summary>
        public static bool IsThreeStateNeuralX { get; set; }

        /// <summary>
        /// Returns the per-item series and an optional extra object, or (null, null) when pbars is
        /// empty or the indicator is missing or not allowed. bars is used only by the compound
        /// path, as the series handed to ComputeCompoundFormulaValues; every sub-indicator and the
        /// simple path use pbars. lastOnly shrinks results through
        /// FastMathPredictive.ConvertToLastOnly. Sub-calculations here run with lastOnly false so
        /// that item arrays can be combined bar by bar.
        /// </summary>
        public static (float[][], object)
            Calculate(IList<IBar> bars,
                      Symbol symbol,
                      bool everydayTrading,
                      IList<IBar> pbars,
                      IList<IBar> futureBars,
                      Indicator indicator,
                      bool lastOnly,
                      Func<string, Indicator> getIndicator,
                      object extraData)
        {
            #region check validity of parameters
            // Empty or null primary bars leave nothing to compute. pbars[0] is read just below, so
            // this check has to stay first.
            if (pbars.IsNone())
                return (null, null);
            // A missing indicator gives (null, null); PopulateInputs and GetIndicatorValues rely
            // on this when getIndicator returns null.
            if (indicator == null)
                return (null, null);
            // Predictive indicators run only on a primary bar duration; VerifiedSeasonal and
            // predicted-true-range indicators are exempt and may run on any duration.
            if (indicator.IsPredictive &&
                !indicator.Abbreviation.IsSame("VerifiedSeasonal") &&
                !pbars[0].Duration.IsPrimaryDuration() &&
                !indicator.IsPredictedTrueRange())
            {
                return (null, null);
            }
            #endregion

            // AISentiment is flagged as compound but has its own code in HandleSpecialCases, so it
            // is routed to the simple path.
            if (indicator.IsCompoundIndicator && !indicator.IsAISentiment)
            {
                string formula = indicator.Formula;
                // The bare one-item NeuralX trend formula is widened to also request NeuralX item
                // 3. With IsThreeStateNeuralX false, UnpackCompoundFormula then maps the options 0
                // and 3 to 3 and 3, so both entries read item 3; with it true they read items 0
                // and 3.
                if (formula.IsSame("Trend(NeuralX,0)"))
                {
                    formula = "Trend(NeuralX,0,NeuralX,3)";
                }
                // Splits, for example, "Compound(RSI,0,MACD,2)" into the function "Compound", the
                // indicators [RSI, MACD] and the item indexes [0, 2]; indicators[i] and options[i]
                // stay paired by position.
                var (function, indicators, options) = UnpackCompoundFormula(formula);
                int length = indicators.Length;
                float[][] cindicatorValues = new float[length][];
                // Per-call memo keyed by indicator ID, so an indicator referenced several times in
                // one formula, like NeuralX twice above, is computed only once.
                var customIndicatorsResult =
                    new Dictionary<long, (float[][], object)>();
                for (int i = 0; i < length; i++)
                {
                    string indicatorAbbr = indicators[i];
                    if (indicatorAbbr == TripleCrossPlaceHolderAbbreviation)
                        indicatorAbbr = "TCrossShort";
                    Indicator actualIndicator = getIndicator(indicatorAbbr);
                    // A failed lookup gets a second try through the IndicatorManager singleton
                    // only when the compound indicator has a gauge. Otherwise, or if that also
                    // fails, the slot is skipped and cindicatorValues[i] stays null.
                    if (actualIndicator == null)
                    {
                        // some indicators do not have a mapped indicator in the cloud
                        // however it is supports in the charts and thru the indicator manager
                        if (!indicator.HasGauge())
                            continue;

                        actualIndicator = ThreadsafeSingleton<IndicatorManager>.Instance
                            .GetIndicator(indicatorAbbr);
                        if (actualIndicator == null)
                            continue;
                    }

                    if (!customIndicatorsResult.TryGetValue(
                        actualIndicator.ID, out (float[][] Values, object ExtraData) result))
                    {
                        // Recursion, since the sub-indicator may itself be compound. pbars is
                        // passed for both bar arguments and lastOnly is false, because the
                        // selected item array must cover every bar.
                        result = Calculate(pbars,
                                           symbol,
                                           everydayTrading,
                                           pbars,
                                           futureBars,
                                           actualIndicator,
                                           false,
                                           getIndicator,
                                           extraData);
                        customIndicatorsResult.Add(actualIndicator.ID, result);
                    }

                    // Picks one item series from the sub-result. A null Values yields a null slot,
                    // while an item index past the end of Values throws.
                    int itemIndex = options[i];
                    cindicatorValues[i] = result.Values?[itemIndex];
                }
                // "Compound" returns the selected item series side by side, trimmed by
                // ConvertToLastOnly when requested, and no extra object.
                if (function == "Compound")
                    return (lastOnly ? FastMathPredictive.ConvertToLastOnly(cindicatorValues) : cindicatorValues, null);

                // Other functions are combined by FastMathPredictive. lastOnly and extraData
                // travel inside CalcOptions, and the indicator's parameter lookup is passed so the
                // function can read its own settings.
                var calcOptions = new CalcOptions
                {
                    UseVPCalculations = true,
                    LastOnly = lastOnly,
                    ExtraData = extraData
                };
                var (values, extra) =
                    FastMathPredictive.ComputeCompoundFormulaValues(bars,
                                                                    indicators,
                                                                    indicator.Abbreviation,
                                                                    function,
                                                                    cindicatorValues,
                                                                    indicator.GetParameterStringValue,
                                                                    calcOptions);
                return (values, extra);
            }
            else
            {
                // Covers non-compound indicators and AISentiment.
                return CalculateSimpleIndicator(symbol,
                                            everydayTrading,
                                            pbars,
                                            futureBars,
                                            indicator,
                                            lastOnly,
                                            getIndicator,
                                            extraData);
            }
        }

        /// <summary>
        /// Tries the abbreviation-specific code first. If HandleSpecialCases declines, it evaluates
        /// TranslatedFormula with each indicator item's abbreviation bound to that item's
        /// ConstantValue. The formula path returns no extra object.
        /// </summary>
        private static (float[][], object)
            CalculateSimpleIndicator(Symbol symbol,
                                     bool everydayTrading,
                                     IList<IBar> pbars,
                                     IList<IBar> futureBars,
                                     Indicator indicator,
                                     bool lastOnly,
                                     Func<string, Indicator> getIndicator,
                                     object extraData)
        {
            var (handled, values, extra) = HandleSpecialCases(symbol,
                                            everydayTrading,
                                            pbars,
                                            futureBars,
                                            indicator,
                                            lastOnly,
                                            getIndicator,
                                            extraData);
            if (handled)
            {
                return (values, extra);
            }
            // Each indicator item contributes its abbreviation and ConstantValue, which the
            // formula evaluator uses to resolve those names inside TranslatedFormula.
            IEnumerable<(string name, float value)> mapping =
                            indicator.GetIndicatorItems().Select(ii => (ii.Abbreviation, ii.ConstantValue));
            return (FastMathPredictive.ComputeFormulaValues(everydayTrading,
                                                            pbars,
                                                            futureBars,
                                                            indicator.TranslatedFormula,
                                                            mapping,
                                                            new CalcOptions
                                                            {
                                                                LastOnly = lastOnly,
                                                                ExtraData = extraData
                                                            }),
                    null);
        }

        /// <summary>
        /// Returns handled = true with the computed series, possibly null, for the abbreviations it
        /// knows, and handled = false so that the caller falls back to the formula. Cases that
        /// leave the switch with break get ConvertToLastOnly at the end when lastOnly is set and
        /// values is not null. The RVCycle case returns early and passes lastOnly into the formula
        /// evaluator instead. The RVTimeOsc case returns false after setting its tag.
        /// </summary>
        private static (bool handled, float[][] result, object extra)
            HandleSpecialCases(Symbol symbol,
                                            bool everydayTrading,
                                            IList<IBar> pbars,
                                            IList<IBar> futureBars,
                                            Indicator indicator,
                                            bool lastOnly,
                                            Func<string, Indicator> getIndicator,
                                            object extraData)
        {
            float[][] values = null;
            object extra = null;
            switch (indicator.Abbreviation)
            {
                // Not a per-bar series: a single one-element array holding 1 when the symbol's
                // market has the HasDividends flag, and 0 otherwise, including when the market is
                // not found.
                case "Dividend":
                    {
                        var market = DataMgr.Instance.GetComplexMarketById(symbol.MarketId);
                        values = new float[1][];
                        bool hasDividends = market != null && ((MarketFlags)market.Flags).HasFlag(MarketFlags.HasDividends);
                        values[0] = hasDividends ? 1f.AsArray() : 0f.AsArray();
                    }
                    break;
                // The strike prices go out as the extra object. values is a one-element NaN
                // placeholder when something was found, and null when nothing was.
                case "StrikePrices":
                    extra = StrikePrices.Calculate(symbol, pbars);
                    values = extra != null ? new[] { new[] { float.NaN } } : null;
                    break;
                // The first formula argument selects the COT column. The result is resized to four
                // series and slot 3 is overwritten with close prices. If GetCOTData returns null,
                // Array.Resize creates a new four-slot array, so only the closes are set.
                case "COT":
                    var (_, cotArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    int columnNumber = Convert.ToInt32(cotArgs[0]);
                    values = BusinessMgr.Instance
                        .GetCOTData(symbol, pbars, columnNumber);

                    float[] prices = FastMathPredictive.BarFieldToArray(pbars, BarField.Close);
                    Array.Resize(ref values, 4);
                    values[3] = prices;
                    break;
                // Keeps only the buy and sell average-rank series (slots 2 and 3) of
                // GetSeasonalStrengthData; the return series and the price projection are dropped.
                case "SeasonalRank":
                    {
                        float[][] data = GetSeasonalStrengthData(symbol, pbars);
                        values = new float[2][];
                        values[0] = data[2];
                        values[1] = data[3];
                    }
                    break;
                // Reads fixed column 1 of the COT data, unlike the COT case, which reads the
                // column from the formula.
                case "COT_SmallSpec":
                    values = BusinessMgr.Instance
                        .GetCOTData(symbol, pbars, 1);
                    break;
                // One more COT index value than the period is requested, for example 27 values for
                // a period of 26.
                case "WilCOTIndex":
                    var (_, cotIndexArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    int period = Convert.ToInt32(cotIndexArgs[0]);
                    values = Williams.COTIndex(pbars,
                                               period,
                                               BusinessMgr.Instance
                                                .GetCOTIndexData(symbol, pbars, period + 1));
                    break;
                // Both share one lookup; CalculateSeasonal picks the index or price mapping by
                // abbreviation. A lookback under one year gives null rather than throwing.
                case "SeasonalIndex":
                case "SeasonalPrice":
                    var (_, seasonalArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    int lookbackYears = Convert.ToInt32(seasonalArgs[0]);

                    if (lookbackYears >= 1)
                        values = CalculateSeasonal(symbol, pbars, futureBars, indicator, lookbackYears);
                    else
                        values = null;
                    break;
                // The arguments are lookback years, lookback and detrend flag, in that order.
                // Fewer than four lookback years yields null, which is stricter than the one-year
                // minimum that CalculateWilliamsSeasonal itself checks.
                case "WilSeasonal":
                case "WilSeasonalAdjP":
                    var (_, wilSeasonalArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);

                    int wilLookbackYears = Convert.ToInt32(wilSeasonalArgs[0]);
                    int wilLookBack = Convert.ToInt32(wilSeasonalArgs[1]);
                    bool useDetrend = Convert.ToBoolean(wilSeasonalArgs[2]);
                    if (wilLookbackYears > 3)
                        values = CalculateWilliamsSeasonal(symbol, pbars, futureBars, indicator,  wilLookbackYears, wilLookBack, useDetrend);
                    else
                        values = null;
                    break;

                // The first argument is the symbol ID of the comparison series. Its bars are
                // fetched over the same duration and date range as pbars and aligned bar for bar
                // with GetMatchingBars before Williams.WillVal runs. An unknown ID gives null,
                // while a failed fetch throws from GetSymbolBars.
                case "WilVal":
                    var (_, wilValArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    Symbol sp500 = GetSymbol(Convert.ToInt64(wilValArgs[0]));
                    if (sp500 == null)
                    {
                        values = null;
                        break;
                    }
                    var sp500Bars = GetSymbolBars(sp500, pbars[0].Duration, pbars[0].StartTime, pbars[pbars.Count - 1].StartTime);
                    var sp500BarsForPbars = BarHelper.GetMatchingBars(pbars, sp500Bars.ToList());
                    values = new float[1][];
                    values[0] = Williams.WillVal(pbars, sp500BarsForPbars);
                    break;

                // Uses COT column 1 as the input series, with the period count taken from the
                // formula. No COT data gives null.
                case "WilCo":
                    var (_, wilCoArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    int wilCoPeriods = Convert.ToInt32(wilCoArgs[0]);
                    float[][] lcsData = BusinessMgr.Instance.GetCOTData(symbol, pbars, 1);
                    if (lcsData == null)
                    {
                        values = null;
                        break;
                    }
                    values = new float[1][];
                    values[0] = Williams.WillCo(pbars, lcsData[0], wilCoPeriods);
                    break;
                // Like WilVal, except that the comparison bars are fetched from a fixed start date
                // up to the last bar rather than from the first bar of pbars. They are then
                // aligned to pbars before Williams.ADLine runs.
                case "ADNASDAQ":
                case "ADNYSE":
                    var (_, adArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    Symbol adSymbol = GetSymbol(Convert.ToInt64(adArgs[0]));
                    if (adSymbol == null)
                    {
                        values = null;
                        break;
                    }
                    var adBars = GetSymbolBars(adSymbol,
                                                pbars.First().Duration,
                                                new DateTime(year: 2012, month: 1, day: 3),
                                                pbars[pbars.Count - 1].StartTime);
                    var adRecords = BarHelper.GetMatchingBars(pbars, adBars.ToList());
                    values = new float[1][];
                    values[0] = Williams.ADLine(pbars, adRecords);
                    break;
                // Evaluates the formula here instead of falling back, so that the RVCycleD item
                // heading and tag can be rewritten from series 2. Returning directly skips the
                // ConvertToLastOnly step at the end of the method; lastOnly is applied through
                // CalcOptions instead.
                case "RVCycle":
                    values = FastMathPredictive.ComputeFormulaValues(everydayTrading,
                                                                     pbars,
                                                                     futureBars,
                                                                     indicator.TranslatedFormula,
                                                                     null,
                                                                     new CalcOptions
                                                                     {
                                                                         LastOnly = lastOnly,
                                                                         ExtraData = extraData
                                                                     });
                    // update the tag/tooltip
                    if (values[2].Any(x => !float.IsNaN(x)))
                    {
                        var item = indicator.GetIndicatorItems()
                                            .FirstOrDefault(i =>
                                            i.Abbreviation == "RVCycleD");
                        if (item != null)
                        {
                            // Keeps only the heading text before the first tab, which strips a tag
                            // appended by an earlier run, so repeated calculations do not stack
                            // tags.
                            item.Heading = item.Heading.Split('\t')[0];
                            item.Tag = null;
                            if (!double.IsNaN(values[2][0]) && !double.IsNaN(values[2][1]))
                            {
                                // values[2][0] becomes a count as (v + 1) * 2. For example, v = 4
                                // gives 10, and with values[2][1] = 0.87 the tag reads "(9-11 at
                                // 0.87)". Counts of 2 or less, meaning v at or below 0, show "(No
                                // Dominant)".
                                float count = (values[2][0] + 1) * 2;
                                string tag;
                                if (count > 2)
                                    tag = $"({count - 1}-{count + 1} at {values[2][1]:F2})";
                                else
                                    tag = "(No Dominant)";
                                item.Tag = tag;
                                item.Heading = $"{item.Heading}\t\n{tag}";
                            }
                        }
                    }
                    return (true, values, null);
                // Only sets the tag shown for the RVTimeOsc item, then returns handled = false so
                // the caller still evaluates the formula. A negative Periods value takes the cycle
                // from series 4 of a float[][] passed as extraData, when that cycle is at least 4.
                // The absolute value is what gets shown: Periods -14 with a cycle of 20 shows "(20
                // days cycle)", and with a cycle of 3 shows "(14 days cycle)".
                case "RVTimeOsc":
                    string periodsValue = indicator.GetIndicatorParameters()?
                                          .FirstOrDefault(p => p.Name == "Periods")?
                                          .ParameterValue;
                    int oscPeriod = periodsValue.ToInt(0);
                    if (oscPeriod < 0)
                    {
                        if (extraData is float[][] results)
                        {
                            var cycleData = results?.ElementAtOrDefault(4);
                            int cycle = (int)(cycleData?.ElementAtOrDefault(0) ?? 0);
                            if (cycle >= 4)
                                oscPeriod = cycle;
                        }
                    }
                    oscPeriod = Math.Abs(oscPeriod);
                    var oscItem = indicator.GetIndicatorItems()
                                           .FirstOrDefault(i =>
                                              i.Abbreviation == "RVTimeOsc");
                    if (oscItem != null)
                    {
                        oscItem.Tag = null;
                        string tag = $"({oscPeriod} days cycle)";
                        oscItem.Tag = tag;
                    }
                    return (false, null, null);
                // Returns the aligned close prices of the symbol given by the first formula
                // argument, over pbars' duration and date range. An unknown ID gives null.
                case "VIXETF":
                case "InvVIXETF":
                    var (_, vixArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    Symbol vix = GetSymbol(Convert.ToInt64(vixArgs[0]));
                    if (vix == null)
                    {
                        values = null;
                        break;
                    }
                    var vixBars = GetSymbolBars(vix, pbars[0].Duration, pbars[0].StartTime, pbars[pbars.Count - 1].StartTime);
                    var vixRecords = BarHelper.GetMatchingBars(pbars, vixBars.ToList());
                    values = new float[1][];
                    values[0] = vixRecords.Select(b => b.Close).ToArray();
                    break;
                case "PriceGainCmp":
                    values = PriceGainComparer.Calculate(pbars, symbol, indicator);
                    break;
                // Argument 1 is the sector symbol ID. Arguments 2 and 0 go to
                // SectorFlow.SectorFlowIndicator together with the abbreviation, so one call
                // serves both abbreviations.
                case "SectorFlowRS":
                case "SectorFlowMom":
                    var (_, sectorArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    Symbol sector = GetSymbol(Convert.ToInt64(sectorArgs[1]));
                    if (sector == null)
                    {
                        values = null;
                        break;
                    }
                    var sectorBars = GetSymbolBars(sector, pbars[0].Duration, pbars[0].StartTime, pbars[pbars.Count - 1].StartTime);
                    var sectorRecords = BarHelper.GetMatchingBars(pbars, sectorBars.ToList());
                    values = new float[1][];
                    values[0] = SectorFlow.SectorFlowIndicator(indicator.Abbreviation,
                                                               Convert.ToInt32(sectorArgs[2]),
                                                               pbars,
                                                               sectorRecords,
                                                               Convert.ToInt32(sectorArgs[0]));
                    break;
                case "IVTrend":
                    var (_, ivTrendArgs, _, _) =
                        FastMathHelper.ParseFormula(indicator.TranslatedFormula);
                    // CalculateIVTrend throws when the business manager is offline, instead of
                    // returning null.
                    values = CalculateIVTrend(symbol, pbars);
                    break;
                case "BullBearGauge":
                    {
                        // CorrelationPeriod falls back to OneYear when the parameter is missing.
                        var correlationPeriod = indicator.GetIndicatorParameters()?
                                                    .FirstOrDefault(p => p.Name.IsSame("CorrelationPeriod"))?.ParameterValue
                                                    .ParseEnum(CorrelationPeriod.OneYear)
                                                    ?? CorrelationPeriod.OneYear;
                        var criteria = indicator.GetParameterValue<BullBearCriteria>("BullBearCriteria",
                                                                                     BullBearCriteria.None);
                        var bullBear = BusinessMgr.Instance.GetBullBearGaugeData((int)symbol.Id,
                                                                                 correlationPeriod,
                                                                                 criteria);
                        values = null;
                        if (bullBear != null)
                        {
                            // History is keyed by date, and ToDictionary throws if two entries
                            // share a date. The dictionary is also returned as the extra object.
                            var historyByDate = bullBear.History.ToDictionary(h => h.Date);
                            extra = historyByDate;
                            if (historyByDate.Keys.IsNone())
                            {
                                // no right data is available
                                ValueHelper.AsArray(float.NaN, pbars.Count);
                            }

                            // For each bar, sums sign(correlation × value) over the correlated
                            // markets and scales the result as sign(sum) × (50 + 50 × |sum| /
                            // count). Three markets with signs +1, +1, -1 give a sum of 1 and a
                            // score of 66.7. All three positive give 100, and a zero sum gives 0.
                            // A bar with no history entry gets sum -1 and count -1, so -100,
                            // before the padding below.
                            var fullResults = pbars.Select(b => historyByDate.ItemWithKeyOrDefault(b.StartTime))
                                                   .Select(hi => (hi?.CorrelatedMarketValues.Sum(v => Math.Sign(v.Correlation * v.Value)) ?? -1,
                                                                  hi?.CorrelatedMarketValues.Length ?? -1))
                                                   .ToList()
                                                   .Select(dv => Math.Sign(dv.Item1) *
                                                                (50 + 50 * Math.Abs(1f * dv.Item1 / dv.Item2)))
                                                   .ToArray();

                            // select only the needed data
                            var nanPadding = ValueHelper.AsArray(float.NaN, Math.Max(0, pbars.Count - historyByDate.Keys.Count));
                            // Only the last N bars, N being the number of history dates, keep
                            // scores; earlier bars are replaced by NaN. If there are more history
                            // dates than bars, no NaN padding is added.
                            var neededResults = fullResults.TakeLast(historyByDate.Keys.Count).ToArray();
                            var all = nanPadding.Concat(neededResults).ToArray();
                            values = new float[1][];
                            values[0] = all;
                        }
                    }
                    break;
                // Six output series filled by AIEarlyDetection, in the order downDetection,
                // upDetection, mDiff, lDiff, pma, ama.
                case "AIEarlyDetection":
                    // Resolves the sensitivity preset or the custom parameters into the eleven
                    // detection settings.
                    PrepareEarlyDetectionParameters(indicator,
                                                    out TrendLength trendLength,
                                                    out bool allowOverlap,
                                                    out int threshold,
                                                    out bool startInConfirmation,
                                                    out bool rsiCriteria,
                                                    out int rsiLevel,
                                                    out bool weakConfirm,
                                                    out int checkTrendDays,
                                                    out int breakDetectionDays,
                                                    out bool tripleCross,
                                                    out int daysInTrend);
                    values = new float[6][];
                    AIEarlyDetection(pbars,
                                     symbol,
                                     everydayTrading,
                                     trendLength,
                                     allowOverlap,
                                     threshold,
                                     startInConfirmation,
                                     rsiCriteria,
                                     rsiLevel,
                                     weakConfirm,
                                     checkTrendDays,
                                     breakDetectionDays,
                                     getIndicator,
                                     tripleCross,
                                     daysInTrend,
                                     out values[0],
                                     out values[1],
                                     out values[2],
                                     out values[3],
                                     out values[4],
                                     out values[5]);
                    break;
                // Series 0 is the expected return and series 1 the correlation, both sized to
                // pbars plus futureBars. LookAheadDays defaults to 30.
                case "AIOutlook":
                    {
                        values = new float[2][];
                        int lookAheadDays = indicator.GetIndicatorParameters()?
                            .FirstOrDefault(p => p.Name.IsSame("LookAheadDays"))
                            ?.ParameterValue.To<int>(30) ?? 30;
                        AIOutlookGauge(symbol, pbars, futureBars, lookAheadDays,
                            out values[0], out values[1]);
                        break;
                    }
                // The plotted series is just the close prices; the patterns are the real result
                // and go out as the extra object. Patterns from every period in the AllPeriods
                // parameter are gathered, duplicates across periods are removed with
                // HarmonicPatternComparer, and the rest are sorted by bar index.
                case "HarmonicPatterns":
                    values = new float[1][];
                    values[0] = pbars?.Select(b => b.Close).ToArray();
                    bool findGartley = indicator.GetBooleanParameterValue("FindGartley");
                    bool findCrab = indicator.GetBooleanParameterValue("FindCrab");
                    bool findDeepCrab = indicator.GetBooleanParameterValue("FindDeepCrab");
                    bool findBat = indicator.GetBooleanParameterValue("FindBat");
                    bool findButterfly = indicator.GetBooleanParameterValue("FindButterfly");
                    bool findShark = indicator.GetBooleanParameterValue("FindShark");
                    bool findCypher = indicator.GetBooleanParameterValue("FindCypher");
                    bool findThreeDrives = indicator.GetBooleanParameterValue("FindThreeDrives");
                    bool findFiveZero = indicator.GetBooleanParameterValue("FindFiveZero");
                    bool findAbcd = indicator.GetBooleanParameterValue("FindAbcd");
                    bool findAbeqcd = indicator.GetBooleanParameterValue("FindAbEqCd");
                    bool findAbcdExt = indicator.GetBooleanParameterValue("FindAbcdExt");
                    bool findDoubleTopBottom = indicator.GetBooleanParameterValue("FindDoubleTopBottom");

                    var harmonics = new List<ZigZagHarmonicPatterns.HarmonicPattern>();
                    TaldaDex.Code.BarVector barVector = new TaldaDex.Code.BarVector(pbars, futureBars);
                    var allPeriods = ZigZagHarmonicPatterns.GetAllPeriods(indicator.GetParameterValue<string>("AllPeriods"));
                    foreach (int harmonicPeriod in allPeriods)
                    {
                        harmonics.AddRange(ZigZagHarmonicPatterns.HarmonicPatterns(
                            barVector,
                            harmonicPeriod,
                            findGartley,
                            findCrab,
                            findDeepCrab,
                            findBat,
                            findButterfly,
                            findShark,
                            findCypher,
                            findThreeDrives,
                            findFiveZero,
                            findAbcd,
                            findAbeqcd,
                            findAbcdExt,
                            findDoubleTopBottom));
                    }
                    extra = harmonics.Distinct(new ZigZagHarmonicPatterns.HarmonicPatternComparer())
                                     .OrderBy(hp => hp.BarIndex)
                                     .ToList();
                    break;
                // Close prices again serve as the plotted series. A
                // CandlestickPatternsCalculationExtraData passed as extraData supplies the
                // confidence filter; otherwise every pattern passes. Periods defaults to 50.
                case "CandlestickPatterns":
                    values = new float[1][];
                    values[0] = pbars?.Select(b => b.Close).ToArray();

                    var parameters = new TaldaDex.Code.CandlestickPatterns.Parameters
                    {
                        Periods = indicator.GetParameterValue<int>("Periods", 50),
                        SelectionCriteria = a => true
                    };
                    if (extraData is CandlestickPatternsCalculationExtraData candlestickExtraData)
                    {
                        parameters.ConfidenceLevelCriteria = candlestickExtraData.ConfidenceLevelCriteria;
                    }
                    else
                    {
                        parameters.ConfidenceLevelCriteria = a => true;
                    }
                    extra = TaldaDex.Code.CandlestickPatterns.FindPatterns(pbars, parameters);
                    break;
                // The high prices form the plotted series, and the cup-and-handle patterns are the
                // extra object.
                case "CupAndHandle":
                    values = new float[1][];
                    values[0] = pbars?.Select(b => b.High).ToArray();
                    extra = ChartPatterns.GetCupAndHandlePatterns(pbars);
                    break;
                // When future bars exist, the first one is appended so the calculation reaches one
                // bar past the data. Only series 0 and 1 of the six slots are filled; the rest
                // stay null.
                case "Heikinashi":
                    {
                        values = new float[6][];
                        IList<IBar> needForCalculation;
                        if (!futureBars.IsNone())
                        {
                            needForCalculation = pbars.Union(futureBars.First().AsList()).ToList();
                        }
                        else
                        {
                            needForCalculation = pbars;
                        }
                        (values[0], values[1], extra) = Heikinashi.Calculate(needForCalculation,
                                                                             HeikinAshiCalculationParameters.Defaults
                                                    );
                        break;
                    }
                // For each bar, takes the PriceDiversion of the first correlated market on that
                // date from the symbol's smart money finder data, or NaN when the date is absent.
                // The date dictionary goes out as the extra object.
                case "SMF":
                    int thresholdValue = indicator.GetParameterValue<int>("BullBearThreshold", 70);
                    int aiCoreValue = indicator.GetParameterValue<int>("AICoreThreshold", 4);
                    CorrelationPeriod correlationPeriodValue =
                        indicator.GetParameterValue<CorrelationPeriod>(null, CorrelationPeriod.OneYear);
                    var smartMoneyFinderData = BusinessMgr.Instance.GetSmartMoneyFinderData((int)symbol.Id,
                                                                                            correlationPeriodValue,
                                                                                            thresholdValue,
                                                                                            aiCoreValue);
                    Dictionary<DateTime, SmartMoneyFinderCorrelatedItem>
                        smfDataByDate = smartMoneyFinderData.Values.ToDictionary(x => x.Date,
                                                                                 x => x.CorrelatedMarketValues.FirstOrDefault());
                    var dataRes = pbars.Select(b => smfDataByDate.ItemWithKeyOrDefault(b.StartTime))
                                       .ToArray();
                    values = new float[1][];
                    values[0] = dataRes.Select(v => v?.PriceDiversion ?? float.NaN)
                                       .ToArray();
                    extra = smfDataByDate;
                    break;
                // The series order is vomo, its moving average, its bar-to-bar difference and the
                // rate of change of the average. Periods (default 3) is the moving-average length.
                case "VolumeMomentumMeasure":
                    {
                        values = new float[4][];
                        (values[0], values[1], values[2], values[3]) =
                            CalculateVolumeMomentumMeasure(pbars,
                                                           indicator.GetParameterValue<int>("Periods", 3),
                                                           symbol,
                                                           everydayTrading,
                                                           getIndicator);
                        break;
                    }
                // The periods default to 8, 21 and 55, and AddLookForward is passed on together
                // with futureBars. Eight lines are kept and the last three outputs are discarded.
                case "Ichimoku":
                    {
                        int tenkanPeriod = indicator.GetParameterValue<int>("TenkanPeriod", 8);
                        int kijunPeriod = indicator.GetParameterValue<int>("KijunPeriod", 21);
                        int senkouPeriod = indicator.GetParameterValue<int>("SenkouPeriod", 55);
                        bool addLookForward = indicator.GetBooleanParameterValue("AddLookForward");
                        Dean.CalculateIchimokuAICloud(pbars,
                                                      futureBars,
                                                      tenkanPeriod,
                                                      kijunPeriod,
                                                      senkouPeriod,
                                                      addLookForward,
                                                      out float[] line1,
                                                      out float[] line2,
                                                      out float[] line3,
                                                      out float[] line4,
                                                      out float[] line5,
                                                      out float[] line6,
                                                      out float[] line7,
                                                      out float[] line8,
                                                      out _,
                                                      out _,
                                                      out _);
                        values = new float[8][];
                        values[0] = line1;
                        values[1] = line2;
                        values[2] = line3;
                        values[3] = line4;
                        values[4] = line5;
                        values[5] = line6;
                        values[6] = line7;
                        values[7] = line8;
                        break;
                    }
                // extraData is read as the previous bars. A null result leaves values null and
                // still becomes the extra object. Otherwise twelve NaN series sized pbars plus
                // futureBars are filled: slots 0-5 from the current month and 6-11 from the
                // previous month.
                case "PredictedTrueRange":
                    {
                        int trueRangeYears = indicator.GetParameterValue<int>("TrueRangeYears", 5);
                        var previousBars = extraData as IList<IBar>;
                        PredictedTrueRangeTwoMonthsResult trueRange =
                            FirmanSeasonal.CalculateMonthlySeasonal(pbars, previousBars, trueRangeYears);
                        extra = trueRange;
                        if (trueRange == null)
                        {
                            values = null;
                            break;
                        }
                        values = new float[12][];
                        // futureBars.Count is read here and in UpdatePredictedTrueRangeValues, so
                        // this case needs a non-null futureBars.
                        int totalCount = pbars.Count + futureBars.Count;
                        for (int index = 0; index < values.Length; index++)
                            values[index] = Enumerable.Repeat(float.NaN, totalCount).ToArray();
                        UpdatePredictedTrueRangeValues(trueRange.CurrentMonth, pbars, futureBars, values, 0);
                        UpdatePredictedTrueRangeValues(trueRange.PreviousMonth, pbars, futureBars, values, 6);
                        break;
                    }
                // Only series 0 of the nine is set; the AISentiment-specific data goes out as the
                // extra object. A null AllowedItemsFlags is passed as 0.
                case "AISentiment":
                    var (aiValues, aiSpecificData) = CalculateAISentiment(symbol,
                                                                          pbars,
                                                                          everydayTrading,
                                                                          getIndicator,
                                                                          indicator.AllowedItemsFlags.GetValueOrDefault());
                    values = new float[9][];
                    values[0] = aiValues;
                    extra = aiSpecificData;
                    break;
                // The EMA and ROC periods default to 10. The nine series are the strategy data
                // histories, with the index and strategy histories converted to float; the whole
                // data object is also the extra object.
                case "OptStrategyFinder":
                    int ema = indicator.GetIndicatorParameters()
                                       .FirstOrDefault(p => p.Name.IsSame("EMAPeriods"))?
                                       .ParameterValue.ParseAs(10) ?? 10;
                    int roc = indicator.GetIndicatorParameters()
                                       .FirstOrDefault(p => p.Name.IsSame("ROCPeriods"))?
                                       .ParameterValue.ParseAs(10) ?? 10;
                    var optionsStrategyData = BusinessMgr.Instance
                                                         .GetOptionsStrategyData(
                                                            (int)symbol.Id,
                                                            ema,
                                                            roc
                                                         );
                    extra = optionsStrategyData;
                    values = new float[9][];
                    values[0] = optionsStrategyData.PutCalVHistory;
                    values[1] = optionsStrategyData.PutCalOIHistory;
                    values[2] = optionsStrategyData.IVPctHistory;
                    values[3] = optionsStrategyData.IVRankHistory;
                    values[4] = optionsStrategyData.ATRRocHistory;
                    values[5] = optionsStrategyData.SnrEmaHistory;
                    values[6] = optionsStrategyData.VomoEmaHistory;
                    values[7] = optionsStrategyData.IndexHistory?.Select(x => (float)x)
                                                                 .ToArray();
                    values[8] = optionsStrategyData.OptionsStrategyHistory?.Select(x => (float)x)
                                                                          .ToArray();
                    break;
                // A single series of -3..3 scores from MoneyFlow.
                case "MoneyFlow":
                    values = new float[1][];
                    values[0] = MoneyFlow(symbol, pbars, everydayTrading, getIndicator);
                    break;
                // Unknown abbreviation: lets the caller evaluate the formula.
                default:
                    values = null;
                    return (false, null, null);
            }
            // Applies to every case that left the switch with break, including those that set only
            // the extra object.
            if (lastOnly && values != null)
                values = FastMathPredictive.ConvertToLastOnly(values);
            return (true, values, extra);
        }

        /// <summary>
        /// Sums the signs of three indicators per bar (OBV's short average, MFI centred on 50, and
        /// VOMO rate of change), so each value lies in -3..3; NaN inputs contribute 0.
        /// </summary>
        private static float[] MoneyFlow(Symbol symbol, IList<IBar> pbars, bool everydayTrading, Func<string, Indicator> getIndicator)
        {
            // Maps each value to -1, 0 or 1, treating values that fail IsNumber as 0; a null input
            // stays null.
            float[] Sign(IEnumerable<float> values)
            {
                if (values == null)
                    return null;

                float[] sign = values.Select(v => v.IsNumber() ? Math.Sign(v) : 0f).ToArray();
                return sign;
            }
            // Worked example for one bar: an OBV short average of 0.4, an MFI of 45 (centred to
            // -5) and a NaN VOMO rate of change give 1 + (-1) + 0 = 0.
            float[] obvSign = Person.OBVCrossover(pbars, 5, 14).ShortAverage;
            float[] mfiSign = Industry.MoneyFlowIndex(pbars, 14, 180, null).mfi;
            // Subtracting 50 centres the MFI, so its sign tells whether it is above or below 50.
            mfiSign = mfiSign?.Select(v => v - 50).ToArray();
            
            float[] signVomo = CalculateVolumeMomentumMeasure(pbars, 3, symbol, everydayTrading, getIndicator).vomoROC;
            

            float[] obvSignSign = Sign(obvSign);
            float[] mfiSignSign = Sign(mfiSign);
            float[] signVomoSign = Sign(signVomo);

            
            float[] sum = FastMathCompound.CalculateSum(obvSignSign, mfiSignSign, signVomoSign);
            return sum;

        }

        /// <summary>
        /// Builds a named list of input series in a fixed order and hands it to
        /// AISentiment.Calculate; only the first and fourth parts of its result are returned.
        /// </summary>
        private static (float[] aiValues, AISentimentSpecificData aiIndicatorSpecificData)
            CalculateAISentiment(Symbol symbol,
                        IList<IBar> pbars,
                        bool everydayTrading,
                        Func<string, Indicator> getIndicator,
                        long allowedItemsFlags)
        {
            var aiSentimentInputs = new List<(string, float[][])>();

            // Computes one input through Calculate on the result of Clone(), after overriding the
            // listed item constants on that result. If getIndicator does not know the name, the
            // bar field of that name is used instead. When neither works, the entry is still
            // added, with null series.
            void populateAIInput(string indAbbr, 
                                 List<(string itemName, int itemValue)> itemValues = null)
            {
                var indToPass = getIndicator(indAbbr)?.Clone();
                itemValues?.ForEach(itemValue =>
                {
                    var indicatorItem = indToPass?
                                       .GetIndicatorItems()?
                                       .FirstOrDefault(x => x.Name.IsSame(itemValue.itemName));
                    if (indicatorItem != null)
                        indicatorItem.ConstantValue = itemValue.itemValue;
                });
                float[][] res = indToPass != null ?
                        Calculate(pbars,
                                  symbol,
                                  everydayTrading,
                                  pbars,
                                  null,
                                  indToPass,
                                  false,
                                  getIndicator,
                                  null).Item1 :
                        FastMathPredictive.BarFieldToArray(pbars, indAbbr) is float[] bfa ? 
                                                        ValueHelper.AsArray(bfa) : null;
                aiSentimentInputs.Add((indAbbr, res));
            }
            // Adds the proximity series only when it has elements. Unlike populateAIInput, an
            // empty result leaves no entry at all.
            void populateAIInputForProximityItem(string itemAbbr, Func<float[]> getDataFunc)
            {
                float[] res = getDataFunc();

                if(res.IsAny())
                    aiSentimentInputs.Add((itemAbbr, new[]{res}));
            }

            // Adds a one-series input holding the -1/0/1 majority signal of the named index,
            // aligned to pbars.
            void addSentimentIndexInput(string indexName)
            {
                int indexId = AISentiment.GetIndexSentimentSymbolId(indexName);
                var indexSentiment = CalculateMajorIndexSentimentByIndex(everydayTrading, pbars, indexId,
                                                                   getIndicator);
                aiSentimentInputs.Add((indexName, new[] { indexSentiment }));
            }

            // The order of these calls is the order of aiSentimentInputs handed to
            // AISentiment.Calculate.
            populateAIInput("XTShort");
            populateAIInput("XTMedium");
            populateAIInput("XTLong");
            populateAIInput("TripleCross");
            populateAIInput("NeuralX");
            populateAIInput("NeuralXStrength");
            populateAIInput("XTShortDiff");
            populateAIInput("XTMediumDiff");
            populateAIInput("XTLongDiff");
            populateAIInput("PTypical");
            populateAIInputForProximityItem("VerifiedSNRZone", () => 
            {
                float[] highs = pbars.Select(b => b.HighPrice).ToArray();
                float[] lows = pbars.Select(b => b.LowPrice).ToArray();
                float[] closes = pbars.Select(b => b.ClosePrice).ToArray();

                return FastMathCompound.CalculateProximity(pbars, highs, lows, closes, false);
            });
            // Item constants are matched by item Name, not by abbreviation; names not present on
            // the indicator are ignored.
            populateAIInput("MACD", new List<(string itemName, int itemValue)>
                                {
                                    ("LongPeriods", 26),
                                    ("ShortPeriods", 12),
                                    ("TriggerPeriods", 9),
                                });
            populateAIInput("RSI", new List<(string itemName, int itemValue)>
                                {
                                    ("Overbought", 80),
                                    ("Oversold", 20),
                                });
            populateAIInput("PercentR", new List<(string itemName, int itemValue)>
                                {
                                    ("Periods", 14),
                                });
            populateAIInput("STOCH", new List<(string itemName, int itemValue)>
                                {
                                    ("DPeriods", 3),
                                    ("Periods", 14),
                                    ("KPeriods", 3),
                                });

            addSentimentIndexInput("NasdaqSentiment");
            addSentimentIndexInput("DowJonesSentiment");
            addSentimentIndexInput("SP500Sentiment");

            var (values, _, _, extra) = AISentiment.Calculate(pbars, aiSentimentInputs);
            return (values, extra);
        }

        /// <summary>
        /// Writes one month's six band values into values[offset..offset+5] over the combined
        /// pbars-plus-futureBars index. The range runs from the bar on the result's start date up
        /// to the bar before the first future bar that is after the start and outside the result's
        /// month. With 100 pbars, a start at index 90 and the first out-of-month future bar at
        /// future index 5, indexes 90..104 are filled. With no such future bar, the fill runs to
        /// the last index.
        /// </summary>
        private static void UpdatePredictedTrueRangeValues(PredictedTrueRangeResult result,
                                                           IList<IBar> pBars,
                                                           IList<IBar> futureBars,
                                                           float[][] values,
                                                           int offset)
        {
            // A null month result leaves its six series all NaN.
            if (result != null)
            {
                int totalCount = pBars.Count + futureBars.Count;
                // A bar always matches: the only caller takes the start date from a bar in the
                // same list, through FirmanSeasonal.CalculateMonthlySeasonal.
                int pbarsIndex = pBars.IndexOf(x => x.StartTime.Date == result.StartDate.Date);
                int futurebarsIndex = futureBars.IndexOf(x => x.StartTime.Date > result.StartDate.Date &&
                                                              !(x.StartTime.Year == result.Year && x.StartTime.Month == result.Month));
                if (futurebarsIndex == -1)
                    futurebarsIndex = totalCount - 1;
                else
                    futurebarsIndex += pBars.Count - 1;
                
                // A range of one bar is widened to two, so the band covers the start bar and the
                // next one.
                if(pbarsIndex == futurebarsIndex)
                {
                    futurebarsIndex += 1;
                }
                for (int i = pbarsIndex; i <= futurebarsIndex; i++)
                {
                    values[offset][i] = result.AverageHighValue;
                    values[offset + 1][i] = result.AverageLowValue;
                    values[offset + 2][i] = result.MaximumHighValue;
                    values[offset + 3][i] = result.MaximumLowValue;
                    // Slots 4 and 5 are the midpoints between maximum and average; for example, an
                    // average high of 10 and a maximum high of 14 give 12.
                    values[offset + 4][i] = (result.MaximumHighValue + result.AverageHighValue) / 2f;
                    values[offset + 5][i] = (result.MaximumLowValue + result.AverageLowValue) / 2f;
                }
            }
        }

        /// <summary>
        /// Runs both indicators over bars and compares their first series bar by bar: 1 where the
        /// first is above, -1 where it is below, and 0 when they are equal or either is NaN, since
        /// comparisons with NaN are false. Zip stops at the shorter series.
        /// </summary>
        private static float[] CalculatePmaAmaDir(IList<IBar> bars,
                                                  Indicator pmaIndicator,
                                                  Indicator amaIndicator,
                                                  Symbol symbol,
                                                  bool everydayTrading,
                                                  Func<string, Indicator> getIndicator)
        {
            float[][] pmaShortValues = Calculate(bars,
                                                 symbol,
                                                 everydayTrading,
                                                 bars,
                                                 null,
                                                 pmaIndicator,
                                                 false,
                                                 getIndicator,
                                                 null).Item1;
            float[][] amaShortValues = Calculate(bars,
                                                 symbol,
                                                 everydayTrading,
                                                 bars,
                                                 null,
                                                 amaIndicator,
                                                 false,
                                                 getIndicator,
                                                 null).Item1;
            float[] pmad = pmaShortValues[0];
            float[] amad = amaShortValues[0];
            return pmad.Zip(amad, (p, a) => p > a ? 1f : p < a ? -1f : 0f).ToArray();
        }

        /// <summary>
        /// Takes a majority vote of the index symbol's short, medium and long direction series. At
        /// least two positives give 1, at least two negatives give -1, and anything else gives 0,
        /// so (1, -1, 0) gives 0. The per-date signal is then looked up for each bar of pbars, so
        /// the output has pbars' length even when the index bars differ.
        /// </summary>
        private static float[] CalculateMajorIndexSentimentByIndex(bool everydayTrading,
                                                                   IList<IBar> pbars,
                                                                   int indexSymbolId,
                                                                   Func<string, Indicator> getIndicator)
        {
            var pmaShort = getIndicator("PMAShort");
            var amaShort = getIndicator("AMAShort");

            var pmaMedum = getIndicator("PMAMedium");
            var amaMedium = getIndicator("AMAMedium");

            var pmaLong = getIndicator("PMALong");
            var amaLong = getIndicator("AMALong");

            Symbol indexSymbol = GetSymbol(indexSymbolId);
            List<IBar> indexBars = GetIndexBars(pbars, indexSymbol);

            float[] shortDir = CalculatePmaAmaDir(indexBars,
                                                  pmaShort,
                                                  amaShort,
                                                  indexSymbol,
                                                  everydayTrading,
                                                  getIndicator);

            float[] mediumDir = CalculatePmaAmaDir(indexBars,
                                                  pmaMedum,
                                                  amaMedium,
                                                  indexSymbol,
                                                  everydayTrading,
                                                  getIndicator);

            float[] longDir = CalculatePmaAmaDir(indexBars,
                                                  pmaLong,
                                                  amaLong,
                                                  indexSymbol,
                                                  everydayTrading,
                                                  getIndicator);

            // Pairs each index bar's start time with its three direction values by position.
            var signs = indexBars.Select((b, idx) => (b.StartTime, new[] { shortDir[idx], mediumDir[idx], longDir[idx] }))
                           .ToList()
                           .Select(x => (x.StartTime,
                                         Positives: x.Item2.Count(d => d > 0),
                                         Negatives: x.Item2.Count(d => d < 0)))
                           .ToList();
            // ToDictionary throws if two index bars share a start time.
            var indexSignalByDate =
                signs.Select(x => (x.StartTime,
                    x.Positives >= 2 ? 1f : (x.Negatives >= 2 ? -1f : 0f)))
                    .ToDictionary(x => x.Item1, x => x.Item2);

            return pbars.Select(b => indexSignalByDate.ItemWithKeyOrDefault(b.StartTime)).ToArray();
        }

        /// <summary>
        /// Reuses cached index bars when the cached range covers the requested range; otherwise it
        /// fetches and replaces the cache entry. The static dictionary is read and written under
        /// syncGetBars.
        /// </summary>
        static List<IBar> GetIndexBars(IList<IBar> pbars, Symbol indexSymbol)
        {
            lock (syncGetBars)
            {
                if (indexBarsCache.ContainsKey(indexSymbol.Id))
                {
                    RetrievedBars cachedBars = indexBarsCache[indexSymbol.Id];
                    // The cached range must contain both the first and the last requested start
                    // times. The cached bars are then filtered to the request, so a wider cached
                    // range serves narrower requests.
                    if (cachedBars.Start <= pbars[0].StartTime && cachedBars.End >= pbars[pbars.Count - 1].StartTime)
                    {
                        return cachedBars.Bars
                                 .Where(b => b.StartTime >= pbars[0].StartTime && b.StartTime <= pbars[pbars.Count - 1].StartTime)
                                 .ToList();
                    }
                }
            }
            // The fetch runs outside the lock, so concurrent misses for the same symbol each fetch
            // and the later write wins. The new entry replaces the old one even when the old range
            // was wider: a cached January-December range followed by a November-February request
            // leaves only November-February cached.
            List<IBar> indexBars = GetSymbolBars(indexSymbol, pbars[0].Duration, pbars[0].StartTime, pbars[pbars.Count - 1].StartTime)
                                                 .ToList();
            lock (syncGetBars)
            {
                indexBarsCache[indexSymbol.Id] = new RetrievedBars
                {
                    Start = pbars[0].StartTime,
                    End = pbars[pbars.Count - 1].StartTime,
                    Bars = indexBars
                };
            }
            return indexBars;
        }

        /// <summary>
        /// Calculates the named indicator over bars and returns up to three of its item series by
        /// index, with null in the unused tuple slots. Fewer than one or more than three indexes
        /// throws ArgumentException. An unknown indicator or an empty result gives all nulls, and
        /// an index beyond the result throws.
        /// </summary>
        private static (float[], float[], float[]) GetIndicatorValues(IList<IBar> bars,
                                            string indicatorName,
                                            Symbol symbol,
                                            Func<string, Indicator> getIndicator,
                                            bool everydayTrading,
                                            params int[] indexes)
        {
            if (indexes.Length == 0 || indexes.Length > 3)
                throw new ArgumentException("Invalid indexes");

            Indicator zoneIndicator = getIndicator(indicatorName);
            if (zoneIndicator == null)
                return (null, null, null);
            float[][] vals = Calculate(bars,
                                        symbol,
                                        everydayTrading,
                                        bars,
                                        null,
                                        zoneIndicator,
                                        false,
                                        getIndicator,
                                        null).Item1;
            if (vals == null || vals.Length == 0)
                return (null, null, null);

            switch (indexes.Length)
            {
                case 1:
                    return (vals?[indexes[0]], null, null);
                case 2:
                    return (vals?[indexes[0]], vals?[indexes[1]], null);
                case 3:
                    return (vals?[indexes[0]], vals?[indexes[1]], vals?[indexes[2]]);
                default:
                    return (null, null, null);
            }
        }

        /// <summary>
        /// True when every element passes IsNumber. A null or empty array counts as valid, because
        /// the loop then does not run.
        /// </summary>
        internal static bool IsValid(float[] numbers)
        {
            for (int i = 0; i < numbers?.Length; i++)
            {
                if (!numbers[i].IsNumber())
                    return false;
            }
            return true;
        }
        internal static bool IsRising(float prev, float curr)
        {
            return curr > prev;
        }
        internal static bool IsFalling(float prev, float curr)
        {
            return curr < prev;
        }
        /// <summary>
        /// True when both values are numbers, curr is above zero and curr is higher than prev; prev
        /// does not have to be at or below zero.
        /// </summary>
        internal static bool BuyCrossingUpFromZero(float prev, float curr)
        {
            return IsValid(new[] { curr, prev }) && curr > 0 && IsRising(prev, curr);
        }
        internal static bool SellCrossingDownFromZero(float prev, float curr)
        {
            return IsValid(new[] { curr, prev }) && curr < 0 && IsFalling(prev, curr);
        }
        /// <summary>
        /// Same shape with level 30: both are numbers, curr is above 30, and curr is higher than
        /// prev.
        /// </summary>
        internal static bool BuyCrossingUpRSI(float prev, float curr)
        {
            return IsValid(new[] { curr, prev }) && curr > 30 && IsRising(prev, curr);
        }
        /// <summary>
        /// Both are numbers, curr is below 70, and curr is lower than prev.
        /// </summary>
        internal static bool SellCrossingUnderRSI(float prev, float curr)
        {
            return IsValid(new[] { curr, prev }) && curr < 70 && IsFalling(prev, curr);
        }
        /// <summary>
        /// %K is above %D at this bar and higher than the previous %K, with all three values
        /// numbers.
        /// </summary>
        internal static bool BuyCrossingUpStoch(float stochK, float stochD, float prevstochK)
        {
            return IsValid(new[] { stochK, stochD, prevstochK }) && stochK > stochD && IsRising(prevstochK, stochK);
        }
        internal static bool SellCrossingDownStoch(float stochK, float stochD, float prevstochK)
        {
            return IsValid(new[] { stochK, stochD, prevstochK }) && stochK < stochD && IsFalling(prevstochK, stochK);
        }
        /// <summary>
        /// Same shape as the RSI rule at level 20, used for the percent R series.
        /// </summary>
        internal static bool BuyCrossingUp20Line(float prev, float curr)
        {
            return IsValid(new[] { prev, curr }) && curr > 20 && IsRising(prev, curr);
        }
        /// <summary>
        /// curr is below 80 and lower than prev, with both values numbers.
        /// </summary>
        internal static bool SellCrossingDown80Line(float prev, float curr)
        {
            return IsValid(new[] { prev, curr }) && curr < 80 && IsFalling(prev, curr);
        }
        /// <summary>
        /// The TSI index is above its trigger and higher than on the previous bar.
        /// </summary>
        internal static bool BuyCrossingTSI(float tsiIndex, float tsiTrigger, float prevtsiIndex)
        {
            return IsValid(new[] { tsiIndex, tsiTrigger, prevtsiIndex }) && tsiIndex > tsiTrigger && IsRising(prevtsiIndex, tsiIndex);
        }
        internal static bool SellCrossingTSI(float tsiIndex, float tsiTrigger, float prevtsiIndex)
        {
            return IsValid(new[] { tsiIndex, tsiTrigger, prevtsiIndex }) && tsiIndex < tsiTrigger && IsFalling(prevtsiIndex, tsiIndex);
        }
        internal static bool IsVolumeTrendingup(float prev, float curr)
        {
            return IsValid(new[] { prev, curr }) && IsFalling(prev, curr);
        }
        internal static bool IsVolumeTrendingdown(float prev, float curr)
        {
            return IsValid(new[] { prev, curr }) && IsRising(prev, curr);
        }
        /// <summary>
        /// Close above open, with both values numbers. A null bar, or one whose open equals its
        /// close, is neither bull nor bear.
        /// </summary>
        internal static bool IsBarBull(IBar b)
        {
            return b != null && IsValid(new[] { b.Close, b.Open }) && b.Close > b.Open;
        }
        internal static bool IsBarBear(IBar b)
        {
            return b != null && IsValid(new[] { b.Close, b.Open }) && b.Close < b.Open;
        }
        /// <summary>
        /// A bull bar together with rising volume; IsVolumeSell is the bear-bar, falling-volume
        /// mirror.
        /// </summary>
        internal static bool IsVolumeBuy(IBar b, float prev, float curr)
        {
            return IsBarBull(b) && IsValid(new[] { prev, curr }) && IsRising(prev, curr);
        }
        internal static bool IsVolumeSell(IBar b, float prev, float curr)
        {
            return IsBarBear(b) && IsValid(new[] { prev, curr }) && IsFalling(prev, curr);
        }

        /// <summary>
        /// An out-of-range index or a null array gives NaN instead of throwing. This lets the
        /// per-bar rules read i - 1 at any i, and makes missing inputs fail their IsValid checks.
        /// </summary>
        internal static float ElementAtOrNan(float[] values, int index)
        {
            if (index < 0 || index >= (values?.Length ?? 0))
                return float.NaN;
            return values[index];
        }

        /// <summary>
        /// Scale VOMO Value from -8-8 to -100-100.
        /// </summary>
        /// <param name="value">a VOMO Value</param>
        /// <returns>The scaled value</returns>
        public static float ScaleVomoValue(float value)
        {
            // Linear map (value + 8) / 16 × 200 - 100: a score of 3 gives 37.5, -8 gives -100 and
            // 8 gives 100. Scores outside -8..8 map outside -100..100.
            return (value + VOMO_RANGE/2.0f) / (VOMO_RANGE) * (VOMO_SCALED_RANGE) + MIN_VOMO_SCALED_VALUE;
        }
        /// <summary>
        /// -8..8 is the full score range of CalculateVolumeMomentumMeasure: six indicator rules
        /// worth ±1 each, plus up to ±2 from the bar and its volume.
        /// </summary>
        private const float MAX_VOMO_VALUE = 8;
        public const float MAX_VOMO_SCALED_VALUE = 100;
        private const float MIN_VOMO_VALUE = -8;
        private const float MIN_VOMO_SCALED_VALUE = -100;
        private const float VOMO_RANGE = MAX_VOMO_VALUE - MIN_VOMO_VALUE;
        private const float VOMO_SCALED_RANGE = MAX_VOMO_SCALED_VALUE - MIN_VOMO_SCALED_VALUE;

        /// <summary>
        /// Scores each bar from -8 to 8 by adding +1 or -1 for the buy or sell rule of the MACD
        /// difference, RSI, stochastic, percent R, TSI and ATR. A bull or bear bar adds another ±1,
        /// and one more when volume agrees. vomo holds the scores scaled to -100..100. ma is an
        /// exponential moving average of vomo over periods, vomoDiff is the bar-to-bar change of
        /// vomo, and vomoROC is 100 × the rate of change of ma. Empty bars give four nulls.
        /// </summary>
        private static (float[] vomo,
                           float[] ma,
                           float[] vomoDiff,
                           float[] vomoROC
            )
            CalculateVolumeMomentumMeasure(IList<IBar> bars,
                                           int periods,
                                           Symbol symbol,
                                           bool everydayTrading,
                                           Func<string, Indicator> getIndicator)
        {
            if (bars.IsNone())
                return (null, null, null, null);

            // NaN-filled so that skipped bars stay NaN: the first bar, or every bar when the MACD
            // series is unavailable.
            float[] vomo = ValueHelper.AsArray(float.NaN, bars.Count);
            float[] vomoDiff = ValueHelper.AsArray(float.NaN, bars.Count);
            float[] vomoROC = ValueHelper.AsArray(float.NaN, bars.Count);

            // Item indexes used: MACD series 2, RSI 0, stochastic 0 and 1 (K and D), percent R 0,
            // TSI 0 and 1, ATR 0 and volume 0. A lookup that fails returns null series, and
            // ElementAtOrNan then makes the matching rules false.
            var (macdDiff, _, _) = GetIndicatorValues(bars, "MACD", symbol, getIndicator, everydayTrading, 2);
            var (rsi, _, _) = GetIndicatorValues(bars, "RSI", symbol, getIndicator, everydayTrading, 0);
            var (stochK, stochD, _) = GetIndicatorValues(bars, "STOCH", symbol, getIndicator, everydayTrading, 0, 1);
            var (percentR, _, _) = GetIndicatorValues(bars, "PercentR", symbol, getIndicator, everydayTrading, 0);
            var (tsiIndex, tsiTrigger, _) = GetIndicatorValues(bars, "TSI", symbol, getIndicator, everydayTrading, 0, 1);
            var (atr, _, _) = GetIndicatorValues(bars, "ATR", symbol, getIndicator, everydayTrading, 0);
            var (volume, _, _) = GetIndicatorValues(bars, "V", symbol, getIndicator, everydayTrading, 0);

            bars.ForEach((b, i) =>
            {
                // A null macdDiff makes this test false for every bar, so no score is written and
                // vomo stays all NaN.
                if (macdDiff?.ElementAt(i) is Single)
                {
                    // The first bar has no previous values to compare with.
                    if (i == 0)
                        return;

                    int score = 0;
                    bool MACDBuy()
                    {
                        return BuyCrossingUpFromZero(@prev:ElementAtOrNan(macdDiff, i - 1), @curr:ElementAtOrNan(macdDiff, i));
                    }
                    bool MACDSell()
                    {
                        return SellCrossingDownFromZero(ElementAtOrNan(macdDiff, i - 1), ElementAtOrNan(macdDiff, i));
                    }
                    bool RSIBuy()
                    {
                        return BuyCrossingUpRSI(ElementAtOrNan(rsi, i - 1), ElementAtOrNan(rsi, i));
                    }
                    bool RSISell()
                    {
                        return SellCrossingUnderRSI(ElementAtOrNan(rsi, i - 1), ElementAtOrNan(rsi, i));
                    }
                    bool StochBuy()
                    {
                        return BuyCrossingUpStoch(ElementAtOrNan(stochK, i), ElementAtOrNan(stochD, i), ElementAtOrNan(stochK, i - 1));
                    }
                    bool StochSell()
                    {
                        return SellCrossingDownStoch(ElementAtOrNan(stochK, i), ElementAtOrNan(stochD, i), ElementAtOrNan(stochK, i - 1));
                    }
                    bool PRBuy()
                    {
                        return BuyCrossingUp20Line(ElementAtOrNan(percentR, i - 1), ElementAtOrNan(percentR, i));
                    }
                    bool PRSell()
                    {
                        return SellCrossingDown80Line(ElementAtOrNan(percentR, i - 1), ElementAtOrNan(percentR, i));
                    }
                    bool TSIBuy()
                    {
                        return BuyCrossingTSI(ElementAtOrNan(tsiIndex, i), ElementAtOrNan(tsiTrigger, i), ElementAtOrNan(tsiIndex, i - 1));
                    }
                    bool TSISell()
                    {
                        return SellCrossingTSI(ElementAtOrNan(tsiIndex, i), ElementAtOrNan(tsiTrigger, i), ElementAtOrNan(tsiIndex, i - 1));
                    }
                    bool ATRBuy()
                    {
                        return IsVolumeTrendingup(ElementAtOrNan(atr, i - 1), ElementAtOrNan(atr, i));
                    }
                    bool ATRSell()
                    {
                        return IsVolumeTrendingdown(ElementAtOrNan(atr, i - 1), ElementAtOrNan(atr, i));
                    }
                    bool VolBuy()
                    {
                        return IsVolumeBuy(b, ElementAtOrNan(volume, i - 1), ElementAtOrNan(volume, i));
                    }
                    bool VolSell()
                    {
                        return IsVolumeSell(b, ElementAtOrNan(volume, i - 1), ElementAtOrNan(volume, i));
                    }

                    // Buy is tested before sell, so each rule moves the score by at most one
                    // point. Example: a MACD buy, an RSI sell, neither rule for stochastic or
                    // percent R, TSI buy, ATR buy, and a bull bar with rising volume give 1 - 1 +
                    // 1 + 1 + 2 = 4, which scales to 50.
                    if (MACDBuy())
                        score++;
                    else if (MACDSell())
                        score--;
                    if (RSIBuy())
                        score++;
                    else if (RSISell())
                        score--;
                    if (StochBuy())
                        score++;
                    else if (StochSell())
                        score--;
                    if (PRBuy())
                        score++;
                    else if (PRSell())
                        score--;
                    if (TSIBuy())
                        score++;
                    else if (TSISell())
                        score--;
                    if (ATRBuy())
                        score++;
                    else if (ATRSell())
                        score--;
                    // Bar direction adds one point, and a second only when volume agrees; a bar
                    // whose close equals its open adds nothing.
                    if (IsBarBull(b))
                    {
                        score++;
                        if (VolBuy())
                            score++;
                    }
                    else if (IsBarBear(b))
                    {
                        score--;
                        if (VolSell())
                            score--;
                    }
                    vomo[i] = ScaleVomoValue(score);
                }
            });

            // The moving average runs over the NaN-seeded vomo, so how NaN is handled depends on
            // ExponentialMovingAverage.
            float[] ma = FastMathHelper.ExponentialMovingAverage(vomo, periods);
            if (vomo.IsAny())
            {
                // Skip(1) with index i addresses element i + 1, so vomoDiff and vomoROC stay NaN
                // at index 0. For example, vomo values of 25 then 37.5 give a diff of 12.5.
                vomo.Skip(1).ForEach((v, i) => 
                {
                    vomoDiff[i + 1] = vomo[i + 1] - vomo[i];
                    vomoROC[i + 1] = MAX_VOMO_SCALED_VALUE * FastMathHelper.CalculateRateOfChange(ma[i], ma[i + 1]);
                });
            }
            return (vomo, ma, vomoDiff, vomoROC);
        }

        /// <summary>
        /// Higher and Lower sensitivity apply fixed presets and ignore the per-setting parameters;
        /// Custom reads each setting from the indicator with its own default. Custom is honoured
        /// only when the Experimental license feature is valid; otherwise it becomes Higher.
        /// TrendLength is read in every case and defaults to Short.
        /// </summary>
        private static void PrepareEarlyDetectionParameters(Indicator indicator,
            out TrendLength trendLength,
            out bool allowOverlap,
            out int threshold,
            out bool startInConfirmation,
            out bool rsiCriteria,
            out int rsiLevel,
            out bool weakConfirm,
            out int checkTrendDays,
            out int breakDetectionDays,
            out bool tripleCross,
            out int daysInTrend
            )
        {
            // A missing Sensitivity parameter counts as Custom, so without the license feature it
            // also ends up as Higher.
            var sensitivity = indicator.GetIndicatorParameters()?.FirstOrDefault(p => p.Name.IsSame("Sensitivity"))?.ParameterValue
                .ParseEnum(EarlyDetectionSensitivity.Custom) ?? EarlyDetectionSensitivity.Custom;
            if (sensitivity == EarlyDetectionSensitivity.Custom && 
                !License.IsFeatureValid("Experimental"))
            {
                sensitivity = EarlyDetectionSensitivity.Higher;
            }
            var trendLengthParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("TrendLength"));
            trendLength = trendLengthParam?.ParameterValue.ParseEnum(TrendLength.Short) ?? TrendLength.Short;
            // The two presets differ only in rsiLevel, daysInTrend and checkTrendDays: Higher uses
            // 5, 1 and 3, and Lower uses 21, 15 and 1.
            switch (sensitivity)
            {
                case EarlyDetectionSensitivity.Higher:
                    allowOverlap = true;
                    threshold = 15;
                    startInConfirmation = true;
                    rsiCriteria = true;
                    rsiLevel = 5;
                    tripleCross = true;
                    daysInTrend = 1;
                    weakConfirm = false;
                    checkTrendDays = 3;
                    breakDetectionDays = 2;
                    break;
                case EarlyDetectionSensitivity.Lower:
                    allowOverlap = true;
                    threshold = 15;
                    startInConfirmation = true;
                    rsiCriteria = true;
                    rsiLevel = 21;
                    tripleCross = true;
                    daysInTrend = 15;
                    weakConfirm = false;
                    checkTrendDays = 1;
                    breakDetectionDays = 2;
                    break;
                default:
                    var allowOverlapParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("AllowOverlap"));
                    allowOverlap = allowOverlapParam?.ParameterValue.To<bool>(true) ?? true;
                    var detectionThresholdParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("DetectionThreshold"));
                    threshold = detectionThresholdParam?.ParameterValue.To<int>(15) ?? 15;
                    var startInConfirmationParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("StartInConfirmation"));
                    startInConfirmation = startInConfirmationParam?.ParameterValue.To<bool>(true) ?? true;
                    var rsiCriteriaParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("RSICriteria"));
                    rsiCriteria = rsiCriteriaParam?.ParameterValue.To<bool>(true) ?? true;
                    var rsiLevelParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("RSILevel"));
                    rsiLevel = rsiLevelParam?.ParameterValue.To<int>(16) ?? 16;
                    var weakConfirmCriteriaParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("WeakConfirmCriteria"));
                    weakConfirm = weakConfirmCriteriaParam?.ParameterValue.To<bool>(false) ?? false;
                    var checkTrendDaysParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("CheckTrendDays"));
                    checkTrendDays = checkTrendDaysParam?.ParameterValue.To<int>(1) ?? 1;
                    var breakDetectionDaysParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("BreakDetectionDays"));
                    breakDetectionDays = breakDetectionDaysParam?.ParameterValue.To<int>(2) ?? 2;
                    var tripleCrossParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("TripleCrossCriteria"));
                    tripleCross = tripleCrossParam?.ParameterValue.To<bool>(true) ?? true;
                    var daysInTrendParam = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame("DaysInTrend"));
                    daysInTrend = daysInTrendParam?.ParameterValue.To<int>(11) ?? 11;
                    break;
            }
        }

        /// <summary>
        /// Builds four per-bar series from the symbol's seasonality data, indexed by day of year.
        /// Series 0 is the average return divided by 100. Series 1 applies that return to the
        /// typical price at the start of the bar's calendar year. Series 2 and 3 are the buy and
        /// sell average ranks. On too little data, or on any exception, the NaN-filled arrays are
        /// returned as they stand.
        /// </summary>
        private static float[][] GetSeasonalStrengthData(Symbol symbol, IList<IBar> bars)
        {
            float[][] values = new float[4][];
            values[0] = ValueHelper.AsArray(float.NaN, bars.Count);
            values[1] = ValueHelper.AsArray(float.NaN, bars.Count);
            values[2] = ValueHelper.AsArray(float.NaN, bars.Count);
            values[3] = ValueHelper.AsArray(float.NaN, bars.Count);
            try
            {
                SeasonalityData seasonalityData = BusinessMgr.Instance.GetSeasonalityData(symbol);
                // DayOfYear runs from 1 to 366, so Items needs at least 367 entries for the lookup
                // below never to run past its end.
                if ((seasonalityData?.Items?.Length ?? 0) < 367)
                    return values;
                DateTime start = bars[0].StartTime;
                int lastDate = start.Year;
                float startTypical = float.NaN;
                // Seeds startTypical with the first bar's typical price, so bars of the first year
                // have a base; each later year takes the typical price of its first bar.
                if (start.AddYears(-1).Year < lastDate) {
                    startTypical = bars[0].Typical;
                }
                for (int i = 0; i < bars.Count; i++)
                {
                    IBar bar = bars[i];
                    int currDate = bar.StartTime.Year;
                    if (currDate > lastDate)
                    {
                        startTypical = bar.Typical;
                        lastDate = currDate;
                    }
                    SeasonalityDataItem item = seasonalityData.Items[bar.StartTime.DayOfYear];
                    // Example: a start-of-year typical price of 50 and an AvgReturn of 4 give 0.04
                    // in series 0 and 52 in series 1.
                    values[0][i] = item.AvgReturn / MAX_VOMO_SCALED_VALUE;
                    values[1][i] = startTypical * (1 + values[0][i]);
                    values[2][i] = item.BuyAvgRank;
                    values[3][i] = item.SellAvgRank;
                }
                return values;
            }
            catch (Exception e)
            {
                // The failure is logged, and the arrays are returned with whatever was filled
                // before it.
                Log.Error(e);
                return values;
            }
        }

        /// <summary>
        /// Lazily yields count synthetic bars after lastBar, each starting at the next trading
        /// period after the previous one and sharing its duration; the market is looked up on first
        /// enumeration. Each bar swaps the previous bar's open and close, so the pattern
        /// alternates: open 10, close 12 is followed by open 12, close 10, then 10, 12 again. A
        /// null lastBar, or a count of zero or less, yields nothing.
        /// </summary>
        private static IEnumerable<IBar> CreateFakeLookForwardBars(Symbol symbol, IBar lastBar, int count)
        {
            if (lastBar == null || count <= 0)
                yield break;
            var market = DataMgr.Instance.GetComplexMarketById(symbol.MarketId);
            for (int i = 0; i < count; i++)
            {
                var bar = new PBar
                {
                    StartTime = BusinessMgr.Instance.GetNextPeriod(
                        lastBar.StartTime,
                        lastBar.Duration,
                        market,
                        market.EverydayTrading),
                    Duration = lastBar.Duration
                };
                bar.SetBarFloatField(BarField.Open, lastBar[BarField.Close]);
                bar.SetBarFloatField(BarField.Close, lastBar[BarField.Open]);
                // Low and high come from the previous bar's open and close, in an order chosen by
                // whether its typical price is at or below its low.
                if (lastBar[BarField.Typical] <= lastBar[BarField.Low])
                {
                    bar.SetBarFloatField(BarField.Low, lastBar[BarField.Open]);
                    bar.SetBarFloatField(BarField.High, lastBar[BarField.Close]);
                }
                else
                {
                    bar.SetBarFloatField(BarField.Low, lastBar[BarField.Close]);
                    bar.SetBarFloatField(BarField.High, lastBar[BarField.Open]);
                }
                yield return bar;
                // Chaining from the new bar is what makes the open/close swap alternate and the
                // start times advance one period at a time.
                lastBar = bar;
            }
        }

        /// <summary>
        /// Zero-fills two arrays sized bars plus futureBars and writes only the last lookAheadDays
        /// positions, shifted by futureBars.Count. The expected return is 100 × the rate of change
        /// from each bar's close to the seasonal expected close lookAheadDays later. One
        /// correlation fills all those positions; it compares 3-bar simple moving averages of the
        /// seasonal expected values and of the actual closes from the anchor date onward.
        /// </summary>
        private static void AIOutlookGauge(Symbol symbol, IList<IBar> bars,
            IList<IBar> futureBars,
            int lookAheadDays,
            out float[] expectedReturnArray, out float[] correlationArray)
        {
            correlationArray = ValueHelper.AsArray(0f, (bars.Count + futureBars?.Count) ?? 0);
            expectedReturnArray = ValueHelper.AsArray(0f, (bars.Count + futureBars?.Count) ?? 0);
            // The synthetic future bars give VerifiedSeasonal lookAheadDays positions past the
            // last real bar to project into.
            var emptyFutureBars = CreateFakeLookForwardBars(symbol, bars.Last(), lookAheadDays).ToList();
            int refIndex = 12;
            var lookForwardUnit = SeasonLengthUnit.Weeks;
            VariousIndicators.VerifiedSeasonal(bars, emptyFutureBars, 
                SeasonLengthUnit.Days, 1, 0, 10, refIndex, lookForwardUnit,
                out float[] verifiedClosesPrices, out float[] expectedValues, out float[] expectedCloseValues);
            var anchorBar = bars[bars.Count - 1];
            var anchorDate = VariousIndicators.ShiftBackDate(anchorBar.EndTime, 1, lookForwardUnit, refIndex, DayOfWeek.Friday);
            // Finds the first bar ending on or after the anchor date. With no such bar,
            // FirstOrDefault yields the default tuple, so the index is 0.
            int verifiedSeasonalStartIndex = bars.Select((b, i) => (b, i))
                                                 .FirstOrDefault(pair => pair.b.EndTime >= anchorDate).i;
            int verifiedSeasonalEndIndex = bars.Count - 1 - verifiedSeasonalStartIndex;
            float[] verifiedExpectedValues =  ValueHelper.Range(expectedValues, verifiedSeasonalStartIndex, verifiedSeasonalEndIndex).ToArray();
            float[] verifiedClosePrices = ValueHelper.Range(bars, verifiedSeasonalStartIndex, verifiedSeasonalEndIndex)
                                         .Select(b => b.ClosePrice).ToArray();

            float[] mva = FastMathHelper.SimpleMovingAverage(verifiedExpectedValues, 3);
            float[] cma = FastMathHelper.SimpleMovingAverage(verifiedClosePrices, 3);

            float correlation = Statistical.ComputeCorrelation(mva, cma, mva.Length);
            for (int i = bars.Count - 1; i > bars.Count - 1 - lookAheadDays; i--)
            {
                
                float expectedChange =  MAX_VOMO_SCALED_VALUE * FastMathHelper.CalculateRateOfChange(bars[i].ClosePrice,
                                                                 expectedCloseValues[i + lookAheadDays]);
                correlationArray[i + futureBars.Count] = correlation;
                expectedReturnArray[i + futureBars.Count] = expectedChange;
            }
        }

        /// <summary>
        /// Runs an up and a down ConfirmationStateMachine over the bars and records each bar's
        /// state in upDetection and downDetection: 1/-1 for early detection, 2/-2 for confirmation,
        /// 0 otherwise. The up pass at bar i runs before the down pass, so the down pass already
        /// sees upDetection[i], while the up pass sees downDetection only up to i - 1. Missing or
        /// unequal-length inputs leave both detection arrays all zero.
        /// </summary>
        private static void AIEarlyDetection(IList<IBar> bars, Symbol symbol, bool everydayTrading,
            TrendLength trendLength, bool allowOverlap, int threshold, bool startInConfirmation, 
            bool rsiCriteria, int rsiLevel, bool weakConfirmCriteria, int checkTrendDays, int breakDetectionDays, 
            Func<string, Indicator> getIndicator, bool tripleCrossCriteria, int daysInTrend, out float[] downDetection, out float[] upDetection,
            out float[] mDiff, out float[] lDiff, out float[] pma, out float[] ama)
        {
            // Multiplier passed to the PMA/AMA crossing and up/down tests: 0.45 for Long, 0.1 for
            // Short and 0.25 for any other trend length.
            float atrMultiplier;
            switch (trendLength)
            {
                case TrendLength.Long:
                    atrMultiplier = 0.45f;
                    break;
                case TrendLength.Short:
                    atrMultiplier = 0.1f;
                    break;
                default:
                    atrMultiplier = 0.25f;
                    break;
            }
            downDetection = ValueHelper.AsArray(0f, bars.Count);
            upDetection = ValueHelper.AsArray(0f, bars.Count);
            PopulateInputs(bars, symbol, everydayTrading, getIndicator,
                out mDiff, out lDiff, out pma, out ama,
                out var rsi, out var tcrossShort, out var tcrossMedium);
            if (bars.IsNone() || mDiff.IsNone() || lDiff.IsNone() || pma.IsNone() || ama.IsNone())
                return;
            if (mDiff.Length != lDiff.Length || lDiff.Length != pma.Length || pma.Length != ama.Length)
                return;
            // Crossings of the medium and long diff series, with a zero multiplier, serve as the
            // potential early detections.
            var pmaAmaUpDown = FastMathCompound.CrossingUpDown(mDiff, lDiff, 0f);

            var mDiffResult = TradeShark.NeuralIndex(bars).strength;
            float[] neuralX = mDiffResult.strength;
            // Confirmations come from the sign of the neural strength, with weak relative-strength
            // bars cleared.
            var potentialConfirmationsUp =
                CalculatePotentialConfirmations(bars, pmaAmaUpDown, true, threshold, neuralX);
            var potentialConfirmationsDown =
                CalculatePotentialConfirmations(bars, pmaAmaUpDown, false, threshold, neuralX);
            
            var pmaAmaCrossUpDown =
                FastMathCompound.CrossingUpDown(pma, ama, atrMultiplier);
            var pmaAmaEndingCondition =
                FastMathCompound.UpDown(pma, ama, atrMultiplier);
            // Each machine weak-confirms only when both the RSI criterion and weak confirmation
            // are on.
            var upMachine =
                new ConfirmationStateMachine(allowOverlap,
                    rsiCriteria && weakConfirmCriteria, breakDetectionDays);
            var downMachine =
                new ConfirmationStateMachine(allowOverlap,
                    rsiCriteria && weakConfirmCriteria, breakDetectionDays);
            for (int i = 0; i < pma.Length; i++)
            {
                var result =
                    GetPossibleEvents(i, upMachine.State, pmaAmaUpDown,
                        potentialConfirmationsUp,
                        pmaAmaCrossUpDown,
                        pmaAmaEndingCondition, true, neuralX,
                        rsiCriteria, rsiLevel, rsi, weakConfirmCriteria, checkTrendDays,
                        upDetection, downDetection, breakDetectionDays, mDiff, lDiff,
                        tripleCrossCriteria, daysInTrend, tcrossShort, tcrossMedium);
                // The events for this bar drive the transition first, and PopulateResults then
                // records the resulting state.
                upMachine.Transition(result, startInConfirmation);
                PopulateResults(i, upMachine.State, upDetection, true,
                    result.Contains(ConfirmationStateMachine.Events.EndDetected), pma, ama);
                result =
                    GetPossibleEvents(i, downMachine.State, pmaAmaUpDown,
                        potentialConfirmationsDown,
                        pmaAmaCrossUpDown,
                        pmaAmaEndingCondition, false, neuralX,
                        rsiCriteria, rsiLevel, rsi, weakConfirmCriteria, checkTrendDays,
                        downDetection, upDetection, breakDetectionDays, mDiff, lDiff,
                        tripleCrossCriteria, daysInTrend, tcrossShort, tcrossMedium);
                downMachine.Transition(result, startInConfirmation);
                PopulateResults(i, downMachine.State, downDetection, false,
                    result.Contains(ConfirmationStateMachine.Events.EndDetected), pma, ama);
            }
        }

        /// <summary>
        /// Starts from UpDown of neuralX against zero and, for the requested direction, clears each
        /// bar whose PRelativeStrength magnitude is at most threshold. Example: threshold 15, up, a
        /// value of 1 and a PRelativeStrength of -12 give 0; with 20 the value stays 1. Bars
        /// without PRelativeStrength, and values pointing the other way, are kept.
        /// </summary>
        private static float[] CalculatePotentialConfirmations(IList<IBar> bars, float[] potentialEarlyDetections, bool up,
                                                               int threshold, float[] neuralX)
        {
            var zeros = ValueHelper.AsArray(0f, neuralX.Length);
            float[] potentialConfirmations =
                FastMathCompound.UpDown(neuralX, zeros, 0f);
            potentialConfirmations.ForEach((v, i) =>
            {
                if ((potentialConfirmations[i] == 1f && up) || (potentialConfirmations[i] == -1f && !up))
                {
                    if (bars[i].PRelativeStrength.HasValue &&
                        Math.Abs(bars[i].PRelativeStrength.Value) <= threshold)
                    {
                        potentialConfirmations[i] = 0f;
                    }
                }
            });

            return potentialConfirmations;
        }

        /// <summary>
        /// Calculates the seven helper indicators over the same bars and keeps the first series of
        /// each. A missing indicator or a null result leaves that output null, which
        /// AIEarlyDetection treats as missing input for mDiff, lDiff, pma and ama.
        /// </summary>
        private static void PopulateInputs(IList<IBar> bars,
            Symbol symbol,
            bool everydayTrading,
            Func<string, Indicator> getIndicator, out float[] mDiff, out float[] lDiff, out float[] pma,
            out float[] ama, out float[] rsi, out float[] tcrossShort, out float[] tcrossMedium)
        {
            var mediumDiffIndicator = getIndicator("XTMediumDiff");
            var longDiffIndicator = getIndicator("XTLongDiff");
            var rsiIndicator = getIndicator("RSI");
            var pmaMedium = getIndicator("PMAMedium");
            var amaMedium = getIndicator("AMAMedium");
            var tcrossShortIndicator = getIndicator("TCrossShort");
            var tcrossMediumIndicator = getIndicator("TCrossMedium");

            var (mediumDiffValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    mediumDiffIndicator,
                    false,
                    getIndicator,
                    null);
            var (longDiffValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    longDiffIndicator,
                    false,
                    getIndicator,
                    null);
            var (pmaValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    pmaMedium,
                    false,
                    getIndicator,
                    null);
            var (amaValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    amaMedium,
                    false,
                    getIndicator,
                    null);
            var (rsiValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    rsiIndicator,
                    false,
                    getIndicator,
                    null);
            var (tcrossShortValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    tcrossShortIndicator,
                    false,
                    getIndicator,
                    null);
            var (tcrossMediumValues, _) =
                Calculate(bars,
                    symbol,
                    everydayTrading,
                    bars,
                    null,
                    tcrossMediumIndicator,
                    false,
                    getIndicator,
                    null);
            mDiff = mediumDiffValues?[0];
            lDiff = longDiffValues?[0];
            pma = pmaValues?[0];
            ama = amaValues?[0];
            rsi = rsiValues?[0];
            tcrossShort = tcrossShortValues?[0];
            tcrossMedium = tcrossMediumValues?[0];
        }

        /// <summary>
        /// Records the state for bar index; Neutral leaves the existing value, which starts at 0.
        /// When a break ends a confirmation, the previous bar's 2 (or -2) is replaced by 1 + x (or
        /// -1 - x), where x is the point at which the PMA and AMA segments from index - 1 to index
        /// cross. PMA 10 to 8 and AMA 9 to 9 cross at x = 0.5, so an up value becomes 1.5. A
        /// crossing at or outside the segment ends leaves the value at 2.
        /// </summary>
        private static void PopulateResults(int index, ConfirmationStateMachine.States state,
            float[] detectionArray, bool up, bool isBreak, float[] pma, float[] ama)
        {
            if (state == ConfirmationStateMachine.States.EarlyDetection)
            {
                detectionArray[index] = up ? 1 : -1;
            }
            else if (state == ConfirmationStateMachine.States.Confirmation)
            {
                detectionArray[index] = up ? 2 : -2;
            }

            if (isBreak)
            {
                if (state == ConfirmationStateMachine.States.Neutral)
                {
                    if (index > 1)
                    {
                        if ((detectionArray[index - 1] == 2 && up) ||
                            (detectionArray[index - 1] == -2 && !up))
                        {
                            float x1 = 0;
                            float x2 = 1;
                            float y1 = pma[index - 1];
                            float y2 = pma[index];
                            float y3 = ama[index - 1];
                            float y4 = ama[index];
                            Point p1 = new Point(x1, y1);
                            Point p2 = new Point(x1, y3);
                            Point p3 = new Point(x2, y2);
                            Point p4 = new Point(x2, y4);
                            if (ShapeUtils.CalculateIntersectionPoint(p1, p3, p2, p4,
                                    out Point? intersection))
                            {
                                if (intersection != null)
                                {
                                    if (intersection.Value.X > 0 && intersection.Value.X < 1)
                                    {
                                        detectionArray[index - 1] = up ? (float)intersection.Value.X + 1 :(float)-intersection.Value.X -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Collects the events for one bar and direction. EndDetected is added when the PMA/AMA
        /// crossing goes against the direction, Detected or DetectionBreak come from the diff
        /// crossing, and Break is added when breakDetectionDays exceeds 1 and the ending condition
        /// is against the direction. The confirmation, trend-days and triple-cross checks follow.
        /// Their order matters, because the later checks look for EndDetected and Confirmed added
        /// earlier.
        /// </summary>
        private static List<ConfirmationStateMachine.Events> GetPossibleEvents(int index,
                                                                               ConfirmationStateMachine.States currentState,
                                                                               float[] potentialEarlyDetections,
                                                                               float[] potentialConfirmations,
                                                                               float[] confirmationEnds,
                                                                               float[] confirmationEndCondition,
                                                                               bool up,
                                                                               float[] neuralX,
                                                                               bool rsiCriteria,
                                                                               int rsiLevel,
                                                                               float[] rsi,
                                                                               bool weakConfirmCriteria,
                                                                               int checkTrendDays,
                                                                               float[] trendDetection,
                                                                               float[] oppositeTrendDetection,
                                                                               int breakDetectionDays,
                                                                               float[] mDiff, 
                                                                               float[] lDiff,
                                                                               bool tripleCrossCriteria,
                                                                               int daysInTrend,
                                                                               float[] tcrossShort,
                                                                               float[] tcrossMedium)
        {
            
            var result = new List<ConfirmationStateMachine.Events>();
            {
                if ((confirmationEnds[index] == -1 && up) || (confirmationEnds[index] == 1 && !up))
                {
                    result.Add(ConfirmationStateMachine.Events.EndDetected);
                }
                // For the down machine the meaning flips: a crossing of -1 is its Detected and +1
                // its DetectionBreak.
                if (potentialEarlyDetections[index] == 1)
                {
                    result.Add(up
                        ? ConfirmationStateMachine.Events.Detected
                        : ConfirmationStateMachine.Events.DetectionBreak);
                }
                else if (potentialEarlyDetections[index] == -1)
                {
                    result.Add(!up
                        ? ConfirmationStateMachine.Events.Detected
                        : ConfirmationStateMachine.Events.DetectionBreak);
                }
                if (breakDetectionDays > 1)
                {
                    if ((up && confirmationEndCondition[index] < 0) || 
                        (!up && confirmationEndCondition[index] > 0))
                    {
                        result.Add(ConfirmationStateMachine.Events.Break);
                    }
                }
                CheckConfirmation(index, currentState, potentialConfirmations, up, rsiCriteria, rsiLevel, rsi,
                    weakConfirmCriteria, result, mDiff, lDiff);
                CheckConfirmationTrendDays(index, currentState, up, neuralX, rsi, checkTrendDays, trendDetection,
                    oppositeTrendDetection, result);
                CheckTripleCross(index, 
                                 currentState, 
                                 up,
                                 trendDetection,
                                 oppositeTrendDetection, 
                                 result, 
                                 tripleCrossCriteria, 
                                 daysInTrend, 
                                 tcrossShort, 
                                 tcrossMedium);
            }
            return result;
        }

        /// <summary>
        /// Adds EndDetected during a confirmation, current or just Confirmed, when three things
        /// hold: the opposite trend was confirmed on the previous bar, it came first by at least
        /// daysInTrend days, and the short triple-cross value is on the wrong side of the medium
        /// one. Each guard that fails returns without adding anything.
        /// </summary>
        static void CheckTripleCross(int index,
                                     ConfirmationStateMachine.States currentState,
                                     bool up,
                                     float[] trendDetection,
                                     float[] oppositeTrendDetection,
                                     List<ConfirmationStateMachine.Events> result,
                                     bool tripleCrossCriteria, 
                                     int daysInTrend,
                                     float[] tcrossShort,
                                     float[] tcrossMedium)
        {
            bool IsTripleCrossOK(int i)
            {   
                // && binds tighter than ||, so this reads (up and short ≥ medium) or (down and
                // short ≤ medium); equality counts as OK in both directions.
                return up && tcrossShort[i] >= tcrossMedium[i] || 
                    !up && tcrossShort[i] <= tcrossMedium[i];
            }

            if (!tripleCrossCriteria)
                return;
            if (result.Contains(ConfirmationStateMachine.Events.EndDetected))
                return;
            if (currentState != ConfirmationStateMachine.States.Confirmation && !result.Contains(ConfirmationStateMachine.Events.Confirmed))
                return;
            // At index 0 this guard passes, but WasOppositeTrendFirst then returns false, so
            // nothing is added.
            if (index > 0 && Math.Abs(oppositeTrendDetection[index - 1]) != 2)
                return;
            if (!WasOppositeTrendFirst(index, trendDetection, oppositeTrendDetection, out int howManyDays))
                return;
            if (howManyDays < daysInTrend)
                return;
            if (!IsTripleCrossOK(index))
            {
                result.Add(ConfirmationStateMachine.Events.EndDetected);
                return;
            }
        }

        /// <summary>
        /// Adds EndDetected when three things hold. The machine is confirming. Both trends were
        /// confirming on the previous bar, with the opposite one first. None of the last
        /// checkTrendDays bars, from index down to index - checkTrendDays + 1, has neuralX or RSI
        /// on the trend's side. For example, checkTrendDays 3 at index 10 checks bars 10, 9 and 8.
        /// </summary>
        static void CheckConfirmationTrendDays(int index,
                                                ConfirmationStateMachine.States currentState,
                                                 bool up,
                                                 float[] neuralX,
                                                 float[] rsi,
                                                 int checkTrendDays,
                                                 float[] trendDetection,
                                                 float[] oppositeTrendDetection,
                                                 List<ConfirmationStateMachine.Events> result)
        {
            bool IsNeuralIndexOk(int i)
            {
                return (neuralX[i] > 0 && up) || (neuralX[i] < 0 && !up);
            }
            // RSI agrees at 51 or above for up and at 49 or below for down, so values strictly
            // between agree with neither. With no RSI series every bar counts as OK, and no
            // EndDetected is added.
            bool IsRSIOK(int i)
            {
                if (!rsi.IsNone())
                {
                    if ((up && rsi[i] >= 51) || (!up && rsi[i] <= 49))
                        return true;
                    return false;
                }
                return true;
            }
            bool IsTrendOk(int i)
            {
                return IsNeuralIndexOk(i) || IsRSIOK(i);
            }
            if (checkTrendDays == 0)
                return;
            if (index < checkTrendDays)
                return;

            if (currentState != ConfirmationStateMachine.States.Confirmation)
                return;
            if (result.Contains(ConfirmationStateMachine.Events.EndDetected))
                return;
            if (!BothTrendsInConfirmation(index,
                    trendDetection,
                    oppositeTrendDetection))
                return;

            if (!WasOppositeTrendFirst(index,
                    trendDetection,
                    oppositeTrendDetection,
                    out int daysBefore))
                return;

            for (int i = index; i > index - checkTrendDays; i--)
            {
                if (IsTrendOk(i))
                    return;
            }
            result.Add(ConfirmationStateMachine.Events.EndDetected);
        }
        /// <summary>
        /// Looks back from index - 2 past the run where both trends were confirming (the product of
        /// their values is ±4). Returns true when the opposite trend was confirming just before
        /// that run. howManyDaysBefore is set only in that case and stays 0 otherwise.
        /// </summary>
        static bool WasOppositeTrendFirst(int index,
                                          float[] trendDetection,
                                          float[] oppositeTrendDetection,
                                          out int howManyDaysBefore)
        {
            // Find if both are confirming - first is confirming
            // Then find the index where the opposite has stopped confirming

            howManyDaysBefore = 0;
            int foundIndex = index - 2;
            for (; foundIndex >= 0 &&
                   Math.Abs(trendDetection[foundIndex] *
                   oppositeTrendDetection[foundIndex]) == 4; foundIndex--)
                ;
            // foundIndex - 1 must exist, so a run reaching index 0 returns false.
            if (foundIndex < 1)
                return false;
            if (Math.Abs(oppositeTrendDetection[foundIndex - 1]) == 2)
            {
                int beforeOppositeRun = foundIndex - 2;
                for (; beforeOppositeRun >= 0 &&
                       Math.Abs(oppositeTrendDetection[beforeOppositeRun]) == 2; beforeOppositeRun--)
                    ;
                // Example: index 20, both confirmed on 15..18 so foundIndex = 14, opposite
                // confirmed on 10..13 so beforeOppositeRun = 9, giving 20 - 2 - 9 = 9 days.
                howManyDaysBefore = index - 2 - beforeOppositeRun;
            }
            return Math.Abs(oppositeTrendDetection[foundIndex - 1]) == 2;
        }
        /// <summary>
        /// True when both detection arrays held ±2 on the previous bar; false at index 0.
        /// </summary>
        static bool BothTrendsInConfirmation(int index,
                                             float[] trendDetection,
                                             float[] oppositeTrendDetection)
        {
            if (index > 0)
            {
                if (Math.Abs(trendDetection[index - 1]) == 2 &&
                    Math.Abs(oppositeTrendDetection[index - 1]) == 2)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Does nothing while already in Confirmation. A confirmation in the trend's direction,
        /// plus RSI of at least 51 - rsiLevel for up or at most 49 + rsiLevel for down, adds
        /// Confirmed; rsiLevel 16 needs RSI ≥ 35 for up or ≤ 65 for down. If mDiff is also on the
        /// trend's side of lDiff and Detected is not yet present, Detected is added too. When the
        /// full test fails and weak confirmation is on, NeuralIndexConfirm or RSIConfirm is added
        /// for whichever half passed.
        /// </summary>
        static void CheckConfirmation(int index,
                                      ConfirmationStateMachine.States currentState,
                                      float[] potentialConfirmations,
                                      bool up,
                                      bool rsiCriteria,
                                      int rsiLevel,
                                      float[] rsi,
                                      bool weakConfirmCriteria,
                                      List<ConfirmationStateMachine.Events> result,
                                      float[] mDiff,
                                      float[] lDiff)
        {
            bool IsNeuralIndexOk(int i)
            {
                return (potentialConfirmations[i] == 1 && up) || (potentialConfirmations[i] == -1 && !up);
            }
            bool IsRSIOKorNotSelected(int i)
            {
                // RSI is ignored when the RSI criterion is off or no RSI series exists.
                return !rsiCriteria || rsi.IsNone() || ((up && rsi[i] >= 51 - rsiLevel) || (!up && rsi[i] <= 49 + rsiLevel));
            }
            if (currentState == ConfirmationStateMachine.States.Confirmation)
                return;
            if (IsNeuralIndexOk(index) && IsRSIOKorNotSelected(index))
            {
                result.Add(ConfirmationStateMachine.Events.Confirmed);
                if (!result.Contains(ConfirmationStateMachine.Events.Detected) &&
                    ((mDiff[index] > lDiff[index] && up) ||
                    (mDiff[index] < lDiff[index] && !up)))
                {
                    result.Add(ConfirmationStateMachine.Events.Detected);
                }
            }
            else if (rsiCriteria && weakConfirmCriteria)
            {
                if (IsNeuralIndexOk(index))
                {
                    result.Add(ConfirmationStateMachine.Events.NeuralIndexConfirm);
                }
                else
                {
                    if (IsRSIOKorNotSelected(index))
                    {
                        result.Add(ConfirmationStateMachine.Events.RSIConfirm);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches seasonal data for lookbackYears up to the year of the last bar and maps it onto
        /// pbars and futureBars as an index or a price series. Any other abbreviation leaves the
        /// single slot null.
        /// </summary>
        private static float[][] CalculateSeasonal(Symbol symbol, IList<IBar> pbars, IList<IBar> futureBars, Indicator indicator, int lookbackYears)
        {
            if (pbars.IsNone())
                return null;
            if (lookbackYears < 1)
                return null;
            BarDuration barType = pbars[0].Duration;
            int dataUntilYear = pbars[pbars.Count - 1].StartTime.Year;
            float[][] cvalues = new float[1][];
            var data = BusinessMgr.Instance.GetSeasonalData(symbol, barType, dataUntilYear, lookbackYears);

            if (indicator.Abbreviation == "SeasonalIndex")
            {
               cvalues[0] = Seasonal.MapSeasonalIndex(pbars, futureBars, data);
            }
            else if (indicator.Abbreviation == "SeasonalPrice")
            {
                cvalues[0] = Seasonal.MapSeasonalPrice(pbars, futureBars, data);
            }
            return cvalues;
        }

        /// <summary>
        /// Fetches one seasonal series covering pbars' date range plus the future dates.
        /// WilSeasonalAdjP keeps the historical part plus one more value (120 values with 20 future
        /// dates keep 101) and turns it into a seasonally adjusted price. Otherwise a series
        /// shorter than pbars plus futureBars is shifted right by the shortfall, so 110 values for
        /// 120 bars shift by 10. A null series gives null.
        /// </summary>
        private static float[][] CalculateWilliamsSeasonal(Symbol symbol, IList<IBar> pbars, IList<IBar> futureBars, Indicator indicator, int lookbackYears, int lookBack,  bool useDetrend)
        {
            if (pbars.Count < 1)
                return null;
            if (lookbackYears < 1)
                return null;
            BarDuration barType = pbars[0].Duration;
            var futureBarDates = futureBars.Select(b => b.StartTime).ToList();          
            float[][] results = new float[1][];

            results[0] = BusinessMgr.Instance.GetWilliamsSeasonalData(symbol, barType, lookbackYears, pbars[0].StartTime, pbars[pbars.Count - 1].StartTime, futureBarDates, lookBack, useDetrend);
            
            int totalCount = pbars.Count + futureBars.Count;
            if (indicator.Abbreviation == "WilSeasonalAdjP")
            {
                // Create Seasonally Adjusted Price series.
                results[0] = Williams.SeasonallyAdjustedPrice(pbars, results[0]?.Take(results[0].Length - futureBarDates.Count + 1).ToArray());
            }
            else if (results[0].IsAny())
            {
                if (results[0].Length < totalCount)
                {
                    int shift = totalCount - results[0].Length;
                    results[0] = Williams.ShiftDataRight(results[0], shift, totalCount);
                }
            }
            return results?[0] != null ? results : null;
        }

        /// <summary>
        /// Builds eight per-bar series from the symbol's IV trend items, matched by bar start time:
        /// D1..D5, M, then the max and min of the non-NaN D values. Bars without an item get NaN in
        /// all eight. Offline mode throws BarDataOfflineException, a null item list is treated as
        /// empty, and duplicate dates make ToDictionary throw.
        /// </summary>
        private static float[][] CalculateIVTrend(Symbol symbol, IList<IBar> pbars)
        {
            if (!BusinessMgr.Instance.IsOnline)
                throw new BarDataOfflineException("Indicator is not available in Offline mode");
            Dictionary<DateTime, IVTrendItem> data =
                               (BusinessMgr.Instance.GetIVTrendData(symbol) ?? new IVTrendItem[0])
                    .ToDictionary(td => td.Date, td => td);

            var result = new float[8][];
            for (int i = 0; i < result.Length; i++)
                result[i] = new float[pbars.Count];

            pbars.ForEach((b, i) =>
            {
                IVTrendItem item = data.ItemWithKeyOrDefault(b.StartTime);
                result[0][i] = item?.D1 ?? float.NaN;
                result[1][i] = item?.D2 ?? float.NaN;
                result[2][i] = item?.D3 ?? float.NaN;
                result[3][i] = item?.D4 ?? float.NaN;
                result[4][i] = item?.D5 ?? float.NaN;
                result[5][i] = item?.M ?? float.NaN;
                if (item != null)
                {
                    var minMax = new float[] { item.D1, item.D2, item.D3, item.D4, item.D5 }
                                                        .Where(x => !float.IsNaN(x))
                                                        .MinMax();
                    result[6][i] = minMax.Value.max;
                    result[7][i] = minMax.Value.min;
                }
                else
                {
                    result[6][i] = float.NaN;
                    result[7][i] = float.NaN;
                }
            });
            return result;
        }
        /// <summary>
        /// Reads the text between the first '(' and the first ')' as alternating indicator names
        /// and integer item indexes. An odd trailing entry is dropped, and a non-integer index
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public static (string function, string[] indicators, int[] options) UnpackCompoundFormula(string text)
        {
            int indexOfOpenBracket = text.IndexOf('(');
            int indexOfClosingBracket = text.IndexOf(')');
            string function = text.Substring(0, indexOfOpenBracket);
            string[] props =
                text.Substring(indexOfOpenBracket + 1, indexOfClosingBracket - indexOfOpenBracket - 1).Split(',');
            int count = props.Length / 2;
            var indicators = new string[count];
            var options = new int[count];
            for (int i = 0; i < count; i++)
            {
                int idx = i * 2;
                indicators[i] = props[idx];
                options[i] = Convert.ToInt32(props[idx + 1]);
                // For NeuralX without the three-state switch, option 0 becomes 3 and option 1
                // becomes 4. The second test runs after the first, but 3 never equals 1, so each
                // option is remapped at most once.
                if (indicators[i].IsSame("NeuralX") && !IsThreeStateNeuralX)
                {
                    const int NeuralXValue = 0;
                    const int AboveZeroValue = 1;
                    const int BelowZeroValue = 3;
                    const int OscillateValue = 4;
                    if (options[i] == NeuralXValue)
                        options[i] = BelowZeroValue;
                    if (options[i] == AboveZeroValue)
                        options[i] = OscillateValue;
                }
            }
            return (function, indicators, options);
        }
        /// <summary>
        /// Returns the first symbol found for the ID, or null when the lookup returns none.
        /// </summary>
        private static Symbol GetSymbol(long id)
        {
            return DataMgr.Instance.GetSymbolsBySymbolIds(id.AsList())
                .FirstOrDefault();
        }
        /// <summary>
        /// Get the symbol bars
        /// </summary>
        /// <param name="symbol">The symbol to get the bars for</param>
        /// <param name="duration">The bar duration</param>
        /// <param name="start">The start date (inclusive)</param>
        /// <param name="end">the end date (inclusive)</param>
        /// <returns>The list that was built after downloading the data for the symbol. Not exception safe</returns>
        private static IEnumerable<IBar> GetSymbolBars(Symbol symbol, BarDuration duration, DateTime start, DateTime end)
        {
            try
            {
                var barsResult = BusinessMgr.Instance.GetBarsForDates(symbol, duration, start, end);
                // A failure reported inside the result is rethrown, so the catch below logs it
                // like any other exception before it propagates.
                if (barsResult.ExceptionInfo != null)
                    throw barsResult.ExceptionInfo;
                return barsResult.Data.Bars;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }


        }
        /// <summary>
        /// Returns the larger of the lookback derived from the formula and parameters (0 when none
        /// is derived) and the indicator's own LookbackPeriods. ToDictionary throws on duplicate
        /// parameter names.
        /// </summary>
        public static int GetLookbackPeriods(Indicator indicator)
        {
            return Math.Max(Shared.FastMath.GetLookbackPeriods(indicator.Formula, indicator.GetIndicatorParameters().ToDictionary(ip => ip.Name, ip => ip.ParameterValue))
                                            .GetValueOrDefault(),
                            indicator.LookbackPeriods);
        }
        /// <summary>
        /// Returns the parameter-derived look-ahead, except for Ichimoku with AddLookForward, where
        /// it is at least KijunPeriod (default 21). For example, no derived value and a kijun of 26
        /// give 26.
        /// </summary>
        public static int? GetLookAheadRecommendedPeriod(Indicator indicator)
        {
            int? lookAheadPeriods = Shared.FastMath.GetLookAheadPeriods(indicator.GetIndicatorParameters()
                                                                                 .ToDictionary(ip => ip.Name, ip => ip.ParameterValue));
            if (!indicator.IsIchimoku())
                return lookAheadPeriods;
            if (!indicator.GetBooleanParameterValue("AddLookForward"))
                return lookAheadPeriods;
            int kijun = indicator.GetParameterValue("KijunPeriod", 21);
            return Math.Max(lookAheadPeriods.GetValueOrDefault(), kijun);
        }

        /// <summary>
        /// Cache entry for GetIndexBars. Start and End are the requested range, not the times of
        /// the first and last bars actually returned.
        /// </summary>
        private class RetrievedBars
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public List<IBar> Bars { get; set; }
        }

        /// <summary>
        /// Optional extraData for the CandlestickPatterns case, supplying the confidence filter
        /// applied to found patterns.
        /// </summary>
        public class CandlestickPatternsCalculationExtraData
        {
            public Func<TaldaDex.Code.CandlestickPattern, bool> ConfidenceLevelCriteria { get; set; }
        }
    }
}
