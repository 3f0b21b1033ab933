/*
 * Loads pages of price bars for an indicator chart view and reacts to the results. LoadBars resets
 * the paging state and works out a date window. A custom range is shifted back by its own length;
 * any other range is built around RangeStart. It then starts a background task that hands a
 * BarsRequest to a RangeReloadState. Incoming bars are merged by trimming any existing bars that
 * start after the first new bar. Fundamental fields are blanked when the indicator is unlicensed,
 * and load failures become a fault with a retry command. Look-forward periods come from the
 * indicators and the time-series view and feed the custom-range shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using BusinessServer;
using DataModel;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using ModelView.Commands;
using ModelView.Models;
using ModelView.Properties;
using ModelView.ViewModels;

using Indicator = ModelView.Models.ViewIndicator;

namespace MarketView
{
    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ModelView.ICanStale
    {
        public void LoadBars()
        {
            // Returns without loading when the view is closed, the first page is already reached,
            // or faulted is true.
            if (IsClosed || IsFirstPage || faulted == true)
            {
                return;
            }

            // Must run first: it cancels pending operations and clears IsFirstPage and IsLastPage,
            // so the first-page flag set below reflects only this window.
            ResetPagingState();

            IsRequestingBars = true;

            var businessManager = BusinessMgr.Instance;

            var (symbol, market, duration, range) = (contract.Symbol.Symbol, contract.Market, durationRange.Duration, durationRange.Range);

            var lookBackPeriods = GetMaxIndicatorPeriods();

            var startDate = RangeStart;
            var endDate = RangeEnd;

            if (range == BarRange.Custom)
            {
                // The null-forgiving reads throw InvalidOperationException if either custom date
                // is missing. A span of 9 days gives lf = 10; with LookForwardPeriods 2, both
                // bounds move by -8 days, so the window steps back by roughly the custom range's
                // length.
                var ed = CustomDateTo!.Value - CustomDateFrom!.Value;

                var lf = (double) ed.TotalDays + 1;

                startDate = RangeStart.AddDays(lf * -1 + LookForwardPeriods);
                endDate = RangeEnd.AddDays(lf * -1 + LookForwardPeriods);

                var pcx = businessManager.GetExchange(market.GetExchange());

                // Both shifted bounds are passed through ForwardWhile with the market's exchange
                // and time zone, so they depend on that exchange's calendar.
                startDate = startDate.ForwardWhile(duration, pcx, market.GetTimeZone());

                endDate = endDate.ForwardWhile(duration, pcx, market.GetTimeZone());
            }
            else
            {
                // Here the RangeEnd value read above is discarded: the end is one duration step
                // after RangeStart, and the start is computed backward from that end using the
                // range.
                endDate = Computer.Forward(duration, startDate);
                startDate = Computer.Backward(duration, range, null, endDate);
            }

            var date = startDate;

            // Only the date used for the first-page check changes for intraday durations; the
            // start and end passed to the loader stay as computed.
            if (duration.IsIntraDay())
            {
                date = businessManager.ForwardIntraDayFinish(startDate, duration, market.GetExchange(), FastMath.LookbackPeriods, market.GetTimeZone());
            }
            
            // Once true, later LoadBars calls return at the guard until ResetPagingState clears
            // it.
            IsFirstPage = date <= oldest;

            var request = new BarsRequest(symbol, market, duration, range, lookBackPeriods);

            // The task is discarded, so nothing here awaits it or observes its exceptions; loading
            // runs on the thread pool, not the UI thread.
            _ = Task.Factory.StartNew(() => LoadBackwardPage(businessManager, request, startDate, endDate),
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private void TrimLookForwardBars(IEnumerable<IBar> bars)
        {
            if (bars.IsNone())
            {
                return;
            }

            // If rangeStart is later than one duration step before itself, the start index is
            // reset before the bars are merged.
            var firstDate = Computer.Backward(durationRange.Duration, rangeStart);

            // With rangeStart at or before one step back from itself, the start index is kept.
            if (rangeStart > firstDate)
            {
                ResetBarStartIndex();
            }

            if (Bars.IsAny())
            {
                var startDate = bars.First().StartTime;

                // The loop has no body: RemoveAt(i--) removes the bar and steps back. With
                // existing start times 10, 11, 12 and an incoming first bar at 11, only 12 is
                // removed; the loop stops at 11 because it is not greater.
                for (var i = Bars.Count - 1;
                    i >= 0 && Bars[i].StartTime > startDate;
                    Bars.RemoveAt(i--)) ;
            }

            SetAllBars(bars);
        }

        private void UpdateRangeEndFromBars(IEnumerable<IBar> b)
        {
            // newest moves only for non-custom ranges that have reached the end, and only when
            // bars arrived.
            if (IsCustomRange || !ReachedEnd || b.IsNone())
            {
                return;
            }

            newest = b.Last().StartTime;
        }

        private void HandleLoadError(Exception e)
        {
            var command = ViewCommands.RetryLoadData;

            bool? canRetry = default;

            if (e.IsDataSubscriptionException())
            {
                IsDataSubscriptionError = true;
            }

            // A missing-data exception skips this block: bars are kept and canRetry stays null.
            if (e is not Shared.BarDataMissingException)
            {
                if (e is not (Shared.BarDataNoConnectionException or Shared.BarDataOfflineException))
                {
                    // Wrapping happens before the offline check below, but offline and
                    // no-connection exceptions are never wrapped, so that check still sees the
                    // original type. The original stays as the inner exception.
                    e = new Exception(string.Format(ResourceStrings.Lookup(107255), e.GetBaseException().Message), e);
                }

                if (e is Shared.BarDataOfflineException)
                {
                    command = ViewCommands.OnlineAndRetryLoadData;
                }

                ResetBars();

                canRetry = true;
            }

            SetFault(e, canRetry, command);

            // Both flags are cleared whichever branch ran, so the view never stays in a requesting
            // state after an error.
            IsRequestingBars = false;

            IsBusy = false;
        }

        protected virtual void ResetPagingState()
        {
            ResetAllBarsAccessor();

            CancelOperations();

            ResetBarStartIndex();

            IsFirstPage = false;
            IsLastPage = false;
        }

        protected virtual IEnumerable<IBar> ApplyIndicatorFilter(IEnumerable<IBar> bars)
        {
            // Mutates the PBar instances in place, so the same bar objects held elsewhere also see
            // NaN in these two fields.
            if (!ViewIndicator.IsIndicatorLicensed(IndicatorManager.Instance.GetIndicator(IndicatorGroupType.Fundamental, ResourceStrings.Lookup(107326), null)))
            {
                foreach (var pBar in bars.OfType<PBar>())
                {
                    pBar[BarField.AcquisitionsPerShare] = Single.NaN;

                    pBar[BarField.DebtCashRatio] = Single.NaN;
                }
            }

            // The sequence may be enumerated several times here, once per check and again inside
            // AddLookForwardBars.
            return bars.IsAny() ? AddLookForwardBars(bars) : bars;
        }

        public void ClearLoadingFlag()
        {
            isLoaded = false;
        }

        protected virtual void LoadDataInternal(int? lookBackPeriods = default)
        {
            Log.Trace(ResourceStrings.Lookup(107337));

            // Skips when already faulted or while isLoaded is set; ClearLoadingFlag lowers that
            // flag.
            if (Faulted == true || isLoaded)
            {
                return;
            }

            // The fields are cleared here and again inside ResetBars; ResetBars also resets the
            // start index and IsRequestingBars.
            Bars = null;

            viewBars = null;

            ResetBars();

            if (Contract != null)
            {
                DateFormat = Computer.GetFormat(durationRange.Duration);

                RequestBars(lookBackPeriods);

                if (PortfolioViewModel.Instance.IsOpeningPortfolio)
                {
                    // Queued at SystemIdle priority, so the clearing runs after pending UI work
                    // rather than inside this call.
                    DispatcherHelper.InvokeOnUi(ClearOpeningPortfolio, DispatcherPriority.SystemIdle);
                }
            }

            Log.Trace(ResourceStrings.Lookup(107337));
        }

        protected virtual void ResetBars()
        {
            ResetBarStartIndex();

            viewBars = null;

            Bars = null;

            IsRequestingBars = false;
        }

        public virtual Task ReplaceSymbol(ViewSymbol symbol) => Task.CompletedTask;

        /// <summary>
        /// Applies the template without forcing a refresh when it is the one already applied.
        /// </summary>
        public virtual Task ApplyTemplateAsync3(Template template)
        {
            ApplyTemplate(template, false);
            return Task.CompletedTask;
        }

        public bool IsDurationChanging
        {
            get => isDurationChanging;

            set => SetProperty(ref isDurationChanging, value, nameof(IsDurationChanging));
        }

        public bool IsStale
        {
            get => isStale;

            set
            {
                // The UI reset is queued only when the value actually changes, since SetProperty
                // returns false for an equal value.
                if (SetProperty(ref isStale, value, nameof(IsStale)))
                {
                    DispatcherHelper.InvokeOnUi(ResetStaticState, DispatcherPriority.Normal);
                }
            }
        }

        public (long Id, DateTime Date)[] LastUpdateInfo
        {
            // Returns the backing array itself, so callers can change its elements.
            get => rangeHistory;

            protected set => rangeHistory = value;
        }

        public string TemplateName
        {
            get => templateName;

            set => SetProperty(ref templateName, value, nameof(TemplateName));
        }

        protected void UpdateLookForwardPeriods2(IEnumerable<Indicator>? indicators = default)
        {
            if (Model?.View is not TimeSeriesView tv)
            {
                return;
            }

            var haveLookForwardPeriods = tv.LookForwardPeriods is not null;

            // Union drops duplicate indicators by default equality before the maximum is taken.
            var combined = Indicators.Union(indicators ?? Enumerable.Empty<Indicator>());

            var lookForwardPeriods = Settings.Default.GridLookForwardPeriods;

            var periods = combined
                .Where(static i => i.RecommendedLookForwardPeriods is not null)
                .MaxOrNull(static i => i.RecommendedLookForwardPeriods!.Value);

            // The larger of the indicators' recommendation and the view's own value wins. With
            // recommendations 3 and 5 and a view value of 4, the result is 5. With neither, the
            // grid setting stays.
            if (periods is not null && haveLookForwardPeriods)
            {
                lookForwardPeriods = Math.Max(periods.Value, tv.LookForwardPeriods!.Value);
            }
            else if (periods is not null)
            {
                lookForwardPeriods = periods.Value;
            }
            else if (haveLookForwardPeriods)
            {
                lookForwardPeriods = tv.LookForwardPeriods!.Value;
            }

            // Skipping an unchanged value avoids setting LookForwardPeriods again with the same
            // number.
            if (lookForwardPeriods == LookForwardPeriods)
            {
                return;
            }

            LookForwardPeriods = lookForwardPeriods;
        }

        /// <summary>
        /// Inclusion and selection both reduce to visibility, so an item is included exactly when
        /// it is selected.
        /// </summary>
        bool IsIndicatorItemIncluded(ViewIndicatorItem item) => IsItemVisible(item);

        bool IsIndicatorItemSelected(ViewIndicatorItem item) => IsItemVisible(item);

        private void LoadBackwardPage(BusinessMgr businessManager, BarsRequest request, DateTime startDate, DateTime endDate)
        {
            // Runs on the thread pool; the state object carries the request, both bounds and this
            // view as its loader.
            new RangeReloadState { BusinessManager = businessManager, Request = request, StartDate = startDate, EndDate = endDate, Loader = this }.LoadBackwardPage();
        }

        /// <summary>
        /// Each call creates a fresh DelegateCache; nothing is kept between calls.
        /// </summary>
        private void ClearOpeningPortfolio() => new DelegateCache().ClearOpeningPortfolio();

        private void ResetStaticState() => new DelegateCache().ResetStaticState();

        void DisableIndicatorUpdates()
        {
            // Passing false to UpdateLastBar is the only step this method takes.
            UpdateLastBar(false);
        }
    }
}
