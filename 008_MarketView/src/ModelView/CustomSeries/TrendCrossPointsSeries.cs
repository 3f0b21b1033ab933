/*
 * Draws small triangle markers where a base indicator line crosses one or two other visible
 * indicator lines in the same chart region. CreateUIElements exits early with an empty list when
 * any precondition fails. Otherwise it picks the other indicators named by
 * IndicatorToCrossAbbreviation1 and 2, reads each indicator's calculated values by
 * AbbreviationHash, and tests consecutive value pairs as line segments for intersection. Each
 * crossing is scaled to pixels through the base line series' axes and becomes an arrow Path.
 * Indicator items are matched to chart series by a series Name equal to the AbbreviationHash text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public class TrendCrossPointsSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        
        #region DependencyProperty: BaseLine

        /// <summary>
        /// Holds the indicator item whose line is tested against the others; its visibility, view
        /// indicator, calculated values and series all come from this item.
        /// </summary>
        public static readonly DependencyProperty BaseLineProperty =
            DependencyProperty.Register("BaseLine", typeof(ViewIndicatorItem), 
                typeof(TrendCrossPointsSeries),
                new FrameworkPropertyMetadata(new PropertyChangedCallback((d, e) => ((TrendCrossPointsSeries) d).OnBaseLineChanged(e))));

        internal ViewIndicatorItem BaseLine
        {
            get { return (ViewIndicatorItem) GetValue(BaseLineProperty); }
            set { SetValue(BaseLineProperty, value); }
        }

        private void OnBaseLineChanged(DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion

        #region DependencyProperty: IndicatorToCrossAbbreviation1

        public static readonly DependencyProperty IndicatorToCrossAbbreviation1Property =
            DependencyProperty.Register("IndicatorToCrossAbbreviation1", typeof(string), typeof(TrendCrossPointsSeries));

        public string IndicatorToCrossAbbreviation1
        {
            get { return (string) GetValue(IndicatorToCrossAbbreviation1Property); }
            set { SetValue(IndicatorToCrossAbbreviation1Property, value); }
        }

        #endregion

        #region DependencyProperty: IndicatorToCrossAbbreviation2

        public static readonly DependencyProperty IndicatorToCrossAbbreviation2Property =
            DependencyProperty.Register("IndicatorToCrossAbbreviation2", typeof(string), typeof(TrendCrossPointsSeries));

        public string IndicatorToCrossAbbreviation2
        {
            get { return (string) GetValue(IndicatorToCrossAbbreviation2Property); }
            set { SetValue(IndicatorToCrossAbbreviation2Property, value); }
        }

        #endregion
        
        /// <summary>
        /// Gap in pixels between a crossing point and the near edge of its arrow.
        /// </summary>
        private static readonly double OFFSET_Y = 5;

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            List<UIElement> elements = new List<UIElement>();
            // Returns nothing when neither abbreviation is set, or when BaseLine is null or
            // hidden.
            if ((string.IsNullOrWhiteSpace(IndicatorToCrossAbbreviation1)
                && string.IsNullOrWhiteSpace(IndicatorToCrossAbbreviation2))
                || !(BaseLine?.IsVisible ?? false))
            {
                return elements;
            }

            var baseViewIndicator = BaseLine?.GetViewIndicator();

            // The data context must be a ChartViewModel2 and the viewer must already hold series,
            // because both the values and the axes come from them.
            if (baseViewIndicator == null
                || !(this.DataContext as ChartViewModel2 is ChartViewModel2 categoryChart)
                || SeriesViewer.Series.Count == 0)
            {
                return elements;
            }

            List<ViewIndicatorItem> otherViewIndicatorItems = new List<ViewIndicatorItem>();

            // Candidates are every visible indicator item from indicators that share the base
            // indicator's region; FirstOrDefault below takes the first match when several share an
            // abbreviation.
            var relevantIndicatorItems = categoryChart.Indicators
                .Where(q => q.Region == baseViewIndicator.Region)
                .SelectMany(q => q.IndicatorItems)
                .Where(q => q.IsVisible)
                .ToList();
            
            // Each crossover slot counts only when its flag is on in the base view indicator and a
            // matching item exists, so zero, one or two lines are tested.
            if (baseViewIndicator.ShowTrendCrossOver1)
            {
                var viewIndicator1 = relevantIndicatorItems
                    .FirstOrDefault(q => q.BaseAbbreviation == IndicatorToCrossAbbreviation1);

                if (viewIndicator1 != null)
                {
                    otherViewIndicatorItems.Add(viewIndicator1);
                }
            }
            
            if (baseViewIndicator.ShowTrendCrossOver2)
            {
                var viewIndicator2 = relevantIndicatorItems.FirstOrDefault(q => q.BaseAbbreviation == IndicatorToCrossAbbreviation2);

                if (viewIndicator2 != null)
                {
                    otherViewIndicatorItems.Add(viewIndicator2);
                }
            }

            if (otherViewIndicatorItems.IsNone())
            {
                return elements;
            }
            
            // The base values are looked up once and reused for every other line.
            var caculatedBaseValues = categoryChart.CalculatedValuesByColumn[BaseLine.AbbreviationHash];
            if (caculatedBaseValues == null)
            {
                return elements;
            }
            
            // This looked-up brush fills the arrows, while the base line's own colour is used for
            // their outline.
            var brush = ResourceLookup.GetBorderBrush();

            var baseLineSeries = GetLineSeriesFromLineViewItem(BaseLine);

            if (baseLineSeries == null)
            {
                return elements;
            }

            var categoryAxis = baseLineSeries.XAxis;
            var valueAxis = baseLineSeries.YAxis;

            if (categoryAxis == null || valueAxis == null)
            {
                return elements;
            }

            // Built once from the current window rectangle and viewport, so all markers in this
            // pass are scaled for the same zoom and scroll.
            var scalerParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, false);

            var baseLineBrush = GetSeriesBrushOrDefault(baseLineSeries);

            for (int i = 0; i < otherViewIndicatorItems.Count; i++)
            {
                var otherSeries = GetLineSeriesFromLineViewItem(otherViewIndicatorItems[i]);

                var calculatedOtherValues = categoryChart.CalculatedValuesByColumn[otherViewIndicatorItems[i].AbbreviationHash];

                if (calculatedOtherValues == null)
                {
                    continue;
                }
                
                // The previous index and values are seeded from index 0, so the loop starts at 1
                // and tests each segment from one index to the next. With three values each,
                // segments 0→1 and 1→2 are tested.
                int previousIndex = 0;

                var otherValueLast = calculatedOtherValues[0].NumericValue;
                var baseValueLast = caculatedBaseValues[0].NumericValue;

                Point baseValueLastPoint = default(Point);
                Point baseValuePoint = default(Point);
                Point otherValueLastPoint = default(Point);
                Point otherValuePoint = default(Point);

                var baseCount = caculatedBaseValues.Count;
                var otherCount = calculatedOtherValues.Count;

                var totalCount = Math.Min(baseCount, otherCount);
                    
                // Runs to the shorter of the two value lists, so the longer one's extra entries
                // are not tested.
                for (int seriesIndex = 1; seriesIndex < totalCount; seriesIndex++)
                {
                    // Points use the category index as X and the raw value as Y, so intersection
                    // happens in data space before any scaling.
                    var baseValue = caculatedBaseValues[seriesIndex].NumericValue;

                    baseValueLastPoint.SetValue(previousIndex, baseValueLast);
                    baseValuePoint.SetValue(seriesIndex, baseValue);

                    var otherValue = calculatedOtherValues[seriesIndex].NumericValue;
                    otherValueLastPoint.SetValue(previousIndex, otherValueLast);
                    otherValuePoint.SetValue(seriesIndex, otherValue);

                    if (GeometryHelper.LineIntersectsLine(baseValueLastPoint, baseValuePoint, otherValueLastPoint,
                        otherValuePoint, out var interactionPoint))
                    {
                        if (interactionPoint.HasValue)
                        {
                            // Compares the two lines at the start of the segment: a base that
                            // starts below the other line crossed upward and gets an upward arrow,
                            // otherwise a downward one.
                            bool isUpTrend = baseValueLastPoint.Y < otherValueLastPoint.Y;
                            // The intersection X is moved half a category before scaling, so a
                            // crossing at index 3.2 is scaled as 3.7.
                            var targetXValue = categoryAxis.GetScaledValue(interactionPoint.Value.X + 0.5, scalerParams);
                            var targetYValue = valueAxis.GetScaledValue(interactionPoint.Value.Y, scalerParams);

                            // A crossing whose scaled position is not a number produces no marker.
                            if (!double.IsNaN(targetXValue) && !double.IsNaN(targetYValue))
                            {
                                elements.Add(CreateArrowElement(targetXValue, targetYValue, !isUpTrend, baseLineBrush, brush));
                            }
                        }
                    }

                    // Moves the segment start forward so the next pass tests from this index
                    // onward.
                    previousIndex = seriesIndex;
                    baseValueLast = baseValue;
                    otherValueLast = otherValue;
                }
            }

            return elements;
        }

        /// <summary>
        /// Finds the first viewer series named with the item's hash text; a series of another type
        /// yields null.
        /// </summary>
        private LineSeries GetLineSeriesFromLineViewItem(ViewIndicatorItem viewIndicatorItem)
        {
            return (SeriesViewer.Series.FirstOrDefault(q => q.Name == viewIndicatorItem.AbbreviationHash.ToString()) as LineSeries);
        }

        private SolidColorBrush GetSeriesBrushOrDefault(Series series)
        {
            // Falls back to white when the series is null or its brush is not a solid colour.
            return (series?.Brush as SolidColorBrush) ?? Brushes.White;
        }

        /// <summary>
        /// Builds a 10 by 10 triangle from the "triangleRoundGeometry" application resource, turned
        /// 180 degrees about a point just below centre when isDown is true.
        /// </summary>
        private UIElement CreateArrowElement(double x, double y, bool isDown, Brush borderBrush, Brush backgroundBrush)
        {
            Path p = new Path();
            p.StrokeThickness = 0.8;
            p.Stroke = borderBrush;
            p.Fill = backgroundBrush;

            p.Height = 10;
            p.Width = 10;
            p.SnapsToDevicePixels = true;
            p.RenderTransformOrigin = new Point(0.5, 0.55);
            p.Data = Geometry.Parse((string) Application.Current.Resources["triangleRoundGeometry"]);
            p.Opacity = 0.4;

            RotateTransform flipXTransform = new RotateTransform();
            flipXTransform.Angle = isDown ? 180d : 0d;
            p.RenderTransform = flipXTransform;

            var result = p;
            // Centres the arrow on x. An upward arrow sits below y and a downward one above it:
            // for y = 100, Top is 105 when up and 100 − 10 − 5 = 85 when down.
            result.SetValue(Canvas.LeftProperty, x - result.Width / 2);

            if (!isDown)
            {
                result.SetValue(Canvas.TopProperty, y + OFFSET_Y);
            }
            else
            {
                result.SetValue(Canvas.TopProperty, y - result.Height - OFFSET_Y);
            }

            return result;
        }

        /// <summary>
        /// Reports no data item for any world point.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }

        /// <summary>
        /// Adds nothing of its own and passes every property update to the base class.
        /// </summary>
        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
        }
    }
}
