using System.Collections.Generic;

namespace MarketView
{
    /// <summary>
    /// Supplies the items a symbol search runs over (markets, portfolio symbols or open views).
    /// </summary>
    internal delegate IEnumerable<object> ObjectSequenceProvider();
}
