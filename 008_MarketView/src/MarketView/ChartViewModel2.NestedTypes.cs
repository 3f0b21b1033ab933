/*
 * Holds nested helpers of the chart view model. The custom-line service part decodes a link value
 * into two bar fields and reads a field's value from a bar. It also picks the bars at or before a
 * date inside the owner's visible page, reading the owner's ViewBars, PageStart, PageEnd and
 * look-forward check on every call. Two structs run async work for the owner: one loads a data
 * source from a path, the other applies the owner's current template. A cache of static delegates
 * points at methods on one shared instance; each field is filled with ?? on first use, and later
 * calls reuse it.
 */
namespace MarketView
{
  using Shared;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using DataModel;
  internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, System.IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
  {
    private sealed partial class CustomLineService2
    {
    /// <summary>
    /// Decodes a link type into two bar fields. The upper 16 bits of the integer value become
    /// field1 and the lower 16 bits become field2, so a link type packs two fields into one enum
    /// value.
    /// </summary>
    private System.ValueTuple<Shared.BarField, Shared.BarField> SplitLinkFields(Shared.CustomLineLinkType a)
    {
      // Worked example: for (3 << 16) | 5 = 196613, shifting right by 16 gives 3 for field1.
      // Shifting left by 16 leaves 5 << 16 = 327680, and the arithmetic right shift brings that
      // back to 5 for field2. Because the shifts are on a signed int, a low half of 0x8000 or
      // above comes back negative.
      return (field1: (Shared.BarField) ((int) a >> 16), field2: (Shared.BarField) ((int) a << 16 >> 16));
    }

    private double GetFieldValue(Shared.IBar a, Shared.BarField b)
    {
      // Returns NaN instead of reading the bar when the owner has no bars, the bar is null or the
      // field is None, so callers can test the result with double.IsNaN.
      if (this.owner.ViewBars == null || a == null || b == Shared.BarField.None)
      return double.NaN;
      return a[b];
    }

    /// <summary>
    /// Returns the last accepted bar whose start time is at or before the date, paired with the
    /// accepted bar just before it. Which of the two fills each slot depends on the field and the
    /// owner's look-forward check. Both come back null when the owner has no bars, and either can
    /// be null when fewer than two bars are accepted.
    /// </summary>
    private (Shared.IBar Bar1, Shared.IBar Bar2) FindBarsAround(System.DateTime date, Shared.BarField field)
    {
      if (this.owner.ViewBars == null)
      return (Bar1: (Shared.IBar) null, Bar2: (Shared.IBar) null);
      Shared.IBar previousBar = null;
      Shared.IBar lastBar = null;
      // Sorts the owner's bars by StartTime before walking them, so the early breaks below rely on
      // ascending order. The selector delegate is created on first use and kept in
      // BarDateSelectorCache for later calls.
      foreach (Shared.IBar bar in System.Linq.Enumerable.OrderBy<Shared.IBar, System.DateTime>((System.Collections.Generic.IEnumerable<Shared.IBar>) this.owner.ViewBars, BarDateSelectorCache.DateSelector ?? (BarDateSelectorCache.DateSelector = new System.Func<Shared.IBar, System.DateTime>(BarDateSelectorCache.Instance.GetBarDate))))
      {
      // Bars before the page start are skipped but the walk goes on, since later bars may still
      // fall inside the page.
      if (bar.StartTime < this.owner.PageStart)
      continue;
      if (bar.StartTime > this.owner.PageEnd)
      break;
      // The walk stops at the first bar with a NaN close, so no bar after a gap in the data is
      // ever chosen, even if it is before the date.
      if (double.IsNaN(bar.Close))
      break;
      // Example: with accepted bars at 10:00, 10:05 and 10:10 and a date of 10:07, the walk stops
      // at 10:10. That leaves lastBar at 10:05 and previousBar at 10:00.
      if (bar.StartTime > date)
      break;
      // Shifts the pair forward so that previousBar always trails lastBar by one accepted bar.
      previousBar = lastBar;
      lastBar = bar;
      }
      // For Low and High the last bar comes first and the bar before it second. In the example
      // above that gives (10:05, 10:00).
      if (Utility.Helpers.ValueHelper.In<Shared.BarField>(field, Shared.BarField.Low, Shared.BarField.High))
      return (Bar1: lastBar, Bar2: previousBar);
      // When the owner reports lastBar as a look-forward bar, both slots fall back to the bar
      // before it. lastBar may be null here if no bar was accepted.
      if (this.owner.IsLookForwardBarVisible(lastBar))
      return (Bar1: previousBar, Bar2: previousBar);
      // Otherwise, for any field but Low or High, both slots hold the same last accepted bar.
      return (Bar1: lastBar, Bar2: lastBar);
    }

    /// <summary>
    /// Holds the shared target for the bar date selector. The static DateSelector field starts null
    /// and is set the first time FindBarsAround needs it.
    /// </summary>
    [Serializable]
    internal sealed class BarDateSelectorCache
    {
    public static System.Func<Shared.IBar, System.DateTime> DateSelector;
    public static readonly BarDateSelectorCache Instance = new BarDateSelectorCache();

    internal System.DateTime GetBarDate(Shared.IBar a)
    {
      return a.StartTime;
    }
    }
    }

    // Async method
    [StructLayout(LayoutKind.Auto)]
    private struct LoadPageStateMachine : IAsyncStateMachine
    {
    /// <summary>
    /// A state of 0 means the struct is resuming after the awaited load; -1 means it is running; -2
    /// means it has finished, either with a result or an exception.
    /// </summary>
    public int state;
    public AsyncVoidMethodBuilder builder;
    public ChartViewModel2 owner;
    public string pagePath;
    private TaskAwaiter awaiter;
    /// <summary>
    /// On the first call this starts LoadDataSourceAsync for pagePath. If that task is already
    /// complete, the method falls straight through to GetResult. Otherwise it stores the awaiter,
    /// sets state to 0 and returns, and the builder calls it again when the task finishes.
    /// </summary>
    void IAsyncStateMachine.MoveNext()
    {
      int currentState = this.state;
      ChartViewModel2 chartViewModel = this.owner;
      try
      {
      TaskAwaiter taskAwaiter;
      if (currentState != 0)
      {
        taskAwaiter = chartViewModel.LoadDataSourceAsync(this.pagePath).GetAwaiter();
        if (!taskAwaiter.IsCompleted)
        {
        this.state = 0;
        this.awaiter = taskAwaiter;
        // Passing the struct by ref lets the builder move it into a boxed copy that survives the
        // return. The fields set just above are kept in that copy, so they must be assigned before
        // this call.
        this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, LoadPageStateMachine>(ref taskAwaiter, ref this);
        return;
        }
      }
      else
      {
        // On resumption the saved awaiter is taken back and the field is cleared to default, so
        // the struct no longer holds the finished task. State goes back to -1 before the result is
        // read.
        taskAwaiter = this.awaiter;
        this.awaiter = new TaskAwaiter();
        this.state = -1;
      }
      // GetResult rethrows any exception from the load, so a failed load reaches the catch below
      // rather than being lost.
      taskAwaiter.GetResult();
      }
      catch (Exception exception)
      {
      // With the async-void builder there is no returned task to carry a failure. The exception is
      // handed to the builder, and state -2 marks the work as finished so it is not resumed again.
      this.state = -2;
      this.builder.SetException(exception);
      return;
      }
      this.state = -2;
      this.builder.SetResult();
    }

    /// <summary>
    /// Forwards the boxed copy to the builder, so that later resumptions run on that copy.
    /// </summary>
    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
    {
      this.builder.SetStateMachine(stateMachine);
    }
    }
    // Async method
    [StructLayout(LayoutKind.Auto)]
    private struct ApplyTemplateStateMachine3 : IAsyncStateMachine
    {
    public int state;
    public AsyncVoidMethodBuilder builder;
    public ChartViewModel2 owner;
    private TaskAwaiter awaiter;
    /// <summary>
    /// Follows the same steps as the page loader, with the same state values, but awaits
    /// ApplyTemplateAsync2.
    /// </summary>
    void IAsyncStateMachine.MoveNext()
    {
      int currentState = this.state;
      ChartViewModel2 chartViewModel = this.owner;
      try
      {
      TaskAwaiter taskAwaiter;
      if (currentState != 0)
      {
        // The owner's Template is read once, when the work starts. A template assigned after this
        // point is not applied by this run.
        taskAwaiter = chartViewModel.ApplyTemplateAsync2(chartViewModel.Template).GetAwaiter();
        if (!taskAwaiter.IsCompleted)
        {
        this.state = 0;
        this.awaiter = taskAwaiter;
        this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, ApplyTemplateStateMachine3>(ref taskAwaiter, ref this);
        return;
        }
      }
      else
      {
        taskAwaiter = this.awaiter;
        this.awaiter = new TaskAwaiter();
        this.state = -1;
      }
      taskAwaiter.GetResult();
      }
      catch (Exception exception)
      {
      this.state = -2;
      this.builder.SetException(exception);
      return;
      }
      this.state = -2;
      this.builder.SetResult();
    }

    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
    {
      this.builder.SetStateMachine(stateMachine);
    }
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
    /// <summary>
    /// Each static field starts null and, where it is used with ??, is set once to a delegate bound
    /// to Instance. Fields with no matching method here are filled only where some other code
    /// assigns them.
    /// </summary>
    public static System.Func<DataModel.IndicatorItem, bool> IndicatorItemKindFilter;
    public static System.Func<DataModel.IndicatorItem, bool> IndicatorItemTypeFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorGaugeFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemGaugeFlagFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorDashboardFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorHasGauge;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemActiveNonGauge;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorInDashboard;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemActiveGauge;
    public static System.Func<ModelView.Models.ViewIndicator, System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>> ViewIndicatorGaugeItems;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorPrimaryFilter;
    public static System.Func<CustomLine2, string> ItemNameSelector;
    public static System.Func<DataModel.Indicator, bool> IndicatorEnabledFilter;
    public static System.Func<DataModel.Indicator, NotificationInfo> IndicatorToResultSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorVisibleFilter;
    public static System.Func<System.ValueTuple<long, float>, float> TimeValueToFloat;
    public static System.Func<System.ValueTuple<long, float>, string> TimeValueToString;
    public static System.Func<ChartViewModel2, bool> BarPageViewModelFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorEnabledCheck;
    public static System.Func<Shared.IBar, System.DateTime> BarDateSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorLicensedCheck;
    public static System.Func<int, int, ColumnLabelPair<int, int>> IntPairCombiner;
    public static System.Func<int, int, ColumnLabelPair<int, int>> IntPairCombinerSecond;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemRelevantFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorLicensedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, Shared.Region> ViewIndicatorRegionSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorHasRegionFilter;
    public static System.Func<ModelView.Models.ViewIndicator, Shared.Region> ViewIndicatorRegionSelectorAlt;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorOwnedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorActiveFilter;
    public static System.Func<Shared.IBar, Shared.IBar> BarIdentitySelector;
    public static System.Func<Shared.IBar, Shared.IBar> BarPassThroughSelector;
    public static System.Func<Shared.IBar, bool> BarPositiveFilter;
    public static System.Func<Shared.IBar, bool> BarValidFilter;
    public static System.Func<ModelView.Models.TreeViewIndicator, bool> TreeViewIndicatorFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorSelectedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>> ViewIndicatorItemsSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemSelectedFilter;
    public static System.Func<CustomLine2, bool> ItemNameFilter;
    public static System.Action<CustomLine2> ItemResetAction;
    public static System.Func<DataModel.Indicator, bool> IndicatorActiveFilter;
    public static System.Func<DataModel.Indicator, bool> IndicatorSelectedFilter;
    public static System.Func<Shared.IBar, System.DateTime> BarTimeSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorDirtyFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorStaleFilter;
    public static System.Func<DataModel.Symbol, bool> SymbolFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemLockedFilter;
    public static System.Func<DataModel.IndicatorItem, bool> IndicatorItemFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, DataModel.Entity> ViewItemEntitySelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemEnabledFilter;
    public static System.Func<DataModel.IndicatorParameter, bool> IndicatorParameterFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorPinnedFilter;
    public static System.Func<string, int, System.ValueTuple<string, int>> NameIndexPairSelector;
    public static System.Func<System.ValueTuple<string, int>, bool> NameIndexPairFilter;
    public static System.Func<System.ValueTuple<string, int>, System.ValueTuple<string, int>> NameIndexPairIdentity;
    public static System.Func<System.ValueTuple<string, int>, string> NameIndexPairNameSelector;
    public static System.Func<System.ValueTuple<string, int>, int> NameIndexPairIndexSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemVisibleFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemDisabledFilter;
    public static System.Func<DataModel.OptionStrikePrice, float> StrikePriceSelector;
    public static System.Func<DataModel.OptionStrikePrice, float> StrikePriceValueSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemPendingFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemClosedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorReadyFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorRunningFilter;
    public static System.Func<ModelView.Models.ComputedValueHolder, float> ComputedValueSelector;
    public static System.Func<ModelView.Models.ComputedValueHolder, float> ComputedValueScaleSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorComputedFilter;
    public static System.Func<ModelView.Models.ComputedValueHolder, float> ComputedValueMinSelector;
    public static System.Func<ModelView.Models.ComputedValueHolder, float> ComputedValueMaxSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemHasValueFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemHasSignalFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemHasOrderFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, int> ViewItemOrderSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemHasLabelFilter;
    public static System.Func<Shared.StrategyStep, bool> StrategyStepFilter;
    public static System.Func<GaugeItem, bool> StrategyOrderFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemTradableFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemExpiredFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemOpenFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemPricedFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemBoundFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemCheckedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorTrackedFilter;
    public static System.Func<DataModel.IndicatorItem, bool> IndicatorItemTrackedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, long> ViewIndicatorLengthSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorSavedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, System.ValueTuple<string, int>> ViewIndicatorNameIndexSelector;
    public static System.Func<System.ValueTuple<string, int>, int> NameIndexPairOrdinalSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorAvailableFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorAttachedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, int> ViewIndicatorCountSelector;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorDetachedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>> ViewIndicatorChildItemsSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemCandidateFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorCandidateFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemAllowedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorAllowedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, bool> ViewIndicatorUnsavedFilter;
    public static System.Func<ModelView.Models.ViewIndicator, string> ViewIndicatorDisplayNameSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, bool> ViewItemDefaultFilter;
    public static System.Func<ModelView.Models.ViewIndicatorItem, MenuIndicator> ViewItemValueSelector;
    public static System.Func<Shared.BarRange, string> BarRangeLabelSelector;
    public static System.Func<CustomLine2, bool> ItemSelectionFilter;
    public static System.Func<ModelView.Models.ViewIndicator, System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>> ViewIndicatorActiveItemsSelector;
    public static System.Func<ModelView.Models.ViewIndicatorItem, DataModel.Entity> ViewItemEntityLookup;
    public static System.Func<DataModel.Entity, bool> EntityFilter;
    public static System.Func<char, bool> CharFilter;
    public static System.Func<DataModel.Line, bool> LineFilter;
    public static System.Func<Shared.IBar, System.DateTime> BarOpenTimeSelector;
    public static System.Func<Shared.IBar, bool> BarFilter;
    /// <summary>
    /// The single shared instance that the cached delegates are bound to; the methods below carry
    /// no state of their own.
    /// </summary>
    public static readonly DelegateCache Instance = new DelegateCache();

    /// <summary>
    /// Compares the item name with a string fetched from ResourceStrings by a numeric key.
    /// HasItemKind below runs the same test.
    /// </summary>
    internal bool IsItemOfKind(DataModel.IndicatorItem a)
    {
      return a.Name == ResourceStrings.Lookup(214520);
    }

    internal bool HasItemKind(DataModel.IndicatorItem a)
    {
      return a.Name == ResourceStrings.Lookup(214520);
    }

    /// <summary>
    /// Checks for null first, then needs a gauge before InDashboard is consulted. A null indicator,
    /// or one without a gauge, gives false.
    /// </summary>
    internal bool IsGaugeDashboardIndicator(ModelView.Models.ViewIndicator a)
    {
      if (a != null && a.HasGauge())
      return a.InDashboard;
      return false;
    }

    /// <summary>
    /// A null item gives false rather than throwing.
    /// </summary>
    internal bool IsGaugeItemOrFalse(ModelView.Models.ViewIndicatorItem a)
    {
      return a?.IsGaugeItem ?? false;
    }

    /// <summary>
    /// Unlike the dashboard check above, this and the next few selectors have no null check, so
    /// they expect non-null input.
    /// </summary>
    internal bool IndicatorHasGauge(ModelView.Models.ViewIndicator a)
    {
      return a.HasGauge();
    }

    internal bool IsInDashboard(ModelView.Models.ViewIndicator a)
    {
      return a.InDashboard;
    }

    internal bool HasActiveNonGaugeItem(ModelView.Models.ViewIndicator a)
    {
      // Passes the indicator's items and the cached active-non-gauge filter to LinqHelper.IsAny.
      // The filter delegate is built on the first call and reused afterwards.
      return Utility.Helpers.LinqHelper.IsAny<ModelView.Models.ViewIndicatorItem>((System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>) a.IndicatorItems, DelegateCache.ViewItemActiveNonGauge ?? (DelegateCache.ViewItemActiveNonGauge = new System.Func<ModelView.Models.ViewIndicatorItem, bool>(DelegateCache.Instance.IsActiveNonGaugeItem)));
    }

    /// <summary>
    /// Only an active item counts, and it must not be a gauge item. An inactive item gives false
    /// whatever its gauge flag.
    /// </summary>
    internal bool IsActiveNonGaugeItem(ModelView.Models.ViewIndicatorItem a)
    {
      if (a.IsActive)
      return !a.IsGaugeItem;
      return false;
    }

    /// <summary>
    /// Returns a lazy Where query, not a list. Items are tested only when the result is enumerated,
    /// so the result reflects IndicatorItems and their flags at that time.
    /// </summary>
    internal System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem> GetGaugeItems(ModelView.Models.ViewIndicator a)
    {
      return System.Linq.Enumerable.Where<ModelView.Models.ViewIndicatorItem>((System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicatorItem>) a.IndicatorItems, DelegateCache.ViewItemActiveGauge ?? (DelegateCache.ViewItemActiveGauge = new System.Func<ModelView.Models.ViewIndicatorItem, bool>(DelegateCache.Instance.IsActiveGaugeItem)));
    }

    /// <summary>
    /// Mirror of IsActiveNonGaugeItem: an item counts only if it is both active and a gauge item.
    /// </summary>
    internal bool IsActiveGaugeItem(ModelView.Models.ViewIndicatorItem a)
    {
      if (a.IsActive)
      return a.IsGaugeItem;
      return false;
    }

    internal bool IsDashboardVisible2(ModelView.Models.ViewIndicator a)
    {
      return a.InDashboard;
    }

    internal string GetItemName(CustomLine2 a)
    {
      return a.Name;
    }

    /// <summary>
    /// An indicator must pass ViewIndicator.IsIndicatorRelevant and fail IsIndicatorLicensed to
    /// give true; an indicator that is not relevant gives false without the licence check being
    /// made.
    /// </summary>
    internal bool IsRelevantButUnlicensed(Indicator a)
    {
      if (ModelView.Models.ViewIndicator.IsIndicatorRelevant(a))
      return !ModelView.Models.ViewIndicator.IsIndicatorLicensed(a);
      return false;
    }
    }
  }
}
