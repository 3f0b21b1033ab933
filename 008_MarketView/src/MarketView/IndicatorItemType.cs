namespace DataModel
{
    /// <summary>
    /// What an indicator item's view object is: a plain value, or the line that holds the item's chart
    /// style.
    /// </summary>
    internal enum IndicatorItemType
    {
        Value,
        LineContainer,
    }
}
