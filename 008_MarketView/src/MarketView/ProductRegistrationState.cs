/*
 * Exposes product registration state to bindings; every property returns a fixed value, so
 * bindings always see an expired registration with a Register label.
 */
using System.Windows.Input;
using static ModelView.Commands.ViewCommands;

namespace MarketView
{
    internal sealed class ProductRegistrationState : ViewModelBase
    {
        public int RegistrationDaysLeft => -1;
        public bool IsRegistrationAboutToExpire => true;
        public bool IsRegistrationExpired => true;

        public string RegistrationButtonLabel => "Register";

        public void BindEnterProductKey(ExecutedRoutedEventHandler onExexuteRegistration)
        {
            // CanExecute is always set to true, so the enter-product-key command is never
            // disabled.
            AddCommandBinding(EnterProductKey, onExexuteRegistration, (s, e) => e.CanExecute = true);
        }
    }
}
