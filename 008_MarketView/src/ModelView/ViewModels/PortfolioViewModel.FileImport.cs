/*
 * Runs the portfolio view model's file and selection workflows. These are contract-month rollover
 * across the portfolio and its open charts and grids, loading a portfolio file into a mobile
 * portfolio, uploading a file, and importing the current portfolio. Rollover groups symbols by
 * market and asks FindSymbolsInMarketToRollover about each market. It then switches the affected
 * tabs one at a time before reloading tiles. Loading and importing run their work through
 * _background with a progress caption, and results are reported by message box or MessageService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DataModel;
using DataProvider;
using BusinessServer;
using ModelView.Models;
using System.Threading.Tasks;
using Utility.Helpers;
using ModelView.Services;
using MarketView;
namespace ModelView.ViewModels
{
    internal sealed partial class PortfolioViewModel : ObservableViewModel
    {
        private async System.Threading.Tasks.Task OnPortfolioSelectionChanged(List<ViewSymbol> portfolioSymbols, IEnumerable<ViewSymbol> charts, IEnumerable<ViewSymbol> grids)
        {
            // Roll Over to new contract month if required
            var markets = SymbolGrouping.GroupByMarket(portfolioSymbols).ToArray();
            var chartMarkets = SymbolGrouping.GroupByMarket(charts).ToArray();
            var gridMarkets = SymbolGrouping.GroupByMarket(grids).ToArray();

            // When a portfolio market needs rollover, its current symbols are removed even if no
            // replacement is returned; the replacement is added only when one exists.
            foreach (var market in markets)
            {
                if (FindSymbolsInMarketToRollover(market, out var currentSymbols, out var currentToAdd))
                {
                    RemoveFromPortfolio(currentSymbols);
                    if (currentToAdd != null)
                        AddToPortfolio(currentToAdd.AsList());
                }
            }

            var symbolsToSwitch = new List<(IChartTab, ViewSymbol)>();
            
            foreach (var market in chartMarkets)
            {
                // Unlike the portfolio loop, a chart market with no replacement is skipped
                // entirely, since there is nothing to switch its tabs to. Every tab returned for
                // the current symbols is paired with the one replacement symbol.
                if (FindSymbolsInMarketToRollover(market, out var currentSymbols, out var currentToAdd) && currentToAdd != null)
                {
                    var newChartedSymbols = OpenChartsForSymbols(currentSymbols);
                    var newSymbols = newChartedSymbols.Select(s => ValueTuple.Create(s, currentToAdd));
                    symbolsToSwitch.AddRange(newSymbols);
                }
            }

            foreach (var market in gridMarkets)
            {
                // Grids follow the same rule as charts and feed the same switch list.
                if (FindSymbolsInMarketToRollover(market, out var currentSymbols, out var currentToAdd) && currentToAdd != null)
                {
                    var newGridSymbols = OpenGridsForSymbols(currentSymbols);
                    var newSymbols = newGridSymbols.Select(s => ValueTuple.Create(s, currentToAdd));
                    symbolsToSwitch.AddRange(newSymbols);
                }
            }

            // Each replacement is awaited before the next starts, so tabs switch one after another
            // rather than concurrently.
            foreach (var val in symbolsToSwitch)
            {
                var task = val.Item1.ReplaceSymbol(val.Item2);

                await task;
            }

            // Tiles are reloaded and the portfolio marked dirty only when at least one chart or
            // grid tab was switched.
            if (LinqHelper.IsAny(symbolsToSwitch))
            {
                TiledLayoutManager.ReloadAggregatedTiles();
                MarkAsDirty();
            }
         
        }
            /// <summary>
        /// Reads a portfolio file and builds a mobile portfolio from it.
        /// </summary>
        /// <param name="location"></param>
        /// <returns>True if successful, false if an error occurred</returns>
        private async Task<bool> LoadPortfolioFile(Uri location)
        {
            // Only a non-null file URI yields a path. Otherwise file is null, and the message ends
            // after "of" because concatenating null adds nothing.
            var file = location != null && location.IsFile ? location.LocalPath : null;
            if (string.IsNullOrEmpty(file))
            {
                MessageBox.Show("Unable to obtain filename of " + file);
                return false;
            }
            else
            {
                DataModel.Portfolio portfolio;
                try
                {
                    portfolio = PortfolioManager.Instance.Serializer.Deserialize(file);
                }
                catch
                {
                    MessageBox.Show($"Unable to find portfolio file {file}");
                    return false;
                }
                var symbols = portfolio.GetSymbols();
                var indicatorDescriptions = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators;
                
                // Indicators are fixed against the loaded indicator descriptions before the mobile
                // portfolio is built. The portfolio is named after the file without its extension,
                // so "C:\p\Energy.xml" gives "Energy".
                PortfolioViewModel.Instance.FixPortfolioIndicators(portfolio, indicatorDescriptions);
                var mobilePortfolio = PortfolioHelper.CreateMobilePortfolio(System.IO.Path.GetFileNameWithoutExtension(file), symbols);
                // The result is true only when the mobile portfolio serializes to non-empty XML.
                return await _background.ExecuteFuncAsync("Loading Portfolio...", () =>
                {
                    return !string.IsNullOrEmpty(mobilePortfolio.ToXML());
                });
            }
        }
        /// <summary>
        /// Upload current portfolio to the server.
        /// </summary>
        private async Task UploadPortfolioFile(Uri location)
        {
            var success = false;
            // The wait cursor is disposed once the upload completes, before any message is shown.
            using (new ModelView.Views.Helpers.WaitCursor())
            {
                success = await UploadPortfolioFileDirect(location);
            }
            // A null location gives a null name, since Path.GetFileName returns null for null
            // input.
            var name = System.IO.Path.GetFileName(location?.LocalPath);
            if (success)
            {
                new MessageService().ShowMessage("File " + name + " successfully uploaded");
            }
            else
            {
                new MessageService().ShowError("File " + name + " was not uploaded");
            }
        }

        private async Task OnImportPortfolio()
        {
            var canImport = false;
            // Import proceeds only when nothing is unsaved, or when the user agrees to save and
            // Save leaves IsDirty false. Declining, or a save that leaves changes, returns without
            // a message.
            if (IsDirty)
            {
                var question = "There are unsaved changes to the portfolio. Would you also like to save changes?";
                if (new MessageService().ConfirmYesNo(question))
                {
                    Save();

                    if (!IsDirty)
                    {
                        canImport = true;
                    }
                }
            }
            else
            {
                canImport = true;
            }
            if (!canImport)
            {
                return;
            }
            var newPortfolio = PortfolioHelper.Instance.LoadCurrentPortfolioIntoMobilePortfolio();
            // The upload runs in the background, and its success flag decides which message names
            // the portfolio.
            var ok =  await _background.ExecuteActionAsync("Importing Portfolio...", () =>
            {
                DownloadTODS.UploadMobilePortfoliosToTODS(newPortfolio);
            });
            if (ok)
            {
                new MessageService().ShowMessage("Portfolio " + newPortfolio.Name + " imported");
            }
            else
            {
                new MessageService().ShowError("Portfolio " + newPortfolio.Name + " could not be imported");
            }
        }
    }
}
