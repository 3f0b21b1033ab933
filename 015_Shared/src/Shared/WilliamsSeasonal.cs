namespace Shared
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utility.Logging;

    /// <summary>
    /// Accumulates, per position within the year, the lookback price change over several years and
    /// turns the running averages into a cumulative seasonal curve.
    /// </summary>
    public static class WilliamsSeasonal
    {
        /// <summary>
        /// Compute true seasonal values
        /// </summary>
        /// <param name="historyBars">historical bar data</param>
        /// <param name="futureDates">future dates for which we are predicting</param>
        /// <param name="start">Only accumulate true seasonal values after the start time</param>
        /// <param name="lookback">lookback for change computation</param>
        /// <param name="useDetrend">Enable detrending of the true seasonal values</param>
        /// <param name="everydayTrading">For instruments with crypto style 'trading 24/7', which define everyday trading</param>
        public static float[] TrueSeasonal(List<IBar> historyBars, List<DateTime> futureDates, DateTime start, int lookback, bool useDetrend, bool everydayTrading)
        {
            // Only day, week and month bars are handled, and the first bar's duration is taken to
            // hold for the whole series.
            if ((historyBars.Count() == 0) || !ValidDuration(historyBars.First().Duration))
            {
                return null;
            }

            // The year test below needs the first and last bars in time order.
            var firstBar = historyBars.First();
            var lastBar = historyBars.Last();

            // invalid requirement - need 3 years to calculate true seasonal
            if (firstBar.StartTime.Year > lastBar.StartTime.Year - 3)
            {
                return null;
            }

            // The output spans history plus future dates, and future slots contribute a zero
            // change.
            var totalBars = historyBars.Count() + futureDates.Count();

            var trueSeasonalArray = new float[totalBars];

            // for testing, keep track of the unscaled trueseasonal value too
            var unscaledTrueSeasonalArray = new float[totalBars];

            // result
            var finalValues = new List<float>();

            // Positions per year are fixed, with 365 daily bars for everyday trading and 253
            // otherwise; barIndex is clamped to the last slot so a long year cannot overrun.
            var barsInYear = firstBar.Duration switch
            {
                BarDuration.Day => everydayTrading ? 365 : 253,
                BarDuration.Week => 52,
                BarDuration.Month => 12,
                _ => throw new ArgumentException($"Invalid bar duration {firstBar.Duration}")
            };

            // keep a running total of each indexes value (price change) for each year
            float[] dataPerIndex = new float[barsInYear];

            // keep track of the number of positive changes and negative changes for an index
            float[] numPositive = new float[barsInYear];
            // A slot counts as seen once either of its counters is non-zero, and that count is the
            // divisor for the detrend mean.
            float[] numNegative = new float[barsInYear];

            var lastYear = firstBar.StartTime.Year;
            var barIndex = 0;
            var theYear = lastYear;

            // Future dates have no bars, so they only extend the curve by repeating values.
            var loop = historyBars.Count() + futureDates.Count();

            for (var i = 0; i < loop; i++)
            {
                // True Seasonal can only be calculated when lookback bars behind is avail
                if (i < lookback + 1)
                {
                    continue;
                }

                DateTime timeStamp;

                IBar bar = null;

                float current = 0;
                float previous = 0;
                if (i < historyBars.Count())
                {
                    bar = historyBars[i];
                    timeStamp = bar.StartTime;
                    current = bar.ClosePrice;
                    previous = historyBars[i - lookback].ClosePrice;
                }
                else
                {
                    // bar stays null here, so the price delta further down is zero.
                    timeStamp = futureDates[i - historyBars.Count()];
                    // for future dates we don't have additional bars, and thus just use trueseasonal = 0
                    // so current and previous will be = to avoid any changes
                }

                // we are going into a new year, reset the index counter
                if (timeStamp.Year > theYear)
                {
                    barIndex = 0;
                    theYear = timeStamp.Year;
                }

                // lastYear never changes, so only bars from the first calendar year are skipped
                // and every later year is accumulated.
                if (theYear != lastYear)
                {
                    // we are in a new year

                    // if barindex == 0, we are going into the first day/week/month of a new year, going to use the last complete year's true seasonal for all dates for the current year
                    // just repeat this price data point.
                    // For detrend, skip one additional year of data, on the assumption that the year was (still is) unfinished, and we don't have the complete price change measurements for index 0
                    if (barIndex == 0 && useDetrend && theYear > lastYear + 1)
                    {
                        // subtract trend
                        float sum = 0;
                        var seen = 0;
                        // The detrend runs once per new year from the third calendar year on, and
                        // subtracts the mean over the slots seen so far from every slot.
                        for (var j = 0; j < barsInYear; j++)
                        {
                            sum += dataPerIndex[j];
                            if (numPositive[j] + numNegative[j] > 0)
                            {
                                seen++;
                            }
                        }

                        for (var j = 0; j < barsInYear; j++)
                        {
                            // If seen is zero this divides by zero and fills every slot with NaN.
                            dataPerIndex[j] -= sum / seen;
                        }

                        // the first detrended should use the previous undetrended true seasonal value
                        trueSeasonalArray[i] = trueSeasonalArray[i - 2];
                    }

                    var priceDelta = bar != null ? current - previous : 0f;

                    dataPerIndex[barIndex] = dataPerIndex[barIndex] + priceDelta;

                    // Track the number of positive price changes and negative price changes for the column/indexc
                    // A zero change counts as positive, so the counters always add up to the
                    // number of years that touched the slot.
                    if (priceDelta >= 0)
                    {
                        numPositive[barIndex] = numPositive[barIndex] + 1;
                    }
                    else
                    {
                        numNegative[barIndex] = numNegative[barIndex] + 1;
                    }

                    // Skip one additional year of data, on the assumption that the year was (still is) unfinished, and we don't have the complete price change measurements
                    if (theYear > lastYear + 1)
                    {
                        // calculate num days in a year seen, and calculate the true seasonal value
                        var days = numPositive[barIndex] + numNegative[barIndex];
                        unscaledTrueSeasonalArray[i] = trueSeasonalArray[i - 1];
                        // Each step adds the slot's average change per year to the previous value.
                        // For example, a slot sum of 6 over 3 years adds 2.
                        trueSeasonalArray[i] = trueSeasonalArray[i - 1] + (dataPerIndex[barIndex] / days);
                    }

                    if (timeStamp >= start)
                    {
                        // With detrend on this returns the value before this step's increment, one
                        // bar behind the plain curve.
                        finalValues.Add(useDetrend ? unscaledTrueSeasonalArray[i] : trueSeasonalArray[i]);
                    }

                    // Clamping means any extra bars in a long year all pile into the last slot.
                    barIndex = Math.Min(barIndex + 1, barsInYear - 1);
                }
            }

            return finalValues.ToArray();
        }

        private static bool ValidDuration(BarDuration duration)
        {
            return (duration == BarDuration.Day) ||
                (duration == BarDuration.Week) ||
                (duration == BarDuration.Month);
        }
    }
}
