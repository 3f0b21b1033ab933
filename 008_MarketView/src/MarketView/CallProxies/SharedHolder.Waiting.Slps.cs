// Call proxies waiting for the Slps project reference (licence events).
using System;

namespace MarketView
{
    internal static class SharedHolder022
    {
        internal static void Subscribe(EventHandler h) => Slps.License.LicenseChanged += h;
    }
}
