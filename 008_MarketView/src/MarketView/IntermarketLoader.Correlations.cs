/*
 * Loads the correlations between one market and other symbols over a given period, then turns each
 * record into a display row. It first finds the counterpart symbol in every pair and fetches them
 * all in one batch. BuildRow then adds market, category and sector details to each row, and
 * returns null for any record that throws.
 */
#region Using Directives

using DataModel;
using ModelView.Features.Correlation;
using Shared;
using Shared.TODataService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utility.Helpers;

#endregion Using Directives

namespace MarketView
{
    internal sealed partial class IntermarketLoader : ViewModelBase
    {
        #region Private Methods

        private async Task<List<CorrelationEntry>> GetSymbolCorrelationsCoreAsync(long marketId, CorrelationPeriod period)
        {
            LogAsync($"CorrelationMatrixELM.GetSymbolCorrelationsCoreAsync > [symbolId={marketId}, period={period}]");

            // The period is sent as a day count, and the market id is narrowed to int for the
            // query.
            var data = await DataService.QueryDataService(nameof(DataService.Context.GetSymbolCorrelations), () => DataService.Context.GetSymbolCorrelations((int)marketId, period.ToDays()));
            // A null result is returned as null, not as an empty list.
            if (data is null)
                return null;

            var correlations = data.Where(d => d != null);
            // Each record pairs the requested market with another symbol, so the side not equal to
            // marketId is taken; for SymbolId1=5, SymbolId2=9 and marketId=5, this gives 9.
            var selectedSymbolIds = correlations.Select(d => d.SymbolId1 != marketId ? d.SymbolId1 : d.SymbolId2).ToList();
            var symbolsById = DataProvider.GetSymbols(selectedSymbolIds).ToDictionary(s => s.Id);

            return correlations.Select(d => BuildRow(d)).WhereAssigned().ToList();

            CorrelationEntry? BuildRow(SymbolCorrelationData data)
            {
                try
                {
                    var symbolId = data.SymbolId1 != marketId ? data.SymbolId1 : data.SymbolId2;
                    // A symbol missing from the batch comes back as null; any exception that
                    // follows is caught below.
                    var symbol = symbolsById.GetValueOrDefault(symbolId);
                    var symbolMarketId = symbol.MarketId();
                    var complexMarket = DataProvider.ComplexMarkets.GetValueOrDefault(symbolMarketId);
                    var market = DataProvider.Markets.GetValueOrDefault(symbolMarketId);
                    // With no complex market, the category lookup uses the key -1.
                    var category = DataProvider.Categories.GetValueOrDefault(complexMarket is not null ? complexMarket.CategoryId : -1);
                    // The sector from the extended properties takes precedence, and Metadata is
                    // the fallback.
                    var sector = category?.ExtendedProperties?.GetSectorOrNull() ?? category?.Metadata;

                    var viewSymbol = complexMarket == null ? null : CreateViewSymbol(market!, complexMarket.MarketBaseSymbol, complexMarket.MarketName, complexMarket.MarketSymbol, complexMarket.Marks, complexMarket.TickSize, (MarketFlags)complexMarket.MarketStatus);

                    return new CorrelationEntry()
                    {
                        Category = complexMarket?.Category,
                        Sector = sector,
                        MarketName = complexMarket?.MarketName,
                        SymbolName = symbol?.Name!,
                        Symbol = viewSymbol,
                        Correlation25 = data.Correlation25 * 100f,
                        LastClosePrice = symbolId == data.SymbolId1 ? data.Close1 : data.Close2,
                    };
                }
                catch (Exception e)
                {
                    // The log tag records both symbol ids and the day count of the failing record.
                    Debug.WriteException(e, $"E526936B:{data?.SymbolId1}-{data?.SymbolId2}/{data?.Days}");
                    return null;
                }
            }
        }

        #endregion Private Methods
    }
}
