namespace MarketView
{
    /// <summary>
    /// A range length in days with its position in the list of range lengths.
    /// </summary>
    internal sealed class IntPairSpan<TDays, TIndex>
    {
        public IntPairSpan(TDays days, TIndex index)
        {
            Days = days;
            Index = index;
        }

        public TDays Days { get; }

        public TIndex Index { get; }
    }
}
