using BusinessServer;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ModelView.CustomSeries
{
    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        // 获取包含期权 TrueRange 的 Bar 范围在 viewPort 中的最小值和最大值
        private (float min, float max) ComputeExtremes(ChartViewModel2 chartViewModel)
        {
            // Only the last 100 bars of the history and future bars combined are scanned, so older
            // bars never widen the range. Union drops bars that appear in both lists.
            var bars = chartViewModel.HistoryViewBars.WhereAssigned().Union(chartViewModel.FutureViewBars.WhereAssigned()).ToList();
            // With no bars the loop never runs and the result stays (float.MaxValue,
            // float.MinValue), so min is greater than max.
            float min = float.MaxValue, max = float.MinValue;
            var start = Math.Max(0, bars.Count - 100);

            for (int j = bars.Count - 1; j >= start; j--)
            {
                var bar = bars[j];
                min = Math.Min(min, bar.PLow ?? float.NaN);
                max = Math.Max(max, bar.PHigh ?? float.NaN);
            }
            return (min, max);
        }

        /// <summary>
        /// Returns pixel bounds: the first value is the smallest Y (highest on screen) and the
        /// second is the largest Y. Only bars whose slot overlaps [left, right] in X are counted.
        /// Blocking rects then widen the span.
        /// </summary>
        private (double lo, double hi) ComputeSpan(IEnumerable<IBar> bars, double left, double right, IList<Rect> blocking = null)
        {
            var xParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, XAxis.IsInverted);
            var yParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, yAxis.IsInverted);
            // Pixel width of one category step. It lets a bar whose left edge sits just before left
            // still count.
            var stepWidth = XAxis.GetScaledValue(1.0, xParams);
            // top starts at the viewport bottom and lo at zero, so with no matching bar the span
            // is inverted (top greater than lo).
            var top = Viewport.Bottom;
            var lo = 0.0;
            // The loop walks from the newest bar back. Once a bar's slot ends before left, no
            // earlier bar can overlap, so it stops.
            for (var i = bars.Count() - 1; i >= 0; i--)
            {
                var bar = bars.ElementAt(i);
                if (bar is null)
                    continue;
                var barX = XAxis.GetScaledValue(i, xParams);
                if (barX + stepWidth < left)
                    break;
                if (barX > right)
                    continue;
                // NaN levels are skipped, so a bar with only one predicted side still adds that
                // side.
                if (!float.IsNaN(bar.PHigh ?? float.NaN))
                    top = Math.Min(top, yAxis.GetScaledValue(bar.PHigh.Value, yParams));
                if (!float.IsNaN(bar.PLow ?? float.NaN))
                    lo = Math.Max(lo, yAxis.GetScaledValue(bar.PLow.Value, yParams));
            }
            if (blocking.IsAny())
            {
                for (var i = 0; i < blocking.Count(); i++)
                {
                    top = Math.Min(top, blocking[i].Top);
                    lo = Math.Max(lo, blocking[i].Bottom);
                }
            }
            return (top, lo);
        }

        private FrameworkElement CreateIndicatorMarker(ChartViewModel2 chartViewModel, double left, double right, double y, string itemName)
        {
            // Throws KeyNotFoundException if itemName has no entry in indicatorItems.
            var viewIndicatorItem = indicatorItems[itemName];
            Style style = null;
            // An abbreviation not listed here gives no style, and the method returns null rather
            // than a marker.
            switch (viewIndicatorItem.BaseAbbreviation)
            {
                case "HP":
                    style = MaximumHighStyle;
                    break;
                case "LP":
                    style = MaximumLowStyle;
                    break;
                case "HA":
                    style = AverageHighStyle;
                    break;
                case "LA":
                    style = AverageLowStyle;
                    break;
                case "ML":
                    style = MiddleLowStyle;
                    break;
                case "MH":
                    style = MiddleHighStyle;
                    break;
            }
            if (style is null)
                return null;
            var styleSetters = GetLineSetters(chartViewModel, style, viewIndicatorItem.AbbreviationHash);
            // The line starts at X = left and runs to X = right, at height y. For example, left 10
            // and right 60 give a 50-pixel line from 10 to 60.
            var line = CreateLine(left, y, right - left, styleSetters);
            line.SetBinding(UIElement.VisibilityProperty, CreateItemBinding(viewIndicatorItem));
            return line;
        }

        private SetterBaseCollection GetLineSetters(ChartViewModel2 chartViewModel, Style style, long abbreviationHash)
        {
            var line = chartViewModel.ChartModel.GetLineByHash(abbreviationHash);
            var colorText = line?.Style ?? "";
            // A blank indicator color falls back to the series style. Otherwise the color text is
            // parsed into its own setters.
            if (string.IsNullOrWhiteSpace(colorText))
                return style.Setters;
            return StyleExtensions.ParseSetters(line.Style);
        }

        private FrameworkElement CreateLegendItem(string text, double fontSize, bool isBold = true)
        {
            var formatter = new BoldableLabelFormatter();
            formatter.FontSize = fontSize;
            formatter.IsBold = isBold;
            var chartBackgroundColor = (DataContext as ChartViewModel2).ChartBackgroundColorResolved;
            // The chart background color with 30% opacity keeps the label faint against the chart.
            // This throws if the color string can't be parsed.
            formatter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(chartBackgroundColor)).WithOpacity(0.3);
            return CreateTextBlock(text, formatter.ApplyBoldableStyle);
        }

        private FrameworkElement CreateLine(double x, double y, double length, SetterBaseCollection setters)
        {
            var line = new Line
            {
                X1 = x,
                X2 = x + length,
                Y1 = y,
                Y2 = y
            };
            // With null setters the line has no stroke and stays invisible.
            if (setters is not null)
            {
                line.Stroke = StyleExtensions.GetStyleBrush<SolidColorBrush>(setters, Infragistics.Controls.Charts.Series.BrushProperty);
                line.StrokeThickness = StyleExtensions.GetStyleDouble(setters, Infragistics.Controls.Charts.Series.ThicknessProperty);
                line.Opacity = StyleExtensions.GetStyleDouble(setters, UIElement.OpacityProperty);
                line.StrokeDashArray = StyleExtensions.GetStyleDoubleCollection(setters, Infragistics.Controls.Charts.Series.DashArrayProperty);
                if (ApplicationContext.Instance.HighlightPredictive)
                    line.Effect = ResourceLookup.GetShadowEffect();
            }
            return line;
        }

        private IEnumerable<UIElement> GenerateVisuals(IEnumerable<IBar> bars, ViewIndicator viewIndicator, PredictedTrueRangeResult result)
        {
            // The iterator is lazy, so the visuals are built only when the caller enumerates them.
            return new PredictedTrueRangeElementsIterator(-2)
            {
                Owner = this,
                Bars = bars,
                Indicator = viewIndicator,
                Result = result
            };
        }

        // 返回：Bars 在 bars 中的开始和结束索引
        private (int index, int max) GetMoveIndexRange(IEnumerable<IBar> bars, PredictedTrueRangeMove move)
        {
            var filter = new MoveFilter();
            filter.Series = this;
            filter.Move = move;
            // (-1, -1) means no bars in the move, including for an empty input.
            if (bars.IsNone())
                return (-1, -1);
            switch (bars.ElementAt(0).Duration)
            {
                case BarDuration.Day:
                {
                    // For daily bars, returns the indexes of the matching bars with the lowest low
                    // price and the highest high price. Those two may come in either order.
                    var range = bars.WhereAssigned().Where(filter.MatchesMove).MinMaxBy(DelegateCache.Instance.ReadLowPrice, DelegateCache.Instance.ReadHighPrice, false);
                    if (range.HasValue)
                    {
                        // The indexes are taken from the full bars sequence, not the filtered one.
                        var lowIndex = bars.IndexOf(range.Value.Item1);
                        var highIndex = bars.IndexOf(range.Value.Item2);
                        return (lowIndex, highIndex);
                    }
                    return (-1, -1);
                }
                case BarDuration.Week:
                {
                    var range = bars.WhereAssigned().Where(filter.MatchesMoveAlt).MinMaxBy(DelegateCache.Instance.ReadLowValue, DelegateCache.Instance.ReadHighValue, false);
                    if (range.HasValue)
                    {
                        var lowIndex = bars.IndexOf(range.Value.Item1);
                        var highIndex = bars.IndexOf(range.Value.Item2);
                        return (lowIndex, highIndex);
                    }
                    return (-1, -1);
                }
                // 只有一个
                case BarDuration.Month:
                {
                    // For monthly bars, the index is taken within the assigned bars only. It may
                    // differ from the index in bars when some bars are unassigned.
                    var index = bars.WhereAssigned().IndexOf(filter.IsSameDayAsMove);
                    return (index, index);
                }
                default: return (-1, -1);
            }
        }

        private bool IsInResult(IBar bar, PredictedTrueRangeResult result)
        {
            if (result is not null)
            {
                var dateTime = bar.StartTime;
                // The date check is implied by full equality. A match needs the exact DateTime,
                // including the time of day.
                if (dateTime.Date == result.StartDate.Date
                    && dateTime == result.StartDate)
                {
                    return true;
                }
                // A bar also matches on its end time, so a bar whose own stamp differs can
                // still match the result.
                dateTime = bar.EndTime;
                if (dateTime.Date == result.StartDate.Date
                    && dateTime == result.StartDate)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsSameDate(DateTime a, DateTime b)
        {
            return a.Date == b.Date
                && a == b;
        }

        private Binding CreateIndicatorBinding(ViewIndicator viewIndicator)
        {
            Binding binding = new(nameof(ViewIndicator.DisplayAsVisibility));
            binding.Converter = new BooleanToVisibilityConverter();
            binding.Mode = BindingMode.OneWay;
            binding.Source = viewIndicator;
            return binding;
        }

        private Binding CreateItemBinding(ViewIndicatorItem item)
        {
            // The path names a ViewIndicator property but binds to a ViewIndicatorItem. It
            // resolves by name at runtime on the item.
            Binding binding = new(nameof(ViewIndicator.DisplayAsVisibility));
            binding.Converter = new BooleanToVisibilityConverter();
            binding.Mode = BindingMode.OneWay;
            binding.Source = item;
            return binding;
        }

        private static TextBlock CreateTextBlock(string text, Action<TextBlock> action = null)
        {
            var textBlock = new TextBlock();
            textBlock.Text = text;
            textBlock.Style = ResourceLookup.GetPanelStyle();
            if (action is not null)
                action(textBlock);
            // Measuring now gives DesiredSize before layout, so callers can position the text
            // right away.
            textBlock.Measure(AnySize);
            return textBlock;
        }

        private Shape CreateTriangleMarker(double size)
        {
            PointCollection pointCollection = [];
            // An upward triangle in a size-by-size box, closed by repeating the apex.
            // RenderTransformOrigin at its center lets it rotate in place.
            pointCollection.Add(new Point(size / 2.0, 0.0));
            pointCollection.Add(new Point(size, size));
            pointCollection.Add(new Point(0.0, size));
            pointCollection.Add(new Point(size / 2.0, 0.0));
            Polygon polygon = new Polygon();
            polygon.Points = pointCollection;
            polygon.FillRule = FillRule.Nonzero;
            polygon.RenderTransformOrigin = new Point(0.5, 0.5);
            return polygon;
        }

        public override object GetItem(Point worldPoint)
        {
            if (RootCanvas is null)
                return null;
            try
            {
                // worldPoint is ignored. The element under the current mouse position on
                // RootCanvas is used, and only a PredictionRow data context is returned.
                var canvasPoint = Mouse.GetPosition(RootCanvas);
                var hitTestResult = VisualTreeHelper.HitTest(RootCanvas, canvasPoint);
                return ((hitTestResult?.VisualHit as FrameworkElement)?.DataContext) as PredictionRow;
            }
            catch (Exception ex)
            {
                // Hit-test errors are logged, and the call then returns null instead of throwing.
                ex.Log(Properties.Resources.MsgInPredictedTrueRangeSeries);
            }
            return null;
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
        }
    }
}
