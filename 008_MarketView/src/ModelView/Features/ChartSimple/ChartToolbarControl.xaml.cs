/*
 * Code-behind for the chart toolbar, where each button handler forwards its click to the
 * ChartViewModel2 held in the ViewModel dependency property. That property must be set before any
 * handler runs, since every handler dereferences it. The annotation handler asks the user through
 * message boxes before it acts.
 */
using System.Windows;
using System.Windows.Controls;
using DataModel;
using MarketView;
using Utility.Helpers;

namespace ModelView.Features.ChartSimple
{
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for ChartToolbarControl.xaml
    /// </summary>
    public partial class ChartToolbarControl
    {
        /// <summary>
        /// Registered with no default metadata, so ViewModel stays null until it is assigned or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(ChartViewModel2), typeof(ChartToolbarControl));

        public ChartToolbarControl()
        {
            this.InitializeComponent();
        }

        internal ChartViewModel2 ViewModel
        {
            get
            {
                // Reads through the dependency property system, so a binding or style can supply
                // the value.
                return (ChartViewModel2)this.GetValue(ViewModelProperty);
            }
            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        private void HandleCrossHairClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ApplyCrosshairSettings();
        }

        private void HandleToolTipClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ApplyTooltipSettings();
        }

        private void ChartTypeClick(object sender, RoutedEventArgs e)
        {
            // Flips the flag, so a second click restores the previous chart style.
            this.ViewModel.IsOHLC = !this.ViewModel.IsOHLC;
        }

        private void RemoveAllAnnotations(object sender, RoutedEventArgs e)
        {
            // When IsNone holds for the annotations, a notice is shown and the method stops
            // without asking for confirmation.
            if (LinqHelper.IsNone<Annotation>(this.ViewModel.GetAllAnnotations()))
            {
                MessageBox.Show(@"No annotations to remove", @"Annotations");
                return;
            }

            // Any answer other than Yes, including closing the dialog, returns without further
            // calls.
            if (MessageBox.Show(@"Do you want to remove all annotations?", @"Annotations", MessageBoxButton.YesNo)
                != MessageBoxResult.Yes)
            {
                return;
            }

            // Reached only when annotations exist and the user confirmed with Yes.
            this.ViewModel.RaiseStateChanged();
        }

        private void HandleRiskManagementToolAddLP(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CreateDefaultRiskManagement();
        }
    }
}
