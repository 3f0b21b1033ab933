// Call proxies to CategoryHelper.
using ModelView.Models;

namespace MarketView
{
    internal static class Holder80
    {
        internal static bool Invoke(string lookupKey) => CategoryHelper.IsLicensed(lookupKey);
    }
}
