/*
 * Looks up option strike prices for one symbol at the end time of its latest bar, delegating the
 * lookup to BusinessMgr and returning the first result. A nested helper holds a fixed number of
 * strike levels that start as NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using Shared;
using Utility.Helpers;

// ReSharper disable once CheckNamespace
namespace BusinessServer
{
    public class StrikePrices
    {
        public static OptionStrikePrices Calculate(Symbol symbol, IList<IBar> bars)
        {
            // A null list or one with fewer than two bars yields null without any lookup.
            if ((bars?.Count ?? 0) < 2)
                return null;

            var bar = bars.Last();
            var processedStrikePrices = BusinessMgr.Instance.GetOptionStrikePrices(new List<Symbol> { symbol }, bar.EndTime);

            return processedStrikePrices?.FirstOrDefault();
        }


        /// <summary>
        /// Stores a list of strike levels for an option.
        /// </summary>
        private class StrikeLevels
        {
            private readonly List<float> strikeLevels;
            
            public StrikeLevels(int numberOfLevels = 3)
            {
                this.strikeLevels = 
                    ValueHelper.AsArray(float.NaN, numberOfLevels).ToList();
            }

            public void AssignFrom(IEnumerable<float> values)
            {
                // Copies only as many values as both sides hold: five values into three levels
                // copies the first three, while two values leave the third level NaN.
                for(int i = 0; i < Math.Min(values.Count(), this.strikeLevels.Count()); i++)
                {
                    this.strikeLevels[i] = values.ElementAt(i);
                }
            }

            public float this[int index]
            {
                get
                {
                    // Out-of-range reads return 0 rather than throwing, whereas the setter does no
                    // range check of its own.
                    if (index < 0 || index >= strikeLevels.Count)
                        return 0;

                    return strikeLevels[index];
                }
                set
                {
                    strikeLevels[index] = value;
                }
            }
        }
    }
}
