using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace TaldaDex.Code.Extensions
{
    /// <summary>
    /// Some helper methods to migrate code written in PineScript
    /// to C#. This code has to operate on arrays similar
    /// to what pinescript operates on.
    /// </summary>
    static class PineScriptExtensions
    {
        public static Vector AsVector(this float[] values)
        {
            return new Vector(values);
        }

        public static Vector AsVector(this float value, int count)
        {
            if (count <= 0)
            {
                throw new ArgumentException("Count needs to be positive");
            }

            return ValueHelper.AsArray(value, count).AsVector();
        }

        /// <summary>
        /// For each bar, gives the offset (0 or negative) to the highest value within the last
        /// length bars. Ties keep the nearer bar.
        /// </summary>
        public static Vector HighestBars(this Vector high, int length)
        {
            if (high == null)
            {
                throw new ArgumentNullException("Values required");
            }

            if (length <= 0)
            {
                throw new ArgumentException("length needs to be greater than zero");
            }
            if (length == 1)
            {
                return new Vector(high.Dimension, 0f);
            }

            // Bar length - 2 stays NaN, and so does every bar from there on when Dimension
            // < length.
            var result = new Vector(high.Dimension, float.NaN);
            for (var i = 0; i < length - 2; i++)
            {
                result[i] = 0;
            }
            // The window covers j - length + 1 through j, so j must start at length - 1 or later to
            // stay in range.
            for (var j = length - 1; j < high.Dimension; j++)
            {
                var max = high[j];
                var rel = 0;
                for (var i = 1; i < length; i++)
                {
                    if (high[j - i] > max)
                    {
                        max = high[j - i];
                        rel = -i;
                    }
                }
                result[j] = rel;
            }
            return result;
        }

        /// <summary>
        /// Mirror of HighestBars for the lowest value; ties keep the nearer bar.
        /// </summary>
        public static Vector LowestBars(this Vector low, int length)
        {
            if (low == null)
            {
                throw new ArgumentNullException("Values required");
            }

            if (length <= 0)
            {
                throw new ArgumentException("length needs to be greater than zero");
            }
            if (length == 1)
            {
                return new Vector(low.Dimension, 0f);
            }

            var result = new Vector(low.Dimension, float.NaN);
            for (var i = 0; i < length - 2; i++)
            {
                result[i] = 0;
            }
            for (var j = length - 1; j < low.Dimension; j++)
            {
                var min = low[j];
                var rel = 0;
                for (var i = 1; i < length; i++)
                {
                    if (low[j - i] < min)
                    {
                        min = low[j - i];
                        rel = -i;
                    }
                }
                result[j] = rel;
            }
            return result;
        }

        public static Vector Change(this Vector vector)
        {
            // The first element's previous value is taken as 0, so its change equals the value
            // itself.
            return vector - vector.Shift(1, 0f);
        }

        public static float Shift(this Vector vector)
        {
            return vector.PopFromStart();
        }

        public static void UnShift(this Vector vector, float value)
        {
            vector.PushAtStart(value);
        }

        /// <summary>
        /// Element at index - prev, by default the one before index, or default(T) when that falls
        /// before the start. ElementAt walks non-list sources from the start each time.
        /// </summary>
        public static T Prev<T>(this IEnumerable<T> source, int index,
            int prev = 1)
        {
            if (index - prev < 0)
            {
                return default(T);
            }

            return source.ElementAt(index - prev);
        }
    }

    public class PSLine
    {
        public int x1 { get; set; }

        public float y1 { get; set; }

        public int x2 { get; set; }

        public float y2 { get; set; }
    }
}
