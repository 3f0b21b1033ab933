namespace Shared {
  /// <summary>
  /// String keys used to look up bar dates, strike prices and saved Heikinashi trade state; their
  /// text is the lookup key itself.
  /// </summary>
  public class Constants {
    public const float NAN_float = float.NaN;
    public const string BarDates = "BarDates";
    public const string StrikePrices = "StrikePrices";
    public const string HeikinashiLastTradeLevelKey = "HeikinashiLastTradeLevelKey";
    public const string HeikinashiLastStopLossKey = "HeikinashiLastStopLossKey";
    public const string HeikinashiLastTradeBullishKey = "HeikinashiLastTradeBullishKey";
    public const string HeikinashiNumberOfLookforwardPeriods = "HeikinashiNumberOfLookforwardPeriods";
    // Indicator item abbreviations the chart treats specially.
    public const string AuctionValue = "AuctionValue";
    public const string SEASONALITY_IND_ITEM_ABBREV = "Seasonality";
    // Market search markers: the symbol marker starts a symbol query, the word marker wraps a
    // query at both ends for an exact match.
    public const string SEARCH_BySymbol = "[";
    public const string SEARCH_ByWord = "\"";
    // The portfolio pane's open-views list: the ordinal column, which is never a sort key.
    public const string COLUMN_OpenedNo = "OpenedNo";
    /// <summary>
    /// The indicators the AI sentiment combines, in the order of their selection bits (TaldaDex's
    /// AISentiment), then the chart pattern recognizers.
    /// </summary>
    public static readonly string[] IndicatorNamesPlusPatternRecognizers = {
      "XTShort", "XTMedium", "XTLong", "TripleCross", "NeuralX", "NeuralXStrength",
      "XTShortDiff", "XTMediumDiff", "XTLongDiff", "PTypical", "VerifiedSNRZone",
      "MACD", "RSI", "PercentR", "STOCH", "NasdaqSentiment", "DowJonesSentiment", "SP500Sentiment",
      IndicatorAbbreviations.CandlestickPatterns, IndicatorAbbreviations.HarmonicPatterns, IndicatorAbbreviations.CupAndHandle,
    };
  }
}
