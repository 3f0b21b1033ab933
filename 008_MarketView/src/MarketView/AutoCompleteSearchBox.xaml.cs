/*
 * Handles the end of searches in the portfolio and open-views search boxes, fills their
 * autocomplete drop-downs, and sorts the portfolio list when a column header is clicked. A
 * finished portfolio search either acts on the chosen item or treats the typed text as a
 * comma-separated symbol list to add to the portfolio. Results are built from the box's
 * SymbolSearchViewModel2, annotated with match highlighting and deduplicated by display text.
 * Sorting keeps the last sorted column in sortedColumn so a second click on it can reverse the
 * direction, and a user-defined list order turns conventional sorting off.
 */
using DataModel;
using Infragistics.Windows.Controls;
using ModelView.Controls;
using ModelView.Models;
using ModelView.Properties;
using ModelView.Services;
using ModelView.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class PortfolioControl : System.Windows.Controls.UserControl
    {
        void HandlePortfolioSearchComplete(Object sender, SymbolSearchViewModel2.RefreshedEventArgs e)
        {
            // The raw query is kept so the finally block can put it back after FormatSymbolList
            // rewrites SearchQuery, leaving the box showing what the user typed on every exit
            // path.
            var searchString = portfolioSearchNotifier.SearchQuery;
            try
            {
                // Marked finished before any branch runs, including the early returns below.
                e.Finished = true;
                // If there is no active item, we assume the search text holds symbols.
                if (portfolioSearchNotifier.ActiveItem != null)
                {
                    RefreshSelectedSearch();
                    SaveSymbolSearchHistory();
                }
                else
                {
                    MessageService ms = new MessageService();
                    portfolioSearchNotifier.SearchQuery = FormatSymbolList(portfolioSearchNotifier.SearchQuery);

                    // A query with no letters at all is checked first against the names and codes
                    // that GetMatchingSymbols matches; with no match the user is told and nothing
                    // is added, and with matches the user must confirm before the text is added as
                    // symbols.
                    if (!portfolioSearchNotifier.SearchQuery.IsAny(c => char.IsLetter(c)))
                    {
                        var mvs = ModelView.ViewModels.PortfolioHelper.Instance.GetMatchingSymbols(portfolioSearchNotifier.SearchQuery, out List<String> unmatchedStrings, out List<String> matchedNames, out List<String> matchedCodes)
                            ;
                        if (mvs.IsNone())
                        {
                            ms.ShowMessage(UiStrings.SearchTextNotFound.FormatWith(searchString));
                            return;
                        }

                        if (!ms.ConfirmYesNo("Your input \"" + portfolioSearchNotifier.SearchQuery + "\" may have been interpreted as strings associated with " +
                                "symbols rather than as symbols. Continue?"))
                        {
                            return;
                        }
                    }

                    // A null response means the symbols were added; any other value is a message
                    // for the user and the list is left unchanged.
                    String response = ModelView.ViewModels.PortfolioHelper.Instance.AddSymbolsToPortfolio(portfolioSearchNotifier.SearchQuery);
                    if (response != null)
                        ms.ShowMessage(response);
                    else
                    {
                        // Column widths are reset and the view model marked dirty only after a
                        // successful add.
                        ClearColumnWidths(portfolioList);
                        PortfolioViewModel.MarkAsDirty();
                    }
                }
            }
            finally
            {
                portfolioSearchNotifier.SearchQuery = searchString;
            }
        }

        /// <summary>
        /// Splits on commas, normalizes each piece and drops pieces that become blank, so " X, ,Y"
        /// yields at most "X,Y" depending on what NormalizeSymbol returns.
        /// </summary>
        string FormatSymbolList(string textToClean)
        {
            IEnumerable<string> symbols = textToClean.Split(
                                  new char[] { ',' },
                                  StringSplitOptions.RemoveEmptyEntries)
                                  .Select(s => NormalizeSymbol(s));

            return String.Join(",", symbols.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Removes exactly one outer pair of parentheses and only when both are present: "(AB)"
        /// becomes "AB", "()" becomes "", and "(AB" is returned unchanged.
        /// </summary>
        string StripEnclosingBrackets(string str)
        {
            if (str.StartsWith("(") && str.EndsWith(")"))
            {
                return str.Substring(1, str.Length - 2);
            }
            return str;
        }


        /// <summary>
        /// Every column except the first is set to 0 and then to NaN; the change to 0 makes the NaN
        /// assignment a real property change, so WPF auto-sizes the column to its current content
        /// again.
        /// </summary>
        void ClearColumnWidths(ListView listView)
        {
            if (listView.View is GridView gridview)
            {
                foreach (var column in gridview.Columns.Skip(1))
                {
                    column.Width = 0d;
                    column.Width = Double.NaN;
                }
            }
        }


        void HandleOpenViewsSearchComplete(Object sender, SymbolSearchViewModel2.RefreshedEventArgs e)
        {
            // Unlike the portfolio handler, an open-views search never treats the text as symbols;
            // with no active item it only reports that the text was not found.
            e.Finished = true;

            if (codeFilter.ActiveItem != null)
            {
                TrySelectItem(codeFilter.ActiveItem as IChartTab);

                SavePortfolioSearchHistory();
            }
            else
            {
                MessageService ms = new MessageService();
                ms.ShowMessage(UiStrings.SearchTextNotFound.FormatWith(codeFilter.SearchQuery));
            }
        }

        void PopulateSearchResults(Object sender, List<AnnotatedItem> results)
        {
            var searchString = ((SearchBox)sender).TermInput ?? "";
            // An empty query or a lone "(", ")" or "&" produces no results.
            if (searchString.In("", "(", ")", "&"))
                return;

            ImageSource imageSource = null;
            String viewType = null;
            // Only portfolio searches get a view type and icon; for the open-views box both stay
            // null.
            if (sender != OpenViewsSearchBox)
            {
                switch ((ViewKind)Settings.Default.DefaultViewToOpen)
                {
                    // The combined Chart|Grid setting and IntelliScan also leave the icon and view
                    // type null.
                    case ViewKind.Chart | ViewKind.Grid:
                    case ViewKind.IntelliScan:
                        break;
                    case ViewKind.Chart:
                        imageSource = Application.Current.FindResource("EchartViewImage5xxxx") as ImageSource;
                        viewType = "C6BusinessServer.GetEchartDataForPortfolio";
                        break;
                    case ViewKind.Grid:
                        imageSource = Application.Current.FindResource("GridViewImage5xxxx") as ImageSource;
                        viewType = "C6BusinessServer.GetDataForPortfolio";
                        break;
                    case ViewKind.Unknown:
                        imageSource = Application.Current.FindResource("ViewAsDotsImage5xxxx") as ImageSource;
                        viewType = "C6BusinessServer.GetViewTypeInfos";
                        break;
                    default:
                        break;
                }
            }

            SymbolSearchViewModel2 searchModel = ((SearchBox)sender).DataContext as SymbolSearchViewModel2;
            if (searchModel != null)
            {
                searchModel.SearchQuery = searchString;
                var searchItems = new List<AnnotatedItem>();

                int totalMatches;
                foreach (var item in searchModel.Search(out totalMatches))
                {
                    var (firstField, symbol, details, _) = ExtractDisplayValues(item);

                    if (symbol is null)
                        continue;

                    String infoText = details;

                    // One leading and one trailing double quote are removed for matching, so
                    // "\"AB\"" is matched as AB.
                    var queryString = searchString;
                    if (queryString.StartsWith("\""))
                        queryString = queryString.Remove(0, 1);

                    if (queryString.EndsWith("\""))
                        queryString = queryString.Remove(queryString.Length - 1, 1);

                    String text = "{0}, {1}".FormatWith(firstField, symbol);
                    String annotatedText = "";

                    // A quoted query highlights the match only in the symbol; an unquoted one
                    // highlights it in both the first field and the symbol.
                    if (searchString.StartsWith("\""))
                    {
                        annotatedText = "{0}, {1}".FormatWith(firstField, AnnotatedItem.DiffText(queryString, symbol, searchModel.SearchStartsWith));
                    }
                    else
                    {
                        String annotatedFirstField = AnnotatedItem.DiffText(queryString, firstField, searchModel.SearchStartsWith);
                        String annotatedSymbol = AnnotatedItem.DiffText(queryString, symbol, searchModel.SearchStartsWith);
                        annotatedText = "{0}, {1}".FormatWith(annotatedFirstField, annotatedSymbol);
                    }

                    // Once the list holds more than MaxItems entries, a marker item is appended
                    // and the loop stops; with totalMatches 50 and MaxItems 20 it reads "and 30
                    // more".
                    if (searchItems.Count > MaxItems)
                    {
                        searchItems.Add(new AnnotatedItem(null, null, null)
                        {
                            Text = SearchBox.TooManyResults,
                            AnnotatedText = "and {0} more".FormatWith(totalMatches - MaxItems),
                        });
                        break;
                    }

                    if (item is MarketInfo mi)
                    {
                        // When the details equal the category name and parse as a nonzero id, the
                        // MarketInfo is updated in place with the looked-up category's name, id
                        // and group before it is added.
                        if (mi.CategoryName == details)
                        {
                            MarketInfo aliasedMarket = mi;
                            // Market was selected so find its categoryname
                            Category aliasedCategory = long.TryParse(details, out var categoryId) && categoryId != 0 ? BusinessServer.MarketManager.Instance.GetCategoryById(categoryId) : null;
                            if (aliasedCategory != null)
                            {
                                // set matching properties
                                aliasedMarket.CategoryName = aliasedCategory.Name;
                                aliasedMarket.CategoryId = aliasedCategory.Id;
                                aliasedMarket.GroupId = aliasedCategory.GroupId;
                                // substitute our correct properties
                                searchItems.Add(new AnnotatedItem(aliasedMarket, viewType, imageSource)
                                {
                                    Text = text,
                                    AnnotatedText = annotatedText,
                                    InfoText = infoText,
                                    Symbol = symbol
                                });
                            }
                        }
                    }
                    // Every item with a symbol is added here too, so an aliased market appears
                    // twice with the same Text.
                    searchItems.Add(new AnnotatedItem(item, viewType, imageSource)
                    {
                        Text = text,
                        AnnotatedText = annotatedText,
                        InfoText = infoText,
                        Symbol = symbol
                    });
                }

                // DistinctBy keeps the first item for each Text, which collapses the duplicate
                // from the aliasing branch and any repeated display strings.
                results.AddRange(searchItems.DistinctBy(ui => ui.Text));
            }
        }

        /// <summary>
        /// Checks the radio button that hosts the clicked menu item, which assumes the sender is an
        /// XamMenuItem whose parent is a RadioButton.
        /// </summary>
        private void searchMenuItem_Click(object sender, EventArgs e)
        {
            ((sender as Infragistics.Controls.Menus.XamMenuItem).Parent as System.Windows.Controls.RadioButton).IsChecked = true;
        }

        // Lazy-load the child nodes.
        private void marketCollectionTreeView_NodeExpansionChanging(object sender, Infragistics.Controls.Menus.CancellableNodeExpansionChangedEventArgs e)
        {
            // Children are fetched only when the node is expanding, under a wait cursor while
            // GetChildren runs.
            if (e.NewValue == true)
            {
                using (new ModelView.Views.Helpers.WaitCursor())
                {
                    if ((e.Node.DataItem as ITreeNode) is ITreeNode node)
                    {
                        var children = node.GetChildren();
                    }
                }
            }
        }

        private void SortClick(object sender, RoutedEventArgs e)
        {
            if (sender is GridViewColumnHeader column)
            {
                // The header's DataContext carries the name of the property to sort by.
                if (column.DataContext is String sortBy)
                {
                    if (portfolioList.View is GridView gridView)
                    {
                        // Precedence for display: User defined custom sorting -> conventional sorting
                        PortfolioOptionsModel.Instance.ViewAsListUserDefined = sortBy == ResourceStrings.Lookup(187373);

                        if (sortedColumn != null)
                            ClearSortIndicators(gridView);

                        // remove any previous sortdescriptions from listview
                        portfolioList.Items.SortDescriptions.Clear();

                        // In user-defined mode, sort descriptions and indicators stay cleared and
                        // sortedColumn is reset, so the next conventional sort starts ascending.
                        if (PortfolioOptionsModel.Instance.ViewAsListUserDefined)
                        {
                            sortedColumn = null;
                            return;
                        }

                        // Assumes the header's first visual child is a Grid containing an element
                        // named SortIndicator.
                        Grid grid = VisualTreeHelper.GetChild(column, 0) as Grid;
                        SortIndicator sortIndicator = grid.FindName("SortIndicator") as SortIndicator;
                        var direction = ListSortDirection.Ascending;
                        // Direction becomes descending only when the same column is clicked again
                        // while ascending; any other click sorts ascending.
                        if (sortedColumn == sortBy)
                        {
                            if (sortIndicator.SortStatus == SortStatus.Ascending)
                                direction = ListSortDirection.Descending;

                        }

                        sortedColumn = sortBy;

                        sortIndicator.SortStatus = direction == ListSortDirection.Ascending ?
                            SortStatus.Ascending :
                            SortStatus.Descending;
                        sortIndicator.Visibility = Visibility.Visible;

                        // add new sortdescription programatically 
                        portfolioList.Items.SortDescriptions.Add(new SortDescription(sortBy, direction));

                        // Called only after the new sort description is in place.
                        UpdatePortfolioSortState(gridView);
                    }
                }
            }
        }

        /// <summary>
        /// Hides rather than collapses indicators so the header layout keeps their space; headers
        /// without the expected Grid or SortIndicator are skipped.
        /// </summary>
        private static void ClearSortIndicators(GridView gridView)
        {
            foreach (var columnObj in gridView.Columns)
            {
                if (columnObj.Header is GridViewColumnHeader header)
                    if (VisualTreeHelper.GetChild(header, 0) is Grid grid)
                        if (grid.FindName("SortIndicator") is SortIndicator sortIndicator)
                            sortIndicator.Visibility = Visibility.Hidden;
            }
        }
    }
}
