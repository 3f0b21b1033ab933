/*
 * Menu handlers of the main window reload the portfolio, print open charts and grids, and roll
 * symbols over. The rollover handler gathers the portfolio's symbols and the symbols of the open
 * chart views and other views, logs each list, and asks whether to include the views' symbols
 * before calling RolloverPortfolio. Printing goes through CreateChartReport. It walks the dock
 * manager's closable panes, builds one Report from the contents picked by a ViewKind flag set,
 * prints it, and then hands every grid it used back through ReportCompleted.
 */
using MarketView;
using ModelView.Helpers;
using ModelView.Models;
using ModelView.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Infragistics.Windows.Reporting;
using ModelView.Features.ChartSimple;
using Utility.Helpers;

namespace ModelView.Views
{
    public partial class MainView : Window, ISupportLayouts
    {
        private async void MenuItem_Reload_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the rollover handler, this await has no try/catch around it.
            await PortfolioViewModel.Instance.ReloadAsync();
        }

        #region Print Chart and Grid

        private async void MenuItem_ExportReport_Click(object sender, RoutedEventArgs e)
        {
            // Passing both flags builds a single report that holds grids and charts in pane order.
            await CreateChartReport(ViewKind.Chart | ViewKind.Grid);
        }

        /// <summary>
        /// Print Chart
        /// </summary>
        private async void MenuItem_PrintChart_Click(object sender, EventArgs e)
        {
            await CreateChartReport(ViewKind.Chart);
        }

        /// <summary>
        /// Print Grid
        /// </summary>
        private async void MenuItem_PrintGrid_Click(object sender, EventArgs e)
        {
            await CreateChartReport(ViewKind.Grid);
        }

        #endregion

        private async Task ShowViewAsync(ViewKind viewKind)
        {
            await ViewTree.OpenViewAsync(viewKind, null);
        }

        private async void MenuItem_RolloverAll_Click(object sender, RoutedEventArgs e)
        {
            // The event is tracked before the try block, so it is recorded even when nothing ends
            // up rolled over.
            UsageTracker.TrackEvent(ResourceStrings.Lookup(221085), ResourceStrings.Lookup(185177));
            try
            {
                // ToList takes a fixed list, so the logging, the counts and RolloverPortfolio all
                // use the same symbols.
                List<ViewSymbol> symbols = PortfolioViewModel.Instance.Symbols.ToList();
                string symbolNames = string.Join(ResourceStrings.Lookup(1125), symbols.Select(GetSymbolName));
                Logger.Info(string.Format(ResourceStrings.Lookup(221170), symbolNames));

                // Open views whose tab is a ChartViewModel2 count as charts; every other view goes
                // to the table list below, so the two lists never overlap.
                List<ViewSymbol> chartSymbols = PortfolioViewModel.Instance.OpenViews
                    .Where(IsChartItem)
                    .Select(GetTreeSymbol)
                    .ToList();
                string chartNames = string.Join(ResourceStrings.Lookup(1125), chartSymbols.Select(GetTreeSymbolName));
                Logger.Info(string.Format(ResourceStrings.Lookup(221295), chartNames));

                List<ViewSymbol> tableSymbols = PortfolioViewModel.Instance.OpenViews
                    .Where(IsNotChartItem)
                    .Select(GetTableSymbol)
                    .ToList();
                string tableNames = string.Join(ResourceStrings.Lookup(1125), tableSymbols.Select(GetTableSymbolName));
                Logger.Info(string.Format(ResourceStrings.Lookup(221412), tableNames));

                // Tiled charts only change the dialog text, and they alone are enough to keep the
                // handler from returning.
                bool hasTiledViews = LinqHelper.IsAny(PortfolioViewModel.Instance.OpenViews, IsTiledItem);
                bool hasSymbols = LinqHelper.IsAny(symbols)
                                  || LinqHelper.IsAny(chartSymbols)
                                  || LinqHelper.IsAny(tableSymbols);
                // With all three lists empty and no tiled chart, the handler ends without a dialog
                // or a rollover.
                if (!(hasSymbols || hasTiledViews))
                    return;

                // These counts pass the lists through SelectCurrentSymbols, while hasSymbols above
                // tested the unfiltered lists, so a count can be zero even when its list is not
                // empty.
                int chartCount = MarketSymbolExtensions.SelectCurrentSymbols(chartSymbols).Count();
                int tableCount = MarketSymbolExtensions.SelectCurrentSymbols(tableSymbols).Count();
                int portfolioCount = MarketSymbolExtensions.SelectCurrentSymbols(symbols).Count();
                Logger.Info(string.Format(ResourceStrings.Lookup(221527), portfolioCount, chartCount, tableCount));

                // The user is asked only when charts or tables have counted symbols; otherwise
                // control goes straight to the portfolio-only rollover at the end.
                if (chartCount > 0 || tableCount > 0)
                {
                    MessageBoxResult result;
                    // For example, portfolio 3, charts 2 and tables 0 shows Yes/No/Cancel with
                    // Cancel as the default. Portfolio 0 and charts 1 shows Yes/No with No as the
                    // default, and that dialog gives no way to abort.
                    if (portfolioCount > 0)
                    {
                        result = MessageBox.Show(
                            SymbolGrouping.BuildCountLabel(portfolioCount, chartCount, tableCount, hasTiledViews),
                            ResourceStrings.Lookup(197473),
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Question,
                            MessageBoxResult.Cancel);
                    }
                    else
                    {
                        result = MessageBox.Show(
                            SymbolGrouping.BuildCountLabel(chartCount, tableCount, hasTiledViews),
                            ResourceStrings.Lookup(197473),
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question,
                            MessageBoxResult.No);
                    }

                    // Cancel stops everything, while No falls through to the portfolio-only
                    // rollover below.
                    if (result == MessageBoxResult.Cancel)
                        return;

                    if (result == MessageBoxResult.Yes)
                    {
                        // Yes rolls the views' symbols over along with the portfolio, and the
                        // return keeps the final call from running a second time.
                        await PortfolioViewModel.Instance.RolloverPortfolio(symbols, chartSymbols, tableSymbols);
                        return;
                    }
                }

                // This is reached on No or when no view had counted symbols; the view lists are
                // passed empty, so only the portfolio's symbols roll over.
                await PortfolioViewModel.Instance.RolloverPortfolio(symbols,
                    Enumerable.Empty<ViewSymbol>(),
                    Enumerable.Empty<ViewSymbol>());
            }
            catch (Exception ex)
            {
                // Any exception is reported as non-critical and goes no further, since an async
                // void handler has no caller to catch it.
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, ResourceStrings.Lookup(221707), false);
            }
        }

        // The parts of the rollover: the portfolio's symbols, the symbols of the open charts and
        // those of the other open views (the grids), and the tiled charts.
        private static string GetSymbolName(ViewSymbol symbol) => symbol?.Name;

        private static bool IsChartItem(IChartTab tab) => tab is ChartViewModel2;

        private static bool IsNotChartItem(IChartTab tab) => !IsChartItem(tab);

        private static ViewSymbol GetTreeSymbol(IChartTab tab) => tab.Symbol;

        private static string GetTreeSymbolName(ViewSymbol symbol) => GetSymbolName(symbol);

        private static ViewSymbol GetTableSymbol(IChartTab tab) => tab.Symbol;

        private static string GetTableSymbolName(ViewSymbol symbol) => GetSymbolName(symbol);

        /// <summary>
        /// Only a ChartViewModel2 with a parent tile returns true; any other tab yields null and
        /// therefore false.
        /// </summary>
        private static bool IsTiledItem(IChartTab tab) => (tab as ChartViewModel2)?.ParentTileVM != null;

        /// <summary>
        /// One report of the open views of the given kinds, printed with the print dialog: the
        /// grids' own report sections and a section for each chart. A grid tab whose content is
        /// not built yet (GenerateReport gives null) has nothing to print and is left out; each
        /// grid that gave a report is put back (ReportCompleted) once printing has ended.
        /// </summary>
        private Task CreateChartReport(ViewKind kinds)
        {
            var report = new Report();
            var reportedGrids = new List<GridView>();
            try
            {
                // Panes are visited in the order GetClosablePanes returns them, and that order
                // sets the order of the sections.
                foreach (var content in DockingHelper.GetClosablePanes(DockManager).Select(pane => pane.Content))
                {
                    // The grid test comes first, so a grid pane is never tested as a chart, and
                    // with only the Chart flag set every grid is skipped.
                    if (kinds.HasFlag(ViewKind.Grid) && content is GridView grid)
                    {
                        var gridReport = grid.GenerateReport();
                        if (gridReport == null)
                            continue;
                        // A grid is recorded only after it returned a report, so ReportCompleted
                        // is called just for grids that produced one.
                        reportedGrids.Add(grid);
                        foreach (var section in gridReport.Sections)
                            report.Sections.Add(section);
                    }
                    else if (kinds.HasFlag(ViewKind.Chart) && content is ChartSimpleContainer chart && chart.Content is Visual visual)
                    {
                        // A chart gets a section only when its container's Content is a Visual;
                        // other contents are left out.
                        report.Sections.Add(new EmbeddedVisualReportSection(visual));
                    }
                }

                // If nothing was collected, printing is skipped, so no empty report is sent to the
                // print dialog.
                if (report.Sections.Count > 0)
                    report.Print(true, true);
            }
            finally
            {
                // The finally block runs even when GenerateReport or Print throws, so every
                // recorded grid is still completed.
                foreach (var grid in reportedGrids)
                    grid.ReportCompleted();
            }
            // All the work runs synchronously, and returning a completed Task lets the menu
            // handlers await it.
            return Task.CompletedTask;
        }
    }
}
