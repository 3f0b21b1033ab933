/*
 * Pairs a Symbol with its market and category ids, which Symbol's contract selection passes on to
 * rollover expiration-date lookups.
 */
namespace DataModel
{
    public class SymbolDescriptor
    {
        public SymbolDescriptor(Symbol symbol, long marketId, long categoryId)
        {
            Symbol = symbol;
            MarketId = marketId;
            CategoryId = categoryId;
        }

        public Symbol Symbol { get; private set; }
        public long CategoryId { get; private set; }
        public long MarketId { get; private set; }
    }
}
