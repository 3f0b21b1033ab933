namespace MarketView
{
    /// <summary>
    /// Sent when the keyboard modifiers change, so charts can refresh what depends on them.
    /// Carries no data.
    /// </summary>
    internal sealed class ChartMessage : Utility.Messaging.MessageBase
    {
    }
}
