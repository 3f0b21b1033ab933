/*
 * Opens a context menu under a toggle button and rebuilds its view entries only when ViewManager
 * reports a new revision. On a rebuild, the entries from the previous build are removed, views are
 * reloaded, a fresh section is built from the menu items, and favourites are loaded. Favourite
 * checks are refreshed on every click against the DataContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MarketView;
using Shared;

namespace ModelView.Controls
{
    /// <summary>
    /// Interaction logic for ViewsButton.xaml
    /// </summary>
    public partial class ViewsButton : UserControl
    {
        readonly ContextMenu _contextMenu;
        readonly MenuItem _defaultItem;
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewType), typeof(ViewsButton), new PropertyMetadata(ViewType.None));
        List<Control> _menuItems = new List<Control>();
        /// <summary>
        /// Passed by reference to HasRevisionChanged, so the call can update it between clicks.
        /// </summary>
        int _count = -1;

        public ViewsButton()
        {
            InitializeComponent();
            _contextMenu = this.FindResource("mainContextMenu") as ContextMenu;

            // Throws if the menu has no MenuItem tagged "default".
            _defaultItem = _contextMenu.Items.OfType<MenuItem>().First(x => (string)x.Tag == "default");
        }

        public ViewType ViewType
        {
            get => (ViewType)GetValue(ViewTypeProperty);
            set => SetValue(ViewTypeProperty, value);
        }

        private void buttonClick(object sender, RoutedEventArgs e)
        {
            if (ViewManager.HasRevisionChanged(ref _count))
            {
                foreach (var control in _menuItems)
                {
                    _contextMenu.Items.Remove(control);
                }
                ViewManager.ReloadAll();
                // The returned list is stored so that the next rebuild removes exactly these
                // entries.
                _menuItems = ViewManager.BuildMenuSection(_contextMenu.Items, ViewType, "select", "close", _defaultItem);
                ViewManager.LoadFavorites();
            }

            ViewManager.UpdateFavoriteChecks(_contextMenu.Items, DataContext);
            ContextMenu contextMenu = _contextMenu;
            contextMenu.PlacementTarget = this.MenuToggleButton;
            contextMenu.Placement = PlacementMode.Bottom;
            // The menu opens only while the toggle reads checked, so a click that unchecks it
            // leaves the menu shut.
            contextMenu.IsOpen = this.MenuToggleButton.IsChecked == true;
        }

        void CloseContextMenu(object sender, RoutedEventArgs e)
        {
            // Unchecking keeps the toggle state in line with a closed menu for the next click.
            this.MenuToggleButton.IsChecked = false;
        }
    }
}
