/*
 * Builds the WPF labels and leader lines that mark each predicted move's high and low prices on
 * the chart. For each move the method finds the bars holding the high and low, places a price
 * label just above or below the bars under it, and yields a thin polyline linking the label to
 * that bar. All elements' visibility is bound to the indicator, so they show and hide together.
 */
using BusinessServer;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ModelView.CustomSeries
{
    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// An iterator, so nothing is built until the caller enumerates it. Each move yields up to
        /// four elements: high label and marker first, then low label and marker.
        /// </summary>
        private IEnumerable<UIElement> CreatePredictedTrueRangeElements(PredictedTrueRangeResult result, IEnumerable<IBar> bars, ViewIndicator indicator)
        {
            var formatter = new AlternatingLabelFormatter();
            var scaler = new ScalerParams(SeriesViewer.WindowRect, Viewport, XAxis.IsInverted);
            var background = (DataContext as ChartViewModel2).ChartBackgroundColorResolved;
            // The label colour is the chart background colour at 30% opacity.
            var fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(background)) { Opacity = 0.3 };
            formatter.Foreground = fill;
            var lineBrush = Brushes.Indigo.Clone();
            lineBrush.Opacity = 0.25;
            foreach (var move in result.Moves)
            {
                // An index of -1 means that side has no matching bar, so its label and marker are
                // skipped.
                var (lowIndex, highIndex) = GetMoveIndexRange(bars, move);
                if (highIndex != -1)
                {
                    var bar = bars.ElementAt(highIndex);
                    // Shows up to five decimals and drops trailing zeros, so 1.23000 prints as
                    // 1.23.
                    var txt = CreateTextBlock(string.Format("{0:0.#####}", move.High), formatter.ApplyFirstStyle);
                    txt.SetBinding(UIElement.VisibilityProperty, CreateIndicatorBinding(indicator));
                    var x = XAxis.GetScaledValue(highIndex + 0.5, scaler);
                    // x is the bar slot's centre, and this shifts the label 4 px right of centred.
                    // A 40 px label at x = 100 spans 84 to 124.
                    var left = x - txt.DesiredSize.Width / 2 + 4;
                    Canvas.SetLeft(txt, left);
                    // The first span value, taken over the label's width, is the edge the label
                    // sits 2 px above.
                    var (y, _) = ComputeSpan(bars, left, left + txt.DesiredSize.Width, null);
                    Canvas.SetTop(txt, y - txt.DesiredSize.Height - 2);
                    yield return txt;

                    var barY = yAxis.GetScaledValue(bar.High, scaler);
                    // The marker runs 2 px below the label, then slants to 1 px above the bar's
                    // high.
                    var priceMarker = new Polyline
                    {
                        Points = new PointCollection
                        {
                            new Point(x - txt.DesiredSize.Width / 2, y + 2),
                            new Point(x + txt.DesiredSize.Width, y + 2),
                            new Point(x, barY - 1)
                        },
                        Stroke = lineBrush,
                        StrokeThickness = 0.5
                    };
                    priceMarker.SetBinding(UIElement.VisibilityProperty, CreateIndicatorBinding(indicator));
                    yield return priceMarker;
                }
                if (lowIndex != -1)
                {
                    var bar = bars.ElementAt(lowIndex);
                    var txt = CreateTextBlock(string.Format("{0:0.#####}", move.Low), formatter.ApplySecondStyle);
                    txt.SetBinding(UIElement.VisibilityProperty, CreateIndicatorBinding(indicator));
                    var x = XAxis.GetScaledValue(lowIndex + 0.5, scaler);
                    var left = x - txt.DesiredSize.Width / 2 + 4;
                    Canvas.SetLeft(txt, left);
                    // The low side uses the second span value, hangs the label 2 px below it, and
                    // ends its marker 1 px under the bar's low.
                    var (_, y) = ComputeSpan(bars, left, left + txt.DesiredSize.Width, null);
                    Canvas.SetTop(txt, y + 2);
                    yield return txt;

                    var barY = yAxis.GetScaledValue(bar.Low, scaler);
                    var priceMarker = new Polyline
                    {
                        Points = new PointCollection
                        {
                            new Point(x + txt.DesiredSize.Width, y - 2),
                            new Point(x - txt.DesiredSize.Width / 2, y - 2),
                            new Point(x, barY + 1)
                        },
                        Stroke = lineBrush,
                        StrokeThickness = 0.5
                    };
                    priceMarker.SetBinding(UIElement.VisibilityProperty, CreateIndicatorBinding(indicator));
                    yield return priceMarker;
                }
            }
        }
    }
}
