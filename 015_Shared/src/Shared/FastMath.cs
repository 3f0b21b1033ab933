/*
 * Turns a series of bars into per-bar indicator arrays, and estimates how many bars of history a
 * formula or parameter set needs. ComputeFormulaValues parses a formula with
 * FastMathHelper.ParseFormula and runs Evaluate on the main function. When the parse also returns
 * a second function, that series is subtracted from the first one. Evaluate either copies a bar
 * field or picks a private calculator by function name; most calculators size their output with
 * GetValues, so leading entries without enough history are NaN. The lookback and day-count methods
 * match the same function names to turn parameter values into a count of bars to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace Shared
{
    public static class FastMath
    {
        // time frame for reporting
        public static int NumberPredictions = 6;
        /// <summary>
        /// These are public mutable statics, so any assignment changes the value for every caller
        /// in the process.
        /// </summary>
        public static int RSLookbackPeriods = 30;
        public static int LookbackPeriods = 30;
        /// <summary>
        /// Expression-bodied, so unlike the fields above it always yields 200 and cannot be
        /// reassigned.
        /// </summary>
        public static int DisplayPeriods => 200;

        /// <summary>
        /// Tries the formula-specific rule first and falls back to the largest generic period
        /// parameter. The result is null only when neither produces a value.
        /// </summary>
        public static int? GetLookbackPeriods(string function, Dictionary<string, string> parameterValues)
        {
            return GetFormulaLookbackPeriods(function, parameterValues) ?? GetMaxParameterPeriods(parameterValues);
        }

        /// <summary>
        /// Returns null for any function name not listed, or when its required parameter is missing
        /// or not an integer. GetLookbackPeriods then falls back to the generic parameters.
        /// </summary>
        public static int? GetFormulaLookbackPeriods(string formula, Dictionary<string, string> parameterValues)
        {
            var (function, p, _, _) = FastMathHelper.ParseFormula(formula);
            switch (function)
            {
                case "MACD":
                    {
                        // For LongPeriods = 26 the result is (int)(2.5 * 27 + 0.5) = 68. The + 0.5
                        // before truncation rounds halves up.
                        var longPeriods = GetParameterIntValue(parameterValues, "LongPeriods");
                        if (longPeriods == null)
                            return null;

                        // use an exponential moving average so you want to look at a bit more data to get an accurate calculation
                        return (int)(2.5f * (longPeriods.Value + 1) + 0.5);
                    }

                case "SOLRIFEN":
                    {
                        var periods = GetParameterIntValue(parameterValues, "Periods");
                        if (periods == null)
                            return null;

                        // use an exponential moving average so you want to look at a bit more data to get an accurate calculation
                        return (int)(2.5f * (periods.Value + 1) + 0.5);
                    }

                case "MovAvg":
                    {
                        var periods = GetParameterIntValue(parameterValues, "Periods");
                        if (periods == null)
                            return null;

                        // Only the exponential type gets the 2.5x allowance. Every other type
                        // returns Periods unchanged.
                        var movingAverageType = FastMathHelper.StringToMovingAverageType(p[2]);
                        if (movingAverageType == MovingAverageType.Exponential)
                            return (int)(2.5f * (periods.Value + 1) + 0.5);

                        return periods;
                    }

                case "LW_COTProxy":
                    {
                        // need 100 days of history to calcualte lagwinter...then you need Periods more to calculate you formula
                        var lagwinterDays = 100;
                        var periods = GetParameterIntValue(parameterValues, "Periods");
                        if (periods == null)
                            return null;

                        // For Periods = 20 the lookback is 120 bars.
                        return periods + lagwinterDays;
                    }

                case "SectorFlowRS":
                case "SectorFlowMom":
                    {
                        var periods = GetParameterIntValue(parameterValues, "Periods");
                        if (periods == null)
                            return null;

                        // use an exponential moving average so you want to look at a bit more data to get an accurate calculation
                        return (int)(2.5f * (periods.Value + 1) + 0.5);
                    }

                case "PriceGainCmp":
                case "HighLow52":
                    {
                        var periods = GetParameterIntValue(parameterValues, "Periods");
                        if (periods == null)
                            return null;

                        // Multiplied by 7, so Periods = 52 asks for 364 bars.
                        return periods * 7;
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Null when no LookAhead key exists.
        /// </summary>
        public static int? GetLookAheadPeriods(Dictionary<string, string> parameterValues)
        {
            return GetMaxParameter(parameterValues, "LookAhead");
        }

        private static int? GetMaxParameterPeriods(Dictionary<string, string> parameterValues)
        {
            // Any of these keys that is present competes. For Periods = 14 and LongPeriods = 26
            // the result is 26.
            return GetMaxParameter(parameterValues, "Periods", "ShortPeriods", "LongPeriods", "MediumPeriods", "TriggerPeriods", "DPeriods", "KPeriods", "Value");
        }

        private static int? GetMaxParameter(Dictionary<string, string> parameterValues, params string[] paramNames)
        {
            // int.MinValue is the marker for "no matching key", mapped to null below. Unlike
            // GetParameterIntValue, Convert.ToInt32 throws on a non-numeric value instead of
            // returning null.
            var nDays = parameterValues.Where(param => param.Key.IsSame(paramNames)).Select(param => Convert.ToInt32(param.Value)).MaxOrDefault(n => n, int.MinValue);
            return nDays != int.MinValue ? nDays : (int?)null;
        }

        private static int? GetParameterIntValue(Dictionary<string, string> values, string name)
        {
            // A missing key and unparsable text both give null, so callers never see an exception
            // from here.
            if (!values.TryGetValue(name, out var value))
                return null;

            if (!int.TryParse(value, out var intValue))
                return null;

            return intValue;
        }

        public static float[][] ComputeFormulaValues(IList<IBar> bars, string formula)
        {
            // The third and fourth parts of the parse are the optional second function and its own
            // parameter array.
            var (function, p, ex, negativeParameters) = FastMathHelper.ParseFormula(formula);

            var values = Evaluate(bars, function, p);

            // some functions have a second function just to get the value for them
            if (ex != null)
            {
                // this is a second function that we need to compute the value for, to get the actual value for the first part of the equation 
                // equation = x-exValue
                var exValues = Evaluate(bars, ex, negativeParameters);
                // Subtraction happens in place on the first output row for bars.Count entries. A
                // NaN in either series carries through to the result.
                for (var i = 0; i < bars.Count; i++)
                {
                    values[0][i] -= exValues[0][i];
                }
            }

            return values;
        }

        /// <summary>
        /// Combines the needs of the main part and the optional second part into one positive count
        /// of bars.
        /// </summary>
        public static int GetNumberOfDaysNeededToCalculateFormula(string formula)
        {
            try
            {
                var (function, p, ex, negativeParameters) = FastMathHelper.ParseFormula(formula);

                // A negative value here means a look-back bar offset. A positive value means
                // history consumed by a calculation.
                var nDays = GetDaysNeededForPart(function, p);

                // A blank second part counts as 0, whose sign differs from any non-zero first
                // part, so the first part's size is returned alone.
                var secondNDays = ex.IsBlank() ? 0 : GetDaysNeededForPart(ex, negativeParameters);

                // if they are the same signed take the highest, if they are offsetting, add the 2
                return Math.Sign(nDays) != Math.Sign(secondNDays) ? Math.Abs(nDays) + Math.Abs(secondNDays) : Math.Max(Math.Abs(nDays), Math.Abs(secondNDays));
            }
            catch (Exception e)
            {
                // Rethrows with the formula text in the message and the original exception kept as
                // the inner one.
                throw new Exception("formula: " + formula, e);
            }
        }

        /// <summary>
        /// p[0] is always read as the part's bar offset, so every formula part must supply it.
        /// </summary>
        private static int GetDaysNeededForPart(string function, string[] p)
        {
            var offset = Convert.ToInt32(p[0]);

            // if its just a bar offset (-5:O) you need the number times for all of them
            if (BarHelper.GetBarField(function) != BarField.None)
            {
                if (offset < 0)
                {
                    // A negative offset is returned signed, so the caller can tell a look-back
                    // offset from calculation history. -5 stays -5.
                    return offset;
                }

                // A forward or zero offset still needs the current bar: offset 3 gives 4.
                return offset + 1;
            }

            int nDays;
            switch (function)
            {
                case "Base":
                    // we need n+2 days to calculate the base, n is the highest value
                    return 2 + Math.Abs(offset);
                case "MaDiff":
                    var offset1 = Convert.ToInt32(p[2]);
                    var offset2 = Convert.ToInt32(p[4]);
                    var periods = Convert.ToInt32(p[5]);
                    var movingAverageType = FastMathHelper.StringToMovingAverageType(p[6]);

                    if (movingAverageType == MovingAverageType.Simple)
                    {
                        nDays = periods;
                    }
                    else
                    {
                        // Offsets -1 and -4 with 10 exponential periods give (int)27.5 = 27, plus
                        // 4 = 31. With the simple type it would be 14.
                        nDays = (int)(2.5 * (periods + 1));
                    }

                    // The larger of the two offsets is added, since both fields are read before
                    // averaging.
                    return Math.Max(Math.Abs(offset1), Math.Abs(offset2)) + nDays;

                case "MovAvg":
                    var movingAverageType1 = FastMathHelper.StringToMovingAverageType(p[3]);
                    var periods1 = Convert.ToInt32(p[2]);

                    switch(movingAverageType1)
                    {
                        case MovingAverageType.Simple:
                            // 20 simple periods at offset -1 need 21 bars.
                            return periods1 + Math.Abs(offset);
                        case MovingAverageType.Exponential:
                            return (int)(2.5 * (periods1 + 1)) + Math.Abs(offset);
                        default:
                            // Any other moving-average type is rejected here, although Evaluate
                            // may still accept it.
                            throw new ArgumentException("Unexpected moving average type " + p[3]);
                    }

                default:
                    // Only Base, MaDiff, MovAvg and plain bar fields have a day rule. Other
                    // functions Evaluate knows make this method throw.
                    throw new ArgumentException("Unknown function for prediction expression: " + function);
            }
        }

        /// <summary>
        /// Returns four rows, of which only row 0 is filled here. The other rows stay null unless
        /// the offset helper fills them.
        /// </summary>
        private static float[][] Evaluate(IList<IBar> bars, string function, string[] p)
        {
            var values = new float[4][];
            var offset = Convert.ToInt32(p[0]);

            // if its just a bar, just get the value from the bar instead of a calc
            var barField = BarHelper.GetBarField(function);
            // A plain bar field skips the calculators and is shifted with ShiftByOffset on the
            // single row. Calculated values use ShiftByOffsetAll.
            if (barField != BarField.None)
            {
                values[0] = BarFieldToArray(bars, barField);
                FastMathHelper.ShiftByOffset(offset, values[0]);
                return values;
            }

            float[] functionValues;
            switch (function)
            {
                case "ARIMA":
                    // Parameters are read by position: p[1] field, p[2] periods, p[3] window, p[4]
                    // moving-average type.
                    functionValues = ARIMA(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]), Convert.ToInt32(p[3]), FastMathHelper.StringToMovingAverageType(p[4]));
                    break;

                case "AutoRegression":
                    functionValues = AutoRegression(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]));
                    break;

                case "AvgTrueRange":
                    functionValues = AverageTrueRange(bars, Convert.ToInt32(p[1]));
                    break;

                case "Base":
                    functionValues = Base(bars, BarHelper.GetBarField(p[1]));
                    break;

                case "Difference":
                    functionValues = Difference(bars, BarHelper.GetBarField(p[1]), BarHelper.GetBarField(p[2]));
                    break;

                case "MaDiff":
                    // p[2] and p[4] are the bar offsets of the two fields, p[5] the averaging
                    // periods and p[6] the type, matching GetDaysNeededForPart.
                    functionValues = MaDiff(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]), BarHelper.GetBarField(p[3]), Convert.ToInt32(p[4]), Convert.ToInt32(p[5]), FastMathHelper.StringToMovingAverageType(p[6]));
                    break;

                case "MovAvg":
                    functionValues = MovingAverage(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]), FastMathHelper.StringToMovingAverageType(p[3]));
                    break;

                case "VolPrcAvg":
                    functionValues = VolumePrcAvg(bars, Convert.ToInt32(p[1]));
                    break;

                case "Regression":
                    functionValues = Regression(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]));
                    break;

                case "Strength":
                    functionValues = Strength(bars);
                    break;

                case "Volatility":
                    functionValues = Volatility(bars, BarHelper.GetBarField(p[1]), Convert.ToInt32(p[2]));
                    break;

                default:
                    // Unknown names throw, and so does a too-short parameter array, through its
                    // index access.
                    throw new ArgumentException("Unknown function: " + function);
            }

            values[0] = functionValues;
            FastMathHelper.ShiftByOffsetAll(offset, values);
            return values;
        }

        /// <summary>
        /// Gives each bar's volume as a percent above or below the trailing average. With an
        /// average of 1000 and volume 1500 the value is 50.00. The first periods entries are NaN,
        /// and all of them when bars hold fewer than periods bars.
        /// </summary>
        private static float[] VolumePrcAvg(IList<IBar> bars, int periods)
        {
            // Returns null, not an array, when there are no bars or periods is 1 or less. Callers
            // of Evaluate then get a null row 0.
            if (bars.IsNone() || periods <= 1)
            {
                return null;
            }

            var values = new float[bars.Count];
            float sum = 0;
            // Primes the running sum with the first periods volumes. Those entries have no full
            // window and are marked NaN.
            for (var index = 0; index < periods && index < bars.Count; index++)
            {
                sum += bars[index].Volume;
                values[index] = float.NaN;
            }

            for (var index = periods; index < bars.Count; index++)
            {
                // Adds the current bar and drops the oldest one, so the sum covers index-periods+1
                // through index. With periods 3 at index 3 it holds v1+v2+v3.
                sum += bars[index].Volume - bars[index - periods].Volume;
                var average = sum / periods;
                values[index] = (float)Math.Round(100 * (bars[index].Volume - average) / average, 2);
            }
            return values;
        }

        /// <summary>
        /// Allocates one output slot per bar and pre-marks the entries that lack history. It
        /// returns false when the caller should stop and return the array as it stands.
        /// </summary>
        private static bool GetValues(IList<IBar> bars, int periods, out float[] values)
        {
            // if we don't have enough data, mark the values as NaN
            if (periods < 1)
            {
                // Periods below 1 give an empty array, not one sized to the bars.
                values = new float[0];
                return false;
            }

            values = new float[bars.Count];

            if (bars.Count < periods)
            {
                for (var index = 0; index < bars.Count; index++)
                {
                    values[index] = float.NaN;
                }

                // Fewer bars than periods: every entry is NaN and no calculation runs.
                return false;
            }

            // With periods 3, entries 0 and 1 are NaN. Later entries start at 0 and are filled by
            // the caller.
            for (var index = 0; index < periods - 1; index++)
            {
                values[index] = float.NaN;
            }
            return true;
        }

        private static float[] BarFieldToArray(IList<IBar> bars, BarField barfield)
        {
            // With periods 1 nothing is pre-marked, so this returns early only when bars is empty.
            if (!GetValues(bars, 1, out var values))
                return values;

            for (var index = 0; index < bars.Count; index++)
            {
                var bar = bars[index];
                values[index] = bar[barfield];
            }

            return values;
        }

        private static float[] Difference(IList<IBar> bars, BarField barfield1, BarField barfield2)
        {
            if (!GetValues(bars, 1, out var values))
                return values;

            for (var index = 0; index < bars.Count; index++)
            {
                var bar = bars[index];
                values[index] = bar[barfield1] - bar[barfield2];
            }
            return values;
        }

        private static float[] MaDiff(IList<IBar> bars, BarField barfield1, int offset1, BarField barfield2, int offset2, int periods, MovingAverageType movingAverageType)
        {
            // Does not go through GetValues; averaging is left to FastMathHelper.MovingAverage on
            // the raw differences.
            var values = new float[bars.Count];

            for (var index = 0; index < bars.Count; index++)
            {
                // Negative offsets look back. A bar that would fall before the first one gives NaN
                // for that entry instead of an index error.
                if (index + offset1 < 0 || index + offset2 < 0)
                {
                    values[index] = float.NaN;
                }
                else
                {
                    values[index] = bars[index + offset1][barfield1] - bars[index + offset2][barfield2];
                }
            }

            return FastMathHelper.MovingAverage(values, periods, movingAverageType);
        }

        /// <summary>
        /// Fits autoregressive coefficients of the given degree on the range values ending at
        /// index, and returns their mean. The window is centred on that mean before fitting.
        /// </summary>
        private static double AutoRegression(int index, IList<IBar> bars, BarField barfield, int range, int algType, int degree, out double[] coefficients)
        {
            var window = new double[range];
            double average = 0;
            var j = 0;

            for (var k = index - range + 1; k <= index; k++)
            {
                var bar = bars[k];
                window[j] = bar[barfield];

                // j advances only for non-NaN values, so a NaN slot is overwritten by the next
                // value read.
                if (!double.IsNaN(window[j]))
                {
                    average += window[j++];
                }
            }

            // Divides by the full range, not by the count of non-NaN values.
            average /= range;
            for (var k = 0; k < range; k++)
            {
                window[k] -= average;
            }

            coefficients = new double[degree];
            if (algType == 1)
            {
                // Maximum Entropy Spectral Analysis
                FastMathHelper.ARMaxEntropy(window, range, degree, coefficients);
            }
            else if (algType == 2)
            {
                // Least Squares Spectral Analysis
                FastMathHelper.ARLeastSquare(window, range, degree, coefficients);
            }
            else
            {
                // Only algType 1 and 2 are accepted. The coefficients array is already allocated
                // when this throws.
                throw new ArgumentException("algType");
            }

            return average;
        }

        /// <summary>
        /// Fits a least-squares line over the last periods values with x = 1..periods, and returns
        /// either the fitted value at the last point or the rSquared figure below.
        /// </summary>
        private static float Regression(int index, IList<IBar> bars, BarField barfield, int periods, bool returnRSquared)
        {
            double xy = 0;
            double x = 0;
            double xMul2 = 0;
            double sqrY = 0;
            double y = 0;
            var n = 1;

            // For periods 3 and values 10, 12, 14: x sums to 6, y to 36 and xy to 76.
            for (var i = index - (periods - 1); i <= index; i++)
            {
                var locY = bars[i][barfield];
                var locX = n++;
                x += locX;
                y += locY;
                xMul2 += locX * locX;
                sqrY += locY * locY;
                xy += locY * locX;
            }

            // Continuing that example: covariance = 76 - 72 = 4 and varianceX = 14 - 12 = 2, so
            // the slope is 2.
            var covariance = xy - (x * y / periods);
            var varianceX = xMul2 - (x * x / periods);
            var varianceY = sqrY - (y * y / periods);

            // varianceX is 0 only when all x are equal, that is periods = 1. In that case the
            // result is 0.
            if (varianceX == 0)
                return 0;

            var slope = covariance / varianceX;
            // The mean of x is (periods + 1) / 2, so the example gives 12 - 2 * 2 = 8.
            var intercept = (y / periods) - (slope * (periods + 1) / 2.0);

            // The value of the line at x = periods: 2 * 3 + 8 = 14, the last value of the example.
            var regression = (float)((slope * periods) + intercept);
            float rSquared = 0;
            if (varianceX * varianceY != 0)
            {
                rSquared = (float)(((covariance * covariance) / varianceX) * varianceY);
            }

            if (returnRSquared) return rSquared;

            return regression;
        }

        private static float[] ARIMA(IList<IBar> bars, BarField barfield, int periods, int range, MovingAverageType movingAverageType)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            var average = MovingAverage(bars, barfield, periods, movingAverageType);
            // Starts once two earlier averages exist for the first point of the window. Indices
            // before it keep what GetValues left.
            for (var index = 2 + range - 1; index < bars.Count; index++)
            {
                float change = 0;
                float sumPreviousChange = 0;
                float sumChange = 0;
                float sumProduct = 0;
                float sumPreviousChangeSquared = 0;

                // Regresses each change of the moving average on the change before it across the
                // window. Triples with any NaN are skipped.
                for (var i = index - range + 1; i <= index; i++)
                {
                    var current = average[i];
                    var previous = average[i - 1];
                    var beforePrevious = average[i - 2];

                    if (float.IsNaN(current) || float.IsNaN(previous) || float.IsNaN(beforePrevious))
                        continue;

                    var previousChange = previous - beforePrevious;
                    // After the loop, change holds the last non-NaN change in the window, used
                    // below as the input to the prediction.
                    change = current - previous;
                    sumPreviousChange += previousChange;
                    sumChange += change;
                    sumProduct += previousChange * change;
                    sumPreviousChangeSquared += previousChange * previousChange;
                }

                float count = range;
                var denominator = (count * sumPreviousChangeSquared) - (sumPreviousChange * sumPreviousChange);

                // A zero denominator leaves the entry as GetValues set it: NaN in the first
                // periods-1 slots, otherwise 0.
                if (denominator != 0)
                {
                    var slope = ((count * sumProduct) - (sumPreviousChange * sumChange)) / denominator;
                    var intercept = ((sumPreviousChangeSquared * sumChange) - (sumPreviousChange * sumProduct)) / denominator;
                    // Predicts the next change of the average from the latest one.
                    values[index] = intercept + (slope * change);
                }
            }
            return values;
        }

        private static float[] AutoRegression(IList<IBar> bars, BarField barfield, int periods)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            // Fixed model degree of 3, passed as algType 1 (maximum entropy) to the per-index fit.
            var range = 3;
            for (var index = periods - 1; index < bars.Count; index++)
            {
                var average = (float)AutoRegression(index, bars, barfield, periods, 1, range, out var coefficients);
                var coefficientIndex = 0;
                var prediction = average;

                // Coefficient 0 pairs with the oldest of the last three bars. The prediction is
                // the mean plus the weighted, centred recent values.
                for (var i = index - range + 1; i <= index; i++)
                {
                    var locValue = bars[i][barfield];

                    locValue -= average;
                    locValue *= (float)coefficients[coefficientIndex++];
                    prediction += locValue;
                }

                values[index] = prediction;
            }
            return values;
        }

        public static float[] AverageTrueRange(IList<IBar> bars, int periods)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            // Starts at periods, not periods-1, because each true range also reads the bar before
            // it, and i-1 must not fall below 0.
            for (var index = periods; index < bars.Count; index++)
            {
                values[index] = AverageTrueRange(bars, index, periods);
            }

            return values;
        }

        /// <summary>
        /// Plain mean of the periods true ranges ending at index.
        /// </summary>
        private static float AverageTrueRange(IList<IBar> bars, int index, int periods)
        {
            float sum = 0;
            for (var i = index - periods + 1; i <= index; i++)
            {
                var bar = bars[i];
                var lastBar = bars[i - 1];
                var locTR = FastMathHelper.GetTrueRange(bar, lastBar);
                sum += locTR;
            }

            var average = sum / periods;
            return average;
        }

        public static float[] RunningMovingAverageTrueRange(IList<IBar> bars, int periods)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            // Starts at 1 because the first bar has no previous bar. Entry 0 keeps GetValues'
            // value before the running average is applied.
            for (var index = 1; index < bars.Count; index++)
            {
                var bar = bars[index];
                var lastBar = bars[index - 1];
                values[index] = FastMathHelper.GetTrueRange(bar, lastBar);
            }

            return FastMathHelper.RunningMovingAverage(values, periods);
        }

        private static float[] Volatility(IList<IBar> bars, BarField barfield, int periods)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            for (var index = periods - 1; index < bars.Count; index++)
            {
                // Only non-NaN values are copied in. Unfilled trailing slots stay 0 and are still
                // passed to ComputeStdDev.
                var locValues = new float[periods];
                var count = 0;

                for (var i = index - periods + 1; i <= index; i++)
                {
                    var value = bars[i][barfield];

                    if (!float.IsNaN(value))
                    {
                        locValues[count++] = value;
                    }
                }

                var (variance, stdDev, avg, avgDev) = Statistical.ComputeStdDev(locValues);

                if (variance != 0)
                {
                    // Standard deviation divided by variance: stdDev 2 with variance 4 gives 0.5.
                    // Zero variance gives 0 instead of dividing.
                    values[index] = stdDev / variance;
                }
                else
                {
                    values[index] = 0;
                }
            }
            return values;
        }

        private static float[] Base(IList<IBar> bars, BarField barfield)
        {
            if (!GetValues(bars, 2, out var values))
                return values;

            for (var index = 1; index < bars.Count; index++)
            {
                var bar = bars[index];
                var lastBar = bars[index - 1];

                var priorPeriodValue = lastBar[barfield];
                var currentValue = bar[barfield];
                var currentClose = bar.ClosePrice;

                // Weights the current field twice: prior 10, current 12, close 14 gives (10 + 12 +
                // 12 + 14) / 4 = 12.
                values[index] =
                    (priorPeriodValue +
                     currentValue +
                     currentValue +
                     currentClose) / 4;
            }

            return values;
        }

        public static float[] MovingAverage(IList<IBar> bars, BarField barfield, int periods, MovingAverageType movingAverageType)
        {
            // Only an empty bar list stops here. Leading NaNs for the averaging window are left to
            // FastMathHelper.MovingAverage.
            if (!GetValues(bars, 1, out var values))
                return values;

            for (var index = 0; index < bars.Count; index++)
            {
                values[index] = bars[index][barfield];
            }

            return FastMathHelper.MovingAverage(values, periods, movingAverageType);
        }

        private static float[] Regression(IList<IBar> bars, BarField barfield, int periods)
        {
            if (!GetValues(bars, periods, out var values))
                return values;

            // Each entry refits the line over its own trailing window, so cost grows with periods
            // times bar count.
            for (var index = periods - 1; index < bars.Count; index++)
            {
                values[index] = Regression(index, bars, barfield, periods, false);
            }
            return values;
        }

        private static float[] Strength(IList<IBar> bars)
        {
            if (!GetValues(bars, 3, out var values))
                return values;

            // Needs two bars on each side of index. The loop stops two bars short of the end, and
            // those last two are set to NaN below.
            for (var index = 4; index < bars.Count - 2; index++)
            {
                // Each pair of typical prices is divided by 3. Following 12 and 15 give 9,
                // preceding 9 and 9 give 6, so the value is 3.
                var following = (bars[index + 1].Typical + bars[index + 2].Typical) / 3f;
                var preceding = (bars[index - 1].Typical + bars[index - 2].Typical) / 3f;
                values[index] = following - preceding;
            }
            // The last two bars have no two following bars, so they are always NaN.
            values[bars.Count - 2] = float.NaN;
            values[bars.Count - 1] = float.NaN;
            return values;
        }
    }
}
