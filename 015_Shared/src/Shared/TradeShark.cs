/*
 * Builds per-bar indicator arrays from a list of IBar values, where each bar carries an actual
 * Typical price and optional predicted fields (PTypical, PTypical2, PTypical3, PStrength,
 * PRelativeStrength, PHigh, PLow). Each method copies the fields it needs into float arrays, with
 * missing predictions usually becoming 0 or NaN, and passes them to the FastMathPredictive,
 * FastMathHelper and CurveSmoothing routines. The trend and crossover methods differ mainly in the
 * EMA period (2, 3, 4, 6, 8, 18) and in how many predicted series feed the predictive average.
 * NeuralIndex is the only public entry and chains CalculateNeuralIndexWithStrength before adding
 * intent and a Typical-relative index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
	public static class TradeShark
	{
		// Neural
		public static (
				(float[] strength, float[] strengthPct) strength,
				(float[] intent, float[] intentChange) intent,
				float[] index
			) NeuralIndex(IList<IBar> bars)
		{
			(float[] strengthPct, (float[] strength, float[] strengthPct) strength) outputNeuralStrength = CalculateNeuralIndexWithStrength(bars);
			// The tuple names are crossed: strengthPct here holds the raw PStrength series, and
			// strength holds the pair returned by FastMathHelper.CalculateNeuralIndex.
			var strengthPct = outputNeuralStrength.strengthPct;
			var strength = outputNeuralStrength.strength;
			FastMathPredictive.GetValues(bars.Count, 4, out var intent);
			FastMathPredictive.GetValues(bars.Count, 4, out var intentChange);
			var intentChanging = (intent, intentChange);

			// Bars 0 and 1 are skipped, matching the three-bar window in
			// CalculateNeuralIndexWithStrength, so those slots keep whatever GetValues put there.
			for (var i = 2; i < bars.Count; i++)
			{
				// Intent copies PRelativeStrength only where the neural strength is nonzero;
				// intentChange copies it unconditionally, with a missing value becoming 0.
				if (strength.strength[i] == 0)
					intentChanging.intent[i] = 0;
				else
					intentChanging.intent[i] = bars[i].PRelativeStrength.GetValueOrDefault();

				intentChanging.intentChange[i] = bars[i].PRelativeStrength.GetValueOrDefault();
			}

			FastMathPredictive.GetValues(bars.Count, 4, out var index);
			for (var i = 2; i < bars.Count; i++)
			{
				var typical = bars[i].Typical;
				// Skipping a zero Typical avoids a division by zero and leaves that slot at its
				// GetValues value.
				if (typical == 0)
					continue;

				// Scales strength to a percentage of price, for example PStrength 2 on a Typical
				// of 50 gives 4.
				index[i] = 100 * strengthPct[i] / typical;
			}

			return (strength, intentChanging, index);
		}

		internal static (float[] strengthPct, (float[] strength, float[] strengthPct)) CalculateNeuralIndexWithStrength(IList<IBar> bars)
		{
			var typicalMA = new float[bars.Count];

			// Three-bar average of Typical, for example 9, 10 and 11 give 10; entries 0 and 1 stay
			// 0 because they lack two prior bars.
			for (var i = 2; i < bars.Count; i++) typicalMA[i] = (bars[i - 2].Typical + bars[i - 1].Typical + bars[i].Typical) / 3;

			FastMathPredictive.GetValues(bars.Count, 4, out var strength);
			FastMathPredictive.GetValues(bars.Count, 4, out var targetstrength);

			for (var i = 2; i < bars.Count; i++)
			{
				targetstrength[i] = bars[i].PStrength.GetValueOrDefault();

				// The change is forward-looking: typicalMA 10 at i and 12 at i+2 give 2, so the
				// last two bars have no future value and are set to NaN.
				if (i < bars.Count - 2)
					strength[i] = typicalMA[i + 2] - typicalMA[i];
				else
					strength[i] = float.NaN;
			}

			// Predicted PStrength (missing as 0) and the measured smoothed change are passed
			// together; the second return item is the helper's result, the first is the predicted
			// series.
			var outValues = FastMathHelper.CalculateNeuralIndex(targetstrength, strength);

			return (targetstrength, outValues);
		}

		internal static float[] NeuralStrength(IList<IBar> bars)
		{
			var values = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				values[i] = bar.PStrength.GetValueOrDefault();
			}

			return values;
		}

		internal static float[] NeuralStrengthPct(IList<IBar> bars)
		{
			var values = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				// Gives NaN rather than 0 when the prediction is missing or the close is zero, for
				// example PStrength 1.5 and ClosePrice 75 give 2.
				values[i] = bar.PStrength != null && bar.ClosePrice != 0
					? 100 * bar.PStrength.Value / bar.ClosePrice
					: float.NaN;
			}

			return values;
		}

		// trend
		internal static float[] PTrendShort(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				typical[i] = bars[i].Typical;
				typicalMA[i] = bars[i].PTypical.GetValueOrDefault();
			}

			// Period 2 with one predicted series; the result is then passed through Smooth and
			// SmoothTrendChange before being returned.
			var output = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, 2, 0);

			CurveSmoothing.Smooth(output);
			CurveSmoothing.SmoothTrendChange(output);

			return output;
		}

		internal static float[] PTrendShortVP(IList<IBar> bars, CalcOptions options)
		{
			// Nullable arithmetic makes the whole average null if PHigh or PLow is missing, and ??
			// then yields 0; close 10, high 12 and low 8 give 10.
			var outValues = FastMathHelper.ExponentialMovingAverage(
				options.UseActualValues
					? bars.Select(b => b.Typical).ToArray()
					: bars.Select(b => (b.ClosePrice + b.PHigh + b.PLow) / 3 ?? 0).ToArray(),
				2);
			return outValues;
		}

		internal static float[] PTrendMedium(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				typical[i] = bars[i].Typical;
				typicalMA[i] = bars[i].PTypical.GetValueOrDefault();
				typicalMA2[i] = bars[i].PTypical2.GetValueOrDefault();
			}

			// Uses PTypical and PTypical2 at period 4, then Smooth, then a further plain EMA of
			// period 3 over the smoothed curve.
			var output = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, 4);
			CurveSmoothing.Smooth(output);

			return FastMathHelper.ExponentialMovingAverage(output, 3);
		}

		internal static float[] PTrendMediumX(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];
			var typicalMA3 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				typical[i] = bars[i].Typical;
				typicalMA[i] = bars[i].PTypical.GetValueOrDefault();
				typicalMA2[i] = bars[i].PTypical2.GetValueOrDefault();
				typicalMA3[i] = bars[i].PTypical3.GetValueOrDefault();
			}

			// Four candidate curves are built: a plain EMA of Typical and predictive EMAs using
			// one, two and three predicted series, all at period 4.
			var smoothing = FastMathHelper.MovingAverage(typical, 4, MovingAverageType.Exponential);
			var typicalMA02 = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, 4, 0);
			var typicalMA12 = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, 4);
			var typicalMA2M = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, typicalMA3, 4);

			// All four curves go to SmoothMediumTrend, but only typicalMA12 receives
			// SmoothTrendChange and is returned.
			CurveSmoothing.SmoothMediumTrend(smoothing, typicalMA02, typicalMA12, typicalMA2M);
			CurveSmoothing.SmoothTrendChange(typicalMA12);

			return typicalMA12;
		}

		internal static float[] PTrendMediumVP(IList<IBar> bars, CalcOptions options)
		{
			// Here a null bar or a missing PTypical becomes NaN, unlike the other VP variants
			// which use 0.
			var outValues = FastMathHelper.ExponentialMovingAverage(
				options.UseActualValues
					? bars.Select(b => b?.Typical ?? float.NaN).ToArray()
					: bars.Select(b => b?.PTypical ?? float.NaN).ToArray(),
				4);

			return outValues;
		}

		internal static float[] PTrendLong(IList<IBar> bars)
		{
			var typicalMA3 = new float[bars.Count];

			// Only the third prediction feeds this long trend, with missing values as 0 before a
			// period-6 EMA.
			for (var i = 0; i < bars.Count; i++) typicalMA3[i] = bars[i].PTypical3.GetValueOrDefault();

			return FastMathHelper.ExponentialMovingAverage(typicalMA3, 6);
		}

		internal static float[] PTrendLongVP(IList<IBar> bars, CalcOptions options)
		{
			// The blend weights PTypical three to one over PTypical2: 20 and 24 give (60 + 24) / 4
			// = 21; either missing gives 0.
			var outValues = FastMathHelper.ExponentialMovingAverage(
				options.UseActualValues
					? bars.Select(b => b.Typical).ToArray()
					: bars.Select(b => (3 * b.PTypical + b.PTypical2) / 4 ?? 0).ToArray(),
				6);

			return outValues;
		}

		internal static float[] PTrendLongX(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];
			var typicalMA3 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				typical[i] = bar.Typical;
				typicalMA[i] = bar.PTypical.GetValueOrDefault();
				typicalMA2[i] = bar.PTypical2.GetValueOrDefault();
				typicalMA3[i] = bar.PTypical3.GetValueOrDefault();
			}

			var typicalMA3M = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, typicalMA3, 6);
			CurveSmoothing.Smooth(typicalMA3M);
			return typicalMA3M;
		}

		// Crossover
		internal static float[] PTCrossShort(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];
			var typicalMA3 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				typical[i] = bar.Typical;
				typicalMA[i] = bar.PTypical.GetValueOrDefault();
				typicalMA2[i] = bar.PTypical2.GetValueOrDefault();
				typicalMA3[i] = bar.PTypical3.GetValueOrDefault();
			}

			// Same single-prediction predictive EMA as PTrendShort but at period 3 and with only
			// Smooth applied.
			var typicalMA0 = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, 3, 0);
			CurveSmoothing.Smooth(typicalMA0);

			return typicalMA0;
		}

		internal static float[] PTCrossShortVP(IList<IBar> bars)
		{
			// Reuses the close, high and low blend of PTrendShortVP at the crossover period 3,
			// with no option for actual values.
			var outValues = FastMathHelper.ExponentialMovingAverage(
				bars.Select(b => (b.ClosePrice + b.PHigh + b.PLow) / 3 ?? 0).ToArray(),
				3);

			return outValues;
		}

		internal static float[] PTCrossMedium(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				typical[i] = bar.Typical;
				typicalMA[i] = bar.PTypical.GetValueOrDefault();
				typicalMA2[i] = bar.PTypical2.GetValueOrDefault();
			}

			// Crossover medium uses period 8, twice the medium trend period, with PTypical and
			// PTypical2 as predictions.
			var typicalMA1 = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, 8);
			CurveSmoothing.Smooth(typicalMA1);
			return typicalMA1;
		}

		internal static float[] PTCrossMediumVP(IList<IBar> bars)
		{
			var outValues = FastMathHelper.ExponentialMovingAverage(
				bars.Select(b => b.PTypical.GetValueOrDefault()).ToArray(),
				8);
			return outValues;
		}

		internal static float[] PTCrossLong(IList<IBar> bars)
		{
			var typical = new float[bars.Count];
			var typicalMA = new float[bars.Count];
			var typicalMA2 = new float[bars.Count];
			var typicalMA3 = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				typical[i] = bar.Typical;
				typicalMA[i] = bar.PTypical.GetValueOrDefault();
				typicalMA2[i] = bar.PTypical2.GetValueOrDefault();
				typicalMA3[i] = bar.PTypical3.GetValueOrDefault();
			}

			// Period 18 with all three predicted series, the slowest of the crossover lines.
			var typicalMA3M = FastMathPredictive.ExponentialMovingAverage(typical, typicalMA, typicalMA2, typicalMA3, 18);
			CurveSmoothing.Smooth(typicalMA3M);

			return typicalMA3M;
		}

		internal static float[] PTCrossLongVP(IList<IBar> bars)
		{
			// Same three-to-one PTypical blend as PTrendLongVP, averaged over period 18.
			var outValues = FastMathHelper.ExponentialMovingAverage(
				bars.Select(b => (3 * b.PTypical + b.PTypical2) / 4 ?? 0).ToArray(),
				18);
			return outValues;
		}

		internal static (float[] Range, float[] RangePct) PRange(IList<IBar> bars)
		{
			var range = new float[bars.Count];
			var rangePct = new float[bars.Count];

			for (var i = 0; i < bars.Count; i++)
			{
				var bar = bars[i];
				// Missing PHigh or PLow counts as 0, so PHigh 105 and PLow 95 give 10.
				range[i] = bar.PHigh.GetValueOrDefault() - bar.PLow.GetValueOrDefault();
				// Index 0 and bars with a zero Close keep rangePct 0; a range of 10 on Close 200
				// gives 5.
				if (i > 0 && bar.Close != 0) rangePct[i] = range[i] / bar.Close * 100;
			}

			return (range, rangePct);
		}
	}
}
