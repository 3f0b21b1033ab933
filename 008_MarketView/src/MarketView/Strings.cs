using Shared;

namespace MarketView
{
    /// <summary>
    /// Named strings of the views. The keys (indicator and item abbreviations, parameter and
    /// custom-data names) are the names themselves; the messages and captions come from the
    /// program's string table, which is not part of the sources, so they read as empty strings.
    /// </summary>
    internal static class Strings
    {
        // Indicator and item abbreviations, custom-data and parameter names.
        internal const string AI_SENTIMENT = IndicatorAbbreviations.AISentiment;
        internal const string BULLISH_BEARISH = nameof(BULLISH_BEARISH);
        internal const string CALCULATED2 = nameof(CALCULATED2);
        internal const string CALCULATED3 = nameof(CALCULATED3);
        internal const string CLOSING_VALUE = nameof(CLOSING_VALUE);
        internal const string CandlestickPatterns = IndicatorAbbreviations.CandlestickPatterns;
        internal const string HISTORICAL_VOL_5 = nameof(HISTORICAL_VOL_5);
        internal const string MINUS_DI = nameof(MINUS_DI);
        internal const string PC_CROSS_DATE = nameof(PC_CROSS_DATE);
        internal const string PC_CROSS_PERIOD_START = nameof(PC_CROSS_PERIOD_START);
        internal const string PC_DAYS_UNTIL_CROSS = nameof(PC_DAYS_UNTIL_CROSS);
        internal const string PLUS_DI = nameof(PLUS_DI);
        internal const string PROBABILITY_OF_PROFIT = nameof(PROBABILITY_OF_PROFIT);
        internal const string PredictiveChannel = nameof(PredictiveChannel);
        internal const string PredictiveChannel_COR2 = nameof(PredictiveChannel_COR2);
        internal const string RANK_PREDICTION = nameof(RANK_PREDICTION);
        internal const string ROLLOVER_DELTA = nameof(ROLLOVER_DELTA);
        internal const string ROLLOVER_FACTOR = nameof(ROLLOVER_FACTOR);
        internal const string ROLLOVER_INDEX = nameof(ROLLOVER_INDEX);
        internal const string ROLLOVER_INDEX_CLOSE = nameof(ROLLOVER_INDEX_CLOSE);
        internal const string SMART_MONEY_FINDER = nameof(SMART_MONEY_FINDER);
        internal const string Show = nameof(Show);
        internal const string SlowD = nameof(SlowD);
        internal const string SlowK = nameof(SlowK);
        internal const string Threshold = nameof(Threshold);

        internal const string CommaSpaceSeparator = ", ";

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
