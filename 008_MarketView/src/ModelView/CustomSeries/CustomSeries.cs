/*
 * Draws a chart series as one horizontal dash per data point on the series canvas, built on the
 * Infragistics anchored category series. The base class redraws whenever a dependency property,
 * the size, the viewport or the window changes. Each redraw asks the subclass for elements through
 * CreateUIElements, drops null results, clears the canvas and adds the new elements. The base
 * class also computes axis ranges from the raw values when the items are a float array or
 * ComputedValueHolder items. DashSeries supplies the elements by sorting the holders by timestamp
 * and placing a rectangle in each category slot at the value's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ModelView.Models;

using Infragistics.Controls.Charts;
using System.Windows.Shapes;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public abstract class CustomHorizontalAnchoredCategorySeriesBase : HorizontalAnchoredCategorySeries
    {
        #region Constructors
        public CustomHorizontalAnchoredCategorySeriesBase()
        {
            // Any dependency property change or resize triggers a full redraw without animation.
            DependencyPropertyChanged += (object s, DependencyPropertyChangedEventArgs e) => { RenderSeries(false); };
            SizeChanged += (object s, SizeChangedEventArgs e) => { RenderSeries(false); };
        }
        #endregion

        #region Protected Methods

        protected override void RenderSeriesOverride(bool animate)
        {
            base.RenderSeriesOverride(animate);
            if (XCanvas == null) return;

            var viewport = ViewportRect;
            // Drawing needs a nonzero viewport, both axes and a viewer. If any is missing, the
            // method returns before clearing, so the canvas keeps its previous children.
            if (viewport.IsSizeZero() || XCanvas == null || XAxis == null || YAxis == null || SeriesViewer == null) return;
            // The list is built in full before the canvas is cleared, so the subclass's element
            // generator has finished before any existing child is removed.
            var elements = CreateUIElements().WhereAssigned().ToList();

            //Clearing out the series canvas.
            XCanvas.Children.Clear();

            foreach (var e in elements)
                XCanvas.Children.Add(e);

        }

        /// <summary>
        /// The default draws nothing. Subclasses yield elements, and the caller filters out null
        /// entries.
        /// </summary>
        protected virtual IEnumerable<UIElement> CreateUIElements()
        {
            return Enumerable.Empty<UIElement>();
        }

        protected override void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect)
        {
            base.ViewportRectChangedOverride(oldViewportRect, newViewportRect);
            RenderSeries(false);
        }

        protected override void WindowRectChangedOverride(Rect oldWindowRect, Rect newWindowRect)
        {
            base.WindowRectChangedOverride(oldWindowRect, newWindowRect);
            RenderSeries(false);
        }

        #endregion

        protected override AxisRange GetRange(Axis axis)
        {
            // Values come from a float array, or from the NumericValue of each non-null
            // ComputedValueHolder. Any other source falls back to the base range.
            IEnumerable<float> values = ItemsSource as float[];
            if (values == null)
            {
                var holders = ItemsSource as IEnumerable<ComputedValueHolder>;
                if (holders != null)
                    values = holders.WhereAssigned().Select(a => a.NumericValue);
            }

            if (values == null)
                return  base.GetRange(axis);

            if (axis == XAxis || axis == YAxis)
            {
                // The same min and max serve both axes. With no values the loop never runs, and
                // the range goes from float.MaxValue to float.MinValue.
                float min = float.MaxValue, max = float.MinValue;
                foreach (var v in values)
                {
                    min = Math.Min(min, v);
                    max = Math.Max(max, v);
                }

                return new AxisRange(min, max);
            }

            return base.GetRange(axis);
        }
    }

    public class DashSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public DashSeries()
            : base()
        {
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var items = ItemsSource as IEnumerable<ComputedValueHolder>;
            if (items == null) yield break;

            ScalerParams xParams = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, XAxis.IsInverted);
            ScalerParams yParams = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, YAxis.IsInverted);

            // This is the width of one category slot in pixels, taken as the scaled distance
            // between positions 0 and 1.
            var slotWidth = XAxis.GetScaledValue(1, xParams) - XAxis.GetScaledValue(0, yParams);

            int index = -1;
            // Null items sort first. The index counts every item, skipped ones included, so each
            // drawn point keeps its own slot. For three items where the second has no value, the
            // third still draws at index 2.
            foreach (var e in items.OrderBy(a => a?.TimeStamp))
            {
                index++;
                if (e == null || e.Value == null || float.IsNaN(e.NumericValue)) continue;
                float reading = e.NumericValue;

                double x = XAxis.GetScaledValue(index, xParams);
                double y = YAxis.GetScaledValue(reading, yParams);
                // Values that cannot be scaled are pinned to the canvas top at 0 rather than
                // dropped.
                if (y.IsNaN() || y.IsInfinite() || y.IsNegativeInfinite())
                    y = 0;

                var rect = new System.Windows.Shapes.Rectangle();

                rect.Effect = this.Effect;
                rect.Fill = Stroke;
                rect.StrokeThickness = StrokeThickness;
                // The height equals the stroke thickness, so the dash is a bar as thick as the
                // series stroke and one slot wide.
                rect.Height = StrokeThickness;
                rect.RadiusX = 0;
                rect.RadiusY = 0;
                rect.Width = slotWidth;
                rect.Opacity = Opacity;
                rect.StrokeDashArray = StrokeDashArray;

                // Centers the dash in its slot: the slot's left edge plus half the slot width,
                // minus half the dash's width.
                rect.SetValue(Canvas.LeftProperty, x + slotWidth / 2d - rect.Width / 2d);
                rect.SetValue(Canvas.TopProperty, y);

                yield return rect;
            }
        }

        #region GetItem(Point worldPoint)
        /// <summary>
        /// This returns no item for any point, so hit testing yields no data item on this series.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }
        #endregion
    }
}
