/*
 * Small data holders for the chart legend: a map from Region to RegionAxisManager, a legend view
 * state that bundles a selection message, entries, source chart and view indicator, and a snapshot
 * of a series' stroke styling. SeriesStyle copies its brushes and thickness from a series once,
 * when it is constructed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using ModelView.Models;
using Shared;

namespace MarketView
{
    internal sealed class RegionPaletteMap : Dictionary<Region, RegionAxisManager>
    {
    }

    internal sealed class LegendViewState
    {
        public IndicatorSelectionMessage Message { get; set; }
        public List<LegendItemEntry> Items { get; set; }
        public XamDataChart SourceChart { get; set; }
        public ViewIndicator ViewIndicator { get; set; }
    }

    internal sealed class LegendItemEntry
    {
        public DataTemplate BadgeTemplate { get; set; }
        public string Name { get; set; }
        public SeriesStyle Series { get; set; }

        public override string ToString()
        {
            // Returns an empty string, so anything that shows an entry through ToString shows no
            // text.
            return "";
        }
    }

    internal sealed class SeriesStyle
    {
        public double Thickness { get; set; }
        public Brush ActualBrush { get; set; }
        public Brush NegativeBrush { get; set; }
        public Brush ActualOutline { get; set; }


        public SeriesStyle(Series source)
        {
            ActualBrush = source.Brush;
            ActualOutline = source.Outline;
            Thickness = source.Thickness;
            // For series that are not FinancialSeries, NegativeBrush stays null.
            if (source is FinancialSeries)
                NegativeBrush = ((FinancialSeries)source).NegativeBrush;
        }
    }
}
