/*
 * Part of the abstract base view model for indicator chart tabs, holding command handlers, the
 * bar-processing pass, fault handling, range and template updates, and projected look-forward
 * bars. ProcessBars runs a fixed sequence (OnBeforeProcessing, then each recognised indicator,
 * then OnBarsProcessed and RaiseDataLoaded) and bails out early when faulted, closed or without
 * bars. SetFault clears the indicators and drops viewBars, so processing and look-forward queries
 * see no view bars until new ones are loaded. The nullable faulted state blocks work only when it
 * is true. LoadData refuses to start while IsRequestingBars is set, and RequestBarsFromStart and
 * OnBarsLoaded are the places here that clear it.
 */
using DataModel;
using ModelView;
using ModelView.Commands;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using Shared;
using Slps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf;

namespace MarketView
{
    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale
    {
        #region Private methods
        internal void HandleCanRemove(object sender, CanExecuteRoutedEventArgs e)
        {
            // A parameter that is not an IChartIndicator becomes null, which IsRemovable reports
            // as not removable.
            e.CanExecute = CanRemoveIndicator(e.Parameter as IChartIndicator);
        }

        internal bool CanRemoveIndicator(IChartIndicator button)
        {
            return IsRemovable(button);
        }

        /// <summary>
        /// Removable only for an indicator with a defined group, while the active model has
        /// indicators and the view is not faulted. A null faulted counts as not faulted.
        /// </summary>
        public bool IsRemovable(IChartIndicator button)
        {
            var vm = button?.GetViewIndicator();
            if (vm != null)
            {
                if (vm.GroupType != IndicatorGroupType.Undefined && ActiveModel != null)
                {
                    if (ActiveModel.Indicators.IsAny())
                    {
                        if (faulted.HasValue)
                            return !faulted.Value;
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private void CanExecuteRetry(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only an explicit true fault disables retry; a null or false fault leaves it enabled
            // whenever the active model has indicators.
            e.CanExecute = ActiveModel.Indicators.IsAny() &&
                          !(faulted == true);
        }

        internal void ExecuteRemoveIndicator(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter may be the indicator itself or one of its items, in which case the
            // item's Parent is removed.
            var indicator = e.Parameter as ViewIndicator;
            if (indicator == null)
            {
                indicator = (e.Parameter as ViewIndicatorItem).Parent;
            }
            RemoveIndicator(indicator);
        }

        internal void ExecuteRemoveIndicators(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsClosed)
                return;
            var inds = e.Parameter as IList<ViewIndicator>;
            // Walks backwards so that, if removing shrinks this same list, the indices still to be
            // visited stay valid.
            for (var idx = inds.Count - 1; idx >= 0; idx--)
            {
                RemoveIndicator(inds[idx]);
            }
        }

        internal IEnumerable<ViewIndicator> GetBaseIndicators()
        {
            return ActiveModel.GetByIndicatorAbbreviation(ResourceStrings.Lookup(106650));
        }
        #endregion
        #region Protected Methods
        protected virtual void OnBarsProcessed()
        {
        }

        protected virtual void OnBeforeProcessing()
        {
        }

        protected virtual void ProcessBars()
        {
            if (faulted == true || IsClosed ||
                Bars.IsNone() ||
                BarStartIndex == -1 || viewBars.IsNone())
                return;

            // Captured before the hooks run, so every indicator in this pass gets the same start
            // index.
            var bar0Index = BarStartIndex;

            OnBeforeProcessing();

            var lookforwardBars = GetLookForwardBars();
            var allXValues = GetBarDates();

            // ToList snapshots the collection so indicators added or removed during processing do
            // not disturb the loop; only indicators the shared collection view model knows are
            // processed.
            foreach (var item in ActiveModel.Indicators.ToList())
            {
                if (IndicatorCollectionViewModel.Instance.ContainsIndicator(item))
                {
                    ProcessIndicator(item, Bars, lookforwardBars, allXValues, bar0Index);
                }
            }
            OnBarsProcessed();
            // Reached only when processing actually ran, so an early return leaves IsBusy
            // unchanged.
            RaiseDataLoaded();
        }

        protected IList<IBar> GetLookForwardBars()
        {
            if (viewBars == null)
                return new IBar[0];
            // Keeps only the LookForwardBar entries of viewBars, in their existing order.
            return viewBars.OfType<LookForwardBar>().ToList<IBar>();
        }

        protected virtual bool CanLoadBars()
        {
            return true;
        }

        bool ShouldReloadRange()
        {
            return HasPendingRange() && !IsCustomRange;
        }

        /// <summary>
        /// DateTime.MinValue in oldest or newest counts as unset, so both bounds must have been set
        /// for a range to be pending.
        /// </summary>
        bool HasPendingRange() => ActiveModel != null && !(faulted == true) &&
                                  ActiveModel.Indicators.IsAny() &&
                                  oldest != DateTime.MinValue && newest != DateTime.MinValue;

        protected DataModel.Indicator FindIndicator(string abbr)
        {
            Log.LW($"Looking for {abbr} in reference list.");
            // The try/finally pairs each LW entry log with an LWE exit log even when a lookup
            // throws.
            try
            {
                // The active model is searched first and the indicator tree is the fallback; the
                // result is the underlying DataModel.Indicator, or null if neither has the
                // abbreviation.
                var indicator = ActiveModel.GetByAbbreviation(abbr);
                if (indicator == null)
                {
                    indicator = IndicatorHelpers.GetTreeIndicator(abbr);
                }
                return indicator?.Indicator;
            }
            finally
            {
                Log.LWE();
            }
        }

        protected DataModel.Indicator FindIndicatorIn(IEnumerable<DataModel.Indicator> referenceList, string abbr)
        {
            Log.LW("Looking for new indicator reference...");
            try
            {
                // SingleOrDefault throws if more than one reference entry shares the abbreviation.
                var indicator = referenceList.SingleOrDefault(i => i.Abbreviation == abbr);
                if (indicator != null)
                    return indicator;
                var viewIndicator = IndicatorHelpers.GetTreeIndicator(abbr);
                return viewIndicator?.Indicator;
            }
            finally
            {
                Log.LWE();
            }
        }

        protected bool IsItemOfKind(IndicatorItem ii)
        {
            // True when the item's flags share any bit with the model's view kind; for example
            // flags 6 and kind 2 give 2, true, while kind 8 gives 0, false.
            return ((long)ii.Flags & (int)ActiveModel.ViewKind) > 0L;
        }

        protected virtual void RaiseDataLoaded()
        {
            IsBusy = false;
            dataLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyViewChanged()
        {
            if (IsClosed)
                return;
            OnPropertyChangedEx(ResourceStrings.Lookup(106847),
                                ResourceStrings.Lookup(106864),
                                ResourceStrings.Lookup(106877),
                                ResourceStrings.Lookup(106906));
            // After raising change notifications for the four looked-up property names, the bars
            // are reprocessed with the new view.
            ProcessBars();
        }

        protected virtual void ClearIndicators()
        {
            if (Indicators != null)
            {
                // Iterates a snapshot, so ClearIndicator may change Indicators without breaking
                // the loop.
                foreach (var item in Indicators.ToList())
                {
                    ClearIndicator(item);
                }
            }
        }
        #endregion
        #region Public methods
        public void ResetFault()
        {
            // Sets Faulted to false rather than null, and also clears the subscription-error flag.
            Faulted = false;
            FaultReason = string.Empty;
            IsDataSubscriptionError = false;
        }

        /// <summary>
        /// faultReason must not be null, since its Message is read. A null cmd falls back to
        /// RetryLoadData, and a null faulted value is stored as given.
        /// </summary>
        protected virtual void SetFault(Exception faultReason, bool? faulted, ViewCommand cmd)
        {
            this.Faulted = faulted;
            this.FaultReason = faultReason.Message;
            RecoveryCommand = cmd ?? ViewCommands.RetryLoadData;
            faultReason.Log("Data loading failed");

            ClearIndicators();
            // With viewBars null, ProcessBars returns early and GetLookForwardBars yields an empty
            // list until bars are reloaded.
            viewBars = null;

            OnPropertyChangedEx("Faulted",
                                "FaultReason",
                                "RecoveryCommand");
            BuildTitle();
        }

        protected virtual void SetRange(DateTime start, DateTime end)
        {
            // OnRangeChanged fires only when at least one bound actually changes.
            if (start == RangeStart && end == RangeEnd)
                return;
            RangeStart = start;
            RangeEnd = end;
            OnRangeChanged();
        }

        protected virtual void OnRangeChanged()
        {
        }

        /// <summary>
        /// This property reads and writes the uiShown field directly.
        /// </summary>
        public bool UIShown
        {
            get { return uiShown; }
            set { uiShown = value; }
        }

        public void Reset()
        {
            if (UIShown)
            {
                UpdateTemplate();
            }
        }

        protected void UpdateTemplate()
        {
            // Without a template reference id nothing is fetched, compared or notified.
            var viewId = Model?.View?.TemplateRefID;
            if (viewId != null)
            {
                var template = BusinessServer.TemplateManager.Instance.GetTemplate(viewId.Value);
                CompareViewWithTemplate(template);
                OnPropertyChangedEx("Template");
            }
        }

        protected virtual void RequestBarsFromStart()
        {
            if (IsClosed) return;

            var startIndex = BarStartIndex;
            if (startIndex < 0)
            {
                // Clearing the flag here stops a negative start index from leaving LoadData
                // blocked.
                IsRequestingBars = false;
                return;
            }
            ApplyBarsFrom(startIndex);
        }

        protected virtual bool NewBarsAreNeeded(IEnumerable<ViewIndicator> indicators, out int? newLookbackPeriods)
        {
            newLookbackPeriods = null;
            if (indicators.IsNone())
                return false;
            // Example: with current maximum 50 and lookbacks 20 and 30, the new lookback is 30,
            // not more than 50, so bars are still needed only if fewer than 30 exist (25 gives
            // true, 100 gives false).
            var c = GetMaxIndicatorPeriods();
            newLookbackPeriods = indicators.Max(i => i.BarLookBackPeriods);
            var moreNeededForLookback = newLookbackPeriods > c;
            var n = indicators.Max(i => i.LookForwardPeriods);
            // maxLookForward and LookForwardPeriods only grow here; a smaller look-forward
            // requirement never shrinks them.
            maxLookForward = Math.Max(maxLookForward, n);
            if (maxLookForward > LookForwardPeriods)
                LookForwardPeriods = maxLookForward;
            var anyMoreNeededIsWithinView = false;
            if (!moreNeededForLookback)
            {
                // A null Bars counts as zero bars.
                anyMoreNeededIsWithinView = (Bars?.Count ?? 0) < newLookbackPeriods;
            }
            return moreNeededForLookback || anyMoreNeededIsWithinView;
        }

        protected IList<DateTime> GetBarDates()
        {
            if (Bars == null)
                return new DateTime[0];
            // Real bars come first, then look-forward bars, and the first BarStartIndex entries
            // are skipped; 10 bars plus 2 look-forward with start index 4 give 8 dates.
            return Bars.Concat(GetLookForwardBars()).Skip(BarStartIndex).Select(b => b.StartTime).ToList();
        }

        public virtual void LoadData()
        {
            // Does nothing while faulted, closed or with a bar request outstanding.
            if (faulted == true || !CanLoad() || IsRequestingBars)
                return;
            isLoading = true;
            LoadDataInternal(null);
        }

        private bool CanLoad()
        {
            return !IsClosed;
        }

        public void Reconfigure(BarDuration duration, BarRange dataRange, DateTime viewStart, DateTime viewEnd, int? lkp)
        {
            // Applies the new duration and range before clearing the loading flag and loading, and
            // skips LoadData's fault and request checks.
            SetDurationRange(duration, dataRange, viewStart, viewEnd, lkp);
            ClearLoadingFlag();
            LoadDataInternal(null);
        }

        /// <summary>
        /// On success, ReachedEnd is set once the last returned bar starts at newest. refBars
        /// must not be empty, because Last() throws. IsRequestingBars is cleared only on success;
        /// errors go to HandleLoadError.
        /// </summary>
        void OnBarsLoaded(IEnumerable<IBar> refBars, Exception exc)
        {
            if (exc == null)
            {
                if (!ReachedEnd && (refBars.Last().StartTime == newest))
                {
                    ReachedEnd = true;
                }
                // Trimming runs before the range end is taken from the same bars.
                TrimLookForwardBars(refBars);
                UpdateRangeEndFromBars(refBars);
                IsRequestingBars = false;
            }
            else
            {
                HandleLoadError(exc);
            }
        }

        protected PBar CreateProjectedBar(IBar b)
        {
            // The bar's end and width follow from its start and duration (PBar.EndTime).
            var pb = new LookForwardBar { StartTime = b.StartTime, Duration = durationRange.Duration, SymbolId = b.SymbolId };
            // Only a PBar source has its prices mirrored; any other source yields a bar with just
            // start, duration and symbol set.
            if (b is PBar)
            {
                pb[BarField.Low] = b[BarField.High];
                pb[BarField.Open] = b[BarField.Close];
                // For a bearish source (open above close) the projected bar keeps the high and
                // closes at the low; otherwise it takes the low as high and closes at the high. A
                // source with open 10, high 12, low 8, close 11 gives low 12, open 11, high 8,
                // close 12.
                if (b[BarField.Open] > b[BarField.Close])
                {
                    pb[BarField.High] = b[BarField.High];
                    pb[BarField.Close] = b[BarField.Low];
                }
                else
                {
                    pb[BarField.High] = b[BarField.Low];
                    pb[BarField.Close] = b[BarField.High];
                }
            }
            return pb;
        }

        protected bool CannotHaveLookforwardBars
        {
            get
            {
                // Look-forward bars are refused while the duration is changing, in a custom range
                // with either custom date set or with the custom end on newest, and otherwise
                // until the end of data is reached.
                if (IsDurationChanging)
                    return true;
                if (IsCustomRange)
                {
                    if (durationRange.CustomDateFrom != DateTime.MinValue || durationRange.CustomDateTo != DateTime.MinValue ||
                        durationRange.CustomDateTo.Date == newest)
                        return true;
                }
                return !ReachedEnd;
            }
        }

        protected IEnumerable<IBar> AddLookForwardBars(IEnumerable<IBar> allb)
        {
            if (allb.IsNone() || CannotHaveLookforwardBars)
                return allb;
            // The count passed is the shortfall; with 5 look-forward periods and 2 present, 3 are
            // appended, and with 7 present, -2 removes two bars.
            return AppendLookForwardBars(allb, LookForwardPeriods - allb.OfType<LookForwardBar>().Count());
        }

        private IEnumerable<IBar> AppendLookForwardBars(IEnumerable<IBar> allb, int n)
        {
            var l = allb.ToList();
            if (n < 0)
            {
                // A negative count removes that many bars from the tail of the copy.
                for (var i = 0; i < -n; i++)
                {
                    l.RemoveAt(l.Count - 1);
                }
            }
            var lastbar = l.Last();
            // Each projected bar is built from the previous one, so the chain starts from the last
            // remaining bar.
            for (var i = 0; i < n; i++)
            {
                lastbar = CreateProjectedBar(lastbar);
                l.Add(lastbar);
            }
            return l;
        }
        #endregion
    }
}
