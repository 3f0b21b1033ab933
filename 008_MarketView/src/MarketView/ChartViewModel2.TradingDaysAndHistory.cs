/*
 * Snaps dates onto trading days, loads the bar history for the current bar duration, rebuilds the
 * filtered per-column and per-indicator value caches, and raises property change notifications for
 * the bound view. Bars come from a dictionary keyed by duration that is read under barsLock.
 * LoadHistory sets the data and page boundaries, and RecalculateValues then rebuilds the visible
 * bars and caches through filter predicates. Custom ranges derive their spans from CustomDateFrom
 * and CustomDateTo, while other ranges defer to BarHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BusinessServer;
using DataModel;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;
using Utility.Logging;
#nullable enable
 
namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        /// <summary>
        /// Snaps a specified date back to the nearest valid trading day.
        /// </summary>
        /// <param name="dateTime">The starting date.</param>
        /// <returns>The snapped back date.</returns>
        private DateTime PreviousTradingDay(DateTime dateTime)
        {
            // The input comes back unchanged unless Duration is Day and the market has no everyday
            // trading.
            var snappedDateTime = dateTime;
            if (Duration == BarDuration.Day)
            {
                if (!Symbol.Market.EverydayTrading)
                {
                    // The loop runs only for daily bars on markets where EverydayTrading is
                    // false; other bar sizes keep their time of day untouched.
                    while (snappedDateTime.DayOfWeek == DayOfWeek.Saturday ||
                           snappedDateTime.DayOfWeek == DayOfWeek.Sunday ||
                           exchange.Holidays.Contains(snappedDateTime.Date))
                    {
                        // Each step starts from the date's midnight, so a Sunday 14:30 input
                        // becomes Saturday 00:00 and then Friday 00:00 if Friday is not in
                        // exchange.Holidays. A time of day survives only when the input was
                        // already a trading day.
                        snappedDateTime = snappedDateTime.Date.AddDays(-1.0);
                    }
                }
            }
            return snappedDateTime;
        }

        /// <summary>
        /// Snaps a specified date forward to the nearest valid trading day.
        /// </summary>
        /// <param name="dateTime">The starting date.</param>
        /// <returns>The snapped forward date.</returns>
        private DateTime NextTradingDay(DateTime dateTime)
        {
            var snappedDateTime = dateTime;
            if (Duration == BarDuration.Day)
            {
                if (!Symbol.Market.EverydayTrading)
                {
                    while (snappedDateTime.DayOfWeek == DayOfWeek.Saturday ||
                           snappedDateTime.DayOfWeek == DayOfWeek.Sunday ||
                           exchange.Holidays.Contains(snappedDateTime.Date))
                    {
                        // This mirrors PreviousTradingDay: a Saturday 09:00 input becomes Sunday
                        // 00:00 and then Monday 00:00, unless Monday is a holiday.
                        snappedDateTime = snappedDateTime.Date.AddDays(1.0);
                    }
                }
            }
            return snappedDateTime;
        }

        private List<IBar> LoadHistory()
        {
            // GetBarsForDuration returns a new list, so the AddRange below does not alter the
            // stored bar sequence.
            var bars = GetBarsForDuration();
            if (LinqHelper.IsNone<IBar>(bars))
            {
                // On an empty history the boundaries and lastBarIndex keep their earlier values.
                Log.Write(string.Format(ResourceStrings.Lookup(164519), Symbol));
                return bars;
            }
            // lastBarIndex, DataBegin and DataEnd are taken before the FilterPBars bars are
            // appended, so they describe only the loaded history.
            lastBarIndex = bars.Count - 1;
            DataBegin = bars[0].StartTime;
            DataEnd = bars[lastBarIndex].StartTime;
            FirstPageEnd = ResolvePageEnd(Duration, Range, DataBegin);
            // LastPageEnd is read after appending, so it includes any look-forward bars; when
            // FilterPBars adds none it equals DataEnd.
            bars.AddRange(FilterPBars(bars, LookForward));
            LastPageEnd = bars[bars.Count - 1].StartTime;
            return bars;
        }

        private void ApplyIndicatorValues(ViewIndicator indicator)
        {
            foreach (var i in indicator.IndicatorItems)
            {
                // A fresh scope per item gives each query its own Threshold.
                var scope = new IndicatorValueScope();
                var indicatorData = LinqHelper.ItemWithKeyOrDefault<long, CalculatedValues>((IDictionary<long, CalculatedValues>)columnValues, i.AbbreviationHash);
                if (indicatorData == null)
                {
                    continue;
                }
                
                var matchingValues = indicatorData.Where(FilterItemValue);
                // Threshold is the position in the unfiltered list of the first value passing
                // FilterItemValue. It is set before the highlight query runs, because ToArray
                // evaluates that query inside the initializer.
                scope.Threshold = indicatorData.IndexOf(matchingValues.FirstOrDefault());
                CalculatedValuesByColumn[i.AbbreviationHash] = new CalculatedValues(matchingValues)
                {
                    HighlightedIndices = indicatorData.HighlightedIndices.Where(scope.IsAtOrAbove).Select(scope.DistanceFrom).ToArray(),
                };
            }
        }

        private void RecalculateValues(List<IBar> newBars)
        {
            // Indicators are recalculated first so that columnValues and indicatorValues hold
            // current results before the caches are rebuilt from them.
            var activeIndicators = Indicators.Where(FilterIndicator);
            foreach (var viewIndicator in activeIndicators)
            {
                CalculateIndicator(viewIndicator, false);
            }
            bars = newBars.Where(FilterBar).ToList();
            // The index counts only assigned entries of HistoryViewBars.
            lastHistoryBarIndex = LinqHelper.WhereAssigned<IBar>(HistoryViewBars).Count() - 1;
            // The caches are replaced, not cleared, so keys no longer present in columnValues drop
            // out.
            CalculatedValuesByColumn = new KeyedCache<CalculatedValues>();
            foreach (var column in columnValues)
            {
                var scope = new ComputedValueScope();
                var visibleValues = column.Value.Where(FilterColumnValue);
                // This follows the same pattern as ApplyIndicatorValues: Limit is the unfiltered
                // index of the first visible value, and it is set before the highlight indices are
                // filtered and mapped through the scope.
                scope.Limit = column.Value.IndexOf(visibleValues.FirstOrDefault());
                CalculatedValuesByColumn[column.Key] = new CalculatedValues(visibleValues)
                {
                    HighlightedIndices = column.Value.HighlightedIndices.Where(scope.IsAtOrAboveLimit).Select(scope.DistanceFromLimit).ToArray(),
                };
            }

            CalculatedValuesByIndicator = new KeyedCache<PriceBarList>();
            foreach (var entry in indicatorValues)
            {
                // Indicator price bars are only filtered; they carry no highlight indices to
                // adjust.
                var visibleBars = entry.Value.Where(FilterPriceBar);
                CalculatedValuesByIndicator[entry.Key] = new PriceBarList(visibleBars);
            }

            // Scroll text and notifications come last so listeners read the rebuilt bars and
            // caches.
            var text = Range.ToString();
            UpdateScrollBarText(PageStart, PageEnd, text);
            NotifyBarPropertiesChanged();
            RaisePageChanged();
        }


        public string? FormatIndicatorValue(IndicatorItem? indicatorItem, float? value)
        {
            // A null item yields null rather than formatted text.
            if (indicatorItem == null)
            {
                return null;
            }
            // Real formatting happens unless Evergreen is on and ShowPrices is off; in that case
            // every value is shown as the fixed EvergreenPrice text.
            if (!ModelView.Models.ApplicationContext.Instance.Evergreen || ModelView.Models.ApplicationContext.Instance.ShowPrices)
            {
                return MarketFormatter.Invoke(MarketFromSymbol(Symbol), indicatorItem.Format, value);
            }
            return ModelView.Models.ApplicationContext.Instance.EvergreenPrice;
        }

        /// <summary>
        /// Raises change notifications for the bar-dependent properties.
        /// </summary>
        internal void NotifyBarPropertiesChanged()
        {
            // Four batches of property names, each resolved through ResourceStrings, are raised in
            // turn; a binding refreshes here only if its name is among these lookups.
            OnPropertyChangedEx(ResourceStrings.Lookup(164550), ResourceStrings.Lookup(134514), ResourceStrings.Lookup(164569), ResourceStrings.Lookup(164594), ResourceStrings.Lookup(164617), ResourceStrings.Lookup(164636), ResourceStrings.Lookup(164651));
            OnPropertyChangedEx(ResourceStrings.Lookup(105875), ResourceStrings.Lookup(105898), ResourceStrings.Lookup(106242), ResourceStrings.Lookup(106259), ResourceStrings.Lookup(106463), ResourceStrings.Lookup(156035), ResourceStrings.Lookup(106494));
            OnPropertyChangedEx(ResourceStrings.Lookup(164668), ResourceStrings.Lookup(164717), ResourceStrings.Lookup(106151), ResourceStrings.Lookup(96152), ResourceStrings.Lookup(6486), ResourceStrings.Lookup(108882));
            OnPropertyChangedEx(ResourceStrings.Lookup(108924), ResourceStrings.Lookup(164306), ResourceStrings.Lookup(164337), ResourceStrings.Lookup(108899), ResourceStrings.Lookup(105919));
        }

        private DateTime ResolveDateRange(BarDuration duration, BarRange range, DateTime? finalDate = null, DateTime? startDate = null)
        {
            // Both Custom paths use .Value on the nullable custom dates, which throws
            // InvalidOperationException if they are unset.
            if (range == Shared.BarRange.Custom)
            {
                if (startDate.HasValue)
                {
                    var anchor = startDate.Value;
                    var from = CustomDateFrom!.Value;
                    // The anchor moves back by the custom span: with From 30 days before To, the
                    // result is startDate minus 30 days.
                    return anchor.Add(from - CustomDateTo!.Value);
                }
                return CustomDateFrom!.Value;
            }
            return BarHelper.GetRangeStartTime(duration, range, finalDate, startDate);
        }

        private DateTime ResolvePageEnd(BarDuration duration, BarRange range, DateTime pageStart)
        {
            if (range == Shared.BarRange.Custom)
            {
                var to = CustomDateTo!.Value;
                // The page end is pageStart plus the custom span (To minus From), keeping every
                // custom page the same length.
                return pageStart.Add(to - CustomDateFrom!.Value);
            }
            return BarHelper.GetRangeEndTime(duration, Range, pageStart);
        }

        internal Task ApplyTemplateAsync2(Template template)
        {
            // builder.Start runs the state machine on the calling thread until its first
            // incomplete await; the returned Task reports its completion or exception.
            var stateMachine = new ApplyTemplateStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.template = template;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Null when no bars are stored for the current Duration.
        /// </summary>
        private BarsData? DataBars => GetBarsData(Duration);

        private BarsData? GetBarsData(BarDuration duration)
        {
            // Monitor.Enter with lockTaken and a release in finally mirrors a lock statement: the
            // lock is released only if it was acquired, even when the lookup throws.
            object heldLock = barsLock;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(heldLock, ref lockTaken);
                if (barsByDuration.ContainsKey(duration))
                {
                    return barsByDuration[duration];
                }
                return null;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(heldLock);
                }
            }
        }

        private List<IBar> GetBarsForDuration(BarDuration? duration = null)
        {
            // A null argument means the current Duration.
            var barsData = duration.HasValue ? GetBarsData(duration.Value) : GetBarsData(Duration);
            var list = barsData == null ? null : barsData.Bars?.ToList();
            // Missing data or a null Bars sequence both yield an empty list, never null.
            return list ?? new List<IBar>();
        }

        /// <summary>
        /// Both range switches delegate to SwitchRange and differ only in the ChartChangedArgs
        /// value passed.
        /// </summary>
        internal void ShowCustomRange()
        {
            SwitchRange(ChartChangedArgs.June);
        }

        internal void ShowStandardRange()
        {
            SwitchRange(ChartChangedArgs.May);
        }

        internal void RefreshCustomLines()
        {
            // Notifications are raised even when CustomLines is null.
            OnPropertyChangedEx(ResourceStrings.Lookup(6486), ResourceStrings.Lookup(16593), ResourceStrings.Lookup(154023), ResourceStrings.Lookup(163413), ResourceStrings.Lookup(164173), ResourceStrings.Lookup(16620), ResourceStrings.Lookup(19463), ResourceStrings.Lookup(19488));
            var customLines = CustomLines;
            if (customLines == null)
            {
                return;
            }
            // ToggleShowProfitCalc is applied only to lines for which GetShowProfitCalc is true.
            LinqHelper.ForEach<CustomLine2>(customLines.Where(DelegateCache.Instance.GetShowProfitCalc), DelegateCache.Instance.ToggleShowProfitCalc);
        }

        private void ReloadIndicators(bool force)
        {
            var chartIndicators = ChartModelView.GetIndicators();
            // With no relevant data indicator, the standard template is applied, unless the view
            // uses the none template.
            if (LinqHelper.IsNone<Indicator>(chartIndicators.Where(DelegateCache.Instance.IsRelevantDataIndicator)))
            {
                if (!ChartModelView.IsNoneTemplate)
                {
                    DataMgr.StandardTemplate.ApplyTemplateToView(ChartModelView);
                }
            }
            // Region caches are reset before indicators are rebuilt, so no range from the old set
            // carries over.
            foreach (var rangeSet in regionCache.Values)
            {
                rangeSet.Reset();
            }
            ChartModel.ClearIndicatorsAndItems();
            // GetIndicators is called again so indicators added by the template are included;
            // ToList snapshots them before CreateViewIndicator runs.
            foreach (var item in ChartModelView.GetIndicators().Where(DelegateCache.Instance.IsLicensedAndRelevantData).ToList())
            {
                CreateViewIndicator(item, -1);
            }
            OnPropertyChangedEx(
                ResourceStrings.Lookup(164772),
                ResourceStrings.Lookup(164382),
                ResourceStrings.Lookup(164797),
                ResourceStrings.Lookup(164431));
            // The page range is shifted for the new indicator set before RefreshIndicators runs
            // with the caller's force flag.
            TryShiftPageRange(ChartModel.Indicators, false);
            RefreshIndicators(force, false);
        }
    }
}
