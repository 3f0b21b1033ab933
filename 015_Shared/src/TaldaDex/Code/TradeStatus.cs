/*
 * Lists whether a position is flat, long or short.
 */
namespace TaldaDex.Code
{
	public enum TradeStatus
	{
		NotInTrade,
		InLongTrade,
		InShortTrade
	}
}
