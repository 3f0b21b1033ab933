using System.Windows.Controls;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for BusyControl.xaml
    /// </summary>
    public partial class BusyControl : UserControl
    {
        /// <summary>
        /// Has no code-behind logic beyond loading its markup.
        /// </summary>
        public BusyControl()
        {
            InitializeComponent();            
        }
    }
}
