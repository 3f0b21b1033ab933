using System;
using System.Collections.Generic;
using System.Linq;

namespace Utility.Helpers
{
    public static class ValueHelper
    {
        public static T[] AsArray<T>(this T value, int count = 1) => Enumerable.Repeat(value, count).ToArray();

        public static List<T> AsList<T>(this T value) => new List<T> { value };

        public static bool In<T>(this T value, params T[] values) => values.Contains(value);

        public static bool In<T>(this T value, IEnumerable<T> values) => values.Contains(value);

        /// <summary>
        /// False for NaN and for the infinities.
        /// </summary>
        public static bool IsNumber(this float value) => !float.IsNaN(value) && !float.IsInfinity(value);

        public static float EnsureNumber(this float value, float defaultValue = 0f) => value.IsNumber() ? value : defaultValue;

        public static float? IfNaN(this float value, float? replacement) => float.IsNaN(value) ? replacement : value;

        /// <summary>
        /// Below zero; false for NaN.
        /// </summary>
        public static bool IsNegative(this float value) => value < 0;

        public static bool IsNaN(this double value) => double.IsNaN(value);

        public static bool IsInfinite(this double value) => double.IsPositiveInfinity(value);

        public static bool IsNegativeInfinite(this double value) => double.IsNegativeInfinity(value);

        /// <summary>
        /// False for NaN and for the infinities.
        /// </summary>
        public static bool IsNotNaNorInfinity(this double value) => !double.IsNaN(value) && !double.IsInfinity(value);

        public static bool IsReal(this double value) => value.IsNotNaNorInfinity();

        public static bool IsNaNOrZero(this double value) => double.IsNaN(value) || value == 0d;

        /// <summary>
        /// The value at x on the straight line through (x1, y1) and (x2, y2).
        /// </summary>
        public static double MapValue(this double x1, double y1, double x2, double y2, double x) => y1 + (y2 - y1) * (x - x1) / (x2 - x1);

        /// <summary>
        /// Inclusive at both ends.
        /// </summary>
        public static bool IsBetween<T>(this T value, T low, T high) where T : IComparable<T> => value.CompareTo(low) >= 0 && value.CompareTo(high) <= 0;

        public static T Min<T>(params T[] values) => values.Min();

        public static T Max<T>(params T[] values) => values.Max();

        public static IEnumerable<T> Range<T>(IEnumerable<T> source, int start, int count) => source.Skip(start).Take(count);

        public static void Swap<T>(ref T a, ref T b)
        {
            var temp = a;
            a = b;
            b = temp;
        }

        public static bool HasValue<T>(this T? value) where T : struct => value.HasValue;

        public static T? NullIfDefault<T>(this T value) where T : struct => EqualityComparer<T>.Default.Equals(value, default) ? (T?)null : value;

        /// <summary>
        /// whenTrue when the condition holds, else whenFalse (the type's default unless given).
        /// </summary>
        public static T Switch<T>(this bool condition, T whenTrue, T whenFalse = default(T)) => condition ? whenTrue : whenFalse;

        public static void IfAssigned<T>(this T value, Action<T> action) where T : class
        {
            if (value != null) action(value);
        }

        public static bool IsValidIndex<T>(this IList<T> list, int index) => index >= 0 && index < list.Count;
    }
}
