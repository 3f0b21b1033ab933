/*
 * Reads a read-only SQLite reference database of markets, symbols, exchanges, indicators and
 * related lookups, and turns DataTable rows into model objects. Each Load method selects rows
 * through the base class's table indexer with a DataTable filter expression and maps them with a
 * matching FromRow method. Some loaders chain others: category lookups gather market ids, which
 * then become a MarketId filter for complex markets. Indicators are loaded, filled with their
 * items and parameters, and then have bits ORed into selected items' Flags according to the
 * indicator abbreviation. Extra-category and theme lookups are built on first use and kept in
 * instance fields for later calls, and IsValid checks the database against a fixed list of
 * required table names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using DataModel;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace DataAccess
{
	public class NonVolatileSchemaManager:SQLiteSchemaManagerBase<SQLiteReadOnlyNoPoolingConnectionPolicy>, INonVolatileSchemaManager
	{
		/// <summary>
		/// Names are upper case because IsValid upper-cases and trims the actual table names before
		/// comparing them, so a lower-case entry here would always be reported as missing.
		/// </summary>
		private static readonly string[] _requiredTables = new[]
		{
			"CATEGORY", "CHART", "COLUMN", "EXCHANGE", "EXCHANGEPROVIDER",
			"EXPRESSION", "GROUP", "HISTORYGRID", "HISTORYGRIDCOLUMN", "HOLIDAY",
			"INDICATOR", "INDICATORITEM", "INDICATORPARAMETER", "INTELLISCAN",
			"INTELLISCANCOLUMN", "INTELLISCANVIEW", "ITEMCOLUMN", "ITEMLINE", "LINE", "MARKET", "MARKETCATEGORY", "MARKETEXTRACATEGORY",
			"PROVIDER", "SETTINGS", "SYMBOL", "TEMPLATE", "TEMPLATEVIEW", "VIEW", "VIEWMARKET", "WATCHLIST", "WATCHLISTCOLUMN", "WATCHLISTSYMBOL"
		};

		public NonVolatileSchemaManager()
		{
			// DataSource is set first, and the table-name lookup and lazy-load list come after it,
			// so any new setup that depends on the path belongs after this line.
			DataSource = ThreadsafeSingleton<PathManager>.Instance.NonVolatileDatabasePath;
			// allTables is the list IsValid compares against _requiredTables.
			allTables = GetTableNames();
			lazyLoadTables = new string[]
			{
				"Category",
				"Exchange",
				"ExchangeProvider",
				"Feature",
				"Group",
				"Holiday",
				"Intermarket",
				"Market",
				"MarketCategory",
				"Provider",
				"Symbol",
				"ViewMarket",
				"SchemaUpdates"
			};
		}


		/// <summary>
		/// The default constructor runs first, so the path and table names are set before
		/// DoFetchTables fills cache. LoadIntermarketsByMarketId checks cache for an Intermarket
		/// table to choose how it queries.
		/// </summary>
		public NonVolatileSchemaManager( List<string> tables ): this()
		{
			cache = DoFetchTables( tables );
		}

		#region INonVolatileSchemaManager Members

		/// <summary>
		/// Returns indicators without items or parameters. Use LoadAndFillIndicators when those are
		/// needed.
		/// </summary>
		public List<Indicator> LoadIndicators( string filterExpression = "" )
		{
			return this["Indicator"].Select( filterExpression ).Select( IndicatorFromRow ).ToList();
		}

		/// <summary>
		/// Builds each indicator and skips the hidden and optional ones before any item query is
		/// made. It then fills items and parameters and ORs extra bits into selected items by
		/// abbreviation. An item that the database does not hold is simply left alone.
		/// </summary>
		public List<Indicator> LoadAndFillIndicators( string filterExpression = "" )
		{
			List<Indicator> res = new List<Indicator>();
			foreach ( DataRow row in this["Indicator"].Select( filterExpression ) )
			{
				Indicator indicator = IndicatorFromRow( row );
				// do not load "hidden" indicators;
				if ( indicator.Abbreviation == "TripleCrossAlt" )
					continue;

				if ( indicator.IsOptional )
					continue;

				// FillIndicator must come before the per-abbreviation blocks below. Without it,
				// GetIndicatorItems has nothing for them to adjust.
				FillIndicator( indicator );
				
				// Every adjustment uses |=, so bits already set from the database stay set. For
				// example, Flags 2 with |= 4 becomes 6, and applying it again changes nothing.
				if ( indicator.Abbreviation == "WilPSI" )
				{
					var items = indicator.GetIndicatorItems();
					IndicatorItem item = items.FirstOrDefault( i => i.Abbreviation == "DaysAbove" );
					if ( item != null )
						item.Flags |= 4;
					item = items.FirstOrDefault( i => i.Abbreviation == "DaysBelow" );
					if ( item != null )
						item.Flags |= 4;
				}

				if ( indicator.Abbreviation == "PercentR" )
				{
					var items = indicator.GetIndicatorItems();
					IndicatorItem item = items.FirstOrDefault( i => i.Abbreviation == "DaysAbove" );
					if ( item != null )
						item.Flags |= 4;
					item = items.FirstOrDefault( i => i.Abbreviation == "DaysBelow" );
					if ( item != null )
						item.Flags |= 4;
					item = items.FirstOrDefault( i => i.Abbreviation == "InOut" );
					if ( item != null )
						item.Flags |= 4;
				}

				if ( indicator.Abbreviation == "NeuralX" )
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault( i => i.Abbreviation == "NeuralXMax" );
					if ( item != null )
						item.Flags |= 4;
				}

				if ( indicator.Abbreviation == "DollarVolume")
				{
					var items = indicator.GetIndicatorItems();
					IndicatorItem item = items.FirstOrDefault(i => i.Abbreviation == "DollarVolume");
					if (item != null)
						item.Flags |= 5;

					item = items.FirstOrDefault(i => i.Abbreviation == "DVMA");
					if (item != null)
						item.Flags |= 1;
				}

				if ( indicator.Abbreviation == "IVPCT" )
				{
					var items = indicator.GetIndicatorItems();
					IndicatorItem monthlyItem = items.FirstOrDefault( i => i.Abbreviation == "monthly" );
					IndicatorItem nextItem = items.FirstOrDefault( i => i.Abbreviation == "next" );
					if ( monthlyItem != null )
						monthlyItem.Flags |= 4;
					if ( nextItem != null )
						nextItem.Flags |= 4;
				}

				if ( indicator.Abbreviation == "COT" )
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault( i => i.Abbreviation == "COT_OI" );
					if ( item != null )
						item.Flags |= 1;
				}

				if ( indicator.Abbreviation == "OI" )
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault( i => i.Abbreviation == "OILine" );
					// 1025 is 1 plus 1024, the same pair that the Ichimoku block sets in separate
					// steps.
					if ( item != null )
						item.Flags |= 1025;
				}


				// This block and a few others match with StringHelper.IsSame, while most blocks
				// compare abbreviations with ==.
				if ( StringHelper.IsSame(indicator.Abbreviation, "Ichimoku") )
				{
					var items = indicator.GetIndicatorItems();
					IndicatorItem item = items.FirstOrDefault(i => i.Abbreviation == "Tenkan");
					if (item != null)
					{
						item.Flags |= 1;
						item.Flags |= 1024;
						item.Flags |= 4;
					}

					item = items.FirstOrDefault(i => i.Abbreviation == "Kijun");
					if (item != null)
					{
						item.Flags |= 1;
						item.Flags |= 1024;
						item.Flags |= 4;
					}

					// Contains matches anywhere in the abbreviation, so every item whose
					// abbreviation includes ROC, such as XROC, gets bits 4 and 1024.
					var rocItems = items.Where(i => i.Abbreviation.Contains("ROC"));
					if (rocItems != null)
						rocItems.ForEach(i => { i.Flags |= 4; i.Flags |= 1024; });

					item = items.FirstOrDefault(i => i.Abbreviation == "BaseConversionDirection");
					if (item != null)
					{
						item.Flags |= 4;
						item.Flags |= 1024;
					}
				}


				if ( indicator.IsAISentiment )
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault( i => i.Abbreviation == "AISentimentTrend" );
					if ( item != null )
						item.Flags |= 1;
				}

				if (indicator.IsSNRBounce() )
				{
					var item = indicator.GetIndicatorItems().FirstOrDefault(i => StringHelper.IsSame(i.Abbreviation, "SNRBearishCount"));
					if ( item != null )
						item.Flags |= 4;
					
					item = indicator.GetIndicatorItems().FirstOrDefault(i => StringHelper.IsSame(i.Abbreviation, "SNRBullishCount"));
					if (item != null)
						item.Flags |= 4;
				}

				// For each of these three indicators, only the item whose abbreviation is exactly
				// ROC (compared with ==) gets bit 4.
				if ( StringHelper.IsSame( indicator.Abbreviation, "MACD", "RSI", "TSI" ) )
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault( i => i.Abbreviation == "ROC" );
					if ( item != null )
						item.Flags |= 4;
				}

				if (indicator.IsSNRBounce())
				{
					// Every item with Threshold anywhere in its abbreviation gets bit 1. The SNR
					// count items already received bit 4 in the earlier block.
					var thresholds = indicator.GetIndicatorItems().Where(i => i.Abbreviation.Contains("Threshold"));
					if (thresholds != null)
						thresholds.ForEach(i => i.Flags |= 1);

					
				}

				if (StringHelper.IsSame( indicator.Abbreviation, "JPOBVCross"))
				{
					IndicatorItem item = indicator.GetIndicatorItems().FirstOrDefault(i => StringHelper.IsSame( i.Abbreviation, "DiffROC"));
					if (item != null)
					{
						item.Flags |= 4;
						item.Flags |= 1024;
					}

				}

				res.Add( indicator );
			}

			return res;
		}

		/// <summary>
		/// FillIndicator calls this method and LoadIndicatorParameters with a filter such as
		/// IndicatorId = 42, so only that indicator's rows are mapped.
		/// </summary>
		public List<IndicatorItem> LoadIndicatorItems( string filterExpression = "" )
		{
			var indicatorItems = new List<IndicatorItem>();
			foreach ( DataRow row in this["IndicatorItem"].Select( filterExpression ) )
			{
				IndicatorItem item = IndicatorItemFromRow( row );
				indicatorItems.Add( item );
			}

			return indicatorItems;
		}

		public List<IndicatorParameter> LoadIndicatorParameters( string filterExpression = "" )
		{
			var indicatorParameters = new List<IndicatorParameter>();
			foreach ( DataRow row in this["IndicatorParameter"].Select( filterExpression ) )
			{
				IndicatorParameter parameter = IndicatorParameterFromRow( row );
				indicatorParameters.Add( parameter );
			}

			return indicatorParameters;
		}

		public IEnumerable<Group> LoadGroups( string filterExpression = "" )
		{
			// Rows are sorted by Ordinal and copied into an array, so the result is fixed when the
			// method returns.
			return this["Group"].Select( filterExpression, "Ordinal" ).Select( GroupFromRow ).ToArray();
		}

		public List<Market> LoadMarkets( string filterExpression = "" )
		{
			var markets = new List<Market>();
			foreach ( DataRow row in this["Market"].Select( filterExpression ) )
			{
				// A row that fails conversion is logged and skipped, and the remaining markets are
				// still returned. One cause is a column whose stored type does not match its
				// unboxing cast.
				try
				{
					Market market = MarketFromRow( row );
					markets.Add( market );
				}
				catch ( Exception ex )
				{
					Log.Error( ex, "Failed to read market" );
				}
			}

			return markets;
		}

		public List<MarketCategory> LoadMarketCategories( string filterExpression = "" )
		{
			var marketCategories = new List<MarketCategory>();
			foreach ( DataRow row in this["MarketCategory"].Select( filterExpression ) )
			{
				MarketCategory marketCategory = MarketCategoryFromRow( row );
				marketCategories.Add( marketCategory );
			}

			return marketCategories;
		}

		public IEnumerable<Category> LoadCategories( string filterExpression = "" )
		{
			// Only the row selection happens now. CategoryFromRow runs each time the returned
			// sequence is enumerated, so call ToList if the result will be read several times.
			return this["Category"].Select( filterExpression, "Name" ).Select( CategoryFromRow );
		}

		public List<Symbol> LoadSymbolsByMarket( List<long> marketIds )
		{
			// BuildFieldCondition turns the id list into a MarketId filter, and the third argument
			// is passed to it as given.
			string condition = BuildFieldCondition( "MarketId", marketIds, -1 );
			return this.LoadSymbols( condition );
		}

		public List<Symbol> LoadSymbolsBySymbolNameProvider( IEnumerable<string> symbolNames, bool continuous )
		{
			// With continuous true, the filter begins ContractType = 5. With false, it begins
			// ContractType != 5. The name condition, built with an AND prefix, follows.
			var nameFilter = $"ContractType {( continuous ? "= 5" : "!= 5" )} {BuildFieldCondition( "AND Name", symbolNames, "" )}";
			var symbolIds = new List<long>();

			// This uses the two-argument indexer with the filter rather than Select on the whole
			// table, and only each row's Id is read.
			foreach ( DataRow row in this["Symbol", nameFilter].Rows )
			{
				// The ids collected are Symbol row ids; they are fed to the Id filter below.
				symbolIds.Add( ( long ) row["Id"] );
			}

			// Returning early avoids building an Id condition from an empty list.
			if ( symbolIds.Count == 0 )
			{
				return new List<Symbol>();
			}

			string condition = BuildFieldCondition( "Id", symbolIds, -1 );
			return LoadSymbols( condition );
		}

		public List<Symbol> LoadSymbolsByMarket( long marketId )
		{
			// A marketId of 17 gives the filter MarketId = 17.
			string condition = String.Format( "MarketId = {0}", marketId );
			return this.LoadSymbols( condition );
		}

		public List<Symbol> LoadSymbols( string filterExpression = "" )
		{
			try
			{
				// Rows are first sorted by Description and then split into four runs: future
				// contracts, continuous futures, cash futures, and everything else.
				List<Symbol> symbols = this["Symbol"].Select( filterExpression ).Select( SymbolFromRow ).OrderBy( x => x.Description ).ToList();

				List<Symbol> ordered = new List<Symbol>();

				// OrderBy is stable and Where keeps order, so each run stays sorted by
				// Description. For example, contract B, cash A and contract C come out as B, C, A.
				ordered.AddRange( symbols.Where( x => x.ContractType == ContractType.FutureContract ) );
				ordered.AddRange( symbols.Where( x => x.ContractType == ContractType.FutureContinuous ) );
				ordered.AddRange( symbols.Where( x => x.ContractType == ContractType.FutureCash ) );
				ordered.AddRange( symbols.Where( x => x.ContractType != ContractType.FutureContract && x.ContractType != ContractType.FutureContinuous && x.ContractType != ContractType.FutureCash ) );

				return ordered;
			}
			catch
			{
				// Any exception during mapping or sorting yields an empty list. An empty result
				// can therefore also mean that a row failed to convert.
				return new List<Symbol>();
			}
		}


		public List<Provider> LoadProviders( string filterExpression = "" )
		{
			var providers = new List<Provider>();
			foreach ( DataRow row in this["Provider"].Select( filterExpression ) )
			{
				Provider provider = ProviderFromRow( row );
				providers.Add( provider );
			}

			return providers;
		}

		public List<Intermarket> LoadIntermarkets( string filterExpression = "" )
		{
			return this["Intermarket"].Select( filterExpression ).Select( IntermarketFromRow ).ToList();
		}

		public List<Intermarket> LoadIntermarketsByMarketId( long marketId )
		{
			// A marketId of 8 gives ParentMarketId = 8. When cache holds an Intermarket table,
			// rows are filtered through Select; otherwise the two-argument indexer is queried with
			// the condition.
			var condition = $"ParentMarketId = {marketId}";
			if ( cache != null && cache.Tables.Contains( "Intermarket" ) )
			{
				return LoadIntermarkets( condition );
			}

			var intermarkets = new List<Intermarket>();
			foreach ( DataRow row in this["Intermarket", condition].Rows )
			{
				Intermarket intermarket = IntermarketFromRow( row );
				intermarkets.Add( intermarket );
			}

			return intermarkets;
		}

		public List<Feature> LoadFeatures( string filterExpression = "" )
		{
			var features = new List<Feature>();
			foreach ( DataRow row in this["Feature"].Select( filterExpression ) )
			{
				Feature feature = FeatureFromRow( row );
				features.Add( feature );
			}

			return features;
		}

		public List<Exchange> LoadExchanges( string filterExpression = "" )
		{
			var exchanges = new List<Exchange>();
			foreach ( DataRow row in this["Exchange"].Select( filterExpression ) )
			{
				Exchange exchange = ExchangeFromRow( row );
				exchanges.Add( exchange );
			}

			return exchanges;
		}

		public List<ExchangeProvider> LoadExchangeProviders( string filterExpression = "" )
		{
			var exchangeProviders = new List<ExchangeProvider>();
			foreach ( DataRow row in this["ExchangeProvider"].Select( filterExpression ) )
			{
				ExchangeProvider exchangeProvider = ExchangeProviderFromRow( row );
				exchangeProviders.Add( exchangeProvider );
			}

			return exchangeProviders;
		}

		public List<Holiday> LoadHolidays( string filterExpression = "" )
		{
			var holidays = new List<Holiday>();
			foreach ( DataRow row in this["Holiday"].Select( filterExpression ) )
			{
				Holiday holiday = HolidayFromRow( row );
				holidays.Add( holiday );
			}

			return holidays;
		}

		public List<MarketInfo> GetMarketIdsByQuery( string filterExpression = "" )
		{
			var marketIds = new List<MarketInfo>();
			// Rows are sorted by group ordinal, then category name, then market name. Each row's
			// extra categories are attached before the cancelled check decides whether the row is
			// kept.
			foreach ( DataRow row in this["ComplexMarket"].Select( filterExpression, "GroupOrdinal, CategoryName, MarketName" ) )
			{
				MarketInfo marketId = MarketIdsFromRow( row );
				marketId.ExtraCategories = GetMarketExtraCategories( marketId.MarketId ).ToArray();
				marketId.SearchObjectType = SearchFor.Market;

				// filter out "cancelled" markets
				if ( !Shared.Flags.GetFlag( (uint) (int) row["Flags"], 0x0001 ) )
					marketIds.Add( marketId );
			}

			return marketIds;
		}

		public MarketInfo GetMarketIdsById( long marketId )
		{
			// res starts as the MarketInfo default, which is returned when no non-cancelled row
			// matches. Each qualifying row overwrites res, so the last one in sort order wins.
			MarketInfo res = default( MarketInfo );
			var filter = "MarketId = " + marketId;
			foreach ( DataRow row in this["ComplexMarket"].Select( filter, "GroupOrdinal, CategoryName, MarketName" ) )
			{
				// filter out "cancelled" markets
				if ( !Shared.Flags.GetFlag( (uint) (int) row["Flags"], 0x0001 ) )
				{
					res = MarketIdsFromRow( row );
					res.ExtraCategories = GetMarketExtraCategories( res.MarketId ).ToArray();
					res.SearchObjectType = SearchFor.Market;
				}
			}

			return res;
		}

		public List<ComplexMarket> LoadComplexMarkets( string filterExpression = "" )
		{
			return this["ComplexMarket"].Select( filterExpression, "GroupOrdinal, CategoryName, MarketName" ).Select( ComplexMarketFromRow ).WhereNot( cm => cm.IsCancelled ).ToList(); // filter out "cancelled" markets
		}

		public List<ComplexMarket> LoadComplexMarketsByCategoryId( long categoryId )
		{
			// Market ids come from two sources: the category's own MarketCategory rows and the
			// extra-category lookup. A market found in both appears twice in the id list.
			var marketIds = LoadMarketCategories( $"CategoryId = {categoryId}" ).Select(x => x.MarketId ).ToList();
			marketIds.AddRange( GetCategoryExtraMarketIds( categoryId ) );

			string condition = BuildFieldCondition( "MarketId", marketIds, -1 );
			// The result is re-sorted by MarketName, unlike LoadComplexMarketsByCategoryIds, which
			// keeps the group ordinal, category name and market name order.
			return LoadComplexMarkets( condition ).OrderBy( cm => cm.MarketName ).ToList();
		}

		public List<ComplexMarket> LoadComplexMarketsByCategoryIds( long[] categoryIds )
		{
			// Ids 3 and 5 give the filter CategoryId in (3,5). Each category's extra markets are
			// then added to the same list.
			var categoryIdList = string.Join( ",", categoryIds );
			var marketIds = LoadMarketCategories( "CategoryId in (" + categoryIdList + ")" ).Select(x => x.MarketId ).ToList();
			foreach ( long categoryId in categoryIds )
			{
				marketIds.AddRange( GetCategoryExtraMarketIds( categoryId ) );
			}
			string condition = BuildFieldCondition( "MarketId", marketIds, -1 );
			return LoadComplexMarkets( condition );
		}

		/// <summary>
		/// Each cast must match the column's runtime type, because unboxing a boxed long straight
		/// to int throws InvalidCastException. That is why GroupType goes through long first, while
		/// MarketType is unboxed as int.
		/// </summary>
		public static ComplexMarket ComplexMarketFromRow( DataRow row )
		{
			ComplexMarket market = new ComplexMarket();
			market.BeginConstructing();
			market.MarketId = ( long ) row["MarketId"];
			market.MarketName = ( string ) row["MarketName"];
			market.MarketCategoryId = ( long ) row["MarketCategoryId"];
			market.MarketType = ( MarketType ) ( int ) row["MarketType"];
			market.CategoryId = ( long ) row["CategoryId"];
			market.CategoryName = ( string ) row["CategoryName"];
			market.GroupId = ( long ) row["GroupId"];
			market.GroupName = ( string ) row["GroupName"];
			// AltGroupName is read only when AltGroupId exists, so a table that has the name
			// column but no id column leaves both unset.
			if ( row.Table.Columns.Contains( "AltGroupId" ) )
			{
				market.AltGroupId = ( long ) row["AltGroupId"];
				if ( row.Table.Columns.Contains( "AltGroupName" ) )
					market.AltGroupName = ( string ) row["AltGroupName"];
			}

			market.GroupType = ( GroupType ) ( int ) ( long ) row["GroupType"];
			market.ExchangeSymbol = ( string ) row["ExchangeSymbol"];
			market.ExchangeId = ( int ) row["ExchangeId"];
			market.LicenseCode = row.IsNull( "LicenseCode" ) ? null : ( string ) row["LicenseCode"];
			market.Signature = row.IsNull( "Signature" ) ? null : ( string ) row["Signature"];
			market.Flags = ( int ) row["Flags"];
			market.EndConstructing();
			return market;
		}

		/// <summary>
		/// Unlike ComplexMarketFromRow, this method lets a positive AltGroupId replace GroupId.
		/// GroupId 3 with AltGroupId 7 yields 7, while AltGroupId 0 keeps 3. The row must also
		/// carry GroupOrdinal, as the ComplexMarket rows do.
		/// </summary>
		public static MarketInfo MarketIdsFromRow( DataRow row )
		{
			var marketInfo = new MarketInfo(); 
			marketInfo.MarketId = ( long ) row["MarketId"];
			marketInfo.MarketName = ( string ) row["MarketName"];
			marketInfo.MarketCategoryId = ( long ) row["MarketCategoryId"];
			marketInfo.CategoryId = ( long ) row["CategoryId"];
			marketInfo.CategoryName = ( string ) row["CategoryName"];
			marketInfo.GroupId = ( long ) row["GroupId"];
			if ( row.Table.Columns.Contains( "AltGroupId" ) )
			{
				var altGroupId = ( long ) row["AltGroupId"];
				if ( altGroupId > 0 )
					marketInfo.GroupId = altGroupId;
			}

			marketInfo.GroupOrdinal = ( long ) row["GroupOrdinal"];
			marketInfo.ExchangeId = ( int ) row["ExchangeId"];
			marketInfo.ExchangeSymbol = ( string ) row["ExchangeSymbol"];
			return marketInfo;
		}

		/// <summary>
		/// Ordinal is unboxed as short, so the column must hold Int16 values. A null Updated leaves
		/// that property unset.
		/// </summary>
		public Feature FeatureFromRow( DataRow row )
		{
			Feature feature = new Feature();
			feature.BeginConstructing();
			feature.ID = ( long ) row["Id"];
			feature.Name = ( string ) row["Name"];
			feature.Description = ( string ) row["Description"];
			feature.Ordinal = ( short ) row["Ordinal"];
			if ( !row.IsNull( "Updated" ) )
				feature.Updated = ( DateTime ) row["Updated"];

			feature.EndConstructing();
			return feature;
		}

		public Group GroupFromRow( DataRow row )
		{
			Group group = new Group();
			group.BeginConstructing();
			group.ID = ( long ) row["Id"];
			group.Name = ( string ) row["Name"];
			if ( !row.IsNull( "Description" ) )
				group.Description = ( string ) row["Description"];
			group.GroupType = ( GroupType ) ( int ) ( long ) row["GroupType"];
			if ( !row.IsNull( "Updated" ) )
				group.Updated = ( DateTime ) row["Updated"];

			group.EndConstructing();
			return group;
		}

		public Market MarketFromRow( DataRow row )
		{
			Market market = new Market();
			market.BeginConstructing();
			market.ID = ( long ) row["Id"];
			market.ExchangeId = ( int ) row["ExchangeId"];

			market.Name = ( string ) row["Name"];
			market.MarketType = ( MarketType ) ( int ) row["MarketType"];
			market.DisplayFactor = ( DisplayFactor ) ( int ) row["DisplayFactor"];
			market.ExchangeSymbol = ( string ) row["ExchangeSymbol"];
			market.ContractMonths = ( ContractMonths ) ( int ) row["ContractMonths"];
			market.ContractSize = ( int ) row["ContractSize"];
			market.ContractUnit = ( ContractUnit ) ( int ) row["ContractUnit"];
			// These real columns arrive as double and are narrowed to float, which keeps roughly
			// seven significant digits.
			market.PointValue = (float)(double) row["PointValue"];
			market.TickValue =  (float)(double)row["TickValue"];
			market.MinMove = (float)(double)row["MinMove"];
			market.Currency = ( Currency ) ( int ) row["Currency"];
			market.DailyPriceLimit = (float)(double)row["DailyPriceLimit"];
			market.IsPricePerUnit = ( bool ) row["IsPricePerUnit"];
			market.LicenseCode = row.IsNull( "LicenseCode" ) ? null : ( string ) row["LicenseCode"];
			market.Signature = row.IsNull( "Signature" ) ? null : ( string ) row["Signature"];
			if ( !row.IsNull( "LastTrading" ) )
				market.LastTrading = ( string ) row["LastTrading"];
			market.QuotationFactor = ( float ) (double)row["QuotationFactor"];
			if ( !row.IsNull( "URL" ) )
				market.URL = ( string ) row["URL"];
			if ( !row.IsNull( "Updated" ) )
				market.Updated = ( DateTime ) row["Updated"];

			market.EndConstructing();
			return market;
		}

		public Exchange ExchangeFromRow( DataRow row )
		{
			Exchange exchange = new Exchange();
			exchange.BeginConstructing();
			exchange.ID = ( long ) row["Id"];

			exchange.Name = ( string ) row["Name"];
			exchange.Abbreviation = ( string ) row["Abbreviation"];
			if ( !row.IsNull( "Description" ) )
				exchange.Description = ( string ) row["Description"];
			if ( !row.IsNull( "Hours" ) )
				exchange.Hours = ( string ) row["Hours"];
			if ( !row.IsNull( "Url" ) )
				exchange.Url = ( string ) row["Url"];
			// The code checks both that the CalendarUrl column exists and that its value is not
			// null.
			if ( row.Table.Columns.Contains( "CalendarUrl" ) && !row.IsNull( "CalendarUrl" ) )
				exchange.CalendarUrl = ( string ) row["CalendarUrl"];
			if ( !row.IsNull( "Updated" ) )
				exchange.Updated = ( DateTime ) row["Updated"];

			exchange.EndConstructing();
			return exchange;
		}

		public ExchangeProvider ExchangeProviderFromRow( DataRow row )
		{
			ExchangeProvider exchangeProvider = new ExchangeProvider();
			exchangeProvider.BeginConstructing();
			exchangeProvider.ExchangeId = ( long ) row["ExchangeId"];
			exchangeProvider.ProviderId = ( long ) row["ProviderId"];
			exchangeProvider.Offset = ( float ) (double)row["Offset"];
			if ( !row.IsNull( "Updated" ) )
				exchangeProvider.Updated = ( DateTime ) row["Updated"];

			exchangeProvider.EndConstructing();
			return exchangeProvider;
		}

		public Intermarket IntermarketFromRow( DataRow row )
		{
			Intermarket intermarket = new Intermarket();
			intermarket.BeginConstructing();
			intermarket.ID = ( long ) row["Id"];
			intermarket.MarketId = ( int ) row["MarketId"];
			intermarket.ParentMarketId = ( int ) row["ParentMarketId"];
			intermarket.IntermarketType = ( IntermarketType ) ( int ) row["IntermarketType"];
			intermarket.Correlation = ( float ) (double)row["Correlation"];
			// The int is truncated to a byte before the enum cast, keeping only the low eight
			// bits, so 300 would become 44.
			intermarket.Duration = ( BarDuration ) ( int ) ( byte ) ( int ) row["Duration"];
			if ( !row.IsNull( "Updated" ) )
				intermarket.Updated = ( DateTime ) row["Updated"];

			intermarket.EndConstructing();
			return intermarket;
		}

		public MarketCategory MarketCategoryFromRow( DataRow row )
		{
			MarketCategory marketCategory = new MarketCategory();
			marketCategory.BeginConstructing();
			marketCategory.ID = ( long ) row["Id"];
			marketCategory.CategoryId = ( int ) row["CategoryId"];
			marketCategory.MarketId = ( int ) row["MarketId"];
			marketCategory.CategoryMarketFlags = ( MarketFlags ) ( int ) row["CategoryMarketFlags"];
			if ( !row.IsNull( "Updated" ) )
				marketCategory.Updated = ( DateTime ) row["Updated"];

			marketCategory.EndConstructing();
			return marketCategory;
		}

		public Category CategoryFromRow( DataRow row )
		{
			Category category = new Category();
			category.BeginConstructing();
			category.ID = ( long ) row["Id"];
			category.GroupId = ( long ) row["GroupId"];

			category.Name = ( string ) row["Name"];
			if ( !row.IsNull( "Description" ) )
				category.Description = ( string ) row["Description"];
			if ( !row.IsNull( "Updated" ) )
				category.Updated = ( DateTime ) row["Updated"];
			// The column check goes through the table indexer by the row's table name. AltGroupId
			// stays unset when the column is missing or null.
			if ( TableContainsColumn( row.Table.TableName, "AltGroupId" ) && !row.IsNull( "AltGroupId" ) )
				category.AltGroupId = ( long ) row["AltGroupId"];

			category.EndConstructing();
			return category;
		}

		public Holiday HolidayFromRow( DataRow row )
		{
			Holiday holiday = new Holiday();
			holiday.BeginConstructing();
			holiday.ID = ( long ) row["Id"];
			holiday.ExchangeId = ( int ) row["ExchangeId"];
			holiday.Name = ( string ) row["Name"];
			if ( !row.IsNull( "Celebrated" ) )
				holiday.Celebrated = ( DateTime ) row["Celebrated"];
			if ( !row.IsNull( "Updated" ) )
				holiday.Updated = ( DateTime ) row["Updated"];

			holiday.EndConstructing();
			return holiday;
		}

		public Symbol SymbolFromRow( DataRow row )
		{
			Symbol symbol = new Symbol();
			symbol.BeginConstructing();
			symbol.ID = ( long ) row["Id"];
			symbol.MarketId = ( int ) row["MarketId"];
			symbol.Name = ( string ) row["Name"];

			symbol.Description = ( string ) row["Description"];
			if ( !row.IsNull( "ContractExpiration" ) )
				symbol.ContractExpiration = ( DateTime ) row["ContractExpiration"];
			// ContractType is read as a boxed long, so it is unboxed to long and then narrowed to
			// int before the enum cast.
			symbol.ContractType = ( ContractType ) ( int ) ( long ) row["ContractType"];
			if ( !row.IsNull( "Updated" ) )
				symbol.Updated = ( DateTime ) row["Updated"];

			symbol.EndConstructing();
			return symbol;
		}

		public Provider ProviderFromRow( DataRow row )
		{
			Provider provider = new Provider();
			provider.BeginConstructing();
			provider.ID = ( long ) row["Id"];
			provider.Name = ( string ) row["Name"];
			provider.DisplayName = ( string )row["DisplayName"];

			if ( !row.IsNull( "Server" ) )
				provider.Server = ( string ) row["Server"];
			if ( !row.IsNull( "DataPath" ) )
				provider.DataPath = ( string ) row["DataPath"];
			if ( !row.IsNull( "URL" ) )
				provider.Url = ( string ) row["URL"];
			if ( !row.IsNull( "UserName" ) )
				provider.UserName = ( string ) row["UserName"];
			if ( !row.IsNull( "Password" ) )
				provider.Password = ( string ) row["Password"];

			provider.IsActive = ( bool ) row["IsActive"];
			provider.IsIntraDay = ( bool ) row["IsIntraDay"];

			provider.EndConstructing();
			return provider;
		}

		public Indicator IndicatorFromRow( DataRow row )
		{
			Indicator indicator = new Indicator();
			indicator.BeginConstructing();
			indicator.ID = ( long ) row["ID"];
			indicator.Name = ( string ) row["Name"];
			indicator.Abbreviation = ( string ) row["Abbreviation"];
			if ( !row.IsNull( "Description" ) )
				indicator.Description = ( string ) row["Description"];
			indicator.GroupType = ( IndicatorGroupType ) ( int ) row["GroupType"];
			indicator.Region = ( Region ) ( int ) ( long ) row["Region"];
			indicator.Axis = ( AxisType ) ( int ) ( long ) row["Axis"];
			indicator.Formula = ( string ) row["Formula"];
			indicator.Duration = ( BarDuration ) ( int ) ( byte ) ( int ) row["Duration"];
			indicator.GroupOrdinal = ( int ) row["GroupOrdinal"];
			indicator.Flags = ( int ) row["Flags"];
			indicator.LookbackPeriods = ( int ) row["LookbackPeriods"];
			if ( !row.IsNull( "Updated" ) )
				indicator.Updated = ( DateTime ) row["Updated"];

			// LicenseCode and Signature fall back to empty strings, while the scale limits fall
			// back to null, so an unset limit can be told apart from zero. Signature and the
			// limits also tolerate their columns being absent.
			indicator.LicenseCode = row["LicenseCode"] != DBNull.Value ? ( string ) row["LicenseCode"] : String.Empty;
			indicator.Signature = row.Table.Columns.Contains( "Signature" ) && row["Signature"] != DBNull.Value
				? ( string ) row["Signature"]
				: String.Empty;
			indicator.MinScaleLimit = row.Table.Columns.Contains( "MinScaleLimit" )
				&& row["MinScaleLimit"] != DBNull.Value
				? (double) row["MinScaleLimit"]
				: ( double? ) null;
			indicator.MaxScaleLimit = row.Table.Columns.Contains( "MaxScaleLimit" )
				&& row["MaxScaleLimit"] != DBNull.Value
				? (double )row["MaxScaleLimit"]
				: ( double? ) null;
			indicator.EndConstructing();
			return indicator;
		}

		public IndicatorItem IndicatorItemFromRow( DataRow row )
		{
			IndicatorItem item = new IndicatorItem();
			item.BeginConstructing();
			item.ID = ( long ) row["ID"];
			item.IndicatorId = ( int ) row["IndicatorId"];
			item.ConstantValue = ( float ) (double)row["ConstantValue"];
			// Unboxing straight to the enum works only when the stored value has the enum's
			// underlying type.
			item.Format = ( DisplayFactor ) row["Format"];
			item.Name = ( string ) row["Name"];
			item.EditAsType = row["EditAsType"] != DBNull.Value ? ( string ) row["EditAsType"] : String.Empty;
			item.Abbreviation = ( string ) row["Abbreviation"];
			item.Heading = ( string ) row["Heading"];
			item.Flags = ( long ) row["Flags"];
			item.SeriesIndex = ( int ) ( long ) row["SeriesIndex"];
			item.Label = ( string ) row["Label"];
			item.Ordinal = ( long ) row["Ordinal"];
			if ( !row.IsNull( "Updated" ) )
				item.Updated = ( DateTime ) row["Updated"];

			item.EndConstructing();
			return item;
		}

		public IndicatorParameter IndicatorParameterFromRow( DataRow row )
		{
			IndicatorParameter parameter = new IndicatorParameter();
			parameter.BeginConstructing();
			parameter.ID = ( long ) row["ID"];
			parameter.IndicatorId = ( long ) row["IndicatorId"];
			parameter.Name = ( string ) row["Name"];
			parameter.ParameterValue = ( string ) row["ParameterValue"];
			if ( !row.IsNull( "ParameterMin" ) )
				parameter.ParameterMin = Convert.ToDouble( row["ParameterMin"], CultureInfo.InvariantCulture.NumberFormat );
			if ( !row.IsNull( "ParameterMax" ) )
				parameter.ParameterMax = Convert.ToDouble( row["ParameterMax"], CultureInfo.InvariantCulture.NumberFormat );
			if ( !row.IsNull( "Updated" ) )
				parameter.Updated = ( DateTime ) row["Updated"];

			parameter.EndConstructing();
			return parameter;
		}

		public void FillIndicator( Indicator indicator )
		{
			// Items and parameters are loaded with the same filter, for example IndicatorId = 42.
			string condition = string.Format( "IndicatorId = {0}", indicator.ID );
			foreach ( IndicatorItem item in LoadIndicatorItems( condition ) )
			{
				indicator.AddIndicatorItem( item );
			}

			foreach ( IndicatorParameter parameter in LoadIndicatorParameters( condition ) )
			{
				indicator.AddIndicatorParameter( parameter );
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// Gets a "real" group based on group id that is likely to be in DefaultList.
		/// </summary>
		public Group GetMappedGroup( long groupId )
		{
			// Without an AltGroupId column, no category can map a group, so null is returned.
			if ( !this["Category"].Columns.Contains( "AltGroupId" ) )
				return null;

			// A Category row with GroupId 4 and AltGroupId 12 makes GetMappedGroup(12) return
			// group 4. If several categories carry AltGroupId 12, the first in table order is
			// used.
			var mappingRow = this["Category"].Rows.Cast<DataRow>().FirstOrDefault(
				r => r["AltGroupId"].ParseAs<long>() == groupId );
			if ( mappingRow == null )
				return null; // no mapping found, group is "real"

			var mappedGroupId = mappingRow["GroupId"].ParseAs<long>();
			var mappedGroupRow = this["Group"].Rows.Cast<DataRow>().FirstOrDefault(
				r => r["Id"].ParseAs<long>() == mappedGroupId );
			if ( mappedGroupRow != null )
			{
				return GroupFromRow( mappedGroupRow );
			}

			return null; // no mapped group found
		}
		
		public bool TableContainsColumn( string tableName, string columnName )
		{
			// Returns false when the indexer yields null for that table name.
			if ( this[tableName] == null )
				return false;

			return this[tableName].Columns.Contains( columnName );
		}
		private MarketExtraCategory MarketExtraCategoryFromRow( DataRow row )
		{
			MarketExtraCategory extraCategory = new MarketExtraCategory();
			extraCategory.BeginConstructing();
			extraCategory.ID = ( long ) row["Id"];
			extraCategory.CategoryId = ( int ) row["CategoryId"];
			extraCategory.MarketId = ( int ) row["MarketId"];
			if ( !row.IsNull( "Updated" ) )
				extraCategory.Updated = ( DateTime ) row["Updated"];

			extraCategory.EndConstructing();
			return extraCategory;
		}

		private MarketTheme MarketThemeFromRow( DataRow row )
		{
			MarketTheme marketCategory = new MarketTheme();
			marketCategory.BeginConstructing();
			marketCategory.ID = ( long ) row["Id"];
			marketCategory.ThemeId = StringHelper.To<short>( row["ThemeId"], 0 );
			marketCategory.MarketId = StringHelper.To<long>( row["MarketId"], 0 );
			if ( !row.IsNull( "Updated" ) )
				marketCategory.Updated = ( DateTime ) row["Updated"];

			marketCategory.EndConstructing();
			return marketCategory;
		}


		/// <summary>
		/// These are two views over the same MarketExtraCategory rows, and this class builds them
		/// together and never rebuilds them. The by-market view gives group, category id and
		/// category name; the by-category view gives market ids.
		/// </summary>
		private ILookup<long, IdName> _marketExtraCategoriesCacheByMarket = null;
		private ILookup<long, long> _marketExtraCategoriesCacheByCategory = null;
		private void CreateMarketExtraCategoriesCacheIfNeeded()
		{
			// The build is skipped only when both lookups are non-null, so they are always created
			// as a pair.
			if ( null != _marketExtraCategoriesCacheByCategory && null != _marketExtraCategoriesCacheByMarket)
				return;

			var marketExtraCategoriesList = this["MarketExtraCategory"].Select().Select( MarketExtraCategoryFromRow ).ToList();
			// Every extra-category row must name an existing Category id, otherwise the dictionary
			// lookups below throw KeyNotFoundException. Duplicate category ids make ToDictionary
			// throw.
			var categories = this["Category"].Select().Select( CategoryFromRow ).ToDictionary(x => x.Id);
			// A positive AltGroupId wins over GroupId. Category 9 with GroupId 2 and AltGroupId 6
			// maps to group 6, while with AltGroupId 0 it maps to group 2.
			Func<long, long> categoryIdToGroupId = categoryId =>
			{
				var category = categories[categoryId];
				if ( category.AltGroupId > 0 )
					return category.AltGroupId;

				return category.GroupId;
			};
			_marketExtraCategoriesCacheByMarket =  marketExtraCategoriesList.ToLookup( x => x.MarketId, 
				x => new IdName( categoryIdToGroupId(x.CategoryId), x.CategoryId, categories[x.CategoryId].Name));

			_marketExtraCategoriesCacheByCategory = marketExtraCategoriesList.ToLookup( x => x.CategoryId, x => x.MarketId );

		}

		/// <summary>
		/// This lookup is built on the first GetMarketThemes call. Each entry carries 0 as its
		/// first IdName value, followed by the theme id and name. A MarketTheme row whose ThemeId
		/// has no Theme row makes the build throw.
		/// </summary>
		private ILookup<long, IdName> _marketThemesCacheByMarket = null;
		private void CreateMarketThemesCacheIfNeeded()
		{
			if ( null != _marketThemesCacheByMarket )
				return;

			var marketThemesList = this["MarketTheme"].Select().Select( MarketThemeFromRow ).ToList();
			var themes = this["Theme"].Select().Select( ThemeFromRow ).ToDictionary( x => x.Id );
			_marketThemesCacheByMarket = marketThemesList.ToLookup( x => x.MarketId, x => new IdName( 0, x.ThemeId,themes[x.ThemeId].Name ) );
		}

		/// <summary>
		/// The first call builds the shared lookups, reading both the MarketExtraCategory and
		/// Category tables.
		/// </summary>
		public IEnumerable<long> GetCategoryExtraMarketIds( long categoryId )
		{
			CreateMarketExtraCategoriesCacheIfNeeded();
			if (_marketExtraCategoriesCacheByCategory.Contains(categoryId))
				return _marketExtraCategoriesCacheByCategory[categoryId];

			return Enumerable.Empty<long>();
		}
		public IEnumerable<IdName> GetMarketExtraCategories( long marketId )
		{
			CreateMarketExtraCategoriesCacheIfNeeded();
			if (_marketExtraCategoriesCacheByMarket.Contains(marketId))
				return _marketExtraCategoriesCacheByMarket[marketId];

			return Enumerable.Empty<IdName>();
		}

		public bool IsValid()
		{
			// Names are upper-cased and trimmed before the set difference, so tables named group
			// or Group match GROUP. Any required name left over is logged and makes the result
			// false.
			var missingTables = _requiredTables.Except(allTables.Select(x => x.ToUpperInvariant().Trim()));
			if ( missingTables.IsNone() )
				return true;

			var missingTablesStr = String.Join( ", ", missingTables );
			Log.Warning( "The following tables are absent in database: " + missingTablesStr);
			return false;
		}

		private Theme ThemeFromRow( DataRow row )
		{
			Theme theme = new Theme();
			theme.BeginConstructing();
			theme.ID = ( long ) row["Id"];
			theme.Name = ( string ) row["Name"];
			if (!row.IsNull( "Description" ))
				theme.Description = (string) row["Description"];
			theme.EndConstructing();
			return theme;
		}
		public List<Theme> GetAllThemes()
		{
			return this["Theme"].Select().Select( ThemeFromRow ).ToList();
		}

		public Dictionary<short, List<ComplexMarket>> GetAllMarketsByTheme()
		{
			// MarketTheme rows are grouped by ThemeId, collecting each theme's market ids. Rows
			// (1,10), (1,11) and (2,10) give theme 1 with markets 10 and 11, and theme 2 with
			// market 10.
			Dictionary<short, List<long>> themesDictionary = this["MarketTheme"].Select().GroupBy( r => r["ThemeId"].To<short>() ).ToDictionary( g => g.Key, g => g.Select( r => r["MarketId"].To<long>() ).ToList() );
			var result = new Dictionary<short, List<ComplexMarket>>();
			// Each theme runs one LoadComplexMarkets query with MarketId IN, so cancelled markets
			// drop out. A theme whose markets are all cancelled maps to an empty list.
			themesDictionary.Keys.ForEach( k => result[k] = LoadComplexMarkets( "MarketId IN (" + string.Join(",", themesDictionary[k]) +")") );
			return result;
		}

		public IEnumerable<IdName> GetMarketThemes( long marketId )
		{
			// The theme lookup is built once and reused by every later call on this instance.
			CreateMarketThemesCacheIfNeeded();
			if ( _marketThemesCacheByMarket.Contains( marketId ) )
				return _marketThemesCacheByMarket[marketId];

			return Enumerable.Empty<IdName>();
		}
	}
}
