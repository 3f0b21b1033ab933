/*
 * Turns a bar series into Heikin-Ashi bars and runs a rule-driven trade simulation over them.
 * Calculate builds the Heikin-Ashi bars, picks a fast and slow line pair from the parameters, and
 * walks each Heikin-Ashi bar. For every bar, all condition objects are first advanced to it, and
 * then the current trade status decides which conditions are checked. The state machine's
 * StateChanged handler records each entry and exit as a step in a TradingStrategy, which is
 * returned along with the Heikin-Ashi highs and lows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using Shared;

namespace TaldaDex.Code
{
    public class Heikinashi
    {
        public static (float[] high, float[] low, TradingStrategy strategy) Calculate(IList<IBar> bars, HeikinAshiCalculationParameters parameters)
        {
            // Null or empty input yields three nulls rather than empty arrays.
            if (bars.IsNone()) return (null, null, null);

            // calculate HA bars first
            var haBars = TransformIntoHABars(bars);

            var high = haBars.Select(b => b.High).ToArray();
            var low = haBars.Select(b => b.Low).ToArray();

            // The lines are computed from the original bars, not from the Heikin-Ashi ones.
            CalculateMovingAverages(bars, parameters, out float[] fastMovingAverage, out float[] slowMovingAverage);

            var strategy = CalculateTradingStrategy(bars, haBars, fastMovingAverage, slowMovingAverage);
            return (high, low, strategy);
        }

        private static void CalculateMovingAverages(IList<IBar> bars, HeikinAshiCalculationParameters parameters, out float[] fastMovingAverage, out float[] slowMovingAverage)
        {
            // UseShortPMA takes precedence over UseNeuralIndex; null parameters, or both flags
            // off, give the medium trend line with a 10-bar simple average of Close.
            if (parameters?.UseShortPMA == true)
            {
                fastMovingAverage = TradeShark.PTrendShortVP(bars, CalcOptions.Default);
                slowMovingAverage = FastMathPredictive.MovingAverage(bars, BarField.Close, 5, MovingAverageType.Simple);
            }
            else if (parameters?.UseNeuralIndex == true)
            {
                var indexes = TradeShark.NeuralIndex(bars).Item1;
                fastMovingAverage = indexes.Item1;
                // With the neural index, the slow line is all zeros, one per fast value.
                slowMovingAverage = 0.0f.AsArray(fastMovingAverage.Length);
            }
            else
            {
                fastMovingAverage = TradeShark.PTrendMediumVP(bars, CalcOptions.Default);
                slowMovingAverage = FastMathPredictive.MovingAverage(bars, BarField.Close, 10, MovingAverageType.Simple);
            }
        }

        /// <summary>
        /// Heikin-Ashi close is the mean of the bar's four prices, and open is the midpoint of the
        /// previous Heikin-Ashi open and close, with the first bar keeping its own open; high and
        /// low widen to cover the new open and close. E.g. O10 H14 L8 C12 after a Heikin-Ashi bar
        /// with open 9 and close 10 gives open 9.5, close 11, high 14, low 8.
        /// </summary>
        public static IList<IBar> TransformIntoHABars(IList<IBar> source)
        {
            var result = new List<IBar>();
            if (source.IsNone())
            {
                return result;
            }

            source.ForEach((bar, index) =>
            {
                var new_bar = bar.New(); // cloning to avoid altering source bar 
                if (index == 0)
                {
                    new_bar.OpenPrice = bar.OpenPrice;
                }
                else
                {
                    // This reads the previous output bar, so bars must be appended in source
                    // order.
                    IBar previousBar = result[result.Count - 1];
                    new_bar.OpenPrice = (previousBar.OpenPrice + previousBar.ClosePrice) / 2;
                }

                new_bar.StartTime = bar.StartTime;
                new_bar.Duration = bar.Duration;

                new_bar.ClosePrice = (bar.OpenPrice + bar.HighPrice + bar.LowPrice + bar.ClosePrice) / 4;
                new_bar.HighPrice = ValueHelper.Max(bar.HighPrice, new_bar.OpenPrice, new_bar.ClosePrice);
                new_bar.LowPrice = ValueHelper.Min(bar.LowPrice, new_bar.OpenPrice, new_bar.ClosePrice);
                // For a look-forward bar whose predecessor has PTypical, the close is rebuilt from
                // the previous real close and a close solved from typical = (high + low + close) /
                // 3; e.g. PTypical 10, PHigh 11, PLow 9 gives 10. A non-positive result falls back
                // to the bar's own close.
                if (bar.IsLookForward && index > 0)
                {
                    IBar prevNormalBar = source[index - 1];
                    if (prevNormalBar.PTypical.HasValue)
                    {
                        var prevClosePrice = prevNormalBar.ClosePrice;
                        var predClsPrice = 3 * prevNormalBar.PTypical.Value - prevNormalBar.PHigh.Value - prevNormalBar.PLow.Value;
                        if (predClsPrice <= 0) { predClsPrice = bar.ClosePrice; }
                        new_bar.ClosePrice = (prevClosePrice + bar.HighPrice + bar.LowPrice + predClsPrice) / 4; 
                        new_bar.HighPrice = ValueHelper.Max(bar.HighPrice, new_bar.OpenPrice, new_bar.ClosePrice);
                        new_bar.LowPrice = ValueHelper.Min(bar.LowPrice, new_bar.OpenPrice, new_bar.ClosePrice);
                        // in current trend : end should be consistent with last bar of prev period
                        new_bar.HighPrice = Math.Max(new_bar.Open, new_bar.Close);
                        new_bar.LowPrice = Math.Min(new_bar.Open, new_bar.Close);
                    }
                }
                result.Add(new_bar);
            });
            return result;
        }

        /// <summary>
        /// Each condition object is advanced bar by bar. Entries need both the moving-average
        /// condition and the Heikin-Ashi bar condition, while exits need only the opposite
        /// Heikin-Ashi bar condition.
        /// </summary>
        private static TradingStrategy CalculateTradingStrategy(IList<IBar> bars, IList<IBar> haBars, float[] fastMovingAverage, float[] slowMovingAverage)
        {
            TradingStrategy tradingStrategy = new TradingStrategy();

            var upTrendCondition = new HeikinAshi.TrendCondition(haBars, true);
            var downTrendCondition = new HeikinAshi.TrendCondition(haBars, false);
            var buyCondition = new HeikinAshi.AndCondition(haBars, 
                    new HeikinAshi.MovingAveragesCondition(haBars, fastMovingAverage, slowMovingAverage, true),
                    new HeikinAshi.HeikinAshiBarCondition(haBars, true));
            var shortCondition = new HeikinAshi.AndCondition(haBars, 
                    new HeikinAshi.MovingAveragesCondition(haBars, fastMovingAverage, slowMovingAverage, false),
                    new HeikinAshi.HeikinAshiBarCondition(haBars, false));
            var sellCondition = new HeikinAshi.HeikinAshiBarCondition(haBars, false);
            var coverShortCondition = new HeikinAshi.HeikinAshiBarCondition(haBars, true);

            var tradeStatusStateMachine = new TradeStatusStateMachine();
            // Steps are written only here, on real state changes. Entries record the original
            // bar's Close and the trend condition's last low or high with its index; exits record
            // NaN and 0.
            tradeStatusStateMachine.StateChanged += (fromState, toState, argument) =>
            {
                // Every ProcessAction call below passes the bar index i, so the argument is always
                // a boxed int.
                int barIndex = (int)argument;
                switch (fromState)
                {
                    case TradeStatus.NotInTrade:
                        switch (toState)
                        {
                            case TradeStatus.InLongTrade:
                                tradingStrategy.AppendStep(barIndex, TradeAction.Buy, bars[barIndex].Close, upTrendCondition.LastLow, upTrendCondition.LastLowIndex);
                                break;
                            case TradeStatus.InShortTrade:
                                tradingStrategy.AppendStep(barIndex, TradeAction.Short, bars[barIndex].Close, downTrendCondition.LastHigh, downTrendCondition.LastHighIndex);
                                break;
                        }
                        break;
                    case TradeStatus.InLongTrade:
                        switch (toState)
                        {
                            case TradeStatus.NotInTrade:
                                tradingStrategy.AppendStep(barIndex, TradeAction.Sell, Single.NaN, Single.NaN, 0);
                                break;
                        }
                        break;
                    case TradeStatus.InShortTrade:
                        switch (toState)
                        {
                            case TradeStatus.NotInTrade:
                                tradingStrategy.AppendStep(barIndex, TradeAction.CoverShort, Single.NaN, Single.NaN, 0);
                                break;
                        }
                        break;
                }
            };

            haBars.ForEach((bar, i) =>
            {
                // All six conditions are advanced to bar i before any IsPresent is read.
                ProcessConditionsForBar(i, buyCondition, shortCondition, sellCondition, coverShortCondition, upTrendCondition, downTrendCondition);

                switch (tradeStatusStateMachine.CurrentState)
                {
                    case TradeStatus.NotInTrade:
                        if (buyCondition.IsPresent)
                        {
                            tradeStatusStateMachine.ProcessAction(TradeAction.Buy, i);
                        }
                        if (shortCondition.IsPresent)
                        {
                            tradeStatusStateMachine.ProcessAction(TradeAction.Short, i);
                        }
                        break;
                    case TradeStatus.InLongTrade:
                        if (sellCondition.IsPresent)
                        {
                            // After the sell the machine is flat again, so a short can open on the
                            // same bar.
                            tradeStatusStateMachine.ProcessAction(TradeAction.Sell, i);
                            // pursuing a short trade!
                            if (shortCondition.IsPresent)
                            {
                                tradeStatusStateMachine.ProcessAction(TradeAction.Short, i);
                            }
                        }
                        break;
                    case TradeStatus.InShortTrade:
                        if (coverShortCondition.IsPresent)
                        {
                            // Likewise, a cover can be followed by a buy on the same bar.
                            tradeStatusStateMachine.ProcessAction(TradeAction.CoverShort, i);
                            // pursuing a long trade!
                            if (buyCondition.IsPresent)
                            {
                                tradeStatusStateMachine.ProcessAction(TradeAction.Buy, i);
                            }
                        }
                        break;
                }
            });

            return tradingStrategy;
        }

        /// <summary>
        /// Advances each condition once, in argument order, for the given bar.
        /// </summary>
        private static void ProcessConditionsForBar(int barIndex, params HeikinAshi.ConditionBase[] conditions)
        {
            conditions?.ForEach(a => a.ProcessNextBar(barIndex));
        }
    }
}
