// Call proxy that waits for PricePoint (package B).
using System.Collections.Generic;

namespace MarketView
{
    internal static class BestPointsListFactory { internal static List<PricePoint> Invoke() => new List<PricePoint>(); }
}
