/*
 * Handles the chart view's drawing events: it removes indicator gauges, toggles the busy overlay,
 * clears annotations, adds risk-management series and rebuilds or trims indicator series across
 * the region charts. UpdateIndicators is the central path. It picks one of three strategies from
 * the request's Operation, then syncs the chart controller's state, updates the affected regions,
 * optionally expands collapsed panels and refreshes all regions. regionCharts is the shared state.
 * Removal and reset paths switch each region's category style handling off while they change
 * series and switch it back on in a finally block.
 */
using ModelView.Controls;
using ModelView.CustomSeries;
using ModelView.Models;
using ModelView.Views.Controls;

using MarketView;

using DataModel;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf.Controls;

using Infragistics.Controls.Charts;
using Infragistics.Windows.Reporting;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;
using ModelView.ViewModels;

namespace ModelView.Features.ChartSimple;

/// <summary>
/// Interaction logic for ChartSimpleView.xaml
/// </summary>
public partial class ChartSimpleView : UserControl
{
    #region A04 Drawing

    /// <summary>
    /// Despite the name, this removes the indicator's gauge control and does not draw one.
    /// Dashboard gauges are looked up on the busy canvas, and other gauges on the S2 region's
    /// drawing canvas. Any exception is logged and not rethrown.
    /// </summary>
    private void RenderGaugeForIndicator(ModelView.Models.ViewIndicator indicator)
    {
        try
        {
            if (!indicator.HasActiveGauge())
            {
                return;
            }
            if (indicator.InDashboard)
            {
                var canvas = BusyScope.DrawingCanvas;
                // Dashboard gauges are stored as Viewbox children of the busy canvas and are
                // matched by the indicator of the gauge they hold.
                var gauge = canvas.Children
                    .OfType<Viewbox>()
                    .FirstOrDefault(v =>
                        (v.Child as IIndicatorHost)?.Indicator == indicator
                    );
                if (gauge is not null)
                {
                    canvas.Children.Remove(gauge);
                }
            }
            else
            {
                // If there is no S2 region, canvas is null and the null-conditional chain leaves
                // gauge null, so nothing is removed.
                var canvas = regionCharts.ItemWithKeyOrDefault(Region.S2)
                    ?.RegionChartControl.DrawingCanvas;
                var gauge = canvas
                    ?.Children.OfType<UserControl>()
                    .FirstOrDefault(view =>
                        (view as IIndicatorHost)?.Indicator == indicator
                    );
                if (gauge is not null)
                {
                    canvas.Children.Remove(gauge);
                }
            }
        }
        catch (Exception e)
        {
            e.Log($"Error erasing gauge for {indicator}");
        }
    }

    #endregion

    void HandleCreateCurtain(
        object? sender,
        EventArgs args
    )
    {
        ShowBusy();
    }

    /// <summary>
    /// The sender is ignored; only the flag decides the busy indicator's visibility, and false
    /// collapses it rather than hiding it.
    /// </summary>
    void SetBusyVisibility(
        object? sender,
        bool show
    )
    {
        busyIndicator.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
    }

    #region A10 Annotations

    private void HandleClearAnnotations(
        object? sender,
        EventArgs e
    )
    {
        foreach (var chartRegion in regionCharts)
        {
            chartRegion.Value.RegionChartControl.AnnotationCanvas.RemoveAllAnnotations();
        }
    }

    #endregion

    /// <summary>
    /// Risk-management series always go on the S2 region chart. The indexer expects that region to
    /// exist.
    /// </summary>
    void AddRiskManagementSeries(
        object? sender,
        RiskManagement riskManagement
    )
    {
        // While a portfolio is being opened, the series is not added and nothing is marked dirty.
        if (PortfolioViewModel.Instance.IsOpeningPortfolio)
        {
            return;
        }

        var chartRegion = regionCharts[Region.S2];

        var animationSeries =
            RiskManagementToolSeries.Create(riskManagement, chartRegion);
        chartRegion.RegionChartControl.Chart.Series.Add(animationSeries);

        // Both the chart model and the portfolio are flagged dirty before S2 is updated, the same
        // sequence HandleRiskManagementModelsUpdated uses.
        viewModel.ChartModelView.IsDirty = true;
        PortfolioViewModel.MarkAsDirty();
        UpdateRegions(new[] { Region.S2 });
    }

    private void HandleRiskManagementModelsUpdated(
        object? sender,
        EventArgs e
    )
    {
        viewModel.ChartModelView.IsDirty = true;
        PortfolioViewModel.MarkAsDirty();
        UpdateRegions(new[] { Region.S2 });
    }

    /// <summary>
    /// Pushes the view model's chart state into the controller, if one exists. A null viewModel
    /// passes null to LoadChartState.
    /// </summary>
    private void SyncChartModelView()
    {
        var controller = chartController;
        if (controller is null)
        {
            return;
        }

        controller.LoadChartState(viewModel?.ChartModelView);
    }

    /// <summary>
    /// An item's change is applied through its parent indicator. Every region is then updated,
    /// since a null region list is passed. The indicator-changed notification is raised only when
    /// the sender is the indicator itself.
    /// </summary>
    private void Indicator_IsActiveChanged(
        object? sender,
        EventArgs e
    )
    {
        if(sender is ViewIndicatorItem indicatorItem)
        {
            ApplyIndicatorActiveState(indicatorItem.Parent);
        }

        UpdateRegions(null);
        viewModel.UpdateVisibility();
        viewModel.MarkPortfolioDirty();
        if (sender is ViewIndicator indicator)
        {
            viewModel.OnIndicatorChanged(indicator);
        }
    }

    private void ApplyIndicatorActiveState(
        ViewIndicator indicator
    )
    {
        if (indicator is null)
        {
            return;
        }

        // Only gauge-bearing or AI-sentiment indicators raise a change here. A null IsActive
        // counts as active.
        if (! indicator.HasGauge()
            && ! indicator.IsAISentiment)
        {
            return;
        }

        viewModel.RaiseIndicatorChanged(indicator, indicator.IsActive ?? true);
    }

    /// <summary>
    /// With the default operation the result is always true. With any other operation it is true
    /// only for more than one indicator, so a request naming one indicator returns false.
    /// </summary>
    private bool RequiresFullRefresh(IndicatorRequest a)
    {
        if(a.Operation != default(IndicatorOperation))
        {
            return a.Indicators.Count > 1;
        }
        return true;
    }

    /// <summary>
    /// The 200 ms delay runs before a Retry request is sent through UpdateIndicators. Because the
    /// method is async void, exceptions from UpdateIndicators are not returned to the caller.
    /// </summary>
    private async void HandleRetryClick(object sender, RoutedEventArgs e)
    {
        var argsPortfolioModelsChanged =
            new IndicatorRequest(Operation: IndicatorOperation.Retry);
        await Task.Delay(200);
        UpdateIndicators(argsPortfolioModelsChanged);
    }

    #region A20 Trigger drawings

    private void UpdateIndicators(
        IndicatorRequest args
    )
    {
        using var _ = new LogTimer(
            nameof(UpdateIndicators),
            Log.Level.Debug
        );

        List<Region>? regionsToUpdate = null;
        var indicators = new List<ViewIndicator>();

        // Medium adds only the view model's indicators that match the request under the
        // abbreviation/hash comparer, and updates just their regions.
        if (args.Operation == IndicatorOperation.Medium)
        {
            indicators = viewModel.Indicators
                .Where(i => args.Indicators.Contains(i, ViewIndicator.AbbreviationHashComparer))
                .ToList();
            AddIndicators(indicators);
            regionsToUpdate = indicators
                .Select(i => i.Region)
                .ToList();
        }
        else if (args.Operation == IndicatorOperation.High)
        {
            // High only removes series for the requested indicators. The indicators list stays
            // empty, so nothing is expanded afterwards.
            regionsToUpdate = GetRegionsForIndicators(args.Indicators).ToList();
        }
        else
        {
            // Any other operation rebuilds everything. The predicate ignores i, so all indicators
            // are re-added or none are, as RequiresFullRefresh decides, and regionsToUpdate stays
            // null.
            ResetAllCharts();
            indicators = viewModel.Indicators
                .Where(i => RequiresFullRefresh(args))
                .ToList();
            AddIndicators(indicators);
        }

        SyncChartModelView();

        UpdateRegions(regionsToUpdate);

        // Only user-triggered requests expand collapsed panels, and only in the regions of the
        // indicators added above.
        if (args.TriggeredByUser)
        {
            ExpandRegionItems(
                indicators.Select(i => i.Region)
            );
        }

        RefreshRegions(true, true);
    }

    private void ExpandRegionItems(
        IEnumerable<Region> regions
    )
    {
        var regionArray = regions.ToArray();

        // Only regions whose control is a ChartPanel can be expanded. Other control types are
        // filtered out.
        var chartPanels = regionCharts
            .Where(e => regionArray.Contains(e.Key))
            .Select(e => e.Value.RegionChartControl)
            .OfType<ChartPanel>()
            .Where(p => p.IsCollapsed)
            .ToList();
        if (chartPanels.IsAny())
        {
            foreach (var chartPanel in chartPanels)
            {
                chartPanel.IsCollapsed = false;
            }

            // The busy state is cleared only when at least one panel was actually expanded.
            ApplyBusyState(false);
        }
    }

    private List<Region> GetRegionsForIndicators(
        List<ViewIndicator> viewIndicators
    )
    {
        // The HashSet keeps each region once, even when several indicators share it.
        var regions = new HashSet<Region>();
        foreach (var indicator in viewIndicators)
        {
            // A gauge indicator also has series in S2, so S2 is cleaned in addition to the
            // indicator's own region.
            if (indicator.HasGauge())
            {
                RemoveIndicatorSeries(regions, indicator, Region.S2);
            }
            RemoveIndicatorSeries(regions, indicator, indicator.Region);
        }

        return regions.ToList();
    }

    private void RemoveIndicatorSeries(
        HashSet<Region> regions,
        ViewIndicator indicator,
        Region region
    )
    {
        // Region.None and regions missing from regionCharts are skipped and never added to the
        // result.
        if (region == Region.None)
        {
            return;
        }
        if (regionCharts.ContainsKey(region))
        {
            var chart = regionCharts[region];
            chart.RegionChartControl.SetCategoryStyleHandling(false);
            try
            {
                var legend = chart.Legend;
                var series = chart.RegionChartControl.Chart.Series;
                foreach (var viewIndicatorItem in indicator.IndicatorItems)
                {
                    // The matches are copied with ToList before removal, because removing from the
                    // series collection while enumerating it would fail.
                    var seriesToDelete =
                        series.Where(s =>
                                s.HasIndicatorName(indicator)
                                && s.HasIndicatorItemName(viewIndicatorItem)
                            )
                            .ToList();
                    foreach (var aSeries in seriesToDelete)
                    {
                        // Each series' legend entry is removed first. Handler cleanup depends on
                        // the indicator kind, and it happens before the series leaves the chart.
                        legend.RemoveChild(aSeries.LegendItem);
                        if (IndicatorHelpers.IsPrimaryOrSecondaryBase(indicator))
                        {
                            DetachVolumeStyleHandler(aSeries);
                        }
                        if (indicator.IsSmartMoneyFinder())
                        {
                            DetachSmfSeriesStyleHandler(aSeries);
                        }
                        AttachCategoryStyleHandlers(aSeries);
                        AttachVolumeMomentumStyleHandler(aSeries);
                        _ = series.Remove(aSeries);
                    }
                }
                RefreshEarlyDetectionSeries(indicator);
                if (!regions.Contains(region))
                {
                    _ = regions.Add(region);
                }
            }
            finally
            {
                // Category style handling is switched back on even if a removal throws.
                chart.RegionChartControl.SetCategoryStyleHandling(true);
            }
        }
    }

    private void RefreshEarlyDetectionSeries(ViewIndicator indicator)
    {
        // Early-detection signal lines are cleared in every region, not only the one being
        // cleaned.
        if (indicator.IsEarlyDetection())
        {
            foreach (var chart in regionCharts.Values)
            {
                AIEarlyDetectionSeries.ClearSignalLines(chart);
            }
        }
    }


    #region A20.3 Utility methods

    private void ResetAllCharts()
    {
        // The values are copied with ToList so the snapshot stays valid when regionCharts is
        // cleared below.
        foreach (var chartRegion in regionCharts.Values.ToList())
        {
            chartRegion.RegionChartControl.SetCategoryStyleHandling(false);
        }
        try
        {
            // The border, series list and dashboard list are emptied before the regions are
            // removed.
            ChartBorder.Child = null;
            seriesItems.Items.Clear();
            DashboardItems.Items.Clear();

            // The SelectedLineChanged handler is detached before the behavior is disposed, so a
            // disposed behavior is no longer wired to UpdateButtonLabel.
            foreach (var chartRegion in regionCharts.Values.ToList())
            {
                chartRegion.CustomLineBehavior.SelectedLineChanged -= UpdateButtonLabel;
                chartRegion.CustomLineBehavior.Dispose();
            }

            regionCharts.Clear();
            BusyScope.InvalidateCanvasLayout();
        }
        finally
        {
            // This loop reads regionCharts again, so it reaches only regions that were still
            // present when the try block ended.
            foreach (var chartRegion in regionCharts.Values.ToList())
            {
                chartRegion.RegionChartControl.SetCategoryStyleHandling(true);
            }
        }
    }

    #endregion

    #endregion

}
