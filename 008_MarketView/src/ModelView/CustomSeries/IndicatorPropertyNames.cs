using MarketView;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Keys under which the chart model (ChartViewModel2's strategy context) stores a strategy's
    /// steps on an indicator's value holders, and the count of bars after the strategy's last bar
    /// on the newest holder.
    /// </summary>
    internal static class IndicatorPropertyNames
    {
        public static readonly string STRATEGY_STEPS = ResourceStrings.Lookup(195868);
        public static readonly string GLOBAL_INDEX = ResourceStrings.Lookup(165896);
    }
}
