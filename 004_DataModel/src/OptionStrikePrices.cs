/*
 * Strike prices for one symbol's options, each with an expiration date, plus deltas keyed by
 * strike and expiration.
 */
using System;
using System.Collections.Generic;
using Utility.Helpers;

namespace DataModel
{
    public class OptionStrikePrices
    {
        public bool IsEmpty
        {
            get { return StrikePrices.IsNone(); }
        }

        public OptionStrikePrice[] StrikePrices { get; set; } = Array.Empty<OptionStrikePrice>();
        public long SymbolId { get; set; }
        /// <summary>
        /// A lookup needs the exact DateTime used when storing, time of day included.
        /// </summary>
        public Dictionary<(float strike, DateTime expirationDate), float> Deltas { get; set; } = new();
    }

    public class OptionStrikePrice
    {
        public DateTime ExpirationDate { get; set; }
        public float Price { get; set; }
    }
}
