using System.Collections.Generic;
using Shared;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a condition that occurs only when all
    /// of its conditions are present
    /// </summary>
    public class AndCondition : CompositeCondition
    {
        public AndCondition(IList<IBar> bars, params ConditionBase[] conditions) : base(bars, conditions)
        {
        }

        /// <summary>
        /// Present only when every child is present on this bar. The base step has already advanced
        /// all of them, so an early return still leaves them in sync.
        /// </summary>
        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            foreach (var condition in conditions)
            {
                if (!condition.IsPresent)
                {
                    return;
                }
            }

            IsPresent = true;
        }
    }
}
