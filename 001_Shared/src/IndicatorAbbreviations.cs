/*
 * Indicator abbreviations as string constants whose values equal their names, so code can compare
 * or switch on them as compile-time values instead of repeating literals.
 */
namespace Shared {
  public class IndicatorAbbreviations {
    public const string AICoreStrength = "AICoreStrength";
    public const string AIMomentum = "AIMomentum";
    public const string CoveredCall = "CoveredCall";
    public const string SNRBounce = "SNRBounce";
    public const string BullBearGauge = "BullBearGauge";
    public const string IVRankGauge = "IVRankGauge";
    public const string AIOutlook = "AIOutlook";
    public const string SeasonalForecast = "SeasonalForecast";
    public const string SeasonalRank = "SeasonalRank";
    public const string WilSeasonal = "WilSeasonal";
    public const string VerifiedSeasonal = "VerifiedSeasonal";
    public const string AIEarlyDetection = "AIEarlyDetection";
    public const string TTMSqueeze = "TTMSqueeze";
    /// <summary>
    /// HarmonicPatterns, CandlestickPatterns and CupAndHandle close
    /// Constants.IndicatorNamesPlusPatternRecognizers, after the AI sentiment indicators.
    /// </summary>
    public const string HarmonicPatterns = "HarmonicPatterns";
    public const string CandlestickPatterns = "CandlestickPatterns";
    /// <summary>
    /// Holds the same text as Constants.StrikePrices, so both constants name the same key.
    /// </summary>
    public const string StrikePrices = "StrikePrices";
    public const string Heikinashi = "Heikinashi";
    public const string OBV = "OBV";
    public const string ADX = "ADX";
    public const string VolumeMomentumMeasure = "VolumeMomentumMeasure";
    public const string Ichimoku = "Ichimoku";
    public const string AISentiment = "AISentiment";
    public const string PredictedTrueRange = "PredictedTrueRange";
    public const string OptStrategyFinder = "OptStrategyFinder";
    public const string CupAndHandle = "CupAndHandle";
    public const string MoneyFlow = "MoneyFlow";
  }
}
