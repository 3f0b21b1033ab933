/*
 * Holds the chart's range, duration, paging and TTM Squeeze dot-size properties. Choosing a bar
 * range text or a duration text turns it into an enum and passes it to ApplyRangeAndNotify, which
 * raises RangeChanged, works out the range start from an end time and starts SetDurationRangeAsync
 * without awaiting it. Choosing Custom instead copies the current page into the custom dates and
 * opens the date popup. Range changes, custom date changes and TTM region height changes all call
 * UpdateIndicatorState, which re-notifies TTMSqueezeDotSize when a TTM Squeeze indicator exists.
 * Page bounds come from the custom dates when both are set, otherwise from the chart model's data
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility;
using Utility.Helpers;


namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        #region properties

        /// <summary>
        /// Builds a new list on every read of the other open charts with the same contract symbol,
        /// leaving out this chart.
        /// </summary>
        public IEnumerable<ChartViewModel2> OpenCharts => PortfolioViewModel.Instance.OpenViews.OfType<ChartViewModel2>().Where(chart => Equals(chart.Contract.Symbol, Contract.Symbol) && chart != this).ToList();
        public ChartViewModel2 SelectedOpenChart => this;

        public List<MenuIndicator> MenuIndicators { get => menuIndicators; private set => menuIndicators = value; }
        public bool IsCustomDatesPopupOpen { get => isCustomDatesPopupOpen; set => SetProperty(ref isCustomDatesPopupOpen, value); }
        public string[] BarRanges { get => barRanges; private set => barRanges = value; }
        /// <summary>
        /// Setting this applies the selected range
        /// </summary>
        public string BarRange
        {
            get => barRangeText;
            set
            {
                // SetProperty returns true only when the text changed, so selecting the current
                // range again does not reapply it.
                if (SetProperty(ref barRangeText, value))
                {
                    // Passing false anchors the new range at DateTime.Now rather than at the
                    // current PageEnd.
                    ApplyBarRange(false);

                    UpdateIndicatorState();
                }
            }
        }

        /// <summary>
        /// Raises a change for TTMSqueezeDotSize only when at least one indicator is a TTM Squeeze,
        /// so bound dots are resized from the current range and region height.
        /// </summary>
        private void UpdateIndicatorState()
        {
            var indicators = Indicators;
            if (indicators.IsAny(x => x.IsTTMSqueeze))
            {
                OnPropertyChanged(nameof(TTMSqueezeDotSize));
            }
        }

        public bool IsDurationChanging
        {
            get => isDurationChanging;
            set => SetProperty(ref isDurationChanging, value);
        }

        public DateTime PrimaryDurationNewest
        {
            get => primaryDurationNewest;
            // Also notifies PageStart, so views bound to it refresh with the newest date.
            set => SetPropertyWithDependents(ref primaryDurationNewest, value, new[] { nameof(PrimaryDurationNewest), nameof(PageStart) });
        }

        private void ApplyBarRange(bool useCalendarEnd)
        {
            // The range text is matched against enum descriptions to get the Shared.BarRange
            // value.
            var range = barRangeText.GetEnumFromDescription<Shared.BarRange>();
            // Custom loads nothing here; the popup opens prefilled with the visible page so the
            // user edits from the current window.
            if (range == Shared.BarRange.Custom)
            {
                CustomDateFrom = PageStart;
                CustomDateTo = PageEnd;
                IsCustomDatesPopupOpen = true;
                return;
            }

            // Reapplying the range already in effect returns early, with no event and no reload.
            if (range == Range)
                return;

            ApplyRangeAndNotify(range, Duration, useCalendarEnd ? PageEnd : DateTime.Now);
        }

        private void ApplyRangeAndNotify(Shared.BarRange range, BarDuration duration, DateTime rangeEnd)
        {
            // RangeChanged is raised before the new start time is computed or the load begins.
            RangeChanged?.Invoke(this, EventArgs.Empty);

            var customDates = range == Shared.BarRange.Custom;
            var rangeStart = BarHelper.GetRangeStartTime(duration, range, null, rangeEnd);
            // The returned task is discarded, so this method returns before the new range has
            // loaded.
            _ = SetDurationRangeAsync(duration, range, customDates, rangeStart, rangeEnd, LookForward, ChartModelView.LookForwardPeriods);
        }

        public bool NeedUpdates
        {
            get => needUpdates;
            private set => needUpdates = value;
        }

        internal AxisRangeSet GetRegion(Shared.Region region)
        {
            return regionCache[region];
        }

        /// <summary>
        /// Empties the per-duration bar store and drops the loadedBars reference together.
        /// </summary>
        internal void ClearBarCache()
        {
            barsByDuration.Clear();
            loadedBars = null;
        }

        private void UpdatePageBounds()
        {
            // Custom dates are used only when the range is Custom and both dates are set;
            // otherwise the page spans the chart model's data.
            if (Range == Shared.BarRange.Custom && CustomDateFrom.HasValue && CustomDateTo.HasValue)
            {
                PageStart = CustomDateFrom.Value;
                PageEnd = CustomDateTo.Value;
            }
            else
            {
                PageStart = ChartModelView.DataBegin;
                PageEnd = ChartModelView.DataEnd;
            }

            // New charts, or a PageEnd left at either DateTime extreme, go to GoToNextPage instead
            // of SetPageEnd.
            if (ChartModelView.SavedState == DataModel.SavedState.New || PageEnd == DateTime.MinValue || PageEnd == DateTime.MaxValue)
            {
                GoToNextPage();
                return;
            }

            SetPageEnd(PageEnd);
        }

        #region Text Durations

        public string[] TextDurations => patternNames;

        public string TextDuration
        {
            get => FormatTextDuration();
            set
            {
                // Unknown text throws from ParseTextDuration; a changed duration is reloaded with
                // the current range text, ending now, and Duration itself is not set here.
                var calculatedVal = ParseTextDuration(value);
                if (calculatedVal != Duration)
                {
                    var range = barRangeText.GetEnumFromDescription<Shared.BarRange>();
                    ApplyRangeAndNotify(range, calculatedVal, DateTime.Now);
                }
            }
        }


        /// <summary>
        /// Returns the resulting BarDuration enum from the input name.
        /// </summary>
        /// <param name="pToParse">Input String</param>
        private BarDuration ParseTextDuration(string pToParse)
        {
            // Index 0 maps to Month, 1 to Week and 2 to Day; FormatTextDuration relies on the same
            // order of TextDurations.
            if (pToParse == TextDurations[0])
                return BarDuration.Month;
            if (pToParse == TextDurations[1])
                return BarDuration.Week;
            if (pToParse == TextDurations[2])
                return BarDuration.Day;

            // A null input is reported with an empty message.
            throw new DesignByContractException(pToParse ?? "");
        }

        /// <summary>
        /// Takes the current Bar Duration and produces the String Name.
        /// </summary>
        private string FormatTextDuration()
        {
            // Inverse of ParseTextDuration; any duration other than Month, Week or Day makes the
            // TextDuration getter throw.
            switch (Duration)
            {
                case BarDuration.Month:
                    return TextDurations[0];
                case BarDuration.Week:
                    return TextDurations[1];
                case BarDuration.Day:
                    return TextDurations[2];
                default:
                    throw new DesignByContractException("Bar duration expected Daily(9), weekly(8), or monthly(7) but was: " + Duration);
            }
        }

        #endregion

        /// <summary>
        /// The BarDuration enum (daily, weekly, or monthly)
        /// </summary>
        public BarDuration Duration
        {
            get => duration;
            private set
            {
                if (duration == value)
                    return;

                duration = value;
                // Clearing cachedTextDuration and notifying TextDuration keeps the displayed name
                // in step with the new duration.
                cachedTextDuration = null;

                Notify(nameof(TextDuration));
            }
        }

        /// <summary>
        /// BarRange enum (week, month, 3 months, etc.)
        /// </summary>
        public Shared.BarRange Range
        {
            get => barRange;
            private set => barRange = value;
        }

        public DateTime? CustomDateFrom
        {
            get => chartStart;
            set
            {
                SetProperty(ref chartStart, value);
                // Runs even when the value did not change, so the dot size is re-notified on every
                // assignment.
                UpdateIndicatorState();
            }
        }

        public double TTMSqueezeDotSize
        {
            get
            {
                // Computed fresh on each read: a base size from the range, then scaled for a short
                // indicator region.
                double dotSize = ComputeDotSize();
                dotSize = ScaleDotSize(dotSize);
                return dotSize;
            }
        }

        public void SetTtmRegionHeight(Shared.Region region, double height)
        {
            IEnumerable<ViewIndicator> indicators = Indicators;
            // Only the first TTM Squeeze indicator is considered, and the height is stored only
            // when it sits in the given region.
            var ttm = indicators.FirstOrDefault(x => x.IsTTMSqueeze);
            if (ttm == null)
                return;
            if (ttm.Region != region)
                return;

            regionHeight = height;
            UpdateIndicatorState();
        }

        private double ScaleDotSize(double dotSize)
        {
            // A height of zero means none was reported; heights above TTM_REGION_MINIMUM_HEIGHT
            // keep the full size.
            if (regionHeight == 0d || regionHeight > TTM_REGION_MINIMUM_HEIGHT)
                return dotSize;

            // Sizes below 5 are not shrunk further, so the 3 used for long ranges stays as is.
            if (dotSize < 5d)
                return dotSize;

            // Shrinks in proportion to height; for example, size 8 in a region half the minimum
            // height becomes 4.
            return dotSize * regionHeight / TTM_REGION_MINIMUM_HEIGHT;
        }

        private double ComputeDotSize()
        {
            // Compares description text, so shorter ranges get larger dots: 12 up to two weeks, 8
            // up to six months, 5 for one or two years, 3 for any other non-custom range.
            string range = this.BarRange;
            if (range.In(Shared.BarRange.Day1.Description(), Shared.BarRange.Week1.Description(), Shared.BarRange.Week2.Description()))
                return 12d;

            if (range.In(Shared.BarRange.Month1.Description(), Shared.BarRange.Month2.Description(), Shared.BarRange.Month3.Description(), Shared.BarRange.Month6.Description()))
                return 8d;

            if (range.In(Shared.BarRange.Year1.Description(), Shared.BarRange.Year2.Description()))
                return 5d;

            if (range != Shared.BarRange.Custom.Description())
                return 3d;

            // A custom range with a missing date or a zero-length span uses the middle size 8.
            if (!CustomDateFrom.HasValue || !CustomDateTo.HasValue)
                return 8d;

            DateTime dateFrom = CustomDateFrom.Value;
            DateTime dateTo = CustomDateTo.Value;
            if (dateFrom == dateTo)
                return 8d;

            // A custom span is sized by days; for example, 45 days falls in the 90-day band and
            // gives 8.
            double daysDiff = (dateTo - dateFrom).TotalDays;
            if (daysDiff <= 14d)
                return 12d;
            if (daysDiff <= 90d)
                return 8d;
            if (daysDiff <= 270d)
                return 5d;

            return 3d;
        }

        public string ChartBackgroundColor
        {
            get
            {
                var chart = ChartModelView;

                var retVal = chart?.BackgroundColor;
                // With no chart or an empty color, the application's GraphColor brush color is
                // returned as text.
                if (string.IsNullOrEmpty(retVal))
                    return ((SolidColorBrush)Application.Current.FindResource("GraphColor")).Color.ToString();
                return retVal;
            }
            set
            {
                // Setting the same color returns without notifying or marking the portfolio dirty.
                if (Equals(ChartModelView.BackgroundColor, value))
                    return;

                ChartModelView.BackgroundColor = value;
                // Also notifies the two properties derived from the chart color.
                OnPropertyChangedEx(nameof(ChartBackgroundColor), nameof(DashboardBackgroundColor), nameof(ChartBackgroundColorResolved));
                MarkPortfolioDirty();
            }
        }

        /// <summary>
        /// The dashboard uses the chart background only when DashboardFollowsCrosshair is set;
        /// otherwise it uses axisColorText.
        /// </summary>
        public string DashboardBackgroundColor => DashboardFollowsCrosshair ? ChartBackgroundColor : axisColorText;

        public string ChartBackgroundColorOverride
        {
            get
            {
                return chartBackgroundColorOverride;
            }
            set
            {
                chartBackgroundColorOverride = value;
            }
        }

        /// <summary>
        /// A non-null override wins; setting the override raises no change notification, so
        /// bindings read it only when something else notifies.
        /// </summary>
        public string ChartBackgroundColorResolved => ChartBackgroundColorOverride ?? ChartBackgroundColor;

        public DateTime? CustomDateTo
        {
            get => chartEnd;
            set
            {
                // Runs even when the value did not change, so the dot size is re-notified on every
                // assignment.
                SetProperty(ref chartEnd, value);
                UpdateIndicatorState();
            }
        }

        public int LookForward
        {
            get => lookForward;
            private set
            {
                // Without IsZalveFenPlus, the look-forward is capped at 10 days; for example, a
                // request for 30 stores 10.
                if (!ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus)
                    value = Math.Min(value, 10);
                lookForward = value;
            }
        }
        /// <summary>
        /// For example, a LookForward of 5 shows as "5d".
        /// </summary>
        public string LookForwardText => $"{LookForward}d";
        public string LookForwardTooltipText => LookForward == 1 ? "Bars will end at current date" : $"Ends {LookForward} days past current date";

        public bool IsCustomDateToNow { get => isCustomDateToNow; private set { isCustomDateToNow = value; } }

        public DateTime PageStart
        {
            get => pageStart;
            set => pageStart = value;
        }
        public DateTime PageEnd
        {
            get => pageEnd;
            set => pageEnd = value;
        }
        public DateTime FirstPageEnd { get => firstPageEnd; private set => firstPageEnd = value; }
        public DateTime LastPageEnd { get => lastPageEnd; private set => lastPageEnd = value; }
        /// <summary>
        /// Length of the visible page in days, including fractions of a day.
        /// </summary>
        public double PageSize => (PageEnd - PageStart).TotalDays;

        public DateTime DataBegin { get => dataBegin; private set => dataBegin = value; }
        public DateTime DataEnd { get => dataEnd; private set => dataEnd = value; }
        /// <summary>
        /// True only when PageStart exactly equals DataBegin.
        /// </summary>
        public bool IsFirstPage => PageStart == DataBegin;
        /// <summary>
        /// Also true when PageEnd is within LookForward days of LastPageEnd; for example, with
        /// LookForward 10 and LastPageEnd 7 days later, this is the last page.
        /// </summary>
        public bool IsLastPage =>
            PageEnd.In(DateTime.MaxValue, DateTime.MinValue) ||
            LastPageEnd.In(DateTime.MaxValue, DateTime.MinValue) ||
            (LastPageEnd - PageEnd).TotalDays <= LookForward;
        public string ScrollBarText { get => scrollBarText; private set => scrollBarText = value; }

        internal void OnIndicatorChanged(ModelView.Models.ViewIndicator pViewIndicator)
        {
            // Only index-compare, candlestick-pattern and AI-sentiment indicators affect these
            // views; any one of them refreshes all three.
            if (!(pViewIndicator.IsIndexCompare || pViewIndicator.IsCandlestickPatterns || pViewIndicator.IsAISentiment))
                return;

            UpdateRelativePerformanceVisibility();
            UpdateCandlestickPatternsVisibility();
            UpdateAISentimentVisibility();
        }

        public string ZoomInTooltip { get => zoomInTooltip; private set => zoomInTooltip = value; }

        #endregion
    }
}
