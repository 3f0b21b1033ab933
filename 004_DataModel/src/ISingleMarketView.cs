/*
 * Declares a view bound to one Symbol, readable and settable.
 */
namespace DataModel
{
    public interface ISingleMarketView
    {
        Symbol Symbol { get; set; }
    }
}
