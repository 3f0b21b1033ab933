/*
 * Draws a band between two values read from each price bar, colored by which of the two is larger
 * at each bar. Bars are sorted by timestamp and placed at category centers. For each bar, the code
 * builds a polygon from the previous midpoint to the bar and another from the bar to the next
 * midpoint, splitting each into two triangles where the two value lines cross. The polygons are
 * scaled to screen space with the axes' scaler parameters and stored with a pair of color slots.
 * Each is then emitted as a polygon with a solid or gradient fill, masked by a tiled square
 * pattern.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using Infragistics.Controls.Charts;
using System.Windows.Controls;
using MarketView;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public class BicolorShadingSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public static readonly DependencyProperty Color1BrushProperty = DependencyProperty.Register("Color1Brush", typeof(SolidColorBrush), typeof(BicolorShadingSeries), new PropertyMetadata(new SolidColorBrush()));
        public static readonly DependencyProperty Color2BrushProperty = DependencyProperty.Register("Color2Brush", typeof(Brush), typeof(BicolorShadingSeries), new PropertyMetadata(new SolidColorBrush()));
        /// <summary>
        /// Keys passed to GetExtraValue on each bar's PMax to read the first and second compared
        /// values.
        /// </summary>
        public static string SERIES1_ID = "PMaxGround";
        public static string SERIES2_ID = "PMaxBuildingHeight";

        public SolidColorBrush Color1Brush
        {
            get { return (SolidColorBrush)GetValue(Color1BrushProperty); }
            set { SetValue(Color1BrushProperty, value); }
        }

        public SolidColorBrush Color2Brush
        {
            get { return (SolidColorBrush)GetValue(Color2BrushProperty); }
            set { SetValue(Color2BrushProperty, value); }
        }

        /// <summary>
        /// Aliased edges and pixel snapping keep the many abutting polygons from showing
        /// anti-aliased seams where they meet.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.Content.SnapsToDevicePixels = true;
            RenderOptions.SetEdgeMode(this.Content, EdgeMode.Aliased);
        }

        /// <summary>
        /// Lookups of a world point on this series never resolve to a bar.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var numericYAxis = YAxis as NumericYAxis;

            // Nothing is drawn unless the source is a sequence of PriceBar and the Y axis is
            // numeric with a ValueMargin above zero. A null axis or a null or non-positive margin
            // also ends the method here.
            if (!(ItemsSource is IEnumerable<PriceBar> items) || numericYAxis?.ValueMargin is not > 0) yield break;

            var areaPointsCollection = new List<(ColorSlot, ColorSlot, List<Point>)>();

            var xParams = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
            var yParams = new ScalerParams(SeriesViewer.WindowRect, Viewport, numericYAxis.IsInverted);

            // Sorting by TimeStamp makes the list index match left-to-right position, because X
            // coordinates come from the index rather than from the bar's time.
            var copied = items.OrderBy(a => a.TimeStamp).ToList();

            for (int i = 0; i < copied.Count; i++)
            {
                var (series1Point, series2Point) = GetPlottingPoints(copied, i);

                var color = GetItemColor(series1Point.Y, series2Point.Y);
                // Only meaningful when i > 0, where it is overwritten before use.
                var previousColor = (ColorSlot)default;

                // The half segment arriving at bar i from its midpoint with bar i-1 gets a
                // gradient from the previous bar's slot to this bar's slot, or a solid fill when
                // both slots are equal. For example, i = 2 covers x 2.0 to 2.5.
                if (i > 0)
                {
                    var (previousSeries1Point, previousSeries2Point) = GetPlottingPoints(copied, i - 1);
                    previousColor = GetItemColor(previousSeries1Point.Y, previousSeries2Point.Y);

                    var rightAreaColors = GetAreaToColor(previousSeries1Point, series1Point, previousSeries2Point, series2Point, true);
                    AddSeriesColor(areaPointsCollection, rightAreaColors, color, previousColor, xParams, yParams);
                }

                // The half segment leaving bar i toward its midpoint with bar i+1 uses this bar's
                // slot alone. The first bar has no incoming half and the last bar has no outgoing
                // half.
                if (i < copied.Count - 1)
                {
                    var (nextSeries1Point, nextSeries2Point) = GetPlottingPoints(copied, i + 1);

                    var rightAreaColors = GetAreaToColor(series1Point, nextSeries1Point, series2Point, nextSeries2Point, false);
                    AddSeriesColor(areaPointsCollection, rightAreaColors, color, color, xParams, yParams);
                }
            }

            foreach (var (color, secondColor, points) in areaPointsCollection)
            {
                yield return CreateColoredPathOutline(points, color, secondColor);
            }
        }

        /// <summary>
        /// Takes one segment of each series between two neighboring bars and returns polygons
        /// covering its second half (rightPart) or its first half, cut at the segments' midpoints.
        /// For example, bars at x 0.5 and 1.5 give halves 0.5 to 1.0 and 1.0 to 1.5.
        /// </summary>
        public static List<List<Point>> GetAreaToColor(Point series1Point1, Point series1Point2, Point series2Point1, Point series2Point2, bool rightPart)
        {
            var middlePoint1 = GetMiddlePoint(series1Point1, series1Point2, rightPart);
            var middlePoint2 = GetMiddlePoint(series2Point1, series2Point2, rightPart);

            return rightPart
                ? GetTwoQuadrilateral(middlePoint1, middlePoint2, series1Point2, series2Point2)
                : GetTwoQuadrilateral(series1Point1, series2Point1, middlePoint1, middlePoint2);
        }

        /// <summary>
        /// Returns one quadrilateral, with vertices ordered around its outline (start1, start2,
        /// end2, end1), when GeometryHelper reports no crossing. On a crossing it returns two
        /// triangles meeting at the crossing point, so neither shape is a self-intersecting bow
        /// tie.
        /// </summary>
        private static List<List<Point>> GetTwoQuadrilateral(Point series1Start, Point series2Start, Point series1End, Point series2End)
        {
            Point? intersection;

            var areIntersecting = GeometryHelper.LineIntersectsLine(series1Start, series1End, series2Start, series2End, out intersection);
            if (areIntersecting)
            {
                List<Point> firstTriangle = new List<Point>();
                firstTriangle.Add(series1Start);
                firstTriangle.Add(intersection.Value);
                firstTriangle.Add(series2Start);

                List<Point> secondTriangle = new List<Point>();
                secondTriangle.Add(intersection.Value);
                secondTriangle.Add(series2End);
                secondTriangle.Add(series1End);

                List<List<Point>> pointsList = new List<List<Point>>();
                pointsList.Add(firstTriangle);
                pointsList.Add(secondTriangle);

                return pointsList;
            }
            else
            {
                List<Point> points = new List<Point>();
                points.Add(series1Start);
                points.Add(series2Start);
                points.Add(series2End);
                points.Add(series1End);

                List<List<Point>> pointsList = new List<List<Point>>();
                pointsList.Add(points);
                return pointsList;
            }
        }

        private static Point GetMiddlePoint(Point first, Point second, bool rightPart)
        {
            return new Point((first.X + second.X) / 2, (first.Y + second.Y) / 2);
        }

        /// <summary>
        /// Ties go to Color1: values 30 and 30 give Color1, while 29 and 30 give Color2.
        /// </summary>
        private ColorSlot GetItemColor(double series1Value, double series2Value)
        {
            return series1Value >= series2Value
                ? ColorSlot.Color1
                : ColorSlot.Color2;
        }

        /// <summary>
        /// Places a bar at x = index + 0.5, the center of its category, so bar 0 sits at 0.5. Both
        /// points share that X and differ only in Y.
        /// </summary>
        private (Point, Point) GetPlottingPoints(List<PriceBar> items, int index)
        {
            return (new Point(index + 0.5, (items[index].PMax.GetExtraValue<float>(SERIES1_ID))),
                new Point(index + 0.5, (items[index].PMax.GetExtraValue<float>(SERIES2_ID))));
        }

        /// <summary>
        /// Records which brush a region uses, so the brush itself is looked up only when the shape
        /// is built.
        /// </summary>
        private enum ColorSlot
        {
            Color1,
            Color2
        }

        /// <summary>
        /// Converts each polygon from world to screen coordinates and records it with its two
        /// slots. When IsAny reports no polygons, nothing is added.
        /// </summary>
        private void AddSeriesColor(List<(ColorSlot, ColorSlot, List<Point>)> areas, List<List<Point>> polygons, ColorSlot color, ColorSlot secondColor, ScalerParams xParams, ScalerParams yParams)
        {
            if (polygons.IsAny())
            {
                foreach (var polygon in polygons)
                {
                    var points = polygon.Select((point, index) => {
                        Point scaledPointCenter = new Point();

                        var scaledX = XAxis.GetScaledValue(point.X, xParams);

                        // The first two vertices are shifted 0.05 to the left after scaling. For a
                        // quadrilateral these are the two start points, so each polygon reaches
                        // slightly back over the edge of the one before it.
                        var offset = index > 1 ? 0:0.05;
                        scaledPointCenter.X = scaledX - offset;
                        scaledPointCenter.Y = YAxis.GetScaledValue(point.Y, yParams);

                        return scaledPointCenter;

                    }).ToList();

                    areas.Add((color, secondColor, points));
                }
            }
        }

        /// <summary>
        /// Uses the slot's brush when both slots match. Otherwise it builds a horizontal gradient
        /// (angle 0) from secondColor at the left to color at the right.
        /// </summary>
        private UIElement CreateColoredPathOutline(List<Point> points, ColorSlot color, ColorSlot secondColor)
        {
            Brush fill = color == secondColor 
                ? GetBrushFromItem(color)
                : new LinearGradientBrush(GetBrushFromItem(secondColor).Color, GetBrushFromItem(color).Color, 0);

            var path = new Path()
            {
                Data = new RectangleGeometry(new Rect(0, 0, 8, 8)),
                Fill = fill,
                StrokeThickness = 1.5,
                Stroke = new SolidColorBrush(Colors.Gray)
            };

            // The 8x8 square with a gray outline, drawn in the same fill, is tiled at an absolute
            // 8-pixel spacing and used as the polygon's opacity mask. As a result, the polygon's
            // visibility follows that pattern's alpha across its area.
            var canvas = new Canvas();

            canvas.Children.Add(path);

            Brush brush = new VisualBrush()
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, 8, 8),
                ViewportUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(0, 0, 8, 8),
                ViewboxUnits = BrushMappingMode.Absolute,
                Visual = canvas
            };

            var polygon = new Polygon()
            {
                Points = new PointCollection(points),
                IsHitTestVisible = this.IsHitTestVisible,
                Fill = fill,
                StrokeThickness = 0,
                OpacityMask = brush,
                Opacity = this.Opacity
            };

            return polygon;
        }

        /// <summary>
        /// Reads the brush property when the shape is built, so polygons that already exist keep
        /// the brush they were given.
        /// </summary>
        private SolidColorBrush GetBrushFromItem(ColorSlot item)
        {
            return item == ColorSlot.Color1
                ? Color1Brush
                : Color2Brush;
        }
    }
}
