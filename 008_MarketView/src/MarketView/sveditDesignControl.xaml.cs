/*
 * Drives a menu of indicators whose item headers are check boxes, and turns clicks into IsActive
 * changes on the bound models. When a menu item initializes, it is stored in its check box's Tag,
 * so a click on the check box itself can find the menu item it belongs to. Clicks on a check box
 * or a top-level item then go through UpdateSubMenuChecked, which sets either one ViewIndicator or
 * every item of a group. Sub-item clicks only flip the check box. A view filter keeps calculated
 * indicators out of the menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ModelView;
using ModelView.Models;

namespace MarketView
{
    internal sealed partial class IndicatorMenuControl : UserControl
    {
        #region Event receiver

        public IndicatorMenuControl()
        {
            InitializeComponent();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) state is forced to false, so the check box stays two-state
            // and the model receives false.
            CheckBox chkBox = e.OriginalSource as CheckBox;
            if (chkBox.IsChecked == null)
            {
                chkBox.IsChecked = false;
            }
            // The Tag comes from menuItem_Initialized; if it is not a menu item, the cast yields
            // null and UpdateSubMenuChecked returns at once.
            Infragistics.Controls.Menus.XamMenuItem menuItem = chkBox.Tag as Infragistics.Controls.Menus.XamMenuItem;
            UpdateSubMenuChecked(menuItem, chkBox.IsChecked);
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            ViewIndicator item = e.Item as ViewIndicator;
            if (item != null)
            {
                if (item.GroupType ==  Shared.IndicatorGroupType.Calculated)
                {
                    e.Accepted = false;
                }
            }
        }

        #endregion
        private void menuItem_Initialized(object sender, EventArgs e)
        {
            Infragistics.Controls.Menus.XamMenuItem menuItem = sender as Infragistics.Controls.Menus.XamMenuItem;
            CheckBox chkBox = menuItem.Header as CheckBox;
            // Only the first initialization sets the Tag, and an existing Tag is kept.
            if (chkBox.Tag == null)
            {
                chkBox.Tag = menuItem;
            }
        }
        private void SubMenu_XamMenuItem_Click(object sender, EventArgs e)
        {
            Infragistics.Controls.Menus.XamMenuItem menuItem = sender as Infragistics.Controls.Menus.XamMenuItem;
            CheckBox chkBox = menuItem.Header as CheckBox;
            // Only the header check box changes here; UpdateSubMenuChecked is not called, so the
            // model is left to the check box's own binding or click handling.
            if (chkBox.IsChecked == null)
            {
                chkBox.IsChecked = false;
            }
            else
            {
                chkBox.IsChecked = !chkBox.IsChecked.Value;
            }
        }

        private void XamMenuItem_Click(object sender, EventArgs e)
        {
            Infragistics.Controls.Menus.XamMenuItem menuItem = sender as Infragistics.Controls.Menus.XamMenuItem;
            CheckBox chkBox = menuItem.Header as CheckBox;
            // A null state becomes false rather than being toggled; otherwise the state is
            // inverted, so true becomes false and false becomes true.
            if (chkBox.IsChecked == null)
            {
                chkBox.IsChecked = false;
            }
            else
            {
                chkBox.IsChecked = !chkBox.IsChecked.Value;
            }

            UpdateSubMenuChecked(menuItem, chkBox.IsChecked);
        }

        private void UpdateSubMenuChecked(Infragistics.Controls.Menus.XamMenuItem item, bool? chkState)
        {
            if (item == null) return;

            if (item.DataContext is CollectionViewGroup)
            {
                if (item.ItemsSource != null)
                {
                    // For a group, every element of ItemsSource must be a ViewIndicatorItem or the
                    // loop's cast throws. Each item becomes active only when chkState is true, so
                    // both null and false clear it.
                    foreach (ViewIndicatorItem itemObject in item.ItemsSource)
                    {
                        itemObject.IsActive =  chkState == true && chkState==true;
                    }
                }
            }
            else
            {
                ViewIndicator viewIndicator = item.DataContext as ViewIndicator;
                if (viewIndicator != null)
                {
                    // A single indicator receives the nullable state as is.
                    viewIndicator.IsActive = chkState;
                }
            }


        }

    }
}
