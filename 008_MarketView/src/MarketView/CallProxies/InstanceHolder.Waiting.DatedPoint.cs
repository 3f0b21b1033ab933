// Call proxies waiting for DatedPoint (package B).
using System.Collections.Generic;

namespace MarketView
{
    internal static class InstanceHolder1122
    {
        internal static List<DatedPoint> Invoke() => new List<DatedPoint>();
    }
}
