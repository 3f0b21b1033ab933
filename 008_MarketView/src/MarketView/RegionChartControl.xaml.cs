/*
 * Works out how each y-axis of a chart region is styled and scaled. SplitIndicators sorts the
 * region's assigned indicators by left or right axis and reports whether any indicator sits on
 * each side. Those flags feed ApplyAxisStyles, which picks one of two styles for the given axis
 * and for the default axes. UpdateAxisRange merges indicator values, custom lines, look-forward
 * bars, risk stop and target prices, predicted true range series and swing levels into one min and
 * max. It then writes that range into the AxisRangeSet, with special cases for a lone indicator,
 * and logs failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DataModel;
using ModelView.CustomSeries;
using ModelView.Models;
using ModelView.Views;
using Shared;
using Region = Shared.Region;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartPanel
    {
        private sealed partial class AxisStyler
        {
            /// <summary>
            /// Returns the left-axis and right-axis indicators that belong to this region, plus a
            /// flag for each side. A flag turns true when any filtered indicator uses that axis,
            /// even one whose Region differs from region.Region and so is not added to the list.
            /// </summary>
            private (List<ViewIndicator> trueRangeAtrViewIndicatorList, bool isExisitTrueRange, List<ViewIndicator> chjViewIndicatorList, bool isExistChj) SplitIndicators(AxisRangeSet region, bool isAxisDraggingInYAxisSplit)
            {
                var selectedLineInfoList = viewModel.Indicators.WhereAssigned().Where(p => IsInRegion(p, isAxisDraggingInYAxisSplit));
                var trueRangeAtrViewIndicatorList = new List<ViewIndicator>();
                var isExisitTrueRange = false;

                // CHJ 
                var chjViewIndicatorList = new List<ViewIndicator>();
                // The right-side flag starts true when the region has risk-management entries,
                // even if no right-axis indicator exists.
                var isExistChj = viewModel.GetRiskManagementForRegion(region.Region).IsAny();

                foreach (var viewInfo in selectedLineInfoList)
                {
                    if (viewInfo.Axis == AxisType.Left)
                    {
                        if (viewInfo.Region == region.Region)
                        {
                            trueRangeAtrViewIndicatorList.Add(viewInfo);
                        }

                        isExisitTrueRange = true;
                    }

                    if (viewInfo.Axis == AxisType.Right)
                    {
                        if (viewInfo.Region == region.Region)
                        {
                            chjViewIndicatorList.Add(viewInfo);
                        }

                        isExistChj = true;
                    }
                }

                return (trueRangeAtrViewIndicatorList, isExisitTrueRange, chjViewIndicatorList, isExistChj);
            }

            /// <summary>
            /// Y gets the right-axis style when a left-axis indicator exists, otherwise the
            /// left-axis style. The default axes then get the right-axis style, except the first
            /// one, which gets the left-axis style when no left-axis indicator exists.
            /// </summary>
            private void ApplyAxisStyles(CustomNumericYAxis Y, bool isAxisDraggingInYAxisSplit, bool isExisitTrueRange, Style trueRangeAtrRecalcLineStyle, Style chjRecalcLineStyle)
            {
                if (isExisitTrueRange)
                {
                    Y.Style = chjRecalcLineStyle;
                }
                else
                {
                    Y.Style = trueRangeAtrRecalcLineStyle;
                    // Only the local copy changes: while the y-axis split is being dragged, the
                    // first default axis is treated as if a left-axis indicator existed, so it
                    // keeps the right-axis style.
                    isExisitTrueRange = isAxisDraggingInYAxisSplit;
                }

                var isFirst = true;
                foreach (var customNumericYAxis in regionView.RegionChartControl.Chart.Axes.OfType<CustomNumericYAxis>().Where(IsDefaultAxisType))
                {
                    if (isFirst && !isExisitTrueRange)
                    {
                        customNumericYAxis.Style = trueRangeAtrRecalcLineStyle;
                    }
                    else
                    {
                        customNumericYAxis.Style = chjRecalcLineStyle;
                    }

                    isFirst = false;
                }
            }

            private void UpdateAxisRange(AxisRangeSet region, AxisType axisType, ChartPanel panel)
            {
                // Nothing is recalculated for an unassigned axis, with no bars, or while a custom
                // line is being dragged, so the range keeps its last value during the drag.
                if (axisType == AxisType.None || viewModel.ViewBars.IsNone() || CustomLineControl.IsAnyCustomLineDragging)
                {
                    return;
                }

                try
                {
                    var values = GetIndicatorValues(region, axisType).ToList();
                    var customLines = viewModel.CustomLines.Where(line => IsMatchingRegionSegment(line, axisType)).ToList();
                    var range = region.GetAxisRange(axisType);

                    // With neither indicator values nor custom lines, the range collapses to 0..0
                    // and the later sources are not consulted.
                    if (values.IsNone() && customLines.IsNone())
                    {
                        range.Max = 0d;
                        range.Min = 0d;
                        return;
                    }

                    // The bounds start inverted so that the first real value replaces both; if
                    // only custom lines exist, they supply the first bounds further down.
                    var min = double.MaxValue;
                    var max = double.MinValue;

                    if (values.Any())
                    {
                        var (valueMin, valueMax) = values.MinMax().Value;
                        min = valueMin;
                        max = valueMax;

                        // On a non-right axis, custom lines are left out of the range whenever the
                        // right axis also has indicator values.
                        if (axisType != AxisType.Right && GetIndicatorValues(region, AxisType.Right).Any())
                        {
                            customLines = null;
                        }
                    }

                    if (regionView.Region == Region.Main && axisType == AxisType.Right)
                    {
                        // Look-forward bars only widen the main region's right axis on the last
                        // page. The loop body does not use the indicator, so the result depends
                        // only on whether any enabled bar indicator exists. The current min and
                        // max are passed as the fallback values.
                        if (viewModel.IsLastPage)
                        {
                            foreach (var indicator in viewModel.BarIndicators.Where(IsIndicatorEnabled))
                            {
                                var lookForwardBars = viewModel.ViewBars.OfType<LookForwardBar>();
                                var lookForwardMin = lookForwardBars.Where(HasLookForwardValue).MinOrDefault(GetLookForwardValue, min);
                                var lookForwardMax = lookForwardBars.Where(HasLookForwardClose).MaxOrDefault(GetLookForwardClose, max);
                                min = Math.Min(min, lookForwardMin);
                                max = Math.Max(max, lookForwardMax);
                            }
                        }
                    }

                    var riskList = viewModel.GetRiskManagementForRegion(region.Region);
                    if (riskList.IsAny())
                    {
                        // Risk entries widen the range from their lowest stop price up to their
                        // highest target price.
                        var riskMin = riskList.Min(GetRiskStopPrice);
                        var riskMax = riskList.Max(GetRiskTargetPrice);
                        min = Math.Min(min, riskMin);
                        max = Math.Max(max, riskMax);
                    }

                    foreach (var predictedTrueRangeSeries in panel.Chart.Series.OfType<PredictedTrueRangeSeries>().Where(series => IsPredictedAxis(series, axisType)))
                    {
                        var (seriesMin, seriesMax) = predictedTrueRangeSeries.GetMinMaxValue();
                        // NaN bounds from a predicted series are skipped, so a series without
                        // values leaves the range unchanged.
                        if (!float.IsNaN(seriesMax) && seriesMax > max)
                        {
                            max = seriesMax;
                        }

                        if (!float.IsNaN(seriesMin) && seriesMin < min)
                        {
                            min = seriesMin;
                        }
                    }

                    if (customLines.IsAny())
                    {
                        var lineMin = customLines.Min(GetRegionMinY);
                        var lineMax = customLines.Max(GetRegionMaxY);
                        min = Math.Min(min, lineMin);
                        max = Math.Max(max, lineMax);
                    }

                    ApplySwingLevels(region, ref min, ref max, panel);
                    ApplySingleIndicatorRange(region, ref min, ref max);

                    var activeIndicators = region.Indicators.Where(indicator => HasActiveAxisItems(indicator, axisType));
                    var displayedNames = region.Indicators.Where(IsIndicatorDisplayed).Select(GetBaseAbbreviation).ToList();

                    // When an AI-core indicator is the only indicator on this scope axis, the
                    // bounds are padded by 0.9 on each side and used as they are. For example,
                    // -3..3 becomes -3.9..3.9.
                    if (region.Indicators.Any(indicator => IsAICoreOnScopeAxis(indicator, axisType))
                        && region.Indicators.Count(indicator => IsOnScopeAxis(indicator, axisType)) == 1)
                    {
                        range.Min = min - 0.9;
                        range.Max = max + 0.9;
                        return;
                    }

                    // An all-zero result gets a maximum of 1 so the axis has a non-empty span. Min
                    // is not written in this case.
                    if (min == 0d && max == 0d)
                    {
                        range.Max = 1d;
                    }
                    else if (displayedNames.Count == 1
                        && (displayedNames.Contains(ResourceStrings.Lookup(195776)) || displayedNames.Contains(ResourceStrings.Lookup(156281))))
                    {
                        // For either of these two indicators shown alone, the axis starts at zero
                        // and its top is at least 5, truncated to a whole number. For example, max
                        // 12.7 gives 0..12, and max 3 gives 0..5.
                        range.Min = 0d;
                        range.Max = (long)Math.Max(5d, max);
                    }
                    else
                    {
                        // Otherwise the scale comes from the merged bounds plus the active
                        // indicators' extreme values. The active indicators are evaluated here,
                        // when MaxOrDefault and MinOrDefault enumerate them.
                        double? indicatorMax = activeIndicators.MaxOrDefault(GetIndicatorValue);
                        double? indicatorMin = activeIndicators.MinOrDefault(GetIndicatorSecondValue);
                        var containsScaleIndicator = displayedNames.Contains(ResourceStrings.Lookup(213566));
                        ComputeAxisScale(range, min, max, containsScaleIndicator, indicatorMax, indicatorMin);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and swallowed, so the range keeps whatever values
                    // were written before the failure.
                    ErrorLogger.Log(ex, ResourceStrings.Lookup(213597));
                }
            }

            /// <summary>
            /// For a region whose only indicator is an AI-core indicator, replaces the bounds with
            /// a symmetric span of plus or minus the number of its items included in the series.
            /// For example, 4 included items give -4..4.
            /// </summary>
            private void ApplySingleIndicatorRange(AxisRangeSet region, ref double min, ref double max)
            {
                try
                {
                    // Regions with more than one indicator keep the bounds computed so far.
                    if (region.Indicators.Count() > 1)
                    {
                        return;
                    }

                    var indicator = region.Indicators.Where(IsAICoreIndicator).FirstOrDefault();
                    if (indicator == null)
                    {
                        return;
                    }

                    var itemCount = indicator.IndicatorItems?.Where(IsIncludedInSeries).Count();
                    // A null item collection yields no count, and the bounds stay untouched.
                    if (!itemCount.HasValue)
                    {
                        return;
                    }

                    max = itemCount.Value;
                    min = -max;
                }
                catch (Exception ex)
                {
                    ErrorLogger.Log(ex);
                }
            }
        }
    }
}
