/*
 * Names seven trend states, split by direction and high or low.
 */
namespace TaldaDex.Code.HeikinAshi.Conditions;
public enum TrendState
{
	/// <summary>
	/// Being first, this is zero and the enum's default value.
	/// </summary>
	NoTrend,
	HighTrendingUp,
	LowTrendingUp,
	HighTrendingDown,
	LowTrendingDown,
	UpTrend,
	DownTrend
}
