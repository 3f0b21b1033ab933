namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for HeaderWebSearchControl.xaml
    /// </summary>
    public partial class HeaderWebSearchControl
    {
        /// <summary>
        /// Loads the search border and combo box declared in the XAML.
        /// </summary>
        public HeaderWebSearchControl() => InitializeComponent();
    }
}
