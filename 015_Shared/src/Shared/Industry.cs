/*
 * Computes per-bar technical indicator series (true-range averages, bands, oscillators,
 * directional movement, strength and money-flow indexes) from a list of price bars, returning
 * float arrays aligned index for index with the input. Many methods mix each bar's actual high,
 * low, close or typical price with the predicted PHigh, PLow and PTypical values carried on the
 * same bar, usually treating the prediction on bar i as one extra step after the actual data; a
 * missing prediction reads as 0 through GetValueOrDefault. Warm-up-sensitive outputs are allocated
 * by FastMathPredictive.GetValues, whose boolean result decides whether any work is done, so short
 * inputs still get arrays back. Threshold-based day counters read their levels from optional
 * key/value constants, and a missing key leaves a null threshold against which every comparison is
 * false. The two Welles Wilder smoothing helpers here are shared by the directional-movement and
 * RSI methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using TaldaDex.Code;
using Shared.Code;
using Vector = TaldaDex.Code.Vector;

namespace Shared
{
    public static class Industry
    {
	/// <summary>
	/// Builds two true-range series, one from each bar against the previous close and one from the
	/// bar's predicted high and low against its own close, then smooths them together with the
	/// predictive EMA. Index 0 of both inputs stays 0 because there is no previous bar. The second
	/// result holds the percent change between consecutive EMA values, e.g. 2.0 then 2.5 gives 25.
	/// Float division by a zero previous value yields an infinite or NaN change instead of
	/// throwing.
	/// </summary>
	internal static (float[] atr, float[] atrP) AverageTrueRangeEMA(IList<IBar> bars, int periods)
	{
	    float[] calculated = new float[bars.Count];
	    float[] predicted = new float[bars.Count];

	    for (int b = 1; b < bars.Count; b++)
	    {
		IBar bar = bars[b];
		IBar pastbar = bars[b - 1];
		calculated[b] = FastMathHelper.GetTrueRange(bar.HighPrice, bar.LowPrice, pastbar.ClosePrice);
		predicted[b] = FastMathHelper.GetTrueRange(bar.PHigh.GetValueOrDefault(), bar.PLow.GetValueOrDefault(), bar.ClosePrice);
	    }

	    float[] ema = FastMathPredictive.ExponentialMovingAverage(calculated, predicted, periods, 1);

	    // A leading NaN stands in front of the pairwise changes, since the first EMA value has
	    // nothing before it to compare against.
	    float[] changes = ValueHelper.AsArray<float>(float.NaN)
		.Concat(ema.SelectWithPrevious((v, pv) => ((v - pv) * 100) / pv))
		.ToArray();
	    return (ema, changes);
	}

	/// <summary>
	/// Computes bands around the predicted simple moving average and, for the last bar only, how
	/// many consecutive trailing bars closed above, below or inside them. The band arrays are
	/// allocated before the length check, so callers always get arrays back even when nothing is
	/// computed.
	/// </summary>
	internal static void BollingerBands(IList<IBar> bars, int periods, float stdDeviationMultiple, out float[] upperBand, out float[] lowerBand, out float[] middle, out float[] belowDays, out float[] aboveDays, out float[] betweenDays)
	{
	    float[] a = FastMathPredictive.BarFieldToArray(bars, BarField.MidPoint); // Actual
	    float[] p = FastMathPredictive.BarFieldToArray(bars, BarField.PMedian); // Predicted

	    float[] aSMA = FastMathHelper.SimpleMovingAverage(a, periods); // Actual moving average

	    float[] pSMA = FastMathPredictive.SimpleMovingAverage(a, p, periods); // Predicted moving average

	    bool isLongEnough = FastMathPredictive.GetValues(bars.Count, periods, out upperBand);
	    FastMathPredictive.GetValues(bars.Count, periods, out lowerBand);
	    FastMathPredictive.GetValues(bars.Count, periods, out middle);
	    FastMathPredictive.GetValues(bars.Count, periods, out belowDays);
	    FastMathPredictive.GetValues(bars.Count, periods, out aboveDays);
	    FastMathPredictive.GetValues(bars.Count, periods, out betweenDays);

	    int overHalfBelow = 0;
	    int overHalfAbove = 0;
	    int overHalfBetween = 0;
	    bool belowCount = true;
	    bool aboveCount = true;
	    bool betweenCount = true;

	    if (!isLongEnough)
		return;

	    // Walks backwards from the last bar so the streak counters below measure runs that end at
	    // the newest bar. The lowest bar is periods - 2 because the shifted index on the actual
	    // values still reads a[0] when actualBar is -1.
	    for (int bar = bars.Count - 1; bar >= periods - 2; bar--)
	    {
		float variance = 0F;
		// The window holds periods - 1 actual midpoints ending at bar, read one slot ahead through
		// a[actualBar + 1], plus the predicted median at bar as its final element. Actual points
		// are measured from the actual SMA and the predicted point from the predicted SMA.
		for (int actualBar = bar - periods + 1; actualBar <= bar; actualBar++)
		{
		    float v = ((actualBar < bar) ? (a[actualBar + 1] - aSMA[bar]) : (p[actualBar] - pSMA[bar]));

		    v *= v;
		    variance += v;
		}

		// Population deviation: the sum is divided by periods, not periods - 1.
		float sd = (float)Math.Sqrt(variance / periods);
		upperBand[bar] = pSMA[bar] + stdDeviationMultiple * sd;
		lowerBand[bar] = pSMA[bar] - stdDeviationMultiple * sd;
		middle[bar] = pSMA[bar];

		// Each flag is overwritten by its own test, so the first bar that fails stops that count
		// for good. For example, if the last three highs are above the upper band and the fourth
		// from the end is not, the above count is 3.
		if (aboveCount)
		    if (aboveCount = (bars[bar].HighPrice > upperBand[bar]))
			overHalfAbove++;

		if (belowCount)
		    if (belowCount = (bars[bar].LowPrice < lowerBand[bar]))
			overHalfBelow++;

		if (betweenCount)
		    if (betweenCount = (bars[bar].HighPrice <= upperBand[bar] && bars[bar].LowPrice >= lowerBand[bar]))
			overHalfBetween++;
	    }

	    // Only the last slot receives a count, and a count of zero is stored as NaN.
	    aboveDays[bars.Count - 1] = (overHalfAbove > 0 ? overHalfAbove : float.NaN);
	    belowDays[bars.Count - 1] = (overHalfBelow > 0 ? overHalfBelow : float.NaN);
	    betweenDays[bars.Count - 1] = (overHalfBetween > 0 ? overHalfBetween : float.NaN);
	}

	/// <summary>
	/// Up minus down from Aroon, filled from periods - 2 onward; earlier slots keep whatever
	/// GetValues put there.
	/// </summary>
	internal static float[] AroonOscillator(IList<IBar> bars, int periods)
	{
	    if (!FastMathPredictive.GetValues(bars.Count, periods, out float[] outosc))
		return outosc;

	    Aroon(bars, periods, out float[] outups, out float[] outdowns);

	    for (int bar = periods - 2; bar < bars.Count; bar++)
		outosc[bar] = outups[bar] - outdowns[bar];

	    return outosc;
	}

	/// <summary>
	/// For each bar, the window covers periods - 1 actual bars ending at bar plus one predicted
	/// slot taken from bar's own PHigh and PLow. Starting at periods - 2 makes the first window
	/// begin exactly at index 0.
	/// </summary>
	internal static void Aroon(IList<IBar> bars, int periods, out float[] ups, out float[] downs)
	{
	    bool longEnough = FastMathPredictive.GetValues(bars.Count, periods, out ups);
	    FastMathPredictive.GetValues(bars.Count, periods, out downs);

	    if (!longEnough)
		return;

	    for (int bar = periods - 2; bar < bars.Count; bar++)
	    {
		float highest = float.MinValue, lowest = float.MaxValue;
		int hi = -1, lo = -1;
		for (int actualBar = bar - periods + 2; actualBar <= bar + 1; actualBar++)
		{
		    float h, l;
		    if (actualBar != bar + 1)
		    {
			h = bars[actualBar].HighPrice;
			l = bars[actualBar].LowPrice;
		    }
		    else
		    {
			h = bars[actualBar - 1].PHigh.GetValueOrDefault();
			l = bars[actualBar - 1].PLow.GetValueOrDefault();
		    }

		    // Using >= and <= lets later bars win ties, so the index of the most recent extreme is
		    // kept.
		    bool isHigh = h >= highest;
		    bool isLow = l <= lowest;
		    if (isHigh)
		    {
			highest = h;
			hi = actualBar;
		    }
		    if (isLow)
		    {
			lowest = l;
			lo = actualBar;
		    }
		}

		// Scores how recently the extreme occurred. With periods 5 and bar 10 the window is 7..11;
		// a high found at 10 gives 100 * 5 / 5 = 100, and one found at 7 gives 100 * 2 / 5 = 40.
		ups[bar] = 100f * (periods - (bar - hi)) / periods;
		downs[bar] = 100f * (periods - (bar - lo)) / periods;
	    }
	}

	/// <summary>
	/// Measures the percent change in the smoothed high-low range over periods bars, with actual
	/// ranges and predicted ranges smoothed together by the predictive EMA.
	/// </summary>
	internal static float[] ChaikinVolatility(IList<IBar> bars, int periods)
	{
	    bool longEnough = FastMathPredictive.GetValues(bars.Count, periods, out float[] outvolat);
	    if (!longEnough)
		return outvolat;

	    float[] ranges = new float[bars.Count];
	    float[] pranges = new float[bars.Count];

	    for (int bar = 0; bar < bars.Count; bar++)
	    {
		IBar current = bars[bar];
		ranges[bar] = current.HighPrice - current.LowPrice;
		pranges[bar] = current.PHigh.GetValueOrDefault() - current.PLow.GetValueOrDefault();
	    }

	    float[] emaranges = FastMathPredictive.ExponentialMovingAverage(ranges, pranges, periods);

	    // Starts at periods so that bar - periods is a valid index. A zero earlier value skips the
	    // bar and leaves its GetValues default.
	    for (int bar = periods; bar < bars.Count; bar++)
	    {
		float earlier = emaranges[bar - periods];
		float current = emaranges[bar];
		if (earlier != 0)
		    outvolat[bar] = 100 * (current - earlier) / earlier;
	    }

	    return outvolat;
	}

	/// <summary>
	/// Follows the Wilder directional-movement pipeline: true range and plus/minus movement,
	/// predictive Wilder smoothing, DI lines as percentages of the smoothed range, then ADX as the
	/// plain Wilder smoothing of DX, and ADXR as an average of ADX values periods bars apart.
	/// </summary>
	internal static void DirectionalMovementSystem(IList<IBar> bars, int periods, out float[] outadx, out float[] outdiPlus, out float[] outdiMinus, out float[] outadxr)
	{
	    float[] adxr = new float[bars.Count];
	    float[] adx = new float[bars.Count];
	    float[] tr = new float[bars.Count];
	    float[] ptr = new float[bars.Count];

	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		IBar current = bars[bar];
		tr[bar] = FastMathHelper.GetTrueRange(current.HighPrice, current.LowPrice, bars[bar - 1].ClosePrice);
		ptr[bar] = FastMathHelper.GetTrueRange(current.PHigh.GetValueOrDefault(), current.PLow.GetValueOrDefault(), current.ClosePrice);
	    }

	    float[] diPlusdm = new float[bars.Count];
	    float[] pdiPlusdm = new float[bars.Count];
	    float[] diMinusdm = new float[bars.Count];
	    float[] pdiMinusdm = new float[bars.Count];

	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		IBar current = bars[bar];
		IBar prev = bars[bar - 1];
		{
		    float diff = current.HighPrice - prev.HighPrice;
		    float diffM = prev.LowPrice - current.LowPrice;
		    // Only the larger positive move counts. Equal up and down moves, or moves that are not
		    // positive, leave both slots at 0.
		    if (diff > 0 && diff > diffM)
			diPlusdm[bar] = diff;
		    if (diffM > 0 && diffM > diff)
			diMinusdm[bar] = diffM;
		}

		{
		    // The predicted movement compares the bar's predicted extremes with its own actual
		    // high and low, not with the previous bar.
		    float diff = current.PHigh.GetValueOrDefault() - current.HighPrice;
		    float diffM = current.LowPrice - current.PLow.GetValueOrDefault();
		    if (diff > 0 && diff > diffM)
			pdiPlusdm[bar] = diff;
		    if (diffM > 0 && diffM > diff)
			pdiMinusdm[bar] = diffM;
		}
	    }

	    {
		float[] mtr = WellesWilderSmoothingP(tr, ptr, periods);
		float[] odiPlusdm = WellesWilderSmoothingP(diPlusdm, pdiPlusdm, periods);
		float[] odiMinusdm = WellesWilderSmoothingP(diMinusdm, pdiMinusdm, periods);

		for (int bar = 1; bar < bars.Count; bar++)
		{
		    float trueRange = mtr[bar];
		    // A zero smoothed range sets both DI values to 0 rather than dividing by it.
		    if (trueRange != 0)
		    {
			odiPlusdm[bar] = 100.0f * odiPlusdm[bar] / trueRange;
			odiMinusdm[bar] = 100.0f * odiMinusdm[bar] / trueRange;
		    }
		    else
		    {
			odiPlusdm[bar] = 0;
			odiMinusdm[bar] = 0;
		    }
		}
		outdiPlus = odiPlusdm;
		outdiMinus = odiMinusdm;
	    }
	    {
		float[] rdis = new float[bars.Count];
		for (int bar = 1; bar < bars.Count; bar++)
		{
		    // DX is the DI spread as a percentage of their sum, e.g. DI+ 30 and DI- 10 give 100 *
		    // 20 / 40 = 50. A zero sum leaves DX at 0.
		    float sum = outdiPlus[bar] + outdiMinus[bar];
		    if(sum != 0)
			rdis[bar] = (100 * Math.Abs(outdiPlus[bar] - outdiMinus[bar]) / sum);
		}

		adx = WellesWilderSmoothing(rdis, periods);
	    }

	    // The two slots before ADXR can be formed are set to NaN when they exist. Slots below
	    // periods - 1 stay 0.
	    if (bars.Count >= periods)
		adxr[periods - 1] = float.NaN;

	    if (bars.Count >= periods + 1)
		adxr[periods] = float.NaN;

	    // ADXR averages ADX now with ADX periods bars earlier, e.g. 30 and 20 give 25.
	    for (int bar = periods + 1; bar < bars.Count; bar++)
		adxr[bar] = (adx[bar] + adx[bar - periods]) / 2;

	    outadx = adx;
	    outadxr = adxr;
	}

	/// <summary>
	/// Recursive Wilder smoothing seeded with the first value: each output is (previous * (periods
	/// - 1) + value) / periods. With periods 14, previous 10 and value 24, the result is (130 + 24)
	/// / 14 = 11. Fewer than two inputs return all zeros.
	/// </summary>
	public static float[] WellesWilderSmoothing(float[] data, int periods)
	{
	    if(periods < 2)
		throw new ArgumentException("Periods must be greater than zero.", nameof(periods));

	    float[] outwws = new float[data.Length];

	    if (data.Length < 2)
		return outwws;

	    int index = 0;
	    float previous = data[index];
	    outwws[index] = previous;
	    // When index 1 is NaN, the seed is marked NaN too, the leading NaN run is copied through,
	    // and smoothing restarts from the first real value after it.
	    if (++index < outwws.Length && float.IsNaN(data[index]))
	    {
		outwws[index - 1] = float.NaN;
		while (index < outwws.Length && float.IsNaN(data[index]))
		    outwws[index++] = float.NaN;
		previous = data[index];
		outwws[index] = previous;
	    }

	    for (int i = index + 1; i < outwws.Length; i++)
	    {
		previous = (previous * (periods - 1) + data[i]) / periods;
		outwws[i] = previous;
	    }

	    return outwws;

	}
	
	/// <summary>
	/// Keeps a running Wilder average z over actual data only, and emits for each slot one extra
	/// smoothing step using the predicted value, without feeding that step back into z. For
	/// example, with periods 5, z = 10 and predicted value 15, the output is (40 + 15) / 5 = 11,
	/// while the next step still continues from 10. Slot 0 is the raw first value.
	/// </summary>
	public static float[] WellesWilderSmoothingP(float[] data, float[] pdata, int periods)
	{
	    if(periods < 2)
		throw new ArgumentException("Periods must be greater than zero.", nameof(periods));

	    float[] outwws = new float[data.Length];

	    if (data.Length < 2)
		return outwws;
	    
	    float z = data[0];
	    outwws[0] = z;
	    for (int i = 1; i < outwws.Length; i++)
	    {
		z = (z * (periods - 1) + data[i]) / periods;
		outwws[i] = (z * (periods - 1) + pdata[i]) / periods;
	    }

	    return outwws;
	}

	/// <summary>
	/// Outputs are sized to the bar count, or to 0 for a null list, before the empty check, so
	/// callers never get null arrays.
	/// </summary>
	internal static void AverageDirectionalIndex(IList<IBar> bars, IEnumerable<(string key, float value)> constantValues, int periods, out float[] adx, out float[] adxroc, out float[] daysAboveThreashold)
	{
	    adx = ValueHelper.AsArray<float>(0, bars?.Count ?? 0);
	    adxroc = ValueHelper.AsArray<float>(float.NaN, bars?.Count ?? 0);
	    daysAboveThreashold = ValueHelper.AsArray<float>(0, bars?.Count ?? 0);

	    if (LinqHelper.IsNone(bars))
		return;

	    float[] up = ValueHelper.AsArray<float>(0, bars.Count),
		down = ValueHelper.AsArray<float>(0, bars.Count),
		tr = ValueHelper.AsArray<float>(0, bars.Count),
		pup = ValueHelper.AsArray<float>(0, bars.Count),
		pdown = ValueHelper.AsArray<float>(0, bars.Count),
		ptr = ValueHelper.AsArray<float>(0, bars.Count),
		plus = ValueHelper.AsArray<float>(0, bars.Count),
		minus = ValueHelper.AsArray<float>(0, bars.Count),
		pplus = ValueHelper.AsArray<float>(0, bars.Count),
		pminus = ValueHelper.AsArray<float>(0, bars.Count);

	    bars.ForEach((b, i) =>
	    {
		if (i == 0) return;

		up[i] = b.High - bars[i - 1].High;
		down[i] = bars[i - 1].Low - b.Low;
		tr[i] = FastMathHelper.GetTrueRange(b.HighPrice, b.LowPrice, bars[i - 1].ClosePrice);
		pup[i] = b.PHigh.GetValueOrDefault() - bars[i - 1].PHigh.GetValueOrDefault();
		pdown[i] = bars[i - 1].PLow.GetValueOrDefault() - b.PLow.GetValueOrDefault();
		// The third argument rearranges typical = (high + low + close) / 3 to recover the previous
		// bar's predicted close from its predicted typical, high and low, provided PTypical
		// follows that relation.
		ptr[i] = FastMathHelper.GetTrueRange(b.PHigh.GetValueOrDefault(), b.PLow.GetValueOrDefault(), 3 * bars[i - 1].PTypical.GetValueOrDefault() - bars[i - 1].PHigh.GetValueOrDefault() - bars[i - 1].PLow.GetValueOrDefault());
		// Standard movement rule: only the larger positive move counts, and ties count as neither.
		plus[i] = up[i] > down[i] && up[i] > 0 ? up[i] : 0;
		minus[i] = down[i] > up[i] && down[i] > 0 ? down[i] : 0;
		pplus[i] = pup[i] > pdown[i] && pup[i] > 0 ? pup[i] : 0;
		pminus[i] = pdown[i] > pup[i] && pdown[i] > 0 ? pdown[i] : 0;
	    });

	    plus = FastMathHelper.RunningMovingAverageP(plus, pplus, periods);
	    minus = FastMathHelper.RunningMovingAverageP(minus, pminus, periods);
	    tr = FastMathHelper.RunningMovingAverageP(tr, ptr, periods);
	    float[] rawADX = ValueHelper.AsArray<float>(0, bars.Count);

	    plus.ForEach((p, i) =>
	    {
		// The DI divisions have no guard on tr, but a near-zero DI sum is replaced by 1 so DX
		// stays finite.
		plus[i] = 100 * plus[i] / tr[i];
		minus[i] = 100 * minus[i] / tr[i];
		float sum = plus[i] + minus[i];
		float diff = Math.Abs(plus[i] - minus[i]);
		rawADX[i] = 100 * diff / (FastMathHelper.IsNearZero(sum) ? 1 : sum);
	    });

	    adx = FastMathHelper.RunningMovingAverage(rawADX, periods);

	    // The threshold comes from the "At20" constant. Without it the threshold is null, the >=
	    // test is always false, and the day count is 0.
	    float? threshold = constantValues?.Where(v => "At20".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();

	    if (adx.Length >= 2)
	    {
		int last = adx.Length;

		// The rate of change and the days-above count are written only into the last slot; earlier
		// slots keep NaN and 0.
		adxroc[last - 1] = 100 * FastMathHelper.CalculateRateOfChange(adx[last - 2], adx[last - 1]);

		int aboveCount = 0;

		// Counts the unbroken run of trailing ADX values at or above the threshold. With values
		// ending 18, 22, 25 and threshold 20, the count is 2.
		while (last - aboveCount - 1 >= 0 && adx[last - aboveCount - 1] >= threshold)
		    aboveCount++;

		daysAboveThreashold[last - 1] = aboveCount;
	    }
	}

	/// <summary>
	/// The MACD line is the short predictive exponential average minus the long one. The trigger is
	/// an EMA of that line, the histogram is line minus trigger, and roc is the percent change of
	/// the line from bar to bar, with slot 0 left at 0.
	/// </summary>
	internal static (float[] macd, float[] trigger, float[] histogram, float[] roc) MACD(IList<IBar> bars, BarField barfield, int periodsShort, int periodsLong, int periodsTrigger, CalcOptions options)
	{
	    float[] outmovavg = new float[bars.Count];
	    float[] outroc = new float[bars.Count];

	    float[] shortEMA = FastMathPredictive.PMovingAverage(bars, barfield, periodsShort, MovingAverageType.Exponential, options);
	    float[] longEMA = FastMathPredictive.PMovingAverage(bars, barfield, periodsLong, MovingAverageType.Exponential, options);
	    for (int i = 0; i < bars.Count; i++)
		outmovavg[i] = shortEMA[i] - longEMA[i];
	    
	    float[] outtrigger = FastMathHelper.ExponentialMovingAverage(outmovavg, periodsTrigger);

	    float[] outhistogram = new float[bars.Count];
	    for (int i = 0; i < bars.Count; i++)
	    {
		outhistogram[i] = outmovavg[i] - outtrigger[i];
		if (i > 0)
		    outroc[i] = 100 * FastMathHelper.CalculateRateOfChange(outmovavg[i - 1], outmovavg[i]);
	    }

	    return (outmovavg, outtrigger, outhistogram, outroc);
	}

	/// <summary>
	/// Same MACD line, trigger and histogram, but built from the non-predictive moving average and
	/// with no rate of change.
	/// </summary>
	internal static void MACDNonP(IList<IBar> bars, BarField barfield, int periodsShort, int periodsLong, int periodsTrigger, out float[] outmovavg, out float[] outtrigger, out float[] outhistogram)
	{
	    outmovavg = new float[bars.Count];

	    float[] shortEMA = FastMathPredictive.MovingAverage(bars, barfield, periodsShort, MovingAverageType.Exponential);
	    float[] longEMA = FastMathPredictive.MovingAverage(bars, barfield, periodsLong, MovingAverageType.Exponential);
	    for (int i = 0; i < bars.Count; i++)
		outmovavg[i] = shortEMA[i] - longEMA[i];

	    outtrigger = FastMathHelper.ExponentialMovingAverage(outmovavg, periodsTrigger);

	    outhistogram = new float[bars.Count];
	    for (int i = 0; i < bars.Count; i++)
		outhistogram[i] = outmovavg[i] - outtrigger[i];
	}

	/// <summary>
	/// Up and down moves of the typical price are smoothed with WellesWilderSmoothingP, where each
	/// bar's predicted move runs from its actual typical to its predicted typical. RSI = 100 - 100
	/// / (1 + up / down); for example up 2 and down 1 give 66.67. The second and third tuple
	/// members are always null.
	/// </summary>
	internal static (float[] rsi, float[] dummy1, float[] dummy2, float[] roc) RelativeStrengthIndex(IList<IBar> bars, int periods)
	{
	    float[] plus = new float[bars.Count],
		pplus = new float[bars.Count],
		minus = new float[bars.Count],
		pminus = new float[bars.Count],
		roc = new float[bars.Count];

	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		float newValue = bars[bar].Typical;
		float pastValue = bars[bar - 1].Typical;
		// A zero change is booked as a zero gain, so it adds to neither side.
		if (newValue >= pastValue) //0 diff was toss-up
		    plus[bar] = newValue - pastValue;
		else
		    minus[bar] = pastValue - newValue;

		pastValue = newValue;
		newValue = bars[bar].PTypical.GetValueOrDefault();
		if (newValue >= pastValue)
		    pplus[bar] = newValue - pastValue;
		else
		    pminus[bar] = pastValue - newValue;
	    }

	    {
		float[] sma5plus = WellesWilderSmoothingP(plus, pplus, periods);
		float[] sma5minus = WellesWilderSmoothingP(minus, pminus, periods);
		float[] outrsi = new float[bars.Count];

		for (int bar = 0; bar < bars.Count; bar++)
		{
		    float sma5p = sma5plus[bar];
		    float sma5m = sma5minus[bar];
		    // NaN averages give NaN, while a zero down average leaves the slot at 0 instead of
		    // 100.
		    if (float.IsNaN(sma5p) || float.IsNaN(sma5m))
			outrsi[bar] = float.NaN;
		    else if (sma5m != 0)
			outrsi[bar] = (100 - 100 / (1 + sma5p / sma5m));

		    if (bar > 0)
			roc[bar] = 100 * FastMathHelper.CalculateRateOfChange(outrsi[bar - 1], outrsi[bar]);
		}

		return (outrsi, null, null, roc);
	    }
	}

	/// <summary>
	/// Recomputes each bar's RSI from scratch with an exponential average over a fixed lookback,
	/// instead of carrying state forward. With periods 14, the lookback is (int)(2.5 * 15) = 37
	/// bars and k = 2 / 15 ≈ 0.133. The work is therefore proportional to bar count times lookback.
	/// Slot 0 stays 0 and feeds the first rate of change.
	/// </summary>
	internal static (float[] rsi, float[] daysAbove, float[] daysBelow, float[] roc) RelativeStrengthIndexVP(IList<IBar> bars, int periods, IEnumerable<(string key, float value)> constantValues, CalcOptions options)
	{
	    int stabilization = (int)(2.5 * (periods + 1));
	    float k = 2f / (periods + 1);

	    float[]
		outrsi = new float[bars.Count],
		outroc = new float[bars.Count],
		outdaysAbove = ValueHelper.AsArray<float>(float.NaN, bars.Count),
		outdaysBelow = ValueHelper.AsArray<float>(float.NaN, bars.Count);

	    float? threshB = constantValues?.Where(v => "Oversold".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();
	    float? threshA = constantValues?.Where(v => "Overbought".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();

	    float daysAbove = float.NaN, daysBelow = float.NaN;
	    for (int i = 1; i < bars.Count; i++)
	    {
		int start = i - stabilization;
		if (start < 0) start = 0;

		float newValue = bars[start].Typical;
		// The averages are seeded with the move into the start bar; at the first bar the past and
		// new values are equal, so the seed is 0.
		float pastValue = (start <= 0 ? bars[0].Typical : bars[start - 1].Typical);

		float upAverage = (newValue > pastValue ? newValue - pastValue : 0);
		float downAverage = (newValue < pastValue ? pastValue - newValue : 0);

		{
		    pastValue = newValue;
		    // Unless only actual values are requested, one extra step at b = i + 1 uses
		    // bars[i].PTypical as the next price.
		    int stop = (options.UseActualValues ? i : i + 1);
		    for (int b = start + 1; b <= stop; b++)
		    {
			newValue = (b > i ? bars[b - 1].PTypical.GetValueOrDefault() : bars[b].Typical);
			float plus = (newValue > pastValue ? newValue - pastValue : 0);
			float minus = (newValue < pastValue ? pastValue - newValue : 0);
			upAverage = FastMathHelper.AccumulateEMA(k, plus, upAverage);
			downAverage = FastMathHelper.AccumulateEMA(k, minus, downAverage);

			pastValue = newValue;
		    }
		}

		// A zero downAverage makes w infinite and the value 100; when both are zero, w is NaN.
		float w = upAverage / downAverage;
		float rs = 100 - 100 / (1 + w);
		outrsi[i] = rs;

		// The day counters begin as NaN, and NaN + 1 stays NaN, so they only produce numbers after
		// the first reset. Reaching the threshold stores 0, and each later bar stores one more,
		// e.g. 0, 1, 2. A null threshold never resets.
		if (rs >= threshA)
		    outdaysAbove[i] = daysAbove = 0;
		else
		    outdaysAbove[i] = ++daysAbove;

		if (rs <= threshB)
		    outdaysBelow[i] = daysBelow = 0;
		else
		    outdaysBelow[i] = ++daysBelow;

		outroc[i] = 100 * FastMathHelper.CalculateRateOfChange(outrsi[i - 1], outrsi[i]);
	    }

	    return (outrsi, outdaysAbove, outdaysBelow, outroc);
	}

	/// <summary>
	/// Plain Wilder RSI on any bar field, with no predicted values. A zero down average leaves 0
	/// and NaN averages give NaN.
	/// </summary>
	internal static float[] RelativeStrengthIndexNonP(IList<IBar> bars, BarField barField, int periods)
	{
	    float[] plus = new float[bars.Count];
	    float[] minus = new float[bars.Count];

	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		float newValue = bars[bar][barField];
		float pastValue = bars[bar - 1][barField];
		if (newValue >= pastValue) //0 diff was toss-up
		    plus[bar] = newValue - pastValue;
		else
		    minus[bar] = pastValue - newValue;
	    }

	    {
		float[] sma5plus = WellesWilderSmoothing(plus, periods);
		float[] sma5minus = WellesWilderSmoothing(minus, periods);

		float[] outrsi = new float[bars.Count];
		for (int i = 0; i < bars.Count; i++)
		{
		    float sma5p = sma5plus[i];
		    float sma5m = sma5minus[i];
		    if (float.IsNaN(sma5p) || float.IsNaN(sma5m))
			outrsi[i] = float.NaN;
		    else if (sma5m != 0)
			outrsi[i] = (100 - 100 / (1 + sma5p / sma5m));
		}

		return outrsi;
	    }
	}


	/// <summary>
	/// Returns high and low random walk indexes for the short and long period, each computed
	/// independently by GetRWIs.
	/// </summary>
	internal static (float[] rwihp, float[] rwilp, float[] rwiht, float[] rwilt) RandomWalkIndex(IList<IBar> bars, int periodsShort, int periodsLong)
	{
	    float[] outrwihp = GetRWIs(bars, periodsShort, true);
	    float[] outrwilp = GetRWIs(bars, periodsShort, false);

	    float[] outrwiht = GetRWIs(bars, periodsLong, true);
	    float[] outrwilt = GetRWIs(bars, periodsLong, false);

	    return (outrwihp, outrwilp, outrwiht, outrwilt);
	}

	/// <summary>
	/// For each bar, takes the largest of the lookbacks 2..periods of the move from an earlier bar
	/// to this bar's predicted extreme, divided by the average true range times the square root of
	/// the lookback. High mode uses the predicted high minus the earlier low; low mode uses the
	/// earlier high minus the predicted low. A zero range contributes 0.
	/// </summary>
	private static float[] GetRWIs(IList<IBar> bars, int periods, bool isHigh)
	{
	    bool longEnough = FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outrwi);

	    if (!longEnough)
		return outrwi;

	    // Starting at periods - 1 keeps GetSMATrueRange's first actual bar at index 1 or above,
	    // because it reads bar - 1 for the previous close.
	    for (int bar = periods - 1; bar < bars.Count; bar++)
	    {
		float maxRandomWalkIndexHigh = float.MinValue;
		int index = 1;
		for (int actualBar = bar; actualBar >= bar - periods + 2; actualBar--)
		{
		    float higher = bars[actualBar].HighPrice;
		    float lower = bars[actualBar].LowPrice;

		    // Incremented before use, so the first lookback is 2 and the last is periods.
		    index++;
		    float atr = (float)(GetSMATrueRange(bars, bar, index) * Math.Sqrt(index));
		    float random_walk_index_high = 0f;
		    if (atr != 0)
		    {
			if (isHigh)
			    random_walk_index_high = (bars[bar].PHigh.GetValueOrDefault() - lower) / atr;
			else
			    random_walk_index_high = (higher - bars[bar].PLow.GetValueOrDefault()) / atr;
		    }

		    maxRandomWalkIndexHigh = Math.Max(random_walk_index_high, maxRandomWalkIndexHigh);
		}

		outrwi[bar] = maxRandomWalkIndexHigh;
	    }

	    return outrwi;
	}

	/// <summary>
	/// Averages periods true ranges: periods - 1 actual ones ending at index plus one predicted
	/// range from bars[index]'s PHigh and PLow against its own close. For example, with index 5 and
	/// periods 3, it uses bars 4 and 5 plus the prediction on bar 5.
	/// </summary>
	private static float GetSMATrueRange(IList<IBar> bars, int index, int periods)
	{
	    float atr = 0;
	    for (int bar = index - periods + 2; bar <= index + 1; bar++)
	    {
		float high, low, pClose;
		if (bar != index + 1)
		{
		    IBar currentBar = bars[bar];
		    high = currentBar.HighPrice;
		    low = currentBar.LowPrice;
		    pClose = bars[bar - 1].ClosePrice;
		}
		else
		{
		    IBar currentBar = bars[bar - 1];
		    high = currentBar.PHigh.GetValueOrDefault();
		    low = currentBar.PLow.GetValueOrDefault();
		    pClose = currentBar.ClosePrice;
		}

		atr += FastMathHelper.GetTrueRange(high, low, pClose);
	    }

	    return atr / periods;
	}

	/// <summary>
	/// Computes %K from the close's position in the window's high-low range, e.g. high 12, low 8
	/// and close 11 give 75. It then applies kPeriods and dPeriods moving averages to get the slow
	/// lines, and keeps counters of bars since the last overbought or oversold reading.
	/// </summary>
	internal static (float[] outks, float[] sks, float[] sds, float[] outoverboughtDays, float[] outoversoldDays) Stochastic(IList<IBar> bars, int periods, int kPeriods, int dPeriods, MovingAverageType movingAverageType, CalcOptions options, IEnumerable<(string key, float value)> constantValues)
	{
	    FastMathPredictive.GetValues(bars.Count, periods, out float[] outks);
	    float? threshB = constantValues?.Where(v => "Oversold".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();
	    float? threshA = constantValues?.Where(v => "Overbought".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();

	    float overboughtDays = float.NaN, oversoldDays = float.NaN;
	    float[]
		outoverboughtDays = ValueHelper.AsArray<float>(float.NaN, outks.Length),
		outoversoldDays = ValueHelper.AsArray<float>(float.NaN, outks.Length);
	    
	    for (int bar = periods - 2; bar < bars.Count; bar++)
	    {
		float highest = float.MinValue, lowest = float.MaxValue;
		// With actual values only, the predicted slot at bar + 1 is left out and the window has
		// periods - 1 bars.
		int stop = (options.UseActualValues ? bar : bar + 1);
		for (int actualBar = bar - periods + 2; actualBar <= stop; actualBar++)
		{
		    if (actualBar != bar + 1)
		    {
			highest = Math.Max(highest, bars[actualBar].HighPrice);
			lowest = Math.Min(lowest, bars[actualBar].LowPrice);
		    }
		    else
		    {
			highest = Math.Max(highest, bars[actualBar - 1].PHigh.GetValueOrDefault());
			lowest = Math.Min(lowest, bars[actualBar - 1].PLow.GetValueOrDefault());
		    }
		}
		float range = highest - lowest;
		// A flat range leaves %K at its default and skips the day counters for that bar, so their
		// slots stay NaN and the counters do not advance.
		if(range != 0)
		{
		    outks[bar] = 100 * (bars[bar].ClosePrice - lowest) / range;
		    if (outks[bar] > threshA)
			overboughtDays = 0f;
		    if (outks[bar] < threshB)
			oversoldDays = 0f;

		    // Post-increment stores the count before adding one, so the bar that crosses the
		    // threshold records 0. Counters stay NaN until the first crossing.
		    outoverboughtDays[bar] = overboughtDays++;
		    outoversoldDays[bar] = oversoldDays++;
		}
	    }

	    float[] sumProtectedOutk = FastMathHelper.MovingAverage(outks, kPeriods, movingAverageType);
	    float[] sumProtectedOut_K_Over_d_Period = FastMathHelper.MovingAverage(sumProtectedOutk, dPeriods, movingAverageType);

	    return (outks, sumProtectedOutk, sumProtectedOut_K_Over_d_Period, outoverboughtDays, outoversoldDays);
	}

	/// <summary>
	/// Classic stochastic over periods actual bars ending at each bar, positioned by the chosen
	/// field instead of the close, then smoothed twice.
	/// </summary>
	internal static void StochasticNonP(IList<IBar> bars, BarField barfield, int periods, int kPeriods, int dPeriods, MovingAverageType movingAverageType, out float[] outks, out float[] sks, out float[] sds)
	{
	    FastMathPredictive.GetValues(bars.Count, periods, out outks);

	    for (int bar = periods - 1; bar < bars.Count; bar++)
	    {
		float highest = float.MinValue, lowest = float.MaxValue;
		for (int actualBar = bar - periods + 1; actualBar <= bar; actualBar++)
		{
		    highest = Math.Max(highest, bars[actualBar].HighPrice);
		    lowest = Math.Min(lowest, bars[actualBar].LowPrice);
		}
		float range = highest - lowest;
		if (range != 0)
		    outks[bar] = 100 * (bars[bar][barfield] - lowest) / range;
	    }

	    sks = FastMathHelper.MovingAverage(outks, kPeriods, movingAverageType);
	    sds = FastMathHelper.MovingAverage(sks, dPeriods, movingAverageType);
	}

	/// <summary>
	/// The numerator double-smooths momentum (long EMA, then short EMA) and the denominator
	/// double-smooths absolute momentum, giving TSI = 100 * numerator / denominator. The minus
	/// array holds each bar's predicted move from its actual value, which the predictive EMA
	/// combines with actual momentum.
	/// </summary>
	internal static (float[] tsi, float[] trigger, float[] roc) TrueStrengthIndex(IList<IBar> bars, BarField barfield, int longPeriod, int shortPeriod, int triggerPeriod, CalcOptions options)
	{
	    float[] plus = new float[bars.Count];
	    float[] minus = new float[bars.Count];
	    float[] roc = new float[bars.Count];

	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		plus[bar] = bars[bar][barfield] - bars[bar - 1][barfield];
		minus[bar] = bars[bar].GetPredictedValue(barfield) - bars[bar][barfield];
	    }

	    float[] dblsmooth = FastMathHelper.ExponentialMovingAverage(options.UseActualValues ? FastMathHelper.ExponentialMovingAverage(plus, longPeriod) : FastMathPredictive.ExponentialMovingAverage(plus, minus, longPeriod), shortPeriod);
	    for (int bar = 0; bar < bars.Count; bar++)
	    {
		// The arrays are overwritten in place with absolute values, so the signed smoothing above
		// must run first.
		plus[bar] = Math.Abs(plus[bar]);
		minus[bar] = Math.Abs(minus[bar]);
	    }
	    float[] absdblsmooth = FastMathHelper.ExponentialMovingAverage(options.UseActualValues ? FastMathHelper.ExponentialMovingAverage(plus, longPeriod) : FastMathPredictive.ExponentialMovingAverage(plus, minus, longPeriod), shortPeriod);

	    float[] outtsi = new float[bars.Count];
	    for (int bar = 0; bar < bars.Count; bar++)
	    {
		float current = absdblsmooth[bar];
		// A zero or NaN denominator leaves TSI at 0 for that bar.
		if (current != 0 && !float.IsNaN(current))
		    outtsi[bar] = 100 * dblsmooth[bar] / current;

		if (bar > 0)
		    roc[bar] = 100 * FastMathHelper.CalculateRateOfChange(outtsi[bar - 1], outtsi[bar]);
	    }
	    
	    float[] trigger = FastMathHelper.ExponentialMovingAverage(outtsi, triggerPeriod);

	    return (outtsi, trigger, roc);
	}

	/// <summary>
	/// Running volume total: up closes add the bar's volume, down closes subtract it, and unchanged
	/// closes carry the total forward. Volumes 100 then 50 on an up close and a down close give 100
	/// then 50.
	/// </summary>
	internal static float[] OnBalanceVolume(IList<IBar> bars)
	{
	    float[] outobv = new float[bars.Count];
	    for (int bar = 1; bar < bars.Count; bar++)
	    {
		IBar currentBar = bars[bar], previousBar = bars[bar - 1];
		if (currentBar.ClosePrice > previousBar.ClosePrice)
		    outobv[bar] = outobv[bar - 1] + currentBar.Volume;
		else if (currentBar.ClosePrice < previousBar.ClosePrice)
		    outobv[bar] = outobv[bar - 1] - currentBar.Volume;
		else
		    outobv[bar] = outobv[bar - 1];
	    }
	    return outobv;
	}

	/// <summary>
	/// Places the typical price, actual or predicted, inside the range of the last periods bars
	/// widened to include it, scaled 0 to 100. It then tracks threshold day counts and crossing
	/// flips. Too few bars return %R with null companions.
	/// </summary>
	internal static (float[] r, float[] roc, float[] overboughtDays, float[] oversoldDays, float[] above, float[] below, float[] flip) PercentR(IList<IBar> bars, int periods, IEnumerable<(string key, float value)> constantValues, CalcOptions options)
	{
	    if (!FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outr))
		return (outr, null, null, null, null, null, null);

	    FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outroc);
	    FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outoverboughtDays);
	    FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outoversoldDays);
	    FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outabove);
	    FastMathPredictive.GetValues(bars.Count, periods + 1, out float[] outbelow);
	    float[] outflip = ValueHelper.AsArray<float>(float.NaN, bars.Count);

	    float? threshB = constantValues?.Where(v => "Oversold".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();
	    float? threshA = constantValues?.Where(v => "Overbought".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault();

	    float overboughtDays = float.NaN, oversoldDays = float.NaN, aboveDays = float.NaN, belowDays = float.NaN;

	    for (int bar = periods - 1; bar < bars.Count; bar++)
	    {
		float maxHCP = float.MinValue;
		float minLCP = float.MaxValue;
		for (int actualBar = bar - periods + 1; actualBar <= bar; actualBar++)
		{
		    maxHCP = Math.Max(bars[actualBar].HighPrice, maxHCP);
		    minLCP = Math.Min(bars[actualBar].LowPrice, minLCP);
		}

		float? typical = (options.UseActualValues ? bars[bar].Typical : bars[bar].PTypical);
		// A flat range or a missing predicted typical leaves the slot at its GetValues default.
		if (maxHCP != minLCP && typical.HasValue)
		{
		    maxHCP = Math.Max(typical.Value, maxHCP);
		    minLCP = Math.Min(typical.Value, minLCP);
		    outr[bar] = 100 * (typical.Value - minLCP) / (maxHCP - minLCP);
		}

		outroc[bar] = FastMathHelper.CalculateRateOfChange(outr[bar - 1], outr[bar]) * 100;

		if (outr[bar] > threshA)
		{
		    overboughtDays = 0f;
		    // Marks 1 when above the upper level after a dip below it that followed a bar above
		    // it. On bars above the level that do not match this pattern, the flip is written as
		    // NaN.
		    outflip[bar] = (bar >= 2 && outr[bar - 1] < threshA && outr[bar - 2] > threshA ? 1 : float.NaN);
		}

		// The above counter resets while below the upper level, so it counts consecutive bars at
		// or above it; the overbought counter counts bars since the last reading above it.
		if (outr[bar] < threshA)
		    aboveDays = 0f;

		if (outr[bar] < threshB)
		{
		    oversoldDays = 0f;
		    // Mirror case for the lower level, marking -1.
		    outflip[bar] = (bar >= 2 && outr[bar - 1] > threshB && outr[bar - 2] < threshB ? -1 : float.NaN);
		}

		if (outr[bar] > threshB)
		    belowDays = 0f;

		outoverboughtDays[bar] = overboughtDays++;
		outoversoldDays[bar] = oversoldDays++;
		outabove[bar] = aboveDays++;
		outbelow[bar] = belowDays++;
	    }

	    return (outr, outroc, outoverboughtDays, outoversoldDays, outabove, outbelow, outflip);
	}
	
	/// <summary>
	/// Computes money flow index from actual typical prices, a second index from predicted typical
	/// prices, an OBV position index, and day counts above and below the thresholds, which default
	/// to 20 and 80. An empty list returns a tuple of nulls.
	/// </summary>
	public static (float[] mfi, float[] daysAboveThresh, float[] daysBelowThresh, float[] typical_flow, float[] obv_index) MoneyFlowIndex(IList<IBar> bars, int periods, int longPeriods, IEnumerable<(string key, float value)> constantValues)
	{
	    if (bars.IsNone())
		return default;

	    //Prices can be used instead of typical prices for equities, some futures and related derivatives
	    DaysAboveBelowCounter counter = new DaysAboveBelowCounter
	    {
		LowerThreshold = constantValues?.Where(v => "Oversold".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault() ?? 20,
		UpperThreshold = constantValues?.Where(v => "Overbought".IsSame(v.key)).Select(v => (float?)v.value).FirstOrDefault() ?? 80
	    };

	    float[] typicalPrice = bars.Select(b => b.Typical).ToArray();

	    float[] mfi = CalculateMoneyFlowIndexFromPrice(bars, periods, typicalPrice);

	    // Slot j uses bar j - 1's predicted typical when it is a valid number, otherwise bar j's
	    // actual typical; slot 0 is bar 0's typical.
	    float[] typicalPricePredicted = bars.Take(1).Select(b => b.Typical).Concat(bars.Take(bars.Count - 1).Select((b, index) => 
	    {
		return b.PTypical.HasValue && b.PTypical.Value.IsNumber() ? b.PTypical.Value : bars[index + 1].Typical;
	    })).ToArray();

	    float[] typicalPredictedMFIndex = CalculateMoneyFlowIndexFromPrice(bars, periods, typicalPricePredicted);
	    float[] obv_index = CalculateOBVIndex(bars, periods, longPeriods);

	    (float[] daysAboveThresh, float[] daysBelowThresh) = counter.CountValuesAboveBelow(mfi);
	    return (mfi, daysAboveThresh, daysBelowThresh, typicalPredictedMFIndex, obv_index);

	}

	/// <summary>
	/// Places the EMA of on-balance volume inside the highest and lowest raw OBV values that
	/// Vector.HighestLowest gives for longPeriods, scaled 0 to 100. For example, low 100, high 300
	/// and average 250 give 75. Equal extremes give 0.
	/// </summary>
	private static float[] CalculateOBVIndex(IList<IBar> bars, int periods, int longPeriods)
	{
	    float[] obv = OnBalanceVolume(bars);
	    float[] obv_ma = FastMathHelper.ExponentialMovingAverage(obv, periods);
	    Vector obv_vector = new Vector(obv);
	    var(highest, lowest) = Vector.HighestLowest(longPeriods, obv_vector, obv_vector);
	    float[] highestArray = highest.ToArray();
	    float[] lowestArray = lowest.ToArray();
	    return obv_ma.Select((value, i) => FastMathHelper.AreCloseEnough(lowestArray[i], highestArray[i]) ? 0 : 100 * (value - lowestArray[i]) / (highestArray[i] - lowestArray[i])).ToArray();
	}

	//Prices can be used instead of typical prices for equities, some futures and related derivatives
	private static float[] CalculateMoneyFlowIndexFromPrice(IList<IBar> bars, int periods, float[] price)
	{
	    // The direction is the sign of the price change, and slot 0 has none. Unchanged prices
	    // give 0, so their flow goes to neither side.
	    int[] moneyFlowDirection = price.Select((p, i) => i == 0 ? 0 : Math.Sign(p - price[i - 1])).ToArray();
	    float[] volume = bars.Select(b => b.Volume).ToArray();
	    var(positiveMoneyFlow, negativeMoneyFlow) = GetMoneyFlowRatios(moneyFlowDirection, volume, periods, price);

	    float[] result = ValueHelper.AsArray<float>(0, bars.Count);
	    price.ForEach((t, i) =>
	    {
		result[i] = CalculateMoneyFlowIndexAtBar(positiveMoneyFlow[i], negativeMoneyFlow[i]);
	    });

	    return result;
	}

	/// <summary>
	/// A near-zero negative flow returns 100, even when the positive flow is also 0. Otherwise, for
	/// example positive 300 and negative 100 give 100 - 100 / 4 = 75.
	/// </summary>
	private static float CalculateMoneyFlowIndexAtBar(float positiveMoneyFlow, float negativeMoneyFlow)
	{
	    if (FastMathHelper.IsNearZero(negativeMoneyFlow))
		return 100;
	    else
		return 100 - 100 / (1 + positiveMoneyFlow / negativeMoneyFlow);
	}

	/// <summary>
	/// Keeps rolling sums of price times volume for rising and falling bars over the last periods
	/// entries: each step adds the current entry and, once i &gt;= periods, removes entry i -
	/// periods, so the window covers i - periods + 1 through i.
	/// </summary>
	private static (float[], float[]) GetMoneyFlowRatios(int[] moneyFlowDirection, float[] volume, int periods, float[] price)
	{
	    float[] positiveMoneyFlow = ValueHelper.AsArray<float>(0, volume.Length);
	    float[] negativeMoneyFlow = ValueHelper.AsArray<float>(0, volume.Length);

	    float mpp = 0;       // Money positive prices (mpp)
	    float mpn = 0;       // Money negative prices (mpn)
	    for (int i = 0; i < moneyFlowDirection.Length; i++)
	    {
		if (moneyFlowDirection[i] > 0)
		    mpp += price[i] * volume[i];
		else if (moneyFlowDirection[i] < 0)
		    mpn += price[i] * volume[i];

		//sub out the ones off the end of periodicity
		if (i >= periods)
		{
		    if (moneyFlowDirection[i - periods] > 0)
			mpp -= price[i - periods] * volume[i - periods];
		    else if (moneyFlowDirection[i - periods] < 0)
			mpn -= price[i - periods] * volume[i - periods];
		}

		//MFI = 100_ * (1 - 1 / (1 + (mpp / mpn))) which is same as 100 - (100 / (1 + (mpp / mpn)))
		positiveMoneyFlow[i] = mpp;
		negativeMoneyFlow[i] = mpn;
	    }

	    return (positiveMoneyFlow, negativeMoneyFlow);
	}
    }
}
