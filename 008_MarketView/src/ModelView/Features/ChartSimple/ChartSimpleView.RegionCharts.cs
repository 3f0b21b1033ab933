/*
 * Builds the chart view's per-region chart panels, fills them with indicator series and keeps them
 * in order. AddIndicators walks the indicators, sends gauge indicators to dashboard routing or the
 * main chart, and adds the rest to their own region's chart, taken from regionCharts.
 * CreateRegionChart wraps a ChartPanel in a drop-target DockPanel and places it in ChartBorder or
 * in a region-ordered list. It also wires a custom line manager whose selection changes update the
 * toolbar tooltip. The other methods walk regionCharts to refresh, remove or rebuild content, and
 * the drag handlers react only to real splitter moves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.DragDrop;
using Utility.Helpers;
using ModelView.Models;
using ModelView.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Diagnostics;
using System.Linq;
using Shared;
using MarketView;


namespace ModelView.Features.ChartSimple
{
    public partial class ChartSimpleView : UserControl
    {
        #region Construction; Initialization

        private void AddIndicators(IEnumerable<ViewIndicator> indicators)
        {
            // The struct is declared without new, so all three fields must be assigned before it
            // is passed by ref; any new field needs an assignment here or the code will not
            // compile.
            IndicatorGroupState state;
            state.Owner = this;
            state.Selection = new IndicatorSeriesBuilder(this, true);
            // Looking up a region with no indicators in an ILookup gives an empty sequence, not an
            // exception.
            state.IndicatorsByRegion = indicators.ToLookup(n => n.Region, n => n);

            // OrderBy is a stable sort, so indicators with equal Include values keep their input
            // order.
            foreach (var indicator in indicators.OrderBy(x => x.Include))
            {
                Trace.WriteLine(string.Format(ResourceStrings.Lookup(162000), indicator.TranslatedName));

                // Gauge handling does not end the iteration: the same indicator still goes through
                // the region check below. A dashboard gauge is routed only when at least one of
                // its items is active.
                if (indicator.HasGauge())
                {
                    if (indicator.InDashboard)
                    {
                        if (indicator.IndicatorItems.IsAny(item => item.IsActive))
                        {
                            state.Selection.RouteIndicator(indicator, BusyScope);
                        }
                    }
                    else
                    {
                        AddRegionChart(Region.Main, ref state);
                        state.Selection.AddIndicatorSeries(regionCharts[Region.Main], indicator, true);
                    }
                }

                // Series are added only when the region passes HasViewIndicators. The region chart
                // is set up first so the regionCharts lookups that follow find it.
                if (HasViewIndicators(indicator.Region, ref state))
                {
                    AddRegionChart(indicator.Region, ref state);

                    if (indicator.IsStrikePrice())
                    {
                        state.Selection.AddLineSeries(regionCharts[indicator.Region], indicator);
                    }
                    else
                    {
                        state.Selection.AddIndicatorSeries(regionCharts[indicator.Region], indicator, false);
                    }

                    if (IndicatorHelpers.IsPrimaryOrSecondaryBase(indicator))
                    {
                        AttachVolumeStyleHandler(regionCharts[indicator.Region], indicator);
                    }

                    if (indicator.IsSmartMoneyFinder())
                    {
                        AttachSmfStyleHandler(regionCharts[indicator.Region], indicator);
                    }

                    // These handlers are attached again for every indicator added to the region,
                    // not once per chart.
                    AttachSeriesStyleHandlers(regionCharts[indicator.Region]);
                    AttachVolumeMomentumHandlers(regionCharts[indicator.Region]);
                }
            }

            // The loop works on a copy of the values. UpdateRegionsAndCrosshair runs once per
            // chart, not once in total.
            foreach (var chart in regionCharts.Values.ToList())
            {
                chart.RegionChartControl.RefreshLayout();
                UpdateRegionsAndCrosshair();
                chart.CustomLineBehavior.RebuildLines();
            }
        }

        /// <summary>
        /// The returned model owns the new CustomLineManager. Its SelectedLineChanged event is
        /// wired to UpdateButtonLabel before the model is handed back.
        /// </summary>
        private RegionAxisManager CreateRegionChart(Region region)
        {
            var parent = CreateRegionDockPanel();

            ChartPanel view = new ChartPanel(this, parent, viewModel, region, false);
            var dashboardIndex = parent.Children.Add(view);

            // The main region fills the border directly. Other regions are stacked into the
            // dashboard list if they are right regions and into the series list if not.
            if (region == Region.Main)
            {
                ChartBorder.Child = parent;
            }
            else
            {
                AddRegionPanel(region, parent, region.IsRightRegion() ? DashboardItems : seriesItems);
            }

            // The model is read from the panel after the panel is placed, and the line manager is
            // attached to it afterwards.
            var chartRegionModel = view.ChartRegionModel;


            chartRegionModel.CustomLineBehavior = new CustomLineManager(this, chartRegionModel, HandleMouseMove, HandleMouseLeftButtonClick, false);
            chartRegionModel.CustomLineBehavior.SelectedLineChanged += UpdateButtonLabel;

            return chartRegionModel;
        }

        /// <summary>
        /// Keeps containers sorted by region by inserting before the first panel whose ChartPanel
        /// region is greater. Example: with panels for regions A and C and B added, the index is 1,
        /// so B lands between them. Panels without a ChartPanel give null and never match, but they
        /// still count, so the index lines up with Items. With no match, the panel is appended.
        /// </summary>
        private void AddRegionPanel(Region region, DockPanel parentContainer, ItemsControl dashboardContainer)
        {
            var panels = dashboardContainer.Items.OfType<Panel>()
                .Select(panel => panel.Children.OfType<ChartPanel>().FirstOrDefault());

            var index = panels.IndexOf(a => a != null && a.ChartRegion > region);

            if (index == -1)
            {
                dashboardContainer.Items.Add(parentContainer);
                return;
            }

            dashboardContainer.Items.Insert(index, parentContainer);
        }

        /// <summary>
        /// The tooltip names the line only while the sender's line is selected. The portfolio is
        /// marked dirty on every selection change, including deselection with a null line.
        /// </summary>
        private void UpdateButtonLabel(object sender, CustomLine2 customLine)
        {
            var button = ToolbarControl.ToolbarButton;

            var message = customLine != null && customLine.IsSelected
                ? $"Remove Selected {customLine.Name} Custom Line"
                : "Remove Selected Custom Line";
            button.SetValue(ToolTipService.ToolTipProperty, message);
            viewModel?.MarkPortfolioDirty();
        }

        /// <summary>
        /// The last child fills the panel. The drop target accepts three channels whose names come
        /// from the resource table.
        /// </summary>
        private static DockPanel CreateRegionDockPanel()
        {
            var parent = new DockPanel();

            parent.SetValue(DockPanel.LastChildFillProperty, true);
            parent.SetValue(DockPanel.UseLayoutRoundingProperty, true);
            parent.SetValue(DockPanel.SnapsToDevicePixelsProperty, true);
            parent.SetValue(DockPanel.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));

            var dropTarget = new DropTarget
            {
                IsDropTarget = true,
                DropChannels = new ObservableCollection<string>(new[]
                {
                    ResourceStrings.Lookup(162099),
                    ResourceStrings.Lookup(162126),
                    ResourceStrings.Lookup(162157)
                })
            };
            parent.SetValue(DragDropManager.DropTargetProperty, dropTarget);

            return parent;
        }

        /// <summary>
        /// Annotations are refreshed only when a view model exists and holds at least one
        /// annotation. Count() enumerates all of them to decide.
        /// </summary>
        private void ResetRegions()
        {
            var model = viewModel;
            if (model != null && model.GetAllAnnotations().Count() > 0)
            {
                var panels = regionCharts.Values
                    .Select(chart => chart.RegionChartControl)
                    .OfType<ChartPanel>()
                    .ToList();

                foreach (var panel in panels)
                {
                    panel.RefreshAnnotations();
                }
            }
        }

        /// <summary>
        /// Only the first selected custom line is taken. It is removed from every region chart and
        /// its selection is cleared; true means a line was removed.
        /// </summary>
        private bool TrySelectCustomLine()
        {
            var model = viewModel;
            var selectedLine = model.CustomLines.FirstOrDefault(n => n.IsSelected);

            if (selectedLine != null)
            {
                foreach (var chart in regionCharts.Values.ToList())
                {
                    chart.CustomLineBehavior.RemoveLine(selectedLine);
                }

                model.ClearSelections(selectedLine);
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each chart, the first risk tool still in configure mode has its update cancelled
        /// before the selected annotations are removed.
        /// </summary>
        private void RemoveSelectedAnnotations()
        {
            foreach (var chart in regionCharts.Values.ToList())
            {
                var tool = chart.RegionChartControl.Chart.Series.OfType<RiskManagementToolSeries>().FirstOrDefault(t => t.IsInConfigureMode);
                tool?.InitiateCancellingAttemptToUpDate();

                chart.RegionChartControl.AnnotationCanvas.RemoveSelected();
            }
        }

        /// <summary>
        /// Unlike the other loops, this one enumerates regionCharts.Values directly, not a copy.
        /// </summary>
        internal void RefreshRegionCharts()
        {
            foreach (var chart in regionCharts.Values)
            {
                chart.RegionChartControl.RecreateStrikePriceWindows();
            }
        }

        #endregion Construction; Initialization

        #region EventHandling

        /// <summary>
        /// A change of one pixel or less counts as a click on the splitter, not a resize, so busy
        /// state is not applied. This handler checks vertical moves between stacked regions.
        /// </summary>
        private void HandleCompletedRegionSizeChanges(object sender, DragCompletedEventArgs e)
        {
            if (Math.Abs(e.VerticalChange) > 1.0)
                ApplyBusyState(true);
        }

        /// <summary>
        /// Same one-pixel threshold, but on the horizontal change, for the splitter beside the
        /// right-hand regions.
        /// </summary>
        private void HandleCompletedRegionsRSizeChanges(object sender, DragCompletedEventArgs e)
        {
            if (Math.Abs(e.HorizontalChange) > 1.0)
                ApplyBusyState(true);
        }

        /// <summary>
        /// A dashboard resize updates the chart view through BusyScope instead of calling
        /// ApplyBusyState.
        /// </summary>
        private void HandleCompletedDashboardSizeChanges(object sender, DragCompletedEventArgs e)
        {
            if (Math.Abs(e.VerticalChange) > 1.0)
                BusyScope.UpdateChartView(true);
        }

        #endregion EventHandling

        /// <summary>
        /// Passed by ref so that the called methods share one builder and one lookup across the
        /// whole AddIndicators pass.
        /// </summary>
        private struct IndicatorGroupState
        {
            public ChartSimpleView Owner;
            public IndicatorSeriesBuilder Selection;
            public ILookup<Region, ViewIndicator> IndicatorsByRegion;
        }
    }
}
