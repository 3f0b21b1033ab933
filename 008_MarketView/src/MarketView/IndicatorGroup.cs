using System.Collections.Generic;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// One indicator of a view's settings form, with the entries of its items that the form lists.
    /// </summary>
    internal sealed class IndicatorGroup : ObservableViewModel
    {
        public string Name { get; set; }

        public ViewIndicator Indicator { get; set; }

        public List<FormFilterEntry> Items { get; set; } = new List<FormFilterEntry>();
    }
}
