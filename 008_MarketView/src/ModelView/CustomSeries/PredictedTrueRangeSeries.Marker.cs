/*
 * Draws a marker bubble for the chart at the close price of the latest bar that has one. It looks
 * first in the future bars and then in the history bars, and yields nothing if neither has one. It
 * yields three canvas elements in order: a filled circle, a label centred in the circle, and a
 * caption to the circle's left.
 */
using Infragistics.Controls.Charts;
using MarketView;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        private IEnumerable<FrameworkElement> GetMarker(ChartViewModel2 chartViewModel)
        {
            var formatter = new BrushLabelFormatter();

            // Let's find out the position of the tick indicator
            int barTickIndex = -1;
            // Future bars take priority. History bars are only searched when no future bar has a
            // non-null close.
            var lastBar = chartViewModel.FutureViewBars.LastOrDefault(DelegateCache.Instance.HasNonNullCloseFlag);
            if (lastBar != null)
            {
                barTickIndex = chartViewModel.FutureViewBars.IndexOf(lastBar);
            }
            else
            {
                lastBar = chartViewModel.HistoryViewBars.LastOrDefault(DelegateCache.Instance.IsNotNullBar);
                if (lastBar != null)
                {
                    barTickIndex = chartViewModel.HistoryViewBars.IndexOf(lastBar);
                }
            }

            // -1 means neither list held a usable bar.
            if (barTickIndex < 0)
                yield break;

            ScalerParams xScaler = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
            ScalerParams yScaler = new ScalerParams(SeriesViewer.WindowRect, Viewport, yAxis.IsInverted);

            var valueY = YAxis.GetScaledValue(lastBar.Close, yScaler);
            // Adding 0.5 puts the marker at the middle of the bar's category slot rather than at
            // its left edge.
            var centerX = XAxis.GetScaledValue(barTickIndex + 0.5, xScaler);

            formatter.Foreground = this.NeutralBrush;

            // Play with these to adjust the bubble around the indicator
            var height = Math.Max(15, Math.Min(25, valueY - 2));
            formatter.AltFontSize = 16 * height / 25;
            formatter.FontSize = 14 * height / 25;

            var caption = CreateTextBlock(ResourceStrings.Lookup(117358), formatter.ApplyBrushStyle);

            var circle = CreateEllipse(height);
            circle.Fill = formatter.Foreground;
            circle.Stroke = Brushes.White;
            circle.StrokeThickness = 3;

            double left = centerX;
            // The bubble's bottom sits 6 pixels above the close value, but never less than 2
            // pixels from the top.
            double top = valueY - height - 6;
            var size = caption.DesiredSize;
            // The total width is the caption width, a 6-pixel gap and the circle's diameter.
            double width = size.Width + 6 + height;
            if (top < 2)
            {
                top = 2;
            }

            // When the bubble would pass the viewport's right edge, it is moved left so it ends at
            // Viewport.Right.
            if (left + width > Viewport.Right - 2)
            {
                left = Viewport.Right - width;
            }

            // The circle takes the rightmost height pixels of the bubble.
            double circleLeft = left + width - height;
            Canvas.SetLeft(circle, circleLeft);
            Canvas.SetTop(circle, top);

            var valueLabel = CreateTextBlock(ResourceStrings.Lookup(74042), formatter.ApplyAltStyle);
            size = valueLabel.DesiredSize;
            Canvas.SetLeft(valueLabel, circleLeft + (height - size.Width) / 2);
            size = valueLabel.DesiredSize;
            Canvas.SetTop(valueLabel, top + (height - size.Height) / 2);

            Canvas.SetLeft(caption, left);
            Canvas.SetTop(caption, top + 2);

            yield return circle;
            yield return valueLabel;
            yield return caption;
        }
    }
}
