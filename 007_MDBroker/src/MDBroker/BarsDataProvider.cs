/*
 * Serves price bars and related market data by combining a local bar cache (CacheBar) with a
 * server-backed DataProviderMgr. Bar requests read the cache first and fetch only the missing part
 * of the range from the server through GetProviderBars, which writes each server result back into
 * the cache. Setup creates the manager and must run before members that call it. Errors from the
 * cache and the manager pass through HandleError to OnError, whose return value decides whether an
 * exception is swallowed or rethrown. While offline, bar and edge requests are answered from the
 * cache alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using DataModel;
using DataProvider;
using MDBroker.Properties;
using Shared;
using Shared.TODataService;
using Slps.ProtectionAttributes;
using Utility.Helpers;
using Utility.Logging;
using Indicator = DataModel.Indicator;

namespace MDBroker
{
    [CryptoObfuscatorHelper.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class BarsDataProvider
    {
        /// <summary>
        /// Date span of a symbol's bars plus any recent bars, earnings and option data the server
        /// returned with it; IsCachedData is true only on the communication or timeout fallback in
        /// GetBarEdges, while the offline path reports false even though it also reads the cache.
        /// </summary>
        public class GetBarEdgesResult
        {
            public DateTime Oldest { get; }
            /// <summary>
            /// Unlike the other properties Newest has a setter, so a caller can move the newest
            /// edge after construction.
            /// </summary>
            public DateTime Newest { get; set; }
            /// <summary>
            /// Filled from the server's primary-duration newest bar when online; every cache-based
            /// path sets it equal to Newest.
            /// </summary>
            public DateTime PrimaryDurationNewest { get; }
            public bool IsCachedData { get; }
            public PBarData[] RecentBars { get; }
            public EarningsItem[] RecentEarnings { get; }
            public MarketOptionDataItem RecentOptionData { get; }

            public GetBarEdgesResult(DateTime oldest, DateTime newest, DateTime primaryNewest, PBarData[] recentBars,
                                     EarningsItem[] recentEarnings, MarketOptionDataItem recentOptionData, bool cached)
            {
                Oldest = oldest;
                Newest = newest;
                PrimaryDurationNewest = primaryNewest;

                IsCachedData = cached;
                RecentBars = recentBars;
                RecentEarnings = recentEarnings;
                RecentOptionData = recentOptionData;
            }
        }

        /// <summary>
        /// Stays null until Setup runs; the IsOnline getter and SaveSLPLicense tolerate null, while
        /// the other members that use it call it directly.
        /// </summary>
        private DataProviderMgr dataProviderMgr;
        private readonly CacheBar _barsCache = new CacheBar();
        public Error OnError;

        public BarsDataProvider()
        {
            Log.MethodStart();
            // The cache reports through HandleError, which reads OnError when an error occurs,
            // so a handler assigned to OnError later still receives cache errors.
            _barsCache.OnError = HandleError;
        }

        /// <summary>
        /// Read from DataProviderMgr as a type rather than the instance, so it is available before
        /// Setup.
        /// </summary>
        public string ServerHost => DataProviderMgr.ServerHost;

        public bool IsOnline
        {
            // With no manager yet the provider counts as online.
            get { return dataProviderMgr?.IsOnline ?? true; }
            set
            {
                dataProviderMgr.IsOnline = value;
                // Cache purging follows the online state, so purging is off while offline, when
                // GetBars and GetBarEdges read only the cache.
                _barsCache.AllowPurge = value;
            }
        }

        /// <summary>
        /// Reports a cache startup failure as false after logging it instead of throwing.
        /// </summary>
        public bool Startup()
        {
            try
            {
                _barsCache.Startup();
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        [Feature("Execute")]
        public bool Setup(IDataProviderConfiguration provider)
        {
            try
            {
                dataProviderMgr = new DataProviderMgr();
                dataProviderMgr.Startup(provider);
                dataProviderMgr.OnError += HandleError;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
            return true;
        }

        public List<ViewIntermarketDTO> GetIntermarkets(Market market, BarDuration duration)
        {
            Log.Info($"GetIntermarkets for {market.Name}");
            return dataProviderMgr.GetIntermarkets(market, duration);
        }

        public MobileDeviceLicenseData GetMobileDeviceLicenseData()
        {
            Log.Info("GetMobileDeviceLicenseData");
            return dataProviderMgr.GetMobileDeviceLicenseData();
        }

        public void UnregisterMobileDeviceLicense(MobileDeviceData device)
        {
            try
            {
                Log.Info($"UnregisterMobileDeviceLicense for {device}");
                dataProviderMgr.UnregisterMobileDeviceLicense(device);
            }
            catch (Exception e)
            {
                // When an OnError handler returns true the exception is swallowed; otherwise the
                // bare throw rethrows the original exception with its stack.
                if (!HandleError(new Exception("GetMobileDeviceLicenseData: ", e)))
                    throw;
            }
        }

        public Dictionary<int, ContinuousContractTransitionDateData[]> GetAllContinuousContractTransitionDates()
        {
            try
            {
                Log.Info("GetAllContinuousContractTransitionDates");
                return dataProviderMgr.GetAllContinuousContractTransitionDates();
            }
            catch (Exception e)
            {
                if (!HandleError(new Exception("GetAllContinuousContractTransitionDates: ", e)))
                    throw;
                // Reached only when OnError handled the error, so the caller gets an empty
                // dictionary instead of null.
                return new Dictionary<int, ContinuousContractTransitionDateData[]>();
            }
        }

        public async Task PublishStartPageFileAsync(string content, bool runAnnouncementsReports)
        {
            await dataProviderMgr.PublishStartPageFileAsync(content, runAnnouncementsReports);
        }

        /// <summary>
        /// Cache first, then a server call for the missing side. If the cache holds the range start
        /// but its last bar starts at T, the server is asked from the bar after T up to end; if it
        /// holds the end but its first bar starts at U, from start up to the bar before U; if it
        /// holds neither, the whole range. Offline, GetBarsFromCache marks both sides found, so no
        /// server call is made.
        /// </summary>
        public BarsData GetBars(Symbol symbol, BarDuration duration, DateTime start, DateTime end,
                                PBarData[] recentBars, EarningsItem[] recentEarnings, MarketOptionDataItem recentOptionData)
        {
            using (Log.StartTimer($"Get Bars for {symbol}, {duration}, {start}, {end}"))
            {
                var data = GetBarsFromCache(symbol, duration, start, end, recentBars, recentEarnings, recentOptionData,
                                            out bool foundStart, out bool foundEnd);
                if (!foundStart || !foundEnd)
                {
                    if (foundStart)
                        start = BarHelper.GetNextStartTime(duration, data.Bars.Last().StartTime);

                    if (foundEnd)
                        end = BarHelper.GetPreviousStartTime(duration, data.Bars.First().StartTime);

                    Log.Diagnostics($"Not all the data is in the cache, request from server [{start}] to [{end}]");
                    var barsData = GetProviderBars(symbol, duration, start, end);
                    // Cached bars are listed before the server bars, then bars sharing a start
                    // time collapse to one and the rest are sorted ascending.
                    var oldBars = data.Bars.ToList();
                    oldBars.AddRange(barsData.Bars);
                    // Bars is cleared and refilled in place, so the returned object is the same
                    // BarsData the cache lookup produced.
                    data.Bars.Clear();
                    data.Bars.AddRange(oldBars.DistinctBy(x => x.StartTime).OrderBy(x => x.StartTime));
                    // Earnings are appended as received, while option data is replaced by the
                    // server's.
                    data.EarningsData.AddRange(barsData.EarningsData);
                    data.OptionData = barsData.OptionData;
                }
                return data;
            }
        }

        /// <summary>
        /// Builds bars of a non-primary duration by aggregating cached bars of its primary duration
        /// over the same range; only elements of type PBar are used, and earnings and option data
        /// are copied from data.
        /// </summary>
        private BarsData GetAggregatedBarsData(Symbol symbol, BarDuration duration, DateTime start, DateTime end, BarsData data)
        {
            var primaryDuration = BarHelper.GetPrimaryDuration(duration);
            var daily = _barsCache.GetBars(symbol, primaryDuration, start, end, out _).Bars.OfType<PBar>();
            return new BarsData(BarHelper.Aggregate(daily, duration), data.EarningsData, data.OptionData);
        }

        /// <summary>
        /// Fills the cache for many symbols and returns nothing. Symbols already covered at both
        /// ends are skipped; for any other symbol the manager's bars for the caller's original
        /// start..end are fetched and stored. Offline, the first uncovered symbol throws, after
        /// earlier symbols have already been processed.
        /// </summary>
        public void GetBarsInBatch(IEnumerable<Symbol> symbols, BarDuration duration, DateTime start, DateTime end)
        {
            Log.Trace($"Get Bars for many symbols ({duration}, {start}, {end})");

            //Get actual start and end to take into account all BarHelper.GetDurationStart cases
            var actualStart = BarHelper.GetDurationStart(duration, start);
            // The end is also moved to a bar start here, whereas GetBarsFromCache passes end
            // through GetEndTime.
            var actualEnd = BarHelper.GetDurationStart(duration, end);

            var lowestUpdateStart = DateTime.MinValue;
            var highestUpdateEnd = DateTime.MaxValue;

            foreach (var symbol in symbols)
            {
                using (Log.StartTimer($"Get Bars for {symbol}"))
                {
                    Log.Diagnostics($"CacheBar.Instance.GetBars({symbol}, {duration}, {actualStart}, {actualEnd}...)");

                    var dataCache = _barsCache.GetBars(symbol, duration, actualStart, actualEnd, out bool foundStart);
                    // Only calendar dates are compared, so any bar dated on or after actualEnd's
                    // date counts as reaching the end.
                    var foundEnd = dataCache.Bars.IsAny(x => x.StartTime.Date >= actualEnd.Date);

                    if (foundStart && foundEnd)
                    {
                        Log.Diagnostics("Both start and end found - cache has all data");
                        continue;
                    }

                    if (!dataProviderMgr.IsOnline)
                        throw new Exception("Offline Mode and cache data do not exist");

                    var updateStart = foundStart ? BarHelper.GetNextStartTime(duration, dataCache.Bars.Last().StartTime) : start;
                    var updateEnd = foundEnd ? BarHelper.GetPreviousStartTime(duration, dataCache.Bars.First().StartTime) : end;

                    if (updateStart > lowestUpdateStart)
                    {
                        lowestUpdateStart = updateStart;
                    }

                    if (updateEnd < highestUpdateEnd)
                    {
                        highestUpdateEnd = updateEnd;
                    }

                    Log.Diagnostics("Start or End not found - add data from server");
                    var result = dataProviderMgr.GetBars(symbol, duration, start, end);
                    _barsCache.Cache(symbol.Id, duration, result);
                }
            }
        }

        /// <summary>
        /// Reads the requested range from the cache and reports through foundStart and foundEnd
        /// whether it reaches each side; GetBars uses those flags to size its server request.
        /// </summary>
        private BarsData GetBarsFromCache(Symbol symbol, BarDuration duration, DateTime start, DateTime end,
                                          PBarData[] recentBars, EarningsItem[] recentEarnings, MarketOptionDataItem recentOptionData,
                                          out bool foundStart, out bool foundEnd)
        {
            //Get actual start and end to take into account all BarHelper.GetDurationStart cases
            var actualStart = BarHelper.GetDurationStart(duration, start);
            var endDuration = BarHelper.GetEndTime(duration, end);

            Log.Diagnostics("Get bars data from the cache");
            var data = _barsCache.GetBars(symbol, duration, actualStart, endDuration, out foundStart);
            // Compares dates only: with an end of 16:00, a cached bar starting at 09:00 on the
            // same day already sets foundEnd.
            foundEnd = data.Bars.IsAny(x => x.StartTime.Date >= endDuration.Date);
            var isPrimaryDuration = duration.IsPrimaryDuration();

            // For a primary duration the recent bars, earnings and option data from GetBarEdges
            // are merged into the cache; the bars go in as a sorted list keyed by each bar's Key.
            if (isPrimaryDuration)
            {
                var cacheBars = data.Bars.ToSortedList(x => x.Key);
                _barsCache.UpdateWithRecentBars(cacheBars, recentBars);
                _barsCache.UpdateWithRecentEarnings(symbol.Id, data.EarningsData, recentEarnings);
                _barsCache.UpdateWithRecentOptionData(symbol.Id, data.OptionData, recentOptionData);
            }

            if (!dataProviderMgr.IsOnline)
            {
                // Marking both sides found stops GetBars from asking the offline server for
                // anything.
                foundStart = foundEnd = true;
                Log.Diagnostics("Working offline - return what is in the cache)");
                // An empty result for a longer duration is rebuilt from the cached
                // primary-duration bars instead.
                if (data.IsEmpty() && !isPrimaryDuration)
                {
                    data = GetAggregatedBarsData(symbol, duration, actualStart, endDuration, data);
                }
                return data;
            }

            if (foundStart && foundEnd)
                Log.Diagnostics("Both start and end found");

            // Online, a non-primary duration gets its bar at end refreshed from the server, even
            // when the cache covered the whole range.
            if (!isPrimaryDuration)
            {
                Log.Diagnostics($"Request the current state of the last bar for {duration} at {end} from the server");
                UpdateLastBar(data, symbol, duration, end);
            }

            return data;
        }

        /// <summary>
        /// Fetches the single bar at end (start and end both end) through GetProviderBars, which
        /// also caches it, and replaces the bar in data that has the same start time. No server
        /// bar, or no matching bar in data, leaves data unchanged.
        /// </summary>
        private void UpdateLastBar(BarsData data, Symbol symbol, BarDuration duration, DateTime end)
        {
            if (!dataProviderMgr.IsOnline)
            {
                return;
            }
            var barForCache = GetProviderBars(symbol, duration, end, end);
            if (barForCache.Bars.IsNone())
            {
                return;
            }
            var barToUpdate = barForCache.Bars[0];

            var lastBarReceivedIndex = data.Bars.IndexOf(x => x.StartTime == barToUpdate.StartTime);
            if (0 <= lastBarReceivedIndex && lastBarReceivedIndex < data.Bars.Count)
                data.Bars[lastBarReceivedIndex] = barToUpdate;
        }

        /// <summary>
        /// A server exception propagates before the cache write, so nothing is cached for a failed
        /// request.
        /// </summary>
        private BarsData GetProviderBars(Symbol symbol, BarDuration duration, DateTime start, DateTime end)
        {
            BarsData result;
            using (Log.StartTimer($"Get Data (Server) for {symbol}, {duration}, {start}, {end}"))
            {
                result = dataProviderMgr.GetBars(symbol, duration, start, end);
            }

            using (Log.StartTimer($"Writing Data to Cache db for {symbol}, {duration}, {start}, {end}"))
            {
                _barsCache.Cache(symbol.ID, duration, result);
            }

            return result;
        }

        /// <summary>
        /// Offline, edges come from the cache with no recent data. Online, they come from the
        /// server together with recent bars, earnings and option data.
        /// </summary>
        public GetBarEdgesResult GetBarEdges(Symbol symbol, BarDuration duration)
        {
            using (Log.StartTimer($"GetBarEdges({symbol},{duration})"))
            {
                if (!dataProviderMgr.IsOnline)
                {
                    Log.Diagnostics("Working offline - taking edge bars from db");
                    var (oldest, newest) = _barsCache.GetEdgeBars(symbol.ID, duration);
                    return new GetBarEdgesResult(oldest, newest, newest, null, null, null, cached: false);
                }
                try
                {
                    Log.Trace("Working online - taking edge bars from server");
                    var (oldest, newest, primaryNewest, recentBars, recentEarnings, recentOptionData) = dataProviderMgr.GetEdgeBars(symbol, duration);
                    return new GetBarEdgesResult(oldest, newest, primaryNewest, recentBars, recentEarnings, recentOptionData, cached: false);
                }
                catch (FaultException e)
                {
                    Log.Error(e, "Fault exception");
                    throw;
                }
                catch (CommunicationException e)
                {
                    Log.Error(e);
                    var (oldest, newest) = _barsCache.GetEdgeBars(symbol.ID, duration);
                    return new GetBarEdgesResult(oldest, newest, newest, null, null, null, cached: true);
                }
                catch (TimeoutException e)
                {
                    Log.Error(e);
                    var (oldest, newest) = _barsCache.GetEdgeBars(symbol.ID, duration);
                    return new GetBarEdgesResult(oldest, newest, newest, null, null, null, cached: true);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    // Any other failure returns DateTime.MinValue for all three edges and no
                    // recent data.
                    return new GetBarEdgesResult(DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, null, null, null, false);
                }
            }
        }

        /// <summary>
        /// This and most members below forward straight to the manager with no caching or error
        /// handling, so server exceptions reach the caller.
        /// </summary>
        public List<COTData> DirectGetCOTData(Symbol symbol, DateTime start, DateTime end)
        {
            return dataProviderMgr.GetCOTData(symbol, start, end);
        }

        public float[] GetSeasonalData(Symbol symbol, BarDuration duration, int resultYear, int lookbackyears)
        {
            return dataProviderMgr.GetSeasonalData(symbol, duration, resultYear, lookbackyears);
        }

        public float[] GetWilliamsSeasonalData(Symbol symbol, BarDuration duration, int lookbackyears, DateTime start,
                                               DateTime end, List<DateTime> futureDates, int lookBack, bool useDetrend)
        {
            return dataProviderMgr.GetWilliamsSeasonalData(symbol, duration, lookbackyears, start, end, futureDates, lookBack, useDetrend);
        }

        public IVTrendItem[] GetIVTrendData(Symbol symbol)
        {
            return dataProviderMgr.GetIVTrendData(symbol);
        }

        /// <summary>
        /// Works on the local cache only and needs no manager.
        /// </summary>
        public void ClearCache()
        {
            _barsCache.ClearCache();
        }

        public void ClearCache(IEnumerable<long> symbolIds)
        {
            _barsCache.ClearCache(symbolIds);
        }

        public bool IsNewDatabase()
        {
            return _barsCache.IsNewDatabase();
        }

        public Dictionary<long, float[][]> GetIntelliscanData(IEnumerable<long> symbolIds, IEnumerable<Indicator> indicators, IEnumerable<Indicator> childIndicators, GridFilterData filter)
        {
            return dataProviderMgr.GetIntelliscanData(symbolIds, indicators, childIndicators, filter);
        }

        /// <summary>
        /// Passes the thread id to the manager and returns its answer on whether a call was
        /// aborted.
        /// </summary>
        public bool AbortCall(int threadId)
        {
            return dataProviderMgr.AbortCall(threadId);
        }

        public void UploadIntelliScanToTODS(string name, Dictionary<IntelliScanGrid, DataModel.Indicator[]> intelliScanGridsInfo, UserDataTypes userDataType, string source, bool useFormFilter)
        {
            dataProviderMgr.UploadIntelliScanToTODS(name, intelliScanGridsInfo, userDataType, source, useFormFilter);
        }

        public void UploadFeedbackToTODS(ClientFeedbackType feedbackType, int rating, string details)
        {
            dataProviderMgr.UploadFeedbackToTODS(feedbackType, rating, details);
        }

        public string DownloadIntelliScan(int userDataItemId)
        {
            return dataProviderMgr.DownloadIntelliScan(userDataItemId);
        }

        public (int, string, string, DateTime, UserDataTypes)[] GetIntelliscanList()
        {
            return dataProviderMgr.GetIntelliscanList();
        }

        public void DeleteIntelliScan(string intelliScanName, UserDataTypes dataType)
        {
            dataProviderMgr.DeleteIntelliScan(intelliScanName, dataType);
        }

        public List<OptionStrikePrices> GetOptionStrikePrices(List<Symbol> symbols, DateTime start)
        {
            return dataProviderMgr.GetOptionStrikePrices(symbols, start);
        }

        public void SaveErrorReport(string reportInfo)
        {
            dataProviderMgr.SaveErrorReport(reportInfo);
        }

        /// <summary>
        /// Static, so an error report can be sent without an instance or a completed Setup.
        /// </summary>
        public static void SaveErrorReportAnonymous(string reportInfo)
        {
            DataProviderMgr.SaveErrorReportAnonymous(reportInfo);
        }

        public bool SaveSLPLicense(ClientSLPLicenseDTO license)
        {
            // Returns false instead of throwing when Setup has not created a manager.
            return dataProviderMgr?.SaveSLPLicense(license) ?? false;
        }

        public SymbolCorrelationData[] GetCorrelations(IEnumerable<long> symbolIds)
        {
            return dataProviderMgr.GetCorrelations(symbolIds);
        }

        public SymbolCorrelationData[] FindMarketCorrelations(long symbolId)
        {
            return dataProviderMgr.FindMarketCorrelations(symbolId);
        }

        public SymbolCorrelationData[] FindMarketPeriodCorrelations(int symbolId, int period)
        {
            return dataProviderMgr.FindMarketPeriodCorrelations(symbolId, period);
        }

        public BullBearData GetBullBearGaugeData(int symbolId, CorrelationPeriod correlationPeriod, BullBearCriteria criteria)
        {
            return dataProviderMgr.GetBullBearGaugeData(symbolId, correlationPeriod, criteria);
        }

        public OptionsStrategyData GetOptionsStrategyData(int symbolId, int emaPeriods, int rocPeriods)
        {
            return dataProviderMgr.GetOptionsStrategyData(symbolId, emaPeriods, rocPeriods);
        }

        public SmartMoneyFinderData GetSmartMoneyFinderData(int symbolId, CorrelationPeriod period, int bullBearThreshold, int aiCoreThreshold)
        {
            return dataProviderMgr.GetSmartMoneyFinderData(symbolId, period, bullBearThreshold, aiCoreThreshold);
        }

        public SalesforceReportDTO[] GetSalesforceReports()
        {
            return dataProviderMgr.GetSalesforceReports();
        }

        public string[] GetSalesforceReportClients()
        {
            return dataProviderMgr.GetSalesforceReportClients();
        }

        public SeasonalityData GetSeasonalityData(Symbol symbol)
        {
            return dataProviderMgr.GetSeasonalityData(symbol);
        }

        public SymbolAvailabilityInfo GetSymbolAvailability(string query)
        {
            return dataProviderMgr.GetSymbolAvailability(query);
        }

        public CandlestickAccuracyInformation GetCandlestickPatternsAccuracy()
        {
            return dataProviderMgr.GetCandlestickPatternsAccuracy();
        }

        public void RecordStockClubCandidateRequest(string market, string symbol)
        {
            dataProviderMgr.RecordStockClubCandidateRequest(market, symbol);
        }

        /// <summary>
        /// Returns false when no handler is attached, which makes the callers rethrow; a handler
        /// returning true marks the error as handled.
        /// </summary>
        private bool HandleError(Exception ex)
        {
            return OnError?.Invoke(ex) ?? false;
        }

        public CandlestickAccuracyInformationForMarket GetCandlestickPatternsAccuracyForMarket(int marketId)
        {
            return dataProviderMgr.GetCandlestickPatternsAccuracyForMarket(marketId);
        }
    }
}
