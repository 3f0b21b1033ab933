using MarketView;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Keys under which the chart model (ChartViewModel2's cup-and-handle populator) stores the
    /// recognised cup-and-handle patterns and their bar dates on an indicator's value holders.
    /// </summary>
    internal static class ModelExtraData
    {
        public static readonly string KEY_CUP_AND_HANDLE = ResourceStrings.Lookup(195843);
        public static readonly string KEY_PATTERN_SUBJECT = ResourceStrings.Lookup(214763);
    }
}
