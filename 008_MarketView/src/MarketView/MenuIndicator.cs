using System.Collections.Generic;

namespace MarketView
{
    /// <summary>
    /// An entry of a view's indicator menu: an indicator or one of its items, by its menu name, with
    /// the entries of its items when it has several.
    /// </summary>
    internal sealed class MenuIndicator
    {
        public string Name { get; set; }

        public IChartIndicator Indicator { get; set; }

        public List<MenuIndicator> MenuIndicatorItems { get; set; }

        public override string ToString() => Name;
    }
}
