using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using ModelView.Views.Helpers;

using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    internal sealed partial class IntelliScanGridView
    {
        /// <summary>
        /// Opens the seasonality preview and the charts for the given market item
        /// </summary>
        /// <param name="item">the market item to open</param>
        /// <param name="openCharts">if set to <c>true</c> the charts are opened</param>
        /// <param name="seasonalityEnabled">if set to <c>true</c> the seasonality preview is shown</param>
        private async Task ChartLaunchAsync(CalculatedRow item, bool openCharts, bool seasonalityEnabled)
        {
            Log.Trace(ResourceStrings.LookupText(220693), ResourceStrings.LookupText(220718));
            try
            {
                try
                {
                    bool hasLoaded = DataPresenter.IsLoaded;

                    if (seasonalityEnabled && ApplicationContext.Instance.IsSeasonalityLicensed)
                        await ShowMarketPropertiesAsync(item.Symbol, hasLoaded);

                    if (openCharts)
                        await CollectionHelper.OpenViewsFromIntelliscan(ViewKind.Chart,
                            ValueHelper.AsList<CalculatedRow>(item), instanceId, true, !hasLoaded);

                    MainView mainView = ApplicationServices.Instance.MainView;
                    bool paneVisible = mainView != null && mainView.RightContentPane.IsVisible;
                    // The right pane is refreshed only when the data had not loaded and the pane
                    // is visible; the non-short-circuit & evaluates both sides.
                    if (!hasLoaded & paneVisible)
                        await DispatchYieldAsync();
                }
                catch (Exception e)
                {
                    // Failures are reported as non-critical, so a failed launch does not stop the
                    // grid.
                    ErrorReport.HandleError(e, ErrorReportType.NonCriticalError, ResourceStrings.LookupText(220884), false);
                }
            }
            finally
            {
                // This runs even after an error, so the entry set before the try is always paired
                // with this call.
                Log.Trace(ResourceStrings.LookupText(220693));
            }
        }

        /// <summary>
        /// Lets the dispatcher process pending work while the grid is flagged as printing
        /// </summary>
        private async Task DispatchYieldAsync()
        {
            // While the flag is set, WaitForPortfolioAsync returns early, so the dispatcher work
            // here cannot trigger a chart launch.
            isPrinting = true;
            try
            {
                await Dispatcher.Yield();
                Window.GetWindow(DataPresenter)?.Activate();
                await Dispatcher.Yield();
            }
            finally
            {
                isPrinting = false;
            }
        }

        /// <summary>
        /// Takes the active item of the grid and, once the selection has settled, opens it
        /// </summary>
        /// <param name="showMain">if set to <c>true</c> the charts are opened</param>
        /// <param name="reverseOrder">if set to <c>true</c> the seasonality preview is shown</param>
        /// <param name="depth">the time in milliseconds to wait for further selection changes</param>
        private async Task ProcessItemsAsync(bool showMain, bool reverseOrder, int depth)
        {
            if (isLoaded) return;

            currentItem = DataPresenter.ActiveDataItem as CalculatedRow;
            if (depth > 0)
            {
                selectionCount++;
                await Task.Delay(depth);
                // Each call adds one to the counter before waiting and takes one away after, never
                // going below zero. Only the last selection within the wait sees zero and goes on;
                // earlier calls return. For example, with three rows picked inside 500 ms, the
                // first two calls end with counts of 2 and 1.
                selectionCount = Math.Max(0, selectionCount - 1);
            }

            // The delay check applies only when depth is positive; with zero the item opens at
            // once.
            if (currentItem == null || depth > 0 && selectionCount != 0) return;

            // The field is cleared before the await, so a later selection can set a new item
            // without this launch opening it a second time.
            CalculatedRow item = currentItem;
            currentItem = null;
            await ChartLaunchAsync(item, showMain, reverseOrder);
        }

        /// <summary>
        /// Opens the selected item according to the check boxes unless a portfolio is being opened
        /// </summary>
        private async Task WaitForPortfolioAsync()
        {
            if (!IsVisible || PortfolioViewModel.Instance.IsOpeningPortfolio || isPrinting) return;

            bool? isChecked = autoOpenChartCheckBox.IsChecked;
            bool openCharts = isChecked.GetValueOrDefault();
            isChecked = seasonalityPreviewCheckBox.IsChecked;
            bool seasonalityEnabled = isChecked.GetValueOrDefault();

            // 500 is the settle time in milliseconds passed as depth.
            if (openCharts || seasonalityEnabled)
                await ProcessItemsAsync(openCharts, seasonalityEnabled, 500);
        }
    }
}
