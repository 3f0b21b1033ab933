using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;
using ModelView.Models;
using Shared;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// The swing levels of a swing-high (upper) or swing-low (lower) indicator: each level is drawn
    /// from its swing bar over the confirmation zone (the bars that confirm it), with a marker at the
    /// swing point.
    /// </summary>
    public class SwingSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public static readonly DependencyProperty NumberOfConfirmationZonesProperty =
            DependencyProperty.Register(nameof(NumberOfConfirmationZones), typeof(int), typeof(SwingSeries), new PropertyMetadata(3));

        public static readonly DependencyProperty PointStyleProperty =
            DependencyProperty.Register(nameof(PointStyle), typeof(PointStyleOptions), typeof(SwingSeries), new PropertyMetadata(PointStyleOptions.Spot));

        public int NumberOfConfirmationZones
        {
            get => (int)GetValue(NumberOfConfirmationZonesProperty);
            set => SetValue(NumberOfConfirmationZonesProperty, value);
        }

        public PointStyleOptions PointStyle
        {
            get => (PointStyleOptions)GetValue(PointStyleProperty);
            set => SetValue(PointStyleProperty, value);
        }

        /// <summary>
        /// Lower for the series of a swing-low indicator, Upper otherwise.
        /// </summary>
        public AxisType AxisType => (DataContext as MarketView.IChartIndicator)?.GetViewIndicator()?.IsSwingLowerIndicator == true ? AxisType.Lower : AxisType.Upper;

        /// <summary>
        /// The bars after the last swing point that confirm it, and that swing point (null when the
        /// values hold none). Its previous point is the swing before it.
        /// </summary>
        internal IEnumerable<int> FindConfirmationSegments(IEnumerable<ComputedValueHolder> values, out SwingPoint swingPoint)
        {
            var levels = values.Select(v => v?.NumericValue ?? float.NaN).ToArray();
            var points = Enumerable.Range(0, levels.Length).Where(i => !float.IsNaN(levels[i])).ToList();
            swingPoint = null;
            if (points.Count == 0)
                return Enumerable.Empty<int>();

            var last = points[points.Count - 1];
            swingPoint = new SwingPoint
            {
                Index = last,
                OriginalIndex = last,
                Value = levels[last],
                PreviousHighLowIndex = points.Count > 1 ? points[points.Count - 2] : 0,
                OriginalValues = new[] { levels, new float[levels.Length], new float[levels.Length], levels },
            };
            return Enumerable.Range(last + 1, levels.Length - last - 1);
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var values = (ItemsSource as IEnumerable<ComputedValueHolder>)?.OrderBy(a => a?.TimeStamp).ToList();
            if (values == null)
                yield break;

            var xScaler = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, XAxis.IsInverted);
            var yScaler = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, YAxis.IsInverted);
            for (var index = 0; index < values.Count; index++)
            {
                var level = values[index]?.NumericValue ?? float.NaN;
                if (float.IsNaN(level))
                    continue;

                var x1 = XAxis.GetScaledValue(index, xScaler);
                var x2 = XAxis.GetScaledValue(index + NumberOfConfirmationZones, xScaler);
                var y = YAxis.GetScaledValue(level, yScaler);
                yield return new Line { X1 = x1, X2 = x2, Y1 = y, Y2 = y, Stroke = Stroke, StrokeThickness = StrokeThickness, StrokeDashArray = StrokeDashArray, Opacity = Opacity };

                if (PointStyle == PointStyleOptions.None)
                    continue;
                var size = StrokeThickness * 4;
                var marker = new Ellipse { Width = size, Height = size, Fill = Stroke, Opacity = Opacity };
                marker.SetValue(Canvas.LeftProperty, x1 - size / 2);
                marker.SetValue(Canvas.TopProperty, y - size / 2);
                yield return marker;
            }
        }

        public override object GetItem(Point worldPoint) => null;
    }
}
