/*
 * Groups a notification's kind, title and message into one value.
 */
#pragma warning disable 1591

namespace MarketView
{
    internal struct NotificationInfo
    {
        public Shared.NotificationType Kind;
        public string Title;
        public string Message;
    }
}
