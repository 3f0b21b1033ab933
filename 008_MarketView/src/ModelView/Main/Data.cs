using System.Collections.ObjectModel;
using BusinessServer;

namespace ModelView.Main
{
    /// <summary>
    /// The charts the main window makes from other views (a grid opened as a chart): each is
    /// attached when it is made, whether or not a pane shows it.
    /// </summary>
    internal static class Data
    {
        public static ChartCollection Charts { get; } = new ChartCollection();

        internal sealed class ChartCollection : Collection<DataModel.Chart>
        {
            public void Attach(DataModel.Chart chart)
            {
                if (!Contains(chart))
                    Add(chart);
            }
        }
    }
}

namespace ModelView.Models
{
    /// <summary>
    /// The default bar description of a new chart: the standard template's chart.
    /// </summary>
    internal static class ChartDefaultsProvider
    {
        public static DataModel.Chart GetDefaultBarDescription() => DataMgr.StandardTemplate?.GetTemplateView<DataModel.Chart>();
    }
}
