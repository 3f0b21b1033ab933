/*
 * From daily bars grouped into calendar months, predicts the price range of the month that holds
 * the last daily bar, and of the month before it, using the same month in each of the preceding
 * yearsBack years. For each such past month, it measures how far the high rose above the open and
 * how far the low fell below it, as percentages of the open. It then files these numbers under up
 * months or down months, by whether the close beat the open. The Data struct sums and maximises
 * these figures, and UpdateResult turns them into a majority direction, a confidence, average and
 * maximum reaches, and price levels projected from a reference bar's open. The bars list is used
 * only to find a bar per month, for start dates and for the previous month's reference open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using Shared;
using Utility.Helpers;

namespace BusinessServer
{
    public class FirmanSeasonal
    {

        public static PredictedTrueRangeTwoMonthsResult CalculateMonthlySeasonal(IList<IBar> bars, IList<IBar> dailyBars, int yearsBack)
        {
            var result = new PredictedTrueRangeTwoMonthsResult();
            // If either list is empty, the result is returned with both months null.
            if (LinqHelper.IsNone(bars) || LinqHelper.IsNone(dailyBars))
            {
                return result;
            }

            // Only the PBar entries of dailyBars are grouped into monthly bars.
            var aggregatedBars = BarHelper.Aggregate<PBar>(dailyBars.OfType<PBar>(), BarDuration.Month);
            if (LinqHelper.IsNone(aggregatedBars))
            {
                return result;
            }

            // The last daily bar fixes the current month. For example, March of year Y with
            // yearsBack 5 gives startYear Y-5, so the March bars from Y-5 through Y-1 are used.
            var currentDailyBar = dailyBars.Last();
            var currentDate = currentDailyBar.StartTime.Date;

            var currentMonth = currentDate.Month;
            var currentYear = currentDate.Year;
            var startYear = currentDate.Year - yearsBack; // The oldest year that is actually seasonal, this year minus Years back

            // A bar must exist in bars whose end falls in the current month of the current year;
            // without one, no prediction is made.
            var firstBar = bars.FirstOrDefault(x => x.EndTime.Month == currentMonth && x.StartTime.Year == currentYear);
            if (firstBar == null)
            {
                return result;
            }

            // This month's aggregated bar supplies the open from which the current month's
            // projected price levels are computed.
            var currentValuesBar = aggregatedBars.FirstOrDefault(x => x.StartTime.Month == currentMonth && x.StartTime.Year == currentYear);
            if (currentValuesBar == null)
            {
                return result;
            }

            // Calculate Firman for previous month
            var previousMonthsDate = currentDate.AddMonths(-1);
            var prevCurrentMonth = previousMonthsDate.Month;
            var prevCurrentYear = previousMonthsDate.Year;
            var prevStartYear = previousMonthsDate.Year - yearsBack; // The oldest year that is actually seasonal, this year minus Years back
            
            
            // This may be null, in which case no previous-month result is built.
            var prevFirstBar = bars.FirstOrDefault(x => x.EndTime.Month == prevCurrentMonth && x.StartTime.Year == prevCurrentYear);

            var currentMoveData = new Data();
            var prevMoveData = new Data();
            bool? moveWasUp = null;
            bool? prevMoveWasUp = null;


            PredictedTrueRangeResult currentMonthResult = null;
            // Both values were null-checked above with early returns, so this result is always
            // created.
            if (firstBar != null && currentValuesBar != null)
            {
                currentMonthResult = new PredictedTrueRangeResult
                {
                    YearsAnalyzed = yearsBack,
                    StartDate = firstBar.StartTime,
                    Month = firstBar.EndTime.Month,
                    Year = firstBar.EndTime.Year,
                };
            }

            PredictedTrueRangeResult prevMonthResult = null;
            if (prevFirstBar != null)
            {
                prevMonthResult = new PredictedTrueRangeResult
                {
                    YearsAnalyzed = yearsBack,
                    StartDate = prevFirstBar.StartTime,
                    Month = prevFirstBar.EndTime.Month,
                    Year = prevFirstBar.EndTime.Year,
                };
            }

            // The scan starts at index 1, so the first aggregated month is never examined.
            for (var i = 1; i < aggregatedBars.Count(); i++)
            {
                var aggregatedBar = aggregatedBars.ElementAt(i);
                // The scan relies on the monthly bars being in ascending time order: the first bar
                // in the current year or later ends it, so only whole past years count.
                if (aggregatedBar.StartTime.Year >= currentYear)
                {
                    break;
                }

                // Current Month
                if (aggregatedBar.StartTime.Year >= startYear)
                {
                    if (aggregatedBar.StartTime.Month == currentMonth)
                    {
                        // For example, open 100, high 108 and low 95 give openHigh 8 and openLow
                        // 5; a close equal to the open counts as a down move.
                        var openHigh = (aggregatedBar.High - aggregatedBar.Open) * 100 / aggregatedBar.Open;
                        var openLow = (aggregatedBar.Open - aggregatedBar.Low) * 100 / aggregatedBar.Open;
                        moveWasUp = aggregatedBar.Close > aggregatedBar.Open;

                        // A Move entry is added only when a matching bar exists in bars, but the
                        // statistics below are updated either way.
                        var thisBar = bars.FirstOrDefault(x => x.EndTime.Month == aggregatedBar.StartTime.Month && x.EndTime.Year == aggregatedBar.StartTime.Year);
                        if (thisBar != null)
                        {
                            var firmanMove = new PredictedTrueRangeMove
                            {
                                StartDate = thisBar.StartTime,
                                OpenHigh = openHigh,
                                OpenLow = openLow,
                                Low = aggregatedBar.Low,
                                High = aggregatedBar.High,
                            };

                            currentMonthResult.Moves.Add(firmanMove);
                        }

                        // moveWasUp is overwritten each time, so it ends as the direction of the
                        // latest year counted and becomes LastMove.
                        if (moveWasUp.Value)
                        {
                            AddUpMove(ref currentMoveData, openHigh, openLow);
                        }
                        else
                        {
                            AddDnMove(ref currentMoveData, openHigh, openLow);
                        }
                    }
                }

                // Previous Month
                if (prevMonthResult != null)
                {
                    if (aggregatedBar.StartTime.Year >= prevStartYear)
                    {
                        if (aggregatedBar.StartTime.Month == prevCurrentMonth)
                        {
                            // This check matters only in January, when prevCurrentYear is the year
                            // before the current one; it excludes that December itself and keeps
                            // only earlier Decembers.
                            if (aggregatedBar.StartTime.Year < prevCurrentYear)
                            {
                                var openHigh = (aggregatedBar.High - aggregatedBar.Open) * 100 / aggregatedBar.Open;
                                var openLow = (aggregatedBar.Open - aggregatedBar.Low) * 100 / aggregatedBar.Open;
                                prevMoveWasUp = aggregatedBar.Close > aggregatedBar.Open;

                                var thisBar = bars.FirstOrDefault(x => x.EndTime.Month == aggregatedBar.StartTime.Month && x.EndTime.Year == aggregatedBar.StartTime.Year);
                                if (thisBar != null)
                                {
                                    var firmanMove = new PredictedTrueRangeMove
                                    {
                                        StartDate = thisBar.StartTime,
                                        OpenHigh = openHigh,
                                        OpenLow = openLow,
                                        Low = aggregatedBar.Low,
                                        High = aggregatedBar.High,
                                    };

                                    prevMonthResult.Moves.Add(firmanMove);
                                }

                                if (prevMoveWasUp.Value)
                                {
                                    AddUpMove(ref prevMoveData, openHigh, openLow);
                                }
                                else
                                {
                                    AddDnMove(ref prevMoveData, openHigh, openLow);
                                }
                            }
                        }
                    }
                }
            }

            result.CurrentMonth = UpdateResult(currentMonthResult, currentMoveData, currentValuesBar, yearsBack, moveWasUp);
            // The previous month's levels are projected from the open of its bar in bars, not from
            // an aggregated bar.
            if (prevFirstBar != null)
            {
                result.PreviousMonth = UpdateResult(prevMonthResult, prevMoveData, prevFirstBar, yearsBack, prevMoveWasUp);
            }
            return result;
        }

        private static PredictedTrueRangeResult UpdateResult(PredictedTrueRangeResult result, Data data, IBar firstBar, int yearsBack, bool? lastMoveUp)
        {
            // At least yearsBack months must have been counted; for example, yearsBack 5 with only
            // 4 counted months gives null.
            if (data.dnCount + data.upCount < yearsBack)
            {
                return null;
            }

            // A tie goes to Bearish, so 3 up months and 3 down months predict Bearish.
            result.Move = data.upCount > data.dnCount ?
                PredictedTrueRangeResultType.Bullish : PredictedTrueRangeResultType.Bearish;

            // This is the direction of the latest year counted, and Undecided when no year was
            // counted.
            result.LastMove = lastMoveUp.HasValue ? (lastMoveUp.Value ? PredictedTrueRangeResultType.Bullish :
                PredictedTrueRangeResultType.Bearish) :
                PredictedTrueRangeResultType.Undecided;

            if (result.Move == PredictedTrueRangeResultType.Bullish)
            {
                // With 4 up and 1 down, confidence is 4*100/5 = 80, and the averages are the
                // summed percentages divided by 4.
                result.Confidence = data.upCount * 100 / (data.upCount + data.dnCount);
                result.AverageHigh = data.avgUpHighToOpen / data.upCount;
                result.AverageLow = data.avgUpLowToOpen / data.upCount;
                result.MaximumHigh = data.maxUpHighToOpen;
                result.MaximumLow = data.maxUpLowToOpen;
                result.AverageHigh = data.avgUpHighToOpen / data.upCount;
            }
            else
            {
                result.Confidence = data.dnCount * 100 / (data.upCount + data.dnCount);
                result.AverageHigh = data.avgDnHighToOpen / data.dnCount;
                result.AverageLow = data.avgDnLowToOpen / data.dnCount;
                result.MaximumHigh = data.maxDnHighToOpen;
                result.MaximumLow = data.maxDnLowToOpen;
            }

            // Percentages become prices. For example, open 50 with AverageHigh 8 gives 54, and
            // with AverageLow 5 gives 47.5.
            result.AverageHighValue = firstBar.Open * (1 + result.AverageHigh / 100);
            result.AverageLowValue = firstBar.Open * (1 - result.AverageLow / 100);
            result.MaximumHighValue = firstBar.Open * (1 + result.MaximumHigh / 100);
            result.MaximumLowValue = firstBar.Open * (1 - result.MaximumLow / 100);
            return result;
        }

        /// <summary>
        /// The data is passed by ref so the changes reach the caller's struct. The avg fields hold
        /// running sums that UpdateResult later divides by the count.
        /// </summary>
        private static void AddUpMove(ref Data data, float openHigh, float openLow)
        {
            data.upCount++;
            data.avgUpHighToOpen += openHigh;
            data.avgUpLowToOpen += openLow;
            // Maxima start at 0, so a negative reach never becomes the maximum.
            if (openHigh > data.maxUpHighToOpen)
            {
                data.maxUpHighToOpen = openHigh;
            }
            if (openLow > data.maxUpLowToOpen)
            {
                data.maxUpLowToOpen = openLow;
            }
        }

        private static void AddDnMove(ref Data data, float openHigh, float openLow)
        {
            // This mirrors AddUpMove for months that closed at or below their open.
            data.dnCount++;
            data.avgDnHighToOpen += openHigh;
            data.avgDnLowToOpen += openLow;
            if (openHigh > data.maxDnHighToOpen)
            {
                data.maxDnHighToOpen = openHigh;
            }
            if (openLow > data.maxDnLowToOpen)
            {
                data.maxDnLowToOpen = openLow;
            }
        }

        /// <summary>
        /// The counts are floats, so the divisions in UpdateResult are never integer divisions.
        /// </summary>
        private struct Data
        {
            public float upCount;
            public float avgUpHighToOpen;
            public float avgUpLowToOpen;
            public float maxUpHighToOpen;
            public float maxUpLowToOpen;
            public float dnCount;
            public float avgDnHighToOpen;
            public float avgDnLowToOpen;
            public float maxDnHighToOpen;
            public float maxDnLowToOpen;
        }
    }
}
