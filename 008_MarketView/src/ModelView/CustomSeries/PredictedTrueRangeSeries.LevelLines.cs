/*
 * Builds the chart elements that draw one result's predicted range levels over the bars it covers.
 * It yields six horizontal markers and, when labels are on, one placed label per level plus a
 * leader line for any label that ends up left of the span. MoveNext steps through numbered states
 * held in state, and keeps the bar list, y scaler, edges, level coordinates and label slots in
 * fields so each step reuses earlier values. It also writes the owning series' minimumValue,
 * averageValue, maximumValue and periodLength as it goes.
 */
namespace ModelView.CustomSeries
{
	using Infragistics.Controls.Charts;
	using MarketView;
	using Shared;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using Utility.Helpers;

	public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
	{
		private sealed partial class FrameworkElementIterator : IEnumerable<FrameworkElement>, IEnumerable, IEnumerator<FrameworkElement>, IDisposable, IEnumerator
		{
			/// <summary>
			/// Every case sets state to -1 before doing its work, so if a step throws, any later
			/// call reaches default and returns false instead of repeating that step.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				PredictedTrueRangeSeries series = Owner;
				switch (state)
				{
					case 0:
					{
						// Reset the series' range fields first, so a chart with no matching
						// result leaves zeros and periodLength -1 rather than values from an
						// earlier draw.
						state = -1;
						series.maximumValue = 0d;
						series.averageValue = 0d;
						series.minimumValue = 0d;
						series.periodLength = -1;
						// History and future bars are merged with unassigned entries dropped, and
						// Union removes duplicates. The list is kept in a field because
						// ArrangeLabels needs it in state 6.
						bars = LinqHelper.WhereAssigned<IBar>(chart.HistoryViewBars).Union(LinqHelper.WhereAssigned<IBar>(chart.FutureViewBars)).ToList();
						int startIndex, length, period;
						// When no range is found the sequence is empty and the series keeps the
						// reset values set above.
						if (!series.TryFindResultRange(bars, result, out startIndex, out length, out period))
							return false;
						series.periodLength = period;
						ScalerParams xParams = new ScalerParams(series.SeriesViewer.WindowRect, series.ViewportRect, series.XAxis.IsInverted);
						// The y scaler is stored in a field because states 1 to 5 scale further
						// values with it, while the x scaler is only needed here.
						scalerParams = new ScalerParams(series.SeriesViewer.WindowRect, series.ViewportRect, series.yAxis.IsInverted);
						leftEdge = series.minimumValue = series.XAxis.GetScaledValue(startIndex, xParams);
						// The right edge is the start of the slot after the range minus one pixel.
						// For example, startIndex 10 and length 5 give x(10) to x(15) - 1, so the
						// marker stops just before the next slot.
						rightEdge = series.averageValue = series.XAxis.GetScaledValue(startIndex + length, xParams) - 1d;
						entryY = series.yAxis.GetScaledValue(result.AverageHighValue, scalerParams);
						series.maximumValue = entryY;
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, entryY, ResourceStrings.Lookup(154976));
						state = 1;
						return true;
					}
					case 1:
						state = -1;
						exitY = series.yAxis.GetScaledValue(result.AverageLowValue, scalerParams);
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, exitY, ResourceStrings.Lookup(155004));
						state = 2;
						return true;
					case 2:
						state = -1;
						// This midpoint is taken between the two screen coordinates, not by
						// scaling a data value.
						midY = (entryY + exitY) / 2d;
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, midY, ResourceStrings.Lookup(155032));
						state = 3;
						return true;
					case 3:
						state = -1;
						highY = series.yAxis.GetScaledValue(result.MaximumHighValue, scalerParams);
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, highY, ResourceStrings.Lookup(155019));
						state = 4;
						return true;
					case 4:
						state = -1;
						lowY = series.yAxis.GetScaledValue(result.MaximumLowValue, scalerParams);
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, lowY, ResourceStrings.Lookup(154991));
						state = 5;
						return true;
					case 5:
						state = -1;
						// This is the pixel midpoint between the high and low lines, built the
						// same way as midY.
						closeMidY = (lowY + highY) / 2d;
						currentElement = series.CreateIndicatorMarker(chart, leftEdge, rightEdge, closeMidY, ResourceStrings.Lookup(155047));
						state = 6;
						return true;
					case 6:
					{
						state = -1;
						// Labels and leader lines are produced only when showLabels is set;
						// otherwise the sequence ends after the six markers.
						if (!showLabels)
							return false;
						// The label width is half the gap between the high and exit lines less 6,
						// clamped to 6..12. For example, highY 100 and exitY 140 give |(-46)/2| =
						// 23, clamped to 12. With exitY 110 the result is |(-16)/2| = 8.
						double labelWidth = Math.Max(6d, Math.Min(12d, Math.Abs((highY - exitY - 6d) / 2d)));

						FrameworkElement entryLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216674), result.AverageHigh, FormatValue(series.yAxis, chart, result.AverageHighValue)), labelWidth, true);
						// The label's visibility binds to the indicator item under the same key as
						// its marker, so the label follows that level's visibility.
						entryLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(154976)]));
						AnnotatedBarSlot entrySlot = series.CreateAnnotation(entryLabel, leftEdge, rightEdge, entryY, false);

						FrameworkElement exitLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216715), result.AverageLow, FormatValue(series.yAxis, chart, result.AverageLowValue)), labelWidth, true);
						exitLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(155004)]));
						AnnotatedBarSlot exitSlot = series.CreateAnnotation(exitLabel, leftEdge, rightEdge, exitY, false);

						FrameworkElement midLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216756), result.MiddleHigh, FormatValue(series.yAxis, chart, result.MiddleHighValue)), labelWidth, false);
						midLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(155032)]));
						AnnotatedBarSlot midSlot = series.CreateAnnotation(midLabel, leftEdge, rightEdge, midY, false);

						FrameworkElement highLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216797), result.MaximumHigh, FormatValue(series.yAxis, chart, result.MaximumHighValue)), labelWidth, true);
						highLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(155019)]));
						AnnotatedBarSlot highSlot = series.CreateAnnotation(highLabel, leftEdge, rightEdge, highY, true);

						FrameworkElement lowLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216838), result.MaximumLow, FormatValue(series.yAxis, chart, result.MaximumLowValue)), labelWidth, true);
						lowLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(154991)]));
						AnnotatedBarSlot lowSlot = series.CreateAnnotation(lowLabel, leftEdge, rightEdge, lowY, true);

						FrameworkElement closeMidLabel = series.CreateLegendItem(string.Format(ResourceStrings.Lookup(216879), result.MiddleLow, FormatValue(series.yAxis, chart, result.MiddleLowValue)), labelWidth, false);
						closeMidLabel.SetBinding(UIElement.VisibilityProperty, series.CreateItemBinding(series.indicatorItems[ResourceStrings.Lookup(155047)]));
						AnnotatedBarSlot closeMidSlot = series.CreateAnnotation(closeMidLabel, leftEdge, rightEdge, closeMidY, true);

						lineBrush = ResourceLookup.GetBorderBrush().WithOpacity(0.25);
						lineThickness = 0.5;
						// ArrangeLabels sets each slot's Placement. The slots are passed in a
						// different order from the placements array below, which only fixes the
						// order in which they are yielded.
						series.ArrangeLabels(rightEdge, bars, entrySlot, midSlot, exitSlot, highSlot, closeMidSlot, lowSlot);
						Rect entryPlacement = entrySlot.Placement;
						// After arrangement, maximumValue is replaced by the entry label's top so
						// it reflects where the label was placed rather than the entry line.
						series.maximumValue = entryPlacement.Y;
						placements = new AnnotatedBarSlot[] { entrySlot, exitSlot, highSlot, lowSlot, midSlot, closeMidSlot };
						placementIndex = 0;
						// Breaking here falls into the loop below, which yields the first label
						// that has an element.
						break;
					}
					case 7:
					{
						state = -1;
						Rect placement = currentPlacement.Placement;
						// A leader is drawn only for a label placed left of the span. It runs
						// along the label's bottom edge from left to right, then to the slot's
						// Value point.
						if (placement.Left < leftEdge)
						{
							Polyline leader = new Polyline();
							PointCollection points = new PointCollection();
							points.Add(new Point(placement.X, placement.Y + placement.Height));
							points.Add(new Point(placement.X + placement.Width, placement.Y + placement.Height));
							Point value = currentPlacement.Value;
							points.Add(new Point(value.X, value.Y));
							leader.Points = points;
							leader.Stroke = lineBrush;
							leader.StrokeThickness = lineThickness;
							currentElement = leader;
							state = 8;
							return true;
						}
						// With no leader for this label, the enumerator moves to the next slot.
						currentPlacement = null;
						placementIndex++;
						break;
					}
					// State 8 runs after a leader has been yielded and only moves on to the next
					// slot.
					case 8:
						state = -1;
						currentPlacement = null;
						placementIndex++;
						break;
					default:
						return false;
				}

				// Slots with a null Element are skipped. Each yielded label widens minimumValue to
				// the leftmost label x and is positioned on the Canvas before it is returned.
				while (placementIndex < placements.Length)
				{
					currentPlacement = placements[placementIndex];
					if (currentPlacement.Element != null)
					{
						Rect placement = currentPlacement.Placement;
						series.minimumValue = Math.Min(placement.X, series.minimumValue);
						Canvas.SetLeft(currentPlacement.Element, placement.X);
						Canvas.SetTop(currentPlacement.Element, placement.Y);
						currentElement = currentPlacement.Element;
						state = 7;
						return true;
					}
					placementIndex++;
				}
				// Once all slots are done the array is released. state is still -1, so further
				// calls return false.
				placements = null;
				return false;
			}

			FrameworkElement IEnumerator<FrameworkElement>.Current
			{
				get
				{
					return currentElement;
				}
			}

			void IEnumerator.Reset()
			{
				// The sequence rebuilds its state from the chart on first call and cannot be
				// rewound.
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				get
				{
					return currentElement;
				}
			}
		}
	}
}
