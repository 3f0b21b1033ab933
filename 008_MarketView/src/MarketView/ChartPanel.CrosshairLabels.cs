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
                // SingleOrDefault throws if more than one TextBlock matches, so each viewer must
                // hold at most one price label.
                var label = series.SeriesViewer.VisualDescendants<TextBlock>()
                    .SingleOrDefault(LabelPredicates.Predicates.IsPriceLabel);

                if (label != null)
                {
                    SetLabelText(label, series, index);

                    // Empty text collapses the label so no blank box is drawn while the cursor is
                    // outside the data.
                    label.Visibility = string.IsNullOrEmpty(label.Text)
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
            }

            private void UpdateStackedColumnLabels(Infragistics.Controls.Charts.StackedColumnSeries series, double index)
            {
                var labels = series.SeriesViewer.VisualDescendants<TextBlock>()
                    .Where(LabelPredicates.Predicates.IsNamedLabel).ToList();
                // Exactly two named labels are expected, the stack top first and the lower part
                // second; any other count leaves every label as it is.
                if (labels.Count != 2)
                    return;

                // With prices hidden, both labels get the placeholder, even when the cursor is off
                // the data.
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
                        // The cursor index is fractional, so it snaps to the nearest bar. A
                        // position past the end gives a null bar and falls through to the empty
                        // labels.
                        var position = (int)Math.Round(index);
                        var hash = indicator.AbbreviationHash;
                        var valuesByIndicator = State.CalculatedValuesByIndicator;
                        if (valuesByIndicator.ContainsKey(hash))
                        {
                            var bar = valuesByIndicator[hash].ElementAtOrDefault(position);
                            if (bar != null)
                            {
                                var market = State.MarketFromSymbol(State.Symbol);
                                if (market != null)
                                {
                                    // The top label shows the stacked total, AMax plus AMin.
                                    // Example: AMax 3 and AMin 2 give a top label of 5 and a lower
                                    // label of 2.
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

                // When the cursor is off the data, no values are found or no market is known, both
                // labels are cleared so they do not show stale values.
                labels[0].Text = "";
                labels[1].Text = "";
            }

            private void UpdateBarLegend(Infragistics.Controls.Charts.FinancialPriceSeries s,
                double v, bool r)
            {
                var legend = s.SeriesViewer.VisualDescendants<ModelView.Views.Controls.BarLegendControl>().FirstOrDefault();

                if (legend != null)
                {
                    var chart = RegionView.RegionChartControl.Chart;
                    var series = chart.Series.FirstOrDefault(LabelPredicates.Predicates.IsVisibleSeries);
                    var preclose = chart.Series.FirstOrDefault(LabelPredicates.Predicates.IsHiddenSeries);

                    IBar high = null;

                    // A null position leaves high as null, and the legend still updates with it.
                    var j = ToNullableInt(v);
                    if (j.HasValue)
                    {
                        var i = j.Value;
                        // r chooses the Heikin-Ashi bars over the plain view bars, so the index
                        // must refer to the series shown.
                        high = r ? State.HeikinashiBars.ElementAtOrDefault(i) : State.ViewBars.ElementAtOrDefault(i);
                    }

                    var optionData = State.OptionData;

                    legend.UpdateLegend(State, s, high, preclose, series, optionData, r);
                }
            }

            private int? ToNullableInt(double v)
            {
                if (!v.IsReal())
                    return null;
                var num = Math.Round(v, MidpointRounding.AwayFromZero);
                // Doubles outside the Int32 range would not fit the cast, so they become null.
                // Example: 12.5 rounds to 13; NaN or 3e9 give null.
                return (v.IsReal() && (-2147483648.0 <= num && num <= 2147483647.0)
                    ? (int?)((int)num)
                    : null);
            }

            private void SetLabelText(TextBlock a, Infragistics.Controls.Charts.Series b, double c)
            {
                if (ApplicationContext.Instance.Evergreen)
                {
                    if (!ApplicationContext.Instance.ShowPrices)
                    {
                        a.Text = ApplicationContext.Instance.EvergreenPrice;
                        return;
                    }
                }

                var viewIndicator = b.SeriesViewer.DataContext as IChartIndicator;
                var num = Math.Round(c, MidpointRounding.AwayFromZero);

                var text = "";
                // Only defined indices that fit in Int32 are formatted; all others leave the label
                // text empty.
                if (c.IsReal() && -2147483648.0 <= num && num <= 2147483647.0)
                {
                    var convertNullableTo = Convert.ToInt32(num);
                    {
                        // Negative positions lie before the first bar and keep the empty text.
                        if (convertNullableTo >= 0)
                        {
                            var indicatorItem = GetIndicatorValue(viewIndicator, convertNullableTo);
                            var factor = DisplayFactor.Default;
                            var index = viewIndicator as ModelView.Models.ViewIndicatorItem;
                            if (index != null)
                            {
                                factor = index.Format;
                            }
                            text = MarketFormatter.ToString(State.MarketFromSymbol(State.Symbol), factor,
                                indicatorItem);
                            // The tooltip carries the raw value before any formatting by the
                            // display factor.
                            a.ToolTip = ("" + indicatorItem);
                            var indicatorItem2 = viewIndicator as ModelView.Models.ViewIndicatorItem;
                            if (indicatorItem2 != null)
                            {
                                // For these two abbreviations a string member is merged into the
                                // text by a format resource.
                                if (indicatorItem2.Abbreviation.In(ResourceStrings.Lookup(213720), ResourceStrings.Lookup(97829)))
                                {
                                    if (indicatorItem2.IndicatorItem.Tag is string)
                                    {
                                        text = string.Format(ResourceStrings.Lookup(3685), indicatorItem2.IndicatorItem.Tag, text);
                                    }
                                }
                            }
                        }
                    }
                }
                a.Text = text;
            }

            internal object GetIndicatorValue(IChartIndicator a, int index)
            {
                var i = a as ViewIndicatorItem;
                if (i != null)
                {
                    var itemValue = GetColumnValue(a.AbbreviationHash, index);
                    return itemValue;
                }

                var j = a as ViewIndicator;
                // For a whole indicator the value comes from its single matching item;
                // SingleOrDefault throws if more than one item matches.
                if (IndicatorHelpers.IsPrimaryBase(j))
                {
                    var k = j.IndicatorItems.SingleOrDefault(LabelPredicates.Predicates.HasAbbreviation);
                    if (k != null)
                    {
                        var itemValue = GetColumnValue(k.AbbreviationHash, index);
                        return itemValue;
                    }
                }
                return null;
            }

            private object GetColumnValue(long ah, int i)
            {
                if (i < 0)
                    return null;

                if (!State.CalculatedValuesByColumn.ContainsKey(ah))
                    return null;

                var values = State.CalculatedValuesByColumn[ah];
                // Either a null column list or an index past its end yields null, not an
                // exception.
                var itemValue = values == null ? null : values.ElementAtOrDefault(i);

                return itemValue == null ? null : itemValue.Value;
            }

            void UpdateCurrentDateLabel(DateTime? date)
            {
                var region = (ChartPanel)RegionView.RegionChartControl;

                if (region.Chart != null)
                {
                    // A null date clears the label instead of keeping the last date.
                    if (region.SeriesCurrentDateTime != null)
                        region.SeriesCurrentDateTime.Text = !date.HasValue
                            ? ""
                            : date.Value.ToString(State.DateFormat);
                }
            }

            void UpdateCustomLines(double c)
            {
                var numericYAxis = RegionView.DefaultYAxis;
                var chart = RegionView.RegionChartControl.Chart;
                var canvas = RegionView.RegionChartControl.DrawingCanvas;

                if (chart == null || canvas == null)
                    return;

                var p = chart.WindowRect;
                var r = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);

                foreach (var line in canvas.VisualDescendants<CustomLineControl>())
                {
                    var srpy = double.NaN;

                    // The endpoints can be stored in either order, so the span is taken from the
                    // min and max X.
                    double ln1 = Math.Min(line.Endpoint1.X, line.Endpoint2.X),
                        ln2 = Math.Max(line.Endpoint1.X, line.Endpoint2.X);

                    // Lines that do not span the cursor column keep NaN, which
                    // UpdateCustomLineLabel shows as empty text.
                    if (ln1 <= c && c <= ln2 && numericYAxis != null)
                    {
                        var gif1 = new Point(line.Endpoint1.X, line.Endpoint1.Y);
                        var gif2 = new Point(line.Endpoint2.X, line.Endpoint2.Y);
                        var srp1 = new Point(c, 0);
                        var srp2 = new Point(c, canvas.ActualHeight);

                        // The cursor column runs from the top to the bottom of the canvas, so
                        // crossing it with the line gives the line's pixel Y at that column.
                        var srpins = IntersectLines(gif1, gif2, srp1, srp2);
                        // The pixel Y goes back to an axis value through the current window and
                        // canvas size; a resize or zoom changes the result.
                        srpy = numericYAxis.GetUnscaledValue(srpins.Y, new ScalerParams(p, r, false));
                    }
                    UpdateCustomLineLabel(line, srpy);
                }
            }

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

                // For a vertical CD, as UpdateCustomLines passes it, m2 is 1e10, so x lands close
                // to ptC.X and y follows from CD's near-vertical equation. Example: A(0,0),
                // B(10,10), C(5,0), D(5,100) gives m1 = 1, a point near (5,5).
                var x = (yint2 - yint1) / (m1 - m2);
                var y = m2 * x + yint2;

                return new Point(x, y);
            }

            private void UpdateCustomLineLabel(CustomLineControl a, double b)
            {
                if (a.Kind != CustomLineKind.Free || a.DataContext == null)
                    return;
                var asqIzq = (a.DataContext as CustomLine2).Id;
                var p = RegionView.Legend.GetItemLegendById(asqIzq);
                // A key line with no legend item is removed from the chart while the lines are
                // still being walked.
                if (p == null)
                {
                    RegionView.CustomLineBehavior.RemoveLine(a.Model);
                    return;
                }
                var g = p.VisualDescendants<TextBlock>().FirstOrDefault(LabelPredicates.Predicates.HasTextContent);
                if (g == null)
                    return;
                // NaN from UpdateCustomLines clears the label, so lines away from the cursor show
                // no value.
                var nuevoTexto = b.IsReal() ? MarketFormatter.ToString(State.MarketFromSymbol(State.Symbol), 0, b) : "";
                g.Text = nuevoTexto;
            }

            [Serializable]
            internal sealed partial class LabelPredicates
            {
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
                    // Prefix match, so names that merely start with the price-label name also
                    // count, unlike IsPriceLabel's exact match.
                    return name.StartsWith(ResourceStrings.Lookup(224044));
                }
            }
        }
    }
}
