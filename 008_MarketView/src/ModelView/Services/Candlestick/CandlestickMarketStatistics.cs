/*
 * Loads candlestick pattern accuracy statistics for one market once, at construction, and then
 * serves them per pattern. The constructor blocks on a background run of Initialize through
 * ResilientInvoker. Initialize fetches the market's accuracy data and fills dictionaries of
 * accuracy ratios, totals and counts for the global and market sets, along with the years each set
 * covers. Afterwards the getters only read those dictionaries and return 0, null or "(-1)" for
 * patterns with no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MarketView;
using Shared.TODataService;
using Utility.Helpers;
using TaldaDex.Code;

namespace ModelView.Services.Candlestick;

public class CandlestickMarketStatistics
{
    #region Instance variables

    private readonly int _marketId;
    /// <summary>
    /// Kept after loading so GetPatternMarketAccuracyStr can look up a pattern's TotalCount in the
    /// market data list.
    /// </summary>
    private CandlestickAccuracyInformationForMarket _marketAccuracyInfo;

    // Patterns and the market accuracy percentages (this market only).
    private Dictionary<CandlestickPatternType, float> _patternMarketAccuracyPercentages;

    // Patterns and the global accuracy percentages (all markets combined).
    private Dictionary<CandlestickPatternType, float> _patternGlobalAccuracyPercentages;

    // Counts of how many candlesticks exist for each type per market.
    private Dictionary<CandlestickPatternType, int> _patternMarketCounts;

    /// <summary>
    /// Global span in years, derived from trading days; for example, 504 trading days / 252 = 2.0.
    /// </summary>
    private float _globalTotalYearsAnalyzed;
    /// <summary>
    /// Market span in years, derived from calendar days between FromDate and ToDate; for example,
    /// 730.485 / 365.2425 = 2.0.
    /// </summary>
    private float _marketTotalYearsAnalyzed;

    private const float TradingDaysPerYear = 252f;
    private const float DaysPerYear = 365.2425f;

    /// <summary>
    /// Created with the object, so it is never null. It is filled from each item's
    /// PatternTotalCount, and only by Initialize.
    /// </summary>
    private readonly Dictionary<CandlestickPatternType, int> _patternGlobalTotalPatternsAnalyzed = [];
    private readonly Dictionary<CandlestickPatternType, int> _patternMarketTotalPatternsAnalyzed = [];

    #endregion

    public CandlestickMarketStatistics(int marketId)
    {
        _marketId = marketId;
        // The result is discarded, but the call still blocks the constructor until loading
        // finishes or gives up.
        _ = EnsureInitialized();
    }

    #region Public properties and methods

    public bool MarketStatisticsAvailable
    {
        get
        {
            var totals = _patternMarketTotalPatternsAnalyzed;
            if (totals == null)
            {
                return false;
            }

            // True once Initialize has recorded at least one market pattern total; stays false
            // when loading failed or returned no market data.
            return totals.Keys.IsAny();
        }
    }

    private float GlobalTotalYearsAnalyzed
    {
        get => _globalTotalYearsAnalyzed;
        set => _globalTotalYearsAnalyzed = value;
    }

    public string GlobalTotalYearsAnalyzedStr => FormatNumberOfYears(GlobalTotalYearsAnalyzed);

    private string FormatNumberOfYears(float years)
    {
        // Values below 100 keep one decimal (12.345 gives "12.3"). Larger values are truncated by
        // the int cast before N0 formatting (1234.9 gives "1,234", with culture-specific
        // grouping).
        return years < 100.0f ? $"{years:N1}" : $"{(int)years:N0}";
    }

    private float MarketTotalYearsAnalyzed
    {
        get => _marketTotalYearsAnalyzed;
        set => _marketTotalYearsAnalyzed = value;
    }

    public string MarketTotalYearsAnalyzedStr => FormatNumberOfYears(MarketTotalYearsAnalyzed);

    public int GetGlobalTotalPatternsAnalyzed(CandlestickPatternType patternType)
    {
        // An unknown pattern gives 0, so callers cannot tell "not loaded" apart from "none
        // analysed".
        return _patternGlobalTotalPatternsAnalyzed != null
                && _patternGlobalTotalPatternsAnalyzed.ContainsKey(patternType)
            ? _patternGlobalTotalPatternsAnalyzed[patternType]
            : 0;
    }

    public int GetMarketTotalPatternsAnalyzed(CandlestickPatternType patternType)
    {
        return _patternMarketTotalPatternsAnalyzed != null
                && _patternMarketTotalPatternsAnalyzed.ContainsKey(patternType)
            ? _patternMarketTotalPatternsAnalyzed[patternType]
            : 0;
    }

    private async Task<bool> EnsureInitializedAsync()
    {
        var invoker = new ResilientInvoker();
        // Nothing here can ask the user whether to retry, so a failed load gives up at once and
        // the statistics stay empty, rather than the invoker waiting forever for an answer.
        invoker.OnFaulted += (_, _) => invoker.CompleteFaultWait(false);
        // Runs Initialize under the invoker with a progress description and a failure message; the
        // returned bool is the invoker's outcome.
        return await invoker.ExecuteActionAsync(
            string.Format("Loading candlestick statistics for market {0}", _marketId),
            Initialize,
            null,
            "Candlestick statistics could not be loaded.");
    }

    private void UpdateAccuracyAndCount(float yearsAnalyzed, CandlestickAccuracyTestDTO accuracyInfo,
        Dictionary<CandlestickPatternType, float> accuracies, Dictionary<CandlestickPatternType, int> totals,
        Dictionary<CandlestickPatternType, int> counts)
    {
        // With no items, the dictionaries stay empty for this set.
        if (accuracyInfo.Data.IsNone())
        {
            return;
        }

        accuracyInfo.Data.ForEach(item =>
        {
            var totalCount = item.TotalCount;
            var correctCount = item.CorrectIndicationCount;
            var patternType = (CandlestickPatternType)item.PatternType;

            // Count totals whether used to calculate accuracy or not.
            totals.Add(patternType, item.PatternTotalCount);
            // Counts receive the correct-indication count, not the total; the global pass passes
            // null and skips this.
            counts?.Add(patternType, correctCount);

            if (totalCount > 0)
            {
                // The accuracy is a ratio from 0 to 1, not a percentage; for example, 30 correct
                // of 40 gives 0.75. Patterns with a zero total get a total and count but no
                // accuracy.
                var accuracy = (float)correctCount / totalCount;
                accuracies.Add(patternType, accuracy);
            }
        });
    }

    public string GetPatternMarketAccuracyStr(CandlestickPatternType patternType)
    {
        if (!_patternMarketAccuracyPercentages.ContainsKey(patternType))
        {
            // Returned for any pattern with no market accuracy, including those whose TotalCount
            // was 0.
            return "(-1)";
        }

        var accuracy = _patternMarketAccuracyPercentages[patternType];
        // Count becomes null when there is no market data or no item matches the pattern.
        var count = _marketAccuracyInfo.Data?.Data
            .FirstOrDefault(it => it.PatternType == (short)patternType)?.TotalCount;

        return ConstructAccuracyStr(accuracy, count);
    }

    private string ConstructAccuracyStr(float accuracy, int? count)
    {
        // ValueTuple formatting; for example, (0.75, 40) becomes "(0.75, 40)", and a null count
        // leaves the second slot empty.
        return (accuracy, count).ToString();
    }

    public (float? Accuracy, int? Count) GetMarketAccuracyAndCountForPattern(CandlestickPatternType patternType)
    {
        // Both dictionaries must hold the pattern, so a pattern with a zero total returns (null,
        // null) even though it has a count.
        if (_patternMarketAccuracyPercentages.ContainsKey(patternType) &&
            _patternMarketCounts.ContainsKey(patternType))
        {
            return (_patternMarketAccuracyPercentages[patternType], _patternMarketCounts[patternType]);
        }

        return (null, null);
    }

    /// <summary>
    /// The pattern's accuracy and count on this market; false when the market has none.
    /// </summary>
    public bool TryGetStatisticsByPattern(CandlestickPatternType patternType, out float? accuracy, out int? count)
    {
        (accuracy, count) = GetMarketAccuracyAndCountForPattern(patternType);
        // Accuracy and count are either both set or both null, so checking accuracy alone is
        // enough.
        return accuracy.HasValue;
    }

    /// <summary>
    /// This method is static and uses no instance state; the grading itself is done by
    /// CandlestickPatterns.
    /// </summary>
    public static Shared.CandlestickPatternConfidenceLevel GetConfidenceLevel(float? accuracy, int? count) =>
        CandlestickPatterns.GetPatternAccuracyLevel(accuracy, count);

    #endregion

    #region Private methods and functions

    private bool EnsureInitialized()
    {
        if (_patternMarketAccuracyPercentages == null || _patternGlobalAccuracyPercentages == null)
        {
            // Blocks the caller until the load completes. Task.Run keeps the async work off the
            // caller's synchronization context while .Result waits on it.
            return Task.Run(() => InitializeAsync()).Result;
        }

        return true;
    }

    private Task<bool> InitializeAsync()
    {
        return EnsureInitializedAsync();
    }

    private void Initialize()
    {
        // If the patterns have loaded, don't do them again.
        if (_patternMarketAccuracyPercentages != null)
        {
            return;
        }

        // Initialize the dictionaries with all the patterns.
        _patternMarketAccuracyPercentages = new Dictionary<CandlestickPatternType, float>();
        _patternGlobalAccuracyPercentages = new Dictionary<CandlestickPatternType, float>();
        _patternMarketCounts = new Dictionary<CandlestickPatternType, int>();
        _marketAccuracyInfo = BusinessServer.BusinessMgr.Instance.GetCandlestickPatternsAccuracyForMarket(_marketId);

        if (_marketAccuracyInfo == null)
        {
            return;
        }

        // Global accuracy.
        // Calculate and save information relating to global statistics.
        if (_marketAccuracyInfo.GlobalData != null)
        {
            var tradingDays = _marketAccuracyInfo.GlobalData.TradingDaysAnalyzed;
            if (tradingDays.HasValue)
            {
                // The global set is only loaded when TradingDaysAnalyzed is present; otherwise its
                // years stay 0 and its dictionaries stay empty.
                var y = tradingDays.Value / TradingDaysPerYear;
                GlobalTotalYearsAnalyzed = y;

                UpdateAccuracyAndCount(y, _marketAccuracyInfo.GlobalData, _patternGlobalAccuracyPercentages,
                    _patternGlobalTotalPatternsAnalyzed, null);
            }
        }

        // Market-specific accuracy.
        // Calculate and save information relating to market-specific statistics.
        if (_marketAccuracyInfo.Data != null)
        {
            var fromDate = _marketAccuracyInfo.Data.FromDate;
            var toDate = _marketAccuracyInfo.Data.ToDate;
            if (fromDate.HasValue && toDate.HasValue)
            {
                // The market set requires both dates; TotalDays includes fractional days.
                var years = (float)(toDate.Value - fromDate.Value).TotalDays / DaysPerYear;
                MarketTotalYearsAnalyzed = years;
                UpdateAccuracyAndCount(years, _marketAccuracyInfo.Data, _patternMarketAccuracyPercentages,
                    _patternMarketTotalPatternsAnalyzed, _patternMarketCounts);
            }
        }
    }

    #endregion
}
