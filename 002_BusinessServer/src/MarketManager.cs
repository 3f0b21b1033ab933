/*
 * Gives one shared access point to market, category, group and symbol schema data held by an
 * INonVolatileSchemaManager. Startup stores that manager and Cleanup clears it, so queries work
 * only between those two calls. Most methods take syncRoot, build a filter string such as
 * "MarketId = 5" or "Id IN (...)", and pass it to one of the manager's Load methods. ComplexMarket
 * results are then filled in place with their symbols and extra category ids before they are
 * returned.
 */
using DataModel;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// syncRoot is not declared in this sealed class, so it comes from the ThreadsafeSingleton
    /// base; every locked method here shares that one lock with Startup and Cleanup.
    /// </summary>
    public sealed class MarketManager : Shared.ThreadsafeSingleton<MarketManager>
    {
        /// <summary>
        /// Null before Startup and after Cleanup. Only GetComplexMarketsByIdList checks for null;
        /// the other methods call through it directly.
        /// </summary>
        private INonVolatileSchemaManager schemaManager;

        #region Construction //////////////////////////////////////////////////////////////////

        /// <summary>
        /// Construct the manager
        /// </summary>
        MarketManager()
        { }

        #endregion

        #region Properties ////////////////////////////////////////////////////////////////////

        #endregion

        #region Public Methods /////////////////////////////////////////////////////////////////

        /// <summary>
        /// Get all themes (and colors) from the DB
        /// </summary>
        /// <returns></returns>
        internal List<Theme> GetAllThemes() => schemaManager.GetAllThemes();

        /// <summary>
        /// Get all ComplexMarkets grouped by market theme
        /// </summary>
        /// <returns></returns>
        internal Dictionary<Int16, List<ComplexMarket>> GetAllMarketsByTheme()
        {
            // The result maps each Int16 theme key to its markets. The lists are flattened only to
            // populate the same market objects in place, so the returned dictionary holds filled
            // markets.
            var themeMarkets = schemaManager.GetAllMarketsByTheme();

            PopulateComplexMarkets(schemaManager, themeMarkets.Values.SelectMany(m => m).ToList());

            return themeMarkets;
        }

        /// <summary>
        /// Bring the manager to life using the file manager as its source of schema data
        /// </summary>
        public void Startup(INonVolatileSchemaManager schemaManager)
        {
            lock (syncRoot)
            {
                // The manager is logged through its ToString before it is stored.
                Log.Info(string.Format("MarketManager: SchemaManager was started up to {0}", schemaManager));
                // Replaces any manager already set. Because of the lock, the swap waits for a
                // locked query that is still running.
                this.schemaManager = schemaManager;
            }
        }

        /// <summary>
        /// Clean up the marketmanager when the schema database is shut down
        /// </summary>
        public void Cleanup()
        {
            lock (syncRoot)
            {
                Log.Info("MarketManager: SchemaManager was cleaned up");
                // Methods other than GetComplexMarketsByIdList still dereference this field after
                // it is cleared.
                schemaManager = null;
            }
        }

        public List<ComplexMarket> GetComplexMarketsByIdList(List<long> marketIds)
        {
            // Copying the field to a local means the null check and the later calls use the same
            // instance, even if Cleanup runs in between.
            var sm = schemaManager;

            if (sm == null)
            {
                Log.Error("MarketManager: SchemaManager was not not started up or was cleaned up");
                return new List<ComplexMarket>();
            }

            // When IsNone holds for the id list, no query is sent and a new empty list is
            // returned.
            if (marketIds.IsNone())
            {
                return new List<ComplexMarket>();
            }

            lock (syncRoot)
            {
                string condition;

                // One id gives an equality test, e.g. [7] → "MarketId = 7". Several ids are
                // comma-joined, e.g. [7, 9] → "MarketId IN (7,9)".
                if (marketIds.Count == 1)
                    condition = $"MarketId = {marketIds[0]}";
                else if (marketIds.Count > 1)
                    condition = $"MarketId IN ({marketIds.Join(",")})";
                else
                    condition = "CategoryId IS NOT NULL";

                var complexMarkets = sm.LoadComplexMarkets(condition);

                // Uses the local sm rather than the field, so population runs against the same
                // manager that loaded the rows.
                PopulateComplexMarkets(sm, complexMarkets);

                return complexMarkets;
            }
        }

        private void PopulateComplexMarkets(INonVolatileSchemaManager manager, List<ComplexMarket> complexMarkets)
        {
            // Each market costs two more manager calls, one for its symbols and one for its extra
            // categories, so N markets add 2N calls.
            foreach (var complexMarket in complexMarkets)
            {
                PopulateComplexMarket(manager, complexMarket);
            }
        }

        /// <summary>
        /// Tolerates null because GetComplexMarketById passes the FirstOrDefault result, which is
        /// null when nothing matched.
        /// </summary>
        private void PopulateComplexMarket(INonVolatileSchemaManager manager, ComplexMarket market)
        {
            if (market == null)
                return;

            var symbols = manager.LoadSymbolsByMarket(market.MarketId);
            market.SetSymbols(symbols);

            // Only the Id of each IdName is kept and handed to the market as a sequence.
            var extraCategories = manager.GetMarketExtraCategories(market.MarketId).Select(x => x.Id);
            market.SetExtraCategoryIds(extraCategories);
        }

        /// <summary>
        /// Returns null when no row has this MarketId. PopulateComplexMarket skips null, so nothing
        /// else runs in that case.
        /// </summary>
        public ComplexMarket GetComplexMarketById(long marketId)
        {
            lock (syncRoot)
            {
                string filter = $"MarketId = {marketId}";

                ComplexMarket market = schemaManager.LoadComplexMarkets(filter).FirstOrDefault();

                PopulateComplexMarket(schemaManager, market);

                return market;
            }
        }

        public Category GetCategoryById(long categoryId)
        {
            lock (syncRoot)
            {
                string condition;

                // An id of 0 means any category: "Id IS NOT NULL" matches every row and the first
                // one loaded is returned. Otherwise e.g. 12 → "Id = 12".
                if (categoryId == 0)
                {
                    condition = "Id IS NOT NULL";
                }
                else
                {
                    condition = "Id = " + categoryId;
                }

                return schemaManager.LoadCategories(condition).FirstOrDefault();
            }
        }

        public IEnumerable<Category> GetCategoryByName(string categoryName)
        {
            lock (syncRoot)
            {
                // Single quotes are doubled before quoting, e.g. O'Neil → "Name = 'O''Neil'". A
                // null name makes the concatenation yield "Name = ''".
                string condition = "Name = '" + categoryName?.Replace("'", "''") + "'";

                return schemaManager.LoadCategories(condition);
            }
        }

        public Group GetGroupByCategoryId(long categoryId, bool isAltGroup)
        {
            lock (syncRoot)
            {
                string filter = $"ID = {categoryId}";

                // SingleOrDefault throws if more than one category matches and returns null if
                // none does.
                var cat = schemaManager.LoadCategories(filter).SingleOrDefault();

                if (cat != null)
                {
                    // isAltGroup picks which of the category's two group ids is looked up in the
                    // group table.
                    string groupFilter = $"Id = {(isAltGroup ? cat.AltGroupId : cat.GroupId)}";
                    return schemaManager.LoadGroups(groupFilter).SingleOrDefault();
                }
                else //ok for category to be null in this case
                {
                    // Returns null rather than throwing when the category id is unknown.
                    return null;
                }
            }
        }

        public IEnumerable<Category> GetCategoryByType(long groupId, bool isAltGroup)
        {
            lock (syncRoot)
            {
                string condition;

                // 0 means every category that has a GroupId. When the Category table has no
                // AltGroupId column, only GroupId is tested.
                if (groupId == 0)
                {
                    condition = "GroupId IS NOT NULL";
                }
                else if (schemaManager.TableContainsColumn("Category", "AltGroupId") == false)
                {
                    condition = "GroupId = " + groupId;
                }
                else
                {
                    // With the column present, e.g. groupId 4: alt → "AltGroupId = 4"; primary →
                    // "GroupId = 4 and AltGroupId IS NULL". Categories that have an alternate
                    // group are therefore left out of the primary listing.
                    if (isAltGroup)
                    {
                        condition = "AltGroupId = " + groupId;
                    }
                    else
                    {
                        condition = "GroupId = " + groupId + " and AltGroupId IS NULL";
                    }
                }

                return schemaManager.LoadCategories(condition);
            }
        }

        public IEnumerable<Group> GetCategoryType(long groupId)
        {
            lock (syncRoot)
            {
                string condition;

                // 0 returns all groups whose GROUPTYPE is non-zero. Any other value returns the
                // group with that id, whatever its type.
                if (groupId == 0)
                {
                    condition = "Id IS NOT NULL AND GROUPTYPE <> 0";
                }
                else
                {
                    condition = "Id = " + groupId;
                }

                return schemaManager.LoadGroups(condition);
            }
        }

        public List<ComplexMarket> GetComplexMarketsByCategory(long categoryId)
        {
            lock (syncRoot)
            {
                // The single-id overload uses a dedicated loader rather than a condition string.
                // The array overload below does the same with LoadComplexMarketsByCategoryIds.
                List<ComplexMarket> complexMarkets = schemaManager.LoadComplexMarketsByCategoryId(categoryId);

                PopulateComplexMarkets(schemaManager, complexMarkets);

                return complexMarkets;
            }
        }

        public List<ComplexMarket> GetAllComplexMarkets()
        {
            lock (syncRoot)
            {
                // The empty condition is handed to the manager unchanged. Every market it returns
                // is then populated, so the cost grows with the number of rows.
                List<ComplexMarket> complexMarkets = schemaManager.LoadComplexMarkets("");

                PopulateComplexMarkets(schemaManager, complexMarkets);

                return complexMarkets;
            }
        }

        public List<ComplexMarket> GetComplexMarketsByCategory(long[] categoryIds)
        {
            lock (syncRoot)
            {
                List<ComplexMarket> complexMarkets = schemaManager.LoadComplexMarketsByCategoryIds(categoryIds);

                PopulateComplexMarkets(schemaManager, complexMarkets);

                return complexMarkets;
            }
        }

        public List<MarketCategory> GetMarketCategoryByMarketId(List<long> marketIds)
        {
            lock (syncRoot)
            {
                // The id list is turned into a condition for the named column by the schema
                // manager itself, not by the string building used elsewhere here.
                string condition = schemaManager.BuildFieldCondition("MarketId", marketIds);

                return schemaManager.LoadMarketCategories(condition);
            }
        }

        public List<Market> GetMarketByCategory(long categoryId)
        {
            lock (syncRoot)
            {
                string condition = "CategoryId = " + categoryId;

                return schemaManager.LoadMarkets(condition);
            }
        }

        public List<MarketCategory> GetMarketCategoriesByMarketCategoryIds(List<long> marketCategoryIds)
        {
            lock (syncRoot)
            {
                string condition = schemaManager.BuildFieldCondition("Id", marketCategoryIds);

                return schemaManager.LoadMarketCategories(condition);
            }
        }

        public Market GetMarket(long marketId)
        {
            lock (syncRoot)
            {
                string condition = $"Id = {marketId}";

                return schemaManager.LoadMarkets(condition).FirstOrDefault();
            }
        }

        public List<Market> GetMarkets(List<long> marketIds)
        {
            lock (syncRoot)
            {
                string condition = schemaManager.BuildFieldCondition("Id", marketIds);

                return schemaManager.LoadMarkets(condition);
            }
        }

        public List<Market> GetMarkets(List<string> marketNames)
        {
            lock (syncRoot)
            {
                string condition = schemaManager.BuildFieldCondition("Name", marketNames);

                return schemaManager.LoadMarkets(condition);
            }
        }

        public MarketInfo GetMarketIdsById(long marketId) => schemaManager.GetMarketIdsById(marketId);

        public List<MarketInfo> GetMarketIdsByQuery(string query) => schemaManager.GetMarketIdsByQuery(query);

        /// <summary>
        /// Lookup rows for the symbols that match the filter, each with its market's ids; symbols of
        /// cancelled or unknown markets are left out.
        /// </summary>
        public List<MarketInfo> GetSymbolInfo(string filterExpression)
        {
            // One GetMarketIdsById call per matching symbol. A MarketId of 0 in the returned info
            // skips that symbol; otherwise the info object is filled with the symbol's fields and
            // tagged as a symbol search hit.
            var result = new List<MarketInfo>();
            foreach (var symbol in GetSymbolsByQuery(filterExpression))
            {
                var info = GetMarketIdsById(symbol.MarketId);
                if (info.MarketId == 0)
                    continue;
                info.SymbolId = symbol.Id;
                info.SymbolName = symbol.Name;
                info.SymbolDescription = symbol.Description;
                info.SymbolType = symbol.ContractType;
                info.SearchObjectType = SearchFor.Symbols;
                result.Add(info);
            }
            return result;
        }

        public String GetMarketNameBySymbolName(string symbolName, bool futuresOnly)
        {
            lock (syncRoot)
            {
                // A null or empty name returns an empty string without querying.
                if (string.IsNullOrEmpty(symbolName))
                {
                    return string.Empty;
                }

                // Quotes are doubled so that the name can sit inside the single-quoted literal
                // below.
                if (symbolName.Contains("'"))
                {
                    symbolName = symbolName.Replace("'", "''");
                }

                int stockType = (int)ContractType.Equity;
                int fundType = (int)ContractType.Equity;
                int futuresType = (int)ContractType.FutureContract;

                // The enum values are cast to int, so the IN list holds plain numbers, e.g.
                // "(a,b,c)".
                string conditionTypes = $"({stockType},{fundType},{futuresType})";

                string condition;
                if (futuresOnly)
                {
                    // The name is upper-cased with the invariant culture before comparison, so
                    // "es" is sent as 'ES'. With futuresOnly set, the ContractType filter is
                    // added.
                    condition = $"Name = '{symbolName.ToUpperInvariant()}' AND ContractType IN {conditionTypes}";
                }
                else
                {
                    condition = $"Name = '{symbolName.ToUpperInvariant()}'";
                }

                // No matching symbol gives "", which is the same result as an empty input.
                Symbol sym = schemaManager.LoadSymbols(condition).FirstOrDefault();
                if (null == sym)
                {
                    return "";
                }

                // The symbol's MarketId is used as the market table's Id to find its name.
                string filter = $"Id = {sym.MarketId}";

                Market market = schemaManager.LoadMarkets(filter).FirstOrDefault();

                return market.Name;
            }
        }

        public Symbol GetSymbolByName (string name)
        {
            // Unlike GetMarketNameBySymbolName, this method does not upper-case the name or take
            // the lock. A null name gives "Name = ''".
            string condition = $"Name = '{name?.Replace("'", "''")}'";

            var sym = schemaManager.LoadSymbols(condition).FirstOrDefault();

            if (sym != null)
                return sym;

            return null;
        }

        public List<Symbol> GetSymbolsByQuery(string filterExpression)
        {
           // The caller's filter expression is passed through unchanged, and the result is copied
           // into a new list.
           return  schemaManager.LoadSymbols(filterExpression).ToList();
        }

        public List<Symbol> GetSymbolsBySymbolIds(List<long> symbolIds)
        {
            lock (syncRoot)
            {
                string condition = schemaManager.BuildFieldCondition("Id", symbolIds);

                // Load all of the get the symbols that match these symbol IDs
                //
                return schemaManager.LoadSymbols(condition);
            }
        }

        public List<Symbol> LoadSymbolsByMarketId(long marketId)
        {
            lock (syncRoot)
            {
                return schemaManager.LoadSymbolsByMarket(marketId);
            }
        }

        public List<Intermarket> GetIntermarketsByMarketId(long marketId)
        {
            lock (syncRoot)
            {
                return schemaManager.LoadIntermarketsByMarketId(marketId);
            }
        }

        internal Group GetMappedGroup(Group group)
        {
            // Only the group's ID is sent. The manager resolves which group it maps to.
            return this.schemaManager.GetMappedGroup(group.ID);
        }

        public IEnumerable<IdName> GetExtraCategories(long marketId) => this.schemaManager.GetMarketExtraCategories(marketId);

        public IEnumerable<IdName> GetMarketThemes(long marketId) => this.schemaManager.GetMarketThemes(marketId);

        #endregion
    }
}
