/*
 * Builds sector-flow indicators that compare a fund's bars with an index's bars of equal count.
 * SectorFlowIndicator picks a variant by indicator name and formula number. RelativeStrength
 * chains bar-to-bar ratios into a level that the momentum, RSI and crossover variants reuse. The
 * ADX and stochastic variants instead use GetHighLow, a scaled fund-to-index price ratio.
 */
using System;
using System.Collections.Generic;
using Shared;

namespace Shared
{
	/// <summary>
	/// The SectorFlow class calculates either Sector Flow Relative Strength or Momentum.
	/// </summary>
	public static class SectorFlow
	{
		/// <summary>
		/// Indicator names are matched against IndicatorId member names. For relative strength,
		/// formulas 1 to 4 pick close, open, high or low; for momentum, formulas 1 to 5 pick the
		/// kind; anything else throws.
		/// </summary>
		public static float[] SectorFlowIndicator(string indicator, int formula, IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			if (indicator == nameof(IndicatorId.SectorFlowRS))
                    switch (formula)
					{
						case 1:
							return RelativeStrength(BarField.Close, bars, indexBars, periods);

						case 2:
							return RelativeStrength(BarField.Open, bars, indexBars, periods);

						case 3:
							return RelativeStrength(BarField.High, bars, indexBars, periods);

						case 4:
							return RelativeStrength(BarField.Low, bars, indexBars, periods);

						default:
							throw new Exception("SectorFlow.SectorFlowIndicator: invalid formula");
					}
			

			if (indicator == nameof(IndicatorId.SectorFlowMom))
                switch (formula)
					{
						case 1:
							return Momentum(BarField.Close, bars, indexBars, periods);

						case 2:
							return MomentumRSI(BarField.Close, bars, indexBars, periods);

						case 3:
							return MomentumADX(bars, indexBars, periods);

						case 4:
							return MomentumCrossover(BarField.Close, bars, indexBars, periods);

						case 5:
							return MomentumStochastic(bars, indexBars, periods);

						default:
							throw new Exception("SectorFlow.SectorFlowIndicator: invalid formula");
					}
			

			throw new Exception("SectorFlow.SectorFlowIndicator: invalid indicator");
		}


		/// <summary>
		/// Throws when the two lists differ in length, and returns an empty array when periods is
		/// below 1 or exceeds the bar count. With the fund up 2% and the index up 1%, a level of
		/// 100 becomes 100 * 1.02 / 1.01, about 100.99.
		/// </summary>
		private static float[] RelativeStrength(BarField field, IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			var n = bars.Count;
			if (n != indexBars.Count)
			{
				throw new Exception("FastMath.SectorFlow.RelativeStrength: ETF and Index must have same number of bars.");
			}
            
			if (periods < 1 || n < periods)
			{
				return new float[0];
			}

			var rs = new float[n];
			rs[0] = 100; // all others are relative to this
			for (var i = 1; i < n; ++i)
			{
				try
				{
					var ratio = BarHelper.GetValue(bars[i], field) / BarHelper.GetValue(bars[i - 1], field);
					var indexRatio = BarHelper.GetValue(indexBars[i], field) / BarHelper.GetValue(indexBars[i - 1], field);
					// Moves the last level by the fund's bar-to-bar change against that of the index;
					// the level stays put when both moved by the same ratio.
					rs[i] = rs[i - 1] * (ratio / indexRatio);
				}
				catch
				{
					// If a step throws, the level carries over unchanged.
					rs[i] = rs[i - 1];
				}
			}

			// A period of 1 returns the raw levels; longer periods smooth them with an exponential
			// average.
			if (periods <= 1)
			{
				return rs;
			}

			return FastMathHelper.ExponentialMovingAverage(rs, periods);
		}

		private static float[] Momentum(BarField field, IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			var rs = RelativeStrength(field, bars, indexBars, 1);
			var n = bars.Count;
			var momentum = new float[n];
			// Compares the level now with the level periods bars back, so 110 against 100 gives
			// 110. The first periods entries, and any entry with a zero prior level, stay 0.
			for (var i = periods; i < n; ++i)
			{
				var prior = rs[i - periods];
				var current = rs[i];
				if (prior != 0f)
				{
					momentum[i] = 100 * current / prior;
				}
			}

			return momentum;
		}

		private static float[] MomentumRSI(BarField field, IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			// The level is smoothed over 4 bars before its rises and falls are split.
			var rs = RelativeStrength(field, bars, indexBars, 4);
			var n = rs.Length;

			var up = new float[n];
			var down = new float[n];
			for (var i = 1; i < n; ++i)
			{
				var current = rs[i];
				var previous = rs[i - 1];
				if (current >= previous)
				{
					up[i] = current - previous;
				}
				else
				{
					down[i] = previous - current;
				}
			}

			// Both move series are smoothed with the same period; an up average of 2 against a
			// down average of 1 gives 100 - 100/3, about 66.7.
			var upSum = Industry.WellesWilderSmoothing(up, periods);
			var downSum = Industry.WellesWilderSmoothing(down, periods);

			var momentum = new float[n];
			for (var i = 0; i < n; ++i)
			{
				var upAverage = upSum[i];
				var downAverage = downSum[i];
				if (downAverage != 0)
				{
					// This is the standard RSI formula; when downAverage is 0 the value stays 0
					// rather than 100.
					momentum[i] = 100 - (100 / (1 + (upAverage / downAverage)));
				}
			}

			return momentum;
		}

		private static float[] MomentumADX(IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			float[] high, low, close;
			GetHighLow(bars, indexBars, out high, out low, out close);

			var n = high.Length;
			var plusDI = new float[n];
			var minusDI = new float[n];

			var trueRange = new float[n];
			for (var i = 1; i < n; ++i)
			{
				trueRange[i] = FastMathHelper.GetTrueRange(high[i], low[i], close[i - 1]);
			}

			var directionalMovesPlus = new float[n];
			var directionalMovesMinus = new float[n];
			for (var i = 1; i < n; ++i)
			{
				var plus = high[i] - high[i - 1];
				var minus = low[i - 1] - low[i];
				// Only the larger of the two moves counts, and only when it is positive; equal
				// moves count for neither.
				if (plus > 0 && plus > minus)
				{
					directionalMovesPlus[i] = plus;
				}

				if (minus > 0 && minus > plus)
				{
					directionalMovesMinus[i] = minus;
				}
			}

			var trueRangeTot = Industry.WellesWilderSmoothing(trueRange, periods);
			plusDI = Industry.WellesWilderSmoothing(directionalMovesPlus, periods);
			minusDI = Industry.WellesWilderSmoothing(directionalMovesMinus, periods);
			for (var i = 1; i < n; ++i)
			{
				var tr = trueRangeTot[i];
				if (tr != 0)
				{
					plusDI[i] = 100 * plusDI[i] / tr;
					minusDI[i] = 100 * minusDI[i] / tr;
				}
				else
				{
					plusDI[i] = 0f;
					minusDI[i] = 0f;
				}
			}

			// DX measures how far apart the two lines are: +DI 30 and -DI 10 give 100 * 20 / 40 =
			// 50. The returned series is DX smoothed again.
			var DX = new float[n];
			for (var i = 1; i < n; ++i)
			{
				var sum = plusDI[i] + minusDI[i];
				if (sum != 0)
				{
					DX[i] = 100 * Math.Abs(plusDI[i] - minusDI[i]) / sum;
				}
			}

			var adx = Industry.WellesWilderSmoothing(DX, periods);
			return adx;
		}

		private static float[] MomentumCrossover(BarField field, IList<IBar> bars, IList<IBar> indexBars, int emaPeriods)
		{
			var rs = RelativeStrength(field, bars, indexBars, 1);
			var smaPeriods = 0;
			// The simple average runs longer than the exponential one: 2, 3 and 4 map to 5, 10 and
			// 15, and other values map to four times, so 5 gives 20.
			switch (emaPeriods)
			{
				case 2:
					smaPeriods = 5;
					break;

				case 3:
					smaPeriods = 10;
					break;

				case 4:
					smaPeriods = 15;
					break;

				default:
					smaPeriods = emaPeriods * 4;
					break;
			}

			var shortAverage = FastMathHelper.ExponentialMovingAverage(rs, emaPeriods);
            var longAverage = FastMathHelper.SimpleMovingAverage(rs, smaPeriods);
			var result = new float[shortAverage.Length];
			for (var i = 0; i < shortAverage.Length; ++i)
			{
				result[i] = shortAverage[i] - longAverage[i];
			}

			return result;
		}

		private static float[] MomentumStochastic(IList<IBar> bars, IList<IBar> indexBars, int periods)
		{
			float[] high, low, close;
			GetHighLow(bars, indexBars, out high, out low, out close);
			var n = high.Length;
			var stochastic = new float[n];
			// Each window covers periods - 1 bars ending at i, so a period of 14 looks at 13 bars;
			// a window with no range leaves 0.
			for (var i = periods - 2; i < n; ++i)
			{
				var max = float.MinValue;
				var min = float.MaxValue;
				for (var j = i - periods + 2; j <= i; ++j)
				{
					max = Math.Max(max, high[j]);
					min = Math.Min(min, low[j]);
				}

				var range = max - min;
				if (range != 0)
				{
					stochastic[i] = 100 * (close[i] - min) / range;
				}
			}

			return FastMathHelper.ExponentialMovingAverage(stochastic, periods);
		}

		private static void GetHighLow(IList<IBar> bars, IList<IBar> indexBars, out float[] high,out float[] low, out float[] close)
		{
			var n = bars.Count;
			if (n != indexBars.Count)
			{
				throw new Exception("FastMath.SectorFlow.GetHighlow: ETF and Index must have same number of bars.");
			}

			high = new float[n];
			low = new float[n];
			close = new float[n];
			if (n < 1)
			{
				return;
			}

			// Scaling by bar 0's typical-price ratio starts the series near 100. Bars where any
			// index price is 0 stay 0, and empty input gives empty arrays.
			var factor = indexBars[0].Typical / bars[0].Typical;
			var constant = 100 * factor;
			for (var i = 0; i < n; ++i)
			{
				var etf = bars[i];
				var index = indexBars[i];
				if ((index.HighPrice != 0) && (index.LowPrice != 0) && (index.ClosePrice != 0))
				{
					high[i] = constant * (etf.HighPrice / index.HighPrice);
					low[i] = constant * (etf.LowPrice / index.LowPrice);
					close[i] = constant * (etf.ClosePrice / index.ClosePrice);
				}
			}
		}
	}
}
