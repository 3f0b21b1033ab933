namespace MarketView
{
    /// <summary>
    /// The tag of an AI core weight item: how its values are rounded (-1: one decimal, -2: two).
    /// </summary>
    internal sealed class IndicatorTag4
    {
        public int Rounding { get; set; }
    }
}
