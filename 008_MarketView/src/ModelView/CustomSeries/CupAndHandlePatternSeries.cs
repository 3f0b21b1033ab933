/*
 * Draws cup-and-handle chart patterns as WPF shapes over a category chart. CreateUIElements reads
 * a date-keyed pattern dictionary from the last data item and finds each bar whose timestamp has a
 * pattern. It passes that bar's position to createUIElement, which converts the pattern's indices
 * and prices to pixels with the axis scalers and returns a rectangle and a target line. Elements
 * are yielded lazily, one pattern at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Infragistics.Controls.Charts;

using Utility.Helpers;

using static TaldaDex.Code.ChartPatterns;

using Utility.Wpf.Helpers;

using MarketView;

using ModelView.Models;

namespace ModelView.CustomSeries
{
    public class CupAndHandlePatternSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public CupAndHandlePatternSeries()
        {

        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var data = ItemsSource as IEnumerable<ComputedValueHolder>;
            if (data.IsNone()) yield break;

            // A missing axis, or a NaN or zero maximum, means the y range is not usable yet, so
            // nothing is drawn.
            var yAxis = YAxis;
            if (yAxis == null || double.IsNaN(yAxis.ActualMaximumValue) || yAxis.ActualMaximumValue == 0)
                yield break;

            // Patterns are read only from the last holder, and both keys must be present on it.
            var holder = data.Last();
            if (!holder.HasExtraValue(ModelExtraData.KEY_CUP_AND_HANDLE) || !holder.HasExtraValue(ModelExtraData.KEY_PATTERN_SUBJECT))
                yield break;

            var dataDict = holder[ModelExtraData.KEY_CUP_AND_HANDLE] as IDictionary<DateTime, CupAndHandle>;
            if (dataDict.IsNone()) yield break;
            // Pairs each holder with its position in ItemsSource and keeps those whose timestamp
            // keys a pattern; that position later offsets the pattern's relative indices.
            var indexedData = data.Select ((d, index) => new { Index = index, Data = d }).Where (draw => dataDict.ContainsKey(draw.Data.TimeStamp)).OrderBy (draw => draw.Index).Select (draw => new { Index = draw.Index, Date = draw.Data.TimeStamp }).ToList();

            var viewer = SeriesViewer;
            var xScaler = new ScalerParams(viewer.WindowRect, Viewport, XAxis.IsInverted);
            var yScaler = new ScalerParams(viewer.WindowRect, Viewport, YAxis.IsInverted);

            foreach (var item in indexedData)
            {
                var pattern = dataDict[item.Date];

                var elements = createUIElement(pattern, item.Index, xScaler, yScaler);

                foreach (var element in elements)
                    yield return element;
            }

        }

        IList<UIElement> createUIElement(CupAndHandle pattern, int offsetX, ScalerParams xScaler, ScalerParams yScaler)
        {
            List<UIElement> items = new List<UIElement>(30);

            if (pattern.Bars.IsNone() && pattern.EndIndex >= pattern.StartIndex)
                return items;

            // Pattern indices are relative to the keyed bar, and +0.5 centres the point on the
            // category slot. For example, offset 100 and LeftPeakIndex 5 scale position 105.5.
            var left = XAxis.GetScaledValue(pattern.LeftPeakIndex + offsetX + 0.5, xScaler);

            var top = Math.Abs(YAxis.GetScaledValue(pattern.LeftPeak, yScaler));

            var rimX = XAxis.GetScaledValue(pattern.HandlePeakIndex + 0.5 + offsetX, xScaler);

            // The rectangle spans from the left peak to the handle peak horizontally, and from the
            // left-peak price down to the handle low vertically.
            var height = Math.Abs(YAxis.GetScaledValue(pattern.HandleLow, yScaler) - top);

            var width = Math.Abs(rimX - left);

            var rectangle = new Rectangle();
            rectangle.Width = width;
            rectangle.Height = height;
            rectangle.Stroke = Brush;
            rectangle.StrokeThickness = Thickness;
            rectangle.Opacity = Opacity;
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);

            // The line runs from the rim at left-peak height to three bars past the handle peak,
            // at the RightTrough price. For example, offset 100 and HandlePeakIndex 20 end it at
            // 123.5.
            var targetEndX = XAxis.GetScaledValue(pattern.HandlePeakIndex + 0.5 + offsetX + 3, xScaler);
            var targetY = YAxis.GetScaledValue(pattern.RightTrough, yScaler);

            var line = new System.Windows.Shapes.Line();
            line.X1 = rimX;
            line.Y1 = top;
            line.X2 = targetEndX;
            line.Y2 = targetY;
            line.Stroke = Brush;
            line.StrokeThickness = Thickness;
            line.Opacity = Opacity;

            items.Add(rectangle);
            items.Add(line);
            return items;
        }
    }
}
