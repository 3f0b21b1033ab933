/*
 * Computes indicator series from bars, mixing each bar's actual field values with predicted
 * values. ComputeFormulaValues parses a formula text and passes the result to Evaluate.
 * ComputeCompoundFormulaValues passes its inputs to FastMathCompound.Evaluate instead. With
 * LastOnly set, both cut each output series down to its final element. The moving-average helpers
 * start from arrays sized by GetValues or filled from bar fields, then fold the predicted value
 * for the current bar into each window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Utility.Helpers;

namespace Shared
{
    public static partial class FastMathPredictive
    {
		#region Constants
		public const string ICHIMOKU_AI_CLOUD_INDICATOR_ID = "Ichimoku";
		public const string PITPRICE_FORMULA = "PITPrice";
		public const string HIGHLOW52_FORMULA = "HighLow52";
		public const string VERIFIED_SEASONAL_INDICATOR = "VerifiedSeasonal";

		public const string OBV_INDICATOR = "OBV";
		public const string OBV_ROC_INDICATOR = "OBVROC";
		#endregion

		/// <summary>
		/// Compute the value for a list of bars using the formula.
		/// </summary>
		/// <param name="bars">Bars for which to compute the value of the formula.</param>
		/// <param name="formula">Formula for computing the value.</param>
		/// <param name="constantValues">A dictionary of constant values to be used in the formula.</param>
		/// <returns>Computed value.</returns>
		public static float[][] ComputeFormulaValues(
			bool everydayTrading,
			IList<IBar> bars,
			IList<IBar> futureBars,
			string formula,
			IEnumerable<(string field, float value)> constantValues,
			CalcOptions options)
		{
			var (expression, vars, exprCall, exprVars) = FastMathHelper.ParseFormula(formula);
			float[][] res = Evaluate(everydayTrading, bars, futureBars, expression, vars, constantValues, options);
			// The null-conditional lets a null options object mean full series output.
			if (options?.LastOnly == true)
			{
				res = ConvertToLastOnly(res);
			}
			return res;
		}

		public static (float[][] outputs, object returnedData) ComputeCompoundFormulaValues(
			IList<IBar> bars,
			string[] children,
			string indicatorAbbreviation,
			string formula,
			float[][] inputs,
			Func<string, string> getParameterValue,
			CalcOptions options)
		{
			var (outputs, returnedData) = FastMathCompound.Evaluate(
				bars,
				children,
				formula,
				inputs,
				indicatorAbbreviation,
				getParameterValue,
				options);

			// Unlike ComputeFormulaValues, options is read here without a null check, so callers
			// must pass a non-null instance.
			if (options.LastOnly)
			{
				outputs = ConvertToLastOnly(outputs);
			}
			return (outputs, returnedData);
		}

		/// <summary>
		/// Each output row becomes a one-element array holding its last value; a row with no
		/// elements is left null in the result.
		/// </summary>
		public static float[][] ConvertToLastOnly(float[][] values)
		{
			float[][] ret = new float[values.GetLength(0)][];
			for (int i = 0; i < values.GetLength(0); i++)
			{
				if (values[i].IsAny())
				{
					ret[i] = new[] { values[i].Last() };
				}
			}
			return ret;
		}

		private static float ToSingle(string s)
		{
			return Convert.ToSingle(s, CultureInfo.InvariantCulture.NumberFormat);
		}

		private static int ToInt32(string s)
		{
			return Convert.ToInt32(s);
		}

		private static bool ParamToBool(string[] p, int idx)
		{
			return StringHelper.ToBoolean(p.ElementAtOrDefault(idx), false);
		}

		/// <summary>
		/// Gives the percent by which each bar's volume differs from the trailing average over
		/// periods bars, rounded to 2 decimals. Example: periods 3, volumes 10, 20, 30, 40 gives
		/// 100*(40-30)/30 = 33.33 at index 3. It returns null for no bars or periods of 1 or less.
		/// </summary>
		private static float[] VolumePrcAvg(IList<IBar> bars, int periods)
		{
			if (bars.IsNone() || periods <= 1) return null;

			var values = new float[bars.Count];
			float sum = 0.0f;

			// The first periods bars prime the running sum and stay NaN; with fewer bars than
			// periods every value stays NaN.
			for (int i = 0; i < periods && i < bars.Count; i++)
			{
				sum += bars[i].Volume;
				values[i] = float.NaN;
			}
			for (int i = periods; i < bars.Count; i++)
			{
				// Sliding the sum keeps the window at bars i-periods+1 through i.
				sum += bars[i].Volume - bars[i - periods].Volume;
				float average = sum / periods;
				values[i] = (float)Math.Round(100.0f * (bars[i].Volume - average) / average, 2);
			}
			return values;
		}

		/// <summary>
		/// Shifts a bar field by value percent of the predicted range PHigh-PLow, using the given
		/// operator; missing PHigh or PLow count as 0.
		/// </summary>
		private static void PAdjust(
			IList<IBar> bars,
			BarField barField,
			string @operator,
			int value,
			out float[] values, out float[] offset)
		{
			if (!GetValues(bars.Count, 1, out float[] ret))
			{
				values = ret;
				offset = ret;
				return;
			}
			for (int i = 0; i < bars.Count; i++)
			{
				IBar bar = bars[i];
				float adj = bar.PHigh.GetValueOrDefault() - bar.PLow.GetValueOrDefault();
				// Example: PHigh 110, PLow 100 and value 20 give adj = 10/100*20 = 2.
				adj = adj / 100 * value;
				switch (@operator)
				{
					case "+":
						ret[i] = bar[barField] + adj;
						break;
					case "-":
						ret[i] = bar[barField] - adj;
						break;
					case "*":
						ret[i] = bar[barField] * adj;
						break;
					case ":":
						ret[i] = bar[barField] / adj;
						break;
					// An unrecognised operator stops at the first bar, leaving the later slots at
					// 0 and values and offset pointing to the same array.
					default:
						values = ret;
						offset = ret;
						return;
				}
			}
			values = ret;
			// offset is a separate copy, run through ShiftRight by 1, with its first slot always
			// NaN.
			offset = ((float[])ret.Clone());
			if (offset.Length > 0)
			{
				if (offset.Length > 1)
				{
					FastMathHelper.ShiftRight(1, offset);
				}
				offset[0] = float.NaN;
			}
			return;
		}
		
		/// <summary>
		/// Allocates the output array and reports whether there is enough data. periods below 1
		/// gives an empty array and false. If count &lt; periods-1, every slot is NaN and the
		/// result is false. Otherwise the first periods-2 slots are NaN and the result is true.
		/// Example: periods 5 and count 10 give NaN at indices 0 through 2.
		/// </summary>
		internal static bool GetValues(int count, int periods, out float[] values)
		{
			if (periods < 1)
			{
				values = new float[0];
				return false;
			}
			else
			{
				values = new float[count];
				if (count < periods - 1)
				{
					for (int i = 0; i < count; i++)
					{
						values[i] = float.NaN;
					}
					return false;
				}
				for (int i = 0; i < periods - 2; i++)
				{
					values[i] = float.NaN;
				}
				return true;
			}
		}

		/// <summary>
		/// Picks the predictive average by type; any other type throws ArgumentException.
		/// </summary>
		private static float[] MovingAverage(float[] data, float[] pData, int periods, MovingAverageType movingAverageType)
		{
			switch (movingAverageType)
			{
				case MovingAverageType.DoubleExponential:
					return DoubleExponentialMovingAverage(data, pData, periods);
				case MovingAverageType.Exponential:
					return ExponentialMovingAverage(data, pData, periods);
				case MovingAverageType.Simple:
					return SimpleMovingAverage(data, pData, periods);
			}
			throw new ArgumentException("MovingAverageType");
		}  

		/// <summary>
		/// Double EMA is 2*EMA minus the EMA of that EMA. Only the inner EMA uses predicted values;
		/// the outer one is a plain FastMathHelper EMA.
		/// </summary>
		internal static float[] DoubleExponentialMovingAverage(float[] data, float[] pData, int periods)
		{
			float[] values = ExponentialMovingAverage(data, pData, periods);
			float[] ema = FastMathHelper.ExponentialMovingAverage(values, periods);
			float[] ret = new float[data.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = 2f * values[i] - ema[i];
			}
			return ret;
		}

		/// <summary>
		/// Each output is rebuilt from scratch. An EMA is seeded with data[start] and run over at
		/// most lookback earlier bars up to i, then stepped once more with pData[i]. Example:
		/// periods 9 gives lookback 25 and alpha 0.2, so i=30 starts at index 5. Slots before
		/// startIndex stay 0.
		/// </summary>
		internal static float[] ExponentialMovingAverage(float[] data, float[] pData, int periods, int startIndex = 0)
		{
			int lookback = (int)((periods + 1) * 2.5);
			float alpha = 2f / (periods + 1f);
			float[] values = new float[data.Length];
			for (int i = startIndex; i < data.Length; i++)
			{
				int start = i - lookback;
				if (start < startIndex)
				{
					start = startIndex;
				}
				float value = data[start];
				for (int j = start + 1; j <= i; j++)
				{
					value = FastMathHelper.AccumulateEMA(alpha, data[j], value);
				}
				value = FastMathHelper.AccumulateEMA(alpha, pData[i], value);
				values[i] = value;
			}
			return values;
		}

		/// <summary>
		/// Same per-index rebuild, ending with two predicted steps. The lookback is 2 shorter to
		/// leave room for them.
		/// </summary>
		internal static float[] ExponentialMovingAverage(float[] data, float[] pData1, float[] pData2, int periods)
		{
			int lookback = (int)((periods + 1) * 2.5) - 2;
			float alpha = 2f / (periods + 1f);
			float[] values = new float[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				int start = i - lookback;
				if (start < 0)
				{
					start = 0;
				}
				float value = data[start];
				for (int j = start + 1; j <= i; j++)
				{
					value = FastMathHelper.AccumulateEMA(alpha, data[j], value);
				}
				value = FastMathHelper.AccumulateEMA(alpha, pData1[i], value);
				value = FastMathHelper.AccumulateEMA(alpha, pData2[i], value);
				values[i] = value;
			}
			return values;
		}

		/// <summary>
		/// Three predicted steps end each value, and the lookback is cut by 3 to match.
		/// </summary>
		internal static float[] ExponentialMovingAverage(float[] data, float[] pData1, float[] pData2, float[] pData3, int periods)
		{
			int lookback = (int)((periods + 1) * 2.5) - 3;
			float alpha = 2f / (periods + 1f);
			float[] values = new float[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				int start = i - lookback;
				if (start < 0)
				{
					start = 0;
				}
				float value = data[start];
				for (int j = start + 1; j <= i; j++)
				{
					value = FastMathHelper.AccumulateEMA(alpha, data[j], value);
				}
				value = FastMathHelper.AccumulateEMA(alpha, pData1[i], value);
				value = FastMathHelper.AccumulateEMA(alpha, pData2[i], value);
				value = FastMathHelper.AccumulateEMA(alpha, pData3[i], value);
				values[i] = value;
			}
			return values;
		}

		/// <summary>
		/// For index i from periods-2 on, the average covers the periods-1 actual values ending at
		/// data[i] plus pData[i], divided by periods. The earlier indices hold a running mean of
		/// the actual values so far. Data shorter than periods-1 returns all zeros.
		/// </summary>
		internal static float[] SimpleMovingAverage(float[] data, float[] pData, int periods)
		{
			if (periods < 2)
			{
				throw new ArgumentException("FastMathPredictive.SMA: periods");
			}
			float[] values = new float[data.Length];
			if (data.Length < periods - 1)
			{
				return values;
			}
			float value = 0f;
			for (int i = 0; i < periods - 2; i++)
			{
				value += data[i];
				values[i] = value / (i + 1);
			}
			for (int i = periods - 2; i < values.Length; i++)
			{
				float windowSum = 0f;
				// Example: periods 3 and i=1 average data[0], data[1] and pData[1]. pData must be
				// at least as long as data.
				for (int j = i - periods + 2; j <= i + 1; j++)
				{
					if (j != i + 1)
					{
						windowSum += data[j];
					}
					else
					{
						windowSum += pData[j - 1];
					}
				}
				values[i] = windowSum / periods;
			}
			return values;
		}

		public static float[] BarFieldToArray(IList<IBar> bars, BarField barField)
		{
			if (!GetValues(bars.Count, 1, out float[] values))
			{
				return values;
			}
			for (int i = 0; i < bars.Count; i++)
			{
				values[i] = bars[i][barField];
			}
			return values;
		}

		public static float[] BarFieldToArray(IList<IBar> bars, string barFieldName)
		{
			var barField = BarHelper.GetBarField(barFieldName);
			// A BarField of 0 is taken to mean the name did not resolve, and null is returned.
			if (barField == 0) return null;
			return BarFieldToArray(bars, barField);
		}

		/// <summary>
		/// Writes barfield1 minus barfield2 for each bar into outdiffs.
		/// </summary>
		private static void DiffBarField(IList<IBar> bars, BarField barfield1, BarField barfield2, out float[] outdiffs)
		{
			if (!GetValues(bars.Count, 1, out float[] diffs))
			{
				outdiffs = diffs;
				return;
			}
			for (int i = 0; i < bars.Count; i++)
			{
				IBar bar = bars[i];
				diffs[i] = bar[barfield1] - bar[barfield2];
			}
			outdiffs = diffs;
			return;
		}

		/// <summary>
		/// Only price-like fields are allowed, and any other field throws. Empty bars return an
		/// empty array before the field is checked.
		/// </summary>
		internal static float[] MovingAverage(IList<IBar> bars, BarField barfield, int periods, MovingAverageType movingAverageType)
		{
			float[] fieldValues = new float[bars.Count];
			if (bars.Count == 0)
			{
				return fieldValues;
			}
			if (barfield == BarField.Open || barfield == BarField.High ||
				barfield == BarField.Low || barfield == BarField.Close ||
				barfield == BarField.Price || barfield == BarField.Pdo)
			{
				for (int i = 0; i < bars.Count; i++)
				{
					fieldValues[i] = bars[i][barfield];
				}
				return FastMathHelper.MovingAverage(fieldValues, periods, movingAverageType);
			}
			throw new Exception(barfield + " not supported in MovingAverage");
		}

		internal static float[] PMovingAverage(IList<IBar> bars, BarField barfield, int periods, MovingAverageType movingAverageType, CalcOptions options)
		{
			// UseActualValues skips predictions altogether.
			if (options.UseActualValues)
			{
				return FastMathPredictive.MovingAverage(bars, barfield, periods, movingAverageType);
			}
			float[] actualValues = new float[bars.Count];
			float[] predictedValues = new float[bars.Count];
			if (bars.Count == 0)
			{
				return actualValues;
			}
			if (barfield == BarField.Open || barfield == BarField.High ||
				barfield == BarField.Low || barfield == BarField.Close ||
				barfield == BarField.Price || barfield == BarField.Pdo)
			{
				for (int i = 0; i < bars.Count; i++)
				{
					actualValues[i] = bars[i][barfield];
					predictedValues[i] = bars[i].GetPredictedValue(barfield);
				}
				// The duration of the first bar decides for the whole list. A non-primary duration
				// averages actual values only, even though the predicted values were already read.
				if (false == BarHelper.IsPrimaryDuration(bars[0].Duration))
				{
					return FastMathHelper.MovingAverage(actualValues, periods, movingAverageType);
				}
				return FastMathPredictive.MovingAverage(actualValues, predictedValues, periods, movingAverageType);
			}
			throw new Exception(barfield + " not supported in MovingAverage");
		}
	}
}
