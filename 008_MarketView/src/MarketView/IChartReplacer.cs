/*
 * Contract for pulling a chart view out by view model, then placing a replacement at an optional
 * index.
 */
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Media.Media3D;
using ModelView.Features.ChartSimple;


namespace MarketView
{
    internal interface IChartReplacer
    {
        ChartSimpleView ExtractChartForReplacement(object viewModel);
        void PlaceReplacementChart(ChartSimpleView view, int? index);
    }
}
