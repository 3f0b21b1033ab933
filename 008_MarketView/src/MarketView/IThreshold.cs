/*
 * Contract for checking whether a double value falls within a limit.
 */
namespace MarketView
{
	internal interface IThreshold
	{
		bool IsWithinLimit(double value);
	}
}
