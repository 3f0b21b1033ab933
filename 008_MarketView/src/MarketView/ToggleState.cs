namespace MarketView
{
    /// <summary>
    /// Two-way switch carried by MarkerKindChangedMessage; Off is the default.
    /// </summary>
    public enum ToggleState
    {
        Off,
        On,
    }
}
