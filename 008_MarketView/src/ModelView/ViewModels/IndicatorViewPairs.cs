namespace ModelView.ViewModels
{
    /// <summary>An indicator together with the history grid that holds it.</summary>
    internal sealed class IndicatorHistoryPair<TIndicator, TGrid>
    {
        public IndicatorHistoryPair(TIndicator indicator, TGrid grid)
        {
            Indicator = indicator;
            Grid = grid;
        }

        public TIndicator Indicator { get; }
        public TGrid Grid { get; }
    }

    /// <summary>An indicator together with the chart that holds it.</summary>
    internal sealed class IndicatorChartPair<TIndicator, TChart>
    {
        public IndicatorChartPair(TIndicator indicator, TChart chart)
        {
            Indicator = indicator;
            Chart = chart;
        }

        public TIndicator Indicator { get; }
        public TChart Chart { get; }
    }
}
