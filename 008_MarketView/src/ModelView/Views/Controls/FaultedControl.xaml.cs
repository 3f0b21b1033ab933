/*
 * Displays a fault reason and switches between a full layout and a compact one through the Compact
 * dependency property. The property-changed callback and OnApplyTemplate both call
 * HandleCompactPropertyChanged, which sets the visibility of the details panel and the buttons.
 * The Retry and Ignore buttons execute ViewCommands commands with this control as the target.
 */
#nullable disable
using ModelView.Commands;
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views.Controls
{
	/// <summary>
	/// Interaction logic for FaultedControl.xaml
	/// </summary>
	public partial class FaultedControl : UserControl
	{
		public static readonly DependencyProperty FaultReasonProperty = DependencyProperty.Register(nameof(FaultReason), typeof(string), typeof(FaultedControl));
		/// <summary>
		/// Compact defaults to false, so the details panel shows and the buttons stay hidden until
		/// Compact is set to true. The callback fires only when the value actually changes.
		/// </summary>
		public static readonly DependencyProperty CompactProperty = DependencyProperty.Register(nameof(Compact), typeof(bool), typeof(FaultedControl), new PropertyMetadata(false, CompactPropertyChanged));

        public FaultedControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Apply a template to the control
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Applies the current Compact value once the template exists, which covers the case
            // where Compact kept its default and the callback never ran.
            this.HandleCompactPropertyChanged();
        }

        public string FaultReason
        {
            get
            {
                return (string)base.GetValue(FaultReasonProperty);
            }

            set
            {
                base.SetValue(FaultReasonProperty, value);
            }
        }

        public bool Compact
		{
			get
			{
				return (bool)base.GetValue(CompactProperty);
			}
			
			set
			{
				base.SetValue(CompactProperty, value);
			}
		}


        private static void CompactPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var faultedControl = d as FaultedControl;
            if (!(d is FaultedControl))
            {
                return;
            }

            faultedControl.HandleCompactPropertyChanged();
        }

        private void HandleCompactPropertyChanged()
        {
            this.DetailsPanel.Visibility = this.Compact ? Visibility.Collapsed : Visibility.Visible;
            // The buttons follow the inverse of the details panel: when Compact is true, the
            // details are collapsed and Retry and Ignore are shown.
            this.IgnoreButton.Visibility = !this.Compact ? Visibility.Collapsed : Visibility.Visible;
            this.RetryButton.Visibility = !this.Compact ? Visibility.Collapsed : Visibility.Visible;
        }

        private void HandleRetryClick(object sender, RoutedEventArgs e)
        {
            ViewCommands.RetryLoadData.Execute(null, this);
        }

        private void HandleIgnoreClick(object sender, RoutedEventArgs e)
        {
            ViewCommands.IgnoreLoadDataError.Execute(null, this);
        }
	}
}
