/*
 * Builds chart series for custom indicator kinds and adds them to a region's chart, or passes
 * label-style indicators to AddLabelledIndicatorItems with a table of string pairs. Most series
 * methods follow one path: create the typed series through CreateSeries, CreateSeries2 or
 * CreateStateSeries, adjust its Tag, visibility, z-order or tooltip, then add it to
 * region.RegionChartControl.Chart.Series. CreatePointSeries instead returns the configured series
 * without adding it, so the caller must add it. The ...ToRegion wrappers share the five-parameter
 * signature of the series methods but use only the region and the indicator. Items-source and
 * highlight bindings come from formatting looked-up path strings with the identifier or the
 * indicator's AbbreviationHash.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using ModelView.Commands;
using ModelView.CustomSeries;
using ModelView.Models;
using ModelView.Views;
using Utility.Helpers;

namespace MarketView {

    internal sealed partial class IndicatorSeriesBuilder {

        /// <summary>
        /// Builds a point series bound to data through a path formatted with identifier, with its X
        /// axis shared from the region and a Y axis that the region finds or creates for this
        /// indicator. The style is resolved last, in three steps, and the binding, templates and
        /// value path are set after that.
        /// </summary>
        private static PointSeries CreatePointSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            PointSeries series = CreateSeries2<PointSeries>(builder, region, indicator, identifier, seriesKey);
            // The double-click command and its parameter are set on the series and again on its
            // legend item, so a double-click on either passes this indicator to the same command.
            series.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            series.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            series.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            series.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            series.SetBinding(Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155967), identifier));
            series.XAxis = region.XAxis;
            series.YAxis = region.GetOrCreateYAxis(indicator);
            // Any style already on the series is dropped here, so the null test further down is
            // true only when neither branch below assigned a style, and ResolveDefaultStyle then
            // supplies one.
            series.Style = null;

            // The indicator must be a ViewIndicatorItem for this line to run. If its
            // ViewModelObject is not a DataModel.Line, line is null, styleText becomes null, and
            // neither branch below sets a style, so the default is used.
            DataModel.Line line = (indicator as ViewIndicatorItem).ViewModelObject as DataModel.Line;
            Style itemStyle = ResourceLookup.GetItemStyle(indicator);
            string styleText = line != null ? line.Style : null;

            // The custom-style flag is set from the raw style text on its own and does not depend
            // on which branch below ends up choosing the style.
            ItemAttachedProperties.SetIsCustomStyle(series, StyleExtensions.IsRawStyleText(styleText));
            // The style is chosen in a fixed order: a key-prefixed style text uses the resource
            // item style as is, otherwise text that is not blank is parsed with the
            // item style as its base, and anything that sets no style falls through to the default
            // below.
            if (StyleExtensions.HasStyleKeyPrefix(styleText)) {
                series.Style = itemStyle;
            }
            else if (styleText.HasValue()) {
                // styleText was read from line.Style, so a non-null styleText here means line is
                // non-null as well.
                Style parsedStyle = StyleExtensions.ParseStyleText(line.Style, itemStyle);
                // If parsing gives null, the series style stays null and the default below
                // applies, exactly as for empty text.
                if (parsedStyle != null) {
                    series.Style = parsedStyle;
                }
            }

            if (series.Style == null) {
                series.Style = ResolveDefaultStyle(indicator);
            }

            // This path is formatted with the indicator's AbbreviationHash and not the identifier
            // used for the items source, so the highlight indices follow the hash value.
            series.SetBinding(HighlightCategorySeriesItem.IndicesProperty, string.Format(ResourceStrings.Lookup(156306), indicator.AbbreviationHash));
            // Tag and DataContext carry templates from ResourceLookup and not indicator data.
            series.Tag = ResourceLookup.GetCrosshairTemplate();
            series.DataContext = ResourceLookup.GetPriceTemplate();
            series.ValueMemberPath = ResourceStrings.Lookup(73114);
            series.IsCustomCategoryStyleAllowed = true;
            return series;
        }

        /// <summary>
        /// Removes at most one series: the first that the cached HasSeriesTag predicate accepts.
        /// With no match the chart is left unchanged, so removing several matching series needs
        /// repeated calls.
        /// </summary>
        private static void RemoveFirstMatchingSeries(XamDataChart chart) {
            Series series = chart.Series.FirstOrDefault(DelegateCache.Instance.HasSeriesTag);
            if (series != null) {
                chart.Series.Remove(series);
            }
        }

        /// <summary>
        /// The state series is layered at BaseZIndex and carries the splitter template in Tag.
        /// AddTriStateSeries below differs only in the series type.
        /// </summary>
        private static void AddTriStateStrengthSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            TriStateStrengthSeries series = CreateStateSeries<TriStateStrengthSeries>(builder, region, indicator, identifier, seriesKey);
            series.SetValue(Panel.ZIndexProperty, BaseZIndex);
            series.Tag = ResourceLookup.GetSplitterTemplate();
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddTriStateSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            TriStateSeries series = CreateStateSeries<TriStateSeries>(builder, region, indicator, identifier, seriesKey);
            series.SetValue(Panel.ZIndexProperty, BaseZIndex);
            series.Tag = ResourceLookup.GetSplitterTemplate();
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddDashSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // Unlike most series here, the dash series keeps its visibility and carries the header
            // template in Tag.
            DashSeries series = CreateSeries<DashSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = ResourceLookup.GetHeaderTemplate();
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddSwingSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // The series is added with a null Tag and collapsed. Several methods below begin with
            // this same Tag and visibility setup.
            SwingSeries series = CreateSeries<SwingSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddHarmonicPatternSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            HarmonicPatternSeries series = CreateSeries<HarmonicPatternSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            // ClearValue removes the locally set tooltip, so the property falls back to the value
            // from the style or its default.
            series.ClearValue(Series.ToolTipProperty);
            // The z-order comes from the BorderSize constant, so changing that constant also
            // changes how this series and the other pattern series stack.
            series.SetValue(Panel.ZIndexProperty, BorderSize);
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddCandlestickPatternSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            CandlestickPatternSeries series = CreateSeries<CandlestickPatternSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            series.ClearValue(Series.ToolTipProperty);
            series.SetValue(Panel.ZIndexProperty, BorderSize);
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddCupAndHandlePatternSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            CupAndHandlePatternSeries series = CreateSeries<CupAndHandlePatternSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            series.ClearValue(Series.ToolTipProperty);
            series.SetValue(Panel.ZIndexProperty, BorderSize);
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddHeikinAshiActionSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // The tooltip is cleared as for the pattern series, but no z-order is set, and the
            // series is given the indicator's view indicator.
            HeikinAshiActionSeries series = CreateSeries<HeikinAshiActionSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            series.ClearValue(Series.ToolTipProperty);
            series.ViewIndicator = indicator.GetViewIndicator();
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddAIEarlyDetectionSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // This series also gets a context menu, its region, and whether that region is the
            // price region, alongside the view indicator.
            AIEarlyDetectionSeries series = CreateSeries<AIEarlyDetectionSeries>(builder, region, indicator, identifier, seriesKey);
            // The context menu and the view indicator as data context are set before the series is
            // added, so both are in place when the chart first holds it.
            series.ContextMenu = ResourceLookup.GetToolbarContextMenu();
            // GetViewIndicator is called twice, and its results go to both DataContext and
            // ViewIndicator.
            series.DataContext = indicator.GetViewIndicator();
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            // True only when this region is Shared.Region.Price; every other region gives false.
            series.ShowInPriceRegion = region.Region == Shared.Region.Price;
            series.RegionModel = region;
            series.ViewIndicator = indicator.GetViewIndicator();
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddLighthouseShadingSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // The view indicator is read before the series is created because its Indicator.Name
            // is the text parsed for the style below.
            ViewIndicator viewIndicator = indicator.GetViewIndicator();
            LighthouseShadingSeries series = CreateSeries2<LighthouseShadingSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            // The items source uses a different looked-up path than the point series, still
            // formatted with identifier.
            series.SetBinding(Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155804), identifier));
            series.MarkerType = MarkerType.None;
            series.XAxis = region.XAxis;
            series.YAxis = region.GetOrCreateYAxis(indicator);
            // The style is parsed from the indicator's name, and the item style for the view
            // indicator is passed as the fallback value.
            series.Style = StyleExtensions.ParseStyleOrDefault(viewIndicator.Indicator.Name, ResourceLookup.GetItemStyle(viewIndicator));
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddBicolorShadingSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            ViewIndicator viewIndicator = indicator.GetViewIndicator();
            // Built exactly as the lighthouse shading series above, except for the series type.
            BicolorShadingSeries series = CreateSeries2<BicolorShadingSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            series.SetBinding(Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155804), identifier));
            series.MarkerType = MarkerType.None;
            series.XAxis = region.XAxis;
            series.YAxis = region.GetOrCreateYAxis(indicator);
            series.Style = StyleExtensions.ParseStyleOrDefault(viewIndicator.Indicator.Name, ResourceLookup.GetItemStyle(viewIndicator));
            region.RegionChartControl.Chart.Series.Add(series);
        }

        private static void AddArrowSeries(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            // Created through CreateSeries and added collapsed with a null Tag, with no tooltip,
            // z-order or view indicator set.
            ArrowSeries series = CreateSeries<ArrowSeries>(builder, region, indicator, identifier, seriesKey);
            series.Tag = null;
            series.Visibility = Visibility.Collapsed;
            region.RegionChartControl.Chart.Series.Add(series);
        }

        /// <summary>
        /// Each AddXxxIndicators helper passes its own table of string pairs to
        /// AddLabelledIndicatorItems along with the target chart control.
        /// </summary>
        private static void AddBaseIndicators(IChartIndicator indicator, ChartControl chartControl) {
            AddLabelledIndicatorItems(indicator, chartControl, BaseLabels);
        }

        /// <summary>
        /// Takes the same parameter list as the series methods but ignores builder, identifier and
        /// seriesKey, using only the indicator and the region's chart control.
        /// </summary>
        private static void AddBaseIndicatorsToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddBaseIndicators(indicator, region.RegionChartControl);
        }

        private static void AddExtendedIndicators(IChartIndicator indicator, ChartControl chartControl) {
            AddLabelledIndicatorItems(indicator, chartControl, ExtendedLabels);
        }

        private static void AddExtendedIndicatorsToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddExtendedIndicators(indicator, region.RegionChartControl);
        }

        /// <summary>
        /// Uses the MenuPairs table.
        /// </summary>
        private static void AddSpanIndicators(IChartIndicator indicator, ChartControl chartControl) {
            AddLabelledIndicatorItems(indicator, chartControl, MenuPairs);
        }

        private static void AddSpanIndicatorsToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddSpanIndicators(indicator, region.RegionChartControl);
        }

        private static void AddSwingIndicators(IChartIndicator indicator, ChartControl chartControl) {
            AddLabelledIndicatorItems(indicator, chartControl, SwingLabels);
        }

        private static void AddSwingIndicatorsToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddSwingIndicators(indicator, region.RegionChartControl);
        }

        /// <summary>
        /// Uses the MessagePairs table.
        /// </summary>
        private static void AddPatternIndicators(IChartIndicator indicator, ChartControl chartControl) {
            AddLabelledIndicatorItems(indicator, chartControl, MessagePairs);
        }

        private static void AddPatternIndicatorsToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddPatternIndicators(indicator, region.RegionChartControl);
        }

        private static void AddLabelIndicatorToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddLabelIndicator(indicator, region.RegionChartControl);
        }

        private static void AddLabelIndicator(IChartIndicator indicator, ChartControl chartControl) {
            // A new one-element pair array is built from two looked-up strings on each call.
            AddLabelledIndicatorItems(indicator, chartControl, new (string, string)[] { (ResourceStrings.Lookup(156403), ResourceStrings.Lookup(132225)) });
        }

        private static void AddSecondLabelIndicatorToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddSecondLabelIndicator(indicator, region.RegionChartControl);
        }

        private static void AddSecondLabelIndicator(IChartIndicator indicator, ChartControl chartControl) {
            // Same shape as AddLabelIndicator, with a different pair of looked-up strings.
            AddLabelledIndicatorItems(indicator, chartControl, new (string, string)[] { (ResourceStrings.Lookup(156428), ResourceStrings.Lookup(134279)) });
        }

        private static void AddThirdLabelIndicatorToRegion(
            IndicatorSeriesBuilder builder,
            RegionAxisManager region,
            IChartIndicator indicator,
            long identifier,
            string seriesKey)
        {
            AddThirdLabelIndicator(indicator, region.RegionChartControl);
        }

        private static void AddThirdLabelIndicator(IChartIndicator indicator, ChartControl chartControl) {
            // Both elements of the pair use the same lookup, so the two strings in the pair are
            // equal.
            AddLabelledIndicatorItems(indicator, chartControl, new (string, string)[] { (ResourceStrings.Lookup(134302), ResourceStrings.Lookup(134302)) });
        }
    }
}
