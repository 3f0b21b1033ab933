// Call proxies for ApplicationContext.StartupItems.
using BusinessServer;
using ModelView.Models;

namespace MarketView
{
    internal static class SharedHolder0422
    {
        internal static bool ContainsFileType(StartupItems items, DocumentFileType type) => items.Contains(type);
    }
}
