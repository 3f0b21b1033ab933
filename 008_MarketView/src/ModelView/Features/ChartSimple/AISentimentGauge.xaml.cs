/*
 * WPF user control code-behind; its constructor only builds the XAML-defined visual tree via
 * InitializeComponent.
 */
namespace ModelView.Features.ChartSimple {
    
    
    /// <summary>
    /// AISentimentGauge
    /// </summary>
    public partial class AISentimentGauge : System.Windows.Controls.UserControl {
        
        public AISentimentGauge() {
            InitializeComponent();
        }
    }
}
