/*
 * Declares one internal enum whose three members name upgrade choices.
 */
namespace MarketView
{
/// <summary>
/// Values are implicitly 0, 1 and 2 in declaration order, so reordering renumbers them.
/// </summary>
internal enum UpgradeChoice : int { Close2, UpgradeNow, UpgradeOnExit, }
}
