/*
 * Draws a coloured band through each price bar's min and max points on a category chart, filling
 * the space between neighbouring bars with polygons. CreateUIElements sorts the bars by time
 * stamp, places each one at the centre of its category slot with GetInterval and classifies it
 * with GetStatus. It asks BicolorShadingSeries.GetAreaToColor for the polygons joining each bar to
 * its neighbours. PopulateAreasToDraw scales those polygons to screen coordinates and queues them
 * with their levels, and CreatePolygon turns each queued entry into a filled shape using the three
 * brush properties.
 */
using Infragistics;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public class LighthouseShadingSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// The three colours a bar can take; GetStatus maps a bar's numeric value to one of them
        /// and GetColorFromColorSeries maps it to a brush.
        /// </summary>
        enum ShadingLevel
        {
            Yellow,
            Green,
            Red
        }


        /// <summary>
        /// Each change to this brush calls SchedulePropertyUpdated on the series; the yellow and
        /// red brushes below register the same callback.
        /// </summary>
        public static readonly DependencyProperty GreenBrushProperty =
            DependencyProperty.Register(
                nameof(GreenBrush),
                typeof(SolidColorBrush),
                typeof(LighthouseShadingSeries),
                new PropertyMetadata((d, e) =>
                {
                    d.SchedulePropertyUpdated();
                }));

        public static readonly DependencyProperty YellowBrushProperty =
            DependencyProperty.Register(
                nameof(YellowBrush),
                typeof(Brush),
                typeof(LighthouseShadingSeries),
                new PropertyMetadata((d, e) =>
                {
                    d.SchedulePropertyUpdated();
                }));

        public static readonly DependencyProperty RedBrushProperty =
            DependencyProperty.Register(
                nameof(RedBrush),
                typeof(Brush),
                typeof(LighthouseShadingSeries),
                new PropertyMetadata((d, e) =>
                {
                    d.SchedulePropertyUpdated();
                }));

        public LighthouseShadingSeries()
        {
        }

        public SolidColorBrush GreenBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(GreenBrushProperty);
            }
            set
            {
                SetValue(GreenBrushProperty, value);
            }
        }

        public SolidColorBrush YellowBrush
        {
            get { return (SolidColorBrush)GetValue(YellowBrushProperty); }
            set { SetValue(YellowBrushProperty, value); }
        }

        public SolidColorBrush RedBrush
        {
            get { return (SolidColorBrush)GetValue(RedBrushProperty); }
            set { SetValue(RedBrushProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Pixel snapping and aliased edges make adjacent polygons meet on whole pixels without
            // anti-aliased edges.
            RootCanvas.SnapsToDevicePixels = true;
            RenderOptions.SetEdgeMode(RootCanvas, EdgeMode.Aliased);
        }

        /// <summary>
        /// Returns null for every point, so no data item is reported under the pointer.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }

        /// <summary>
        /// This is an iterator, so none of the work below runs until the chart enumerates the
        /// result; if any check in the condition fails, it yields no elements.
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var data = ItemsSource as IEnumerable<PriceBar>;

            if (data != null && YAxis != null && YAxis.ActualMaximumValue.IsReal())
            {
                // lista di discord di color series, polypoints e il colore loro
                // che usiamo per dipingere, inizilizzato vuota
                List<(ShadingLevel, ShadingLevel, List<Point> points)> areasToDraw = new();

                // prendiamo i parametri di scala per convertire le coordinate
                // delle aree in coordinate a schermo
                var scalerParamsX = new ScalerParams(
                    SeriesViewer.WindowRect,
                    Viewport,
                    XAxis.IsInverted);
                // Both scaler parameter sets share the window rectangle and viewport and differ
                // only in the axis inversion flag; they are built once and reused for every point.
                var scalerParamsY = new ScalerParams(
                    SeriesViewer.WindowRect,
                    Viewport,
                    YAxis.IsInverted);

                // Sorting by time stamp makes the list index match the left-to-right order; the x
                // position of a bar comes from this index, not from its time stamp.
                var dataOrdered = data.OrderBy(item => item.TimeStamp).ToList();

                for (int i = 0; i < dataOrdered.Count; i++)
                {
                    // prendiamo i punti del minimo e del massimo
                    (var minPoint, var maxPoint) = GetInterval(dataOrdered, i);

                    // calcolo il colore di 'questa' barra
                    ShadingLevel curColorSeries = GetStatus(dataOrdered[i].PMax.NumericValue);

                    // With three bars, i = 0 only joins bar 0 to bar 1, i = 1 handles both gaps
                    // around bar 1 and i = 2 only joins bar 1 to bar 2. Each gap is passed to
                    // GetAreaToColor twice, once from each side, giving four calls in all.
                    if (i > 0)
                    {
                        // intervallo tra la precedente e 'questa'
                        (var minPointPrev, var maxPointPrev) = GetInterval(dataOrdered, i - 1);
                        ShadingLevel prevColorSeries = GetStatus(dataOrdered[i - 1].PMax.NumericValue);

                        var prevCurrentAreaToColor = BicolorShadingSeries.GetAreaToColor(minPointPrev, minPoint, maxPointPrev, maxPoint, true);
                        // The entry queued here carries the current level as its level and the
                        // previous bar's level as its previous level, so CreatePolygon can blend
                        // the two.
                        PopulateAreasToDraw(areasToDraw, prevCurrentAreaToColor, curColorSeries, prevColorSeries, scalerParamsX, scalerParamsY);
                    }

                    if (i < dataOrdered.Count - 1)
                    {
                        // intervallo tra 'questa' e la successiva
                        (var minPointNext, var maxPointNext) = GetInterval(dataOrdered, i + 1);
                        var currentNextAreaToColor = BicolorShadingSeries.GetAreaToColor(minPoint, minPointNext, maxPoint, maxPointNext, false);

                        // Passing the current level twice gives this area a solid fill in this
                        // bar's colour.
                        PopulateAreasToDraw(areasToDraw, currentNextAreaToColor, curColorSeries, curColorSeries, scalerParamsX, scalerParamsY);
                    }
                }

                // Polygons are yielded in the order they were queued, so later areas are drawn
                // over earlier ones where they overlap.
                foreach ((ShadingLevel level, ShadingLevel previousLevel, List<Point> points) in areasToDraw)
                    yield return CreatePolygon(points, level, previousLevel);
            }
        }

        private UIElement CreatePolygon(List<Point> points, ShadingLevel level, ShadingLevel previousLevel)
        {
            Brush fill;
            if (level == previousLevel)
                fill = GetColorFromColorSeries(level);
            else
                fill = new LinearGradientBrush(
                    GetColorFromColorSeries(previousLevel).Color,
                    GetColorFromColorSeries(level).Color,
                    0d);

            var polygon = new Polygon();
            polygon.Points = new PointCollection(points);
            polygon.SetBinding(Polygon.ClipProperty, this.AreaClipBinding());
            polygon.Fill = fill;
            polygon.StrokeThickness = 0d;
            // The stroke uses the same brush as the fill and has zero thickness.
            polygon.Stroke = fill;
            polygon.Opacity = Opacity;
            return polygon;
        }

        private SolidColorBrush GetColorFromColorSeries(ShadingLevel statevalue)
        {
            return statevalue switch
            {
                ShadingLevel.Yellow => YellowBrush,
                ShadingLevel.Green => GreenBrush,
                ShadingLevel.Red => RedBrush,
                _ => GreenBrush,
            };
        }

        private void PopulateAreasToDraw(
            List<(ShadingLevel, ShadingLevel, List<Point> points)> areasToDraw,
            List<List<Point>> currentPreviousAreaToColor,
            ShadingLevel level,
            ShadingLevel previousLevel,
            ScalerParams scalerParamsX,
            ScalerParams scalerParamsY)
        {
            // If GetAreaToColor returned nothing for this pair of bars, nothing is queued.
            if (LinqHelper.IsAny(currentPreviousAreaToColor))
            {
                foreach (List<Point> item in currentPreviousAreaToColor)
                {
                    // Points arrive in world units, with x in category slots and y in data values;
                    // each axis converts its coordinate to pixels.
                    var poly = item
                        .Select(point => new Point(
                            XAxis.GetScaledValue(point.X, scalerParamsX),
                            YAxis.GetScaledValue(point.Y, scalerParamsY)))
                        .ToList();

                    areasToDraw.Add((level, previousLevel, poly));
                }
            }
        }

        private ShadingLevel GetStatus(float value)
        {
            // Uses exact float equality: 1 gives yellow, -1 gives green, and every other value,
            // including 0 and NaN, gives red.
            return value == 1f
                ? ShadingLevel.Yellow
                : value == -1f
                    ? ShadingLevel.Green
                    : ShadingLevel.Red;
        }

        private (Point pmin, Point pmax) GetInterval(List<PriceBar> gvhs, int j)
        {
            // The x value j + 0.5 centres bar j in its slot, so j = 2 gives x = 2.5. Both y values
            // are read from the bar's PMax entries and parsed with 0 passed as the fallback.
            return (
                new Point(j + 0.5, StringHelper.To<double>(gvhs[j].PMax["PointMin"], 0d)),
                new Point(j + 0.5, StringHelper.To<double>(gvhs[j].PMax["PointMax"], 0d)));
        }
    }
}
