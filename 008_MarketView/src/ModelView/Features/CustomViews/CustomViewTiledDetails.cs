using System.Windows.Controls;

namespace ModelView.Features.CustomViews
{
    /// <summary>
    /// The tiled-template part of the custom view properties dialog; it shows the tiled template item
    /// that the dialog's DataContext holds: its layout and the template of each of its tiles.
    /// </summary>
    public partial class CustomViewTiledDetails : UserControl
    {
        public CustomViewTiledDetails() => InitializeComponent();
    }
}
