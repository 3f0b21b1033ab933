// Call proxies SingletonHolderNNNN whose target member is not yet in the lower parts (out of the
// build until it is; see ModelView.csproj).
using System.Collections.Generic;
using BusinessServer;
using Shared;
using Shared.TODataService;

namespace MarketView
{
    // Last year of the seasonality data set (IntermarketLoader): SeasonalityData has no EndYear yet.
    internal static class SingletonHolder0223 { internal static int Call(SeasonalityData data) => data.EndYear; }

    // Bar durations the data provider offers (ViewManager2): DataMgr has no such member yet.
    internal static class SingletonHolder112 { internal static List<BarDuration> Invoke(DataMgr manager, bool isIntraDay) => manager.GetBarDurations(isIntraDay); }
}
