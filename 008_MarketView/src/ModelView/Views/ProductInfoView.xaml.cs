/*
 * WPF user control code-behind that loads its XAML layout and exposes a string field starting
 * empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for ProductInfoView.xaml
    /// </summary>
    public sealed partial class ProductInfoView : UserControl
    {
        public string DownloadURL = string.Empty;

        public ProductInfoView()
        {
            // Named elements from the XAML stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
