namespace MarketView
{
    /// <summary>
    /// The settings state whose grid filter is pushed to one scan view after another.
    /// </summary>
    internal struct FilterUpdateArgs
    {
        public ChartDisplayState Owner;
    }
}
