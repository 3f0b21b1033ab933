using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace ModelView.Models
{
    /// <summary>
    /// An indicator as the charts, grids and the indicator tree show it: a DataModel.Indicator, its
    /// ViewIndicatorItems, the view it is placed in, and the view state (active, changed,
    /// recalculate, custom data of the last calculation).
    /// </summary>
    internal class ViewIndicator : IChartIndicator, INotifyPropertyChanged, IWeakEventListener
    {
        private readonly Indicator _indicator;
        private readonly Dictionary<string, object> _customData = new Dictionary<string, object>();
        private IChartTab _viewModel;
        private bool _isChanged;
        private bool _isRecalculate;
        private bool _isUnavailable;
        private string _errorMessage;
        private bool _available = true;

        public event PropertyChangedEventHandler PropertyChanged;

        private event EventHandler IsActiveChanged;

        public ViewIndicator(Indicator indicator)
            : this(indicator, null)
        {
        }

        public ViewIndicator(IChartTab viewModel, Indicator indicator)
            : this(indicator, viewModel)
        {
        }

        /// <summary>
        /// Wraps the given indicator (not a copy) with a view item for each of its items.
        /// </summary>
        public ViewIndicator(Indicator indicator, IChartTab viewModel)
        {
            _indicator = indicator;
            _viewModel = viewModel;
            Listen();
            foreach (var item in indicator.GetIndicatorItems())
                IndicatorItems.Add(new ViewIndicatorItem(item, this));
        }

        /// <summary>
        /// A clone: a copy of the source's indicator, its items (state included), view and flags.
        /// </summary>
        public ViewIndicator(ViewIndicator source)
        {
            _indicator = new Indicator(source.Indicator);
            _viewModel = source._viewModel;
            Listen();
            CopyState(source);
        }

        #region Indicator

        public Indicator Indicator => _indicator;

        public ObservableCollection<ViewIndicatorItem> IndicatorItems { get; } = new ObservableCollection<ViewIndicatorItem>();

        /// <summary>
        /// The item with the given item abbreviation, or null.
        /// </summary>
        public ViewIndicatorItem this[string itemAbbreviation] => IndicatorItems.FirstOrDefault(i => i.Abbreviation == itemAbbreviation);

        public long Id => _indicator.Id;

        public long IndicatorId => _indicator.Id;

        /// <summary>
        /// The abbreviation with the copy id, which tells the copies of one indicator apart.
        /// </summary>
        public string Abbreviation => _indicator.FullAbbreviation();

        public string BaseAbbreviation => _indicator.BaseAbbreviation();

        public long AbbreviationHash => Abbreviation.GetHashCode();

        public long AbbreviationHashCode => AbbreviationHash;

        /// <summary>
        /// A hash of the abbreviation and a build stamp, so each build of a series gets its own key.
        /// </summary>
        public long AbbreviationHashExtra(string extra) => (Abbreviation + extra).GetHashCode();

        public static IEqualityComparer<ViewIndicator> AbbreviationHashComparer { get; } = new HashComparer();

        public string Name
        {
            get { return _indicator.Name; }
            set { _indicator.Name = value; }
        }

        public string Label
        {
            get { return string.IsNullOrEmpty(_indicator.Label) ? _indicator.Name : _indicator.Label; }
            set { _indicator.Label = value; }
        }

        public string Description
        {
            get { return _indicator.Description; }
            set { _indicator.Description = value; }
        }

        public string NodeDescription => _indicator.NodeDescription;

        /// <summary>
        /// The label (or name) with the parameter values filled in.
        /// </summary>
        public string TranslatedName => _indicator.TranslatedName;

        public IndicatorGroupType GroupType => _indicator.GroupType;

        public Region Region
        {
            get { return _indicator.Region; }
            set { _indicator.Region = value; }
        }

        public AxisType Axis
        {
            get { return _indicator.Axis; }
            set { _indicator.Axis = value; }
        }

        public bool GroupColumns => _indicator.GroupColumns;

        public bool ShowArrows
        {
            get { return _indicator.ShowArrows; }
            set { _indicator.ShowArrows = value; }
        }

        public bool ShowGridValues => _indicator.ShowGridValues;

        public PositionCriteria PositionCriteria
        {
            get { return _indicator.PositionCriteria; }
            set { _indicator.PositionCriteria = value; }
        }

        public double PositionX
        {
            get { return _indicator.PositionX; }
            set { _indicator.PositionX = value; }
        }

        public double PositionY
        {
            get { return _indicator.PositionY; }
            set { _indicator.PositionY = value; }
        }

        public SizeCriteria SizeCriteria
        {
            get { return _indicator.SizeCriteria; }
            set { _indicator.SizeCriteria = value; }
        }

        public bool InDashboard
        {
            get { return _indicator.InDashboard; }
            set { _indicator.InDashboard = value; }
        }

        public int DashboardOrder
        {
            get { return _indicator.DashboardOrder; }
            set { _indicator.DashboardOrder = value; }
        }

        public ConfirmationLines ConfirmationLines => _indicator.ConfirmationLines;

        public int LookbackPeriods => _indicator.LookbackPeriods;

        /// <summary>
        /// The bars the calculation needs before the first shown bar: the larger of the formula's
        /// lookback and the indicator's own.
        /// </summary>
        public int BarLookBackPeriods => CalculateIndicator.GetLookbackPeriods(_indicator);

        /// <summary>
        /// The look-forward bars the indicator projects into, or null when it projects none.
        /// </summary>
        public int? RecommendedLookForwardPeriods => CalculateIndicator.GetLookAheadRecommendedPeriod(_indicator);

        public int LookForwardPeriods => RecommendedLookForwardPeriods ?? 0;

        public bool IsACopy => !string.IsNullOrEmpty(_indicator.CopyId);

        public bool IsAISentiment => _indicator.IsAISentiment;

        public bool IsCandlestickPatterns => BaseAbbreviation.IsSame(IndicatorAbbreviations.CandlestickPatterns);

        public bool IsTTMSqueeze => BaseAbbreviation.IsSame(IndicatorAbbreviations.TTMSqueeze);

        /// <summary>
        /// The relative-performance indicator, which compares the market with an index.
        /// </summary>
        public bool IsIndexCompare => BaseAbbreviation.IsSame("PriceGainCmp");

        /// <summary>
        /// Swing indicators draw the swing highs (upper) or swing lows (lower) of their formula.
        /// </summary>
        public bool IsSwingIndicator => FormulaFunction.IsSame("SwingHighs");

        public bool IsSwingLowerIndicator => FormulaFunction.IsSame("SwingLows");

        private string FormulaFunction => _indicator.Formula.Split('(')[0].Trim();

        /// <summary>
        /// The name refresh requests and feature checks refer to the indicator by.
        /// </summary>
        public string PreferredName => _indicator.Name;

        /// <summary>
        /// Indicators whose values come from the data service, which a refresh calculates again.
        /// </summary>
        public bool Refreshable => _indicator.IsOnlineOnly || IsStrikePrice();

        public IndicatorType IndicatorType =>
            (IsIndexCompare ? IndicatorType.IsQuote : IndicatorType.None)
            | (_indicator.IsPredictive ? IndicatorType.IsPrediction : IndicatorType.None)
            | (BaseAbbreviation.IsSame(IndicatorAbbreviations.VolumeMomentumMeasure) ? IndicatorType.MagicVolumeIndicator : IndicatorType.None)
            | (IsStrikePrice() ? IndicatorType.StrikePriceCalculator : IndicatorType.None);

        /// <summary>
        /// The trend cross lines the indicator's parameters switch on.
        /// </summary>
        public bool ShowTrendCrossOver1 => _indicator.GetBooleanParameterValue(nameof(ShowTrendCrossOver1));

        public bool ShowTrendCrossOver2 => _indicator.GetBooleanParameterValue(nameof(ShowTrendCrossOver2));

        /// <summary>
        /// True while any item is included.
        /// </summary>
        public bool Include => IndicatorItems.Any(i => i.Include);

        /// <summary>
        /// The list results of the last calculation (signals, patterns), by key.
        /// </summary>
        public IReadOnlyDictionary<string, System.Collections.IList> SignalIndicatorItem =>
            _customData.Where(d => d.Value is System.Collections.IList).ToDictionary(d => d.Key, d => (System.Collections.IList)d.Value);

        /// <summary>
        /// A series' calculated values, attached to the series.
        /// </summary>
        public static readonly DependencyProperty CalculatedValuesProperty =
            DependencyProperty.RegisterAttached("CalculatedValues", typeof(object), typeof(ViewIndicator));

        /// <summary>
        /// Sets the include state of the items by series index (geometry 0, options 1, modifier 2,
        /// history 3, automation output 4, automation unit 5); option changes mark the indicator changed.
        /// </summary>
        public void Init(bool geometry, bool options, bool modifier, bool hasOptionChanges, bool history, bool automationOutput, bool automationUnit)
        {
            var includes = new[] { geometry, options, modifier, history, automationOutput, automationUnit };
            foreach (var item in IndicatorItems.Where(i => i.SeriesIndex >= 0 && i.SeriesIndex < includes.Length))
                item.Include = includes[item.SeriesIndex];
            if (hasOptionChanges)
                IsChanged = true;
        }

        public bool IsAICore() => _indicator.IsAICore();

        public bool IsAIMomentum() => _indicator.IsAIMomentum();

        public bool IsAIOutlook() => _indicator.IsAIOutlookGauge();

        public bool IsBullBear() => _indicator.IsBullBearGauge();

        public bool IsCoveredCall() => _indicator.IsCoveredCall();

        public bool IsEarlyDetection() => _indicator.IsEarlyDetection();

        public bool IsIVRankGauge() => _indicator.IsIVRankGauge();

        public bool IsMoneyFlow() => _indicator.IsMoneyFlow();

        public bool IsPredictedTrueRange() => _indicator.IsPredictedTrueRange();

        public bool IsSNRBounce() => _indicator.IsSNRBounce();

        public bool IsSeasonal() => _indicator.IsSeasonal();

        public bool IsSmartMoneyFinder() => _indicator.IsSmartMoneyFinder();

        public bool IsStrikePrice() => _indicator.IsStrikePrice();

        public bool HasGauge() => _indicator.HasGauge();

        public bool HasActiveGauge() => IndicatorItems.Any(i => i.IsGaugeItem && i.IsActive);

        /// <summary>
        /// An item gets a series or a column only while it is included.
        /// </summary>
        public bool IsItemValid(ViewIndicatorItem item) => item != null && item.Include;

        /// <summary>
        /// The indicator as the product database ships it.
        /// </summary>
        public Indicator GetFactoryDefault() => IndicatorManager.Instance.LoadFactoryDefaultIndicator(_indicator);

        #endregion

        #region Consensus columns

        /// <summary>
        /// A consensus indicator has one parameter per estimate column, each holding that
        /// column's date.
        /// </summary>
        public bool IsConsensus()
        {
            var parameters = _indicator.GetIndicatorParameters();
            return parameters.Count > 0 && parameters.All(p => ParseDate(p.ParameterValue).HasValue);
        }

        /// <summary>
        /// The date of parameter column <paramref name="column"/> (counted from one), or null.
        /// </summary>
        public DateTime? ParameterColumnDate(long column)
        {
            var parameters = _indicator.GetIndicatorParameters();
            return column >= 1 && column <= parameters.Count ? ParseDate(parameters[(int)column - 1].ParameterValue) : null;
        }

        public string FormatParameterColumnHeader(int column)
        {
            return ParameterColumnDate(column)?.ToShortDateString() ?? string.Empty;
        }

        private static DateTime? ParseDate(string value)
        {
            // A full date has at least eight characters; shorter numbers are plain parameter values.
            return value?.Length >= 8 && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        #endregion

        #region View

        /// <summary>
        /// The chart or grid the indicator is placed in; null while it is in none.
        /// </summary>
        public IChartTab ViewModel => _viewModel;

        public void SetParent(IChartTab viewModel)
        {
            if (_viewModel == viewModel)
                return;
            _viewModel = viewModel;
            NotifyPropertyChanged("_viewModel", nameof(ViewModel));
        }

        public void DisconnectFromView() => SetParent(null);

        public ViewIndicator Parent => this;

        public ViewIndicator GetViewIndicator() => this;

        /// <summary>
        /// A predictive indicator needs a view with predictions; outside a view any indicator is
        /// valid.
        /// </summary>
        public bool GetIsValidForView(IChartTab view) => view == null || !_indicator.IsPredictive || view.HasPredictions;

        /// <summary>
        /// True when every item is active, false when none is, null when some are.
        /// Setting true or false switches every item; null leaves them as they are.
        /// </summary>
        public bool? IsActive
        {
            get { return TriState(IndicatorItems); }
            set { SetActive(IndicatorItems, value); }
        }

        /// <summary>
        /// As IsActive, over the items that count for the active state (all items when none is
        /// marked).
        /// </summary>
        public bool? IsActiveEx
        {
            get { return TriState(ActiveStateItems()); }
            set { SetActive(ActiveStateItems(), value); }
        }

        public bool DisplayAsVisibility => IsActive != false;

        /// <summary>
        /// Shown while any of its items is active.
        /// </summary>
        public bool IsVisible => IsActive != false;

        public void AssignIsActiveChangedHandler(EventHandler handler)
        {
            if (IsActiveChanged?.GetInvocationList().Contains(handler) == true)
                return;
            IsActiveChanged += handler;
        }

        public void DeassignIsActiveChangedHandler(EventHandler handler)
        {
            IsActiveChanged -= handler;
        }

        internal void NotifyUIOnVisibilityChanged()
        {
            foreach (var item in IndicatorItems)
                item.NotifyPropertyChanged("IsActive", "IsVisible");
            NotifyPropertyChanged(nameof(IsActive), nameof(IsActiveEx), nameof(DisplayAsVisibility));
        }

        private List<ViewIndicatorItem> ActiveStateItems()
        {
            var items = IndicatorItems.Where(i => i.IsIncludedInActive).ToList();
            return items.Count > 0 ? items : IndicatorItems.ToList();
        }

        private static bool? TriState(IEnumerable<ViewIndicatorItem> items)
        {
            var states = items.Select(i => i.IsActive).ToList();
            if (!states.Contains(true))
                return false;
            return states.Contains(false) ? (bool?)null : true;
        }

        private void SetActive(IEnumerable<ViewIndicatorItem> items, bool? value)
        {
            foreach (var item in items.ToList())
                item.ResolveParentActive(value);
            NotifyPropertyChanged(nameof(IsActive), nameof(IsActiveEx), nameof(DisplayAsVisibility));
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region State

        public virtual bool IsChanged
        {
            get { return _isChanged; }
            set { SetField(ref _isChanged, value, nameof(IsChanged)); }
        }

        /// <summary>
        /// Set when a change needs the values calculated again.
        /// </summary>
        public bool IsRecalculate
        {
            get { return _isRecalculate; }
            set { SetField(ref _isRecalculate, value, nameof(IsRecalculate)); }
        }

        /// <summary>
        /// Set when the last calculation gave no usable values.
        /// </summary>
        public bool IsUnavailable
        {
            get { return _isUnavailable; }
            set { SetField(ref _isUnavailable, value, nameof(IsUnavailable)); }
        }

        /// <summary>
        /// False for an indicator the current scan hides; it stays in the list.
        /// </summary>
        public bool Available
        {
            get { return _available; }
            set { SetField(ref _available, value, nameof(Available)); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetField(ref _errorMessage, value, nameof(ErrorMessage)); }
        }

        public void AcceptChanges()
        {
            _indicator.AcceptChanges();
            IsChanged = false;
        }

        /// <summary>
        /// Extra results of the last calculation (pattern lists, strike prices, history), by key.
        /// </summary>
        public IReadOnlyDictionary<string, object> CustomData => _customData;

        public bool HasCustomData(string key) => key != null && _customData.ContainsKey(key);

        public object GetCustomData(string key) => key != null && _customData.TryGetValue(key, out var data) ? data : null;

        public void SetCustomData(string key, object data)
        {
            _customData[key] = data;
            NotifyPropertyChanged(nameof(CustomData));
        }

        public void CopyCustomData(ViewIndicator source)
        {
            foreach (var entry in source._customData)
                _customData[entry.Key] = entry.Value;
            NotifyPropertyChanged(nameof(CustomData));
        }

        #endregion

        #region Items and copies

        public void SetItems(IEnumerable<ViewIndicatorItem> items)
        {
            var list = items?.ToList() ?? new List<ViewIndicatorItem>();
            IndicatorItems.Clear();
            foreach (var item in list)
                IndicatorItems.Add(item);
            NotifyPropertyChanged("_indicatorItems", nameof(IndicatorItems), nameof(IsActive));
        }

        /// <summary>
        /// Takes over the source's settings and items into this indicator, so references to this
        /// instance and to its DataModel.Indicator stay valid.
        /// </summary>
        public virtual void Copy(ViewIndicator source)
        {
            _indicator.Copy(new Indicator(source.Indicator));
            CopyState(source);
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Items are rebuilt on this indicator's own items, matched by abbreviation, and take over
        /// the source items' state; the source's custom data and flags are copied too.
        /// </summary>
        private void CopyState(ViewIndicator source)
        {
            var dataItems = _indicator.GetIndicatorItems();
            var items = new List<ViewIndicatorItem>();
            foreach (var sourceItem in source.IndicatorItems)
            {
                var dataItem = dataItems.FirstOrDefault(i => i.Abbreviation == sourceItem.IndicatorItem.Abbreviation);
                if (dataItem == null)
                    continue;
                var item = new ViewIndicatorItem(dataItem, this);
                item.IncludeDefault = sourceItem.IncludeDefault;
                item.CopyIsActive(sourceItem);
                item.ViewModelObject = sourceItem.ViewModelObject;
                items.Add(item);
            }
            SetItems(items);
            _customData.Clear();
            CopyCustomData(source);
            _isChanged = source._isChanged;
            _isRecalculate = source._isRecalculate;
            _isUnavailable = source._isUnavailable;
            _errorMessage = source._errorMessage;
            _available = source._available;
        }

        /// <summary>
        /// A new copy of the source indicator, with the next free copy id and a label not in
        /// <paramref name="labelsPresent"/>.
        /// </summary>
        public static ViewIndicator CreateIndicatorCopy(ViewIndicator source, string[] labelsPresent)
        {
            var copy = new Indicator(source.Indicator);
            var usedCopyIds = IndicatorManager.Instance.GetIndicators()
                .Where(i => i.Id == copy.Id && !string.IsNullOrEmpty(i.CopyId))
                .Select(i => int.TryParse(i.CopyId, out var n) ? n : 0);
            copy.CopyId = (usedCopyIds.DefaultIfEmpty(0).Max() + 1).ToString(CultureInfo.InvariantCulture);
            var baseLabel = source.Label;
            var number = 2;
            while (labelsPresent?.Contains($"{baseLabel} {number}") == true)
                number++;
            copy.Label = $"{baseLabel} {number}";
            return new ViewIndicator(copy);
        }

        #endregion

        #region Licensing and catalogue

        /// <summary>
        /// An indicator with a licence code needs that feature in the licence; one without is free.
        /// </summary>
        public static bool IsIndicatorLicensed(Indicator indicator)
        {
            return indicator != null && (string.IsNullOrWhiteSpace(indicator.LicenseCode) || Slps.License.IsFeatureValid(indicator.LicenseCode.Trim()));
        }

        public static bool IsIndicatorLicensed(ViewIndicator indicator) => IsIndicatorLicensed(indicator?.Indicator);

        /// <summary>
        /// The key that adds the indicator in a view of the kind. The data layer keeps hot keys for
        /// templates only (TemplateBase.HotKey); catalogue indicators carry none, so this is null.
        /// </summary>
        public static string GetHotKey(string abbreviation, ViewKind kind)
        {
            return null;
        }

        /// <summary>
        /// The name with the number of the catalogue's copies of the indicator, when it has copies.
        /// </summary>
        public static string GetIndicatorCopyLabel(long indicatorId, string name)
        {
            var copies = IndicatorManager.Instance.GetIndicators().Count(i => i.Id == indicatorId && !string.IsNullOrEmpty(i.CopyId));
            return copies == 0 ? name : $"{name} ({copies})";
        }

        /// <summary>
        /// The message telling why the indicator cannot be shown for the market and duration. Its
        /// texts are in the program's string table, which is not in the sources, so it reads empty.
        /// </summary>
        public static string GetIsValidErrorMessage(Indicator indicator, ComplexMarket market, BarDuration duration, bool hasPredictions, bool isOpenInterestSupported, bool isVolumeSupported)
        {
            return string.Empty;
        }

        /// <summary>
        /// A group is licensed when the catalogue holds a licensed indicator of that group.
        /// </summary>
        public static bool IsIndicatorGroupLicensed(IndicatorGroupType groupType)
        {
            return IndicatorManager.Instance.GetIndicatorsByGroupType(groupType).Any(IsIndicatorLicensed);
        }

        /// <summary>
        /// An indicator of a view or template counts only while the catalogue still holds it.
        /// </summary>
        public static bool IsIndicatorRelevant(Indicator indicator)
        {
            return indicator != null && IndicatorManager.Instance.GetIndicator(indicator.Abbreviation, indicator.CopyId) != null;
        }

        /// <summary>
        /// The groups the indicator tree shows, in display order.
        /// </summary>
        public static IEnumerable<IndicatorGroupType> GetGroupsForPresentation()
        {
            return IndicatorGroupTypesOrdered.Get().Where(g => g != IndicatorGroupType.None);
        }

        #endregion

        #region Notification

        internal void NotifyPropertyChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Changes of the wrapped indicator are raised again under the same names.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            NotifyPropertyChanged(((PropertyChangedEventArgs)e).PropertyName);
            return true;
        }

        private void Listen()
        {
            PropertyChangedEventManager.AddListener(_indicator, this, string.Empty);
        }

        private void SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            NotifyPropertyChanged(propertyName);
        }

        #endregion

        public override string ToString() => $"{GetType()} = {Abbreviation}, {IsActive}";

        private sealed class HashComparer : IEqualityComparer<ViewIndicator>
        {
            public bool Equals(ViewIndicator a, ViewIndicator b) => ReferenceEquals(a, b) || (a != null && b != null && a.AbbreviationHash == b.AbbreviationHash);

            public int GetHashCode(ViewIndicator indicator) => indicator.AbbreviationHash.GetHashCode();
        }
    }
}
