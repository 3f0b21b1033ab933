/*
 * Turns computed indicator arrays into per-bar value holders stored in columnValues by item hash,
 * then builds on those holders: range bars, harmonic, candlestick and cup-and-handle pattern data,
 * and trading-strategy state. The range, pattern, strategy and tooltip code all read holders from
 * columnValues, so they depend on the series that FillValueSeries stores. Candlestick application
 * also keeps the pattern dictionary in a field, hands it to a lazily created recognizer and
 * rebuilds patternCounts. Gauges and strategy options read single values through
 * GetIndicatorValue, either at a given timestamp or at the latest point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldaDex.Code;
using static TaldaDex.Code.ChartPatterns;
using static TaldaDex.Code.ZigZagHarmonicPatterns;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Features.ChartSimple;
using Shared;
using Utility.Helpers;
using OptionsStrategy = Shared.TODataService.OptionsStrategy;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        /// <summary>
        /// Reads row 0 of newData as the actual values, row 1 as predicted values and row 2 as
        /// epochs; ElementAtOrDefault turns a missing row into null instead of throwing. The loop
        /// indexes timeStamps and every present row up to count, so count must not exceed any of
        /// their lengths.
        /// </summary>
        private void FillValueSeries(IList<DateTime> timeStamps, float[][] newData, int count, ViewIndicatorItem item)
        {

            var allAtiValues = newData.ElementAtOrDefault(0);
            var predictedAtiValues = newData.ElementAtOrDefault(1);
            var predictionEpoch = newData.ElementAtOrDefault(2);

            // Returning here writes nothing, so any holder already stored for this item stays in
            // columnValues.
            if (allAtiValues == null || allAtiValues.Length == 0)
            {
                return;
            }

            var actualAtiHolder = new CalculatedValues(count);
            for (var i = 0; i < count; i++)
            {
                var timeStamp = timeStamps.ElementAt(i);
                var valueHolder = new ComputedValueHolder
                {
                    TimeStamp = timeStamp,
                    Value = allAtiValues[i]
                };

                // Every holder carries the whole newData array and its own index, so later readers
                // can reach neighbouring rows from one point.
                valueHolder[ResourceStrings.Lookup(165794)] = newData;
                valueHolder[ResourceStrings.Lookup(165823)] = i;
                // Predicted values and epochs are attached only to points whose actual value is a
                // number, and only when their own value is a number; the int cast truncates, so
                // 3.7 becomes 3.
                if (ValueHelper.IsNumber(allAtiValues[i]))
                {
                    if (predictionEpoch != null)
                    {
                        if (ValueHelper.IsNumber(predictionEpoch[i]))
                        {
                            valueHolder[ResourceStrings.Lookup(165850)] = (int) predictionEpoch[i];
                        }
                    }
                    if (predictedAtiValues != null)
                    {
                        if (ValueHelper.IsNumber(predictedAtiValues[i]))
                        {
                            valueHolder[ResourceStrings.Lookup(165869)] = (int) predictedAtiValues[i];
                        }
                    }

                }
                actualAtiHolder.Add(valueHolder);
            }
            actualAtiHolder.HighlightedIndices = new int[0];
            // Replaces any earlier series for this item's hash.
            columnValues[item.AbbreviationHash] = actualAtiHolder;


        }

        /// <summary>
        /// Orders the items that have the triple-cross placeholder by their count. The first one
        /// passing IsNotBaseAbbreviationK becomes the minimum series, and the last one passing
        /// IsOtherItem becomes the maximum series. If either is missing, nothing is built.
        /// </summary>
        private void BuildRangeSeries(int count, ViewIndicator info)
        {
            var pair = new ItemPairFilter();
            var items = info.IndicatorItems
                .Where(DelegateCache.Instance.HasTripleCrossPlaceholder)
                .OrderBy(DelegateCache.Instance.GetTripleCrossCount)
                .ToList();
            pair.FirstItem = items.Where(DelegateCache.Instance.IsNotBaseAbbreviationK).FirstOrDefault();
            pair.SecondItem = items.Where(pair.IsOtherItem).LastOrDefault();
            if (pair.FirstItem == null || pair.SecondItem == null)
            {
                return;
            }

            var minValues = columnValues[pair.FirstItem.AbbreviationHash];
            var maxValues = columnValues[pair.SecondItem.AbbreviationHash];
            // The first remaining item outside the pair supplies the predicted minimum; with no
            // such item the lookup key falls back to -1.
            var predictedItem = items.Where(pair.IsNotInPair).FirstOrDefault();
            var predictedValues = columnValues[predictedItem?.AbbreviationHash ?? -1L];
            var rangeSeries = new PriceBarList(count);
            // Timestamps come from the minimum series, and the minimum, maximum and predicted
            // series are all indexed up to count, so each needs at least count points.
            for (var i = 0; i < count; i++)
            {
                var timeStamp = minValues[i].TimeStamp;
                var bar = new PriceBar
                {
                    TimeStamp = timeStamp,
                    AMin = new ComputedValueHolder(timeStamp, minValues[i].Value),
                    AMax = new ComputedValueHolder(timeStamp, maxValues[i].Value),
                    PMin = new ComputedValueHolder(timeStamp, predictedValues != null ? predictedValues[i].Value : (object) float.NaN),
                    PMax = new ComputedValueHolder(timeStamp, float.NaN)
                };
                rangeSeries.Add(bar);
            }
            // The range bars go into indicatorValues, not columnValues, under a key extended with
            // BuildStamp.
            indicatorValues[info.AbbreviationHashExtra(IndicatorSeriesBuilder.BuildStamp)] = rangeSeries;
        }

        /// <summary>
        /// Uses the first indicator item's holders and passes each one, with the harmonic patterns
        /// and dates, to context.PopulateHolder.
        /// </summary>
        private void ApplyHarmonicPatterns(int _i, ViewIndicator info, IList<DateTime> timeStamps, List<HarmonicPattern> harmonicPatterns)
        {
            var context = new HarmonicContext();
            context.HarmonicPatterns = harmonicPatterns;
            context.Dates = timeStamps;
            var usedAtiHolderItem = info.IndicatorItems[0];
            var actualAtiHolder = columnValues[usedAtiHolderItem.AbbreviationHash];
            if (actualAtiHolder == null)
            {
                return;
            }

            actualAtiHolder.ForEach(context.PopulateHolder);
        }

        /// <summary>
        /// Unlike the harmonic and cup-and-handle paths, this one goes on when the holder list is
        /// null. The pattern field, the recognizer and the counts are still updated from the given
        /// dictionary.
        /// </summary>
        private void ApplyCandlestickPatterns(
            int _i, ViewIndicator info, IList<DateTime> timeStamps, CandlestickPatternsDictionary candlestickPatterns)
        {
            var context = new CandlestickContext();
            context.CandlestickPatterns = candlestickPatterns;
            context.Dates = timeStamps;
            var usedAtiHolderItem = info.IndicatorItems[0];
            var actualAtiHolder = columnValues[usedAtiHolderItem.AbbreviationHash];
            if (actualAtiHolder != null)
            {
                actualAtiHolder.ForEach(context.PopulateHolder);
            }

            // The recognizer is created on first use and reused afterwards, and only its pattern
            // set is replaced.
            if (patternRecognizer == null)
            {
                patternRecognizer = new PatternRecognizer();
            }
            this.candlestickPatterns = context.CandlestickPatterns;
            patternRecognizer.CandlestickPatterns = context.CandlestickPatterns;
            RefreshCandlestickPatterns();
        }

        /// <summary>
        /// Works like the harmonic path: it returns with no change when the first item has no
        /// holders.
        /// </summary>
        private void ApplyCupAndHandle(int _i, ViewIndicator info, IList<DateTime> timeStamps, IDictionary<DateTime, CupAndHandle> cupAndHandles)
        {
            var context = new CupAndHandlePopulator();
            context.CupAndHandles = cupAndHandles;
            context.Dates = timeStamps;
            var usedAtiHolderItem = info.IndicatorItems[0];
            var actualAtiHolder = columnValues[usedAtiHolderItem.AbbreviationHash];
            if (actualAtiHolder == null)
            {
                return;
            }

            actualAtiHolder.ForEach(context.PopulateHolder);
        }

        private void RefreshCandlestickPatterns()
        {
            // Counts are rebuilt from scratch on each refresh, so a pattern that is no longer
            // present drops out. With an empty dictionary all counts are cleared.
            patternCounts = new Dictionary<CandlestickPatternType, int>();
            if (!(candlestickPatterns == null || candlestickPatterns.Keys.IsNone()))
            {
                // Each pattern key is counted into the freshly created patternCounts.
                candlestickPatterns.Keys.ForEach(CountCandlestickPattern);
            }
            if (AllCandlestickPatterns.IsAny())
            {
                // After counting, each entry in AllCandlestickPatterns is updated.
                AllCandlestickPatterns.ForEach(UpdatePatternItemCount);
            }
        }

        /// <summary>
        /// Uses the second indicator item's holders and newData rows 0 and 1 as the strategy
        /// series, so it needs at least two items and two rows. Each holder feeds
        /// context.PopulateStrategySteps before the final state is read.
        /// </summary>
        private void ApplyTradingStrategy(int _i, ViewIndicator info, float[][] newData, IList<DateTime> timeStamps, IBar bar, TradingStrategy strategy)
        {
            var context = new StrategyContext();
            context.Strategy = strategy;
            var usedAti = columnValues[info.IndicatorItems[1].AbbreviationHash];
            context.FirstSeries = newData[0];
            context.SecondSeries = newData[1];
            if (usedAti == null)
            {
                return;
            }
            usedAti.ForEach(context.PopulateStrategySteps);

            var strategyStateVal = GetLastStrategyStep(context.Strategy);
            var strategyStateShort = strategyStateVal.Item1;
            var strategyStateLong = strategyStateVal.Item2;
            var strategyStateIsLong = strategyStateVal.Item3;

            // Only the last holder gets the strategy state from the last enabled step.
            usedAti.Last()[ResourceStrings.Lookup(153136)] = strategyStateShort;
            usedAti.Last()[ResourceStrings.Lookup(153246)] = strategyStateLong;
            usedAti.Last()[ResourceStrings.Lookup(153348)] = strategyStateIsLong;
            var _lastIndex = timeStamps.IndexOf(bar.StartTime);
            // Stores how many timestamps lie after the bar's start. With 100 timestamps and the
            // bar at index 97 this gives 100 - 97 - 1 = 2. If the start is not found, IndexOf
            // gives -1 and the value becomes 100.
            var cachedIndex = timeStamps.Count - _lastIndex - 1;
            usedAti.Last()[ResourceStrings.Lookup(165896)] = cachedIndex;
        }

        /// <summary>
        /// Gives NaN scores and false when no step is enabled; the flag is true only when the last
        /// enabled step's action is Buy.
        /// </summary>
        private (float, float, bool) GetLastStrategyStep(TradingStrategy strategy)
        {

            var lastStep = strategy.Steps.LastOrDefault(DelegateCache.Instance.IsStrategyStepEnabled);
            return lastStep == null ? (float.NaN, float.NaN, false) : (lastStep.ShortScoreValue, lastStep.LongScoreValue, lastStep.Action == TradeAction.Buy);
        }

        /// <summary>
        /// For each indicator item included on the chart, takes the panel item with a matching
        /// abbreviation, clones it, sets its value at minDataTime and adds a tooltip. Items with no
        /// matching panel item are dropped, and the panel's Items array is then replaced.
        /// </summary>
        public void UpdateGauge(GaugeGroup panel, ViewIndicator info, DateTime? minDataTime = default)
        {
            var filter = new ChartIndicatorFilter();
            filter.Validator = panel;
            if (info == null || filter.Validator == null) return;
            try
            {
                filter.Validator.Caption = GetGaugeCaption(info);
                filter.Validator.Shape = info.ShowArrows ? GaugeItemShape.Arrow : GaugeItemShape.Circle;

                var indicatorItems = info.IndicatorItems.Where(filter.IsChartIncluded).ToList();
                var itemsToShow = new List<GaugeItem>();
                foreach (var indicatorItem in indicatorItems)
                {
                    var context = new ItemContext();
                    context.Target = indicatorItem;
                    var gi = filter.Validator.Items.FirstOrDefault(context.MatchesAbbreviation)?.Clone();
                    if (gi != null)
                    {
                        gi.Value = GetIndicatorValue(context.Target, minDataTime);
                        ApplyTooltip(info, minDataTime, context.Target, gi);
                        itemsToShow.Add(gi);
                    }
                }
                // The gauge is marked unavailable when no shown item passes DelegateCache.Instance.IsValueFlag, not only
                // when the indicator itself is unavailable.
                filter.Validator.IsUnavailable = info.IsUnavailable || itemsToShow.IsNone(DelegateCache.Instance.IsValueFlag);
                filter.Validator.Items = itemsToShow.ToArray();
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, "BuildGaugeData");
            }
        }

        /// <summary>
        /// Both values are read at the latest point, because a null time is passed on purpose and
        /// minDataTime is not used.
        /// </summary>
        public void ApplyScoreAndStrategy(StrategyOption item, ViewIndicator info, DateTime? minDataTime = default)
        {
            if (info == null || item == null) 
                return;

            try
            {
                var itemOptionsStrategy = 
                    info.IndicatorItems
                    .FirstOrDefault(DelegateCache.Instance.HasAbbreviationL);
                var itemScore = 
                    info.IndicatorItems
                    .FirstOrDefault(DelegateCache.Instance.HasAbbreviationM);
                float strategy = GetIndicatorValue(itemOptionsStrategy, default(DateTime?));
                float score = GetIndicatorValue(itemScore, default(DateTime?));

                // The float-to-int casts truncate, so a strategy value of 2.0 selects the enum
                // member whose value is 2.
                item.Score = (int) score;
                item.Strategy = (OptionsStrategy) (int) strategy;
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, "BuildGaugeData");
            }
        }

        private static string GetGaugeCaption(ViewIndicator info)
        {
            // AI outlook indicators get a fixed caption; all others show their label.
            return info.IsAIOutlook() ? "AI OUTLOOK" : info.Label;
        }

        private void ApplyTooltip(
            ViewIndicator info,
            DateTime? minDataTime,
            ViewIndicatorItem viewIndicatorItem,
            GaugeItem gi)
        {
            // Tooltips are set only for AI outlook and only when the text is not empty; otherwise
            // the cloned item keeps its existing tooltip.
            if (info.IsAIOutlook())
            {
                string tooltip = BuildTooltipText(viewIndicatorItem, minDataTime);
                if (!string.IsNullOrEmpty(tooltip))
                {
                    gi.Tooltip = tooltip;
                }
            }
        }

        /// <summary>
        /// With minDataTime, it picks the first holder whose timestamp equals that time; without
        /// it, it picks the last holder. Only a numeric holder yields text, built by formatting one
        /// float extra value with a format string looked up from resources.
        /// </summary>
        private string BuildTooltipText(ViewIndicatorItem indicatorItem, DateTime? minDataTime)
        {
            var comparer = new TimestampComparer();
            comparer.OptionalTimestamp = minDataTime;
            var hash = indicatorItem.AbbreviationHash;
            if (columnValues.ContainsKey(hash))
            {
                var valueHolders = columnValues[hash];
                var atiValueHolder = comparer.OptionalTimestamp.HasValue 
                    ? valueHolders.FirstOrDefault(comparer.IsTimestampEqual) 
                    : valueHolders.LastOrDefault();
                if (atiValueHolder != null)
                {
                    if (atiValueHolder.IsNumber)
                    {
                        float confidence = atiValueHolder.GetExtraValue<float>(ResourceStrings.Lookup(8382));
                        return confidence.ToString(ResourceStrings.Lookup(151479));
                    }
                }
            }

            // An empty result tells ApplyTooltip to leave the tooltip unchanged.
            return "";
        }

    }
}
