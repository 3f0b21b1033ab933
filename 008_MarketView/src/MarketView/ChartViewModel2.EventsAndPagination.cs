/*
 * Exposes the chart view model's events, display settings and page navigation. Event accessors
 * store subscribers in private delegate fields, which the Raise and On helpers copy and invoke.
 * OnIndicatorsChanged also rebuilds the indicator menu and sends property-change notifications
 * before it invokes its subscribers. Crosshair and tooltip properties are computed from flags on
 * the shared ApplicationContext instance, and the Apply methods move those flags to the next state
 * and notify bindings. SetPageEnd loads history, moves PageEnd and PageStart onto trading days,
 * clamps the window to the data and recomputes values from the loaded bars, while the GoTo methods
 * pass a ChartChangedArgs value to MovePage.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Utility;
using Utility.Wpf;
using ModelView.Features.ChartSimple;
using ModelView.Models;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        #region Events

        public event EventHandler UpdateUIAfterPageChanged
        {
            add { UpdateUIAfterPageChangedHandler += value; }
            remove { UpdateUIAfterPageChangedHandler -= value; }
        }

        public event EventHandler<IndicatorRequest> UpdateUIAfterIndicatorsChanged
        {
            add { indicatorsChangedHandler += value; }
            remove { indicatorsChangedHandler -= value; }
        }

        /// <summary>
        /// Subscribers are stored in durationChanged, and RaiseIndicatorsChanging is the helper
        /// here that invokes that field.
        /// </summary>
        public event EventHandler<IndicatorRequest> UpdateUIBeforeIndicatorsChanged
        {
            add { durationChanged += value; }
            remove { durationChanged -= value; }
        }

        public event EventHandler<CustomLine2> UpdateUIAfterCustomLineDeleted
        {
            add { customLineDeletedHandler += value; }
            remove { customLineDeletedHandler -= value; }
        }

        /// <summary>
        /// Subscribers are stored in the loadCompleted field, so they run whenever that field is
        /// invoked.
        /// </summary>
        public event EventHandler<EventArgs> RequestCreateCurtain
        {
            add { loadCompleted += value; }
            remove { loadCompleted -= value; }
        }

        public event EventHandler<EventArgs> RequestClearAnnotations
        {
            add { requestClearAnnotationsHandler += value; }
            remove { requestClearAnnotationsHandler -= value; }
        }

        public event EventHandler<EventArgs> OnRequestChartRefresh
        {
            add { requestChartRefreshHandler += value; }
            remove { requestChartRefreshHandler -= value; }
        }

        public event EventHandler<bool> LoadingStateChanged
        {
            add { loadingChanged += value; }
            remove { loadingChanged -= value; }
        }

        /// <summary>
        /// Subscribers are stored in RangeChanged rather than in a field that carries this event's
        /// name.
        /// </summary>
        public event EventHandler DurationChanged
        {
            add { RangeChanged += value; }
            remove { RangeChanged -= value; }
        }

        private void RaisePageChanged()
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            var h = UpdateUIAfterPageChangedHandler;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Works in a fixed order: rebuild the indicator menu, tell bindings that the listed
        /// properties may have changed, invoke subscribers with the request, then run the
        /// compare-sources handler.
        /// </summary>
        private void OnIndicatorsChanged(IndicatorRequest request)
        {
            BuildMenuIndicators();
            // The names are passed as strings, so renaming one of these properties will not break
            // compilation but will silently stop its binding from refreshing.
            this.OnPropertyChangedEx(new[] {
                                        nameof(SelectedEarningPointDate),
                                        "CompareSources",
                                        "MovingAverageList1",
                                        "MovingAverageList2",
                                        "MovingAverageList3",
                                        "BBSource",
                                        "BBPeriod",
                                        "BBShowUpper",
                                        "BBShowLower",
                                        "BBMultiplierUpper",
                                        "BBMultiplierLower",
                                        "AtrPeriod",
                                        "Atr2Period",
                                        "Atr3Period",
                                        "MPhase_N",
                                        "Channel_Length",
                                        "Channel_Price_BasedOn",
                                        "Channel_Std_Dev_Mult" });
            var h = indicatorsChangedHandler;
            if (h != null)
                h(this, request);
            Environment_Instance_OnCompareSourcesChanged();
        }

        private void RaiseIndicatorsChanging(IndicatorRequest request)
        {
            var h = durationChanged;
            if (h != null)
                h(this, request);
        }

        private void RaiseCustomLineDeleted(CustomLine2 line)
        {
            var h = customLineDeletedHandler;
            if (h != null)
                h(this, line);
        }

        #endregion


        #region Settings

        /// <summary>
        /// Maps the two ApplicationContext flags to a mode. For example, vertical on and horizontal
        /// off gives VerticalOnly, and both off gives None.
        /// </summary>
        public ModelView.Features.ChartSimple.CrosshairMode CrosshairMode
        {
            get
            {
                if (ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair)
                {
                if (ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair)
                    return ModelView.Features.ChartSimple.CrosshairMode.ShowAll;
                else
                    return ModelView.Features.ChartSimple.CrosshairMode.VerticalOnly;
                }
                else
                {
                if (ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair)
                    return ModelView.Features.ChartSimple.CrosshairMode.HorizontalOnly;
                else
                    return ModelView.Features.ChartSimple.CrosshairMode.None;
                }
             }
        }

        /// <summary>
        /// Steps the flags to the next mode in the cycle None, ShowAll, VerticalOnly,
        /// HorizontalOnly and back to None. For example, from ShowAll it turns horizontal off and
        /// vertical on, so the getter then reports VerticalOnly.
        /// </summary>
        internal void ApplyCrosshairSettings()
        {
            switch (CrosshairMode)
            {
                case CrosshairMode.None:
                    ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair = true;
                    ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair = true;
                    break;
                case CrosshairMode.ShowAll:
                    ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair = false;
                    ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair = true;
                    break;
                case CrosshairMode.VerticalOnly:
                    ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair = true;
                    ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair = false;
                    break;
                case CrosshairMode.HorizontalOnly:
                    ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair = false;
                    ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair = false;
                    break;
            }
            // The getter reads the flags changed above, so bindings must be notified after the
            // switch for them to show the new mode.
            this.OnPropertyChangedEx(new[] { "CrosshairMode", "IndicatorCrosshairMode" });
        }

        /// <summary>
        /// Only two modes come out of this getter: None when tooltips are off and All otherwise.
        /// </summary>
        public TooltipMode TooltipMode
        {
            get
            {
                if (!ModelView.Models.ApplicationContext.Instance.ShowTooltips) return TooltipMode.None;
                return TooltipMode.All;
            }
        }

        internal void ApplyTooltipSettings()
        {
            // Toggles the flag: when the mode is None the flag becomes true, and when the mode is
            // All it becomes false.
            ModelView.Models.ApplicationContext.Instance.ShowTooltips = TooltipMode == TooltipMode.None;
            this.OnPropertyChangedEx(new[] { "TooltipMode",  "ShowTooltips" });
        }

        public bool ShowEarnings
        {
            get
            {
                return ModelView.Models.ApplicationContext.Instance.ShowEarnings;
            }
        }

        public bool ShowAIEarningsIndex
        {
            get
            {
                return ModelView.Models.ApplicationContext.Instance.ShowAIEarningsIndex;
            }
        }

        /// <summary>
        /// The setter only stores the field and raises no change notification, so bindings see a
        /// new value only when notified elsewhere.
        /// </summary>
        public IEnumerable<EarningsRecord> EarningsData
        {
            get { return earningItems; }
            private set 
            {
                this.earningItems = value;
            }
        }

        public Shared.MarketOptionDataItem OptionData
        {
            get { return optionData; }
            private set
            {
                this.optionData = value;
            }
        }

        /// <summary>
        /// Reads and writes the selected earnings date on ChartModelView and holds no state of its
        /// own. OnIndicatorsChanged includes it in its notification list.
        /// </summary>
        public DateTime? SelectedEarningPointDate
        {
            get { return ChartModelView.SelectedEarningDate; }
            set { ChartModelView.SelectedEarningDate = value; }
        }

        #endregion


        #region Pagination

        /// <summary>
        /// Returns the earlier of DataEnd and PageEnd, so a page that runs past the data is
        /// measured from the last data point.
        /// </summary>
        private DateTime GetLastDataPageEnd()
        {
            if (DataEnd < PageEnd)
                return DataEnd;
            return PageEnd;
        }

        internal void SetPageEnd(DateTime newEnd)
        {
            // History is loaded before PageEnd changes, and the same bars are handed to
            // RecalculateValues at the end.
            var bars = LoadHistory();
            // Both directions are compared with the old PageEnd, so they must be computed before
            // PageEnd is reassigned. The direction picks whether the date moves forward or
            // backward onto a trading day.
            bool syncAfter  = newEnd > PageEnd;
            bool syncBefore = newEnd < PageEnd;
            if (syncAfter)
            {
                PageEnd = NextTradingDay(newEnd);
            }
            else if (syncBefore)
            {
                PageEnd = PreviousTradingDay(newEnd);
            }
            else
            {
                PageEnd = newEnd;
            }

            if (Range == Shared.BarRange.Custom)
            {
                // A missing From or To falls back to the default DateTime, and if both are missing
                // the span is zero.
                var span = CustomDateTo.GetValueOrDefault() - CustomDateFrom.GetValueOrDefault();
                // In the custom branch the chart bounds follow the page bounds, and PageEnd is
                // never clamped to LastPageEnd.
                chartEnd = PageEnd;
                if (syncAfter)
                {
                    // Example: with a 30-day span and a later end date, PageEnd becomes the next
                    // trading day from newEnd, and the start becomes the next trading day from 30
                    // days before that.
                    chartStart = PageStart = NextTradingDay(PageEnd - span);
                }
                else if (syncBefore)
                {
                    chartStart = PageStart = PreviousTradingDay(PageEnd - span);
                }
                else
                {
                    chartStart = PageStart = PageEnd - span;
                }
            }
            else
            {
                // Clamping before the start is resolved keeps the window from extending past the
                // last allowed page.
                if (PageEnd > LastPageEnd)
                    PageEnd = LastPageEnd;

                PageStart = ResolveDateRange(Duration, Range, null, GetLastDataPageEnd());
                // When the resolved start falls before the data, the page is moved to begin on the
                // first data day. Its end is then recomputed from that start and clamped again.
                if (PageStart < DataBegin)
                {
                    PageStart = DataBegin.Date;
                    PageEnd = ResolvePageEnd(Duration, Range, PageStart);
                    if (PageEnd > LastPageEnd)
                        PageEnd = LastPageEnd;
                }
            }
            RecalculateValues(bars);
        }


        #region UI

        internal void GoToPreviousPage()
        {
            // Each navigation method only picks a ChartChangedArgs value; MovePage does the actual
            // move.
            MovePage(ChartChangedArgs.January);
        }

        internal void GoToNextPage()
        {
            MovePage(ChartChangedArgs.June);
        }

        internal void GoToFirstPage()
        {
            MovePage(ChartChangedArgs.February);
        }

        internal void GoToLastPage()
        {
            MovePage(ChartChangedArgs.July);
        }

        /// <summary>
        /// Values January to April need the page not to be first. May needs the page to span more
        /// than one day, and June to August need it not to be last. September also passes when
        /// IsZalveFenPlus is set. November and December need the last page while no duration change
        /// is running, and December also needs LookForward above 1.
        /// </summary>
        bool CanNavigate(ChartChangedArgs target)
        {
            switch (target)
            {
                case ChartChangedArgs.January:
                case ChartChangedArgs.February:
                case ChartChangedArgs.March:
                case ChartChangedArgs.April:
                    return !this.IsFirstPage;
                case ChartChangedArgs.May:
                    return PageEnd > PageStart.AddDays(1d);
                case ChartChangedArgs.June:
                case ChartChangedArgs.July:
                case ChartChangedArgs.August:
                    return !this.IsLastPage;
                case ChartChangedArgs.September:
                    return ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus || !this.IsLastPage;
                case ChartChangedArgs.October:
                    return PageEnd > PageStart;
                case ChartChangedArgs.November:
                    return this.IsLastPage && !this.IsDurationChanging;
                case ChartChangedArgs.December:
                    return this.IsLastPage && !this.IsDurationChanging && LookForward > 1;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each pass moves PageEnd to the next bar start for Duration and then onto a trading day,
        /// but moves PageStart only to the next trading day. A count of zero or less does nothing,
        /// because the check runs before the decrement.
        /// </summary>
        void ShiftPages(int count)
        {
            while ((count--) > 0)
            {
                PageEnd = Shared.BarHelper.GetNextStartTime(Duration, PageEnd);
                PageEnd = NextTradingDay(PageEnd);
                PageStart = NextTradingDay(PageStart);
            }
        }

        #endregion

        /// <summary>
        /// Like EarningsData, the private setter only stores the field and raises no notification.
        /// </summary>
        public IEnumerable<DateTime> AllDates
        {
            get { return allDates; }
            private set { allDates = value; }
        }

        #endregion
    }
}
