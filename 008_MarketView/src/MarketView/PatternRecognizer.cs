using TaldaDex.Code;

namespace MarketView
{
    /// <summary>
    /// The candlestick patterns found in a chart's bars, by bar time, as the candlestick indicator's
    /// calculation (TaldaDex's recognisers) handed them back.
    /// </summary>
    internal sealed class PatternRecognizer
    {
        public CandlestickPatternsDictionary CandlestickPatterns { get; set; }
    }
}
