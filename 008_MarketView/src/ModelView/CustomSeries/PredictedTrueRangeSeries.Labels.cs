/*
 * Lays out the price labels for the predicted true range series and builds the table rows that
 * describe each prediction. ArrangeLabels right-aligns every label slot in a shared column just
 * past the bars, clamped to the viewport, then hides one label of a pair whose points sit too
 * close vertically and nudges the neighbouring labels away. CreateIndicatorItem turns a prediction
 * result into a PredictionRow and marks whether the first bar reached the average high or low.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BusinessServer;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
	public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
	{
		private void ArrangeLabels(double max, IEnumerable<IBar> all, AnnotatedBarSlot pMaximumHighValue, AnnotatedBarSlot pAverageHighValue, AnnotatedBarSlot pAverageLowValue, AnnotatedBarSlot pMaximumLowValue, AnnotatedBarSlot pMidPointHighValue,
		                           AnnotatedBarSlot pMidPointLowValue)
		{
			var firstThree = LinqHelper.Enumerate(pMaximumHighValue, pAverageHighValue, pAverageLowValue);
			var lastThree = LinqHelper.Enumerate(pMaximumLowValue, pMidPointHighValue, pMidPointLowValue);
			// Union drops repeated slot references, so a slot passed twice is placed once.
			var distinct = firstThree.Union(lastThree);
			var maxWidth = distinct.Select(o => o.Placement.Width).Max();
			// Example: bars reach x = 300 and the widest label is 40, so labels end at x = 344
			// unless the viewport's right edge is smaller.
			double axisValue = max + maxWidth + 4;
			Rect bounds = SeriesViewer.ViewportRect;
			var labelRight = Math.Min(axisValue, bounds.Right);

			foreach (var item in distinct)
				SetPlacementX(item, labelRight - item.Placement.Width);

			// Screen Y grows downward, so this gap is positive when the maximum-high point lies
			// above the average-high point.
			var highGap = pAverageHighValue.Value.Y - pMaximumHighValue.Value.Y;

			// Example: with a 14 px label, a gap of 18 px or less clears the average-high element,
			// lifts the maximum-high label to end 2 px above its point and starts the average-low
			// label 2 px below its point.
			if (highGap <= pAverageHighValue.Placement.Height + 4)
			{
				pAverageHighValue.Element = null;

				SetPlacementY(pMaximumHighValue, pMaximumHighValue.Value.Y - pMaximumHighValue.Placement.Height - 2);

				SetPlacementY(pAverageLowValue, pAverageLowValue.Value.Y + 2);
			}

			// The midpoint pair follows the same rule, with the maximum-low label moved above its
			// point.
			var midPointGap = pMidPointLowValue.Value.Y - pMidPointHighValue.Value.Y;

			if (midPointGap <= pMidPointHighValue.Placement.Height + 4)
			{
				pMidPointHighValue.Element = null;

				SetPlacementY(pMaximumLowValue, pMaximumLowValue.Value.Y - pMaximumLowValue.Placement.Height - 2);

				SetPlacementY(pMidPointLowValue, pMidPointLowValue.Value.Y + 2);
			}
		}

		/// <summary>
		/// Rect is a value type, so the whole placement is replaced with only X changed.
		/// </summary>
		private void SetPlacementX(AnnotatedBarSlot marker, double xPosition)
		{
			marker.Placement = new Rect(xPosition, marker.Placement.Y, marker.Placement.Width, marker.Placement.Height);
		}

		private void SetPlacementY(AnnotatedBarSlot marker, double yPosition)
		{
			marker.Placement = new Rect(marker.Placement.X, yPosition, marker.Placement.Width, marker.Placement.Height);
		}

		private static String FormatValue(NumericYAxis yAxisPredictedTrueRange, ChartViewModel2 chart, float value)
		{
			// Prices use the market resolved from the chart's current symbol.
			return chart.MarketFromSymbol(chart.Symbol).Format(value);
		}

		private PredictionRow CreateIndicatorItem(ChartViewModel2 chart, PredictedTrueRangeResult item, IBar first)
		{
			// A missing chart or result yields no row.
			if (chart == null || item == null)
				return null;

			var row = new PredictionRow { Years = item.YearsAnalyzed };
			row.MonthYear = new DateTime(item.Year, item.Month, 1).ToString(ResourceStrings.Lookup(166341));
			row.Move = item.Move.ToString();
			row.Confidence = item.Confidence;
			row.MaximumHigh = string.Format(ResourceStrings.Lookup(167394), item.MaximumHigh);
			row.MaximumHighValue = FormatValue(yAxis, chart, item.MaximumHighValue);
			row.AverageHigh = string.Format(ResourceStrings.Lookup(167394), item.AverageHigh);
			row.AverageHighValue = FormatValue(yAxis, chart, item.AverageHighValue);
			row.AverageLow = string.Format(ResourceStrings.Lookup(167394), item.AverageLow);
			row.AverageLowValue = FormatValue(yAxis, chart, item.AverageLowValue);
			row.MaximumLow = string.Format(ResourceStrings.Lookup(167394), item.MaximumLow);
			row.MaximumLowValue = FormatValue(yAxis, chart, item.MaximumLowValue);
			row.MidPointHigh = string.Format(ResourceStrings.Lookup(167394), item.MiddleHigh);
			row.MidPointHighValue = FormatValue(yAxis, chart, item.MiddleHighValue);
			row.MidPointLow = string.Format(ResourceStrings.Lookup(167394), item.MiddleLow);
			row.MidPointLowValue = FormatValue(yAxis, chart, item.MiddleLowValue);

			// Without a first bar, both test columns stay unset.
			if (first == null)
				return row;

			// NaN prices skip the test; a tick means the first bar reached the predicted average
			// level.
			if (!float.IsNaN(first.High))
			{
				if (first.High >= item.AverageHighValue)
					row.PredictedHightTest = "✓";
			}

			if (!float.IsNaN(first.Low))
			{
				if (first.Low <= item.AverageLowValue)
					row.PredictedLowTest = "✓";
			}

			return row;
		}

		/// <summary>
		/// Returns null when count is not positive or the bounds are empty.
		/// </summary>
		internal static int? MeasureTextLines(Rect bounds, int count, string text)
		{
			if (count > 0)
			{
				if (!bounds.IsEmpty)
				{
					Size size = CreateTextBlock(text, t =>
					{
						t.Foreground = ResourceLookup.GetBorderBrush();
						t.FontWeight = FontWeights.Bold;
					}).DesiredSize;
					// Example: text 50 px wide, count 10, bounds 200 px gives ceil(2.5) + 1 = 4
					// lines.
					return (int)Math.Ceiling(size.Width * count / bounds.Width) + 1;
				}
			}

			return null;
		}

		private bool IsSameRegion(ViewIndicator viewIndicator)
		{
			// Only primary base indicators are compared by region; any other indicator is never
			// treated as same-region.
			if (IndicatorHelpers.IsPrimaryBase(viewIndicator))
				return viewIndicator.Region == indicator.Region;

			return false;
		}

		/// <summary>
		/// One label: its visual element, its screen rectangle and the data point it annotates.
		/// </summary>
		private sealed class AnnotatedBarSlot
		{
			public FrameworkElement Element { get; set; }

			public Rect Placement { get; set; }

			public Point Value { get; set; }
		}
	}
}
