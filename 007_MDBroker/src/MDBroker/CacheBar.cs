using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using DataAccess;
using DataModel;
using DataProvider;
using Shared;
using Shared.TODataService;
using Utility.Helpers;
using Utility.Logging;

namespace MDBroker
{
    /// <summary>
    /// The local bars cache: bars, earnings and option data of the data service kept in the
    /// SQLite file of BarsSchemaManager, so that ranges read once are served without the service.
    /// </summary>
    public class CacheBar
    {
        private BarsSchemaManager _db;
        private bool _allowPurge;
        public Error OnError;

        public bool AllowPurge
        {
            get => _allowPurge;
            set
            {
                _allowPurge = value;
                if (_db != null)
                    _db.AllowPurge = value;
            }
        }

        public void Startup()
        {
            _db = new BarsSchemaManager { AllowPurge = _allowPurge };
            _db.Startup();
        }

        public bool IsNewDatabase() => _db.IsNewDatabase();

        /// <summary>
        /// The cached bars of the symbol and duration from start to end, in time order, with the
        /// symbol's earnings and option data. foundStart tells whether the cache reaches back to start.
        /// </summary>
        public BarsData GetBars(Symbol symbol, BarDuration duration, DateTime start, DateTime end, out bool foundStart)
        {
            var condition = _db.BuildFieldCondition("SymbolId", new[] { symbol.Id });
            var bars = _db.LoadPBars(condition).Where(b => b.Duration == duration && b.StartTime >= start && b.StartTime <= end).OrderBy(b => b.Key).ToList();
            var (oldest, _) = _db.GetEdgeBars(symbol.Id, (int)duration);
            foundStart = bars.Count > 0 && oldest <= start;
            return new BarsData(bars, _db.LoadEarningsData(condition).OrderBy(e => e.ReportDate), _db.LoadMarketOptionData(symbol.Id));
        }

        public (DateTime, DateTime) GetEdgeBars(long symbolId, BarDuration duration) => _db.GetEdgeBars(symbolId, (int)duration);

        public void Cache(long symbolId, BarDuration duration, BarsData data)
        {
            try
            {
                _db.SQLBulkInsert(symbolId, duration, data.Bars.OrderBy(b => b.Key).ToList());
                _db.SQLBulkInsertEarnings(symbolId, data.EarningsData);
                _db.SQLInsertOptionData(symbolId, data.OptionData);
            }
            catch (Exception e)
            {
                Log.Error(e, "Writing bars to the cache");
                if (OnError?.Invoke(e) != true)
                    throw;
            }
        }

        public void ClearCache() => _db.Reset();

        public void ClearCache(IEnumerable<long> symbolIds)
        {
            foreach (var symbolId in symbolIds)
                foreach (var table in new[] { "PBar", "EarningData", "MarketOptionData" })
                    _db.ExecuteNonQuery($"DELETE FROM [{table}] WHERE SymbolId = @symbolId", new SQLiteParameter("symbolId", symbolId));
        }

        /// <summary>
        /// The service's recent bars replace the cached bars they match, in the list and in the file.
        /// </summary>
        public void UpdateWithRecentBars(SortedList<int, IBar> cacheBars, PBarData[] recentBars)
        {
            var first = cacheBars.Values.FirstOrDefault();
            if (first == null || recentBars.IsNone())
                return;
            var updated = recentBars.Select(r => DataProviderMgr.ToPBar(first.SymbolId, first.Duration, r))
                                    .Where(r => cacheBars.ContainsKey(r.Key)).ToList();
            foreach (var bar in updated)
            {
                ((PBar)cacheBars[bar.Key]).Copy(bar);
                _db.SQLBulkInsert(bar.SymbolId, bar.Duration, new IBar[] { bar });
            }
        }

        public void UpdateWithRecentEarnings(long symbolId, List<EarningDataItem> earnings, EarningsItem[] recentEarnings)
        {
            if (recentEarnings.IsNone())
                return;
            var recent = recentEarnings.Select(DataProviderMgr.ToEarning).ToList();
            earnings?.RemoveAll(e => recent.Any(r => r.ReportDate == e.ReportDate));
            earnings?.AddRange(recent);
            _db.SQLBulkInsertEarnings(symbolId, recent);
        }

        public void UpdateWithRecentOptionData(long symbolId, MarketOptionDataItem optionData, MarketOptionDataItem recentOptionData)
        {
            if (recentOptionData == null)
                return;
            if (optionData != null)
                (optionData.IV, optionData.IVRank, optionData.IVPercentile, optionData.ExpDate) =
                    (recentOptionData.IV, recentOptionData.IVRank, recentOptionData.IVPercentile, recentOptionData.ExpDate);
            _db.SQLInsertOptionData(symbolId, recentOptionData);
        }
    }
}
