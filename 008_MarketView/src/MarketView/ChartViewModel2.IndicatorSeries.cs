/*
 * Turns raw indicator output, given as an array of float series indexed by position, into chart
 * data for the chart view model. Line data for each item goes into columnValues under the item's
 * abbreviation hash, as CalculatedValues of ComputedValueHolder rows. The bicolor and triple
 * builders instead put PriceBarList data into indicatorValues under the indicator's hash, and take
 * their timestamps from a column that must already be in columnValues. The option series also
 * change which indicator items are included, so call order matters: UpdateIndicatorInclusion reads
 * columns and Include flags left by earlier passes.
 */
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        /// <summary>
        /// Set the min, max, and last values of the relative performance
        /// </summary>
        /// <param name="vals">Relative performance is in the first series of the series values</param>
        private void UpdateRelativePerformance(float[][] vals)
        {

            // All three values fall back to zero when the input is null, has fewer than three
            // series, or has an empty first series; in that case the visibility update below is
            // not called.
            RelativePerformanceMin = 0;
            RelativePerformanceMax = 0;
            RelativePerformanceLast = 0;
            if (vals != null && vals.Length >= 3 && vals[0] != null && vals[0].Length > 0)
            {
                var relpref = vals[0];
                // If MinMax yields no value, GetValueOrDefault gives (0, 0), which fails the min <
                // max test. A flat series, such as every value 2.5, also fails it and leaves all
                // three values at zero, but the visibility is still updated.
                var (min, max) = relpref.MinMax().GetValueOrDefault();
                if (min < max)
                {
                    RelativePerformanceMin = min;
                    RelativePerformanceMax = max;
                    RelativePerformanceLast = relpref.Last();
                }
                UpdateRelativePerformanceVisibility();
            }
        }

        private void RefreshIndicators()
        {
            RefreshIndicators(false);
        }

        /// <summary>
        /// Registers one timestamp-only column for each strike price in optionData. It then
        /// attaches the strike lines and the closing price of period to basedIndicator as custom
        /// data. It returns without any change when basedIndicator has no items.
        /// </summary>
        private void ApplyStrikeLines(ViewIndicator basedIndicator, IList<DateTime> timeStamps, DataModel.OptionStrikePrices optionData, IBar period)
        {
            // The Include flag splits the items into the first included one and the first excluded
            // one; if every item has the same flag, one of the two is null.
            var putIndicator = basedIndicator.IndicatorItems.FirstOrDefault(i => i.Include);
            var callIndicator = basedIndicator.IndicatorItems.FirstOrDefault(i => !i.Include);
            if (putIndicator == null && callIndicator == null)
                return;

            var threshold = period.Close;
            var optionLines = new ThresholdLineState
            {
                Data = optionData,
                Threshold = threshold
            };

            // Sorted ascending, so Lines is filled from the lowest strike up; a duplicate price is
            // visited again and yields the same key on the same item.
            var timeProofData = optionData.StrikePrices.OrderBy(op => op.Price).Select(op => op.Price);

            foreach (var computeStrike in timeProofData)
            {
                var strikeKey = string.Format(ResourceStrings.Lookup(165575), computeStrike.ToString());
                // A strike above the closing price takes its hash from the item with Include set,
                // and any other strike from the item without it. If only one of the two items
                // exists, a strike on the missing side is skipped.
                var lineIndicator = (computeStrike > threshold) ? putIndicator : callIndicator;
                // Example: with a close of 100 and strikes 95, 100 and 105, strikes 95 and 100 go
                // to the excluded item and 105 goes to the included one, because an equal strike
                // is not above the threshold.
                if (lineIndicator == null)
                    continue;
                var computeHash = lineIndicator.GetParametrizedAbbreviationHash(strikeKey);
                optionLines.Lines.Add((computeHash, computeStrike));

                // The rows carry only a timestamp each, one per entry in timeStamps; no values are
                // set for the strike column here.
                var baseLine = timeStamps.Select(ts => new ComputedValueHolder { TimeStamp = ts });
                columnValues[computeHash] = new CalculatedValues(baseLine) { HighlightedIndices = Array.Empty<int>() };
            }
            // Attached after the loop, so optionLines already holds every strike line added above.
            basedIndicator.SetCustomData(AtmOptionStrikePriceProvider.OPTION_ANALYTICS_KEY_DATA, optionLines);
        }

        /// <summary>
        /// Builds the combined option column for indicatorItem from up to six positional series:
        /// average, call, put, strike, maturity and expiration. A missing position becomes null
        /// through ElementAtOrDefault.
        /// </summary>
        private void ApplyPerformanceSeries(IList<DateTime> timeStamps, float[][] seriesValues, int memberCount, ViewIndicatorItem indicatorItem)
        {
            var average = seriesValues.ElementAtOrDefault(0);
            var call = seriesValues.ElementAtOrDefault(1);
            var put = seriesValues.ElementAtOrDefault(2);
            var strike = seriesValues.ElementAtOrDefault(3);
            var maturity = seriesValues.ElementAtOrDefault(4);
            var expiration = seriesValues.ElementAtOrDefault(5);

            // Runs before the guard. It can replace maturity and expiration with arrays read from
            // an existing put or ATM average column, and it can clear indicatorItem.Include.
            UpdateIndicatorInclusion(indicatorItem, ref maturity, ref expiration);

            // Nothing is stored unless all six arrays pass this check. The loop then indexes
            // timeStamps and every array up to memberCount, so each must hold at least memberCount
            // entries.
            if (average.IsAny() && call.IsAny() && put.IsAny() && strike.IsAny() && maturity.IsAny() && expiration.IsAny())
            {
                var callAndPutAverageReqired = indicatorItem.GetViewIndicator().Region == Shared.Region.None;
                var seriesData = new CalculatedValues(memberCount);
                ComputedValueHolder previous = null;

                for (int i = 0; i < memberCount; i++)
                {
                    var row = new ComputedValueHolder();
                    row.TimeStamp = timeStamps[i];
                    // With no region the plotted value is the maturity series; every other region plots
                    // the put series. Call and put are still stored on every row.
                    row.Value = (callAndPutAverageReqired) ? maturity[i] : put[i];
                    row[AtmOptionStrikePriceProvider.DATA_CALL] = call[i];
                    row[AtmOptionStrikePriceProvider.DATA_AVERAGE] = average[i];
                    row[AtmOptionStrikePriceProvider.DATA_PUT] = put[i];
                    row[AtmOptionStrikePriceProvider.DATA_STRIKE] = strike[i];
                    // Each row keeps a reference to the row before it, so the rows form a backward
                    // chain; the first row gets null.
                    row[AtmOptionStrikePriceProvider.DATA_PREVIOUS_MATURITY_DATE] = previous;
                    row[AtmOptionStrikePriceProvider.DATA_MATURITY] = maturity[i];
                    row[AtmOptionStrikePriceProvider.DATA_EXPIRATION] = expiration[i];
                    previous = row;
                    seriesData.Add(row);
                }

                // With no region the separate call and put items are hidden, because the plotted value
                // already covers them there.
                var callItem = indicatorItem.Parent?.IndicatorItems?.FirstOrDefault(ti => ti.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_CALL);
                if (callItem != null)
                    callItem.Include = (callAndPutAverageReqired == false);
                var putItem = indicatorItem.Parent?.IndicatorItems?.FirstOrDefault(ti => ti.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_PUT);
                if (putItem != null)
                    putItem.Include = (callAndPutAverageReqired == false);

                seriesData.HighlightedIndices = Array.Empty<int>();
                // Stored under the item's own hash, replacing any earlier column under that hash.
                columnValues[indicatorItem.AbbreviationHash] = seriesData;
            }
        }
        /// <summary>
        /// Decides whether indicatorItem stays included and which two arrays ApplyPerformanceSeries
        /// uses. It searches all Indicators: an included call item comes first, then an included
        /// put item, then an included ATM average item. If none is found, the item is excluded.
        /// </summary>
        private void UpdateIndicatorInclusion(ViewIndicatorItem indicatorItem, ref float[] maturity, ref float[] callAndPutAverage)
        {
            indicatorItem.Include = true;
            var containsCalls = Indicators.FirstOrDefault(i =>
            i.IndicatorItems.FirstOrDefault(ii =>
            ii.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_CALL &&
            ii.Include) != null);
            // With an included call item, the arrays passed in are kept unchanged.
            // ApplyPerformanceSeries sets the call and put Include flags on its parent's items,
            // and those flags feed this check on later calls.
            if (containsCalls != null)
                return;

            var putItem = Indicators.FirstOrDefault(i =>
                i.IndicatorItems.FirstOrDefault(ii =>
                ii.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_PUT &&
                ii.Include) != null);
            if (putItem != null)
            {
                // Reads the maturity cell from the indicator's first item column and the average
                // cell from its second item column; a cell that is not a float becomes NaN. The
                // indicator needs at least two items, and both columns must already be in
                // columnValues.
                maturity = columnValues[putItem.IndicatorItems[0].AbbreviationHash].Select(v => v[AtmOptionStrikePriceProvider.DATA_MATURITY] is float f ? f : float.NaN).ToArray();
                callAndPutAverage = columnValues[putItem.IndicatorItems[1].AbbreviationHash].Select(v => v[AtmOptionStrikePriceProvider.DATA_AVERAGE] is float f ? f : float.NaN).ToArray();
                return;
            }

            var averageItem = Indicators.FirstOrDefault(i => i.IndicatorItems.FirstOrDefault(ii => ii.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_ATM_AVERAGE && ii.Include) != null);
            if (averageItem != null)
            {
                maturity = columnValues[averageItem.IndicatorItems[0].AbbreviationHash].Select(v => v[AtmOptionStrikePriceProvider.DATA_MATURITY] is float f ? f : float.NaN).ToArray();
                // As in the put branch, the second array reads the average cell.
                callAndPutAverage = columnValues[averageItem.IndicatorItems[1].AbbreviationHash].Select(v => v[AtmOptionStrikePriceProvider.DATA_AVERAGE] is float f ? f : float.NaN).ToArray();
                return;
            }

            // Reached only when no indicator has an included call, put or ATM average item; both
            // arrays stay as passed.
            indicatorItem.Include = false;
        }

        /// <summary>
        /// Pairs two series into bicolor shading bars for viewIndicator. The timestamps come from
        /// the column of the first item with IsCall set, so that column must already hold
        /// memberCount rows; First throws if no such item exists.
        /// </summary>
        private void BuildBicolorSeries(int memberCount, ViewIndicator viewIndicator, float[][] seriesValues)
        {
            var call = viewIndicator.IndicatorItems.First(ii => ii.IsCall == true);
            var callData = columnValues[call.AbbreviationHash];

            var vol = seriesValues.ElementAtOrDefault(0);
            var bid = seriesValues.ElementAtOrDefault(1);
            if (vol.IsAny() && bid.IsAny())
            {
                var seriesData = new PriceBarList(memberCount);

                for (int i = 0; i < memberCount; i++)
                {
                    var bar = new PriceBar();
                    bar.TimeStamp = callData[i].TimeStamp;
                    var row = new ComputedValueHolder();
                    // The plotted value is fixed at zero, and the two series are carried in named
                    // cells of the PMax holder.
                    row.Value = 0;
                    row[ModelView.CustomSeries.BicolorShadingSeries.SERIES1_ID] = vol[i];
                    row[ModelView.CustomSeries.BicolorShadingSeries.SERIES2_ID] = bid[i];
                    bar.PMax = row;
                    seriesData.Add(bar);
                }

                // Unlike the column builders, the result goes to indicatorValues under the
                // indicator's hash.
                indicatorValues[viewIndicator.AbbreviationHash] = seriesData;
            }
        }


        /// <summary>
        /// Builds bars from the column of the item with the call/put average hash, which supplies
        /// the timestamps. Position 1 is never read: average is position 0, put is position 2 and
        /// maturity is position 3.
        /// </summary>
        private void BuildTripleSeries(int memberCount, ViewIndicator viewIndicator, float[][] seriesValues)
        {
            var call = viewIndicator.IndicatorItems.First(ii => ii.AbbreviationHash == AtmOptionStrikePriceProvider.HASH_CALL_PUT_AVERAGE);
            var callData = columnValues[call.AbbreviationHash];

            var average = seriesValues.ElementAtOrDefault(0);
            var put = seriesValues.ElementAtOrDefault(2);
            var maturity = seriesValues.ElementAtOrDefault(3);
            if (average.IsAny() && put.IsAny() && maturity.IsAny())
            {
                var seriesData = new PriceBarList(memberCount);

                for (int i = 0; i < memberCount; i++)
                {
                    var bar = new PriceBar();
                    bar.TimeStamp = callData[i].TimeStamp;
                    var row = new ComputedValueHolder();
                    // Maturity is the plotted value; average and put go into cells named by
                    // resource lookups.
                    row.Value = maturity[i];
                    row[ResourceStrings.Lookup(165729)] = average[i];
                    row[ResourceStrings.Lookup(165750)] = put[i];
                    bar.PMax = row;
                    seriesData.Add(bar);
                }

                indicatorValues[viewIndicator.AbbreviationHash] = seriesData;
            }
        }

        /// <summary>
        /// Plots the first series and stores the second in a named cell. Both arrays and timeStamps
        /// must hold at least memberCount entries.
        /// </summary>
        private void ApplyDualLineSeries(IList<DateTime> timeStamps, float[][] seriesValues, int memberCount, ViewIndicatorItem indicatorItem)
        {
            var first = seriesValues.ElementAtOrDefault(0);
            var second = seriesValues.ElementAtOrDefault(1);
            if (second.IsAny() && first.IsAny())
            {
                var seriesData = new CalculatedValues(memberCount);

                for (int i = 0; i < memberCount; i++)
                {
                    var row = new ComputedValueHolder();
                    row.TimeStamp = timeStamps[i];
                    row.Value = first[i];
                    row[ResourceStrings.Lookup(8382)] = second[i];
                    seriesData.Add(row);
                }

                // Each column builder here sets an empty highlight list before storing its column.
                seriesData.HighlightedIndices = Array.Empty<int>();
                columnValues[indicatorItem.AbbreviationHash] = seriesData;
            }
        }

        /// <summary>
        /// Has the same shape as ApplyDualLineSeries with the roles swapped: the second series is
        /// plotted and the first goes into a cell under a different resource key.
        /// </summary>
        private void ApplySwappedLineSeries(IList<DateTime> timeStamps, float[][] seriesValues, int memberCount, ViewIndicatorItem indicatorItem)
        {
            var first = seriesValues.ElementAtOrDefault(0);
            var second = seriesValues.ElementAtOrDefault(1);
            if (first.IsAny() && second.IsAny())
            {
                var seriesData = new CalculatedValues(memberCount);

                for (int i = 0; i < memberCount; i++)
                {
                    var row = new ComputedValueHolder();
                    row.TimeStamp = timeStamps[i];
                    row.Value = second[i];
                    row[ResourceStrings.Lookup(165775)] = first[i];
                    seriesData.Add(row);
                }

                seriesData.HighlightedIndices = Array.Empty<int>();
                columnValues[indicatorItem.AbbreviationHash] = seriesData;
            }
        }
    }
}
