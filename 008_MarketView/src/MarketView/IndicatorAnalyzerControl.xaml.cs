/*
 * Binds an indicator collection view model to a tab control whose second tab holds favorites. When
 * the control loads, it opens on the tab recorded in a saved setting, and any license change sends
 * it back to the first tab. Dropping a list of indicators adds each one as a favorite.
 */
using Infragistics.Windows.Controls;
using ModelView.Models;
using ModelView.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class IndicatorTabsView : UserControl
    {
        /// <summary>
        /// Shared by the constructor, which makes it the DataContext, and the drop handler, which
        /// adds favorites to it.
        /// </summary>
        readonly IndicatorCollectionViewModel _FavoriteIndViewModel;

        public IndicatorTabsView()
        {
            InitializeComponent();

            EnforceLicenseCode();

            _FavoriteIndViewModel = new IndicatorCollectionViewModel();
            _FavoriteIndViewModel.Refresh();
            DataContext = _FavoriteIndViewModel;

            Loaded += delegate (object s, RoutedEventArgs e)
            {
                // Index 1 is the favorites tab, the same index HandleTabSelectionChanged saves as
                // true.
                IndicatorTabControl.SelectedIndex = ModelView.Properties.Settings.Default.ShowFavoriteIndicatorsOnOpen == true ? 1 : 0;

                // Subscribed on Loaded and removed on Unloaded, so the handler stays attached only
                // while the view is in the tree.
                Slps.License.LicenseChanged += LicenseChanged;
            };

            Unloaded += delegate (object s, RoutedEventArgs e)
            {
                Slps.License.LicenseChanged -= LicenseChanged;
            };
        }

        private void LicenseChanged(object sender, EventArgs e)
        {
            EnforceLicenseCode();
        }

        private void EnforceLicenseCode()
        {
            IndicatorTabControl.SelectedIndex = 0;
        }

        void HandleFavIndicatorsTabDrop(object sender, DragEventArgs e)
        {
            try
            {
                // A drop with no List<object> payload is ignored and left unhandled.
                if (e.Data.GetData(typeof(List<object>)) != null)
                {
                    var dropList = e.Data.GetData(typeof(List<object>)) as List<object>;

                    if (null != dropList)
                    {
                        if (dropList.IsAny())
                        {
                            // Items that are not ViewIndicator are skipped, but a non-empty list
                            // still marks the drop handled.
                            foreach (var ind in dropList.OfType<ViewIndicator>())
                                _FavoriteIndViewModel.AddFavorite(ind.Abbreviation);

                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("Please select correct indicator to make it as Favorite" + ex.Message);
            }
        }

        void HandleTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Update options to show favorites on open.
            ModelView.Properties.Settings.Default.ShowFavoriteIndicatorsOnOpen = (IndicatorTabControl.SelectedIndex == 1);
        }
    }
}
