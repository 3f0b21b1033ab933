using System;
using System.Collections.Generic;
using DataModel;
using MDBroker;
using Shared;
using Shared.TODataService;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// Front of the remote data: the bars provider, set up with the global settings as its
    /// configuration, and the COT manager over it. The first Instance access creates them.
    /// </summary>
    public sealed class BusinessMgr : ThreadsafeSingleton<BusinessMgr>
    {
        private readonly BarsDataProvider provider = new BarsDataProvider();
        private readonly COTMgr cot;

        /// <summary>
        /// The registry value under which the product's key holds the device id.
        /// </summary>
        public const string DeviceIdValueName = "DeviceId";

        private BusinessMgr()
        {
            if (!provider.Startup())
                Log.Error("The bars cache could not be started");
            if (!provider.Setup(DataMgr.GlobalSettings))
                Log.Error("The data provider could not be set up");
            cot = new COTMgr(provider);
        }

        /// <summary>
        /// Setting it hands on to the bars provider (the UI's go-online and offline switch).
        /// </summary>
        public bool IsOnline
        {
            get => provider.IsOnline;
            set => provider.IsOnline = value;
        }

        public void ClearCache() => provider.ClearCache();

        /// <summary>What the data service knows of a symbol's availability.</summary>
        public SymbolAvailabilityInfo GetSymbolAvailability(string query) => provider.GetSymbolAvailability(query);

        /// <summary>Asks the data service for a symbol's status (a stock-club candidate request).</summary>
        public void RecordStockClubCandidateRequest(string market, string symbol) => provider.RecordStockClubCandidateRequest(market, symbol);

        public void ClearCache(IEnumerable<long> symbolIds) => provider.ClearCache(symbolIds);

        /// <summary>
        /// Bars from the cache, completed from the service; a failure comes back in ExceptionInfo.
        /// </summary>
        public BarsResult GetBarsForDates(Symbol symbol, BarDuration duration, DateTime start, DateTime end)
        {
            try
            {
                return BarsResult.FromBarsData(start, end, provider.GetBars(symbol, duration, start, end, null, null, null));
            }
            catch (Exception e)
            {
                Log.Error(e);
                return BarsResult.FromException(start, end, e);
            }
        }

        /// <summary>
        /// The start of the bar after startTime, stepping over the market exchange's weekends and
        /// holidays.
        /// </summary>
        public DateTime GetNextPeriod(DateTime startTime, BarDuration duration, ComplexMarket market, bool everydayTrading)
        {
            var exchange = ExchangeCache.GetExchange(market.ExchangeId);
            exchange.SetHolidays(ExchangeCache.GetHolidays(market.ExchangeId));
            return BarHelper.GetLookforwardDate(startTime, duration, 1, exchange, everydayTrading);
        }

        public float[][] GetCOTData(Symbol symbol, IList<IBar> bars, int smallMultiplier) => cot.GetCOTData(symbol, bars, smallMultiplier);

        public List<COTData> GetCOTIndexData(Symbol symbol, IList<IBar> bars, int lookback) => cot.GetCOTIndexData(symbol, bars, lookback);

        public float[] GetSeasonalData(Symbol symbol, BarDuration duration, int resultYear, int lookbackYears) =>
            provider.GetSeasonalData(symbol, duration, resultYear, lookbackYears);

        public float[] GetWilliamsSeasonalData(Symbol symbol, BarDuration duration, int lookbackYears, DateTime start, DateTime end,
                                               List<DateTime> futureDates, int lookBack, bool useDetrend) =>
            provider.GetWilliamsSeasonalData(symbol, duration, lookbackYears, start, end, futureDates, lookBack, useDetrend);

        public IVTrendItem[] GetIVTrendData(Symbol symbol) => provider.GetIVTrendData(symbol);

        public BullBearData GetBullBearGaugeData(int symbolId, CorrelationPeriod period, BullBearCriteria criteria) =>
            provider.GetBullBearGaugeData(symbolId, period, criteria);

        public SmartMoneyFinderData GetSmartMoneyFinderData(int symbolId, CorrelationPeriod period, int bullBearThreshold, int aiCoreThreshold) =>
            provider.GetSmartMoneyFinderData(symbolId, period, bullBearThreshold, aiCoreThreshold);

        public OptionsStrategyData GetOptionsStrategyData(int symbolId, int emaPeriods, int rocPeriods) =>
            provider.GetOptionsStrategyData(symbolId, emaPeriods, rocPeriods);

        public SeasonalityData GetSeasonalityData(Symbol symbol) => provider.GetSeasonalityData(symbol);

        public CandlestickAccuracyInformationForMarket GetCandlestickPatternsAccuracyForMarket(int marketId) => provider.GetCandlestickPatternsAccuracyForMarket(marketId);

        public List<OptionStrikePrices> GetOptionStrikePrices(List<Symbol> symbols, DateTime start) => provider.GetOptionStrikePrices(symbols, start);

        public Dictionary<int, ContinuousContractTransitionDateData[]> GetAllContinuousContractTransitionDates() =>
            provider.GetAllContinuousContractTransitionDates();

        public SymbolCorrelationData[] GetCorrelations(IEnumerable<long> symbolIds) => provider.GetCorrelations(symbolIds);

        /// <summary>
        /// Fills the bars cache for the symbols; those it already covers are skipped.
        /// </summary>
        public void GetBarsInBatch(IEnumerable<Symbol> symbols, BarDuration duration, DateTime start, DateTime end) =>
            provider.GetBarsInBatch(symbols, duration, start, end);

        /// <summary>
        /// The scan's values for each symbol: per indicator, the series' values of its last bar.
        /// </summary>
        public Dictionary<long, float[][]> GetIntelliscanData(IEnumerable<long> symbolIds, IEnumerable<Indicator> indicators, IEnumerable<Indicator> childIndicators, GridFilterData filter) =>
            provider.GetIntelliscanData(symbolIds, indicators, childIndicators, filter);

        public void UploadIntelliScanToTODS(string name, Dictionary<IntelliScanGrid, Indicator[]> intelliScanGridsInfo, UserDataTypes userDataType, string source, bool useFormFilter) =>
            provider.UploadIntelliScanToTODS(name, intelliScanGridsInfo, userDataType, source, useFormFilter);

        public string DownloadIntelliScan(int userDataItemId) => provider.DownloadIntelliScan(userDataItemId);

        public (int, string, string, DateTime, UserDataTypes)[] GetIntelliscanList() => provider.GetIntelliscanList();

        public void DeleteIntelliScan(string intelliScanName, UserDataTypes dataType) => provider.DeleteIntelliScan(intelliScanName, dataType);

        public void SaveErrorReport(string reportInfo) => provider.SaveErrorReport(reportInfo);

        public bool SaveSLPLicense(ClientSLPLicenseDTO license) => provider.SaveSLPLicense(license);

        /// <summary>
        /// Sends the report without the account's credentials.
        /// </summary>
        public static void SaveErrorReportAnonymous(string reportInfo) => BarsDataProvider.SaveErrorReportAnonymous(reportInfo);

        public System.Threading.Tasks.Task PublishStartPageFileAsync(string content, bool runAnnouncementsReports) =>
            provider.PublishStartPageFileAsync(content, runAnnouncementsReports);
    }

	/// <summary>
	/// Unknown is 0, so an unset field of this type defaults to it.
	/// </summary>
	public enum PredictedTrueRangeResultType
	{
		Unknown = 0,
		Bullish,
		Bearish,
		Undecided
	}

    public enum DocumentFileType {
        /// <summary>
        /// Invalid is -1, which leaves Portfolio at 0 and IntelliScan at 1.
        /// </summary>
        Invalid = -1,
        Portfolio,
        IntelliScan
    }
}
