namespace MarketView
{
    /// <summary>
    /// The kind of file dialog the presenter shows.
    /// </summary>
    internal enum RunMode
    {
        Open,
        Save
    }
}
