// Call proxies: each method forwards to the one member its call sites imply.
using BusinessServer;
using DataModel;

namespace MarketView
{
    internal static class InstanceHolder115
    {
        internal static INonVolatileSchemaManager Invoke() => DataMgr.Instance.NonVolatileData;
        internal static INonVolatileSchemaManager c70d591113923c0909dd60fc40278639d() => DataMgr.Instance.NonVolatileData;
    }
}
