/*
 * Estimates a seasonal index for each month, week or trading day of the year from a history of
 * bars, and maps that index back onto bars. SeasonalIndex checks the input, then GetSeasonalIndex
 * runs three stages in order. CalculateCMA divides each close by a centred moving average and
 * files the result under its year and slot. GetMovingAverages averages each slot across years
 * cumulatively, and CalculateIndices scales each year's row so that its slots average 1.
 * MapSeasonalIndex and MapSeasonalPrice take such an array and give each bar either its slot's
 * index or its close divided by that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
	/// <summary>
	/// The Seasonal class calculates seasonality indicators.
	/// </summary>
	public static class Seasonal
	{
		/// <summary>
		/// Every bar is treated as having the first bar's duration. Returns null for no bars, for a
		/// duration other than day, week or month, or when the first and last bars' years differ by
		/// less than 2; bars from 2010 to 2011 give null, while bars from 2010 to 2012 go on.
		/// </summary>
		public static float[] SeasonalIndex(IEnumerable<IBar> historyBars)
		{
			if (historyBars.Count() == 0)
			{
				return null;
			}

			var duration = historyBars.First().Duration;
			if (!ValidDuration(duration))
			{
				return null;
			}

			var lastYear = historyBars.Last().StartTime.Year;
			var firstYear = historyBars.First().StartTime.Year;
			if (lastYear - firstYear < 2)
			{
				return null;
			}

			return GetSeasonalIndex(historyBars, firstYear, lastYear);
		}

		/// <summary>
		/// Returns an empty array, not null, when there are fewer bars than two years' worth (24
		/// months, 104 weeks or 504 days), and MapSeasonalIndex later rejects that length. Daily
		/// data gets as many slots as the fewest bars found in any full interior year, and null
		/// comes back if that count is 0.
		/// </summary>
		private static float[] GetSeasonalIndex(IEnumerable<IBar> historyBars, int firstYear, int lastYear)
		{
			var duration = historyBars.First().Duration;
			var totalBars = historyBars.Count();
			if ((duration == BarDuration.Month && totalBars < 2 * 12) ||
				(duration == BarDuration.Week && totalBars < 2 * 52) ||
				(duration == BarDuration.Day && totalBars < 2 * 252))
			{
				return new float[0];
			}

			var numberYears = lastYear - firstYear + 1;
			var indexCount = 0;
			if (duration == BarDuration.Month)
			{
				indexCount = 12;
			}
			else if (duration == BarDuration.Week)
			{
				indexCount = 52;
			}
			else if (duration == BarDuration.Day)
			{
				indexCount = GetMaxBarsPerYear(historyBars);
			}

			if (indexCount == 0)
			{
				return null;
			}

			// Half the width of the centred average, so 6 for months.
			var offset = indexCount / 2;
			// For daily data, each year's list of bar dates lets CalculateCMA turn a date into its
			// position within that year.
			List<List<DateTime>> datesByYear = null;
			if (duration == BarDuration.Day)
			{
				datesByYear = new List<List<DateTime>>();
				for (var iYear = 0; iYear < numberYears; ++iYear)
				{
					var year = firstYear + iYear;
					var dates = historyBars.Where(b => b.StartTime.Year == year).Select(b => b.StartTime.Date).ToList();
					datesByYear.Add(dates);
				}
			}

			var closesByCMA = CalculateCMA(numberYears, indexCount, offset, historyBars, firstYear, lastYear,
										   datesByYear);
			var averagesByCMA = GetMovingAverages(numberYears, indexCount, closesByCMA);
			var indices = CalculateIndices(numberYears, indexCount, averagesByCMA);
			// The last row averages over every year, so it is the one returned.
			return indices[indices.Length - 1];
		}

		private static int GetMaxBarsPerYear(IEnumerable<IBar> historyBars)
		{
			// Start at first year boundary + 1 and move the year forward up until the last year - 1
			// This is done to ensure that we can find the min barsPerYear in the middle of the bar stream, where a complete
			// year of bars are available.
			List<int> years = new List<int>();
			var first = historyBars.First().StartTime.Year;
			var last = historyBars.Last().StartTime.Year;
			// The first and last years may be partial and are skipped; with years 2010 to 2014
			// only 2011, 2012 and 2013 are counted.
			for (var year = first + 1; year < last; ++year)
			{
				// Find the number of bars
				var yearQuery = historyBars.Where(b => b.StartTime.Year == year);
				var numberOfBars = yearQuery.Count();
				years.Add(numberOfBars);
			}

			if (years.Count < 1)
			{
				return 0;
			}

			// Return the lowest number of bars as a size for the CMA
			return years.ToArray().Min();
		}

		private static bool ValidDuration(BarDuration duration)
		{
			return duration == BarDuration.Day || duration == BarDuration.Week || duration == BarDuration.Month;
		}

		/// <summary>
		/// Calculate all Moving Averages with a specified offset.
		/// </summary>
		private static float[][] CalculateCMA(int numberYears, int indexCount, int offset, IEnumerable<IBar> historyBars, int firstYear, int lastYear, List<List<DateTime>> datesByYear)
		{
			var totalBars = historyBars.Count();
			var duration = historyBars.First().Duration;
			var close = new float[numberYears][];
			for (var iYear = 0; iYear < numberYears; ++iYear)
			{
				close[iYear] = new float[indexCount];
			}

			var bars = historyBars.ToList();
			// Bars closer than offset to either end get no value, so their slots stay 0.
			for (var iBar = offset; iBar < totalBars - offset; ++iBar)
			{
				var date = bars[iBar].StartTime;
				if (date.Year > lastYear)
				{
					break;
				}

				if (date.Year < firstYear)
				{
					continue;
				}

				float sum1 = 0;
				for (var i = iBar - offset; i <= iBar + (offset - 1); ++i)
				{
					sum1 += bars[i].ClosePrice;
				}

				float sum2 = 0;
				for (var i = iBar - (offset - 1); i <= iBar + offset; ++i)
				{
					sum2 += bars[i].ClosePrice;
				}

				// sum1 spans iBar-offset to iBar+offset-1 and sum2 is the same window shifted one
				// bar later. For months each holds 12 closes, and dividing their total by 24 gives
				// a centred 2x12 average.
				var divisor = (sum1 + sum2) / (indexCount * 2);
				var iYear = date.Year - firstYear;
				var index = 0;
				switch (duration)
				{
					case BarDuration.Day:
						// A day's slot is its position among that year's dates; positions at or
						// past indexCount are dropped, as are week numbers of 52.
						index = datesByYear[iYear].IndexOf(date.Date);
						if (index < close[iYear].Count())
						{
							close[iYear][index] = bars[iBar].ClosePrice / divisor;
						}

						break;
					case BarDuration.Week:
						index = GetIndexOfWeek(date);
						if (index < 52)
						{
							close[iYear][index] = bars[iBar].ClosePrice / divisor;
						}

						break;
					case BarDuration.Month:
						close[iYear][date.Month - 1] = bars[iBar].ClosePrice / divisor;
						break;
				}
			}

			return close;
		}

		/// <summary>
		/// Row iYear averages each slot over years 0 to iYear and counts only positive entries, so
		/// slots left at 0 do not pull the mean down; entries 1.1, 0 and 0.9 give 2.0 / 2 = 1.0.
		/// </summary>
		private static float[][] GetMovingAverages(int numberYears, int indexCount, float[][] closeByCMA)
		{
			var previousRecords = new float[numberYears][];
			for (var iYear = 0; iYear < numberYears; ++iYear)
			{
				var averages = new float[indexCount];
				for (var i = 0; i < indexCount; ++i)
				{
					float sum = 0;
					var count = 0;
					for (var j = 0; j <= iYear; ++j)
					{
						sum += closeByCMA[j][i];
						count += closeByCMA[j][i] > 0 ? 1 : 0;
					}

					averages[i] = (count > 0) ? sum / count : 0;
				}

				previousRecords[iYear] = averages;
			}

			return previousRecords;
		}

		/// <summary>
		/// Scales each row so that its slots sum to indexCount; averages 2, 2 and 4 over three
		/// slots give 0.75, 0.75 and 1.5.
		/// </summary>
		private static float[][] CalculateIndices(int numberYears, int indexCount, float[][] averages)
		{
			var indices = new float[numberYears][];
			for (var iYear = 0; iYear < numberYears; ++iYear)
			{
				float sum = 0;
				for (var j = 0; j < indexCount; ++j)
				{
					sum += averages[iYear][j];
				}

				var list = new float[indexCount];
				for (var j = 0; j < indexCount; ++j)
				{
					list[j] = averages[iYear][j] * Convert.ToSingle(indexCount) / sum;
				}

				indices[iYear] = list;
			}

			return indices;
		}

		/// <summary>
		/// Map seasonal indices to bars
		/// </summary>
		public static float[] MapSeasonalIndex(IList<IBar> bars, IList<IBar> futureBars, float[] indexes)
		{
			// Positions from bars.Count onward belong to futureBars. Any position not filled stays
			// NaN, which is the whole result when the indexes fail IsIndexCountValid.
			var totalBars = bars.Count + (futureBars != null ? futureBars.Count : 0);
			var map = new float[totalBars];
			for (var iBar = 0; iBar < totalBars; ++iBar)
			{
				map[iBar] = float.NaN;
			}

			if (!IsIndexCountValid(bars, indexes))
			{
				return map;
			}

			// Both passes share one year-start cache, so future bars in a year that began in the
			// history continue that year's day count.
			var yearStarts = new Dictionary<int, int>();
			for (var iBar = 0; iBar < bars.Count; ++iBar)
			{
				map[iBar] = GetSeasonalIndexForBar(bars, iBar, yearStarts, 0, indexes);
			}

			if (futureBars == null || futureBars.Count == 0)
			{
				return map;
			}

			for (var iBar = 0; iBar < futureBars.Count; ++iBar)
			{
				map[bars.Count + iBar] = GetSeasonalIndexForBar(futureBars, iBar, yearStarts, bars.Count, indexes);
			}

			return map;
		}

		/// <summary>
		/// Map (un-seasonal) prices of bars
		/// </summary>
		public static float[] MapSeasonalPrice(IList<IBar> bars, IList<IBar> futureBars, float[] indexes)
		{
			// Dividing a close by its slot's index removes the seasonal effect. A zero index gives
			// NaN, and future positions are left NaN.
			var totalBars = bars.Count + (futureBars != null ? futureBars.Count : 0);
			var map = new float[totalBars];
			for (var iBar = 0; iBar < totalBars; ++iBar)
			{
				map[iBar] = float.NaN;
			}

			if (!IsIndexCountValid(bars, indexes))
			{
				return map;
			}

			var yearStarts = new Dictionary<int, int>();
			for (var iBar = 0; iBar < bars.Count; ++iBar)
			{
				var index = GetSeasonalIndexForBar(bars, iBar, yearStarts, 0, indexes);
				if (index != 0)
				{
					map[iBar] = bars[iBar].ClosePrice / index;
				}
				else
				{
					map[iBar] = float.NaN;
				}
			}

			if (futureBars == null || futureBars.Count == 0)
			{
				return map;
			}

			for (var iBar = 0; iBar < futureBars.Count; ++iBar)
			{
				map[bars.Count + iBar] = float.NaN;
			}

			return map;
		}

		/// <summary>
		/// Week numbers past 51 are clamped to 51, and any day slot beyond the array takes the last
		/// index.
		/// </summary>
		private static float GetSeasonalIndexForBar(IList<IBar> bars, int iBar, Dictionary<int, int> yearStarts, int baseIndex, float[] indexes)
		{
			var index = 0;
			switch (bars[iBar].Duration)
			{
				case BarDuration.Day:
					index = GetiIndexOfDay(bars, iBar, yearStarts, baseIndex);
					break;

				case BarDuration.Week:
					index = Math.Min(GetIndexOfWeek(bars[iBar].StartTime), 51);
					break;

				case BarDuration.Month:
					index = bars[iBar].StartTime.Month - 1;
					break;
			}

			if (index >= indexes.Length)
			{
				return indexes[indexes.Length - 1];
			}

			return indexes[index];
		}

		/// <summary>
		/// weekDay ends up as the day of the year of the first Saturday. Quotients truncate toward
		/// zero, so with January 1 on a Monday (weekDay 6), days 1 to 12 give 0 and day 13 gives 1.
		/// Day 366 of a leap year starting on a Saturday gives 365 / 7 = 52, which callers drop or
		/// clamp.
		/// </summary>
		private static int GetIndexOfWeek(DateTime date)
		{
			var firstDayOfYear = new DateTime(date.Year, 1, 1);
			var weekDay = 1;
			switch (firstDayOfYear.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					weekDay = 7;
					break;

				case DayOfWeek.Monday:
					weekDay = 6;
					break;

				case DayOfWeek.Tuesday:
					weekDay = 5;
					break;

				case DayOfWeek.Wednesday:
					weekDay = 4;
					break;

				case DayOfWeek.Thursday:
					weekDay = 3;
					break;

				case DayOfWeek.Friday:
					weekDay = 2;
					break;

				case DayOfWeek.Saturday:
					weekDay = 1;
					break;
			}

			return (date.DayOfYear - weekDay) / 7;
		}

		private static int GetiIndexOfDay(IList<IBar> bars, int iBar, Dictionary<int, int> yearStarts, int baseIndex)
		{
			var year = bars[iBar].StartTime.Year;
			int yearStart;
			if (!yearStarts.TryGetValue(year, out yearStart))
			{
				// The year start is the position of the first bar in that year within the combined
				// history and future sequence, and it is cached by year.
				var first = bars.Where(b => b.StartTime.Year == year).First();
				yearStart = bars.IndexOf(first) + baseIndex;
				yearStarts.Add(year, yearStart);
			}

			// For history bars, baseIndex is 0 and this is the bar's position within its year. For
			// a year cached from history at 500 with 600 history bars, future bar 0 gives 0 - 500
			// + 600 = 100.
			return iBar - yearStart + baseIndex;
		}

		/// <summary>
		/// The first bar's duration decides the expected length, and daily arrays must hold between
		/// 101 and 365 slots.
		/// </summary>
		private static bool IsIndexCountValid(IList<IBar> bars, float[] indexes)
		{
			if (bars.Count < 1)
			{
				return false;
			}

			if (indexes == null)
			{
				return false;
			}

			switch (bars[0].Duration)
			{
				case BarDuration.Month:
					return indexes.Length == 12;

				case BarDuration.Week:
					return indexes.Length == 52;

				case BarDuration.Day:
					return indexes.Length > 100 && indexes.Length < 366;

				default:
					return false;
			}
		}
	}
}
