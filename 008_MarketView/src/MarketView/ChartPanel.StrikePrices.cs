/*
 * Positions overlay labels on canvases drawn above the chart's plot grid, and picks the values and
 * colours those labels show. The value helpers take the last assigned numeric entry for a column
 * in a chart view model. They return its "y" or "z" extra value or its NumericValue, and fall back
 * to NaN when there is nothing to read. Each placer converts the plot grid's corners into canvas
 * coordinates, then scales a value through a Y axis using ScalerParams built from the chart's
 * window and viewport. Labels are looked up by their ToolTip key and created only when missing, so
 * repeated calls reuse one control and just update its data and position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Utility;
using Utility.Helpers;
using ModelView;
using ModelView.Models;
using ModelView.Views;
using Shared;

namespace MarketView
{
	internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView
	{
		/// <summary>
		/// Returns the "y" extra value of the last assigned numeric entry in the indicator's
		/// column. A null chart, a missing column or no numeric entries all give NaN; any exception
		/// is logged and also gives NaN.
		/// </summary>
		private double GetIndicatorPrimaryPosition(ViewIndicatorItem uppStrike, ChartViewModel2 bubbleChart, AxisType axis)
		{
			try
			{
				var values = bubbleChart?.CalculatedValuesByColumn.ItemWithKeyOrDefault(uppStrike.AbbreviationHash)?.WhereAssigned().Where(v => v.IsNumber);
				if (values.IsNone()) return double.NaN;
				return values.Last().GetExtraValue<double>("y");
			}
			catch (Exception ex)
			{
				ErrorLogger.LogError(ex, string.Format("{0}({1},{2})", nameof(GetIndicatorPrimaryPosition), uppStrike, bubbleChart));
				return double.NaN;
			}
		}

		/// <summary>
		/// Same lookup as the primary position, but reads the "z" extra value instead of "y".
		/// </summary>
		private double GetIndicatorSecondaryPosition(ViewIndicatorItem uppStrike, ChartViewModel2 bubbleChart, AxisType axis)
		{
			try
			{
				var values = bubbleChart?.CalculatedValuesByColumn.ItemWithKeyOrDefault(uppStrike.AbbreviationHash)?.WhereAssigned().Where(v => v.IsNumber);
				if (values.IsNone()) return double.NaN;
				return values.Last().GetExtraValue<double>("z");
			}
			catch (Exception ex)
			{
				ErrorLogger.LogError(ex, string.Format("{0}({1},{2})", nameof(GetIndicatorSecondaryPosition), uppStrike, bubbleChart));
				return double.NaN;
			}
		}

		private double GetNumericValueForAxis(long colNum, ChartViewModel2 bubbleChart, AxisType axis)
		{
			try
			{
				var values = bubbleChart?.CalculatedValuesByColumn.ItemWithKeyOrDefault(colNum)?.WhereAssigned().Where(v => v.IsNumber);
				if (values.IsNone()) return double.NaN;
				// Left takes the first numeric entry and any other axis takes the last; for
				// entries 10, 12, 15 that gives 10 for Left and 15 otherwise.
				return axis == AxisType.Left ? values.FirstOrDefault().NumericValue : values.LastOrDefault().NumericValue;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogError(ex, string.Format("{0}({1},{2},{3})", nameof(GetNumericValueForAxis), colNum, bubbleChart, axis));
				return double.NaN;
			}
		}

		private Color GetIndicatorBrush(ViewIndicatorItem strike)
		{
			var line = strike.ViewModelObject as DataModel.Line;
			// A Line's own Style string is parsed, with the item's resource style as the fallback;
			// any other object uses the resource style directly.
			var style = line != null ? line.Style.ParseStyleOrDefault(ResourceLookup.GetItemStyle(strike)) : ResourceLookup.GetItemStyle(strike);
			return StyleExtensions.GetStyleColor(style, Series.BrushProperty);
		}

		private Color GetBullishBearishBrush(ViewIndicatorItem strike)
		{
			// Reads the panel's own viewModel rather than a chart passed in by the caller.
			var value = viewModel?.CalculatedValuesByColumn.ItemWithKeyOrDefault(strike.AbbreviationHash)?.WhereAssigned().Where(v => v.IsNumber);
			var style = ResourceLookup.GetItemStyle(strike);
			if (value.IsNone()) return StyleExtensions.GetStyleColor(style, Series.BrushProperty);
			// Only an explicit false "IsIncreasingColor" on the last numeric entry selects the
			// negative brush; true, or no entries at all, gives the normal brush.
			if (!value.Last().GetExtraValue<bool>("IsIncreasingColor")) return StyleExtensions.GetStyleColor(style, ModelView.CustomSeries.BullishBearishSeries.NegativeBrushProperty);
			return StyleExtensions.GetStyleColor(style, Series.BrushProperty);
		}

		private string FormatColorString(Color brush)
		{
			return string.Format("R:{0}, G:{1}, B:{2}, A{3}", brush.R, brush.G, brush.B, brush.A);
		}

		private CustomNumericYAxis SelectYAxis(AxisType axis)
		{
			return axis != AxisType.Left ? leftYAxis : rightYAxis;
		}

		private void PlaceAxisLabel(string label, double value, string caption, string color, AxisType axis)
		{
			// The ToolTip string is the label's identity, so each key has one ContentControl on
			// drawingCanvas2.
			var lbl = drawingCanvas2.Children.OfType<ContentControl>().FirstOrDefault(i => (string)i.ToolTip == label);
			if (lbl is null)
			{
				var dataResource = (axis == AxisType.Left) ? "LeftIdxLabel" : "RightIdxLabel";
				lbl = new ContentControl() { ToolTip = label, ContentTemplate = (DataTemplate)drawingCanvas2.Resources[dataResource] };
				drawingCanvas2.Children.Add(lbl);
			}
			// The template reads the colour from Key and the caption from Value.
			lbl.DataContext = new KeyValuePair<string, string>(color, caption);

			var prev = plotGrid.TranslatePoint(new Point(0, 0), drawingCanvas2);
			var post = plotGrid.TranslatePoint(new Point(plotGrid.ActualWidth, plotGrid.ActualHeight), drawingCanvas2);
			// A default (0,0) translated point is treated as not laid out yet; the label keeps its
			// new data but is not moved.
			if (prev == default || post == default)
			{
				return;
			}
			var scParams = new ScalerParams(DataChart.ActualWindowRect, DataChart.ViewportRect, leftYAxis.IsInverted);

			var labelTranslation = SelectYAxis(axis).GetScaledValue(value, scParams);
			// Zero, negative or non-finite scaled values leave the label at its previous position.
			if (labelTranslation.IsReal() && labelTranslation > 0)
			{
				Canvas.SetTop(lbl, prev.Y + labelTranslation);
				// Left labels sit 68 units left of the plot's left edge, and right labels sit at
				// its right edge.
				Canvas.SetLeft(lbl, axis == AxisType.Left ? prev.X - 68 : post.X);
			}
		}

		private void PlaceRightAxisLabel(string label, double value, string caption, string color, double offset)
		{
			var lbl = drawingCanvas2.Children.OfType<ContentControl>().FirstOrDefault(i => (string)i.ToolTip == label);
			if (lbl is null)
			{
				// The label starts hidden and is shown only once a valid position is found, so a
				// new label never flashes at the canvas origin.
				lbl = new ContentControl() { ToolTip = label, ContentTemplate = drawingCanvas2.FindResource("RightAxisValueLabel") as DataTemplate, Visibility = Visibility.Hidden };
				drawingCanvas2.Children.Add(lbl);
			}
			lbl.DataContext = new KeyValuePair<string, string>(color, caption);

			var prev = plotGrid.TranslatePoint(new Point(0, 0), drawingCanvas2);
			var post = plotGrid.TranslatePoint(new Point(plotGrid.ActualWidth, plotGrid.ActualHeight), drawingCanvas2);
			// A zero offset also skips placement, which leaves a newly created label hidden.
			if (prev == default || post == default || offset == 0)
			{
				return;
			}
			var scParams = new ScalerParams(DataChart.ActualWindowRect, DataChart.ViewportRect, leftYAxis.IsInverted);

			var labelTranslation = SelectYAxis(AxisType.Right).GetScaledValue(value, scParams);
			if (labelTranslation.IsReal() && labelTranslation > 0)
			{
				// Anchored from the bottom: with prev.Y 5 and translation 100, the bottom is set
				// to -104.
				Canvas.SetBottom(lbl, -(prev.Y + labelTranslation - 1));
				Canvas.SetLeft(lbl, prev.X + offset);
				lbl.Visibility = Visibility.Visible;
			}
		}

		public void ResetStrikePriceControls()
		{
			foreach (var strkLbl in DrawingCanvas.Children.OfType<StrikePriceInfoControl>())
			{
				strkLbl.Reset();
			}
		}

		public void RecreateStrikePriceWindows()
		{
			foreach (var strkLbl in DrawingCanvas.Children.OfType<StrikePriceInfoControl>())
			{
				strkLbl.RecreateWindow();
			}
		}

		private void UpdateStrikePriceInfo(long colNum, double value, float pctOTM, DataModel.OptionStrikePrices opts, DisplayFactor left, DisplayFactor right)
		{
			// Strike controls are keyed by the boxed long column number stored in ToolTip.
			var strkLbl = DrawingCanvas.Children.OfType<StrikePriceInfoControl>().FirstOrDefault(i => i.ToolTip is long column && column == colNum);
			if (strkLbl is null)
			{
				strkLbl = new StrikePriceInfoControl();
				strkLbl.ToolTip = colNum;
				ContentControl lbl = new ContentControl();
				lbl.DataContext = viewModel;
				lbl.Style = ResourceLookup.GetMarkerStyle();
				strkLbl.Content = lbl;
				// SetData runs only when the control is created and the feature is licensed, so
				// later calls for the same column do not refresh opts.
				if (viewModel.IsStrikePricesDeltaLicensed)
					strkLbl.SetData(opts, pctOTM, left, right, viewModel.StrikePricesDeltaFormat);
				DrawingCanvas.Children.Add(strkLbl);
			}
			var prev = plotGrid.TranslatePoint(new Point(0, 0), DrawingCanvas);
			var post = plotGrid.TranslatePoint(new Point(plotGrid.ActualWidth, plotGrid.ActualHeight), DrawingCanvas);
			var scParams = new ScalerParams(DataChart.ActualWindowRect, DataChart.ViewportRect, leftYAxis.IsInverted);
			var labelTranslation = SelectYAxis(AxisType.Right).GetScaledValue(value, scParams);
			if (labelTranslation.IsReal())
			{
				// Placement happens only when LookForward exceeds 1; otherwise a new control stays
				// where the canvas puts it by default.
				if (viewModel.LookForward > 1)
				{
					// A translation of 15 becomes max(0, -5) = 0, so the control never rises above
					// the canvas top.
					labelTranslation = Math.Max(0, labelTranslation - 20); // 20 is the offset value (just a fixed value)
					Canvas.SetTop(strkLbl, labelTranslation);
					Canvas.SetLeft(strkLbl, post.X - 24);
					strkLbl.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// The body is empty, so calling this changes nothing.
		/// </summary>
		public void NoOpRefresh()
		{
		}
	}
}
