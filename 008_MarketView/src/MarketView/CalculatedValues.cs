using System.Collections.Generic;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// The computed values of one indicator item, one holder per bar, with the indices of the
    /// values to highlight and whatever extra result the calculation handed back.
    /// </summary>
    internal sealed class CalculatedValues : List<ComputedValueHolder>
    {
        public CalculatedValues()
        {
        }

        public CalculatedValues(int capacity) : base(capacity)
        {
        }

        public CalculatedValues(IEnumerable<ComputedValueHolder> values) : base(values)
        {
        }

        public int[] HighlightedIndices { get; set; }

        public object IndicatorSpecificData { get; set; }
    }
}
