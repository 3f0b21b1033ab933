#nullable disable
using System.Windows.Controls;

namespace ModelView.Views.Controls
{
	/// <summary>
	/// Interaction logic for CandlestickPatternHelp.xaml
	/// </summary>
	public partial class CandlestickPatternHelp : UserControl
	{
		public CandlestickPatternHelp()
		{
			// Builds the help button declared in the XAML; no other setup happens here.
			InitializeComponent();
		}
	}
}
