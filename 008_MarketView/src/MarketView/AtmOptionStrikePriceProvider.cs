namespace MarketView
{
    /// <summary>
    /// Keys of the at-the-money option values a chart stores with each value of its option
    /// analytics indicators, and the abbreviation hashes of those indicators' items.
    /// </summary>
    internal static class AtmOptionStrikePriceProvider
    {
        public const string DATA_CALL = "AtmCall";
        public const string DATA_PUT = "AtmPut";
        public const string DATA_AVERAGE = "AtmAverage";
        public const string DATA_STRIKE = "AtmStrike";
        public const string DATA_MATURITY = "AtmMaturity";
        public const string DATA_EXPIRATION = "AtmExpiration";
        public const string DATA_PREVIOUS_MATURITY_DATE = "AtmPreviousMaturityDate";
        // The strike lines' custom data: ViewPane reads it under this key.
        public const string OPTION_ANALYTICS_KEY_DATA = "TCRData";

        public static readonly long HASH_CALL = DATA_CALL.GetHashCode();
        public static readonly long HASH_PUT = DATA_PUT.GetHashCode();
        public static readonly long HASH_ATM_AVERAGE = DATA_AVERAGE.GetHashCode();
        public static readonly long HASH_CALL_PUT_AVERAGE = "AtmCallPutAverage".GetHashCode();
    }
}
