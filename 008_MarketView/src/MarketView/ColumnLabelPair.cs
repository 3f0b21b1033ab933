namespace MarketView
{
    /// <summary>
    /// Two values that travel together: a grid column with the key it is shown under (the indicator
    /// item's full abbreviation), a range length in days with its position, or an indicator with the
    /// chart or grid that holds it.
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
