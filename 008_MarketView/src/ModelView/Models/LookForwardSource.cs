namespace ModelView.Models
{
    /// <summary>
    /// Where a grid opened from a chart takes its look-forward periods: with Disabled the grid
    /// keeps the periods its context hands in instead of its template's.
    /// </summary>
    internal enum LookForwardSource
    {
        Enabled,
        Disabled
    }
}
