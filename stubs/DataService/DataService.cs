// Stand-in for the data service (the market data server behind Shared.TODataService), which
// cannot be had here. It implements the same contract over BasicHttpBinding and answers from
// the JSON files in its data folder; what is not stored is answered with nothing. It never
// reports a licence as valid. Files of the folder (ids are symbol ids, durations BarDuration names):
//   bars/<symbolId>_<duration>.json        PBarData[]        earnings/<symbolId>.json  EarningsItem[]
//   options/<symbolId>.json                MarketOptionDataItem
//   versions/<productName>.json            ProductVersionInfo (the latest version of the product)
//   artifacts.json                         TaskArtifactUpdateDTO[] (downloadable files, served from files/)
//   bardeletes.json                        TaskDeleteBarDataDTO[]
//   exchangeschedules.json                 ExchangeScheduleItem[]  currencyexchanges.json  CurrencyExchangeItem[]
//   cot/<symbolId>.json  COTItem[]         seasonality/<symbolId>.json  SeasonalityData
//   seasonal/<symbolId>_<duration>.json    float[]           ivtrend/<symbolId>.json  IVTrendItem[]
//   correlations/<symbolId>.json           SymbolCorrelationData[]
//   intelliscan/<symbolId>.json            { indicator abbreviation: float[] }
//   strikeprices/<symbolId>.json           OptionStrikePrices   williamsseasonal/<symbolId>_<duration>.json  float[]
//   bullbear/, optionsstrategy/, smartmoney/<symbolId>.json   transitiondates.json  { marketId: dates[] }
//   intermarkets/<marketId>_<duration>.json  int[] (category ids)   candlestickaccuracy/<marketId>.json
//   symbolavailability/<query>.json        SymbolAvailabilityInfo
//   userdata/<clientId>/<id>.json          UserDataItem (written by the service itself)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using DataModel;
using Newtonsoft.Json;
using Shared;
using Shared.TODataService;

namespace DataService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class DataService : ITODataService
    {
        private const string InvalidLicense = "invalid client license";
        private readonly string _folder;

        public DataService(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Serves the folder at http://127.0.0.1:port/DataService, and its files/ at /files/.
        /// </summary>
        public static IDisposable Start(string folder, int port)
        {
            var files = new HttpListener();
            files.Prefixes.Add($"http://127.0.0.1:{port}/files/");
            files.Start();
            var host = new ServiceHost(new DataService(folder), new Uri($"http://127.0.0.1:{port}/DataService"));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, HostNameComparisonMode = HostNameComparisonMode.Exact };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(ITODataService), binding, "");
            // Opened on a thread of its own: under Mono, opening leaves an ambient transaction on
            // the opening thread, which would enlist that thread's later database connections.
            var opener = new Thread(() => host.Open());
            opener.Start();
            opener.Join();
            new Thread(() => ServeFiles(files, Path.Combine(folder, "files"))) { IsBackground = true }.Start();
            return new Stopper(() => { files.Close(); host.Close(); });
        }

        private class Stopper : IDisposable
        {
            private readonly Action _stop;
            public Stopper(Action stop) => _stop = stop;
            public void Dispose() => _stop();
        }

        private static void ServeFiles(HttpListener listener, string root)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring("/files/".Length))));
                if (path.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) && File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        private string PathOf(string name) => Path.Combine(_folder, name);

        private T Read<T>(string name)
        {
            var path = PathOf(name + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }

        private PBarData[] StoredBars(long symbolId, BarDuration duration) => Read<PBarData[]>($"bars/{symbolId}_{duration}") ?? new PBarData[0];

        private string UserFolder(string clientId) => PathOf(Path.Combine("userdata", Uri.EscapeDataString(clientId ?? "")));

        private IEnumerable<UserDataItem> UserData(string clientId)
        {
            var folder = UserFolder(clientId);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json").Select(f => JsonConvert.DeserializeObject<UserDataItem>(File.ReadAllText(f)))
                : Enumerable.Empty<UserDataItem>();
        }

        public CheckProductVersionResponse CheckProductVersion(CheckProductVersionRequest request)
        {
            return new CheckProductVersionResponse { CheckProductVersionResult = Read<ProductVersionInfo>($"versions/{Path.GetFileName(request.productName)}") };
        }

        public GetExchangeSchedulesResponse GetExchangeSchedules(GetExchangeSchedulesRequest request)
        {
            return new GetExchangeSchedulesResponse { GetExchangeSchedulesResult = Read<ExchangeScheduleItem[]>("exchangeschedules") ?? new ExchangeScheduleItem[0] };
        }

        public GetCurrencyExchangesResponse GetCurrencyExchanges(GetCurrencyExchangesRequest request)
        {
            return new GetCurrencyExchangesResponse { GetCurrencyExchangesResult = Read<CurrencyExchangeItem[]>("currencyexchanges") ?? new CurrencyExchangeItem[0] };
        }

        public GetUserDataListResponse GetUserDataList(GetUserDataListRequest request)
        {
            var items = UserData(request.clientId).Where(u => u.DataType == request.userDataType).OrderBy(u => u.Id).ToArray();
            if (request.suppressXml)
                items.ToList().ForEach(u => u.XmlData = null);
            return new GetUserDataListResponse { GetUserDataListResult = items };
        }

        public RemoveUserDataResponse RemoveUserData(RemoveUserDataRequest request)
        {
            File.Delete(Path.Combine(UserFolder(request.clientId), request.userDataId + ".json"));
            return new RemoveUserDataResponse();
        }

        public UploadUserDataResponse UploadUserData(UploadUserDataRequest request)
        {
            var folder = UserFolder(request.clientId);
            Directory.CreateDirectory(folder);
            var all = Directory.GetFiles(PathOf("userdata"), "*.json", SearchOption.AllDirectories).Select(f => int.Parse(Path.GetFileNameWithoutExtension(f)));
            var id = UserData(request.clientId).FirstOrDefault(u => u.Name == request.name && u.DataType == request.dataType)?.Id ?? all.DefaultIfEmpty().Max() + 1;
            var item = new UserDataItem { Id = id, Name = request.name, DataType = request.dataType, LastModified = DateTime.UtcNow, XmlData = request.xmlData };
            File.WriteAllText(Path.Combine(folder, id + ".json"), JsonConvert.SerializeObject(item));
            return new UploadUserDataResponse();
        }

        public IsLicenseValidResponse IsLicenseValid(IsLicenseValidRequest request)
        {
            if (request.throwError)
                throw new FaultException<DataServiceFault>(new DataServiceFault { Message = InvalidLicense }, InvalidLicense);
            return new IsLicenseValidResponse { IsLicenseValidResult = false };
        }

        public GetPendingTasksResponse GetPendingTasks(GetPendingTasksRequest request)
        {
            IEnumerable<TaskDTO> tasks = request.taskTypeId == TaskTypes.DeleteBarData ? Read<TaskDeleteBarDataDTO[]>("bardeletes")
                                       : request.taskTypeId == TaskTypes.ArtifactUpdate ? Read<TaskArtifactUpdateDTO[]>("artifacts") : null;
            var after = request.lastRanTask?.EffectiveDateUTC ?? DateTime.MinValue;
            var pending = (tasks ?? new TaskDTO[0]).Where(t => t.EffectiveDateUTC > after).ToArray();
            pending.ToList().ForEach(t => t.TaskTypeId = request.taskTypeId);
            return new GetPendingTasksResponse { GetPendingTasksResult = pending };
        }

        public SubmitLicenseAgreementInfoResponse SubmitLicenseAgreementInfo(SubmitLicenseAgreementInfoRequest request)
        {
            return new SubmitLicenseAgreementInfoResponse { SubmitLicenseAgreementInfoResult = new LicenseAgreementInfo { IsValid = false } };
        }

        public BarsResult GetBars(string clientId, string password, long symbolId, BarDuration duration, DateTime start, DateTime end)
        {
            return new BarsResult
            {
                Bars = StoredBars(symbolId, duration).Where(b => b.StartTime >= start && b.StartTime <= end).OrderBy(b => b.StartTime).ToArray(),
                Earnings = Read<EarningsItem[]>($"earnings/{symbolId}")?.Where(e => e.ReportDate >= start && e.ReportDate <= end).ToArray(),
                OptionData = Read<MarketOptionDataItem>($"options/{symbolId}")
            };
        }

        public EdgeBarsResult GetEdgeBars(string clientId, string password, long symbolId, BarDuration duration)
        {
            var bars = StoredBars(symbolId, duration).OrderBy(b => b.StartTime).ToArray();
            var primary = StoredBars(symbolId, BarHelper.GetPrimaryDuration(duration));
            return new EdgeBarsResult
            {
                Oldest = bars.FirstOrDefault()?.StartTime ?? DateTime.MinValue,
                Newest = bars.LastOrDefault()?.StartTime ?? DateTime.MinValue,
                PrimaryDurationNewest = primary.Select(b => b.StartTime).DefaultIfEmpty().Max(),
                RecentBars = bars.Skip(bars.Length - 1).ToArray(),
                RecentOptionData = Read<MarketOptionDataItem>($"options/{symbolId}")
            };
        }

        public COTItem[] GetCOTData(string clientId, string password, long symbolId, DateTime start, DateTime end)
        {
            return Read<COTItem[]>($"cot/{symbolId}")?.Where(c => c.Date >= start && c.Date <= end).ToArray();
        }

        public float[] GetSeasonalData(string clientId, string password, long symbolId, BarDuration duration, int resultYear, int lookbackYears)
        {
            return Read<float[]>($"seasonal/{symbolId}_{duration}");
        }

        public IVTrendItem[] GetIVTrendData(string clientId, string password, long symbolId) => Read<IVTrendItem[]>($"ivtrend/{symbolId}");

        public SeasonalityData GetSeasonalityData(string clientId, string password, long symbolId) => Read<SeasonalityData>($"seasonality/{symbolId}");

        public Dictionary<long, float[][]> GetIntelliscanData(string clientId, string password, long[] symbolIds, string[] indicators, string[] childIndicators)
        {
            var result = new Dictionary<long, float[][]>();
            foreach (var symbolId in symbolIds)
            {
                var stored = Read<Dictionary<string, float[]>>($"intelliscan/{symbolId}");
                if (stored != null)
                    result[symbolId] = indicators.Concat(childIndicators ?? new string[0]).Select(a => stored.TryGetValue(a, out var v) ? v : null).ToArray();
            }
            return result;
        }

        public SymbolCorrelationData[] GetCorrelations(string clientId, string password, long[] symbolIds)
        {
            return symbolIds.SelectMany(id => Read<SymbolCorrelationData[]>($"correlations/{id}") ?? new SymbolCorrelationData[0]).ToArray();
        }

        public SymbolCorrelationData[] FindMarketCorrelations(string clientId, string password, long symbolId) => Read<SymbolCorrelationData[]>($"correlations/{symbolId}");

        public SymbolCorrelationData[] FindMarketPeriodCorrelations(string clientId, string password, int symbolId, int period)
        {
            return Read<SymbolCorrelationData[]>($"correlations/{symbolId}")?.Where(c => c.Days == period).ToArray();
        }

        public float[] GetWilliamsSeasonalData(string clientId, string password, long symbolId, BarDuration duration, int lookbackYears, DateTime start, DateTime end, DateTime[] futureDates, int lookBack, bool useDetrend) => Read<float[]>($"williamsseasonal/{symbolId}_{duration}");
        public Dictionary<int, ContinuousContractTransitionDateData[]> GetAllContinuousContractTransitionDates(string clientId, string password) => Read<Dictionary<int, ContinuousContractTransitionDateData[]>>("transitiondates") ?? new Dictionary<int, ContinuousContractTransitionDateData[]>();
        public BullBearData GetBullBearGaugeData(string clientId, string password, int symbolId, CorrelationPeriod period, BullBearCriteria criteria) => Read<BullBearData>($"bullbear/{symbolId}");
        public OptionsStrategyData GetOptionsStrategyData(string clientId, string password, int symbolId, int emaPeriods, int rocPeriods) => Read<OptionsStrategyData>($"optionsstrategy/{symbolId}");
        public SmartMoneyFinderData GetSmartMoneyFinderData(string clientId, string password, int symbolId, CorrelationPeriod period, int bullBearThreshold, int aiCoreThreshold) => Read<SmartMoneyFinderData>($"smartmoney/{symbolId}");

        public int[] GetIntermarkets(string clientId, string password, long marketId, BarDuration duration) => Read<int[]>($"intermarkets/{marketId}_{duration}") ?? new int[0];
        public SymbolAvailabilityInfo GetSymbolAvailability(string clientId, string password, string query) => Read<SymbolAvailabilityInfo>($"symbolavailability/{Path.GetFileName(query)}");
        public CandlestickAccuracyInformationForMarket GetCandlestickPatternsAccuracyForMarket(string clientId, string password, int marketId) => Read<CandlestickAccuracyInformationForMarket>($"candlestickaccuracy/{marketId}");
        public OptionStrikePrices[] GetOptionStrikePrices(string clientId, string password, long[] symbolIds, DateTime start)
        {
            // The stored strikes of each symbol whose options have not expired at start.
            return symbolIds.Select(id => Read<OptionStrikePrices>($"strikeprices/{id}")).Where(s => s != null)
                .Select(s => { s.StrikePrices = s.StrikePrices.Where(x => x.ExpirationDate >= start).ToArray(); return s; }).ToArray();
        }

        // Nothing is stored for these; licences are never valid here.
        public MobileDeviceLicenseData GetMobileDeviceLicenseData(string clientId, string password) => null;
        public void UnregisterMobileDeviceLicense(string clientId, string password, string clientDeviceId) { }
        public void PublishStartPageFile(string clientId, string password, string content, bool runAnnouncementsReports) { }
        public void SaveErrorReport(string clientId, string password, string reportInfo) { }
        public bool SaveSLPLicense(string clientId, string password, ClientSLPLicenseDTO license) => false;
        public SalesforceReportDTO[] GetSalesforceReports(string clientId, string password) => new SalesforceReportDTO[0];
        public string[] GetSalesforceReportClients(string clientId, string password) => new string[0];
        public CandlestickAccuracyInformation GetCandlestickPatternsAccuracy(string clientId, string password) => null;
        public void RecordStockClubCandidateRequest(string clientId, string password, string market, string symbol) { }
        public void SubmitFeedback(string clientId, string password, ClientFeedbackType feedbackType, int rating, string details) { }
    }
}
