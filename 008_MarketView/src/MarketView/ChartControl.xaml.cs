/*
 * Positions and shows a crosshair drawn on a canvas over an Infragistics data chart.
 * UpdateCrosshair runs with a category-axis X value from the pointer. It moves the horizontal line
 * and its two side borders to the pointer's Y, and the vertical line and header to the scaled X.
 * It then sets their visibility from application-wide settings. SetCrosshairMode switches the same
 * elements on or off by mode and re-places the vertical line from the X stored in the view model.
 * Both methods share the IsXAxisShown and tooltip flags and finish with SyncCollapsedState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Controls.Charts;
using ModelView.Features.ChartSimple;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace MarketView
{

    internal sealed partial class ChartPanel
    {
        public void UpdateCrosshair(double? mouseX)
        {
            // While the left button is pressed, or the mode is None, followsMouse is true.
            // Otherwise the application setting decides, and false leaves the crosshair where it
            // last was.
            var followsMouse = Mouse.LeftButton != MouseButtonState.Pressed && viewModel?.CrosshairMode != CrosshairMode.None
                ? ModelView.Models.ApplicationContext.Instance.CrossHairFollowsMouse
                : true;

            var ancestor = DependencyObjectHelper.FindParent<Window>(this);

            if (!followsMouse)
            {
                return;
            }

            var viewport = DataChart.ViewportRect;
            // A missing view model counts as adding a custom line (?? true), so nothing moves
            // without one. Dragging from a custom line or having no visible parent window also
            // stops the update.
            if (viewport.IsEmpty
                || (viewModel?.AddingCustomLine ?? true)
                || MouseStartedAtCustomLine
                || ancestor == null || !ancestor.IsVisible)
            {
                return;
            }

            var mousePosition = Mouse.GetPosition(plotGrid);
            var regionPosition = GetRegionPosition();
            // The horizontal flag needs the pointer's Y within the plot grid's height and a region
            // position to exist.
            ToolTipInChartHorizontally = mousePosition.Y >= 0 && mousePosition.Y <= plotGrid.ActualHeight && regionPosition.HasValue;

            // Zero, negative, NaN or missing X values turn the vertical flag off, which hides the
            // vertical line and header below.
            ToolTipInChartVertically = mouseX.HasValue && !double.IsNaN(mouseX.Value) && mouseX.Value > 0;

            // The plot grid's corners are translated into crosshair canvas coordinates so canvas
            // elements line up with the plot. A failed translation gives NaN and ends the method
            // at 47.
            var topLeft = plotGrid.TranslatePoint(new Point(0, 0), crosshairCanvas);
            var bottomRight = plotGrid.TranslatePoint(new Point(plotGrid.ActualWidth, plotGrid.ActualHeight), crosshairCanvas);

            if (double.IsNaN(topLeft.X) || double.IsNaN(topLeft.Y)
                || double.IsNaN(bottomRight.X) || double.IsNaN(bottomRight.Y))
            {
                return;
            }

            if (ToolTipInChartVertically)
            {
                var canvasPosition = Mouse.GetPosition(crosshairCanvas);

                // The indicator border's right edge meets the plot's left edge, the threshold
                // border starts at the plot's right edge, and both sit at the pointer's Y.
                Canvas.SetLeft(IndicatorBorder, topLeft.X - IndicatorBorder.ActualWidth);
                Canvas.SetLeft(ThresholdBorder, bottomRight.X);
                Canvas.SetTop(IndicatorBorder, canvasPosition.Y);
                Canvas.SetTop(ThresholdBorder, canvasPosition.Y);

                // Both labels get the same mousePosition by ref, so any change made by the first
                // call is seen by the second.
                UpdateYAxisLabel(rightYAxis, priceText, ref mousePosition);
                UpdateYAxisLabel(leftYAxis, dateText, ref mousePosition);

                BottomLine.X1 = topLeft.X;
                BottomLine.X2 = bottomRight.X;
                BottomLine.Y1 = BottomLine.Y2 = canvasPosition.Y;
            }

            if (ToolTipInChartVertically)
            {
                var crosshairX = mouseX.Value;
                // The X is stored in the view model, and SetCrosshairMode reads it back later.
                viewModel.SetCrosshairX(crosshairX);

                var scalerParams = new ScalerParams(DataChart.WindowRect, DataChart.ViewportRect, CategoryAxis.IsInverted);
                // The axis value becomes a pixel X relative to the plot, using the current zoom
                // window and the axis inversion.
                var scaledX = CategoryAxis.GetScaledValue(crosshairX, scalerParams);

                if (scaledX > 0 && HeaderBorder.ActualWidth > 0)
                {
                    var maxLeft = bottomRight.X - HeaderBorder.ActualWidth;
                    // This centres the header on the crosshair and clamps it. For example, scaledX
                    // 20 and width 60 give 20 - 30 = -10, so Max makes it 0 and left equals
                    // topLeft.X.
                    var left = topLeft.X + Math.Max(0, Math.Min(scaledX - HeaderBorder.ActualWidth / 2, maxLeft));
                    Canvas.SetLeft(HeaderBorder, left);
                    Canvas.SetTop(HeaderBorder, bottomRight.Y);
                }

                // The label is empty when there is no crosshair date or when Evergreen is set, and
                // an empty label is collapsed.
                dateLabel.Text = viewModel.CrosshairDate.HasValue && !ModelView.Models.ApplicationContext.Instance.Evergreen
                    ? viewModel.CrosshairDate.Value.ToString(viewModel.DateFormat)
                    : "";
                dateLabel.Visibility = !string.IsNullOrEmpty(dateLabel.Text) ? Visibility.Visible : Visibility.Collapsed;

                TopLine.Y1 = topLeft.Y;

                var lineBottom = bottomRight.Y;
                if (IsXAxisShown)
                {
                    lineBottom += 7;
                }

                TopLine.Y2 = lineBottom;
                TopLine.X1 = TopLine.X2 = scaledX + topLeft.X;
            }

            // Horizontal elements need both flags true, so they hide whenever the vertical
            // position is invalid.
            var shouldShowLines = ToolTipInChartHorizontally && ToolTipInChartVertically;

            var verticalVisibility = ToolTipInChartVertically && ModelView.Models.ApplicationContext.Instance.ShowVerticalCrosshair
                ? Visibility.Visible
                : Visibility.Collapsed;
            HeaderBorder.Visibility = verticalVisibility;
            TopLine.Visibility = verticalVisibility;

            // This overrides the assignment at 108, so the header follows the vertical line only
            // while the X axis is shown.
            HeaderBorder.Visibility = IsXAxisShown
                ? TopLine.Visibility
                : Visibility.Collapsed;

            var horizontalVisibility = shouldShowLines && ModelView.Models.ApplicationContext.Instance.ShowHorizontalCrosshair
                ? Visibility.Visible
                : Visibility.Collapsed;
            ThresholdBorder.Visibility = horizontalVisibility;
            IndicatorBorder.Visibility = horizontalVisibility;
            BottomLine.Visibility = horizontalVisibility;

            SyncCollapsedState();
        }

        /// <summary>
        /// Read by both methods to decide header visibility, and by UpdateCrosshair to extend the
        /// vertical line by 7 below the plot.
        /// </summary>
        public bool IsXAxisShown
        {
            get { return isXAxisShown; }
            set { isXAxisShown = value; }
        }

        public void SetCrosshairMode(CrosshairMode crosshairMode)
        {
            // Horizontal elements are tested against ShowAll and HorizontalOnly, and the vertical
            // line against ShowAll and VerticalOnly.
            var horizontalVisibility = ValueHelper.In(crosshairMode, CrosshairMode.ShowAll, CrosshairMode.HorizontalOnly)
                ? Visibility.Visible
                : Visibility.Collapsed;
            ThresholdBorder.Visibility = horizontalVisibility;
            IndicatorBorder.Visibility = horizontalVisibility;
            BottomLine.Visibility = horizontalVisibility;

            TopLine.Visibility = ValueHelper.In(crosshairMode, CrosshairMode.ShowAll, CrosshairMode.VerticalOnly)
                ? Visibility.Visible
                : Visibility.Collapsed;

            HeaderBorder.Visibility = IsXAxisShown
                ? TopLine.Visibility
                : Visibility.Collapsed;

            // The vertical line is re-placed from the stored X, so a mode change shows it without
            // a mouse move. Here it is not extended for the X axis, the header is not moved, and a
            // NaN scaled X keeps the old X.
            var mouseX = viewModel.CrosshairX;
            if (mouseX.HasValue)
            {
                var viewport = DataChart.ViewportRect;
                if (!viewport.IsEmpty)
                {
                    var topLeft = plotGrid.TranslatePoint(new Point(0, 0), crosshairCanvas);
                    var bottomRight = plotGrid.TranslatePoint(new Point(plotGrid.ActualWidth, plotGrid.ActualHeight), crosshairCanvas);

                    TopLine.Y1 = topLeft.Y;
                    TopLine.Y2 = bottomRight.Y;

                    var scalerParams = new ScalerParams(DataChart.WindowRect, DataChart.ViewportRect, CategoryAxis.IsInverted);
                    var scaledX = CategoryAxis.GetScaledValue(viewModel.CrosshairX.Value, scalerParams);
                    if (!double.IsNaN(scaledX))
                    {
                        TopLine.X1 = TopLine.X2 = scaledX + topLeft.X;
                    }
                }
            }

            SyncCollapsedState();
        }
    }
}
