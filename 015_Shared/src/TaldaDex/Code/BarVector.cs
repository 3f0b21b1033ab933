/*
 * Holds a materialized list of bars, optionally followed by forecast bars, and exposes per-field
 * Vectors over them. The usePredicted indexer swaps in predicted fields, and GetTrueRange builds
 * on it. Atr smooths the actual true range into a running average.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace TaldaDex.Code
{
    public class BarVector
    {

        private readonly IEnumerable<IBar> bars;
        private int futureBarCount = 0;

        public BarVector(IEnumerable<IBar> bars, IEnumerable<IBar> futureBars = null)
        {
            if (futureBars.IsAny())
            {
                // Union puts the future bars after the history but drops any bar equal to one
                // already present.
                this.bars = bars.Union(futureBars).ToList();
            }
            else
            {
                this.bars = bars.ToList();
            }

            this.futureBarCount = futureBars != null ? futureBars.Count() : 0;

        }

        public int Count => this.bars?.Count() ?? 0;

        public IEnumerable<IBar> Bars => this.bars;

        public Vector this[BarField field] => new Vector(this.bars.Select(b => b.GetValue(field)));

        public bool IsFutureBar(int index)
        {
            // Future bars are the last futureBarCount positions: with 10 bars of which 3 are
            // future, indices 7 to 9 qualify.
            return index >= (Count - this.futureBarCount) && index < Count;
        }

        public IBar this[int index] => index < 0 || index >= Count ? null : this.bars.ElementAt(index);

        public Vector this[BarField field, bool usePredicted]
        {
            get
            {
                if (!usePredicted) return this[field];

                switch (field)
                {
                    case BarField.Low:
                        return this[BarField.PLow];
                    case BarField.High:
                        return this[BarField.PHigh];
                    case BarField.Typical:
                        return this[BarField.PTypical];
                    case BarField.Close:
                        // Close has no predicted field, so it is solved from the three-value
                        // average, for example 3 × 10 − (8 + 13) = 9.
                        return (3 * this[BarField.PTypical]) - (this[BarField.PLow] + this[BarField.PHigh]);
                }
                return this[field];
            }
        }

        public Vector GetTrueRange(bool usePredicted)
        {

            var high = this[BarField.High, usePredicted];
            var low = this[BarField.Low, usePredicted];
            var close = this[BarField.Close, usePredicted];

            // Bar 0 has no previous close, so its true range is 0.
            var value = high.Select((h, index) => index > 0 ? FastMathHelper.GetTrueRange(h, low[index], close[index - 1]) : 0f);

            return new Vector(value.ToArray());

        }

        public Vector Atr(int periods)
        {

            var trueRange = GetTrueRange(false);

            float rma = 0f;
            var atr = new Vector(trueRange.Dimension, float.NaN);

            // Below periods the value is the plain mean of true ranges 1 through i, so bar 0 stays
            // NaN. From periods on, each step keeps (periods − 1)/periods of the prior value. With
            // periods 3, bar 1 is tr1, bar 2 is (tr1 + tr2)/2, and bar 3 is (2 × that + tr3)/3.
            trueRange.ForEach((tr, i) =>
            {
                if (i < periods)
                {
                    if (i > 0)
                    {
                        rma = ((rma * (i - 1)) + tr) / i;

                        atr[i] = rma;
                    }
                }
                else
                {
                    rma = ((rma * (periods - 1)) + tr) / periods;

                    atr[i] = rma;
                }

            });

            return atr;

        }
    }
}
