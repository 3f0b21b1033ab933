/*
 * Holds one static key string, resolved through ResourceStrings.Lookup when the class initializes.
 */
namespace MarketView
{
	internal sealed class AddButtonKeys
	{
		public AddButtonKeys()
		{
		}
		public static readonly string AddButtonIsVisible = ResourceStrings.Lookup(170860);
	}
}
