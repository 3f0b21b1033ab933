/*
 * Detects bars where the swing-based trend turns into an up trend when Bullish, or a down trend
 * otherwise. The constructor finds all swing points up front and wires the state machine's
 * StateChanged event to IsPresent. Each ProcessNextBar call then compares a swing high with the
 * previous swing high, or a swing low with the previous swing low, and feeds the resulting
 * SwingAction to the machine. LastHigh, LastLow and their indexes expose the latest swing values.
 */
using System.Collections.Generic;
using Shared;
using TaldaDex.Code.HeikinAshi.Conditions;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a condition that uses swings
    /// to maintain a state machine representing
    /// an up trend, a down trend, and a sideways
    /// trend, and this class makes these information
    /// available as part of its public interface.
    /// </summary>
    public class TrendCondition : ConditionBase
    {
        /// <summary>
        /// Computed once from all bars in the constructor, with one entry per bar.
        /// </summary>
        private readonly GenericVector<SwingType> swingPoints;
        private readonly TrendStateMachine trendStateMachine;

        public TrendCondition(IList<IBar> bars, bool bullish) : base(bars)
        {
            var swingEx = new SwingEx
            {
                Bars = bars,
                NumberOfPointsBeforeAndAfterSwingPoint = 1
            };

            this.swingPoints = swingEx.FindSwingPoints();
            Bullish = bullish;

            trendStateMachine = new TrendStateMachine();
            // base.ProcessNextBar clears IsPresent on every bar, so it is true only on a bar where
            // this handler ran during that bar's call and the new state matches the direction.
            trendStateMachine.StateChanged +=
                (fromState, toState, _) =>
                {
                    IsPresent = Bullish ? toState == TrendState.UpTrend : toState == TrendState.DownTrend;
                };
        }

        public bool Bullish { get; }

        public float LastHigh { get; private set; }

        public float LastLow { get; private set; }

        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            DoCheckTrend(barIndex);
        }

        public int LastHighIndex { get; private set; }

        public int LastLowIndex { get; private set; }

        void DoCheckTrend(int barIndex)
        {
            // LastHigh starts at 0, so the first swing high is only recorded. Highs 10 then 12
            // send HigherHigh, 12 then 11 send LowerHigh, and an equal high sends nothing but
            // still becomes LastHigh.
            if (swingPoints[barIndex] == SwingType.High)
            {
                var currentHigh = Bars[barIndex].High;
                var delta = currentHigh - LastHigh;
                if (LastHigh > 0)
                {
                    if (delta < 0)
                    {
                        trendStateMachine.ProcessAction(SwingAction.LowerHigh);
                    }

                    if (delta > 0)
                    {
                        trendStateMachine.ProcessAction(SwingAction.HigherHigh);
                    }
                }

                LastHigh = currentHigh;
                LastHighIndex = barIndex;
            }

            if (swingPoints[barIndex] == SwingType.Low)
            {
                var currentLow = Bars[barIndex].Low;
                var delta = currentLow - LastLow;
                if (LastLow > 0)
                {
                    if (delta < 0)
                    {
                        trendStateMachine.ProcessAction(SwingAction.LowerLow);
                    }

                    if (delta > 0)
                    {
                        trendStateMachine.ProcessAction(SwingAction.HigherLow);
                    }
                }

                LastLow = currentLow;
                LastLowIndex = barIndex;
            }
        }
    }
}
