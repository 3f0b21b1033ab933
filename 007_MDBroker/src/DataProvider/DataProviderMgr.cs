using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using DataModel;
using MDBroker;
using Shared;
using Shared.TODataService;
using Utility.Helpers;
using Utility.Logging;

namespace DataProvider
{
    /// <summary>
    /// The data service calls that BarsDataProvider passes on, made with the credentials of the
    /// configuration given to Startup. A call that cannot reach the service sets IsOnline to false;
    /// a failed call goes to OnError, and is thrown on when no handler takes it.
    /// </summary>
    public class DataProviderMgr
    {
        private static readonly UserDataTypes[] IntelliScanTypes = { UserDataTypes.PersonalIntelliScanFile, UserDataTypes.FirmwideIntelliScanFile, UserDataTypes.SubscriptionIntelliScanFile };
        private IDataProviderConfiguration _provider;

        public event Error OnError;

        public bool IsOnline { get; set; } = true;

        public static string ServerHost => DataServiceClient.GetAuthority();

        private string User => _provider?.UserName;

        private string Password => _provider?.Password;

        public void Startup(IDataProviderConfiguration provider)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            Log.Info($"Data provider {provider.Name} at {ServerHost}");
        }

        private T Call<T>(Func<ITODataService, T> call, T whenHandled = default)
        {
            try
            {
                return DataServiceClient.Invoke(call);
            }
            catch (Exception e)
            {
                if (e is CommunicationException && !(e is FaultException) || e is TimeoutException)
                    IsOnline = false;
                Log.Error(e);
                if (OnError?.Invoke(e) != true)
                    throw;
                return whenHandled;
            }
        }

        private void Call(Action<ITODataService> call)
        {
            Call(s => { call(s); return true; });
        }

        internal static PBar ToPBar(long symbolId, BarDuration duration, PBarData bar)
        {
            return new PBar
            {
                SymbolId = (int)symbolId, Duration = duration, StartTime = bar.StartTime,
                Open = bar.Open, High = bar.High, Low = bar.Low, Close = bar.Close, Volume = bar.Volume, OpenInterest = bar.OpenInterest,
                PHigh = bar.PHigh, PLow = bar.PLow, PTypical = bar.PTypical, PStrength = bar.PStrength,
                PTypical2 = bar.PTypical2, PTypical3 = bar.PTypical3, PRelativeStrength = bar.PRelativeStrength
            };
        }

        internal static EarningDataItem ToEarning(EarningsItem e)
        {
            return new EarningDataItem
            {
                SymbolId = e.SymbolId, ReportDate = e.ReportDate, PeriodEndDate = e.PeriodEndDate, Estimate = e.Estimate, EPS = e.EPS,
                LastYearEPS = e.LastYearEPS, LateLastFlag = e.LateLastFlag, SourceFlag = e.SourceFlag, TimeOfDayCode = e.TimeOfDayCode,
                AIEarningIndex = e.AIEarningIndex
            };
        }

        public BarsData GetBars(Symbol symbol, BarDuration duration, DateTime start, DateTime end)
        {
            var result = Call(s => s.GetBars(User, Password, symbol.Id, duration, start, end));
            return new BarsData(result?.Bars.EmptyIfNull().Select(b => (IBar)ToPBar(symbol.Id, duration, b)).OrderBy(b => b.Key) ?? Enumerable.Empty<IBar>(),
                                result?.Earnings.EmptyIfNull().Select(ToEarning) ?? Enumerable.Empty<EarningDataItem>(), result?.OptionData);
        }

        public (DateTime, DateTime, DateTime, PBarData[], EarningsItem[], MarketOptionDataItem) GetEdgeBars(Symbol symbol, BarDuration duration)
        {
            var edgeBars = Call(s => s.GetEdgeBars(User, Password, symbol.Id, duration)) ?? new EdgeBarsResult();
            return (edgeBars.Oldest, edgeBars.Newest, edgeBars.PrimaryDurationNewest, edgeBars.RecentBars, edgeBars.RecentEarnings, edgeBars.RecentOptionData);
        }

        public List<COTData> GetCOTData(Symbol symbol, DateTime start, DateTime end)
        {
            return Call(s => s.GetCOTData(User, Password, symbol.Id, start, end)).EmptyIfNull()
                   .Select(c => new COTData(c.Date, c.Commercial, c.Large, c.Small)).ToList();
        }

        public float[] GetSeasonalData(Symbol symbol, BarDuration duration, int resultYear, int lookbackyears)
        {
            return Call(s => s.GetSeasonalData(User, Password, symbol.Id, duration, resultYear, lookbackyears));
        }

        public float[] GetWilliamsSeasonalData(Symbol symbol, BarDuration duration, int lookbackyears, DateTime start, DateTime end,
                                               List<DateTime> futureDates, int lookBack, bool useDetrend)
        {
            return Call(s => s.GetWilliamsSeasonalData(User, Password, symbol.Id, duration, lookbackyears, start, end, futureDates?.ToArray(), lookBack, useDetrend));
        }

        public IVTrendItem[] GetIVTrendData(Symbol symbol) => Call(s => s.GetIVTrendData(User, Password, symbol.Id));

        public SeasonalityData GetSeasonalityData(Symbol symbol) => Call(s => s.GetSeasonalityData(User, Password, symbol.Id));

        public Dictionary<long, float[][]> GetIntelliscanData(IEnumerable<long> symbolIds, IEnumerable<Indicator> indicators,
                                                               IEnumerable<Indicator> childIndicators, GridFilterData filter)
        {
            return Call(s => s.GetIntelliscanData(User, Password, symbolIds.ToArray(), indicators.EmptyIfNull().Select(i => i.Abbreviation).ToArray(),
                                                  childIndicators.EmptyIfNull().Select(i => i.Abbreviation).ToArray()))
                   ?? new Dictionary<long, float[][]>();
        }

        public List<ViewIntermarketDTO> GetIntermarkets(Market market, BarDuration duration)
        {
            return Call(s => s.GetIntermarkets(User, Password, market.Id, duration)).EmptyIfNull()
                   .Select(categoryId => new ViewIntermarketDTO(categoryId, duration)).ToList();
        }

        public MobileDeviceLicenseData GetMobileDeviceLicenseData()
        {
            return Call(s => s.GetMobileDeviceLicenseData(User, Password)) ?? MobileDeviceLicenseData.Null;
        }

        public void UnregisterMobileDeviceLicense(MobileDeviceData device)
        {
            Call(s => s.UnregisterMobileDeviceLicense(User, Password, device.ClientDeviceId));
        }

        public Dictionary<int, ContinuousContractTransitionDateData[]> GetAllContinuousContractTransitionDates()
        {
            return Call(s => s.GetAllContinuousContractTransitionDates(User, Password)) ?? new Dictionary<int, ContinuousContractTransitionDateData[]>();
        }

        public Task PublishStartPageFileAsync(string content, bool runAnnouncementsReports)
        {
            return Task.Run(() => Call(s => s.PublishStartPageFile(User, Password, content, runAnnouncementsReports)));
        }

        public bool AbortCall(int threadId) => DataServiceClient.Abort(threadId);

        public void UploadIntelliScanToTODS(string name, Dictionary<IntelliScanGrid, Indicator[]> intelliScanGridsInfo, UserDataTypes userDataType,
                                            string source, bool useFormFilter)
        {
            var xml = new XElement("IntelliscanData",
                                   new XElement("Name", name),
                                   new XElement("UseFormFilter", useFormFilter),
                                   new XElement("Grids", intelliScanGridsInfo.Select(g => new XElement("Grid", new XAttribute("Name", g.Key.Name ?? ""),
                                                                                                  g.Value.Select(i => new XElement("Indicator", i.Abbreviation))))),
                                   new XElement("Content", source));
            var request = new UploadUserDataRequest { clientId = User, password = Password, name = name, dataType = userDataType, dataItemCount = intelliScanGridsInfo.Count, xmlData = xml.ToString() };
            Call(s => s.UploadUserData(request));
        }

        public void UploadFeedbackToTODS(ClientFeedbackType feedbackType, int rating, string details)
        {
            Call(s => s.SubmitFeedback(User, Password, feedbackType, rating, details));
        }

        private IEnumerable<UserDataItem> GetUserData(UserDataTypes type, bool suppressXml)
        {
            var request = new GetUserDataListRequest { clientId = User, password = Password, userDataType = type, suppressXml = suppressXml };
            return Call(s => s.GetUserDataList(request))?.GetUserDataListResult.EmptyIfNull() ?? Enumerable.Empty<UserDataItem>();
        }

        public string DownloadIntelliScan(int userDataItemId)
        {
            return IntelliScanTypes.SelectMany(t => GetUserData(t, false)).FirstOrDefault(u => u.Id == userDataItemId)?.XmlData;
        }

        public (int, string, string, DateTime, UserDataTypes)[] GetIntelliscanList()
        {
            return IntelliScanTypes.SelectMany(t => GetUserData(t, true)).Select(u => (u.Id, u.Name, u.Name, u.LastModified, u.DataType)).ToArray();
        }

        public void DeleteIntelliScan(string intelliScanName, UserDataTypes dataType)
        {
            foreach (var item in GetUserData(dataType, true).Where(u => u.Name == intelliScanName).ToList())
            {
                var request = new RemoveUserDataRequest { clientId = User, password = Password, userDataId = item.Id };
                Call(s => s.RemoveUserData(request));
            }
        }

        public List<OptionStrikePrices> GetOptionStrikePrices(List<Symbol> symbols, DateTime start)
        {
            return Call(s => s.GetOptionStrikePrices(User, Password, symbols.Select(x => x.Id).ToArray(), start)).EmptyIfNull().ToList();
        }

        public void SaveErrorReport(string reportInfo)
        {
            Call(s => s.SaveErrorReport(User, Password, reportInfo));
        }

        public static void SaveErrorReportAnonymous(string reportInfo)
        {
            DataServiceClient.Invoke(s => { s.SaveErrorReport(null, null, reportInfo); return true; });
        }

        public bool SaveSLPLicense(ClientSLPLicenseDTO license) => Call(s => s.SaveSLPLicense(User, Password, license));

        public SymbolCorrelationData[] GetCorrelations(IEnumerable<long> symbolIds) => Call(s => s.GetCorrelations(User, Password, symbolIds.ToArray()));

        public SymbolCorrelationData[] FindMarketCorrelations(long symbolId) => Call(s => s.FindMarketCorrelations(User, Password, symbolId));

        public SymbolCorrelationData[] FindMarketPeriodCorrelations(int symbolId, int period) => Call(s => s.FindMarketPeriodCorrelations(User, Password, symbolId, period));

        public BullBearData GetBullBearGaugeData(int symbolId, CorrelationPeriod correlationPeriod, BullBearCriteria criteria)
        {
            return Call(s => s.GetBullBearGaugeData(User, Password, symbolId, correlationPeriod, criteria));
        }

        public OptionsStrategyData GetOptionsStrategyData(int symbolId, int emaPeriods, int rocPeriods)
        {
            return Call(s => s.GetOptionsStrategyData(User, Password, symbolId, emaPeriods, rocPeriods));
        }

        public SmartMoneyFinderData GetSmartMoneyFinderData(int symbolId, CorrelationPeriod period, int bullBearThreshold, int aiCoreThreshold)
        {
            return Call(s => s.GetSmartMoneyFinderData(User, Password, symbolId, period, bullBearThreshold, aiCoreThreshold));
        }

        public SalesforceReportDTO[] GetSalesforceReports() => Call(s => s.GetSalesforceReports(User, Password));

        public string[] GetSalesforceReportClients() => Call(s => s.GetSalesforceReportClients(User, Password));

        public SymbolAvailabilityInfo GetSymbolAvailability(string query) => Call(s => s.GetSymbolAvailability(User, Password, query));

        public CandlestickAccuracyInformation GetCandlestickPatternsAccuracy() => Call(s => s.GetCandlestickPatternsAccuracy(User, Password));

        public CandlestickAccuracyInformationForMarket GetCandlestickPatternsAccuracyForMarket(int marketId)
        {
            return Call(s => s.GetCandlestickPatternsAccuracyForMarket(User, Password, marketId));
        }

        public void RecordStockClubCandidateRequest(string market, string symbol)
        {
            Call(s => s.RecordStockClubCandidateRequest(User, Password, market, symbol));
        }
    }
}
