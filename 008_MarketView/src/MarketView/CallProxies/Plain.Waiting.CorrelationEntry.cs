// Call proxy that waits for CorrelationEntry (package B).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MarketView
{
    internal static class AsyncMethodBuilderFactory { internal static AsyncTaskMethodBuilder<List<CorrelationEntry>> Invoke() => AsyncTaskMethodBuilder<List<CorrelationEntry>>.Create(); }
}
