/*
 * Draws a chart series as a horizontal strip of coloured blocks, one per ItemsSource entry, with
 * each block tinted by the sign of the item's NumericValue. CreateUIElements and GetItem share the
 * same geometry. Both sort items by TimeStamp, give the n-th item the axis slot from n to n+1, and
 * take the strip's top and thickness from GetStrip. This means a block that is drawn and the box
 * that is hit-tested for it always line up. The Position property decides whether the strip runs
 * along the bottom or the top, or fills the plot area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;
using System.Windows.Media;
using ModelView.Models;

namespace ModelView.CustomSeries
{
    public class TriStateSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public TriStateSeries()
        {
        }

        #region Brush Dependency Property
        /// <summary>
        /// The default brush in the metadata is one instance shared by every series that leaves
        /// PositiveBrush unset.
        /// </summary>
        public static readonly DependencyProperty
	    PositiveBrushProperty = DependencyProperty.Register("PositiveBrush",
	    typeof(Brush), typeof(TriStateSeries),
	    new PropertyMetadata(new SolidColorBrush(Colors.Green)));
        public Brush PositiveBrush
        {
            get
            {
                return (Brush)GetValue(PositiveBrushProperty);
            }
            set
            {
                SetValue(PositiveBrushProperty, value);
            }
        }
        #endregion
        #region Brush Dependency Property
        public static readonly DependencyProperty
	    NegativeBrushProperty = DependencyProperty.Register("NegativeBrush",
	    typeof(Brush), typeof(TriStateSeries),
	    new PropertyMetadata(new SolidColorBrush(Colors.Red)));
        public Brush NegativeBrush
        {
            get
            {
                return (Brush)GetValue(NegativeBrushProperty);
            }
            set
            {
                SetValue(NegativeBrushProperty, value);
            }
        }
        #endregion
        #region Brush Dependency Property
        public static readonly DependencyProperty
	    NeutralBrushProperty = DependencyProperty.Register("NeutralBrush",
	    typeof(Brush), typeof(TriStateSeries),
	    new PropertyMetadata(new SolidColorBrush(Colors.Yellow)));
        public Brush NeutralBrush
        {
            get
            {
                return (Brush)GetValue(NeutralBrushProperty);
            }
            set
            {
                SetValue(NeutralBrushProperty, value);
            }
        }
        #endregion
        #region Position Dependency Property
        /// <summary>
        /// With Bottom as the default, the strip hugs the lower edge until Position is set.
        /// </summary>
        public static readonly DependencyProperty
	    PositionProperty = DependencyProperty.Register("Position",
	    typeof(TriStatePositionSimple), typeof(TriStateSeries),
	    new PropertyMetadata(TriStatePositionSimple.Bottom));
        public TriStatePositionSimple Position
        {
            get
            {
                return (TriStatePositionSimple)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Renames by plain substring replacement, so "NegativeBrush" becomes "NegativePosition"
        /// and "TriStatePositionSimple.Top" becomes ".Top". A null style throws
        /// NullReferenceException.
        /// </summary>
        public string ConvertStyleFromTriStatePositionToTriStateSimplePosition(string style)
        {
            return style.Replace("Brush", "Position").Replace("TriStatePositionSimple", "");
        }

        /// <summary>
        /// This is a lazy iterator, so the axis and canvas sizes are read only when the rectangles
        /// are enumerated, not when the method is called.
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // If ItemsSource is not a sequence of ComputedValueHolder, the cast yields null and no
            // blocks are drawn.
            var list = this.ItemsSource as IEnumerable<ComputedValueHolder>;
            if (list == null)
                yield break;

            var scalerParams = new ScalerParams(this.SeriesViewer.ActualWindowRect, this.ActualPlotAreaRect, this.XAxis.IsInverted);
            // One category slot in pixels. For example, if 0 scales to 40 and 1 scales to 65, each
            // block is 25 wide.
            var barWidth = this.XAxis.GetScaledValue(1.0, scalerParams) - this.XAxis.GetScaledValue(0.0, scalerParams);
            GetStrip(out double canvasHeight, out double barHeight);

            int idx = -1;
            // Nulls sort first under the default comparer, and they still take a slot index.
            foreach (var item in list.OrderBy(x => x?.TimeStamp))
            {
                idx++;
                // idx has already advanced, so a skipped item leaves an empty gap at its slot and
                // later blocks keep their positions.
                if (item == null || item.Value == null || float.IsNaN(item.NumericValue))
                    continue;

                Rectangle rect = new Rectangle();

                // Block width takes the slot size and height the strip thickness; Left carries
                // the axis position and Top the strip offset.
                rect.Width = barWidth;
                rect.Height = barHeight;
                // The left edge is the scaled position of the item's index, so the third
                // valid-or-not item starts at axis value 2.
                Canvas.SetLeft(rect, this.XAxis.GetScaledValue(idx, scalerParams));
                Canvas.SetTop(rect, canvasHeight);

                var val = item.NumericValue;
                // Only the sign picks the colour: -0.5 gets NegativeBrush, 3 gets PositiveBrush,
                // and exactly 0 gets NeutralBrush.
                if (val < 0)
                {
                    rect.Fill = this.NegativeBrush;
                }
                else if (val > 0)
                {
                    rect.Fill = this.PositiveBrush;
                }
                else
                {
                    rect.Fill = this.NeutralBrush;
                }
                yield return rect;
            }
        }

        /// <summary>
        /// The strip the blocks sit in: canvasHeight is its top and barHeight its thickness.
        /// </summary>
        private void GetStrip(out double canvasHeight, out double barHeight)
        {
            barHeight = 12; //default
            // Setting the Bottom placement first makes it the fallback for any Position value the
            // switch does not list. For example, on a 300-high canvas the strip top is at 288.
            canvasHeight = this.PlotAreaCanvas.ActualHeight - barHeight;
            switch (this.Position)
            {
                case TriStatePositionSimple.Bottom:
                    canvasHeight = this.PlotAreaCanvas.ActualHeight - barHeight;
                    break;
                case TriStatePositionSimple.Top:
                    canvasHeight = 0;
                    break;
                case TriStatePositionSimple.Stretch:
                    // Stretch sizes the strip from the plot area rectangle rather than the canvas,
                    // and it starts at the top.
                    barHeight = this.ActualPlotAreaRect.Height;
                    canvasHeight = 0;
                    break;
            }
        }

        public override object GetItem(System.Windows.Point worldPoint)
        {
            var scalerParams = new ScalerParams(this.SeriesViewer.ActualWindowRect, this.ActualPlotAreaRect, this.XAxis.IsInverted);
            // worldPoint is in unit coordinates, so it is scaled by the viewport size to get
            // pixels. For example, (0.5, 1) on an 800×300 viewport gives (400, 300).
            Point viewportPoint = new Point(
                this.SeriesViewer.ViewportRect.Width * worldPoint.X,
                this.SeriesViewer.ViewportRect.Height * worldPoint.Y);

            // A point that fails IsValid is rejected before any item is examined.
            if (!viewportPoint.IsValid())
                return null;

            var list = this.ItemsSource as IEnumerable<ComputedValueHolder>;
            if (list == null)
                return null;

            var barWidth = this.XAxis.GetScaledValue(1.0, scalerParams) - this.XAxis.GetScaledValue(0.0, scalerParams);
            GetStrip(out double canvasHeight, out double barHeight);

            // Like drawing, this walks TimeStamp order, and the first item whose box holds the
            // point wins.
            int idx = -1;
            foreach (var item in list.OrderBy(x => x?.TimeStamp))
            {
                idx++;
                // Items without a block (null Value or NaN) are not hit.
                if (item != null && !float.IsNaN(item.NumericValue))
                {
                    double itemLeftX = this.XAxis.GetScaledValue(idx, scalerParams);

                    // Hit box is the block as drawn: the item's slot across, the strip down.
                    bool topMark = new Rect(itemLeftX, canvasHeight, barWidth, barHeight).Contains(viewportPoint);

                    if (topMark)
                        return item;
                }
            }
            // Reached when the point lies outside every block, including points between the strip
            // and the plot edges.
            return null;
        }
    }
}
