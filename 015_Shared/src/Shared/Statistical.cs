namespace Shared;

using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

public static class Statistical
{
    /// <summary>
    /// Apply a first order differencing filter, which is Xt - Xt-1, and put back into array
    /// which will make the data independent of trend.
    /// </summary>
    /// <param name="data">data to transform</param>
    public static void DifferencingFilter(float[] data)
    {
        // Common transform of time-series data: differencing of all but the first entry, applied in place.
        for (int i = data.Length - 1; i > 0; i--)
        {
            // Runs from the end backward so each subtraction still sees the original previous
            // value.
            data[i] -= data[i - 1];
        }

        // The first slot has no predecessor and copies the first difference; an array with one
        // element throws here.
        data[0] = data[1];
    }

    /// <summary>
    /// Compute the linear correlation of 2 arrays. This should be called only on
    /// scaled data, which will have a range of -1 to 1.
    /// </summary>
    /// <param name="data1">The first data set.</param>
    /// <param name="data2">The second data set.</param>
    /// <param name="count">the count.</param>
    /// <param name="skipLast">How many values to ignore from the end of the data.</param>
    /// <returns>the correlation as a float</returns>
    public static float ComputeCorrelation(float[] data1, float[] data2, int count, int skipLast = 0)
    {
        // count limits the window to the most recent count positions before skipLast. For
        // example, length 10 with count 5 uses indexes 9 to 5.
        if (data1.Length < 2)
        {
            throw new ArgumentException("Invalid data size");
        }

        if (data1.Length != data2.Length)
        {
            throw new ArgumentException("Array lengths must be the same");
        }

        double sumX = 0;
        double sumY = 0;
        double sumXy = 0;
        double sumSquaredX = 0;
        double sumSquaredY = 0;
        double x;
        double y;
        int n = 0;

        // look back over enough days to get the target amount of gain or loss
        // which tells the size of the data to consider when evaluating correlation
        int first = data1.Length - skipLast - 1;
        // The window is counted from first, so items skipped by skipLast do not count against
        // count.
        for (int i = first; i >= 0; i--)
        {
            if (first - i >= count)
            {
                break;
            }

            x = data1[i];
            y = data2[i];
            // NaN in either value makes the sum NaN, so the whole pair is skipped.
            if (!(double.IsNaN(x + y)))
            {
                sumX += x;
                sumY += y;
                sumXy += x * y;
                sumSquaredX += x * x;
                sumSquaredY += y * y;
                n++;
            }
        }

        double actual = n * sumXy - sumX * sumY;
        double estimated = Math.Sqrt((n * sumSquaredX - sumX * sumX) * (n * sumSquaredY - sumY * sumY));
        // A zero variance gives 0 instead of NaN.
        double result = estimated == 0 ? 0 : actual / estimated;

        if (double.IsNaN(result) || double.IsInfinity(result))
        {
            result = 0;
        }

        return (float)result;
    }

    /// <summary>
    /// computes the pearson correlation for multiple periods, and just returns new arrays for each period passed
    /// The function shares the begin calculation for periods to avoid duplicate calculations. The periods must be ordered in reverse, so smallest first
    /// </summary>
    /// <param name="data1">The first data set.</param>
    /// <param name="data2">The second data set.</param>
    /// <param name="periods">the correlation periods</param>
    /// <returns>list of correlations</returns>
    public static Dictionary<int, float> ComputeMultipleCorrelations(float[] data1, float[] data2, int[] periods)
    {
        if (periods.IsNone())
        {
            throw new ArgumentException("Empty periods list");
        }

        if (data1.Length < 2)
        {
            throw new ArgumentException("Invalid data size");
        }

        if (data1.Length != data2.Length)
        {
            throw new ArgumentException("Array lengths must be the same");
        }

        // Periods must be in ascending order; the result for each one is taken once count reaches
        // it during the backward walk.
        if (periods.Any(p => p <= 2))
        {
            throw new ArgumentException("Invalid period value");
        }

        if (periods.Any(p => p > data1.Length))
        {
            Log.Info("Not enough data for period");
            return null;
        }

        int first = data1.Length - 1;
        double sumX = 0;
        double sumY = 0;
        double sumXY = 0;
        double sumXSquared = 0;
        double sumYSquared = 0;

        var result = new Dictionary<int, float>();

        double x = 0;
        double y = 0;

        // the last iteration is the longest period
        // for the shared calculation to work we have to loop through the data in sequence from most recent to most distant, which is reverse order

        int count = 0;
        int periodIndex = 0;
        // The loop runs down to index 0, so a period as long as the data uses every element.
        for (int i = first; i >= 0; i--)
        {
            // count only goes up for pairs without NaN, so a period means that many valid pairs,
            // not that many positions.
            if (count == periods[periodIndex])
            {
                result[count] = (float)AsCorrelation();
                periodIndex++;
                if (periodIndex >= periods.Length)
                {
                    break;
                }
            }

            x = data1[i];
            y = data2[i];
            if (!double.IsNaN(x) && !double.IsNaN(y))
            {
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXSquared += x * x;
                sumYSquared += y * y;
                count++;
            }
        }

        // Periods not reached because of NaN gaps or the end of the data get the correlation of
        // everything that was accumulated.
        while (periodIndex < periods.Length)
        {
            result[periods[periodIndex++]] = (float)AsCorrelation();
        }

        return result;

        // calculate the correlation when we've accumulated what we need
        double AsCorrelation()
        {
            double actual = count * sumXY - sumX * sumY;
            double estimated = Math.Sqrt((count * sumXSquared - sumX * sumX) * (count * sumYSquared - sumY * sumY));
            double correlation = estimated == 0 ? 0 : actual / estimated;

            if (double.IsNaN(correlation) || double.IsInfinity(correlation))
            {
                correlation = 0;
            }

            return correlation;
        }
    }

    /// <summary>
    /// Find the correlation coefficient, i.e. r-squared, of differences of 2
    /// float arrays. Note: array inputs are of same size, so no need to test for this.
    /// </summary>
    /// <param name="data1Param">the first data set.</param>
    /// <param name="data2Param">the second data set.</param>
    /// <returns>coefficient rescaled from value of 0-1.</returns>
    public static float ComputeDiffCorrelation(float[] data1Param, float[] data2Param)
    {
        if (data1Param.Length < 2)
        {
            return 0;
        }

        if (data1Param.Length != data2Param.Length)
        {
            throw new ArgumentException("array lengths must be the same");
        }

        // DifferencingFilter works in place, so the inputs are cloned to keep the caller's arrays
        // as they were.
        var data1 = (float[])data1Param.Clone(); // clone to preserve input array
        DifferencingFilter(data1);

        var data2 = (float[])data2Param.Clone(); // clone to preserve input array
        DifferencingFilter(data2);

        // n starts as the full length and is then recounted below, so skipped NaN pairs do not
        // count toward n.
        var n = data2.Length;

        if (n <= 0)
        {
            return 0;
        }

        double sumX = 0;
        double sumY = 0;
        double sumXY = 0;
        double sumSquaredX = 0;
        double sumSquaredY = 0;

        n = 0;

        // accumulate the 5 sums, but skip pairs if one is missing data point, i.e. uses NAN.
        for (int i = 0; i < data2.Length; i++)
        {
            double x = data1[i];
            double y = data2[i];
            if (!(double.IsNaN(x) || double.IsNaN(y)))
            {
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumSquaredX += x * x;
                sumSquaredY += y * y;
                n++;
            }
        }

        double actual = n * sumXY - sumX * sumY;
        double estimated = (n * sumSquaredX - sumX * sumX) * (n * sumSquaredY - sumY * sumY);
        estimated = Math.Sqrt(estimated);
        double c = 0;

        if (estimated != 0)
        {
            // square correlation, so R^2
            c = Math.Pow(actual / estimated, 2);
        }

        if (double.IsNaN(c) || double.IsInfinity(c))
        {
            c = 0;
        }

        return (float)c;
    }

    /// <summary>
    /// compute correlation where inputs are shifted if lag is non-zero, and where output is accumulated using a selected range of each array.
    /// </summary>
    /// <param name="inputs">The input.</param>
    /// <param name="lag">The offset to positive new data, or to negative history.</param>
    /// <param name="outputs">The comparison outputs.</param>
    /// <param name="first">The beginning of the section of array to compare.</param>
    /// <param name="last">The end of the section of array to compare.</param>
    /// <returns>the coefficient as a double.</returns>
    public static double SpecialCorrelation(double[] inputs, int lag, double[] outputs, int first, int last)
    {
        if (inputs.Length != outputs.Length)
        {
            throw new ArgumentException("Unable to correlate arrays of different lengths.");
        }

        double sumX = 0;
        double sumY = 0;
        double sumXY = 0;
        double sumSquaredX = 0;
        double sumSquaredY = 0;
        int n = 0;

        // inputs[i + lag] must stay inside the array for every i from first up to last, not
        // including last.
        for (var i = first; i < last; i++)
        {
            double x = inputs[i + lag];
            double y = outputs[i];
            sumX += x;
            sumY += y;
            sumXY += x * y;
            sumSquaredX += x * x;
            sumSquaredY += y * y;
            n++;
        }

        double actual = n * sumXY - sumX * sumY;
        double estimated = (n * sumSquaredX - sumX * sumX) * (n * sumSquaredY - sumY * sumY);
        estimated = Math.Sqrt(estimated);
        double result = 0;

        if (estimated != 0)
        {
            // square correlation, so R^2
            result = Math.Pow(actual / estimated, 2);
        }

        if (double.IsNaN(result) || double.IsInfinity(result))
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// Compute the standard deviation of the data passed, which will return the deviation, along with the range of values.
    /// Since deviation is used to define a predict, the range of value is needed to enforce that predictions do not go
    /// beyond limits.
    /// </summary>
    /// <param name="data">An array of numbers for which to compute standard deviation.</param>
    /// <returns>The mean, deviation, minimum and maximum.</returns>
    public static (float Mean, float StdDev, float Min, float Max) ComputeStdDev(float[] data)
    {
        // Calculate the mathematical mean of the data.
        float mean = 0;
        // An empty input returns min as float.MaxValue and max as float.MinValue.
        float stdDev = 0;
        float min = float.MaxValue;
        float max = float.MinValue;

        if (data.Length == 0)
        {
            return (mean, stdDev, min, max);
        }

        for (int j = 0; j < data.Length; j++)
        {
            if (data[j] < min)
            {
                min = data[j];
            }

            if (data[j] > max)
            {
                max = data[j];
            }

            mean += data[j];
        }

        mean /= data.Length;

        // Calculate the standard deviation.
        for (int j = 0; j < data.Length; j++)
        {
            float deviation = data[j] - mean;
            stdDev += deviation * deviation;
        }

        // This is the population deviation, divided by n, while Stdev below divides by n-1.
        stdDev = (float)Math.Sqrt(stdDev / data.Length);

        if (float.IsNaN(stdDev) || float.IsInfinity(stdDev))
        {
            stdDev = 0;
        }

        return (mean, stdDev, min, max);
    }

    /// <summary>
    /// scaling tries to accommodate outlier values in the array. Values beyond two standard deviations either above or below will be cut off and reduced to values at the limits.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="scaleMin">The scale minimum.</param>
    /// <param name="scaleMax">The scale maximum.</param>
    public static void ScaleIndex(float[] data, float scaleMin, float scaleMax)
    {
        (float m, float sDev, var _, var _) = ComputeStdDev(data);
        // Values are clipped to the mean plus or minus two standard deviations before scaling.
        var upCut = m + 2.0f * sDev;
        var lowCut = m - 2.0f * sDev;

        int j;
        for (j = 0; j < data.Length; j++)
        {
            float v = data[j];

            // cut off any values exceeding two standard deviations
            v = Math.Max(v, lowCut);
            v = Math.Min(v, upCut);
            data[j] = v;
        }

        // Calc high and low values again
        float high = float.MaxValue;
        float low = float.MinValue;
        for (j = 0; j < data.Length; j++)
        {
            float datum = data[j];
            high = Math.Min(datum, high);
            low = Math.Max(datum, low);
        }

        var scaleMid = (scaleMax + scaleMin) / 2.0f;
        var highD = scaleMid - high;
        var lowD = low - scaleMid;

        // The range is made symmetric around the middle of the scale, so the output is centred on
        // the scale midpoint.
        var scaleDiff = Math.Max(Math.Abs(highD), Math.Abs(lowD));
        high = scaleMid + scaleDiff;
        low = scaleMid - scaleDiff;

        // perform the scaling
        for (j = 0; j < data.Length; j++)
        {
            // If all values are equal, high minus low is zero and this divides by zero.
            data[j] = scaleMin + ((data[j] - low) * (scaleMax - scaleMin) / (high - low));
        }
    }

    /// <summary>
    /// Perform standard ZScore scaling on an array, where each value is recalculated as the amount greater than or less than the mean, divided by the standard deviation for the whole set.
    /// </summary>
    /// <param name="data">An array of numbers.</param>
    public static void ScaleZScore(float[] data, float mean, float stdDev)
    {
        // A zero deviation leaves the data as it is rather than dividing by zero.
        if (stdDev == 0)
        {
            return;
        }

        for (int j = 0; j < data.Length; j++)
        {
            data[j] = (data[j] - mean) / stdDev;
        }
    }

    /// <summary>
    /// Reverse standard ZScore scaling on an array, where each value is recalculated from the mean and the standard deviation for the whole set.
    /// </summary>
    /// <param name="data">An array of numbers.</param>
    public static void UnscaleZScore(float[] data, float mean, float stdDev)
    {
        if (stdDev == 0)
        {
            return;
        }

        for (int j = 0; j < data.Length; j++)
        {
            data[j] = (data[j] * stdDev) + mean;
        }
    }

    /// <summary>
    /// Sigmoidal scaling transforms the data to a range of -1 to 1, using a new value derived by e ^ -((z - mean)/stdDev).
    /// </summary>
    /// <param name="data">An array of data.</param>
    public static void ScaleSigmoidal(float[] data, float mean, float stdDev)
    {
        if (stdDev == 0)
        {
            return;
        }

        for (int j = 0; j < data.Length; j++)
        {
            // The result is (1-e^-z)/(1+e^-z), which is tanh(z/2) and stays within -1 to 1.
            var exponent = -1.0f * ((data[j] - mean) / stdDev);
            var expReal = (float)Math.Pow(Math.E, exponent);
            if (float.IsNaN(expReal) || float.IsInfinity(expReal))
            {
                data[j] = 0;
            }
            else
            {
                if ((1.0f + expReal) == 0)
                {
                    data[j] = 0;
                }
                else
                {
                    // For example, z=0 gives 0 and z=2 gives about 0.76.
                    data[j] = (1.0f - expReal) / (1.0f + expReal);
                }
            }
        }
    }

    /// <summary>
    /// Given sigmoidal scaled data, which is in the range of -1 to 1, recalculate the actual values in the array using the mean and stdDev passed.
    /// </summary>
    /// <param name="data">an array of data to transform.</param>
    /// <param name="mean">the mean value for step 1.</param>
    /// <param name="stdDev">the standard deviation for step 1.</param>
    public static void UnscaleSigmoidal(float[] data, float mean, float stdDev)
    {
        if (stdDev == 0)
        {
            return;
        }

        for (int j = 0; j < data.Length; j++)
        {
            // A value of -1 maps to negative infinity, so it is set to 0 instead.
            if ((1.0f + data[j]) == 0)
            {
                data[j] = 0;
            }
            else
            {
                var facReal = (1.0f - data[j]) / (1.0f + data[j]);
                // This inverts the sigmoid as z = -ln((1-s)/(1+s)). A value of 1 gives ln 0, which
                // is infinite and caught below.
                facReal = mean - (stdDev * (float)Math.Log(facReal));
                if (float.IsNaN(facReal) || float.IsInfinity(facReal))
                {
                    data[j] = 0;
                }
                else
                {
                    data[j] = facReal;
                }
            }
        }
    }

    /// <summary>
    /// Performs the scale linear procedure.
    /// </summary>
    public static void ScaleLinear(float[] values, float min, float max)
    {
        if (min == max)
        {
            return;
        }

        for (int j = 0; j < values.Length; j++)
        {
            // This maps min to -1 and max to 1. For example, min 10 and max 20 take 15 to 0.
            values[j] = -1 + (2 * ((values[j] - min) / (max - min)));
        }
    }

    /// <summary>
    /// Perform a Linear unscaling procedure, which assumes the data has been scaled to be between -1 and 1
    /// then using the max min values passed, generates the original data.
    /// </summary>
    /// <param name="values">An array of numbers to rescale.</param>
    public static void UnScaleLinear(float[] values, float min, float max)
    {
        if (min == max)
        {
            return;
        }

        for (int j = 0; j < values.Length; j++)
        {
            // This is the inverse of ScaleLinear and must be given the same min and max.
            values[j] = min + ((values[j] + 1) / 2 * (max - min));
        }
    }

    /// <summary>
    /// Calculate the accuracy error.
    /// </summary>
    /// <param name="predicts">The predictions probabilities array.</param>
    /// <param name="actuals">The actuals array.</param>
    /// <param name="offset">The offset to the real data from zero</param>
    /// <returns>the accuracy and error around 100%.</returns>
    public static (float Accuracy, float Error) CalcAccuracyError(float[] predicts, float[,] actuals, int offset)
    {
        // The 2D Length counts every element, so actuals must have a single column for this to
        // match.
        if (actuals.Length != predicts.Length)
        {
            throw new ArgumentException("Lengths Mismatch");
        }

        float accuracy = -1;
        float error = -1;

        var columns = predicts.Length;

        // if we are not past the prediction offset, then just return empty values
        if (columns <= offset)
        {
            // Returns -1 for both values when nothing lies past the offset.
            return (accuracy, error);
        }

        int count = 0;
        float actualAccum = 0;
        float errorAccum = 0;

        for (int i = offset; i < columns; i++)
        {
            float predict = predicts[i];
            float actual = actuals[i, 0];

            // check sign for accuracy
            if ((predict > 0 && actual > 0) ||
                (predict < 0 && actual < 0) ||
                predict == actual)
            {
                // agreement
                count++;
            }

            errorAccum += Math.Abs(predict - actual);

            // for error, only consider true positive outcomes, i.e. assume change is an increase in price
            actualAccum += Math.Abs(actual);
        }

        accuracy = 100.0f * count / (columns - offset);

        if (actualAccum != 0)
        {
            // Error is the total absolute miss as a percentage of the total absolute actual. For
            // example, a miss of 1 on actuals totalling 4 gives 25.
            error = 100.0f * errorAccum / actualAccum;
        }

        return (accuracy, error);
    }

    /// <summary>
    /// compute the deviation in the errors arrays, for unscaled and scaled errors
    /// </summary>
    /// <param name="errors">array of errors, unscaled or scaled</param>
    /// <param name="stdDevError">unscaled standard deviation of errors</param>
    /// <param name="nStdDevError">scaled standard deviation of errors</param>
    public static void CalculateStdDevError(float[] errors, out float stdDevError, out float nStdDevError)
    {
        stdDevError = 0;
        nStdDevError = 0;

        if (errors.Length < 1)
        {
            return;
        }

        (var mean, stdDevError, var min, var max) = ComputeStdDev(errors);

        if (max != min)
        {
            // The deviation divided by the data range gives a scale-free spread.
            nStdDevError = stdDevError / (max - min);
        }
    }

    /// <summary>
    /// Calculate the standard deviation for the array values passed
    /// </summary>
    /// <param name="values">array of data</param>
    /// <returns>standard deviation</returns>
    public static float Stdev(float[] values)
    {
        var avg = values.Average();

        // This is the sample deviation with n-1; one element divides by zero.
        return (float)Math.Sqrt(values.Select(v => (v - avg) * (v - avg)).Sum() / (values.Count() - 1));
    }
}
