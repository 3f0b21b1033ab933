// Call proxies: each method forwards to the one member its call sites imply.
using DataModel;
using Shared;

namespace MarketView
{
    internal static class Holder015
    {
        internal static GroupType Invoke(Group g) => g.GroupType;
    }
}
