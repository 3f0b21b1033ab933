namespace MarketView
{
    /// <summary>
    /// State shared by the grids' cells: whether they show the neural-linked series.
    /// </summary>
    internal static class GridElements
    {
        internal static bool IsLinking { get; set; }
    }
}
