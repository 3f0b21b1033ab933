/*
 * Finds swing highs and lows: bars whose high or low beats neighbouring bars on both sides. Swing
 * fixes that width at two bars and turns the points into stepped resistance and support levels. It
 * also builds per-bar tables of swing prices, distances to the next break and earlier unbroken
 * swings. SwingEx takes the width as a setting and labels each bar High, Low or None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace Shared
{
	public static class Swing
	{
		/// <summary>
		/// The first pass scans back from the newest bar that still has two later bars, and with
		/// lastOnly stops at the most recent swing. The second pass fills each level from two bars
		/// after its swing up to where the next later level starts. Swings at 10 and 20 in 30 bars
		/// give bar 10's high over positions 12 to 21 and bar 20's over 22 to 29; earlier positions
		/// stay 0.
		/// </summary>
		public static float[] CalculateResistanceLevels(IList<IBar> bars, bool lastOnly)
		{
			var high = new bool[bars.Count];
			for (var i = bars.Count - 3; i >= 2; --i)
			{
				var price = bars[i].HighPrice;
				high[i] = price > bars[i - 1].HighPrice && price > bars[i - 2].HighPrice && price > bars[i + 1].HighPrice && price > bars[i + 2].HighPrice;
				if (high[i] && lastOnly)
				{
					break;
				}
			}

			var results = new float[bars.Count];
			var prev = bars.Count;
			for (var i = bars.Count - 1; i >= 0; --i)
			{
				if (high[i])
				{
					for (var j = i + 2; j < prev; ++j)
					{
						results[j] = bars[i].HighPrice;
					}

					prev = i + 2;
					if (lastOnly)
					{
						break;
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Mirrors CalculateResistanceLevels with lows and a strict less-than test.
		/// </summary>
		public static float[] CalculateSupportLevels(IList<IBar> bars, bool lastOnly)
		{
			var low = new bool[bars.Count];
			for (var i = bars.Count - 3; i >= 2; --i)
			{
				var price = bars[i].LowPrice;
				low[i] = price < bars[i - 1].LowPrice && price < bars[i - 2].LowPrice && price < bars[i + 1].LowPrice && price < bars[i + 2].LowPrice;
				if (low[i] && lastOnly)
				{
					break;
				}
			}

			var results = new float[bars.Count];
			var prev = bars.Count;
			for (var i = bars.Count - 1; i >= 0; --i)
			{
				if (low[i])
				{
					for (var j = i + 2; j < prev; ++j)
					{
						results[j] = bars[i].LowPrice;
					}

					prev = i + 2;
					if (lastOnly)
					{
						break;
					}
				}
			}

			return results;
		}

		public static void CalculateSwingHighs(IList<IBar> bars, IList<IBar> futureBars, 
			out float[] highs, out float[] previousHighs, out float[] nextIndex, out float[] prices)
		{
			highs = null;
			previousHighs = null;
			nextIndex = null;
			prices = null;
			if (bars == null || bars.Count == 0)
			{
				return;
			}

			// The arrays also cover future positions, but only history bars are filled; fewer than
			// 5 bars leaves everything NaN.
			var numberOfBars = bars.Count + (futureBars != null ? futureBars.Count : 0);
			highs = ValueHelper.AsArray(float.NaN, numberOfBars);
			previousHighs = ValueHelper.AsArray(float.NaN, numberOfBars);
			nextIndex = ValueHelper.AsArray(float.NaN, numberOfBars);
			prices = ValueHelper.AsArray(float.NaN, numberOfBars);

			if (bars.Count < 5)
			{
				return;
			}

			for (var i = 2; i < bars.Count - 2; ++i)
			{
				var price = bars[i].HighPrice;
				prices[i] = price;
				if (price > bars[i - 1].HighPrice && price > bars[i - 2].HighPrice && price > bars[i + 1].HighPrice && price > bars[i + 2].HighPrice)
				{
					highs[i] = bars[i].HighPrice;
					// nextIndex holds the distance, not the position, to the first bar at least 3
					// later with a higher high.
					for (var j = i + 3; j < bars.Count; ++j)
					{
						if (bars[j].HighPrice > price)
						{
							nextIndex[i] = j - i;
							break;
						}
					}

					// previousHighs holds the position of the nearest swing high at least 3 bars
					// back that is higher and has no later break recorded in nextIndex.
					for (var j = i - 3; j > 0; --j)
					{
						if (highs[j].IsNumber() && !nextIndex[j].IsNumber() && (highs[j] > highs[i]))
						{
							previousHighs[i] = j;
							break;
						}
					}
				}
			}
		}

		public static void CalculateSwingLows(IList<IBar> bars, IList<IBar> futureBars,
			out float[] lows, out float[] previousLows, out float[] nextIndex, out float[] prices)
		{
			lows = null;
			previousLows = null;
			nextIndex = null;
			prices = null;
			if (bars == null || bars.Count == 0)
			{
				return;
			}

			var numberOfBars = bars.Count + (futureBars != null ? futureBars.Count : 0);
			lows = ValueHelper.AsArray(float.NaN, numberOfBars);
			previousLows = ValueHelper.AsArray(float.NaN, numberOfBars);
			nextIndex = ValueHelper.AsArray(float.NaN, numberOfBars);
			prices = ValueHelper.AsArray(float.NaN, numberOfBars);
			if (bars.Count < 5)
			{
				return;
			}

			for (var i = 2; i < bars.Count - 2; ++i)
			{
				var price = bars[i].LowPrice;
				prices[i] = price;
				if (price < bars[i - 1].LowPrice && price < bars[i - 2].LowPrice && price < bars[i + 1].LowPrice && price < bars[i + 2].LowPrice)
				{
					lows[i] = bars[i].LowPrice;
					// As for highs, but the search for a lower low stops before the last bar.
					for (var j = i + 3; j < bars.Count - 1; ++j)
					{
						if (bars[j].LowPrice < price)
						{
							nextIndex[i] = j - i;
							break;
						}
					}

					for (var j = i - 3; j > 0; --j)
					{
						if (lows[j].IsNumber() && !nextIndex[j].IsNumber() && (lows[j] < lows[i]))
						{
							previousLows[i] = j;
							break;
						}
					}
				}
			}
		}
    }

	public class SwingEx
	{
        /// <summary>
        /// To be dependent upon getting 2 values before and after a swing point which is already too late for a swing point that must be calculated at that moment.
        /// This could identify a swing point only until the 2nd next bar, and not the current one.
        /// </summary>
		public int NumberOfPointsBeforeAndAfterSwingPoint { get; set; } = 2;

		public IList<IBar> Bars { get; set; }

		/// <summary>
		/// Throws for a width below 1 or when Bars.IsNone() holds. The high test runs first, so a
		/// bar that meets both tests, such as one inside a flat run, is labelled High.
		/// </summary>
		public TaldaDex.Code.GenericVector<SwingType> FindSwingPoints()
		{
			if (NumberOfPointsBeforeAndAfterSwingPoint <= 0)
			{
				throw new ArgumentException("Number of points before and after swing point must be a positive integer");
			}
			if (Bars.IsNone())
			{
				throw new ArgumentException("No bars provided");
			}

			var swingPoints = Bars.Select((bar, i) =>
			{
				if (!IsValidIndexForSwing(i))
				{
					return SwingType.None;
				}

				if (IsSwingHighAtIndex(i))
				{
					return SwingType.High;
				}

				if (IsSwingLowAtIndex(i))
				{
					return SwingType.Low;
				}

				return SwingType.None;
			});

			return new TaldaDex.Code.GenericVector<SwingType>(swingPoints);
		}

		/// <summary>
		/// With width 2 and 10 bars, only indices 2 to 7 can be swings.
		/// </summary>
		private bool IsValidIndexForSwing(int index)
		{
			if (index - NumberOfPointsBeforeAndAfterSwingPoint < 0)
			{
				return false;
			}

			if (index + NumberOfPointsBeforeAndAfterSwingPoint > Bars.Count - 1)
			{
				return false;
			}

			return true;
		}

		private bool IsSwingHighAtIndex(int index)
		{
			// Ties with a neighbour still count, since only a strictly higher neighbour rejects
			// the bar.
			for (var i = 1; i <= NumberOfPointsBeforeAndAfterSwingPoint; i++)
			{
				if (Bars[index].High < Bars[index - i].High ||
					Bars[index].High < Bars[index + i].High)
				{
					return false;
				}
			}

			return true;
		}

		private bool IsSwingLowAtIndex(int index)
		{
			for (var i = 1; i <= NumberOfPointsBeforeAndAfterSwingPoint; i++)
			{
				if (Bars[index].Low > Bars[index - i].Low ||
					Bars[index].Low > Bars[index + i].Low)
				{
					return false;
				}
			}

			return true;
		}
    }
}
