// Call proxies waiting for the first year of SeasonalityData (data contract, package B).
using Shared.TODataService;

namespace MarketView
{
    internal static class Holder0492
    {
        internal static int Call(SeasonalityData d) => d.StartYear;
    }
}
