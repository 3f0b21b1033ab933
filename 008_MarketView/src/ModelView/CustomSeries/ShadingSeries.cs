/*
 * Draws a chart series that shades the band between each price bar's PMax and AMax values, with
 * one brush where PMax is higher and another where AMax is higher. CreateUIElements sorts the bars
 * by TimeStamp and walks each neighbouring pair. It classifies both bars through
 * GetDataModelStatus and splits the span where the two lines cross. AddPolygon turns each piece
 * into rounded pixel coordinates and keeps it as a ShadeSegment, which CreatePolygonUiElement
 * turns into a four-point Polygon. PropertyUpdatedOverride redraws the series when one of the four
 * shade properties is reported as changed.
 */
using Infragistics.Controls.Charts;
using MarketView;
using ModelView;
using ModelView.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility.Helpers;
using TaldaDex;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Works from a list of PriceBar items, and shades only where a bar's PMax and AMax differ.
    /// </summary>
    public class ShadingSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        #region Dependency Properties

        /// <summary>
        /// Each of the four registrations gives a default value and passes every change, with its
        /// old and new value, to PropertyUpdated under the CLR property's name.
        /// </summary>
        public static readonly DependencyProperty PredictiveShadeBrushProperty = DependencyProperty.Register(nameof(PredictiveShadeBrush),
                                                                                                typeof(Brush),
                                                                                                typeof(ShadingSeries),
                                                                                                new PropertyMetadata(Brushes.CornflowerBlue,
                                                                                                (dependencyObject, e) => { ((ShadingSeries)dependencyObject).PropertyUpdated(nameof(PredictiveShadeBrush), e.OldValue, e.NewValue); }));

        public static readonly DependencyProperty IsPredictiveShadeVisibleProperty = DependencyProperty.Register(nameof(IsPredictiveShadeVisible),
                                                                                                typeof(bool),
                                                                                                typeof(ShadingSeries),
                                                                                                new PropertyMetadata(true,
                                                                                                (dependencyObject, e) => { ((ShadingSeries)dependencyObject).PropertyUpdated(nameof(IsPredictiveShadeVisible), e.OldValue, e.NewValue); }));

        /// <summary>
        /// Registered under the name of the ActuaShadeBrush property, so that name is the one
        /// PropertyUpdatedOverride compares against.
        /// </summary>
        public static readonly DependencyProperty ActualShadeBrushProperty = DependencyProperty.Register(nameof(ActuaShadeBrush),
                                                                                                typeof(Brush),
                                                                                                typeof(ShadingSeries),
                                                                                                new PropertyMetadata(Brushes.LightGreen,
                                                                                                (dependencyObject, e) => { ((ShadingSeries)dependencyObject).PropertyUpdated(nameof(ActuaShadeBrush), e.OldValue, e.NewValue); }));

        public static readonly DependencyProperty IsActualShadeVisibleProperty = DependencyProperty.Register(nameof(IsActualShadeVisible),
                                                                                                typeof(bool),
                                                                                                typeof(ShadingSeries),
                                                                                                new PropertyMetadata(true,
                                                                                                (dependencyObject, e) => { ((ShadingSeries)dependencyObject).PropertyUpdated(nameof(IsActualShadeVisible), e.OldValue, e.NewValue); }));

        #endregion Dependency Properties

        #region Properties

        public Brush PredictiveShadeBrush
        {
            get { return (Brush)GetValue(PredictiveShadeBrushProperty); }
            set { SetValue(PredictiveShadeBrushProperty, value); }
        }

        public bool IsPredictiveShadeVisible
        {
            get { return (bool)GetValue(IsPredictiveShadeVisibleProperty); }
            set { SetValue(IsPredictiveShadeVisibleProperty, value); }
        }

        public Brush ActuaShadeBrush
        {
            get { return (Brush)GetValue(ActualShadeBrushProperty); }
            set { SetValue(ActualShadeBrushProperty, value); }
        }

        public bool IsActualShadeVisible
        {
            get { return (bool)GetValue(IsActualShadeVisibleProperty); }
            set { SetValue(IsActualShadeVisibleProperty, value); }
        }

        #endregion Properties

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Clipping keeps polygons that reach past the plot area from drawing outside it.
            // Aliased edges stop anti-aliasing from leaving faint seams where neighbouring
            // polygons meet on whole-pixel edges.
            ClipToBounds = true;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // Any source that is not a sequence of PriceBar yields no elements. Because this is an
            // iterator, none of the work runs until the result is enumerated.
            if (!(ItemsSource is IEnumerable<PriceBar> measuredDataRows)) yield break;

            var viewerRect = SeriesViewer.ViewportRect;
            var canvasRect = ViewportRect;
            // Both axes share the same viewer and viewport rectangles and differ only in whether
            // their own axis is inverted.
            var xParams = new ScalerParams(viewerRect, canvasRect, XAxis.IsInverted);
            var yParams = new ScalerParams(viewerRect, canvasRect, YAxis.IsInverted);

            // Sorting by TimeStamp lets the list index act as the horizontal position. With fewer
            // than two rows the loop never runs and nothing is drawn.
            var orderedMeasuredDataRows = measuredDataRows.OrderBy(m => m.TimeStamp).ToList();
            var polygons = new List<ShadeSegment>();
            for (int i = 1; i <orderedMeasuredDataRows.Count; i++)
            {
                var lastDataModel = orderedMeasuredDataRows[i - 1];
                var currentDataModel = orderedMeasuredDataRows[i];

                // Each tuple holds the bar's kind, then the smaller, then the larger of its two
                // values. Despite the variable names, these are raw data values, not pixels.
                var (lastDataModelStatus, lastPMaxTranslated, lastAMaxTranslated) = GetDataModelStatus(lastDataModel);
                var (currentDataModelStatus, currentPMaxTranslated, currentAMaxTranslated) = GetDataModelStatus(currentDataModel);

                // Row i-1 is placed at i - 0.5 and row i at i + 0.5, so each row sits half a unit
                // to the right of its index. For example, i = 1 spans 0.5 to 1.5.
                var x = i - 0.5;
                var lastPMax = lastDataModel.PMax.NumericValue;
                var lastAMax = lastDataModel.AMax.NumericValue;

                Point? intersection = null;

                var predictedStart = new Point(x, lastPMax);

                var actualStart = new Point();
                actualStart.Y = lastAMax;
                actualStart.X = x;
                var nextPMax = currentDataModel.PMax.NumericValue;
                var nextAMax = currentDataModel.AMax.NumericValue;

                var actualEnd = new Point();
                actualEnd.Y = nextAMax;
                actualEnd.X = x + 1;

                var predictedEnd = new Point();
                predictedEnd.Y = nextPMax;
                predictedEnd.X = x + 1;

                // Tests whether the predicted line crosses the actual line
                // inside the interval. For example, with x = 0.5, last P = 10, A = 6 and next P =
                // 4, A = 8, the lines meet where 10 - 6t = 6 + 2t, so t = 0.5, giving the point
                // (1.0, 7).
                var intersects = GeometryHelper.LineIntersectsLine(predictedStart, predictedEnd, actualStart, actualEnd, out intersection);

                // On a crossing, the left piece keeps the last bar's kind and narrows from its
                // band to the crossing point. The right piece opens from that point to the current
                // bar's band with the current kind. In the example above, Predictive shading runs
                // from the 6–10 band to (1.0, 7), then Actual shading runs to the 4–8 band.
                if (intersects)
                {
                    AddPolygon(polygons, lastDataModelStatus, x, intersection.Value.X, lastPMaxTranslated, lastAMaxTranslated, intersection.Value.Y, intersection.Value.Y, xParams, yParams);
                    AddPolygon(polygons, currentDataModelStatus, intersection.Value.X, x + 1, intersection.Value.Y, intersection.Value.Y, currentPMaxTranslated, currentAMaxTranslated, xParams, yParams);
                }
                else
                {
                    // With no crossing, the whole span takes the current bar's kind. If the
                    // current bar has equal values, the span is skipped even when the last bar's
                    // values differed.
                    AddPolygon(polygons, currentDataModelStatus, x, x + 1, lastPMaxTranslated, lastAMaxTranslated, currentPMaxTranslated, currentAMaxTranslated, xParams, yParams);
                }
            }

            // The whole list is built before the first element is handed out.
            foreach (var segment in polygons) yield return CreatePolygonUiElement(segment);
        }

        private Polygon CreatePolygonUiElement(ShadeSegment segment)
        {
            var polygon = new Polygon();
            var points = new PointCollection();
            // Listing the points top-left, top-right, bottom-right, bottom-left traces the outline
            // without crossing itself. When both right points coincide, as at a crossing, the
            // shape becomes a triangle.
            points.Add(new Point(segment.LeftX, segment.LeftTopY));
            points.Add(new Point(segment.RightX, segment.RightTopY));
            points.Add(new Point(segment.RightX, segment.RightBottomY));
            points.Add(new Point(segment.LeftX, segment.LeftBottomY));
            polygon.Points = points;
            polygon.Stroke = segment.Kind == ShadeKind.Predictive ? PredictiveShadeBrush : ActuaShadeBrush;
            polygon.Fill = segment.Kind == ShadeKind.Predictive ? PredictiveShadeBrush : ActuaShadeBrush;
            polygon.StrokeThickness = 0;
            // The fill and stroke use the brush of the segment's kind. The opacity mask, picked by
            // kind, decides whether it shows, and a transparent mask hides the shape.
            polygon.OpacityMask = GetOpacity(segment.Kind);
            // Gives each polygon the series' own z-index, so the shading layers with the series
            // rather than above or below it.
            Canvas.SetZIndex(polygon, Canvas.GetZIndex(this));
            return polygon;
        }

        private void AddPolygon(List<ShadeSegment> polygons, ShadeKind p1Status, double x1, double x2, double y11, double y12, double y21, double y22, ScalerParams xRoundingParams, ScalerParams yRoundingParams)
        {
            // Bars whose two values are equal have kind None and produce no shading.
            if (p1Status == ShadeKind.None)
                return;

            // Only the left edge is moved 0.05 left of its rounded pixel, so it slightly overlaps
            // the right edge of the previous segment.
            var realx1 = GetRoundingValue(XAxis, x1, xRoundingParams) - 0.05;
            var realx2 = GetRoundingValue(XAxis, x2, xRoundingParams);
            var realy12 = GetRoundingValue(YAxis, y12, yRoundingParams);
            var realy22 = GetRoundingValue(YAxis, y22, yRoundingParams);
            var realy11 = GetRoundingValue(YAxis, y11, yRoundingParams);
            var realy21 = GetRoundingValue(YAxis, y21, yRoundingParams);

            // Drops the whole segment when the IsNaNOrZero helper flags any one of the six scaled
            // coordinates.
            if (new[] { realx1, realx2, realy12, realy22, realy11, realy21 }.IsAny(y => y.IsNaNOrZero()))
                return;

            // The top edge comes from the second and fourth values and the bottom edge from the
            // first and third. Callers pass the larger value as the second of each pair.
            polygons.Add(new ShadeSegment
            {
                Kind = p1Status,
                LeftX = realx1,
                RightX = realx2,
                LeftTopY = realy12,
                RightTopY = realy22,
                LeftBottomY = realy11,
                RightBottomY = realy21
            });
        }

        private (ShadeKind p1Status, double p1MaxActual, double p1MaxPredictive) GetDataModelStatus(PriceBar model)
        {
            var p1Max = model.PMax.NumericValue;
            var p1MaxActual = model.AMax.NumericValue;
            return GetDataModelStatus(p1Max, p1MaxActual);
        }

        /// <summary>
        /// Returns the kind together with the band's lower and upper values, whatever the tuple
        /// names say. For example, PMax 10 and AMax 6 give (Predictive, 6, 10), PMax 3 and AMax 7
        /// give (Actual, 3, 7), and 5 and 5 give (None, 5, 5).
        /// </summary>
        private (ShadeKind p1Status, double p1MaxActual, double p1MaxPredictive) GetDataModelStatus(double p1Max, double p1MaxActual)
        {
            double p1MaxPredictive = System.Math.Max(p1Max, p1MaxActual);
            double p1MaxActualMinMax = System.Math.Min(p1Max, p1MaxActual);

            ShadeKind p1Status = ShadeKind.None;

            if (p1Max > p1MaxActual)
                p1Status = ShadeKind.Predictive;
            else if (p1MaxActual > p1Max)
                p1Status = ShadeKind.Actual;

             return  (p1Status, p1MaxActualMinMax, p1MaxPredictive);
    }


    /// <summary>
    /// The axis position of value in whole pixels, so neighbouring polygons share their edges.
    /// </summary>
    private static double GetRoundingValue(Axis axis, double value, ScalerParams scalerParams)
    {
        // Rounding both edges of shared boundaries to the same pixel keeps adjacent polygons
        // meeting without gaps.
        return System.Math.Round(axis.GetScaledValue(value, scalerParams));
    }

    /// <summary>
    /// Pointer positions never resolve to a data item for this series.
    /// </summary>
    public override object GetItem(Point worldPoint)
        {
            return null;
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            // A change to any brush or visibility flag needs a redraw, because brushes and masks
            // are fixed on each polygon when it is created.
            if (propertyName == nameof(PredictiveShadeBrush) ||
                propertyName == nameof(IsPredictiveShadeVisible) ||
                propertyName == nameof(ActuaShadeBrush) ||
                propertyName == nameof(IsActualShadeVisible))
            {
                RenderSeries(false);
            }
        }

        /// <summary>
        /// The mask is the kind's own brush when that kind is visible, and Transparent otherwise. A
        /// hidden Actual segment falls through the Predictive test and also ends at Transparent.
        /// </summary>
        SolidColorBrush GetOpacity(ShadeKind dataModelStatus)
        {
            if (dataModelStatus == ShadeKind.Actual)
                if (IsActualShadeVisible)
                    return (SolidColorBrush)ActuaShadeBrush;        
            
            if (dataModelStatus == ShadeKind.Predictive)
                if (IsPredictiveShadeVisible)
                    return (SolidColorBrush)PredictiveShadeBrush;

            return Brushes.Transparent;
        }

        /// <summary>
        /// Holds one shaded piece in pixel coordinates. The top edge is built from the larger value
        /// of each bar and the bottom edge from the smaller.
        /// </summary>
        private sealed class ShadeSegment
        {
            public ShadeKind Kind;
            public double LeftX;
            public double RightX;
            public double LeftTopY;
            public double RightTopY;
            public double LeftBottomY;
            public double RightBottomY;
        }

        /// <summary>
        /// None marks a bar whose PMax and AMax are equal. Predictive marks PMax higher, and Actual
        /// marks AMax higher.
        /// </summary>
        enum ShadeKind
        {
            None,
            Predictive,
            Actual
        }
    }
}
