/*
 * Finds candlestick patterns in a series of bars and supplies fixed facts about each pattern type.
 * FindPatterns copies the bar prices into parallel arrays, computes rolling highest-high and
 * lowest-low series over 2 to 5 bars, builds the pattern criteria list, and then asks every
 * criterion for a pattern at every bar index. Patterns that pass the caller's confidence filter
 * are grouped per bar and stored in a dictionary keyed by the bar's start time, together with that
 * bar's price extremes. The static lookups map a pattern type to a direction, a display name, a
 * description and a bar count, and map an accuracy ratio and a sample count to a confidence level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using TaldaDex.Code;
using BarIndex = System.Int32;

namespace TaldaDex.Code
{
    public class CandlestickPatterns
    {
        #region Subclasses

        /// <summary>
        /// Options read by FindPatterns. A Periods value of zero makes FindPatterns return an empty
        /// result; any other value is passed to the trend and to the criteria builder.
        /// ConfidenceLevelCriteria is invoked for every non-null pattern found, so it must be set
        /// whenever patterns can occur.
        /// </summary>
        public class Parameters
        {
            public int Periods { get; set; }
            /// <summary>
            /// Passed unchanged to CandlestickPatternCriteria.GetListOfPatternCriterias together
            /// with the price arrays.
            /// </summary>
            public Func<CandlestickPatternType, bool> SelectionCriteria { get; set; }
            /// <summary>
            /// Applied to each detected pattern; returning false drops that pattern from its bar,
            /// and a bar left with no patterns gets no dictionary entry.
            /// </summary>
            public Func<CandlestickPattern, bool> ConfidenceLevelCriteria { get; set; }
            public Shared.CandlestickPatternConfidenceLevel MinimumConfidenceLevelBullish { get; set; }
            public Shared.CandlestickPatternConfidenceLevel MinimumConfidenceLevelBearish { get; set; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Gives the fixed direction of a pattern type. Types in the third group return
        /// BullishAndBearish because the type alone does not fix a direction. Any type without a
        /// case, such as an added enum member, returns None.
        /// </summary>
        public static CandlestickPatternPrediction GetPatternPrediction(CandlestickPatternType pattern)
        {
            switch (pattern)
            {
                case CandlestickPatternType.RisingWindow:
                case CandlestickPatternType.RisingThreeMethods:
                case CandlestickPatternType.UpsideTasukiGap:
                case CandlestickPatternType.MorningDojiStar:
                case CandlestickPatternType.Piercing:
                case CandlestickPatternType.Hammer:
                case CandlestickPatternType.MorningStar:
                case CandlestickPatternType.MarubozuWhite:
                case CandlestickPatternType.DragonflyDoji:
                case CandlestickPatternType.LongLowerShadow:
                case CandlestickPatternType.ThreeWhiteSoldiers:
                    return CandlestickPatternPrediction.Bullish;
                case CandlestickPatternType.OnNeck:
                case CandlestickPatternType.FallingWindow:
                case CandlestickPatternType.FallingThreeMethods:
                case CandlestickPatternType.DarkCloudCover:
                case CandlestickPatternType.DownsideTasukiGap:
                case CandlestickPatternType.EveningDojiStar:
                case CandlestickPatternType.ShootingStar:
                case CandlestickPatternType.EveningStar:
                case CandlestickPatternType.MarubozuBlack:
                case CandlestickPatternType.GravestoneDoji:
                case CandlestickPatternType.LongUpperShadow:
                case CandlestickPatternType.ThreeBlackCrows:
                    return CandlestickPatternPrediction.Bearish;
                case CandlestickPatternType.DojiStar:
                case CandlestickPatternType.Engulfing:
                case CandlestickPatternType.AbandonedBaby:
                case CandlestickPatternType.TriStar:
                case CandlestickPatternType.Kicker:
                    return CandlestickPatternPrediction.BullishAndBearish;
                default:
                    return CandlestickPatternPrediction.None;
            }
        }

        /// <summary>
        /// Converts a hit ratio into a confidence level using thresholds of 0.6, 0.65 and 0.7, and
        /// raises the level only when enough samples back it. For example, 0.68 with 4 samples
        /// gives Neutral, 0.68 with 5 gives High, 0.72 with 7 gives High, and 0.72 with 12 gives
        /// Excellent. A null totalCount makes both count comparisons false, so at or above 0.65 it
        /// gives Neutral.
        /// </summary>
        public static Shared.CandlestickPatternConfidenceLevel GetPatternAccuracyLevel(float? accuracy, int? totalCount)
        {
            // A missing accuracy means there is no basis for a level at all, so the sample count
            // is not checked.
            if (accuracy == null)
                return Shared.CandlestickPatternConfidenceLevel.None;

            // Below 0.6 the result is Low however many samples there are.
            if (accuracy < 0.6)
                return Shared.CandlestickPatternConfidenceLevel.Low;

            if (accuracy < 0.65)
                return Shared.CandlestickPatternConfidenceLevel.Neutral;

            // The band from 0.65 up to 0.7 can reach High at most; Excellent needs 0.7 or more.
            if (accuracy < 0.7)
                return totalCount >= 5
                    ? Shared.CandlestickPatternConfidenceLevel.High
                    : Shared.CandlestickPatternConfidenceLevel.Neutral;

            // At 0.7 or more, 10 samples give Excellent, 5 to 9 give High, and fewer give Neutral.
            return totalCount >= 10
                ? Shared.CandlestickPatternConfidenceLevel.Excellent
                : totalCount >= 5
                    ? Shared.CandlestickPatternConfidenceLevel.High
                    : Shared.CandlestickPatternConfidenceLevel.Neutral;
        }

        /// <summary>
        /// Returns a spaced display name. Types without a case, such as Hammer, Piercing, Kicker
        /// and TriStar, fall back to the enum member name.
        /// </summary>
        public static string GetPatternName(CandlestickPatternType pattern)
        {
            switch (pattern)
            {
                case CandlestickPatternType.DragonflyDoji:
                    return "Dragonfly Doji";
                case CandlestickPatternType.GravestoneDoji:
                    return "Gravestone Doji";
                case CandlestickPatternType.ShootingStar:
                    return "Shooting Star";
                case CandlestickPatternType.LongUpperShadow:
                    return "Long Upper Shadow";
                case CandlestickPatternType.LongLowerShadow:
                    return "Long Lower Shadow";
                case CandlestickPatternType.FallingThreeMethods:
                    return "Falling Three Methods";
                case CandlestickPatternType.RisingThreeMethods:
                    return "Rising Three Methods";
                case CandlestickPatternType.DarkCloudCover:
                    return "Dark Cloud Cover";
                case CandlestickPatternType.Engulfing:
                    return "Engulfing";
                case CandlestickPatternType.EveningStar:
                    return "Evening Star";
                case CandlestickPatternType.EveningDojiStar:
                    return "Evening Doji Star";
                case CandlestickPatternType.FallingWindow:
                    return "Falling Window";
                case CandlestickPatternType.MorningDojiStar:
                    return "Morning Doji Star";
                case CandlestickPatternType.MorningStar:
                    return "Morning Star";
                case CandlestickPatternType.OnNeck:
                    return "On Neck";
                case CandlestickPatternType.ThreeBlackCrows:
                    return "Three Black Crows";
                case CandlestickPatternType.ThreeWhiteSoldiers:
                    return "Three White Soldiers";
                case CandlestickPatternType.DojiStar:
                    return "Doji Star";
                case CandlestickPatternType.AbandonedBaby:
                    return "Abandoned Baby";
                case CandlestickPatternType.RisingWindow:
                    return "Rising Window";
                case CandlestickPatternType.MarubozuBlack:
                    return "Marubozu Black";
                case CandlestickPatternType.MarubozuWhite:
                    return "Marubozu White";
                case CandlestickPatternType.UpsideTasukiGap:
                    return "Upside Tasuki Gap";
                case CandlestickPatternType.DownsideTasukiGap:
                    return "Downside Tasuki Gap";
                default:
                    return pattern.ToString();
            }
        }

        /// <summary>
        /// Returns the user-facing explanation of a pattern. The verbatim strings keep their
        /// embedded line breaks, so the text reaches callers as several lines. Any type without a
        /// case falls back to the enum member name.
        /// </summary>
        public static string GetPatternDescription(CandlestickPatternType pattern)
        {
            switch (pattern)
            {
                case CandlestickPatternType.DragonflyDoji:
                    return @"The opening and the closing prices are at the highest of the day.
It signals a bullish trend when the shadow is lower.
It is considered to be a reversal signal at market bottoms.";

                case CandlestickPatternType.GravestoneDoji:
                    return @"The opening and closing prices are at the lowest of the day.
It signals a bearish trend when it has a longer upper shadow.";

                case CandlestickPatternType.Hammer:
                    return @"Consists of a candle that has a small body near the high. 
It also has a little upper shadow and a long lower tail.";

                case CandlestickPatternType.ShootingStar:
                    return @"Consists of a candle that has a small body, a long upper shadow and little or no lower shadow.
It is a bearish reversal signal after a rally.";

                case CandlestickPatternType.LongUpperShadow:
                    return @"Consists of a candle with an upper shadow that is 2/3 or more of the candle range.
When it appears around resistance levels it is considered a bearish signal.";

                case CandlestickPatternType.LongLowerShadow:
                    return @"Consists of a candle with a lower tail that is 2/3 or more of the candle range. 
When it appears around support levels it is considered a bullish signal.";

                case CandlestickPatternType.FallingThreeMethods:
                    return @"It consists of a long down candle followed by three small candlesticks (normally up) and another long down candle.
The three up candles are contained within the range of the first down candle.
It signals a continuation of the bearish trend.";

                case CandlestickPatternType.RisingThreeMethods:
                    return @"It is a bullish continuation pattern.
It consists of a long up candle followed by three small candles (normally down) and another long up candle.
The three down candles are contained within the range of first up candle.
It signals a continuation of the bullish trend.";

                case CandlestickPatternType.DarkCloudCover:
                    return @"Consists of a long up candle followed, by a down candle.
The down candle opens above the high of the up candle and closes well into the body of the up candle.
It signals bearish reversal during an uptrend.";

                case CandlestickPatternType.Engulfing:
                    return @"Bearish: Consists of a small down candle following a bigger up candle that contains it.
Bullish: a small down candle contained within the following up candle.
It is considered a major reversal signal when at the top (bearish) or bottom (bullish).";

                case CandlestickPatternType.EveningStar:
                    return @"Consists of a large up candle followed by a small body candle (up or down).
The second candle gaps above the previous. The third is a down candle that gaps down and closes well within the large up candle body.
It signals a reversal when it appears at the top level.";

                case CandlestickPatternType.EveningDojiStar:
                    return @"Consists of three candles.
The first one is a large body up candle followed by a Doji that gaps above the up candle body.
The third candle is a down body candle that closes well into the up candle body.
It signals a reversal when it appears at the top.
The trend signal is stronger than the regular evening star pattern because of the Doji candle that appears between the other two candles.";

                case CandlestickPatternType.FallingWindow:
                    return @"Consists of a window (gap) created when the high of the second candle is below the low of the preceding candle.";

                case CandlestickPatternType.MorningDojiStar:
                    return @"Consists of a large body down candle followed by a Doji that occurred below the previous candle.
On the next day, a third up candle is formed that closes well into the down body candle that precedes the Doji.
It signals a reversal when it appears at the bottom. 
The trend signal is stronger than the regular morning star pattern because of the existence of the Doji candle.";

                case CandlestickPatternType.MorningStar:
                    return @"Consists of a large body down candle followed by a small body (up or down) candle that occurs below the large body down candle.
On the following day, a third up candle is formed that closes well into the down candle.
It signals a major reversal when it appears at the bottom.";

                case CandlestickPatternType.OnNeck:
                    return @"In a downtrend, it consists of a down candle followed by a small body up candle with its close near the low of the preceding down candle.
It is considered a bearish continuation pattern when the low price of the up candle is overcome.";

                case CandlestickPatternType.ThreeBlackCrows:
                    return @"Consists of three long down candles with consecutively lower close prices.
The closing prices are near to or at their lows.
It is considered a top reversal signal during an extended rally.";

                case CandlestickPatternType.ThreeWhiteSoldiers:
                    return @"Consists of three long up candles with consecutively higher closes.
The closing prices are near to or at their highs.
It is considered a buttom reversal signal during an extended decline.";

                case CandlestickPatternType.DojiStar:
                    return @"Consists of a candle followed by a Doji that gaps above or below it.
It signals a reversal with confirmation during the next trading day.";

                case CandlestickPatternType.Piercing:
                    return @"Consists of a down candle followed by an up candle that opens lower than the low price of the preceding candle.
The up candle closes more than halfway into the down candle.
It signals a reversal when it appears at the bottom.";

                case CandlestickPatternType.AbandonedBaby:
                    return @"Consists of a strong down candle, a gapped down doji, and then a strong bullish candle that gaps up.
It signals the potential end of a downtrend and the start of a price move higher.
It can also be a strong up candle, a gapped up doji and a strong bearish candle gapping down, which is a bearish signal.";

                case CandlestickPatternType.Kicker:
                    return @"Consists of a sharp price reversal in two candles.";

                case CandlestickPatternType.RisingWindow:
                    return @"Consists of a two candle bullish continuation pattern in which there is a gap between the first candle high and the second candle low.
It forms during uptrends and indicates support against the selling pressure.";

                case CandlestickPatternType.MarubozuBlack:
                    return @"Consists of a long down candle in which the open price equals the high price and the close price equals the low price.
It indicates that sellers controlled the price action during the whole trading day, therefore it is considered very bearish.";

                case CandlestickPatternType.MarubozuWhite:
                    return @"Consists of a long up candle in which the open price equals the low price and the close price equals the high price.
It indicates that buyers controlled the price action during the whole trading day, therefore it is considered very bullish.";

                case CandlestickPatternType.TriStar:
                    return @"It is a three candle pattern that occurs when three consecutive doji candlesticks appear at the end of a trend.
It signals a potencial reversal of the trend.
It is more effective when used near a significant support or resistance level.";

                case CandlestickPatternType.UpsideTasukiGap:
                    return @"It is a three candle pattern that occurs during an up trend. 
It typically signals continuation of the current bullish trend.";

                case CandlestickPatternType.DownsideTasukiGap:
                    return @"It is a three candle pattern that occurs during a down trend.
It typically signals continuation of the current bearish trend.";

                default:
                    return pattern.ToString();
            }
        }

        /// <summary>
        /// Returns how many consecutive bars a pattern type spans. Types not listed, such as
        /// Hammer, ShootingStar, the doji and shadow shapes and the Marubozu types, count as
        /// single-bar patterns through the default of 1.
        /// </summary>
        public static int GetPatternNumberOfBars(CandlestickPatternType pattern)
        {
            switch (pattern)
            {
                case CandlestickPatternType.FallingThreeMethods:
                case CandlestickPatternType.RisingThreeMethods:
                    return 5;
                case CandlestickPatternType.Engulfing:
                case CandlestickPatternType.Kicker:
                case CandlestickPatternType.Piercing:
                case CandlestickPatternType.DarkCloudCover:
                case CandlestickPatternType.FallingWindow:
                case CandlestickPatternType.DojiStar:
                case CandlestickPatternType.RisingWindow:
                case CandlestickPatternType.OnNeck:
                    return 2;
                case CandlestickPatternType.EveningDojiStar:
                case CandlestickPatternType.MorningDojiStar:
                case CandlestickPatternType.UpsideTasukiGap:
                case CandlestickPatternType.DownsideTasukiGap:
                case CandlestickPatternType.MorningStar:
                case CandlestickPatternType.EveningStar:
                case CandlestickPatternType.ThreeBlackCrows:
                case CandlestickPatternType.ThreeWhiteSoldiers:
                case CandlestickPatternType.AbandonedBaby:
                case CandlestickPatternType.TriStar:
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Scans every bar and returns only the bars where at least one accepted pattern was
        /// detected. An empty dictionary is returned for null or empty bars or zero Periods.
        /// </summary>
        public static CandlestickPatternsDictionary
            FindPatterns(IList<Shared.IBar> bars, CandlestickPatterns.Parameters parameters)
        {
            var result = new CandlestickPatternsDictionary();

            // check parameters
            if ((bars == null) || (parameters.Periods == 0) || (bars.Count == 0))
            {
                // Returning before any arrays are built means an empty input never reaches the
                // rolling-window or criteria code.
                return result;
            }

            // The four price arrays share indexes with bars, so index i refers to the same bar in
            // every array and in every per-bar series derived from them.
            float[] close = bars.Select(b => b.Close).ToArray();
            float[] open = bars.Select(b => b.Open).ToArray();
            float[] high = bars.Select(b => b.High).ToArray();
            float[] low = bars.Select(b => b.Low).ToArray();

            // High and low are wrapped as vectors because Vector.HighestLowest works on that type.
            var highV = new Vector(high);
            var lowV = new Vector(low);

            // The window widths of 2 to 5 cover the bar counts that GetPatternNumberOfBars returns
            // for multi-bar patterns. The value at index i is stored on each matched bar below.
            var (highestHigh2, lowestLow2) = Vector.HighestLowest(periods: 2, high: highV, low: lowV);
            var (highestHigh3, lowestLow3) = Vector.HighestLowest(periods: 3, high: highV, low: lowV);
            var (highestHigh4, lowestLow4) = Vector.HighestLowest(periods: 4, high: highV, low: lowV);
            var (highestHigh5, lowestLow5) = Vector.HighestLowest(periods: 5, high: highV, low: lowV);

            var trend = new CandlestickPriceTrend(close: close, periods: parameters.Periods);
            // CandlestickBody and CandlestickShadow combine the arrays pairwise, so the arrays
            // must be of equal length; here that holds because all of them come from the same
            // bars.
            var body = new CandlestickBody(open: open, close: close, high, low);
            var shadow = new CandlestickShadow(high: high, low: low, body);

            // Builds one criterion object per pattern kind from the raw price arrays, the period
            // count and the caller's selection delegate. The loop below depends only on
            // GetPatternAtIndex.
            var patternCriterias = CandlestickPatternCriteria.GetListOfPatternCriterias(parameters.Periods, open, high,
                low, close, parameters.SelectionCriteria);

            // ForEach is used for its index, which walks from 0 through the last bar; the price
            // value itself is not used.
            close.ForEach((p, i) =>
            {
                var barPatterns = new List<CandlestickPattern>();

                // Each bar's pattern list keeps the order of the criteria list, so a bar that
                // matches several patterns lists them in that order.
                foreach (var criteria in patternCriterias)
                {
                    // A null result means the criterion found no pattern ending at this bar. The
                    // confidence delegate is called only for non-null results.
                    var candlestckPattern = criteria.GetPatternAtIndex(i);
                    if (candlestckPattern != null && parameters.ConfidenceLevelCriteria(candlestckPattern))
                        barPatterns.Add(candlestckPattern);
                }

                // Bars without any accepted pattern are skipped, so the dictionary holds matched
                // bars only and BarIndex keeps each entry's position in the input.
                if (barPatterns.IsNone())
                    return;

                // Assigning through the indexer means that two bars with the same StartTime do not
                // throw; the later bar's entry replaces the earlier one.
                result[bars[i].StartTime] = new BarCandlestickPatterns()
                {
                    BarDateTime = bars[i].StartTime,
                    BarIndex = i,
                    High = high[i],
                    Low = low[i],
                    Highest2 = highestHigh2[i],
                    Lowest2 = lowestLow2[i],
                    Highest3 = highestHigh3[i],
                    Lowest3 = lowestLow3[i],
                    Highest4 = highestHigh4[i],
                    Lowest4 = lowestLow4[i],
                    Highest5 = highestHigh5[i],
                    Lowest5 = lowestLow5[i],
                    PatternList = barPatterns
                };
            });

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Per-bar pattern results keyed by the bar start time that FindPatterns copies from each
    /// matched bar.
    /// </summary>
    public class CandlestickPatternsDictionary : Dictionary<System.DateTime, BarCandlestickPatterns>
    {
    }


    /// <summary>
    /// Everything FindPatterns records for a matched bar: its time, its position in the input list,
    /// its own high and low, the rolling extremes ending at it, and the accepted patterns.
    /// </summary>
    public class BarCandlestickPatterns
    {
        #region Properties

        public System.DateTime BarDateTime { get; set; }
        /// <summary>
        /// This is the position in the bars list passed to FindPatterns, which is also the index
        /// into its price arrays.
        /// </summary>
        public int BarIndex { get; set; }
        public float High { get; set; }
        public float Low { get; set; }

        /// <summary>
        /// Highest2 through Lowest5 are the HighestLowest results for windows of 2, 3, 4 and 5
        /// bars, read at this bar's index.
        /// </summary>
        public float Highest2 { get; set; }
        public float Lowest2 { get; set; }
        public float Highest3 { get; set; }
        public float Lowest3 { get; set; }
        public float Highest4 { get; set; }
        public float Lowest4 { get; set; }
        public float Highest5 { get; set; }
        public float Lowest5 { get; set; }
        /// <summary>
        /// Starts as an empty list, so a default instance never has a null list; FindPatterns
        /// replaces it with the bar's accepted patterns.
        /// </summary>
        public List<CandlestickPattern> PatternList { get; set; } = new();

        #endregion
    }

    /// <summary>
    /// One detected pattern occurrence. The direction is stored per occurrence, which lets a type
    /// mapped to BullishAndBearish carry the side it actually showed.
    /// </summary>
    public class CandlestickPattern
    {
        #region Constructors

        /// <summary>
        /// Creates a pattern with the specified type and bullish or bearish value.
        /// </summary>
        public CandlestickPattern(CandlestickPatternType patternType, bool bullish)
        {
            PatternType = patternType;
            Bullish = bullish;
        }

        /// <summary>
        /// The pattern will not have a bullish or bearish prediction. Used for the indecision pattern, for instance.
        /// </summary>
        public CandlestickPattern(CandlestickPatternType patternType)
        {
            PatternType = patternType;
            Bullish = null;
        }

        #endregion

        #region Properties

        public CandlestickPatternType PatternType { get; set; }
        /// <summary>
        /// True means bullish, false means bearish, and null means no direction, as set by the
        /// single-argument constructor.
        /// </summary>
        public bool? Bullish { get; set; }

        #endregion
    }
}
