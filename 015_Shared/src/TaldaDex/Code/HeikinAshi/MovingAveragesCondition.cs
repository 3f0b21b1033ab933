using System.Collections.Generic;
using Shared;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a condition that occurs when a
    /// fast simple moving average is inspected
    /// to be the specified location relative to
    /// a slower simple moving average.
    /// </summary>
    public class MovingAveragesCondition : ConditionBase
    {
        private float[] fastMovingAverage;
        private float[] slowMovingAverage;

        public MovingAveragesCondition(IList<IBar> bars, float[] fastMovingAverage, float[] slowMovingAverage, bool bullish) : base(bars)
        {
            this.fastMovingAverage = fastMovingAverage;
            this.slowMovingAverage = slowMovingAverage;
            Bullish = bullish;
        }

        public bool Bullish
        {
            get;
        }

        /// <summary>
        /// Equal averages are absent in both modes. NaN comparisons are false, so bars without an
        /// average are absent.
        /// </summary>
        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            IsPresent = Bullish ? fastMovingAverage[barIndex] > slowMovingAverage[barIndex] : slowMovingAverage[barIndex] > fastMovingAverage[barIndex];
        }
    }
}
