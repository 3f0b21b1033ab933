/*
 * Redraws the price-axis labels for a chart pane from its view model, and, when the pane is not
 * embedded, refreshes the strike-price info controls. Redraw gathers label tuples from visible
 * custom lines, custom-level items, base-abbreviation pivots and strike-price items. It merges
 * them into one label per rounded price, clears the old indicator labels from drawingCanvas2 and
 * places the new ones. It then adds pivot-level labels without merging them. CreateLineItems turns
 * filtered indicator items into tuples, and GetIndicatorValue supplies the Left-axis price, or NaN
 * so that the item is dropped.
 */
using ModelView;
using ModelView.Interfaces;
using ModelView.Models;
using Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Utility;
using Utility.Helpers;
using Media = System.Windows.Media;

namespace MarketView
{
    internal sealed partial class ChartPanel
    {
        #region Methods

        /// <summary>
        /// Any exception is logged and swallowed, so a failure part way leaves the canvases as far
        /// as the redraw got, for example with old labels removed but not all new ones placed.
        /// </summary>
        public void Redraw()
        {
            try
            {
                // Var null check
                if (viewModel == null)
                    return;

                // Get indicators to check
                var viewIndicators = viewModel.Indicators.Where(IsInRegion)
                                                         .SelectMany(x => x.IndicatorItems);

                // Pre-Load defaults
                var prices = Enumerable.Empty<(string, double, AxisType, string, string)>();

                // Checks all lines now
                if (viewIndicators.Any(x => x.IsVisible && x.IsCustomLineReferencing))
                    prices = viewModel.CustomLines.Where(x=>x.IsVisible)
                                                  .Select(CreateAxisTuple);

                // Build up the lines
                var srPriceList = CreateLineItems(viewModel,
                                                  viewIndicators,
                                                  x => x.IsReferencingCustomLevels,
                                                  GetIndicatorValue,
                                                  x => x.APIName,
                                                  GetIndicatorBrush);

                // Appends pivot and strike-price tuples to srPriceList in place, so they take part
                // in the merge below.
                AddIndicatorLabels(viewModel, viewIndicators, srPriceList);

                // Keys are prices rounded to two decimals with the invariant culture, so 101.234
                // and 101.2349 both map to "101.23" and only the first tuple is kept; custom-line
                // prices come first in the concatenation, so they win over indicator labels at the
                // same rounded price.
                var cachedSrPriceList = prices.Concat(srPriceList)
                                              .GroupBy(x => x.Item2.ToString("0.##", CultureInfo.InvariantCulture))
                                              .ToDictionary(g => g.Key,
                                                            g => g.First());

                // ToList copies the matches before any removal, because removing children while
                // enumerating the live Children collection would throw.
                foreach (var sr in drawingCanvas2.Children.OfType<ContentControl>()
                                                 .Where(x => x is IStaticIndicator || x is IDynamicIndicator)
                                                 .ToList())
                {
                    drawingCanvas2.Children.Remove(sr);
                }

                foreach (var (labelText, y, axisType, childName, colorName) in cachedSrPriceList.Values)
                {
                    PlaceAxisLabel(labelText, y, childName, colorName, axisType);
                }

                // These pivot-level labels come from every visible indicator, not only those in
                // the region, and are placed after the merge, so they can share a rounded price
                // with a label placed above.
                var indicatorLabels = viewModel.Indicators.Where(x => x.IsVisible)
                                                          .Where(x => x.IndicatorItems != null)
                                                          .SelectMany(x => x.IndicatorItems)
                                                          .Where(x => x.IsReferencingPivotLevels)
                                                          .Select(x => (x, GetIndicatorValue(x, viewModel, AxisType.Left), AxisType.Left))
                                                          .Where(x => !double.IsNaN(x.Item2))
                                                          .Select(CreateIndicatorItemTuple);

                // The last tuple element is passed as the axis argument, while the third and
                // fourth fill the label's y and name positions.
                Utility.Helpers.LinqHelper.ForEach(indicatorLabels,
                                                   x => PlaceAxisLabel(x.Item1, x.Item3, x.Item5, x.Item6, x.Item4));

                // Update UI
                if (!isEmbedded)
                {
                    var indicators = viewModel.Indicators.Where(IsStrikePriceInRegion);
                    // Both items are kept across iterations by the ?? below, so the first
                    // X-prefixed and first Y-prefixed items found in any matching indicator are
                    // used for every later indicator.
                    ViewIndicatorItem xItem = null,
                                      yItem = null;

                    var hasStrikeLine = false;

                    foreach (var viewIndicator in indicators.Where(x => x.IndicatorType
                                                                        is IndicatorType.MagicVolumeIndicator or IndicatorType.StrikePriceCalculator))
                    {
                        xItem = xItem ?? viewIndicator.IndicatorItems.FirstOrDefault(x => x.CurvePrefix.IsSame("X"));
                        yItem = yItem ?? viewIndicator.IndicatorItems.FirstOrDefault(x => x.CurvePrefix.IsSame("Y"));

                        // Skips the indicator when neither the X nor the Y item is visible,
                        // including when neither was found.
                        if (xItem?.IsVisible != true && yItem?.IsVisible != true)
                            continue;
                    
                        // Get from values
                        if (viewIndicator.GetCustomData("TCRData") is not ThresholdLineState customDataObj)
                            continue;

                        // Picks the line with the highest second component; when Lines is empty,
                        // FirstOrDefault yields an all-zero tuple.
                        var bestLine = customDataObj.Lines.Select(x => (x, Relevance: (double)x.Item2))
                                                    .OrderByDescending(x => x.Relevance)
                                                    .FirstOrDefault();

                        // An all-zero result means no line was found, so nothing is drawn and
                        // hasStrikeLine stays false for this indicator.
                        if (bestLine.x.Item1 != 0L || bestLine.x.Item2 != 0f || bestLine.Relevance != 0d)
                        {
                            hasStrikeLine = true;
                            // Draw Strike Lines
                            UpdateStrikePriceInfo(bestLine.x.Item1,
                                                  bestLine.Relevance,
                                                  customDataObj.Threshold,
                                                  customDataObj.Data,
                                                  xItem?.Format ?? DisplayFactor.Default,
                                                  yItem?.Format ?? DisplayFactor.Default);
                        }
                    }

                    // Update flags
                    foreach (var child in DrawingCanvas.Children.OfType<StrikePriceInfoControl>())
                    {
                        // These controls live on DrawingCanvas, not drawingCanvas2, and are shown
                        // only if some indicator produced a strike line and the view model is
                        // visible.
                        child.SetActive(hasStrikeLine && viewModel.IsVisible);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex);
            }
        }

        /// <summary>
        /// Returns before building the strike-price tuples as well when no item has a base
        /// abbreviation, so strike labels then never appear.
        /// </summary>
        private void AddIndicatorLabels(ChartViewModel2 chartViewModel,
                                        IEnumerable<ViewIndicatorItem> indicatorItems,
                                        List<(string, double, Shared.AxisType, string, string)> srPriceList)
        {
            if (!indicatorItems.IsAny(HasBaseAbbreviation))
                return;

            // Pivots are priced by each item's primary position, while strikes below use the
            // secondary position; both are coloured by the bullish/bearish brush.
            var pivots = CreateLineItems(chartViewModel,
                                         indicatorItems,
                                         HasBaseAbbreviation,
                                         GetIndicatorPrimaryPosition,
                                         x => x.APIName,
                                         GetBullishBearishBrush);

            if (pivots.IsAny())
            {
                srPriceList.AddRange(pivots);
            }

            var strikes = CreateLineItems(chartViewModel,
                                          indicatorItems,
                                          IsStrikePriceIndicator,
                                          GetIndicatorSecondaryPosition,
                                          x => x.APIName,
                                          GetBullishBearishBrush);

            if (strikes.IsAny())
            {
                srPriceList.AddRange(strikes);
            }
        }

        /// <summary>
        /// Builds one tuple of label text, price, axis, child name and colour string per selected
        /// item that is visible and has a non-NaN price; the axis is always Left. An empty
        /// selection returns a new empty list instead of running the pipeline.
        /// </summary>
        private List<(string, double, AxisType, string, string)> CreateLineItems(ChartViewModel2 chartViewModel,
                                                                                 IEnumerable<ViewIndicatorItem> indicatorItems,
                                                                                 Func<ViewIndicatorItem, bool> indicatorItemSelector,
                                                                                 Func<ViewIndicatorItem, ChartViewModel2, AxisType, double> priceValue,
                                                                                 Func<ViewIndicatorItem, string> labelText,
                                                                                 Func<ViewIndicatorItem, Media.Color> colorCode)
        {
            var items = indicatorItems.Where(indicatorItemSelector);

            if (items.IsNone())
                return new List<(string, double, AxisType, string, string)>();

            // The price is computed in the Select before the visibility filter, so priceValue also
            // runs for hidden items.
            return items.Select(x => (Item: x, Value: priceValue(x, chartViewModel, AxisType.Left), Axis: AxisType.Left))
                        .Where(x => x.Item.IsVisible)
                        .Where(x => !double.IsNaN(x.Value))
                        .Select(x => (labelText(x.Item), x.Value, x.Axis, x.Item.APIName, colorCode(x.Item).ToString()))
                        .ToList();
        }

        /// <summary>
        /// Uses the current culture, since the interpolation names no format provider.
        /// </summary>
        private string FormatConstant(ViewIndicatorItem xCurve)
        {
            return $"{xCurve.ConstantValue}";
        }

        /// <summary>
        /// Looks up the item's calculated column by its AbbreviationHash and keeps assigned,
        /// non-NaN values. It returns the first value for AxisType.Left and the last for any other
        /// axis, or NaN when none remain or the lookup throws.
        /// </summary>
        private double GetIndicatorValue(ViewIndicatorItem curveInformation, ChartViewModel2 chartViewModel, AxisType axisType)
        {
            try
            {
                var contents = chartViewModel?.CalculatedValuesByColumn[curveInformation.AbbreviationHash]?
                                             .WhereAssigned()
                                             .Where(x => !double.IsNaN(x.NumericValue));

                if (contents.IsNone())
                    return double.NaN;

                var row0Value = axisType == AxisType.Left ? contents.FirstOrDefault().NumericValue : contents.LastOrDefault().NumericValue;
                return row0Value;
            }
            catch (Exception x)
            {
                // NaN is returned after logging, so callers such as CreateLineItems simply drop
                // the item instead of failing the whole redraw.
                ErrorLogger.LogError(x,
                                     $"ViewPane: Row0Value for curveInformation: {curveInformation} / viewPane: {chartViewModel} / displayFactor: {axisType}");

                return double.NaN;
            }
        }
        #endregion
    }
}
