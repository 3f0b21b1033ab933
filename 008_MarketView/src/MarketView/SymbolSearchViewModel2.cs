/*
 * Filters a sequence of search candidates (market infos, view symbols, chart tabs and other
 * objects) by market category availability and symbol tradeability. Option and query setters only
 * flag _rebuildOnChange, and the candidate list is rebuilt from the provider given to
 * SetItemsProvider on the next RunRefresh. RunRefresh raises TaskReady before rebuilding, moves a
 * cursor over the filtered items into ActiveItem, and repeats while an OnTaskFinished handler
 * leaves Finished false. Search is a separate, lazy path over the same provider that also resolves
 * the current contract for market entries. SearchMethod exposes one of three case-insensitive
 * predicates that compare against the override text when it is non-empty, otherwise against
 * SearchQuery.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BusinessServer;
using DataModel;
using ModelView.Models;
using ModelView.Views.Helpers;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class SymbolSearchViewModel2 : ViewModelBase
    {
        private Func<string, bool> _searchMethod;

        private string _searchQuery;

        private object _activeItem;

        private bool _searchByName;
        private bool _searchBySymbol;
        private bool _searchByContract;
        private bool _searchByAll;
        private bool _searchStartsWith;
        private bool _searchContains;
        /// <summary>
        /// Source of candidate objects, invoked by both Search and GenerateQueryList.
        /// </summary>
        private ObjectSequenceProvider _rebuildSearchOperation;
        /// <summary>
        /// enables / disables rebuild on change
        /// </summary>
        private bool _rebuildOnChange;
        private bool _searchExactMatch;
        /// <summary>
        /// Cleared whenever SearchQuery changes; while non-empty it replaces the query in all three
        /// match predicates.
        /// </summary>
        private string _searchQueryOverride;

        /// <summary>
        /// Cursor over the list snapshot taken by GenerateQueryList; null means there is nothing to
        /// step through.
        /// </summary>
        private IEnumerator<object> _searchQueryItems;

        /// <summary>
        /// True once the cursor has yielded at least one item since the last rebuild; it decides
        /// whether reaching the end wraps around or clears the state.
        /// </summary>
        private bool _prefixResult;

        /// <summary>
        /// The backing fields start false, so both setters see a change: SearchMethod becomes
        /// Contains and a rebuild is flagged.
        /// </summary>
        public SymbolSearchViewModel2()
        {
            SearchByAll = true;
            SearchContains = true;
        }

        public object ActiveItem
        {
            get => _activeItem;
            // ValidateSearchQueryItems writes _activeItem directly, so cursor moves do not go
            // through this setter.
            private set => SetProperty(ref _activeItem, value);
        }

        /// <summary>
        /// Compares by reference: passing the same provider again does not force a rebuild, while
        /// any other instance, null included, does.
        /// </summary>
        public void SetItemsProvider(ObjectSequenceProvider operation)
        {
            if (ReferenceEquals(_rebuildSearchOperation, operation) is false)
            {
                _rebuildSearchOperation = operation;
                _rebuildOnChange = true;
            }
        }

        /// <summary>
        /// Like the other field flags, a change here only marks the list for rebuild.
        /// </summary>
        public bool SearchByName
        {
            get => _searchByName;
            set
            {
                if (SetProperty(ref _searchByName, value))
                    _rebuildOnChange = true;
            }
        }

        public bool SearchBySymbol
        {
            get => _searchBySymbol;
            set
            {
                if (SetProperty(ref _searchBySymbol, value))
                    _rebuildOnChange = true;
            }
        }

        public bool SearchByContract
        {
            get => _searchByContract;
            set
            {
                if (SetProperty(ref _searchByContract, value))
                    _rebuildOnChange = true;
            }
        }

        public bool SearchByAll
        {
            get => _searchByAll;
            set
            {
                if (SetProperty(ref _searchByAll, value))
                    _rebuildOnChange = true;
            }
        }

        /// <summary>
        /// The three match modes are exclusive: turning one on clears the other two backing fields
        /// directly, with no change notification for them, and swaps SearchMethod; turning one off
        /// leaves SearchMethod as it was.
        /// </summary>
        public bool SearchStartsWith
        {
            get => _searchStartsWith;
            set
            {
                if (SetProperty(ref _searchStartsWith, value))
                {
                    _searchContains = false;
                    _searchExactMatch = false;
                    _rebuildOnChange = true;
                    if (value)
                        SearchMethod = StartsWith;
                }
            }
        }

        public bool SearchContains
        {
            get => _searchContains;
            set
            {
                if (SetProperty(ref _searchContains, value))
                {
                    _searchStartsWith = false;
                    _searchExactMatch = false;
                    _rebuildOnChange = true;
                    if (value)
                        SearchMethod = Contains;
                }
            }
        }

        public bool SearchExactMatch
        {
            get => _searchExactMatch;
            set
            {
                if (SetProperty(ref _searchExactMatch, value))
                {
                    _searchStartsWith = false;
                    _searchContains = false;
                    _rebuildOnChange = true;
                    if (value)
                        SearchMethod = ExactMatch;
                }
            }
        }

        public Func<string, bool> SearchMethod
        {
            get => _searchMethod;
            private set => _searchMethod = value;
        }

        /// <summary>
        /// Changing the query discards any override, so SearchQueryResolved falls back to this text
        /// until SearchQueryOverride is set again.
        /// </summary>
        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                if (SetProperty(ref _searchQuery, value))
                {
                    _rebuildOnChange = true;
                    _searchQueryOverride = null;
                }
            }
        }

        /// <summary>
        /// resultSetCount is the raw provider count taken before nulls, duplicates and unavailable
        /// entries are removed, so it can exceed the number of items returned; it stays 0 when the
        /// provider is missing, throws or returns null. The returned sequence is lazy, so RunSearch
        /// runs only as the caller enumerates it.
        /// </summary>
        public IEnumerable<object> Search(out int resultSetCount)
        {
            resultSetCount = 0;
            IEnumerable<object> result = null;
            try
            {
                // A provider exception is logged with the current query and then treated like a
                // null result.
                result = _rebuildSearchOperation?.Invoke();
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, $"{nameof(SymbolSearchViewModel2)} on {new { SearchQuery }}");
            }

            if (result is null)
                return new object[0];

            // Count enumerates the provider's sequence here, and the returned query enumerates it
            // again.
            resultSetCount = result.Count();

            return result.WhereAssigned().Distinct().SelectMany(x => RunSearch(x));
        }

        /// <summary>
        /// Checks the market's own category first, then each extra category listed for the market;
        /// true if any of them is available.
        /// </summary>
        private static bool CanAddMarket(ComplexMarket market)
        {
            if (ViewCategory.IsCategoryAvailable(market.GroupName, market.GroupType,
                market.CategoryName))
                return true;
            return MarketManager.Instance.GetExtraCategories(market.MarketId).Select(x => x.Name).Any(cat3 => ViewCategory.IsCategoryAvailable(market.GroupName, market.GroupType, cat3));
        }

        /// <summary>
        /// Yields zero or one item per candidate. Unlike the filter in GenerateQueryList, unknown
        /// object types pass through here, and market entries are resolved to a concrete contract.
        /// </summary>
        private IEnumerable<object> RunSearch(object a)
        {
            switch (a)
            {
                case MarketInfo msm:
                    ComplexMarket market = DataMgr.Instance.GetMarket(msm.MarketId);

                    if (ModelView.Models.ViewMarket.CanOpenMarketWithCategory(market) is false)
                        yield break;

                    // For RME users with a valid subscription, a market is kept only if its
                    // category or one of its extra categories is available.
                    if (ApplicationContext.Instance.IsRMEUser
                        && StockClubMarkets.HasValidSubscription()
                        && CanAddMarket(market) is false)
                        yield break;

                    switch (msm.SearchObjectType)
                    {
                        case SearchFor.Market:
                            // Only tradeable symbols are candidates for the current contract.
                            List<SymbolDescriptor> descriptors = market
                                        .GetSymbols()
                                        .Where(x => ViewSymbol.IsSymbolTradeable(x))
                                        .Select(x => new SymbolDescriptor(x, market.MarketId, market.CategoryId))
                                        .ToList();

                            // Picks the current contract using the configured days before
                            // expiration to switch, the user's custom expirations and the symbols'
                            // transition dates in descending order.
                            Symbol symbol = Symbol.GetCurrentContract(
                                ApplicationContext.Instance.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching,
                                UserSettingsManager.Instance.CustomContractExpirations,
                                TransitionDatesCache.GetInDescendingDateOrder(descriptors.Select(x => x.Symbol)),
                                descriptors);

                            if (symbol is null)
                                yield break;

                            // Mutates the incoming MarketInfo in place, so the caller's object
                            // carries the resolved symbol afterwards.
                            msm.SymbolId = symbol.Id;
                            msm.SymbolName = symbol.Name;
                            msm.SymbolDescription = symbol.Description;
                            msm.SymbolType = symbol.ContractType;
                            msm.SearchObjectType = SearchFor.Market;
                            yield return msm;
                            yield break;
                        case SearchFor.Symbols:
                            // A symbol entry is kept when any symbol found for its id is
                            // tradeable.
                            if (DataMgr.Instance
                                    .GetSymbols(ValueHelper.AsList(msm.SymbolId))
                                    .IsAny(x => ViewSymbol.IsSymbolTradeable(x)))
                                yield return a;
                            yield break;
                        default:
                            yield break;
                    }
                case ViewSymbol vs:
                    if (ModelView.Models.ViewMarket.CanOpenMarketWithCategory(vs.Market))
                        yield return a;
                    yield break;
                case IChartTab tab:
                    if (ModelView.Models.ViewMarket.CanOpenMarketWithCategory(tab.Symbol.Market))
                        yield return a;
                    yield break;
                default:
                {
                    yield return a;
                    yield break;
                }
            }
        }

        public event EventHandler<RefreshedEventArgs> OnTaskFinished;

        public event EventHandler TaskReady;

        /// <summary>
        /// Each pass sets IsBusy, rebuilds the list when flagged (raising TaskReady first), then
        /// advances the cursor; exceptions from these steps are swallowed. With no OnTaskFinished
        /// handler the loop ends after one pass; otherwise it repeats until a handler sets Finished
        /// to true, because Finished defaults to false.
        /// </summary>
        internal void RunRefresh()
        {
            var taskFinished = false;
            while (!taskFinished)
            {
                IsBusy = true;
                try
                {
                    using (new WaitCursor())
                    {
                        if (_rebuildOnChange)
                        {
                            TaskReady?.Invoke(this, EventArgs.Empty);
                            GenerateQueryList();
                        }
                        ValidateSearchQueryItems();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    taskFinished = true;
                    if (OnTaskFinished is not null)
                    {
                        var ea = new RefreshedEventArgs();
                        OnTaskFinished(this, ea);
                        taskFinished = ea.Finished;
                    }
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Case is ignored under the current culture: with query "abc", "ABCD" matches here,
        /// Contains matches "xABC" for "bc", and ExactMatch accepts only the whole text.
        /// </summary>
        private bool StartsWith(string name)
        {
            return name.StartsWith(SearchQueryResolved, StringComparison.CurrentCultureIgnoreCase);
        }

        private bool Contains(string name)
        {
            return name.IndexOf(SearchQueryResolved, 0, StringComparison.CurrentCultureIgnoreCase) > -1;
        }

        private bool ExactMatch(string name)
        {
            return string.Compare(name, SearchQueryResolved, true, CultureInfo.CurrentCulture) == 0;
        }

        /// <summary>
        /// Requires a provider from SetItemsProvider. Clears the rebuild flag, then takes a ToList
        /// snapshot so the cursor is unaffected by the provider until the next rebuild, and resets
        /// _prefixResult so wrap-around is counted afresh.
        /// </summary>
        private void GenerateQueryList()
        {
            var query = _rebuildSearchOperation.Invoke();

            _rebuildOnChange = false;

            _searchQueryItems = query
                .Where(a =>
                {
                    // Unlike RunSearch, unknown types and null fall to the default branch and are
                    // dropped, so the list never holds null and a null Current can only mean the
                    // end.
                    switch (a)
                    {
                        case MarketInfo msm:
                            ComplexMarket market = DataMgr.Instance.GetMarket(msm.MarketId);
                            bool visible = ModelView.Models.ViewMarket.CanOpenMarketWithCategory(market);

                            if (visible
                                && ApplicationContext.Instance.IsRMEUser
                                && StockClubMarkets.HasValidSubscription()
                                && CanAddMarket(market) is false)
                                visible = false;

                            // Only the first symbol returned for the id is checked for
                            // tradeability.
                            if (visible && msm.SearchObjectType is SearchFor.Symbols)
                            {
                                DataMgr dataMgr = DataMgr.Instance;
                                var ids = new List<long> { msm.SymbolId };
                                var symbols = dataMgr.GetSymbols(ids);
                                visible = LinqHelper.IsAny(symbols) && ViewSymbol.IsSymbolTradeable(symbols.First());
                            }

                            return visible;

                        case ViewSymbol vs:
                            return ModelView.Models.ViewMarket.CanOpenMarketWithCategory(vs.Market);
                        case IChartTab tab:
                            return ModelView.Models.ViewMarket.CanOpenMarketWithCategory(tab.Symbol.Market);
                        default:
                        {
                            return false;
                        }
                    }
                })
                .ToList().GetEnumerator();

            _prefixResult = false;
        }

        /// <summary>
        /// Advances the cursor one step per call; for a list [A, B], successive calls set
        /// ActiveItem to A, B, then A again.
        /// </summary>
        private void ValidateSearchQueryItems()
        {
            if (_searchQueryItems is null)
            {
                _activeItem = null;
                return;
            }

            if (_searchQueryItems.MoveNext() && _prefixResult is false)
                _prefixResult = true;

            // Past the last item, the list enumerator reports null as Current.
            if (_searchQueryItems.Current is null)
            {
                // At least one item was seen, so the list is rebuilt and its first item taken; the
                // recursion stops because a rebuilt empty list leaves _prefixResult false.
                if (_prefixResult)
                {
                    GenerateQueryList();
                    ValidateSearchQueryItems();
                }
                else
                {
                    // Empty list: clear the cursor and flag a rebuild so the next refresh queries
                    // the provider again.
                    _searchQueryItems = null;
                    _activeItem = null;
                    _rebuildOnChange = true;
                }
            }
            else
                _activeItem = _searchQueryItems.Current;
        }

        #region Properties

        internal string SearchQueryOverride
        {
            get => _searchQueryOverride;
            set => _searchQueryOverride = value;
        }

        /// <summary>
        /// Any non-empty override wins, even one of only whitespace.
        /// </summary>
        private string SearchQueryResolved => string.IsNullOrEmpty(SearchQueryOverride) is false ? SearchQueryOverride : _searchQuery;

        #endregion Properties

        #region Nested type: RefreshedEventArgs

        internal sealed class RefreshedEventArgs : EventArgs
        {
            /// <summary>
            /// Set by an OnTaskFinished handler; true stops RunRefresh, while false, the default,
            /// makes it run another pass.
            /// </summary>
            public bool Finished { get; set; }
        }
        #endregion
    }
}
