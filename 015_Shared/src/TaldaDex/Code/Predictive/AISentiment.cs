/*
 * Combines many indicator series into one per-bar sentiment score between -100 and 100. Calculate
 * turns each named input into signs of -1, 0 or +1 through CalculateItemData. Then, for each bar,
 * it counts the indicators pointing up and down and scales the winning side by the number of
 * indicators. ComponentNames fixes both the known names and the bit each one owns in a selection
 * mask, which the Get, Set and IsComponentSelected methods read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Utility.Helpers;
using TaldaDex.Code.Extensions;

namespace TaldaDex.Code.Predictive
{
    public static class AISentiment
    {
        /// <summary>
        /// The three index sentiment names checked by IsIndexSentimentComponent; they also close
        /// ComponentNames.
        /// </summary>
        public static string[] IndexSentimentComponents =
        {
            "NasdaqSentiment",
            "DowJonesSentiment",
            "SP500Sentiment"
        };

        /// <summary>
        /// Order matters: the name at position i owns bit i + 1 of the mask, so bit 0 is never
        /// used. For example, STOCH at position 14 uses bit 15, value 32768. Reordering or
        /// inserting names moves every later bit and changes what an existing mask value means.
        /// </summary>
        private static readonly string[] ComponentNames = {
            "XTShort",
            "XTMedium",
            "XTLong",
            "TripleCross",
            "NeuralX",
            "NeuralXStrength",
            "XTShortDiff",
            "XTMediumDiff",
            "XTLongDiff",
            "PTypical",
            "VerifiedSNRZone",
            "MACD",
            "RSI",
            "PercentR",
            "STOCH",
            "NasdaqSentiment",
            "DowJonesSentiment",
            "SP500Sentiment",
        };

        /// <summary>
        /// A negative index or a mask of 0 counts as selected, so 0 means no filtering. Otherwise
        /// bit index + 1 is tested: with mask 8, index 2 is selected and index 1 is not.
        /// </summary>
        public static bool GetAISentimentIndicatorSelected(long allowedItemsFlags, int index)
        {
            if (index < 0)
            {
                return true;
            }

            if (allowedItemsFlags == 0)
            {
                return true;
            }

            return (allowedItemsFlags & (1 << (index + 1))) != 0;
        }

        /// <summary>
        /// Returns the updated mask and leaves the caller's variable alone; a negative index
        /// returns the mask unchanged. Selecting index 2 in mask 0 gives 8, which turns "all
        /// selected" into "only index 2".
        /// </summary>
        public static long SetAISentimentIndicatorSelected(long allowedItemsFlags, int index, bool selected)
        {
            if (index < 0)
            {
                return allowedItemsFlags;
            }

            if (selected)
            {
                return allowedItemsFlags |= (uint)(1 << (index + 1));
            }

            return allowedItemsFlags &= (uint)~(1 << (index + 1));
        }

        /// <summary>
        /// Maps an indicator name to its display text; unlisted names, including null, give
        /// "Other".
        /// </summary>
        public static string GetIndicatorDescription(string indicator)
        {
            switch (indicator)
            {
                case "XTShortDiff":
                    return "Short Term Difference";
                case "XTMediumDiff":
                    return "Medium Term Difference";
                case "XTLongDiff":
                    return "Long Term Difference";
                case "XTShort":
                    return "Short Term Crossover";
                case "XTMedium":
                    return "Medium Term Crossover";
                case "XTLong":
                    return "Long Term Crossover";

                case "NeuralX":
                    return "Neural Index";
                case "NeuralXStrength":
                    return "Neural Strength";

                case "TripleCross":
                    return "Triple Cross";

                case "MACD":
                    return "MACD";
                case "RSI":
                    return "RSI";
                case "PercentR":
                    return "%R";
                case "STOCH":
                    return "Stochastic";

                case "PTypical":
                    return "Predicted Trend";

                case "NasdaqSentiment":
                    return "Nasdaq Sentiment";
                case "DowJonesSentiment":
                    return "Dow Jones Sentiment";
                case "SP500Sentiment":
                    return "SP500 Sentiment";

                case "VerifiedSNRZone":
                    return "Verified S&R Zone";

                default:
                    return "Other";
            }
        }

        /// <summary>
        /// If the name's lookup in ComponentNames yields a negative index, the component counts as
        /// selected.
        /// </summary>
        public static bool IsComponentSelected(string componentName, long allowedItemsFlags)
        {
            var index = ComponentNames.IndexOf(componentName);
            return GetAISentimentIndicatorSelected(allowedItemsFlags, index);
        }

        /// <summary>
        /// Returns the per-bar score, up counts, down counts and the per-indicator sign arrays.
        /// With no bars, the three arrays are null and only the abbreviations are filled. Each
        /// included sign array is read at every bar index, so it needs at least bars.Count entries.
        /// </summary>
        public static (float[], float[], float[], AISentimentSpecificData) Calculate(
            IList<IBar> bars,
            List<(string, float[][])> inputItems)
        {
            var aiSentimentData = new AISentimentSpecificData
            {
                IndicatorAbbreviations = ComponentNames.ToList()
            };

            if (bars.IsNone())
            {
                return (null, null, null, aiSentimentData);
            }

            var aiSentiment = 0f.AsArray(bars.Count);
            var positive = 0f.AsArray(bars.Count);
            var negative = 0f.AsArray(bars.Count);
            // Inputs for which IsAny is false are skipped. ToDictionary throws on a repeated name,
            // and an unknown name throws inside CalculateItemData.
            aiSentimentData.ValuesByIndicator = inputItems
                .Where(item => item.Item2.IsAny())
                .ToDictionary(item => item.Item1,
                    item => CalculateItemData(bars, item.Item1, item.Item2));
            // The divisor is the number of included indicators, not the length of ComponentNames.
            var range = aiSentimentData.ValuesByIndicator.Count;
            bars
                .ForEach((b, i) =>
                {
                    var (upCount, downCount) = aiSentimentData
                        .ValuesByIndicator
                        .Values
                        .Select(v => v[i])
                        .Count(v => v > 0, v => v < 0);
                    // A tie goes to the down side, so up 2 and down 2 gives -2. With 5 indicators,
                    // up 3 and down 1 gives 100 * 3 / 5 = 60. Indicators at 0 count toward the
                    // divisor but toward neither side.
                    var max = upCount > downCount ? upCount : -downCount;
                    // Math.Round rounds half to even, so 100 * 1 / 8 = 12.5 becomes 12.
                    aiSentiment[i] = range == 0 ? 0 : (float)Math.Round(100f * max / range);

                    positive[i] = upCount;
                    negative[i] = downCount;
                });
            return (aiSentiment, positive, negative, aiSentimentData);
        }

        public static bool IsIndexSentimentComponent(string componentName)
        {
            return IndexSentimentComponents.Contains(componentName);
        }

        /// <summary>
        /// Reduces one indicator's raw series to a per-bar sign, chosen by name. data holds that
        /// indicator's series in a fixed order, and each case reads the positions it expects.
        /// </summary>
        private static int[] CalculateItemData(IList<IBar> bars, string indicatorAbbr, float[][] data)
        {
            // A NaN value gives 0 here.
            int[] GetItemSignData(float[] h)
            {
                return h
                    .Select(d => ValueHelper.IsNumber(d) ? d.CompareTo(0) : 0)
                    .ToArray();
            }

            // Gives a non-zero sign only when the value and its change from the previous bar
            // agree. The first bar is forced to 0 by Prepend, and a NaN value or previous value
            // gives 0.
            int[] GetItemAndRocSignData(float[] i)
            {
                return i.SelectWithPrevious((d, prev) =>
                    (sign: d.CompareTo(0), roc: ValueHelper.IsNumber(d - prev) ? d.CompareTo(prev) : 0)).Select(x => x.sign == x.roc ? x.sign : 0).Prepend(0).ToArray();
            }

            // Sign of the change over lookBack bars, with 0 for the first lookBack bars. With
            // lookBack 4, bar 4 compares against bar 0, and values 5 then 3 give -1.
            int[] GetItemDiffSignData(float[] j, int lookBack)
            {
                return j.Select((x, i) =>
                {
                    if (i < lookBack)
                    {
                        return 0;
                    }

                    var diff = x - j[i - lookBack];
                    return ValueHelper.IsNumber(diff) ? diff.CompareTo(0) : 0;
                }).ToArray();
            }

            switch (indicatorAbbr)
            {
                case "XTShort":
                case "XTMedium":
                case "XTLong":
                    {
                        // These cases read positions 0, 1 and 6, so data must hold at least seven
                        // series.
                        var useAMAs = data[0];
                        var amas = data[1];
                        var pmaRocs = data[6];
                        // A crossover counts only when the price-versus-average side matches the
                        // direction of data[6]; otherwise it is 0, and so is any NaN.
                        var amaCrossovers = useAMAs
                            .Select((p, idx) => (p: p, a: amas[idx], pRoc: ValueHelper.IsNumber(pmaRocs[idx]) ? pmaRocs[idx].CompareTo(0) : 0))
                            .Select(x => ValueHelper.IsNumber(x.p - x.a) && x.p.CompareTo(x.a) == x.pRoc ? x.pRoc : 0)
                            .ToArray();
                        return amaCrossovers;
                    }
                case "TripleCross":
                    {
                        var tCrossShort = data[0];
                        var tCrossMedium = data[1];
                        var tCrossLong = data[2];

                        // Short 1, medium 2, long 3 gives -1, the reverse order gives +1, and any
                        // tie, mixed order or NaN gives 0. The loop walks bars, so each series
                        // needs bars.Count entries.
                        var itemData = bars.Select((b, i) =>
                            ValueHelper.IsNumber(tCrossShort[i]) && ValueHelper.IsNumber(tCrossMedium[i]) &&
                            ValueHelper.IsNumber(tCrossLong[i])
                                ? tCrossShort[i] < tCrossMedium[i] && tCrossMedium[i] < tCrossLong[i]
                                    ? -1
                                    : tCrossShort[i] > tCrossMedium[i] && tCrossMedium[i] > tCrossLong[i]
                                        ? 1
                                        : 0
                                : 0).ToArray();
                        return itemData;
                    }
                case "NeuralX":
                    {
                        return GetItemSignData(data[0]);
                    }
                case "NeuralXStrength":
                    {
                        // These four names compare each value with the one four bars earlier.
                        return GetItemDiffSignData(data[0], 4);
                    }
                case "XTShortDiff":
                    {
                        return GetItemDiffSignData(data[0], 4);
                    }
                case "XTMediumDiff":
                    {
                        return GetItemDiffSignData(data[0], 4);
                    }
                case "XTLongDiff":
                    {
                        return GetItemDiffSignData(data[0], 4);
                    }
                case "PTypical":
                    {
                        // Ignores data and reads PTypical from each bar, so every bar must be an
                        // IPredictiveBar or the cast throws. A null PTypical becomes NaN and
                        // scores 0.
                        return GetItemDiffSignData(
                            bars.Select(b => ((IPredictiveBar)b).PTypical ?? float.NaN).ToArray(), 1);
                    }
                case "MACD":
                    {
                        var histogram = data[2];
                        return GetItemAndRocSignData(histogram);
                    }
                case "RSI":
                    {
                        // RSI and PercentR share one rule but keep their days-since-overbought and
                        // days-since-oversold series at different positions: 1 and 2 for RSI, 2
                        // and 3 for PercentR.
                        return CalculateItemDataForOverboughtOversoldIndicators(data, 0, 1, 2);
                    }
                case "PercentR":
                    {
                        return CalculateItemDataForOverboughtOversoldIndicators(data, 0, 2, 3);
                    }
                case "STOCH":
                    {
                        var k = data[0];
                        var d = data[1];
                        // %K above %D gives +1 and a NaN in either gives 0. Zip stops at the
                        // shorter of the two series.
                        return k.Zip(d, (x, y) => ValueHelper.IsNumber(x - y) ? x.CompareTo(y) : 0).ToArray();
                    }
                // The index sentiments score by the sign of their first series alone, as
                // VerifiedSNRZone does.
                case "NasdaqSentiment":
                case "DowJonesSentiment":
                case "SP500Sentiment":
                    {
                        return GetItemSignData(data[0]);
                    }
                case "VerifiedSNRZone":
                    {
                        return GetItemSignData(data[0]);
                    }
                default:
                    throw new Exception("Invalid AISentiment item: " + indicatorAbbr);
            }
        }

        /// <summary>
        /// Gives +1 when the value rises while the days-since-oversold entry is not zero, and -1
        /// when it falls while the days-since-overbought entry is not zero. Everything else is 0,
        /// including the first bar and a bar where this or the previous value is NaN.
        /// </summary>
        private static int[] CalculateItemDataForOverboughtOversoldIndicators(float[][] data, int valueIndex,
            int daysSinceOverboughtIndex, int daysSinceOversoldIndex)
        {
            return data[valueIndex].Select((v, i) =>
            {
                var daysSinceOverbought = data[daysSinceOverboughtIndex][i];
                var daysSinceOversold = data[daysSinceOversoldIndex][i];
                // Example: previous 40 and current 45 give sign +1, and with days since oversold
                // at 3 the bar scores +1. A NaN days count does not equal 0, so it counts as
                // nonzero.
                var sign = i == 0 || !ValueHelper.IsNumber(v - data[valueIndex][i - 1]) ? 0 : v.CompareTo(data[valueIndex][i - 1]);
                if (daysSinceOversold == 0 || sign <= 0)
                {
                    if (daysSinceOverbought == 0 || sign >= 0)
                    {
                        return 0;
                    }

                    return -1;
                }

                return 1;
            }).ToArray();
        }

        /// <summary>
        /// Returns the names in mask-bit order, as fixed by ComponentNames.
        /// </summary>
        public static IEnumerable<string> GetComponentNames()
        {
            return ComponentNames;
        }

        /// <summary>
        /// Gives a fixed symbol id for each of the three index sentiment names and 0 for any other
        /// name.
        /// </summary>
        public static int GetIndexSentimentSymbolId(string componentName)
        {
            switch (componentName)
            {
                case "NasdaqSentiment":
                    return 17539;
                case "DowJonesSentiment":
                    return 17522;
                case "SP500Sentiment":
                    return 17556;
                default:
                    return 0; // not an index
            }
        }
    }

    /// <summary>
    /// Side output of Calculate: every known abbreviation, plus the sign array of each indicator
    /// that took part, keyed by name.
    /// </summary>
    public class AISentimentSpecificData
    {
        public List<string> IndicatorAbbreviations { get; set; }

        public Dictionary<string, int[]> ValuesByIndicator { get; set; }
    }
}
