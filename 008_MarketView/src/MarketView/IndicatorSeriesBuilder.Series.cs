using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Controls.Charts;
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// Gives a region chart its hidden column series (and, extended, its earnings series).
        /// </summary>
        internal void AttachChartControlViewModel(RegionAxisManager region) => AddColumnSeries(region);

        internal void AttachExtendeChartControlViewModel(RegionAxisManager region) => AddEarningsSeries(region);

        /// <summary>
        /// A category series bound to the values of the identifier, on the region's axes, with the
        /// item's style and the double-click editor; not added to the chart.
        /// </summary>
        private static A CreateAnchoredSeries<A>(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator indicator, long identifier, string seriesKey)
            where A : HorizontalAnchoredCategorySeries, new()
        {
            A series = CreateSeries2<A>(builder, region, indicator, identifier, seriesKey);
            series.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            series.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            series.SetBinding(Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155967), identifier));
            series.XAxis = region.XAxis;
            series.YAxis = region.GetOrCreateYAxis(indicator);
            series.Style = indicator is ViewIndicatorItem item ? ResolveItemStyle(item, item.BaseAbbreviation) : ResolveDefaultStyle(indicator);
            return series;
        }

        /// <summary>
        /// An anchored series whose highlighted values follow the indicator's highlight indices.
        /// </summary>
        private static A CreateHighlightedSeries<A>(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator indicator, long identifier, string seriesKey)
            where A : HorizontalAnchoredCategorySeries, new()
        {
            A series = CreateAnchoredSeries<A>(builder, region, indicator, identifier, seriesKey);
            series.SetBinding(HighlightCategorySeriesItem.IndicesProperty, string.Format(ResourceStrings.Lookup(156306), indicator.AbbreviationHash));
            return series;
        }

        /// <summary>
        /// A tri-state series reading the values of the identifier.
        /// </summary>
        private static A CreateStateSeries<A>(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator indicator, long identifier, string seriesKey)
            where A : HorizontalAnchoredCategorySeries, new()
        {
            A series = CreateAnchoredSeries<A>(builder, region, indicator, identifier, seriesKey);
            series.ValueMemberPath = ResourceStrings.Lookup(73114);
            return series;
        }

        /// <summary>
        /// Opens a chart for each symbol of the command (its parameter, or the tag of the menu item
        /// it came from).
        /// </summary>
        private static async void OpenChartAsync(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter ?? (e.OriginalSource as FrameworkElement)?.Tag;
            var symbols = ((parameter as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                .Select(p => p as ViewSymbol ?? (p is DataModel.Symbol symbol ? new ViewSymbol(BusinessServer.DataMgr.Instance.GetComplexMarketById(symbol.MarketId), symbol, true, null) : null))
                .WhereAssigned()
                .ToList();
            await ModelView.Views.Helpers.CollectionHelper.OpenViewsAsync(ViewKind.Chart, symbols, null);
        }

        /// <summary>
        /// Finds the series built for one indicator: its title holds the series id.
        /// </summary>
        private sealed class SeriesIndicatorFilter
        {
            public ViewIndicator Indicator;
            public long SeriesUid;

            internal bool MatchesSeriesUid(Series series) => series.Title?.ToString() == SeriesUid.ToString();

            /// <summary>
            /// The item of the predictive shade, and of the actual shade (the same keys as the
            /// shading styles).
            /// </summary>
            internal bool MatchesIndicatorAbbreviation(ViewIndicatorItem item) => item.BaseAbbreviation == ResourceStrings.Lookup(156137);

            internal bool MatchesRelatedAbbreviation(ViewIndicatorItem item) => item.BaseAbbreviation == ResourceStrings.Lookup(156140);
        }

        private sealed class SeriesPredicateContext
        {
            public long SeriesUid;

            internal bool MatchesSeriesUid(Series series) => series.Title?.ToString() == SeriesUid.ToString();
        }

        /// <summary>
        /// The styles of an indicator's items, by item abbreviation.
        /// </summary>
        private sealed class IndicatorStyleProvider
        {
            public ViewIndicator Indicator;

            /// <summary>
            /// The style of the item with this abbreviation; null when the indicator has no such item.
            /// </summary>
            internal Style GetIndicatorStyle(string itemAbbreviation)
            {
                var item = Indicator?.IndicatorItems.FirstOrDefault(i => i.BaseAbbreviation == itemAbbreviation);
                return item == null ? null : ResourceLookup.GetIndicatorStyle(item);
            }
        }
    }
}
