/*
 * This code-behind drives the header above a simple chart. It has a range combo box, a popup for
 * picking custom start and end dates, and a duration drop-down. Selections are pushed into the
 * bound ChartViewModel2, and the enclosing ChartSimpleView is asked to refresh its first region's
 * visibility. While the custom-dates popup is open, the view model's IsDurationChanging is true.
 * Whenever the popup closes, the range combo box is reset to the description of the view model's
 * current Range.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MarketView;
using Shared;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace ModelView.Features.ChartSimple {
    /// <summary>
    /// Interaction logic for ChartHeaderControl.xaml
    /// </summary>
    public partial class ChartHeaderControl : UserControl {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register( "ViewModel", typeof( object ), typeof( ChartHeaderControl ) );
        private ChartSimpleView? _chartModelViewParent;

        public ChartHeaderControl() {
            InitializeComponent();

            // The parent is looked up on Loaded rather than in the constructor, because the
            // element is only in its visual tree by then. Until the parent is found, or if none
            // exists, the ?. calls below do nothing.
            Loaded += ( s, e ) => _chartModelViewParent = DependencyObjectHelper.FindParent<ChartSimpleView>( this );
        }

        internal ChartViewModel2? ViewModel
        {
            get => (ChartViewModel2?)GetValue( ViewModelProperty );
            set => SetValue( ViewModelProperty, value );
        }

        private void dateRangeControl_DropDownClosed( object sender, EventArgs e ) {
            // The combo box holds description strings, which are mapped back to a BarRange here.
            // If the text matches no value, nothing changes. Choosing Custom opens the dates
            // popup, and any other range closes it.
            if (Functions.TryGetEnumFromDescription<BarRange>( RangeComboBox.SelectedItem as string, out var br )) {
                CustomDatesPopup.IsOpen = br == BarRange.Custom;
                _chartModelViewParent?.UpdateFirstRegionVisibility();
            }
        }

        private void customDatesPopup_Closed( object sender, EventArgs e ) {
            var vm = ViewModel;

            if (vm != null) {
                // This runs however the popup closes, whether by OK, Cancel or losing focus.
                RangeComboBox.SelectedItem = vm.Range.Description();
                vm.IsDurationChanging = false;
                _chartModelViewParent?.UpdateFirstRegionVisibility();
            }
        }

        private void customDatesPopup_Opened( object sender, EventArgs e ) {
            var vm = ViewModel;

            if (vm != null) {
                vm.IsDurationChanging = true;
            }
        }

        private void HandleCustomDateChanged( object sender, RoutedPropertyChangedEventArgs<object> e ) {
            DateTime? startDateSelected = StartDatePicker.Value as DateTime?;
            DateTime? endDateSelected = EndDatePicker.Value as DateTime?;
            // OK is enabled only when both dates are set and the end is strictly after the start.
            // Equal dates keep it disabled.
            OkButton.IsEnabled = startDateSelected.HasValue && endDateSelected.HasValue && endDateSelected > startDateSelected;
        }

        private void CustomDatesPopupOKClick( object sender, RoutedEventArgs e ) {
            DateTime? startDateSelected = StartDatePicker.Value as DateTime?;
            DateTime? endDateSelected = EndDatePicker.Value as DateTime?;
            int lookForward = ViewModel!.LookForward;
            int? initialBarCount = ViewModel!.ChartModelView?.LookForwardPeriods;

            // If the chosen end equals the data's last date, looking forward is switched off.
            // Otherwise the view model's LookForward value is kept.
            if (endDateSelected == ViewModel.DataEnd) {
                lookForward = 0;
            }

            // The returned task is not awaited, so the popup closes at once while the range update
            // continues.
            var task = ViewModel!.SetDurationRangeAsync( ViewModel.Duration, BarRange.Custom, true,
                startDateSelected.GetValueOrDefault(), endDateSelected.GetValueOrDefault(), lookForward, initialBarCount );

            CustomDatesPopup.IsOpen = false;
        }

        private void CustomDatesPopupCancelClick( object sender, RoutedEventArgs e ) {
            // Closing the popup also raises customDatesPopup_Closed, which clears
            // IsDurationChanging.
            CustomDatesPopup.IsOpen = false;
            RangeComboBox.SelectedItem = ViewModel!.Range.Description();
        }

        private void duration_DropDownClosed( object sender, EventArgs e ) => _chartModelViewParent?.UpdateFirstRegionVisibility();
    }
}
