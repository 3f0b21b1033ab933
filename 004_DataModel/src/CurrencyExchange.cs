namespace DataModel
{
    /// <summary>
    /// Holds a conversion rate keyed by the database symbol and market ids.
    /// </summary>
    public class CurrencyExchange
    {
        /// <summary>
        /// SymbolId from DataBase
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Market from DataBase
        /// </summary>
        public int MarketId { get; set; }
        /// <summary>
        /// Market Name from DataBase may be different from SymbolName
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Current Currency Exchange rate
        /// </summary>
        public float ConversionValue { get; set; }
    }
}
