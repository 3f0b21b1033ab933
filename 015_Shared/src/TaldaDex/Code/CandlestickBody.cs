using System;
using System.Linq;
using TaldaDex.Code.Extensions;

namespace TaldaDex.Code
{
    /// <summary>
    /// In a technical analysis of financial markets,
    /// the body of a candlestick chart line shows open and close prices. 
    /// A white (or green) body represents a higher close than open and signifies
    /// a rising security. A black (or red) body represents a lower close than open and
    /// signifies a declining security.
    /// </summary>
    internal class CandlestickBody
    {
        public CandlestickBody(float[] open, float[] close, float[] high, float[] low)
        {
            // Smoothing length for BodyAvg; a larger value makes SmallBody and LongBody react more
            // slowly to recent body sizes.
            int len = 14;
            // All arrays are built by Zip or by index over Body, so every array has the length of
            // the shortest input series; callers pass equal-length arrays.
            BodyHigh = open.Zip(close, Math.Max)
                .ToArray();

            BodyLow = open.Zip(close, Math.Min)
                .ToArray();

            Body = BodyHigh.Zip(BodyLow, (bh, bl) => bh - bl)
                .ToArray();

            BodyAvg = Shared.FastMathHelper.ExponentialMovingAverage(Body, len);

            // Strict comparisons: a body exactly equal to its average is neither small nor long.
            SmallBody = Body.Zip(BodyAvg, (b, avg) => b < avg)
                .ToArray();

            LongBody = Body.Zip(BodyAvg, (b, avg) => b > avg)
                .ToArray();

            Range = high.Zip(low, (h, l) => h - l)
                .ToArray();

            // Half the body added to its low end; e.g. open 10, close 14 gives BodyLow 10, Body 4,
            // middle 12.
            BodyMiddle = Body.Zip(BodyLow, (b, bl) => (b / 2) + bl)
                .ToArray();
            // The body must be at most 5% of the range; e.g. range 2.0 allows a body up to 0.1. A
            // zero range (high equals low) is never a doji, even with a zero body.
            IsDojiBody = Range.Zip(Body, (r, b) => r > 0 && b <= r * CandlestickPatternConstants.DojiBodyPercent)
                .ToArray();

            // The first bar has no prior bar and is never an inside bar. Both comparisons are
            // strict, so a body sharing an edge with the prior body does not count.
            IsInsideBar = BodyHigh.Select((bodyHigh, i)
                    => i != 0 ? BodyHigh[i - 1] > bodyHigh && BodyLow[i - 1] < BodyLow[i] : false)
                .ToArray();

            // Open equal to close is neither white nor black, so both flags are false for such a
            // bar.
            WhiteBody = open.Zip(close, (o, c) => o < c)
                .ToArray();

            BlackBody = open.Zip(close, (o, c) => o > c)
                .ToArray();

            // Midpoint of the full bar range, including the shadows, unlike BodyMiddle, which
            // covers the body only.
            HighLow2 = high.Zip(low, (h, l) => (h + l) / 2)
                .ToArray();

            // Prev reads a value a given number of bars back; how it behaves for the first bars,
            // where no earlier value exists, decides the flags there.
            ThreeDojis = Body.Select((b, i) => IsDojiBody.Prev(i, 2) && IsDojiBody.Prev(i, 1) && IsDojiBody[i])
                .ToArray();

            // Strict gap: the previous body top must lie below this body's bottom, so touching
            // bodies are not a gap.
            BodyGapUp = Body.Select((b, i) => BodyHigh.Prev(i, 1) < BodyLow[i])
                .ToArray();

            BodyGapDown = Body.Select((b, i) => BodyLow.Prev(i, 1) > BodyHigh[i])
                .ToArray();

            // The same gap test moved one bar back, between the bodies two bars ago and one bar
            // ago.
            PrevBodyGapUp = Body.Select((b, i) => BodyHigh.Prev(i, 2) < BodyLow.Prev(i, 1))
                .ToArray();

            PrevBodyGapDown = Body.Select((b, i) => BodyLow.Prev(i, 2) > BodyHigh.Prev(i, 1))
                .ToArray();
        }

        /// <summary>
        /// Bodyhigh is the highest part of the candlestick body (a maximum of open and close).
        /// </summary>
        public float[] BodyHigh { get; }

        /// <summary>
        /// Bodylow is the lowest part of the candlestick body (a minimum of open and close).
        /// </summary>
        public float[] BodyLow { get; }

        /// <summary>
        /// Body is the body of the candlestick (the difference between open and close).
        /// </summary>
        public float[] Body { get; }

        /// <summary>
        /// Bodyavg is the average length of the candlestick body. 14 last candles are considered.
        /// </summary>
        public float[] BodyAvg { get; }

        /// <summary>
        /// Range is a range of the candlestick and a difference between high and low.
        /// </summary>
        public float[] Range { get; }

        /// <summary>
        /// Bodymiddle is the middle of the candlestick body (a point between open and close).
        /// </summary>
        public float[] BodyMiddle { get; }

        /// <summary>
        /// isDojiBody is the function of candlestick pattern doji that defines if the body is at most 5% of the candlestick range.
        /// </summary>
        public bool[] IsDojiBody { get; }

        /// <summary>
        /// Insidebar is the candlestick pattern formed when the entire
        /// candlestick body is within the prior day’s body.
        /// 
        /// It implies a consolidation after a price advance or decline.
        /// </summary>
        public bool[] IsInsideBar { get; }

        /// <summary>
        /// Whitebody shows whether the body of the candlestick has color = white.
        /// </summary>
        public bool[] WhiteBody { get; }

        /// <summary>
        /// blackBody shows whether the body of the candlestick has color = black.
        /// </summary>
        public bool[] BlackBody { get; }

        public float[] HighLow2 { get; }

        public bool[] ThreeDojis { get; }

        public bool[] BodyGapUp { get; }

        public bool[] BodyGapDown { get; }

        public bool[] PrevBodyGapUp { get; }

        public bool[] SmallBody { get; }

        public bool[] LongBody { get; }

        public bool[] PrevBodyGapDown { get; }
    }
}
