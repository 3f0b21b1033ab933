using MarketView;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Keys under which the chart model (ChartViewModel2's strategy context) stores the two
    /// Heikin Ashi series values, high and low, beside a strategy step.
    /// </summary>
    internal static class DataValueNames
    {
        public static readonly string HIGH_VAL = ResourceStrings.Lookup(168639);
        public static readonly string LOW_VAL = ResourceStrings.Lookup(168654);
    }
}
