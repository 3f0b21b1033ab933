/*
 * Updates the text labels in a chart's visual tree to follow a crosshair position given as a
 * fractional bar index or a cursor x. The labels covered are a series price label, the two
 * stacked-column labels, the bar legend, the current-date label and the labels of free custom
 * lines. Each value is read from the calculated values in State, which are keyed by abbreviation
 * hash, and formatted for the market of State.Symbol. When the application is Evergreen with
 * ShowPrices off, price labels show EvergreenPrice instead of computed values. For custom lines, a
 * vertical line at the cursor is intersected with each drawn line, and the crossing is mapped back
 * to a Y-axis value.
 */
using Infragistics.Controls.Charts;
using ModelView;
using ModelView.Models;
using ModelView.Views;
using ModelView.Views.Controls;
using Shared;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utility;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed partial class ChartPanel
    {
        private sealed partial class CrosshairSynchronizer
        {
            private void UpdateSeriesLabel(Infragistics.Controls.Charts.Series series, double index)
            {
                // SingleOrDefault throws if more than one TextBlock in the viewer matches the
                // price-label name, so exactly zero or one such label is expected.
                var label = series.SeriesViewer.VisualDescendants<TextBlock>()
                    .SingleOrDefault(LabelPredicates.Predicates.IsPriceLabel);

                if (label != null)
                {
                    SetLabelText(label, series, index);

                    // SetLabelText leaves an empty string for a negative or non-real index, so the
                    // label collapses instead of showing a blank box.
                    label.Visibility = string.IsNullOrEmpty(label.Text)
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
            }

            private void UpdateStackedColumnLabels(Infragistics.Controls.Charts.StackedColumnSeries series, double index)
            {
                var labels = series.SeriesViewer.VisualDescendants<TextBlock>()
                    .Where(LabelPredicates.Predicates.IsNamedLabel).ToList();
                // The two labels are found by name prefix, not by position meaning. IsNamedLabel
                // also matches the exact price-label name, because StartsWith includes equality.
                // Any count other than two leaves the labels untouched.
                if (labels.Count != 2)
                    return;

                if (ApplicationContext.Instance.Evergreen)
                {
                    if (!ApplicationContext.Instance.ShowPrices)
                    {
                        labels[0].Text = ApplicationContext.Instance.EvergreenPrice;
                        labels[1].Text = ApplicationContext.Instance.EvergreenPrice;
                        return;
                    }
                }

                if (index.IsReal())
                {
                    var indicator = series.SeriesViewer.DataContext as ViewIndicator;
                    if (indicator != null)
                    {
                        // Math.Round here uses the default banker's rounding, so 2.5 becomes 2.
                        // SetLabelText and ToNullableInt round away from zero and would give 3.
                        var position = (int)Math.Round(index);
                        var hash = indicator.AbbreviationHash;
                        var valuesByIndicator = State.CalculatedValuesByIndicator;
                        if (valuesByIndicator.ContainsKey(hash))
                        {
                            // ElementAtOrDefault yields null past the end of the list, which falls
                            // through to clearing both labels.
                            var bar = valuesByIndicator[hash].ElementAtOrDefault(position);
                            if (bar != null)
                            {
                                var market = State.MarketFromSymbol(State.Symbol);
                                if (market != null)
                                {
                                    // The first label gets the stacked top and the second gets the
                                    // base. For example, AMin 10 and AMax 5 give 15 and 10.
                                    labels[0].Text = MarketFormatter.ToString(market, DisplayFactor.Effective,
                                        (object)(bar.AMax.NumericValue + bar.AMin.NumericValue));
                                    labels[1].Text = MarketFormatter.ToString(market, DisplayFactor.Effective,
                                        (object)bar.AMin.NumericValue);
                                    return;
                                }
                            }
                        }
                    }
                }

                // Reached for a non-real index, a missing indicator, hash or bar, or an unknown
                // market, so stale values never linger.
                labels[0].Text = "";
                labels[1].Text = "";
            }

            private void UpdateBarLegend(Infragistics.Controls.Charts.FinancialPriceSeries priceSeries,
                double position, bool useHeikinAshi)
            {
                var legend = priceSeries.SeriesViewer.VisualDescendants<ModelView.Views.Controls.BarLegendControl>().FirstOrDefault();

                if (legend != null)
                {
                    var chart = RegionView.RegionChartControl.Chart;
                    var series = chart.Series.FirstOrDefault(LabelPredicates.Predicates.IsVisibleSeries);
                    // The first hidden series is passed to the legend as the previous-close
                    // series, next to the first visible one.
                    var preclose = chart.Series.FirstOrDefault(LabelPredicates.Predicates.IsHiddenSeries);

                    IBar high = null;

                    // A null index leaves high null, and the legend is still updated with the
                    // remaining data.
                    var barIndex = ToNullableInt(position);
                    if (barIndex.HasValue)
                    {
                        var i = barIndex.Value;
                        // useHeikinAshi chooses the Heikin-Ashi bars over the plain view bars, so the index
                        // must refer to the series shown.
                        high = useHeikinAshi ? State.HeikinashiBars.ElementAtOrDefault(i) : State.ViewBars.ElementAtOrDefault(i);
                    }

                    var optionData = State.OptionData;

                    legend.UpdateLegend(State, priceSeries, high, preclose, series, optionData, useHeikinAshi);
                }
            }

            /// <summary>
            /// Rounds midpoints away from zero, so 2.5 gives 3 and -2.5 gives -3. It returns null
            /// when IsReal rejects the value or the rounded value is outside the int range.
            /// </summary>
            private int? ToNullableInt(double value)
            {
                if (!value.IsReal())
                    return null;
                var rounded = Math.Round(value, MidpointRounding.AwayFromZero);
                return (value.IsReal() && (int.MinValue <= rounded && rounded <= int.MaxValue)
                    ? (int?)((int)rounded)
                    : null);
            }

            private void SetLabelText(TextBlock label, Infragistics.Controls.Charts.Series series, double position)
            {
                if (ApplicationContext.Instance.Evergreen)
                {
                    if (!ApplicationContext.Instance.ShowPrices)
                    {
                        label.Text = ApplicationContext.Instance.EvergreenPrice;
                        return;
                    }
                }

                var viewIndicator = series.SeriesViewer.DataContext as IChartIndicator;
                // The range check below runs before Convert.ToInt32, which would otherwise throw
                // OverflowException for out-of-range values.
                var rounded = Math.Round(position, MidpointRounding.AwayFromZero);

                var text = "";
                if (position.IsReal() && int.MinValue <= rounded && rounded <= int.MaxValue)
                {
                    var barIndex = Convert.ToInt32(rounded);
                    {
                        if (barIndex >= 0)
                        {
                            // A null value formats through MarketFormatter with whatever result
                            // that gives for null. The tooltip then becomes an empty string,
                            // because "" + null is "".
                            var value = GetIndicatorValue(viewIndicator, barIndex);
                            // Items carry their own display format; any other indicator uses
                            // DisplayFactor.Default.
                            var factor = DisplayFactor.Default;
                            var viewIndicatorItem = viewIndicator as ModelView.Models.ViewIndicatorItem;
                            if (viewIndicatorItem != null)
                            {
                                factor = viewIndicatorItem.Format;
                            }
                            text = MarketFormatter.ToString(State.MarketFromSymbol(State.Symbol), factor,
                                value);
                            label.ToolTip = ("" + value);
                            var itemWithTag = viewIndicator as ModelView.Models.ViewIndicatorItem;
                            if (itemWithTag != null)
                            {
                                // Only the two abbreviations looked up here get their string Tag
                                // prefixed through the looked-up format string. A non-string Tag
                                // leaves the text plain.
                                if (itemWithTag.Abbreviation.In(ResourceStrings.Lookup(213720), ResourceStrings.Lookup(97829)))
                                {
                                    if (itemWithTag.IndicatorItem.Tag is string)
                                    {
                                        text = string.Format(ResourceStrings.Lookup(3685), itemWithTag.IndicatorItem.Tag, text);
                                    }
                                }
                            }
                        }
                    }
                }
                label.Text = text;
            }

            /// <summary>
            /// A ViewIndicatorItem reads its own column. A ViewIndicator counts only when
            /// IsPrimaryBase accepts it, and then reads the column of its single item with an
            /// abbreviation. Everything else yields null.
            /// </summary>
            internal object GetIndicatorValue(IChartIndicator indicator, int index)
            {
                var item = indicator as ViewIndicatorItem;
                if (item != null)
                {
                    return GetColumnValue(indicator.AbbreviationHash, index);
                }

                var viewIndicator = indicator as ViewIndicator;
                if (IndicatorHelpers.IsPrimaryBase(viewIndicator))
                {
                    // SingleOrDefault throws if more than one item matches HasAbbreviation.
                    var primaryItem = viewIndicator.IndicatorItems.SingleOrDefault(LabelPredicates.Predicates.HasAbbreviation);
                    if (primaryItem != null)
                    {
                        return GetColumnValue(primaryItem.AbbreviationHash, index);
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns null for a negative index, an unknown hash, a null list, an index past the
            /// end, or a null entry. Otherwise it returns the entry's Value.
            /// </summary>
            private object GetColumnValue(long abbreviationHash, int index)
            {
                if (index < 0)
                    return null;

                if (!State.CalculatedValuesByColumn.ContainsKey(abbreviationHash))
                    return null;

                var values = State.CalculatedValuesByColumn[abbreviationHash];
                var itemValue = values == null ? null : values.ElementAtOrDefault(index);

                return itemValue == null ? null : itemValue.Value;
            }

            void UpdateCurrentDateLabel(DateTime? date)
            {
                var region = (ChartPanel)RegionView.RegionChartControl;

                if (region.Chart != null)
                {
                    // A null date clears the text; otherwise it is formatted with
                    // State.DateFormat.
                    if (region.SeriesCurrentDateTime != null)
                        region.SeriesCurrentDateTime.Text = !date.HasValue
                            ? ""
                            : date.Value.ToString(State.DateFormat);
                }
            }

            void UpdateCustomLines(double cursorX)
            {
                var numericYAxis = RegionView.DefaultYAxis;
                var chart = RegionView.RegionChartControl.Chart;
                var canvas = RegionView.RegionChartControl.DrawingCanvas;

                if (chart == null || canvas == null)
                    return;

                var windowRect = chart.WindowRect;
                // The viewport is the whole drawing canvas, so canvas pixel coordinates map onto
                // the axis through the chart's current zoom window.
                var viewport = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);

                foreach (var line in canvas.VisualDescendants<CustomLineControl>())
                {
                    // Stays NaN when the cursor is outside the line's horizontal span or no Y axis
                    // exists. The label is then passed NaN, and it is formatted only when IsReal
                    // accepts the value.
                    var axisValue = double.NaN;

                    double lineLeft = Math.Min(line.Endpoint1.X, line.Endpoint2.X),
                        lineRight = Math.Max(line.Endpoint1.X, line.Endpoint2.X);

                    if (lineLeft <= cursorX && cursorX <= lineRight && numericYAxis != null)
                    {
                        var lineStart = new Point(line.Endpoint1.X, line.Endpoint1.Y);
                        var lineEnd = new Point(line.Endpoint2.X, line.Endpoint2.Y);
                        // A vertical segment through the cursor spanning the canvas height stands
                        // in for the crosshair column.
                        var columnTop = new Point(cursorX, 0);
                        var columnBottom = new Point(cursorX, canvas.ActualHeight);

                        var crossing = IntersectLines(lineStart, lineEnd, columnTop, columnBottom);
                        // Converts the crossing's canvas y into an unscaled value on the default Y
                        // axis.
                        axisValue = numericYAxis.GetUnscaledValue(crossing.Y, new ScalerParams(windowRect, viewport, false));
                    }
                    UpdateCustomLineLabel(line, axisValue);
                }
            }

            /// <summary>
            /// Intersects the infinite lines through AB and CD in slope-intercept form. A vertical
            /// line gets slope 1e10 as an approximation. For A(0,0), B(10,10), C(5,0), D(5,100):
            /// m1=1, m2=1e10, yint2=-5e10, x≈5.0000000005, y≈5.
            /// </summary>
            internal static Point IntersectLines(Point ptA, Point ptB, Point ptC, Point ptD)
            {
                var isParallelToYAxisAB = ptB.X - ptA.X == 0;
                var isParallelToYAxisCD = ptD.X - ptC.X == 0;
                var m1 = 1e10;
                var m2 = 1e10;
                if (!isParallelToYAxisAB)
                {
                    // y = mx + b
                    // Rearrange -> m = (y2 - y1) / (x2 - x1)
                    m1 = (ptB.Y - ptA.Y) / (ptB.X - ptA.X);
                }

                if (!isParallelToYAxisCD)
                {
                    // y = mx + b
                    // Rearrange -> m = (y2 - y1) / (x2 - x1)
                    m2 = (ptD.Y - ptC.Y) / (ptD.X - ptC.X);
                }

                var yint1 = ptA.Y - (m1 * ptA.X);
                var yint2 = ptC.Y - (m2 * ptC.X);

                var x = (yint2 - yint1) / (m1 - m2);
                // y is taken from the CD equation. With the cursor column as CD, its large slope
                // amplifies any rounding in x.
                var y = m2 * x + yint2;

                return new Point(x, y);
            }

            private void UpdateCustomLineLabel(CustomLineControl line, double value)
            {
                // Only free lines with a model get a value label; other kinds are skipped.
                if (line.Kind != CustomLineKind.Free || line.DataContext == null)
                    return;
                var lineId = (line.DataContext as CustomLine2).Id;
                var legendItem = RegionView.Legend.GetItemLegendById(lineId);
                if (legendItem == null)
                {
                    // A line whose id has no legend entry is removed through the behaviour instead
                    // of being labelled.
                    RegionView.CustomLineBehavior.RemoveLine(line.Model);
                    return;
                }
                var label = legendItem.VisualDescendants<TextBlock>().FirstOrDefault(LabelPredicates.Predicates.HasTextContent);
                if (label == null)
                    return;
                // Formatting uses factor 0 for the market of the current symbol.
                label.Text = value.IsReal() ? MarketFormatter.ToString(State.MarketFromSymbol(State.Symbol), 0, value) : "";
            }

            [Serializable]
            internal sealed partial class LabelPredicates
            {
                /// <summary>
                /// The single shared instance lets the instance methods be passed as method-group
                /// predicates to LINQ queries.
                /// </summary>
                public static readonly LabelPredicates Predicates = new LabelPredicates();

                internal bool IsPriceLabel(TextBlock a)
                {
                    return a.Name == ResourceStrings.Lookup(224044);
                }

                internal bool IsNamedLabel(TextBlock a)
                {
                    var name = a.Name;
                    if (name == null)
                        return false;
                    return name.StartsWith(ResourceStrings.Lookup(224044));
                }
            }
        }
    }
}
