/*
 * Turns a sequence of timestamped computed values into rectangles for a category chart. Items are
 * sorted by time, each takes the category slot of its place in that order, and its sign picks the
 * positive, negative or neutral brush. The Levels string is parsed into thresholds, and the number
 * of thresholds a value's magnitude exceeds gives its strength index. Position then picks the
 * drawing: the Stretch modes fill the viewport height, and with strength they fade weaker values.
 * The other modes draw one bar or a stack of bars at a fixed vertical offset in the root canvas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;
using ModelView.Models;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// A series that draws the computed values of its data as bars, colored by the sign of each value
    /// (positive, negative or neutral) and stacked or faded according to the strength level the value reaches.
    /// </summary>
    public class TriStateStrengthSeries : CustomHorizontalAnchoredCategorySeriesBase
    {

        public static readonly DependencyProperty PositiveBrushProperty = DependencyProperty.Register
            (nameof(PositiveBrush), typeof(Brush), typeof(TriStateStrengthSeries), 
                new PropertyMetadata(new SolidColorBrush(Colors.Green)));

        public static readonly DependencyProperty NegativeBrushProperty = DependencyProperty.Register
            (nameof(NegativeBrush), typeof(Brush), typeof(TriStateStrengthSeries), 
                new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty NeutralBrushProperty = DependencyProperty.Register
            (nameof(NeutralBrush), typeof(Brush), typeof(TriStateStrengthSeries), 
                new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register
            (nameof(Position), typeof(TriStatePosition), typeof(TriStateStrengthSeries), 
                new PropertyMetadata(TriStatePosition.BottomWithStrength));
        
        public static readonly DependencyProperty BarHeightProperty = DependencyProperty.Register
            (nameof(BarHeight), typeof(NeuralBarHeight), typeof(TriStateStrengthSeries),
                new PropertyMetadata(NeuralBarHeight.Medium));
        
        /// <summary>
        /// Comma-separated thresholds that GetLevels parses. The default gives the same single
        /// threshold GetLevels falls back to when the property is null.
        /// </summary>
        public static readonly DependencyProperty LevelsProperty = DependencyProperty.Register
            (nameof(Levels), typeof(string), typeof(TriStateStrengthSeries), new PropertyMetadata("33.33"));


        public Brush PositiveBrush 
        {
            get => (Brush)GetValue(PositiveBrushProperty);
            set => SetValue(PositiveBrushProperty, value);
        }

        public Brush NegativeBrush 
        {
            get => (Brush)GetValue(NegativeBrushProperty);
            set => SetValue(NegativeBrushProperty, value);
        }

        public Brush NeutralBrush
        {
            get => (Brush)GetValue(NeutralBrushProperty);
            set => SetValue(NeutralBrushProperty, value);
        }

        public TriStatePosition Position
        {
            get => (TriStatePosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public NeuralBarHeight BarHeight 
        {
            get => (NeuralBarHeight)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }
        
        public string Levels
        {
            get => (string)GetValue(LevelsProperty);
            set => SetValue(LevelsProperty, value);
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // Obtain the computed series data of this - a sequence of series names and values
            if (!(ItemsSource is IEnumerable<ComputedValueHolder> values))
                yield break;
            
            // The width of one category is the pixel distance between scaled category positions 0
            // and 1 under the current window and viewport. Every rectangle uses that width.
            var scalerParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, ActualCategoryAxis.IsInverted);
            var valueRightAsCategory = ActualCategoryAxis.GetScaledValue(1.0, scalerParams);
            var valueLeftAsCategory = ActualCategoryAxis.GetScaledValue(0.0, scalerParams);
            var categoryValue = valueRightAsCategory - valueLeftAsCategory;

            var levels = GetLevels();

            // Allows one bar row for the base plus one per threshold. With the default single
            // level this gives two rows.
            var barCount = levels.Length + 1;
            var height = (int)BarHeight;
            var barDelta = 1.0;
            var totalOffsetY = 0.0;
        
            // Top leaves the offset at 0, the canvas top. The Stretch modes ignore this offset.
            if (Position == TriStatePosition.Bottom)
            {
                totalOffsetY = RootCanvas.ActualHeight - (height + barDelta);
            }
            else if (Position == TriStatePosition.BottomWithStrength)
            {
                // Reserves barCount rows above the canvas bottom. For a 100 pixel canvas, bars 10
                // high and two rows, the base row is at 100 - 11 * 2 = 78.
                totalOffsetY = RootCanvas.ActualHeight - (height + barDelta) * barCount;
            }
            else if (Position == TriStatePosition.TopWithStrength)
            {
                totalOffsetY = (height + barDelta) * (barCount - 1);
            }

            // Starts at -1 and is incremented before the skip checks. Skipped items still use up
            // their category slot, so later bars stay aligned with their timestamps.
            var i = -1;
            // A null holder gives a null key, which OrderBy puts first. That holder is then
            // skipped by the null check.
            foreach (ComputedValueHolder? valueHolder in values.OrderBy(value => value?.TimeStamp))
            {
                i++;
                if (valueHolder?.Value is null)
                        continue;
                if (float.IsNaN(valueHolder.NumericValue))
                {
                    // empty values correspond to cases where the actual value is unavailable for some reason
                    continue;
                }

                var value = valueHolder.NumericValue;
                var offset = ActualCategoryAxis.GetScaledValue(i, scalerParams);

                Brush? brush = NeutralBrush;

                if (value > 0)
                {
                    brush = PositiveBrush;
                }
                else if (value < 0)
                {
                    brush = NegativeBrush;
                }

                var strengthIndex = GetStrengthIndex(value, levels);

                if (Position is TriStatePosition.StretchWithStrength or TriStatePosition.Stretch)
                {
                    var opacity = 1.0;
                    // Zero values keep full opacity. Other values lose one opacityDelta for each
                    // strength level they fall short of the highest. With two rows, delta is 0.8 /
                    // 2 = 0.4, so index 0 gives 0.6 and index 1 gives 1.0.
                    if (Position == TriStatePosition.StretchWithStrength && value != 0.0)
                    {
                        const double opacityShift = 0.2;
                        var opacityDelta = Math.Max(0, ((1.0 - opacityShift) / barCount));
                        opacity -= (barCount - strengthIndex - 1) * opacityDelta;
                    }

                    var rectangle = CreateRectangle(
                        offset,
                        0,
                        categoryValue,
                        Viewport.Height,
                        brush,
                        opacity);
                    yield return rectangle;
                    continue;
                }

                if (Position is TriStatePosition.Bottom or TriStatePosition.Top)
                {
                    // Bottom and Top draw only the base bar, whatever the value's strength.
                    strengthIndex = 0;
                }

                
                for (int j = 0; j <= strengthIndex; j++)
                {
                    // Positive values stack upward and negative values stack downward from the
                    // base row. Zero keeps every row on the base. For example, with a base of 78
                    // and bars 10 high, a positive index-1 value adds a bar at 67, and a negative
                    // one adds a bar at 89.
                    var offsetY = totalOffsetY - 
                                  (Math.Sign(value) * j) * (height + barDelta);
                    var rectangle = CreateRectangle(
                        offset,
                        offsetY,
                        categoryValue,
                        height, brush, 1);
                    yield return rectangle;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when a threshold entry cannot be parsed.
        /// </summary>
        private double? ParseDouble(string a, NumberStyles numberStyles, CultureInfo currentCulture)
        {
            return double.TryParse(a, numberStyles, currentCulture, out var v) ? v : (double?)null;
        }

        /// <summary>
        /// Places the rectangle through Canvas attached properties, so the position only takes
        /// effect inside a Canvas.
        /// </summary>
        private Rectangle CreateRectangle(double offset, double offsetY, double categoryValue, double height, Brush? brush, double opacity)
        {
            //create a rectangle
            Rectangle rect = new Rectangle();
            rect.Fill = brush;
            rect.Opacity = opacity;
            rect.Width = categoryValue;
            rect.Height = height;
    
            Canvas.SetLeft(rect, offset);
            Canvas.SetTop(rect, offsetY);
           
            return rect;
        }
        
        private double[] GetLevels()
        {
            // Only digits and one decimal point are accepted in an entry. Entries with a sign or
            // with spaces around them fail to parse and are dropped. An empty string gives no
            // levels, which leaves one row and a strength index of 0.
            return Levels == null ? new[] { 33.33 } : Levels.Trim().Split(',')
                .Select(a => ParseDouble(a, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture))
                .Where(a => a.HasValue)
                .Select(a => a!.Value)
                .ToArray();
        }
        
        /// <summary>
        /// Counts thresholds from the start of the array while each one is below the magnitude, and
        /// stops at the first that is not. This gives the right index only when levels ascend. With
        /// levels 33.33 and 66.66, a value of -50 gives 1, 100 gives 2, and 0 gives 0.
        /// </summary>
        private int GetStrengthIndex(double strengthValue, double[] levels)
        {
            var index = 0;
            while (strengthValue != 0.0 && index < levels.Length && levels[index] < Math.Abs(strengthValue))
            {
                index++;
            }

            return index;
        }

        /// <summary>
        /// Returns null for every point, so hit testing never resolves to a data item.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            // Bar series currently lack support for click interactions
            return null;
        }
    }
}
