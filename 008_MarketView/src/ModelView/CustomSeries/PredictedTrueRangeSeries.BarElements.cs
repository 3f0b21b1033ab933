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
    /// <summary>
    /// Yields up to four elements per bar: the outlined main triangle, the smaller trend triangle,
    /// the label and, only when GetResultPoint returns a value, a filled pointer.
    /// </summary>
    private IEnumerable<FrameworkElement> CreateBarElements(PredictedTrueRangeResult trueRangeResult, double plotHeight, double plotBottom, double fallbackTop, IBar bar, int barIndex)
    {
        var style = new LabelStyle();
        var scaler = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
        style.Foreground = trueRangeResult.Move != PredictedTrueRangeResultType.Bullish ? DownBrush : UpBrush;

        // Main marker size is plotHeight - 2 clamped to 15..25, e.g. plotHeight 20 gives 18 and
        // plotHeight 40 gives 25.
        var postSize = Math.Max(15, Math.Min(25, plotHeight - 2));
        // Trend triangle is 2/5 of the main one, e.g. 25 gives 10.
        var footWidth = postSize / 2.5;
        // Font scales with the marker, 14 at size 25 and 8.4 at size 15.
        style.FontSize = 14 * postSize / 25;
        Shape foo = CreateTriangleMarker(postSize);
        foo.Stroke = style.Foreground;
        foo.Fill = Brushes.Transparent;
        foo.StrokeThickness = 3;
        if (trueRangeResult.Move == PredictedTrueRangeResultType.Bearish)
        {
            // Rotation is about the top-left corner, so a Down triangle is drawn up and to the
            // left of its Canvas position.
            foo.RenderTransform = new RotateTransform(180.0, 0, 0);
        }

        Shape footTop = CreateTriangleMarker(footWidth);
        footTop.Stroke = trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish ? UpBrush : DownBrush;
        footTop.Fill = Brushes.Transparent;
        footTop.StrokeThickness = 1;
        if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bearish)
        {
            footTop.RenderTransform = new RotateTransform(180.0, 0, 0);
        }

        var baseTop = plotBottom - postSize - footWidth - 4;
        var viewport = Viewport;
        // Keeps both triangles plus a 4-unit gap above whichever is lower, the plot bottom or the
        // viewport bottom.
        var foodTopTop = Math.Min(baseTop, viewport.Bottom - postSize - footWidth - 4);

        var availableForText = plotHeight - postSize - 6;
        // When the plot is too short for text beside the marker, the markers are placed against
        // fallbackTop and the horizontal offset falls back to 2.
        if (availableForText < 2)
        {
            foodTopTop = fallbackTop - postSize - footWidth - 4;
            availableForText = 2;
        }
        Canvas.SetTop(foo, foodTopTop);
        Canvas.SetLeft(foo, availableForText);
        if (trueRangeResult.Move == PredictedTrueRangeResultType.Bullish)
        {
            if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish)
            {
                Canvas.SetTop(footTop, foodTopTop + postSize);
                Canvas.SetLeft(footTop, availableForText);
            } else
            {
                Canvas.SetTop(footTop, foodTopTop + postSize - footWidth / 2);
                Canvas.SetLeft(footTop, availableForText);
            }
        }
        else
        {
            if (trueRangeResult.LastMove == PredictedTrueRangeResultType.Bullish)
            {
                Canvas.SetTop(footTop, foodTopTop + postSize);
                // Under a Down marker the trend triangle is shifted right so its right edge lines
                // up with the main triangle's right edge.
                Canvas.SetLeft(footTop, availableForText + postSize - footWidth);
            }
            else
            {
                Canvas.SetTop(footTop, foodTopTop + postSize);
                Canvas.SetLeft(footTop, availableForText + postSize - footWidth);
            }
        }
        TextBlock textProperty = CreateTextBlock(string.Format(nameof(PredictedTrueRangeResult) + ": {0}: {1}", trueRangeResult.Move, trueRangeResult.Confidence), style.ApplyValueStyle);

        var bAriance = foodTopTop;
        var textBlockSize = textProperty.DesiredSize;
        // The label's own height sets how far it is raised above the marker.
        var fooTop = bAriance - textBlockSize.Height - 4;
        var textPosition = availableForText + 2;

        Canvas.SetTop(textProperty, fooTop);
        Canvas.SetLeft(textProperty, textPosition);
        yield return foo;
        yield return footTop;
        yield return textProperty;
        #region long and short
        var predictedTrueRangeResult = GetResultPoint(bar, barIndex, trueRangeResult);
        if (predictedTrueRangeResult.HasValue)
        {
            var normalizeAdjuster = XAxis.GetScaledValue(0.25, scaler);
            var normalizeAdjuster2 = XAxis.GetScaledValue(0.75, scaler);
            var longTR = 10.0;

            (bool, Point) result = predictedTrueRangeResult.Value;
            var top = result.Item2.X + normalizeAdjuster2 + longTR;
            viewport = Viewport;
            // If the pointer would pass the viewport height it is turned the other way and moved
            // before the point, so it stays inside.
            bool extend = (top > viewport.Height);
            Shape longShape = CreateTriangleMarker(longTR);
            longShape.Stroke = style.Foreground;
            longShape.Fill = style.Foreground;
            longShape.StrokeThickness = 0.0;

            if (extend)
            {
                longShape.RenderTransform = new RotateTransform(90.0, 0, 0);
                Canvas.SetTop(longShape, result.Item2.X + normalizeAdjuster - longTR);

            } else
            {
                longShape.RenderTransform = new RotateTransform(270.0, 0, 0);
                Canvas.SetTop(longShape, result.Item2.X + normalizeAdjuster2);
            }

            Canvas.SetLeft(longShape, result.Item2.Y - longTR / 2);
            yield return longShape;
        }
        #endregion
    }
};
