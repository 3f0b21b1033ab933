/*
 * Turns a free-text market search into a filter expression and runs it against the market manager,
 * returning the matching market rows. GetMarkets reads the query from the shared criteria view
 * model and normalises it. It then writes the match mode and search scope back onto that same
 * object, and both CreateSearch overloads read those flags to pick the comparison fragment. In the
 * all-fields mode, two queries are merged and ranked by how well each row matches. A separate
 * recursive tree walk collects matching market nodes into lastResult using a caller-supplied
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;

using ModelView.Models;

using Infragistics.Controls.Menus;

using Model = DataModel;
using View = ModelView.Models;


namespace MarketView
{
    internal sealed class MarketSearchProvider
    {
        /// <summary>
        /// Shared with the caller: GetMarkets overwrites its match-mode and scope flags on every
        /// call, so the view model shows the mode chosen for the last search.
        /// </summary>
        private SymbolSearchViewModel2 _searchCriteria;

        /// <summary>
        /// Only ever appended to by the tree walk, so matches build up across every level visited.
        /// </summary>
        private List<XamDataTreeNode> lastResult = new List<XamDataTreeNode>();


        internal MarketSearchProvider(SymbolSearchViewModel2 searchCriteria)
        {
            _searchCriteria = searchCriteria;
        }


        internal IEnumerable<object> GetMarkets()
        {
            List<Model.MarketInfo> marketInfo = new List<Model.MarketInfo>();
            // A null query yields an empty sequence instead of throwing on Replace.
            if (_searchCriteria.SearchQuery == null)
                return marketInfo.Cast<object>();

            string searchText;

            searchText = _searchCriteria.SearchQuery.Replace(ResourceStrings.Lookup(3470), ResourceStrings.Lookup(105105)).Trim();
            // Resets the mode to "contains" before the marker checks below, so each call starts
            // from the same state and exactly one of the three flags ends up true.
            _searchCriteria.SearchExactMatch = false;
            _searchCriteria.SearchContains = true;
            _searchCriteria.SearchStartsWith = false;
            _searchCriteria.SearchBySymbol = searchText.StartsWith(ResourceStrings.Lookup(105102)) && searchText.EndsWith(ResourceStrings.Lookup(5567));
            _searchCriteria.SearchByAll = !_searchCriteria.SearchBySymbol;

            // The length guard keeps Substring valid: with a length-2 text such as a bare pair of
            // markers, Substring(1, 0) yields an empty string rather than a negative length.
            if (searchText.Length > 1
                && (searchText.StartsWith(ResourceStrings.Lookup(7396)) && searchText.EndsWith(ResourceStrings.Lookup(7396))
                    || searchText.StartsWith(ResourceStrings.Lookup(105102)) && searchText.EndsWith(ResourceStrings.Lookup(5567))))
            {
                _searchCriteria.SearchExactMatch = true;
                _searchCriteria.SearchContains = false;
                _searchCriteria.SearchStartsWith = false;

                // Remove the surrounding quotes
                searchText = searchText.Substring(1, searchText.Length - 2);
            }
            
            // Runs after the unwrap, so text whose inner part still begins with a marker switches
            // to starts-with mode, even if exact match was set just above.
            if (searchText.StartsWith(ResourceStrings.Lookup(105102)) || searchText.StartsWith(ResourceStrings.Lookup(7396)))
            {
                // Remove the leading quote
                searchText = searchText.Substring(1);

                _searchCriteria.SearchExactMatch = false;
                _searchCriteria.SearchContains = false;
                _searchCriteria.SearchStartsWith = true;
            }

            // Substitutions and upper-casing apply only in the non-exact modes, so an exact search
            // keeps its original case and characters.
            if (_searchCriteria.SearchExactMatch == false)
            {
                searchText = searchText.Replace(ResourceStrings.Lookup(105110), ResourceStrings.Lookup(105113))
                    .Replace(ResourceStrings.Lookup(105118), ResourceStrings.Lookup(105121))
                    .Replace(ResourceStrings.Lookup(9341), ResourceStrings.Lookup(105128)).ToUpper();
            }

            string columnNames = ResourceStrings.Lookup(105135);

            // Contract and symbol scopes both search the alternate column set, and every other
            // scope keeps the default set.
            if (_searchCriteria.SearchByContract)
                columnNames = ResourceStrings.Lookup(105160);
            else if (_searchCriteria.SearchBySymbol)
                columnNames = ResourceStrings.Lookup(105160);

            // With a single column string this resolves to the two-string overload, so the result
            // is one fragment with no joining.
            string symbolNameToSearchFor = CreateSearch(searchText, columnNames);
            string matchPattern = symbolNameToSearchFor;

            // The wrapper is added only around a non-empty condition, and the expiry filter is
            // appended either way.
            if (matchPattern.Trim().Length > 0)
                matchPattern = ResourceStrings.Lookup(4762) + matchPattern + ResourceStrings.Lookup(105173);

            matchPattern = matchPattern + GetExpiryDateFilter();

            if (_searchCriteria.SearchByContract)
            {
                // The contract scope keeps only rows whose GroupId, cast to int, equals 1.
                marketInfo = BusinessServer.MarketManager.Instance.GetMarketIdsByQuery(matchPattern).Where(r => (int)r.GroupId == 1).ToList();
            }
            else if (_searchCriteria.SearchBySymbol)
            {
                marketInfo = BusinessServer.MarketManager.Instance.GetMarketIdsByQuery(matchPattern);
            }
            else if (_searchCriteria.SearchByAll)
            {
                // The all-fields scope discards the pattern built above and rebuilds it against
                // the alternate column set, using the same mode flags.
                matchPattern = CreateSearch(searchText, ResourceStrings.Lookup(105160));

                if (matchPattern.Trim().Length > 0)
                    matchPattern = ResourceStrings.Lookup(4762) + matchPattern + ResourceStrings.Lookup(105173);

                matchPattern = matchPattern + GetExpiryDateFilter();

                foreach (Model.MarketInfo marketInfoRecord in BusinessServer.MarketManager.Instance.GetMarketIdsByQuery(matchPattern))
                {
                    // Deduplicates by SymbolId with a linear scan per record, so the first row
                    // returned for a symbol wins.
                    if (!marketInfo.Any(r => r.SymbolId == marketInfoRecord.SymbolId))
                    {
                        Model.MarketInfo newRow = marketInfoRecord;
                        marketInfo.Add(newRow);
                    }
                }

                // The second source searches the default columns, and its rows are appended
                // without the SymbolId check, so a symbol can appear again here.
                symbolNameToSearchFor = CreateSearch(searchText, ResourceStrings.Lookup(105135));

                foreach (Model.MarketInfo marketInfoRecord in BusinessServer.MarketManager.Instance.GetSymbolInfo(symbolNameToSearchFor))
                {
                    Model.MarketInfo newRow = marketInfoRecord;
                    // Blanks the symbol fields so these rows rank by MarketName in
                    // MarketHighlightExtents and take the default branch in GetSymbolSortKey
                    // unless type 0 matches one of its cases.
                    newRow.SymbolDescription = "";
                    newRow.SymbolName = "";
                    newRow.SymbolType = 0;
                    marketInfo.Add(newRow);
                }

                // Relevance rank (1 to 4, or 99) comes first, so closer text matches lead and the
                // group, category, market and symbol keys only break ties.
                marketInfo = marketInfo
                    .OrderBy(r => MarketHighlightExtents(searchText, r))
                    .ThenBy(r => r.GroupOrdinal)
                    .ThenBy(r => r.CategoryName).ThenBy(r => r.MarketName)
                    .ThenBy(GetSymbolSortKey).ToList();
            }
            else
            {
                marketInfo = BusinessServer.MarketManager.Instance.GetSymbolInfo(symbolNameToSearchFor);
            }

            return marketInfo.Cast<object>();
        }


        /// <summary>
        /// Builds a cutoff from today's UTC date minus the configured month count. AddMonths clamps
        /// to the last valid day of the target month, and "M/d/yyyy" with the invariant culture
        /// writes the date without leading zeros, independent of the user's locale.
        /// </summary>
        private static string GetExpiryDateFilter()
        {
            int monthsToSubtract = View.ApplicationContext.Instance.NumberOfMonthsToShowExpiredFuturesFutures;
            string expiryDate;
            DateTime iteratedDateTime = DateTime.UtcNow;
            iteratedDateTime = iteratedDateTime.Date;
            iteratedDateTime = iteratedDateTime.AddMonths(-monthsToSubtract);
            expiryDate = iteratedDateTime.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
            return ResourceStrings.Lookup(105186) + expiryDate + ResourceStrings.Lookup(105384);
        }


        /// <summary>
        /// Future and strip rows get a fixed key, so they stay in the order set by the earlier sort
        /// keys. Spread and other rows get a prefix plus their description, so they group by prefix
        /// and then sort by description.
        /// </summary>
        private string GetSymbolSortKey(Model.MarketInfo mi)
        {
            string sortKey;
            switch (mi.SymbolType)
            {
                case Shared.ContractType.FutureContract:
                    sortKey = ResourceStrings.Lookup(105393);
                    break;
                case Shared.ContractType.Strip:
                    sortKey = ResourceStrings.Lookup(94133);
                    break;
                case Shared.ContractType.Spread:
                    sortKey = ResourceStrings.Lookup(94136) + mi.SymbolDescription;
                    break;
                default:
                    sortKey = ResourceStrings.Lookup(105396) + mi.SymbolDescription;
                    break;
            }
            return sortKey;
        }


        /// <summary>
        /// Case-sensitive ordinal Contains is tried first, then case-insensitive StartsWith. For
        /// searchText "ES", SymbolName "ESZ" returns 1, while "esz" fails Contains but passes
        /// StartsWith and returns 3. An empty searchText makes every row return 1.
        /// </summary>
        private int MarketHighlightExtents(string searchText, Model.MarketInfo r)
        {
            if (r.SymbolName.Contains(searchText))
            {
                return 1;
            }
            if (r.MarketName.Contains(searchText))
            {
                return  2;
            }
            if (r.SymbolName.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase))
            {
                return  3;
            }
            if (r.MarketName.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase))
            {
                return   4;
            }

            return   99;
        }


        /// <summary>
        /// Builds one fragment per column and joins them with the separator fragment.
        /// </summary>
        private string CreateSearch(string textToSearchFor, params string[] columnNames)
        {
            return Utility.Helpers.LinqHelper.Join<string>(columnNames.ToList()
                .Select(columnName => CreateSearch(textToSearchFor, columnName)), ResourceStrings.Lookup(105399));
        }


        /// <summary>
        /// The flags are checked in the order contains, starts-with, exact. GetMarkets always
        /// leaves exactly one of them set, and a criteria object with none set throws.
        /// </summary>
        private string CreateSearch(string textToSearchFor, string columnName)
        {
            if (_searchCriteria.SearchContains)
            {
                return columnName + ResourceStrings.Lookup(105506) + textToSearchFor + ResourceStrings.Lookup(105501);
            }
            else if (_searchCriteria.SearchStartsWith)
            {
                return columnName + ResourceStrings.Lookup(105486) + textToSearchFor + ResourceStrings.Lookup(105501);
            }
            else if (_searchCriteria.SearchExactMatch)
            {
                return columnName + ResourceStrings.Lookup(105477) + textToSearchFor + ResourceStrings.Lookup(3470);
            }
            else
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.Lookup(105408));
            }
        }


        /// <summary>
        /// Walks the tree recursively: market nodes at each level are filtered and appended to
        /// lastResult, and every non-market node is descended into.
        /// </summary>
        private void TraverseTreeAndAddMatchingMenuItems(IList<XamDataTreeNode> statesList, XamDataTreeNodesCollection nodesCollection, 
            Func<string, bool> IsSearchTextFound)
        {
            if (nodesCollection.Any(xx => xx.Data is View.ViewMarket))
            {
                var matchingTreeNodes = nodesCollection
                    .Where(nd => nd.Data is View.ViewMarket)
                    .ToList();

                List<XamDataTreeNode> filteredMatchingTreeNodes = new List<XamDataTreeNode>();
                // In symbol-only scope the name test is skipped, so the list stays empty and the
                // exchange-symbol test below runs.
                if (_searchCriteria.SearchByName || _searchCriteria.SearchByContract || _searchCriteria.SearchByAll)
                {
                    filteredMatchingTreeNodes = matchingTreeNodes.Where(market => IsSearchTextFound((market.Data as View.ViewMarket).Name))
                        .ToList();
                }

                // We could not find the search item by name so search by exchange symbol
                if (filteredMatchingTreeNodes.Count() == 0)
                {
                    // The exchange-symbol fallback applies per level: it runs only when no market
                    // at this level matched by name.
                    if (_searchCriteria.SearchBySymbol || _searchCriteria.SearchByAll)
                    {
                        filteredMatchingTreeNodes = matchingTreeNodes.Where(market => IsSearchTextFound((market.Data as View.ViewMarket).ExchangeSymbol))
                            .ToList();
                    }
                }

                // Keep the matching nodes
                if (filteredMatchingTreeNodes.Count() > 0)
                {
                    lastResult = lastResult.Concat(filteredMatchingTreeNodes).ToList();
                }
            }

            if (nodesCollection.Any(xx => !(xx.Data is View.ViewMarket)))
            {
                var flavorNodes = nodesCollection.Where(market => !(market.Data is View.ViewMarket))
                    .ToList();

                foreach (var node in flavorNodes)
                {
                    TraverseTreeAndAddMatchingMenuItems(statesList, node.Nodes, IsSearchTextFound);
                }
            }
        }
    }
}
