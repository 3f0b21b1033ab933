using System.Windows.Input;

namespace MarketView
{
    /// <summary>
    /// The key of a key event as the main window's shortcuts read it. With Alt down WPF reports
    /// Key.System and the key itself in SystemKey.
    /// </summary>
    internal static class KeyEventArgsExtensions
    {
        /// <summary>
        /// The key pressed, repeats of a held key included.
        /// </summary>
        internal static Key RepeatedKey(this KeyEventArgs e) => e.Key == Key.System ? e.SystemKey : e.Key;

        /// <summary>
        /// The key pressed, but Key.None for the repeats of a held key.
        /// </summary>
        internal static Key TappedKey(this KeyEventArgs e) => e.IsRepeat ? Key.None : e.RepeatedKey();
    }
}
