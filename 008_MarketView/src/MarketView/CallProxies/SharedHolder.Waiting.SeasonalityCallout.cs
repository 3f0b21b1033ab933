// Call proxies waiting for SeasonalityCallout (package B).
using System.Collections.Generic;

namespace MarketView
{
    internal static class SharedHolder045
    {
        internal static List<SeasonalityCallout> Invoke() => new List<SeasonalityCallout>();
    }
}
