using System.Windows;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Views.Activation
{
    /// <summary>
    /// Shown when the registration period has ended: the user registers (asks for a licence) or
    /// closes. Its result is true only when a valid licence is then in place.
    /// </summary>
    public sealed class RegistrationPeriodWindow : Window
    {
        public RegistrationPeriodWindow()
        {
            Title = ResourceStrings.GetString(IDCode.IDC_MV_RegistrationPeriodMessageTitle);
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var registerButton = new Button();
            registerButton.Click += (s, e) =>
            {
                RegistrationPeriodGuard.RequestLicense(true);
                DialogResult = Slps.License.IsValid;
            };
            var closeButton = new Button();
            closeButton.Click += (s, e) => DialogResult = false;
            var panel = new StackPanel();
            panel.Children.Add(registerButton);
            panel.Children.Add(closeButton);
            Content = panel;
        }
    }
}
