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
        private (float min, float max) ComputeExtremes(ChartViewModel2 a)
        {
            // Only the last 100 bars of the history and future bars combined are scanned, so older
            // bars never widen the range. Union drops bars that appear in both lists.
            var bars = a.HistoryViewBars.WhereAssigned().Union(a.FutureViewBars.WhereAssigned()).ToList();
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
        /// second is the largest Y. Only bars whose slot overlaps [y0, y1] in X are counted.
        /// Blocking rects then widen the span.
        /// </summary>
        private (double lo, double hi) ComputeSpan(IEnumerable<IBar> bars, double y0, double y1, IList<Rect> blocking = null)
        {
            var t = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, XAxis.IsInverted);
            var t2 = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, yAxis.IsInverted);
            // Pixel width of one category step. It lets a bar whose left edge sits just before y0
            // still count.
            var iv = XAxis.GetScaledValue(1.0, t);
            // top starts at the viewport bottom and lo at zero, so with no matching bar the span
            // is inverted (top greater than lo).
            var top = Viewport.Bottom;
            var lo = 0.0;
            // The loop walks from the newest bar back. Once a bar's slot ends left of y0, no
            // earlier bar can overlap, so it stops.
            for (var i = bars.Count() - 1; i >= 0; i--)
            {
                var bar = bars.ElementAt(i);
                if (bar is null)
                    continue;
                var num3 = XAxis.GetScaledValue(i, t);
                if (num3 + iv < y0)
                    break;
                if (num3 > y1)
                    continue;
                // NaN levels are skipped, so a bar with only one predicted side still adds that
                // side.
                if (!float.IsNaN(bar.PHigh ?? float.NaN))
                    top = Math.Min(top, yAxis.GetScaledValue(bar.PHigh.Value, t2));
                if (!float.IsNaN(bar.PLow ?? float.NaN))
                    lo = Math.Max(lo, yAxis.GetScaledValue(bar.PLow.Value, t2));
            }
            if (blocking.IsAny())
            {
                for (var i = 0; i < blocking.Count(); i++)
                {
                    var d = top;
                    var rect = blocking[i];
                    top = Math.Min(d, rect.Top);
                    var d2 = lo;
                    rect = blocking[i];
                    lo = Math.Max(d2, rect.Bottom);
                }
            }
            return (top, lo);
        }

        private FrameworkElement CreateIndicatorMarker(ChartViewModel2 a, double Height, double b, double c, string text)
        {
            // Throws KeyNotFoundException if text has no entry in indicatorItems.
            var viewIndicatorItem = indicatorItems[text];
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
            var styleSetters = GetLineSetters(a, style, viewIndicatorItem.AbbreviationHash);
            // The line starts at X = Height and runs to X = b, at height c. For example, Height 10
            // and b 60 give a 50-pixel line from 10 to 60.
            var line = CreateLine(Height, c, b - Height, styleSetters);
            var null3 = line.SetBinding(UIElement.VisibilityProperty, CreateItemBinding(viewIndicatorItem));
            return line;
        }

        private SetterBaseCollection GetLineSetters(ChartViewModel2 a, Style b, long c)
        {
            var line = a.ChartModel.GetLineByHash(c);
            var colorText = line?.Style ?? "";
            // A blank indicator color falls back to the series style. Otherwise the color text is
            // parsed into its own setters.
            if (string.IsNullOrWhiteSpace(colorText))
                return b.Setters;
            return StyleExtensions.ParseSetters(line.Style);
        }

        private FrameworkElement CreateLegendItem(string text, double a, bool isLeft = true)
        {
            var formatter = new BoldableLabelFormatter();
            formatter.FontSize = a;
            formatter.IsBold = isLeft;
            var chartBackgroundColor_ = (DataContext as ChartViewModel2).ChartBackgroundColorResolved;
            // The chart background color with 30% opacity keeps the label faint against the chart.
            // This throws if the color string can't be parsed.
            formatter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(chartBackgroundColor_)).WithOpacity(0.3);
            return CreateTextBlock(text, formatter.ApplyBoldableStyle);
        }

        private FrameworkElement CreateLine(double a, double b, double c, SetterBaseCollection d)
        {
            var line = new Line
            {
                X1 = a,
                X2 = a + c,
                Y1 = b,
                Y2 = b
            };
            var lineE = line;
            // With null setters the line has no stroke and stays invisible.
            if (d is not null)
            {
                lineE.Stroke = StyleExtensions.GetStyleBrush<SolidColorBrush>(d, Infragistics.Controls.Charts.Series.BrushProperty);
                lineE.StrokeThickness = StyleExtensions.GetStyleDouble(d, Infragistics.Controls.Charts.Series.ThicknessProperty);
                lineE.Opacity = StyleExtensions.GetStyleDouble(d, UIElement.OpacityProperty);
                lineE.StrokeDashArray = StyleExtensions.GetStyleDoubleCollection(d, Infragistics.Controls.Charts.Series.DashArrayProperty);
                if (ApplicationContext.Instance.HighlightPredictive)
                    lineE.Effect = ResourceLookup.GetShadowEffect();
            }
            return lineE;
        }

        private IEnumerable<UIElement> GenerateVisuals(IEnumerable<IBar> bars, ViewIndicator a, PredictedTrueRangeResult predictedTrueRangeResult_)
        {
            // The iterator is lazy, so the visuals are built only when the caller enumerates them.
            return new PredictedTrueRangeElementsIterator(-2)
            {
                Owner = this,
                Bars = bars,
                Indicator = a,
                Result = predictedTrueRangeResult_
            };
        }

        // 返回：Bars 在 bars 中的开始和结束索引
        private (int index, int max) GetMoveIndexRange(IEnumerable<IBar> bars, PredictedTrueRangeMove predictedTrueRangeResult_)
        {
            var filter = new MoveFilter();
            filter.Series = this;
            filter.Move = predictedTrueRangeResult_;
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
                        var item = bars.IndexOf(range.Value.Item1);
                        var item2 = bars.IndexOf(range.Value.Item2);
                        return (item, item2);
                    }
                    return (-1, -1);
                }
                case BarDuration.Week:
                {
                    var range = bars.WhereAssigned().Where(filter.MatchesMoveAlt).MinMaxBy(DelegateCache.Instance.ReadLowValue, DelegateCache.Instance.ReadHighValue, false);
                    if (range.HasValue)
                    {
                        var item = bars.IndexOf(range.Value.Item1);
                        var item2 = bars.IndexOf(range.Value.Item2);
                        return (item, item2);
                    }
                    return (-1, -1);
                }
                // 只有一个
                case BarDuration.Month:
                {
                    // For monthly bars, the index is taken within the assigned bars only. It may
                    // differ from the index in bars when some bars are unassigned.
                    var num5 = bars.WhereAssigned().IndexOf(filter.IsSameDayAsMove);
                    return (num5, num5);
                }
                default: return (-1, -1);
            }
        }

        private bool IsInResult(IBar bar, PredictedTrueRangeResult predictedTrueRangeResult_)
        {
            if (predictedTrueRangeResult_ is not null)
            {
                var dateTime = bar.StartTime;
                // The date check is implied by full equality. A match needs the exact DateTime,
                // including the time of day.
                if (dateTime.Date == predictedTrueRangeResult_.StartDate.Date
                    && dateTime == predictedTrueRangeResult_.StartDate)
                {
                    return true;
                }
                // A bar also matches on its end time, so a bar whose own stamp differs can
                // still match the result.
                dateTime = bar.EndTime;
                if (dateTime.Date == predictedTrueRangeResult_.StartDate.Date
                    && dateTime == predictedTrueRangeResult_.StartDate)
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

        private Binding CreateIndicatorBinding(ViewIndicator a)
        {
            Binding binding = new(nameof(ViewIndicator.DisplayAsVisibility));
            binding.Converter = new BooleanToVisibilityConverter();
            binding.Mode = BindingMode.OneWay;
            binding.Source = a;
            return binding;
        }

        private Binding CreateItemBinding(ViewIndicatorItem a)
        {
            // The path names a ViewIndicator property but binds to a ViewIndicatorItem. It
            // resolves by name at runtime on the item.
            Binding binding = new(nameof(ViewIndicator.DisplayAsVisibility));
            binding.Converter = new BooleanToVisibilityConverter();
            binding.Mode = BindingMode.OneWay;
            binding.Source = a;
            return binding;
        }

        private static TextBlock CreateTextBlock(string text, Action<TextBlock> action = null)
        {
            var textBlock = new TextBlock();
            textBlock.Text = text;
            textBlock.Style = ResourceLookup.GetPanelStyle();
            var a = textBlock;
            if (action is not null)
                action(a);
            // Measuring now gives DesiredSize before layout, so callers can position the text
            // right away.
            a.Measure(AnySize);
            return a;
        }

        private Shape CreateTriangleMarker(double a)
        {
            PointCollection pointCollection = [];
            // An upward triangle in a side-a box, closed by repeating the apex.
            // RenderTransformOrigin at its center lets it rotate in place.
            pointCollection.Add(new Point(a / 2.0, 0.0));
            pointCollection.Add(new Point(a, a));
            pointCollection.Add(new Point(0.0, a));
            pointCollection.Add(new Point(a / 2.0, 0.0));
            PointCollection points = pointCollection;
            Polygon polygon = new Polygon();
            polygon.Points = points;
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
                var hitTestResult_ = VisualTreeHelper.HitTest(RootCanvas, canvasPoint);
                return ((hitTestResult_?.VisualHit as FrameworkElement)?.DataContext) as PredictionRow;
            }
            catch (Exception a)
            {
                // Hit-test errors are logged, and the call then returns null instead of throwing.
                a.Log(Properties.Resources.MsgInPredictedTrueRangeSeries);
            }
            return null;
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
        }
    }
}
