/*
 * Drives one region of a market chart: it applies report styling, keeps opacity and overlay lines
 * in step with collapse and size changes, formats Y-axis labels, keeps plot markers and
 * annotations in sync with the view model, and lets indicator gauges be dragged on a drawing
 * canvas. Gauges get handlers when added and lose them when removed. A drag runs mouse down, then
 * move, then up, sharing the drag start point and mouse capture. On release the gauge centre is
 * stored as a fraction of the canvas size, and every gauge is then repositioned from its
 * indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using ModelView;
using ModelView.CustomSeries;
using ModelView.Features.ChartSimple;
using ModelView.Views;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf;
using Utility.Wpf.Controls;

namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView
    {
        /// <summary>
        /// Switches the panel to a fixed white, black-text look for reports: it forces a white
        /// chart background, hides both collapse controls, removes the plot-area margin and forces
        /// the category axis labels visible.
        /// </summary>
        public void ApplyStyling()
        {
            this.viewModel.ChartBackgroundColorOverride = Colors.White.ToString();
            Themes.ThemeHelper.SetReportTheme(this);
            this.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            this.ChartAreaBorder.Background = Brushes.White;
            this.chartBorder.Background = Brushes.White;
            this.CollapseButton.Visibility = Visibility.Collapsed;
            this.CollapseToggle.Visibility = Visibility.Collapsed;
            this.DataChart.PlotAreaMargin = new Thickness(0);
            this.DataChart.PlotAreaBackground = Brushes.White;
            this.CategoryAxis.LabelSettings.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Static, so it acts only through the given panel: it clears the busy state, refreshes
        /// region-dependent visibility, marks the portfolio dirty and recomputes opacity from the
        /// collapsed state.
        /// </summary>
        private static void RefreshRegionState(ChartPanel panel)
        {
            if (panel.chartView != null)
            {
                panel.chartView.ApplyBusyState(false);
            }

            panel.chartView?.UpdateRegionRelatedVisibilities();
            MarkPortfolioDirty();
            panel.UpdateOpacity();
        }

        #region Dependency Properties

        /// <summary>
        /// Whether the region is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        /// <summary>
        /// The visibility of the region controls.
        /// </summary>
        public Visibility RegionControlVisibility
        {
            get { return (Visibility)GetValue(RegionControlVisibilityProperty); }
            set { SetValue(RegionControlVisibilityProperty, value); }
        }

        /// <summary>
        /// The opacity of the region.
        /// </summary>
        public double OpacitySource
        {
            get { return (double)GetValue(OpacitySourceProperty); }
            set { SetValue(OpacitySourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// Updates the opacity from the collapsed state.
        /// </summary>
        private void UpdateOpacity()
        {
            // The region goes fully transparent only when it is collapsed and the X axis is not
            // shown; otherwise opacity is 1.
            OpacitySource = this.IsCollapsed && !this.IsXAxisShown ? 0.0d : 100d / 100d;
        }

        /// <summary>
        /// Determines the text of the Y-Axis labels.
        /// </summary>
        private string FormatYAxisLabel(CustomNumericYAxis yAxis, double value)
        {
            // A null label is returned while the axis range is still 0 to 0 or the axis is hidden,
            // so no text is drawn.
            if ((yAxis.MaximumValue == 0 && yAxis.MinimumValue == 0) || yAxis.Visibility != Visibility.Visible)
            {
                return null;
            }

            // In this application mode, with prices hidden, every label shows the same
            // EvergreenPrice text instead of the value.
            if (ModelView.Models.ApplicationContext.Instance.Evergreen && !ModelView.Models.ApplicationContext.Instance.ShowPrices)
            {
                return ModelView.Models.ApplicationContext.Instance.EvergreenPrice;
            }

            return yAxis.FormatValue(value);
        }

        /// <summary>
        /// Keeps one end marker, the first marker that HasZeroId matches, spanning from the first
        /// future bar that HasBarReference accepts to the end of the view bars; for index 40 and 50
        /// view bars it spans 40 to 50.
        /// </summary>
        private void UpdateBarMarker(MarkerCollection markers)
        {
            var index = this.viewModel.FutureViewBars.IndexOf(HasBarReference);
            var regionEndIndicator = markers.FirstOrDefault(HasZeroId);
            // No matching future bar means the region has no end to mark, so the marker is
            // removed.
            if (index == -1)
            {
                markers.Remove(regionEndIndicator);
            }
            else
            {
                if (regionEndIndicator == null)
                {
                    regionEndIndicator = new IPlotItem
                                             {
                                                 Id = 0,
                                                 TemplateKey = ResourceStrings.Lookup(153547),
                                                 StartX = index,
                                                 EndX =
                                                     this.viewModel.ViewBars.Count()
                                             };
                    markers.Add(regionEndIndicator);
                }

                // These run for a new marker as well as an existing one, so a marker already in
                // the collection is moved to the current index and bar count.
                regionEndIndicator.StartX = index;
                regionEndIndicator.EndX = this.viewModel.ViewBars.Count();
            }
        }

        private void ApplyRegionMarkers(MarkerCollection markers)
        {
            // The primary region and the other regions get different marker sets from
            // GetRegionMarkers.
            var isPrimary = this.ChartRegion == Shared.Region.Primary;
            var symbols = GetRegionMarkers(
                this.viewModel,
                isPrimary,
                ResourceStrings.Lookup(153594), ResourceStrings.Lookup(153639));
            markers.AddRange(symbols);
        }

        private void StyleCustomSeries()
        {
            // Each custom anchored category series is re-rendered with false passed to
            // RenderSeries.
            var financialPlots = this.DataChart.Series.OfType<CustomHorizontalAnchoredCategorySeriesBase>();
            financialPlots.ForEach(p => p.RenderSeries(false));
        }

        private void StylePricePaths()
        {
            // Only visible price series are restyled, and only paths that HasDefaultLineCap
            // accepts; ToList fixes the set of paths before the loop changes their stroke
            // settings.
            foreach (var path in this.DataChart.Series.OfType<FinancialPriceSeries>().Where(fs => fs.Visibility == Visibility.Visible).SelectMany(f => f.SeriesElementPaths.ToList()).Where(HasDefaultLineCap).ToList())
            {
                // Miter joins with a limit of 2 and square caps give the price lines sharp corners
                // and square ends.
                path.StrokeLineJoin = PenLineJoin.Miter;
                path.StrokeMiterLimit = 2;
                path.StrokeStartLineCap = PenLineCap.Square;
                path.StrokeEndLineCap = PenLineCap.Square;
            }
        }

        internal void RefreshAnnotations()
        {
            this.AnnotationsLayer.Refresh();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Log.Info(ResourceStrings.Lookup(153690));
            // The reload failure is logged and swallowed, so an exception does not escape the
            // click handler.
            try
            {
                this.viewModel.ReloadRegion(this.ChartRegion);
            }
            catch (Exception ex)
            {
                ex.Log(null);
            }
            finally
            {
                Log.Info(ResourceStrings.Lookup(153690));
            }
        }

        private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the tunnelling preview event handled stops the wheel event from reaching the
            // chart, so the wheel does not scroll or zoom it.
            e.Handled = true;
        }

        public void SyncCollapsedState()
        {
            // The crosshair state follows whether the top line is currently visible.
            this.stateModel.UpdateCrosshair(this.TopLine.Visibility == Visibility.Visible);
        }

        private void HandleAnnotationsChanged(object sender, EventArgs e)
        {
            // Annotations are rebuilt from the layer for this region, with the region passed as
            // its integer value.
            var newAnnotations = this.AnnotationsLayer.CreateAnnotationModels((int)this.ChartRegion);
            var chartModel = this.viewModel.ChartModel.View as DataModel.Chart;
            if (chartModel != null)
            {
                // The update renumbers the annotation ids, and the portfolio is marked dirty only
                // when the chart model is a DataModel.Chart.
                chartModel.SetRegionAnnotations(newAnnotations, (int)ChartRegion);
                MarkPortfolioDirty();
            }
        }

        /// <summary>
        /// When our chart's size changes, let the view model know.
        /// </summary>
        private void theChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the lines' layout space while they are not shown.
            this.ResetLineVisibility();

            // The region height is reported on every resize, not just on height changes.
            this.viewModel.SetTtmRegionHeight(this.region, this.ActualHeight);
            if (e.WidthChanged)
            {
                var width = e.NewSize.Width;
                // CategoryCount is assigned first, so ComputeStep runs with the current number of
                // view bars set on the shared DateFormatter.
                DateFormatter.CategoryCount = this.viewModel.ViewBars.Count();
                this.CategoryAxis.Interval = DateFormatter.ComputeStep(width);
            }
        }

        private void ResetLineVisibility()
        {
            this.BottomLine.Visibility = this.IndicatorBorder.Visibility = this.ThresholdBorder.Visibility = Visibility.Hidden;
            this.TopLine.Visibility = this.HeaderBorder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only indicator hosts are wired; mouse handlers are added only if the host is also an
        /// input element. DetachGaugeHandlers must remove exactly these handlers.
        /// </summary>
        private void AttachGaugeHandlers(object _, DependencyObject element)
        {
            if (element is IIndicatorHost gauge)
            {
                gauge.ElementsResized += this.Gauge_ElementsResized;
                if (element is IInputElement inputElement)
                {
                    inputElement.MouseLeftButtonDown += this.HandleChildMouseLeftButtonDown;
                    inputElement.MouseMove += this.HandleChildMouseMove;
                    inputElement.MouseLeftButtonUp += this.HandleChildMouseLeftButtonUp;
                }

                this.RefreshIndicators();
            }
        }

        private void DetachGaugeHandlers(object _, DependencyObject element)
        {
            if (element is IIndicatorHost gauge)
            {
                gauge.ElementsResized -= this.Gauge_ElementsResized;
                if (element is IInputElement inputElement)
                {
                    inputElement.MouseLeftButtonDown -= this.HandleChildMouseLeftButtonDown;
                    inputElement.MouseMove -= this.HandleChildMouseMove;
                    inputElement.MouseLeftButtonUp -= this.HandleChildMouseLeftButtonUp;
                }

                this.RefreshIndicators();
            }
        }

        private void HandleChildMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is IIndicatorHost)
            {
                if (sender is Control control)
                {
                    // The start point is relative to the drawing canvas, and capture keeps move
                    // and up events coming to this control even when the pointer leaves it.
                    this.dragStartPoint = Mouse.GetPosition(this.DrawingCanvas);
                    var shouldCapture = Mouse.Capture(control);
                }
            }
        }

        private void HandleChildMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is IIndicatorHost)
            {
                if (sender is Control control)
                {
                    // Moves are applied only during a drag that this control started, that is,
                    // while it holds the mouse capture.
                    if (Mouse.Captured == control)
                    {
                        var position = Mouse.GetPosition(this.DrawingCanvas);
                        // The new left edge is the old one plus the pointer delta, clamped to the
                        // canvas; with canvas width 400, control width 100, left 250 and delta 80,
                        // it gives 330 clamped to 300. If the control is wider than the canvas,
                        // the result is 0.
                        var left = Math.Max(0, Math.Min(this.DrawingCanvas.ActualWidth - control.ActualWidth,
                                                        Canvas.GetLeft(control) + position.X - this.dragStartPoint.X));
                        var top = Math.Max(0, Math.Min(this.DrawingCanvas.ActualHeight - control.ActualHeight,
                                                       Canvas.GetTop(control) + position.Y - this.dragStartPoint.Y));
                        Canvas.SetLeft(control, left);
                        Canvas.SetTop(control, top);
                        // The start point advances on every move, so each delta is counted only
                        // since the previous move.
                        this.dragStartPoint = position;
                    }
                }
            }
        }

        private void HandleChildMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is IIndicatorHost host && sender is Control control)
            {
                if (Mouse.Captured == control)
                {
                    Mouse.Capture(null);
                    // A zero width would divide by zero; in that case the old position values stay
                    // but the criteria below still switch to Custom.
                    if (this.DrawingCanvas.ActualWidth > 0)
                    {
                        // The stored position is the control's centre, based on MinWidth and
                        // MinHeight, as a fraction of the canvas; for left 150, MinWidth 100 and
                        // width 400 it gives 0.5.
                        host.Indicator.PositionX = (Canvas.GetLeft(control) + control.MinWidth / 2) / this.DrawingCanvas.ActualWidth;
                        host.Indicator.PositionY = (Canvas.GetTop(control) + control.MinHeight / 2) / this.DrawingCanvas.ActualHeight;
                    }

                    host.Indicator.PositionCriteria = Shared.PositionCriteria.Custom;
                }
            }

            // This runs for every button-up, not only at the end of a drag.
            this.RefreshIndicators();
        }

        private void HandleDrawingCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RefreshIndicators();
        }

        private void RefreshIndicators()
        {
            // Each indicator host on the canvas is placed again from its indicator's stored
            // position through PositionAnnotation.
            foreach (var child in this.drawingCanvas.Children)
            {
                if (child is IIndicatorHost gauge)
                {
                    this.PositionAnnotation(gauge, gauge.Indicator);
                }
            }
        }

        private void Gauge_ElementsResized(object sender, EventArgs e)
        {
            if (sender is IIndicatorHost gauge)
            {
                this.PositionAnnotation(gauge, gauge.Indicator);
            }
        }

        private void HandleChartRefreshCompleted(object sender, EventArgs e)
        {
            // The series found by name is scaled first, whatever else is in the chart.
            ScaleColumnSeries(this.DataChart.Series[ResourceStrings.Lookup(132461)] as ColumnSeries);
            ColumnSeries chartSeries = null;
            // The scan returns early if it meets a price series or a second column series, even
            // after one column series was found; otherwise the single column series found, or null
            // if there is none, is passed to ScaleColumnSeries.
            foreach (var series in this.DataChart.Series)
            {
                if (series is FinancialPriceSeries)
                {
                    return;
                }

                if (series is ColumnSeries columnSeries)
                {
                    if (chartSeries != null)
                    {
                        return;
                    }

                    chartSeries = columnSeries;
                }
            }

            ScaleColumnSeries(chartSeries);
        }
    }
}
