using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using DataModel;
using Shared;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// Front of the local data: the product database and the managers built over it. The first
    /// Instance access starts them all (PathManager.SetProductAssembly must have run before).
    /// </summary>
    public sealed class DataMgr : ThreadsafeSingleton<DataMgr>
    {
        private DataMgr()
        {
            var exceptions = new List<Exception>();
            GlobalSettings.Startup(exceptions);
            NonVolatileData = new NonVolatileSchemaManager();
            MarketManager.Instance.Startup(NonVolatileData);
            ExchangeManager.Instance.Startup(NonVolatileData);
            IndicatorManager.Instance.Startup(NonVolatileData, exceptions, false);
            // Templates after indicators; user settings after templates, whose standard template
            // gives the default template.
            TemplateManager.Instance.Startup(exceptions);
            UserSettingsManager.Instance.Startup(exceptions);
            PortfolioManager.Instance.Startup(NonVolatileData);
            IntelliScanManager.Instance.Startup(NonVolatileData);
            exceptions.ForEach(e => Log.Error(e));
        }

        public static GlobalSettingsManager GlobalSettings => GlobalSettingsManager.Instance;

        public static ExchangeManager Exchanges => ExchangeManager.Instance;

        public static PathManager Paths => PathManager.Instance;

        public static Template StandardTemplate => TemplateManager.Instance.StandardTemplate;

        /// <summary>
        /// A new chart with the standard template's chart settings.
        /// </summary>
        public static Chart Chart() => StandardTemplate.NewChart();

        public INonVolatileSchemaManager NonVolatileData { get; }

        public List<Symbol> GetSymbolsBySymbolIds(List<long> symbolIds) => MarketManager.Instance.GetSymbolsBySymbolIds(symbolIds);

        public List<Symbol> GetSymbols(List<long> symbolIds) => GetSymbolsBySymbolIds(symbolIds);

        public ComplexMarket GetComplexMarketById(long marketId) => MarketManager.Instance.GetComplexMarketById(marketId);

        public ComplexMarket GetMarket(long marketId) => GetComplexMarketById(marketId);

        public ComplexMarket Market(long marketId) => GetComplexMarketById(marketId);

        /// <summary>
        /// The exchange with its holidays, which the trading-day, look-back and look-forward steps skip.
        /// </summary>
        public Exchange Exchange(long exchangeId)
        {
            var exchange = ExchangeCache.GetExchange(exchangeId);
            exchange?.SetHolidays(ExchangeCache.GetHolidays(exchangeId));
            return exchange;
        }

        /// <summary>
        /// The bar durations the data offers: day, week and month, and the intraday ones too when
        /// includeIntraDay is set.
        /// </summary>
        public List<BarDuration> GetBarDurations(bool includeIntraDay) =>
            Enum.GetValues(typeof(BarDuration)).Cast<BarDuration>()
                .Where(duration => duration != BarDuration.None && (includeIntraDay || BarHelper.IsDayDuration(duration)))
                .ToList();

        /// <summary>
        /// Gives the indicator items of a template's views the flags of the same items in the
        /// indicator catalogue; indicators the catalogue lacks are left as they are.
        /// </summary>
        public void FixTemplateIndicators(Template template)
        {
            foreach (var indicator in template.GetTemplateViews().SelectMany(v => v.GetIndicators()))
            {
                var known = IndicatorManager.Instance.GetIndicator(indicator.Abbreviation, indicator.CopyId);
                if (known == null)
                    continue;
                foreach (var item in indicator.GetIndicatorItems())
                {
                    var knownItem = known.GetIndicatorItems().FirstOrDefault(i => i.Abbreviation == item.Abbreviation);
                    if (knownItem != null)
                        item.Flags = knownItem.Flags;
                }
            }
        }

        /// <summary>
        /// Hash codes (string.GetHashCode) of the item keys of the catalogue's side-data items,
        /// the form in which the views key indicator items; the chart keeps these items' values
        /// beside its series instead of plotting them. 0 when the catalogue has no such item.
        /// </summary>
        public long DamagePercentHash => ItemKeyHash("DamagePercent");

        public long GainPercentHash => ItemKeyHash("GainPercent");

        public long TopRangeHash => ItemKeyHash("TopRange");

        public long BottomRangeHash => ItemKeyHash("BottomRange");

        public long MaxIVHash => ItemKeyHash("MaxIV");

        public long MinIVHash => ItemKeyHash("MinIV");

        private static long ItemKeyHash(string itemAbbreviation)
        {
            foreach (var indicator in IndicatorManager.Instance.GetIndicators())
            {
                var item = indicator.GetIndicatorItems().FirstOrDefault(i => i.Abbreviation == itemAbbreviation);
                if (item != null)
                    return indicator.FullAbbreviation(item).GetHashCode();
            }
            return 0;
        }
    }
}
