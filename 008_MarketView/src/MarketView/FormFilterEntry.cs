using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// One indicator item as an entry of a view's settings form; a hidden entry is listed but not
    /// shown.
    /// </summary>
    internal sealed class FormFilterEntry : ObservableViewModel
    {
        public string Name { get; set; }

        public ViewIndicator Indicator { get; set; }

        public ViewIndicatorItem IndicatorItem { get; set; }

        public bool HiddenEntry { get; set; }
    }
}
