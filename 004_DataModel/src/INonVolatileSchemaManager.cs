/*
 * Declares a disposable data-access contract for reference data such as indicators, markets,
 * symbols, exchanges, providers, categories, themes and holidays, configured through the
 * DataSource string. Most entity kinds come as a pair of members. A Load member takes an optional
 * filter expression, defaulting to empty, and returns a collection. A FromRow member maps one
 * System.Data DataRow to an entity. BuildFieldCondition turns a set of ids or names for a field
 * into a condition string, and it takes a fallback value for the case where the set has none.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataModel
{
    public interface INonVolatileSchemaManager : IDisposable
    {
        string DataSource { get; set; }

        string BuildFieldCondition(string fieldName, IEnumerable<long> ids, long valueIfNone = 0L);

        string BuildFieldCondition(string fieldName, IEnumerable<string> names, string valueIfNone = "");

        List<Indicator> LoadIndicators(string filterExpression = "");

        /// <summary>
        /// Pairs with FillIndicator, which works on an Indicator that already exists rather than
        /// loading new ones.
        /// </summary>
        List<Indicator> LoadAndFillIndicators(string filterExpression = "");

        List<Theme> GetAllThemes();

        Indicator IndicatorFromRow(DataRow row);

        /// <summary>
        /// Groups complex markets into lists under a short theme key.
        /// </summary>
        Dictionary<short, List<ComplexMarket>> GetAllMarketsByTheme();

        void FillIndicator(Indicator indicator);

        List<IndicatorItem> LoadIndicatorItems(string filterExpression = "");

        IndicatorItem IndicatorItemFromRow(DataRow row);

        List<IndicatorParameter> LoadIndicatorParameters(string filterExpression = "");

        IndicatorParameter IndicatorParameterFromRow(DataRow row);

        IEnumerable<Group> LoadGroups(string filterExpression = "");

        Group GroupFromRow(DataRow row);

        List<Feature> LoadFeatures(string filterExpression = "");

        Feature FeatureFromRow(DataRow row);

        List<Market> LoadMarkets(string filterExpression = "");

        Market MarketFromRow(DataRow row);

        /// <summary>
        /// Returns MarketInfo records, so one lookup gives group, category, exchange, market and
        /// symbol ids and names together; the by-id form returns a single record.
        /// </summary>
        List<MarketInfo> GetMarketIdsByQuery(string query = "");

        MarketInfo GetMarketIdsById(long marketId = 0L);

        List<Intermarket> LoadIntermarkets(string filterExpression = "");

        List<Intermarket> LoadIntermarketsByMarketId(long marketId);

        Intermarket IntermarketFromRow(DataRow row);

        List<MarketCategory> LoadMarketCategories(string filterExpression = "");

        MarketCategory MarketCategoryFromRow(DataRow row);

        IEnumerable<Category> LoadCategories(string filterExpression = "");

        Category CategoryFromRow(DataRow row);

        List<Exchange> LoadExchanges(string filterExpression = "");

        Exchange ExchangeFromRow(DataRow row);

        List<ExchangeProvider> LoadExchangeProviders(string filterExpression = "");

        ExchangeProvider ExchangeProviderFromRow(DataRow row);

        List<Provider> LoadProviders(string filterExpression = "");

        Provider ProviderFromRow(DataRow row);

        List<Symbol> LoadSymbols(string filterExpression = "");

        List<Symbol> LoadSymbolsByMarket(long marketId);

        Symbol SymbolFromRow(DataRow row);

        List<Holiday> LoadHolidays(string filterExpression = "");

        Holiday HolidayFromRow(DataRow row);

        List<ComplexMarket> LoadComplexMarkets(string filterExpression = "");

        List<ComplexMarket> LoadComplexMarketsByCategoryId(long categoryId);

        /// <summary>
        /// Takes an array, so one call covers several categories where the single-id form covers
        /// one.
        /// </summary>
        List<ComplexMarket> LoadComplexMarketsByCategoryIds(long[] categoryIds);

        Group GetMappedGroup(long groupId);

        /// <summary>
        /// Checks whether a named table has a named column, returning a bool.
        /// </summary>
        bool TableContainsColumn(string tableName, string columnName);

        IEnumerable<IdName> GetMarketExtraCategories(long marketId);

        IEnumerable<IdName> GetMarketThemes(long marketId);
    }
}
