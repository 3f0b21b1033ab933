/*
 * Flags bars whose close sits above (Up) or below (Down) a simple moving average of the closes.
 * The constructor checks that the swing vector matches the bar count, then precomputes a trend
 * value of +1, -1 or 0 per bar. ProcessNextBar only reads that value at the given index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Utility.Helpers;
using TaldaDex.Code.Extensions;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a condition involving price
    /// identifies the latest trend by monitoring
    /// the difference between the current price
    /// and a simple moving average, and then uses
    /// these trends to try to detect divergences
    /// between the price action and the price swings.
    /// </summary>
    public class PriceTrendCondition : ConditionBase
    {
        /// <summary>
        /// Read once in the constructor to build the average, so setting it afterwards, including
        /// in an object initializer, does not change priceTrend.
        /// </summary>
        public int Periods { get; set; } = 10;

        private Vector priceTrend;

        private const int PRICE_TREND_UP = +1;
        private const int PRICE_TREND_DOWN = -1;

        public PriceTrendCondition(IList<IBar> bars, PriceTrendConditionToCheck conditionToCheck,
            GenericVector<SwingType> swings) : base(bars)
        {
            if (swings.IsNone())
            {
                throw new ArgumentException("No swings provided");
            }

            if (swings.Dimension != bars.Count)
            {
                throw new ArgumentException("Size mismatch betwween bars and swings");
            }

            ConditionToCheck = conditionToCheck;
            Swings = swings;

            var priceSeries = new Vector(bars.Select(b => b.Close));
            var priceSma = priceSeries.SMA(Periods);
            // Close above the average gives +1, below gives -1 and equal gives 0; close 105
            // against average 100 gives +1. A NaN average fails both tests and gives 0.
            this.priceTrend = priceSeries.Zip(priceSma, (close, sma) =>
                close < sma ? PRICE_TREND_DOWN : close > sma ? PRICE_TREND_UP : 0);
        }

        public PriceTrendConditionToCheck ConditionToCheck { get; }

        public GenericVector<SwingType> Swings { get; }

        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            // Each mode tests only its own direction, so a bar whose trend value is 0 is never
            // present.
            if (ConditionToCheck == PriceTrendConditionToCheck.Up)
            {
                IsPresent = IsOneDayPriceTrendUp(barIndex);
            }

            if (ConditionToCheck == PriceTrendConditionToCheck.Down)
            {
                IsPresent = IsOneDayPriceTrendDown(barIndex);
            }
        }

        bool IsOneDayPriceTrendUp(int barIndex)
        {
            return priceTrend[barIndex] == PRICE_TREND_UP;
        }

        bool IsOneDayPriceTrendDown(int barIndex)
        {
            return priceTrend[barIndex] == PRICE_TREND_DOWN;
        }
    }
}
