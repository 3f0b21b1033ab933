/*
 * Loads chart bars for an indicator view and keeps its paging flags in step with what was loaded.
 * RequestBars runs a blocking load through LoadBarsSync, which asks BusinessMgr for either a
 * custom date span or a preset range and then sets Oldest, Newest, the visible range and the
 * first/last page flags. Afterwards RequestBars clears the busy flags, raises change notifications
 * and registers the view with StaleDataCheckService. LoadNewerBarsAsync, LoadOlderBarsAsync and
 * ReloadBars instead fill a state object with a BarsRequest and start/end dates, then hand one of
 * its load methods to a thread-pool task. ApplyBarsFrom rebuilds ViewBars from Bars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BusinessServer;
using DataModel;
using ModelView;
using ModelView.Models;
using Shared;
using Utility.Helpers;

namespace MarketView;

internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale
{
    #region Methods     =======================================================

    private void ApplyBarsFrom(int skipCount)
    {
        // A closed view returns early, so neither ViewBars nor any refresh notification changes
        // after closing.
        if (IsClosed) return;

        // The first skipCount bars are dropped before the indicator filter is applied, so ViewBars begins
        // at that offset into Bars.
        ViewBars = ApplyIndicatorFilter (Bars.Skip (skipCount)).ToList ();
        // Raised only after ViewBars is replaced, so handlers see the new filtered list.
        OnDataRefreshed ();
    }

    /// <summary>
    /// Derived views can override this to react to new bars; the base behavior only raises
    /// NotifyViewChanged.
    /// </summary>
    protected virtual void OnDataRefreshed()
    {
        NotifyViewChanged ();
    }

    private void ResetAllBarsAccessor()
    {
        Bars = null;
        // Bars is cleared first, so bindings that re-read AllBars on this notification see the
        // reset state.
        OnPropertyChangedExpression (() => AllBars);
    }

    private void RequestBars(int? forceLookBackPeriods = null)
    {
        // faulted is a nullable bool; only true blocks the request, while null and false both
        // proceed.
        if (IsClosed || faulted is true) return;

        IsRequestingBars       = true;
        IsBusy                 = true;
        // Called after the busy flags are set and before the blocking load; LoadBarsSync repeats
        // the same call around its business request.
        DispatcherHelper.InvokeIdleWork (DispatcherPriority.ApplicationIdle);

        BarRange range         = durationRange.Range;

        try
        {
            LoadBarsSync (forceLookBackPeriods);

            // For a custom span, the last-page flag set inside LoadBarsSync is replaced here. The
            // code steps one bar back from RangeEnd and converts that time to the market's session
            // time. It then takes the next bar's start, margined to the base duration, and the
            // view is on the last page once that start reaches Newest.
            if (range == BarRange.Custom)
            {
                BarDuration   duration = durationRange.Duration;
                DateTime      end      = duration.Subtract (RangeEnd);
                ComplexMarket market   = contract.Market;
                Exchange      exchange = BusinessMgr.Instance.GetExchange (market.ExchangeId);

                end = end.ToSessionTime (duration, exchange, market.SessionizesOnExchangeTimezone ());

                BarDuration   baseDuration = duration.BaseDuration ();
                DateTime      next         = duration.Next (end);
                DateTime      nextStart    = baseDuration.Margin (next);

                IsLastPage = nextStart >= Newest;
            }
        }
        catch (Exception e)
        {
            // Setting both flags makes CanLoadMore and CanLoadLess false, so paging stays off
            // after a failed load.
            IsLastPage  = true;
            IsFirstPage = true;
            HandleLoadError (e);
        }
        finally
        {
            // isLoaded is set true unless Faulted is true, so a faulted load leaves the view in
            // the not-loaded state even though the finally block always runs.
            isLoaded                                   = Faulted is not true;
            IsRequestingBars                           = false;
            IsBusy                                     = false;

            // CanLoadMore and CanLoadLess are computed from the page flags and have no setters, so
            // they must be named here explicitly for bindings to update.
            OnPropertyChangedEx (new[]
                                 {
                                     nameof (CanLoadMore)
                                   , nameof (CanLoadLess)
                                   , nameof (IsFirstPage)
                                   , nameof (IsLastPage)
                                 });

            // This runs after every request, failed or not, so the view is always marked fresh and
            // tracked again with the exchange's last refresh time.
            DateTime lastUpdated = StaleDataCheckService.Instance.GetLastRefreshTime (ExchangeId);
            LastUpdateInfo = new[] { (ExchangeId, lastUpdated) };
            IsStale        = false;

            StaleDataCheckService.Instance.TrackStale (this);

            System.Diagnostics.Debug.WriteLine ($"{nameof (LoadBarsSync)} {Title} ({lastUpdated})");
        }
    }

    protected virtual void LoadBarsSync(int? forceLookBackPeriods)
    {
        // A forced value wins; otherwise the largest BarLookBackPeriods among the indicators is
        // used. For example, indicators needing 14 and 50 bars give 50.
        int         lookBackPeriods  = forceLookBackPeriods ?? GetMaxIndicatorPeriods ();
        BarRange    range   = durationRange.Range;
        BarsRequest request = new
                              BarsRequest (contract.Symbol.Symbol, contract.Market, durationRange.Duration, range, lookBackPeriods);

        BarsResult  result;

        DispatcherHelper.InvokeIdleWork (DispatcherPriority.ApplicationIdle);

        if (range == BarRange.Custom)
        {
            DateTime dateFrom = CustomDateFrom.GetValueOrDefault ();
            DateTime dateTo   = CustomDateTo.GetValueOrDefault ();

            // GetValueOrDefault turns a missing date into DateTime.MinValue, so either custom
            // bound being unset throws here, and RequestBars catches it.
            if (dateFrom == DateTime.MinValue || dateTo == DateTime.MinValue)
                throw new
                    ArgumentException ($"Ivalid Custom Range: dates must be min value :[from:{dateFrom}, to:{dateTo}]");

            result = BusinessMgr.Instance.BarsGetCustomRange (request, dateFrom, dateTo);
        }
        else
        {
            result = BusinessMgr.Instance.BarsGet (request);
        }

        DispatcherHelper.InvokeIdleWork (DispatcherPriority.ApplicationIdle);

        // Oldest and Newest are taken from the result before ExceptionInfo is checked, so they are
        // updated even when the load reports an error.
        Oldest    = request.Duration.Margin (result.Oldest);
        Newest    = request.Duration.Margin (result.Newest);

        if (result.ExceptionInfo is null)
        {
            DateTime end = result.End;
            DateTime max = result.Data.Bars.Last ().StartTime;

            // The end is widened to the last bar's start when that bar is later, or when the
            // result carries no end at all.
            if (max > end || end == DateTime.MinValue)
            {
                end = max;
            }

            DateTime start = result.Start;

            // Online preset ranges recompute the start backward from the end. Otherwise, the start
            // only moves earlier, to the first returned bar.
            if (request.Range != BarRange.Custom && BusinessMgr.Instance.IsOnline)
            {
                start = request.Duration.GetRangeStart (request.Range, start, end);
            }
            else
            {
                DateTime firstBarTime = result.Data.Bars.First ().StartTime;
                if (firstBarTime < start) start = firstBarTime;
            }

            SetRange (start, end);

            // With the range set, the view is on the first page once its start reaches Oldest and
            // on the last page once its end reaches Newest.
            IsFirstPage = start <= Oldest;
            IsLastPage  = end >= Newest;

            // Look-forward bars are trimmed before RangeEnd is taken from the bars, so the trimmed
            // bars never set RangeEnd.
            TrimLookForwardBars (result.Data.Bars);
            UpdateRangeEndFromBars (result.Data.Bars);
        }
        else
        {
            HandleLoadError (result.ExceptionInfo);
        }
    }

    /// <summary>
    /// Whether a newer (more) or an older (less) page of bars remains to be loaded.
    /// </summary>
    public bool CanLoadMore => !IsLastPage;

    public bool CanLoadLess => !IsFirstPage;

    protected int GetMaxIndicatorPeriods()
    {
        // The same maximum lookback feeds every request in this file, so each page brings enough
        // history for the longest indicator.
        return LinqHelper.MaxOrDefault (Indicators, t => t.BarLookBackPeriods);
    }

    internal void LoadNewerBarsAsync()
    {
        var state = new FirstPageState ();
        state.Loader = this;

        if (IsClosed) return;

        state.BusinessManager = BusinessMgr.Instance;
        // Paging state is reset and IsRequestingBars is raised before the background task starts.
        ResetPagingState ();
        IsRequestingBars = true;

        int lookback = GetMaxIndicatorPeriods ();

        // GetPageRange writes the page's start and end into the state object through ref, based on
        // the current Oldest.
        state.BusinessManager.GetPageRange (durationRange.Duration
                                          , durationRange.Range
                                          , Oldest
                                          , ref state.StartDate
                                          , ref state.EndDate);

        state.Request = new BarsRequest (Symbol.Symbol, Symbol.Market, durationRange.Duration, durationRange.Range, lookback);

        // The task is neither awaited nor cancellable; the state object carries the results of the
        // load.
        _ = Task.Factory.StartNew (state.LoadFirstPage
                                 , CancellationToken.None
                                 , TaskCreationOptions.None
                                 , TaskScheduler.Default
                                  );
    }

    internal void LoadOlderBarsAsync()
    {
        var state = new BackwardLoadContext ();
        state.Loader = this;

        if (IsClosed) return;

        state.BusinessManager = BusinessMgr.Instance;
        ResetPagingState ();
        IsRequestingBars = true;

        int lookback = GetMaxIndicatorPeriods ();

        // This window ends at Newest, and its start is computed backward from there by the
        // selected range.
        state.EndDate   = Newest;
        state.StartDate = durationRange.Duration.GetRangeStart (durationRange.Range, null, state.EndDate);
        state.Request   = new BarsRequest (Symbol.Symbol, Symbol.Market, durationRange.Duration, durationRange.Range, lookback);

        _ = Task.Factory.StartNew (state.LoadLastPage
                                 , CancellationToken.None
                                 , TaskCreationOptions.None
                                 , TaskScheduler.Default
                                  );
    }

    public void ReloadBars()
    {
        var state = new RangeLoadContext ();
        state.Loader = this;

        // Unlike the other loaders, ReachedEnd also stops a reload.
        if (IsClosed || ReachedEnd || faulted is true) return;

        ResetPagingState ();

        int lookback = GetMaxIndicatorPeriods ();

        IsRequestingBars      = true;
        state.BusinessManager = BusinessMgr.Instance;

        DataModel.Symbol symbol      = contract.Symbol.Symbol;
        ComplexMarket    market      = contract.Market;
        BarDuration      barDuration = durationRange.Duration;
        BarRange         bRange      = durationRange.Range;

        state.StartDate = RangeStart;
        state.EndDate   = RangeEnd;

        if (bRange == BarRange.Custom)
        {
            // The window moves forward by the custom span plus one day. For a span from day 1 to
            // day 5, days is 4 + 1 = 5, and both range ends shift 5 days later.
            double days = (CustomDateTo.GetValueOrDefault () - CustomDateFrom.GetValueOrDefault ()).TotalDays + 1;

            state.StartDate = RangeStart.AddDays (days);
            state.EndDate   = RangeEnd.AddDays (days);

            Exchange exchange = state.BusinessManager.GetExchange (market.ExchangeId);

            state.StartDate = state.StartDate.ToSessionTime (barDuration, exchange, market.SessionizesOnExchangeTimezone ());
            state.EndDate   = state.EndDate.ToSessionTime (barDuration, exchange, market.SessionizesOnExchangeTimezone ());
        }
        else
        {
            // For preset ranges, the new window starts one bar before the current end and extends
            // forward by the range.
            state.StartDate = barDuration.Subtract (state.EndDate);
            state.EndDate   = barDuration.Advance (bRange, state.StartDate);
        }

        // When the next bar after the window would start at or after Newest, this is the last
        // page. The end is then clamped to Newest, and for preset ranges the start is recomputed
        // from that end so the window keeps its full length.
        DateTime nextStart = barDuration.BaseDuration ().Margin (barDuration.Next (state.EndDate));

        IsLastPage = nextStart >= Newest;

        if (nextStart >= Newest)
        {
            state.EndDate = barDuration.Margin (Newest);

            if (bRange != BarRange.Custom)
            {
                state.StartDate = barDuration.GetRangeStart (bRange, null, state.EndDate);
            }
        }

        _ = state.BusinessManager.GetLookbackStart (state.StartDate
                                                  , barDuration
                                                  , market.ExchangeId
                                                  , lookback
                                                  , market.SessionizesOnExchangeTimezone ());

        state.Request = new BarsRequest (symbol, market, barDuration, bRange, lookback);

        // LoadForwardPage runs on the thread pool with the dates and request prepared above.
        _ = Task.Factory.StartNew (state.LoadForwardPage
                                 , CancellationToken.None
                                 , TaskCreationOptions.None
                                 , TaskScheduler.Default
                                  );
    }

    #endregion Methods
}
