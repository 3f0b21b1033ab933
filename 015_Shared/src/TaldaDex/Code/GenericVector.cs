/*
 * A fixed-length list of values that can be enumerated, with an indexer that tolerates bad
 * indexes, and Clone and Shift, which return new vectors and leave this one unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace TaldaDex.Code
{
    public class GenericVector<T> : IEnumerable<T>
    {
        protected readonly List<T> values;

        /// <summary>
        /// A dimension of 0 is accepted; only negative values throw.
        /// </summary>
        public GenericVector(int dimension, T initialValue = default)
        {
            if (dimension < 0)
            {
                throw new ArgumentOutOfRangeException("Dimension must be greater than zero");
            }
            this.values = new List<T>(ValueHelper.AsArray(initialValue, dimension));
        }

        public GenericVector(IEnumerable<T> values)
        {
            this.values = new List<T>(values);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public int Dimension => values?.Count ?? 0;

        private bool ValidIndex(int index) => index >= 0 && index < Dimension;

        protected virtual T DefaultValue => default;

        public T this[int index]
        {
            // Out-of-range reads return default and out-of-range writes are dropped, so the
            // indexer never changes the length.
            get => (ValidIndex(index)) ? values[index] : default;
            set { if (ValidIndex(index)) values[index] = value; }
        }


        public GenericVector<T> Clone()
        {
            return new GenericVector<T>(new List<T>(this.values));
        }

        /// <summary>
        /// Moves values right for positive periods and left for negative ones, padding with fill
        /// and keeping the length; with fill 0, [1,2,3,4] shifted by 1 gives [0,1,2,3], by -1 gives
        /// [2,3,4,0], and by 4 or more gives all fill.
        /// </summary>
        public GenericVector<T> Shift(int periods, T fill)
        {
            if (periods == 0) return Clone();

            if (Math.Abs(periods) >= Dimension)
            {
                return new GenericVector<T>(fill.AsArray(Dimension));
            }

            if (periods > 0)
            {
                return new GenericVector<T>(fill.AsArray(periods).Concat(values.Take(Dimension - periods)));
            }
            else
            {
                return new GenericVector<T>(values.TakeLast(Dimension + periods).Concat(fill.AsArray(-periods)));
            }
        }
    }
}
