using System;
using System.Runtime.Serialization;
using System.ServiceModel;

// The data service's messages and data contracts, as the client code uses them. Plain classes:
// the data contract serializer takes their public properties.
namespace Shared.TODataService
{
    public enum UserDataTypes { None, MobilePortfolio, PersonalIntelliScanFile, FirmwideIntelliScanFile, SubscriptionIntelliScanFile, Budgets, Cardholder, Quotes }

    public enum TaskTypes { None, DeleteBarData, ArtifactUpdate }

    public enum ClientFeedbackType { }

    public enum CorrelationPeriod { Aggregate, OneYear }

    public enum BullBearCriteria { None, PMALong, TripleCrossLong }

    public enum OptionsStrategy { None, LongCall, AllCallsExit, IronBfly, IronCondor, MyNakedStrangle, NakedCall, NakedPut, Straddle, Strangle, CoveredCall, CoveredCallExit }

    public class DataServiceFault
    {
        public string Message { get; set; }
    }

    public class PBarData
    {
        public DateTime StartTime { get; set; }
        public float Open { get; set; }
        public float High { get; set; }
        public float Low { get; set; }
        public float Close { get; set; }
        public float Volume { get; set; }
        public float OpenInterest { get; set; }
        public float? PHigh { get; set; }
        public float? PLow { get; set; }
        public float? PTypical { get; set; }
        public float? PStrength { get; set; }
        public float? PTypical2 { get; set; }
        public float? PTypical3 { get; set; }
        public float? PRelativeStrength { get; set; }
    }

    public class EarningsItem
    {
        public int SymbolId { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime? PeriodEndDate { get; set; }
        public float? Estimate { get; set; }
        public float? EPS { get; set; }
        public float? LastYearEPS { get; set; }
        public int? LateLastFlag { get; set; }
        public string SourceFlag { get; set; }
        public string TimeOfDayCode { get; set; }
        public float? AIEarningIndex { get; set; }
    }

    public class BarsResult
    {
        public PBarData[] Bars { get; set; }
        public EarningsItem[] Earnings { get; set; }
        public MarketOptionDataItem OptionData { get; set; }
    }

    public class EdgeBarsResult
    {
        public DateTime Oldest { get; set; }
        public DateTime Newest { get; set; }
        public DateTime PrimaryDurationNewest { get; set; }
        public PBarData[] RecentBars { get; set; }
        public EarningsItem[] RecentEarnings { get; set; }
        public MarketOptionDataItem RecentOptionData { get; set; }
    }

    public class COTItem
    {
        public DateTime Date { get; set; }
        public float Commercial { get; set; }
        public float Large { get; set; }
        public float Small { get; set; }
    }

    public class IVTrendItem
    {
        public DateTime Date { get; set; }
        public float D1 { get; set; }
        public float D2 { get; set; }
        public float D3 { get; set; }
        public float D4 { get; set; }
        public float D5 { get; set; }
        public float M { get; set; }
    }

    public class SeasonalityData
    {
        public SeasonalityDataItem[] Items { get; set; }
    }

    public class SeasonalityDataItem
    {
        public int Month { get; set; }
        public int Day { get; set; }
        public DateTime Date { get; set; }
        public float AvgReturn { get; set; }
        public float BuyAvgRank { get; set; }
        public float SellAvgRank { get; set; }
    }

    public class SymbolCorrelationData
    {
        public int SymbolId1 { get; set; }
        public int SymbolId2 { get; set; }
        public float Close1 { get; set; }
        public float Close2 { get; set; }
        public int Days { get; set; }
        public int Duration { get; set; }
        public float Correlation25 { get; set; }
        public double Average { get; set; }
    }

    public class BullBearData
    {
        public BullBearHistoryItem[] History { get; set; }
    }

    public class BullBearHistoryItem
    {
        public DateTime Date { get; set; }
        public BullBearCorrelatedSymbolItem[] CorrelatedMarketValues { get; set; }
    }

    public class BullBearCorrelatedSymbolItem
    {
        public long SymbolId { get; set; }
        public float Correlation { get; set; }
        public float Value { get; set; }
    }

    public class SmartMoneyFinderData
    {
        public SmartMoneyFinderItem[] Values { get; set; }
    }

    public class SmartMoneyFinderItem
    {
        public DateTime Date { get; set; }
        public SmartMoneyFinderCorrelatedItem[] CorrelatedMarketValues { get; set; }
    }

    public class SmartMoneyFinderCorrelatedItem
    {
        public float PriceDiversion { get; set; }
    }

    public class OptionsStrategyData
    {
        public float[] PutCalVHistory { get; set; }
        public float[] PutCalOIHistory { get; set; }
        public float[] IVPctHistory { get; set; }
        public float[] IVRankHistory { get; set; }
        public float[] ATRRocHistory { get; set; }
        public float[] SnrEmaHistory { get; set; }
        public float[] VomoEmaHistory { get; set; }
        public int[] IndexHistory { get; set; }
        public OptionsStrategy[] OptionsStrategyHistory { get; set; }
    }

    public class SymbolAvailabilityInfo
    {
        public string MainSymbol { get; set; }
        /// <summary>The kind of product the symbol belongs to, as the service names it.</summary>
        public string ProductType { get; set; }
        /// <summary>Whether the symbol's availability is the same as when it became available.</summary>
        public bool SamePerWhenAvailable { get; set; }
        /// <summary>Since when all markets of the symbol are available (UTC), if known.</summary>
        public DateTime? UTCAllMarketsAvailableDate { get; set; }
        /// <summary>When the data of all markets of the symbol was last refreshed (UTC), if it is outdated.</summary>
        public DateTime? UTCAllMarketsRefreshTime { get; set; }
    }

    public class SalesforceReportDTO { }

    public class CandlestickAccuracyInformation { }

    public class CandlestickAccuracyInformationForMarket
    {
        public CandlestickAccuracyTestDTO GlobalData { get; set; }
        public CandlestickAccuracyTestDTO Data { get; set; }
    }

    public class CandlestickAccuracyTestDTO
    {
        public int? TradingDaysAnalyzed { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public CandlestickAccuracyItemDTO[] Data { get; set; }
    }

    public class CandlestickAccuracyItemDTO
    {
        public short PatternType { get; set; }
        public int TotalCount { get; set; }
        public int CorrectIndicationCount { get; set; }
        public int PatternTotalCount { get; set; }
    }

    public class ClientSLPLicenseDTO { }

    public class ProductVersionInfo
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string UpgradeVersion { get; set; }
        public bool ForceUpdate { get; set; }
        public string InstallerName { get; set; }
        public string UpdateMessage { get; set; }
    }

    public class ExchangeScheduleItem
    {
        public long ExchangeId { get; set; }
        public TimeSpan? DataPullTimeUTC { get; set; }
        public TimeSpan? DataPullTime2UTC { get; set; }
        public DateTime? LastPullDateTimeUTC { get; set; }
    }

    public class CurrencyExchangeItem
    {
        public int Id { get; set; }
        public int MarketId { get; set; }
        public string Name { get; set; }
        public float ConversionValue { get; set; }
    }

    public class UserDataItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public UserDataTypes DataType { get; set; }
        public DateTime LastModified { get; set; }
        public string XmlData { get; set; }
    }

    public class LicenseAgreementInfo
    {
        public string CurrentVersion { get; set; }
        public bool? IsValid { get; set; }
        public string URL { get; set; }
    }

    [KnownType(typeof(TaskDeleteBarDataDTO)), KnownType(typeof(TaskArtifactUpdateDTO))]
    public class TaskDTO
    {
        public DateTime EffectiveDateUTC { get; set; }
        public TaskTypes TaskTypeId { get; set; }
    }

    public class TaskDeleteBarDataDTO : TaskDTO
    {
        public int[] SymbolIds { get; set; }
    }

    public class TaskArtifactUpdateDTO : TaskDTO
    {
        public string Location { get; set; }
        public string FileName { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public DateTime FileModifiedDate { get; set; }
    }

    // Requests carry the subscriber's credentials first.
    [MessageContract(IsWrapped = true)]
    public class CredentialsRequest
    {
        [MessageBodyMember(Order = 0)] public string clientId;
        [MessageBodyMember(Order = 1)] public string password;
    }

    [MessageContract(WrapperName = "CheckProductVersion", IsWrapped = true)]
    public class CheckProductVersionRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public string productName;
        [MessageBodyMember(Order = 3)] public string productVersion;
    }

    [MessageContract(WrapperName = "CheckProductVersionResponse", IsWrapped = true)]
    public class CheckProductVersionResponse
    {
        [MessageBodyMember] public ProductVersionInfo CheckProductVersionResult;
    }

    [MessageContract(WrapperName = "GetExchangeSchedules", IsWrapped = true)]
    public class GetExchangeSchedulesRequest : CredentialsRequest { }

    [MessageContract(WrapperName = "GetExchangeSchedulesResponse", IsWrapped = true)]
    public class GetExchangeSchedulesResponse
    {
        [MessageBodyMember] public ExchangeScheduleItem[] GetExchangeSchedulesResult;
    }

    [MessageContract(WrapperName = "GetCurrencyExchanges", IsWrapped = true)]
    public class GetCurrencyExchangesRequest : CredentialsRequest { }

    [MessageContract(WrapperName = "GetCurrencyExchangesResponse", IsWrapped = true)]
    public class GetCurrencyExchangesResponse
    {
        [MessageBodyMember] public CurrencyExchangeItem[] GetCurrencyExchangesResult;
    }

    [MessageContract(WrapperName = "GetUserDataList", IsWrapped = true)]
    public class GetUserDataListRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public UserDataTypes userDataType;
        [MessageBodyMember(Order = 3)] public bool suppressXml;
    }

    [MessageContract(WrapperName = "GetUserDataListResponse", IsWrapped = true)]
    public class GetUserDataListResponse
    {
        [MessageBodyMember] public UserDataItem[] GetUserDataListResult;
    }

    [MessageContract(WrapperName = "RemoveUserData", IsWrapped = true)]
    public class RemoveUserDataRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public int userDataId;
    }

    [MessageContract(WrapperName = "RemoveUserDataResponse", IsWrapped = true)]
    public class RemoveUserDataResponse { }

    [MessageContract(WrapperName = "UploadUserData", IsWrapped = true)]
    public class UploadUserDataRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public string name;
        [MessageBodyMember(Order = 3)] public UserDataTypes dataType;
        [MessageBodyMember(Order = 4)] public int dataItemCount;
        [MessageBodyMember(Order = 5)] public string xmlData;
    }

    [MessageContract(WrapperName = "UploadUserDataResponse", IsWrapped = true)]
    public class UploadUserDataResponse { }

    [MessageContract(WrapperName = "IsLicenseValid", IsWrapped = true)]
    public class IsLicenseValidRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public bool throwError;
    }

    [MessageContract(WrapperName = "IsLicenseValidResponse", IsWrapped = true)]
    public class IsLicenseValidResponse
    {
        [MessageBodyMember] public bool IsLicenseValidResult;
    }

    [MessageContract(WrapperName = "GetPendingTasks", IsWrapped = true)]
    public class GetPendingTasksRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public TaskDTO lastRanTask;
        [MessageBodyMember(Order = 3)] public TaskTypes taskTypeId;
    }

    [MessageContract(WrapperName = "GetPendingTasksResponse", IsWrapped = true)]
    public class GetPendingTasksResponse
    {
        [MessageBodyMember] public TaskDTO[] GetPendingTasksResult;
    }

    [MessageContract(WrapperName = "SubmitLicenseAgreementInfo", IsWrapped = true)]
    public class SubmitLicenseAgreementInfoRequest : CredentialsRequest
    {
        [MessageBodyMember(Order = 2)] public string clientDate;
        [MessageBodyMember(Order = 3)] public string licenseVersion;
    }

    [MessageContract(WrapperName = "SubmitLicenseAgreementInfoResponse", IsWrapped = true)]
    public class SubmitLicenseAgreementInfoResponse
    {
        [MessageBodyMember] public LicenseAgreementInfo SubmitLicenseAgreementInfoResult;
    }
}
