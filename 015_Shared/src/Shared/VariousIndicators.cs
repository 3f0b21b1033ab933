using System;
using System.Collections.Generic;
using System.Linq;

using Utility.Helpers;

using TaldaDex.Code;

namespace Shared
{
  public static class VariousIndicators
  {
    /// <summary>Open price at the start of each week, month, quarter or year, extended over the future bars.</summary>
    internal static void PointInTimeOpenPrice(IList<IBar> bars, IList<IBar> futureBars, IList<IBar> dailyBars, StartsAt startsAt, out float[] values)
    {
      values = ValueHelper.AsArray<float>(float.NaN, bars.Count + (futureBars?.Count ?? 0));

      DateTime previousDate = DateTime.MinValue;
      float pointInTimeOpenPrice = float.NaN;

      BarDuration currentDuration = bars?.FirstOrDefault()?.Duration ?? default;

      // If current timeframe is daily, we directly use the daily open price
      if (currentDuration == BarDuration.Day) dailyBars = bars;

      // Return NaN if current timeframe is longer than selected period
      BarDuration selectedDuration = (startsAt == StartsAt.Month || startsAt == StartsAt.Year || startsAt == StartsAt.Quarter) ? BarDuration.Month : startsAt == StartsAt.Week ? BarDuration.Week : BarDuration.Day;
      // Daily charts use Daily; longer charts only support week or longer periods.
      if (currentDuration > selectedDuration) return;

      // If daily bars are not available, no values to display
      if (dailyBars.IsNone()) return;

      var periodStartOpenPrices = new List<(DateTime startTime, float openPrice)>();

      for (int i = 0; i < dailyBars.Count; i++)
      {
        var bar = dailyBars[i];
        if (IsPeriodStart(previousDate, bar.StartTime, startsAt))
        {
          // The start is aligned to the chart's own duration so intraday bars compare against it.
          periodStartOpenPrices.Add((BarHelper.GetDurationStart(currentDuration, bar.StartTime), bar.OpenPrice));
        }
        previousDate = bar.StartTime;
      }

      // Fill values array with open prices of each period.
      int priceIdx = 0;
      for (int barIdx = 0; barIdx < bars.Count; barIdx++)
      {
        var bar = bars[barIdx];
        // The index advances past every period start the bar has reached. A bar that skips past
        // several period starts takes the open price of the latest one.
        while (priceIdx < periodStartOpenPrices.Count && bar.StartTime >= periodStartOpenPrices[priceIdx].startTime)
        {
          pointInTimeOpenPrice = periodStartOpenPrices[priceIdx].openPrice;
          priceIdx++;
        }
        // Bars before the first period start keep NaN.
        values[barIdx] = pointInTimeOpenPrice;
      }

      // extend to the end of bar count + future bars
      for (int futureBarIndex = bars.Count; futureBarIndex < values.Length; futureBarIndex++)
      {
        values[futureBarIndex] = pointInTimeOpenPrice;
      }
    }

    /// <summary>Highs, lows and percent gains over the given number of previous weeks.</summary>
    internal static void HighLowForPreviousWeeks(IList<IBar> bars, IList<IBar> futureBars, int weeks, out float[] highs, out float[] lows, out float[] pctGain, out float[] minmaxIndices)
    {
      int futureBarsCount = futureBars?.Count ?? 0;

      highs = new float[bars.Count + futureBarsCount];
      lows = new float[bars.Count + futureBarsCount];
      pctGain = new float[bars.Count + futureBarsCount];
      minmaxIndices = new float[2];  // Index of the lowest low, index of the highest high.

      // The window is 7 * weeks days before the last bar's start, so 4 weeks gives 28 days.
      var startDate = bars.Last().StartTime.AddDays(-7 * weeks);
      var startIndex = -1;
      float previousMax = float.NaN;
      float previousMin = float.NaN;
      float previousOpen = float.NaN;

      // Compute lows and highs for last N weeks where N is the weeks parameter
      for (int i = 0; i < bars.Count; i++)
      {
        // Start calculating from X weeks before the last date available in dataset
        if (bars[i].StartTime >= startDate && startIndex == -1)
        {
          startIndex = i;
        }

        if (startIndex >= 0)
        {
          // Compute percent gain relative to period starting open price
          if (float.IsNaN(previousOpen))
          {
            // The open is fixed at the first bar in the window, so every gain is measured from
            // that one open. A zero or negative open gives NaN.
            previousOpen = bars[i].OpenPrice;
          }

          if (!float.IsNaN(previousOpen) && previousOpen > 0.0f)
          {
            pctGain[i] = (bars[i].ClosePrice - previousOpen) * 100.0f / previousOpen;
          }
          else
          {
            pctGain[i] = float.NaN;
          }

          if (float.IsNaN(previousMax) || previousMax < bars[i].HighPrice)
          {
            previousMax = bars[i].HighPrice;
            minmaxIndices[1] = i;
          }

          if (float.IsNaN(previousMin) || previousMin > bars[i].LowPrice)
          {
            previousMin = bars[i].LowPrice;
            minmaxIndices[0] = i;
          }
        }
        else
        {
          // Not in range, fill values with NaN
          highs[i] = lows[i] = pctGain[i] = float.NaN;
        }
      }

      // extend to the end of bar count + future bars
      for (int futureBarIndex = startIndex; futureBarIndex < highs.Length; futureBarIndex++)
      {
        highs[futureBarIndex] = previousMax;
        lows[futureBarIndex] = previousMin;
      }
    }

    public static bool IsPeriodStart(DateTime previousDate, DateTime startTime, StartsAt startsAt)
    {
      bool result;

      // Start of period calculation
      switch (startsAt)
      {
        case StartsAt.Year:
          // The first bar after DateTime.MinValue always counts as a year start.
          result = startTime.Year > previousDate.Year;
          break;
        case StartsAt.Quarter:
          // A quarter starts when the month changes and the previous bar's month is 3, 6, 9 or 12.
          result = startTime.Month != previousDate.Month && (previousDate.Month % 3 == 0);
          break;
        case StartsAt.Month:
          result = startTime.Month != previousDate.Month;
          break;
        case StartsAt.Week:
          // A new week starts when the day of week goes back, or when the same day of week follows a later date.
          // Assumes that previousDate is before startTime.
          result = (startTime.DayOfWeek < previousDate.DayOfWeek || (startTime.DayOfWeek == previousDate.DayOfWeek && startTime > previousDate));
          break;
        default:
          throw new ArgumentException($"{nameof(startsAt)} = {startsAt}");
      }

      return result;
    }

    public static bool IsSamePeriod(DateTime date1, DateTime date2, StartsAt startsAt)
    {
      bool result;

      // Start of period calculation
      switch (startsAt)
      {
        case StartsAt.Year:
          result = (date1.Year == date2.Year);
          break;
        case StartsAt.Quarter:
          result = date1.Year == date2.Year && (DateHelper.GetQuarter(date1) == DateHelper.GetQuarter(date2));
          break;
        case StartsAt.Month:
          // Compares months only, so the same month in different years counts as the same period.
          result = (date1.Month == date2.Month);
          break;
        case StartsAt.Week:
          result = (DateHelper.IsSameWeek(date1, date2));
          break;
        default:
          throw new ArgumentException($"{nameof(startsAt)} = {startsAt}");
      }

      return result;
    }

    public static bool IsPeriodStart(IBar previousBar, IBar bar, StartsAt startsAt) => IsPeriodStart(BarHelper.GetDate(previousBar), BarHelper.GetDate(bar), startsAt);

    public static bool IsSamePeriod(IBar previousBar, IBar bar, StartsAt startsAt) => IsSamePeriod(BarHelper.GetDate(previousBar), BarHelper.GetDate(bar), startsAt);

    /// <summary>Seasonal projection from the average ratio of prior seasons' close prices.</summary>
    public static void VerifiedSeasonal(IList<IBar> bars, IList<IBar> futureBars, SeasonLengthUnit seasonLengthUnit, int seasonLength, int seasonToSkip, int numberOfSeasons, int periodsGoingBack, SeasonLengthUnit periodsGoingBackUnit, out float[] flatLine, out float[] anchorLine, out float[] pforecastLine)
    {
      // "bars" is nullable, futureBars too. Determine size of arrays up front.
      int arraySize = (bars?.Count ?? 0) + (futureBars?.Count ?? 0);

      flatLine = ValueHelper.AsArray<float>(float.NaN, arraySize);
      pforecastLine = ValueHelper.AsArray<float>(float.NaN, arraySize);
      anchorLine = ValueHelper.AsArray<float>(float.NaN, arraySize);

      // For new entries there is no historical data and therefore no "bars"
      if (bars.IsNone()) return;

      int currentBarIndex = bars.Count - 1;
      var currentBar = bars[currentBarIndex];
      var points = new List<IBar>(bars);
      points.AddRange(futureBars.EmptyIfNull());

      // Get last bar in the past for which we will extend price to the present
      DateTime anchorDate = ShiftBackDate(currentBar.EndTime, 1, periodsGoingBackUnit, periodsGoingBack, DayOfWeek.Friday);

      // Initialise all historical bars including future ones to the latest close price
      var anchorBar = bars.FirstOrDefault(b => b.EndTime >= anchorDate);
      float closePriceAtAnchorDate = anchorBar.ClosePrice;
      // Bars ending before the anchor date stay NaN; every bar from the anchor on, future bars
      // included, gets the anchor close.
      flatLine = points.Select(b => b.EndTime < anchorDate ? float.NaN : closePriceAtAnchorDate).ToArray();

      // Get close prices in the anchor bar of prior seasons
      var priorSeasonClosePrices = new List<float>();
      // Seasons are collected in order until the first one that has no data. The season named by
      // seasonToSkip is left out but does not stop the loop.
      for (var seasonIndex = 1; seasonIndex <= numberOfSeasons; seasonIndex++)
      {
        if (seasonIndex != seasonToSkip)
        {
          var closePrice = GetClosePriceForSeason(points, anchorDate, seasonIndex, seasonLengthUnit, seasonLength);
          if (!closePrice.IsNumber())
            break;

          priorSeasonClosePrices.Add(closePrice);
        }
      }

      if (!priorSeasonClosePrices.IsAny())
        return;

      // Initialise anchors
      var anchorStartIndex = points.IndexOf(anchorBar);
      anchorLine[anchorStartIndex] = closePriceAtAnchorDate;
      var lastPforecastBar = 0f;
      var lastAverageRatio = 1f;

      // Loop following bars
      for (var i = anchorStartIndex + 1; i < points.Count(); i++)
      {
        var bar = points[i];
        // Loop through all seasons to compute the anchor line
        var seasonalClosePrices = new List<float>();
        for (var seasonIndex = 1; seasonIndex <= Math.Min(numberOfSeasons, priorSeasonClosePrices.Count); seasonIndex++)
        {
          if (seasonIndex != seasonToSkip)
          {
            var closePrice = GetClosePriceForSeason(points, bar.EndTime, seasonIndex, seasonLengthUnit, seasonLength);
            if (!closePrice.IsNumber())
              break;

            seasonalClosePrices.Add(closePrice);
          }
        }

        // Compute average ratio
        var ratios = priorSeasonClosePrices.Zip(seasonalClosePrices.Take(priorSeasonClosePrices.Count), (anchorClosePrice, barClosePrice) => barClosePrice / anchorClosePrice);
        if (ratios.Any())
          lastAverageRatio = ratios.Average();

        anchorLine[i] = lastAverageRatio * closePriceAtAnchorDate;

        // Compute phorecast line for forecast future bars
        if (i > currentBarIndex + 1)
        {
          pforecastLine[i] = anchorLine[i] - lastPforecastBar;
        }
        else if (i == currentBarIndex + 1)
        {
          // The first future bar starts from the predicted typical price, capped above by PHigh
          // and otherwise raised to PLow.
          pforecastLine[i] = currentBar.PTypical ?? float.NaN;
          if (currentBar.PHigh.HasValue && currentBar.PHigh.Value < pforecastLine[i])
            pforecastLine[i] = currentBar.PHigh.Value;

          else if (currentBar.PLow.HasValue && currentBar.PLow.Value > pforecastLine[i])
            pforecastLine[i] = currentBar.PLow.Value;

          // This gap between the anchor line and the first forecast is kept, so later forecast
          // bars follow the anchor line shifted by the same amount.
          lastPforecastBar = anchorLine[i] - pforecastLine[i];
        }
      }
    }

    private static float GetClosePriceForSeason(IList<IBar> bars, DateTime barDate, int seasonIndex, SeasonLengthUnit seasonLengthUnit, int seasonLength)
    {
      var seasonBar = GetSeasonBar(bars, barDate, seasonIndex, seasonLengthUnit, seasonLength);
      if (seasonBar == null)
        return float.NaN;

      return seasonBar.ClosePrice;
    }

    private static IBar GetSeasonBar(IList<IBar> bars, DateTime barDate, int seasonIndex, SeasonLengthUnit seasonLengthUnit, int seasonLength)
    {
      var seasonBarDate = ShiftBackDate(barDate, seasonIndex, seasonLengthUnit, seasonLength);

      // Verify our seasonBarDate is not outside the bounds of available bars
      if (!bars.Any(b => b.EndTime < seasonBarDate))
        return null;

      return bars.FirstOrDefault(b => b.EndTime >= seasonBarDate);
    }

    public static DateTime ShiftBackDate(DateTime barDate, int seasonIndex, SeasonLengthUnit seasonLengthUnit, int seasonLength, DayOfWeek? forceDayOfWeek = null)
    {
      var seasonBarDate = seasonLengthUnit switch
      {
        SeasonLengthUnit.Days => barDate.AddDays(-seasonIndex * seasonLength),
        SeasonLengthUnit.Weeks => barDate.AddDays(-7 * seasonIndex * seasonLength),
        SeasonLengthUnit.Months => barDate.AddMonths(-seasonIndex * seasonLength),
        SeasonLengthUnit.Quarters => barDate.AddMonths(-3 * seasonIndex * seasonLength),
        SeasonLengthUnit.Years => barDate.AddYears(-seasonIndex * seasonLength),
        _ => barDate.AddYears(-seasonIndex * seasonLength),
      };

      if (forceDayOfWeek.HasValue)
      {
        // Moves back to the requested weekday strictly before the shifted date: the offset runs
        // from -7 to -1 days. For a Wednesday with Friday forced, the offset is -5, which lands on
        // the previous Friday. The same weekday gives -7, a full week back.
        seasonBarDate = seasonBarDate.AddDays(-((seasonBarDate.DayOfWeek - forceDayOfWeek.Value + 6) % 7 + 1));
      }
      return seasonBarDate;
    }

    private static float[] GetPreviousValues(IList<IBar> bars, int index, int n, Func<IList<IBar>, int, float> modifier)
    {
      // Returns null when fewer than n bars precede index or index is past the end. For index 14
      // and n 14, the values come from bars 1 through 14, so each modifier may still read idx - 1.
      if ((index < n) || (index >= bars.Count))
        return null;

      var values = ValueHelper.AsArray<float>(float.NaN, n);
      // start from the index - n up to including index
      for (var i = 0; i < n; i++)
      {
        values[i] = modifier(bars, index - n + i + 1);
      }
      return values;
    }

    public static void TTMSqueeze(IList<IBar> bars, IList<IBar> futureBars, int length, out float[] osc, out float[] diff, out float[] squeeze, out float[] daysSinceSqueezeTriggered, out float[] momentum, bool lastOnly)
    {
      osc = null;
      diff = null;
      squeeze = null;
      daysSinceSqueezeTriggered = null;
      momentum = null;

      if (bars.IsNone()) return;

      // A single future bar gets its predicted typical price set before the vector copies the
      // bars.
      if (futureBars != null && futureBars.Count == 1)
      {
        futureBars[0].PTypical = futureBars[0].Typical;
      }

      var barVector = new BarVector(bars, futureBars);

      float[] basis;
      Industry.BollingerBands(barVector.Bars.ToList(), length, 2, out basis, out _, out _, out _, out _, out _);
      var bb_basis = new Vector(basis);
      float[] distma;
      Keltner(bars, futureBars, length, 1, out _, out distma, out _, out _, out _, out _);
      var dist = new Vector(distma);
      var (highest, lowest) = Vector.HighestLowest(length, barVector[BarField.High, false], barVector[BarField.Low, false]);
      var mid1 = (highest + lowest) / 2;
      var mid2 = mid1 + barVector[BarField.Close, false].SMA(length);
      var mid3 = mid2 / 2;
      osc = (barVector[BarField.Close, false] - mid3).LinReg(length).ToArray();

      diff = (bb_basis - dist).ToArray();

      // The squeeze, day-count and momentum outputs are filled only when lastOnly is set;
      // otherwise they stay null. Each filled array holds a value only at its last element.
      if (lastOnly)
      {
        CalculateTTMIntelliscanParameters(osc, diff, ref squeeze, ref daysSinceSqueezeTriggered, ref momentum);
      }
    }

    private static void CalculateTTMIntelliscanParameters(float[] osc, float[] diff, ref float[] squeeze, ref float[] daysSinceSqueezeTriggered, ref float[] momentum)
    {
      int lastIndex = diff.Length;

      squeeze = ValueHelper.AsArray<float>(float.NaN, lastIndex);
      daysSinceSqueezeTriggered = ValueHelper.AsArray<float>(float.NaN, lastIndex);
      momentum = ValueHelper.AsArray<float>(float.NaN, lastIndex);

      // Squeeze: 1 when the squeeze is on, i.e. volatility is statistically low.
      squeeze[lastIndex - 1] = IsSqueezeOnAtIndex(diff, lastIndex - 1) ? 1 : 0;

      if (IsSqueezeOnAtIndex(diff, lastIndex - 1))
      {
        // Count the days that the squeeze has been on
        var daysSinceSqueezeStart = 0;
        // Counts consecutive earlier indices with diff below zero, stopping at index 0 or at the
        // first bar where the squeeze is off. The last bar itself is not included in the count.
        for (int i = lastIndex - 1 - daysSinceSqueezeStart - 1; i >= 0 && IsSqueezeOnAtIndex(diff, i); daysSinceSqueezeStart++, i = lastIndex - 1 - daysSinceSqueezeStart - 1) ;
        daysSinceSqueezeTriggered[lastIndex - 1] = daysSinceSqueezeStart;
        return;
      }

      // Count the days that the squeeze has been off
      var daysSinceTrigger = 0;
      bool squeezeWasJustTriggered = false;
      // Walks back from the bar before the last until diff is below zero again. The stored value
      // is the number of off bars between that bar and the last one. If the squeeze was never on,
      // the value stays NaN.
      for (; !squeezeWasJustTriggered && (lastIndex - 1 - ++daysSinceTrigger) >= 0; squeezeWasJustTriggered = diff[lastIndex - 1 - daysSinceTrigger] < 0) ;
      if (squeezeWasJustTriggered)
        daysSinceSqueezeTriggered[lastIndex - 1] = daysSinceTrigger - 1;

      // Squeeze momentum: 2 rising above zero, -1 rising below zero, 1 falling above zero, -2 falling below zero.
      momentum[lastIndex - 1] = osc[lastIndex - 2] < osc[lastIndex - 1]
                                ? (osc[lastIndex - 1] >= 0
                                    ? 2
                                    : -1)
                                : (osc[lastIndex - 1] >= 0 ? 1 : -2);
    }

    /// <summary>
    /// The squeeze is on while the Bollinger basis minus the Keltner distance is below zero.
    /// </summary>
    private static bool IsSqueezeOnAtIndex(float[] diff, int index) => (diff[index] < 0);

    private static void AppendElement(ref float[] array, float element)
    {
      Array.Resize(ref array, array.Length + 1);
      array[array.Length - 1] = element;
    }

    /// <summary>Laguerre RSI with fractal energy gamma; the extra last element holds the forming bar computed from the predicted prices.</summary>
    internal static void LaguerreRSI(IList<IBar> bars, int FELength, IEnumerable<(string tag, float value)> constantValues, out float[] lrsi, out float[] gammaFE, out float[] daysSinceAbove, out float[] daysSinceBelow, out float[] rsiroc, out float[] feroc)
    {
      int barsCount = bars?.Count ?? 0;

      lrsi = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);
      gammaFE = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);
      daysSinceAbove = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);
      daysSinceBelow = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);

      rsiroc = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);
      feroc = ValueHelper.AsArray<float>(float.NaN, barsCount + 1);

      if (bars.IsNone()) return;

      float lrsiL0 = 0, lrsiL1 = 0, lrsiL2 = 0, lrsiL3 = 0;
      float lrsiL0Prev = 0, lrsiL1Prev = 0, lrsiL2Prev = 0, lrsiL3Prev = 0;

      var overSold = constantValues?.Where(v => v.tag.IsSame("OS")).Select(v => (float?)v.value).FirstOrDefault();
      var overBought = constantValues?.Where(v => v.tag.IsSame("OB")).Select(v => (float?)v.value).FirstOrDefault();

      float daysAboveValue = float.NaN;
      float daysBelowValue = float.NaN;

      // E.g. if FELength == 14, bars[0..13] == 14 == FELength elements
      for (int barIndex = FELength; barIndex <= barsCount; barIndex++)
      {
        float compP_L3;

        float[] sum_hc, highestCl, sum_lc, lowestCl;  // Variables reset every loop

        // barIndex == barsCount is the extra forming bar. It is built from the predicted P* prices
        // of the last real bar, and it is skipped when any of them is missing.
        if (barIndex == barsCount)
        {
          // When starting a new entry, we receive bars, but no quotes, thus PHigh etc. is null.
          if (bars[barIndex - 1].PTypical != null && bars[barIndex - 1].PHigh != null && bars[barIndex - 1].PLow != null && bars[barIndex - 1].PClose != null)
          {
            float compP_L0 = ((float)bars[barIndex - 1].PTypical + (float)bars[barIndex - 1].PClose) / 2;
            float maxP_L1 = Math.Max((float)bars[barIndex - 1].PHigh, bars[barIndex - 1].Close);
            float minP_L2 = Math.Min((float)bars[barIndex - 1].PLow, bars[barIndex - 1].Close);
            compP_L3 = (compP_L0 + maxP_L1 + minP_L2 + (float)bars[barIndex - 1].PClose) / 4;

            // Takes FELength - 1 real values; the predicted element appended below brings each
            // window back to FELength.
            sum_hc = GetPreviousValues(bars, barIndex - 1, FELength - 1 /* 14-1 for the 14 element array */, (brs, idx) => Math.Max(brs[idx].High, brs[idx - 1].Close));
            sum_lc = GetPreviousValues(bars, barIndex - 1, FELength - 1 /* 14-1 for the 14 element array */, (brs, idx) => Math.Min(brs[idx].Low, brs[idx - 1].Close));
            highestCl = GetPreviousValues(bars, barIndex - 1, FELength - 1 /* 14-1 for the 14 element array */, (brs, idx) => brs[idx].High);
            lowestCl = GetPreviousValues(bars, barIndex - 1, FELength - 1 /* 14-1 for the 14 element array */, (brs, idx) => brs[idx].Low);

            float newHighestElement = Math.Max((float)bars[barIndex - 1].PHigh, bars[barIndex - 1].Close);
            float newLowestElement = Math.Min((float)bars[barIndex - 1].PLow, bars[barIndex - 1].Close);

            float newHighestCl = (float)bars[barIndex - 1].PHigh;
            float newLowestCl = (float)bars[barIndex - 1].PLow;

            // The predicted values of the forming bar are appended to the previous values.
            AppendElement(ref sum_hc, newHighestElement);
            AppendElement(ref sum_lc, newLowestElement);
            AppendElement(ref highestCl, newHighestCl);
            AppendElement(ref lowestCl, newLowestCl);
          }
          else
          {
            break;
          }
        }
        else
        {
          float compP_L0 = (bars[barIndex].Open + bars[barIndex - 1].Close) / 2;
          float maxP_L1 = Math.Max(bars[barIndex].High, bars[barIndex - 1].Close);
          float minP_L2 = Math.Min(bars[barIndex].Low, bars[barIndex - 1].Close);
          compP_L3 = (compP_L0 + maxP_L1 + minP_L2 + bars[barIndex].Close) / 4;

          sum_hc = GetPreviousValues(bars, barIndex, FELength, (brs, idx) => Math.Max(brs[idx].High, brs[idx - 1].Close));
          sum_lc = GetPreviousValues(bars, barIndex, FELength, (brs, idx) => Math.Min(brs[idx].Low, brs[idx - 1].Close));
          highestCl = GetPreviousValues(bars, barIndex, FELength, (brs, idx) => brs[idx].High);
          lowestCl = GetPreviousValues(bars, barIndex, FELength, (brs, idx) => brs[idx].Low);
        }

        float feNominator = sum_hc.Zip(sum_lc, ((hc, lc) => hc - lc)).Sum();
        float feDenominator = highestCl.Max() - lowestCl.Min();

        if (feDenominator > 0)
        {
          // Fractal energy as a logarithm with base FELength of the path length over the range. A
          // flat range (denominator 0) skips the bar, which leaves lrsi and gammaFE NaN and the
          // filter state unchanged.
          float FE_log = (float)Math.Log(feNominator / feDenominator, FELength);
          gammaFE[barIndex] = 100 * FE_log;

          lrsiL0Prev = lrsiL0;
          lrsiL1Prev = lrsiL1;
          lrsiL2Prev = lrsiL2;
          lrsiL3Prev = lrsiL3;

          lrsiL0 = (1 - FE_log) * compP_L3 + FE_log * lrsiL0Prev;
          lrsiL1 = -FE_log * lrsiL0 + lrsiL0Prev + FE_log * lrsiL1Prev;
          lrsiL2 = -FE_log * lrsiL1 + lrsiL1Prev + FE_log * lrsiL2Prev;
          lrsiL3 = -FE_log * lrsiL2 + lrsiL2Prev + FE_log * lrsiL3Prev;

          float lrsiL0_SH, lrsiL0_SL;
          if (lrsiL0 >= lrsiL1)
          {
            lrsiL0_SH = lrsiL0 - lrsiL1;
            lrsiL0_SL = 0;
          }
          else
          {
            lrsiL0_SL = lrsiL1 - lrsiL0;
            lrsiL0_SH = 0;
          }

          float lrsiL1_SH, lrsiL1_SL;
          if (lrsiL1 >= lrsiL2)
          {
            lrsiL1_SH = lrsiL0_SH + lrsiL1 - lrsiL2;
            lrsiL1_SL = lrsiL0_SL;
          }
          else
          {
            lrsiL1_SL = lrsiL0_SL + lrsiL2 - lrsiL1;
            lrsiL1_SH = lrsiL0_SH;
          }

          float lrsiL2_SH, lrsiL2_SL;
          if (lrsiL2 >= lrsiL3)
          {
            lrsiL2_SH = lrsiL1_SH + lrsiL2 - lrsiL3;
            lrsiL2_SL = lrsiL1_SL;
          }
          else
          {
            lrsiL2_SL = lrsiL1_SL + lrsiL3 - lrsiL2;
            lrsiL2_SH = lrsiL1_SH;
          }

          if ((lrsiL2_SH + lrsiL2_SL) != 0)  // No division by zero.
          {
            lrsi[barIndex] = 100 * (lrsiL2_SH / (lrsiL2_SH + lrsiL2_SL));
          }
          else
          {
            lrsi[barIndex] = 0;
          }
        }

        // overBought and overSold are nullable. A missing tag or a NaN lrsi makes the comparison
        // false, so the counter is incremented.
        if (lrsi[barIndex] >= overBought)
        {
          daysSinceAbove[barIndex] = 0;
          daysAboveValue = 0;
        }
        else
        {
          // daysAboveValue starts as NaN and stays NaN until lrsi first reaches the level. Only
          // after that does the count of bars since then begin.
          daysSinceAbove[barIndex] = ++daysAboveValue;
        }

        if (lrsi[barIndex] <= overSold)
        {
          daysSinceBelow[barIndex] = 0;
          daysBelowValue = 0;
        }
        else
        {
          daysSinceBelow[barIndex] = ++daysBelowValue;
        }
      }

      int newBarsCount = lrsi.Length;
      // Needs at least two computed entries; with NaN in either one, the rate of change comes out
      // NaN.
      if (newBarsCount > 2)
      {
        rsiroc[newBarsCount - 1] = 100 * FastMathHelper.CalculateRateOfChange(lrsi[newBarsCount - 2], lrsi[newBarsCount - 1]);  // Percentage gain/loss from last bar
        feroc[newBarsCount - 1] = 100 * FastMathHelper.CalculateRateOfChange(gammaFE[newBarsCount - 2], gammaFE[newBarsCount - 1]);
      }
    }

    public static void Keltner(IList<IBar> bars, IList<IBar> futureBars, int periods, float multiplier, out float[] ema, out float[] upper, out float[] lower, out float[] belowDays, out float[] aboveDays, out float[] betweenDays)
    {
      betweenDays = null;
      ema = upper = lower = belowDays = aboveDays = null;

      if (bars.IsNone()) return;

      var barVector = new BarVector(bars, futureBars);
      var emaVec = barVector[BarField.Close, false].EMA(periods);
      var atr = barVector.Atr(periods);
      ema = emaVec.ToArray();
      upper = (emaVec + multiplier * atr).ToArray();
      lower = (emaVec - multiplier * atr).ToArray();

      var resetValue = 0;
      var aboveResetValue = 0;
      var belowResetValue = 0;
      var aboveValues = barVector[BarField.High, false];
      var belowValues = barVector[BarField.Low, false];

      aboveDays = ValueHelper.AsArray<float>(float.NaN, barVector.Count);
      belowDays = ValueHelper.AsArray<float>(float.NaN, barVector.Count);
      betweenDays = ValueHelper.AsArray<float>(float.NaN, barVector.Count);

      for (int i = 0; i < barVector.Count; i++)
      {
        // Each counter runs independently. A bar can count as above or below the band and never as
        // between. Zero streaks are stored as NaN.
        dt(ref aboveResetValue, (aboveValues[i] > upper[i]), aboveDays, i);
        dt(ref resetValue, (belowValues[i] < lower[i]), belowDays, i);
        dt(ref belowResetValue, (aboveValues[i] <= upper[i]) && (belowValues[i] >= lower[i]), betweenDays, i);
      }
    }

    public static float[] AverageTrueRangeEMA(IList<IBar> bars, int periods) => Shared.Industry.AverageTrueRangeEMA(bars, periods).Item1;

    /// <summary>VWAP anchored at the extreme bar of the current trend, with two ATR bands on each side. Values before the anchor stay NaN.</summary>
    internal static (float[] vwap, float[] upper1, float[] lower1, float[] upper2, float[] lower2) AnchoredVWAP(IList<IBar> bars, IList<IBar> futureBars, float atrMultiplier1, float atrMultiplier2, int atrPeriods, AnchoredVWAPRule anchorRule, int minPeriods)
    {
      var vwap = ValueHelper.AsArray<float>(float.NaN, bars.Count);
      var upper1 = ValueHelper.AsArray<float>(float.NaN, bars.Count);
      var lower1 = ValueHelper.AsArray<float>(float.NaN, bars.Count);
      var upper2 = ValueHelper.AsArray<float>(float.NaN, bars.Count);
      var lower2 = ValueHelper.AsArray<float>(float.NaN, bars.Count);

      var (anchorIndex, anchorField) = GetVWAPAnchorAutoIndex(bars, minPeriods, 5, anchorRule);
      if (anchorIndex < 0) return (vwap, upper1, lower1, upper2, lower2);

      var atr = VariousIndicators.AverageTrueRangeEMA(bars, atrPeriods);
      float cumPriceVolume = 0;
      float cumVolume = 0;
      // Price times volume and volume build up from the anchor onward; bars before the anchor stay
      // NaN.
      for (var i = anchorIndex; i < bars.Count; i++)
      {
        // The anchor field is the high in an uptrend and the low in a downtrend.
        cumPriceVolume = BarHelper.GetValue(bars[i], anchorField) * bars[i].Volume + cumPriceVolume;
        cumVolume = cumVolume + bars[i].Volume;
        vwap[i] = cumPriceVolume / cumVolume;
        upper1[i] = vwap[i] + (atr[i] * atrMultiplier1);
        lower1[i] = vwap[i] - (atr[i] * atrMultiplier1);
        upper2[i] = vwap[i] + (atr[i] * atrMultiplier2);
        lower2[i] = vwap[i] - (atr[i] * atrMultiplier2);
      }

      return (vwap, upper1, lower1, upper2, lower2);
    }

    private static (int AnchorIndexAutoX, BarField AnchorBarField) GetVWAPAnchorAutoIndex(IList<IBar> bars, int minPeriods, int minTrendLength, AnchoredVWAPRule anchorRule)
    {
      var tCrossShort = TradeShark.PTCrossShortVP(bars);
      var tCrossMedium = TradeShark.PTCrossMediumVP(bars);
      var tCrossLong = TradeShark.PTCrossLongVP(bars);

      if (tCrossShort.IsNone() || tCrossMedium.IsNone() || tCrossLong.IsNone())
        return (-1, default);

      int lastDownTrendBarIndex = bars.Count - 1;
      // Walks back to the last bar where the three crosses are strictly ordered one way. Reaching
      // index 0 means no trend, and no anchor is returned.
      while (lastDownTrendBarIndex > 0 && !IsDownTrend(lastDownTrendBarIndex) && !IsUpTrend(lastDownTrendBarIndex))
        lastDownTrendBarIndex--;

      if (lastDownTrendBarIndex == 0)
        return (-1, default);

      bool isDownTrend = IsDownTrend(lastDownTrendBarIndex);
      bool isUpTrend = IsUpTrend(lastDownTrendBarIndex);

      // Compute anchor start - beginning of this month, quarter, half year or year
      var currentBarStartTime = BarHelper.GetDate(bars.Last());
      DateTime currentPeriodStartDate = GetPeriodStartFn(currentBarStartTime);
      // Get the last period so we can exclude the bars that already belong to previous anchor
      var previousPeriodStartTime = currentPeriodStartDate.AddDays(-1);
      DateTime previousPeriodStartDate = GetPeriodStartFn(previousPeriodStartTime);

      // Find lowest/highest candle that has a minimum of minPeriods after it
      int lastAllowedBarIndex = bars.Count - minPeriods;
      // Candidate extremes must fall between the previous and the current period start and leave
      // at least minPeriods bars after them.
      var extremeBars = bars.Select((bar, idx) => (bar, idx)).Where(IsValidIndex).Where(HasValidPeriod);
      // Item1 is the lowest-low bar, used in a downtrend; Item2 is the highest-high bar, used in
      // an uptrend.
      var extremus = extremeBars.MinMaxBy(x => x.bar.Low, x => x.bar.High, true);

      if (extremus == null)
        return (-1, default);

      return (AnchorIndexAutoX: AutoIndex(), AnchorBarField: PriceBarField());

      bool IsDownTrend(int index) => tCrossShort.ElementAtOrDefault(index) < tCrossMedium.ElementAtOrDefault(index) && tCrossMedium.ElementAtOrDefault(index) < tCrossLong.ElementAtOrDefault(index);
      bool IsUpTrend(int index) => tCrossShort.ElementAtOrDefault(index) > tCrossMedium.ElementAtOrDefault(index) && tCrossMedium.ElementAtOrDefault(index) > tCrossLong.ElementAtOrDefault(index);
      DateTime GetPeriodStartFn(DateTime date) => anchorRule switch
      {
        AnchoredVWAPRule.Month => DateHelper.GetMonthStart(date),
        AnchoredVWAPRule.Quarter => DateHelper.GetQuarterStart(date),
        AnchoredVWAPRule.SixMonths => DateHelper.GetSixMonthsStart(date),
        AnchoredVWAPRule.Year => DateHelper.GetYearStart(date),
        AnchoredVWAPRule.YearToDate => DateHelper.GetYearStart(date),
        _ => DateHelper.GetQuarterStart(date)
      };
      bool HasValidPeriod((IBar bar, int idx) x) => ValueHelper.IsBetween(BarHelper.GetDate(x.bar), previousPeriodStartDate, currentPeriodStartDate);  // Ensure valid date for the current period
      bool IsValidIndex((IBar bar, int idx) x) => x.idx <= lastAllowedBarIndex;  // Remove last bars for minimum periods
      bool PrevMonthStartDate((IBar bar, int idx) x) => BarHelper.GetDate(x.bar) >= currentPeriodStartDate;

      int AutoIndex()
      {
        if (anchorRule == AnchoredVWAPRule.YearToDate)
        {
          // Select first bar in the current period
          return bars.Select((bar, idx) => (bar, idx)).FirstOrDefault(PrevMonthStartDate).idx;
        }

        if (isDownTrend)
        {
          return extremus.Value.Item1.idx;
        }

        if (isUpTrend)
        {
          return extremus.Value.Item2.idx;
        }

        return -1;
      }
      BarField PriceBarField() => isUpTrend ? BarField.High : isDownTrend ? BarField.Low : 0;
    }

    internal static void dt(ref int count, bool trendCondition, float[] counts, int index)
    {
      if (trendCondition)
      {
        count++;
      }
      else
      {
        count = 0;
      }

      // Zero becomes NaN, so only bars inside an active streak show a count, starting at 1.
      counts[index] = (count > 0) ? count : float.NaN;
    }
  }
}
