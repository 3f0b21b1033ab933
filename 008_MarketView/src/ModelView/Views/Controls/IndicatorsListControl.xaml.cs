/*
 * Lists a view's chart indicators in a drop-down menu opened by a toggle button, with delete and
 * edit actions per entry. Each menu entry's DataContext is a MenuIndicator whose Indicator is
 * resolved by getVIndicator. Delete hands the indicator to the view model found in DataContext,
 * after unwrapping an ObjectDataProvider, and each handler chooses its call by the view model's
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MarketView;
using ModelView.Features.PropertyView;
using ModelView.Models;
using ModelView.Views;
using ModelView.Views.Controls;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for IndicatorsListControl.xaml
    /// </summary>
    public partial class IndicatorsListControl : UserControl
    {
        public IndicatorsListControl()
        {
            InitializeComponent();
        }

        private void buttonClick(object sender, RoutedEventArgs e)
        {
            // The menu is taken from the control's resources, placed below the toggle, and opened
            // or closed to match IsChecked.
            ContextMenu cm = this.Resources["cmButton"] as ContextMenu;
            cm.PlacementTarget = IndicatorsToggle;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            bool? d = IndicatorsToggle.IsChecked;
            cm.IsOpen = (bool)d;
        }

        private void CloseContextMenu(object sender, RoutedEventArgs e)
        {
            // Unchecking the toggle when the menu closes keeps the two in step, so the next click
            // opens it again.
            IndicatorsToggle.IsChecked = false;
        }

        private IChartIndicator? getVIndicator(object a)
        {
            // Returns the indicator only when the sender is a FrameworkElement bound to a
            // MenuIndicator. Any other sender is logged and gives null, and the callers then do
            // nothing.
            if (a is FrameworkElement f)
            {
                if (f.DataContext is MenuIndicator w)
                {
                    return w.Indicator;
                }
            }
            System.Diagnostics.Debug.WriteLine("Error" + ((a != null) ? a.ToString() : null));
            return null;
        }

        private void IndicatorDeleteClick(object sender, RoutedEventArgs e)
        {
            if (!(getVIndicator(sender) is ViewIndicator v)) return;
            object vm = this.DataContext;
            if (DataContext is System.Windows.Data.ObjectDataProvider o)
            {
                vm = o.ObjectInstance;
            }
            // ChartViewModel2 gets ActivateIndicator, while the other two view models get
            // RemoveIndicator. Any other DataContext type is ignored.
            switch (vm)
            {
                case ChartViewModel2 a:
                    {
                        a.ActivateIndicator(v);
                        break;
                    }
                case ViewModels.IntelliScanViewModel b:
                    {
                        b.RemoveIndicator(v);
                        break;
                    }
                case ViewModels.GridViewModel c:
                    {
                        c.RemoveIndicator(v);
                        break;
                    }
            }
        }

        private void IndicatorEditClick(object sender, RoutedEventArgs e)
        {
            if (!(getVIndicator(sender) is ViewIndicator v)) return;
            object vm = this.DataContext;
            if (DataContext is System.Windows.Data.ObjectDataProvider o)
            {
                vm = o.ObjectInstance;
            }
            // The dialog receives the view model and the indicator together as one object array.
            PropertiesView.ShowPropertiesDialog(new object[] { vm, v });
        }

        private void IndicatorItemEditClick(object sender, RoutedEventArgs e)
        {
            // Only ViewIndicatorItem entries are handled here; ViewIndicator entries go to
            // IndicatorEditClick.
            if (!(getVIndicator(sender) is ViewIndicatorItem v)) return;
            object vm = this.DataContext;
            if (DataContext is System.Windows.Data.ObjectDataProvider o) vm = o.ObjectInstance;
            PropertiesView.ShowPropertiesDialog(new object[] { vm, v });
        }
    }
}
