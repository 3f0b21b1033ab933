/*
 * Keeps a chart region's crosshair overlays in step with the crosshair held in the chart state,
 * which is supplied once with the region manager at construction and read on every update. When
 * shown, the crosshair's X value becomes a pixel offset for the custom lines and is passed,
 * shifted, to every series legend or label. When hidden, the date label, series and line labels
 * are all cleared with NaN.
 */
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Views;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl
    {
        private sealed partial class CrosshairSynchronizer
        {
            private readonly ChartViewModel2 State;
            private readonly RegionAxisManager RegionView;

            public CrosshairSynchronizer(ChartViewModel2 state, RegionAxisManager regionView)
            {
                State = state;
                RegionView = regionView;
            }

            /// <summary>
            /// A visible request without a CrosshairX value takes the clearing path, the same as a
            /// hidden one.
            /// </summary>
            internal void UpdateCrosshair(bool isVisible)
            {
                if (isVisible && State.CrosshairX.HasValue)
                {
                    var chart = RegionView.RegionChartControl.Chart;
                    var xAxis = RegionView.XAxis;
                    // Maps the data X into screen space using the chart's current zoom window,
                    // viewport and axis inversion, so the lines follow panning and zooming.
                    var scaler = new ScalerParams(chart.WindowRect, chart.ViewportRect, xAxis.IsInverted);
                    var left = xAxis.GetScaledValue(State.CrosshairX.Value, scaler);
                    UpdateCustomLines(left);
                    UpdateCurrentDateLabel(State.CrosshairDate);
                    // Series get the X shifted back half a unit, e.g. CrosshairX 12 gives 11.5,
                    // while the lines use the unshifted pixel value.
                    ApplyScaleToSeries(State.CrosshairX.Value - 0.5);
                    return;
                }

                UpdateCurrentDateLabel(null);
                ApplyScaleToSeries(double.NaN);
                // Every custom line on the drawing canvas has its label reset, not only ones moved
                // earlier.
                foreach (var line in RegionView.RegionChartControl.DrawingCanvas.VisualDescendants<CustomLineControl>())
                {
                    UpdateCustomLineLabel(line, double.NaN);
                }
            }

            private void ApplyScaleToSeries(double position)
            {
                var chart = RegionView.RegionChartControl.Chart;
                // With a NaN position the series pass is skipped unless the chart is visible.
                if (!chart.IsVisible && double.IsNaN(position)) return;

                foreach (var series in chart.Series)
                {
                    // Heikinashi series pass true as the last argument, other financial price
                    // series false; stacked columns and all remaining series use their own label
                    // updates.
                    if (series is HeikinashiSeries)
                        UpdateBarLegend(series as HeikinashiSeries, position, true);
                    else if (series is FinancialPriceSeries)
                        UpdateBarLegend(series as FinancialPriceSeries, position, false);
                    else if (series is StackedColumnSeries)
                        UpdateStackedColumnLabels(series as StackedColumnSeries, position);
                    else
                        UpdateSeriesLabel(series, position);
                }
            }
        }
    }
}
