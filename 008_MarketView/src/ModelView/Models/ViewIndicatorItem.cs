/*
 * Wraps one stored IndicatorItem for display in a chart, history grid or IntelliScan view. It
 * pairs the item with the Line or Column entity that draws it and with its owning ViewIndicator,
 * and most members pass straight through to one of those. The active state is kept here and copied
 * onto the entity's visibility, then announced through PropertyChanged, the private
 * IsActiveChanged event and the parent's own notifications. Changes on the IndicatorItem reach
 * this wrapper through the WPF weak event manager and are raised again under the same property
 * name. ConvertValue picks display text for raw cell values by item or parent abbreviation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Utility;
using Utility.Helpers;
using ModelView.ViewModels;
using MarketView;
using DataModel;
using Shared;
using TaldaDex.Code;
using TOData = Shared.TODataService;

namespace ModelView.Models
{
    /// <summary>
    ///     Container for ViewIndicator objects
    /// </summary>
    internal sealed class ViewIndicatorItem : IChartIndicator, INotifyPropertyChanged, IWeakEventListener
    {
        #region Private Members

        /// <summary>
        /// The chosen active state; IsActive also weighs Include and parent checks, so this can be
        /// true while IsActive reports false.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Set by SetIndicatorItemParent or Copy and may stay null; Parent then looks the indicator
        /// up on demand through GetParent.
        /// </summary>
        private ViewIndicator _parent;
        /// <summary>
        /// What Include reports while IndicatorItem.Include holds no explicit value.
        /// </summary>
        private bool includeDefault = true;
        /// <summary>
        /// Cached title hash; zero means not yet computed, so AbbreviationHash fills it on its
        /// first read.
        /// </summary>
        private long _itemHash;

        #endregion

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region IWeakEventListener Implementation

        /// <summary>
        /// Receives events from the centralized event manager.
        /// </summary>
        /// <param name="managerType">The type of the System.Windows.WeakEventManager calling this method.</param>
        /// <param name="sender">Object that originated the event.</param>
        /// <param name="e">Event data.</param>
        /// <returns>
        /// true if the listener handled the event. It is considered an error by the System.Windows.WeakEventManager
        /// handling in WPF to register a listener for an event that the listener does not handle. Regardless, the method
        /// should return false if it receives an event that it does not recognize or handle.
        /// </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The constructors register only with PropertyChangedEventManager, so every event
            // arriving here carries PropertyChangedEventArgs; the same name is raised again so
            // bindings on this wrapper see the change.
            NotifyPropertyChanged(((PropertyChangedEventArgs)e).PropertyName);
            return true;
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Builds an item drawn as a chart line; its active state starts from the line's current
        /// visibility.
        /// </summary>
        public ViewIndicatorItem(IndicatorItem item, Line line, ViewIndicator parent)
        {
            IndicatorItem = item;
            // The parent must be set before Initialize, which reads it; this also stamps the
            // item's IndicatorId and precomputes its hash.
            SetIndicatorItemParent(parent);
            _isActive = line.IsVisible;
            ViewModelObject = line;

            // An empty property name subscribes to every property of the IndicatorItem, and the
            // weak listener keeps the IndicatorItem from holding this wrapper alive.
            PropertyChangedEventManager.AddListener(IndicatorItem, this, string.Empty);
            Initialize();
        }

        /// <summary>
        /// Same as the line constructor, but the active state starts from the column's visibility.
        /// </summary>
        public ViewIndicatorItem(IndicatorItem item, Column column, ViewIndicator parent)
        {
            IndicatorItem = item;
            SetIndicatorItemParent(parent);
            _isActive = column.IsVisible;
            ViewModelObject = column;

            PropertyChangedEventManager.AddListener(IndicatorItem, this, string.Empty);
            Initialize();
        }

        /// <summary>
        /// Builds an item with no entity: ViewModelObject stays null and the active state stays
        /// false until InitActive, ResolveParentActive or the IsActive setter changes it.
        /// </summary>
        public ViewIndicatorItem(IndicatorItem item, ViewIndicator parent)
        {
            IndicatorItem = item;
            SetIndicatorItemParent(parent);

            PropertyChangedEventManager.AddListener(IndicatorItem, this, string.Empty);
            Initialize();
        }

        /// <summary>
        /// Returns early when there is no parent or its base abbreviation is empty, so items built
        /// without a parent skip these checks.
        /// </summary>
        private void Initialize()
        {
            if (string.IsNullOrEmpty(_parent?.BaseAbbreviation))
                return;

            if (_parent.IsConsensus())
            {
                // Consensus items keep the date of the parameter column one past their Id in Tag;
                // item Id 0 reads column 1, Id 2 reads column 3.
                var estimateDate = _parent.ParameterColumnDate(Id + 1);
                Tag = estimateDate;
            }
            else if (_parent.IsAICore())
            {
                switch (IndicatorItem.Id)
                {
                    case 4:
                        // Only items currently included are checked, so this step can switch
                        // Include off but never back on.
                        if (Include)
                        {
                            var coreProbability = BusinessServer.IndicatorManager.Instance.GetIndicator(IndicatorGroupType.AICore, ResourceStrings.Lookup(110372), null);
                            // Assigning Include stores null when the result equals IncludeDefault
                            // and also notifies the parent.
                            Include = ViewIndicator.IsIndicatorLicensed(coreProbability);
                        }
                        break;

                    case 5:
                        if (Include)
                        {
                            var coreProbability = BusinessServer.IndicatorManager.Instance.GetIndicator(IndicatorGroupType.AICore, ResourceStrings.Lookup(110381), null);
                            Include = ViewIndicator.IsIndicatorLicensed(coreProbability);
                        }
                        break;
                }
            }
        }

        #endregion


        #region IndicatorItem Exposure

        /// <summary>
        /// Goes through Parent, which may search for the owning indicator when none has been set.
        /// </summary>
        public AxisType Axis => Parent.Axis;

        /// <summary>
        /// The chart region the item is drawn in: its indicator's.
        /// </summary>
        public Region Region => Parent?.Region ?? Region.None;

        #region IsActive (SelectedState)

        /// <summary>
        /// Example: with _isActive and Include both true, a ChartViewModel2 that has a Duration and
        /// a parent with a gauge, only items listed in IsGaugeItem stay active. Without a parent,
        /// only the first check applies.
        /// </summary>
        public bool IsActive
        {
            get {
                if (!_isActive || !Include)
                    return false;

                if (_parent != null) {
                    if (!_parent.GetIsValidForView(_parent.ViewModel))
                        return false;

                    var vm = _parent.ViewModel as ChartViewModel2;
                    if (vm?.Duration != null)
                        if (_parent.HasGauge())
                            if (!IsGaugeItem)
                                return false;
                }

                return true;
            }

            // Order: store the flag, copy it onto the Line or Column, raise IsActiveChanged, then
            // notify this item's and the parent's bindings.
            set { 
                if (_isActive != value) {
                    _isActive = value;
                    ResolveVisible();
                    OnIsActiveChanged();
                    NotifyUIOnVisibilityChanged();
                }
            }
        }

        /// <summary>
        /// Private so subscribers go through Assign and Deassign, which keep at most one
        /// subscription per handler.
        /// </summary>
        private event EventHandler IsActiveChanged;

        /// <summary>
        /// Assigns the is active changed handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AssignIsActiveChangedHandler(EventHandler handler)
        {
            // An already subscribed handler is skipped, so repeated assignment never makes it run
            // twice.
            if (IsActiveChanged?.GetInvocationList().Contains(handler) == true)
                return;
            IsActiveChanged += handler;
        }

        /// <summary>
        /// Deassigns the is active changed handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void DeassignIsActiveChangedHandler(EventHandler handler)
        {
            // Removes the handler only when it is currently subscribed.
            if (IsActiveChanged?.GetInvocationList().Contains(handler) != true)
                return;
            IsActiveChanged -= handler;
        }

        /// <summary>
        /// Raises the <see cref="E:IsActiveChanged" /> event.
        /// </summary>
        protected void OnIsActiveChanged()
        {
            if (IsActiveChanged == null)
                return;

            IsActiveChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the entity's own visibility rather than _isActive, and reports false when there is
        /// no Line or Column.
        /// </summary>
        public bool IsVisible //ViewIndicatorItem
        {
            get {
                var line = ViewModelObject as Line;
                if (line != null)
                    return line.IsVisible;

                var column = ViewModelObject as Column;
                return column?.IsVisible ?? false;
            }
        }

        #endregion


        /// <summary>
        /// May perform a lookup on first use; see GetParent.
        /// </summary>
        public ViewIndicator Parent => GetParent();
        public Entity ViewModelObject { get; set; }

        /// <summary>
        /// The item's line or column.
        /// </summary>
        public Entity Entity => ViewModelObject;

        /// <summary>
        /// The item's line while it is a chart item; null otherwise.
        /// </summary>
        public Line Chart => IsChart ? ViewModelObject as Line : null;

        /// <summary>
        /// The item's column while it is an IntelliScan item; null otherwise.
        /// </summary>
        public Column IntelliScanGrid => IsIntelliscan ? ViewModelObject as Column : null;

        /// <summary>
        /// Unlike IntelliScanGrid, returns the column whatever the item's view flags say.
        /// </summary>
        public Column Column => ViewModelObject as Column;

        /// <summary>
        /// The key of the item's line and columns.
        /// </summary>
        public string ItemKey => GetIndicatorItemKey();

        /// <summary>
        /// The line holds the item's chart style; other items are plain values.
        /// </summary>
        public DataModel.IndicatorItemType Type => ViewModelObject is Line ? DataModel.IndicatorItemType.LineContainer : DataModel.IndicatorItemType.Value;

        /// <summary>
        /// The stored item type (EditAsType).
        /// </summary>
        public string IndicatorType => IndicatorItem.EditAsType;

        /// <summary>
        /// The name the item's values are known by outside the view.
        /// </summary>
        public string APIName => IndicatorItem.Name;

        /// <summary>
        /// The first letter of the abbreviation, which tells the X and Y curves of an item pair apart.
        /// </summary>
        public string CurvePrefix => string.IsNullOrEmpty(Abbreviation) ? string.Empty : Abbreviation.Substring(0, 1);

        /// <summary>
        /// Same value as IsActive, exposed under another name.
        /// </summary>
        public bool IsChecked => IsActive;

        /// <summary>
        /// An active chart item, which the price axis has to make room for.
        /// </summary>
        public bool IsUsed => IsActive && IsChart;

        /// <summary>
        /// Mirrors Include as a nullable value.
        /// </summary>
        public bool? CanShow => Include;

        /// <summary>
        /// An included history-grid item, which gets a column.
        /// </summary>
        public bool IsShow => Include && IsHistoryGrid;

        /// <summary>
        /// The call side of an options pair.
        /// </summary>
        public bool? IsCall => Abbreviation?.IndexOf("Call", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// An item with a constant value draws a level line at that value.
        /// </summary>
        public bool IsReferencingCustomLevels => !float.IsNaN(ConstantValue) && ConstantValue != 0f;

        /// <summary>
        /// Another name for IsReferencingCustomLevels.
        /// </summary>
        public bool IsCustomLineReferencing => IsReferencingCustomLevels;

        /// <summary>
        /// An item of a pivot indicator: its values are pivot levels, labelled on the price axis.
        /// </summary>
        public bool IsReferencingPivotLevels => Parent?.GroupType == IndicatorGroupType.Pivots;

        /// <summary>
        /// The summary lines the item's grid column shows; NaN for none. The data layer keeps no
        /// such count for an item, so the column's own SummaryLines stays.
        /// </summary>
        public double MaxLines => double.NaN;

        /// <summary>
        /// Null means FormatString falls back to a format derived from the display factor.
        /// </summary>
        private string _formatString;

        /// <summary>
        /// The number format of the item's values; by default as many decimals as its display factor.
        /// </summary>
        public string FormatString
        {
            get { return _formatString ?? DefaultFormatString(Format); }
            set { _formatString = value; }
        }

        /// <summary>
        /// Example: a comparable factor whose Precision() is 5 gives 2 decimals, "0.##";
        /// Precision() 3 gives 0 and so "0"; a factor not comparable by precision always gets
        /// "0.##".
        /// </summary>
        private static string DefaultFormatString(DisplayFactor format)
        {
            var decimals = format.IsComparableByPrecision() ? format.Precision() - 3 : 2;
            return decimals > 0 ? "0." + new string('#', decimals) : "0";
        }

        /// <summary>
        /// A null full abbreviation caches -1. If SetIndicatorItemParent ran first, its
        /// parent-aware title hash is returned instead. A genuine hash of 0 is recomputed on every
        /// read.
        /// </summary>
        public long AbbreviationHash {
            get {
                return _itemHash == 0L ? (_itemHash = GetFullAbbreviation()?.GetHashCode() ?? -1) : _itemHash;
            }
        }

        /// <summary>
        /// Not cached: hashes the full abbreviation with the parameter added, or gives -1 when
        /// there is no abbreviation.
        /// </summary>
        public long GetParametrizedAbbreviationHash(string parameter)
        {
            var abbreviation = GetFullAbbreviation();
            return abbreviation?.AddParameter(parameter).GetHashCode() ?? -1;
        }

        public long Id => IndicatorItem.Id;

        public IndicatorItem IndicatorItem { get; private set; }
        /// <summary>
        /// Set only by Initialize, and only for consensus items.
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// Goes through Parent, so it may trigger a lookup.
        /// </summary>
        public long IndicatorId => Parent.Id;

        public float ConstantValue {
            get { return IndicatorItem.ConstantValue; }
            set { IndicatorItem.ConstantValue = value; }
        }

        public DisplayFactor Format {
            get { return IndicatorItem.Format; }
            set { IndicatorItem.Format = value; }
        }

        public string Name {
            get { return IndicatorItem.Name; }
            set { IndicatorItem.Name = value; }
        }

        public bool IncludeDefault {
            get { return includeDefault; }
            set { includeDefault = value; }
        }

        /// <summary>
        /// Three-state storage: null means "use IncludeDefault". The setter keeps only deviations.
        /// Example with the default true: setting false stores false, and setting true stores null
        /// again. The parent is then told its "_viewModel" changed.
        /// </summary>
        public bool Include {
            get {
                var value = IndicatorItem.Include;
                return value == null ? IncludeDefault : value.Value;
            }

            set {
                if (value == IncludeDefault)
                    IndicatorItem.Include = null;
                else
                    IndicatorItem.Include = value;

                _parent.NotifyPropertyChanged("_viewModel");
            }
        }

        public string EditAsType {
            get { return IndicatorItem.EditAsType; }
            set { IndicatorItem.EditAsType = value; }
        }

        public string Abbreviation => IndicatorItem.Abbreviation;
        /// <summary>
        /// Returns the same stored abbreviation as Abbreviation.
        /// </summary>
        public string BaseAbbreviation => IndicatorItem.Abbreviation;

        /// <summary>
        /// Reading applies ProcessLabel to the stored text; writing stores raw text, so a value
        /// read back may differ from the one written.
        /// </summary>
        public string Heading {
            get { return ProcessLabel(IndicatorItem.Heading); }
            set { IndicatorItem.Heading = value; }
        }

        /// <summary>
        /// Only a processed heading containing "##" is forced, with its macros replaced using 1;
        /// otherwise null, so GetHeading falls back to the heading itself.
        /// </summary>
        public string GetForcedHeading() => Heading?.Contains("##") == true ? Heading.ReplaceMacros(1) : (string)null;

        public string GetHeading() => GetForcedHeading() ?? Heading;
        
        /// <summary>
        /// Finds the heading of the item with the same abbreviation in the parent's factory
        /// default; null if any step yields nothing.
        /// </summary>
        internal string GetDefaultHeading() => Parent?.GetFactoryDefault()?.GetIndicatorItems()?.FirstOrDefault(ii => ii.Abbreviation == BaseAbbreviation)?.Heading;

        public long Flags {
            get { return IndicatorItem.Flags; }
            set { IndicatorItem.Flags = value; }
        }

        public int SeriesIndex {
            get { return IndicatorItem.SeriesIndex; }
            set { IndicatorItem.SeriesIndex = value; }
        }

        public string Label {
            get { return ProcessLabel(IndicatorItem.Label); }
            set { IndicatorItem.Label = value; }
        }
        /// <summary>
        /// The "h8" item shows its raw name in menus, and every other item shows its processed
        /// Label.
        /// </summary>
        public string IndicatorMenuLabel => IndicatorItem.Name == "h8" ? IndicatorItem.Name : Label;

        public long Ordinal {
            get { return IndicatorItem.Ordinal; }
            set { IndicatorItem.Ordinal = value; }
        }

        public bool IsChart => IndicatorItem.IsChart;

        public bool IsHistoryGrid => IndicatorItem.IsHistoryGrid;
        
        public bool IsIntelliscan => IndicatorItem.IsIntelliscan;

        public bool IsFixedColumn => IndicatorItem.IsFixedColumn;

        public bool IsPredictive => IndicatorItem.IsPredictive;

        /// <summary>
        /// Read straight from _parent.
        /// </summary>
        public IChartTab ViewModel => _parent.ViewModel;
        
        /// <summary>
        /// Placement is shared with the parent, so every item of one indicator reads and writes the
        /// same values; this one alone tolerates a missing parent.
        /// </summary>
        public PositionCriteria PositionCriteria {
            get {
                return _parent?.PositionCriteria ?? PositionCriteria.Undefined;
            }

            set {
                if (_parent != null)
                    _parent.PositionCriteria = value;
            }
        }

        public double PositionX {
            get { return _parent.PositionX; } set { _parent.PositionX = value; }
        }

        public double PositionY {
            get { return _parent.PositionY; } set { _parent.PositionY = value; }
        }
        
        public System.Collections.ObjectModel.ObservableCollection<ViewIndicatorItem> IndicatorItems => null;

        public bool ShowArrows {
            get { return _parent.ShowArrows; }
            set { _parent.ShowArrows = value; }
        }

        public SizeCriteria SizeCriteria {
            get { return _parent.SizeCriteria; }
            set { _parent.SizeCriteria = value; }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Applies a state pushed down from the parent. Null or an unchanged value does nothing.
        /// Unlike the IsActive setter, property notifications come before IsActiveChanged, and the
        /// parent itself is not notified.
        /// </summary>
        public void ResolveParentActive(bool? state)
        {
            if (state.HasValue && _isActive != state.Value) {
                _isActive = state.Value;
                ResolveVisible();
                NotifyPropertyChanged("IsActive");
                NotifyPropertyChanged("IsVisible");
                OnIsActiveChanged();
            }
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}, {2}, {3}", GetType(), Abbreviation, IsActive, IsVisible);
        }

        /// <summary>
        /// Sets the flag only; the entity's visibility and all events are left untouched.
        /// </summary>
        public void InitActive(bool value)
        {
            _isActive = value;
        }
        
        /// <summary>
        /// Copies the IndicatorItem and the Line or Column into new objects but shares the parent.
        /// Initialize runs again, so Tag and the licence checks are worked out for the copy.
        /// </summary>
        public void Copy(ViewIndicatorItem source)
        {
            IndicatorItem = new IndicatorItem(source.IndicatorItem);
            _parent = source._parent;
            _isActive = source._isActive;
            CopyViewModelObject(source.ViewModelObject);
            Initialize();
        }


        /// <summary>
        /// A null indicator clears _parent but leaves IndicatorId and the cached hash as they were.
        /// </summary>
        internal void SetIndicatorItemParent(ViewIndicator indicator)
        {
            if ((_parent = indicator) != null) {
                IndicatorItem.IndicatorId = _parent.Indicator.Id;
                // Hashes the parent-aware title so that AbbreviationHash returns it instead of
                // hashing GetFullAbbreviation.
                _itemHash = IndicatorHelpers.GetItemTitle(_parent, IndicatorItem).GetHashCode();
            }
        }

        /// <summary>
        /// Maps a view kind to the matching item flag; any other kind gives false.
        /// </summary>
        public bool IsItemView(ViewKind viewKind)
        {
            switch (viewKind) {
                case ViewKind.Chart: return IsChart;
                case ViewKind.Grid: return IsHistoryGrid;
                case ViewKind.IntelliScan: return IsIntelliscan;
                default: return false;
            }
        }

        /// <summary>
        /// Reads the boxed value as a float and uses it as DateTime ticks. Any failure, such as a
        /// non-float value or out-of-range ticks, gives an empty string.
        /// </summary>
        static string TicksToDate(object value)
        {
            try {
                return new DateTime((long)(float)value).ToString();
            } catch (Exception) {
                return string.Empty;
            }
        }
        /// <summary>
        /// The converter for the text representation of the value of the cell.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public object ConvertValue(object value)
        {
            try {
                // These abbreviations return the raw value before any other rule, NaN included.
                if (ValueHelper.In(BaseAbbreviation, "O7", "I0", "P6", "v1", "v0", "v2", "v3", "m9", "m8", "p0", "p1", "p2", "e6", "e7", "e8", "e9", "o6", "o7")) {
                    return value;
                }

                // Under a "J2" parent, "J2_5" maps -1 to "Weak", 1 to "Strong" and anything else
                // to an empty string. Other "J2" items go on to the list below, which also holds
                // "J2", and come back raw.
                if (Parent?.BaseAbbreviation == "J2") {
                    var val = (float)value;
                    if (Abbreviation == "J2_5") {
                        if (val == -1)
                            return "Weak";
                        else if (val == 1)
                            return "Strong";
                        else return string.Empty;
                    }
                }

                // The float is truncated to an int and read as an OptionsStrategy: NaN gives an
                // empty string, None gives "-", and any other strategy gives its display name.
                if (Parent?.BaseAbbreviation == "ot") {
                    if (Abbreviation == "ot_7") {
                        var val = (float)value;
                        if (float.IsNaN(val))
                            return string.Empty;

                        var strategy = (TOData.OptionsStrategy)(int)val;
                        if (strategy == TOData.OptionsStrategy.None)
                            return "-";
                        else
                            return StrategyOption.GetStrategyDisplayName(strategy);
                    }
                }

                // Every item under one of these parents returns its raw value.
                if (Parent?.BaseAbbreviation.In("am", "ho", "cf", "md", "sp", "fp", "up", "he", "hd", "pl", "J2", "mq", ResourceStrings.Lookup(110381), "l0", "lu", "lh", "ov", "w8", "w9", "bn") == true) {
                    return value;
                }

                // A value that is not a float is treated as 0 before the EearningTOD description
                // is taken; other items of this parent come back raw.
                if (Parent?.BaseAbbreviation == "H7") {
                    if (ValueHelper.In(BaseAbbreviation, "h7_1")) {
                        return ((EearningTOD)(value as float? ?? 0)).Description();
                    }
                    else {
                        return value;
                    }
                }

                // A non-float value also yields NaN here, so anything that is not a float is
                // replaced by 0f from this point on.
                if (float.IsNaN((value as float?) ?? float.NaN)) {
                    value = 0f;
                }

                //date
                if (ValueHelper.In(Abbreviation, "E2", "n2_3", "n4", "n5_1", "n6_3", "n7" )) {
                    return TicksToDate(value);
                }

                switch (Abbreviation) {
                    //number
                    case "e0_1":
                    case "C4":
                    case "C5":
                    case "e6_3":
                        // Truncates toward zero, so 3.7 gives "3"; a failure is logged and returns
                        // the integer 0 rather than text.
                        try {
                            var number = (int)(float)value;
                            return number.ToString();
                        } catch (Exception ex) {
                            LogManager.ReportHandled(ex, string.Empty);
                            return 0;
                        }

                    //text
                    case "d9":
                    case "d8":
                        // Only exactly 0 reads "Long", so a NaN that was turned into 0 also shows
                        // "Long".
                        return  (float)value == 0 ? "Long" : "Short";

                    //text
                    case "+":
                        // Only the sign matters: any positive value is up, any negative one is
                        // down, and zero is no call.
                        var val = (float)value;
                        if (val > 0)
                            return UiStrings.NeuralIndexUp;
                        else if (val < 0)
                            return UiStrings.NeuralIndexDown;
                        else
                            return UiStrings.NeuralIndexNoCall;

                    //text
                    case "%P":
                        // Convert.ToInt32 rounds to the nearest integer, so 0.4 gives 0 and "Down"
                        // while 0.6 gives 1 and "Up".
                        return Convert.ToInt32(value) > 0 ? "Up" : "Down";

                    //text
                    case "n0_2":
                        // Codes ±1 and ±2 map to four texts, and every other code gives "N/A".
                        switch (Convert.ToInt32(value)) {
                            case 1:
                                return "Up";
                            case 2:
                                return "+Up";
                            case -1:
                                return "Down";
                            case -2:
                                return "-Down";
                            default:
                                return "N/A";
                        }

                    //text
                    case "n0_3":
                    case "d7":
                    case "n0":
                    case "n6":
                    case "z8": {
                        // Up and FreshUp share one text, as do Down and FreshDown; any value
                        // outside the enum gives "N/A".
                        switch ((TrendDirection) Convert.ToInt32(value)) {
                            case TrendDirection.None:
                                return UiStrings.DirectionFlat;
                            case TrendDirection.Up:
                            case TrendDirection.FreshUp:
                                return UiStrings.DirectionUp;
                            case TrendDirection.Down:
                            case TrendDirection.FreshDown:
                                return UiStrings.DirectionDown;
                            default:
                                return "N/A";
                        }
                    }
                    //text
                    case "n2_4":
                    case "n8_7":
                        // Only -1, 0 and 1 are named; every other code gives "N/A".
                        switch (Convert.ToInt32(value)) {
                            case -1:
                                return "Weak";
                            case 0:
                                return "None";
                            case 1:
                                return "Strong";
                            default:
                                return "N/A";
                        }

                    //text
                    case "n6_5": {
                        // The four PRangeTrend values each have their own text, and anything else
                        // gives "N/A".
                        switch ((PRangeTrend) Convert.ToInt32(value)) {
                            case PRangeTrend.None:
                                return UiStrings.PRangeTrendNone;
                            case PRangeTrend.Up:
                                return UiStrings.PRangeTrendUp;
                            case PRangeTrend.Down:
                                return UiStrings.PRangeTrendDown;
                            case PRangeTrend.Both:
                                return UiStrings.PRangeTrendBoth;
                            default:
                                return "N/A";
                        }
                    }

                    //text
                    case "n7_2":
                    case "n7_5": {
                        // "n7_2" uses positive codes and "n7_5" negative ones. Example: 1 for
                        // "n7_2" and -1 for "n7_5" both read "Long", magnitude 2 gives the
                        // looked-up resource text, and every other code, 0 included, reads
                        // "Short".
                        var position = Convert.ToInt32(value);
                        var abbrev = Abbreviation;

                        if ((position == 1) && (abbrev == "n7_2") 
                            || (position == -1) && (abbrev == "n7_5"))
                            return "Long";
                        else if ((position == 2) && (abbrev == "n7_2") 
                            || (position == -2) && (abbrev == "n7_5"))
                            return ResourceStrings.Lookup(133749);
                        else
                            return "Short";
                    }
                    //enum
                    case "P0_1":
                        // All three cases read the value as a harmonic pattern type; they differ
                        // only in the call and in its numeric argument (0, 1 or -1).
                        return TaldaDex.Code.ZigZagHarmonicPatterns.GetPatternNameCSV(new TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternTypes((TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternType)Convert.ToInt32(value)), 0, false);

                    case "P0_2":
                        return TaldaDex.Code.ZigZagHarmonicPatterns.GetPatternName(new TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternTypes((TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternType)Convert.ToInt32(value)), 1, false);

                    case "P2_4":
                        return TaldaDex.Code.ZigZagHarmonicPatterns.GetPatternName(new TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternTypes((TaldaDex.Code.ZigZagHarmonicPatterns.HarmonicPatternType)Convert.ToInt32(value)), -1, false);

                    case "P1":
                        // "P1" and "P3" are both read as candlestick pattern bit masks.
                        return GetCandlestickPatternNamesFromBitmap(Convert.ToInt32(value));

                    case "P3":
                        return GetCandlestickPatternNamesFromBitmap(Convert.ToInt32(value));

                    //enum
                    case "t6":
                        // Buy reads "Strong", Short reads "Weak", and every other action reads
                        // "None".
                        switch ((TradeAction) Convert.ToInt32(value)) {
                            case TradeAction.Buy:
                                return "Strong";
                            case TradeAction.Short:
                                return "Weak";
                            default:
                                return "None";
                        }

                    case "d1":
                        // Side effect: sets the threshold of the shared default converter from the
                        // indicator's "VO" parameter, falling back to 70, then returns the raw
                        // value.
                        ModelView.Converters.AISentimentIndexValueConverter.Default.Threshold = GetViewIndicator()?.Indicator.GetParameterValue<int>("VO", 70) ?? 70;
                        return value;

                    default:
                        return value;
                }
            } catch(Exception ex) {
                LogManager.ReportHandled(ex, $"Conversion Error: {Abbreviation}, {value}");

                return "N/A";
            }
        }

        /// <summary>
        /// Bit n set selects the pattern whose enum value is n. Example: bitmap 5 has bits 0 and 2
        /// set, so the patterns valued 0 and 2 are listed as comma-separated values.
        /// </summary>
        private string GetCandlestickPatternNamesFromBitmap(int patternBitmap)
        {
            var patternNames = new List<string>();
            EnumUtils.GetValues<CandlestickPatternType>()
                .Cast<CandlestickPatternType>()
                .ForEach(cp => {
                    if ((patternBitmap & (1 << (int) cp)) != 0)
                        patternNames.Add(cp.Description());
                });

            return patternNames.ToCSV();
        }

        /// <summary>
        /// Gives the fixed set of display texts an abbreviation can take, or null when it has none.
        /// </summary>
        public static string[] GetItemPossibleValues(string abbreviation)
        {
            switch (abbreviation) {
                case "d8":
                case "d9":
                    return new[] {"Long", "Short"};
                case "+":
                    return new[] { UiStrings.NeuralIndexUp, UiStrings.NeuralIndexDown };
                case "n0_3":
                case "d7":
                case "n0":
                case "n6":
                case "z8":
                    return new[] { UiStrings.DirectionUp, UiStrings.DirectionDown };
                case "n6_5":
                    return new[] { UiStrings.PRangeTrendNone, UiStrings.PRangeTrendUp, UiStrings.PRangeTrendDown, UiStrings.PRangeTrendBoth };
                case "h7_1":
                    return new[] { "N/A", ResourceStrings.Lookup(134055), ResourceStrings.Lookup(134062) };
                case "%P":
                    return new[] { "Down", "Up" };
                case "n0_2":
                    return new[] { "+Up", "Up", "Down", "-Down", "N/A" };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Groups abbreviations into codes 1, 2 and 3 and returns 0 otherwise; "%P" and "n0_2" have
        /// possible values above but fall to 0 here.
        /// </summary>
        public static int GetCrossFilterType(string abbreviation)
        {
            switch (abbreviation) {
                case "d8":
                case "d9":
                    return 1;

                case "+":
                case "n0_3":
                case "d7":
                case "n0":
                case "n6":
                case "z8":
                case "n6_5":
                    return 2;

                case "h7_1":
                    return 3;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// A bitwise test of Flags: a view kind whose value is 4 is valid only while bit 2 of Flags
        /// is set.
        /// </summary>
        public bool IsValidFor(ViewKind viewKind) {
            return (Flags & (int)viewKind) > 0;
        }

        /// <summary>
        /// The item counts for its indicator's active state when the IncludeInActiveState bit is
        /// set.
        /// </summary>
        public bool IsIncludedInActive => (Flags & (long)ViewVisibility.IncludeInActiveState) != 0;

        public ViewIndicator GetViewIndicator()
        {
            return Parent;
        }

        /// <summary>
        /// Raises one event per name, and nothing happens when no handler is attached.
        /// </summary>
        internal void NotifyPropertyChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        
        /// <summary>
        /// Copies _isActive onto whichever entity the item has; with no Line or Column, nothing
        /// changes.
        /// </summary>
        private void ResolveVisible()
        {
            var line = ViewModelObject as Line;
            if (line != null) line.IsVisible = _isActive;

            var column = ViewModelObject as Column;
            if (column != null) column.IsVisible = _isActive;
        }

        /// <summary>
        /// Copies a Line or Column into a new object of the same type. A null source clears
        /// ViewModelObject, and a source of any other type leaves the current one in place.
        /// </summary>
        private void CopyViewModelObject(object viewModelObject)
        {
            {
                var line = viewModelObject as Line;
                if (line != null) {
                    var copy = new Line();
                    copy.Copy(line);
                    ViewModelObject = copy;
                    return;
                }
            }
            {
                var column = viewModelObject as Column;
                if (column != null) {
                    var copy = new Column();
                    copy.Copy(column);
                    ViewModelObject = copy;
                    return;
                }
            }
            if (viewModelObject == null)
                ViewModelObject = null;
        }

        /// <summary>
        /// Caches a found indicator; while the lookup returns null, it is repeated on every call.
        /// </summary>
        private ViewIndicator GetParent()
        {
            return _parent ?? (_parent = IndicatorHelpers.FindIndicatorFor(IndicatorItem));
        }

        /// <summary>
        /// Built from the item alone, unlike the parent-aware title that SetIndicatorItemParent
        /// hashes.
        /// </summary>
        public string GetFullAbbreviation() => IndicatorHelpers.GetItemTitle(IndicatorItem);
        
        /// <summary>
        /// Tells this item's bindings first, then the parent, including its item collections, so
        /// lists showing the item refresh.
        /// </summary>
        internal void NotifyUIOnVisibilityChanged()
        {
            NotifyPropertyChanged("IsActive", "IsVisible");
            _parent.NotifyPropertyChanged("_indicatorItems", "IsActive", "_indicatorItemsView");
        }

        /// <summary>
        /// Copies only the flag, with no entity update and no events.
        /// </summary>
        internal void CopyIsActive(ViewIndicatorItem other)
        {
            _isActive = other._isActive;
        }
        #endregion


        /// <summary>
        /// Consensus labels take the number between the first braces: "Est {2}" splits into "Est ",
        /// "2" and "", so the parent formats the header for column 2.
        /// </summary>
        string ProcessLabel(string original)
        {
            if (_parent.IsConsensus()) {
                var splits = original.Split('{', '}');
                if (splits.Length > 1)
                   return _parent.FormatParameterColumnHeader(splits[1].ToInt());
            }

            if (_parent?.BaseAbbreviation == ResourceStrings.Lookup(134131)) {
                var param = _parent.Indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name == ResourceStrings.Lookup(130460));
                // A missing parameter gives 0, whose StartsAt name replaces "{Prd}".
                var timeframe = (StartsAt)(param?.ParameterValue.ToInt(0, System.Globalization.NumberStyles.Integer) ?? 0);
                return original.Replace("{Prd}", timeframe.ToString());
            }

            // Other labels get the indicator's parameter values filled in; with no parent the text
            // comes back unchanged.
            return _parent?.Indicator.ReplaceParameters(original) ?? original;
        }

        /// <summary>
        /// Goes through Parent, so it may trigger a lookup.
        /// </summary>
        public string GetIndicatorItemKey() => Parent.Indicator.FullAbbreviation(IndicatorItem);
        
        /// <summary>
        /// Both checks give false when there is no parent.
        /// </summary>
        public bool IsAICore() => Parent?.IsAICore() == true;
        public bool IsAIMomentum() => Parent?.IsAIMomentum() == true;
        /// <summary>
        /// IsActive uses this list to hide every other item of a gauge indicator while the chart
        /// view model has a Duration.
        /// </summary>
        public bool IsGaugeItem => BaseAbbreviation.In("AY", "bq", "bt", "bv", "m9", "bx", "by", "d1", "ot_7", "o7", "l4");
    }
}
