/*
 * Loads the chart's bars for the current symbol, one load at a time, and then records the loaded
 * date range, staleness info and page bounds. LoadBarsAsync wraps NotifyRangeAsync between an
 * indicators-changing notice and an indicators-changed notice, both sent with an empty request.
 * NotifyRangeAsync clears the error flags, fetches the bar data, and applies it through
 * LoadingStateNotifier before reading DataBars. Retry loads bars only when the cached series are
 * incomplete, then reapplies the current duration. FilterPBars lazily builds a chain of bars that
 * follows the last input bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModel;
using ModelView;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using static Utility.Logging.Log;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        public async Task LoadBarsAsync()
        {
            try
            {
                // The semaphore makes concurrent calls run one after another; the outer finally
                // clears Loading and releases it.
                await loadSemaphore.WaitAsync();
                Loading = true;
                using LogTimer loadTimer = Log.StartTimer(string.Format(ResourceStrings.Lookup(215423), Symbol), Log.Level.Info);
                using (var t = Log.StartTimer(string.Format(ResourceStrings.Lookup(215474), Symbol), Log.Level.Info)) RaiseIndicatorsChanging(IndicatorRequest.Empty);
                try
                {
                    await NotifyRangeAsync();
                }
                finally
                {
                    // This sits in a finally so indicators always get the changed notice and
                    // NeedUpdates is cleared, even when loading throws.
                    using (var t = Log.StartTimer(string.Format(ResourceStrings.Lookup(215553), Symbol), Log.Level.Info)) OnIndicatorsChanged(IndicatorRequest.Empty);
                    NeedUpdates = false;
                }
            }
            finally
            {
                Loading = false;
                loadSemaphore.Release();
            }
        }

        private async Task NotifyRangeAsync()
        {
            using LogTimer loadTimer = Log.StartTimer(ResourceStrings.Lookup(215652), Log.Level.Info);
            // All error state is reset before loading, so a failure from an earlier load does not
            // linger.
            LoadingError = "";
            DataRetrievalError = "";
            CanRetryErrorData = false;
            IsDataSubscriptionError = false;
            using (var t = Log.StartTimer(string.Format(ResourceStrings.Lookup(215711), Symbol), Log.Level.Info))
                await LoadBarsDataAsync();

            using (var t = Log.StartTimer(string.Format(ResourceStrings.Lookup(215738), Symbol), Log.Level.Info))
                await LoadingStateNotifier.ExecuteActionAsync(ResourceStrings.Lookup(215765), ApplyLoadedBars, null, ResourceStrings.Lookup(215652));

            // DataBars is read once, so all three values below come from the same instance.
            var pbars = DataBars;
            if (pbars != null)
            {
                // With no bars, both bounds fall back to DateTime.MinValue; DataEnd takes the last
                // bar's start time, not its end.
                DataBegin = pbars.Bars.FirstOrDefault()?.StartTime ?? DateTime.MinValue;
                DataEnd = pbars.Bars.LastOrDefault()?.StartTime ?? DateTime.MinValue;
                AllDates = pbars.Bars.Select(p => p.StartTime).ToList();
            }
            IsStale = false;
            var lastPBarDate = StaleDataCheckService.Instance.GetLastRefreshTime(exchange.Id);
            LastUpdateInfo = new[] { new ValueTuple<long, DateTime>(exchange.Id, lastPBarDate) };
            Log.Info("{0}", $"\"{GetTitle()}\" last P-Bar: \"{lastPBarDate}\".");
            UpdatePageBounds();
        }

        public async Task LoadDataCore()
        {
            await ApplyTemplateAsync2(BusinessServer.TemplateManager.Instance.StandardTemplate);
        }

        public async Task Retry()
        {
            // Missing bars are loaded when either the day series or the series for Duration is
            // absent; when Duration is Day, only that one key matters.
            if (!(barsByDuration.ContainsKey(BarDuration.Day) && barsByDuration.ContainsKey(Duration)))
                await LoadingStateNotifier.ExecuteActionAsync(ResourceStrings.Lookup(215828), LoadMissingBars, null, ResourceStrings.Lookup(215865));

            // Bars are applied only if that key now exists; otherwise the chart is left unchanged.
            if (barsByDuration.ContainsKey(Duration))
                SetBars(Duration, barsByDuration[Duration]);
        }

        private IEnumerable<PBar> FilterPBars(List<IBar> bars, int count)
        {
            // Nothing is yielded when IsNone reports the list as none or when count is zero or
            // negative.
            if (LinqHelper.IsNone(bars) || count <= 0)
                yield break;
            // Each new bar is built from the one before it, starting from the input's last bar;
            // with count 3 the second bar derives from the first and the third from the second.
            IBar previous = bars[bars.Count - 1];
            for (int index = 0; index < count; index++)
            {
                var item = CreateNextBar(previous);
                yield return item;
                previous = item;
            }
        }
    }
}
