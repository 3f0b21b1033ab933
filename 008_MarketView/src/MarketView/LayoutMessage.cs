namespace MarketView
{
    /// <summary>
    /// Sent through the messenger when a chart's tile layout was cleared, so that tiled tabs
    /// lay out their grid again.
    /// </summary>
    internal sealed class LayoutMessage : Utility.Messaging.MessageBase
    {
        public LayoutMessage(object source)
        {
            Source = source;
        }

        /// <summary>
        /// The view model whose layout changed.
        /// </summary>
        public object Source { get; }
    }
}
