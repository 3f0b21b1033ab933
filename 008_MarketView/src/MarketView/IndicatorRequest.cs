/*
 * Carries one refresh request for indicators: the operation to apply, the indicators it applies
 * to, and whether a user started it. The three constructors that take arguments all chain to the
 * list-and-operation one, so a single indicator becomes a one-item list and no indicator becomes
 * an empty list.
 */
namespace MarketView
{
    using ModelView.Models;

    using System.Collections.Generic;
    using System.Linq;

    using Utility.Helpers;


    /// <summary>
    /// Arguments indicating request for refreshing indicators
    /// </summary>
    internal sealed class IndicatorRequest
    {
        private IndicatorOperation operation;

        private List<ViewIndicator> indicators;

        private bool triggeredByUser;

        /// <summary>
        /// Leaves Indicators null, unlike the other constructors, which always set a list;
        /// Operation takes its default value.
        /// </summary>
        public IndicatorRequest()
        {
        }

        public IndicatorRequest(
            IEnumerable<ViewIndicator> indicators,
            IndicatorOperation operation)
        {
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this request; a null sequence throws here.
            this.Indicators = indicators.ToList();
            this.Operation = operation;
        }

        public IndicatorRequest(ViewIndicator indicator, IndicatorOperation operation)
            : this(ValueHelper.AsList(indicator), operation)
        {
        }

        public IndicatorRequest(IndicatorOperation Operation)
            : this(Enumerable.Empty<ViewIndicator>(), Operation)
        {
        }

        /// <summary>
        /// One shared instance with no indicators and the Low operation; its members are settable,
        /// so a change made through Empty is seen by every user of it.
        /// </summary>
        public static IndicatorRequest Empty =
            new IndicatorRequest(
                Enumerable.Empty<ViewIndicator>(), IndicatorOperation.Low);

        /// <summary>
        /// action to do on indicators
        /// </summary>
        public IndicatorOperation Operation
        {
            get
            {
                return this.operation;
            }
            set
            {
                this.operation = value;
            }
        }

        /// <summary>
        /// indicators to refresh
        /// </summary>
        public List<ViewIndicator> Indicators
        {
            get
            {
                return this.indicators;
            }
            set
            {
                this.indicators = value;
            }
        }

        /// <summary>
        /// indicates whether user initiated the refresh operation
        /// </summary>
        public bool TriggeredByUser
        {
            get
            {
                return this.triggeredByUser;
            }
            set
            {
                this.triggeredByUser = value;
            }
        }
    }
}
