using System;
using System.Globalization;

namespace ModelView.Controls
{
    /// <summary>
    /// Number helpers for the up-down editor: clamping, rounding and the culture used to show and
    /// parse values.
    /// </summary>
    internal static class NumberHelper
    {
        public static CultureInfo Culture() => CultureInfo.CurrentCulture;

        public static int Max(this int value, int other) => Math.Max(value, other);

        public static int Min(this int value, int other) => Math.Min(value, other);

        public static decimal Max(this decimal value, decimal other) => Math.Max(value, other);

        public static decimal Min(this decimal value, decimal other) => Math.Min(value, other);

        /// <summary>The nearest whole number (midpoints away from zero).</summary>
        public static decimal NearestInt_(this decimal value) => Math.Round(value, MidpointRounding.AwayFromZero);

        public static decimal Round_(this decimal value, int decimals) => Math.Round(value, decimals, MidpointRounding.AwayFromZero);
    }
}
