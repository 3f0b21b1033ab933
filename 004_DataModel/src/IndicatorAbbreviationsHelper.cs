/*
 * Builds and parses string keys that name an indicator, an optional copy of it and one of its
 * items: the abbreviation, then '8' and the copy id when there is one, then '.' and the item
 * abbreviation. The Full variants put the indicator's CopyId into the key and the Base variants
 * leave it out. The As... methods, ItemAbbreviation and BelongsTo read a key back through
 * TryParseFormatKey. Parsing fails only on a null key, which ParseFormatKey turns into an
 * exception.
 */
namespace DataModel
{
    using System;
    using System.Linq;

    public static class IndicatorAbbreviationsHelper
    {
        private const char SplitIndicatorAndCopy = '8';
        private const char SplitIndicatorAndItem = '.';

        /// <summary>
        /// With Abbreviation "RSI", CopyId "2" and item "K" this yields "RSI82.K"; with a null
        /// CopyId it yields "RSI.K".
        /// </summary>
        public static string FullAbbreviation(this Indicator indicator, IndicatorItem indicatorItem)
        {
            return FormatKey(indicator, indicator.CopyId, indicatorItem.Abbreviation);
        }

        public static string FullAbbreviation(this Indicator indicator, string itemAbbreviation)
        {
            return FormatKey(indicator, indicator.CopyId, itemAbbreviation);
        }

        public static string BaseAbbreviation(this Indicator indicator, IndicatorItem indicatorItem)
        {
            return FormatKey(indicator, null, indicatorItem.Abbreviation);
        }

        public static string BaseAbbreviation(this Indicator indicator, string itemAbbreviation)
        {
            return FormatKey(indicator, null, itemAbbreviation);
        }

        /// <summary>
        /// Produces the same string as FullAbbreviation with an item abbreviation.
        /// </summary>
        public static string FullKey(this Indicator indicator, string indicatorItemAbbreviation)
        {
            return FormatKey(indicator, indicator.CopyId, indicatorItemAbbreviation);
        }

        /// <summary>
        /// Key for the indicator itself, with no item part: "RSI82", or "RSI" when CopyId is null.
        /// </summary>
        public static string FullAbbreviation(this Indicator indicator)
        {
            return FormatKey(indicator.Abbreviation, indicator.CopyId);
        }

        public static string BaseAbbreviation(this Indicator indicator)
        {
            return FormatKey(indicator.Abbreviation, null);
        }

        /// <summary>
        /// A null line or indicator gives false rather than an exception.
        /// </summary>
        public static bool BelongsTo(this Line line, Indicator indicator)
        {
            if (line == null || indicator == null)
            {
                return false;
            }

            return BelongsTo(line.ItemKey, indicator);
        }

        public static bool BelongsTo(this Column column, Indicator indicator)
        {
            if (column == null || indicator == null)
            {
                return false;
            }

            return BelongsTo(column.ItemKey, indicator);
        }

        /// <summary>
        /// Throws when ItemKey is null; a key without '.' returns the indicator abbreviation as the
        /// item.
        /// </summary>
        public static string ItemAbbreviation(this Line line)
        {
            string _, __, indicatorItemAbbr;
            ParseFormatKey(line.ItemKey, out __, out _, out indicatorItemAbbr);
            return indicatorItemAbbr;
        }

        public static string ItemAbbreviation(this Column column)
        {
            string _, __, indicatorItemAbbr;
            ParseFormatKey(column.ItemKey, out __, out _, out indicatorItemAbbr);
            return indicatorItemAbbr;
        }

        public static string AsBaseIndicatorAbbreviation(this string fullKey)
        {
            string indicatorAbbr, copyId, indicatorItemAbbr;
            ParseFormatKey(fullKey, out indicatorAbbr, out copyId, out indicatorItemAbbr);
            return indicatorAbbr;
        }

        /// <summary>
        /// The locals are bound by position, so the variable named indicatorAbbr receives the
        /// parsed copy id, and that is what is returned.
        /// </summary>
        public static string AsIndicatorCopyId(this string fullKey)
        {
            string indicatorAbbr, copyId, indicatorItemAbbr;
            ParseFormatKey(fullKey, out copyId, out indicatorAbbr, out indicatorItemAbbr);
            return indicatorAbbr;
        }

        public static string AsFullIndicatorAbbreviation(this string fullKey)
        {
            string indicatorAbbr, copyId, indicatorItemAbbr;
            ParseFormatKey(fullKey, out indicatorAbbr, out copyId, out indicatorItemAbbr);
            return FormatKey(indicatorAbbr, copyId);
        }

        /// <summary>
        /// By position the returned variable receives the item abbreviation; for "RSI82.K" that is
        /// "K".
        /// </summary>
        public static string AsIndicatorItemAbbreviation(this string fullKey)
        {
            string indicatorAbbr, copyId, indicatorItemAbbr;
            ParseFormatKey(fullKey, out copyId, out indicatorItemAbbr, out indicatorAbbr);
            return indicatorAbbr;
        }

        /// <summary>
        /// Matches only when the abbreviation and the copy id both equal the indicator's (null
        /// matching null) and the item abbreviation is one of its items; for a key without '.', the
        /// item check uses the indicator abbreviation itself.
        /// </summary>
        public static bool BelongsTo(string itemKey, Indicator indicator)
        {
            string indicatorAbbr, indicatorItemAbbr, copyIdAbbr;
            return TryParseFormatKey(itemKey, out indicatorAbbr, out copyIdAbbr, out indicatorItemAbbr) &&
                   indicator.Abbreviation == indicatorAbbr &&
                   indicator.GetIndicatorItems().Any(ii => ii.Abbreviation == indicatorItemAbbr) &&
                   indicator.CopyId == copyIdAbbr;
        }

        private static string FormatKey(Indicator indicator, string copyId, string indicatorItemAbbreviation)
        {
            return string.Format("{0}{1}{2}", 
                FormatKey(indicator.Abbreviation, copyId), 
                SplitIndicatorAndItem,
                indicatorItemAbbreviation);
        }

        private static string FormatKey(string indicatorAbbreviation, string copyId)
        {
            // A null copy id leaves the abbreviation as it is, so Base keys never carry the copy
            // separator.
            return copyId == null
                        ? string.Format("{0}", indicatorAbbreviation)
                        : string.Format("{0}{1}{2}", indicatorAbbreviation, SplitIndicatorAndCopy, copyId);
        }

        private static bool TryParseFormatKey(string fullKey, 
                                              out string indicatorAbbreviation, 
                                              out string copyId, 
                                              out string indicatorItemAbbreviation)
        {
            copyId = null;
            indicatorAbbreviation = fullKey;
            indicatorItemAbbreviation = indicatorAbbreviation;

            bool parsed = false;
            if (fullKey != null)
            {
                // Only the first two parts are used, so anything after a second '.' is dropped.
                var parsedArray = fullKey.Split(SplitIndicatorAndItem);
                if (parsedArray.Length > 1)
                {
                    indicatorItemAbbreviation = parsedArray[1];
                    parsed = TryParseIndicatorAbbr(parsedArray[0], out indicatorAbbreviation, out copyId);
                }
                else
                {
                    parsed = TryParseIndicatorAbbr(parsedArray[0], out indicatorAbbreviation, out copyId);
                    // A key with no item part reports its indicator abbreviation, with the copy id
                    // removed, as the item abbreviation.
                    indicatorItemAbbreviation = indicatorAbbreviation;
                }
            }

            return parsed;
        }

        private static bool TryParseIndicatorAbbr(string collectionKey, out string indicatorAbbreviation, out string copyId)
        {
            copyId = null;
            indicatorAbbreviation = collectionKey;
            if (collectionKey == null)
            {
                return false;
            }

            // Substring rather than the second split part keeps a copy id that itself contains the
            // separator: "RSI818" splits into "RSI", "1" and "", but copyId becomes "18".
            var splittedString = indicatorAbbreviation.Split(SplitIndicatorAndCopy);
            indicatorAbbreviation = splittedString[0];
            if (splittedString.Length > 1)
            {
                copyId = collectionKey.Substring(indicatorAbbreviation.Length + 1);
            }

            // Any non-null key parses; a key with no separator comes back whole with a null copy
            // id.
            return true;
        }

        private static void ParseFormatKey(string itemKey, 
                                           out string indicatorAbbreviation,
                                           out string copyId,
                                           out string indicatorItemAbbreviation)
        {
            if (!TryParseFormatKey(itemKey, out indicatorAbbreviation, out copyId, out indicatorItemAbbreviation))
            {
                throw new Exception($"Cannot parse  {itemKey}");
            }
        }
    }
}
