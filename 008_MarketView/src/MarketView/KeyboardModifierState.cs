/*
 * Exposes the current Alt and Ctrl key states as bindable properties through one shared instance;
 * NotifyModifiersChanged raises change notifications and then sends a ChartMessage through the
 * default messenger.
 */
using System.Windows.Input;
using Utility.Messaging;
namespace MarketView {
    // A singleton.
    internal sealed class KeyboardModifierState : ObservableViewModel{
        public static KeyboardModifierState Instance {get;} = new KeyboardModifierState();

        /// <summary>
        /// Nothing is cached: each get queries Keyboard directly, so bound views see new values
        /// only after NotifyModifiersChanged runs.
        /// </summary>
        public bool LeftAlt => Keyboard.IsKeyDown(Key.LeftAlt);
        public bool RightAlt => Keyboard.IsKeyDown(Key.RightAlt);
        public bool LeftCtrl => Keyboard.IsKeyDown(Key.LeftCtrl);
        public bool RightCtrl => Keyboard.IsKeyDown(Key.RightCtrl);

        public void NotifyModifiersChanged() {
            Notify(new string[] { ResourceStrings.Lookup(5367), ResourceStrings.Lookup(5382), ResourceStrings.Lookup(5399), ResourceStrings.Lookup(5416) });

            Messenger.Default.Send(new ChartMessage());
        }
    }
}
