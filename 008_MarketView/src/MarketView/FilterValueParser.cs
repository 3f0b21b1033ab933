using System;
using System.Globalization;

namespace MarketView
{
    /// <summary>
    /// Reads back a filter operand that SerializeRecordFilter wrote as XML text.
    /// </summary>
    internal static class FilterValueParser
    {
        /// <summary>
        /// The number or date the text holds (invariant culture, as XML writes them); null for any
        /// other text.
        /// </summary>
        internal static object Parse(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return number;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date))
                return date;
            return null;
        }
    }
}
