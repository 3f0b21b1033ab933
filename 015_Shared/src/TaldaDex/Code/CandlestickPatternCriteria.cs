/*
 * Defines candlestick pattern detectors over parallel open, high, low and close arrays.
 * GetListOfPatternCriterias builds one shared trend, body and shadow analysis and reflectively
 * creates one instance of every concrete subclass in the assembly. It then keeps those whose
 * PatternType the caller's predicate allows. Callers ask each detector for GetPatternAtIndex at a
 * bar index. A match yields a CandlestickPattern with the detector's type and a bullish flag, and
 * no match yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaldaDex.Code.Extensions;

namespace TaldaDex.Code
{
    /// <summary>
    /// All detectors from one call hold references to the same analysis objects and arrays; the
    /// constructor copies nothing.
    /// </summary>
    internal abstract class CandlestickPatternCriteria
    {
        protected readonly CandlestickPriceTrend priceTrend;
        protected readonly CandlestickBody body;
        protected readonly CandlestickShadow shadow;

        protected readonly float[] open;
        protected readonly float[] high;
        protected readonly float[] low;
        protected readonly float[] close;

        public CandlestickPatternCriteria(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
        {
            this.priceTrend = priceTrend;
            this.body = body;
            this.shadow = shadow;

            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
        }

        public abstract CandlestickPatternType PatternType { get; }

        /// <summary>
        /// Implementations return null both on no match and when the index is too early for their
        /// lookback.
        /// </summary>
        public abstract CandlestickPattern GetPatternAtIndex(int i);

        protected CandlestickPattern Found(bool bullish)
        {
            return new CandlestickPattern(this.PatternType, bullish);
        }

        /// <summary>
        /// Activator passes the seven objects by position, so every subclass needs a public
        /// constructor taking exactly (priceTrend, body, shadow, open, high, low, close) in that
        /// order, or creation throws. Every detector is built before filtering, because PatternType
        /// is an instance property.
        /// </summary>
        public static List<CandlestickPatternCriteria> GetListOfPatternCriterias(int periods, float[] open, float[] high, float[] low, float[] close, Func<CandlestickPatternType, bool> allowSearchForPattern)
        {
            // periods only affects the trend analysis; body and shadow work from the raw arrays.
            var priceTrend = new CandlestickPriceTrend(close, periods);
            var body = new CandlestickBody(open, close, high, low);
            var shadow = new CandlestickShadow(high, low, body);

            return criteriaTypes.Value.Select(t => Activator.CreateInstance(t, new object[] { priceTrend, body, shadow, open, high, low, close }) as CandlestickPatternCriteria).Where(cpc => allowSearchForPattern(cpc.PatternType)).ToList();
        }

        /// <summary>
        /// The subclass list is found once and cached, and the true flag makes the Lazy
        /// initialization thread-safe. Only the assembly declaring this class is scanned.
        /// </summary>
        private static Lazy<List<Type>> criteriaTypes = new Lazy<List<Type>>(() =>
        {
            return Assembly.GetAssembly(typeof(CandlestickPatternCriteria)).GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(CandlestickPatternCriteria))).ToList();
        }, true);
    }

    internal class OnNectBearish : CandlestickPatternCriteria
    {
        public OnNectBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.OnNeck;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 1)
            {
                // Needs a downtrend at the current bar and a long black bar before it. The current
                // bar must be a small white bar that opens below that black bar's close and has a
                // non-zero Range. It must also close within 5% of the average body from the
                // previous low.
                if (this.priceTrend.IsDown[i] && this.body.BlackBody.Prev(i) && this.body.LongBody.Prev(i) && this.body.WhiteBody[i] &&
                    this.open[i] < this.close.Prev(i) && this.body.SmallBody[i] && this.body.Range[i] != 0 && Math.Abs(this.close[i] - this.low.Prev(i)) < this.body.BodyAvg[i] * 0.05)
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class RisingWindowBullish : CandlestickPatternCriteria
    {
        public RisingWindowBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.RisingWindow;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 1)
            {
                // Gap up: the current low sits above the previous high, after an uptrend at the
                // previous bar, with non-zero Range on both bars. For example, a previous high of
                // 10.2 and a current low of 10.5 match.
                if (this.priceTrend.IsUp.Prev(i) && this.body.Range[i] != 0 && this.body.Range.Prev(i) != 0 && this.low[i] > this.high.Prev(i))
                {
                    return Found(true);
                }
            }
            return null;
        }
    }

    internal class FallingWindowBearish : CandlestickPatternCriteria
    {
        public FallingWindowBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.FallingWindow;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 1)
            {
                // Mirror of the rising window: the current high stays below the previous low,
                // after a downtrend at the previous bar.
                if (this.priceTrend.IsDown.Prev(i) && this.body.Range[i] != 0 && this.body.Range.Prev(i) != 0 && this.high[i] < this.low.Prev(i))
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class FallinThreeBearish : CandlestickPatternCriteria
    {
        public FallinThreeBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.FallingThreeMethods;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 4)
            {
                // Spans five bars. It starts with a long black bar four back in a downtrend,
                // followed by three small white bars whose opens stay above its low and closes
                // below its high. It ends with a long black bar closing below that first bar's
                // close. The guard i >= 4 matches the deepest Prev(i, 4) lookback.
                if (this.priceTrend.IsDown.Prev(i, 4) && this.body.LongBody.Prev(i, 4) && this.body.BlackBody.Prev(i, 4) && this.body.SmallBody.Prev(i, 3) && this.body.WhiteBody.Prev(i, 3) && this.open.Prev(i, 3) > low.Prev(i, 4) && this.close.Prev(i, 3) < high.Prev(i, 4) &&
                this.body.SmallBody.Prev(i, 2) && this.body.WhiteBody.Prev(i, 2) && this.open.Prev(i, 2) > low.Prev(i, 4) && this.close.Prev(i, 2) < high.Prev(i, 4) && this.body.SmallBody.Prev(i, 1) && this.body.WhiteBody.Prev(i, 1) && this.open.Prev(i, 1) > low.Prev(i, 4) && this.close.Prev(i, 1) < high.Prev(i, 4) && this.body.LongBody[i] && this.body.BlackBody[i] &&
                this.close[i] < this.close.Prev(i, 4))
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class RisingThreeBullish : CandlestickPatternCriteria
    {
        public RisingThreeBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.RisingThreeMethods;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 4)
            {
                // Mirror image of the falling case. A long white bar in an uptrend is followed by
                // three small black bars that open below its high and close above its low. A long
                // white bar then closes above the first bar's close.
                if (this.priceTrend.IsUp.Prev(i, 4) && this.body.LongBody.Prev(i, 4) && this.body.WhiteBody.Prev(i, 4) && this.body.SmallBody.Prev(i, 3) && this.body.BlackBody.Prev(i, 3) && this.open.Prev(i, 3) < this.high.Prev(i, 4) && this.close.Prev(i, 3) > this.low.Prev(i, 4) &&
                    this.body.SmallBody.Prev(i, 2) && this.body.BlackBody.Prev(i, 2) && this.open.Prev(i, 2) < this.high.Prev(i, 4) && this.close.Prev(i, 2) > this.low.Prev(i, 4) &&
                    this.body.SmallBody.Prev(i, 1) && this.body.BlackBody.Prev(i, 1) && this.open.Prev(i, 1) < this.high.Prev(i, 4) && this.close.Prev(i, 1) > this.low.Prev(i, 4) &&
                    this.body.LongBody[i] && this.body.WhiteBody[i] && this.close[i] > this.close.Prev(i, 4))
                {
                    return Found(true);
                }
            }
            return null;
        }
    }

    internal class DarkCloudCover : CandlestickPatternCriteria
    {
        public DarkCloudCover(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.DarkCloudCover;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 1)
            {
                // The current black bar must open at or above the previous high yet close inside
                // the previous white body, below its middle and above its open.
                if (this.priceTrend.IsUp.Prev(i) && this.body.WhiteBody.Prev(i) && this.body.LongBody.Prev(i) && this.body.BlackBody[i] &&
                    this.open[i] >= this.high.Prev(i) && this.close[i] < this.body.BodyMiddle.Prev(i) && this.close[i] > this.open.Prev(i))
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class DownsideTasukiGap : CandlestickPatternCriteria
    {
        public DownsideTasukiGap(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.DownsideTasukiGap;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 2)
            {
                // Two bars back is long and black, and the previous bar is small, black and gapped
                // below that body. The current white bar reaches at least the previous bar's body
                // top without reaching the earlier body low. The match is reported as bearish.
                if (this.body.LongBody.Prev(i, 2) && this.body.SmallBody.Prev(i) && this.priceTrend.IsDown[i] && this.body.BlackBody.Prev(i, 2) &&
                    this.body.BodyHigh.Prev(i) < this.body.BodyLow.Prev(i, 2) && this.body.BlackBody.Prev(i) && this.body.WhiteBody[i] && this.body.BodyHigh[i] <= this.body.BodyLow.Prev(i, 2) &&
                    this.body.BodyHigh[i] >= this.body.BodyHigh.Prev(i))
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class UpsideTakukiGap : CandlestickPatternCriteria
    {
        public UpsideTakukiGap(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.UpsideTasukiGap;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 2)
            {
                // Mirror of the downside case, on white bars gapped upward. The black current
                // bar's body low stays at or above the first body's high and at or below the
                // middle bar's body low. The match is reported as bullish.
                if (this.body.LongBody.Prev(i, 2) && this.body.SmallBody.Prev(i) && this.priceTrend.IsUp[i] && this.body.WhiteBody.Prev(i, 2) &&
                    this.body.BodyLow.Prev(i) > this.body.BodyHigh.Prev(i, 2) && this.body.WhiteBody.Prev(i) && this.body.BlackBody[i] && this.body.BodyLow[i] >= this.body.BodyHigh.Prev(i, 2) &&
                    this.body.BodyLow[i] <= this.body.BodyLow.Prev(i))
                {
                    return Found(true);
                }
            }
            return null;
        }
    }

    internal class EveningDojiStar : CandlestickPatternCriteria
    {
        public EveningDojiStar(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.EveningDojiStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 3)
            {
                // A long white bar two back and a doji whose body lies above it come before a long
                // black bar in an uptrend. That black bar's body low falls above the first bar's
                // body low but no higher than its middle. The doji's body low must also exceed the
                // current body high.
                if (this.body.LongBody.Prev(i, 2) && this.body.IsDojiBody.Prev(i) && this.body.LongBody[i] && this.priceTrend.IsUp[i] && this.body.WhiteBody.Prev(i, 2) && this.body.BodyLow.Prev(i) > this.body.BodyHigh.Prev(i, 2) && this.body.BlackBody[i] &&
                    this.body.BodyLow[i] <= this.body.BodyMiddle.Prev(i, 2) && this.body.BodyLow[i] > this.body.BodyLow.Prev(i, 2) && this.body.BodyLow.Prev(i) > this.body.BodyHigh[i])
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    internal class DojiStarBearish : CandlestickPatternCriteria
    {
        public DojiStarBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close) : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.DojiStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            if (i >= 2)
            {
                // A black doji in an uptrend after a white bar, whose whole range lies below the
                // previous low, is reported as bearish.
                if (this.priceTrend.IsUp[i] && this.body.WhiteBody.Prev(i) && this.body.BlackBody[i] && this.low.Prev(i) > this.high[i] && this.body.IsDojiBody[i])
                {
                    return Found(false);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Fixed ratios: each 0.05 equals five percent and 0.66 is roughly two thirds.
    /// </summary>
    internal class CandlestickPatternConstants
    {
        public const float Factor = 2;

        public const float LongShadowPercent = 0.66f;
        public const float ShadowPercent = 0.05f;
        public const float MarubozuShadowPercent = 0.05f;
        public const float DojiBodyPercent = 0.05f;
        public const float ThreeSoldiersCrowsShadowPercent = 0.05f;
    }
}
