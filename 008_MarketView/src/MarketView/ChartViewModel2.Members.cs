using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ModelView.Models;
using Shared;

namespace MarketView
{
    // Members of the chart that its pieces and views read: its indicators and custom lines, the
    // dashboard and crosshair state, the relative performance range and the AI sentiment gauge.
    internal sealed partial class ChartViewModel2
    {
        private bool dashboardFollowsCrosshair;
        private DateTime? crosshairDate;
        private float relativePerformanceMin;
        private float relativePerformanceMax;
        private float relativePerformanceLast;

        public IEnumerable<ViewIndicator> Indicators => ChartModel?.Indicators ?? Enumerable.Empty<ViewIndicator>();

        public ObservableCollection<CustomLine2> CustomLines => ChartModel?.CustomLines;

        public bool DashboardFollowsCrosshair
        {
            get => dashboardFollowsCrosshair;
            set => SetPropertyWithDependents(ref dashboardFollowsCrosshair, value, nameof(DashboardFollowsCrosshair), nameof(DashboardBackgroundColor));
        }

        /// <summary>
        /// The date under the crosshair; null when the crosshair is not on the chart.
        /// </summary>
        public DateTime? CrosshairDate
        {
            get => crosshairDate;
            set => SetProperty(ref crosshairDate, value);
        }

        public float RelativePerformanceMin
        {
            get => relativePerformanceMin;
            private set => SetProperty(ref relativePerformanceMin, value);
        }

        public float RelativePerformanceMax
        {
            get => relativePerformanceMax;
            private set => SetProperty(ref relativePerformanceMax, value);
        }

        public float RelativePerformanceLast
        {
            get => relativePerformanceLast;
            private set => SetProperty(ref relativePerformanceLast, value);
        }

        public SentimentGaugeViewModel AISentimentVM
        {
            get => sentimentViewModel;
            private set => sentimentViewModel = value;
        }

        /// <summary>
        /// A sub-indicator of the AI sentiment gauge was switched on or off: the AI sentiment
        /// indicator is calculated again.
        /// </summary>
        private void AISentimentVM_SelectionChanged(string indicatorDescription)
        {
            var indicator = AISentimentIndicator;
            if (indicator != null)
                _ = RefreshIndicatorAsync(indicator);
        }

        /// <summary>
        /// The application's compare sources changed; views bound to them read them again.
        /// </summary>
        private void Environment_Instance_OnCompareSourcesChanged()
        {
            OnPropertyChanged("CompareSources");
        }

        public string Layout
        {
            get => ChartModelView?.Layout;
            set
            {
                if (ChartModelView == null || ChartModelView.Layout == value)
                    return;
                ChartModelView.Layout = value;
                OnPropertyChanged();
            }
        }

        public bool IsEligibleForAggregation => HasViewBars;

        /// <summary>
        /// The date format of the chart's bar duration.
        /// </summary>
        public string DateFormat => BarHelper.GetDateFormat(Duration);

        /// <summary>
        /// A new custom line takes the chart's custom line colour and no style of its own.
        /// </summary>
        public (bool UseDefaultColor, string LineStyle) CustomLineParameters => (true, string.Empty);

        public IEnumerable<IBar> GetVisibleBars() => ViewBars.Where(b => !b.IsLookForward);

        public string GetNewCustomLineName()
        {
            var names = new HashSet<string>(CustomLines?.Select(l => l.Name) ?? Enumerable.Empty<string>());
            var number = names.Count + 1;
            while (names.Contains("Line " + number))
                number++;
            return "Line " + number;
        }

        public void AddCustomLine(CustomLine2 line)
        {
            CustomLineService.AttachLine(line);
            CustomLines?.Add(line);
            NotifyCustomLinesChanged();
        }

        public void NotifyCustomLinesChanged()
        {
            OnPropertyChanged(nameof(CustomLines));
            MarkPortfolioDirty();
        }

        /// <summary>
        /// Applies the template saved in a file.
        /// </summary>
        private Task LoadSettingsAsync(string path) => ApplyTemplateAsync2(BusinessServer.TemplateManager.Instance.LoadUserTemplate(path));

        private Shared.BarRange time_range;

        private bool IsSetExecuted { get; set; }

        private const string ModificationPropResponse = nameof(IsViewDirty);

        /// <summary>
        /// The chart's main price-bar indicator.
        /// </summary>
        public ViewIndicator BarIndicator => ChartModel?.BaseStockIndicator;

        /// <summary>
        /// A time outside the market exchange's trading hours.
        /// </summary>
        private bool IsPreMarketOrPostClose(DateTime time) => exchange != null && !exchange.Is24_7 && (time.TimeOfDay < exchange.BeginTrading || time.TimeOfDay >= exchange.EndTrading);

        private Task CalculatePredictedTrueRangeTwoMonthsDataPoints() => Task.Run(() => RecalculateIndicators(DelegateCache.Instance.IsPredictedTrueRange));

        private Task GetStrikePricesDeltaInformation() => Task.Run(() => RecalculateIndicators(DelegateCache.Instance.IsStrikePriceIndicator));

        private void RecalculateIndicators(Func<ViewIndicator, bool> which)
        {
            foreach (var indicator in Indicators.Where(which).ToList())
                CalculateIndicator(indicator, false);
        }

        private static long GetIndicatorOrder(ViewIndicator indicator) => indicator.IndicatorId;

        /// <summary>
        /// Takes the data's first and last bar as the chart's data range.
        /// </summary>
        private BarsData UpdateDataRange(BarsData data)
        {
            if (data != null && data.Bars.Count > 0)
            {
                DataBegin = data.Bars[0].StartTime;
                DataEnd = data.Bars[data.Bars.Count - 1].StartTime;
            }
            return data;
        }

        private void ApplyChartData(BarsData data)
        {
            if (data != null)
                SetBars(Duration, data);
        }
    }
}
