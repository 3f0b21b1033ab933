// Call proxies for the first and last years of a SeasonalityData set; only IntermarketLoader calls them.
using Shared.TODataService;

namespace MarketView
{
    internal static class Holder0492
    {
        internal static int Call(SeasonalityData d) => d.StartYear;
    }

    // Last year of the seasonality data set.
    internal static class SingletonHolder0223 { internal static int Call(SeasonalityData data) => data.EndYear; }
}
