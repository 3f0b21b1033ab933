using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Models;
using Shared;
using ViewSymbol = ModelView.Models.ViewSymbol;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Portfolio helpers: symbols typed as a comma-separated list are looked up and added to the
    /// portfolio, and a portfolio is turned into the mobile portfolio the data service stores.
    /// </summary>
    internal sealed class PortfolioHelper
    {
        public static PortfolioHelper Instance { get; } = new PortfolioHelper();

        /// <summary>
        /// The symbols named in the comma-separated list. Names found are listed with their markets;
        /// the others are returned as unmatched.
        /// </summary>
        public IEnumerable<ViewSymbol> GetMatchingSymbols(string symbolList, out List<string> unmatchedStrings, out List<string> matchedNames, out List<string> matchedCodes)
        {
            unmatchedStrings = new List<string>();
            matchedNames = new List<string>();
            matchedCodes = new List<string>();
            var result = new List<ViewSymbol>();
            foreach (var name in (symbolList ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                var symbol = MarketManager.Instance.GetSymbolByName(name.ToUpperInvariant()) ?? MarketManager.Instance.GetSymbolByName(name);
                var market = symbol == null ? null : DataMgr.Instance.GetMarket(symbol.MarketId);
                if (market == null)
                {
                    unmatchedStrings.Add(name);
                    continue;
                }
                var viewMarket = Models.ViewMarket.Create(market);
                var viewSymbol = viewMarket.AllSymbols.FirstOrDefault(s => s.Id == symbol.Id);
                if (viewSymbol == null)
                {
                    unmatchedStrings.Add(name);
                    continue;
                }
                matchedNames.Add(symbol.Name);
                matchedCodes.Add(market.MarketName);
                result.Add(viewSymbol);
            }
            return result;
        }

        /// <summary>
        /// Adds the listed symbols to the portfolio. Returns a message naming the entries not found, or
        /// null when all were added.
        /// </summary>
        public string AddSymbolsToPortfolio(string symbolList)
        {
            var symbols = GetMatchingSymbols(symbolList, out var unmatched, out _, out _).ToList();
            PortfolioViewModel.Instance.AddToPortfolio(symbols);
            return unmatched.Count == 0 ? null : string.Format(UiStrings.SearchTextNotFound, string.Join(", ", unmatched));
        }

        /// <summary>The current portfolio as a mobile portfolio.</summary>
        public MobilePortfolio LoadCurrentPortfolioIntoMobilePortfolio() =>
            CreateMobilePortfolio(PortfolioViewModel.Instance.Name, PortfolioViewModel.Instance.Symbols.Select(s => s.Symbol));

        /// <summary>A mobile portfolio of the given name holding the symbols, with their markets' names.</summary>
        public static MobilePortfolio CreateMobilePortfolio(string name, IEnumerable<Symbol> symbols)
        {
            var mobilePortfolio = new MobilePortfolio { Name = name };
            foreach (var symbol in symbols.Where(s => s != null))
            {
                mobilePortfolio.Symbols.Add(new MobileSymbol
                {
                    Id = (int)symbol.Id,
                    Name = symbol.Name,
                    Description = symbol.Description,
                    MarketName = DataMgr.Instance.GetMarket(symbol.MarketId)?.MarketName,
                    ContractType = ToMobile(symbol.ContractType),
                });
            }
            return mobilePortfolio;
        }

        private static MobileContractTypes ToMobile(ContractType type)
        {
            switch (type)
            {
                case ContractType.Equity: return MobileContractTypes.Equity;
                case ContractType.FutureCash: return MobileContractTypes.FutureCash;
                case ContractType.FutureContract: return MobileContractTypes.FutureContract;
                case ContractType.FutureContinuous: return MobileContractTypes.FutureContinuous;
                default: return MobileContractTypes.None;
            }
        }
    }
}
