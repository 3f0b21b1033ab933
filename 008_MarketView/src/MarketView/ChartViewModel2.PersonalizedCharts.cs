using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using BusinessServer;
using ModelView.Models;
using Shared;
using TaldaDex.Code;

namespace MarketView
{
    // The members the personalized-chart piece (ModelView.PersonalizedCharts.cs) works with: the
    // chart's bars as arrays, the candlestick pattern table, the busy tokens of its refreshes and
    // the relative performance panel.
    internal sealed partial class ChartViewModel2
    {
        /// <summary>
        /// The cancellation token of each running refresh, by indicator abbreviation.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> BusyTasksDict { get; } = new Dictionary<string, CancellationTokenSource>();

        public CandlestickPatternTable CandlestickPatternData { get; } = new CandlestickPatternTable();

        private IList<DateTime> Dates => (ViewBars ?? new List<IBar>()).Select(b => b.StartTime).ToList();

        private float[] Opens => (ViewBars ?? new List<IBar>()).Select(b => b.Open).ToArray();

        private float[] Highs => (ViewBars ?? new List<IBar>()).Select(b => b.High).ToArray();

        private float[] Lows => (ViewBars ?? new List<IBar>()).Select(b => b.Low).ToArray();

        private float[] Closes => (ViewBars ?? new List<IBar>()).Select(b => b.Close).ToArray();

        /// <summary>
        /// The ticker of the chart's contract.
        /// </summary>
        private string Identifier => Symbol?.Name;

        /// <summary>
        /// The relative performance panel's range.
        /// </summary>
        public float HighDataValue => RelativePerformanceMax;

        public float LowDataValue => RelativePerformanceMin;

        /// <summary>
        /// The colours the relative performance panel picks by its values: the last value in the
        /// candle up colour at or above zero and in the down colour below it, the other side of
        /// zero in the opposite colour, the zero mark and the text in the axis colour.
        /// </summary>
        public SolidColorBrush ColorPickerIndicator => PickPerformanceColor(RelativePerformanceLast >= 0);

        public SolidColorBrush ColorPickerSecondary => PickPerformanceColor(RelativePerformanceLast < 0);

        public string ColorPickerZero => axisColorText;

        public string ColorPickerText => axisColorText;

        private static SolidColorBrush PickPerformanceColor(bool up) =>
            ResourceLookup.FindResource<SolidColorBrush>(up ? "CandleUpColor" : "CandleDownColor");
    }

    /// <summary>
    /// The licence mark of a named indicator in a list (ChartViewModel2.GetIndicatorNameIndexPairs).
    /// </summary>
    internal static class IndicatorNameLicence
    {
        /// <summary>
        /// 0 while the licence covers the catalogue indicator of that name, else the entry's
        /// position plus one; a name the catalogue lacks counts as not covered.
        /// </summary>
        internal static long GetUniqueHash(this (string abr, int index) entry)
        {
            var indicator = IndicatorManager.Instance.GetIndicator(entry.abr);
            return indicator != null && ViewIndicator.IsIndicatorLicensed(indicator) ? 0 : entry.index + 1L;
        }
    }

    /// <summary>
    /// The candlestick patterns found in a chart's bars, counted per pattern over a time frame.
    /// </summary>
    internal sealed class CandlestickPatternTable : ObservableViewModel
    {
        private CandlestickPatternsDictionary patterns = new CandlestickPatternsDictionary();
        private IList<DateTime> dates = new List<DateTime>();
        private string identifier;
        private bool isBusy;
        private bool isExtendedBusy;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public bool IsExtendedBusy
        {
            get => isExtendedBusy;
            set => SetProperty(ref isExtendedBusy, value);
        }

        /// <summary>
        /// The indicator names the licence does not cover; while it holds the candlestick patterns
        /// indicator, no pattern is found.
        /// </summary>
        public List<string> UnlicensedIndicatorList { get; set; } = new List<string>();

        /// <summary>
        /// The tickers whose bars gave patterns in an extended tabulation.
        /// </summary>
        public ObservableCollection<string> TickersWithData { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The count of each pattern found by the last tabulation.
        /// </summary>
        public Dictionary<CandlestickPatternType, int> Results { get; private set; } = new Dictionary<CandlestickPatternType, int>();

        public bool HasData => Results.Count > 0;

        /// <summary>
        /// Finds the patterns in the bars given as arrays in step with the dates, over the
        /// indicator's Periods (50 when not set, as the indicator calculation takes it).
        /// </summary>
        public void CreateCandlestickPatternData(ChartViewModel2 chart, ViewIndicator indicator, IList<DateTime> barDates, float[] opens, float[] highs, float[] lows, float[] closes, string ticker)
        {
            identifier = ticker;
            dates = barDates ?? new List<DateTime>();
            patterns = new CandlestickPatternsDictionary();
            if (UnlicensedIndicatorList.Contains(IndicatorAbbreviations.CandlestickPatterns) || indicator?.Indicator == null)
                return;
            var bars = dates.Select((date, i) => (IBar)new PBar { StartTime = date, Open = opens[i], High = highs[i], Low = lows[i], Close = closes[i], Duration = chart.Duration }).ToList();
            var parameters = new CandlestickPatterns.Parameters
            {
                Periods = indicator.Indicator.GetParameterValue<int>("Periods", 50),
                SelectionCriteria = type => true,
                ConfidenceLevelCriteria = pattern => true,
            };
            patterns = CandlestickPatterns.FindPatterns(bars, parameters);
        }

        /// <summary>
        /// Counts the patterns of the bars within the time frame (a bar range name such as
        /// "Month3", counted back from the last bar; any other text takes all the bars). The
        /// extended tabulation lists the chart's ticker among the tickers with data when it found
        /// any pattern.
        /// </summary>
        public Task TabulateCandlestickPatternResults(ChartViewModel2 chart, string timeFrame, bool extended)
        {
            var start = DateTime.MinValue;
            if (dates.Count > 0 && Enum.TryParse(timeFrame, out BarRange range) && BarHelper.IsBarRangeValid(chart.Duration, range) && range != BarRange.Custom)
                start = BarHelper.GetRangeStartTime(chart.Duration, range, null, dates[dates.Count - 1]);
            Results = patterns.Values.Where(p => p.BarDateTime >= start)
                .SelectMany(p => p.PatternList)
                .GroupBy(p => p.PatternType)
                .ToDictionary(g => g.Key, g => g.Count());
            if (extended && HasData && identifier != null && !TickersWithData.Contains(identifier))
                TickersWithData.Add(identifier);
            OnPropertyChangedEx(nameof(Results), nameof(HasData));
            return Task.CompletedTask;
        }
    }
}
