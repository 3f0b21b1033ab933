using System.Windows;
using System.Windows.Controls.Primitives;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// A popup that shows a busy indicator over its content while IsBusy is set.
    /// </summary>
    public class BusyPopup : Popup
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyPopup));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }
}
