namespace MarketView
{
    /// <summary>
    /// What an indicator request does on a chart: Low updates indicators already shown, Medium adds
    /// indicators, High removes them, Retry rebuilds the chart after a failed load.
    /// </summary>
    internal enum IndicatorOperation
    {
        Low,
        Medium,
        High,
        Retry,
    }
}
