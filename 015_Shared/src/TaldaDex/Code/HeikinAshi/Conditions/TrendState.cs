/*
 * Lists the states TrendStateMachine moves between, from NoTrend through half states to UpTrend or
 * DownTrend.
 */
namespace TaldaDex.Code.HeikinAshi.Conditions
{
    public enum TrendState
    {
        NoTrend,
        HighTrendingUp,
        HighTrendingDown,
        LowTrendingUp,
        LowTrendingDown,
        UpTrend,
        DownTrend,
    }
}
