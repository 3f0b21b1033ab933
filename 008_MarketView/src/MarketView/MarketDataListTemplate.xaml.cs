/*
 * Handles drag and drop, selection and reordering for the portfolio list and the open-views list
 * of this WPF control. A drag from the market tree carries the chosen tree nodes as a
 * List<object>, and a drop on the open-views tab adds them to the portfolio. Group and item drags,
 * user selection and the move-to-top and move-to-bottom commands all share the dragItems list as
 * their working set. The isSyncingItems flag marks selection changes made by code, so the
 * SelectionChanged handler does not rebuild dragItems from them. Resizing the open-views list
 * reschedules a debounced column-width layout.
 */
using ModelView.Commands;
using Infragistics.Controls.Editors;
using Infragistics.DragDrop;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using ModelView.Views.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Utility.Helpers;
using Infragistics.Controls.Menus;
using Utility.Wpf.Helpers;
using Infragistics.Windows.Controls;

namespace MarketView
{
    internal sealed partial class PortfolioControl : UserControl
    {
        /// <summary>
        /// Created on first use by UpdateLayoutDebounced and reused after that; it is null until
        /// the first resize.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer layoutTimer;

        /// <summary>
        /// The column widths are assigned 0.25 s after the last of several quick calls.
        /// </summary>
        private void UpdateLayoutDebounced() {
            // The tick handler stops the timer first, so each burst of calls ends in a single
            // width assignment rather than one every 0.25 s.
            this.layoutTimer ??= new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(0.25), System.Windows.Threading.DispatcherPriority.Background,
                (s, e) => { this.layoutTimer.Stop(); this.AssignOpenViewsColumnWidths(); }, this.Dispatcher);
            // Stop and then Start restarts the countdown. For example, calls at 0, 0.1 and 0.2 s
            // give one tick at about 0.45 s.
            this.layoutTimer.Stop();
            this.layoutTimer.Start();
        } // UpdateLayoutDebounced

        /// <summary>
        /// Starts dragging every portfolio item whose category matches the dragged group header,
        /// collected into dragItems.
        /// </summary>
        private void DragSource_GroupItem_DragStart(object sender, DragDropStartEventArgs e) {
            try {
                this.dragItems.Clear();
                // The group name is read from the Tag of the Grid used as the Expander header. A
                // null anywhere in this chain throws, and the catch cancels the drag.
                string groupName = (((sender as DragSource).DataContext as Expander).Header as Grid).Tag.ToString();
                if(!string.IsNullOrWhiteSpace(groupName)) {
                    var selectedOpenViewsItems = this.portfolioList.Items.Cast<ITreeNode>().ToList();
                    // Every item is cast to ViewSymbol, so an item of another type throws and the
                    // drag is cancelled.
                    for(int i = 0; i < this.portfolioList.Items.Count; i++) {
                        var viewSymbol = (ViewSymbol)this.portfolioList.Items[i];
                        if(viewSymbol.CategoryName == groupName)
                            this.dragItems.Add(viewSymbol);
                    } // for
                } // if
                // A blank group name, or a group with no matching items, leaves dragItems empty
                // and cancels the drag.
                e.Cancel = this.dragItems.Count <= 0;
            } catch {
                e.Cancel = true;
            } // try
        } // DragSource_GroupItem_DragStart

        private void DragSource_DragStart(object sender, DragDropStartEventArgs e) {
            // The drag is allowed unless the selected tab is not in user-defined list mode.
            e.Cancel = this.ShouldCancelDrag();
        } // DragSource_DragStart

        private bool ShouldCancelDrag() {
            bool cancelDrag = false;
            // cachedNodes is emptied at the start of every item drag, whether or not the drag goes
            // ahead.
            this.cachedNodes.Clear();
            // If neither tab is selected, cancelDrag stays false and the drag proceeds.
            if(this.PortfolioTab.IsSelected) {
                bool isRadioChecked = PortfolioOptionsModel.Instance.ViewAsListUserDefined;
                if(!isRadioChecked) {
                    cancelDrag = true;
                } else {
                    // if there is a selected view, update dragging functionality
                    if(this.PortfolioDropTarget.IsDropTarget != isRadioChecked) {  
                        // In this branch isRadioChecked is true, so this only turns the portfolio
                        // drop target on.
                        this.PortfolioDropTarget.IsDropTarget = isRadioChecked;
                    } // if
                } // if
            } else if(this.OpenViewsTab.IsSelected) {
                bool isRadioChecked = OpenViewsOptionsModel.Instance.ViewAsListUserDefined;
                if(!isRadioChecked) {
                    cancelDrag = true;
                } else {
                    // if there is a selected view, update dragging functionality
                    if(this.MarketDropTarget.IsDropTarget != isRadioChecked) {  
                        // As in the portfolio branch, this only switches the market drop target
                        // on.
                        this.MarketDropTarget.IsDropTarget = isRadioChecked;
                    } // if
                } // if
            } // if
            return cancelDrag;
        } // ShouldCancelDrag

        /// <summary>
        /// Merges both directions. It selects realized rows whose Symbol matches a drag item, and
        /// adds other selected rows to dragItems. Rows are matched by Symbol value, not by
        /// reference.
        /// </summary>
        private void RefreshDragItems() {
            // Selecting rows here raises SelectionChanged. With the flag set, that handler returns
            // early instead of overwriting dragItems.
            this.isSyncingItems = true;
            try {
                var selectedGroupItems = this.dragItems.Cast<ViewSymbol>().ToList();
                for(int i = 0, icount = this.portfolioList.Items.Count; i < icount; i++) {
                    // ContainerFromIndex returns null for rows without a generated container, so
                    // only realized rows are synced.
                    var listBoxItem = this.portfolioList.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if(listBoxItem != null) {
                        ViewSymbol viewSymbol = this.portfolioList.Items[i] as ViewSymbol;
                        if(viewSymbol != null) {
                            if(!listBoxItem.IsSelected) {
                                if(selectedGroupItems.IsAny(o => o.Symbol == viewSymbol.Symbol)) {
                                    listBoxItem.IsSelected = true;
                                    // A row selected here already matches a drag item, so the add
                                    // step below is skipped for it.
                                    continue;
                                } // if
                            } // if
                            if(listBoxItem.IsSelected) {
                                if(selectedGroupItems.IsNone(o => o.Symbol == viewSymbol.Symbol)) {
                                    // Checked against the snapshot taken before the loop, so a row
                                    // added here is not compared with itself later.
                                    this.dragItems.Add(viewSymbol);
                                } // if
                            } // if
                        } // if
                    } // if
                } // for
            } finally {
                this.isSyncingItems = false;
            } // try
        } // RefreshDragItems

        /// <summary>
        /// Makes the list's selection match dragItems exactly, under the same guard that stops
        /// SelectionChanged from rewriting it. It also clears the drop highlight on currentSymbol.
        /// </summary>
        private void ResetDropTargets() {
            this.isSyncingItems = true;
            try {
                this.portfolioList.UnselectAll();
                foreach(var treeNode in this.dragItems) {
                    this.portfolioList.SelectedItems.Add(treeNode);
                } // foreach
                if(this.currentSymbol != null) {
                    this.currentSymbol.IsDropTarget = false;
                } // if
            } finally {
                this.isSyncingItems = false;
            } // try
        } // ResetDropTargets

        private void MarketTreeDragSource_DragStart(object sender, DragDropStartEventArgs e) {
            var treeNode = this.GetTreeNodeFromSource(sender as DragSource);
            var nextNodes = this.GetSelectedTreeNodes();
            // Dragging a node that is not part of the selection drags only that node. Otherwise
            // the whole selection moves together.
            if(!nextNodes.Contains(treeNode))
                nextNodes = ValueHelper.AsArray(treeNode);
            // Sent as a List<object>, the first format openViewsTab_Drop looks for.
            e.Data = nextNodes.Cast<object>().ToList();
        } // MarketTreeDragSource_DragStart

        private ITreeNode GetTreeNodeFromSource(DragSource dragSource) {
            // The DragSource's DataContext is the row element, whose own DataContext is the tree's
            // node wrapper. The ITreeNode is the wrapper's Data, and any other shape gives null.
            var fe = (dragSource != null ? dragSource.DataContext : null) as FrameworkElement;
            if(fe != null && fe.DataContext is XamDataTreeNodeDataContext treeNodeDataContext && treeNodeDataContext.Data is ITreeNode retValue)
                return retValue;
            return null;
        } // GetTreeNodeFromSource

        #region PortfolioHeaderContextMenu Commands

        private void openViewsHeaderContextMenuItem_Click(object sender, RoutedEventArgs e) {
            // The menu item's DataContext is the header toggle it mirrors.
            if(sender is MenuItem clickedItem && clickedItem.DataContext is ToggleButton toggleButton) {
                // A radio button can only be checked from the menu. Any other toggle is flipped,
                // and a null IsChecked stays null because ! on a bool? null gives null.
                if(toggleButton is RadioButton)
                    toggleButton.IsChecked = true;
                else
                    toggleButton.IsChecked = !toggleButton.IsChecked;
            } // if
        }  // openViewsHeaderContextMenuItem_Click

        private void openViewsListView_SizeChanged(object sender, SizeChangedEventArgs e) {
            this.UpdateLayoutDebounced();
        } // openViewsListView_SizeChanged

        private void openViewsSearchMenuItem_Click(object sender, EventArgs e) {
            ((sender as XamMenuItem).DataContext as RadioButton).IsChecked = true;
        } // openViewsSearchMenuItem_Click

        #endregion PortfolioHeaderContextMenu Commands


        private void openViewsTab_Drop(object sender, DragEventArgs e) {
            // DispatcherHelper.PumpFrames runs before the drop is examined and before the wait
            // cursor appears.
            DispatcherHelper.PumpFrames();
            using(var waitCursor = new WaitCursor()) {
                // Drops whose source lies inside OpenViewsGrid2 are ignored here, as are all drops
                // while that grid is null.
                if(this.OpenViewsGrid2 == null || this.OpenViewsGrid2.IsAncestorOf(e.OriginalSource as DependencyObject))
                    return;
                var data = e.Data.GetData(typeof(List<object>)) as IEnumerable<object>;
                // Falls back to a list of ViewSymbol when the data is not a List<object> from the
                // market tree.
                if(data == null)
                    data = e.Data.GetData(typeof(List<ViewSymbol>)) as List<ViewSymbol>;
                if(data != null) {
                    // Only ITreeNode entries are passed on; other objects in the dropped list are
                    // skipped.
                    ModelView.ViewModels.PortfolioViewModel.Instance.AddToPortfolio(data.OfType<ITreeNode>());
                } // if
            } // using
        } // openViewsTab_Drop

        /// <summary>
        /// The user's selection in the portfolio list is what its commands and drags act on;
        /// selections made by code (isSyncingItems) already come from dragItems.
        /// </summary>
        private void portfolioListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if(this.isSyncingItems)
                return;
            // dragItems is replaced wholesale, so its order follows SelectedItems, and only
            // ITreeNode items are kept.
            this.dragItems.Clear();
            this.dragItems.AddRange(this.portfolioList.SelectedItems.OfType<ITreeNode>());
        } // portfolioListView_SelectionChanged

        private void openViewsListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Selection changes are ignored while the IntelliScan context menu is open or the
            // portfolio is being resorted.
            if(!ModelView.ViewModels.IntelliScanCollectionViewModel.Instance.ContextMenuIsOpen &&
               !ModelView.ViewModels.PortfolioViewModel.Instance.InResorting)
                this.HandleSelectionChanged(e);
        } // openViewsListView_SelectionChanged

        private void HandleSelectionChanged(SelectionChangedEventArgs a) {
            // A call that arrives while another is running returns at once. This stops the
            // SelectedItem assignment below from re-entering this method.
            if(this.isHandlingSelection || ModelView.ViewModels.PortfolioViewModel.Instance.SkipHandlingOpenViews)
                return;
            this.isHandlingSelection = true;
            try {
                // Cleared even when nothing was added, so a pure deselection leaves openViewsNodes
                // empty.
                this.openViewsNodes.Clear();
                if(a.AddedItems.Count == 0)
                    return;

                // Only the first added item is used. If it is not an IChartTab, the null causes an
                // exception that the catch logs.
                var viewItemModel = a.AddedItems[0] as IChartTab;
                this.openViewsNodes.Add(viewItemModel.Symbol);
                if(!ModelView.ViewModels.PortfolioViewModel.Instance.InTabSelection) {
                    // The view is shown only when the selection did not come from tab selection.
                    // If the item is not an IBarPageSelection, the cast throws and the error is
                    // logged.
                    DockingHelper.ShowView((IBarPageSelection)viewItemModel);
                } // if
                this.openViewsList.SelectedItem = viewItemModel;
                if(this.IsMainViewActive()) {
                    ListBoxItem listBoxItem = this.openViewsList.ItemContainerGenerator.ContainerFromItem(viewItemModel) as ListBoxItem;
                    if(listBoxItem != null) {
                        // Invoke at Background priority waits while queued work of higher priority
                        // runs, so the row is brought into view after that work has been
                        // processed.
                        this.Dispatcher.Invoke(() => {
                            listBoxItem.BringIntoView();
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    } // if
                } // if
                this.activeContextMenu = viewItemModel;
                return;
            } catch (Exception ex) {
                ErrorLogger.Log(ex, ResourceStrings.Lookup(187423));
            } finally {
                this.isHandlingSelection = false;
            } // try
        } // HandleSelectionChanged

        /// <summary>
        /// Ignores null, and does nothing while open views are being skipped or a portfolio is
        /// opening.
        /// </summary>
        private void TrySelectItem(IChartTab newValue) {
            if(newValue != null) {
                if(!ModelView.ViewModels.PortfolioViewModel.Instance.SkipHandlingOpenViews &&
                   !ModelView.ViewModels.PortfolioViewModel.Instance.IsOpeningPortfolio) {
                    this.SelectItem(newValue);
                } // if
            } // if
        } // TrySelectItem

        private void SelectItem(IChartTab newValue) {
            // IntelliScan view models are never selected in the open-views list.
            if(newValue is IntelliScanViewModel)
                return;

            this.openViewsList.SelectedItem = newValue;
            this.activeContextMenu = newValue;
            // The groups holding the new selection are expanded before scrolling, so the row can
            // be reached.
            this.ExpandSelectedGroups(this.openViewsList.SelectedItem);

            if(this.IsMainViewActive()) {
                this.openViewsList.ScrollIntoView(this.openViewsList.SelectedItem);
            } // if

        } // SelectItem

        private bool IsMainViewActive() {
            // Returns false when the main window is not a MainView, for example before it is set.
            var mainViewModel = Application.Current.MainWindow as MainView;
            if(mainViewModel == null) {
                return false;
            } // if
            return mainViewModel.LeftContentPane.IsActivePane;
        } // IsMainViewActive

        private void CanExecuteMovePortfolioItemToTopCommand(object sender, CanExecuteRoutedEventArgs e) {
            // Enabled only in user-defined list mode with at least one selected row. A null list
            // counts as zero.
            e.CanExecute = PortfolioOptionsModel.Instance.ViewAsListUserDefined ? 
                           (this.portfolioList?.SelectedItems.Count ?? 0) > 0 : false;
            // The command's Visible follows CanExecute, so it is hidden whenever it cannot run.
            if(e.Command is ViewCommand command)
                command.Visible = e.CanExecute;
        } // CanExecuteMovePortfolioItemToTopCommand

        private void MovePortfolioItemToTopCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            // Picks up any rows selected in the UI that are not yet in dragItems before moving.
            this.RefreshDragItems();

            var selectedItems = this.dragItems.ToList();
            var openViewItems = this.portfolioList.Items.Cast<ViewSymbol>().ToList();
            int topIndex = 0;
            bool bModified = false;
            // topIndex is never advanced, so each item in turn is moved to index 0. If
            // ReorderPortfolioItems moves an item from the first index to the second, then items
            // [A,B,C,D] with dragItems [C,D] become [C,A,B,D] and then [D,C,A,B].
            foreach(var selectedItem in selectedItems) {
                var selectedItemModel = openViewItems.FirstOrDefault(o => o == selectedItem);
                if(selectedItemModel != null) {
                    // The index is looked up again for every item because each earlier move shifts
                    // positions.
                    int selectedIndex = this.portfolioList.Items.IndexOf(selectedItemModel);
                    if(selectedIndex != topIndex) {
                        this.ReorderPortfolioItems(selectedIndex, topIndex);
                        bModified = true;
                    } // if
                } // if
            } // foreach

            // restore selected items
            this.dragItems.Clear();
            // If reordering raised SelectionChanged, its handler may have rebuilt dragItems from
            // the list. This restores the moved items as the working set.
            this.dragItems.AddRange(selectedItems);
            // The list scrolls only when at least one item actually moved.
            if(bModified) {
                var scrollViewer = this.portfolioList.FindFirstChild<ScrollViewer>();
                scrollViewer?.ScrollToTop();
            } // if
        } // MovePortfolioItemToTopCommand_Executed

        /// <summary>
        /// The counterpart of MovePortfolioItemToTopCommand_Executed: each selected item in turn
        /// goes to the last index, so they keep their order at the bottom, and stays selected.
        /// </summary>
        private void MovePortfolioItemToBottomCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            this.RefreshDragItems();
            var selectedItems = this.dragItems.ToList();
            foreach(var selectedItem in selectedItems) {
                // The position is found with IndexOf on the item itself, not through a ViewSymbol
                // cast as in the move-to-top handler.
                int selectedIndex = this.portfolioList.Items.IndexOf(selectedItem), bottomIndex = this.portfolioList.Items.Count - 1;
                if(selectedIndex != bottomIndex)
                    this.ReorderPortfolioItems(selectedIndex, bottomIndex);
            } // foreach
            this.dragItems.Clear();
            this.dragItems.AddRange(selectedItems);
            // Unlike move-to-top, this always scrolls, even when nothing moved.
            this.portfolioList.FindFirstChild<ScrollViewer>()?.ScrollToBottom();
        } // MovePortfolioItemToBottomCommand_Executed

        private void CanExecuteMovePortfolioItemToBottomCommand(object sender, CanExecuteRoutedEventArgs e) {
            // Uses the same rule as the move-to-top command: user-defined list mode and a
            // non-empty selection.
            e.CanExecute = PortfolioOptionsModel.Instance.ViewAsListUserDefined ? 
                           (this.portfolioList?.SelectedItems.Count ?? 0) > 0 : false;
            if(e.Command is ViewCommand command)
                command.Visible = e.CanExecute;
        } // CanExecuteMovePortfolioItemToBottomCommand
    } // PortfolioControl
} // MarketView
