/*
 * Routed-command and keyboard handlers for the simple chart view, each reading state from the
 * shared viewModel and the regionCharts collection. CanExecute handlers enable commands only when
 * a view model exists, and most also need a matching command parameter or a non-empty tooltip.
 * Execute handlers pass work on to the main view or to async template, performance and dashboard
 * methods. Region helpers build one chart per region and attach it to the indicator group's
 * selection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BusinessServer;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Reporting;
using Microsoft.Win32;
using Shared;
using Utility;
using Utility.Helpers;
using Common;
using MarketView;
using ModelView.Models;
using ModelView.Views.Controls;
using DataModel;
using Series = Infragistics.Controls.Charts.Series;

using Environment = System.Environment;
using File = System.IO.File;
using DateTime = System.DateTime;
using Region = Shared.Region;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// Interaction logic for ChartSimpleView.xaml
    /// </summary>
    public partial class ChartSimpleView
    {
        /// <summary>
        /// Delete is ignored while focus is in a standard or Infragistics text editor, so the key
        /// edits text there instead of removing chart annotations.
        /// </summary>
        private void HandleDeleteKeyDown(object s, KeyEventArgs e) {
            if (e.Key == Key.Delete) {
                if (!(e.OriginalSource is TextBoxBase)) {
                    if (!(e.OriginalSource is Infragistics.Windows.Editors.TextEditorBase)) {
                        // A custom line is selected first so that the removal below can include
                        // it; regions are refreshed afterwards to match what remains.
                        TrySelectCustomLine();
                        RemoveSelectedAnnotations();
                        UpdateRegions(null);
                    }
                }
            }
        }

        private void RefreshRegionCharts(object s, EventArgs e)
        {
            BusyScope.ClearCrosshair();

            // Disposes each region chart's control but leaves the entries in regionCharts; null
            // entries are skipped.
            foreach (var item in regionCharts.Values)
            {
                if (item == null)
                    continue;
                item.RegionChartControl.Dispose();
            }
        }
        internal static bool IsValidDate(DateTime value)
        {
            return value == DateTime.MinValue || value == DateTime.MaxValue;
        }

        private void CanExecuteClearCustomLines(object s, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = viewModel?.CustomLines.IsAny() == true;
        }
        private void ExecuteOpenSymbol(object s, ExecutedRoutedEventArgs e)
        {
            ApplicationServices.Instance.MainView?.ProcessViewSymbol(viewModel?.Symbol);
        }
        private void CanExecuteZoomIn(object s, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrWhiteSpace(viewModel?.ZoomInTooltip);
        }
        private void CanExecuteZoomOut(object s, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrWhiteSpace(viewModel?.ZoomOutTooltip);
        }
        private void CanExecuteViewIndicatorActive(object s, CanExecuteRoutedEventArgs e)
        {
            // Enabled when the parameter is not an IChartIndicator, or its view indicator is null
            // or active; only an inactive view indicator disables it.
            e.CanExecute = viewModel != null && (!(e.Parameter is IChartIndicator indicator) || indicator.GetViewIndicator()?.IsActiveEx != false);
        }
        private void CanExecuteIsViewIndicator(object s, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = viewModel != null && e.Parameter is IChartIndicator;
        }
        private void CanExecuteTemplateCommand(object s, CanExecuteRoutedEventArgs e)
        {
            // A parameter that is not a ChartLineLink is passed as null; without a view model the
            // command is disabled.
            e.CanExecute = viewModel?.HasLineLink(e.Parameter as ChartLineLink) ?? false;
        }
        private void CanExecuteRegionCommand(object s, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasViewModel() && CanApplyToTiledSymbol(e);
        }
        private async Task HandleCreateAtContextClick(object s, ExecutedRoutedEventArgs e)
        {
            await ApplyTemplateAsync(e.Parameter as TemplateBase);
        }

        private bool HasViewIndicators(Region region, ref IndicatorGroupState groupState)
        {
            // A null entry counts as active, because null != false is true, so a region listing
            // only nulls still reports indicators.
            return region != Region.None && groupState.IndicatorsByRegion[region].Any(x => x?.IsActiveEx != false);
        }

        private void AddRegionChart(Region region, ref IndicatorGroupState groupState)
        {
            // Each region is added at most once; the entry is stored even when CreateRegionChart
            // returns null, so a later call will not retry that region.
            if (!regionCharts.ContainsKey(region))
            {
                var vm = CreateRegionChart(region);
                if (vm != null)
                {
                    groupState.Selection.AttachChartControlViewModel(vm);
                    
                    // Only the lower region gets the extended attachment, and only when earnings
                    // are licensed.
                    if (region == Region.Lower && ApplicationContext.Instance.IsEarningsLicensed)
                    {
                        groupState.Selection.AttachExtendeChartControlViewModel(vm);
                    }    
                }
                regionCharts.AddRegion(region, vm);
            }
        }

        private async Task ShowPerformanceAsync()
        {
            await SetPerformanceVisibilityAsync(true);
        }
        private async Task HidePerformanceAsync()
        {
            await SetPerformanceVisibilityAsync(false);
        }
        private async Task HandleLoadingOperationCompleted()
        {
            await UpdateDashboardAsync();
        }
    }
}
