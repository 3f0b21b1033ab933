using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using DataModel;
using Slps;

namespace MarketView
{
    /// <summary>
    /// The stock-club library: its markets (those with a licence code) and the subscription and pack
    /// dates, which come from the licence's stock-club expiration date.
    /// </summary>
    internal sealed class StockLib
    {
        internal static readonly StockLib Instance = new StockLib();

        /// <summary>Null while the licence holds no stock-club expiration date.</summary>
        internal static bool? IsSubscribed => LicenseOperations.GetStockClubExpirationDate() is DateTime d ? d >= DateTime.Today : null;

        /// <summary>The pack date last seen in this session.</summary>
        internal static DateTime? LastPackDate { get; set; }

        /// <summary>The date the current pack runs to: the licence's stock-club expiration date.</summary>
        internal static DateTime? LatestPackDate => LicenseOperations.GetStockClubExpirationDate();

        internal List<ComplexMarket> Markets() =>
            MarketManager.Instance.GetAllComplexMarkets().Where(m => !string.IsNullOrEmpty(m.LicenseCode)).ToList();
    }
}
