using MarketView;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Keys under which the chart model (ChartViewModel2's harmonic context) stores the recognised
    /// harmonic patterns and the pattern dates on an indicator's value holders.
    /// </summary>
    internal static class ChoppinessAndPatternsMetrics
    {
        public static readonly string HARMONIC_PATTERNS = ResourceStrings.Lookup(145546);
        public static readonly string PATTERN_TIST_KEY = ResourceStrings.Lookup(214763);
    }
}
