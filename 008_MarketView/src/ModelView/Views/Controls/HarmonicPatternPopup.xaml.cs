/*
 * Popup content that hides itself when its close button is clicked, by collapsing its own
 * visibility instead of removing it.
 */
#nullable disable
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views.Controls
{
	/// <summary>
	/// Interaction logic for HarmonicPatternPopup.xaml
	/// </summary>
	public partial class HarmonicPatternPopup : UserControl
	{
		public HarmonicPatternPopup()
		{
			InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Visibility = Visibility.Collapsed;
		}
	}
}
