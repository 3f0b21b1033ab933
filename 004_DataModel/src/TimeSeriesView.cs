/*
 * Holds a time-series view's saved settings (data window, bar range, custom date filter,
 * look-forward and sort values, indicator list) in one struct, current, plus an optional snapshot,
 * backup, which the backup, restore and clear overrides manage after the base class does its part.
 * Properties read the struct and write it through SetWithNotification, XML read and write persist
 * the same fields plus each indicator, and Validate flags missing custom dates and an empty
 * indicator list. CopyTo and the Clone helpers fill another view with these settings and newly
 * built indicator objects, and MatchesTemplate compares two views field by field, logging each
 * listed field that differs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
    [Serializable]
    public class TimeSeriesView : SingleMarketView, ITimeSeriesView
    {
        public TimeSeriesView()
        {
        }

        #region Xml Read/Write

        /// <summary>
        /// Reads the base view first, then this view's fields. A missing or unparsed Range gives
        /// the enum default, which is replaced with the longest range, Year10, so a loaded view always has a concrete
        /// range.
        /// </summary>
        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // Dates are stored as integer keys; Entity.ConvertKeyToDate turns each back into a
            // DateTime, the reverse of ConvertDateToKey in DoWriteXml.
            current.DataBegin = Entity.ConvertKeyToDate(element.GetIntValue("DataBegin"));
            current.DataEnd = Entity.ConvertKeyToDate(element.GetIntValue("DataEnd"));
            current.CustomDateFrom = Entity.ConvertKeyToDate(element.GetIntValue("CustomDateFrom"));
            current.CustomDateTo = Entity.ConvertKeyToDate(element.GetIntValue("CustomDateTo"));
            current.IsCustomDateToNow = element.GetBoolValue("IsCustomDateToNow");
            current.Range = element.GetStringValue("Range").ParseEnum<BarRange>();
            if (current.Range == default(BarRange))
                current.Range = BarRange.Year10;

            // Each Indicator child of the Indicators element is read with this view passed along
            // and appended to the existing list, which is not cleared first.
            element.ForEachItem("Indicators", "Indicator",
                        indicatorElement =>
                        {
                            var indicator = new Indicator();
                            indicator.ReadXml(indicatorElement, this);
                            current.Indicators.Add(indicator);
                        });

            // The field's present value is the fallback, so an absent element leaves
            // LookForwardPeriods or SortIndex as they were.
            current.LookForwardPeriods = element.GetIntValue("LookForwardPeriods", current.LookForwardPeriods);
            current.SortIndex = element.GetIntValue("SortIndex", current.SortIndex);
        }

        /// <summary>
        /// Writes the base view first, then the same element names DoReadXml reads, so the two
        /// methods must change together.
        /// </summary>
        protected override void DoWriteXml(System.Xml.XmlWriter writer)
        {
            base.DoWriteXml(writer);

            writer.WriteElementInt("DataBegin", ConvertDateToKey(current.DataBegin));
            writer.WriteElementInt("DataEnd", ConvertDateToKey(current.DataEnd));
            writer.WriteElementInt("CustomDateFrom", ConvertDateToKey(current.CustomDateFrom));
            writer.WriteElementInt("CustomDateTo", ConvertDateToKey(current.CustomDateTo));
            // Comparing with true writes false when the stored value is null.
            writer.WriteElementBool("IsCustomDateToNow", current.IsCustomDateToNow == true);

            // The enum name is written so ParseEnum in DoReadXml can read it back.
            writer.WriteElementString("Range", current.Range.ToString());

            // The Indicators wrapper is written even for an empty list, with one Indicator element
            // per indicator, the shape ForEachItem expects on read.
            writer.WriteStartElement("Indicators");
            {
                foreach (var indicator in current.Indicators)
                {
                    writer.WriteStartElement("Indicator");
                    indicator.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // The int? values go out through the float writer, with null passed on as a null
            // float?; DoReadXml reads them back with GetIntValue.
            writer.WriteElementFloat("LookForwardPeriods", current.LookForwardPeriods.HasValue ? (float)current.LookForwardPeriods : (float?)null);
            writer.WriteElementFloat("SortIndex", current.SortIndex.HasValue ? (float)current.SortIndex : (float?)null);
        }

        #endregion

        /// <summary>
        /// Keeping all saved fields in one struct lets backup and restore copy them with a single
        /// assignment.
        /// </summary>
        private struct MyData
        {
            public DateTime DataBegin;
            public DateTime? DataEnd;        // bar data to use up to day prior to ending
            public DateTime? CustomDateFrom;
            public DateTime? CustomDateTo;
            /// <summary>
            /// Nullable; the IsCustomDateToNow property reports null as false.
            /// </summary>
            public Boolean? IsCustomDateToNow;
            public BarRange Range;
            /// <summary>
            /// The struct copies only the reference to this list. Backup takes its own copy of the
            /// list, so restoring undoes indicator additions or removals.
            /// </summary>
            public List<Indicator> Indicators;
            public int? LookForwardPeriods;
            public int? SortIndex;
        }

        /// <summary>
        /// Null means no snapshot is held; set by DoBackupInstanceData and cleared by both
        /// DoClearBackupData and DoRestoreInstanceData.
        /// </summary>
        private MyData? backup;
        /// <summary>
        /// The live values that every property, Validate, the XML methods and MatchesTemplate use.
        /// </summary>
        private MyData current;

        /// <summary>
        /// Dates start as DateTime.MinValue rather than null, so Validate's null checks pass on a
        /// fresh view; Range starts at the enum default, and LookForwardPeriods and SortIndex stay
        /// null.
        /// </summary>
        protected override void InitializeData()
        {
            base.InitializeData();

            current.DataBegin = DateTime.MinValue;
            current.DataEnd = DateTime.MinValue;
            current.CustomDateFrom = DateTime.MinValue;
            current.CustomDateTo = DateTime.MinValue;
            current.IsCustomDateToNow = false;
            current.Range = default(BarRange);
            // Every indicator method uses this list without a null check, so it must exist before
            // any of them runs.
            current.Indicators = new List<Indicator>();
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            // Struct assignment copies every field by value except the Indicators list, which
            // is copied separately so the backup keeps its own list.
            var copy = current;
            // Only the list is new: the Indicator objects in it are the same instances, so changes
            // made inside an indicator stay after a restore.
            copy.Indicators = new List<Indicator>(current.Indicators);
            backup = copy;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            backup = null;
        }

        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            // Precondition: DoBackupInstanceData must have run since the last clear or restore,
            // because backup.Value throws InvalidOperationException when backup is null. Clearing
            // afterwards means a second restore needs a new backup.
            current = backup.Value;
            backup = null;
        }

        /// <summary>
        /// The null checks read the struct fields directly, because the property getters turn null
        /// into MinValue or false; they apply only to the Custom range, while the indicator checks
        /// apply to every range.
        /// </summary>
        protected override void Validate()
        {
            base.Validate();

            if (current.Range == BarRange.Custom)
            {
                if (current.DataEnd == null)
                    NotifyErrorsChanged(nameof(DataEnd), "Cannot be null when the Range type is Custom.");
                if (current.CustomDateFrom == null)
                    NotifyErrorsChanged(nameof(CustomDateFrom), "Cannot be null when the Range type is Custom.");
                if (current.CustomDateTo == null)
                    NotifyErrorsChanged(nameof(CustomDateTo), "Cannot be null when the Range type is Custom.");
                if (current.IsCustomDateToNow == null)
                    NotifyErrorsChanged(nameof(IsCustomDateToNow), "Cannot be null when the Range type is Custom.");
            }

            // An empty indicator list is reported whatever the range.
            if(current.Indicators.IsNone())
                NotifyErrorsChanged("Indicators", "Must have at least one indicator before saving this view.");

            ValidateCollection(nameof(Indicator), current.Indicators);
        }

        /// <summary>
        /// Setters pass a ref to the field inside current, so SetWithNotification updates the
        /// struct in place.
        /// </summary>
        public DateTime DataBegin { get { return current.DataBegin; } set { SetWithNotification(ref current.DataBegin, value); } }
        /// <summary>
        /// The getters hide null: DataEnd, CustomDateFrom and CustomDateTo return MinValue and
        /// IsCustomDateToNow returns false, so callers cannot tell null from these values; Validate
        /// and MatchesTemplate read current, where they differ.
        /// </summary>
        public virtual DateTime DataEnd { get { return current.DataEnd ?? DateTime.MinValue; } set { SetWithNotification(ref current.DataEnd, value); } }
        public virtual DateTime CustomDateFrom { get { return current.CustomDateFrom ?? DateTime.MinValue; } set { SetWithNotification(ref current.CustomDateFrom, value); } }
        public virtual DateTime CustomDateTo { get { return current.CustomDateTo ?? DateTime.MinValue; } set { SetWithNotification(ref current.CustomDateTo, value); } }
        public virtual Boolean IsCustomDateToNow { get { return current.IsCustomDateToNow == true; } set { SetWithNotification(ref current.IsCustomDateToNow, value); } }
        public BarRange Range { get { return current.Range; } set { SetWithNotification(ref current.Range, value); } }

        /// <summary>
        /// A range the bar duration does not offer (for example Hour1 on daily bars) becomes the
        /// longest range the duration offers.
        /// </summary>
        public override void ApplyRangeFilters()
        {
            var ranges = BarHelper.GetValidBarRanges(Duration);
            // When GetValidBarRanges returns an empty list, Range is left as it is; otherwise the
            // new value is assigned through the property and so goes through SetWithNotification.
            if (ranges.Count > 0 && !ranges.Contains(Range))
                Range = ranges[ranges.Count - 1];
        }
        public virtual int? LookForwardPeriods { get { return current.LookForwardPeriods; } set { SetWithNotification(ref current.LookForwardPeriods, value); } }

        /// <summary>
        /// The window the view shows (not saved): from the data's start to one bar past its end,
        /// which leaves room for the forecast bar.
        /// </summary>
        public DateTime VisibleDateFrom { get; set; }

        /// <summary>
        /// Like VisibleDateFrom, this sits outside MyData, so backup, restore, CopyTo and
        /// MatchesTemplate ignore it.
        /// </summary>
        public DateTime VisibleDateTo { get; set; }

        /// <summary>
        /// Pairs the base Periods with this view's LookForwardPeriods; the setter assigns each
        /// through its own property.
        /// </summary>
        public override (int Periods, int? LookForwardPeriods) PagingOptions
        {
            get => (Periods, LookForwardPeriods);
            set { Periods = value.Periods; LookForwardPeriods = value.LookForwardPeriods; }
        }

        /// <summary>
        /// The view's custom date filter: the custom from and to dates and whether the range runs
        /// to now, as one value.
        /// </summary>
        public (DateTime From, DateTime To, bool ToNow) Filter
        {
            // Reads through the property getters, so null custom dates come back as MinValue and a
            // null ToNow as false.
            get => (CustomDateFrom, CustomDateTo, IsCustomDateToNow);
            set { CustomDateFrom = value.From; CustomDateTo = value.To; IsCustomDateToNow = value.ToNow; }
        }
        public virtual int? SortIndex { get { return current.SortIndex; } set { SetWithNotification(ref current.SortIndex, value); } }

        #region Indicators

        /// <summary>
        /// Returns false only for null. IndexOf finds an equal indicator by Indicator's equality;
        /// if one exists it is replaced in its slot, else the new one is appended, e.g. [A, B] plus
        /// B' equal to B gives [A, B']. No Indicators change notification is raised here, unlike
        /// ClearIndicators.
        /// </summary>
        public bool AddIndicator(Indicator indicator)
        {
            if (indicator == null) return false;
            var index = current.Indicators.IndexOf(indicator);
            if (index >= 0)
                current.Indicators[index] = indicator;
            else
                current.Indicators.Add(indicator);
            return true;
        }
        /// <summary>
        /// Removes only the first equal indicator; false when none is in the list.
        /// </summary>
        public bool RemoveIndicator(Indicator indicator)
        {
            return current.Indicators.Remove(indicator);
        }
        /// <summary>
        /// Returns a copy, so later changes to the list do not alter the array a caller holds.
        /// </summary>
        public Indicator[] GetIndicators()
        {
            return current.Indicators.ToArray();
        }
        /// <summary>
        /// First indicator with this ID, or null when none has it.
        /// </summary>
        public Indicator GetIndicator(long id)
        {
            return current.Indicators.FirstOrDefault(ind => ind.ID == id);
        }
        public bool HasIndicator(Indicator indicator)
        {
            return current.Indicators.Contains(indicator);
        }
        /// <summary>
        /// An empty list returns false with no notifications; otherwise the clear is wrapped in
        /// changing and changed notifications for Indicators.
        /// </summary>
        public bool ClearIndicators()
        {
            if (current.Indicators.IsNone()) return false;

            NotifyPropertyChanging("Indicators");
            current.Indicators.Clear();
            NotifyPropertyChanged("Indicators");
            return true;
        }

        public Indicator GetIndicatorByAbbreviation(string abbreviation)
        {
            // Exact, case-sensitive string match; the first match wins and null is returned when
            // none matches.
            return current.Indicators.FirstOrDefault(ind => ind.Abbreviation == abbreviation);
        }
        public Indicator GetIndicatorByAbbreviation(string abbreviation, string copyId)
        {
            // Both parts must match; a null copyId matches only indicators whose CopyId is null.
            return current.Indicators.FirstOrDefault(ind => ind.Abbreviation == abbreviation && ind.CopyId == copyId);
        }
        public Indicator GetIndicatorFromItemKey(string itemKey)
        {
            // Only the text before the first dot names the indicator, e.g. "ABC.X" looks up ABC; a
            // key with no dot is used whole.
            var indicatorAbbreviation = itemKey.Split('.').First();
            return GetIndicatorByAbbreviation(indicatorAbbreviation);
        }
        public IndicatorItem GetIndicatorItemFromItemKey(string itemKey)
        {
            // Precondition: the key holds at least one dot, since itemKeyParts[1] throws
            // IndexOutOfRangeException otherwise; "A.B.C" uses A and B and ignores the rest.
            var itemKeyParts = itemKey.Split('.');
            var indicatorAbbreviation = itemKeyParts[0];
            var itemAbbreviation = itemKeyParts[1];
            var indicator = GetIndicatorByAbbreviation(indicatorAbbreviation);
            if (indicator == null)
                return null;
            // Null when the indicator has no item with this abbreviation.
            return indicator.GetIndicatorItems().FirstOrDefault(i => i.Abbreviation == itemAbbreviation);
        }

        #endregion

        #region IDomainEntity Methods

        /// <summary>
        /// Does nothing unless the target is a TimeSeriesView. The assignments run between
        /// BeginConstructing and EndConstructing, with EndConstructing in finally so the target
        /// leaves that state even if a step throws. Custom dates, Duration and Range are copied
        /// only when set, and SortIndex only when non-null, so unset values keep the target's;
        /// LookForwardPeriods is copied even when null. Updated gets the current local time rather
        /// than this view's value.
        /// </summary>
        public virtual void CopyTo(IView view)
        {
            var to = view as TimeSeriesView;
            if (to == null)
                return;

            to.BeginConstructing();
            try
            {
                to.DataBegin = DataBegin;
                // Goes through the getter, so a null DataEnd reaches the target as MinValue.
                to.DataEnd = DataEnd;
                if (CustomDateFrom != DateTime.MinValue)
                    to.CustomDateFrom = CustomDateFrom;
                if (CustomDateTo != DateTime.MinValue)
                    to.CustomDateTo = CustomDateTo;
                to.IsCustomDateToNow = IsCustomDateToNow;
                if (Duration != default(BarDuration))
                    to.Duration = Duration;
                if (Range != default(BarRange))
                    to.Range = Range;
                to.LookForwardPeriods = LookForwardPeriods;
                if (SortIndex != null)
                    to.SortIndex = SortIndex;
                to.Flags = Flags;
                to.Periods = Periods;
                to.TemplateUpdated = TemplateUpdated;
                to.Updated = DateTime.Now;
                to.BackgroundColor = BackgroundColor;

                // Same object as to; its old indicators are cleared and replaced by new copies.
                CloneIndicators(view as TimeSeriesView);
            }
            finally
            {
                to.EndConstructing();
            }
        }

        #endregion

        /// <summary>
        /// For each of this view's indicators, builds a new Indicator, copies its properties one by
        /// one, then its items and parameters, and adds it to the target after clearing the
        /// target's list. A property added to Indicator is not copied unless a line for it is added
        /// here. IDs are copied, so the copies keep the source IDs.
        /// </summary>
        protected void CloneIndicators(TimeSeriesView view)
        {
            view.ClearIndicators();
            foreach (var from in GetIndicators())
            {
                var indicator = new Indicator();
                indicator.BeginConstructing();
                indicator.ID = from.ID;
                indicator.Abbreviation = from.Abbreviation;
                indicator.CopyId = from.CopyId;
                indicator.Axis = from.Axis;
                indicator.Description = from.Description;
                indicator.Duration = from.Duration;
                indicator.Flags = from.Flags;
                indicator.Formula = from.Formula;
                indicator.GroupOrdinal = from.GroupOrdinal;
                indicator.GroupType = from.GroupType;
                indicator.GroupColumns = from.GroupColumns;
                indicator.LookbackPeriods = from.LookbackPeriods;
                indicator.MaxScaleLimit = from.MaxScaleLimit;
                indicator.MinScaleLimit = from.MinScaleLimit;
                indicator.Name = from.Name;
                indicator.Region = from.Region;
                indicator.ShowArrows = from.ShowArrows;
                indicator.ShowGridValues = from.ShowGridValues;
                indicator.TrendLength = from.TrendLength;
                indicator.Sensitivity = from.Sensitivity;
                indicator.AllowOverlap = from.AllowOverlap;
                indicator.DetectionThreshold = from.DetectionThreshold;
                indicator.StartInConfirmation = from.StartInConfirmation;
                indicator.RSICriteria = from.RSICriteria;
                indicator.RSILevel = from.RSILevel;
                indicator.TripleCrossCriteria = from.TripleCrossCriteria;
                indicator.DaysInTrend = from.DaysInTrend;
                indicator.WeakConfirmCriteria = from.WeakConfirmCriteria;
                indicator.CheckTrendDays = from.CheckTrendDays;
                indicator.BreakDetectionDays = from.BreakDetectionDays;
                indicator.PositionCriteria = from.PositionCriteria;
                indicator.PositionX = from.PositionX;
                indicator.PositionY = from.PositionY;
                indicator.SizeCriteria = from.SizeCriteria;
                indicator.ConfirmationLines = from.ConfirmationLines;
                indicator.Label = from.Label;
                indicator.Updated = from.Updated;
                indicator.Extra = from.Extra;
                indicator.DashboardOrder = from.DashboardOrder;
                indicator.InDashboard = from.InDashboard;
                indicator.AllowedPatternFlags = from.AllowedPatternFlags;
                indicator.ShowHistoricalTrends = from.ShowHistoricalTrends;
                indicator.ShowStopLevel = from.ShowStopLevel;
                indicator.AllowedItemsFlags = from.AllowedItemsFlags;

                // Items and parameters are cloned while the new indicator is still between
                // BeginConstructing and EndConstructing, and it is added to the view only after
                // EndConstructing.
                CloneIndicatorItems(from, indicator);
                CloneIndicatorParameters(from, indicator);
                indicator.EndConstructing();
                view.AddIndicator(indicator);
            }
        }

        /// <summary>
        /// Same pattern for items: clears the target's items, then builds, fills and adds a new
        /// IndicatorItem for each source item; a new IndicatorItem property needs a line here to be
        /// copied.
        /// </summary>
        protected void CloneIndicatorItems(Indicator from, Indicator to)
        {
            to.ClearIndicatorItems();
            foreach (var item in from.GetIndicatorItems())
            {
                var indicatorItem = new IndicatorItem();
                indicatorItem.BeginConstructing();
                indicatorItem.Abbreviation = item.Abbreviation;
                indicatorItem.ConstantValue = item.ConstantValue;
                indicatorItem.EditAsType = item.EditAsType;
                indicatorItem.Flags = item.Flags;
                indicatorItem.Format = item.Format;
                indicatorItem.Heading = item.Heading;
                indicatorItem.ID = item.ID;
                indicatorItem.IndicatorId = item.IndicatorId;
                indicatorItem.Label = item.Label;
                indicatorItem.Name = item.Name;
                indicatorItem.Ordinal = item.Ordinal;
                indicatorItem.SeriesIndex = item.SeriesIndex;
                indicatorItem.Updated = item.Updated;
                indicatorItem.Include = item.Include;
                indicatorItem.EndConstructing();
                to.AddIndicatorItem(indicatorItem);
            }
        }

        /// <summary>
        /// Same pattern for parameters, clearing the target's list first so calling twice does not
        /// duplicate them.
        /// </summary>
        protected void CloneIndicatorParameters(Indicator from, Indicator to)
        {
            to.ClearIndicatorParameters();
            foreach (var item in from.GetIndicatorParameters())
            {
                var parameter = new IndicatorParameter();
                parameter.BeginConstructing();
                parameter.ID = item.ID;
                parameter.IndicatorId = item.IndicatorId;
                parameter.Name = item.Name;
                parameter.ParameterMax = item.ParameterMax;
                parameter.ParameterMin = item.ParameterMin;
                parameter.ParameterValue = item.ParameterValue;
                parameter.Updated = item.Updated;
                parameter.EndConstructing();
                to.AddIndicatorParameter(parameter);
            }
        }

        /// <summary>
        /// False for any view that is not a TimeSeriesView. Compares the raw struct fields, so a
        /// null date differs from MinValue here, and SortIndex and the visible dates are not
        /// compared.
        /// </summary>
        public override bool MatchesTemplate(View view)
        {
            bool isSame = false;

            var other = view as TimeSeriesView;
            if (other != null)
            {
                isSame = base.MatchesTemplate(view)
                    && other.current.DataBegin == current.DataBegin
                    && other.current.DataEnd == current.DataEnd
                    && other.current.Range == current.Range
                    && other.current.CustomDateFrom == current.CustomDateFrom
                    && other.current.CustomDateTo == current.CustomDateTo
                    && other.current.IsCustomDateToNow == current.IsCustomDateToNow
                    && other.current.LookForwardPeriods == current.LookForwardPeriods
                    ;

                // Each differing field is logged on its own, even when base.MatchesTemplate
                // already failed, so every difference among these fields shows in the diagnostics.
                if (other.current.DataBegin != current.DataBegin)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (DataBegin: [{0}] != [{1}])", other.current.DataBegin, current.DataBegin));
                if (other.current.DataEnd != current.DataEnd)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (DataEnd: [{0}] != [{1}])", other.current.DataEnd, current.DataEnd));
                if (other.current.Range != current.Range)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (Range: [{0}] != [{1}])", other.current.Range, current.Range));
                if (other.current.CustomDateFrom != current.CustomDateFrom)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (CustomDateFrom: [{0}] != [{1}])", other.current.CustomDateFrom, current.CustomDateFrom));
                if (other.current.CustomDateTo != current.CustomDateTo)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (CustomDateTo: [{0}] != [{1}])", other.current.CustomDateTo, current.CustomDateTo));
                if (other.current.IsCustomDateToNow != current.IsCustomDateToNow)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (IsCustomDateToNow: [{0}] != [{1}])", other.current.IsCustomDateToNow, current.IsCustomDateToNow));
                if (other.current.LookForwardPeriods != current.LookForwardPeriods)
                    Log.Diagnostics(String.Format("TimeSeriesView is NOT the same (LookForwardPeriods: [{0}] != [{1}])", other.current.LookForwardPeriods, current.LookForwardPeriods));

                // Indicators are compared only when every other check passed.
                if (isSame)
                    isSame = Indicator.IndicatorsMatchTemplate(other.current.Indicators, current.Indicators);
            }

            return isSame;
        }
    }
}
