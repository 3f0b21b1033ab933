/*
 * Declares two nested delegate signatures that the builder uses to handle indicators against
 * charts or axis regions.
 */
namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        delegate void DashboardSeriesHandler(IChartIndicator indicator, ChartControl control);

        delegate void EntryDescriptor(IndicatorSeriesBuilder builder, RegionAxisManager regionModel, IChartIndicator item, long uid, string seriesName);
    }
}
