/*
 * Base for per-bar conditions that are fed bar indexes one at a time, in order. ProcessNextBar
 * clears IsPresent, then rejects an index outside Bars or one that is not exactly one past the
 * last accepted index. Derived classes call it first and then set IsPresent for that bar.
 */
using System;
using System.Collections.Generic;
using Shared;
using Utility.Helpers;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Base class that represents a condition.
    /// </summary>
    public class ConditionBase
    {
        /// <summary>
        /// Starting at -1 means the first call must pass index 0; a repeated or skipped index
        /// throws.
        /// </summary>
        private int lastProcessedBarIndex = -1;

        public ConditionBase(IList<IBar> bars)
        {
            if (bars.IsNone())
            {
                throw new ArgumentException("No bars provided");
            }

            Bars = bars;
        }

        public virtual bool IsPresent { get; protected set; }

        public IList<IBar> Bars { get; }

        public virtual void ProcessNextBar(int barIndex)
        {
            IsPresent = false;
            if (!IsValidIndex(barIndex))
            {
                throw new ArgumentException("Invalid bar index");
            }

            if (barIndex != 1 + lastProcessedBarIndex)
            {
                throw new ArgumentException("Only sequential processing is allowed");
            }

            lastProcessedBarIndex = barIndex;
        }

        protected virtual bool IsValidIndex(int barIndex)
        {
            var bars = Bars;
            if (bars == null)
            {
                return false;
            }

            return bars.IsValidIndex(barIndex);
        }
    }
}
