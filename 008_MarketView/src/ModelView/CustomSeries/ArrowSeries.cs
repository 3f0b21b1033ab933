/*
 * Draws a chart series of small arrows, one per category, on an Infragistics chart.
 * CreateUIElements reads ComputedValueHolder items from ItemsSource, maps each item's index and
 * NumericValue to pixel coordinates through the two axes, and passes each position to CreateArrow
 * with the sign of the item's UpDownKey extra value. CreateArrow builds a filled polygon offset
 * from that point, colored with UpBrush or DownBrush, and rotates it half a turn for the down
 * case. Items with a NaN value or no UpDownKey entry get no arrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

using Infragistics.Controls.Charts;

using ModelView.CustomSeries;
using ModelView.Models;

namespace ModelView.CustomSeries
{
    public class ArrowSeries : CustomHorizontalAnchoredCategorySeriesBase
    {

        /// <summary>
        /// Extra-value key read from each item; a negative value selects UpBrush and an upward
        /// arrow below the point, any other value selects DownBrush and a downward arrow above it.
        /// </summary>
        public const string UpDownKey = "UpDownKey";

        /// <summary>
        /// The default brush in the metadata is one instance, used by every series that has no
        /// UpBrush of its own.
        /// </summary>
        public static readonly DependencyProperty UpBrushProperty =
            DependencyProperty.Register("UpBrush", typeof(Brush), typeof(ArrowSeries), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public static readonly DependencyProperty DownBrushProperty =
            DependencyProperty.Register("DownBrush", typeof(Brush), typeof(ArrowSeries), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public ArrowSeries() { }
        public Brush UpBrush
        {
            get
            {
                return (Brush)this.GetValue(ArrowSeries.UpBrushProperty);
            }
            set
            {
                this.SetValue(ArrowSeries.UpBrushProperty, value);
            }
        }

        public Brush DownBrush
        {
            get
            {
                return (Brush)this.GetValue(ArrowSeries.DownBrushProperty);
            }
            set
            {
                this.SetValue(ArrowSeries.DownBrushProperty, value);
            }
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var xAxis = this.XAxis;
            var yAxis = this.YAxis;

            // ItemsSource must already be a sequence of ComputedValueHolder; any other source, or
            // none, yields no elements.
            IEnumerable<ComputedValueHolder> values = this.ItemsSource as IEnumerable<ComputedValueHolder>;

            if (values is null)
                yield break;

            // Drawing waits until the y axis exists and its viewer is loaded, and until the x axis
            // has at least one category.
            if (yAxis == null || !yAxis.SeriesViewer.IsLoaded)
            {
                yield break;
            }

            if (xAxis == null || xAxis.ItemsCount == 0)
            {
                yield break;
            }

            var xParams = new ScalerParams(this.SeriesViewer.ActualWindowRect, this.Viewport, xAxis.IsInverted);
            var yParams = new ScalerParams(this.SeriesViewer.ActualWindowRect, this.Viewport, yAxis.IsInverted);

            // The loop index is also the category index, so the position of an item in ItemsSource
            // decides its slot on the x axis.
            for (int i = 0; i < values.Count(); i++)
            {
                var item = values.ElementAt(i);

                if (float.IsNaN(item.NumericValue))
                    continue;

                if (!item.HasExtraValue(UpDownKey))
                    continue;

                // Adding 0.5 centers the arrow in its category slot: item 2 is placed at 2.5,
                // midway between the slot edges 2 and 3.
                var x = xAxis.GetScaledValue(i + 0.5f, xParams);
                var y = yAxis.GetScaledValue(item.NumericValue, yParams);

                yield return CreateArrow(x, y, item.GetExtraValue<float>(UpDownKey) < 0);
            }
        }

        /// <summary>
        /// Creates the arrow polygon that represents one data item.
        /// </summary>
        /// <param name="xCenter">The horizontal center of the arrow.</param>
        /// <param name="y">The vertical position of the data item.</param>
        /// <param name="up">Indicates whether the arrow points up below the item or down above it.</param>
        /// <returns>The polygon which will be used to represent one data item.</returns>
        private UIElement CreateArrow(double xCenter, double y, bool up)
        {
            // Pixel sizes: the tip sits 20 below the point, and the head base at 35, 8 to each
            // side, because the integer halves give 16 / 2 = 8 and 0 / 2 = 0. With a width of zero
            // the body points fall on the center line, so only the triangular head has area.
            var arrowCenterDistance = 20;
            var arrowHeadHeight = 15;
            var arrowBodyWidth = 0;
            var arrowBodyHeight = 16;
            var arrowHeight = 20;

            var polygon = new Polygon
            {
                StrokeDashArray = this.DashArray,
                Stroke = this.Outline,
                StrokeThickness = 0,
                Fill = up ? this.UpBrush : this.DownBrush,
                Opacity = this.Opacity,
                Points = new PointCollection
                {
                    new Point(xCenter, y + arrowCenterDistance),
                    new Point(xCenter + arrowBodyHeight / 2, y + arrowCenterDistance + arrowHeadHeight),
                    new Point(xCenter + arrowBodyWidth / 2, y + arrowCenterDistance + arrowHeadHeight),
                    new Point(xCenter + arrowBodyWidth / 2, y + arrowCenterDistance + arrowHeight),
                    new Point(xCenter - arrowBodyWidth / 2, y + arrowCenterDistance + arrowHeight),
                    new Point(xCenter - arrowBodyWidth / 2, y + arrowCenterDistance + arrowHeadHeight),
                    new Point(xCenter - arrowBodyHeight / 2, y + arrowCenterDistance + arrowHeadHeight),
                    new Point(xCenter, y + arrowCenterDistance)
                }
            };

            // Rotating 180 degrees about the data point moves the tip from y + 20 to y - 20,
            // flipping the arrow to point down from above the item.
            if (!up)
            {
                polygon.RenderTransform = new RotateTransform(180, xCenter, y);
            }

            return polygon;
        }

        /// <summary>
        /// No world point maps to a data item in this series; every call returns null.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }
    }
}
