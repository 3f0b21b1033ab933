/*
 * Lists which way a candlestick pattern points: neither, bullish, bearish or both.
 */
namespace TaldaDex.Code
{
    public enum CandlestickPatternPrediction
    {
        None,
        Bullish,
        Bearish,
        BullishAndBearish,
    }
}
