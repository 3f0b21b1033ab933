/*
 * Backs the portfolio panel: it hit-tests drag and drop over the portfolio and open-views lists,
 * handles input on the market tree and portfolio list, and sends every open command to openHelper
 * with a mode. Tree selection stores currentTreeNode, which Return-key loading and expansion then
 * read. Opening a context menu on a group header saves the user's selection in SelectedNodes and
 * selects the whole group. Closing the menu puts the saved selection back, so the two handlers
 * must run as a pair. A finished market search either scrolls to the match and saves history, or
 * offers to add the symbol externally.
 */
using BusinessServer;
using Infragistics.Controls;
using Infragistics.Controls.Menus;
using Infragistics.Windows;
using Infragistics.Windows.Controls;
using Microsoft.Win32;
using ModelView.Commands;
using ModelView.Controls;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views;
using ModelView.Views.Helpers;
using ModelView.ViewModels;
using Utility.Helpers;
using Utility.Wpf.Helpers;
using Utility;
using Utility.Wpf;
using System.Collections;
using System.Windows.Input;
using System.Windows.Data;
using ModelView.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.DragDrop;

namespace MarketView
{
    sealed partial class PortfolioControl : UserControl
    {
        #region Drag and Drop Helpers

        /// <summary>
        /// Maps the drop target to its enclosing container in openViewsList, turns that into an
        /// index and reads the GridViewModel from the container at that index; an empty list
        /// returns null.
        /// </summary>
        private GridViewModel FindGridViewModelAtDrop(DropEventArgs dropArgs)
        {
            ListView listView = openViewsList;
            GridViewModel result = null;
            if (listView.Items.Count > 0)
            {
                FrameworkElement container = listView.ContainerFromElement(dropArgs.DropTarget) as FrameworkElement;
                int index = listView.ItemContainerGenerator.IndexFromContainer(container);
                result = (listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem).Content as GridViewModel;
            }
            return result;
        }

        /// <summary>
        /// Tests a 4x4 rectangle at the pointer against each realized item's layout slot and
        /// returns the first index that overlaps it. The default is Items.Count, so a drop that
        /// hits no item appends: with three items and the pointer below them, the result is 3.
        /// </summary>
        private int GetDropIndex(DragDropMoveEventArgs moveArgs)
        {
            ListView listView = portfolioList;
            int dropIndex = listView.Items.Count;
            try
            {
                Point position = moveArgs.GetPosition(listView);
                Rect hitRect = new Rect(position, new Size(4d, 4d));
                for (int i = 0; i < listView.Items.Count; i++)
                {
                    // Items without a generated container are skipped, so only realized rows can
                    // be hit.
                    ListViewItem item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (item != null)
                    {
                        Rect bounds = LayoutInformation.GetLayoutSlot(item);
                        if (bounds.IntersectsWith(hitRect))
                        {
                            dropIndex = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dropIndex;
        }

        internal void ReleaseContextMenu(IChartTab chartTab)
        {
            // The field is cleared only when the releasing tab is the one currently held, so a
            // late release from another tab does not drop the active menu.
            if (chartTab == activeContextMenu)
            {
                activeContextMenu = null;
            }
        }

        /// <summary>
        /// Uses the same pointer-rectangle hit test as GetDropIndex, but on openViewsList, and
        /// returns the first overlapping item's content. It returns null when nothing overlaps, the
        /// content is not a GridViewModel, or hit testing throws.
        /// </summary>
        private GridViewModel FindGridViewModelUnderDrag(DragDropMoveEventArgs moveArgs)
        {
            ListView listView = openViewsList;
            GridViewModel result = null;
            try
            {
                Point position = moveArgs.GetPosition(listView);
                Rect hitRect = new Rect(position, new Size(4d, 4d));
                for (int i = 0; i < listView.Items.Count; i++)
                {
                    ListViewItem item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (item != null)
                    {
                        Rect bounds = LayoutInformation.GetLayoutSlot(item);
                        if (bounds.IntersectsWith(hitRect))
                        {
                            return item.Content as GridViewModel;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        #endregion  // Drag and Drop Helpers

        #region Event Handlers

        async void marketCollectionTreeView_MouseDoubleClick(
            object sender,
            MouseButtonEventArgs e)
        {
            // Double-clicking the market tree opens the selection in ActiveChart mode.
            await openHelper(OpenMode.ActiveChart);
        }

        private void LoadChildNodes()
        {
            // Nothing happens unless a node is current and its Data implements ITreeNode.
            ITreeNode node = currentTreeNode?.Data as ITreeNode;
            if (node != null)
            {
                // The using block disposes the wait cursor even if GetChildren throws.
                using (WaitCursor wait = new WaitCursor())
                {
                    node.GetChildren();
                }
            }
        }

        void marketCollectionTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Children are loaded before the toggle, so expanding a node shows its fetched
                // children.
                LoadChildNodes();
                var activeNode = currentTreeNode;
                if (activeNode != null && activeNode.IsSelected)
                {
                    activeNode.IsExpanded = !activeNode.IsExpanded;
                }
                // Handling Return stops further processing of the key after the toggle.
                e.Handled = true;
            }
        }
        private void marketCollectionTreeView_SelectedNodesCollectionChanged(object sender, NodeSelectionEventArgs e)
        {
            // Falls back to the tree's ActiveNode when the event reports no selected nodes, so
            // currentTreeNode may still be null if neither exists.
            currentTreeNode = e.CurrentSelectedNodes.FirstOrDefault() ?? MarketTree.ActiveNode;

            Utility.Messaging.Messenger.Default.Send(new MarketViewSelectedItemsChangedMessage());
        }

        async void OpenChartCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await openHelper();
        }
        private void portfolioListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // While the search box dropdown is open, the list's context menu is suppressed.
            if(PortfolioSearchBox.IsOpen)
            {
                e.Handled = true;
                return;
            }

            if (e.OriginalSource is not DependencyObject source)
            {
                return;
            }

            var border = source.FindParent<Border>();
            // Only a right-click on the group margin border turns the menu into a whole-group
            // menu; elsewhere the current selection is used as is.
            if (border != null && border.Name == "marginBorder")
            {

                if (e.OriginalSource is FrameworkElement fe && fe.DataContext is CollectionViewGroup group)
                {
                    // The user's selection is saved before it is replaced;
                    // portfolioListView_ContextMenuClosing restores it from SelectedNodes.
                    SelectedNodes = portfolioList.SelectedItems.Cast<ITreeNode>().ToList();
                    dragItems.Clear();
                    portfolioList.UnselectAll();

                    // Each item of the group is selected and also put into dragItems, so menu
                    // commands act on the entire category.
                    foreach (ITreeNode node in group.Items.Cast<ITreeNode>())
                    {
                        dragItems.Add(node);
                        portfolioList.SelectedItems.Add(node);
                    }
                }
            }
        }

        private void portfolioListView_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // A null SelectedNodes means the menu was not opened on a group header, so no
            // selection needs restoring.
            if (SelectedNodes == null)
            {
                ResetDropTargets();
                return;
            }

            dragItems.Clear();
            portfolioList.UnselectAll();

            foreach (ITreeNode node in SelectedNodes)
            {
                dragItems.Add(node);
                portfolioList.SelectedItems.Add(node);
            }

            // Clearing and nulling the snapshot keeps a later close from restoring a stale
            // selection.
            SelectedNodes.Clear();
            SelectedNodes = null;
        }

        async void OpenDefaultViewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await openHelper(OpenMode.Default);
        }

        async void OpenGridCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await openHelper(OpenMode.Grid);
        }

        async void OpenAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await openHelper(OpenMode.All);
        }

        private void portfolioContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ApplyPendingSearch();
        }

        private void portfolioHeaderContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the toggle it controls.
            ToggleButton? target = (sender as MenuItem)?.Tag as ToggleButton;

            if (target != null)
            {
                // A radio button is only ever set to checked, because clicking a checked option
                // must not uncheck it; other toggles flip.
                if (target is RadioButton)
                {
                    target.IsChecked = true;
                }
                else
                {
                    target.IsChecked = !target.IsChecked;
                }
            }
            DeferInitialization();
        }

        private void portfolioHeaderContextMenuItem_Check(object sender, RoutedEventArgs e)
        {
            DeferInitialization();
        }

        private void openViewsHeaderContextMenuItem_Check(object sender, RoutedEventArgs e)
        {
            UpdateLayoutDebounced();
        }

        private void portfolioTab_Drop(object sender, DragEventArgs e)
        {
            try
            {
                using (WaitCursor wait = new WaitCursor())
                {
                    // Drops that land inside OpenViewsGrid2 are left to that grid and not added to
                    // the portfolio.
                    if (OpenViewsGrid2.IsAncestorOf(e.OriginalSource as DependencyObject))
                    {
                        return;
                    }

                    // Accepts either payload format, trying List<object> first and then
                    // List<ViewSymbol>. Only elements that implement ITreeNode are added.
                    IEnumerable? list =
                      (IEnumerable)(e.Data.GetData(typeof(List<object>)) as List<object>)
                      ??
                      e.Data.GetData(typeof(List<ViewSymbol>)) as List<ViewSymbol>;

                    PortfolioViewModel.Instance.AddToPortfolio(list.OfType<ITreeNode>());
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the payload or adding it are shown to the user instead of
                // propagating out of the drop.
                new MessageService().ShowError(ex);
            }
        }

        async void ListView_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // With no active chart, the list selection is cleared before openHelper is called with
            // the sender.
            if (getActiveChart() == null)
            {
                portfolioList.SelectedItems.Clear();
            }
            await openHelper(sender: sender);
        }
        #endregion  // Event Handlers

        #region Event Handlers  (Viewer related, menu commands)

        internal void PropertiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // On the portfolio tab the list's single SelectedItem is shown; otherwise the first
            // selected market-tree node is used.
            if (PortfolioTab.IsSelected)
            {
                MarketPropertiesView.Open(
                    portfolioList.SelectedItem,
                    null,
                    null);
                return;
            }

            MarketPropertiesView.Open(
                GetSelectedTreeNodes()
                    .First(),
                null,
                null);
        }

        private void RemoveFromPortfolioCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveSelectedFromPortfolio();
        }

        private void RemoveCategoryFromPortfolioCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The category name is read from the first TextBlock child of the Grid that raised the
            // command, which is the group header.
            string category = ((TextBlock)((Grid)e.OriginalSource).Children[0]).Text;

            portfolioList.SelectedItems.Clear();

            // Every item whose CategoryName equals the header text is selected, so
            // RemoveSelectedFromPortfolio removes the whole category.
            foreach (var item in portfolioList.Items)
            {
                var itemViewSymbol = item as ViewSymbol;
                if (itemViewSymbol.CategoryName == category)
                {
                    portfolioList.SelectedItems.Add(itemViewSymbol);
                }
            }

            RemoveSelectedFromPortfolio();
        }
        #endregion  // Event Handlers  (Viewer related, menu commands)

        #region Event Handlers  (Search Related)

        void HandleMarketSearchComplete(object sender, SymbolSearchViewModel2.RefreshedEventArgs e)
        {
            var isActiveItem = marketSearchBox.ActiveItem != null;
            // ScrollToActiveMarket runs only when the search box has an active item.
            var isFoundSymbol = isActiveItem && ScrollToActiveMarket();
            // Finished is set when there is no match or the match was scrolled into view. An
            // active item that could not be located leaves Finished unset.
            if (!isActiveItem || isFoundSymbol)
            {
                e.Finished = true;
            }

            if (!isActiveItem)
            {
                MessageService messageService = new MessageService();
                // With no match, the user may open an external symbol dialog for the typed query.
                if (messageService.ConfirmYesNo("This symbol '" + marketSearchBox.SearchQuery + "' does currently not exists in Continuum or is currently not added to a portfolio. Do you want to open an External Symbol Properties dialog to add it externally?"))
                {
                    RequestSymbolDialog.ShowForSymbol(marketSearchBox.SearchQuery);
                    return;
                }
            }
            else if (isFoundSymbol)
            {
                // Search history is saved only after the market was found and scrolled to.
                SaveMarketSearchHistory();
            }
        }
        #endregion  // Event Handlers  (Search Related)
    }
}
