using Shared;

namespace MarketView
{
    /// <summary>
    /// Named strings of the views, from the program's string table, which is not part of the
    /// sources: each entry reads as an empty string. Only the two abbreviations that Shared holds
    /// take their value from there.
    /// </summary>
    internal static class Strings
    {
        // Indicator and item abbreviations, custom-data and parameter names.
        internal const string AI_SENTIMENT = IndicatorAbbreviations.AISentiment;
        internal static string BULLISH_BEARISH => Table();
        internal static string CALCULATED2 => Table();
        internal static string CALCULATED3 => Table();
        internal static string CLOSING_VALUE => Table();
        internal const string CandlestickPatterns = IndicatorAbbreviations.CandlestickPatterns;
        internal static string HISTORICAL_VOL_5 => Table();
        internal static string MINUS_DI => Table();
        internal static string PC_CROSS_DATE => Table();
        internal static string PC_CROSS_PERIOD_START => Table();
        internal static string PC_DAYS_UNTIL_CROSS => Table();
        internal static string PLUS_DI => Table();
        internal static string PROBABILITY_OF_PROFIT => Table();
        internal static string PredictiveChannel => Table();
        internal static string PredictiveChannel_COR2 => Table();
        internal static string RANK_PREDICTION => Table();
        internal static string ROLLOVER_DELTA => Table();
        internal static string ROLLOVER_FACTOR => Table();
        internal static string ROLLOVER_INDEX => Table();
        internal static string ROLLOVER_INDEX_CLOSE => Table();
        internal static string SMART_MONEY_FINDER => Table();
        internal static string Show => Table();
        internal static string SlowD => Table();
        internal static string SlowK => Table();
        internal static string Threshold => Table();

        internal static string CommaSpaceSeparator => Table();

        /// <summary>
        /// Raised as the changed property's name, this refreshes every binding of the object.
        /// </summary>
        internal const string TaPropertyChanged = "";

        // Messages and captions of the string table.
        internal static string FailedToSaveLayout => Table();
        internal static string Message1918 => Table();
        internal static string Message1919 => Table();
        internal static string NoInfo => Table();
        internal static string TaInvalidColorIndex => Table();
        internal static string TaInvalidOpacity => Table();
        internal static string YourLicense_Review => Table();

        internal static string Quotes() => Table();

        private static string Table() => string.Empty;
    }
}
