namespace MarketView
{
    /// <summary>
    /// What an indicator needs or is, beside its group: another quote's bars, predictions, or one of
    /// the indicators whose labels sit on the price axis.
    /// </summary>
    [System.Flags]
    internal enum IndicatorType
    {
        None = 0,
        IsQuote = 1,
        IsPrediction = 2,
        MagicVolumeIndicator = 4,
        StrikePriceCalculator = 8,
    }
}
