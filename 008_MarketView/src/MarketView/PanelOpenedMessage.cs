namespace MarketView
{
    /// <summary>
    /// Sent through the messenger when an earnings point opens its panel, so that the other
    /// points close theirs.
    /// </summary>
    internal sealed class PanelOpenedMessage : Utility.Messaging.MessageBase
    {
        public PanelOpenedMessage(EarningPointControl control)
        {
            Control = control;
        }

        public EarningPointControl Control { get; }
    }
}
