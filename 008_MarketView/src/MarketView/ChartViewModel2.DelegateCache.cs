/*
 * Supplies small predicate, selector and factory methods over chart indicators, indicator items,
 * bars, custom lines and value tuples, each of which computes its result from its arguments and
 * from static lookups only. The methods shown read no fields of DelegateCache. Many of them
 * compare an abbreviation or name against a localized string from ResourceStrings.Lookup, so a
 * match depends on the lookup result at call time. DaysRangeFilter and HotKeyFilter are the
 * exception: each holds one public field that its predicate reads, so that field has to be set
 * before the predicate is called.
 */
using System;
using System.Collections.Generic;
using BusinessServer;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        private sealed partial class DelegateCache
        {
            internal NotificationInfo CreateNotification(DataModel.Indicator indicator)
            {
                // A new info-kind notification is built on each call. Its title comes from the
                // static indicator-name helper and its message from a fixed resource string.
                return new NotificationInfo
                {
                    Kind = NotificationType.Info,
                    Title = ChartViewModel2.GetIndicatorName(indicator),
                    Message = ResourceStrings.Lookup(209078)
                };
            }

            internal bool IsStrikePriceIndicator(ViewIndicator indicator) => indicator.IsStrikePrice();

            /// <summary>
            /// Only the float half of the (long, float) pair is used; the long component is ignored
            /// here and in FormatTupleValue.
            /// </summary>
            internal float GetTupleValue(ValueTuple<long, float> pair) => pair.Item2;

            /// <summary>
            /// Formats the float with the percent display factor, so the same value can be read raw
            /// through GetTupleValue or shown as text through this method.
            /// </summary>
            internal string FormatTupleValue(ValueTuple<long, float> pair) => MarketFormatter.Format(DisplayFactor.Percent, pair.Item2);

            internal bool IsAggregationEligible(ChartViewModel2 viewModel) => viewModel.IsEligibleForAggregation;

            /// <summary>
            /// Uses ordinal string equality, so a null abbreviation matches only if the lookup
            /// itself returns null.
            /// </summary>
            internal bool IsAbbreviationMatchFirst(ViewIndicator indicator) =>
                indicator.Abbreviation == ResourceStrings.Lookup(195779);

            internal DateTime GetBarTime(IBar bar) => bar.StartTime;

            internal bool IsAbbreviationMatchSecond(ViewIndicator indicator) =>
                indicator.Abbreviation == ResourceStrings.Lookup(195779);

            internal ColumnLabelPair<int, int> CreateIntPair(int first, int second) => new ColumnLabelPair<int, int>(first, second);

            internal ColumnLabelPair<int, int> CreateIntSpan(int first, int second) => new ColumnLabelPair<int, int>(first, second);

            /// <summary>
            /// All three conditions must hold, so a charted, active item is still rejected when it
            /// is a gauge item.
            /// </summary>
            internal bool IsActiveChartItem(ViewIndicatorItem item) => item.IsChart && !item.IsGaugeItem && item.IsActive;

            /// <summary>
            /// This method and IsAvailableInRegion share the availability and region-gauge tests
            /// and differ only on IsRightRegion. An available gauge indicator therefore satisfies
            /// exactly one of the two.
            /// </summary>
            internal bool IsAvailableOutsideRegion(ViewIndicator indicator) =>
                !indicator.IsUnavailable && ChartViewModel2.HasRegionGauge(indicator) && !indicator.Region.IsRightRegion();

            internal Region GetIndicatorRegion(ViewIndicator indicator) => indicator.Region;

            internal bool IsAvailableInRegion(ViewIndicator indicator) =>
                !indicator.IsUnavailable && ChartViewModel2.HasRegionGauge(indicator) && indicator.Region.IsRightRegion();

            internal Region GetIndicatorRegionCopy(ViewIndicator indicator) => indicator.Region;

            internal bool IsFlaggedIndicator(ViewIndicator indicator) => IndicatorHelpers.IsBaseCodeSix(indicator);

            internal bool IsFlaggedIndicatorCopy(ViewIndicator indicator) => IndicatorHelpers.IsBaseCodeSix(indicator);

            /// <summary>
            /// Paired with SelectLookForwardBar: for a non-null bar, exactly one of the two returns
            /// the bar and the other returns null. A null bar gives null from both, because `null
            /// is T` is false.
            /// </summary>
            internal IBar ExcludeLookForwardBar(IBar bar) => bar is DataModel.LookForwardBar ? null : bar;

            internal IBar SelectLookForwardBar(IBar bar) => bar is DataModel.LookForwardBar ? bar : null;

            internal bool IsLookForwardBar(IBar bar) => bar is DataModel.LookForwardBar;

            /// <summary>
            /// A null bar counts as not look-forward here and as false in IsLookForwardBar.
            /// </summary>
            internal bool IsNotLookForwardBar(IBar bar) => !(bar is DataModel.LookForwardBar);

            /// <summary>
            /// Licensing is checked on the tree wrapper and relevance on its inner indicator. The
            /// &amp;&amp; stops after a failed licence check, so relevance is then never evaluated.
            /// </summary>
            internal bool IsLicensedAndRelevantTree(TreeViewIndicator indicator) =>
                ViewIndicator.IsIndicatorLicensed(indicator) && ViewIndicator.IsIndicatorRelevant(indicator.Indicator);

            /// <summary>
            /// True when the chart view has no hot key registered for the abbreviation.
            /// </summary>
            internal bool HasNoHotKey(ViewIndicator indicator) =>
                ViewIndicator.GetHotKey(indicator.Abbreviation, ViewKind.Chart) == null;

            internal IEnumerable<ViewIndicatorItem> GetIndicatorItems(ViewIndicator indicator) => indicator.IndicatorItems;

            internal bool HasBaseAbbreviationLookup(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(106650);

            internal bool GetShowProfitCalc(CustomLine2 line) => line.ShowProfitCalc;

            internal void ToggleShowProfitCalc(CustomLine2 line)
            {
                line.ShowProfitCalc = !line.ShowProfitCalc;
                line.ShowProfitCalc = !line.ShowProfitCalc;
            }

            internal bool IsRelevantDataIndicator(DataModel.Indicator indicator) => ViewIndicator.IsIndicatorRelevant(indicator);

            internal bool IsLicensedAndRelevantData(DataModel.Indicator indicator) =>
                ViewIndicator.IsIndicatorLicensed(indicator) && ViewIndicator.IsIndicatorRelevant(indicator);

            internal DateTime GetBarDate(IBar bar) => bar.StartTime;

            internal bool HasBaseAbbreviationB(ViewIndicator indicator) =>
                indicator.BaseAbbreviation == ResourceStrings.Lookup(109092);

            internal bool HasBaseAbbreviationC(ViewIndicator indicator) =>
                indicator.BaseAbbreviation == ResourceStrings.Lookup(97829);

            /// <summary>
            /// Only contract type 5 matches: continuous futures (the data layer has no option
            /// contract type).
            /// </summary>
            internal bool IsContractTypeFive(DataModel.Symbol symbol) => symbol.ContractType == ContractType.FutureContinuous;

            internal bool HasBaseAbbreviationD(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(106650);

            internal bool IsIndicatorItemFlag(DataModel.IndicatorItem item) => item.IsChart;

            internal DataModel.Entity GetViewModelObject(ViewIndicatorItem item) => item.ViewModelObject;

            internal bool IsChartItem(ViewIndicatorItem item) => item.IsChart;

            internal bool HasParameterAbbreviation(DataModel.IndicatorParameter parameter) =>
                parameter.Name == ResourceStrings.Lookup(214525);

            internal bool IsAISentiment(ViewIndicator indicator) => indicator.IsAISentiment;

            internal ValueTuple<string, int> CreateNameCountPair(string name, int count) => new ValueTuple<string, int>(name, count);

            /// <summary>
            /// The order of checks decides the result. An empty name is always excluded, and the
            /// two specific names are tested before the general excluded-name check. Only a name
            /// that passes all of those falls through to the tree lookup. The count in Item2 is
            /// never read.
            /// </summary>
            internal bool IsExcludedNameCount(ValueTuple<string, int> pair)
            {
                string name = pair.Item1;
                if (string.IsNullOrEmpty(name))
                    return true;
                // This name is tested before the separator and tree checks, so it is never
                // excluded even when no tree indicator exists for it.
                if (name == ResourceStrings.Lookup(214560))
                    return false;
                // For this name the tree lookup is skipped. It is excluded only when both prefix
                // checks fail; one passing check keeps it.
                if (name == ResourceStrings.Lookup(214577))
                    return !PrefixHelper.Invoke(ResourceStrings.Lookup(214608)) && !PrefixHelper.Invoke(ResourceStrings.Lookup(214655));
                // A name containing a backslash or a semicolon, for example "a;b", is kept without
                // being looked up.
                if (name != null && (name.Contains("\\") || name.Contains(";")))
                    return false;
                // Any other name is excluded exactly when no tree indicator is found for it.
                return IndicatorHelpers.GetTreeIndicator(name) == null;
            }

            /// <summary>
            /// Builds a new tuple holding the same name and count. ValueTuple is a struct, so the
            /// caller already receives a copy either way.
            /// </summary>
            internal ValueTuple<string, int> CopyNameCountPair(ValueTuple<string, int> pair) => new ValueTuple<string, int>(pair.Item1, pair.Item2);

            internal string GetPairName(ValueTuple<string, int> pair) => pair.Item1;

            internal int GetPairCount(ValueTuple<string, int> pair) => pair.Item2;

            internal bool HasBaseAbbreviationE(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(213766);

            internal bool HasBaseAbbreviationF(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(213737);

            internal float GetStrikePriceValue(DataModel.OptionStrikePrice strikePrice) => strikePrice.Price;

            internal float GetStrikePriceValueCopy(DataModel.OptionStrikePrice strikePrice) => strikePrice.Price;

            internal bool HasAbbreviationG(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(136845);

            internal bool HasAbbreviationH(ViewIndicatorItem item) =>
                item.BaseAbbreviation == ResourceStrings.Lookup(136870);

            internal bool IsRegionOneAbbreviationA(ViewIndicator indicator) =>
                indicator.Region == Region.Primary && indicator.Abbreviation == ResourceStrings.Lookup(136644);

            internal bool IsRegionOneAbbreviationB(ViewIndicator indicator) =>
                indicator.Region == Region.Primary && indicator.Abbreviation == ResourceStrings.Lookup(136661);

            /// <summary>
            /// Returns NaN instead of 0 for a non-numeric holder, so a missing value cannot be
            /// mistaken for a real zero. NaN compares unequal to every value, including itself.
            /// </summary>
            internal float GetNumericOrNaN(ComputedValueHolder holder) => holder.IsNumber ? holder.NumericValue : float.NaN;

            internal float GetNumericOrNaNCopy(ComputedValueHolder holder) => holder.IsNumber ? holder.NumericValue : float.NaN;

            internal bool IsRegionOneAbbreviationC(ViewIndicator indicator) =>
                indicator.Region == Region.Primary && indicator.Abbreviation == ResourceStrings.Lookup(136629);

            internal float GetNumericOrNaNSecond(ComputedValueHolder holder) => holder.IsNumber ? holder.NumericValue : float.NaN;

            internal float GetNumericOrNaNThird(ComputedValueHolder holder) => holder.IsNumber ? holder.NumericValue : float.NaN;

            internal bool HasAbbreviationI(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(214708);

            internal bool HasAbbreviationJ(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(214731);

            /// <summary>
            /// Contains is an ordinal substring test, and a null Abbreviation throws
            /// NullReferenceException.
            /// </summary>
            internal bool HasTripleCrossPlaceholder(ViewIndicatorItem item) =>
                item.Abbreviation.Contains(BusinessServer.CalculateIndicator.TripleCrossPlaceHolderAbbreviation);

            /// <summary>
            /// The dictionary indexer throws KeyNotFoundException when the abbreviation is not a
            /// key of the static triple-cross map. Only items registered there can be passed.
            /// </summary>
            internal int GetTripleCrossCount(ViewIndicatorItem item) =>
                ChartViewModel2._tripliCrossItemsByPeriods[item.Abbreviation];

            internal bool IsNotBaseAbbreviationK(ViewIndicatorItem item) =>
                item.Abbreviation != ResourceStrings.Lookup(212401);

            /// <summary>
            /// A step counts as enabled only when its stop-loss holds a number.
            /// </summary>
            internal bool IsStrategyStepEnabled(StrategyStep step) => step.StopLoss.IsNumber();

            internal bool IsValueFlag(GaugeItem holder) => holder.Value.IsNumber();

            internal bool HasAbbreviationL(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(132627);

            internal bool HasAbbreviationM(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(132517);

            internal bool IsNameMatchFirst(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(214756);

            internal bool IsNameMatchSecond(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(212401);

            internal bool HasAbbreviationN(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(155869);

            internal bool HasAbbreviationO(ViewIndicatorItem item) =>
                item.Abbreviation == ResourceStrings.Lookup(155920);

            internal bool GetIsIndexCompare(ViewIndicator indicator) => indicator.IsIndexCompare;

            internal bool IsIndicatorItemFlagB(DataModel.IndicatorItem item) => item.IsChart;

            internal long GetIndicatorId(ViewIndicator indicator) => indicator.IndicatorId;

            internal bool HasGaugeIndicator(ViewIndicator indicator) => indicator.HasGauge();

            /// <summary>
            /// Pairs the abbreviation with the dashboard order so the order can later be read back
            /// through GetPairOrder.
            /// </summary>
            internal ValueTuple<string, int> CreateAbbreviationOrderPair(ViewIndicator indicator) =>
                new ValueTuple<string, int>(indicator.Abbreviation, indicator.DashboardOrder);

            internal int GetPairOrder(ValueTuple<string, int> pair) => pair.Item2;

            internal bool HasGaugeIndicatorCopy(ViewIndicator indicator) => indicator.HasGauge();

            internal bool HasRecommendedLookForward(ViewIndicator indicator)
            {
                // Reads the nullable once. False means GetRecommendedLookForward must not be
                // called for this indicator.
                int? periods = indicator.RecommendedLookForwardPeriods;
                return periods.HasValue;
            }

            internal int GetRecommendedLookForward(ViewIndicator indicator)
            {
                int? periods = indicator.RecommendedLookForwardPeriods;
                // Nullable.Value throws InvalidOperationException when no recommendation is set,
                // so this relies on a prior true result from HasRecommendedLookForward.
                return periods.Value;
            }

            internal bool IsPredictedTrueRange(ViewIndicator indicator) => indicator.IsPredictedTrueRange();

            internal IEnumerable<ViewIndicatorItem> GetIndicatorItemsCopy(ViewIndicator indicator) => indicator.IndicatorItems;

            internal bool IsNotGaugeItem(ViewIndicatorItem item) => !item.IsGaugeItem;

            internal bool HasBaseAbbreviationG(ViewIndicator indicator) =>
                indicator.BaseAbbreviation == ResourceStrings.Lookup(97829);

            internal bool IsCompareItem(ViewIndicatorItem item) => ChartViewModel2.IsCompareItem(item);

            internal bool IsIndexCompareCopy(ViewIndicator indicator) => indicator.IsIndexCompare;

            internal bool IsCandlestickPatterns(ViewIndicator indicator) => indicator.IsCandlestickPatterns;

            internal string GetLabel(ViewIndicator indicator) => indicator.Label;

            internal bool IsIncludedChartItem(ViewIndicatorItem item)
            {
                // A null item, a null abbreviation, an item not valid for the chart view, or one
                // not marked Include is rejected before any string tests run.
                if (item == null || item.Abbreviation == null || !item.IsValidFor(ViewKind.Chart) || !item.Include)
                    return false;
                // Abbreviations with this resource prefix are rejected except for one exact value.
                // The StartsWith(string) overload compares using the current culture.
                if (item.Abbreviation.StartsWith(ResourceStrings.Lookup(73103)) &&
                    item.Abbreviation != ResourceStrings.Lookup(160613))
                    return false;
                // A negative series index rejects the item unless its abbreviation is one of the
                // two listed values.
                if (item.SeriesIndex < 0 &&
                    !ValueHelper.In(item.Abbreviation, new[] { ResourceStrings.Lookup(130762), ResourceStrings.Lookup(130797) }))
                    return false;
                // Even after passing every earlier test, primary or secondary items are left out.
                return !IndicatorHelpers.IsItemPrimaryOrSecondary(item);
            }

            internal MenuIndicator CreateMenuEntry(ViewIndicatorItem item) =>
                new MenuIndicator { Name = item.IndicatorMenuLabel, Indicator = item };

            /// <summary>
            /// Enum ToString returns the member name, or the number as text for an undefined value.
            /// </summary>
            internal string GetBarRangeName(BarRange range) => range.ToString();

            /// <summary>
            /// True only for horizontal custom lines.
            /// </summary>
            internal bool IsCustomLineKindZero(CustomLine2 line) => line.Kind == CustomLineKind.Horizontal;

            internal IEnumerable<ViewIndicatorItem> GetIndicatorItemsAlt(ViewIndicator indicator) => indicator.IndicatorItems;

            internal DataModel.Entity GetViewModelObjectCopy(ViewIndicatorItem item) => item.ViewModelObject;

            internal bool IsLineEntityCheck(DataModel.Entity entity)
            {
                // Only a Line with a non-empty style is checked for the style-key prefix. Any
                // other entity, and a line with a null or empty style, passes.
                if (entity is DataModel.Line line && !string.IsNullOrEmpty(line.Style))
                    return line.Style.HasStyleKeyPrefix();
                return true;
            }

            /// <summary>
            /// char.IsSeparator covers the Unicode space, line and paragraph separator categories.
            /// A tab is a control character, so '\t' returns true here while ' ' returns false.
            /// </summary>
            internal bool IsNotSeparatorChar(char character) => !char.IsSeparator(character);

            internal bool IsLineNotOutdated(DataModel.Line line)
            {
                ValueTuple<DataModel.Indicator, DataModel.IndicatorItem>? source =
                    IndicatorManager.Instance.GetIndicatorByKey(line.ItemKey);
                // Remains null when the key is not found or the found item is null, and
                // GetValueOrDefault then turns that into false.
                bool? result = null;
                if (source.HasValue)
                {
                    DataModel.IndicatorItem item = source.Value.Item2;
                    // A found non-chart item yields true and a found chart item yields false, so
                    // only non-chart items return true.
                    if (item != null)
                        result = !item.IsChart;
                }
                return result.GetValueOrDefault();
            }

            internal DateTime GetBarDateCopy(IBar bar) => bar.StartTime;

            internal bool IsNotLookForwardBarCopy(IBar bar) => !(bar is DataModel.LookForwardBar);
        }

        /// <summary>
        /// Tests a span's Column against a three-wide window centred on CenterDays, which must be
        /// set before either predicate is used. With CenterDays = 10, column 8 is before, column 12
        /// is after, and columns 9 to 11 satisfy neither.
        /// </summary>
        private sealed class DaysRangeFilter
        {
            public int CenterDays;

            internal bool IsBeforeCenterWindow(ColumnLabelPair<int, int> span) => span.Column < CenterDays - 1;

            internal bool IsAfterCenterWindow(ColumnLabelPair<int, int> span) => span.Column > CenterDays + 1;
        }

        /// <summary>
        /// HotKey must be set before MatchesHotKey is called. The comparison is ordinal string
        /// equality, so a null HotKey matches exactly the indicators that have no chart hot key.
        /// </summary>
        private sealed class HotKeyFilter
        {
            public string HotKey;

            internal bool MatchesHotKey(TreeViewIndicator indicator) =>
                ViewIndicator.GetHotKey(indicator.Abbreviation, ViewKind.Chart) == HotKey;
        }
    }
}
