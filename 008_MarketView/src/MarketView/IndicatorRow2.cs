namespace MarketView
{
    /// <summary>
    /// A sorted column as ViewFieldBuilder applies it: the field's name, its place among the
    /// sorted columns, the item's view flags and the direction.
    /// </summary>
    internal sealed class IndicatorRow2<TName, TOrder, TFlags, TDescending>
    {
        public IndicatorRow2(TName fullAbbreviation, TOrder sortOrder, TFlags flags, TDescending isDescending)
        {
            FullAbbreviation = fullAbbreviation;
            SortOrder = sortOrder;
            Flags = flags;
            IsDescending = isDescending;
        }

        public TName FullAbbreviation { get; }

        public TOrder SortOrder { get; }

        public TFlags Flags { get; }

        public TDescending IsDescending { get; }
    }
}
