/*
 * Shades the band between the lowest and highest of three per-bar values (AMin, PMin and AMax) and
 * colors each stretch by which of AMin and AMax lies on top. CreateUIElements sorts the PriceBar
 * items by TimeStamp, classifies each bar with GetCross and walks consecutive pairs; where the
 * ordering of the three values changes between two bars, it samples linear interpolations to find
 * where the ordering flips. DrawCross turns each stretch into a ShadingPoint in pixel coordinates.
 * AdjustColorTransitions then rewrites the kinds of strips that differ from a neighbour, and every
 * strip is yielded as a filled Polygon whose brush depends on SmoothTransitions.
 */
using Infragistics.Controls.Charts;
using MarketView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    /// <summary>
    ///     TripleCrossShadingSeries
    /// </summary>
    public class TripleCrossShadingSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// Backing fields registered in the static constructor. Whichever brush GetColor picks is
        /// cast to SolidColorBrush, so gradient or image brushes assigned here throw when the
        /// series renders.
        /// </summary>
        public static readonly DependencyProperty NegativeBrushProperty;
        public static readonly DependencyProperty PositiveBruBrushProperty;
        public static readonly DependencyProperty NeutralBrushProperty;
        public static readonly DependencyProperty SmoothTransitionsProperty;

        public TripleCrossShadingSeries()
        {

        }

        #region Constructor

        /// <summary>
        ///     Initializes static members of the <see cref="TripleCrossShadingSeries" /> class. 
        /// </summary>
        static TripleCrossShadingSeries()
        {
            NegativeBrushProperty = DependencyProperty.Register("NegativeBrush", typeof(Brush),
                typeof(TripleCrossShadingSeries), new PropertyMetadata(Brushes.Red));
            PositiveBruBrushProperty = DependencyProperty.Register("PositiveBrush", typeof(Brush),
                typeof(TripleCrossShadingSeries), new PropertyMetadata(Brushes.Green));
            NeutralBrushProperty = DependencyProperty.Register("NeutralBrush", typeof(Brush),
                typeof(TripleCrossShadingSeries), new PropertyMetadata(Brushes.Black));
            SmoothTransitionsProperty = DependencyProperty.Register("SmoothTransitions", typeof(bool),
                typeof(TripleCrossShadingSeries), new PropertyMetadata(true));
        }
        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the brush used for negative segments.
        /// </summary>
        public Brush NegativeBrush
        {
            get { return (Brush)GetValue(NegativeBrushProperty); }
            set { SetValue(NegativeBrushProperty, value); }
        }

        public Brush PositiveBrush
        {
            get { return (Brush)GetValue(PositiveBruBrushProperty); }
            set { SetValue(PositiveBruBrushProperty, value); }
        }

        public Brush NeutralBrush
        {
            get { return (Brush)GetValue(NeutralBrushProperty); }
            set { SetValue(NeutralBrushProperty, value); }
        }

        public bool SmoothTransitions
        {
            get => (bool)GetValue(SmoothTransitionsProperty);
            set => SetValue(SmoothTransitionsProperty, value);
        }

        #endregion
        /// <summary>
        /// Pixel snapping and aliased edges keep the borders between adjacent strips sharp instead
        /// of anti-aliased into faint seams.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RootCanvas.SnapsToDevicePixels = true;
            RenderOptions.SetEdgeMode(RootCanvas, EdgeMode.Aliased);
        }

        /// <summary>
        /// None is produced when fewer than two of the three values are finite; DrawCross discards
        /// strips of that kind.
        /// </summary>
        private enum SegmentKind
        {
            None,
            Negative,
            Positive,
            Neutral
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // Any ItemsSource that is not an IEnumerable of PriceBar yields no elements at all.
            var bars = ItemsSource as IEnumerable<PriceBar>;
            if (bars == null)
                yield break;
            var xParams = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
            var yParams = new ScalerParams(SeriesViewer.WindowRect, Viewport, YAxis.IsInverted);
            // The loop starts at 1 because each strip joins a pair of bars, so a source with fewer
            // than two bars produces nothing.
            var crosses = bars.OrderBy(m => m.TimeStamp).ToList();
            var elements = new List<ShadingPoint>();
            for (var index = 1; index < crosses.Count; index++)
            {
                var prev = crosses[index - 1];
                var cur = crosses[index];
                var prevResult = GetCross(prev);
                var curResult = GetCross(cur);
                // Each strip covers one category width centred on the later bar. For index 1 it
                // runs from 0.5 to 1.5, with the earlier bar's values on the left edge and the
                // later bar's on the right.
                var xLower = index - 0.5;
                var xUpper = index + 0.5;
                // see if the order of the values changes between the two bars
                if (prevResult.Item1 != curResult.Item1)
                {
                    // implement the line segment subdivision here
                    // read the original data.
                    double prevAmax = prev.AMax.NumericValue;
                    double prevPmin = prev.PMin.NumericValue;
                    double prevAMin = prev.AMin.NumericValue;

                    var deltaAmax = cur.AMax.NumericValue - prevAmax;
                    var deltaPmin = cur.PMin.NumericValue - prevPmin;
                    var deltaAmin = cur.AMin.NumericValue - prevAMin;
                    const int subDivisions = 10;
                    var prevX = xLower;
                    // Nine interior samples at steps of 0.1 category units interpolate all three
                    // values linearly. A flip is placed at the first sample after it happens, and
                    // two flips inside one 0.1 step collapse into a single change.
                    for (var subdivision = 1; subdivision < subDivisions; subdivision++)
                    {
                        var delta = (1.0 * subdivision) / subDivisions;
                        var newXpos = xLower + delta;
                        var newCross = GetCross(prevAMin + delta * deltaAmin,
                            prevPmin + delta * deltaPmin, prevAmax + delta * deltaAmax);
                        // A new signature closes the current strip at this sample with the old
                        // kind, and the next strip starts here from the sampled values.
                        if (prevResult.Item1 != newCross.Item1)
                        {
                            DrawCross(elements, prevResult.Item2,
                                prevX, newXpos,
                                prevResult.Item3, prevResult.Item4,
                                newCross.Item3, newCross.Item4,
                                xParams, yParams);
                            prevResult = newCross;
                            prevX = newXpos;
                        }
                    }
                    // The remainder up to xUpper takes the later bar's kind. If no sample showed a
                    // change, prevX is still xLower and this strip covers the whole width.
                    DrawCross(elements, curResult.Item2,
                        prevX, xUpper,
                        prevResult.Item3, prevResult.Item4, curResult.Item3, curResult.Item4,
                        xParams, yParams);
                }
                else
                {
                    // The ordering did not change, so one strip spans the full width with the
                    // later bar's kind.
                    DrawCross(elements, curResult.Item2,
                        xLower, xUpper,
                        prevResult.Item3, prevResult.Item4, curResult.Item3, curResult.Item4,
                        xParams, yParams);
                }
            }
            if (elements.Count == 0) yield break;
            // Kinds are adjusted before any brush is built, because the brushes below read the
            // adjusted kinds.
            AdjustColorTransitions(elements);
            // The same kind at both ends gives a gradient of one color, so the first strip is
            // effectively solid.
            var brush = GetColor(elements[0], elements[0]);
            yield return CreateRegionElement(elements[0], brush);

            for (var index = 1; index < elements.Count; index++)
            {
                if (SmoothTransitions)
                {
                    // The fill fades from the previous strip's color into this strip's color,
                    // which softens the boundary between differing kinds.
                    brush = GetColor(elements[index - 1], elements[index]);
                }
                else
                {
                    brush = GetColor(elements[index], elements[index]);
                }
                yield return CreateRegionElement(elements[index], brush);
            }
        }
        /// <summary>
        /// Changes kinds in place while scanning interior strips. The first and last strips are
        /// never the current element, and every edit skips the following index, so the strip that
        /// was just changed is not examined again as current.
        /// </summary>
        private void AdjustColorTransitions(List<ShadingPoint> elements)
        {
            // loop through, looking for single column with the wrong color
            var index = 1;
            while (index < elements.Count - 1)
            {
                var prev = elements[index - 1];
                var current = elements[index];
                var next = elements[index + 1];
                if (current.Kind != prev.Kind || current.Kind != next.Kind)
                {

                if (SmoothTransitions)
                {
                    // With smooth transitions, a strip narrower than 8 pixels takes its left
                    // neighbour's kind. For example, Positive, Neutral 5 px wide, Positive becomes
                    // three Positive strips.
                    if (current.RightX - current.LeftX < 8)
                    {
                        current.Kind = prev.Kind;
                        index++;
                    }

                }
                else
                {
                    // Without smooth transitions, the current kind is copied onto the next strip
                    // whenever the current strip differs from either neighbour.
                    next.Kind = current.Kind;
                    index++;
                }

                }
                index++;
            }
        }
        /// <summary>
        /// The four corners run left-bottom, right-bottom, right-top, left-top, so the outline
        /// closes without crossing itself.
        /// </summary>
        private Polygon CreateRegionElement(ShadingPoint strip, Brush fill)
        {
            var polygon = new Polygon();
            // create the points of the polygon
            var points = new PointCollection();
            points.Add(new Point(strip.LeftX, strip.LeftBottom));
            points.Add(new Point(strip.RightX, strip.RightBottom));
            points.Add(new Point(strip.RightX, strip.RightTop));
            points.Add(new Point(strip.LeftX, strip.LeftTop));
            polygon.Points = points;
            // The polygon inherits the series' own z-order; the transparent, zero-thickness stroke
            // means only the fill is visible.
            Canvas.SetZIndex(polygon, Canvas.GetZIndex(this));
            polygon.Stroke = Brushes.Transparent;
            polygon.StrokeThickness = 0;
            polygon.Fill = fill;
            return polygon;
        }

        private Brush GetColor(ShadingPoint previous, ShadingPoint current)
        {
            // to support a smooth transition, we mix the two colors together.
            var previousColor = GetColor(previous.Kind);
            var currentColor = GetColor(current.Kind);

            // An angle of 0 gives a horizontal gradient across the polygon's bounds, from the left
            // (previous) color to the right (current) color.
            return new LinearGradientBrush(previousColor, currentColor, 0);
        }

        private void DrawCross(List<ShadingPoint> elements, SegmentKind aReciprocalState,
            double xLow, double xHigh,
            double prevLow, double prevHigh, double curLow, double curHigh,
            ScalerParams xParams, ScalerParams yParams)
        {
            if (aReciprocalState == SegmentKind.None) return;

            // With smooth transitions, the left edge moves 0.05 pixels left so that neighbouring
            // strips overlap slightly rather than touching.
            var xLow1 = XAxis.GetScaledValue(xLow, xParams) - (SmoothTransitions ? 0.05 : 0);
            var xHigh1 = XAxis.GetScaledValue(xHigh, xParams);

            // The left edge uses the earlier low/high pair and the right edge the later pair, so
            // the band's outer edges are straight lines between them.
            var yHigh1 = YAxis.GetScaledValue(prevHigh, yParams);
            var yHigh2 = YAxis.GetScaledValue(curHigh, yParams);

            var yLow1 = YAxis.GetScaledValue(prevLow, yParams);
            var yLow2 = YAxis.GetScaledValue(curLow, yParams);

            // The six scaled coordinates are tested with double.IsNaN through the IsAny helper,
            // and the strip is dropped when the helper reports a match.
            if (new[] { xLow1, xHigh1, yHigh1, yHigh2, yLow1, yLow2 }.IsAny(double.IsNaN)) return;

            elements.Add(new ShadingPoint
            {
                Kind = aReciprocalState,
                LeftX = xLow1,
                RightX = xHigh1,
                LeftBottom = yHigh1,
                RightBottom = yHigh2,
                LeftTop = yLow1,
                RightTop = yLow2
            });
        }
        private (string, SegmentKind, double, double, double) GetCross(PriceBar bar)
        {
            return GetCross(bar.AMin.NumericValue, bar.PMin.NumericValue, bar.AMax.NumericValue);
        }
        /// <summary>
        /// Returns the ordering signature, the kind and the low, high and mid values. NaN and
        /// infinite inputs are filtered out before sorting, so only finite values can be low, high
        /// or mid.
        /// </summary>
        private (string, SegmentKind, double, double, double) GetCross(double am, double pm, double amax)
        {
            var orderedDoubles = new[] { am, amax, pm }.Where(m => !double.IsNaN(m) && !double.IsInfinity(m))
                .OrderBy(m => m).ToList();
            // Low and high require at least two finite values and mid requires three. With one
            // finite value, low and high are NaN, and the result is None with signature "Unknown".
            var low = orderedDoubles.Count > 1 ? orderedDoubles[0] : double.NaN;
            var high = orderedDoubles.Count > 1 ? orderedDoubles[orderedDoubles.Count - 1] : double.NaN;
            var mid = orderedDoubles.Count > 2 ? orderedDoubles[1] : double.NaN;
            var reciprocalState = SegmentKind.None;
            var signature = "Unknown";
            // low value exists
            if (!double.IsNaN(low))
                // High value exists
                if (!double.IsNaN(high))
                {
                    reciprocalState = GetCrossState(am, amax, low, high);
                    signature = GetAStringFormatted(am, pm, amax, low, high, mid);
                }
            return (signature, reciprocalState, low, high, mid);
        }
        /// <summary>
        /// Negative means AMin is lowest and AMax highest, for example AMin 1, PMin 2, AMax 3.
        /// Positive is the reverse, for example AMin 3, AMax 1. Any other ordering, including ties
        /// such as AMin = AMax = 2 with PMin 1, is Neutral.
        /// </summary>
        private static SegmentKind GetCrossState(double am, double amax, double low, double high)
        {
            if ((low == am) && (high == amax))
            {
                return SegmentKind.Negative;
            }
            else if ((low == amax) && (high == am))
            {
                return SegmentKind.Positive;
            }
            return SegmentKind.Neutral;
        }
        /// <summary>
        /// Labels low, high and mid in that order by the input each matches, checked as am, then
        /// pm, then amax, so ties resolve to am. For AMin 1, PMin 2, AMax 3 the result is
        /// "lowhighmid"; a missing mid adds "Unknown".
        /// </summary>
        private static string GetAStringFormatted(double am, double pm, double amax, double low, double high, double mid)
        {
            return String.Concat(GetAStringDouble(low), GetAStringDouble(high), GetAStringDouble(mid));

            string GetAStringDouble(double aStatusValue)
            {
                if (!double.IsNaN(aStatusValue))
                {
                    if (aStatusValue == am)
                        return "low";
                    else if (aStatusValue == pm)
                        return "mid";
                    else if (aStatusValue == amax)
                        return "high";
                    else
                        return "Unknown";
                }

                return "Unknown";
            }
        }

        /// <summary>
        /// No data item is reported for any point.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }
        /// <summary>
        /// A null brush or one that is not a SolidColorBrush makes this cast throw.
        /// </summary>
        private Color GetColor(SegmentKind a)
        {
            return ((SolidColorBrush)(a == SegmentKind.Negative ? NegativeBrush :
                a == SegmentKind.Positive ? PositiveBrush :
                    NeutralBrush)).Color;
        }

        /// <summary>
        /// One strip in pixel coordinates. Kind is mutable because AdjustColorTransitions rewrites
        /// it after the strips are built.
        /// </summary>
        private sealed class ShadingPoint
        {
            public SegmentKind Kind { get; set; }
            public double LeftX { get; set; }

            public double RightX { get; set; }

            public double LeftBottom { get; set; }

            public double RightBottom { get; set; }

            public double LeftTop { get; set; }

            public double RightTop { get; set; }
        }
    }
}
