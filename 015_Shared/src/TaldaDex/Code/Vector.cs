/*
 * Holds float series arithmetic and rolling-window indicators on top of GenericVector<float>,
 * using its values list, Dimension and indexer. Operators and transforms return a new Vector and
 * leave their operands as they were; only PopFromStart and PushAtStart change the receiver in
 * place. Subtraction and division are built from + and scalar *, so null handling and dimension
 * checks live in those two. Stdev chains Pow, SMA, Sum and Sqrt, while HighestLowest and LinReg
 * walk index windows of length periods.
 */
using System;
using System.Linq;
using Utility.Helpers;
using Shared;

namespace TaldaDex.Code
{
    public class Vector : GenericVector<float>
    {
        public Vector(int dimension, float initialValue = float.NaN)
            : base(dimension, initialValue) { }

        public Vector(System.Collections.Generic.IEnumerable<float> values)
            : base(values) { }

        public float PopFromStart()
        {
            // An empty vector yields NaN instead of throwing.
            if (Dimension == 0)
                return float.NaN;

            var firstElement = values[0];
            // Removing index 0 shifts every remaining element down one, so Dimension drops by one.
            values.RemoveAt(0);

            return firstElement;
        }

        public void PushAtStart(float value)
        {
            values.Insert(0, value);
        }

        public Vector Clone()
        {
            return new Vector(this.ToArray());
        }

        public Vector Zip(Vector secondVector, Func<float, float, float> func)
        {
            // Enumerable.Zip stops at the shorter sequence, so with unequal dimensions the result
            // has the smaller length and no error is raised.
            return new Vector(values.Zip(secondVector.values, (v1, v2) => func(v1, v2)));
        }

        public static Vector operator +(Vector v1, Vector v2)
        {
            // A null operand yields null instead of an exception, and the - operator relies on
            // this too.
            if (v1 == null || v2 == null)
                return null;

            if (v1.Dimension != v2.Dimension)
                throw new ArgumentException("Vector operands must have the same dimension");

            return new Vector(v1.values.Zip(v2.values, (x1, x2) => x1 + x2));
        }

        public static Vector operator *(float coefficient, Vector v)
        {
            if (v == null)
                return null;

            if (v.Dimension == 0)
                return new Vector(0);

            return new Vector(v.values.Select(x => coefficient * x));
        }

        public static Vector operator /(Vector v, float coefficient)
        {
            // A zero coefficient yields null instead of infinities. Otherwise it multiplies by the
            // reciprocal, so v / 4 becomes 0.25 * v.
            if (coefficient == 0)
                return null;
            else
                return (1f / coefficient) * v;
        }

        public static Vector operator -(Vector v1, Vector v2)
        {
            // Written as v1 + (-1) * v2, so the dimension check and null results come from + and
            // *.
            return v1 + (-1) * v2;
        }

        public Vector SMA(int periods)
        {
            return new Vector(FastMathHelper.SimpleMovingAverage(values.ToArray(), periods));
        }

        public Vector RMA(int periods)
        {
            return new Vector(FastMathHelper.RunningMovingAverage(values.ToArray(), periods));
        }

        public Vector EMA(int periods)
        {
            return new Vector(FastMathHelper.ExponentialMovingAverage(values.ToArray(), periods));
        }

        public Vector Pow(float exponent)
        {
            return new Vector(values.Select(x => (float)Math.Pow(x, exponent)));
        }

        public Vector Sum(int periods)
        {
            // Rebuilds rolling sums by scaling the moving average: with periods 3 and an SMA value
            // of 2.0, the sum is 6.0.
            return periods * SMA(periods);
        }

        public Vector Sqrt()
        {
            return new Vector(values.Select(x => x >= 0 ? (float)Math.Sqrt(x) : float.NaN));
        }

        public Vector Stdev(int periods)
        {
            // With fewer than two periods there is no spread to measure, and a copy of the input
            // is returned rather than zeros.
            if (periods < 2)
                return Clone();

            // Variance is taken as mean of squares minus square of mean. squareAvg is (Sum /
            // periods)², which equals SMA². For a window 1, 2, 3 this gives 14/3 − 4 ≈ 0.667 and a
            // deviation of ≈ 0.816.
            var avgSquares = Pow(2).SMA(periods);
            var squareAvg = Sum(periods).Pow(2) / (float)Math.Pow(periods, 2);

            // Rounding can make the difference slightly negative, and Sqrt turns such entries into
            // NaN.
            return (avgSquares - squareAvg).Sqrt();
        }

        public static (Vector highest, Vector lowest) HighestLowest(int periods, Vector high, Vector low)
        {
            if (high == null || low == null || high.Dimension == 0 || high.Dimension != low.Dimension)
                throw new ArgumentException("Vectors need to have the same dimension");

            // If periods is at least Dimension, only index 0 is written below, and the other
            // entries keep their initial value.
            var highest = new Vector(high.Dimension);
            var lowest = new Vector(low.Dimension);

            var indexHighest = 0;
            var indexLowest = 0;

            var highestValue = high[0];
            var lowestValue = low[0];

            for (var i = 0; i < high.Dimension; i++)
            {
                var hVal = high[i];
                var lVal = low[i];

                // During warm-up (0 < i < periods) the running extremes are tracked but no output
                // is written.
                if (i > 0 && i < periods)
                {
                    if (hVal > highestValue)
                    {
                        highestValue = hVal;
                        indexHighest = i;
                    }

                    if (lVal < lowestValue)
                    {
                        lowestValue = lVal;
                        indexLowest = i;
                    }
                }
                else
                {
                    // Once the first full window is reached, indices 0..periods are backfilled
                    // with the extremes of the first periods values. Index i is written again at
                    // the end of this pass.
                    if (i == periods)
                    {
                        for (var j = i; j >= 0; j--)
                        {
                            highest[j] = highestValue;
                            lowest[j] = lowestValue;
                        }
                    }

                    // The stored maximum's index has left the window of the last periods values,
                    // so that window is rescanned from i backwards. The strict > keeps the latest
                    // of equal maxima, which stays in the window longest. Example with periods 3:
                    // at i = 3 with indexHighest = 0, high[3], high[2] and high[1] are compared.
                    if (i - indexHighest >= periods)
                    {
                        highestValue = hVal;
                        indexHighest = i;
                        for (var j = 1; j < periods; j++)
                        {
                            if (high[i - j] > highestValue)
                            {
                                indexHighest = i - j;
                                highestValue = high[indexHighest];
                            }
                        }
                    }
                    else if(hVal >= highestValue)
                    {
                        highestValue = hVal;
                        indexHighest = i;
                    }

                    // Same window rule as the maximum, mirrored for the lowest value.
                    if (i - indexLowest >= periods)
                    {
                        lowestValue = lVal;
                        indexLowest = i;
                        for (var j = 1; j < periods; j++)
                        {
                            if (low[i - j] < lowestValue)
                            {
                                indexLowest = i - j;
                                lowestValue = low[indexLowest];
                            }
                        }
                    }
                    else if (lVal <= lowestValue)
                    {
                        lowestValue = lVal;
                        indexLowest = i;
                        lowest[i] = lowestValue;
                    }
                    else
                    {
                        lowest[i] = lowestValue;
                    }

                    highest[i] = highestValue;
                    lowest[i] = lowestValue;
                }
            }

            return (highest, lowest);
        }

        public Vector Shift(int periods, float fill)
        {
            if (periods == 0)
                return Clone();

            // Shifting by the whole length or more leaves nothing of the original, so the result
            // comes only from fill.AsArray(Dimension).
            if (Math.Abs(periods) >= Dimension)
                return new Vector(fill.AsArray(Dimension));

            // Positive periods move values toward the end. With Dimension 5 and periods 2, Take(3)
            // keeps v0..v2 after the fill block. With periods −2, TakeLast(3) keeps v2..v4 before
            // it.
            if (periods > 0)
                return new Vector(fill.AsArray(periods).Concat(values.Take(Dimension - periods)));

            return new Vector(values.TakeLast(Dimension - Math.Abs(periods)).Concat(fill.AsArray(Math.Abs(periods))));
        }

        public Vector LinReg(int periods)
        {
            var result = new float[Dimension];
            var xValues = Enumerable.Range(0, periods).Select(x => (float)x).ToArray();
            var xAverage = xValues.Average();
            // Σx² − n·x̄² over x = 0..periods−1. For periods 3 that is 5 − 3·1 = 2.
            var sumOfDeltaXSquares = xValues.Select(x => x * x).Sum() - xAverage * xAverage * xValues.Count();

            // The first periods outputs are copied raw because no full window ends there.
            for (var i = 0; i < periods; i++)
                result[i] = this[i];

            for (var i = 0; i < Dimension - periods; i++)
            {
                // The window covers indices i+1..i+periods, which ends at the index written below.
                var yValues = values.Skip(i + 1).Take(periods).ToArray();
                var yAverage = yValues.Average();

                var correlation = xValues.Zip(yValues, (x, y) => x * y).Sum() - xAverage * yAverage * xValues.Count();

                var a = correlation / sumOfDeltaXSquares;
                var b = yAverage - a * xAverage;

                // Evaluates the least-squares line at x = periods−1, the window's last point,
                // giving the fitted value for that index.
                result[i + periods] = a * (periods - 1) + b;
            }

            return new Vector(result);
        }

        public float Aggregate(float startValue, Func<float, float, float> func)
        {
            var aggregate = startValue;
            // Left fold in element order, starting from startValue.
            values.ForEach(x => aggregate = func(aggregate, x));
            return aggregate;
        }

        /// <summary>
        /// Enumerable.Average throws on an empty sequence.
        /// </summary>
        public float Average => values.Average();

        private static float Correlation(Vector x, Vector y)
        {
            // Σxy − n·x̄·ȳ, the unnormalised covariance used as the slope numerator.
            var sum = x.Zip(y, (c, d) => c * d).Aggregate(0f, (aggregate, xy) => aggregate + xy);
            var xAverage = x.Average;
            var yAverage = y.Average;

            return sum - xAverage * yAverage * x.Dimension;
        }

        private float SumOfDeltaSquares()
        {
            var sum = Aggregate(0f, (aggregate, x) => aggregate + x * x);
            var avg = Average;

            // Σx² − n·x̄², the slope denominator, as in LinReg.
            return sum - avg * avg * Dimension;
        }

        private (float a, float b) GetRegressionLine(Vector x, Vector y)
        {
            // Least-squares slope and intercept, the same formulas LinReg applies inline per
            // window.
            var a = Correlation(x, y) / x.SumOfDeltaSquares();
            var b = y.Average - a * x.Average;

            return (a, b);
        }

        public static Vector AverageVector(System.Collections.Generic.IList<Vector> vectors)
        {
            if (vectors.Count == 0)
                return null;

            if (vectors.Count == 1)
                return vectors[0].Clone();

            // Starts from a copy so that += builds new Vectors and never changes the caller's
            // first element.
            var result = vectors[0].Clone();

            vectors.Skip(1).ForEach(v =>
            {
                if (result.Dimension != v.Dimension)
                    throw new ArgumentException("All vectors need to have the same dimension");

                result += v;
            });

            // Divides the summed vector by the count. For three vectors this multiplies the sum by
            // 1/3.
            return result / vectors.Count;
        }

        public static Vector Maximum(Vector v1, Vector v2)
        {
            // Explicit check because Zip alone would silently truncate to the shorter vector.
            if (v1.Dimension != v2.Dimension)
                throw new ArgumentException("Vectors need to have the same dimension");

            return v1.Zip(v2, (x1, x2) => Math.Max(x1, x2));
        }

        public static Vector Minimum(Vector v1, Vector v2)
        {
            // Same guard as Maximum, before taking the element-wise minimum.
            if (v1.Dimension != v2.Dimension)
                throw new ArgumentException("Vectors need to have the same dimension");

            return v1.Zip(v2, (x1, x2) => Math.Min(x1, x2));
        }
    }
}
