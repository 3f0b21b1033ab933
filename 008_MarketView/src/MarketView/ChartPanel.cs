/*
 * Draws and configures part of a chart panel control. It narrows column bars by a width factor and
 * draws minor tick lines under each category. It also builds label tuples for lines and indicator
 * items, tests indicators against the panel's region, and marks the chart and portfolio dirty. A
 * nested styler reads the region's axis ranges from the view model and sets range and tick
 * interval on the right Y axis, then the left. It then hides an axis whose range is disabled and
 * applies styles that depend on which sides carry indicators.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.Views;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView
    {
        /// <summary>
        /// Narrows each rectangle on the series' root canvas by the series' attached width factor
        /// and shifts it right by half the removed width, so it stays centred. Example: width 20
        /// and factor 0.5 give width 10 and X plus 5. The new width is stored on the rectangle, and
        /// a rectangle whose stored width equals its current ActualWidth is skipped, so repeated
        /// calls do not shrink it again.
        /// </summary>
        private static void ScaleColumnSeries(ColumnSeries columnSeries)
        {
            if (columnSeries == null)
                return;

            double widthFactor = ItemAttachedProperties.GetWidthFactor(columnSeries);

            // A NaN factor means no factor is set, and nothing is scaled.
            if (!double.IsNaN(widthFactor))
            {
                Canvas seriesCanvas = columnSeries.RootCanvas;
                if (seriesCanvas != null && seriesCanvas.Children.Count > 0)
                {
                    foreach (Rectangle cutOffBar in columnSeries.RootCanvas.Children.OfType<Rectangle>())
                    {
                        double width = cutOffBar.ActualWidth;
                        double widthAfterFactorApplied = ItemAttachedProperties.GetWidthAfterFactorApplied(cutOffBar);
                        // Zero-width rectangles have not been laid out yet and are left alone.
                        if (width != 0d)
                        {
                            double adjustedWidth = width * widthFactor;
                            if (double.IsNaN(widthAfterFactorApplied) || widthAfterFactorApplied != width)
                            {
                                cutOffBar.Width = adjustedWidth;
                                TranslateTransform renderTransform = cutOffBar.RenderTransform as TranslateTransform;
                                // The bar's horizontal position lives in its TranslateTransform,
                                // so the centring offset is added there rather than to a canvas
                                // coordinate.
                                renderTransform.X = renderTransform.X + ((width - adjustedWidth) / 2d);
                                ItemAttachedProperties.SetWidthAfterFactorApplied(cutOffBar, adjustedWidth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tick positions depend on the canvas height and the viewport, so any resize redraws them.
        /// </summary>
        private void TheMinorTicks_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMinorTicks();
        }

        /// <summary>
        /// Draws one short vertical line per view bar, from 1 to 4 pixels below the canvas bottom,
        /// at the bar's category centre. Nothing is drawn unless category labels are visible and
        /// the viewport is non-empty.
        /// </summary>
        private void UpdateMinorTicks()
        {
            // Clearing first means a hidden axis or empty viewport leaves no stale ticks behind.
            this.minorTicksCanvas.Children.Clear();
            if (this.CategoryAxis.LabelSettings.Visibility != Visibility.Visible)
                return;

            Rect viewportRect = this.DataChart.ViewportRect;
            if (viewportRect.IsEmpty || double.IsNaN(this.minorTicksCanvas.ActualHeight) || double.IsNaN(this.minorTicksCanvas.ActualWidth))
                return;

            ScalerParams scalerParams = new ScalerParams(this.DataChart.WindowRect, this.DataChart.ViewportRect, false);
            for (int i = 0; i < this.ViewModel.ViewBars.Count; i++)
            {
                // Category i + 0.5 is the centre of bar i; for example, bar 2 maps 2.5 through the
                // window and viewport rects to a pixel x.
                double v = this.CategoryAxis.GetScaledValue(i + 0.5, scalerParams);
                Line line = new Line();
                line.X1 = v;
                line.Y1 = this.minorTicksCanvas.ActualHeight + 1d;
                line.X2 = v;
                line.Y2 = this.minorTicksCanvas.ActualHeight + 4d;
                line.Stroke = ResourceLookup.GetBorderBrush();
                line.StrokeThickness = 1d;
                line.Opacity = 0.7d;
                this.minorTicksCanvas.Children.Add(line);
            }
        }

        public static DateFormatterConverter DateFormatter { get; } = new DateFormatterConverter();

        public Canvas CrosshairCanvas => crosshairCanvas;

        public FrameworkElement PlotPanel => plotGrid;

        /// <summary>
        /// The series list is copied with ToList before each Heikinashi series gets the flag.
        /// </summary>
        public void SetCategoryStyleHandling(bool val)
        {
            foreach (var series in DataChart.Series.OfType<HeikinashiSeries>().ToList())
                series.SetAssigningCategoryStyleHandling(val);
        }

        /// <summary>
        /// Flags the chart model as changed and then, through MarkPortfolioDirty, the portfolio.
        /// </summary>
        internal void ApplyRiskManagement(DataModel.RiskManagement model)
        {
            viewModel.ChartModelView.IsDirty = true;
            MarkPortfolioDirty();
        }

        /// <summary>
        /// While a portfolio is being opened, the portfolio is not marked dirty.
        /// </summary>
        private static void MarkPortfolioDirty()
        {
            if (ModelView.ViewModels.PortfolioViewModel.Instance.IsOpeningPortfolio == false)
                ModelView.ViewModels.PortfolioViewModel.MarkAsDirty();
        }

        /// <summary>
        /// Forwards the interface member to the control's own IsVisible.
        /// </summary>
        bool RegionChartControl.IsVisible
        {
            get { return this.IsVisible; }
        }

        /// <summary>
        /// Maps the pixel Y in state back to an axis value, honouring the axis inversion. It then
        /// formats that value and collapses the label when the text is null or empty.
        /// </summary>
        private void UpdateYAxisLabel(CustomNumericYAxis axis, TextBlock axisLabel, ref Point state)
        {
            ScalerParams scalerParams = new ScalerParams(DataChart.WindowRect, DataChart.ViewportRect, axis.IsInverted);

            double axisValue = axis.GetUnscaledValue(state.Y, scalerParams);

            string label = FormatYAxisLabel(axis, axisValue);
            axisLabel.Visibility = string.IsNullOrEmpty(label) ? Visibility.Collapsed : Visibility.Visible;
            axisLabel.Text = label;
        }

        private bool IsInRegion(ViewIndicator ar)
        {
            return ar.Region == region;
        }

        /// <summary>
        /// The tuple holds the line id as text, its Y1, a fixed right axis, its horizontal line
        /// value and its stroke as a colour string.
        /// </summary>
        private (string, double, AxisType, string, string) CreateAxisTuple(CustomLine2 line)
        {
            long id = line.Id;
            return (id.ToString(),
                line.Y1,
                AxisType.Right,
                line.HorizontalLineValue,
                FormatColorString(line.Stroke));
        }

        /// <summary>
        /// Turns an item with its max and axis side into a label row: full abbreviation, parent
        /// indicator, max, side, formatted constant and brush colour string.
        /// </summary>
        private (string Label, ViewIndicator Indicator, double Max, AxisType AxisType, string HorizontalLineValue, string ImpliedStroke)
            CreateIndicatorItemTuple((ViewIndicatorItem Item, double Max, AxisType AxisType) viewIndicatorItem)
        {
            return (
                viewIndicatorItem.Item.GetFullAbbreviation(),
                viewIndicatorItem.Item.Parent,
                viewIndicatorItem.Max,
                viewIndicatorItem.AxisType,
                FormatConstant(viewIndicatorItem.Item),
                FormatColorString(GetIndicatorBrush(viewIndicatorItem.Item)));
        }

        /// <summary>
        /// Returns the pixel x of the centre of the bar after the first future bar accepted by
        /// HasBar. Example: a match at index 3 gives 4, scaled as 4.5. It returns 0 when that index
        /// is 1 or less or is not before the last bar.
        /// </summary>
        private double GetFutureBarsOffset()
        {
            System.Collections.Generic.List<IBar> bars = viewModel.FutureViewBars.ToList();
            int indexOfBar = LinqHelper.IndexOf<IBar>(bars, HasBar) + 1;
            if (indexOfBar <= 1 || indexOfBar >= bars.Count) return 0d;

            ScalerParams scalerParams = new ScalerParams(DataChart.WindowRect, DataChart.ViewportRect, CategoryAxis.IsInverted);

            return CategoryAxis.GetScaledValue(indexOfBar + 0.5, scalerParams);
        }

        private bool IsStrikePriceInRegion(ViewIndicator ar)
        {
            // Only indicators in this panel's region can count as strike price.
            if (ar.Region == region)
                return ar.IsStrikePrice();

            return false;
        }

        internal static bool HasBaseAbbreviation(ViewIndicatorItem viewIndicator)
        {
            // Compares the base abbreviation with the literal by exact, case-sensitive string
            // equality.
            return viewIndicator.BaseAbbreviation == "PK";
        }

        internal static bool IsStrikePriceIndicator(ViewIndicatorItem viewIndicator)
        {
            // The strike-price test on the parent view indicator runs only for items with the
            // matching base abbreviation.
            if (HasBaseAbbreviation(viewIndicator))
                return viewIndicator.GetViewIndicator().IsStrikePrice();

            return false;
        }

        /// <summary>
        /// Returns false only for a fully transparent path of thickness 2 with square caps at both
        /// ends; any other combination returns true.
        /// </summary>
        internal static bool HasDefaultLineCap(Path path)
        {
            return
                (path.Opacity == 0
                && (path.StrokeThickness == 2d)
                    && path.StrokeStartLineCap == PenLineCap.Square
                    && path.StrokeEndLineCap == PenLineCap.Square) == false;
        }

        private sealed partial class AxisStyler
        {
            private readonly ChartViewModel2 viewModel;
            private readonly RegionAxisManager regionView;
            private const float DefaultTickSize = 10f;

            public AxisStyler(ChartViewModel2 viewModel, RegionAxisManager regionView)
            {
                this.viewModel = viewModel;
                this.regionView = regionView;
            }

            /// <summary>
            /// Ranges are refreshed first, and indicators are split per side. The right axis gets
            /// its range, tick interval and configuration, then the left does the same. Visibility
            /// and indicator styles are applied last.
            /// </summary>
            internal void ApplyAxisStyles(double tickInterval, Style leftIndStyle, Style rightIndStyle, DataTemplate greekStyle, DataTemplate minorTickStyle, DataTemplate vertTickStyle, ChartPanel theChart)
            {
                AxisRangeSet axisRanges = viewModel.GetRegion(regionView.Region);

                // Both sides are updated before their Max and Min are read below.
                UpdateAxisRange(axisRanges, AxisType.Left, theChart);
                UpdateAxisRange(axisRanges, AxisType.Right, theChart);

                var (leftIndicators, disableLeftRange, rightIndicators, disableRightRange) = SplitIndicators(axisRanges, regionView.Region.IsRightRegion());
                var rightYAxis = (CustomNumericYAxis)regionView.RightYAxis;
                var leftYAxis = (CustomNumericYAxis)regionView.LeftYAxis;

                // The right axis takes its range only when it is a right-type axis, while the left
                // axis always takes the left range.
                if (rightYAxis.AxisType == AxisType.Right)
                {
                    rightYAxis.MaximumValue = axisRanges.Right.Max;
                    rightYAxis.MinimumValue = axisRanges.Right.Min;
                }

                ApplyTickInterval(axisRanges, rightYAxis, tickInterval, AxisType.Right);

                ConfigureYAxis(greekStyle, minorTickStyle, vertTickStyle, rightIndicators, rightYAxis, true);

                leftYAxis.MaximumValue = axisRanges.Left.Max;
                leftYAxis.MinimumValue = axisRanges.Left.Min;

                ApplyTickInterval(axisRanges, leftYAxis, tickInterval, AxisType.Left);

                ConfigureYAxis(greekStyle, minorTickStyle, vertTickStyle, leftIndicators, leftYAxis, false);

                // The chained assignment hides or shows the axis and its labels together.
                leftYAxis.Visibility = leftYAxis.LabelSettings.Visibility = disableLeftRange ? Visibility.Collapsed : Visibility.Visible;
                rightYAxis.Visibility = rightYAxis.LabelSettings.Visibility = disableRightRange ? Visibility.Collapsed : Visibility.Visible;

                // The styles receive whether each side has any indicators.
                ApplyAxisStyles(leftYAxis,
                                LinqHelper.IsAny(leftIndicators),
                                LinqHelper.IsAny(rightIndicators),
                                leftIndStyle,
                                rightIndStyle);
            }
        }
    }
}
