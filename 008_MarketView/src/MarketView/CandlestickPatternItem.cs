using TaldaDex.Code;

namespace MarketView
{
    /// <summary>
    /// One candlestick pattern in a chart's pattern list: whether the chart's candlestick
    /// indicator may show it and how often it was found in the chart's bars.
    /// </summary>
    internal sealed class CandlestickPatternItem : ObservableViewModel
    {
        private bool isAvailable;
        private int count;

        public CandlestickPatternItem(CandlestickPatternType patternType)
        {
            PatternType = patternType;
        }

        public CandlestickPatternType PatternType { get; }

        public bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        public int Count
        {
            get => count;
            set => SetProperty(ref count, value);
        }
    }
}
