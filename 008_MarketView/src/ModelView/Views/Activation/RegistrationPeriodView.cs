using System;
using System.Windows;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Views.Activation
{
    /// <summary>
    /// The reminder that the registration period is running out, shown inside the main window's
    /// registration dialog; closing it raises Closing, on which the window hides the dialog.
    /// </summary>
    public sealed class RegistrationPeriodView : UserControl
    {
        // The dialog's size when the window leaves room for it.
        private const double DialogWidth = 800;
        private const double DialogHeight = 500;

        public RegistrationPeriodView()
        {
            var closeButton = new Button();
            closeButton.Click += (s, e) => CloseView();
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = ResourceStrings.GetString(IDCode.IDC_MV_RegistrationPeriodMessageTitle) });
            panel.Children.Add(closeButton);
            Content = panel;
        }

        public event EventHandler Closing;

        public void CloseView() => Closing?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The dialog's size in an area of the given size; fitToArea shrinks it to the area.
        /// </summary>
        public void CalculateRegistrationDialogSize(double areaWidth, double areaHeight, out double width, out double height, bool fitToArea)
        {
            width = fitToArea ? Math.Min(DialogWidth, areaWidth) : DialogWidth;
            height = fitToArea ? Math.Min(DialogHeight, areaHeight) : DialogHeight;
        }
    }
}
