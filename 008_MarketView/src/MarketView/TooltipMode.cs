namespace MarketView
{
    /// <summary>
    /// Which chart tooltips are shown: none, or all.
    /// </summary>
    internal enum TooltipMode
    {
        None,
        All
    }
}
