/*
 * Keeps a chart view's indicator set, bar duration and range, and command availability in step
 * with the model. UpdateIndicators compares the incoming indicators with the active model by
 * abbreviation, then removes, updates and adds them, and compares the column key sequence to spot
 * layout changes. On any change it may reload bars, and it always raises ColumnsPositionChanged.
 * SetDurationRange pushes duration, range and look-forward into the TimeSeriesView, works out the
 * range bounds from custom dates or from DataBegin/DataEnd, then replaces DurationRange.
 * DataBegin, DataEnd and IsPredictedBar read the cached BarStartIndex and lastBar, which
 * ResetBarStartIndex and UpdateLastBar refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DataModel;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale
    {
        #region Abstract, Virtual Methods

        internal void UpdateIndicators(IEnumerable<ViewIndicator> currentIndicators)
        {
            // The key snapshot has to be taken before any indicator is removed or added, because
            // the comparison further down measures exactly those changes.
            var dataColumns = GetColumns();
            string columnKeysBefore = string.Join("", dataColumns.Select(dc => dc.ItemKey));

            // An incoming indicator counts as new when no active indicator matches it under the
            // abbreviation hash comparer.
            var newIndicators = currentIndicators.Except(this.ActiveModel.Indicators, ViewIndicator.AbbreviationHashComparer).ToList();
            // Active indicators with a null abbreviation are filtered out first, so this method
            // never removes them.
            var removedIndicators = this.ActiveModel.Indicators.Where(i => (i.Abbreviation != null)).Except(currentIndicators, ViewIndicator.AbbreviationHashComparer).ToList();
            // This list holds incoming quote indicators that already match an active one, so each
            // is updated in place rather than added.
            var removedQuotes = currentIndicators.Except(newIndicators, ViewIndicator.AbbreviationHashComparer).Where(i => i.IndicatorType.HasFlag(IndicatorType.IsQuote)).ToList();
            // The Any condition does not depend on i, so this yields the first listed quote
            // whenever the active model holds any quote indicator, and null otherwise.
            var removedQuote = removedQuotes.FirstOrDefault(i => this.ActiveModel.Indicators.Any(k => k.IndicatorType.HasFlag(IndicatorType.IsQuote)));

            // That single quote is taken out of every list, so no remove, update or add runs for
            // it.
            if (removedQuote != null)
            {
                removedQuotes.Remove(removedQuote);
                removedIndicators.Remove(removedQuote);
                newIndicators.Remove(removedQuote);
            }

            // The order is removals first, then in-place updates, then additions.
            foreach (var i in removedIndicators)
                RemoveIndicator(i);

            foreach (var i in removedQuotes)
                UpdateIndicator2(i);

            AddIndicators2(newIndicators);

            // The sequence of column keys is compared before and after the changes to spot a change
            // in order or kind of columns even when no indicator was added or removed.
            var columnsAfter = GetColumns();
            bool lookBackChanged = string.Join("", columnsAfter.Select(dc => dc.ItemKey)) != columnKeysBefore;

            // A pure reordering of columns reaches this block through lookBackChanged, even when
            // the three lists are empty.
            if (newIndicators.Any() || removedIndicators.Any() || removedQuotes.Any() || lookBackChanged)
            {
                int? lookBackPeriods;
                // Bars are reloaded when the added or updated indicators need more bars, which
                // also yields the look-back count, or when any prediction indicator is present.
                if (NewBarsAreNeeded(newIndicators.Union(removedQuotes), out lookBackPeriods) || Indicators.Any(p => p.IndicatorType.HasFlag(IndicatorType.IsPrediction)))
                {
                    // The loading flag is cleared first so that LoadDataInternal starts a fresh
                    // load.
                    ClearLoadingFlag();
                    LoadDataInternal(lookBackPeriods);
                }

                // Listeners are notified on every change, whether or not bars were reloaded.
                OnColumnsPositionChanged();
            }
        }

        public event EventHandler ColumnsPositionChanged
        {
            add { this.columnsPositionChangedHandler += value; }
            remove { this.columnsPositionChangedHandler -= value; }
        }

        protected void OnColumnsPositionChanged()
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null delegate.
            var handler = this.columnsPositionChangedHandler;
            if (handler == null) return;

            handler(this, EventArgs.Empty);
        }

        public event EventHandler GridRefreshNeeded
        {
            add { this.gridRefreshNeededHandler += value; }
            remove { this.gridRefreshNeededHandler -= value; }
        }

        protected void OnGridRefreshNeeded()
        {
            var handler = this.gridRefreshNeededHandler;
            if (handler == null) return;

            handler(this, EventArgs.Empty);
        }

        #endregion Abstract, Virtual Methods

        /// <summary>
        /// Custom ranges return CustomDateFrom. An open view with bars and a BarStartIndex still at
        /// -1 after its lookup returns the duration margin before RangeStart. Every other case
        /// returns DateTime.MinValue.
        /// </summary>
        public DateTime DataBegin
        {
            get
            {
                DateTime result = DateTime.MinValue;

                if (this.durationRange.Range == BarRange.Custom)
                {
                    result = this.durationRange.CustomDateFrom;
                }
                else if (!this.IsClosed)
                {
                    if (this.BarStartIndex == -1)
                    {
                        if (this.Bars.IsAny())
                        {
                            result = this.durationRange.Duration.Margin(this.RangeStart);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// This mirrors DataBegin, except that the open case returns the current local time.
        /// </summary>
        public DateTime DataEnd
        {
            get
            {
                DateTime result = DateTime.MinValue;

                if (this.durationRange.Range == BarRange.Custom)
                {
                    result = this.durationRange.CustomDateTo;
                }
                else if (!this.IsClosed)
                {
                    if (this.BarStartIndex == -1)
                    {
                        if (this.Bars.IsAny())
                        {
                            result = DateTime.Now;
                        }
                    }
                }

                return result;
            }
        }

        #region Abstract and Virtual Methods

        public void SetDurationRange(
            BarDuration duration,
            BarRange range,
            DateTime fromDate,
            DateTime toDate,
            int? lookForward)
        {
            var timeSeriesView = Model.View as TimeSeriesView;

            // For daily bars on a symbol without a market, the hour is stepped back to zero and
            // the end is stepped forward to at least 06:00. Minutes are kept, so a start of 14:30
            // becomes 00:30 and an end of 02:15 becomes 06:15.
            if (duration == BarDuration.Day && range != BarRange.Custom && Symbol.Market == null)
            {
                while (fromDate.Hour > 0)
                    fromDate = fromDate.AddHours(-1);

                while (toDate.Hour < 6)
                    toDate = toDate.AddHours(1);
            }

            // The method returns early when nothing differs and bars are already being requested.
            // For a custom range the end date is compared by calendar date only.
            if (this.durationRange.Duration == duration
                && this.durationRange.Range == range
                && this.durationRange.LookForward == lookForward
                && (range != BarRange.Custom
                    || (this.durationRange.CustomDateFrom == fromDate && this.durationRange.CustomDateTo.Date == toDate.Date))
                && this.IsRequestingBars)
            {
                return;
            }

            // Indicators are re-activated further down only when the duration itself changes.
            bool forceRefresh =
                (this.durationRange.Duration != duration);

            // A None argument keeps the current value in the new DurationRange, but the view below
            // receives the raw arguments.
            BarDuration newDuration = this.durationRange.Duration;
            if (duration != BarDuration.None)
                newDuration = duration;

            BarRange newRange = this.durationRange.Range;
            if (range != BarRange.None)
                newRange = range;

            this.isPrimaryDuration = duration.IsIntraday();

            timeSeriesView.Duration = duration;
            timeSeriesView.Range = range;
            timeSeriesView.LookForwardPeriods = lookForward;
            // The view's look-forward is set before this call, and the new DurationRange then
            // takes this.LookForwardPeriods.
            UpdateLookForwardPeriods2(null);

            DateTime rangeStart;
            DateTime rangeEnd;

            // For a custom range the visible end is one duration step past toDate.
            if (range == BarRange.Custom)
            {
                rangeStart = fromDate;
                rangeEnd = toDate;

                timeSeriesView.CustomDateFrom = fromDate;
                timeSeriesView.CustomDateTo = toDate;
                timeSeriesView.VisibleDateFrom = fromDate;
                timeSeriesView.DataEnd = toDate;
                timeSeriesView.VisibleDateTo = duration.Next(toDate);
            }
            else
            {
                // DataBegin and DataEnd still read the duration range that was in effect before
                // the assignment below.
                rangeStart = DataBegin;
                rangeEnd = DataEnd;

                timeSeriesView.VisibleDateFrom = DataBegin;
                timeSeriesView.DataEnd = DataEnd;
                timeSeriesView.VisibleDateTo = duration.Next(DataEnd);
            }

            // IsCustomDateToNow is carried over from the previous range.
            this.DurationRange = new DurationRange(
                newDuration,
                newRange,
                rangeStart,
                rangeEnd,
                this.LookForwardPeriods,
                this.DurationRange.IsCustomDateToNow);

            if (forceRefresh)
                ActivateIndicators();

            // Indicators are cleared on every call that gets past the early return.
            ClearIndicators();
        }

        public void ApplyDefaultTemplate(Template template)
        {
            ApplyTemplate(template, false);
        }

        #endregion Abstract and Virtual Methods

        public bool HasColumnError(string columnName)
        {
            return false;
        }

        #region IErrorDataInfo Members

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                return this.GetColumnError(columnName);
            }
        }

        /// <summary>
        /// Asking for the ShortErrorMessage column refreshes the info bar as a side effect. Every
        /// column reports no error.
        /// </summary>
        protected virtual string GetColumnError(string columnName)
        {
            if (columnName == nameof(ShortErrorMessage))
            {
                SetInfoBar();
            }

            return null;
        }

        public string ShortErrorMessage
        {
            get
            {
                return this.shortErrorMessage;
            }

            set
            {
                SetProperty(ref this.shortErrorMessage, value);
            }
        }

        #endregion IErrorDataInfo Members

        /// <summary>
        /// A closed view returns the cached index without recomputing it. Otherwise the nearest
        /// index to RangeStart is computed once from the bars' start times and kept. If the lookup
        /// yields -1, it is retried on each read.
        /// </summary>
        protected int BarStartIndex
        {
            get
            {
                if (this.IsClosed)
                    return this.cachedBarStartIndex;
                if (this.cachedBarStartIndex == -1)
                {
                    if (this.Bars.IsAny())
                    {
                        var lastBarDates = this.Bars.Select(b => b.StartTime).ToList();
                        this.cachedBarStartIndex = BarHelper.GetNearestBarDateIndex(this.RangeStart, this.durationRange.Duration, lastBarDates);
                    }
                }
                return this.cachedBarStartIndex;
            }

        }

        /// <summary>
        /// The value -1 marks the index as not yet computed, so the next read of BarStartIndex
        /// recomputes it.
        /// </summary>
        protected void ResetBarStartIndex()
        {
            this.cachedBarStartIndex = -1;
        }

        /// <summary>
        /// The command does nothing when the view is closed or has no symbol.
        /// </summary>
        internal void OnAddToIntelliScan(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsClosed)
                return;

            if (Symbol == null)
                return;

            IntelliScanCollectionViewModel.Instance.AddSymbolToActiveIntelliScan(Symbol);
        }

        internal void OnAddToPortfolio(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsClosed)
                return;

            PortfolioViewModel.Instance.AddToPortfolio(GetPortfolioSymbols());
        }

        /// <summary>
        /// By default the portfolio receives just this view's symbol as a one-element array.
        /// </summary>
        protected virtual IEnumerable<ViewSymbol> GetPortfolioSymbols()
        {
            return Symbol.AsArray();
        }

        private void UpdateLastBar(bool showErrorBox = true)
        {
            try
            {
                // lastBar is cleared first, so any failure while reading the bars leaves it null.
                this.lastBar = null;
                if (this.Bars != null)
                {
                    this.lastBar = this.Bars.LastOrDefault();
                }
            }
            catch
            {
                // On failure, indicator updates are disabled through the current thread's
                // dispatcher at ApplicationIdle priority, unless the caller opted out.
                if (showErrorBox)
                    Dispatcher.CurrentDispatcher.Invoke(new Action(DisableIndicatorUpdates), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// A bar counts as predicted when it has the same start time as the last bar and its
        /// OpenInterest is NaN. For example, a last bar starting at 10:00 with NaN open interest
        /// qualifies.
        /// </summary>
        protected bool IsPredictedBar(IBar bar)
        {
            return (this.CanHavePredictedBar && this.lastBar != null && bar != null && bar.StartTime == this.lastBar.StartTime && float.IsNaN(bar.OpenInterest));
        }

        internal bool IsPredictedBar(int rowIndex)
        {
            if (this.viewBars == null)
                return false;
            // An out-of-range row gives null from ElementAtOrDefault, so it reads as not
            // predicted.
            return this.IsPredictedBar(this.viewBars.ElementAtOrDefault(rowIndex));
        }

        /// <summary>
        /// Without a time series view there is no predicted bar. A custom range allows one only
        /// when its start date is unset (MinValue) or its end is flagged as now. Every other range
        /// allows one.
        /// </summary>
        public bool CanHavePredictedBar
        {
            get
            {
                var view = this.Model?.View as ITimeSeriesView;
                if (view == null)
                    return false;

                if (this.durationRange.Range == BarRange.Custom)
                {
                    return
                        (view.CustomDateFrom) == DateTime.MinValue || this.durationRange.IsCustomDateToNow;
                }

                return true;
            }
        }

        internal void OnCanExecuteIntelliScan(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command needs the feature to be enabled, no active scan that is busy, and
            // existing predictions.
            e.CanExecute = this.IsIntelliScanLicensed && this.HasPredictions;
        }

        public bool IsIntelliScanLicensed => IntelliScanViewModel2.IsFeatureEnabled && (IntelliScanCollectionViewModel.Instance.ActiveIntelliScan == null || !IntelliScanCollectionViewModel.Instance.ActiveIntelliScan.IsBusy);

        internal void OnCanExecuteAddToPortfolio(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanLoadBars();
        }

        /// <summary>
        /// Refreshing bars is blocked on the first page, and loading more bars is blocked once the
        /// end is reached. Both also require ShouldReloadRange.
        /// </summary>
        internal bool CanRefreshBars()
        {
            return (!this.isFirstPage && this.ShouldReloadRange());
        }

        internal bool CanLoadBars2()
        {
            if (!this.ReachedEnd)
                return this.ShouldReloadRange();
            else
                return false;
        }


        /// <summary>
        /// The prediction checks are gated the other way round from the bar checks: refreshing is
        /// blocked at the end, loading is blocked on the first page. Both require a pending range.
        /// </summary>
        internal bool CanRefreshPredictions()
        {
            if (!this.ReachedEnd)
                return this.HasPendingRange();
            else
                return false;
        }


        internal bool CanLoadPredictions()
        {
            if (!this.isFirstPage)
                return this.HasPendingRange();
            return false;
        }
    }
}
