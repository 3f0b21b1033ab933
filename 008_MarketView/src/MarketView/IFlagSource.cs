/*
 * Declares a contract that returns string-and-boolean pairs for a given name.
 */
namespace MarketView;

internal interface IFlagSource
{
	System.Collections.Generic.IEnumerable<System.ValueTuple<string, bool>> GetNamedFlags(string name);
}
