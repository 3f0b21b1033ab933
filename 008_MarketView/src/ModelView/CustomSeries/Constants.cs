using MarketView;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Keys under which the chart model (ChartViewModel2's candlestick context) stores the
    /// recognised candlestick patterns and the pattern dates on an indicator's value holders.
    /// </summary>
    internal static class Constants
    {
        public static readonly string ICHIMOKU_CANDLESTICK = ResourceStrings.Lookup(136783);
        public static readonly string ICHIMOKU_SYGNAL = ResourceStrings.Lookup(214763);
    }
}
