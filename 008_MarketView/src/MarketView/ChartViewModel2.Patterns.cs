using System;
using System.Collections.ObjectModel;
using System.Linq;
using ModelView.Models;
using TaldaDex.Code;
using Utility.Helpers;

namespace MarketView
{
    // The candlestick patterns the chart's candlestick indicator found, counted per pattern, and
    // the gauge items of its indicators.
    internal sealed partial class ChartViewModel2
    {
        private bool currentPatternHelpVisible;

        public ViewIndicator CandlestickPatternsIndicator => Indicators.FirstOrDefault(i => i.IsCandlestickPatterns);

        /// <summary>
        /// One entry per known pattern, created on first use.
        /// </summary>
        public ObservableCollection<CandlestickPatternItem> AllCandlestickPatterns =>
            allCandlestickPatterns ??= new ObservableCollection<CandlestickPatternItem>(
                Enum.GetValues(typeof(CandlestickPatternType)).Cast<CandlestickPatternType>()
                    .Where(t => t != CandlestickPatternType.None)
                    .Select(t => new CandlestickPatternItem(t)));

        public bool CurrentPatternHelpVisible
        {
            get => currentPatternHelpVisible;
            set => SetProperty(ref currentPatternHelpVisible, value);
        }

        private void CountCandlestickPattern(DateTime barTime)
        {
            foreach (var pattern in candlestickPatterns[barTime].PatternList)
                patternCounts[pattern.PatternType] = patternCounts.ItemWithKeyOrDefault(pattern.PatternType) + 1;
        }

        private void UpdatePatternItemCount(CandlestickPatternItem item)
        {
            item.Count = patternCounts.ItemWithKeyOrDefault(item.PatternType);
        }

        /// <summary>
        /// Every pattern is available exactly while the chart's candlestick indicator is active.
        /// </summary>
        private void UpdatePatternAvailability()
        {
            var updater = new PatternAvailabilityUpdater { Owner = this, Available = CandlestickPatternsIndicator?.IsActiveEx == true };
            AllCandlestickPatterns.ForEach(updater.ApplyPatternAvailability);
        }

        private void UpdateCandlestickPatternsVisibility()
        {
            UpdatePatternAvailability();
            OnPropertyChangedEx(nameof(CandlestickPatternsIndicator), nameof(AllCandlestickPatterns));
        }

        /// <summary>
        /// Includes or excludes the candlestick indicator's item of a pattern.
        /// </summary>
        private static void SetCandlestickPatternsState(ViewIndicator indicator, int index, bool available)
        {
            var item = indicator?.IndicatorItems.ElementAtOrDefault(index);
            if (item != null)
                item.Include = available;
        }

        private static bool HasGauge(DataModel.Indicator indicator, int index)
        {
            return indicator != null && indicator.HasGauge() && index >= 0 && index < indicator.GetIndicatorItems().Count;
        }

        private static void SetGaugeVisibility(DataModel.Indicator indicator, int index, bool isEnabled)
        {
            if (HasGauge(indicator, index))
                indicator.GetIndicatorItems()[index].Include = isEnabled;
        }

        private static string GetIndicatorName(DataModel.Indicator indicator) => indicator.Name;

        private static bool IsCompareItem(ViewIndicatorItem item) => item.GetViewIndicator()?.IsIndexCompare == true;
    }
}
