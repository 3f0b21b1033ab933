/*
 * Declares a flat value record that joins one symbol's ids and names with its market, exchange,
 * category, extra categories and group. It also carries the symbol's contract type and search
 * object type.
 */
namespace DataModel
{
    public struct MarketInfo
    {
        public long GroupId;
        public long GroupOrdinal;

        public long CategoryId;
        public string CategoryName;

        public IdName[] ExtraCategories;

        public long MarketCategoryId;

        public long ExchangeId;
        public string ExchangeSymbol;

        public long MarketId;
        public string MarketName;

        public long SymbolId;
        public Shared.ContractType SymbolType;

        public string SymbolName;
        public string SymbolDescription;

        public Shared.SearchFor SearchObjectType;
    }
}
