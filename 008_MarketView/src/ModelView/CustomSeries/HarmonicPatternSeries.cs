/*
 * Draws harmonic chart patterns as arrow markers, connecting lines and popup cards over a chart
 * series. CreateUIElements reads a pattern list and a list of pattern timestamps, both stored as
 * extra values on the last item of ItemsSource. It keeps the patterns that overlap the loaded time
 * range and groups them by BarIndex. For each group, GeneratePatternAndPopup builds an arrow
 * through CreateEllipse and a card through CreateTooltipPopup, which also appends that group's
 * lines to one shared list. X positions come from bar indices shifted by one offset computed per
 * call, so lines and markers land on the same grid.
 */
namespace ModelView.CustomSeries
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Shapes;
    using Infragistics.Controls.Charts;
    using MarketView;
    using ModelView.Models;
    using ModelView.Views.Controls;
    using Utility.Helpers;
    using TaldaDex.Code;
    using TaldaDex.Code.Extensions;
    using static TaldaDex.Code.ZigZagHarmonicPatterns;

    /// <summary>
    /// Represents a Custom Series for Harmonics
    /// </summary>
    public class HarmonicPatternSeries : BullishBearishSeries
    {
        /// <summary>
        /// Backing dependency property for PredictiveBrush, defaulting to a solid brush of RGB 208,
        /// 208, 208.
        /// </summary>
        public static readonly DependencyProperty PredictiveBrushProperty = DependencyProperty.Register(
            nameof(PredictiveBrush),
            typeof(Brush),
            typeof(HarmonicPatternSeries),
            new PropertyMetadata(BrushCreator.CreateSolid(208, 208, 208)));

        /// <summary>
        /// The default line opacity.
        /// </summary>
        public const float DEFAULT_LINE_OPACITY = 0.3f;

        /// <summary>
        /// The default line width.
        /// </summary>
        public const int DEFAULT_LINE_WIDTH = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="HarmonicPatternSeries"/> class.
        /// </summary>
        public HarmonicPatternSeries()
        {
        }

        /// <summary>
        /// Gets or sets the brush used for predictive patterns.
        /// </summary>
        public SolidColorBrush PredictiveBrush
        {
            get { return (SolidColorBrush)GetValue(PredictiveBrushProperty); }
            set { SetValue(PredictiveBrushProperty, value); }
        }

        /// <summary>
        /// Creates the ui.
        /// </summary>
        /// <returns>
        /// The <see cref="UIElement"/>.
        /// </returns>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // The series yields nothing unless ItemsSource holds ComputedValueHolder items that
            // IsNone does not reject.
            var source = ItemsSource as IEnumerable<ComputedValueHolder>;
            if (source.IsNone())
            {
                yield break;
            }

            // Nothing is drawn without a Y axis, or while its actual minimum is NaN, infinite or
            // exactly zero.
            if (YAxis == null ||
                !YAxis.ActualMinimumValue.IsNotNaNorInfinity() ||
                YAxis.ActualMinimumValue == 0)
            {
                yield break;
            }

            // Pattern data is read only from the last loaded item, and both the pattern list and
            // the timestamp list must be present on it.
            ComputedValueHolder cvh = source.Last();
            if (!cvh.HasExtraValue(ChoppinessAndPatternsMetrics.HARMONIC_PATTERNS) ||
                !cvh.HasExtraValue(ChoppinessAndPatternsMetrics.PATTERN_TIST_KEY))
            {
                yield break;
            }

            var allHarmonicPatterns = cvh[ChoppinessAndPatternsMetrics.HARMONIC_PATTERNS] as List<HarmonicPattern>;
            DateTime firstTimeStamp = source.First().TimeStamp;
            DateTime lastTimeStamp = source.Last().TimeStamp;

            // Repeat patterns are dropped, and a pattern is kept when its start or its completion
            // lies inside the loaded range, or when it spans the whole range. With items from
            // 10:00 to 11:00, a pattern from 9:00 to 12:00 passes through the third clause, while
            // one from 8:00 to 9:30 is dropped.
            var validHarmonicPatterns = allHarmonicPatterns
                                     .Where(p => !p.IsRepeatPattern &&
                                                 ((p.StartBarDateTime >= firstTimeStamp && p.StartBarDateTime <= lastTimeStamp) ||
                                                  (p.BarDateTime >= firstTimeStamp && p.BarDateTime <= lastTimeStamp) ||
                                                  (p.StartBarDateTime <= firstTimeStamp && p.BarDateTime >= lastTimeStamp)))
                                     .ToList();

            if (validHarmonicPatterns.IsNone())
            {
                yield break;
            }

            // set up the scalers
            var horizontalScalerParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, XAxis.IsInverted);
            // Both scaler parameter sets are built once here and reused for every marker and line,
            // so all shapes share one window and viewport.
            var verticalScalerParams = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, YAxis.IsInverted);

            // The first pattern left after filtering, together with the first loaded item, anchors
            // the index offset computed below.
            HarmonicPattern currentPattern = validHarmonicPatterns.First();
            ComputedValueHolder currentValue = source.First();
            var patternTimes = cvh[ChoppinessAndPatternsMetrics.PATTERN_TIST_KEY] as IList<DateTime>;
            int buffer;
            // The buffer corrects the first pattern's BarIndex for how many pattern timestamps
            // lie between the first loaded item and that pattern's completion. If the item is at
            // or after the completion, the count includes the completion itself, so one is
            // subtracted. Otherwise the count is negated and one is added. For example, with three
            // timestamps from completion to first item inclusive, the buffer is 2. With three the
            // other way, it is -2.
            if (currentValue.TimeStamp >= currentPattern.BarDateTime)
            {
                buffer = -1 + patternTimes.Count(t => t >= currentPattern.BarDateTime && t <= currentValue.TimeStamp);
            }
            else
            {
                buffer = 1 - patternTimes.Count(t => t >= currentValue.TimeStamp && t <= currentPattern.BarDateTime);
            }

            // indexOffset is subtracted from every bar index in GetCanvasXCoordinate. With a
            // BarIndex of 50 and a buffer of 2, the offset is 52, so this pattern maps to relative
            // index -2. That is two slots left of the first loaded item, plotted at -1.5.
            int indexOffset = currentPattern.BarIndex + buffer;

            // lines gathers the lines of every group through CreateTooltipPopup. elements holds
            // marker and popup pairs in group order.
            List<Line> lines = new List<Line>();
            List<UIElement> elements = new List<UIElement>();
            // Patterns that share a BarIndex become one group. Only the group's first pattern sets
            // the marker's price, direction and forecast look, while every pattern in the group is
            // listed on the card.
            ILookup<int, HarmonicPattern> patternsByIndex = validHarmonicPatterns.ToLookup(p => p.BarIndex);
            foreach (int indexValue in patternsByIndex.Select(g => g.Key).ToList())
            {
                HarmonicPattern pattern = patternsByIndex[indexValue].First();
                var (marker, popup) = GeneratePatternAndPopup(
                    indexValue,
                    patternsByIndex,
                    horizontalScalerParams,
                    verticalScalerParams,
                    indexOffset,
                    pattern.Value,
                    pattern.Direction > 0,
                    pattern.IsPredicted,
                    lines);
                // Marker and popup are added together, or neither is when the marker could not be
                // placed.
                if (marker != null)
                {
                    elements.Add(marker);
                    elements.Add(popup);
                }
            }

            // All lines are yielded before any marker or popup.
            foreach (Line line in lines)
            {
                // each line is generated here
                yield return line;
            }

            foreach (UIElement element in elements)
            {
                // each pattern is generated here,
                yield return element;
            }
        }

        /// <summary>
        /// Creates the marker and the popup for the patterns at a given index.
        /// </summary>
        /// <param name="indexValue">The index value.</param>
        /// <param name="harmonicPatterns">The harmonic patterns.</param>
        /// <param name="horizontalScalerParams">The horizontal scaler params.</param>
        /// <param name="verticalScalerParams">The vertical scaler params.</param>
        /// <param name="indexOffset">The index offset.</param>
        /// <param name="price">The price of the marker.</param>
        /// <param name="bullish">if set to <c>true</c> [bullish].</param>
        /// <param name="forecast">if set to <c>true</c> [forecast].</param>
        /// <param name="patternLines">The pattern lines.</param>
        private (UIElement, UIElement) GeneratePatternAndPopup(
            int indexValue,
            ILookup<int, HarmonicPattern> harmonicPatterns,
            ScalerParams horizontalScalerParams,
            ScalerParams verticalScalerParams,
            int indexOffset,
            float price,
            bool bullish,
            bool forecast,
            List<Line> patternLines)
        {
            double x = GetCanvasXCoordinate(indexValue, horizontalScalerParams, indexOffset);
            double y = GetCanvasYCoordinate(price, verticalScalerParams);
            var polygon = CreateEllipse(x, y, bullish, forecast);
            // The card is built before the null check below, so this group's lines are already in
            // patternLines and are still yielded even when no marker is made.
            var patternGroup = CreateTooltipPopup(harmonicPatterns[indexValue], horizontalScalerParams, verticalScalerParams, indexOffset, patternLines);
            if (polygon == null)
            {
                return (null, null);
            }

            // The popup takes the marker's fill for its border and background. It is anchored at
            // the marker tip at z-index 1 and stays collapsed until the marker is clicked.
            var tooltipPopup = new HarmonicPatternPopup();
            tooltipPopup.DataContext = patternGroup;
            tooltipPopup.PopupBorder.BorderBrush = polygon.Fill;
            tooltipPopup.PopupBorder.Background = polygon.Fill;
            Canvas.SetLeft(tooltipPopup, x);
            Canvas.SetTop(tooltipPopup, y);
            Panel.SetZIndex(tooltipPopup, 1);
            tooltipPopup.Visibility = Visibility.Collapsed;

            // The popup's actual size is known only after layout, so alignment runs again after
            // each layout pass.
            tooltipPopup.LayoutUpdated += (_, __) =>
            {
                AlignTooltip(tooltipPopup);
            };
            // A hovered popup rises to z-index 2, above the other popups at 1, and returns to 1
            // when the pointer leaves.
            tooltipPopup.MouseEnter += (sender, args) => { Panel.SetZIndex(tooltipPopup, 2); };
            tooltipPopup.MouseLeave += (sender, args) => { Panel.SetZIndex(tooltipPopup, 1); };
            // The popup is stored in the marker's Tag, so the click handler finds it through the
            // sender.
            polygon.Tag = tooltipPopup;
            polygon.MouseLeftButtonDown += (_, args) =>
            {
                // The click only ever sets the popup to Visible.
                if (args.LeftButton == MouseButtonState.Pressed &&
                    _ is FrameworkElement fw &&
                    fw.Tag is HarmonicPatternPopup hpp)
                {
                    hpp.Visibility = Visibility.Visible;
                }
            };
            return (polygon, tooltipPopup);
        }

        /// <summary>
        /// Pulls a popup back inside RootCanvas when it overflows the right or bottom edge, and
        /// only those edges. With left 700, width 200 and a canvas width of 800, the overflow is
        /// 100, so left becomes 600. It returns early while the size is still zero, and a zero
        /// height skips only the vertical step.
        /// </summary>
        private void AlignTooltip(HarmonicPatternPopup tooltip)
        {
            if (tooltip.ActualWidth == 0)
            {
                return;
            }

            var left = Canvas.GetLeft(tooltip);
            var offsetDiffX = left + tooltip.ActualWidth - RootCanvas.ActualWidth;
            if (offsetDiffX > 0)
            {
                Canvas.SetLeft(tooltip, left - offsetDiffX);
            }

            if (tooltip.ActualHeight == 0)
            {
                return;
            }

            var top = Canvas.GetTop(tooltip);
            var offsetDiffY = top + tooltip.ActualHeight - RootCanvas.ActualHeight;
            if (offsetDiffY > 0)
            {
                Canvas.SetTop(tooltip, top - offsetDiffY);
            }
        }

        /// <summary>
        /// Builds the card model for one group of patterns and appends each line set it creates to
        /// patternLines.
        /// </summary>
        private PatternGroup CreateTooltipPopup(
            IEnumerable<HarmonicPattern> harmonicPatterns,
            ScalerParams horizontalScalerParams,
            ScalerParams verticalScalerParams,
            int indexOffset,
            List<Line> patternLines)
        {
            // Direction is taken from the group's first pattern and decides the card's Bullish
            // flag and the brush of every line in the group.
            var bullish = harmonicPatterns.First().Direction > 0;
            var tip = new PatternGroup() { Bullish = bullish };
            // Patterns are listed on the card in order of Period.
            foreach (var pattern in harmonicPatterns.OrderBy(p => p.Period))
            {
                // The three lists are built lazily for each pattern. Lines, ABCDLines and
                // DoubleLines are then drawn at most once per pattern, even when several set flags
                // map to the same set, and those entries share one list.
                List<Line> primaryLines = null;
                List<Line> secondaryLines = null;
                List<Line> tertiaryLines = null;
                Brush brush = GetBrushByBullish(bullish);

                // One card entry is made for each flag set in PatternTypes, so a combined value
                // adds several entries to the card.
                Enum.GetValues(typeof(HarmonicPatternType))
                    .Cast<HarmonicPatternType>()
                    .ForEach(patternType =>
                    {
                        // Flags that are not set on this pattern add nothing.
                        if (!pattern.PatternTypes[patternType])
                        {
                            return;
                        }

                        // The label is the single-pattern name for this type, direction and
                        // forecast state, then a space, then the pattern's Period.
                        var source = new PatternHighlight()
                        {
                            Label = string.Format(
                                "{0} {1}",
                                GetSinglePatternName(patternType, pattern.Direction, pattern.IsPredicted),
                                pattern.Period)
                        };

                        // W and M types draw Lines, ABCD types draw ABCDLines, and every other
                        // type draws DoubleLines.
                        if (HarmonicPattern.IsWMPatternType(patternType))
                        {
                            if (primaryLines == null)
                            {
                                primaryLines = CreateHarmonicPatternLines(
                                                                      horizontalScalerParams,
                                                                      verticalScalerParams,
                                                                      indexOffset,
                                                                      pattern,
                                                                      pattern.Lines,
                                                                      brush);

                                patternLines.AddRange(primaryLines);
                            }

                            source.Lines = primaryLines;
                        }
                        else if (HarmonicPattern.IsABCDPatternType(patternType))
                        {
                            if (secondaryLines == null)
                            {
                                secondaryLines = CreateHarmonicPatternLines(
                                                                        horizontalScalerParams,
                                                                        verticalScalerParams,
                                                                        indexOffset,
                                                                        pattern,
                                                                        pattern.ABCDLines,
                                                                        brush);

                                patternLines.AddRange(secondaryLines);
                            }

                            source.Lines = secondaryLines;
                        }
                        else
                        {
                            if (tertiaryLines == null)
                            {
                                tertiaryLines = CreateHarmonicPatternLines(
                                                                       horizontalScalerParams,
                                                                       verticalScalerParams,
                                                                       indexOffset,
                                                                       pattern,
                                                                       pattern.DoubleLines,
                                                                       brush);

                                patternLines.AddRange(tertiaryLines);
                            }

                            source.Lines = tertiaryLines;
                        }

                        tip.Patterns.Add(source);
                    });
            }

            return tip;
        }

        /// <summary>
        /// Turns each PSLine into a new Line in canvas coordinates, in the order given, and leaves
        /// adding them to the chart to the caller.
        /// </summary>
        private List<Line> CreateHarmonicPatternLines(
            ScalerParams horizontalScalerParams,
            ScalerParams verticalScalerParams,
            int indexOffset,
            HarmonicPattern pattern,
            List<PSLine> psLines,
            Brush lineStroke)
        {
            List<Line> lines = new List<Line>();
            psLines.ForEach(
                           l =>
                           {
                               Line line = new Line();
                               // Predicted patterns use the FADE effect, and the others use the
                               // series' default drop shadow.
                               line.Effect = pattern.IsPredicted ? DropShadowEffects.FADE : DefaultDropShadowEffect;
                               line.Fill = lineStroke;
                               line.StrokeThickness = DEFAULT_LINE_WIDTH;
                               line.Stroke = lineStroke;
                               // x1 and x2 are indices, placed on the same offset grid as the
                               // arrows. y1 and y2 are prices.
                               line.X1 = GetCanvasXCoordinate(l.x1, horizontalScalerParams, indexOffset);
                               line.X2 = GetCanvasXCoordinate(l.x2, horizontalScalerParams, indexOffset);
                               line.Y1 = GetCanvasYCoordinate(l.y1, verticalScalerParams);
                               line.Y2 = GetCanvasYCoordinate(l.y2, verticalScalerParams);
                               // The dash pattern depends on the pattern's type flags, direction
                               // and predicted state, so forecasts and pattern kinds can look
                               // different.
                               line.StrokeDashArray = ChartFormatHelper.GetDashArray(pattern.PatternTypes, pattern.Direction, pattern.IsPredicted);
                               line.Opacity = DEFAULT_LINE_OPACITY;
                               lines.Add(line);
                           });
            return lines;
        }

        /// <summary>
        /// Creates the visual for an UpArrow.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="bullish">if set to <c>true</c> [bullish].</param>
        /// <param name="forecasted">if set to <c>true</c> [forecasted].</param>
        /// <returns>
        /// returns the up arrow.
        /// </returns>
        private Polygon CreateEllipse(double x, double y, bool bullish, bool forecasted)
        {
            // Returns null when either coordinate is NaN or infinite, which is what suppresses the
            // marker and popup upstream.
            if (x.IsNotNaNorInfinity() && y.IsNotNaNorInfinity())
            {
                const double additionalOffset = 0;
                const int points = 7;
                const int middlePoints = 4;
                // The head is 16 wide and the shaft ends 20 below the tip. Because middlePoints /
                // 2 uses integer division, the shaft is 4 wide, spanning x - 2 to x + 2.
                var arrowSize = middlePoints * 4;
                var arrowHeight = middlePoints * 5;

                var brush = GetBrushByBullish(bullish);

                var polygon = new Polygon
                {
                    Effect = forecasted ? DropShadowEffects.FADE : DefaultDropShadowEffect,
                    Fill = brush,
                    StrokeThickness = 1.0f,
                    Stroke = brush,
                    Opacity = this.Opacity
                };

                // Add the points making the arrow
                polygon.Points = new PointCollection
                {
                    new Point(x, y + additionalOffset),
                    new Point(x + arrowSize / 2.0, y + additionalOffset + points),
                    new Point(x + middlePoints / 2, y + additionalOffset + points),
                    new Point(x + middlePoints / 2, y + additionalOffset + arrowHeight),
                    new Point(x - middlePoints / 2, y + additionalOffset + arrowHeight),
                    new Point(x - middlePoints / 2, y + additionalOffset + points),
                    new Point(x - arrowSize / 2.0, y + additionalOffset + points),
                    new Point(x, y + additionalOffset)
                };

                // Bearish arrows are turned 180 degrees around the tip, so they point down with
                // the tip still at the price.
                if (!bullish)
                {
                    polygon.RenderTransform = new RotateTransform(180, x, y);
                }

                return polygon;
            }

            return null;
        }

        /// <summary>
        /// Bullish shapes use PositiveBrush and bearish ones use NegativeBrush, both from the base
        /// series.
        /// </summary>
        private Brush GetBrushByBullish(bool bullish)
        {
            return bullish
                      ? PositiveBrush
                      : NegativeBrush;
        }

        private double GetCanvasXCoordinate(int index, ScalerParams horizontalScalerParams, int indexOffset)
        {
            // Adding 0.5 centres the point within its bar slot. Index 55 with offset 52 scales as
            // 3.5.
            var relativeIndex = index - indexOffset;
            return XAxis.GetScaledValue(relativeIndex + 0.5, horizontalScalerParams);
        }

        private double GetCanvasYCoordinate(float value, ScalerParams verticalScalerParams)
        {
            // Prices are scaled directly on the Y axis, with no offset.
            return YAxis.GetScaledValue(value, verticalScalerParams);
        }
    }
}
