// Call proxy for lists of ViewIndicatorItem.
using System.Collections.Generic;

namespace MarketView
{
    internal static class Mizzen { internal static List<ModelView.Models.ViewIndicatorItem> Execute() => new List<ModelView.Models.ViewIndicatorItem>(); }
}
