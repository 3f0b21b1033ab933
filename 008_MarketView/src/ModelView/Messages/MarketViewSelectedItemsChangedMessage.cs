using Shared;

namespace ModelView.Messages
{
    /// <summary>
    /// This message is fired when the selected items in a MarketView are changed
    /// </summary>
    public class MarketViewSelectedItemsChangedMessage : Utility.Messaging.MessageBase
    {
        /// <summary>
        /// Carries no data; receivers only learn that the selection changed and must query the
        /// current selection themselves.
        /// </summary>
        public MarketViewSelectedItemsChangedMessage()
        {
        }
    }
}
