/*
 * Draws Ichimoku candlestick-pattern markers on a chart. It reads the pattern dictionary carried
 * by the last computed value, maps each bar that has patterns to its position in time order, and
 * emits a framing rectangle plus a triangle marker for each pattern. Bullish and bearish patterns
 * are built in separate passes. In each pass, markers that land at the same height are stacked
 * into one panel. Each marker's visibility is data-bound per pattern type, and clicks on a marker
 * are passed to the chart view model found in its DataContext.
 */
namespace ModelView.CustomSeries
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Infragistics.Controls.Charts;
    using MarketView;
    using ModelView.Controls;
    using ModelView.Models;
    using Utility.Helpers;
    using TaldaDex.Code;

    /// <summary>
    /// <see cref="CandlestickPatternSeries"/> represents custom series to draw Ichimoku Candlestick patterns
    /// </summary>
    /// <seealso cref="CustomHorizontalAnchoredCategorySeriesBase" />
    public class CandlestickPatternSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        #region Fields
        /// <summary>
        /// Holds the bearish brush. It is registered in the static constructor with a default of
        /// Navy.
        /// </summary>
        public static readonly DependencyProperty NegativeBrushProperty;
        /// <summary>
        /// Registered with a default of Black.
        /// </summary>
        public static readonly DependencyProperty NeutralBrushProperty;
        /// <summary>
        /// Pixel padding added around each pattern rectangle, horizontally and vertically.
        /// </summary>
        private const int RECTANGLE_GAP = 2;
        /// <summary>
        /// Aliases the base ItemsSourceProperty, so reading this property returns the series' item
        /// source.
        /// </summary>
        private static readonly DependencyProperty TagsStringFormattedDataProperty = ItemsSourceProperty;
        #endregion //Fields

        #region Constructors
        public CandlestickPatternSeries()
        {
        }
        /// <summary>
        /// Registers the brush properties once per type, before any instance exists.
        /// </summary>
        static CandlestickPatternSeries()
        {
            NegativeBrushProperty = DependencyProperty.Register(nameof(NegativeBrush), typeof(Brush), typeof(CandlestickPatternSeries), new PropertyMetadata(Brushes.Navy));
            NeutralBrushProperty = DependencyProperty.Register(nameof(NeutralBrush), typeof(Brush), typeof(CandlestickPatternSeries), new PropertyMetadata(Brushes.Black));
        }
        #endregion //Constructors


        #region Properties
        /// <summary>
        /// Reads the registered value and casts it to SolidColorBrush for callers.
        /// </summary>
        public SolidColorBrush NegativeBrush
        {
            get { return (SolidColorBrush)GetValue(NegativeBrushProperty); }
            set { SetValue(NegativeBrushProperty, value); }
        }
        public SolidColorBrush NeutralBrush
        {
            get { return (SolidColorBrush)GetValue(NeutralBrushProperty); }
            set { SetValue(NeutralBrushProperty, value); }
        }
        #endregion //Properties


        #region Methods
        /// <summary>
        /// Builds the chart elements lazily. The work runs only once the result is enumerated, and
        /// it yields nothing when there is no data, no Y axis, or a Y-axis minimum that is NaN or
        /// zero.
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var computedValues = GetValue(TagsStringFormattedDataProperty) as IEnumerable<ComputedValueHolder>;
            if (computedValues.IsNone()
                || YAxis == null
                || double.IsNaN(YAxis.ActualMinimumValue)
                || YAxis.ActualMinimumValue == 0)
            {
                yield break;
            }

            // The pattern dictionary and signal markers are read from the last item in source
            // order, not from the latest timestamp.
            var lastValue = computedValues.Last();
            if (!lastValue.HasExtraValue(Constants.ICHIMOKU_CANDLESTICK) || !lastValue.HasExtraValue(Constants.ICHIMOKU_SYGNAL))
            {
                yield break;
            }
            var searchDict = lastValue[Constants.ICHIMOKU_CANDLESTICK] as CandlestickPatternsDictionary;
            // Bars are sorted by timestamp and numbered 0..n-1, and that number is the X-axis
            // category position. For example, the third bar in time order gets index 2.
            var computedValuesOrdered = computedValues.OrderBy(x => x.TimeStamp).ToList();
            var computedValuesIndexed = computedValuesOrdered.Select((x, i) => new { Index = i, Data = x });
            // Keeps only the bars whose timestamp is a key in the pattern dictionary. Each bar
            // keeps its full-series index, not its rank among the matches.
            var filteredPatterns = computedValuesIndexed.Where(p => searchDict.ContainsKey(p.Data.TimeStamp));
            var orderedFilteredPatterns = filteredPatterns.OrderBy(x => x.Index).ToList();
            if (orderedFilteredPatterns.IsNone())
            {
                yield break;
            }
            // Both scalers use the same window and viewport rectangles and differ only in which
            // axis's inversion they honour.
            var horizontalScaler = new ScalerParams(SeriesViewer.ActualWindowRect, ViewportRect, XAxis.IsInverted);
            var verticalScaler = new ScalerParams(SeriesViewer.ActualWindowRect, ViewportRect, YAxis.IsInverted);

            var elements = new List<UIElement>();
            orderedFilteredPatterns.ForEach(computedValue =>
            {
                var date = computedValue.Data.TimeStamp;
                var pattern = searchDict[date];
                // A null result means the bar had no patterns, so the conditional call skips it.
                ComputeCandlestickPattern(date, pattern, horizontalScaler, verticalScaler, computedValue.Index)?.ForEach(elements.Add);
            });

            // All elements are collected eagerly first, so lookups in the dictionary happen before
            // the first element is handed out.
            foreach (var element in elements)
            {
                yield return element;
            }
        }
        /// <summary>
        /// Returns null rather than an empty list when the bar has no patterns. The bullish pass
        /// runs before the bearish one, so bullish elements come first in the result.
        /// </summary>
        private List<UIElement> ComputeCandlestickPattern(DateTime stamp, BarCandlestickPatterns patterns, ScalerParams horizontalScaler, ScalerParams verticalScaler, int index)
        {
            var elements = new List<UIElement>();
            if (patterns == null
                || patterns.PatternList.IsNone())
            {
                return null;
            }

            //Bullish patterns
            CreatePattern(stamp, patterns, horizontalScaler, verticalScaler, index, elements, true);

            //Bearish patterns
            CreatePattern(stamp, patterns, horizontalScaler, verticalScaler, index, elements, false);

            return elements;
        }

        /// <summary>
        /// Adds one rectangle per matching pattern, followed by the markers, which may be merged
        /// into a stack. Rectangles are added before markers, so markers draw on top.
        /// </summary>
        private void CreatePattern(DateTime stamp, BarCandlestickPatterns patterns, ScalerParams horizontalScaler, ScalerParams verticalScaler, int index, List<UIElement> elements, bool bullish)
        {
            // Entries whose Bullish is not true fall into the bearish pass.
            var patternsFiltered = patterns.PatternList.Where(x => (x.Bullish == true) == bullish);
            if (patternsFiltered.IsNone())
            {
                return;
            }
            // Adding half a category centres the marker on the bar. For example, index 7 is placed
            // at scaled position 7.5.
            const double GAP = 0.5;
            var patternElements = new List<UIElement>();
            var centerX = XAxis.GetScaledValue(index + GAP, horizontalScaler);
            patternsFiltered.ForEach(patternEntry =>
            {
                var element = ComputePattern(stamp, patterns, patternEntry, horizontalScaler, verticalScaler, index, bullish);
                var patternElement = element.Item1;
                var rectangle = element.Item2;
                // A null marker skips the entry, so neither its rectangle nor its marker is added.
                if (patternElement == null)
                {
                    return;
                }
                CorrectVisualElement(patternElement, rectangle, centerX, bullish);
                patternElements.Add(patternElement);
                elements.Add(rectangle);
            });
            elements.AddRange(ResolveLabelConflicts(patternElements));
        }

        /// <summary>
        /// Markers that share a Canvas top would overlap. The first such group is moved into one
        /// vertical StackPanel, and markers at other heights are returned unchanged.
        /// </summary>
        private List<UIElement> ResolveLabelConflicts(List<UIElement> input)
        {
            if (input.IsNone())
            {
                return input;
            }
            var conflicts = input.GroupBy(x => Canvas.GetTop(x)).Where(x => x.Count() > 1).Select(x => x.Key);
            if (conflicts.IsNone())
                return input;
            var sharedTop = conflicts.First();
            var output = input.Where(x => Canvas.GetTop(x) != sharedTop).ToList();
            var stackPanel = new StackPanel() { Orientation = Orientation.Vertical };
            // Every marker in a single CreatePattern call shares the same centre X, so taking the
            // first one's left is enough.
            Canvas.SetLeft(stackPanel, Canvas.GetLeft(input.First()));
            Canvas.SetTop(stackPanel, sharedTop);
            Transform RenderTransform = null;
            input.Where(x => Canvas.GetTop(x) == sharedTop).ForEach(x =>
            {
                // Each stacked marker's transform is cleared so it does not rotate inside the
                // panel. The panel takes the last marker's transform instead, and all markers in
                // one call share the same direction.
                RenderTransform = x.RenderTransform;
                x.RenderTransform = null;
                stackPanel.Children.Add(x);
            });
            stackPanel.RenderTransform = RenderTransform;
            output.Add(stackPanel);
            return output;
        }

        /// <summary>
        /// Places a marker just outside its rectangle. Bullish markers sit at the rectangle's
        /// bottom edge. Bearish markers sit at its top edge and are rotated 180° about their
        /// origin, so the triangle's tip at (0,3) moves to (0,-3) and points down toward the
        /// rectangle from above.
        /// </summary>
        private void CorrectVisualElement(UIElement uiElement, Rectangle rect, double newHorizontalPosition, bool bullish)
        {
            Canvas.SetLeft(uiElement, newHorizontalPosition);
            if (bullish)
            {
                Canvas.SetTop(uiElement, Canvas.GetTop(rect) + rect.Height);
                return;
            }
            Canvas.SetTop(uiElement, Canvas.GetTop(rect));
            uiElement.RenderTransform = new RotateTransform(180, 0, 0);
        }

        /// <summary>
        /// Builds a pattern's marker and the rectangle that spans its bars, and wires up the hover
        /// and click behaviour. It returns both, and the marker's Tag also points to the rectangle.
        /// </summary>
        private (UIElement, Rectangle) ComputePattern(DateTime stamp, BarCandlestickPatterns patterns, CandlestickPattern pattern, ScalerParams horizontalScaler, ScalerParams verticalScaler, int index, bool bullish)
        {
            FrameworkElement patternElement = GeneratePattern(bullish);
            var toolTip = new ToolTip();
            toolTip.Content = pattern.ToString();
            toolTip.Placement = PlacementMode.Top;
            patternElement.ToolTip = toolTip;
            patternElement.SetBinding(UIElement.VisibilityProperty, GetCandlestickVisibilityBindingSinglePattern(pattern));
            patternElement.SetBinding(CandlestickMarker.LinesVisibleProperty, GetCandlestickLinesVisibilityBindingSinglePattern(pattern));

            // The rectangle spans the pattern's bars, inset 0.2 of a category on each side and
            // then widened by the gap. For example, a 3-bar pattern at index 10 runs from
            // scaled(8.2)-2 to scaled(10.8)+2.
            var candleCount = CandlestickPatterns.GetPatternNumberOfBars(pattern.PatternType);
            var rectangleRight = XAxis.GetScaledValue(index + 1 - 0.2, horizontalScaler) + RECTANGLE_GAP;
            var rectangleLeft = XAxis.GetScaledValue(index - candleCount + 1 + 0.2, horizontalScaler) - RECTANGLE_GAP;
            var upperValue = GetUpperValue(patterns, candleCount);
            var lowerValue = GetLowerValue(patterns, candleCount);
            // The top comes from the pattern's highest value and is moved 3 px up, and the bottom
            // is moved 3 px down. The height uses Abs, so it stays positive if the axis is
            // inverted.
            var candlestickTop = YAxis.GetScaledValue(upperValue, verticalScaler) - RECTANGLE_GAP - 1d;
            var candlestickBottom = YAxis.GetScaledValue(lowerValue, verticalScaler) + RECTANGLE_GAP + 1d;
            var rectangle = new Rectangle()
            {
                Width = rectangleRight - rectangleLeft,
                Height = Math.Abs(candlestickTop - candlestickBottom),
                Stroke = GetBrush(bullish),
                StrokeThickness = 1,
                Opacity = 0.7,
            };
            Canvas.SetLeft(rectangle, rectangleLeft);
            Canvas.SetTop(rectangle, candlestickTop);
            // Uses the same visibility binding as the marker, so the rectangle and the marker hide
            // together.
            rectangle.SetBinding(UIElement.VisibilityProperty, GetCandlestickVisibilityBindingSinglePattern(pattern));

            // Hovering the marker thickens its rectangle from 1 to 3, and leaving restores it.
            patternElement.MouseEnter += (_, __) =>
            {
                rectangle.StrokeThickness = 3;
            };
            patternElement.MouseLeave += (_, __) =>
            {
                rectangle.StrokeThickness = 1;
            };
            // A left double-click is marked handled here, so it does not bubble further as a
            // MouseDown.
            patternElement.MouseDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
                    e.Handled = true;
            };
            // Forwards the clicked pattern to the view model only when the sender's DataContext is
            // a ChartViewModel2. Otherwise the event is left unhandled.
            patternElement.MouseLeftButtonDown += async (sender, e) =>
            {
                var Container = sender as FrameworkElement;
                if (Container == null)
                    return;
                var ChartManager = Container.DataContext as ChartViewModel2;
                if (ChartManager == null)
                    return;
                await ChartManager.MouseLeftButtonDownOnSeriesElement(pattern);
                e.Handled = true;
            };
            patternElement.Tag = rectangle;
            return (patternElement, rectangle);
        }

        /// <summary>
        /// Gets the upper value of the pattern area for the given number of candles
        /// </summary>
        /// <returns>The upper value of the pattern area</returns>
        private float GetUpperValue(BarCandlestickPatterns patterns, int candleCount)
        {
            // Counts 2 to 5 use the extreme over that many bars. Any other count, including 1,
            // falls back to the bar's own High.
            switch (candleCount)
            {
                case 2:
                    return patterns.Highest2;
                case 3:
                    return patterns.Highest3;
                case 4:
                    return patterns.Highest4;
                case 5:
                    return patterns.Highest5;
                default:
                    return patterns.High;
            }
        }
        /// <summary>
        /// Gets the lower value of the pattern area for the given number of candles
        /// </summary>
        /// <returns>The lower value of the pattern area</returns>
        private float GetLowerValue(BarCandlestickPatterns patterns, int candleCount)
        {
            // Mirrors GetUpperValue, with the bar's own Low as the fallback.
            switch (candleCount)
            {
                case 2:
                    return patterns.Lowest2;
                case 3:
                    return patterns.Lowest3;
                case 4:
                    return patterns.Lowest4;
                case 5:
                    return patterns.Lowest5;
                default:
                    return patterns.Low;
            }
        }

        /// <summary>
        /// Returns an object that represents a <see cref="Binding"/>
        /// </summary>
        /// <param name="pattern">Specifies the <see cref="CandlestickPattern"/> whose visibility is bound</param>
        /// <returns>The <see cref="Binding"/></returns>
        private Binding GetCandlestickVisibilityBindingSinglePattern(CandlestickPattern pattern)
        {
            // The indexer is zero-based while pattern types start at one, so for example type 4
            // reads element [3]. No Source is set, so the path is resolved against the element's
            // DataContext.
            var binding = new Binding
            {
                Path = new PropertyPath($"{nameof(TagsStringFormattedDataProperty)}[{((int)pattern.PatternType) - 1}]"),
                Mode = BindingMode.OneWay,
            };

            // Shows the element only when the bound item is a CandlestickPatternItem with
            // IsAvailable set. Anything else collapses it.
            binding.Converter = new CandlestickVisibilityConverterSinglePattern();

            return binding;
        }
        /// <summary>
        /// Returns an object that represents a <see cref="Binding"/>
        /// </summary>
        /// <param name="pattern">Specifies the <see cref="CandlestickPattern"/> whose lines visibility is bound</param>
        /// <returns>The <see cref="Binding"/></returns>
        private Binding GetCandlestickLinesVisibilityBindingSinglePattern(CandlestickPattern pattern)
        {
            // Uses the same path as the visibility binding but has no converter, so the bound
            // value goes straight to LinesVisibleProperty.
            var binding = new Binding
            {
                Path = new PropertyPath($"{nameof(TagsStringFormattedDataProperty)}[{((int)pattern.PatternType) - 1}]"),
                Mode = BindingMode.OneWay,
            };

            return binding;
        }

        /// <summary>
        /// Builds a triangle with its tip at (0,3) and its base from (-5,13) to (5,13), where
        /// middle/2 is integer 5. The tip sits at the anchor and the base lies further out. Both
        /// branches build the same points, and direction comes later from CorrectVisualElement.
        /// </summary>
        private FrameworkElement GeneratePattern(bool bullish)
        {
            var minimum = 3;
            var maximum = 10;
            var middle = 10;
            PointCollection points;
            if (bullish)
            {
                points = new PointCollection();
                points.Add(new Point(0, minimum));
                points.Add(new Point(middle / 2, maximum + minimum));
                points.Add(new Point(-middle / 2, maximum + minimum));
                points.Add(new Point(0, minimum));
            }
            else
            {
                points = new PointCollection();
                points.Add(new Point(0, minimum));
                points.Add(new Point(middle / 2, maximum + minimum));
                points.Add(new Point(-middle / 2, maximum + minimum));
                points.Add(new Point(0, minimum));
            }
            var stroke = GetBrush(bullish);
            // The filled triangle takes its colour from the bullish or bearish brush and copies
            // the series' current opacity.
            var polygon = new Polygon { Stroke = stroke, StrokeThickness = 1, Fill = stroke, Opacity = this.Opacity, Points = points };
            // A second polygon with the same points draws an outline from a resource chosen by
            // direction. TryFindResource returns null when the key is not found, which leaves the
            // outline without a stroke.
            var outlinePolygon = new Polygon
            {
                Stroke = bullish
                    ? TryFindResource("BullishPatternOutlineBrush") as Brush
                    : TryFindResource("BearishPatternOutlineBrush") as Brush,
                StrokeThickness = 1.01,
                Fill = stroke,
                Opacity = this.Opacity,
                Points = points
            };

            // The fill polygon is added before the outline, so the outline draws on top.
            CandlestickMarker output = new CandlestickMarker();
            output.Children.Add(polygon);
            output.Children.Add(outlinePolygon);

            return output;
        }

        /// <summary>
        /// Bullish markers use the series' inherited Brush, and bearish ones use NegativeBrush.
        /// </summary>
        private Brush GetBrush(bool bullish)
        {
            return bullish
                ? this.Brush
                : this.NegativeBrush;
        }

        #endregion //Methods


        #region Nested Classes

        /// <summary>
        /// One-way converter from a pattern item to Visibility.
        /// </summary>
        public class CandlestickVisibilityConverterSinglePattern : IValueConverter
        {
            public CandlestickVisibilityConverterSinglePattern()
            {

            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is CandlestickPatternItem patternItem)
                    if (patternItem.IsAvailable)
                        return Visibility.Visible;
                return Visibility.Collapsed;
            }

            /// <summary>
            /// Only one-way bindings use this converter, so converting back is not supported.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
               throw new NotSupportedException();
            }
        }

        #endregion //Nested Classes
    }
}
