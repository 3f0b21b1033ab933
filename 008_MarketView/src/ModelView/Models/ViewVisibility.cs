namespace ModelView.Models
{
    /// <summary>
    /// Bits of an indicator item's Flags beside its views (ItemView uses 1 to 16): an item with
    /// IncludeInActiveState set counts for its indicator's active state.
    /// </summary>
    [System.Flags]
    public enum ViewVisibility : long
    {
        None = 0,
        IncludeInActiveState = 32,
    }
}
