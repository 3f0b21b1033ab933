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
