/*
 * Groups child conditions so that one call advances them all on the same bar index.
 */
using System;
using System.Collections.Generic;
using Shared;
using Utility.Helpers;

namespace TaldaDex.Code.HeikinAshi
{
    /// <summary>
    /// Represents a special condition that is a composite
    /// of simple conditions.
    /// </summary>
    public class CompositeCondition : ConditionBase
    {
        protected readonly ConditionBase[] conditions;

        public CompositeCondition(IList<IBar> bars, params ConditionBase[] conditions) : base(bars)
        {
            if (conditions.IsNone())
            {
                throw new ArgumentException("No condition specified");
            }

            this.conditions = conditions;
        }

        /// <summary>
        /// Each child runs its own sequential check, so a child shared between two composites, or
        /// also advanced elsewhere, receives the same index twice and throws.
        /// </summary>
        public override void ProcessNextBar(int barIndex)
        {
            base.ProcessNextBar(barIndex);
            conditions.ForEach(condition =>
            {
                condition.ProcessNextBar(barIndex);
            });
        }
    }
}
