using System;
using System.IO;
using System.Linq;
using BusinessServer;
using DataModel;
using Shared;

namespace ModelView.Models
{
    /// <summary>
    /// Licence and usage questions about markets and categories, keyed by a market's licence code or a
    /// lookup key (UiStrings' lookup formats). Trial and licence answers come from the licence (Slps).
    /// </summary>
    internal static class CategoryHelper
    {
        static readonly Lazy<ILookup<string, ComplexMarket>> marketsByLicence = new Lazy<ILookup<string, ComplexMarket>>(
            () => MarketManager.Instance.GetAllComplexMarkets().Where(m => m.LicenseCode != null).ToLookup(m => m.LicenseCode));

        internal static bool IsTrial => Slps.License.IsEvaluation;

        internal static bool IsLicensed(string lookup) => !string.IsNullOrEmpty(lookup) && Slps.License.IsFeatureLicensed(lookup);

        /// <summary>
        /// The usage type of a market: a usage type stored with the market is kept; futures and options
        /// are futures-only, currencies exchange-rates-only, and all other markets search-only.
        /// </summary>
        internal static MarketType UsageType(ComplexMarket market)
        {
            switch (market.MarketType)
            {
                case MarketType.SearchOnly:
                case MarketType.FuturesOnly:
                case MarketType.IntradayOnly:
                case MarketType.BondsOnly:
                case MarketType.ExchangeRatesOnly:
                    return market.MarketType;
                case MarketType.Future:
                case MarketType.Option:
                    return MarketType.FuturesOnly;
                case MarketType.Currency:
                    return MarketType.ExchangeRatesOnly;
                default:
                    return MarketType.SearchOnly;
            }
        }

        /// <summary>Whether the market with this licence code has end-of-day data only.</summary>
        internal static bool HasEODDate(string licenseCode) =>
            licenseCode != null && marketsByLicence.Value[licenseCode].Any(m => m.IsEODOnly);

        /// <summary>Whether all symbols of the market with this licence code are intraday only.</summary>
        internal static bool IsIntradayOnly(string licenseCode)
        {
            var symbols = licenseCode == null ? null : marketsByLicence.Value[licenseCode].SelectMany(m => m.GetSymbols()).ToList();
            return symbols != null && symbols.Any() && symbols.All(s => s.IsIntradayOnly);
        }

        /// <summary>The symbol suffix that a licence code carries (its extension, e.g. an exchange suffix), or "".</summary>
        internal static string SymbolSuffix(string licenseCode) => Path.GetExtension(licenseCode ?? "") ?? "";
    }
}
