namespace MarketView
{
    /// <summary>
    /// A grid column with the key it is shown under (the indicator item's full abbreviation).
    /// </summary>
    internal sealed class ColumnLabelPair<TColumn, TKey>
    {
        public ColumnLabelPair(TColumn column, TKey itemKey)
        {
            Column = column;
            ItemKey = itemKey;
        }

        public TColumn Column { get; }

        public TKey ItemKey { get; }
    }
}
