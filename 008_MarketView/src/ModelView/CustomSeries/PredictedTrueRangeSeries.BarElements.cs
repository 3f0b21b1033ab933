/*
 * Builds the canvas elements for one bar's predicted true range result: a large triangle for the
 * predicted move, a smaller triangle for the last move, a text label, and sometimes a filled
 * pointer at a result point. Colours come from UpBrush and DownBrush. The method is a lazy
 * iterator, so each element is built only as the caller enumerates. The pointer is computed only
 * after the first three elements have been taken.
 */
using BusinessServer;
using Infragistics.Controls.Charts;
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ModelView.CustomSeries;

public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
{
    private IEnumerable<FrameworkElement> CreateBarElements(PredictedTrueRangeResult trueRangeResult, double plotHeight, double plotBottom, double fallbackTop, IBar bar, int barIndex)
    {
        var style = new LabelStyle();
        var scaler = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
        // Any move that is not Bullish gets DownBrush, but only Bearish rotates the marker, so any
        // other value is drawn unrotated in the down colour.
        style.Foreground = trueRangeResult.Move != PredictedTrueRangeResultType.Bullish ? DownBrush : UpBrush;

        // Clamps the marker to 15–25 px: plotHeight 40 gives 25 and trendSize 10, while plotHeight
        // 10 gives 15 and trendSize 6. The font scales with it, from 14 at 25 px down to 8.4 at 15
        // px.
        var markerSize = Math.Max(15, Math.Min(25, plotHeight - 2));
        var trendSize = markerSize / 2.5;
        style.FontSize = 14 * markerSize / 25;
        Shape marker = CreateTriangleMarker(markerSize);
        marker.Stroke = style.Foreground;
        marker.Fill = Brushes.Transparent;
        marker.StrokeThickness = 3;
        if (trueRangeResult.Move == PredictedTrueRangeResultType.Bearish)
        {
            // Rotating about the top-left corner flips the shape into the area above and left of
            // its canvas position.
            marker.RenderTransform = new RotateTransform(180.0, 0, 0);
        }

        Shape trendMarker = CreateTriangleMarker(trendSize);
        trendMarker.Stroke = trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish ? UpBrush : DownBrush;
        trendMarker.Fill = Brushes.Transparent;
        trendMarker.StrokeThickness = 1;
        if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bearish)
        {
            trendMarker.RenderTransform = new RotateTransform(180.0, 0, 0);
        }

        // Leaves room for both markers plus a 4 px gap, then caps the result against the viewport
        // bottom. For example, plotBottom 300, markerSize 25 and trendSize 10 give 261.
        var baseTop = plotBottom - markerSize - trendSize - 4;
        var viewport = Viewport;
        var markerTop = Math.Min(baseTop, viewport.Bottom - markerSize - trendSize - 4);

        // This value becomes the markers' left coordinate. With plotHeight 20, markerSize is 18
        // and 20 − 18 − 6 = −4, which is below 2, so the layout falls back to fallbackTop and a
        // left of 2.
        var availableForText = plotHeight - markerSize - 6;
        if (availableForText < 2)
        {
            markerTop = fallbackTop - markerSize - trendSize - 4;
            availableForText = 2;
        }
        Canvas.SetTop(marker, markerTop);
        Canvas.SetLeft(marker, availableForText);
        // On a bullish prediction the trend marker sits under the big one, raised by half its size
        // when the last move differs. Otherwise it is right-aligned under the marker, and the same
        // in both branches.
        if (trueRangeResult.Move == PredictedTrueRangeResultType.Bullish)
        {
            if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish)
            {
                Canvas.SetTop(trendMarker, markerTop + markerSize);
                Canvas.SetLeft(trendMarker, availableForText);
            } else
            {
                Canvas.SetTop(trendMarker, markerTop + markerSize - trendSize / 2);
                Canvas.SetLeft(trendMarker, availableForText);
            }
        }
        else
        {
            if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish)
            {
                Canvas.SetTop(trendMarker, markerTop + markerSize);
                Canvas.SetLeft(trendMarker, availableForText + markerSize - trendSize);
            }
            else
            {
                Canvas.SetTop(trendMarker, markerTop + markerSize);
                Canvas.SetLeft(trendMarker, availableForText + markerSize - trendSize);
            }
        }
        TextBlock label = CreateTextBlock(string.Format(nameof(PredictedTrueRangeResult) + ": {0}: {1}", trueRangeResult.Move, trueRangeResult.Confidence), style.ApplyValueStyle);

        var textBlockSize = label.DesiredSize;
        // The label's own height sets how far it is raised above the marker.
        var labelTop = markerTop - textBlockSize.Height - 4;
        var textPosition = availableForText + 2;

        Canvas.SetTop(label, labelTop);
        Canvas.SetLeft(label, textPosition);
        // The pointer below is built only if enumeration continues past the label.
        yield return marker;
        yield return trendMarker;
        yield return label;
        #region long and short
        var resultPoint = GetResultPoint(bar, barIndex, trueRangeResult);
        if (resultPoint.HasValue)
        {
            // The point's X is used as the vertical coordinate and its Y as the horizontal one.
            // The pointer goes three quarters of a scaled step past X.
            var quarterStep = XAxis.GetScaledValue(0.25, scaler);
            var threeQuarterStep = XAxis.GetScaledValue(0.75, scaler);
            var pointerSize = 10.0;

            (bool, Point) result = resultPoint.Value;
            var top = result.Item2.X + threeQuarterStep + pointerSize;
            viewport = Viewport;
            // If that overflows the viewport height, the pointer turns 90° and moves to a quarter
            // step minus its size. Otherwise it turns 270° at three quarters.
            bool extend = (top > viewport.Height);
            Shape pointer = CreateTriangleMarker(pointerSize);
            pointer.Stroke = style.Foreground;
            pointer.Fill = style.Foreground;
            pointer.StrokeThickness = 0.0;

            if (extend)
            {
                pointer.RenderTransform = new RotateTransform(90.0, 0, 0);
                Canvas.SetTop(pointer, result.Item2.X + quarterStep - pointerSize);

            } else
            {
                pointer.RenderTransform = new RotateTransform(270.0, 0, 0);
                Canvas.SetTop(pointer, result.Item2.X + threeQuarterStep);
            }

            // Centres the pointer on the point's Y.
            Canvas.SetLeft(pointer, result.Item2.Y - pointerSize / 2);
            yield return pointer;
        }
        #endregion
    }
};
