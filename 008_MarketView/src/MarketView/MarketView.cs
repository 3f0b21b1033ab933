/*
 * Part of a chart view model, plus a plain earnings record. Choosing a candlestick pattern stores
 * it and tells bindings to refresh the pattern help. Applying a new bar duration, range or custom
 * date window first decides whether the chart must be rebuilt. It then either reloads right away
 * when the chart is visible or flags the change for later, and finally refreshes the view state,
 * tooltips and bindings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf;

namespace MarketView {
  internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource {
    /// <summary>
    /// Waits 50 ms, then stores the pattern and raises change notifications for every help-related
    /// property so bound views re-read them together.
    /// </summary>
    public async Task FindCandlestickPatternAsync(TaldaDex.Code.CandlestickPatternType patternType) {
      await Task.Delay(50);

      // update pattern
      selectedPatternType = patternType;
      CurrentPatternHelpVisible = true;
      OnPropertyChangedEx("CurrentPattern", "CurrentPatternHelp", "GotoPatternVisible", "CurrentPatternHelpImageUrl", "CurrentPatternHelpImageHeight", "CurrentPatternHelpImageWidth", "CurrentPatternHelpImageVisible", "CurrentPatternHelpImageCaption", "CurrentPatternHelpImageLink", "CurrentPatternHelpVisible");
    }
    public enum ToggleState {
      Off,
      On,
    }
    public async Task SetDurationRangeAsync(BarDuration duration, BarRange range, bool customDateRange, DateTime customDateFrom, DateTime customDateTo, int lookForwardPeriods, int? maxBars) {
      var methodLog = $"Set SDR for {Symbol} to: {duration}, {range}, {customDateRange}, {customDateFrom}, {customDateTo}, {lookForwardPeriods}";
      Log.Write(methodLog);

      bool durationChanged = Duration != duration;
      // Any change in duration, range, custom-range flag or look-forward count forces a rebuild.
      bool doesTheChartNeedToBeRebuilt = durationChanged || range != Range || customDateRange != hasCustomDateFrom || lookForwardPeriods != LookForward;

      // only change range dates if we are using a custom range
      if (hasCustomDateFrom) doesTheChartNeedToBeRebuilt = doesTheChartNeedToBeRebuilt || chartStart != customDateFrom || chartEnd != customDateTo;

      // apply changes to chart, so user can see them
      ChartModelView.Duration = Duration = duration;
      SyncHeikinAshiState();
      ChartModelView.Range = Range = range;
      barRangeText = range.Description();
      LookForward = lookForwardPeriods;

      if (customDateRange) {
        var to = DataEnd;
        if (to.In(DateTime.MinValue, DateTime.MaxValue)) {
          PageEnd = customDateTo;
          LookForward = lookForwardPeriods;
        } else if (customDateTo > DataEnd) {
          // look forward until the custom end date is reached
          var lookForward = 0;
          var end = DataEnd;
          // Counts periods forward from the data end until the custom end is reached or passed.
          // For example, if three GetNextPeriod steps take DataEnd past customDateTo, LookForward
          // becomes 3.
          while (end < customDateTo) {
            ++lookForward;
            end = BusinessServer.BusinessMgr.Instance.GetNextPeriod(end, duration, Symbol.Market, Symbol.Market.EverydayTrading);
          }

          LookForward = lookForward;
          PageEnd = customDateTo;
        } else LookForward = 0;
      } else if (hasCustomDateFrom) {
        // Leaving a custom range restores the configured default look-forward count.
        LookForward = ModelView.Properties.Settings.Default.ChartLookForwardPeriods;
      }

      // update chart model view with valid data now in self
      ChartModelView.Periods = maxBars ?? 0;
      // Updated only after the comparisons above, which rely on the old value.
      hasCustomDateFrom = customDateRange;
      if (hasCustomDateFrom) {
        CustomDateFrom = customDateFrom;
        CustomDateTo = customDateTo;

        ChartModelView.CustomDateFrom = customDateFrom;
        ChartModelView.CustomDateTo = customDateTo;

        // The custom range counts as running to now only if its end is not in the past.
        IsCustomDateToNow = ChartModelView.IsCustomDateToNow = customDateTo >= DateTime.Now;
      }

      // if there's no chart, then these never finish and then nothing happens
      // thus, only wait for complete if its visible
      if (IsVisible) {
        // A duration change reloads the range instead of just repaging. IndicatorsChanged is
        // raised in the finally block, so listeners told of the start still get the end event if
        // NotifyRangeAsync throws.
        if (durationChanged) {
          using (var tm = new LogTimer("Data wait start", Log.Level.Debug)) {
            using (var raise = new LogTimer("Raising IsVisibileChanged", Log.Level.Debug)) RaiseIndicatorsChanging(IndicatorRequest.Empty);
            try {
              // each must update the view before new visibility is available
              foreach (var ind in Indicators) ind.NotifyUIOnVisibilityChanged();

              await NotifyRangeAsync();
            } finally {
              using (var changed = new LogTimer("Raising IndicatorsChanged", Log.Level.Debug)) OnIndicatorsChanged(IndicatorRequest.Empty);
            }
          }
        } else if (doesTheChartNeedToBeRebuilt) {
          // With a custom range the page jumps to its end date; otherwise the chart moves to the
          // next page.
          if (hasCustomDateFrom) SetPageEnd(customDateTo);
          else GoToNextPage();
        }
      } else if (doesTheChartNeedToBeRebuilt) {
        // A hidden chart records that it needs updating instead of waiting on loads that would
        // never complete.
        NeedUpdates = true;
      }

      // The portfolio is marked dirty only when the chart is rebuilt.
      if (doesTheChartNeedToBeRebuilt) MarkPortfolioDirty();

      RefreshViewState();
      UpdateTooltips();
      // Raised last, after view state and tooltips are refreshed.
      OnPropertyChanged(nameof(Duration));
    }

    private struct BarHolder {
      public System.Collections.Generic.List<Shared.IBar> bars;
    }

    private enum ChartChangedArgs {
      January,
      February,
      March,
      April,
      May,
      June,
      July,
      August,
      September,
      October,
      November,
      December,
    }
  }

  /// <summary>
  /// Date is a DateTime, while DateEnd and the reported figures are held as strings. AIEarningIndex
  /// stays null when no value is set.
  /// </summary>
  internal sealed class EarningsRecord {
    public DateTime Date { get; set; }
    public string DateEnd { get; set; }
    public bool HasReported { get; set; }
    public string Estimate { get; set; }
    public string EPS { get; set; }
    public string Surprise { get; set; }
    public string TimeOfDayCode { get; set; }
    public float? AIEarningIndex { get; set; }
  }
}
