using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;


namespace Shared
{
    /// <summary>
    /// Contains a number of @Math and @Industry functions, which
    /// have been optimized to handle larger series of numbers more
    /// efficiently.
    /// </summary>
    public static class FastMathHelper
    {
        #region Constants
        /// <summary>
        /// Tolerance used by IsNearZero and AreCloseEnough; differences of this size or smaller
        /// count as zero.
        /// </summary>
        private static float NEARLY_ZERO = 0.000000001f;

        #endregion

        

        /// <summary>
        /// Converts the string value the correct function of the MovingAverageType.
        /// </summary>
        /// <param name="name">The name of the type.</param>
        /// <returns>The MovingAverageType.</returns>
        public static MovingAverageType StringToMovingAverageType(string name)
        {
            // Name matching ignores case, so "simple" and "SIMPLE" both resolve. An unknown name
            // throws instead of returning a default.
            return (MovingAverageType)Enum.Parse(typeof(MovingAverageType), name, true);
        }

        /// <summary>
        /// Returns the MovingAverageType's text, for use by visual components.
        /// </summary>
        /// <param name="maType">The MovingAverageType.</param>
        /// <returns>The formatted display text.</returns>
        public static string GetMovingAverageDisplayText(MovingAverageType maType)
        {
            switch (maType)
            {
                case MovingAverageType.DoubleExponential:
                    return "Double Exponential";
                case MovingAverageType.Exponential:
                    return "Exponential";
                case MovingAverageType.Simple:
                    return "Simple";
                default:
                    throw new ArgumentException("Unrecognized moving average type.", "maType:" + maType);
            }
        }

        /// <summary>
        /// Returns the AroonDirection's text, for use by visual components.
        /// </summary>
        /// <param name="direction">The AroonDirection.</param>
        /// <returns>The formatted display text.</returns>
        public static string GetAroonDirectionText(AroonDirection direction)
        {
            switch (direction)
            {
                case AroonDirection.Down:
                    return "Down";
                case AroonDirection.Up:
                    return "Up";
                default:
                    throw new ArgumentException("Unrecognized AroonDirection.", "direction: " + direction);
            }
        }

        #region Parse Formula

        // Formulas will be of the form: funcname(arg1,arg2,...,argn)(arg1,arg2,...argn)
        public static (string funcName, string[] args1, string funcName2, string[] args2) ParseFormula(string formula)
        {
            // Expects "name(a,b)" with an optional "name2(c,d)" after it. Without a '(' the index
            // is -1, and the next IndexOf call throws.
            int firstParenIdx = formula.IndexOf('(');
            int firstClosedParenIdx = formula.IndexOf(')', firstParenIdx);
            string funcName = formula.Substring(0, firstParenIdx);
            string[] args = formula.Substring(firstParenIdx + 1, firstClosedParenIdx - (firstParenIdx + 1)).Split(',');

            // The second function is optional. Its absence is reported as null name and null args,
            // not as empty values.
            int secondParenIdx = formula.IndexOf('(', firstClosedParenIdx);
            if (secondParenIdx < 0)
            {
                return (funcName, args, null, null);
            }
            else
            {
                int secondClosedParenIdx = formula.IndexOf(')', secondParenIdx);
                // The second name follows the first ')', after one separator character if there is
                // one. For example, "a(1)+b(2)" and "a(1)b(2)" give "b", and "a(1)(2)" gives "".
                int secondNameIdx = firstClosedParenIdx + 1;
                if (secondNameIdx < secondParenIdx && !char.IsLetter(formula[secondNameIdx]))
                    secondNameIdx++;
                var funcName2 = formula.Substring(secondNameIdx, secondParenIdx - secondNameIdx);
                string[] args2 = formula.Substring(secondParenIdx + 1, secondClosedParenIdx - (secondParenIdx + 1)).Split(',');
                return (funcName, args, funcName2, args2);
            }
        }

        #endregion

        #region Tandem Regression

        #region Single Line Regression

        /// <summary>
        /// Calculates the least squares regression line and / or it's correlation coefficient.
        /// </summary>
        /// <param name="index">The index of the last value in the period.</param>
        /// <param name="data">The values to calculate the least squares regression for.</param>
        /// <param name="periods">The number of periods to use when calculating the least squares regression.</param>
        /// <param name="returnRSquared">If True, the coefficient of determination (correlation coefficient) is returned,
        /// otherwise the regression's ending value in the period specified is returned.
        /// 如果为真，则将返回确定系数（相关系数），否则将返回所指定期间的回归结束值。</param>
        /// <returns>Either the end of the regression line or 
        /// the determination coefficient for the specified data set.</returns>
        public static float Regression(int index, float[] data, int periods, bool returnRSquared)
        {
            // Sums are kept in double so long windows of float data lose less precision.
            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            double sumYY = 0;

            // Positions in the window are numbered 1..periods, so the fitted line's last point is
            // at x = periods.
            int x = 1;
            for (int j = index - (periods - 1); j <= index; j++)
            {
                double y = data[j];
                int xSquared = x++;
                sumX = sumX + xSquared;
                sumY = sumY + y;
                sumXX = sumXX + (xSquared * xSquared);
                sumYY = sumYY + (y * y);
                sumXY = sumXY + (y * xSquared);
            }

            // These are centered sums of squares and products, equal to n times the variance and
            // covariance. For x = 1,2,3, varXX = 14 - 36/3 = 2.
            double varXY = sumXY - ((sumX * sumY) / periods);
            double varXX = sumXX - ((sumX * sumX) / periods);
            double varYY = sumYY - ((sumY * sumY) / periods);
            // A window of one period makes varXX zero, so the slope becomes NaN or infinite.
            double m = varXY / varXX;
            // The intercept uses mean(x) = (periods+1)/2, so yhat is the fitted end of the line.
            // For periods = 3, y = 1,2,3: m = 1, b = 0, yhat = 3.
            double b = ((double)sumY / periods) - ((m * (periods + 1)) / 2);
            float yhat = (float)((periods * m) + b);
            float determination = 0;
            // A flat series or a single point gives zero variance, so r² is left at 0 rather than
            // dividing by zero.
            if (varXX * varYY != 0)
            {
                determination = (float)((varXY * varXY) / (varXX) / (varYY));
            }
            if (returnRSquared) return determination;
            return yhat;
        }

        #endregion

        #region Autoregression

        /// <summary>
        /// Calculate AR coefficients using maximum entropy method. Note that inputseries[] should have at least one more element than coefficients[].
        /// </summary>
        /// <param name="inputseries">The input data series.</param>
        /// <param name="periods">The length of the input data series.</param>
        /// <param name="degree">The number of AR coefficients to calculate.</param>
        /// <param name="coefficients">The resulting AR coefficients.</param>
        public static void ARMaxEntropy(double[] inputseries, int periods, int degree, double[] coefficients)
        {
            // The arrays are 1-based, which is why each one has an extra slot. b needs degree + 2
            // slots because it is read up to index degree + 1.
            double[] a = new double[degree + 1];
            double[] b = new double[degree + 2];
            double[,] f = new double[degree + 1, degree + 1];
            // ef and eb hold the forward and backward prediction errors. Each new order refines
            // them in place.
            double[] ef = new double[periods + 1];
            double[] eb = new double[periods + 1];

            int nofs, i, j, k, n;
            double num, denom, m;

            // initialize with zeroes
            for (i = 1; i <= periods; ++i)
            {
                eb[i] = 0;
                ef[i] = 0;
            }

            // Each pass i adds one order (order = i - 1). The reflection coefficient b[i] is
            // fitted against the current errors.
            for (i = 2; i <= degree + 1; ++i)
            {
                nofs = i - 2;

                num = denom = 0;

                // Each higher order has one fewer error pair available. The input needs more than
                // degree samples or n reaches zero.
                n = periods - nofs - 1;
                for (k = 1; k <= n; ++k)
                {
                    double p = inputseries[k + nofs] + eb[k];
                    double p2 = inputseries[k - 1] + ef[k];

                    num -= 2 * p * p2;
                    denom += p * p + p2 * p2;
                }
                // If denom is zero (all-zero input), the coefficient is NaN and it propagates into
                // every result.
                b[i] = num / denom;

                m = b[i];
                // Once past the first order, earlier coefficients are updated with the new
                // reflection value. Results go through a first, because b would otherwise be
                // overwritten while still being read.
                if (nofs != 0)
                {
                    // the number of elements to update
                    for (k = 2; k < i; ++k)
                        a[k] = b[k] + m * b[nofs - k + 3];
                    for (k = 2; k < i; ++k)
                        b[k] = a[k];
                    // The error arrays shrink by one element for every order above the first.
                    --n;
                }

                for (k = 1; k <= n; ++k)
                {
                    ef[k] += m * eb[k] + m * inputseries[k + i - 2];
                    // eb[k] reads eb[k + 1] and ef[k + 1] before the loop reaches them, so the
                    // ascending order of k matters.
                    eb[k] = eb[k + 1] + m * ef[k + 1] + m * inputseries[k];
                }

                for (j = 2; j <= i; ++j)
                    f[i - 1, j - 1] = b[j];
            }

            // Coefficients come out negated and shifted to zero-based, giving prediction
            // coefficients for lags 1..degree.
            for (i = 1; i <= degree; ++i)
                coefficients[i - 1] = -f[degree, i];
        }

        /// <summary>
        /// Least-squares AR fit. It builds normal equations from lagged products and solves them in
        /// place. On return, coefficients holds the solution.
        /// </summary>
        public static void ARLeastSquare(double[] inputseries, int length, int degree,
                                      double[] coefficients)
        {
            double[,] lsmat = new double[degree, degree];

            int i, j;

            for (i = 0; i < degree; ++i)
            {
                coefficients[i] = 0;
                for (j = 0; j < degree; ++j)
                    lsmat[i, j] = 0;
            }

            // t starts at degree - 1 so every lag t - j down to t - degree + 1 stays in range.
            // Each t predicts the next sample u.
            for (int t = degree - 1; t < length - 1; ++t)
            {
                int u = t + 1;
                for (i = 0; i < degree; ++i)
                {
                    int v = t - i;
                    coefficients[i] += inputseries[u] * inputseries[v];
                    // Only the upper triangle is accumulated here. It is mirrored below after
                    // scaling.
                    for (j = i; j < degree; ++j)
                        lsmat[i, j] += inputseries[v] * inputseries[t - j];
                }
            }

            for (i = 0; i < degree; ++i)
            {
                // The scale divides both sides equally, so it leaves the solution unchanged. It
                // needs length > degree to avoid dividing by zero.
                coefficients[i] /= length - degree;
                for (j = i; j < degree; ++j)
                {
                    lsmat[i, j] /= length - degree;
                    lsmat[j, i] = lsmat[i, j];
                }
            }
            SolveLE(lsmat, coefficients, degree);
        }

        /// <summary>
        /// Gaussian elimination with partial pivoting. It overwrites mat and replaces vec with the
        /// solution of mat·x = vec.
        /// </summary>
        public static void SolveLE(double[,] mat, double[] vec, int n)
        {
            int i, j, k, km;
            double amax;
            double max, emul;

            // Picking the largest pivot in each column limits round-off. Swapping the rows of vec
            // alongside mat keeps the equations paired.
            for (k = 0; k < n - 1; ++k)
            {
                max = Math.Abs(mat[k, k]);
                km = k;
                for (i = k + 1; i < n; ++i)
                {
                    amax = Math.Abs(mat[i, k]);
                    if (amax > max)
                    {
                        max = amax;
                        km = i;
                    }
                }
                if (km != k)
                {
                    for (j = 0; j < n; ++j)
                    {
                        emul = mat[k, j];
                        mat[k, j] = mat[km, j];
                        mat[km, j] = emul;
                    }
                    emul = vec[k];
                    vec[k] = vec[km];
                    vec[km] = emul;
                }
                // Only an exact zero pivot is rejected. A nearly singular matrix still divides and
                // can give huge values.
                if (Math.Abs(mat[k, k]) == 0)
                    throw new ArgumentException("SolveLE: Singular matrix found.", "Singular-matrix");
                for (i = k + 1; i < n; ++i)
                {
                    emul = (-mat[i, k]) / mat[k, k];
                    mat[i, k] = 0;
                    for (j = k + 1; j < n; ++j)
                        mat[i, j] += emul * mat[k, j];
                    vec[i] += emul * vec[k];
                }
            }

            // Back substitution. The last pivot is not checked for zero, so a singular final row
            // yields Inf or NaN instead of throwing.
            vec[n - 1] /= mat[n - 1, n - 1];
            for (i = n - 2; i >= 0; --i)
            {
                for (j = n - 1; j > i; --j)
                    vec[i] -= mat[i, j] * vec[j];
                vec[i] /= mat[i, i];
            }
        }

        #endregion

        #endregion

        #region Indicators

        #region Averages

        //------------------------------------------------------------------------------
        // moving averages

        /// <summary>
        /// Returns the type of moving average function based 
        /// on the moving average type.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="periods">The periods.</param>
        /// <param name="movingAverageType">Type of the moving average.</param>
        public static float[] MovingAverage(float[] data, int periods, MovingAverageType movingAverageType)
        {
            switch (movingAverageType)
            {
                case MovingAverageType.DoubleExponential:
                    return DoubleExponentialMovingAverage(data, periods);
                case MovingAverageType.Exponential:
                    return ExponentialMovingAverage(data, periods);
                case MovingAverageType.Simple:
                    return SimpleMovingAverage(data, periods);
                default:
                    throw new ArgumentException("MovingAverageType");
            }
        }

        /// <summary>
        /// Calculates a double exponential moving average for the specified data set.
        /// 双指数移动平均线(DEMA)
        /// </summary>
        /// <param name="data">The values to calculate a double exponential moving average for.</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <returns>An array of double exponential moving average for the specified data set.</returns>
        public static float[] DoubleExponentialMovingAverage(float[] data, int periods)
        {
            float[] ema2;
            float[] result = new float[data.Length];
            // DEMA = 2·EMA - EMA(EMA). This cancels most of the lag of a single EMA.
            float[] ema = ExponentialMovingAverage(data, periods);
            ema2 = ExponentialMovingAverage(ema, periods);

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (2f * ema[i] - ema2[i]);
            }
            return result;
        }

        /// <summary>
        /// Calculates an exponential moving average for the specified data set.
        /// </summary>
        /// 指数移动平均线(EMA)
        /// <param name="data">The values to calculate an exponential moving average for.</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <returns>An array of exponential moving average for the specified data set.</returns>
        public static float[] ExponentialMovingAverage(float[] data, int periods)
        {
            float[] ema = new float[data.Length];
            // Each point re-runs the EMA over only the last 2.5·(periods+1) values. For periods =
            // 9 that is 25 values, which makes each point independent of how much history exists.
            // The cost is O(n·lookback).
            int lookback = ((int)(2.5 * (periods + 1)));
            float smoothing = 2f / (periods + 1);
            for (int i = 0; i < ema.Length; ++i)
            {
                int istart = i - lookback;
                if (istart < 0) istart = 0; // Just use the available data in the front...				

                // Each window is seeded with its oldest raw value, not an average. Early points
                // rest on fewer samples.
                float prev = data[istart];
                for (int j = istart + 1; j <= i; ++j)
                {
                    prev = AccumulateEMA(smoothing, data[j], prev);
                }
                ema[i] = prev;
            }
            return ema;
        }

        /// <summary>
        /// Calculates an exponential moving average for the specified data set.
        /// </summary>
        /// 指数移动平均线(EMA)
        /// <param name="data">The values to calculate an exponential moving average for.</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <param name="smoothing">The smoothing constant to use for the 
        /// exponential moving average calculation, assigned value,
        /// would generally be 2.</param>
        /// <returns>An array of exponential moving average for the specified data set.</returns>
        // used when indictators need to modify the smoothing
        public static float[] ExponentialMovingAverage(float[] data, int periods, float smoothing)
        {
            float[] ema = new float[data.Length];
            int lookback = ((int)(2.5 * (periods + 1)));
            // Effective alpha = smoothing / (periods + 1). With smoothing = 2 and periods = 9 that
            // is 0.2.
            float expSmooth = (1f * smoothing) / (periods + 1);

            float prev = 0f;
            for (int i = 0; i < ema.Length; ++i)
            {
                float smoothingVariable;
                if ((i - lookback) < 0)
                {
                    // During warm-up alpha starts larger and shrinks as i grows. For example, i =
                    // 0 gives smoothing/2, until the window reaches periods.
                    smoothingVariable = smoothing / (Math.Min(i + 1, periods) + 1);
                }
                else
                {
                    smoothingVariable = expSmooth;
                }
                if (i == 0)
                {
                    prev = data[i];
                }
                else
                {
                    prev = AccumulateEMA(smoothingVariable, data[i], prev);
                }
                ema[i] = prev;
            }
            return ema;
        }

        /// <summary>
        /// Calculates a running moving average for the specified data set.
        /// </summary>
        /// <param name="data">The values to calculate a running moving average for.</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <returns>An array of running moving average for the specified data set.</returns>
        public static float[] RunningMovingAverage(float[] data, int periods)
        {
            // periods of 1 or less would give a meaningless or divide-by-zero average, so they are
            // refused.
            if (periods < 2)
            {
                throw new ArgumentException("FastMath.RMA: periods");
            }
            float[] ma = new float[data.Length];

            // When the data is shorter than one full period, the result is all zeros.
            if (data.Length < periods) return ma;

            float sum = 0;
            float lastAverage;

            //Construct the first through (periodsXHalf) SMAs.
            for (int index = 0; index < (periods - 1); index++)
            {
                sum = sum + data[index];
                ma[index] = sum / (index + 1);
            }

            // now start the rma's, from the average of the numeric values before the first full window
            lastAverage = data.Take(periods - 1).Where(v => ValueHelper.IsNumber(v)).DefaultIfEmpty(0f).Average();
            for (int index = (periods - 1); index < ma.Length; index++)
            {
                lastAverage = (((periods - 1) * lastAverage) + (ValueHelper.IsNumber(data[index]) ? data[index] : 0f)) / periods;
                ma[index] = lastAverage;
            }
            return ma;
        }

        /// <summary>
        /// Add on param to the RunningMovingAverage array.
        /// </summary>
        /// <param name="data">The values to calculate a running moving average for.</param>
        /// <param name="pdata">Second array of values</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <returns>An array of running moving average for the specified data set.</returns>
        public static float[] RunningMovingAverageP(float[] data, float[] pdata, int periods)
        {
            if (periods < 2)
            {
                throw new ArgumentException("FastMath.RMA: periods");
            }
            float[] ma = new float[data.Length];

            if (data.Length < periods) return ma;

            float sum = 0;
            float lastAverage;

            //Construct the first through (periodsXHalf) SMAs.
            for (int index = 0; index < (periods - 1); index++)
            {
                sum = sum + data[index];
                ma[index] = sum / (index + 1);
            }

            // now start the rma's, from the average of the numeric values before the first full window
            lastAverage = data.Take(periods - 1).Where(v => ValueHelper.IsNumber(v)).DefaultIfEmpty(0f).Average();
            for (int index = (periods - 1); index < ma.Length; index++)
            {
                lastAverage = (((periods - 1) * lastAverage) + (ValueHelper.IsNumber(data[index]) ? data[index] : 0f)) / periods;
                // Output blends (periods-1)/periods of the running average with 1/periods of
                // pdata. The running average itself is driven only by data.
                ma[index] = (lastAverage * (periods - 1) + pdata[index]) / periods;
            }
            return ma;
        }




        /// <summary>
        /// Calculates the new smoothing value of the exponential moving average.
        /// </summary>
        /// <param name="smoothingConstant">The smoothing constant to use for the 
        /// exponential moving average calculation</param>
        /// <param name="curValue">The current value from the data set being smoothed.</param>
        /// <param name="prevValue">The previous value that is currently in the 
        /// exponential moving average calculation.</param>
        /// <returns>The new value in the exponential moving average.</returns>
        public static float AccumulateEMA(float smoothingConstant, float curValue, float prevValue)
        {
            // Equivalent to α·cur + (1-α)·prev. α = 1 tracks the input and α = 0 holds the
            // previous value.
            return ((curValue - prevValue) * smoothingConstant + prevValue);
        }

        /// <summary>
        /// Calculates a simple moving average for the specified data set.
        /// </summary>
        /// 简单移动平均线(SMA)
        /// <param name="data">The values to calculate a simple moving average for.</param>
        /// <param name="periods">The number of periods to use when calculating the moving average.</param>
        /// <returns>An array of simple moving averages for the specified data set.</returns>
        public static float[] SimpleMovingAverage(float[] data, int periods)
        {
            if (periods < 2)
                throw new ArgumentException("FastMath.SMA: periods");
            float[] ma = new float[data.Length];
            float sum = 0;

            // count is capped at data.Length so short inputs get only warm-up cumulative means and
            // no full-window loop.
            int count = Math.Min(periods - 1, data.Length);
            for (int index = 0; index < count; index++)
            {
                sum += data[Math.Max(index, 0)];
                ma[index] = sum / (index + 1);
            }

            for (int index = count; index < ma.Length; index++)
            {
                float windowSum = 0;
                // The whole window is re-summed at each index, with O(n·periods) cost. This avoids
                // drift from a running sum in float.
                for (int i = index - periods + 1; i <= index; i++)
                    windowSum += data[i];
                ma[index] = windowSum / periods;
            }
            return ma;
        }

        #endregion

        #region Mean Absolute Deviation

        /// <summary>
        /// Calculates the mean absolute deviation between a data set an it's moving average using the specified periods.
        /// </summary>
        /// <param name="data">The values to calculate the mean deviation for.</param>
        /// <param name="movingAverage">The moving average values of the specified data set.</param>
        /// <param name="periods">The number of periods of the moving average.</param>
        /// <returns>An array of the mean deviations for the specified data set and moving average periods.</returns>
        public static float[] MeanAbsoluteDeviation(float[] data, float[] movingAverage, int periods)
        {
            if (periods < 2)
            {
                throw new ArgumentException("FastMath.MD: periods");
            }
            float[] md = new float[data.Length];

            if (data.Length < periods) return md;

            float firstSum = 0;
            for (int index = 0; index < periods - 1; index++)
            {
                // Early entries measure each point against its own average value, averaged over
                // the points seen so far.
                firstSum += Math.Abs(movingAverage[index] - data[index]);
                md[index] = firstSum / (index + 1);
            }

            for (int index = periods - 1; index < md.Length; index++)
            {
                float sum = 0;
                for (int i = index - periods + 1; i <= index; i++)
                    sum += Math.Abs(movingAverage[index] - data[i]);
                md[index] = sum / periods;
            }
            return md;
        }

        #endregion

        #region Commodity Channel Index

        /// <summary>
        /// Calculates the Commodity Channel Index (CCI) based on the typical values.
        /// </summary>
        /// <param name="typical">An array of typical values that corresponds to the 
        /// high, low, and close values from each period.</param>
        /// <param name="typicalSMA">An array of simple moving averages representing the 
        /// simple moving averages of the typical values.</param>
        /// <param name="typicalMD">An array of mean deviations representing the 
        /// mean deviations of the typical values.</param>
        /// <returns>An array of Commodity Channel Index values for the specified data sets.</returns>
        public static float[] CommodityChannelIndex(float[] typical, float[] typicalSMA, float[] typicalMD)
        {
            float[] vals = new float[typical.Length];

            // 0.015 is the usual CCI scale, putting about 70 to 80% of values within ±100. A zero
            // deviation produces ±Infinity or NaN.
            typical.ForEach((t, i) => { vals[i] = (t - typicalSMA[i]) / typicalMD[i] / 0.015f; });

            return vals;
        }

        #endregion

        #region Variable Exponential Moving Averages

        /// <summary>
        /// Calculates and new value based on the "new" variable exponential 
        /// moving average.
        /// </summary>
        /// <param name="smoothConstant">The smoothing constant to use for 
        /// the exponential moving average calculation</param>
        /// <param name="curValue">The current value from the data set being smoothed.</param>
        /// <param name="prevValue">The previous value that is currently in 
        /// the exponential moving average calculation.</param>
        /// <returns>The value in the exponential moving average.</returns>
        public static float AccumulateVEma(float smoothConstant, float curValue, float prevValue)
        {
            // Same form as AccumulateEMA: weight the current value by the constant and the
            // previous value by its complement.
            return smoothConstant * curValue + (1f - smoothConstant) * prevValue;
        }

        #endregion

        #region Neural Indexes

        /// <summary>
        /// Calculates the Neural Index for the specified data sets.
        /// </summary>
        /// <param name="predictStrengths">The predicted strengths 
        /// from the moving averages.</param>
        /// <param name="actualStrengths">The actual strengths 
        /// of the moving averages.</param>
        /// <returns>An array of Neural Index's for the specified data sets.</returns>
        public static (float[], float[]) CalculateNeuralIndex(float[] predictStrengths,
            float[] actualStrengths)
        {
            float accuracy, noCall;
            return CalculateNeuralIndex(predictStrengths, actualStrengths, out accuracy, out noCall);
        }

        /// <summary>
        /// Calculates the Neural Index for the specified data sets.
        /// </summary>
        /// <param name="predictStrengths">The predicted strengths 
        /// from the moving averages.</param>
        /// <param name="actualStrengths">The actual strengths 
        /// of the moving averages.</param>
        /// <param name="accuracy">The accuracy of the Neural Index.</param>
        /// <param name="noCall">The no call of the Neural Index.</param>
        /// <returns>An array of Neural Index's for the specified data sets.</returns>
        public static (float[], float[]) CalculateNeuralIndex(float[] predictStrengths,
            float[] actualStrengths, out float accuracy, out float noCall)
        {
            accuracy = 0;
            noCall = 0;
            int count = predictStrengths.Length;
            float[] result = new float[count];
            float[] predArray = new float[count];
            // Fewer than two points gives all-NaN output and leaves accuracy and noCall at 0.
            if (count < 2)
            {
                for (int index = 0; index < count; index++)
                {
                    result[index] = predArray[index] = float.NaN;
                }
                return (result, predArray);
            }

            int correct = 0;
            result[0] = float.NaN;
            result[1] = float.NaN;

            for (int index = 2; index < count; index++)
            {
                // The threshold looks back over 10 earlier errors, from index-11 to index-2, so it
                // stays 0 until index 13. Before that, any non-zero prediction counts as a call.
                int i = index - 10 - 1;
                float sd = 0;
                int sdIndex = 0;
                float trigger = 0;

                if (i >= 2)
                {
                    for (int p = i; p < (index - 1); p++)
                    {
                        sd += Math.Abs(predictStrengths[p] - actualStrengths[p]);
                        sdIndex++;
                    }

                    float sdavg = (sdIndex > 0) ? sd / sdIndex : 0;
                    // Predictions within 20% of the recent mean absolute error are treated as no
                    // call.
                    trigger = 0.2f * sdavg;
                }
                // A NaN or zero prediction is stored as -1 here, even though the call result below
                // handles NaN separately.
                predArray[index] = (predictStrengths[index] > 0) ? 1 : -1;

                if (float.IsNaN(predictStrengths[index]))
                {
                    result[index] = 0;
                }
                else if (Math.Abs(predictStrengths[index]) <= trigger)
                {
                    result[index] = 0;
                }
                else if (predictStrengths[index] > 0)
                {
                    result[index] = 1;
                }
                else
                {
                    result[index] = -1;
                }

                float diff = result[index];

                if (diff == 0)
                {
                    noCall++;
                }
                else
                {
                    if (actualStrengths[index] > 0 && diff == 1)
                    {
                        accuracy++;
                    }
                    else if (actualStrengths[index] < 0 && diff == -1)
                    {
                        accuracy++;
                    }
                    // correct counts every call made, right or wrong. It is the denominator of the
                    // accuracy percentage.
                    correct++;
                }
            }
            // If no call is made at all, correct is 0 and accuracy becomes NaN.
            accuracy = (100f * accuracy) / correct;
            noCall = (100f * noCall) / (count - 2);
            return (result, predArray);
        }

        #endregion

        #region Helper Functions

        #region True Range

        /// <summary>
        /// Calculates the True Range based on the current bar and prior bar.
        /// </summary>
        /// <param name="bar">The current bar.</param>
        /// <param name="priorBar">The previous bar.</param>
        /// <returns>The True Range.</returns>
        public static float GetTrueRange(IBar bar, IBar priorBar)
        {
            return GetTrueRange(bar.HighPrice, bar.LowPrice, priorBar.ClosePrice);
        }

        public static float GetTrueRange(float high, float low, float prevClose)
        {
            //按照TR的涵义，如果当日振幅较大，原本的H-L就可能会小于H-lastC或lastC-L的值，TR的取值一般比当日振幅H-L要大。 TR=Max(|最高-最低|,|最高-昨收|,|昨收-最低|)
            float sameday = high - low;
            // A gap from the prior close can exceed the bar's own range, so both gap distances
            // compete with high minus low.
            float higher = Math.Abs(high - prevClose);
            float lower = Math.Abs(prevClose - low);
            return Math.Max(sameday, Math.Max(higher, lower));  //同理，可以取代用Math.Max方法取三者最大
        }

        #endregion

        #region Inside Bars

        /// <summary>
        /// Determines whether a bar is inside of the previous bar.
        /// </summary>
        /// <param name="bar">The current bar.</param>
        /// <param name="prevBar">The previous bar.</param>
        /// <returns><c>True</c> if the bar is an inside bar, 
        /// <c>false</c> otherwise.</returns>
        public static bool IsInsideBar(IBar bar, IBar prevBar)
        {
            // Strict comparisons mean a bar sharing either extreme with the previous bar is not
            // inside.
            return bar.HighPrice < prevBar.HighPrice && bar.LowPrice > prevBar.LowPrice;
        }

        #endregion

        #region ADX True Price
        /// <summary>
        /// Calculates the ADX True High.
        /// </summary>
        /// <param name="bar">The current bar.</param>
        /// <param name="prevBar">The previous bar.</param>
        /// <returns>The ADX True High.</returns>
        public static float GetTrueHigh(IBar bar, IBar prevBar)
        {
            return Math.Max(bar.HighPrice, prevBar.ClosePrice);
        }

        /// <summary>
        /// Calculates the ADX True Low.
        /// </summary>
        /// <param name="bar">The current bar.</param>
        /// <param name="prevBar">The previous bar.</param>
        /// <returns>The ADX True Low.</returns>
        public static float GetTrueLow(IBar bar, IBar prevBar)
        {
            return Math.Min(bar.LowPrice, prevBar.ClosePrice);
        }

        #endregion

        #region Momentum
        /// <summary>
        /// Calculates the momentum for the specified bar field.
        /// </summary>
        /// <param name="bars">The bars.</param>
        /// <param name="barField">The type of bar field to retrieve the value from.</param>
        /// <param name="periods">The periods of bars to use when calculating the momentum.</param>
        /// <returns>An array of values representing the momentum values from the 
        /// specified bar type.</returns>
        public static float[] Momentum(IList<IBar> bars, BarField barField, int periods)
        {
            float[] values = new float[bars.Count];
            // The first periods entries stay 0 because they have no earlier bar to compare
            // against.
            for (int index = periods; index < bars.Count; index++)
            {
                float curVal = bars[index][barField];
                float pastVal = bars[index - periods][barField];
                values[index] = (curVal - pastVal);
            }
            return values;
        }
        #endregion

        #region Fill
        /// <summary>
        /// Backfills values from the first non-zero value to the beginning for an array.
        /// </summary>
        public static void BackFill(float[] vals)
        {
            int barIdx = -1;
            // The search stops at the first non-zero entry. Everything before it is then
            // overwritten with that value.
            while (++barIdx < vals.Length)
            {
                if (vals[barIdx] != 0) break;
            }
            // An all-zero array is left untouched.
            if (barIdx == vals.Length) return;
            for (int j = 0; j < barIdx; ++j)
            {
                vals[j] = vals[barIdx];
            }
        }

        public static void EndFill(float[] vals)
        {
            int barIdx = vals.Length;
            // The loop stops at index 1, so a trailing run of zeros after vals[0] is filled with
            // vals[0] even if that is also zero. An empty array makes barIdx -1 and the fill loop
            // does nothing.
            while (--barIdx > 0)
            {
                if (vals[barIdx] != 0) break;
            }
            if (barIdx == vals.Length - 1) return;
            for (int j = barIdx + 1; j < vals.Length; ++j)
            {
                vals[j] = vals[barIdx];
            }
        }
        #endregion

        #region Shift
        /// <summary>
        /// Shifts an array to the left by the specified offset.
        /// </summary>
        /// <remarks>To shift to the left means that the start of the
        /// array will have empty values and the end of the array will
        /// have the value used to shift.</remarks>
        /// <param name="offset">How far to shift left.</param>
        /// <param name="vals">The array of values to shift.</param>
        public static void ShiftLeft(int offset, float[] vals)
        {
            // The tail of count..end repeats the last shifted value rather than going empty. An
            // offset of the array length or more makes count zero or negative and indexes out of
            // range.
            int count = vals.Length - offset;
            for (int j = 0; j < count; ++j)
                vals[j] = vals[j + offset];
            for (int j = count; j < vals.Length; ++j)
                vals[j] = vals[count - 1];
        }

        /// <summary>
        /// Shifts an array to the right by the specified offset.
        /// </summary>
        /// <remarks>To shift to the right means that the start of the
        /// array will have the first value used to shift and
        /// the end of the array will have empty values.</remarks>
        /// <param name="offset">How far to shift right.</param>
        /// <param name="vals">The array of values to shift.</param>
        public static void ShiftRight(int offset, float[] vals)
        {
            // The head is padded by repeating the first shifted value. first is capped so it stays
            // a valid index.
            var first = Math.Min(offset, vals.Length - 1);
            for (int j = vals.Length - 1; j >= offset; --j)
                vals[j] = vals[j - offset];
            for (int j = 0; j < first; ++j)
                vals[j] = vals[first];
        }
        #endregion

        #endregion

        #region Fast Predictive Helper Functions
        /// <summary>
        /// Copies an array into a two dimensional array at the specified index.
        /// </summary>
        /// <param name="source">The array to copy.</param>
        /// <param name="dest">The destination array.</param>
        /// <param name="destIndex">The second dimension index in the destination array.</param>
        public static void CopyArray(float[] source, float[,] dest, int destIndex)
        {
            for (int i = 0; i < source.Length; i++)
                dest[i, destIndex] = source[i];
        }

        /// <summary>
        /// Sets a row in a 2 dims array to zero
        /// </summary>
        /// <param name="source">The array to set</param>
        /// <param name="sourceIndex">The row index to set</param>
        public static void ZeroArray(float[,] source, int sourceIndex)
        {
            for (int i = 0; i < (source.GetLength(0)); i++)
                source[i, sourceIndex] = 0;
        }

        /// <summary>
        /// Copies a lagged array into a two dimensional array at the specified index.
        /// </summary>
        /// <param name="source">The array to copy.</param>
        /// <param name="dest">The destination array.</param>
        /// <param name="destIndex">The second dimension index in the destination array.</param>
        /// <param name="lag">The number of periods to lag by.</param>
        public static void CopyLaggedArray(float[] source, float[,] dest, int destIndex, int lag)
        {
            // The loop copies from the end downward. Lag moves values forward in time, so row i
            // holds source[i - lag].
            for (int i = (source.Length - 1); i >= lag; i--)
                dest[i, destIndex] = source[i - lag];
            for (int i = 0; i < lag; i++)
                // some indicators return array with all empty values
                // causing to set the dest value as empty
                // as that causes problems and fast math
                // doesn't care about empty values, also
                // have to check for the length of the array
                // as some arrays return back a 0 length array
                if (i < source.Length)
                    dest[i, destIndex] = source[0];
        }

        /// <summary>
        /// Copies a two dimension array at the specified index into another two dimensional array.
        /// </summary>
        /// <param name="source">The array to copy from.</param>
        /// <param name="sourceIndex">The index to copy the values from.</param>
        /// <param name="dest">The destination array.</param>
        /// <param name="destIndex">The index to copy the values to.</param>
        public static void CopyArray(float[,] source, int sourceIndex, float[,] dest, int destIndex)
        {
            for (int i = 0; i < source.GetLength(0); i++)
                dest[i, destIndex] = source[i, sourceIndex];
        }

        /// <summary>
        /// Copies an array of floats into a 2 dims array
        /// at the expressionNum offset (adjusted for LaggedInputCount)
        /// </summary>
        /// <param name="source">The values to copy</param>
        /// <param name="dest">The destination array</param>
        /// <param name="expressionNum">The column index to place results in, adjusted by 
        /// the number of LaggedInput columns.</param>
        /// <param name="laggedInputCount">The number of Lagged Inputs to add.</param>
        public static void ReplaceLagArrays(float[] source, float[,] dest,
                                            int expressionNum, int laggedInputCount)
        {
            // Each expression owns laggedInputCount adjacent columns. For example, expression 2
            // with 3 lags fills columns 6, 7 and 8 with lags 0, 1 and 2.
            int output = expressionNum * laggedInputCount;
            for (int lag = 0; lag < laggedInputCount; lag++)
            {
                CopyLaggedArray(source, dest, output + lag, lag);
            }
        }

        /// <summary>
        /// Shifts an array to the left or right by the specified offset.
        /// </summary>
        /// <remarks>To shift to the left means that the start of the
        /// array will have empty values and the end of the array will
        /// have the value used to shift. 
        /// To shift to the right means that the start of the
        /// array will have the first value used to shift and
        /// the end of the array will have empty values.</remarks>
        /// <param name="offset">How far to shift.</param>
        /// <param name="vals">The array of values to shift.</param>
        public static void ShiftByOffset(int offset, float[] vals)
        {
            if (offset == 0) return;
            // Positive offsets shift left and negative offsets shift right by their magnitude.
            if (offset > 0)
            {
                ShiftLeft(offset, vals);
            }
            else
            {
                ShiftRight(-offset, vals);
            }
        }

        /// <summary>
        /// Shift All values in the array
        /// </summary>
        /// <remarks>To shift to the left means that the start of the
        /// array will have empty values and the end of the array will
        /// have the value used to shift. 
        /// To shift to the right means that the start of the
        /// array will have the first value used to shift and
        /// the end of the array will have empty values.</remarks>
        /// <param name="offset">How far to shift</param>
        /// <param name="values">The arrays of values to shift.</param>
        public static void ShiftByOffsetAll(int offset, float[][] values)
        {
            foreach (float[] arrf in values)
            {
                if (arrf != null) ShiftByOffset(offset, arrf);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Checks if a float is near zero
        /// </summary>
        public static bool IsNearZero(float value)
        {
            return Math.Abs(value) <= NEARLY_ZERO;
        }

        /// <summary>
        /// Checks if two floats equal enough via minor rounding issues.
        /// </summary>
        public static bool AreCloseEnough(float x1, float x2)
        {
            return (IsNearZero(x1 - x2));
        }

        /// <summary>
        /// Calculate rate of change over an array.
        /// </summary>
        /// <param name="values">Array to calculate</param>
        /// <param name="periods">Rate of change periods</param>
        /// <returns>Float array of values</returns>
        public static float[] CalculateRateOfChange(float[] values, int periods = 1)
        {
            if (values == null) return null;

            // Results start as NaN so the first periods entries, which have no earlier value, read
            // as undefined.
            float[] rates = ValueHelper.AsArray<float>(float.NaN, values.Length);

            for (int i = periods; i < values.Length; i++)
            {
                float prevX = values[i - periods];
                float currentX = values[i];
                rates[i] = CalculateRateOfChange(prevX, currentX);
            }

            return rates;
        }

        /// <summary>
        /// Calculate rate of change two floats.
        /// </summary>
        /// <param name="x2">Number we are measuring the change to</param>
        /// <param name="x1">Number we are measuring the change from</param>
        /// <returns>The rate of change</returns>
        public static float CalculateRateOfChange(float x1, float x2)
        {
            if (float.IsNaN(x1) || float.IsNaN(x2)) return float.NaN;

            // rate of change between two terms will be undefined if the first term is zero
            // so we return an infinity with the sign of x2, or zero if x2 is within tolerance too
            if (IsNearZero(x1))
            {
                if (!IsNearZero(x2))
                {
                    return Math.Sign(x2) > 0 ? float.PositiveInfinity : float.NegativeInfinity;
                }
                return 0.0f;
            }

            // Dividing by |x1| keeps the sign of the change correct when the starting value is
            // negative. For example, -2 to -1 gives +0.5.
            return (x2 - x1) / Math.Abs(x1);
        }
    }
}
