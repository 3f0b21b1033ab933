/*
 * Builds a list of search results from a comma-separated symbol suggestion, one result per entry.
 * LoadAsync clears the list, runs CreateItems through the ResilientInvoker and publishes what it
 * returns. When the invoker faults, its OnFaulted handler turns the exception into ErrorMessage.
 * Each symbol is first matched against the loaded markets; the market's license code may keep that
 * match or drop it. A dropped or missing match falls back to the business server's availability
 * info, which can redirect to a main symbol. ShowBusyControl reads both IsBusy and ErrorMessage,
 * so changes to either raise it too.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Threading.Tasks;
using System.ServiceModel;
using System.Diagnostics;

using DataModel;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared.TODataService;
using Utility;
using Utility.Helpers;
using ViewMarket = ModelView.Models.ViewMarket;

namespace MarketView
{
    internal sealed class SymbolSearchViewModel : BusyTracker
    {
        /// <summary>
        /// One row per requested symbol. Info holds the status text; RepeatedRequest holds a
        /// stale-data warning and is set only on results built from availability info.
        /// </summary>
        public sealed class SearchResult
        {
            public string Name { get; set; }
            public string MarketName { get; set; }
            public string Info { get; internal set; }
            public string RepeatedRequest { get; internal set; }
        }

        #region private fields
        private string _suggestion;
        private string _errorMessage;

        private List<SearchResult> _items = new List<SearchResult>();

        /// <summary>
        /// Runs CreateItems for LoadAsync and reports failures through OnFaulted, which the
        /// constructor subscribes to.
        /// </summary>
        private readonly ResilientInvoker _delayRunner = new ResilientInvoker();
        #endregion

        public SymbolSearchViewModel(string suggestion)
        {
            // Upper-cased here, but the Suggestion setter stores values as given, which is why
            // CreateItems upper-cases again.
            _suggestion = suggestion?.ToUpper();

            _delayRunner.OnFaulted += _delayRunner_OnFaulted;
        }

        #region public methods
        /// <summary>
        /// Clears the error before finishing the invoker's fault wait, so ShowBusyControl can
        /// become true again; EndBusy2 does the same but passes false.
        /// </summary>
        public void BeginBusy2()
        {
            this.ErrorMessage = null;

            _delayRunner.CompleteFaultWait(true);
        }

        public void EndBusy2()
        {
            this.ErrorMessage = null;

            _delayRunner.CompleteFaultWait(false);
        }
        #endregion

        private void _delayRunner_OnFaulted(
            object sender,
            Exception exception
        )
        {
            LogHelper.Error(exception, "SymbolSuggestionDataGridModelView Delay Runner Faulted");

            // A service FaultException gets a fixed message; any other exception uses the
            // invoker's own fault text. Any non-empty message hides the busy control.
            if (exception is System.ServiceModel.FaultException)
                this.ErrorMessage = $"Server no longer exist. Contact your system support.";
            else
                this.ErrorMessage = ResilientInvoker.GetFaultMessage(exception);
        }

        #region public properties
        public string Suggestion
        {
            get { return _suggestion; }
            set { SetProperty(ref _suggestion, value, nameof(Suggestion)); }
        }

        public IEnumerable<SearchResult> Items { get { return _items; } }

        /// <summary>
        /// Null and "" both count as no error, so the control shows only while busy with no
        /// message.
        /// </summary>
        public bool ShowBusyControl { get { return IsBusy == true && string.IsNullOrEmpty(_errorMessage); } }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Raises ShowBusyControl as well, because that property reads _errorMessage.
            set { SetPropertyWithDependents(ref _errorMessage, value, nameof(ErrorMessage), nameof(ShowBusyControl)); }
        }
        #endregion

        internal async Task LoadAsync()
        {
            BeginBusy();

            this.ErrorMessage = "";
            // The view gets an empty list while loading, so old rows don't stay on screen during
            // the request.
            _items = new List<SearchResult>();                
            OnPropertyChangedEx(nameof(Items), nameof(ShowBusyControl));

            try
            {
                // If this await throws, _items stays the empty list set above; the finally block
                // still ends busy and notifies the view either way.
                _items = 
                    await _delayRunner
                            .ExecuteFuncAsync("ExecuteItemsRequest", CreateItems);
            }
            finally
            {
                EndBusy();
                OnPropertyChangedEx(nameof(Items), nameof(ShowBusyControl));
            }
        }

        private List<SearchResult> CreateItems()
        {
            // Example: " aapl, ,msft " becomes "AAPL, ,MSFT", which splits into "AAPL", " ",
            // "MSFT". RemoveEmptyEntries drops only zero-length pieces, so " " still yields a row,
            // trimmed to "" in CreateItem. A null suggestion yields no rows.
            var suggestion = Suggestion?.ToUpper()?.Trim() ?? "";

            var results = new List<SearchResult>();

            foreach (var i in suggestion.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var item = CreateItem(i);
                results.Add(item);
            }

            return results;
        }

        private SearchResult CreateItem(
            string symbolName
        )
        {
            symbolName = symbolName?.Trim() ?? "";

            // Returns (null, null) when no loaded market holds the name.
            var (m1, s1) = GetMarketAndSymbol(symbolName);
            
            if (m1 != null || s1 != null)
            {
                LogHelper.Info($"SymbolSuggestionDataGridModelView {symbolName} found in loaded symbols!");

                // Stock club names and untradeable social packs record a candidate request but
                // still use the loaded match. For stock club paths, the match is kept only while
                // the exchange's last refresh is under 35 seconds old. Example: a refresh 40
                // seconds ago clears both values, and the symbol falls through to the availability
                // lookup.
                var marketStatus = m1?.ComplexMarket.LicenseCode;

                if (StockClubMarkets.IsStockClubName(marketStatus))
                    BusinessServer.BusinessMgr.Instance.RecordStockClubCandidateRequest(m1.Name, s1.Symbol.Name);
                else if (IsTradeableSymbol(marketStatus) == false)
                    BusinessServer.BusinessMgr.Instance.RecordStockClubCandidateRequest(m1.Name, s1.Symbol.Name);
                else if (StockClubMarkets.IsStockClubPath(marketStatus))
                {
                    if (DateTime.UtcNow - StaleDataCheckService.Instance.GetLastRefreshTime(m1.ComplexMarket.ExchangeId).ToUniversalTime() >=
                                TimeSpan.FromSeconds(35))
                        (m1, s1) = (null, null);
                }

                if (m1 != null || s1 != null)
                    return CreateItem(m1, s1);
            }

            // Uses the trimmed name as the user typed it; info may be null, which leads to the
            // "Unknown" result at the end.
            var info = BusinessServer.BusinessMgr.Instance
                            .GetSymbolAvailability(symbolName);

            if (info?.MainSymbol?.Any() == true)
            {
                // When the server names a different main symbol, the loaded markets are searched
                // again under that name before falling back to the server's info.
                if (string.Equals(symbolName, info.MainSymbol) == false)
                {
                    (m1, s1) = GetMarketAndSymbol(info.MainSymbol);

                    if (m1 != null || s1 != null)
                    {
                        LogHelper.Info($"SymbolSuggestionDataGridModelView {symbolName} changed to main {info.MainSymbol} and found {info.MainSymbol} in loaded symbols!");

                        return CreateItem(m1, s1);
                    }
                    else
                        LogHelper.Info($"SymbolSuggestionDataGridModelView {symbolName} changed to main {info.MainSymbol} but not found in loaded symbols!");

                    return CreateItemBySymbolAvailabilityInfo(info);
                }
                else
                    LogHelper.Info($"SymbolSuggestionDataGridModelView {symbolName} changed to main {info.MainSymbol} but not found in loaded symbols!");

                return CreateItemBySymbolAvailabilityInfo(info);
            }
            else
                LogHelper.Info($"SymbolSuggestionDataGridModelView {symbolName} is not main! info.MainSymbol none");

            // Reached when info is null or has no main symbol.
            return CreateItemBySymbolAvailabilityInfo(symbolName, info);
        }

        /// <summary>
        /// Only social-pack license codes are restricted, and they need the TRADE feature; every
        /// other code counts as tradeable.
        /// </summary>
        private bool IsTradeableSymbol(string marketStatus)
        {
            if (StockClubMarkets.IsSocialPack(marketStatus))
                return Slps.License.IsFeatureValid("TRADE");

            return true;
        }

        /// <summary>
        /// Scans every symbol of every market in collection order and returns the first exact,
        /// case-sensitive match. The same name in a later market is never seen.
        /// </summary>
        private (ViewMarket market, ViewSymbol symbol) GetMarketAndSymbol(string symbolName)
        {
            return
                MarketCollectionViewModel.Instance
                    .AllViewMarkets
                    .SelectMany(
                        k => k
                        .AllSymbols
                        .Select(k1 => (k, k1))
                    )
                    .FirstOrDefault(
                        k1 => string.Equals(
                                        k1.k1.Symbol.Name,
                                        symbolName
                                    )
                    );
        }

        /// <summary>
        /// Produces one entry for the market's own group, plus one for each extra category whose
        /// group the market manager can find. userAccess comes from the lookup match; extra
        /// categories without a group are skipped.
        /// </summary>
        IEnumerable<(string text, bool userAccess)> GetRuleInfo(ViewMarket market)
        {
            var ruleInfoList = new List<(string text, bool userAccess)>();

            var cm = market.ComplexMarket;

            var marketMemberGroups = ViewCategory.HasLookupMatch(
                                                    cm.GroupName,
                                                    cm.GroupType,
                                                    cm.CategoryName
                                                );

            ruleInfoList
                .Add(($"GroupCode: {cm.CategoryName}; MemberGroups: {cm.GroupName};",
                    marketMemberGroups));

            foreach (var i in market.ExtraCategories)
            {
                var extraCategory = i;

                var extraCm = BusinessServer.MarketManager.Instance.GetGroupByCategoryId(extraCategory.Id, false);

                if (extraCm != null)
                {
                    var text = $"GroupCode: {extraCategory.Name}; MemberGroups: {extraCm.Name};";

                    var extraCategoryMemberGroups =
                        ViewCategory.HasLookupMatch(
                                        extraCm.Name,
                                        extraCm.GroupType,
                                        extraCategory.Name
                                    );

                    ruleInfoList
                        .Add((text,
                            extraCategoryMemberGroups));
                }
            }

            return ruleInfoList;
        }

        /// <summary>
        /// Fixed one-second wait; the caller decides when to use it.
        /// </summary>
        internal Task DelayAsync()
        {
            return Task.Delay(1000);
        }

        private SearchResult CreateItem(
            ViewMarket market,
            ViewSymbol symbol
        )
        {
            var res =
                new SearchResult
                {
                    Name = symbol.Symbol.Name,
                    MarketName = market.Name,
                    Info = "",
                };

            // Fixed zone label placed in both status texts below.
            var zone = "Support";

            var cm = market.ComplexMarket;

            if(StockClubMarkets.IsStockClubName(cm.LicenseCode) == true)
                res.Info = $"Checking...";
            else if (IsTradeableSymbol(cm.LicenseCode) == false)
                res.Info = $"Checking...";
            else if (StockClubMarkets.IsStockClubPath(cm.LicenseCode) == true)
            {
                // A missing or future parsed date keeps "Checking..."; only a date already past
                // (local time) gives the holiday status.
                var halt = StockClubMarkets.ParseStockPackMonth(cm.LicenseCode);

                if(halt == null || halt.Value > DateTime.Now)
                    res.Info = $"Checking...";
                else
                    res.Info = $"Status: {zone} Delta holiday status Checking...";
            }
            else
            {
                var items = GetRuleInfo(market);

                // If any rule grants access, only those rules are listed; otherwise all are.
                // Example: (A, false), (B, true) lists only B's text.
                if (items.IsAny(k => k.userAccess))
                    items = items.Where(k => k.userAccess);

                res.Info = $"Status: {zone} User store - " +
                                $"{string.Join(
                                        ", ",
                                        items.Select(k => k.text)
                                    )}";
            }

            return res;
        }

        private SearchResult CreateItemBySymbolAvailabilityInfo(
            string symbolName,
            SymbolAvailabilityInfo info
        )
        {
            var item =
                    new SearchResult
                    {
                        Name = symbolName,
                        MarketName = "Unknown",
                        Info = "Status: Not available",
                    };

            // A null info leaves only the not-available defaults, with no stale-data warning.
            if (info != null)
            {
                var marketRefeshTime = info.UTCAllMarketsRefreshTime;

                if(marketRefeshTime != null)
                    item.RepeatedRequest = $"Expired data! Unable to reach certain guaranteed market( vDataCenter latest data received before {marketRefeshTime}) Check mass messages.";
            }

            return item;
        }

        private SearchResult CreateItemBySymbolAvailabilityInfo(
            SymbolAvailabilityInfo info
        )
        {
            // Callers reach this only after checking that info and its MainSymbol are non-empty.
            // SamePerWhenAvailable takes priority over the available-since date.
            var item =
                    new SearchResult
                    {
                        Name = info.MainSymbol,
                        MarketName = info.ProductType,
                    };

            if (info.SamePerWhenAvailable)
                item.Info = "Status: Same as when Available";
            else
            {
                var marketAvailableSinceDate = info.UTCAllMarketsAvailableDate;

                if(marketAvailableSinceDate != null)
                    item.Info = $"Status: Available since {marketAvailableSinceDate}";
                else
                    item.Info = $"Checking...";
            }

            var marketRefeshTime = info.UTCAllMarketsRefreshTime;

            if(marketRefeshTime != null)
                item.RepeatedRequest = $"Expired data! Unable to reach certain guaranteed market( vDataCenter latest data received before {marketRefeshTime}) Check mass messages.";

            return item;            
        }

        internal void OpenHelpPage()
        {
            // The relative file name is resolved against the process's current working directory.
            Process.Start("SymbolSuggestionDataGridLog.txt");
        }
    }
}
