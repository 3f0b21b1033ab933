using System;
using System.Collections.Generic;
using System.ServiceModel;
using DataModel;
using Shared;

namespace Shared.TODataService
{
    // The data service's contract: the operations that the client code calls. Every operation
    // takes the subscriber's credentials; SaveErrorReport also goes without them.
    [ServiceContract]
    public interface ITODataService
    {
        [OperationContract] CheckProductVersionResponse CheckProductVersion(CheckProductVersionRequest request);
        [OperationContract] GetExchangeSchedulesResponse GetExchangeSchedules(GetExchangeSchedulesRequest request);
        [OperationContract] GetCurrencyExchangesResponse GetCurrencyExchanges(GetCurrencyExchangesRequest request);
        [OperationContract] GetUserDataListResponse GetUserDataList(GetUserDataListRequest request);
        [OperationContract] RemoveUserDataResponse RemoveUserData(RemoveUserDataRequest request);
        [OperationContract] UploadUserDataResponse UploadUserData(UploadUserDataRequest request);
        [OperationContract, FaultContract(typeof(DataServiceFault))] IsLicenseValidResponse IsLicenseValid(IsLicenseValidRequest request);
        [OperationContract] GetPendingTasksResponse GetPendingTasks(GetPendingTasksRequest request);
        [OperationContract] SubmitLicenseAgreementInfoResponse SubmitLicenseAgreementInfo(SubmitLicenseAgreementInfoRequest request);

        [OperationContract] BarsResult GetBars(string clientId, string password, long symbolId, BarDuration duration, DateTime start, DateTime end);
        [OperationContract] EdgeBarsResult GetEdgeBars(string clientId, string password, long symbolId, BarDuration duration);
        [OperationContract] COTItem[] GetCOTData(string clientId, string password, long symbolId, DateTime start, DateTime end);
        [OperationContract] float[] GetSeasonalData(string clientId, string password, long symbolId, BarDuration duration, int resultYear, int lookbackYears);
        [OperationContract] float[] GetWilliamsSeasonalData(string clientId, string password, long symbolId, BarDuration duration, int lookbackYears, DateTime start, DateTime end, DateTime[] futureDates, int lookBack, bool useDetrend);
        [OperationContract] IVTrendItem[] GetIVTrendData(string clientId, string password, long symbolId);
        [OperationContract] SeasonalityData GetSeasonalityData(string clientId, string password, long symbolId);
        [OperationContract] Dictionary<long, float[][]> GetIntelliscanData(string clientId, string password, long[] symbolIds, string[] indicators, string[] childIndicators);
        [OperationContract] int[] GetIntermarkets(string clientId, string password, long marketId, BarDuration duration);
        [OperationContract] MobileDeviceLicenseData GetMobileDeviceLicenseData(string clientId, string password);
        [OperationContract] void UnregisterMobileDeviceLicense(string clientId, string password, string clientDeviceId);
        [OperationContract] Dictionary<int, ContinuousContractTransitionDateData[]> GetAllContinuousContractTransitionDates(string clientId, string password);
        [OperationContract] void PublishStartPageFile(string clientId, string password, string content, bool runAnnouncementsReports);
        [OperationContract] OptionStrikePrices[] GetOptionStrikePrices(string clientId, string password, long[] symbolIds, DateTime start);
        [OperationContract] void SaveErrorReport(string clientId, string password, string reportInfo);
        [OperationContract] bool SaveSLPLicense(string clientId, string password, ClientSLPLicenseDTO license);
        [OperationContract] SymbolCorrelationData[] GetCorrelations(string clientId, string password, long[] symbolIds);
        [OperationContract] SymbolCorrelationData[] FindMarketCorrelations(string clientId, string password, long symbolId);
        [OperationContract] SymbolCorrelationData[] FindMarketPeriodCorrelations(string clientId, string password, int symbolId, int period);
        [OperationContract] BullBearData GetBullBearGaugeData(string clientId, string password, int symbolId, CorrelationPeriod period, BullBearCriteria criteria);
        [OperationContract] OptionsStrategyData GetOptionsStrategyData(string clientId, string password, int symbolId, int emaPeriods, int rocPeriods);
        [OperationContract] SmartMoneyFinderData GetSmartMoneyFinderData(string clientId, string password, int symbolId, CorrelationPeriod period, int bullBearThreshold, int aiCoreThreshold);
        [OperationContract] SalesforceReportDTO[] GetSalesforceReports(string clientId, string password);
        [OperationContract] string[] GetSalesforceReportClients(string clientId, string password);
        [OperationContract] SymbolAvailabilityInfo GetSymbolAvailability(string clientId, string password, string query);
        [OperationContract] CandlestickAccuracyInformation GetCandlestickPatternsAccuracy(string clientId, string password);
        [OperationContract] CandlestickAccuracyInformationForMarket GetCandlestickPatternsAccuracyForMarket(string clientId, string password, int marketId);
        [OperationContract] void RecordStockClubCandidateRequest(string clientId, string password, string market, string symbol);
        [OperationContract] void SubmitFeedback(string clientId, string password, ClientFeedbackType feedbackType, int rating, string details);
    }
}
