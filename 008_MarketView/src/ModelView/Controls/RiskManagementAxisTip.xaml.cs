/*
 * Code-behind of a WPF user control whose layout comes from XAML.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Controls {
    public partial class RiskManagementAxisTip : UserControl {
        public RiskManagementAxisTip() {
            // Builds the XAML-defined content; without it the control stays empty.
            this.InitializeComponent();
        }
    }
}
