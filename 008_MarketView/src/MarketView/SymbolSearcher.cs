/*
 * Filters the entries of a WPF ItemCollection against search state held in a shared
 * SymbolSearchViewModel2, returning the matching ViewSymbol and IChartTab entries. The public
 * Search() first sets the mode flags and an adjusted query on the view model. It then runs a lazy
 * filter, using the view model's SearchMethod as the match test, and materialises the result
 * before clearing the adjusted query. The filter reads the view model's flags while it iterates,
 * so they must be set before enumeration starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ModelView.Models;

namespace MarketView
{
    internal sealed class SymbolSearcher
    {
        private ItemCollection items;
        /// <summary>
        /// Both input and output: Search reads the query and SearchMethod from it and writes the
        /// mode flags and SearchQueryOverride back into it.
        /// </summary>
        private SymbolSearchViewModel2 viewModel;

        #region Constructor

        public SymbolSearcher(ItemCollection items, SymbolSearchViewModel2 viewModel)
        {
            this.items = items;
            this.viewModel = viewModel;
        }

        #endregion

        #region Functions

        /// <summary>
        ///  Filter the viewsymbols based on their symbol, market or both their name and contract number
        /// </summary>
        internal IEnumerable<object> Search()
        {
            viewModel.SearchStartsWith = true;
            // After this step SearchBySymbol and SearchByAll are always opposites. Symbol mode is
            // chosen only when the query starts with the resource string for 105102.
            viewModel.SearchBySymbol = viewModel.SearchQuery.StartsWith(ResourceStrings.Lookup(105102));
            viewModel.SearchByAll = !viewModel.SearchBySymbol;
            if (viewModel.SearchBySymbol)
            {
                // Drops exactly one leading character, so a five-character query leaves a
                // four-character override.
                viewModel.SearchQueryOverride = viewModel.SearchQuery.Remove(0, 1);
                if (viewModel.SearchQueryOverride.EndsWith(ResourceStrings.Lookup(5567)))
                {
                    // Drops the trailing marker character and switches on exact matching. Nothing
                    // in this method sets SearchExactMatch back to false.
                    viewModel.SearchQueryOverride = viewModel.SearchQueryOverride.Remove(viewModel.SearchQueryOverride.Length - 1, 1);
                    viewModel.SearchExactMatch = true;
                }
            }
            // ToList forces the lazy iterator to run now, while SearchQueryOverride is still set.
            // Returning the iterator itself would let a later enumeration see the cleared value.
            var results = Search(items, viewModel.SearchMethod).ToList();
            viewModel.SearchQueryOverride = null;
            return results;
        }

        /// <summary>
        /// Override search for first and symbol
        /// </summary>
        private IEnumerable<object> Search(ItemCollection list, Func<string, bool> FindSymbol)
        {
            // Entries that are neither ViewSymbol nor IChartTab are skipped and never returned.
            foreach (var model in list)
            {
                if (model is ViewSymbol symbol)
                {
                    var market = symbol.Market;
                    if (market == null)
                    {
                        continue;
                    }

                    else if (this.viewModel.SearchByContract && (int)market.GroupType != 1)
                    {
                        continue;
                    }

                    // Tests run in order: market name, then symbol name, then description. Each
                    // later test runs only if the earlier ones failed, so the first match wins.
                    bool found = false;

                    if (this.viewModel.SearchByName || this.viewModel.SearchByAll)
                    {
                        found = FindSymbol(market.MarketName.ToString());
                    }

                    if (found == false && (this.viewModel.SearchBySymbol || this.viewModel.SearchByAll))
                    {
                        // The symbol name is tested only when the market reports at least one
                        // symbol.
                        if (market.GetSymbols().Any())
                        {
                            found = FindSymbol(symbol.Symbol.Name);
                        }
                    }

                    if (found == false && (this.viewModel.SearchByContract || this.viewModel.SearchByAll))
                    {
                        if (market.GetSymbols().Any())
                        {
                            found = FindSymbol(symbol.Symbol.Description);
                        }
                    }

                    if (found == false)
                    {
                        continue;
                    }
                    yield return symbol;
                }
                else if (model is IChartTab group)
                {
                    // Applies the same rules through group.Symbol, reading the description from
                    // group.Symbol.Description.
                    var market = group.Symbol.Market;
                    if (market == null)
                    {
                        continue;
                    }

                    else if (this.viewModel.SearchByContract && (int)market.GroupType != 1)
                    {
                        continue;
                    }

                    bool found = false;

                    if (this.viewModel.SearchByName || this.viewModel.SearchByAll)
                    {
                        found = FindSymbol(market.MarketName.ToString());
                    }

                    if (found == false && (this.viewModel.SearchBySymbol || this.viewModel.SearchByAll))
                    {
                        // Unlike the ViewSymbol branch, this check also treats a symbol list whose
                        // first entry is null as empty.
                        if (market.GetSymbols().FirstOrDefault() != null)
                        {
                            found = FindSymbol(group.Symbol.Symbol.Name);
                        }
                    }

                    if (found == false && (this.viewModel.SearchByContract || this.viewModel.SearchByAll))
                    {
                        if (market.GetSymbols().FirstOrDefault() != null)
                        {
                            found = FindSymbol(group.Symbol.Description);
                        }
                    }

                    if (found == false)
                    {
                        continue;
                    }
                    yield return group;
                }
            }
        }

        #endregion
    }
}
