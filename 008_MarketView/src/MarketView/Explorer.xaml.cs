/*
 * Finds nodes in a market tree level by level, puts grid view columns in their saved order,
 * restores the saved sort state onto list headers, and writes each list's live sort state back to
 * its options model. The portfolio list and the open-views list use parallel methods that share
 * the sortedColumn field. The header Loaded handlers remove themselves after their first run, so
 * the Attach methods must run before the headers load for the saved sort to be applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Controls;
using ModelView.Helpers;
using ModelView.Models;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed partial class PortfolioControl : UserControl
    {
        /// <summary>
        /// Walks four levels: category type, category, market and then symbol. Each level searches
        /// only the children of the node matched at the level above, so the first level without a
        /// match returns null.
        /// </summary>
        internal XamDataTreeNode FindTreeNode(long prodType, long secondProdLevel, long thirdProdLevel, long? Currency)
        {
            var match = new TreeNodeMatchClosure();
            match.groupValue = prodType;
            match.categoryId = secondProdLevel;
            match.marketId = thirdProdLevel;
            match.symbolValue = Currency;
            var viewTypeField = MarketTree.Nodes.FirstOrDefault(match.IsCategoryTypeMatch);
            if (viewTypeField == null)
                return null;
            var viewTypes = ((ViewCategoryType)viewTypeField.Data).GetChildren();
            var marketsNode = viewTypeField.Nodes.FirstOrDefault(match.IsCategoryMatch);
            if (marketsNode == null)
                return null;

            var markets = ((ViewCategory)marketsNode.Data).GetChildren();
            var YLNode = marketsNode.Nodes.FirstOrDefault(match.IsMarketMatch);
            if (YLNode == null)
                return null;

            // With no Currency, the market node is the result. With a Currency, a symbol child is
            // searched only when the market node shows its children. Otherwise the market node is
            // returned.
            if (match.symbolValue.HasValue)
            {
                var YLs = ((ITreeNode)YLNode.Data).GetChildren();
                if (((ITreeNode)YLNode.Data).ShowChildren == true)
                    return YLNode.Nodes.FirstOrDefault(match.IsSymbolMatch);
                return YLNode;
            }

            return YLNode;
        }
        /// <summary>
        /// ColumnOrder[i] is the target position of the column now at index i. The SortedDictionary
        /// orders columns by that position. Example: ColumnOrder {2,0,1} with columns A,B,C gives
        /// keys 2:A, 0:B, 1:C, which become B,C,A.
        /// </summary>
        private void ApplyPortfolioColumnOrder(PortfolioOptionsModel model, GridView gridView)
        {
            var newColumns = new SortedDictionary<int, GridViewColumn>();
            for (var i = 0; i < model.ColumnOrder.Length; i++)
            {
                // Add throws on a repeated position, and indexing throws if ColumnOrder is longer
                // than Columns. Both happen before any column is cleared.
                newColumns.Add(model.ColumnOrder[i], gridView.Columns[i]);
            }
            // The dictionary still holds the column objects, so they can be added back after the
            // collection is cleared. A column with an index past ColumnOrder's length is not
            // re-added.
            gridView.Columns.Clear();
            foreach (var c in newColumns)
            {
                gridView.Columns.Add(c.Value);
            }
        }

        /// <summary>
        /// Same reordering as ApplyPortfolioColumnOrder, driven by the open-views options model.
        /// </summary>
        private void ApplyOpenViewsColumnOrder(OpenViewsOptionsModel model, GridView gridView)
        {
            var newColumns = new SortedDictionary<int, GridViewColumn>();
            for (var i = 0; i < model.ColumnOrder.Length; i++)
            {
                newColumns.Add(model.ColumnOrder[i], gridView.Columns[i]);
            }
            gridView.Columns.Clear();
            foreach (var c in newColumns)
            {
                gridView.Columns.Add(c.Value);
            }
        }
        /// <summary>
        /// Only headers that are GridViewColumnHeader objects get the handler. Columns whose Header
        /// is plain content are skipped.
        /// </summary>
        private void AttachPortfolioHeaderHandlers(GridView m_gridView)
        {
            var columns = m_gridView.Columns;
            foreach (var m_ColumnHdr in columns.Select(columnhdr => columnhdr.Header).OfType<GridViewColumnHeader>())
           {
                m_ColumnHdr.Loaded += GridViewColumnHeader_Loaded;
           }
        }
        /// <summary>
        /// Restores a column's saved sort onto its header and onto the portfolio list's sort
        /// descriptions. It does this only when the list view is not user-defined.
        /// </summary>
        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var colHdr = sender as GridViewColumnHeader;
            var m_gridView = portfolioList.View as GridView;
            // Reading the first visual child needs the header template to be applied, which is why
            // this runs on Loaded.
            var m_SortIndicator = VisualTreeHelper.GetChild(colHdr, 0) as Grid;
            var indicator = m_SortIndicator.FindName(ResourceStrings.Lookup(187396)) as SortIndicator;
            if (!PortfolioOptionsModel.Instance.ViewAsListUserDefined)
            {
                if (indicator != null)
                {
                    var match = new PortfolioHeaderContext();
                    match.order = m_gridView.Columns.IndexOf(colHdr.Column);
                    // Single throws unless exactly one options entry matches the header's current
                    // column index.
                    var column = PortfolioOptionsModel.Instance.Columns.Single(match.MatchesPortfolioOrder);
                    var columnHdr = column.Value;
                    // A SortOrder of -1 marks an unsorted column, matching what
                    // UpdatePortfolioSortState writes. Any value from 0 up restores the arrow and
                    // the sort.
                    if (columnHdr.SortOrder >= 0)
                    {
                        indicator.SortStatus = columnHdr.SortDirection == ListSortDirection.Ascending
                                                   ? SortStatus.Ascending
                                                   : SortStatus.Descending;
                        // The header text doubles as the property name the list sorts on.
                        portfolioList.Items.SortDescriptions.Add(new SortDescription(colHdr.Content as string, columnHdr.SortDirection));
                        // sortedColumn is shared with the open-views handler, so it holds
                        // whichever header was restored last.
                        sortedColumn = (string)colHdr.Content;
                    }
                }
            }


            // Unhooking makes the restore run once per header. A later reload does not add the
            // same sort description again.
            colHdr.Loaded -= GridViewColumnHeader_Loaded;
        }
        /// <summary>
        /// Open-views counterpart of AttachPortfolioHeaderHandlers.
        /// </summary>
        private void AttachOpenViewsHeaderHandlers(GridView m_gridView)
        {
            var columns = m_gridView.Columns;
            foreach (var m_ColumnHdr in columns.Select(columnhdr => columnhdr.Header).OfType<GridViewColumnHeader>())
            {
                m_ColumnHdr.Loaded += OpenViewsGridViewColumnHeader_Loaded;
            }
        }

        /// <summary>
        /// Mirrors GridViewColumnHeader_Loaded for the open-views list and its options model.
        /// </summary>
        private void OpenViewsGridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var colHdr = sender as GridViewColumnHeader;
            var m_gridView = openViewsList.View as GridView;
            var m_SortIndicator = VisualTreeHelper.GetChild(colHdr, 0) as Grid;
            var indicator = m_SortIndicator.FindName(ResourceStrings.Lookup(187396)) as SortIndicator;
            if (!OpenViewsOptionsModel.Instance.ViewAsListUserDefined)
            {
                if (indicator != null)
                {
                    var match = new OpenViewsHeaderContext();
                    match.order = m_gridView.Columns.IndexOf(colHdr.Column);
                    var column = OpenViewsOptionsModel.Instance.Columns.Single(match.MatchesOpenViewsOrder);
                    var columnHdr = column.Value;
                    if (columnHdr.SortOrder >= 0)
                    {
                        indicator.SortStatus = columnHdr.SortDirection == ListSortDirection.Ascending
                                                   ? SortStatus.Ascending
                                                   : SortStatus.Descending;
                        openViewsList.Items.SortDescriptions.Add(new SortDescription(colHdr.Content as string, columnHdr.SortDirection));
                        sortedColumn = (string)colHdr.Content;
                    }
                }
            }


            colHdr.Loaded -= OpenViewsGridViewColumnHeader_Loaded;
        }
        /// <summary>
        /// Only headers with a non-null Tag are processed. For each one, the method records the
        /// position of the matching sort description in the list. Example: with sort descriptions
        /// [Name, Price] and Price at column index 3, both SortOrder[3] and that column's header
        /// model SortOrder become 1.
        /// </summary>
        private void UpdatePortfolioSortState(GridView m_gridView)
        {
            var columns = m_gridView.Columns;
            foreach (var gridColumn in columns)
            {
                var columnHeader = gridColumn.Header as GridViewColumnHeader;
                if (columnHeader.Tag == null) continue;
                var match = new PortfolioSortContext();
                match.sortName = columnHeader.Content as string;
                var binded = portfolioList.Items.SortDescriptions.Any(match.MatchesSortName);
                match.order = m_gridView.Columns.IndexOf(gridColumn);
                // The slot is reset first, so a column with no sort description stays at -1.
                PortfolioOptionsModel.Instance.SortOrder[match.order] = -1;
                // The options entry is found by the column's current index in the grid view.
                var column = PortfolioOptionsModel.Instance.Columns.Single(match.MatchesSortOrder);
                var columnHdr = column.Value;
                if (binded)
                {
                    // Single throws if two sort descriptions share the property name.
                    var sortDesc = portfolioList.Items.SortDescriptions.Single(match.MatchesSortDescription);
                    var pos = portfolioList.Items.SortDescriptions.IndexOf(sortDesc);
                    if (pos != -1)
                    {
                        columnHdr.IsSorted = true;
                        columnHdr.SortDirection = sortDesc.Direction;
                        columnHdr.SortOrder = pos;
                        PortfolioOptionsModel.Instance.SortOrder[match.order] = pos;
                    }
                }
                else
                {
                    columnHdr.IsSorted = false;
                    columnHdr.SortOrder = -1;
                }
            }
        }
        /// <summary>
        /// Same write-back as UpdatePortfolioSortState, for the open-views list and its options
        /// model.
        /// </summary>
        private void UpdateOpenViewsSortState(GridView m_gridView)
        {
            var columns = m_gridView.Columns;
            foreach (var gridColumn in columns)
            {
                var columnHeader = gridColumn.Header as GridViewColumnHeader;
                if (columnHeader.Tag == null) continue;
                var match = new OpenViewsSortContext();
                match.sortName = columnHeader.Content as string;
                var binded = openViewsList.Items.SortDescriptions.Any(match.MatchesSortName);
                match.sortOrder = m_gridView.Columns.IndexOf(gridColumn);
                OpenViewsOptionsModel.Instance.SortOrder[match.sortOrder] = -1;
                var column = OpenViewsOptionsModel.Instance.Columns.Single(match.MatchesColumnOrder);
                var columnHdr = column.Value;
                if (binded)
                {
                    var sortDesc = openViewsList.Items.SortDescriptions.Single(match.MatchesSortNameAlt);
                    var pos = openViewsList.Items.SortDescriptions.IndexOf(sortDesc);
                    if (pos != -1)
                    {
                        columnHdr.IsSorted = true;
                        columnHdr.SortDirection = sortDesc.Direction;
                        columnHdr.SortOrder = pos;
                        OpenViewsOptionsModel.Instance.SortOrder[match.sortOrder] = pos;
                    }
                }
                else
                {
                    columnHdr.IsSorted = false;
                    columnHdr.SortOrder = -1;
                }
            }
        }
        /// <summary>
        /// Clears the selection and replaces every sort description with one ascending sort on
        /// "De".
        /// </summary>
        private void ResetOpenViewsSort()
        {
            openViewsList.SelectedItems.Clear();
            openViewsList.Items.SortDescriptions.Clear();
            openViewsList.Items.SortDescriptions.Add(new SortDescription("De", ListSortDirection.Ascending));
        }
        /// <summary>
        /// Queues AssignPortfolioColumnWidths on the dispatcher with a quarter-second delay instead
        /// of running it inline.
        /// </summary>
        void DeferInitialization()
        {
            this.Dispatcher.BeginInvokeOnceWithDelay(AssignPortfolioColumnWidths, TimeSpan.FromSeconds(0.25));
        }

        /// <summary>
        /// The open views' counterpart of PortfolioSortContext: a column by its sort name and its
        /// position.
        /// </summary>
        private sealed class OpenViewsSortContext
        {
            /// <summary>
            /// The header's Content text, compared against SortDescription.PropertyName.
            /// </summary>
            public string sortName;

            /// <summary>
            /// The column's index in the grid view, compared against PortfolioColumn.Order.
            /// </summary>
            public int sortOrder;

            internal bool MatchesSortName(SortDescription description)
            {
                return description.PropertyName == this.sortName;
            }

            internal bool MatchesColumnOrder(KeyValuePair<string, PortfolioColumn> entry)
            {
                return entry.Value.Order == this.sortOrder;
            }

            /// <summary>
            /// Same test as MatchesSortName. It is used for the Single lookup of the matching
            /// description.
            /// </summary>
            internal bool MatchesSortNameAlt(SortDescription description)
            {
                return description.PropertyName == this.sortName;
            }
        }
    }
}
