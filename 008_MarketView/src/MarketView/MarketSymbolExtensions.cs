/*
 * Picks, from a set of view symbols, the future-cash symbols whose contract expiration matches
 * their market's current symbol. A lazy iterator filters market by market, and a public wrapper
 * forces it into a list so any exception it raises surfaces inside the wrapper's try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelView.Models;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    internal static class MarketSymbolExtensions
    {
        public static IEnumerable<ViewSymbol> SelectCurrentSymbols(this IEnumerable<ViewSymbol> rows)
        {
            try
            {
                // The second ToList runs the lazy iterator here, inside the try; returning the
                // iterator itself would let its exceptions escape the catch.
                return rows.ToList().Memoize().ToList();
            }
            catch (InvalidOperationException)
            {
                // SingleOrDefault in Memoize throws this when a market has several current
                // symbols; the whole result is then dropped, not just that market.
                Log.Warning("FixExpirationValueDate: InvalidOperationException while fixing Expiration/ValueDate pairs.");
                return Enumerable.Empty<ViewSymbol>();
            }
            catch
            {
                throw;
            }
        }

        private static IEnumerable<ViewSymbol> Memoize(this IEnumerable<ViewSymbol> symbols)
        {
            ViewSymbol[] cashSymbols = symbols.WhereAssigned().Where(x => x.Symbol.ContractType == Shared.ContractType.FutureCash).ToArray();
            // With no future-cash symbols the sequence ends empty before any grouping.
            if (cashSymbols.IsNone()) yield break;

            List<ViewMarket> markets = SymbolGrouping.GroupByMarket(cashSymbols).Select(x => x.Key).WhereAssigned().ToList();

            foreach (ViewMarket market in markets)
            {
                // Find the market's current symbol
                ViewSymbol forwardSymbol = market.Symbols.SingleOrDefault(x => x.IsCurrent);
                // Skips only this market when it has no current symbol; later markets are still
                // enumerated.
                if (forwardSymbol == null) continue;

                // Example: if the current symbol expires in March, only that market's cash symbols
                // expiring in March are yielded.
                foreach(ViewSymbol cashSymbol in cashSymbols.Where(x => x.Market.MarketId == market.MarketId && x.Symbol.ContractType == Shared.ContractType.FutureCash && x.Symbol.ContractExpiration.Equals(forwardSymbol.Symbol.ContractExpiration))) yield return cashSymbol;
            }
        }

    }
}
