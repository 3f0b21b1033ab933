/*
 * Recognises candlestick chart patterns bar by bar from open, high, low and close arrays. Each
 * criteria class tests one index i against per-bar series precomputed by CandlestickBody,
 * CandlestickShadow and CandlestickPriceTrend, plus the raw price arrays passed through its base
 * constructor. On a match it returns Found with a flag, otherwise null. CandlestickPriceTrend
 * labels each bar as above or below a simple moving average of close. CandlestickShadow derives
 * shadow lengths and flags from high, low and an already built CandlestickBody, so the body must
 * exist before the shadow object. Every series is read with the same index, so all of them must
 * describe the same bars in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldaDex.Code.Extensions;
using Shared;

namespace TaldaDex.Code
{
    /// <summary>
    /// Matches a white doji whose whole range sits above the previous black candle's high, while
    /// the close is below its moving average.
    /// </summary>
    internal class DojiStarBullish : CandlestickPatternCriteria
    {
        public DojiStarBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.DojiStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Example: a previous high of 9.8 and a current low of 10.1 pass the gap test, but any
            // overlap, such as a current low of 9.8 or less, fails it. Indices below 2 always
            // return null.
            if (i >= 2 && priceTrend.IsDown[i] &&
                body.BlackBody.Prev(i, 1) &&
                body.WhiteBody[i] &&
                high.Prev(i, 1) < low[i] && 
                body.IsDojiBody[i])
            {
                return Found(true);
            }

            return null;
        }
    }
    
    /// <summary>
    /// Three-bar pattern: a black candle in a down trend, then a doji whose body sits below the
    /// first body while its high still reaches above the first low, then a white candle.
    /// </summary>
    internal class MorningDojiStar : CandlestickPatternCriteria
    {
        public MorningDojiStar(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.MorningDojiStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // The trend is read two bars back, on the first candle, not at i. The last body must
            // start above the doji body, and its close must pass the first candle's BodyMiddle:
            // with BodyMiddle 15, a close of 15.5 qualifies and 14.9 does not. Indices below 3
            // return null.
            if (i >= 3 && priceTrend.IsDown.Prev(i, 2) && body.BlackBody.Prev(i, 2) &&
                body.IsDojiBody.Prev(i, 1) && body.BodyHigh.Prev(i, 1) < body.BodyLow.Prev(i, 2) &&
                high.Prev(i, 1) > low.Prev(i, 2) && body.WhiteBody[i] &&
                body.BodyLow[i] > body.BodyHigh.Prev(i, 1) && close[i] > body.BodyMiddle.Prev(i, 2))
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class Piercing : CandlestickPatternCriteria
    {
        public Piercing(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Piercing;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // The trend and the long black body are both checked on the previous bar. The white
            // candle must open at or below the previous low and close strictly between the
            // previous BodyMiddle and the previous open. With a previous open of 20 and BodyMiddle
            // 15, a close of 16 matches, while 15 or 20 does not.
            if (i >= 1 && priceTrend.IsDown.Prev(i,1) && body.BlackBody.Prev(i,1) &&
                body.LongBody.Prev(i,1) && body.WhiteBody[i] &&
                open[i] <= low.Prev(i,1) && close[i] > body.BodyMiddle.Prev(i,1) &&
                close[i] < open.Prev(i,1))
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class Hammer : CandlestickPatternCriteria
    {
        public Hammer(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Hammer;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Body > 0 rejects zero-size bodies, for which the 2 × Body test would accept any
            // non-negative lower shadow. Example: a body of 0.5 needs a lower shadow of at least
            // 1.0, so 0.9 fails. HasUpShadow must be false, so the upper shadow is at most
            // ShadowPercent times the body. The body bottom must lie above HighLow2 at i. No
            // earlier bar is read, yet index 0 still returns null.
            if (i >= 1 && body.SmallBody[i] && body.Body[i] > 0 &&
                body.BodyLow[i] > body.HighLow2[i] &&
                shadow.DnShadow[i] >= 2 * body.Body[i] && !shadow.HasUpShadow[i] &&
                priceTrend.IsDown[i])
            {
                return Found(true);
            }

            return null;
        }
    }


    internal class ShootingStar : CandlestickPatternCriteria
    {
        public ShootingStar(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.ShootingStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of Hammer. The body top must lie below HighLow2, the upper shadow must be at
            // least twice the body, HasDnShadow must be false and the close must be above its
            // moving average. The flag passed to Found is false.
            if (i >= 1 && body.SmallBody[i] && body.Body[i] > 0 &&
                body.BodyHigh[i] < body.HighLow2[i] &&
                shadow.UpShadow[i] >= 2 * body.Body[i] && !shadow.HasDnShadow[i] &&
                priceTrend.IsUp[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class MorningStar : CandlestickPatternCriteria
    {
        public MorningStar(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.MorningStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Unlike MorningDojiStar, the trend is read at i. The middle body must gap below both
            // the first and the last body. The last white body's top must reach the first
            // BodyMiddle but stay strictly below the first body's top. Example: a first body from
            // 20 down to 10 with BodyMiddle 15, a middle body topping at 9 and a last body from
            // 9.5 to 17 match; a last top of 20 fails.
            if (i >= 2 && body.LongBody.Prev(i, 2) &&
                body.SmallBody.Prev(i, 1) && body.LongBody[i] &&
                priceTrend.IsDown[i] && body.BlackBody.Prev(i, 2) &&
                body.BodyHigh.Prev(i, 1) < body.BodyLow.Prev(i, 2) && body.WhiteBody[i] &&
                body.BodyHigh[i] >= body.BodyMiddle.Prev(i, 2) &&
                body.BodyHigh[i] < body.BodyHigh.Prev(i, 2) &&
                body.BodyHigh.Prev(i, 1) < body.BodyLow[i])
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class EVeningStar : CandlestickPatternCriteria
    {
        public EVeningStar(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.EveningStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of MorningStar with colours and gaps reversed: a long white body, a small
            // body gapped above it, then a long black body. The black body's bottom must fall to
            // the first BodyMiddle or lower but stay above the first body's bottom, with the trend
            // up at i.
            if (i >= 2 && body.LongBody.Prev(i, 2) &&
                body.SmallBody.Prev(i, 1) && body.LongBody[i] &&
                priceTrend.IsUp[i] && body.WhiteBody.Prev(i, 2) &&
                body.BodyLow.Prev(i, 1) > body.BodyHigh.Prev(i, 2) &&
                body.BlackBody[i] && body.BodyLow[i] <= body.BodyMiddle.Prev(i, 2) &&
                body.BodyLow[i] > body.BodyLow.Prev(i, 2) &&
                body.BodyLow.Prev(i, 1) > body.BodyHigh[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class MarubozuWhite : CandlestickPatternCriteria
    {
        public MarubozuWhite(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.MarubozuWhite;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Both shadows must be no longer than MarubozuShadowPercent times the body; if that
            // constant were 0.1, a body of 4 would allow shadows up to 0.4. The MarubozuWhite
            // array in CandlestickShadow, used by the Kicker classes, is built with ShadowPercent
            // instead. No index guard is present because only bar i is read.
            if (body.WhiteBody[i] && body.LongBody[i] && 
                shadow.UpShadow[i] <= CandlestickPatternConstants.MarubozuShadowPercent * body.Body[i] &&
                shadow.DnShadow[i] <= CandlestickPatternConstants.MarubozuShadowPercent * body.Body[i])
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class MarubozuBlack : CandlestickPatternCriteria
    {
        public MarubozuBlack(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.MarubozuBlack;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Same test as MarubozuWhite but for a black body, reported with a false flag.
            if (body.BlackBody[i] && body.LongBody[i] && 
                shadow.UpShadow[i] <= CandlestickPatternConstants.MarubozuShadowPercent * body.Body[i] &&
                shadow.DnShadow[i] <= CandlestickPatternConstants.MarubozuShadowPercent * body.Body[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class GravestoneDoji : CandlestickPatternCriteria
    {
        public GravestoneDoji(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.GravestoneDoji;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Matches a doji whose lower shadow is no longer than its body; the upper shadow is
            // not checked. The flag passed to Found is false.
            if (body.IsDojiBody[i] && shadow.DnShadow[i] <= body.Body[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class DragonflyDoji : CandlestickPatternCriteria
    {
        public DragonflyDoji(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.DragonflyDoji;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of GravestoneDoji. The upper shadow must not exceed the body, the lower
            // shadow is unchecked, and the flag is true.
            if (body.IsDojiBody[i] && shadow.UpShadow[i] <= body.Body[i])
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class LongLowerShadow : CandlestickPatternCriteria
    {
        public LongLowerShadow(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.LongLowerShadow;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Compares against the full bar Range, not the body: with a Range of 10, the lower
            // shadow must exceed 10 × LongShadowPercent. No trend and no earlier bar is read.
            if (shadow.DnShadow[i] > body.Range[i] * CandlestickPatternConstants.LongShadowPercent)
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class LongUpperShadow : CandlestickPatternCriteria
    {
        public LongUpperShadow(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.LongUpperShadow;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Same as LongLowerShadow but for the upper shadow, reported with a false flag.
            if (shadow.UpShadow[i] > body.Range[i] * CandlestickPatternConstants.LongShadowPercent)
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class ThreeWhiteSoldiers : CandlestickPatternCriteria
    {
        public ThreeWhiteSoldiers(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.ThreeWhiteSoldiers;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // All three bars must be long and white, and closes must rise strictly. Bars i-1 and i
            // must each open strictly inside the previous body, above its open and below its
            // close. Example: bodies 10→12, 11→13 and 12→14 pass, but a third open of 10.5 fails
            // because it is not above 11. Each upper shadow must be shorter than
            // ThreeSoldiersCrowsShadowPercent times that bar's Range.
            if (i >= 2 && body.LongBody[i] && body.LongBody.Prev(i, 1) &&
                body.LongBody.Prev(i, 2) && body.WhiteBody[i] &&
                body.WhiteBody.Prev(i, 1) && body.WhiteBody.Prev(i, 2) &&
                close[i] > close.Prev(i, 1) && close.Prev(i, 1) > close.Prev(i, 2) &&
                open[i] < close.Prev(i, 1) && open[i] > open.Prev(i, 1) &&
                open.Prev(i, 1) < close.Prev(i, 2) && open.Prev(i, 1) > open.Prev(i, 2) &&
                shadow.ThreeWhiteSoldiersHaveNotUpShadow[i] && shadow.ThreeWhiteSoldiersHaveNotUpShadow.Prev(i, 1) &&
                shadow.ThreeWhiteSoldiersHaveNotUpShadow.Prev(i, 2))
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class ThreeBlackCrows : CandlestickPatternCriteria
    {
        public ThreeBlackCrows(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.ThreeBlackCrows;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of ThreeWhiteSoldiers: three long black bars with strictly falling closes,
            // each later open strictly inside the previous body. Each lower shadow must be shorter
            // than ThreeSoldiersCrowsShadowPercent times its Range.
            if (i >= 2 && body.LongBody[i] && body.LongBody.Prev(i, 1) &&
                body.LongBody.Prev(i, 2) && body.BlackBody[i] &&
                body.BlackBody.Prev(i, 1) && body.BlackBody.Prev(i, 2) &&
                close[i] < close.Prev(i, 1) && close.Prev(i, 1) < close.Prev(i, 2) &&
                open[i] > close.Prev(i, 1) && open[i] < open.Prev(i, 1) &&
                open.Prev(i, 1) > close.Prev(i, 2) && open.Prev(i, 1) < open.Prev(i, 2) &&
                shadow.ThreeBlackCrowsHaveNotDownShadow[i] && shadow.ThreeBlackCrowsHaveNotDownShadow.Prev(i, 1) &&
                shadow.ThreeBlackCrowsHaveNotDownShadow.Prev(i, 2))
            {
                return Found(false);
            }

            return null;
        }
    }

    /// <summary>
    /// EngulfingBullish and EngulfingBearish report the same PatternType, so only the flag passed
    /// to Found tells them apart. The AbandonedBaby, TriStar and Kicker pairs below share types in
    /// the same way.
    /// </summary>
    internal class EngulfingBullish : CandlestickPatternCriteria
    {
        public EngulfingBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Engulfing;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // The outer test lets the white body cover the small black body with ties at either
            // end, and the inner test then demands at least one strict edge. Example: with a
            // previous open of 10 and close of 9, a current open of 9 and close of 10 passes the
            // outer test but fails the inner one. An open of 8.9 with a close of 10 matches.
            if (i >= 1 && priceTrend.IsDown[i] && body.WhiteBody[i] &&
                body.LongBody[i] && body.BlackBody.Prev(i, 1) &&
                body.SmallBody.Prev(i, 1) && close[i] >= open.Prev(i, 1) &&
                open[i] <= close.Prev(i, 1))
            {
                if (close[i] > open.Prev(i, 1) || open[i] < close.Prev(i, 1))
                {
                    return Found(true);
                }
            }

            return null;
        }
    }

    internal class EngulfingBearish : CandlestickPatternCriteria
    {
        public EngulfingBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Engulfing;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of EngulfingBullish. A long black body must cover a small white one in an up
            // trend, with at least one edge strictly beyond.
            if (i >= 1 && priceTrend.IsUp[i] && body.BlackBody[i] &&
                body.LongBody[i] && body.WhiteBody.Prev(i, 1) &&
                body.SmallBody.Prev(i, 1) && close[i] <= open.Prev(i, 1) &&
                open[i] >= close.Prev(i, 1))
            {
                if (close[i] < open.Prev(i, 1) || open[i] > close.Prev(i, 1))
                {
                    return Found(false);
                }
            }

            return null;
        }
    }

    internal class AbandonedBabyBullish : CandlestickPatternCriteria
    {
        public AbandonedBabyBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.AbandonedBaby;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // The doji gaps fully below both neighbours: its high must be below the first bar's
            // low and below the last bar's low. Trend and black colour are checked on the first
            // bar, two back.
            if (i >= 2 && priceTrend.IsDown.Prev(i, 2) && body.BlackBody.Prev(i, 2) &&
                body.IsDojiBody.Prev(i, 1) && low.Prev(i, 2) > high.Prev(i, 1) &&
                body.WhiteBody[i] && high.Prev(i, 1) < low[i])
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class AbandonedBabyBearish : CandlestickPatternCriteria
    {
        public AbandonedBabyBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.AbandonedBaby;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of AbandonedBabyBullish. The doji must gap above both neighbours' highs,
            // after a white first bar in an up trend.
            if (i >= 2 && priceTrend.IsUp.Prev(i, 2) && body.WhiteBody.Prev(i, 2) &&
                body.IsDojiBody.Prev(i, 1) && high.Prev(i, 2) < low.Prev(i, 1) &&
                body.BlackBody[i] && low.Prev(i, 1) > high[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class TriStarBullish : CandlestickPatternCriteria
    {
        public TriStarBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.TriStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // ThreeDojis and both gap flags are read at i as precomputed by CandlestickBody. Only
            // the trend looks back, two bars.
            if (i >= 2 && body.ThreeDojis[i] && priceTrend.IsDown.Prev(i, 2) && 
                body.PrevBodyGapDown[i] && body.BodyGapUp[i])
            {
                return Found(true);
            }

            return null;
        }
    }

    internal class TriStarBearish : CandlestickPatternCriteria
    {
        public TriStarBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.TriStar;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of TriStarBullish, with an up trend two bars back and the gap directions
            // reversed.
            if (i >= 2 && body.ThreeDojis[i] && priceTrend.IsUp.Prev(i, 2) && 
                body.PrevBodyGapUp[i] && body.BodyGapDown[i])
            {
                return Found(false);
            }

            return null;
        }
    }

    internal class KickerBullish : CandlestickPatternCriteria
    {
        public KickerBullish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Kicker;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Uses the precomputed marubozu arrays from CandlestickShadow rather than the
            // MarubozuBlack and MarubozuWhite classes. The two bars must not overlap: the previous
            // high must be below the current low.
            if (i >= 1 && shadow.MarubozuBlack.Prev(i, 1) && shadow.MarubozuWhite[i] && high.Prev(i, 1) < low[i])
            {
                return Found(true);
            }
            return null;
        }

    }

    internal class KickerBearish : CandlestickPatternCriteria
    {
        public KickerBearish(CandlestickPriceTrend priceTrend, CandlestickBody body, CandlestickShadow shadow, float[] open, float[] high, float[] low, float[] close)
            : base(priceTrend, body, shadow, open, high, low, close)
        {
        }

        public override CandlestickPatternType PatternType => CandlestickPatternType.Kicker;

        public override CandlestickPattern GetPatternAtIndex(int i)
        {
            // Mirror of KickerBullish: a white marubozu followed by a black one whose high is
            // below the previous low.
            if (i >= 1 && shadow.MarubozuWhite.Prev(i, 1) && shadow.MarubozuBlack[i] && low.Prev(i, 1) > high[i])
            {
                return Found(false);
            }
            return null;
        }

    }

    /// <summary>
    /// Labels each bar by where its close lies relative to a simple moving average of close over
    /// periods bars.
    /// </summary>
    internal class CandlestickPriceTrend
    {
        public CandlestickPriceTrend(float[] close, int periods)
        {
            var movingAverage = FastMathHelper.SimpleMovingAverage(close, periods);
            // Each pair maps to -1 below, 1 above and 0 when equal, so a close equal to its
            // average is neither up nor down. If an average is NaN, both comparisons are false and
            // that bar also gets 0. Zip stops at the shorter of the two sequences.
            var zipped = close.Zip(movingAverage, (c, sma) => c < sma ? -1 : c > sma ? 1 : 0);

            // zipped is a deferred LINQ query, so the comparison runs once for IsUp and again for
            // IsDown. Example: a close of 10.2 against an average of 10 gives 1, so IsUp is true
            // and IsDown false.
            IsUp = zipped.Select(t => t == 1).ToList();
            IsDown = zipped.Select(t => t == -1).ToList();
        }
        
        public List<bool> IsUp { get; }
        public List<bool> IsDown { get; }
    }

    internal class CandlestickShadow
    {
        /// <summary>
        /// Needs candlestickBody fully built. Every series here is aligned by index with it and
        /// with high and low, and Zip truncates each result to the shortest input.
        /// </summary>
        public CandlestickShadow(float[] high, float[] low, CandlestickBody candlestickBody)
        {
            // The upper shadow is high minus body top, and the lower shadow is body bottom minus
            // low. With a high of 12, body top 11, body bottom 9 and low 8, both are 1. These two
            // arrays must be set before the lines below, which zip over them.
            this.UpShadow = high.Zip(candlestickBody.BodyHigh, (h, bh) => h - bh).ToArray();
            this.DnShadow = low.Zip(candlestickBody.BodyLow, (l, bl) => bl - l).ToArray();
            // HasUpShadow and UpShadowBodyPercent are opposite outcomes of the same comparison
            // with ShadowPercent, so for ordinary numbers exactly one of them is true. The lower
            // pair works the same way.
            this.HasUpShadow = UpShadow.Zip(candlestickBody.Body, (u, b) => u > b * CandlestickPatternConstants.ShadowPercent).ToArray();
            this.HasDnShadow = DnShadow.Zip(candlestickBody.Body, (d, b) => d > b * CandlestickPatternConstants.ShadowPercent).ToArray();
            UpShadowBodyPercent = UpShadow.Zip(candlestickBody.Body, (u, b) => u <= CandlestickPatternConstants.ShadowPercent * b).ToArray();
            DnShadowBodyPercent = DnShadow.Zip(candlestickBody.Body, (d, b) => d <= CandlestickPatternConstants.ShadowPercent * b).ToArray();

            // A marubozu here is a long body whose two shadows both pass the ShadowPercent bound;
            // the result is then split by colour. The & on bools does not short-circuit, which
            // gives the same result in this case.
            var marubozu = candlestickBody.LongBody.Select((l, i) => l && UpShadowBodyPercent[i] &&
                                              DnShadowBodyPercent[i]).ToArray();
            this.MarubozuWhite = marubozu.Zip(candlestickBody.WhiteBody, (m, w) => m & w).ToArray();
            this.MarubozuBlack = marubozu.Zip(candlestickBody.BlackBody, (m, b) => m & b).ToArray();

            // True when the upper shadow is strictly shorter than ThreeSoldiersCrowsShadowPercent
            // times the bar Range. The crows array does the same for the lower shadow.
            ThreeWhiteSoldiersHaveNotUpShadow = candlestickBody.Range.Zip(this.UpShadow, (r, u) => r * CandlestickPatternConstants.ThreeSoldiersCrowsShadowPercent > u)
                .ToArray();
            ThreeBlackCrowsHaveNotDownShadow = candlestickBody.Range.Zip(this.DnShadow, (r, d) => r * CandlestickPatternConstants.ThreeSoldiersCrowsShadowPercent > d)
                .ToArray();
        }

        public float[] UpShadow { get; }
        public float[] DnShadow { get; }
        public bool[] HasUpShadow { get; }
        public bool[] HasDnShadow { get; }
        public bool[] UpShadowBodyPercent { get; }
        public bool[] DnShadowBodyPercent { get; }
        public bool[] MarubozuWhite { get; }
        public bool[] MarubozuBlack { get; }
        public bool[] ThreeWhiteSoldiersHaveNotUpShadow { get; }
        public bool[] ThreeBlackCrowsHaveNotDownShadow { get; }
    }
}
