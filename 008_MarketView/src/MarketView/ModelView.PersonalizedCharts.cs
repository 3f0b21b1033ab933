/*
 * Extends the chart view model: it refreshes the scroll bar caption, turns the float arrays that
 * an indicator computation returns into chart series and extra panel data, and drives the AI
 * sentiment panel and the candlestick pattern data. ComputeIndicatorSeries is the hub. It first
 * sends each valid indicator item to one series builder, then runs the whole-indicator steps
 * chosen by the indicator's kind. The two async refresh methods share BusyTasksDict, which holds
 * one cancellation source per key, so a newer refresh cancels the pending delay of an older one
 * before that delay can clear a busy flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DataModel;
using ModelView.Helpers;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Shared.TODataService;
using Utility;
using Utility.Helpers;
using TaldaDex;
using TaldaDex.Code;
using static TaldaDex.Code.ChartPatterns;
using TaldaDex.Code.Predictive;
using static TaldaDex.Code.ZigZagHarmonicPatterns;
using DataManager = BusinessServer.DataMgr;

namespace MarketView
{
#nullable enable

    internal sealed partial class ChartViewModel2
    {
        #region Methods

        private void UpdateScrollBarText(DateTime dataStart, DateTime dataEnd, string chartLabel)
        {
            // The shown end is capped at the next trading day after the DataEnd property, not
            // after the dataEnd argument, so a requested end past that day is clamped.
            var latest = NextTradingDay(DataEnd.AddDays(1));

            if (dataEnd > latest)
            {
                dataEnd = latest;
            }

            // Produces "label (start - end)", with both dates in DateFormat.
            ScrollBarText = chartLabel + @" (" + dataStart.ToString(DateFormat) + @" - " + dataEnd.ToString(DateFormat) + @")";

            OnPropertyChangedEx(nameof(ScrollBarText));
        }

        /// <summary>
        /// values holds one float array per series. The length of the first non-null series,
        /// firstLength, is passed to every builder as the point count for this indicator.
        /// </summary>
        private void ComputeIndicatorSeries(ViewIndicator indicator, IList<DateTime>? dates, float[][]? values, object? customData, IBar bar)
        {
            if (values.IsNone())
            {
                Trace.TraceInformation(@"Indicator {0} didn't return any data", indicator);
                return;
            }

            // A null values, an array with no non-null series, or a first series of length zero
            // all end the method before any series or panel is touched.
            var notEmptySeries = values!.FirstOrDefault(v => v is not null);

            var firstLength = notEmptySeries?.Length ?? 0;

            if (firstLength == 0)
            {
                Trace.TraceInformation(@"Indicator {0} didn't return any data", indicator);
                return;
            }

            // Only items that pass indicator.IsItemValid get a series. PLUS_DI, MINUS_DI and the
            // six items identified by DataManager hashes are skipped here.
            var indicatorItemsWithValues = indicator.IndicatorItems.Where(indicator.IsItemValid!).Where(i => i.BaseAbbreviation is not (nameof(Strings.PLUS_DI) or nameof(Strings.MINUS_DI)) &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.DamagePercentHash &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.GainPercentHash &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.TopRangeHash &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.BottomRangeHash &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.MaxIVHash &&
                                                                                                              i.AbbreviationHash != DataManager.Instance.MinIVHash);
            // When this is false, CLOSING_VALUE items read fixed series positions below instead of
            // their own SeriesIndex.
            var volatilityLevels = ApplicationContext.Instance.IsZalveFenPlus && !ApplicationContext.Instance.TwoStateNeuralIndex;

            // Each item goes to the first branch that matches. The item-level checks for
            // SlowK/SlowD and ROLLOVER_FACTOR come before the indicator-level checks, so those
            // items never reach the later branches.
            foreach (var item in indicatorItemsWithValues)
            {
                if (item.BaseAbbreviation.In(Strings.SlowK, Strings.SlowD))
                {
                    ApplyPerformanceSeries(dates, values, firstLength, item);
                }
                else if (item.BaseAbbreviation == Strings.ROLLOVER_FACTOR)
                {
                    ApplySwappedLineSeries(dates, values, firstLength, item);
                }
                else if (indicator.BaseAbbreviation == Strings.CALCULATED2 || indicator.BaseAbbreviation == Strings.CALCULATED3)
                {
                    FillValueSeries(dates, values, firstLength, item);
                }
                else if (indicator.IsAIOutlook())
                {
                    ApplyDualLineSeries(dates, values, firstLength, item);
                }
                else if (indicator.BaseAbbreviation.In(Strings.PredictiveChannel, Strings.PredictiveChannel_COR2))
                {
                    // ElementAtOrDefault yields null when SeriesIndex is past the end. values[1]
                    // is read directly, so this branch needs at least two series.
                    var item1 = values.ElementAtOrDefault(item.SeriesIndex);
                    var item2 = values[1];
                    AddIndicatorSeries(firstLength, item1, item.AbbreviationHash, item, dates, item2, customData, IndicatorHelpers.IsNotSpecialBase(indicator));

                    // The last point of series 0 becomes the current price. It is appended to the
                    // item's column values, stamped with the bar's start time.
                    var currentPrice = values[0][firstLength - 1];
                    var computed = new ComputedValueHolder(bar.StartTime, currentPrice);
                    columnValues[item.AbbreviationHash].Add(computed);
                }
                else if (!indicator.IsStrikePrice())
                {
                    // Index comparison indicators are left to UpdateRelativePerformance after the
                    // loop.
                    if (!indicator.IsIndexCompare)
                    {
                        var seriesIndex = item.SeriesIndex;

                        if (!volatilityLevels && indicator.BaseAbbreviation == nameof(Strings.CLOSING_VALUE) && item.BaseAbbreviation == nameof(Strings.CLOSING_VALUE))
                        {
                            // The closing value item then reads series 3 and historical volatility
                            // 5 reads series 4, whatever their SeriesIndex says.
                            seriesIndex = 3;
                        }

                        if (!volatilityLevels && indicator.BaseAbbreviation == nameof(Strings.CLOSING_VALUE) && item.BaseAbbreviation == nameof(Strings.HISTORICAL_VOL_5))
                        {
                            seriesIndex = 4;
                        }

                        var mySeries = values.ElementAtOrDefault(seriesIndex);

                        // If the chosen series does not exist, the second series argument falls
                        // back to series 0 while the first stays null.
                        var mySeriesFirst = mySeries ?? values[0];
                        var abbreviationHash = item.AbbreviationHash;

                        AddIndicatorSeries(firstLength, mySeries, abbreviationHash, item, dates, mySeriesFirst, customData, IndicatorHelpers.IsNotSpecialBase(indicator));

                        if (item.BaseAbbreviation == Strings.PC_DAYS_UNTIL_CROSS)
                        {
                            // Series 3 carries positions into dates. Element 1 is truncated to an
                            // int and used as an index, so it must lie within dates. Every value
                            // already in this item's column gets that date as its cross period
                            // start.
                            var days = (int)values[3][1];
                            var periodStart = dates![days];

                            foreach (var computedValueHolder in columnValues[abbreviationHash])
                            {
                                computedValueHolder[Strings.PC_CROSS_PERIOD_START] = periodStart;
                            }
                        }

                        if (item.BaseAbbreviation == Strings.PC_CROSS_DATE)
                        {
                            // Element 0 of series 3 gives the cross date index, which is stored
                            // under the same cross period start key.
                            var index = (int)values[3][0];
                            var crossDate = dates![index];

                            foreach (var computedValueHolder in columnValues[abbreviationHash])
                            {
                                computedValueHolder[Strings.PC_CROSS_PERIOD_START] = crossDate;
                            }
                        }
                    }
                }
            }

            // For PHigh and lowKey indicators, the last value of the first series is recorded at
            // the bar's start time. An empty first series records nothing.
            if (indicator.Abbreviation.In(PHigh, lowKey) && values.IsAny())
            {
                if (values[0].IsAny())
                {
                    var last = values[0].Last();
                    SetIndicatorValue(indicator, bar.StartTime, last);
                }
            }

            // The steps below act on the whole indicator after every item has its series, and more
            // than one of them can run. Each custom data cast uses "as", so data of another type
            // reaches the method as null.
            if (indicator.BaseAbbreviation.In(Strings.ROLLOVER_INDEX, Strings.ROLLOVER_INDEX_CLOSE, Strings.ROLLOVER_DELTA))
            {
                BuildIndexSeries(firstLength, indicator);
            }

            if (IndicatorHelpers.IsBaseCodeTwo(indicator) && ApplicationContext.Instance.IsMinMaxIVTrend)
            {
                BuildDifferenceSeries(firstLength, indicator);
            }

            if (indicator.BaseAbbreviation == "OHLCV")
            {
                BuildRangeSeries(firstLength, indicator);
            }

            if (IndicatorHelpers.IsBaseCodeThree(indicator))
            {
                ApplyHarmonicPatterns(firstLength, indicator, dates, customData as List<HarmonicPattern>);
            }

            if (IndicatorHelpers.IsBaseCodeFour(indicator))
            {
                ApplyCandlestickPatterns(firstLength, indicator, dates, customData as CandlestickPatternsDictionary);
            }

            if (IndicatorHelpers.IsBaseCodeFive(indicator))
            {
                ApplyCupAndHandle(firstLength, indicator, dates, customData as IDictionary<DateTime, CupAndHandle>);
            }

            if (IndicatorHelpers.IsBaseCodeSix(indicator))
            {
                ApplyTradingStrategy(firstLength, indicator, values, dates, bar, customData as TradingStrategy);
            }

            if (indicator.BaseAbbreviation == Strings.RANK_PREDICTION)
            {
                BuildTripleSeries(firstLength, indicator, values);
            }

            if (indicator.BaseAbbreviation == Strings.PROBABILITY_OF_PROFIT)
            {
                BuildBicolorSeries(firstLength, indicator, values);
            }

            if (indicator.IsBullBear())
            {
                indicator.SetCustomData(Strings.BULLISH_BEARISH, customData);
            }

            if (indicator.IsSmartMoneyFinder())
            {
                indicator.SetCustomData(Strings.SMART_MONEY_FINDER, customData);
            }

            // The last confidence comes from series 1, and LastOrDefault gives 0 when that series
            // is empty. The minimum comes from the MinConfidenceTo parameter, with 0.6 passed as
            // the default. With that default, a last confidence of 0.55 marks the indicator
            // unavailable and 0.65 does not.
            if (indicator.IsAIOutlook() && values.Length > 1)
            {
                var lastConfidence = values[1].LastOrDefault();

                var aiOutlookConfidenceParameter = indicator?.Indicator?.GetIndicatorParameters().FirstOrDefault(p => p.Name == $"MinConfidenceTo{Strings.Show}");
                var minConfidence = StringHelper.To(aiOutlookConfidenceParameter?.ParameterValue, 0.6f);
                indicator!.IsUnavailable = lastConfidence < minConfidence;
            }

            if (indicator.IsIndexCompare)
            {
                UpdateRelativePerformance(values);
            }

            if (indicator.IsCandlestickPatterns)
            {
                RefreshIndicators();
            }

            if (indicator.IsAISentiment)
            {
                ApplyAISentimentData(indicator, customData as AISentimentSpecificData);
            }

            if (indicator.IsStrikePrice() && customData is OptionStrikePrices optionStrikePrices)
            {
                ApplyStrikeLines(indicator, dates, optionStrikePrices, bar);
            }

            // The options strategy finder is the indicator whose custom data is the options
            // (implied volatility) strategy data.
            if (indicator.Indicator.IsOptionsStrategyFinder())
            {
                ApplyOptionsStrategyData(indicator, values, customData as OptionsStrategyData);
            }
        }

        private void UpdateRelativePerformanceVisibility()
        {
            // The panel shows only when the range is non-empty and the indicator is active. Equal
            // max and min hide it, as does a missing indicator.
            ShowRelativePerformance = RelativePerformanceMax > RelativePerformanceMin && RelativePerformanceIndicator?.IsActiveEx == true;

            OnPropertyChangedEx(
                nameof(ColorPickerIndicator),
                nameof(ColorPickerSecondary),
                nameof(ColorPickerZero),
                nameof(ColorPickerText),
                nameof(HighDataValue),
                nameof(LowDataValue)
            );
        }

        private void UpdateAISentimentVisibility()
        {
            // Visibility follows the first item of the AI sentiment indicator. A missing indicator
            // or an empty item list counts as not visible.
            AISentimentVM.Visible = AISentimentIndicator?.IndicatorItems?.FirstOrDefault()?.IsActive == true;
        }

        public ViewIndicator? AISentimentIndicator => Indicators.FirstOrDefault(i => i.BaseAbbreviation == Strings.AI_SENTIMENT);

        /// <summary>
        /// A null customData leaves the panel as it was. Otherwise the data and name list are
        /// loaded first, then visibility is updated.
        /// </summary>
        private void ApplyAISentimentData(ViewIndicator indicator, AISentimentSpecificData? customData)
        {
            if (customData != null)
            {
                AISentimentVM.AISentimentData = customData;
                AISentimentVM.UnlicensedIndicatorList = GetUnlicensedIndicatorNames();
                // These delegates let the panel read and toggle the indicator's items by position,
                // so the panel's indexes must stay within IndicatorItems.
                AISentimentVM.IsIndicatorAtIndexSelectedFunc = idx => indicator.IndicatorItems[idx].IsActive;
                AISentimentVM.SetIndicatorAtIndexSelectedAction = (idx, b) => indicator.IndicatorItems[idx].IsActive = b;
                AISentimentVM.LoadIndicators();

                // The threshold parameter falls back to 70.
                AISentimentVM.Threshold = indicator.Indicator.GetParameterValue(Strings.Threshold, 70);

                UpdateAISentimentVisibility();
            }
        }

        private void ApplyOptionsStrategyData(ViewIndicator indicator, float[][] values, OptionsStrategyData? customData)
        {
            indicator.SetCustomData(Strings.BULLISH_BEARISH, customData);
        }

        /// <summary>
        /// Each name in IndicatorNamesPlusPatternRecognizers is paired with its position before
        /// filtering, and only pairs whose tuple gives a positive GetUniqueHash are kept. The index
        /// therefore points into the full list, and underscores become spaces only in the returned
        /// name; an entry "X_Y" at position 4 yields ("X Y", 4).
        /// </summary>
        public static IEnumerable<(string abr, int index)> GetIndicatorNameIndexPairs()
        {
            return Constants.IndicatorNamesPlusPatternRecognizers.Select((abr, index) => (abr, index)).Where(i => i.GetUniqueHash() > 0).Select(i => (i.abr.Replace(@"_", @" "), i.Item2));
        }

        /// <summary>
        /// Names and indexes come from the same sequence, so the two lists line up entry by entry.
        /// </summary>
        public static List<string> GetUnlicensedIndicatorNames()
        {
            var x = GetIndicatorNameIndexPairs();
            return x.Select(t => t.abr).ToList();
        }

        public static List<int> GetUnlicensedIndicatorIndexes()
        {
            var x = GetIndicatorNameIndexPairs();
            return x.Select(t => t.index).ToList();
        }

        #region Set

        /// <summary>
        /// A newer refresh for the same abbreviation cancels the pending delay of the older one, so
        /// only the latest refresh clears IsBusy. Pattern data is rebuilt at once from the price
        /// arrays; only the delay is cancellable.
        /// </summary>
        private async Task RefreshIndicatorAsync(ViewIndicator indicator)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            var abbreviation = indicator.Abbreviation;
            // The old entry is removed before the Add below, leaving one source per abbreviation.
            if (BusyTasksDict.TryGetValue(abbreviation, out var item))
            {
                item?.Cancel();
                BusyTasksDict.Remove(abbreviation);
            }

            BusyTasksDict.Add(abbreviation, cancellationTokenSource);
            CandlestickPatternData.IsBusy = true;

            CandlestickPatternData.UnlicensedIndicatorList = GetUnlicensedIndicatorNames();
            CandlestickPatternData.CreateCandlestickPatternData(this, indicator, Dates, Opens, Highs, Lows, Closes, Identifier);
            // TickersWithData is emptied after the pattern data is rebuilt.
            CandlestickPatternData.TickersWithData.Clear();

            try
            {
                // When the delay completes, the reset below clears IsBusy. A cancellation, from a
                // newer refresh, returns and leaves the flag to that refresh.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            CandlestickPatternData.IsBusy = false;
        }

        /// <summary>
        /// Shares BusyTasksDict with RefreshIndicatorAsync but uses the fixed CandlestickPatterns
        /// key and the IsExtendedBusy flag, so one load at a time owns that flag.
        /// </summary>
        private async Task LoadDataSourceAsync(string timeFrame)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            if (BusyTasksDict.TryGetValue(Strings.CandlestickPatterns, out var item))
            {
                item?.Cancel();
                BusyTasksDict.Remove(Strings.CandlestickPatterns);
            }

            BusyTasksDict.Add(Strings.CandlestickPatterns, cancellationTokenSource);
            CandlestickPatternData.IsExtendedBusy = true;

            try
            {
                // The tabulation gets no token. A newer load can cancel only the delay that
                // follows it, not the tabulation.
                await CandlestickPatternData.TabulateCandlestickPatternResults(this, timeFrame, true);
                // With data, the busy flag is cleared five seconds later, unless a newer load
                // cancels this one and keeps the flag. Without data, it is cleared at once.
                if (CandlestickPatternData.HasData)
                {
                    await Task.Delay(5000, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }

            CandlestickPatternData.IsExtendedBusy = false;
        }

        #endregion
    }

    #endregion
}
