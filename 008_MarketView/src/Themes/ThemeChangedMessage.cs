namespace Themes
{
    /// <summary>
    /// Sent through the messenger after the colour theme has changed, so that open views restyle.
    /// </summary>
    public sealed class ThemeChangedMessage : Utility.Messaging.MessageBase
    {
    }
}
