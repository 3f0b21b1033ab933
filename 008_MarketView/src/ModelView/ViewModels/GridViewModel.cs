/*
 * Wraps a grid-type market view model that keeps one row of calculated indicator values per bar in
 * CalculatedValues, and keeps bar duration, bar range and look-forward periods in step with the
 * underlying HistoryGrid. Range, duration and look-forward changes all end in
 * AfterDurationRangeChanged, which reconfigures the data window and updates the template. While
 * the UI is hidden, ChangeModel stores the request in the _new* fields and UpdateViewModelIfNeeded
 * replays it later. Template application rebuilds indicators and columns, then either recalculates
 * at once or leaves it to LoadBarsSync through _fromApplyTemplate.
 */
using DataModel;
using Infragistics.Windows.DataPresenter;
using MarketView;
using ModelView.Commands;
using ModelView.Models;
using ModelView.Properties;
using ModelView.Views;
using Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Utility.Helpers;
using Utility.Logging;
using Utility.Messaging;
using Utility.Wpf.Helpers;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Обертка вокруг DataModel, для проверки цен HistoryGrid и IntelliScan.
    /// </summary>
    internal class GridViewModel : IndicatorViewBase
    {
        /// <summary>
        /// Abbreviations of the indicator items the view hides.
        /// </summary>
        public ICollection<string> HiddenIndicators { get; } = new List<string>();

        #region Notifications Cache
        /// <summary>
        /// Rebuilt in full by SetInfoBar. It starts as an empty list, so Notifications and
        /// HasNotification can be read before the first SetInfoBar call.
        /// </summary>
        List<NotificationInfo> _notifications = new List<NotificationInfo>();
        #endregion

        #region Constructors

        /// <summary>
        /// Обертка вокруг DataModel.GridView
        /// </summary>
        public GridViewModel()
        {
            // This constructor builds its own GridViewModel2 over a new HistoryGrid. Commands and
            // the range list are set up afterwards, because UpdateRanges reads the duration range
            // of the active model.
            Log.Diagnostics("Started new GridViewModel");

            ActiveModel = new GridViewModel2(new DataModel.HistoryGrid(), ViewKind.Grid);
            RegisterCommands();

            UpdateRanges();
        }

        /// <summary>
        /// Subclasses use this constructor and assign ActiveModel themselves. Commands and ranges
        /// are initialised the same way as in the public constructor.
        /// </summary>
        protected GridViewModel(ViewKind kind) 
        {
            RegisterCommands();

            UpdateRanges();
        }

        #region Data Access Helpers 

        /// <summary>
        /// Set at the start of ApplyViewTemplate and cleared in the finally block of
        /// LoadFromTemplateIfNeeded. While it is set, RaiseDataLoaded returns without raising
        /// anything.
        /// </summary>
        bool _isApplyingTemplate;
        /// <summary>
        /// A one-shot flag set when template application needs a data reload. LoadBarsSync clears
        /// it and creates the presentation fields once the bars have arrived.
        /// </summary>
        bool _fromApplyTemplate;
        private string _barRange;
        /// <summary>
        /// Set by ResizeCalculatedValues when the row count changes and cleared by ProcessBars
        /// after it notifies. ModifyIndicator raises it only for the length of the base call.
        /// </summary>
        protected bool _shouldRecalculate;
        /// <summary>
        /// Set by each ProcessIndicator run that reaches the calculation, so ProcessBars raises one
        /// change notification only when at least one indicator was computed.
        /// </summary>
        protected bool _hasUpdatedCalculatedValues;
        /// <summary>
        /// Set when the font changes while the UI is not shown. UpdateViewModelIfNeeded then
        /// requests the grid refresh again once the UI is up.
        /// </summary>
        private bool _needUpdatesFont;
        /// <summary>
        /// Re-entrance guard shared by ExtendLookForward and ContractLookForward. While one change
        /// is running, another request is dropped rather than queued.
        /// </summary>
        private bool _changingLookForward;
        /// <summary>
        /// Report mode, set by UpdateColumnsForPrint. In this mode BackgroundColor returns white
        /// and Font is parsed with the report flag.
        /// </summary>
        private bool _inReport;
        /// <summary>
        /// Holds the CYCLE indicator output from the current ProcessBars pass so that the SSC
        /// calculation can reuse it. It is reset at the start of every pass and whenever CYCLE is
        /// removed.
        /// </summary>
        private float[][] _rvCycleData;
        /// <summary>
        /// Pending change stored by ChangeModel while the UI is hidden. Only the most recent
        /// request is kept, and UpdateViewModelIfNeeded applies it once.
        /// </summary>
        private bool _needUpdates;
        private BarDuration _newDuration;
        private Shared.BarRange _newRange;
        private DateTime _newRangeStart;
        private DateTime _newRangeEnd;
        private int _newLookforward;
        private List<ViewIndicator> _newIndicators;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Создается перед загрузкой шаблона представления.
        /// </summary>
        public event EventHandler BeginApplyViewTemplate;
        /// <summary>
        /// Создается после расчета колонок для Индикаторов.
        /// </summary>
        public event EventHandler ColumnsCalculated;
        /// <summary>
        /// Создается после создания колонок для Индикаторов.
        /// </summary>
        public event EventHandler ColumnsCreated;

        /// <summary>
        /// Вызывается перед удалением фильтра колонки.
        /// </summary>
        public event CancelEventHandler ColumnFilterRemoved;
        /// <summary>
        /// Создается после загрузки шаблона представления.
        /// </summary>
        public event EventHandler<ApplyViewTemplateEventArgs> EndApplyViewTemplate;

        #endregion

        #region Properties

        /// <summary>
        /// Получить Табличную модель.
        /// </summary>
        public GridViewModel2 GridModel => ActiveModel as GridViewModel2;

        /// <summary>
        /// Calculated Values
        /// </summary>
        public ObservableRowList CalculatedValues { get; } = new ObservableRowList();

        /// <summary>
        /// The order of these labels is fixed. Index 0, 1 and 2 map to Minute, Minute5 and Minute15
        /// in both DurationToText methods, so reordering this array changes the mapping.
        /// </summary>
        public string[] TextDurations { get; } = new string[] { ResourceStrings.Lookup(110287), ResourceStrings.Lookup(110298), ResourceStrings.Lookup(110311) };

        public BarDuration Duration { get; private set; } = BarDuration.Minute;

        /// <summary>
        /// This is only the starting value. UpdateRanges, which runs in both constructors, replaces
        /// it with the look-forward value of the current duration range.
        /// </summary>
        public int LookForward { get; private set; } = Settings.Default.GridLookForwardPeriods;

        /// <summary>
        /// Indicators held here are disconnected from the view and the list is emptied in
        /// DisposeResources.
        /// </summary>
        public List<ViewIndicator> linkedIndicators = new List<ViewIndicator>();

        /// <summary>
        /// Custom Dates Popup Open
        /// </summary>
        private bool _isCustomDatesPopupOpen;
        /// <summary>
        /// Set to true from AfterDurationRangeChanged when the Custom range is picked. That method
        /// runs on a thread-pool task, so this change notification can come from a worker thread.
        /// </summary>
        public bool IsCustomDatesPopupOpen
        {
            get => _isCustomDatesPopupOpen;
            set => SetProperty(ref _isCustomDatesPopupOpen, value, nameof(IsCustomDatesPopupOpen));
        }

        /// <summary>
        /// Bar Ranges.
        /// </summary>
        public string[] BarRanges { get; private set; }

        /// <summary>
        /// Bar Range
        /// </summary>
        public string BarRange
        {
            get => _barRange;

            set
            {
                // SetProperty returns true only when the value actually changed, so choosing the
                // same range does no work. The reconfiguration runs on the thread pool. The
                // continuation is scheduled on the synchronization context captured when the
                // setter runs, and it requeries commands afterwards, because the CanExecute of
                // ContractLookForwardCommand depends on LookForward.
                if (SetProperty(ref _barRange, value, nameof(BarRange)))
                {
                    Task.Run(() =>
                        {
                            AfterDurationRangeChanged();
                        })
                        .ContinueWith((t) =>
                        {
                            CommandManager.InvalidateRequerySuggested();
                        },
                        TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        private void AfterDurationRangeChanged()
        {
            // Converts the stored description back to the enum. Choosing Custom only opens the
            // dates popup and does not reload. A range equal to the current DurationRange.Range
            // also returns without reloading.
            BarRange br = _barRange.GetEnumFromDescription<BarRange>();
            if (br == Shared.BarRange.Custom)
            {
                IsCustomDatesPopupOpen = true;
                return;
            }
            if (br == DurationRange.Range)
            {
                return;
            }
            AfterDurationRangeChanged(br, Duration);
        }

        private void AfterDurationRangeChanged(BarRange newRange, BarDuration newDuration)
        {
            // Moving from Custom to a preset range resets any positive look-forward to zero. For
            // example, Custom with LookForward 3 followed by a switch to a preset range
            // reconfigures with LookForward 0.
            bool wasCustom = DurationRange.Range == Shared.BarRange.Custom;
            bool isCustom = newRange == Shared.BarRange.Custom;

            if (wasCustom && !isCustom)
            {
                if (LookForward > 0)
                {
                    LookForward = 0;
                }
            }

            // For Custom, the stored custom dates are used. Otherwise the start is computed back
            // from the present moment for the given duration and range, and the end is the present
            // moment.
            DateTime rangeStart = isCustom ? DurationRange.CustomDateFrom : DurationRange.CreateDateTimeRange(newDuration, newRange, null, DateTime.Now);
            DateTime rangeEnd = isCustom ? DurationRange.CustomDateTo : DateTime.Now;

            // Reconfigure receives the view's LookForwardPeriods rather than LookForward. This is
            // why the look-forward commands write the view value before they call this method. The
            // new duration and range are written back to the view only after the reconfiguration.
            var view = (Model as GridViewModel2).View as HistoryGrid;
            Reconfigure(newDuration, newRange, rangeStart, rangeEnd, view.LookForwardPeriods);
            MarkAsDirty();

            view.Duration = Duration = newDuration;
            view.Range = newRange;

            SetInfoBar();
            UpdateTemplate();
        }

        /// <summary>
        /// Text Duration
        /// </summary>
        public string TextDuration
        {
            get => DurationToText();
            set
            {
                // An unknown label makes DurationToText throw. A label equal to the current
                // duration does nothing. Otherwise the reconfiguration runs on the thread pool
                // with the currently selected bar range.
                var newDuration = DurationToText(value);
                if (newDuration != Duration)
                {
                    BarRange range = this._barRange.GetEnumFromDescription<BarRange>();
                    Task.Run(() => { AfterDurationRangeChanged(range, newDuration); });
                }
            }
        }

        /// <summary>
        /// Matches the label against TextDurations by string equality, in index order. Any other
        /// value, including null, throws an ArgumentException.
        /// </summary>
        private BarDuration DurationToText(string value)
        {
            if (value == TextDurations[0])
            {
                return BarDuration.Minute;
            }
            if (value == TextDurations[1])
            {
                return BarDuration.Minute5;
            }
            if (value == TextDurations[2])
            {
                return BarDuration.Minute15;
            }
            throw new ArgumentException(value ?? "");
        }

        /// <summary>
        /// Inverse of the label lookup. Any duration other than the three supported ones throws, so
        /// in that state the TextDuration getter throws as well.
        /// </summary>
        private string DurationToText()
        {
            switch (Duration)
            {
                case BarDuration.Minute:
                    return TextDurations[0];
                case BarDuration.Minute5:
                    return TextDurations[1];
                case BarDuration.Minute15:
                    return TextDurations[2];
                default:
                    throw new NotSupportedException("Duration: " + Duration);
            }
        }

        #endregion


        #region ExtendLookForwardCommand/ContractLookForwardCommand
        /// <summary>
        /// Both commands are created in RegisterCommands. Each one starts its work on the thread
        /// pool.
        /// </summary>
        public ICommand ExtendLookForwardCommand { get; private set; }
        public ICommand ContractLookForwardCommand { get; private set; }
        #endregion

        /// <summary>
        /// Does nothing when look-forward bars are not allowed or when a change is already in
        /// progress. Math.Max keeps the value at zero or above, so contracting from 0 leaves 0 but
        /// still reconfigures.
        /// </summary>
        private void ContractLookForward()
        {
            if (CannotHaveLookforwardBars)
            {
                return;
            }
            if (_changingLookForward)
            {
                return;
            }
            _changingLookForward = true;
            try
            {
                LookForward = Math.Max(0, LookForward - 1);
                // The view is updated before AfterDurationRangeChanged, because that method takes
                // the look-forward value from the view and not from LookForward.
                var view = GridModel?.View as HistoryGrid;
                if (view != null)
                {
                    view.LookForwardPeriods = LookForward;
                }
                OnPropertyChanged(nameof(LookForward));

                BarRange currentRange = this._barRange.GetEnumFromDescription<BarRange>();
                this.AfterDurationRangeChanged(currentRange, this.Duration);
            }
            finally
            {
                // Clearing the guard in finally means an exception during reconfiguration does not
                // block all later look-forward changes.
                _changingLookForward = false;
            }
        }

        /// <summary>
        /// Mirrors ContractLookForward but has no upper bound. For example, 2 becomes 3 and the
        /// data window is reconfigured to include the extra future bar.
        /// </summary>
        private void ExtendLookForward()
        {
            if (CannotHaveLookforwardBars)
            {
                return;
            }
            if (_changingLookForward)
            {
                return;
            }
            _changingLookForward = true;
            try
            {
                LookForward++;
                var view = GridModel?.View as HistoryGrid;
                if (view != null)
                {
                    view.LookForwardPeriods = LookForward;
                }
                OnPropertyChanged(nameof(LookForward));

                BarRange currentRange = this._barRange.GetEnumFromDescription<BarRange>();
                this.AfterDurationRangeChanged(currentRange, this.Duration);
            }
            finally
            {
                _changingLookForward = false;
            }
        }

        #region SetDurationRange2
        /// <summary>
        /// Проверьте первоначальное состояние значений Duration, Range и lookForwardPeriods и, если ничего не изменилось, не делайте ничего и верните его
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="range"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="lookForwardPeriods"></param>
        public void SetDurationRange2(BarDuration duration, BarRange range, DateTime dateFrom, DateTime dateTo, int lookForwardPeriods)
        {
            // A DateTime.MinValue argument means no date was given. A missing end falls back to
            // the current RangeEnd, and a missing start is computed back from that end for the
            // given duration and range.
            if (dateTo == DateTime.MinValue)
                dateTo = RangeEnd;
            if (dateFrom == DateTime.MinValue)
                dateFrom = DurationRange.CreateDateTimeRange(duration, range, null, dateTo);

            // When duration, range, both dates and look-forward all match the current state, the
            // method returns without reconfiguring or raising notifications.
            if ((duration == DurationRange.Duration) && (range == DurationRange.Range))
                if (dateFrom == RangeStart && dateTo == RangeEnd)
                    if (lookForwardPeriods == LookForwardPeriods)
                        return;

            // After reconfiguring, LookForward is read back from durationRange. _barRange is
            // written directly rather than through BarRange, so no second background
            // reconfiguration starts.
            Reconfigure(duration, range, dateFrom, dateTo, lookForwardPeriods);
            RangeStart = dateFrom;
            RangeEnd = dateTo;
            LookForward = durationRange.LookForward;
            _barRange = DurationRange.Range.Description();
            OnPropertyChangedEx(nameof(BarRange), nameof(LookForward));
            SetInfoBar();
        }
        #endregion

        #region Background Color To Editable
        /// <summary>
        /// Цвет фона.
        /// </summary>
        public string BackgroundColor
        {
            // In report mode the colour is white. Otherwise it is the view's stored colour, or,
            // when that is empty, the colour of the FrameworkForeground1 theme brush.
            get
            {
                if (_inReport)
                {
                    return Colors.White.ToString();
                }
                else
                {
                    string s = ActiveModel?.View?.BackgroundColor;
                    if (string.IsNullOrEmpty(s))
                    {
                        return ((SolidColorBrush)Application.Current.FindResource("FrameworkForeground1")).Color.ToString();
                    }
                    return s;
                }
            }
            set
            {
                // The view is changed and the template updated only when the value differs, but
                // the property change is raised in every case. This setter expects ActiveModel and
                // its View to be present.
                if (ActiveModel.View.BackgroundColor != value)
                {
                    ActiveModel.View.BackgroundColor = value;
                    UpdateTemplate();
                }
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
        #endregion

        /// <summary>
        /// Применяется для обновления шрифтов после изменения темы приложения.
        /// </summary>
        public void UpdateAfterThemeChange()
        {
            // Dropping the cached descriptor makes the next Font read parse it again under the new
            // theme.
            _font = null;
            OnPropertyChangedEx(nameof(BackgroundColor), nameof(Font));
        }

        #region Font, UpdateFont, UpdateColorsForPrint
        FontDescriptor _font;
        /// <summary>
        /// Свойство для Font.
        /// </summary>
        public FontDescriptor Font
        {
            get
            {
                // Parsed lazily and cached in _font until something sets it back to null. The
                // report flag is passed so that report output can be parsed differently.
                return _font ?? (_font = FontDescriptor.Parse(((IGridView)ActiveModel?.View)?.FontDescriptor, _inReport));
            }
        }
        /// <summary>
        /// Writes the descriptor to the view, drops the cache and resets. When the UI is not shown,
        /// _needUpdatesFont makes UpdateViewModelIfNeeded request the refresh again later.
        /// </summary>
        public void UpdateFont(string fontDescriptor)
        {
            ((IGridView)ActiveModel.View).FontDescriptor = fontDescriptor;
            _font = null;
            OnPropertyChanged(nameof(Font));           
            Reset();
            _needUpdatesFont = !UIShown;
            OnGridRefreshNeeded();
        }

        string _savedFont;
        /// <summary>
        /// Entering report mode saves the view font and clears it to an empty descriptor. Leaving
        /// report mode restores the saved one. _savedFont holds a single value, so a true call
        /// should be followed by a false call before the next true call.
        /// </summary>
        public void UpdateColorsForPrint(bool inReport)
        {
            _inReport = inReport;
            _font = null;
            IGridView view = ActiveModel.View as IGridView;
            if (view != null)
            {
                if (inReport)
                {
                    _savedFont = view.FontDescriptor;
                    view.FontDescriptor = "";
                }
                else
                {
                    view.FontDescriptor = _savedFont;
                }
            }
            OnPropertyChangedEx(nameof(Font), nameof(BackgroundColor));
        }
        #endregion

        /// <summary>
        /// Hook for subclasses. It is empty here.
        /// </summary>
        protected virtual void NotifyFilterChanged()
        {
        }

        #region AddIndicators
        /// <summary>
        /// Добавить новые Индикаторы в модель и перезагрузить Таблицу Цен, 
        /// чтобы вычислить значения Индикаторов для всех индикаторов.
        /// </summary>
        /// <param name="newIndicators">Индикаторы, которые необходимо добавить в модель.</param>
        public override void AddIndicators(IEnumerable<ViewIndicator> newIndicators)
        {
            Log.Diagnostics("Новые индикаторы для добавления: {0}", newIndicators?.Select(i => i.Abbreviation).ToCSV());

            // The busy flags are cleared in finally, which also covers the early return when there
            // is no active model.
            IsRequestingBars = true;
            IsBusy = true;

            try
            {
                if (UIShown)
                    DispatcherHelper.InvokeIdleWork(DispatcherPriority.ApplicationIdle);

                var model = ActiveModel;
                if (model == null)
                {
                    return;
                }

                // Indicators that have no item for this view's kind are dropped. Before the copies
                // are added, any existing instances are removed, so adding an indicator that is
                // already present replaces it.
                var viewIndicators = newIndicators.Where(x => IndicatorHelpers.HasItemOfKind(x, model.ViewKind)).ToList();

                // новые индикаторы требуют загрузки новых данных (при смене масштаба)
                var needsNewBars = NewBarsAreNeeded(viewIndicators, out int? lookbackPeriods);

                //1. Удалить старые индикаторы.
                viewIndicators.ForEach(i => RemoveIndicator(i));
                UpdateLookForwardPeriods2(viewIndicators);

                //2. Добавить новые индикаторы.
                var addedIndicators = new List<ViewIndicator>();

                // Numbering continues after the last column that GetColumns returns. For example,
                // if that column has ordinal 5, a new indicator with two columns gets 6 and 7. In
                // an empty grid numbering starts at 1.
                var ordinal = GetColumns().LastOrDefault()?.Ordinal ?? 0;

                foreach (var indicator in viewIndicators)
                {
                    // A new ViewIndicator is built from each incoming one and parented to this
                    // view model. The caller's instances are not the ones added to the model.
                    var newIndicator = new ViewIndicator(indicator);
                    newIndicator.SetParent(this);
                    foreach (var item in newIndicator.IndicatorItems.Select(x => x.ViewModelObject).OfType<Column>())
                    {
                        item.Ordinal = ++ordinal;
                    }
                    AddIndicatorWithItems(newIndicator);
                    UpdateIndicator(newIndicator);
                    addedIndicators.Add(newIndicator);
                }

                // Bars are reloaded only when the new indicators need more history, using the
                // lookback reported by NewBarsAreNeeded, and only after the loading flag is
                // cleared.
                if (needsNewBars)
                {
                    ClearLoadingFlag();
                    LoadDataInternal(lookbackPeriods);
                }

                ActivateIndicators();

                RaiseColumnsCreated();

                // 3. Нужно вычислять новые колонки.
                foreach (var addedIndicator in addedIndicators)
                {
                    // Only the indicators added in this call are calculated, against the bars,
                    // look-forward bars and dates already loaded. The existing indicators keep
                    // their values.
                    ProcessIndicator(addedIndicator, Bars, GetLookForwardBars(), GetBarDates(), BarStartIndex);
                }

                RaiseColumnsCalculated();

                RefreshView();
            }
            finally
            {
                IsRequestingBars = false;
                IsBusy = false;
            }
        }
        #endregion 

        /// <summary>
        /// When the UI is shown, the change is applied at once. Otherwise it is stored, and a later
        /// call overwrites an earlier pending one.
        /// </summary>
        internal void ChangeModel(BarDuration duration, BarRange range, DateTime rangeStart, DateTime rangeEnd, int lookForward, List<ViewIndicator> indicators) 
        {
            if (UIShown)
            {
                SetDurationRange2(duration, range, rangeStart, rangeEnd, lookForward);
                UpdateIndicators(indicators);
            }
            else
            {
                _needUpdates = true;
                _newDuration = duration;
                _newRange = range;
                _newRangeStart = rangeStart;
                _newRangeEnd = rangeEnd;
                _newLookforward = lookForward;
                _newIndicators = indicators;
            }
        }

        internal void UpdateViewModelIfNeeded()
        {
            if (_needUpdates)
            {
                // The flag is cleared before replaying, so the stored request is applied at most
                // once.
                _needUpdates = false;
                SetDurationRange2(_newDuration, _newRange, _newRangeStart, _newRangeEnd, _newLookforward);
                UpdateIndicators(_newIndicators);
            }
            if (_needUpdatesFont)
            {
                _needUpdatesFont = false;
                OnGridRefreshNeeded();
            }
        }

        #region Helpers (DoAfterApplyTemplate)

        /// <summary>
        /// Вернуть список доступных колонок Таблицы Цен.
        /// </summary>
        /// <returns> Все доступные аттрибуты. </returns>
        private List<ViewIndicatorItem> GetAvailableColumns()
        {
            // Flattens the items of all indicators. The result is passed as the sender of the
            // column events.
            var indicatorItems = Indicators.SelectMany(x => x.IndicatorItems).ToList();
            return indicatorItems;
        }
        #endregion

        /// <summary>
        /// Активировать все Индикаторы.
        /// </summary>
        protected override void ActivateIndicators()
        {
            // The same two application flags decide isNeuralLinked in ApplyCalculatedValues, so
            // linking here and the series remapping there follow the same condition.
            GridElements.IsLinking = ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus && !ModelView.Models.ApplicationContext.Instance.TwoStateNeuralIndex;
            var indicators = ActiveModel.Indicators.ToList();

            foreach (var indicator in indicators)
            {
                indicator.NotifyUIOnVisibilityChanged();
                RaisePropertyChangedEvent(indicator, "Visibility");
            }
        }

        internal virtual bool AddOrRemovePredictiveIndicatorsByHotKey(string keyName)
        {
            return false;
        }

        protected void UpdateIndicator(ViewIndicator indicator)
        {
            //если индиатор не подходит нам, то нет смысла идти дальше и делать какие-либо действия с ним
            if (!indicator.GetIsValidForView(this))
            {
                return;
            }

            // Only history-grid and IntelliScan items are initialised. An item counts as active
            // when it has no column or its column is visible.
            foreach (var indicatorItem in indicator.IndicatorItems.Where(i => i.IsHistoryGrid || i.IsIntelliscan))
            {
                var column = indicatorItem.ViewModelObject as Column;
                indicatorItem.InitActive(column == null || column.IsVisible);
            }
        }

        internal void MarkChangeTemplateFromIntelliscan(bool value)
        {
            // Sets a one-shot flag that the next ApplyTemplate or ApplyTemplateAsync call reads
            // and clears.
            _saveTemplateFromIntelliscan = value;
        }

        #region Apply Template and Associated Methods
        private bool _saveTemplateFromIntelliscan;
        public override void ApplyTemplate(DataModel.Template template, bool forceRefresh)
        {
            bool currentView = this is IntelliScanViewModel;
            // The template is applied only when the flag matches the kind of this view model. For
            // example, flag false on a plain grid applies it, while flag false on an IntelliScan
            // view model ignores it. The flag is reset in every case, so it affects a single call.
            bool shouldBeIgnored = _saveTemplateFromIntelliscan ^ currentView;
            _saveTemplateFromIntelliscan = false;
            if (shouldBeIgnored)
            {
                return;
            }
            
            IsRequestingBars = true;
            IsBusy = true;
            try
            {
                // Exceptions are logged and not rethrown. OnViewTemplateChanged and the busy flags
                // run in finally whether or not the template was applied.
                ApplyTemplateById(template.RefID);

                ApplyViewTemplate(forceRefresh);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                OnViewTemplateChanged();
                IsBusy = false;
                IsRequestingBars = false;
            }
        }

        public async Task ApplyTemplateAsync(DataModel.Template template, bool forceRefresh)
        {
            bool currentView = this is IntelliScanViewModel;
            bool shouldBeIgnored = _saveTemplateFromIntelliscan ^ currentView;
            _saveTemplateFromIntelliscan = false;
            if (shouldBeIgnored)
            {
                return;
            }

            IsRequestingBars = true;
            IsBusy = true;

            try
            {
                ApplyTemplateById(template.RefID);

                // Same sequence as ApplyTemplate, except that it awaits the asynchronous
                // view-template path.
                await ApplyViewTemplateAsync(forceRefresh);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                OnViewTemplateChanged();
                IsBusy = false;
                IsRequestingBars = false;
            }
        }

        public override void ApplyViewTemplate(bool useFactoryTemplate)
        {
            if (ActiveModel == null)
            {
                return;
            }
            if (useFactoryTemplate)
            {
                // A factory application marks the view as having no preferences before the
                // template is loaded into it.
                ActiveModel.View.HasPreferences = false;
            }
            ResetCancellation();

            // From here until LoadFromTemplateIfNeeded finishes, DataLoaded is suppressed so the
            // view does not react to half-built columns.
            _isApplyingTemplate = true;
            RaiseBeginApplyViewTemplate();
            bool updated = LoadFromTemplateIfNeeded(useFactoryTemplate);

            InitIndicators();

            // Maximum indicator periods are compared before and after the reload. A larger need
            // with bars already loaded, or a template that was actually applied, triggers a
            // reconfiguration from the view's stored duration, range, dates and look-forward.
            var oldColunmsCount = GetMaxIndicatorPeriods();

            ReloadIndicators(updated);

            var newColumnsCount = GetMaxIndicatorPeriods();
            var needsRecalculateVisibleIndicator = false;
            if (Model.View is DataModel.TimeSeriesView currentView)
            {
                needsRecalculateVisibleIndicator = (newColumnsCount > oldColunmsCount && ViewBars.IsAny())
                    ||
                    (updated && Template != null);

                if (needsRecalculateVisibleIndicator)
                {
                    var duration = currentView.Duration;
                    var range = currentView.Range;
                    var rangeStart = currentView.DataBegin;
                    var rangeEnd = currentView.DataEnd;
                    var lookForwardPeriods = currentView.LookForwardPeriods;

                    // Set before Reconfigure so that LoadBarsSync, when it runs, finishes with
                    // AfterApplyTemplate(false) and builds the presentation fields after the new
                    // bars arrive.
                    _fromApplyTemplate = true;
                    Reconfigure(duration, range, rangeStart, rangeEnd, lookForwardPeriods);
                    LookForward = DurationRange.LookForward;
                    OnPropertyChanged(nameof(LookForward));
                }
            }

            // Without a reconfiguration, the presentation fields are created and the bars
            // processed here, from the data already present.
            if (!needsRecalculateVisibleIndicator)
            {
                AfterApplyTemplate(true);
            }

            RefreshView();
            _font = null; 
            OnPropertyChangedEx(nameof(Font), nameof(BackgroundColor));
        }

        public async Task ApplyViewTemplateAsync(bool useFactoryTemplate)
        {
            if (ActiveModel == null)
            {
                return;
            }
            if (useFactoryTemplate)
            {
                ActiveModel.View.HasPreferences = false;
            }
            ResetCancellation();

            _isApplyingTemplate = true;
            RaiseBeginApplyViewTemplate();
            bool updated = LoadFromTemplateIfNeeded(useFactoryTemplate);

            InitIndicators();

            var oldColunmsCount = GetMaxIndicatorPeriods();

            ReloadIndicators(updated);

            var newColumnsCount = GetMaxIndicatorPeriods();
            var needsRecalculateVisibleIndicator = false;
            if (Model.View is DataModel.TimeSeriesView currentView)
            {
                needsRecalculateVisibleIndicator = (newColumnsCount > oldColunmsCount && ViewBars.IsAny())
                    ||
                    (updated && Template != null);

                if (needsRecalculateVisibleIndicator)
                {
                    var duration = currentView.Duration;
                    var range = currentView.Range;
                    var rangeStart = currentView.DataBegin;
                    var rangeEnd = currentView.DataEnd;
                    var lookForwardPeriods = currentView.LookForwardPeriods;

                    _fromApplyTemplate = true;
                    // Unlike the synchronous path, this one sets the range and then loads the data
                    // on a thread pool task. _fromApplyTemplate is set first so that LoadBarsSync,
                    // if the load reaches it, finishes the template work.
                    SetDurationRange(duration, range, rangeStart, rangeEnd, lookForwardPeriods);
                    ClearLoadingFlag();
                    await Task.Run(() => LoadDataInternal(null));
                    LookForward = DurationRange.LookForward;
                    OnPropertyChanged(nameof(LookForward));
                }
            }

            if (!needsRecalculateVisibleIndicator)
            {
                AfterApplyTemplate(true);
            }

            RefreshView();
            _font = null;
            OnPropertyChangedEx(nameof(Font), nameof(BackgroundColor));
        }

        private void InitIndicators()
        {
            // For an editable view, when either its stored indicator list has no relevant entries
            // or the model holds no indicators, the view's own template is applied to fill it.
            // Read-only views are left as they are.
            DataModel.View view = ActiveModel.View;
            var indicators = (ActiveModel.View as DataModel.IGridView).GetIndicators();
            var newIndicators = indicators.Where(x => ViewIndicator.IsIndicatorRelevant(x));
            if (!view.IsReadOnly)
            {
                if (newIndicators.IsNone() || ActiveModel.Indicators.IsNone())
                {
                    BusinessServer.TemplateManager.Instance.GetTemplate(view.TemplateRefID).ApplyTemplateToView(view);
                }
            }
        }

        protected override void LoadBarsSync(int? forceLookBackPeriods)
        {
            base.LoadBarsSync(forceLookBackPeriods);

            // Consumes the one-shot flag, so only the first load after a template application
            // creates the presentation fields.
            if (_fromApplyTemplate)
            {
                _fromApplyTemplate = false;
                AfterApplyTemplate(false);
            }
        }

        /// <summary>
        /// Raises EndApplyViewTemplate with the current columns. The caller decides whether the
        /// bars are also processed here.
        /// </summary>
        private void AfterApplyTemplate(bool calculateIndicators)
        {
            CreatePresentationFields();
            if (calculateIndicators)
            {
                ProcessBars();
            }
        }

        private bool LoadFromTemplateIfNeeded(bool forceFactoryTemplate)
        {
            // A template counts as used when the factory template is forced or the view refers to
            // a template UID. _isApplyingTemplate is cleared either way, and also when applying
            // the template throws, so later DataLoaded notifications go through.
            var updated = forceFactoryTemplate || ActiveModel.View.TemplateRefID != Guid.Empty;
            try
            {
                if (updated)
                {
                    // Read-only views keep their settings, but the method still returns true when
                    // a template was nominally used.
                    var template = Template;
                    var view = ActiveModel.View;
                    if (!view.IsReadOnly)
                    {
                        template.ApplyTemplateToView(view);
                    }
                }
            }
            finally
            {
                _isApplyingTemplate = false;
            }

            return updated;
        }
        #endregion

        #region Индикаторы

        public override void RemoveIndicator(ViewIndicator indicator)
        {
            // Removing CYCLE affects SSC, which reuses the CYCLE output. In that case the cached
            // cycle data is dropped and SSC is recalculated through ModifyIndicator with
            // IsRecalculate set.
            var dependentIndicator = indicator.BaseAbbreviation == "CYCLE"
                ? Indicators.FirstOrDefault(i => i.BaseAbbreviation == "SSC")
                : null;

            // Column filter removal is announced before the handlers are detached and the base
            // removal runs, so listeners still see the columns.
            RaiseColumnFiltersRemoved(indicator);
            DetachIsActiveHandlers(indicator);
            base.RemoveIndicator(indicator);

            if (dependentIndicator != null)
            {
                _rvCycleData = null;
                dependentIndicator.IsRecalculate = true;
                ModifyIndicator(dependentIndicator, dependentIndicator);
                RaiseCalculatedValuesChanged();
            }
            // Only the plain grid marks the portfolio dirty here, and look-forward periods are
            // recomputed after every removal.
            if (!(this is IntelliScanViewModel))
            {
                PortfolioViewModel.MarkAsDirty();
            }
            UpdateLookForwardPeriods2(null);
        }

        internal override void ModifyIndicator(ViewIndicator indicator, ViewIndicator newIndicator)
        {
            // The incoming IsRecalculate flag is ORed into _shouldRecalculate only for the base
            // call, and the previous value is then restored. For example, a false field with
            // IsRecalculate true is true during the base call and false again afterwards.
            bool shouldRecalculate = _shouldRecalculate;
            _shouldRecalculate = newIndicator.IsRecalculate || _shouldRecalculate;
            base.ModifyIndicator(indicator, newIndicator);
            _shouldRecalculate = shouldRecalculate;
            newIndicator.IsRecalculate = false;
            AddIndicatorToChart(indicator);
            // Unlike RaiseColumnsCalculated, this passes an empty item list as the sender.
            ColumnsCalculated?.Invoke(new List<ViewIndicatorItem>(), EventArgs.Empty);
            UpdateTemplate();
            RaisePropertyChangedEvent(indicator, "Visibility");
        }

        public virtual void UpdateColumnFilter(string columnName, string filter)
        {
            if (ActiveModel == null)
            {
                return;
            }
            // The column is matched by ordinal string comparison with the full abbreviation. When
            // nothing matches, no filter is set but the template is still updated.
            var column = ActiveModel.IndicatorItems
                .Where(item => string.Equals(item.GetFullAbbreviation(), columnName))
                .Select(ii => ii.ViewModelObject)
                .OfType<Column>()
                .FirstOrDefault();
            if (column != null)
            {
                column.Filter = filter;
            }
            UpdateTemplate();
        }

        internal virtual void ClearColumnFilters()
        {
            foreach (var item in ActiveModel.IndicatorItems)
            {
                if (item.ViewModelObject is Column column)
                {
                    column.Filter = string.Empty;
                }
            }
            UpdateTemplate();
        }

        internal bool HasColumnFilters()
        {
            // True when any column item has a non-empty filter.
            var columns = ActiveModel?.IndicatorItems.Select(x => x.ViewModelObject).OfType<Column>();
            return columns.IsAny(x => !string.IsNullOrEmpty(x?.Filter));
        }

        internal void ModelViewChanged()
        {
            // Copies the view's range into _barRange directly, bypassing the BarRange setter, so
            // no reconfiguration starts.
            if (Model?.View is HistoryGrid view)
            {
                _barRange = view.Range.Description();
                OnPropertyChangedEx(nameof(BarRange));
            }
        }

        protected override List<MenuIndicator> CreateMenuIndicators()
        {
            var menuIndicators = new List<MenuIndicator>();
            // Indicators whose base abbreviation is one of two resource-defined names are left
            // out, and the rest are ordered by group ordinal. Items with a negative SeriesIndex
            // are also excluded.
            var indicators = Indicators
                .Where(x => !x.BaseAbbreviation.In(ResourceStrings.Lookup(97005), ResourceStrings.Lookup(96562)))
                .OrderBy(x => x.Indicator.GroupOrdinal);

            foreach (var indicator in indicators)
            {
                var menuIndicator = new MenuIndicator { Name = indicator.Label, Indicator = indicator };
                var menuItems = indicator.IndicatorItems
                    .Where(x => x.IsValidFor(ViewKind.Grid)
                        && !x.Abbreviation.In(ResourceStrings.Lookup(97005), ResourceStrings.Lookup(96562))
                        && x.SeriesIndex >= 0)
                    .Select(x => new MenuIndicator { Name = x.IndicatorMenuLabel, Indicator = x })
                    .ToList();
                // Sub-items are attached only when more than one item qualifies. An indicator with
                // one qualifying item appears as a single entry.
                if (menuItems.Count > 1)
                {
                    menuIndicator.MenuIndicatorItems = menuItems;
                }
                menuIndicators.Add(menuIndicator);
            }
            return menuIndicators;
        }

        /// <summary>
        /// The keys are item titles. Only ordinals that actually change trigger a template update.
        /// For example, with {title: 3}, a column at 2 is moved to 3, while one already at 3 leaves
        /// the template untouched.
        /// </summary>
        public virtual void UpdateColumnOrdinals(Dictionary<string, int> columns)
        {
            bool changed = false;
            foreach (var item in ActiveModel.IndicatorItems)
            {
                if (item.ViewModelObject != null)
                {
                    string title = IndicatorHelpers.GetItemTitle(item.Parent, item.IndicatorItem);
                    if (columns.TryGetValue(title, out int ordinal))
                    {
                        var column = item.ViewModelObject as Column;
                        if (column.Ordinal != ordinal)
                        {
                            changed = true;
                            column.Ordinal = ordinal;
                        }
                    }
                }
            }
            if (changed)
            {
                UpdateTemplate();
            }
        }

        public virtual void UpdateSortColumns(IList<ColumnDescriptor> columns)
        {
            // A missing model or an empty item list is logged and returns without touching sort
            // state or the dirty flag.
            bool? isEmpty = ActiveModel?.IndicatorItems?.IsNone();
            if (isEmpty ?? true)
            {
                Log.Diagnostics(string.Format(ResourceStrings.Lookup(109107), Symbol));
                return;
            }

            foreach (var item in ActiveModel.IndicatorItems)
            {
                if (item?.ViewModelObject is Column column)
                {
                    string columnName = IndicatorHelpers.GetItemTitle(item.Parent, item.IndicatorItem);
                    // Columns not found in the list, or every column when the list is null, get
                    // SortOrder -1 and ascending order. Matched columns take the descriptor's
                    // order and direction.
                    ColumnDescriptor descriptor = columns?.FirstOrDefault(s => s.Name == columnName);
                    if (descriptor == null)
                    {
                        column.SortOrder = -1;
                        column.IsDescending = false;
                    }
                    else
                    {
                        column.SortOrder = descriptor.SortOrder;
                        column.IsDescending = descriptor.Sorting == ListSortDirection.Descending;
                    }
                }
                else
                {
                    Log.Diagnostics(string.Format(ResourceStrings.Lookup(109198), item, Symbol));
                }
            }
            MarkAsDirty();
            UpdateTemplate();
        }

        protected virtual void MarkAsDirty()
        {
            // Must run on the UI thread. An off-thread call posts itself to the UI dispatcher,
            // where the access check then succeeds.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                PortfolioViewModel.MarkAsDirty();
                return;
            }
            DispatcherHelper.BeginInvokeOnUi(MarkAsDirty, DispatcherPriority.Normal);
        }
        #endregion

        #region Commands

        internal void CanExecuteHideIndicatorCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var indicator = e.Parameter as ViewIndicator;
            if (indicator == null && e.Parameter is ViewIndicatorItem item)
            {
                indicator = item.Parent;
            }
            // The parameter may be an indicator or one of its items, in which case the parent is
            // used. Indicators with GroupType 0 cannot be hidden.
            bool canHide = indicator != null && indicator.GroupType != 0;
            e.CanExecute = canHide && Indicators.Count() > 0;
        }

        internal void HideIndicatorCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Items are checked first, so an item hides only its own column and not its whole
            // indicator.
            if (e.Parameter is ViewIndicatorItem item)
            {
                HideIndicatorItem(item);
                return;
            }
            if (e.Parameter is ViewIndicator indicator)
            {
                HideIndicator(indicator);
            }
        }

        private void CanExecuteSaveTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Sets the one-shot template flag for this view kind before saving. The
                // confirmation dialog defaults to Yes, and any answer other than Yes returns.
                MarkChangeTemplateFromIntelliscan(this is IntelliScanViewModel);
                string viewName = !_saveTemplateFromIntelliscan ? ResourceStrings.Lookup(109319) : ResourceStrings.Lookup(109346);
                if (MessageBox.Show(string.Concat(ResourceStrings.Lookup(109371), viewName, ResourceStrings.Lookup(74042)),
                        ResourceStrings.Lookup(109496), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                {
                    return;
                }

                // When the sender is in a visual tree, the on-screen field order of the first data
                // presenter found under it is written back before saving.
                XamDataPresenter presenter = sender is DependencyObject dependencyObject
                    ? DependencyObjectHelper.FindFirstChild<XamDataPresenter>(dependencyObject, null)
                    : null;
                if (presenter != null)
                {
                    ViewFieldBuilder.ApplyFieldPositions(presenter);
                }
                SaveAsStandardTemplate();
            }
            catch (Exception ex)
            {
                // Failures are reported as non-critical and are not rethrown from the command
                // handler.
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "", false);
            }
        }

        private void CanExecuteRestoreTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void RestoreTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            string viewName = this is IntelliScanViewModel ? ResourceStrings.Lookup(129120) : ResourceStrings.Lookup(95747);
            if (MessageBox.Show(string.Concat(ResourceStrings.Lookup(209141), viewName, ResourceStrings.Lookup(209281)),
                    ResourceStrings.Lookup(109496), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return;
            }
            // The wait cursor is cleared in finally, including after an error. Passing true to
            // ApplyTemplateAsync reapplies the template as a factory application, which clears
            // HasPreferences.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                var template = BusinessServer.TemplateManager.Instance.GetTemplate(Model.View.TemplateRefID);
                MarkChangeTemplateFromIntelliscan(this is IntelliScanViewModel);
                await ApplyTemplateAsync(template, true);
                // IntelliScan views also reload the form filter and its visibility from the grid.
                // Afterwards the bar range is resynced from the view and the view is marked dirty.
                if (this is IntelliScanViewModel intelliScanViewModel)
                {
                    ApplyTemplateToFormFilter(intelliScanViewModel);
                }
                ModelViewChanged();
                MarkAsDirty();
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "", false);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void CanExecuteRestoreFactoryTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void RestoreFactoryTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            bool isIntelliScan = this is IntelliScanViewModel;
            string viewName = isIntelliScan ? ResourceStrings.Lookup(129120) : ResourceStrings.Lookup(95747);
            if (MessageBox.Show(string.Concat(ResourceStrings.Lookup(209141), viewName, ResourceStrings.Lookup(209212)),
                    ResourceStrings.Lookup(109496), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The stored template is reset for this view type only, its indicators are
                // reloaded, and it is then reapplied. The template is looked up again by RefID at
                // each step.
                ViewType viewType = isIntelliScan ? ViewType.IntelliScanGrid : ViewType.HistoryGrid;
                BusinessServer.TemplateManager.Instance.ResetTemplate(BusinessServer.TemplateManager.Instance.GetTemplate(Model.View.TemplateRefID), new ViewType[] { viewType });
                IndicatorTreeBuilder.LoadTemplateIndicators(BusinessServer.TemplateManager.Instance.GetTemplate(Model.View.TemplateRefID), new ViewType[] { viewType });
                MarkChangeTemplateFromIntelliscan(this is IntelliScanViewModel);
                await ApplyTemplateAsync(BusinessServer.TemplateManager.Instance.GetTemplate(Model.View.TemplateRefID), true);
                if (this is IntelliScanViewModel intelliScanViewModel)
                {
                    ApplyTemplateToFormFilter(intelliScanViewModel);
                }
                ModelViewChanged();
                MarkAsDirty();
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "", false);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void ApplyTemplateToFormFilter(IntelliScanViewModel ivm)
        {
            if (ivm.Model?.View is IntelliScanGrid grid)
            {
                // A null stored filter is deserialized as an empty string.
                FormFilter filter = FormFilter.Deserialize(grid.FormFilter ?? "");
                ivm.ApplyFormFilter(filter, ivm.UseFormFilter);
                ivm.ShowFilter = grid.ShowFilter;
            }
        }

        internal void SaveAsTemplate()
        {
            // Creates a TemplateViewModel and hands this view model to it.
            TemplateViewModel templateViewModel = new TemplateViewModel();
            templateViewModel.SetViewModel(this);
        }

        internal void SaveAsStandardTemplate()
        {
            TemplateViewModel templateViewModel = new TemplateViewModel { Template = BusinessServer.TemplateManager.Instance.StandardTemplate, ViewModel = this };
            // The view is updated first so that the template is saved from the current model
            // state.
            templateViewModel.ViewModel.Model.UpdateView();

            // Series indexes are captured by abbreviation hash from the current column items.
            // ToDictionary throws if two column items share the same hash.
            var seriesIndexes = GetIndicatorItems()
                .Where(x => x.ViewModelObject is Column)
                .ToDictionary(k => k.AbbreviationHash, v => ((Column)v.ViewModelObject)?.SeriesIndex);

            foreach (var item in templateViewModel.ViewModel.Indicators.SelectMany(x => x.IndicatorItems))
            {
                int? seriesIndex = seriesIndexes.ItemWithKeyOrDefault(item.AbbreviationHash);
                if (seriesIndex.HasValue)
                {
                    ((Column)item.ViewModelObject).SeriesIndex = seriesIndex.Value;
                }
            }
            // After saving, the standard template is applied by its id and the template state is
            // updated.
            templateViewModel.SaveTemplate();
            ApplyTemplateById(BusinessServer.TemplateManager.Instance.StandardTemplate.RefID);
            UpdateTemplate();
        }

        private void CanExecuteSaveAsTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveAsTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAsTemplate();
        }

        private void CanExecuteChartPropertiesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Chart properties are disabled when the sender is an IntelliScan grid view.
            e.CanExecute = !(sender is IntelliScanGridView);
        }

        private void ChartPropertiesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ModelView.Features.PropertyView.PropertiesView.ShowPropertiesDialog(this);
        }

        private void RegisterCommands()
        {
            // Binds the six routed commands to their handlers. UnregisterCommands passes the same
            // pairs to SetCommandHandlers.
            AddCommandBinding(ViewCommands.HideIndicator, HideIndicatorCommand, CanExecuteHideIndicatorCommand);
            AddCommandBinding(ViewCommands.SaveTemplate, SaveTemplateCommand, CanExecuteSaveTemplateCommand);
            AddCommandBinding(ViewCommands.RestoreTemplate, RestoreTemplateCommand, CanExecuteRestoreTemplateCommand);
            AddCommandBinding(ViewCommands.RestoreFactoryTemplate, RestoreFactoryTemplateCommand, CanExecuteRestoreFactoryTemplateCommand);
            AddCommandBinding(ViewCommands.SaveAsTemplate, SaveAsTemplateCommand, CanExecuteSaveAsTemplateCommand);
            AddCommandBinding(ViewCommands.ChartProperties, ChartPropertiesCommand, CanExecuteChartPropertiesCommand);

            // Both look-forward commands run on the thread pool. Contract is enabled only while
            // LookForward is above zero, and Extend has no enabling condition.
            ExtendLookForwardCommand = new DelegateCommand(x =>
            {
                Task.Run(() => ExtendLookForward());
            }, null, false, true);
            ContractLookForwardCommand = new DelegateCommand(x =>
            {
                Task.Run(() => ContractLookForward());
            }, x => LookForward > 0, false, true);
        }

        protected override void UnregisterCommands()
        {
            base.UnregisterCommands();
            // Passes the same handler pairs that RegisterCommands bound.
            SetCommandHandlers(ViewCommands.HideIndicator, HideIndicatorCommand, CanExecuteHideIndicatorCommand);
            SetCommandHandlers(ViewCommands.SaveTemplate, SaveTemplateCommand, CanExecuteSaveTemplateCommand);
            SetCommandHandlers(ViewCommands.RestoreTemplate, RestoreTemplateCommand, CanExecuteRestoreTemplateCommand);
            SetCommandHandlers(ViewCommands.RestoreFactoryTemplate, RestoreFactoryTemplateCommand, CanExecuteRestoreFactoryTemplateCommand);
            SetCommandHandlers(ViewCommands.SaveAsTemplate, SaveAsTemplateCommand, CanExecuteSaveAsTemplateCommand);
            SetCommandHandlers(ViewCommands.ChartProperties, ChartPropertiesCommand, CanExecuteChartPropertiesCommand);
        }
        #endregion

        #region Column Visibility

        private void OnItemIsActiveChanged(object sender, EventArgs e)
        {
            // Invoked through handlers that InitializeIndicatorColumns, AddIndicatorItems and
            // ReloadIndicators attach to items.
            UpdateColumnVisibility(sender as ViewIndicatorItem);
        }

        protected virtual void UpdateColumnVisibility(ViewIndicatorItem item)
        {
            // Returns without action when there are no indicators or the item has no column. A
            // column that becomes hidden loses its filter, and the removal is announced.
            if (Indicators.IsNone() || !(item?.ViewModelObject is Column column))
            {
                return;
            }
            column.IsVisible = item.IsActive;
            if (!column.IsVisible)
            {
                column.Filter = string.Empty;
                RaiseColumnFilterRemoved(item);
            }
            UpdateTemplate();
            // IntelliScan marks its own collection dirty. Other grids mark the portfolio dirty.
            if (this is IntelliScanViewModel)
            {
                IntelliScanCollectionViewModel.Instance.IsDirty = true;
                return;
            }
            PortfolioViewModel.MarkAsDirty();
        }

        protected virtual void InitializeIndicatorColumns(ViewIndicator indicator)
        {
            foreach (var item in indicator.IndicatorItems)
            {
                // Items of another kind, and items whose column the model already has under the
                // same hash, are skipped. This prevents duplicate columns when an indicator is
                // added again.
                if (!IsItemOfKind(item.IndicatorItem))
                {
                    continue;
                }
                Column column = ((IColumnLocator)ActiveModel).FindColumn(item.AbbreviationHash);
                if (column != null)
                {
                    continue;
                }
                item.AssignIsActiveChangedHandler(OnItemIsActiveChanged);
                if (!(item.ViewModelObject is Column))
                {
                    bool isActive = item.IsActive;
                    string fullAbbreviation = indicator.Indicator.FullAbbreviation(item.IndicatorItem);
                    // A new column starts hidden when the full abbreviation matches one of the
                    // resource-defined names below. Otherwise it follows the item's IsActive
                    // value.
                    if (fullAbbreviation == ResourceStrings.Lookup(109521) || fullAbbreviation == ResourceStrings.Lookup(109554) || fullAbbreviation == ResourceStrings.Lookup(109587))
                    {
                        isActive = false;
                    }
                    if (fullAbbreviation == ResourceStrings.Lookup(109624) || fullAbbreviation == ResourceStrings.Lookup(109661) || fullAbbreviation == ResourceStrings.Lookup(109698))
                    {
                        isActive = false;
                    }
                    if (fullAbbreviation.In(ResourceStrings.Lookup(109727), ResourceStrings.Lookup(109754)))
                    {
                        isActive = false;
                    }
                    if (fullAbbreviation.In(ResourceStrings.Lookup(109775), ResourceStrings.Lookup(109792), ResourceStrings.Lookup(109807)))
                    {
                        isActive = false;
                    }
                    if (string.Equals(fullAbbreviation, ResourceStrings.Lookup(109822)))
                    {
                        isActive = false;
                    }
                    if (string.Equals(fullAbbreviation, ResourceStrings.Lookup(109843)))
                    {
                        isActive = false;
                    }
                    var newColumn = new DataModel.Column();
                    newColumn.IsVisible = isActive;
                    item.ViewModelObject = newColumn;
                }
                column = item.ViewModelObject as Column;
                column.IsDescending = false;
                // The new column goes after the highest existing ordinal. For example, a maximum
                // of 4 gives 5, and a model with no items starts at 0. Sort order and series index
                // are reset to -1.
                int ordinal = 0;
                if (ActiveModel.IndicatorItems.IsAny())
                {
                    ordinal = ActiveModel.IndicatorItems.Max(x => (x.ViewModelObject as Column)?.Ordinal ?? 0) + 1;
                }
                column.Ordinal = ordinal;
                column.OnlyAsSupplimentary = false;
                column.SortOrder = -1;
                column.SeriesIndex = -1;
                ActiveModel.AddOrUpdateIndicatorItem(item);
            }
        }

        protected void AddIndicatorItems(List<ViewIndicator> indicators)
        {
            // Items are added in column ordinal order. Only items of this view's kind get the
            // IsActive handler, but every item is added to the model.
            var items = GetIndicatorItems().OrderBy(i => (i.ViewModelObject as Column).Ordinal).ToList();
            foreach (var item in items)
            {
                if (IsItemOfKind(item.IndicatorItem))
                {
                    item.AssignIsActiveChangedHandler(OnItemIsActiveChanged);
                }
                ActiveModel.AddOrUpdateIndicatorItem(item);
            }
        }

        protected void AddIndicatorWithItems(ViewIndicator indicator)
        {
            var items = indicator.IndicatorItems.Where(item => item.IsItemView(ActiveModel.ViewKind));
            foreach (var item in items)
            {
                var column = item.ViewModelObject as Column;
                item.InitActive(column == null || column.IsVisible);
            }
            // Derives the three-state IsActive from the items. With no item active it is false,
            // with all active it is true, and with a mix it is null. For example, 1 active out of
            // 3 gives null. An indicator with no matching items gets false, because Any is tested
            // first.
            bool anyActive = items.Any(item => item.IsActive);
            bool allActive = items.All(item => item.IsActive);
            if (!anyActive)
            {
                indicator.IsActive = false;
            }
            else if (allActive)
            {
                indicator.IsActive = true;
            }
            else
            {
                indicator.IsActive = null;
            }
            InitializeIndicatorColumns(indicator);
            ActiveModel.AddIndicator(indicator, -1);
        }

        private void HideIndicator(ViewIndicator indicator)
        {
            // Hides the model's copy of the indicator, looked up by hash, rather than the instance
            // passed in.
            ActiveModel.GetIndicatorByHash(indicator.AbbreviationHash).IsActive = false;
            UpdateTemplate();
        }

        private void HideIndicatorItem(ViewIndicatorItem item)
        {
            var model = ActiveModel;
            ViewIndicator parent;
            // Gives up silently when the model, the item, its parent, the model's indicator or the
            // model's matching item is missing.
            if (model == null || item == null || (parent = item.Parent) == null)
            {
                return;
            }
            var indicator = model.GetIndicatorByHash(parent.AbbreviationHash);
            var modelItem = indicator?.IndicatorItems.SingleOrDefault(x => x.Id == item.Id);
            if (indicator == null || modelItem == null)
            {
                return;
            }
            modelItem.IsActive = false;
            item.IsActive = false;
            // The parent becomes null while any item is still active, and false once none are.
            // Both the model copy and the passed instance are updated.
            if (indicator.IndicatorItems.Any(x => x.IsActive))
            {
                indicator.IsActive = null;
                parent.IsActive = null;
            }
            else
            {
                indicator.IsActive = false;
                parent.IsActive = false;
            }
            UpdateTemplate();
        }

        private void RaiseColumnFiltersRemoved(ViewIndicator indicator)
        {
            // Announces filter removal for every item of the indicator.
            indicator.IndicatorItems.ForEach(RaiseColumnFilterRemoved);
        }

        private void DetachIsActiveHandlers(ViewIndicator indicator)
        {
            foreach (var item in indicator.IndicatorItems)
            {
                // Counterpart to AssignIsActiveChangedHandler, so a removed indicator stops
                // driving column visibility.
                item.DeassignIsActiveChangedHandler(OnItemIsActiveChanged);
            }
        }
        #endregion

        #region Методы расчета

        protected sealed override void OnBeforeProcessing()
        {
            // Rows are sized to the bar count before any indicator writes into them.
            ResizeCalculatedValues(viewBars);
        }

        /// <summary>
        /// Вычислить значения Индикатора.
        /// </summary>
        /// <param name="viewIndicator">Индикатор, для которого нужно вычислить значения.</param>
        /// <param name="bars">Свечи, которые уже есть.</param>
        /// <param name="complexBars">Свечи с учётом будущих периодов.</param>
        /// <param name="timestamps">Отметка времени.</param>
        /// <param name="barStartIndex">Индекс Таблицы Цен. </param>
        protected override void ProcessIndicator(ViewIndicator viewIndicator, IList<IBar> bars, IList<IBar> complexBars, IList<DateTime> timestamps, int barStartIndex)
        {
            // Without bars nothing is calculated, and the indicator's existing values stay.
            if (bars.IsNone())
            {
                return;
            }

            object rvCycleData = null;

            // SSC is calculated after CYCLE. CYCLE is computed first, which stores its output in
            // _rvCycleData, and that output is passed into the SSC calculation.
            if (viewIndicator.BaseAbbreviation == "SSC")
            {
                var cycleIndicator = Indicators.FirstOrDefault(i => i.BaseAbbreviation == "CYCLE");
                if (cycleIndicator != null)
                    ProcessIndicator(cycleIndicator, bars, complexBars, timestamps, barStartIndex);
                rvCycleData = _rvCycleData;
            }

            // Item1 of the result holds one value array per series. A null result removes this
            // indicator's values from every row instead of leaving stale ones.
            var calculatedValues = BusinessServer.CalculateIndicator.Calculate(
                bars, Symbol.Symbol, Symbol.Market.EverydayTrading, bars, complexBars,
                viewIndicator.Indicator, false, FindIndicator, rvCycleData);
            var values = calculatedValues.Item1;
            _hasUpdatedCalculatedValues = true;
            if (values == null)
            {
                ClearIndicator(viewIndicator);
            }
            else
            {
                // добавляем значения Индикатора в модель.
                ApplyCalculatedValues(viewIndicator, timestamps, values, bars.Count - barStartIndex - 1);
            }
            // The CYCLE output is cached after every calculation, including a null output, for use
            // by SSC in the same pass.
            if (viewIndicator.BaseAbbreviation == "CYCLE")
            {
                _rvCycleData = values;
            }
        }

        protected override void ProcessBars()
        {
            // Both flags are reset before the base pass, so the change notification reflects only
            // this pass.
            _hasUpdatedCalculatedValues = false;
            _rvCycleData = null;

            base.ProcessBars();

            if (_hasUpdatedCalculatedValues)
            {
                RaiseCalculatedValuesChanged();
                _shouldRecalculate = false;
            }
        }

        protected virtual void ApplyCalculatedValues(ViewIndicator indicator, IList<DateTime> timestamps, float[][] values, int lastIndex)
        {
            // Nothing is written when any input is missing or there are no timestamps.
            if (values == null || timestamps.Count == 0 || indicator == null || indicator.IndicatorItems == null || ActiveModel == null)
            {
                return;
            }

            bool isNeuralLinked = ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus && !ModelView.Models.ApplicationContext.Instance.TwoStateNeuralIndex;
            foreach (var item in indicator.IndicatorItems)
            {
                if (!item.IsItemView(ActiveModel.ViewKind))
                {
                    continue;
                }

                // For an expired symbol whose data reached the end, two resource-defined items get
                // a null value in the row at lastIndex.
                bool hideLastValue = Symbol.IsExpired && ReachedEnd && item.Abbreviation.In(ResourceStrings.Lookup(107326), ResourceStrings.Lookup(109920));
                int seriesIndex = item.SeriesIndex;
                // When not linked, items of one resource-defined indicator are remapped to the
                // fixed series 3 and 4 according to their own base abbreviation.
                if (!isNeuralLinked)
                {
                    int firstIndex = 3;
                    int secondIndex = 4;
                    if (string.Equals(indicator.BaseAbbreviation, ResourceStrings.Lookup(93674)) && string.Equals(item.BaseAbbreviation, ResourceStrings.Lookup(93674)))
                    {
                        seriesIndex = firstIndex;
                    }
                    if (string.Equals(indicator.BaseAbbreviation, ResourceStrings.Lookup(93674)) && string.Equals(item.BaseAbbreviation, ResourceStrings.Lookup(97933)))
                    {
                        seriesIndex = secondIndex;
                    }
                }

                // An index outside the value arrays is logged as a warning and the item is
                // skipped.
                if (seriesIndex < 0 || seriesIndex >= values.Length)
                {
                    Log.Warning(string.Format(ResourceStrings.Lookup(109929), item, seriesIndex, values.Length));
                    continue;
                }

                // The range check above uses the item's own index. The gauge mapping below may
                // move it to a fixed index such as 7 or 8, which the check does not cover, so the
                // series is read with ElementAtOrDefault: an index past the end gives null and the
                // item is skipped like a null series.
                int extraIndex = ModifySeriesIndexForGauges(indicator, ref seriesIndex);
                float[] series = values.ElementAtOrDefault(seriesIndex);
                if (series == null)
                {
                    continue;
                }

                // One holder is built per timestamp. Timestamps beyond the series length get a
                // null value. For example, 10 timestamps and 8 values leave the last two null.
                int seriesCount = series.Count();
                for (int v = 0; v < timestamps.Count; v++)
                {
                    object value = v < seriesCount ? item.ConvertValue(series[v]) : null;
                    var holder = new ComputedValueHolder(timestamps[v], value);
                    if (indicator.HasGauge())
                    {
                        // Gauge items of four resource-defined kinds also carry the arrow setting,
                        // the indicator for visibility, the extra series value, and a list of the
                        // first six series that are null.
                        if (item.Abbreviation.In(ResourceStrings.Lookup(110081), ResourceStrings.Lookup(110110), ResourceStrings.Lookup(110131), ResourceStrings.Lookup(110154)))
                        {
                            holder[ResourceStrings.Lookup(110173)] = indicator.ShowArrows;
                            holder["Visibility"] = indicator;
                            // An extra series that is missing or null leaves the final value unset.
                            if (v < values.ElementAtOrDefault(extraIndex)?.Length)
                            {
                                holder[ResourceStrings.Lookup(110194)] = values[extraIndex][v];
                            }
                            var missingSeries = new List<int>();
                            for (int s = 0; s < 6; s++)
                            {
                                if (s < values.Length && values[s] == null)
                                {
                                    missingSeries.Add(s);
                                }
                            }
                            if (missingSeries.IsAny())
                            {
                                holder[ResourceStrings.Lookup(110211)] = string.Join(ResourceStrings.Lookup(1125), missingSeries);
                            }
                        }
                    }
                    // Values are written only into rows that exist, keyed by the item's
                    // abbreviation hash. Extra timestamps beyond the row count are dropped.
                    if (v < CalculatedValues.Count)
                    {
                        if (hideLastValue && v == lastIndex)
                        {
                            CalculatedValues[v].Values[item.AbbreviationHash] = null;
                        }
                        else
                        {
                            CalculatedValues[v].Values[item.AbbreviationHash] = holder;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a gauge, both indices are the same. AICore reads 7 with extra 6. AIMomentum
        /// reads 5 with extra 6. CoveredCall reads 7 with extra 8. SNRBounce maps 8 to 7 and uses 8
        /// as extra, so an index of 2 stays 2 with extra 8.
        /// </summary>
        public static int ModifySeriesIndexForGauges(ViewIndicator indicator, ref int seriesIndex)
        {
            int extraIndex = seriesIndex;
            if (indicator.HasGauge())
            {
                if (indicator.IsAICore())
                {
                    seriesIndex = 7;
                    extraIndex = 6;
                }
                else if (indicator.IsAIMomentum())
                {
                    seriesIndex = 5;
                    extraIndex = 6;
                }
                else if (indicator.IsCoveredCall())
                {
                    seriesIndex = 7;
                    extraIndex = 8;
                }
                else if (indicator.IsSNRBounce())
                {
                    if (seriesIndex == 8)
                    {
                        seriesIndex = 7;
                    }
                    extraIndex = 8;
                }
            }
            return extraIndex;
        }

        protected void ResizeCalculatedValues(IEnumerable<IBar> bars)
        {
            // An empty bar list leaves the rows as they are. Otherwise rows are trimmed from the
            // end or appended. For example, 100 rows and 120 bars add 20 rows, and 120 rows and
            // 100 bars remove rows 119 to 100.
            int count = bars.Count();
            if (count < 1)
            {
                return;
            }
            int oldCount = CalculatedValues.Count;
            int difference = count - oldCount;
            if (difference == 0)
            {
                return;
            }
            if (difference < 0)
            {
                for (int i = CalculatedValues.Count - 1; i >= count; i--)
                {
                    CalculatedValues.RemoveAt(i);
                }
            }
            else
            {
                for (int i = 0; i < difference; i++)
                {
                    CalculatedValues.Add(new CalculatedRow(Symbol));
                }
            }
            // Existing rows are kept, so their values persist until they are overwritten.
            // Recalculation is flagged only when the row count actually changed.
            _shouldRecalculate = oldCount != CalculatedValues.Count;
        }

        protected sealed override void AddIndicatorToChart(ViewIndicator indicator)
        {
        }

        protected override void ClearIndicators()
        {
            if (CalculatedValues.IsAny())
            {
                CalculatedValues.Clear();
            }
        }

        protected override void ClearIndicator(ViewIndicator indicator)
        {
            // Removes only this indicator's item keys from each row. Other indicators' values
            // stay.
            for (int row = CalculatedValues.Count - 1; row >= 0; row--)
            {
                for (int i = indicator.IndicatorItems.Count - 1; i >= 0; i--)
                {
                    CalculatedValues[row].Values.Remove(indicator.IndicatorItems[i].AbbreviationHash);
                }
            }
        }

        protected sealed override void ResetAndLoad()
        {
            // Each indicator's values are cleared before the base reload so that no stale values
            // show while loading.
            foreach (var indicator in ActiveModel.Indicators)
            {
                ClearIndicator(indicator);
            }
            base.ResetAndLoad();
        }

        protected override void AfterIndicatorsAdded(List<ViewIndicator> addedIndicators)
        {
            // Registers the items of the added indicators with the model.
            AddIndicatorItems(addedIndicators);
        }
        #endregion

        #region CalculatedValues
        /// <summary>
        /// Количество рассчитанных значений.
        /// </summary>
        public int CalculatedValuesCount => CalculatedValues.Count;

        /// <summary>
        /// создает событие CalculatedValuesChanged. 
        /// Обычно мы сигналим в PropertyChanged о том, что изменилось свойство.
        /// Но для коллекций этого недостаточно, т.к. обработчики PropertyChanged не анализируют состав коллекции, поэтому нужно сигналить отдельно.
        /// </summary>
        protected void RaiseCalculatedValuesChanged()
        {
            // Posted asynchronously so that worker-thread callers do not wait for the UI. A single
            // reset stands for all row changes.
            DispatcherHelper.BeginInvokeOnUi(() =>
             {
                 CalculatedValues.NotifyReset();
                 OnPropertyChanged("CalculatedValuesCount");
             }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Заставляет вьюху выполнить перерисовку всей грида.
        /// </summary>
        public void NotifyOnIndicatorRecalculated()
        {
            RaiseCalculatedValuesChanged();
            // DataLoaded is still suppressed while a template is being applied.
            RaiseDataLoaded();
        }
        #endregion

        #region Event Raisers

        private void RaiseBeginApplyViewTemplate()
        {
            BeginApplyViewTemplate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// While a template is being applied, DataLoaded is suppressed so the view does not refresh
        /// on half-built columns. The flag is cleared at the end of LoadFromTemplateIfNeeded,
        /// whether or not a template was used.
        /// </summary>
        protected sealed override void RaiseDataLoaded()
        {
            if (_isApplyingTemplate)
            {
                return;
            }
            base.RaiseDataLoaded();
        }

        protected void RaiseColumnsCalculated()
        {
            // The sender is the list of available items, not this view model.
            ColumnsCalculated?.Invoke(GetAvailableColumns(), EventArgs.Empty);
        }

        protected void RaiseColumnsCreated()
        {
            ColumnsCreated?.Invoke(GetAvailableColumns(), EventArgs.Empty);
        }

        private void RaiseColumnFilterRemoved(ViewIndicatorItem item)
        {
            // The sender is the item's full abbreviation. A handler can cancel to skip the
            // template update. With no handler, the template is not updated here.
            var handler = ColumnFilterRemoved;
            if (handler == null)
            {
                return;
            }
            string fullAbbreviation = item.GetFullAbbreviation();
            var args = new CancelEventArgs(false);
            handler(fullAbbreviation, args);
            if (args.Cancel)
            {
                return;
            }
            UpdateTemplate();
        }

        private void CreatePresentationFields()
        {
            // Raises the event only when the active model has a view, passing the columns and the
            // view id.
            long? viewId = ActiveModel?.View.Id;
            if (!viewId.HasValue)
            {
                return;
            }
            var args = new ApplyViewTemplateEventArgs(GetAvailableColumns(), viewId.Value);
            EndApplyViewTemplate?.Invoke(this, args);
        }
        #endregion

        #region CanAddIndicator
        public override bool CanAddIndicator(ViewIndicator vi)
        {
            // Requires the indicator to be valid for this view and to have at least one
            // history-grid item.
            if (vi != null && vi.GetIsValidForView(this))
            {
                return vi.IndicatorItems.IsAny(x => IsItemVisible(x));
            }
            return false;
        }
        #endregion

        #region SetInfoBar

        public override void SetInfoBar()
        {
            if (ActiveModel == null)
            {
                return;
            }
            foreach (var indicator in ActiveModel.Indicators)
            {
                indicator.NotifyUIOnVisibilityChanged();
            }

            // Two sources feed the notifications: relevant but unlicensed indicators from the
            // view's stored list, and model indicators that are not valid for the current market,
            // duration and data support, each with its validation message.
            var notifications1 = ((IPredictiveView)ActiveModel.View).GetIndicators().Where(x => ViewIndicator.IsIndicatorRelevant(x) && !ViewIndicator.IsIndicatorLicensed(x))
                .Select(x => new NotificationInfo { Kind = NotificationType.Info, Title = x.Abbreviation + x.TranslatedName, Message = ResourceStrings.Lookup(209078) });

            var notifications2 = ActiveModel.Indicators.Where(x => !x.GetIsValidForView(this))
                .Select(x => new NotificationInfo { Kind = NotificationType.Info, Title = x.Indicator.Abbreviation + x.Indicator.TranslatedName, Message = ViewIndicator.GetIsValidErrorMessage(x.Indicator, ComplexMarket, DurationRange.Duration, HasPredictions, IsOpenInterestSupported, IsVolumeSupported) });

            // The cache is replaced as a whole before the two properties are notified.
            _notifications = notifications1.Union(notifications2).ToList();

            OnPropertyChangedEx(nameof(Notifications), nameof(HasNotification));
        }

        public IEnumerable<NotificationInfo> Notifications => _notifications;
        /// <summary>
        /// Also requires the application setting that shows missed-indicator warnings.
        /// </summary>
        public bool HasNotification => _notifications.IsAny() && ApplicationContext.Instance.ShowMissedIndicatorWarning;
        #endregion

        #region Helpers

        protected override bool IsItemVisible(ViewIndicatorItem item)
        {
            return item.IsHistoryGrid;
        }

        public override int GetIndicatorCount()
        {
            return Settings.Default.GridLookForwardPeriods;
        }
        #endregion

        #region Apply Template Methods

        public virtual void ReloadIndicators(bool fromTemplate)
        {
            // The base grid uses plain Column objects.
            ReloadIndicators<DataModel.Column>(fromTemplate);
        }
        protected void ReloadIndicators<A>(bool fromTemplate)
            where A : DataModel.Column
        {
            List<ViewIndicator> viewIndicators;
            // From a template, indicators are rebuilt from the view's stored list, licensed and
            // relevant ones only. Each item reuses the view column with the same full
            // abbreviation, or gets a new visible column placed one after the highest ordinal
            // among this indicator's items built so far.
            if (fromTemplate)
            {
                viewIndicators = new List<ViewIndicator>();
                var indicators = ((IPredictiveView)ActiveModel.View).GetIndicators().Where(x => ViewIndicator.IsIndicatorLicensed(x) && ViewIndicator.IsIndicatorRelevant(x)).ToList();
                foreach (var indicator in indicators)
                {
                    var viewIndicator = new ViewIndicator(indicator, null);

                    var viewIndicatorItems = new List<ViewIndicatorItem>();

                    var indicatorItems = indicator.GetIndicatorItems().Where(x => IsItemOfKind(x));

                    foreach (var indicatorItem in indicatorItems)
                    {
                        var viewIndicatorItem = new ViewIndicatorItem(indicatorItem, viewIndicator);

                        string fullAbbr = indicator.FullAbbreviation(indicatorItem);
                        Column column = (ActiveModel.View as DataModel.IGridView).GetColumn(fullAbbr);

                        if (column == null)
                        {
                            column = new DataModel.Column();
                            column.BeginConstructing();
                            column.IsVisible = true;
                            column.SeriesIndex = -1;
                            column.IsDescending = false;
                            column.OnlyAsSupplimentary = false;
                            column.SortOrder = -1;
                            column.ItemKey = indicator.FullAbbreviation(indicatorItem);
                            column.Ordinal = viewIndicatorItems.MaxOrDefault(x => ((Column)x.ViewModelObject).Ordinal) + 1;
                            column.EndConstructing();
                        }
                        if (column != null)
                        {
                            viewIndicatorItem.ViewModelObject = column;
                            viewIndicatorItem.InitActive(column.IsVisible);
                        }

                        viewIndicatorItems.Add(viewIndicatorItem);
                    }

                    viewIndicator.SetItems(viewIndicatorItems);
                    viewIndicators.Add(viewIndicator);
                }
            }
            else
            {
                // Without a template, the model's current indicators are reused as they are.
                viewIndicators = new List<ViewIndicator>(ActiveModel.Indicators);
            }

            foreach (var indicator in Indicators)
            {
                indicator.SetParent(null);
            }

            // Old parents are detached and the model is cleared before re-adding. Only indicators
            // with an item of this view kind come back, each with its IsActive handler reattached.
            ActiveModel.ClearIndicatorsAndItems();
            foreach (var indicator in viewIndicators.Where(x => IndicatorHelpers.HasItemOfKind(x, ActiveModel.ViewKind)))
            {
                indicator.SetParent(this);
                ActiveModel.AddIndicator(indicator, -1);
                foreach (var item in indicator.IndicatorItems)
                {
                    ActiveModel.AddOrUpdateIndicatorItem(item);
                    item.AssignIsActiveChangedHandler(OnItemIsActiveChanged);

                    // Inactive columns lose any filter, and the removal is announced.
                    if (item.ViewModelObject is Column col && !item.IsActive)
                    {
                        if (!String.IsNullOrEmpty(col.Filter))
                        {
                            col.Filter = string.Empty;
                            RaiseColumnFilterRemoved(item);
                        }
                    }
                }
            }
        }

        protected override void DisposeResources(bool disposing, bool unregister = true)
        {
            // The base resources are released first, then linked indicators are disconnected and
            // the list is emptied.
            base.DisposeResources(disposing, unregister);
            foreach (var indicator in linkedIndicators)
            {
                indicator.DisconnectFromView();
            }
            linkedIndicators.Clear();
        }
        #endregion

        #region Symbol, Duration and Ranges

        public override Task ReplaceSymbol(ViewSymbol symbol)
        {
            // Only HistoryGrid views take the new contract and symbol, raise resource-named
            // property changes and switch markers off. The base replacement runs in every case.
            if (ActiveModel?.View is HistoryGrid view)
            {
                Contract = new ViewContract(symbol);
                view.Symbol = symbol.Symbol;
                OnPropertyChangedEx(ResourceStrings.Lookup(96152), ResourceStrings.Lookup(105671), ResourceStrings.Lookup(96562));
                Messenger.Default.Send<MarkerKindChangedMessage>(new MarkerKindChangedMessage(ToggleState.Off));
            }
            return base.ReplaceSymbol(symbol);
        }

        protected override void UpdateLookForwardPeriods()
        {
            // Mirrors the base look-forward value into the bindable LookForward property.
            base.UpdateLookForwardPeriods();
            LookForward = LookForwardPeriods;
            OnPropertyChanged(nameof(LookForward));
        }

        protected override void OnDurationRangeChanged()
        {
            base.OnDurationRangeChanged();
            // Copies duration, look-forward and range from the base state. _barRange is written
            // directly so no background reconfiguration starts.
            LookForward = LookForwardPeriods;
            Duration = DurationRange.Duration;
            _barRange = DurationRange.Range.Description();
            OnPropertyChangedEx(nameof(LookForward), nameof(TextDuration), nameof(BarRange));
        }

        internal void UpdateRanges()
        {
            // Ranges are listed for Minute whatever the current duration. If the current range is
            // not in the list, the second entry is chosen, so the list needs at least two entries.
            List<BarRange> ranges = BarHelper.GetValidBarRanges(BarDuration.Minute);
            BarRanges = ranges.Select(x => x.Description()).ToArray();
            _barRange = DurationRange.Range.Description();
            if (!BarRanges.Contains(_barRange))
            {
                _barRange = BarRanges[1];
            }
            LookForward = durationRange.LookForward;
            OnPropertyChangedEx(nameof(BarRange), nameof(LookForward));
        }
        #endregion

        #region Binding to a View VM, Compare Template
        protected override void CompareViewWithTemplate(DataModel.Template template)
        {
            // Both the template's view and the model's view are copied, normalized, stripped of
            // invalid columns and renumbered. The view counts as dirty when the copies differ.
            HistoryGrid historyView = Model.View as HistoryGrid;            
            if (historyView != null)
            {
                var templateView = CreateResolvedView(template.GetTemplateView<HistoryGrid>());
                PrepareTemplateView(templateView);
                var modelView = CreateResolvedView(historyView);
                PrepareModelView(modelView);
                historyView.IsDirty = !modelView.Equals(templateView);
            }
        }

        private DataModel.HistoryGrid CreateResolvedView(DataModel.HistoryGrid source)
        {
            // Fills defaults so that unset values compare equal. Look-forward comes from the
            // settings, a None range becomes Day1 and a None duration becomes Minute. Dates are
            // kept only for Custom, so a preset range with computed dates compares as MinValue.
            DataModel.HistoryGrid retval = new DataModel.HistoryGrid();
            source.CopyTo(retval);

            var lookForward = retval.LookForwardPeriods;
            if (!lookForward.HasValue)
            {
                retval.LookForwardPeriods = ModelView.Properties.Settings.Default.GridLookForwardPeriods;
            }
            if (retval.Range == Shared.BarRange.None)
            {
                retval.Range = Shared.BarRange.Day1;
            }
            if (retval.Duration == BarDuration.None)
            {
                retval.Duration = BarDuration.Minute;
            }
            if (retval.Range != Shared.BarRange.Custom)
            {
                retval.DataBegin = DateTime.MinValue;
                retval.DataEnd = DateTime.MinValue;
            }
            return retval;
        }

        protected virtual bool IsValidItem(DataModel.IndicatorItem item)
        {
            // A null item is invalid. Otherwise the item must be valid for the history view.
            if (item == null)
            {
                return false;
            }

            return item.IsValidFor(ItemView.History);
        }

        private void RemoveIncorrectColumns(DataModel.IGridView view)
        {
            //Id колонок должно присутствовать в template.Id, иначе считаем индикатор удалённым со всеми его колонками
            var incorrectColumns = view.GetColumns().Where(x =>
            {
                // A column whose key does not resolve to a valid history item is removed from the
                // view.
                var found = BusinessServer.IndicatorManager.Instance.GetIndicatorByKey(x.ItemKey);
                return !IsValidItem(found?.Item2);
            });
            foreach (var incorrectColumn in incorrectColumns)
            {
                view.RemoveColumn(incorrectColumn);
            }
        }

        protected void PrepareTemplateView(DataModel.IGridView view)
        {
            RemoveIncorrectColumns(view);

            // Ordinals are renumbered from 0 in their current order, so gaps do not count as
            // differences. For example, 2, 5 and 9 become 0, 1 and 2.
            var originalColumns = view.GetColumns()
                       .OrderBy(x => x.Ordinal)
                       .ToList();

            //renumbering all columns' ordinals
            var ordinal = 0;
            foreach (var column in originalColumns)
            {
                column.Ordinal = ordinal++;
            }
        }

        protected void PrepareModelView(DataModel.IGridView view)
        {
            RemoveIncorrectColumns(view);

            // Columns are renumbered in the model's column order, and series index and sort order
            // are copied from the model. View columns with no match in the model keep their
            // ordinal.
            var modelColumns = GetColumns().ToList();
            var ordinal = 0;
            foreach (var modelColumn in modelColumns)
            {
                var column = view.GetColumn(modelColumn.ItemKey);
                if (column != null)
                {
                    column.SeriesIndex = modelColumn.SeriesIndex;
                    column.SortOrder = modelColumn.SortOrder;
                    //renumbering all columns' ordinals
                    column.Ordinal = ordinal++;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reports the same state as IsClosed.
        /// </summary>
        public bool IsDisposed => IsClosed;

        /// <summary>
        /// Futures carry open interest; other markets do not.
        /// </summary>
        private bool IsOpenInterestSupported => Symbol?.Market?.MarketType == MarketType.Future;
    }
}
