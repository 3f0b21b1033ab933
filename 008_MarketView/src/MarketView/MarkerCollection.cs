using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MarketView
{
    /// <summary>
    /// One band that a ChartOverlay draws over the chart, from category StartX to EndX, with the
    /// data template named by TemplateKey.
    /// </summary>
    internal sealed class IPlotItem
    {
        public int Id { get; set; }
        public string TemplateKey { get; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }
        public double StartX { get; set; }
        public double EndX { get; set; }
    }

    /// <summary>
    /// The bands of a ChartOverlay.
    /// </summary>
    internal sealed class MarkerCollection : ObservableCollection<IPlotItem>
    {
        public void AddRange(IEnumerable<IPlotItem> items)
        {
            foreach (var item in items)
                Add(item);
        }
    }
}
