/*
 * Works out the y-axis bounds, tick spacing and label settings for the chart panel's axis styler.
 * Data bounds are first padded to multiples of a power-of-ten step and can be made symmetric about
 * zero. Swing series can then push those bounds outward so their previous high or low levels stay
 * visible. The tick gap comes from the final range and the chart's pixel height. Bounds travel by
 * ref, and indicator values are read from the view model's calculated values, keyed by each item's
 * abbreviation hash.
 */
namespace MarketView {

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;

	using Utility;
	using Shared;

	using ModelView;

	using BusinessServer;
	using Infragistics.Controls.Charts;
	using ModelView.Views;
	using Utility.Helpers;
	using ModelView.Models;
	using ModelView.CustomSeries;

	internal sealed partial class ChartPanel : UserControl {
        private sealed partial class AxisStyler {

            /// <summary>
            /// The upper side is adjusted before the lower, so the lower 10% padding is measured on
            /// a range whose max may already be widened. Exceptions are logged and swallowed, and
            /// the bounds keep any change made before the throw.
            /// </summary>
            private void ApplySwingLevels(AxisRangeSet a, ref double min, ref double max, ChartPanel panel) {
                try {
                    var swingSeriesCollection = panel.Chart.Series.OfType<SwingSeries>().ToList();

                    if (swingSeriesCollection.IsNone()) {
                        // No swing series
                        return;
                    }

                    SwingSeries upperSeries = swingSeriesCollection.FirstOrDefault(x => x.AxisType == AxisType.Upper);
                    // The series and the indicator are each taken as the first match on their own,
                    // not matched to each other.
                    ViewIndicator viewIndicatorUpper = a.Indicators.Where(x => x.IsSwingIndicator).FirstOrDefault();
                    if (upperSeries != null) {
                        AdjustSwingBounds(upperSeries, viewIndicatorUpper, ref min, ref max, true);
                    }

                    SwingSeries lowerSeries = swingSeriesCollection.FirstOrDefault(x => x.AxisType == AxisType.Lower);
                    ViewIndicator viewIndicatorLower = a.Indicators.Where(x => x.IsSwingLowerIndicator).FirstOrDefault();
                    if (lowerSeries != null) {
                        AdjustSwingBounds(lowerSeries, viewIndicatorLower, ref min, ref max, false);
                    }
                } catch (Exception exc) {
                    Logger.Log(exc);
                }
            }

            /// <summary>
            /// Only moves a bound outward. This happens only when fewer confirmation segments are
            /// found than the series' zone count, a swing point comes back, and its previous level
            /// is not NaN.
            /// </summary>
            private void AdjustSwingBounds(SwingSeries swingSeries, ViewIndicator viewIndicator, ref double min, ref double max, bool isUpper) {
                var columnsHelper = viewModel.CalculatedValuesByColumn;
                var item = viewIndicator?.IndicatorItems?.FirstOrDefault();
                if (item != null) {
                    var calculatedValues = columnsHelper[item.AbbreviationHash];
                    if (calculatedValues.IsAny()) {
                        if (swingSeries.FindConfirmationSegments(calculatedValues, out var swingPoint).Count() < swingSeries.NumberOfConfirmationZones &&
                            swingPoint != null) {
                            if (!float.IsNaN(swingPoint.PreviousHighLowValue)) {
                                if (isUpper) {
                                    if (swingPoint.PreviousHighLowValue > max) {
                                        // The bound becomes the level or the max plus 10% of the
                                        // range, whichever is further out. With min 100 and max
                                        // 200, a level of 205 gives 210, while a level of 250
                                        // gives 250.
                                        max = Math.Max(swingPoint.PreviousHighLowValue, max + (max - min) * 10.0 / 100.0);
                                    }
                                } else {
                                    if (swingPoint.PreviousHighLowValue < min) {
                                        min = Math.Min(swingPoint.PreviousHighLowValue, min - (max - min) * 10.0 / 100.0);
                                    }
                                }
                            }

                        }
                    }
                }
            }

            /// <summary>
            /// Sets the axis interval in place from the range the axis already holds.
            /// </summary>
            private void ApplyTickInterval(AxisRangeSet a, CustomNumericYAxis axis, double chartHeightInPx, AxisType axisType) {
                var hasRight = a.Right.IsZeroOneOnly;

                // Uses unit steps for a zero/one-only right side with negative values, or for an
                // all-zero range.
                if ((hasRight && axis.MinimumValue < 0.0) || (axis.MinimumValue == 0.0 && axis.MaximumValue == 0.0)) {
                    axis.Interval = 1.0;
                } else if (a.Indicators != null &&
                           a.Indicators.Any(x => x.IsSwingIndicator) &&
                           a.Indicators.Count(x => x.IsSwingIndicator) == 1) {
                    // Only reached when exactly one swing indicator is present.
                    axis.Interval = 2.0;
                } else {

                    // Counts label slots as 23 px each after 20 px reserved. For example, 250 px
                    // gives 10 slots. When no slot fits, the interval is left unchanged.
                    int layout = (int)((chartHeightInPx - 20.0) / 23.0);

                    if (layout > 0) {
                        double range = axis.MaximumValue - axis.MinimumValue;
                        double denominator = 1e-9;
                        // Finds the smallest power of ten, starting from 1e-9, that is not below
                        // the range.
                        while (denominator < range) {
                            denominator *= 10;
                        }

                        denominator /= 100.0;
                        double increment = denominator / 2.0;

                        const int MaxNumberOfDesiredSkip = 10;
                        var skip = Math.Min(layout, MaxNumberOfDesiredSkip);

                        double interval = denominator;
                        // Grows the interval by half a base step until the skip count covers the
                        // range. For range 37 and 10 slots: base 100/100 = 1, increment 0.5, and
                        // 3.5 × 10 = 35 < 37 while 4 × 10 = 40, so the interval is 4.
                        while (range > (interval * skip)) {
                            interval += increment;
                        }

                        axis.Interval = interval;
                    }
                }
            }

            /// <summary>
            /// Writes padded bounds into source. The min and max are snapped to multiples of a step
            /// and widened by about a tenth of the range on each side. The optional values act only
            /// when they match the data bounds.
            /// </summary>
            private void ComputeAxisScale(ValueRange source, double min, double max, bool hasPutMargin, double? maxOpt, double? minOpt) {
                var minValue = min;
                var maxValue = max;

                var diff = maxValue - minValue;
                if (diff == 0.0) {
                    // Flat data has no range to derive a step from; the bounds stay as given.
                    source.Max = max;
                    source.Min = min;
                    return;
                }
                // The step is 10^ceil(log10(diff/10) − 0.5). For diff 100 this gives ceil(0.5) =
                // 1, so the step is 10. For diff 30 it gives ceil(−0.02) = 0, so the step is 1.
                double numeratorForwards = Math.Log10(diff / 10.0) - 0.5;
                numeratorForwards = Math.Ceiling(numeratorForwards);
                numeratorForwards = Math.Pow(10.0, numeratorForwards);

                // The number of extra steps added on each side. Diff 100 with step 10 gives 1;
                // diff 30 with step 1 gives 3.
                int howManyCluster = (int)((diff / numeratorForwards)) / 10;

                // An override counts only when it lies within 0.001 of the matching data bound.
                var hasMinOverride = minOpt.HasValue() && Math.Abs(minOpt.Value - minValue) < 0.001;
                var hasMaxOverride = maxOpt.HasValue() && Math.Abs(maxOpt.Value - maxValue) < 0.001;
                // Find the number with the minimum range covering the min-max value
                minValue = Math.Floor(min / numeratorForwards) * numeratorForwards;
                while (minValue > min) {
                    minValue -= numeratorForwards;
                }

                for (int i = 0; i < howManyCluster; i++) {
                    minValue -= numeratorForwards;
                }

                if (hasMinOverride) {
                    minValue = Math.Min(minValue, minOpt.Value);
                }

                // Snaps up the same way. For example, max 200 gives 200, and the padding then
                // raises it to 210.
                maxValue = Math.Ceiling(max / numeratorForwards) * numeratorForwards;
                while (maxValue < max) {
                    maxValue += numeratorForwards;
                }

                for (int i = 0; i < howManyCluster; i++) {
                    maxValue += numeratorForwards;
                }

                if (hasMaxOverride) {
                    maxValue = Math.Max(maxValue, maxOpt.Value);
                }

                // Mirroring runs before the zero clamps below, so those clamps still apply to the
                // mirrored result.
                if (hasPutMargin) {
                    MirrorAroundZero(ref minValue, ref maxValue);
                }

                if (min >= 0.0 && minValue < 0.0) {
                    // This indicates if the data should not go below 0.
                    double? dummy = minOpt;
                    // A null minOpt fails the lifted comparison, so the negative padding stays.
                    // Only a non-negative override pins the minimum to zero.
                    if (dummy >= 0.0 && dummy.HasValue()) {
                        minValue = 0.0;
                    }
                }

                // Unlike the minimum, the maximum is clamped to zero without needing an override.
                if (max <= 0.0 && maxValue > 0.0) {
                    // This indicates if the data should not go above 0.
                    maxValue = 0.0;
                }

                source.Max = maxValue;
                source.Min = minValue;
            }

            /// <summary>
            /// Acts only when the bounds lie strictly on opposite sides of zero. Both are then set
            /// to the smaller magnitude with their own signs, so a = −20 and b = 50 become −20 and
            /// 20. When they share a sign, both are left unchanged.
            /// </summary>
            private void MirrorAroundZero(ref double a, ref double b) {
                double c = Math.Min(Math.Abs(a), Math.Abs(b));
                double d = 0.0 >= b ? -1 : 1;
                double e = 0.0 >= a ? -1 : 1;

                bool f = b >= 0.0 && a >= 0.0 || b <= 0.0 && a <= 0.0;
                if (!f) {
                    b = d * c;
                    a = e * (f ? a : c);
                }
            }

            /// <summary>
            /// Collects right-axis values of swing indicators and, if any swing indicator exists,
            /// all non-NaN bar highs and lows. With no swing indicators the result is empty.
            /// </summary>
            private IEnumerable<float> GetIndicatorValues(AxisRangeSet a, AxisType axisType) {
                var swingIndicators = a.Indicators.Where(x => x.IsSwingIndicator);
                var items = swingIndicators.SelectMany(x => x.IndicatorItems).Where(x => x.Axis == AxisType.Right);
                // A missing key yields an empty collection, and only ValueHolder entries are kept.
                var holders = items.SelectMany(x => viewModel.CalculatedValuesByColumn.ItemWithKeyOrDefault(x.AbbreviationHash) ?? new CalculatedValues()).Where(y => y is ValueHolder);

                var points = holders.Select(w => ((float)w.Value)).ToList();
                if (a.Indicators.IsAny(x => x.IsSwingIndicator)) {
                    var highs = viewModel.ViewBars.Select(w => w.High).Where(z => !float.IsNaN(z));
                    points.AddRange(highs);
                    var lows = viewModel.ViewBars.Select(w => w.Low).Where(z => !float.IsNaN(z));
                    points.AddRange(lows);
                }

                return points;
            }

            /// <summary>
            /// Chooses the axis display factor and label template from the used indicator items and
            /// the symbol's market.
            /// </summary>
            private void ConfigureYAxis(DataTemplate normal, DataTemplate hasVolume, DataTemplate dataTemplateForNormalPrices, IEnumerable<ViewIndicator> viewIndicators, CustomNumericYAxis axis, bool hasRight) {
                IEnumerable<ViewIndicatorItem> items = viewIndicators.SelectMany(p => p.IndicatorItems).Where(q => q.IsUsed);
                var hasItems = items.Any(x => x.Axis == AxisType.Left);
                // Finds the smallest and largest formats among items without an axis, compared by
                // their enum value.
                var displayFactor = items
                                    .Where(p => p.Axis == AxisType.None)
                                    .Select(p => p.Format)
                                    .MinMaxBy(m => (int)m, false);

                var priceDisplayFactor = viewModel.MarketFromSymbol(viewModel.Symbol)?.DisplayFactor;
                // Reset on each call so an override from a previous configuration does not
                // persist.
                axis.OverrideDisplayFactor = null;
                // With only items without an axis, the largest display factor is used. When left-axis
                // items are present, the price factor is used if its enum value is at least as
                // large; with no price factor, the override stays null.
                if (displayFactor.HasValue()) {
                    if (!hasItems) {
                        axis.OverrideDisplayFactor = displayFactor.Value.Max;
                    } else {
                        if (priceDisplayFactor.HasValue()) {
                            if (((int)priceDisplayFactor) >= ((int)displayFactor.Value.Max)) {
                                axis.OverrideDisplayFactor = priceDisplayFactor;
                            } else {
                                axis.OverrideDisplayFactor = displayFactor.Value.Max;
                            }
                        }
                    }
                }

                DataTemplate dataTemplate = dataTemplateForNormalPrices;
                // When the context is Evergreen with prices hidden, the normal-price template is
                // kept regardless of indicators.
                if (!(ApplicationContext.Instance.Evergreen && !ApplicationContext.Instance.ShowPrices)) {
                    if (viewIndicators.IsAny()) {
                        if (hasRight) {
                            dataTemplate = hasVolume;
                        } else {
                            dataTemplate = normal;
                        }
                    }
                }
                axis.LabelTemplate = dataTemplate;

                // Use a unit interval when a one-percent scale spans only a narrow range.
                if ((axis.OverrideDisplayFactor ?? priceDisplayFactor) == DisplayFactor.Percent) {
                    if (Math.Abs(axis.MaximumValue - axis.MinimumValue) < 7.0) {
                        // We cannot place more than 7 items.
                        axis.Interval = 1.0;
                    }
                }
            }
        }
    }
}
