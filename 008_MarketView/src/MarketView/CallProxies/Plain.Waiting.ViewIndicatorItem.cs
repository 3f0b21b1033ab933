// Call proxy that waits for ViewIndicatorItem (package A).
using System.Collections.Generic;

namespace MarketView
{
    internal static class Mizzen { internal static List<ModelView.Models.ViewIndicatorItem> Execute() => new List<ModelView.Models.ViewIndicatorItem>(); }
}
