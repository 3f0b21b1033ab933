/*
 * Computes indicator values over the chart's bars and builds the view indicators that show them.
 * RefreshIndicators runs CalculateIndicator for each included indicator. CalculateIndicator picks
 * the bars and extends them with look-forward bars. ComputeIndicatorValues gathers any per-kind
 * extra data, calls the business-layer Calculate and passes the output to ComputeIndicatorSeries.
 * The cachedValues field links SBBE and IPLUS: an SBBE result is cached and triggers an IPLUS
 * recalculation, and IPLUS calculates SBBE first when the cache is empty. The rest creates, clones
 * and adds view indicators to the chart model.
 */
namespace MarketView
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using DataModel;
    using Shared;
    using static BusinessServer.CalculateIndicator;
    using Utility.Helpers;
    using ModelView.Models;
    using ModelView.ViewModels;
    using ModelView.Services.Candlestick;

    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        /// <summary>
        /// Errors that reach this loop are logged with the indicator's name, range and duration,
        /// then rethrown, so the remaining indicators are not calculated.
        /// </summary>
        private void RefreshIndicators(bool enableRecommendation, bool useFetchedHistoricalOptionData = false)
        {
            var filter = new BaseAbbreviationFilter();
            filter.UseExclusions = useFetchedHistoricalOptionData;
            filter.Owner = this;

            // The filtered list is built before the loop, so the set of indicators is fixed before
            // any calculation starts.
            foreach (var indicator in ChartModel.Indicators.Where(filter.IsIncluded).ToList())
            {
                try
                {
                    CalculateIndicator(indicator, enableRecommendation);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogError(ex, $"Error calculating indicator {indicator.Name}, {indicator.Abbreviation}, {Range} {Duration}");
                    throw;
                }
            }
        }

        private void CalculateIndicator(ViewIndicator indicator, bool enableRecommendation)
        {
            // When the abbreviation is one of chartTitles, ComputeIndicatorValues takes the path
            // that calculates on bars from an adjusted start date and pads the result.
            var isRequiringEarnings = ValueHelper.In(indicator.Abbreviation, chartTitles);

            var intradayBars = GetBarsForDuration(null);
            

            // Gauge indicators always calculate on 5-minute bars, whatever the chart duration;
            // when the chart is already at Minute5, the bars fetched above are kept.
            if(indicator.HasGauge())
            {
                if(Duration != BarDuration.Minute5)
                {
                    intradayBars = GetBarsForDuration(BarDuration.Minute5);
                }
            }

            var lastIntradayBar = intradayBars.LastOrDefault();
            // A null look-forward count becomes 0, and that count is passed to FilterPBars.
            var lookForwardPeriods = indicator.RecommendedLookForwardPeriods ?? 0;

            // The forwarded list starts with every intraday bar, followed by whatever FilterPBars
            // returns for the look-forward count.
            var intradayBarsForwarded = intradayBars
                .Concat(FilterPBars(intradayBars, lookForwardPeriods))
                .ToList();

            // Union drops duplicates, so each distinct bar from both lists gives one start time,
            // in first-seen order.
            var intradayDates = intradayBars
                .Union(intradayBarsForwarded)
                .Select(o => o.StartTime)
                .ToList();

            // Clearing the cache makes SBBE recalculate every time, so the block at the
            // cache-filling step refreshes IPLUS with the new values.
            if(indicator.BaseAbbreviation == "SBBE")
            {
                cachedValues = null;
            }

            ComputeIndicatorValues(intradayBars, indicator, intradayBarsForwarded, intradayDates, lastIntradayBar, isRequiringEarnings, enableRecommendation);
        }

        private void ComputeIndicatorValues(List<IBar> intradayBars, ViewIndicator indicator, List<IBar> intradayBarsForwarded, List<DateTime> intradayDates, IBar lastIntradayBar, bool isRequiringEarnings, bool enableRecommendation)
        {
            // This is passed to Calculate as extra data; later branches overwrite earlier ones, so
            // an indicator matching several conditions gets the last one.
            object candlestickPatterns = null;

            if(indicator.BaseAbbreviation == "IPLUS")
            {
                var calculatorIndicator = Indicators.FirstOrDefault(i => i.BaseAbbreviation == "SBBE");

                // CalculateIndicator on SBBE fills cachedValues and then recalculates IPLUS; that
                // inner IPLUS call finds the cache set, so the recursion stops there. If SBBE
                // yields null values, the cache stays null and IPLUS gets null extra data.
                if(calculatorIndicator != null && cachedValues == null)
                {
                    CalculateIndicator(calculatorIndicator, false);
                }

                candlestickPatterns = cachedValues;  
            }

            if(IndicatorHelpers.IsBaseCodeFour(indicator))
            {
                // The statistics object is created on first need and reused for later candlestick
                // indicators.
                if(candlestickStatistics == null)
                    candlestickStatistics = new CandlestickMarketStatistics((int)Contract.Market.MarketId);

                candlestickPatterns = BuildCandlestickExtraData(indicator, candlestickStatistics);
            }

            if(indicator.IsPredictedTrueRange() || indicator.BaseAbbreviation == "FUTTO")
            {
                // For futures, reference bars are loaded once into loadedBars and reused while the
                // field stays set; other symbols use the chart's own 5-minute bars.
                if (Symbol.Symbol.IsFuture)
                {
                    if(loadedBars == null) loadedBars = LoadReferenceBars();
                    candlestickPatterns = loadedBars;
                }
                else
                {
                    candlestickPatterns = barsByDuration[BarDuration.Minute5].Bars;
                }
            }

            float[][] values = null;
            object nativeFormat = null;

            // These are reset before calculating so that an error from an earlier run is not
            // shown. The finally block then marks the indicator unavailable when no values came
            // back.
            indicator.IsUnavailable = false;
            indicator.ErrorMessage = "";

            try
            {
                if(isRequiringEarnings)
                {
                    var adjustedStart = PageStart;

                    // With a custom start, a null CustomDateFrom becomes DateTime.MinValue, which
                    // the next check then treats as unset.
                    if(hasCustomDateFrom)
                    {
                        adjustedStart = CustomDateFrom ?? DateTime.MinValue;
                    }

                    if(adjustedStart == DateTime.MinValue)
                    {
                        // When no usable start exists, the start is replaced by GetLookbackDate,
                        // using the indicator's lookback period count and the exchange.
                        adjustedStart = BarHelper.GetLookbackDate(adjustedStart, Duration, indicator.LookbackPeriods, exchange, Symbol.Market.EverydayTrading);
                    }

                    var filteredBars = intradayBars.Where(o => o.StartTime >= adjustedStart).ToList();

                    var result = BusinessServer.CalculateIndicator.Calculate(filteredBars, Symbol.Symbol, Symbol.Market.EverydayTrading, filteredBars, intradayBarsForwarded, indicator.Indicator, false, FindIndicator, candlestickPatterns);
                    values = result.Item1;
                    nativeFormat = result.Item2;

                    if(values != null)
                    {
                        for(var i = 0; i < values.Length; ++i)
                        {
                            if(values[i] != null)
                            {
                                // NaN padding keeps each series as long as the full bar list. For
                                // example, with 500 bars and 380 after filtering, 120 NaN values
                                // are prepended to a 380-value series, giving 500.
                                values[i] = Enumerable.Repeat(float.NaN, intradayBars.Count - filteredBars.Count).Concat(values[i]).ToArray();
                            }
                        }
                    }
                }
                else
                {
                    var result = BusinessServer.CalculateIndicator.Calculate(intradayBars, Symbol.Symbol, Symbol.Market.EverydayTrading, intradayBars, intradayBarsForwarded, indicator.Indicator, false, FindIndicator, candlestickPatterns);
                    values = result.Item1;
                    nativeFormat = result.Item2;
                } 

                // Only the first non-null SBBE result after the cache was cleared is stored. The
                // IPLUS recalculation passes false, so its errors stay on that indicator.
                if(indicator.BaseAbbreviation == "SBBE" && cachedValues == null && values != null)
                {
                    cachedValues = values;
                    var dependentIndicator = Indicators.FirstOrDefault(i => i.BaseAbbreviation == "IPLUS");

                    if(dependentIndicator != null)
                    {
                        CalculateIndicator(dependentIndicator, false);
                    }
                }

                // A series is built when either output is present, so an indicator with only
                // native-format output is still drawn, though the finally block marks it
                // unavailable.
                if(values != null || nativeFormat != null)
                {
                    ComputeIndicatorSeries(indicator, intradayDates, values, nativeFormat, lastIntradayBar);
                }
            }
            catch (Exception ex)
            {
                indicator.ErrorMessage = ex.Message;

                // With recommendations off, the error stays on the indicator as its message and
                // the caller carries on.
                if (enableRecommendation)
                    throw;
            }
            finally
            {
                // The OR keeps any unavailability set during the calculation.
                indicator.IsUnavailable = indicator.IsUnavailable || values == null;
            }
        }

        /// <summary>
        /// Throws the response's exception when the request fails; otherwise returns the response's
        /// bar list.
        /// </summary>
        private List<IBar> LoadReferenceBars()
        {
            // The market's index (cash) symbol, through the data layer.
            var future = BusinessServer.MarketManager.Instance.LoadSymbolsByMarketId(Symbol.MarketId).FirstOrDefault(s => s.ContractType == ContractType.FutureCash);
            // All bars the data layer holds for it: the longest range.
            var end = DateTime.Now;
            var start = BarHelper.GetRangeStartTime(BarDuration.Minute5, Shared.BarRange.Year10, null, end);

            var response = BusinessServer.BusinessMgr.Instance.GetBarsForDates(future, BarDuration.Minute5, start, end);

            // A failed request throws here.
            if (response.ExceptionInfo != null)
                throw response.ExceptionInfo;

            return response.Data.Bars;
        }

        /// <summary>
        /// The context holds both confidence levels and the per-pattern statistics. Only its
        /// IsConfidentPattern method is handed to the calculator, which judges each pattern through
        /// it.
        /// </summary>
        private CandlestickPatternsCalculationExtraData BuildCandlestickExtraData(ViewIndicator indicator, CandlestickMarketStatistics candlestickMarketStatistics)
        {
            var context = new CandlestickContext2();
            // Both confidence levels default to High when the parameter is not set.
            context.HighConfidenceLevel = indicator.Indicator.GetParameterValue("candlestickPatternConfidenceLevel", CandlestickPatternConfidenceLevel.High);
            context.LowConfidenceLevel = indicator.Indicator.GetParameterValue("lastCandlestickPatternConfidenceLevel", CandlestickPatternConfidenceLevel.High);
            context.PatternAccuracies = GetPatternThresholds(candlestickMarketStatistics);

            var candlestickPatternsCalculationExtraData = new CandlestickPatternsCalculationExtraData();

            candlestickPatternsCalculationExtraData.ConfidenceLevelCriteria = context.IsConfidentPattern;

            return candlestickPatternsCalculationExtraData;
        }

        /// <summary>
        /// Holds one entry per pattern type that has statistics; patterns without statistics are
        /// left out rather than stored as nulls.
        /// </summary>
        private Dictionary<TaldaDex.Code.CandlestickPatternType, (float? avg, int? count)> GetPatternThresholds(CandlestickMarketStatistics candlestickMarketStatistics)
        {
            var analysis = new Dictionary<TaldaDex.Code.CandlestickPatternType, (float? avg, int? count)>();
            typeof(TaldaDex.Code.CandlestickPatternType).GetEnumValues().Cast<TaldaDex.Code.CandlestickPatternType>().ForEach(p =>
            {
                if(candlestickMarketStatistics.TryGetStatisticsByPattern(p, out var avg, out var count))
                {
                    analysis[p] = (avg, count);
                }
            });

            return analysis;
        }

        /// <summary>
        /// The parent is set on every indicator, but only indicators with a chart-kind item go on
        /// to the chart. The region cache is marked stale first, then the items are updated, the
        /// indicator is added at the position, and the line state is refreshed.
        /// </summary>
        private void AddIndicatorToChart(ViewIndicator indicator, int position)
        {
            indicator.SetParent(this);

            if (!IndicatorHelpers.HasItemOfKind(indicator, ViewKind.Chart))
                return;

            if (regionCache.ContainsKey(indicator.Region))
                regionCache[indicator.Region].Stale(indicator);

            UpdateIndicatorItems(indicator);

            ChartModel.AddIndicator(indicator, position);

            UpdateLineState(indicator);
        }

        private void UpdateLineState(ViewIndicator addedViewIndicator)
        {
            var lineContainer = addedViewIndicator.IndicatorItems.FirstOrDefault(ii => ii.Type == DataModel.IndicatorItemType.LineContainer)?.ViewModelObject as DataModel.Line;

            if (lineContainer == null)
            {
                return;
            }

            // The OHLC flag is reset for every indicator that has a line container. It is set again
            // only for an unprefixed name that contains MMIN.
            isOhlc = false;

            if (lineContainer != null && !StyleExtensions.HasStyleKeyPrefix(lineContainer.ItemKey))
            {
                this.isOhlc = lineContainer.ItemKey.Contains("MMIN");
            }

            // Raised for every indicator with a line container, even when the flag did not change.
            OnPropertyChanged("MMIN");
        }

        /// <summary>
        /// Items whose Include is explicitly false are skipped; null counts as included. An
        /// existing chart line found under the item's full abbreviation is reused, so it keeps its
        /// visibility.
        /// </summary>
        private ViewIndicator CreateViewIndicator(DataModel.Indicator indicatorModelObject, int position)
        {
            var indicatorItems = new List<ViewIndicatorItem>();
            var viewIndicator = new ViewIndicator(indicatorModelObject, null);

            foreach(var indicatorItem in indicatorModelObject.GetIndicatorItems().Where(o => o.Include != false))
            {
                var existingKey = indicatorModelObject.FullAbbreviation(indicatorItem);
                var existingLine = ChartModelView.GetLine(existingKey);

                var existingViewIndicatorItem = CreateViewIndicatorItem(indicatorItem, existingLine, viewIndicator);

                indicatorItems.Add(existingViewIndicatorItem);
            }

            viewIndicator.SetItems(indicatorItems);

            AddIndicatorToChart(viewIndicator, position);

            return viewIndicator;
        }

        /// <summary>
        /// Items are matched to the source indicator by name. Unmatched items are logged and
        /// dropped, so the clone can have fewer items than its model.
        /// </summary>
        private ViewIndicator CloneViewIndicator(ViewIndicator viewIndicator, int position = -1)
        {
            var indicatorItems = new List<ViewIndicatorItem>();
            var indicatorModelObject = viewIndicator.Indicator.Clone();
            var view = new ViewIndicator(indicatorModelObject, null);
            
            foreach(var indicatorItem in indicatorModelObject.GetIndicatorItems())
            {
                var existingViewItem = viewIndicator.IndicatorItems.FirstOrDefault(i => i.Name == indicatorItem.Name);
                
                if(existingViewItem != null)
                {
                    var viewIndicatorItem = CreateViewIndicatorItem(indicatorItem, existingViewItem?.ViewModelObject as DataModel.Line, view);
                    // IncludeDefault is copied from the source item because
                    // CreateViewIndicatorItem does not set it.
                    viewIndicatorItem.IncludeDefault = existingViewItem.IncludeDefault;

                    indicatorItems.Add(viewIndicatorItem);
                }
                else
                {
                    ErrorLogger.Warn(indicatorItem.Name + " is missing in " + indicatorModelObject.Abbreviation + ".");
                }
            }

            view.SetItems(indicatorItems);
            view.CopyCustomData(viewIndicator);

            AddIndicatorToChart(view, position);
            var isVisible = !ChartModelView.HasIndicator(view.Indicator);

            // After the clone is added, each Line its items expose is removed from ChartModelView.
            foreach(var line in view.IndicatorItems.Select(o => o.ViewModelObject).OfType<DataModel.Line>())
            {
                var isRemoved = ChartModelView.RemoveLine(line);
            }

            return view;
        }

        /// <summary>
        /// New items start active; items built on an existing line take that line's visibility.
        /// </summary>
        private static ViewIndicatorItem CreateViewIndicatorItem(DataModel.IndicatorItem indicatorItem, DataModel.Line existingLine, ViewIndicator viewIndicator)
        {
            ViewIndicatorItem viewIndicatorItem;

            if(existingLine == null)
            {
                viewIndicatorItem = new ViewIndicatorItem(indicatorItem, viewIndicator);
                viewIndicatorItem.InitActive(true);
            }
            else
            {
                viewIndicatorItem = new ViewIndicatorItem(indicatorItem, existingLine, viewIndicator);
                viewIndicatorItem.InitActive(existingLine.IsVisible);
            }

            return viewIndicatorItem;
        }

        internal void SetVisibleRange(double left, double right)
        {
            // left is the right-edge key and right is the visible width. For example, left 1000
            // and right 200 convert keys 800 and 1000 to the start and end dates.
            var start = BarHelper.ConvertKeyToDate((float)(left - right));
            var end = BarHelper.ConvertKeyToDate((float)left);
            var duration = Range.ToString();
            UpdateScrollBarText(start, end, duration);
        }
    }
}
