/*
 * Adds symbols to IntelliScan through the view model, either from every open chart tab or from the
 * selected symbol-list tree nodes. The selected-node path goes through a helper that times the
 * call and reports failures, then refreshes the active view while a wait cursor is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using ModelView;
using ModelView.Models;
using ModelView.Views;
using ModelView.Views.Helpers;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    internal sealed partial class PortfolioControl : UserControl
    {
        private async void AddAllToIntelliScan()
        {
            var tabs = openViewsList.Items.Cast<IChartTab>().ToList();
            // Stops early when no tabs are open, so the view model never gets an empty symbol
            // list.
            if (!tabs.IsAny())
                return;

            var symbols = tabs.Select(DelegateCache.Instance.GetSymbol).ToList();
            await marketViewModel.AddToIntelliScan(symbols);
        }

        private async Task AddNodesToIntelliScanAsync(IEnumerable<ITreeNode> nodes)
        {
            try
            {
                // Disposing the timer logs the elapsed time at Debug level once the await
                // completes.
                using (Log.StartTimer(ResourceStrings.Lookup(221744), Log.Level.Debug))
                {
                    await marketViewModel.AddToIntelliScan(nodes);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported as non-critical and not rethrown, so the caller still
                // reaches the view refresh.
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "Error loading IntelliScan Item from currently Symbol List TreeView", false);
            }
        }

        private async void AddSelectedToIntelliScan()
        {
            using (new WaitCursor())
            {
                // Copies the selection into a list before awaiting.
                var nodes = GetSelectedTreeNodes().ToList();
                await AddNodesToIntelliScanAsync(nodes);
                // Runs inside the wait-cursor scope, after the add finishes or its error is
                // reported.
                ApplicationServices.Instance.RefreshActiveViewState();
            }
        }
    }
}
