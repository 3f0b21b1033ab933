using System;
using System.Linq;
using Utility.Helpers;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DataModel;
using System.ComponentModel;
using ModelView;
using ModelView.Commands;
using Shared;
using ModelView.Models;
using ModelView.Services;

namespace MarketView {
    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale {
        private int cachedBarStartIndex;
        private bool isLoaded = false;
        protected Template template;

        /// <summary>
        /// Set to true as the last step of DisposeResources. Dispose, SetAllBars, the Contract and
        /// Symbol setters and several getters check it to skip work or return null or defaults.
        /// Being volatile, a write on one thread is seen by later reads on other threads.
        /// </summary>
        protected volatile bool IsClosed;
        /// <summary>
        /// DisposeResources sets this first, before any resources are released.
        /// </summary>
        protected volatile bool IsReadOnly;

        /// <summary>
        /// Starts as a snapshot of GlobalDurationRange taken in the constructor. It changes only
        /// through the DurationRange setter, which raises the change notification.
        /// </summary>
        protected DurationRange durationRange;
        private string dateFormat = string.Empty;
        private bool isPrimaryDuration;
        protected List<IBar> Bars;
        private bool isPartOfTiledTab = false;
        protected ViewContract contract;
        /// <summary>
        /// Nullable, so it can hold a third state besides true and false. ResetAndLoad sets it back
        /// to false before each reload.
        /// </summary>
        protected bool? faulted = false;
        private bool isDataSubscriptionError = false;
        private string description;
        private string faultReason;
        /// <summary>
        /// Defaults to the retry-load command.
        /// </summary>
        private ViewCommand _recoveryCommand = ViewCommands.RetryLoadData;
        protected bool isFirstPage = false;
        protected bool ReachedEnd = true;
        private string marketName;
        protected ModelView.Models.BaseModel ActiveModel;
        protected DateTime newest;
        protected DateTime oldest;
        private DateTime rangeEnd = DateTime.MinValue;
        private string title;
        private string rangeStartText;
        private string rangeEndText;
        private string rangeEndDayOfWeekText;
        public string scrollBarText;
        private DateTime rangeStart = DateTime.MinValue;
        protected List<IBar> viewBars;
        private int lookForwardPeriods;
        protected Market CachedMarket;
        private string shortErrorMessage;
        private IBar lastBar;
        /// <summary>
        /// Shared lock object that derived classes can use to serialize access to bar and indicator
        /// state.
        /// </summary>
        protected object syncLock = new object();
        private List<MenuIndicator> menuItems;
        private bool isDurationChanging;
        private bool isStale;
        private bool isLoading;
        private long exchangeId;
        /// <summary>
        /// The constructor gives this an empty handler, so it is non-null from construction onward.
        /// </summary>
        private EventHandler barsChanged;
        private EventHandler symbolChanged;
        private int sortIndex;
        private EventHandler dataLoaded;
        private EventHandler columnsPositionChangedHandler;
        private EventHandler gridRefreshNeededHandler;
        private bool uiShown;
        private int maxLookForward;
        private string templateName;
        private (long, DateTime)[] rangeHistory;

        /// <summary>
        /// Abstract members that derived views implement. Indicator processing receives the bars,
        /// the look-forward bars, the dates and a start index.
        /// </summary>
        public abstract void AddIndicators(IEnumerable<ViewIndicator> indicators);
        protected abstract void AfterIndicatorsAdded(List<ViewIndicator> addedIndicators);
        public abstract void ApplyTemplate(Template template, bool forceRefresh);
        public abstract void ApplyViewTemplate(bool applyFactoryTemplate);
        public abstract bool CanAddIndicator(ViewIndicator vi);
        public abstract int GetIndicatorCount();
        public abstract void SetInfoBar();
        protected abstract void ActivateIndicators();
        protected abstract void ProcessIndicator(ViewIndicator indicator, IList<IBar> bars, IList<IBar> lookForwardBars, IList<DateTime> dates, int startIndex);
        protected abstract bool IsItemVisible(ViewIndicatorItem item);
        protected abstract void ClearIndicator(ViewIndicator indicator);
        protected abstract void AddIndicatorToChart(ViewIndicator indicator);
        protected abstract void CompareViewWithTemplate(Template template);

        #region Life Cycle
        /// <summary>
        /// Order matters here. durationRange must be snapshotted before dateFormat and
        /// isPrimaryDuration are derived from its Duration. Commands are registered before defaults
        /// are initialized.
        /// </summary>
        protected IndicatorViewBase() {
            cachedBarStartIndex = -1;
            barsChanged = (sender, args) => { };
            sortIndex = -1;
            durationRange = GlobalDurationRange.Snapshot();
            dateFormat = BarHelper.GetDateFormat(durationRange.Duration);
            isPrimaryDuration = BarHelper.IsPrimaryDuration(durationRange.Duration);
            RegisterCommands();
            InitializeDefaults();
        }
        #endregion
        #region Callback Method
        /// <summary>
        /// Replaces the template field with the lookup result, which can be null. Only a found
        /// template has its RefID copied to Model.View. TemplateName then shows either the
        /// not-found message or the template name with the view suffix stripped.
        /// </summary>
        protected void ApplyTemplateById(Guid templateId) {
            template = BusinessServer.TemplateManager.Instance.GetTemplate(templateId);
            if (template != null) Model.View.TemplateRefID = template.RefID;
            if (template == null) {
                TemplateName = ViewStringTableEntry.Content(ExceptionsEntry.ViewNotFound);
            } else {
                TemplateName = ViewManager.StripViewSuffix(template.Name);
            }
        }
        #endregion
        #region Public Properties
        public DurationRange DurationRange {
            get => durationRange;
            set {
                // Assigning a value equal under == does nothing. OnDurationRangeChanged and its
                // event run only on a real change.
                if (durationRange == value) {
                    return;
                }
                durationRange = value;
                OnDurationRangeChanged();
            }
        }
        #endregion
        #region Event Configuration
        public event EventHandler DurationRangeChanged;
        #endregion
        #region Event Trigger
        /// <summary>
        /// Steps run in a fixed order. The primary-duration flag is updated first. Duration and
        /// range are then pushed into a TimeSeriesView model, if there is one, and indicators are
        /// reactivated. The event is raised last, so subscribers see the updated state.
        /// </summary>
        protected virtual void OnDurationRangeChanged() {
            IsPrimaryDuration = BarHelper.IsPrimaryDuration(durationRange.Duration);
            if (Model.View is TimeSeriesView timeSeriesView) {
                timeSeriesView.Duration = durationRange.Duration;
                timeSeriesView.Range = durationRange.Range;
            }
            ActivateIndicators();
            DurationRangeChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region Dispose pattern
        protected override void Dispose(bool disposing) {
            // This copy is passed as resetBars, so bars are reset only when disposing is true.
            var disposingInternal = disposing;
            if (!IsClosed) {
                DisposeResources(disposing, disposingInternal);
            }

            // Runs on every Dispose call, even when the view is already closed, so the stale-data
            // service stops tracking this instance.
            StaleDataCheckService.Instance.UntrackStale(this);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Repeated calls return at the guard, because IsClosed is set only at the end. Managed
        /// cleanup runs only when disposing is true. It goes in this order: unregister commands,
        /// release view data, clear indicators, drop the bar lists, dispose the model's view if it
        /// is IDisposable, then clear the model and contract references.
        /// </summary>
        protected virtual void DisposeResources(bool disposing, bool resetBars = true) {
            if (IsClosed) {
                return;
            }

            IsReadOnly = true;

            if (disposing) {
                UnregisterCommands();
                ReleaseViewData();
                ClearIndicators();

                Bars = null;
                viewBars = null;
                if (Model?.View != null) {
                    (Model.View as IDisposable)?.Dispose();
                }

                ActiveModel = null;
                contract = null;
            }

            if (resetBars) {
                ResetBars();
            }

            IsClosed = true;
        }

        /// <summary>
        /// Binds four commands with their execute and can-execute handlers. RemoveIndicators uses
        /// CanExecuteRetry as its can-execute check.
        /// </summary>
        private void RegisterCommands() {
            AddCommandBinding(ViewCommands.AddToIntelliScan, OnAddToIntelliScan, OnCanExecuteIntelliScan);
            AddCommandBinding(ViewCommands.AddToPortfolio, OnAddToPortfolio, OnCanExecuteAddToPortfolio);
            AddCommandBinding(ViewCommands.RemoveIndicator, ExecuteRemoveIndicator, HandleCanRemove);
            AddCommandBinding(ViewCommands.RemoveIndicators, ExecuteRemoveIndicators, CanExecuteRetry);
        }

        /// <summary>
        /// Passes the same command and handler pairs used in RegisterCommands to
        /// SetCommandHandlers.
        /// </summary>
        protected virtual void UnregisterCommands() {
            SetCommandHandlers(ViewCommands.AddToIntelliScan, OnAddToIntelliScan, OnCanExecuteIntelliScan);
            SetCommandHandlers(ViewCommands.AddToPortfolio, OnAddToPortfolio, OnCanExecuteAddToPortfolio);
            SetCommandHandlers(ViewCommands.RemoveIndicator, ExecuteRemoveIndicator, HandleCanRemove);
            SetCommandHandlers(ViewCommands.RemoveIndicators, ExecuteRemoveIndicators, CanExecuteRetry);
        }

        private void InitializeDefaults() {
        }

        /// <summary>
        /// Hook for derived classes, empty here. DisposeResources calls it before indicators are
        /// cleared.
        /// </summary>
        protected virtual void ReleaseViewData() {
        }
        #endregion
        #region Property Changed Notification Setup
        #region IsChartView
        public bool IsChartView => false;
        #endregion
        #region IsPartOfTiledTab
        public bool IsPartOfTiledTab {
            get => isPartOfTiledTab; set => SetProperty(ref isPartOfTiledTab, value);
        }
        #endregion
        #region ViewBars
        /// <summary>
        /// Ignored once the view is closed. Input with no bars leaves Bars and lastBar null.
        /// Otherwise the bars are copied into a new list, and lastBar is its final element. When
        /// BarStartIndex is at least 0, that many leading bars are skipped and the rest go through
        /// the indicator filter into ViewBars. For example, 100 bars with BarStartIndex 40 leave 60
        /// bars to filter. A null Bars list is treated as empty.
        /// </summary>
        private void SetAllBars(IEnumerable<IBar> bars) {
            if (IsClosed) {
                return;
            }

            if (bars.IsNone()) {
                Bars = null;
                OnPropertyChangedExpression(() => AllBars);
                lastBar = null;
            } else {
                Bars = bars.ToList();
                OnPropertyChangedExpression(() => AllBars);
                // Indexing Count - 1 is valid here because this branch runs only when bars exist.
                lastBar = Bars.ElementAt(Bars.Count - 1);
            }

            if (BarStartIndex > -1) {
                var remainingBars = (Bars ?? new List<IBar>()).Skip(BarStartIndex);

                ViewBars = ApplyIndicatorFilter(remainingBars).ToList();
                OnDataRefreshed();
            }
        }

        public List<IBar> AllBars => Bars;
        #endregion
        #region IsCustomRange

        protected bool IsCustomRange => durationRange.Range == BarRange.Custom;
        #endregion
        #region SymbolView
        public ViewContract Contract {
            get => contract; set {
                // SetProperty returns true only on a real change, so setting the same contract
                // does not reload. Setting null, or setting after close, stores the value without
                // loading.
                if (SetProperty(ref contract, value)) {
                    if (contract != null && !IsClosed) {
                        MarketName = contract.Symbol.MarketName;
                        Description = contract.Symbol.Description;
                        // Falls back to 0 when the contract has no market.
                        ExchangeId = contract.Market?.ExchangeId ?? 0;
                        ResetAndLoad();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the fault and the loading flag before starting, so the new load begins from a
        /// not-faulted, not-loading state.
        /// </summary>
        protected virtual void ResetAndLoad() {
            Faulted = false;
            ClearLoadingFlag();
            LoadDataInternal();
        }
        #endregion
        #region ComplexMarket
        /// <summary>
        /// Returns null after close or when there is no contract.
        /// </summary>
        public ComplexMarket ComplexMarket => IsClosed ? null : contract?.Symbol.Market;
        #endregion
        public ViewSymbol Symbol {
            get => IsClosed ? null : contract?.Symbol;
            // Does nothing when the view is closed, there is no contract, or the symbol is
            // unchanged. The symbol is written into the existing contract, and the change is
            // raised for Symbol only.
            set {
                if (IsClosed) {
                    return;
                }
                if (contract == null) {
                    return;
                }
                if (contract.Symbol == value) {
                    return;
                }
                contract.Symbol = value;
                OnPropertyChanged(nameof(Symbol));
            }
        }
        public virtual string DateFormat {
            get => dateFormat; protected set => SetProperty(ref dateFormat, value);
        }

        /// <summary>
        /// DateFrom and DateTo fall back to the current time when the view is closed or has no view
        /// bars.
        /// </summary>
        public DateTime DateFrom => !IsClosed && !viewBars.IsNone() ? viewBars.First().StartTime : DateTime.Now;

        public DateTime DateTo => !IsClosed && !viewBars.IsNone() ? viewBars.Last().StartTime : DateTime.Now;

        public DateTime? CustomDateFrom {
            get {
                // Returns null unless the active model's view is a TimeSeriesView.
                if (!((ActiveModel?.View as TimeSeriesView) is TimeSeriesView v)) {
                    return default;
                }
                return v.CustomDateFrom;
            }
        }

        public DateTime? CustomDateTo {
            get {
                if (!((ActiveModel?.View as TimeSeriesView) is TimeSeriesView v)) {
                    return default;
                }
                // When the end is flagged as now, returns the current time instead of the stored
                // end date.
                return IsCustomDateToNow ? DateTime.Now : v.CustomDateTo;
            }
        }

        /// <summary>
        /// For a custom range this relies on CustomDateFrom having a value. Without a
        /// TimeSeriesView, .Value on null throws InvalidOperationException.
        /// </summary>
        public DateTime DisplayCustomDateFrom => IsCustomRange ? CustomDateFrom.Value : RangeStart;

        public DateTime DisplayCustomDateTo => IsCustomRange ? CustomDateTo.Value : RangeEnd;

        public bool IsCustomDateToNow {
            get {
                if (!((ActiveModel?.View as TimeSeriesView) is TimeSeriesView v)) {
                    return false;
                }
                return v.IsCustomDateToNow;
            }
        }
        public string Description {
            get => description; set => SetProperty(ref description, value);
        }
        /// <summary>
        /// The setter stores the value without raising a property-change notification.
        /// </summary>
        public long ExchangeId {
            get => exchangeId; private set => exchangeId = value;
        }
        /// <summary>
        /// The start is always RangeStart. The end is replaced by the last view bar's start time
        /// when view bars exist. Both are formatted through the range-date string from the string
        /// table.
        /// </summary>
        public string FullDateRange {
            get {
                var rangeStart = RangeStart;
                var rangeEnd = RangeEnd;
                if (viewBars.IsAny()) {
                    rangeEnd = viewBars.Last().StartTime;
                }
                return string.Format(ViewStringTableEntry.Content(ViewStringTableEntry.RangeDate), rangeStart, rangeEnd);
            }
        }

        #region Faulted
        /// <summary>
        /// Only this class can change it. Changes raise a notification through SetProperty.
        /// </summary>
        public bool? Faulted {
            get => faulted; private set => SetProperty(ref faulted, value);
        }

        #endregion
        #region IsDataSubscriptionError

        public bool IsDataSubscriptionError {
            get => isDataSubscriptionError; set => SetProperty(ref isDataSubscriptionError, value);
        }

        #endregion
        public string FaultReason {
            get => faultReason; private set => SetProperty(ref faultReason, value);
        }
        #endregion
    }
}
