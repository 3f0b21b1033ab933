using System.Collections.Generic;

namespace MarketView
{
    /// <summary>
    /// A chart's computed series by key (an indicator item's or indicator's abbreviation hash).
    /// </summary>
    internal sealed class KeyedCache<T> : Dictionary<long, T>
    {
    }
}
