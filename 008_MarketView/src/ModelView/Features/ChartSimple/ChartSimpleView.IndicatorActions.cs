/*
 * Handles the chart view's indicator actions: opening property dialogs, switching indicators off
 * or onto the dashboard, confirming and refreshing, drawing, report creation, and docking a
 * performance gauge beside the chart pane. Many methods simply forward to the shared viewModel
 * field. The style attachers come in pairs. One searches a region's chart for a series by title
 * substring; the other checks a series it is given. Both subscribe a category-style handler only
 * when the series' context-menu data context is a ViewIndicatorItem whose indicator passes
 * IsTertiaryBase or IsQuaternaryBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ModelView.Features.PropertyView;
using Utility.Helpers;
using ModelView.Models;
using ModelView;
using Infragistics.Controls.Charts;
using Slps;
using Infragistics.Windows.Reporting;
using Utility.Wpf;
using System.Windows.Controls.Primitives;
using ModelView.Views.Helpers;
using MarketView;
using Shared;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// Interaction logic for ChartSimpleView.xaml
    /// </summary>
    public partial class ChartSimpleView : UserControl
    {
        /// <summary>
        /// Builds the argument for ShowPropertiesDialog. A price series, an IChartIndicator or a
        /// CustomLine2 produces a two-element array of view model and item, checked in that order.
        /// Any other sender, including null, passes the view model alone.
        /// </summary>
        private void ShowItemProperties(object sender)
        {
            object value;

            var viewModel = this.viewModel;
            var currentSeries = sender as FinancialPriceSeries;
            if (currentSeries != null)
            {
                // The item is the DataContext of the series' context-menu atom. When there is no
                // atom or its DataContext is not an IChartIndicator, the array still has two slots
                // and the second is null.
                var currentItem = currentSeries.GetContextMenuAtom()?.DataContext as IChartIndicator;
                value = new object[]{ viewModel, currentItem };
            }
            else
            {
                var currentItem = sender as IChartIndicator;
                if (currentItem != null)
                {
                    value = new object[] { viewModel, currentItem };
                }
                else
                {
                    var candleItem = sender as CustomLine2;
                    if (candleItem != null)
                    {
                        value = new object[] { viewModel, candleItem };
                    }
                    else
                    {
                        value = viewModel;
                    }
                }
            }

            PropertiesView.ShowPropertiesDialog(value);
        }

        /// <summary>
        /// A ViewIndicatorItem is checked first and returns early after clearing IsActive. A
        /// ViewIndicator clears IsActiveEx instead. Any other sender is ignored.
        /// </summary>
        private void DeactivateIndicator(object sender)
        {
            var viewIndicatorItem = sender as ViewIndicatorItem;
            if (viewIndicatorItem != null)
            {
                viewIndicatorItem.IsActive = false;
                return;   
            }

            var viewIndicator = sender as ViewIndicator;
            if (viewIndicator != null)
            {
                viewIndicator.IsActiveEx = false;
            }
        }

        private void ConfirmAndRun()
        {
            // Yes is the default button. Any other result, such as No or closing the box, returns
            // without refreshing.
            if (MessageBox.Show("Do you want to load indicators?", "Load Indicators",
                   MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return;
            }
                   
            // The using block disposes the WaitCursor when RefreshView returns or throws.
            using (new WaitCursor())
            {
                this.viewModel.RefreshView();
            }            
        }

        /// <summary>
        /// Because this is async void, callers cannot await the drawing or observe an exception
        /// thrown by DrawChart.
        /// </summary>
        private async void LoadDataAsync()
        {
            await this.viewModel.DrawChart();
        }

        private void ShowIndicator(ViewIndicator viewIndicator)
        {
            // Wrapping the single indicator in a list reuses the batch SetIndicatorsInDashboard
            // call. Here true shows it; HideIndicator passes false.
            var viewIndicators = ValueHelper.AsList(viewIndicator);
            this.viewModel.SetIndicatorsInDashboard(viewIndicators, true);
        }

        private void HideIndicator(ViewIndicator viewIndicator)
        {
            var viewIndicators = ValueHelper.AsList(viewIndicator);
            this.viewModel.SetIndicatorsInDashboard(viewIndicators, false);
        }

        /// <summary>
        /// The flag goes straight to PortfolioSubscribeAsync, and the returned task completes when
        /// that call does.
        /// </summary>
        private async Task SetPerformanceVisibilityAsync(bool state)
        {
            await viewModel.PortfolioSubscribeAsync(state);
        }

        /// <summary>
        /// Awaits GenerateReport with the same width and height and returns its report.
        /// </summary>
        private async Task<Report> CreateReportAsync(double width, double height)
        {
            return await this.GenerateReport(width, height);
        }

        /// <summary>
        /// Acts only when relative performance is shown, a chart dock panel exists and the
        /// PerformanceIndicator region is collapsed. It then wraps the dock panel's entry in
        /// chartElements in a grid with a performance gauge to its left.
        /// </summary>
        private void AddPerformanceGauge(RegionIndicatorMap region, DockPanel chartDockable,
            List<(FrameworkElement element, ChartPanel margin)> chartElements)
        {
            if (!this.viewModel.ShowRelativePerformance)
            {
                return;
            }

            if (chartDockable == null || !region.IsCollapsed(Shared.Region.PerformanceIndicator))
            {
                return;
            }

            var regionChart = region.GetRegion(Shared.Region.PerformanceIndicator);

            // On a list of value tuples FirstOrDefault returns the default tuple (null, null) when
            // nothing matches, so the null check below also covers a dock panel that is not in the
            // list.
            var entry = chartElements.FirstOrDefault(x => x.element == chartDockable);
            var (element, margin) = entry;
            if (element == null || margin == null)
            {
                return;
            }

            // Add column to grid.
            var grid = new Grid();
            var columns = grid.ColumnDefinitions;
            var autoColumn = new ColumnDefinition();
            // The Auto column sizes to the gauge, and the star column gives the chart all
            // remaining width.
            autoColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            columns.Add(autoColumn);

            var starColumn = new ColumnDefinition();
            starColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1d, GridUnitType.Star));
            columns.Add(starColumn);

            var performance = new PerformanceGauge();
            performance.c_grid.Background = Brushes.Transparent;
            performance.c_minLabel.Background = Brushes.Transparent;
            performance.c_minLabel.Foreground = SystemColors.ControlTextBrush;
            performance.c_maxLabel.Background = Brushes.Transparent;
            performance.c_maxLabel.Foreground = SystemColors.ControlTextBrush;

            // Each binding names the view model as Source, so the gauge does not rely on an
            // inherited DataContext. ShowPerformanceChart drives the BooleanVisibility attached
            // property, which collapses the gauge when the flag is false.
            performance.SetBinding(PerformanceGauge.MinRangeProperty, new Binding(@"PerformanceChartMin") { Source = this.viewModel });
            performance.SetBinding(PerformanceGauge.MaxRangeProperty, new Binding(@"PerformanceChartMax") { Source = this.viewModel });
            performance.SetBinding(PerformanceGauge.ReturnValueProperty, new Binding(@"PerformanceChartValue") { Source = this.viewModel });
            performance.SetBinding(BooleanVisibility.CollapsedWhenFalseProperty, new Binding(@"ShowPerformanceChart") { Source = this.viewModel });

            grid.Children.Add(performance);
            // The gauge keeps the default column 0 and the chart moves to column 1.
            Grid.SetColumn(element, 1);
            grid.Children.Add(element);
            // The same tuple value is looked up again to replace the entry in place, so the order
            // of panes in chartElements is kept and only the chart's own slot now holds the
            // wrapping grid.
            var i = chartElements.IndexOf(entry);
            chartElements[i] = (grid, margin);
        }

        /// <summary>
        /// Looks for the first ColumnSeries titled with "TTM.Squeeze.Histo" and the first
        /// PointSeries titled with "TTM.Squeeze.Diff". If no histogram series is found, the method
        /// returns before the diff series is looked for.
        /// </summary>
        private void AttachSeriesStyleHandlers(RegionAxisManager region)
        {
            var series = region?.RegionChartControl?.Chart?.Series?.FirstOrDefault(
                    p => p is ColumnSeries s && s.Title is string title && title.Contains("TTM.Squeeze.Histo"));
            if (series == null)
            {
                return;
            }

            // The series is known to be a ColumnSeries from the predicate; the pattern match only
            // gives it a typed name.
            if (series is ColumnSeries candleStickSeries)
            {
                if (candleStickSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem candleStickViewIndicatorItem)
                {
                    if (IndicatorHelpers.IsTertiaryBase(candleStickViewIndicatorItem.GetViewIndicator()))
                    {
                        // Each call adds another subscription, since += adds the handler again
                        // even if the same handler is already attached.
                        candleStickSeries.AssigningCategoryStyle += HandleTTMSqueezeSeriesAssigningCategoryStyle;
                    }
                }
            }

            // Because the null-conditional chain starts at region, a null region yields null here
            // and the pattern test below fails.
            var pointSeries = region?.RegionChartControl?.Chart?.Series?.FirstOrDefault(
                    p => p is PointSeries s && s.Title is string title && title.Contains("TTM.Squeeze.Diff"));
            if (pointSeries is PointSeries markerPointSeries)
            {
                if (markerPointSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem markerPointViewIndicatorItem)
                {
                    if (IndicatorHelpers.IsTertiaryBase(markerPointViewIndicatorItem.GetViewIndicator()))
                    {
                        markerPointSeries.AssigningCategoryMarkerStyle += HandleTTMSqueezeDiffSeriesAssigningCategoryMarkerStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same indicator checks as AttachSeriesStyleHandlers on a single given series,
        /// with no title filter. Any ColumnSeries or PointSeries whose item passes IsTertiaryBase
        /// receives the TTM handlers.
        /// </summary>
        private void AttachCategoryStyleHandlers(Series series)
        {
            if (series is ColumnSeries candleStickSeries)
            {
                if (candleStickSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem candleStickViewIndicatorItem)
                {
                    if (IndicatorHelpers.IsTertiaryBase(candleStickViewIndicatorItem.GetViewIndicator()))
                    {
                        candleStickSeries.AssigningCategoryStyle += HandleTTMSqueezeSeriesAssigningCategoryStyle;
                    }
                }
            }

            if (series is PointSeries markerPointSeries)
            {
                if (markerPointSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem markerPointViewIndicatorItem)
                {
                    if (IndicatorHelpers.IsTertiaryBase(markerPointViewIndicatorItem.GetViewIndicator()))
                    {
                        markerPointSeries.AssigningCategoryMarkerStyle += HandleTTMSqueezeDiffSeriesAssigningCategoryMarkerStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the TTM histogram lookup for the first ColumnSeries titled with
        /// "Volume.Momentum". It uses the IsQuaternaryBase check and attaches the volume momentum
        /// style handler.
        /// </summary>
        private void AttachVolumeMomentumHandlers(RegionAxisManager region)
        {
            var series = region?.RegionChartControl?.Chart?.Series?.FirstOrDefault(
                p => p is ColumnSeries s && s.Title is string title && title.Contains("Volume.Momentum"));
            if (series == null)
            {
                return;
            }

            if (series is ColumnSeries columnSeries)
            {
                if (columnSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem viewIndicatorItem)
                {
                    if (IndicatorHelpers.IsQuaternaryBase(viewIndicatorItem.GetViewIndicator()))
                    {
                        columnSeries.AssigningCategoryStyle +=
                            HandleVolumeMomentumSeriesAssigningCategoryStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Series-level counterpart of AttachVolumeMomentumHandlers with no title filter. Any
        /// ColumnSeries whose item passes IsQuaternaryBase is subscribed, once per call.
        /// </summary>
        private void AttachVolumeMomentumStyleHandler(Series series)
        {
            if (series is ColumnSeries columnSeries)
            {
                if (columnSeries.GetContextMenuAtom()?.DataContext is ViewIndicatorItem viewIndicatorItem)
                {
                    if (IndicatorHelpers.IsQuaternaryBase(viewIndicatorItem.GetViewIndicator()))
                    {
                        columnSeries.AssigningCategoryStyle +=
                            HandleVolumeMomentumSeriesAssigningCategoryStyle;
                    }
                }
            }
        }
    }
}
