/*
 * Encodes trend detection as a transition table. From NoTrend, one swing sets a half state, a
 * matching swing of the other kind confirms UpTrend or DownTrend, and an opposing swing returns to
 * NoTrend.
 */
using System.Collections.Generic;

namespace TaldaDex.Code.HeikinAshi.Conditions
{
    public class TrendStateMachine : StateMachine<TrendState, SwingAction>
    {
        public TrendStateMachine() : base(TrendState.NoTrend, transitions, false)
        {
        }

        /// <summary>
        /// Shared by all instances. Example: NoTrend with HigherHigh moves to HighTrendingUp, and a
        /// following HigherLow moves to UpTrend. Pairs such as (UpTrend, HigherHigh) have no entry
        /// in the table.
        /// </summary>
        static Dictionary<(TrendState, SwingAction), TrendState> transitions = new Dictionary<(TrendState, SwingAction), TrendState>()
        {
            { (TrendState.NoTrend, SwingAction.HigherHigh), TrendState.HighTrendingUp},
            { (TrendState.NoTrend, SwingAction.HigherLow), TrendState.LowTrendingUp},

            { (TrendState.NoTrend, SwingAction.LowerHigh), TrendState.HighTrendingDown},
            { (TrendState.NoTrend, SwingAction.LowerLow), TrendState.LowTrendingDown},

            { (TrendState.HighTrendingUp, SwingAction.HigherLow), TrendState.UpTrend},
            { (TrendState.LowTrendingUp, SwingAction.HigherHigh), TrendState.UpTrend},

            { (TrendState.HighTrendingDown, SwingAction.LowerLow), TrendState.DownTrend},
            { (TrendState.LowTrendingDown, SwingAction.LowerHigh), TrendState.DownTrend},

            { (TrendState.HighTrendingUp, SwingAction.LowerLow), TrendState.NoTrend},
            { (TrendState.LowTrendingUp, SwingAction.LowerHigh), TrendState.NoTrend},
            { (TrendState.HighTrendingDown, SwingAction.HigherLow), TrendState.NoTrend},
            { (TrendState.LowTrendingDown, SwingAction.HigherHigh), TrendState.NoTrend},

            { (TrendState.UpTrend, SwingAction.LowerLow), TrendState.NoTrend},
            { (TrendState.UpTrend, SwingAction.LowerHigh), TrendState.NoTrend},

            { (TrendState.DownTrend, SwingAction.HigherLow), TrendState.NoTrend},
            { (TrendState.DownTrend, SwingAction.HigherHigh), TrendState.NoTrend},
        };
    }
}
