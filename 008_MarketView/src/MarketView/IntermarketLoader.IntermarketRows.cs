/*
 * Builds the intermarket rows for a market and works out the highlighted seasonality ranges on a
 * dated series. LoadIntermarketRowsAsync fetches intermarket entries through ApiClient and
 * resolves their categories and markets from Items into a CorrelationContext2. When correlation is
 * licensed, it also requests correlation data, then builds one row per market id through the
 * context and sorts the rows. GetSeasonalityRanges places the first two SeasonalityBestPoints on
 * the series and yields one range, or two when the first point's date falls after the second's.
 */
namespace MarketView
{
    using DataModel;
    using ModelView.Models;
    using Shared.TODataService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Utility.Helpers;

    internal sealed partial class IntermarketLoader : ViewModelBase
    {
        private async Task<List<IntermarketRow>> LoadIntermarketRowsAsync(Market market)
        {
            CorrelationContext2 context = new CorrelationContext2();
            context.SourceMarket = market;
            context.Owner = this;
            // SourceMarket and Owner are set on the context before its GetIntermarketRows method
            // is handed to the request.
            List<ViewIntermarketDTO> intermarketEntries = await this.ApiClient.GetAsync<List<ViewIntermarketDTO>>(ResourceStrings.Lookup(210057), new Func<List<ViewIntermarketDTO>>(context.GetIntermarketRows), null);
            if (LinqHelper.IsNone<ViewIntermarketDTO>(intermarketEntries))
            {
                // With no entries, the caller gets an empty list and no correlation request is
                // made.
                return new List<IntermarketRow>();
            }
            List<long> categoryIds = intermarketEntries.Select<ViewIntermarketDTO, long>(GetIntermarketCategoryId).ToList<long>();
            List<MarketCategory> categories = MarketCategories.SearchForMarkets(Items, categoryIds);
            context.CategoriesById = categories.ToDictionary<MarketCategory, long>(GetCategoryKey);
            List<long> symbolIds = categories.Select<MarketCategory, long>(GetCategoryMarketId).ToList<long>();
            context.MarketsById = Markets.SearchForMarkets(Items, symbolIds).ToDictionary<Market, long>(GetMarketKey);
            // These defaults are what the rows are built from when correlation is not licensed.
            context.Correlations = new SymbolCorrelationData[0];
            context.ReferenceDate = 0L;
            if (ApplicationContext.Instance.IsCorrelationLicensed)
            {
                SymbolIdLoader loader = new SymbolIdLoader();
                List<Symbol> symbols = Symbols.SearchForSymbols(Items, Settings.Keys(context.SourceMarket.MasterFilename));
                // With several symbols, the reference is the first that passes
                // IsCorrelationSymbol. With one symbol it is that symbol. Either way it falls back
                // to 0 when nothing matches.
                if (symbols.Count<Symbol>() > 1)
                {
                    context.ReferenceDate = symbols.FirstOrDefault<Symbol>(IsCorrelationSymbol)?.SymbolKey ?? 0L;
                }
                else
                {
                    context.ReferenceDate = symbols.FirstOrDefault<Symbol>()?.SymbolKey ?? 0L;
                }
                IEnumerable<long> enumerable4 = symbolIds.SelectMany<long, Symbol>(GetMarketSymbols).Where<Symbol>(IsCorrelatable).Select<Symbol, long>(GetSymbolKey);
                // The reference key is joined to the correlatable symbol keys so its correlation
                // data is requested as well.
                loader.SymbolIds = enumerable4.Union<long>(ValueHelper.AsList<long>(context.ReferenceDate)).Distinct<long>().ToList<long>();

                SymbolCorrelationData[] correlations = await this.ApiClient.GetAsync<SymbolCorrelationData[]>(ResourceStrings.Lookup(210090), new Func<SymbolCorrelationData[]>(loader.LoadCorrelations), null);
                context.Correlations = correlations;
                // The error is cleared first so a message from an earlier load does not linger. It
                // is set again only when the request returns null.
                this.IntermarketCorrelationError = null;
                if (context.Correlations == null)
                {
                    this.IntermarketCorrelationError = ResourceStrings.Lookup(210123);
                }
            }
            // Each category's market id becomes a row. The rows are then ordered by
            // IntermarketRowComparer over GetRowSortKey.
            return symbolIds.Select<long, IntermarketRow>(context.BuildMarketItemFor).OrderBy<IntermarketRow, IntermarketRow>(GetRowSortKey, new IntermarketRowComparer()).ToList<IntermarketRow>();
        }

        private IEnumerable<SeasonalityRange> GetSeasonalityRanges(List<DatedPoint> points, string templateKey)
        {
            List<PricePoint> bestPoints = this.SeasonalityBestPoints;
            if (bestPoints == null || bestPoints.Count < 2)
            {
                yield break;
            }
            PricePoint first = this.SeasonalityBestPoints[0];
            PricePoint second = this.SeasonalityBestPoints[1];
            double startX = double.NaN;
            double endX = double.NaN;
            int index = 0;
            // Walks consecutive pairs of points and looks for the interval whose start is at or
            // before a best point's date and whose next date is after it.
            while (index < (points.Count - 1))
            {
                DateTime accessDate = points[index].Date.Date;
                DateTime nextDate = points[index + 1].Date.Date;
                long span = AppClock.GetTickFromDateTime(nextDate) - AppClock.GetTickFromDateTime(accessDate);
                if (accessDate <= first.Date)
                {
                    if (first.Date < nextDate)
                    {
                        // The two checks imply accessDate is before nextDate. For example, with
                        // accessDate at tick 1000, nextDate at 2000 and first.Tick 1500, offset is
                        // 0.5 and startX is 1500.5.
                        double offset = (((double)first.Tick) - AppClock.GetTickFromDateTime(accessDate)) / ((double)span);
                        startX = ((double)first.Tick) + offset;
                    }
                }
                if (accessDate <= second.Date)
                {
                    if (second.Date < nextDate)
                    {
                        double offset = (((double)second.Tick) - AppClock.GetTickFromDateTime(accessDate)) / ((double)span);
                        endX = ((double)second.Tick) + offset;
                    }
                }
                if (!double.IsNaN(startX) && !double.IsNaN(endX))
                {
                    break;
                }
                index++;
            }
            // If either best point lies outside the series, no range is produced.
            if (double.IsNaN(startX) || double.IsNaN(endX))
            {
                yield break;
            }
            // Equal dates for the two best points yield nothing.
            if (first.Date < second.Date)
            {
                yield return new SeasonalityRange { TemplateKey = templateKey, StartX = startX, EndX = endX };
            }
            else if (first.Date > second.Date)
            {
                // When the range wraps past the series end, two pieces are returned. One runs from
                // the first point's day to endX. The other runs from startX to the last tick
                // before the day after the final point.
                long dataStartX = AppClock.GetTickFromDateTime(points[0].Date.Date);
                long dataEndX = AppClock.GetTickFromDateTime(points[points.Count - 1].Date.Date.AddDays(1.0)) - 1L;
                yield return new SeasonalityRange { TemplateKey = templateKey, StartX = dataStartX, EndX = endX };
                yield return new SeasonalityRange { TemplateKey = templateKey, StartX = startX, EndX = dataEndX };
            }
        }
    }
}
