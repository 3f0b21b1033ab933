/*
 * Code-behind for a modal filter dialog in which indicator items are moved from an available list
 * into a filter-criteria list or an order list. This can be done by drag and drop or by buttons.
 * Mouse handlers track the press point and the pressed item so that a multi-selection survives the
 * start of a drag. Each add or remove goes through the IntelliScanFilterModel view model, and the
 * affected entry is then scrolled into view. The static ShowDialog helper sets the DataContext
 * before the window loads, and the Loaded handler relies on that to capture the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using MarketView;
using Utility.Wpf.Helpers;
using Utility.Helpers;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for AdvancedFilterView.xaml
    /// </summary>
    public sealed partial class AdvancedFilterView : Window
    {
        #region Fields

        // handle dnd
        private Point? startPoint;
        private ListBoxItem draggedItem;

        /// <summary>
        /// Stays null until Loaded fires, so ViewModel must not be used by handlers before the
        /// window has loaded.
        /// </summary>
        private IntelliScanFilterModel viewModel;

        #endregion

        #region Constructor

        public AdvancedFilterView()
        {
            InitializeComponent();
            // The cast throws if the DataContext is not an IntelliScanFilterModel, so callers have
            // to supply one before the window loads.
            Loaded += ( s, e ) => DataContext = viewModel = (IntelliScanFilterModel)DataContext;
        }
        #endregion
        #region Properties

        private IntelliScanFilterModel ViewModel { get { return viewModel; } }

        #endregion
        #region Event Handlers

        private void CancelButton_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
        }

        private void OKButton_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
        }
        private void HandlePreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // The press point is stored for every press, because HandleMouseMove uses it to
            // measure the drag distance.
            this.startPoint = e.GetPosition( null );
            ListBoxItem listBoxItem = DependencyObjectHelper.FindParent<ListBoxItem>( (DependencyObject)e.OriginalSource );
            if( listBoxItem != null )
            {
                if( listBoxItem.IsSelected )
                {
                    this.draggedItem = listBoxItem;
                    // Marking the press as handled stops the ListBox from collapsing a
                    // multi-selection to one item, so all selected items can be dragged together.
                    e.Handled = true;
                    return;
                }
            }
            this.draggedItem = null;
        }

        private void HandlePreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            // A draggedItem that is still set means the press landed on a selected item and no
            // drag has started yet. This release then does the single selection that the press
            // suppressed.
            if( this.draggedItem != null )
            {
                // two conditions during a drag and drop operation:
                // 1) mouse down on the left mouse button on an item
                // 2) mouse up on the left mouse button over the (possibly) same item
                var item = DependencyObjectHelper.FindParent<ListBoxItem>( (DependencyObject)e.OriginalSource );

                // A release over no item gives a null container, which leaves selected as null and
                // clears the selection.
                var selected = item == null ? null : ((ListBox)sender).ItemContainerGenerator.ItemFromContainer( item );

                ((ListBox)sender).SelectedItems.Clear();

                ((ListBox)sender).SelectedItem = selected;
            }

            // without this, when the user press left ctrk+click, list is then considered to be in drag mode
            this.draggedItem = null;
        }

        private void HandleMouseMove( object sender, MouseEventArgs e )
        {
            if( !this.startPoint.HasValue )
                return;

            var currPoint = e.GetPosition( null );
            // The offset is measured from the press point. If, for example, the pointer moves past
            // the horizontal threshold while staying within the vertical one, the drag still
            // starts, because either axis alone is enough.
            var diff = startPoint.Value - currPoint;

            if( e.LeftButton == MouseButtonState.Pressed && (Math.Abs( diff.X ) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs( diff.Y ) > SystemParameters.MinimumVerticalDragDistance) )
            {
                var item = DependencyObjectHelper.FindParent<ListBoxItem>( (DependencyObject)e.OriginalSource );
                if( item == null )
                    return;

                // get the item
                object draggedItemContent = ((ListBox)sender).ItemContainerGenerator.ItemFromContainer( item );

                // The payload is registered under the item's runtime type. The drop handlers look
                // for IndicatorItemView, so only content of that type is accepted by them.
                var dataObject = new DataObject( draggedItemContent.GetType(), draggedItemContent );

                // kick off the drag
                DragDrop.DoDragDrop( item, dataObject, DragDropEffects.Move );
                // Clearing the press point ends drag tracking until the next button press.
                this.startPoint = null;
            }
        }

        private void HandleDrop( object sender, DragEventArgs e )
        {
            IndicatorSelector filterCriteria = null;
            if( e.Data.GetDataPresent( typeof( IndicatorItemView ) ) )
            {
                // When the available list has a selection, the whole selection is added rather
                // than only the item under the pointer. Otherwise the single dragged item is
                // wrapped with AsList.
                if( LinqHelper.IsAny( listBoxAvailableFilter.SelectedItems ) )
                {
                    var items = listBoxAvailableFilter.SelectedItems.OfType<IndicatorItemView>();
                    filterCriteria = ViewModel.AddFilters( items );
                }
                else
                {
                    var vm = e.Data.GetData( typeof( IndicatorItemView ) ) as IndicatorItemView;
                    filterCriteria = ViewModel.AddFilters( vm?.AsList() );
                }
            }
            // filterCriteria stays null when the data holds no IndicatorItemView, and
            // BringItemIntoView then does nothing.
            BringItemIntoView( this.listFiltersCriteria, filterCriteria );
        }

        /// <summary>
        /// Drop target for the order list; it mirrors HandleDrop but adds the items through
        /// AddOrders.
        /// </summary>
        private void HandleDrop2( object sender, DragEventArgs e )
        {
            ActiveOrder queryOrder = null;
            if( e.Data.GetDataPresent( typeof( IndicatorItemView ) ) )
            {
                
                if( LinqHelper.IsAny( listBoxAvailableFilter.SelectedItems ) )    
                {
                    var items = listBoxAvailableFilter.SelectedItems.OfType<IndicatorItemView>();
                    queryOrder = ViewModel.AddOrders( items );
                }
                else
                {
                    var vm = e.Data.GetData( typeof( IndicatorItemView ) ) as IndicatorItemView;
                    queryOrder = ViewModel.AddOrders( vm?.AsList() );
                }
            }
            BringItemIntoView( this.listOrder, queryOrder );
        }

        /// <summary>
        /// Brings the container of the given item into view
        /// </summary>
        /// <param name="itemsControl"></param>
        /// <param name="item"></param>
        private static void BringItemIntoView( ItemsControl itemsControl, object item )
        {
            if( item != null )
            {
                // ContainerFromItem returns null when no container has been generated for the
                // item, for example when it is virtualized out of view. In that case nothing is
                // scrolled.
                FrameworkElement el = itemsControl.ItemContainerGenerator.ContainerFromItem( item ) as FrameworkElement;
                if( el == null )
                    return;
                el.BringIntoView();
            }
        }

        private void RemoveFilter( object sender, RoutedEventArgs e )
        {
            // Each remove button sits inside a row template, so its DataContext is the selector
            // for that row.
            IndicatorSelector queryFilter = (IndicatorSelector)((Button)sender).DataContext;
            IndicatorSelector itemRemoved = ViewModel.RemoveFilter( queryFilter );
            // Scrolls to whatever selector RemoveFilter returns, if any.
            BringItemIntoView( listFiltersCriteria, itemRemoved );
        }

        private void RemoveOrder( object sender, RoutedEventArgs e )
        {
            ActiveOrder queryOrder = (ActiveOrder)((Button)sender).DataContext;
            ActiveOrder itemRemoved = ViewModel.RemoveOrder( queryOrder );
            BringItemIntoView( this.listOrder, itemRemoved );
        }

        private void ClearSearchBox( object sender, RoutedEventArgs e )
        {
            // The search text is cleared through the view model, so any bindings on SearchText
            // follow the change.
            ViewModel.SearchText = "";
        }

        private void AddSelectionToFilterList( object sender, RoutedEventArgs e )
        {
            var items = listBoxAvailableFilter.SelectedItems.OfType<IndicatorItemView>();
            var added = ViewModel.AddFilters( items );
            BringItemIntoView( this.listFiltersCriteria, added );
        }

        private void AddSelectionToOrderList( object sender, RoutedEventArgs e )
        {
            var items = listBoxAvailableFilter.SelectedItems.OfType<IndicatorItemView>();
            var added = ViewModel.AddOrders( items );
            BringItemIntoView( this.listOrder, added );
        }

        private void ClearButton_Click( object sender, RoutedEventArgs e )
        {
            ViewModel.Reset();
        }
        #endregion

        internal static bool? ShowDialog( object DataContext )
        {
            AdvancedFilterView dlg = new AdvancedFilterView();
            // Owning the dialog by the main window keeps it in front of that window and centred
            // relative to it.
            dlg.Owner = Application.Current.MainWindow;
            dlg.DataContext = DataContext;
            // Returns true from OK, false from Cancel, and false when the window is closed without
            // a button.
            return dlg.ShowDialog();
        }
    }
}
