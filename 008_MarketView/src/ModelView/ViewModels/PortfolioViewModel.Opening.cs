/*
 * Opens a portfolio file and rebuilds the workspace from it. OpenFileAsync decides whether the
 * current portfolio may be replaced, loads the file through PortfolioManager and reports failures
 * to the user. After a successful load it repairs indicators, closes the existing views and
 * records the file name, offline settings and name. It then requests the referenced symbols and
 * hands the portfolio to ProcessPortfolioAsync, which builds the views in their saved order.
 * Finally it restores the market property windows. The Open overloads are command entry points
 * that route to the async open methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views;
using Utility.Helpers;
using ViewSymbol = ModelView.Models.ViewSymbol;
using ViewMarket = ModelView.Models.ViewMarket;

namespace ModelView.ViewModels
{
    sealed partial class PortfolioViewModel : ObservableViewModel
    {
        /// <summary>
        ///     Command to open the Portfolio.
        /// </summary>
        private async void Open()
        {
            await OpenAsync();
        }

        private async Task OpenFileAsync(string fileToOpen = null, bool forceOpen = false)
        {
            bool? mustReopen = null;
            // An unsaved portfolio with no changes can be replaced without asking.
            var canReopen = !HasBeenSaved && !IsDirty;
            // Reopening the same saved file asks the user, passing whether there are unsaved
            // changes.
            var needToAsk = HasBeenSaved && fileToOpen == _fileName;
            if (forceOpen || canReopen)
                mustReopen = true;
            else if (needToAsk)
                mustReopen = PortfolioFileService.CanReopenFile(_name, IsDirty);
            // If none of the cases above applied, mustReopen stays null and SaveIfDirty decides. A
            // false result from either path cancels the open before anything is closed.
            if ((mustReopen ?? SaveIfDirty()) == false)
                return;
            
            Utility.Logging.Log.Info($"Opening {fileToOpen}");
            try
            {
                PortfolioManager.Instance.Open(fileToOpen);                
            }
            catch (Exception ex)
            {
                // A throwing load and a null Current are both reported with the same message, and
                // the current views stay untouched.
                DebugException(ex);
                new MessageService().ShowMessage(string.Format(UiStrings.UnableToOpenPortfolioFile, fileToOpen));
                return;
            }
            var portfolio = PortfolioManager.Instance.Current;
            if (portfolio == null)
            {
                Utility.Logging.Log.Warning($"Failed to open portfolio {fileToOpen} - Attempt to open the file returned null portfolio");
                new MessageService().ShowMessage(string.Format(UiStrings.UnableToOpenPortfolioFile, fileToOpen));
                return;
            }
            
            var allIndicators = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators;
            FixPortfolioIndicators(portfolio, allIndicators);
            // Existing views close only after the new portfolio has loaded and its indicators are
            // fixed, so a failed open leaves the workspace as it was.
            CloseAllViews();
            
            FileName = PortfolioManager.Instance.Path;
            // Reuses stored offline settings for this path, or creates a new item keyed by the
            // path when none exists.
            OfflineSettings = OfflineSettingsModel.Instance.FindByKey<PortfolioOfflineSettingsItem>(FileName) ?? new PortfolioOfflineSettingsItem(FileName);
            Name = PortfolioManager.Instance.Name;
            HasBeenSaved = true;

            // Collects symbol ids from the portfolio's symbols, charts and history grids so one
            // GetSymbols call covers them all before views are built. The returned list is not
            // kept.
            var allSymbolIds = portfolio.GetSymbols().Select(s => s.Id).Distinct().ToList();
            var chartSymbolIds = portfolio.GetCharts().Select(c => c.Symbol.Id).Distinct();
            var gridSymbolIds = portfolio.GetHistoryGrids().Select(g => g.Symbol.Id).Distinct();
            allSymbolIds.AddRange(chartSymbolIds);
            allSymbolIds.AddRange(gridSymbolIds);
            DataMgr.Instance.GetSymbols(allSymbolIds.Distinct().ToList());
            await ProcessPortfolioAsync(portfolio);
            PortfolioRecentFilesViewModel.Instance.AddItem(_fileName);

            CloseAllMarketDetailsWindows();

            foreach (var marketDetails in portfolio.OpenMarkets)
            {
                var symbolId = marketDetails.SymbolId;
                var marketId = marketDetails.MarketId;
                object market;
                // Chooses what the window shows. Both ids give a MarketInfo, and only a symbol id
                // looks up that symbol's market. Only a market id creates the market directly, and
                // neither id logs an error and skips the entry.
                if (symbolId != 0 && marketId != 0)
                    market = new MarketInfo {SymbolId = symbolId, MarketId = marketId};
                else if (symbolId != 0)
                    market = ViewMarket.Create(DataMgr.Instance.GetSymbols(new List<long> { symbolId }).First().MarketId, false);
                else if (marketId != 0)
                    market = ViewMarket.Create(marketId, false);
                else 
                {
                    Utility.Logging.Log.Error($"ERROR: can't open market, waiting for data from market data dalamanager. Portfolio: {_fileName}, symbolId = {marketDetails.SymbolId}, marketId = {marketDetails.MarketId}");
                    continue;
                }
                                 
                // The stored SelectedIndex is cast directly to the tab kind, so it must match that
                // enum's values.
                var tab = (UserSettingsManager.MarketPropertiesTabKind)marketDetails.SelectedIndex;
                var window = MarketPropertiesView.ShowInstance(market, tab, marketDetails);
            }
        }

        /// <summary>
        /// Opens a portfolio file.
        /// </summary>
        /// <param name="parameter">Optional portfolio file path.</param>
        private async void Open(object parameter)
        {
            // A null parameter takes the OpenAsync path. Any other value is turned into a file
            // path with ToString and opened without forcing.
            if (parameter is null)
                await OpenAsync();
            else
                await OpenFileDirectAsync(parameter.ToString(), false);
        }

        /// <summary>
        /// Creates market views asynchronously.
        /// </summary>
        /// <param name="portfolio">Portfolio represented by a DataModel.Portfolio</param>
        private async Task ProcessPortfolioAsync(DataModel.Portfolio portfolio)
        {
            // EndBusy in the finally block clears the busy state even when loading or opening
            // views throws.
            BeginBusy();
            try
            {
                IsOpeningPortfolio = true;
                                
                LoadPortfolio(portfolio);
                ValidatePortfolio(portfolio);
                
                // Charts and grids are merged and sorted by Ordinal, and only the single-market
                // ones go to ViewManager2.
                var orderedViews = portfolio.GetCharts().OfType<IView>().Concat(portfolio.GetHistoryGrids().OfType<IView>()).OrderBy(x => x.Ordinal);
                var singleMarketQuery = from x in orderedViews where x is ISingleMarketView select x as ISingleMarketView; 
                var singleMarketViews = singleMarketQuery.ToList();

                // An empty path shows the start page.
                if (string.IsNullOrWhiteSpace(PortfolioManager.Instance.Path))
                {
                    DockingHelper.ShowStartPage(true);
                }

                var viewSymbols = BuildViewSymbols(portfolio);
                var skippedMarkets = await ViewManager2.OpenViewsAsync(singleMarketViews, viewSymbols, portfolio.WorkspaceLayout);
                
                // Complex markets with no symbols are added to the skipped list that ViewManager2
                // returned.
                var missingSymbolViews = from x in GetComplexMarkets(portfolio)
                                        where x.GetSymbols().IsNone()
                                        select Tuple.Create(x.CategoryName, x.MarketName);                
                skippedMarkets.AddRange(missingSymbolViews);

                AddViews(skippedMarkets);

                try
                {
                    ShowSkippedMarkets(GetComplexMarkets(portfolio));
                }
                catch (InvalidOperationException)
                {
                    // The call is repeated once after an InvalidOperationException. A second
                    // exception propagates to the caller.
                    ShowSkippedMarkets(GetComplexMarkets(portfolio));
                }
            }
            finally
            {
                EndBusy();
            }
        }
    }
}
