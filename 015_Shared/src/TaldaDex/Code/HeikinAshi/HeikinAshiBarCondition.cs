/*
 * Flags bars whose candle has the Heikin Ashi strong-trend shape in the chosen direction: the body
 * points that way and there is no shadow on the opening side.
 */
using System.Collections.Generic;
using Shared;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a bar condition that occurs only when
    /// the inspected Heikin Ashi candle takes the specified shape.
    /// </summary>
    public class HeikinAshiBarCondition : ConditionBase
    {
        public HeikinAshiBarCondition(IList<IBar> bars, bool bullish) : base(bars)
        {
            Bullish = bullish;
        }

        public bool Bullish { get; }

        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            var bar = Bars[barIndex];
            IsPresent = Bullish ? IsBullishHABar(bar) : IsBearishHABar(bar);
        }

        bool IsBearishHABar(IBar bar)
        {
            return IsBearishBar(bar) && FastMathHelper.AreCloseEnough(bar.Open, bar.High) && bar.Low < bar.Close;
        }

        bool IsBearishBar(IBar bar)
        {
            return bar.Open > bar.Close;
        }

        /// <summary>
        /// Bullish needs open below close, open close enough to low, and high above close. Open 10,
        /// low 10, close 11, high 12 qualifies, while the same bar with high 11 does not.
        /// </summary>
        bool IsBullishHABar(IBar bar)
        {
            return IsBullishBar(bar) && FastMathHelper.AreCloseEnough(bar.Open, bar.Low) && bar.High > bar.Close;
        }

        bool IsBullishBar(IBar bar)
        {
            return bar.Open < bar.Close;
        }
    }
}
