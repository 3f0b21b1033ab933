/*
 * Nested helper classes that each keep a few values in public fields and expose one method that
 * the view model passes around as a predicate, projection or callback for LINQ queries, value
 * holders and indicator refreshes. The caller fills the fields first and then hands over the
 * method; because each method reads its fields at call time, later changes to those fields or to
 * referenced objects are seen. The classes with an Owner field call back into the enclosing view
 * model's private members, so Owner must be set before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using ModelView.Models;
using ModelView.Services.Candlestick;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;
using TaldaDex.Code;
using static TaldaDex.Code.ChartPatterns;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        /// <summary>
        /// Compares against a stored threshold. For Threshold 70, IsAtOrAbove(70) is true because
        /// the test is inclusive, and DistanceFrom(65) returns -5, so negative results mean the
        /// value is below the threshold.
        /// </summary>
        private sealed class IndicatorValueScope
        {
            public int Threshold;

            internal bool IsAtOrAbove(int value)
            {
                return value >= Threshold;
            }

            internal int DistanceFrom(int value)
            {
                return value - Threshold;
            }
        }

        /// <summary>
        /// Same inclusive test and signed distance as IndicatorValueScope, but against Limit. For
        /// example, with Limit 10, value 12 gives true and a distance of 2.
        /// </summary>
        private sealed class ComputedValueScope
        {
            public int Limit;

            internal bool IsAtOrAboveLimit(int value)
            {
                return value >= Limit;
            }

            internal int DistanceFromLimit(int value)
            {
                return value - Limit;
            }
        }

        private sealed class BaseAbbreviationFilter
        {
            public bool UseExclusions;
            public ChartViewModel2 Owner;

            /// <summary>
            /// When UseExclusions is false every indicator passes and Owner is never read. When it
            /// is true, an indicator is dropped if its BaseAbbreviation is one of
            /// Owner.indicatorNames.
            /// </summary>
            internal bool IsIncluded(ViewIndicator indicator)
            {
                if (UseExclusions)
                    return !ValueHelper.In<string>(indicator.BaseAbbreviation, Owner.indicatorNames);

                return true;
            }
        }

        private sealed class BarDateFilter
        {
            public DateTime Timestamp;

            /// <summary>
            /// Only calendar days are compared, so a bar starting late on a day matches a Timestamp
            /// from early that same day.
            /// </summary>
            internal bool MatchesBarDate(IBar bar)
            {
                var barTime = bar.StartTime;
                return barTime.Date == Timestamp.Date;
            }
        }

        private sealed class CandlestickContext2
        {
            public Dictionary<CandlestickPatternType, (float?, int?)> PatternAccuracies;
            public CandlestickPatternConfidenceLevel HighConfidenceLevel;
            public CandlestickPatternConfidenceLevel LowConfidenceLevel;

            /// <summary>
            /// A null pattern is rejected, and a pattern with no bullish or bearish direction is
            /// always kept without a lookup. A directional pattern is kept when its statistical
            /// confidence reaches the level for its direction. The dictionary indexer throws if the
            /// pattern type is missing, so PatternAccuracies needs an entry for each directional
            /// type it can see. Levels are compared as integers, so the enum's numeric order sets
            /// which level counts as higher.
            /// </summary>
            internal bool IsConfidentPattern(CandlestickPattern pattern)
            {
                if (pattern == null)
                    return false;

                if (!pattern.Bullish.HasValue)
                    return true;

                var (accuracy, count) = PatternAccuracies[pattern.PatternType];
                var level = pattern.Bullish.GetValueOrDefault() ? HighConfidenceLevel : LowConfidenceLevel;

                return (int)CandlestickMarketStatistics.GetConfidenceLevel(accuracy, count) >= (int)level;
            }
        }

        private sealed class PatternStatisticsCollector
        {
            public Dictionary<CandlestickPatternType, (float?, int?)> PatternStatistics;
            public CandlestickMarketStatistics MarketStatistics;

            /// <summary>
            /// Overwrites any existing entry for the type, so calling it once per pattern type
            /// builds a complete accuracy and sample-count table.
            /// </summary>
            internal void RecordMarketAccuracy(CandlestickPatternType patternType)
            {
                PatternStatistics[patternType] = MarketStatistics.GetMarketAccuracyAndCountForPattern(patternType);
            }
        }

        private sealed class IndicatorItemMatcher
        {
            public IndicatorItem TargetItem;

            /// <summary>
            /// Plain string equality, so the match is case-sensitive and ordinal.
            /// </summary>
            internal bool MatchesAbbreviation(ViewIndicatorItem item)
            {
                return item.Abbreviation == TargetItem.Abbreviation;
            }
        }

        private sealed class IndicatorVisibilityUpdater
        {
            public ViewIndicator Indicator;
            public ChartViewModel2 Owner;

            internal bool HasGaugeAt(int index)
            {
                return ChartViewModel2.HasGauge(Indicator.Indicator, index);
            }

            /// <summary>
            /// Visibility is changed before the refresh is awaited so that the refresh sees the new
            /// gauge state.
            /// </summary>
            internal async void SetVisibilityAsync(int index, bool isEnabled)
            {
                ChartViewModel2.SetGaugeVisibility(Indicator.Indicator, index, isEnabled);
                await Owner.RefreshIndicatorAsync(Indicator);
            }
        }

        /// <summary>
        /// Shared holder, so ComputedValueFactory reads whatever bar is assigned here at the moment
        /// it creates each value.
        /// </summary>
        private sealed class BarHolder2
        {
            public IBar Bar2;
        }

        private sealed class ComputedValueFactory
        {
            public float FallbackValue;
            public BarHolder2 BarSource;

            internal ComputedValueHolder CreateComputedValue(DateTime dateTime)
            {
                // The test is strict, so a date equal to the bar's start already gets
                // FallbackValue. For a bar starting on day 5, day 4 gives NaN and days 5 and 6
                // give FallbackValue.
                var value = dateTime < BarSource.Bar2.StartTime ? float.NaN : FallbackValue;
                return new ComputedValueHolder(dateTime, value);
            }
        }

        private sealed class ItemPairFilter
        {
            public ViewIndicatorItem FirstItem;
            public ViewIndicatorItem SecondItem;

            internal bool IsOtherItem(ViewIndicatorItem item)
            {
                // Items whose abbreviation begins with the looked-up prefix are always rejected.
                // Otherwise only an exact match with FirstItem passes, and SecondItem plays no
                // part here.
                if (!item.Abbreviation.StartsWith(ResourceStrings.Lookup(212401)))
                    return item.Abbreviation == FirstItem.Abbreviation;

                return false;
            }

            internal bool IsNotInPair(ViewIndicatorItem item)
            {
                // True when the abbreviation equals neither member of the pair.
                return !ValueHelper.In<string>(item.Abbreviation, new[] { FirstItem.Abbreviation, SecondItem.Abbreviation });
            }
        }

        private sealed class HarmonicContext
        {
            public List<TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPattern> HarmonicPatterns;
            public IList<DateTime> Dates;

            internal void PopulateHolder(ComputedValueHolder holder)
            {
                // The dates key is the same one CandlestickContext and CupAndHandlePopulator
                // write, so on a holder populated by more than one of them the last Dates wins.
                holder[ResourceStrings.Lookup(145546)] = HarmonicPatterns;
                holder[ResourceStrings.Lookup(214763)] = Dates;
            }
        }

        private sealed class CandlestickContext
        {
            public CandlestickPatternsDictionary CandlestickPatterns;
            public IList<DateTime> Dates;

            internal void PopulateHolder(ComputedValueHolder holder)
            {
                holder[ResourceStrings.Lookup(136783)] = CandlestickPatterns;
                holder[ResourceStrings.Lookup(214763)] = Dates;
            }
        }

        private sealed class CupAndHandlePopulator
        {
            public IDictionary<DateTime, CupAndHandle> CupAndHandles;
            public IList<DateTime> Dates;

            internal void PopulateHolder(ComputedValueHolder holder)
            {
                holder[ResourceStrings.Lookup(195843)] = CupAndHandles;
                holder[ResourceStrings.Lookup(214763)] = Dates;
            }
        }

        private sealed class StrategyContext
        {
            public TradingStrategy Strategy;
            public float[] FirstSeries;
            public float[] SecondSeries;

            /// <summary>
            /// When no step is at stepIndex the holder is left unchanged, and the arrays are not
            /// read. Otherwise the stored steps are a deferred Where query, evaluated again
            /// whenever it is enumerated. stepIndex must then lie within both series arrays, or
            /// indexing throws.
            /// </summary>
            internal void PopulateStrategySteps(ComputedValueHolder holder, int stepIndex)
            {
                var matcher = new StepIndexMatcher { StepIndex = stepIndex };
                var steps = Strategy.Steps.Where(matcher.IsMatchingStep);
                if (LinqHelper.IsNone(steps))
                    return;

                holder[ResourceStrings.Lookup(195868)] = steps;
                holder[ResourceStrings.Lookup(168639)] = FirstSeries[matcher.StepIndex];
                holder[ResourceStrings.Lookup(168654)] = SecondSeries[matcher.StepIndex];
            }
        }

        private sealed class StepIndexMatcher
        {
            public int StepIndex;

            internal bool IsMatchingStep(StrategyStep step)
            {
                return step.BarIndex == StepIndex;
            }
        }

        private sealed class ChartIndicatorFilter
        {
            public GaugeGroup Validator;

            internal bool IsChartIncluded(ViewIndicatorItem item)
            {
                // Include only decides the result for items that are valid in the chart view and
                // accepted by the gauge group. Every other item is rejected.
                if (item.IsValidFor(ViewKind.Chart) && Validator.MatchesIndicatorItem(item))
                    return item.Include;

                return false;
            }
        }

        private sealed class ItemContext
        {
            public ViewIndicatorItem Target;

            internal bool MatchesAbbreviation(GaugeItem item)
            {
                return item.Abbreviation == Target.Abbreviation;
            }
        }

        private sealed class TimestampComparer
        {
            public DateTime? OptionalTimestamp;

            /// <summary>
            /// OptionalTimestamp must have a value, since reading Value on an empty nullable throws
            /// InvalidOperationException. Only the day part is compared.
            /// </summary>
            internal bool IsTimestampEqual(ComputedValueHolder holder)
            {
                return holder.TimeStamp.Date == OptionalTimestamp.Value.Date;
            }
        }

        private sealed class DateContext
        {
            public DateTime? OptionalTimestamp;

            /// <summary>
            /// Same day-only comparison as TimestampComparer, with the same need for
            /// OptionalTimestamp to be set.
            /// </summary>
            internal bool IsTimestampMatch(ComputedValueHolder holder)
            {
                return holder.TimeStamp.Date == OptionalTimestamp.Value.Date;
            }
        }

        private sealed class IndicatorSorter
        {
            public IEnumerable<ViewIndicator> Indicators2;
            public ChartViewModel2 Owner;
            public bool ShouldRefresh;
            public bool ShouldNotify;

            /// <summary>
            /// Every indicator is first taken off the chart, then clones are re-added in ascending
            /// Id order whatever the input order was, with index -1. With only ShouldRefresh set,
            /// each clone is calculated at once. With both flags set, a single RefreshIndicators
            /// call follows after all clones exist. With ShouldRefresh false, nothing is
            /// calculated.
            /// </summary>
            internal void SortAndApplyIndicators()
            {
                foreach (var indicator in Indicators2)
                    Owner.RemoveFromChart(indicator);

                foreach (var indicator in Indicators2.OrderBy(indicator => indicator.Id))
                {
                    if (indicator == null)
                        continue;

                    var clone = Owner.CloneViewIndicator(indicator, -1);
                    if (ShouldRefresh && !ShouldNotify)
                        Owner.CalculateIndicator(clone, true);
                }

                if (ShouldRefresh & ShouldNotify)
                    Owner.RefreshIndicators(true, false);
            }
        }

        private sealed class IndicatorOrderContext
        {
            public ViewIndicator Indicator;

            /// <summary>
            /// Only the name part of the tuple is compared, and the integer is ignored.
            /// </summary>
            internal bool IsNamedIndicator((string, int) entry)
            {
                return entry.Item1 == Indicator.Abbreviation;
            }
        }

        private sealed class IndicatorCopier
        {
            public ChartViewModel2 Owner;
            public ViewIndicator Source;
            public int Index;
            public ViewIndicator Indicator;

            /// <summary>
            /// The clone goes to panel Index, but InDashboard comes from Indicator rather than
            /// Source, so the two may differ. Calculation runs only when the owner has bars, which
            /// avoids computing on an empty series.
            /// </summary>
            internal void CopyIndicatorToPanel()
            {
                var copy = Owner.CloneViewIndicator(Source, Index);
                copy.InDashboard = Indicator.InDashboard;
                if (LinqHelper.IsAny<IBar>(Owner.DataBars?.Bars))
                    Owner.CalculateIndicator(copy, true);
            }
        }

        private sealed class FullAbbreviationMatcher
        {
            public ViewIndicatorItem Item;

            internal bool MatchesFullAbbreviation(KeyValuePair<long, Line> entry)
            {
                // The dictionary key is ignored, and lines are matched by ItemKey against the
                // item's full abbreviation.
                return Item.GetFullAbbreviation() == entry.Value.ItemKey;
            }
        }

        private sealed partial class RegionGaugeFilter
        {
            public Region Region;

            internal bool HasNoActiveGaugeInRegion(ViewIndicator indicator)
            {
                // Indicators in other regions always give false, so the result picks out exactly
                // the indicators in Region that have no active gauge.
                if (indicator.Region == Region)
                    return !indicator.HasActiveGauge();

                return false;
            }
        }
    }
}
