// Call proxies to the licence events of Slps.
using System;

namespace MarketView
{
    internal static class SharedHolder022
    {
        internal static void Subscribe(EventHandler h) => Slps.License.LicenseChanged += h;
    }
}
