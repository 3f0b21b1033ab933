/*
 * A WPF user control that exposes its message as a string dependency property, so that XAML can
 * bind or style the text.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for TakingTooLongControl.xaml
    /// </summary>
    public partial class TakingTooLongControl : UserControl
    {
        /// <summary>
        /// It is registered without metadata, so the default value is null and no callback runs
        /// when the value changes.
        /// </summary>
        public static readonly DependencyProperty TakingTooLongTextProperty = DependencyProperty.Register(nameof(TakingTooLongText), typeof(string), typeof(TakingTooLongControl));

        public TakingTooLongControl()
        {
            InitializeComponent();
        }

        public string TakingTooLongText
        {
            get { return (string)GetValue(TakingTooLongTextProperty); }
            set { SetValue(TakingTooLongTextProperty, value); }
        }
    }
}
