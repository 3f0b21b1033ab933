/*
 * Builds the Infragistics chart series that draw indicators in a chart region and adds them to
 * that region's XamDataChart. Each Add method creates its series through CreateSeries,
 * CreateHighlightedSeries or CreateColumnSeries, adjusts templates, visibility and width, and adds
 * the series to the chart's Series last. Line variants can wrap the series style in a shadow
 * effect through ApplyPredictiveHighlight, but only while
 * ApplicationContext.Instance.HighlightPredictive is on. Column and point variants call
 * RemoveFirstMatchingSeries before adding. Indicator items also share one TripleCrossShadingSeries
 * per indicator, which is looked up by a computed uid and created only when missing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Models;
using ModelView.Views;
using Utility.Helpers;
using Utility.Wpf;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// The result takes only TargetType and BasedOn from the named base style, so it inherits
        /// the base's parent chain but none of the base's own setters. The base style lookup must
        /// return a style, because its TargetType is read directly. Each shade brush setter is
        /// added only when its lookup returns a style, so if both lookups return null the result
        /// has no setters of its own.
        /// </summary>
        private static Style CreateIndicatorStyle(ViewIndicator indicator)
        {
            var provider = new IndicatorStyleProvider { Indicator = indicator };
            var predictiveStyle = provider.GetIndicatorStyle(ResourceStrings.Lookup(156137));
            var actualStyle = provider.GetIndicatorStyle(ResourceStrings.Lookup(156140));
            var baseStyle = ResourceLookup.GetStyleByName(ResourceStrings.Lookup(156143));

            var styleCopy = new Style(baseStyle.TargetType);
            styleCopy.BasedOn = baseStyle.BasedOn;

            if (predictiveStyle != null)
            {
                // The brush is a new solid brush in the colour GetSeriesColor reads from the
                // matching indicator style.
                styleCopy.Setters.Add(new Setter(
                    ShadingSeries.PredictiveShadeBrushProperty,
                    new SolidColorBrush(GetSeriesColor(predictiveStyle))));
            }

            if (actualStyle != null)
            {
                styleCopy.Setters.Add(new Setter(
                    ShadingSeries.ActualShadeBrushProperty,
                    new SolidColorBrush(GetSeriesColor(actualStyle))));
            }

            return styleCopy;
        }

        /// <summary>
        /// A line series is hidden when its abbreviation is in the collapsed set. It gets the
        /// shadow only when it is predictive and not in the excluded set.
        /// </summary>
        private static void AddLineSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newLine = CreateSeries<LineSeries>(builder, region, item, index, bindValue);

            newLine.Tag = ResourceLookup.GetHeaderTemplate();
            // DontPlot leaves a gap at unknown values instead of joining the line across them.
            newLine.UnknownValuePlotting = UnknownValuePlotting.DontPlot;
            if (IsPredictiveOutsideSet(item))
            {
                newLine.Style = ApplyPredictiveHighlight(newLine.Style);
            }

            if (IsCollapsedIndicator(item))
            {
                newLine.Visibility = Visibility.Collapsed;
            }

            // The series is added only after its style and visibility are set, so it joins the
            // chart already configured.
            region.RegionChartControl.Chart.Series.Add(newLine);
        }

        private static void AddAreaSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newArea = CreateSeries<AreaSeries>(builder, region, item, index, bindValue);
            newArea.Tag = ResourceLookup.GetHeaderTemplate();
            newArea.UnknownValuePlotting = UnknownValuePlotting.DontPlot;
            // SeriesZIndex sets where the filled area stacks among the chart's other elements.
            newArea.SetValue(Panel.ZIndexProperty, SeriesZIndex);

            region.RegionChartControl.Chart.Series.Add(newArea);
        }

        /// <summary>
        /// Unlike AddLineSeries, this highlights any predictive item, including one whose
        /// abbreviation is in the excluded set.
        /// </summary>
        private static void AddHighlightedLineSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newLine = CreateHighlightedSeries<LineSeries>(builder, region, item, index, bindValue);

            newLine.DataContext = ResourceLookup.GetVolumeTemplate();
            newLine.ValueMemberPath = ResourceStrings.Lookup(73114);
            newLine.Tag = ResourceLookup.GetHeaderTemplate();
            newLine.UnknownValuePlotting = UnknownValuePlotting.DontPlot;
            if (IsPredictiveItem(item))
            {
                newLine.Style = ApplyPredictiveHighlight(newLine.Style);
            }

            region.RegionChartControl.Chart.Series.Add(newLine);
        }

        private static void AddHiddenLineSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            // The series is always collapsed here, whatever the item's abbreviation. It still gets
            // the predictive shadow under the same rule as AddLineSeries.
            var newLine = CreateHighlightedSeries<LineSeries>(builder, region, item, index, bindValue);

            newLine.DataContext = ResourceLookup.GetIndicatorTemplate();
            newLine.ValueMemberPath = ResourceStrings.Lookup(73114);
            newLine.Tag = ResourceLookup.GetHeaderTemplate();
            newLine.Tag = null;

            newLine.Visibility = Visibility.Collapsed;

            newLine.UnknownValuePlotting = UnknownValuePlotting.DontPlot;
            if (IsPredictiveOutsideSet(item))
            {
                newLine.Style = ApplyPredictiveHighlight(newLine.Style);
            }

            region.RegionChartControl.Chart.Series.Add(newLine);
        }

        /// <summary>
        /// Example: a predictive ViewIndicatorItem whose abbreviation is in the excluded list
        /// returns false, so it gets no shadow. A non-predictive item returns false without
        /// checking the list.
        /// </summary>
        private static bool IsPredictiveOutsideSet(IChartIndicator item)
        {
            if (IsPredictiveItem(item))
            {
                return !IsExcludedIndicator(item);
            }

            return false;
        }

        /// <summary>
        /// The first abbreviation here also appears in IsExcludedIndicator. A line with that
        /// abbreviation is therefore both collapsed and never highlighted in AddLineSeries.
        /// </summary>
        private static bool IsCollapsedIndicator(IChartIndicator item)
        {
            return item.Abbreviation.In(
                ResourceStrings.Lookup(156158),
                ResourceStrings.Lookup(156177));
        }

        private static bool IsExcludedIndicator(IChartIndicator item)
        {
            return item.Abbreviation.In(
                ResourceStrings.Lookup(156186),
                ResourceStrings.Lookup(156203),
                ResourceStrings.Lookup(156158),
                ResourceStrings.Lookup(156218),
                ResourceStrings.Lookup(156231),
                ResourceStrings.Lookup(156244),
                ResourceStrings.Lookup(156257),
                ResourceStrings.Lookup(156270));
        }

        /// <summary>
        /// The type pattern yields false for null and for any IChartIndicator that is not a
        /// ViewIndicatorItem.
        /// </summary>
        private static bool IsPredictiveItem(IChartIndicator item)
        {
            return item is ViewIndicatorItem viewItem && viewItem.IsPredictive;
        }

        /// <summary>
        /// The input style is never modified. When highlighting applies, a new style based on it
        /// adds a shadow Effect setter, so the original setters still apply through BasedOn. A null
        /// style, or the setting turned off, returns the input unchanged.
        /// </summary>
        internal static Style ApplyPredictiveHighlight(Style style)
        {
            if (!ApplicationContext.Instance.HighlightPredictive || style == null)
            {
                return style;
            }

            var effect = ResourceLookup.GetShadowEffect();
            var highlighted = new Style(style.TargetType, style);
            highlighted.Setters.Add(new Setter(UIElement.EffectProperty, effect));
            return highlighted;
        }

        private static void AddIndicatorItemSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            // The cast throws InvalidCastException when the item is not a ViewIndicatorItem.
            // Callers must route only indicator items here.
            var viewItem = (ViewIndicatorItem)item;
            GetOrCreateTripleCrossSeries(builder, region, viewItem);

            var newLine = CreateSeries<LineSeries>(builder, region, item, index, bindValue);
            newLine.Tag = ResourceLookup.GetHeaderTemplate();
            newLine.UnknownValuePlotting = UnknownValuePlotting.DontPlot;

            region.RegionChartControl.Chart.Series.Add(newLine);

            // The highlight is applied after the series is already in the chart, so it replaces
            // the style of a live series.
            if (IsPredictiveItem(item))
            {
                newLine.Style = ApplyPredictiveHighlight(newLine.Style);
            }
        }

        /// <summary>
        /// Finds or builds the shared shading series for an item's indicator. The uid combines the
        /// indicator's abbreviation hash with BuildStamp. The `as` cast means a matching series of
        /// another type is ignored and a new one is created.
        /// </summary>
        private static Series GetOrCreateTripleCrossSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, ViewIndicatorItem viewItem)
        {
            var context = new SeriesPredicateContext();
            var viewIndicator = viewItem.GetViewIndicator();
            context.SeriesUid = viewIndicator.AbbreviationHashExtra(BuildStamp);

            var existed = region.RegionChartControl.Chart.Series
                .FirstOrDefault(context.MatchesSeriesUid) as TripleCrossShadingSeries;

            if (existed != null) return existed;

            // The alias key gets a separator and the CopyId when one is set, so copies of the same
            // indicator get distinct keys.
            var aliasKey = string.Concat(viewIndicator.Abbreviation, BuildStamp);
            if (viewIndicator.Indicator.CopyId != null)
            {
                aliasKey = string.Concat(
                    aliasKey,
                    ResourceStrings.Lookup(144558),
                    viewIndicator.Indicator.CopyId);
            }

            var newSeries = CreateSeries2<TripleCrossShadingSeries>(builder, region, viewItem, context.SeriesUid, aliasKey);

            // Double-clicking the series runs the IndicatorProperties command with this item as
            // its parameter.
            newSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ModelView.Commands.ViewCommands.IndicatorProperties);
            newSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, viewItem);

            // The ItemsSource path is built by formatting the resource string with the uid, so
            // each shading series reads its own data.
            newSeries.SetBinding(Series.ItemsSourceProperty,
                string.Format(ResourceStrings.Lookup(155804), context.SeriesUid));

            newSeries.LegendItemBadgeTemplate = ResourceLookup.GetEmptyTemplate();
            newSeries.MarkerType = MarkerType.None;
            newSeries.XAxis = region.XAxis;
            newSeries.YAxis = region.GetOrCreateYAxis(viewItem);
            // The series starts collapsed. It becomes visible only through the binding set below,
            // which exists only when the parsed style reports Visible.
            newSeries.Visibility = Visibility.Collapsed;

            newSeries.Style = StyleExtensions.ParseStyleOrDefault(
                viewIndicator.Indicator.Name,
                ResourceLookup.GetItemStyle(viewIndicator));

            // The series is added to the chart only in this branch. Otherwise it is returned
            // without being added, so a later lookup will not find it in Series.
            if (StyleExtensions.GetStyleVisibility(newSeries.Style, UIElement.VisibilityProperty) == Visibility.Visible)
            {
                var visibilityBinding = new Binding(ResourceStrings.Lookup(134096));
                visibilityBinding.Source = viewIndicator;
                visibilityBinding.Converter = new RuntimeConverter(DelegateCache.Instance.ToHiddenVisibility, null);

                newSeries.SetBinding(UIElement.VisibilityProperty, visibilityBinding);

                region.RegionChartControl.Chart.Series.Add(newSeries);
            }

            return newSeries;
        }

        /// <summary>
        /// RemoveFirstMatchingSeries runs before the new series is added, so the removal can never
        /// take out the series just built.
        /// </summary>
        private static void AddColumnSeriesToChart(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreateColumnSeries(builder, region, item, index, bindValue);

            XamDataChart chart = region.RegionChartControl.Chart;

            RemoveFirstMatchingSeries(chart);

            chart.Series.Add(newSeries);
        }

        private static void AddPointSeriesToChart(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreatePointSeries(builder, region, item, index, bindValue);

            XamDataChart chart = region.RegionChartControl.Chart;

            RemoveFirstMatchingSeries(chart);

            chart.Series.Add(newSeries);
        }

        private static void AddHighlightedColumnSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreateColumnSeries(builder, region, item, index, bindValue);

            newSeries.Tag = ResourceLookup.GetLabelTemplate();
            newSeries.DataContext = ResourceLookup.GetGridTemplate();

            // Example: when the base abbreviation matches the lookup, the column width factor is
            // 0.8. Any other base abbreviation gets 0.6.
            double widthFactor = item.BaseAbbreviation == ResourceStrings.Lookup(156281) ? 0.8 : 0.6;
            ItemAttachedProperties.SetWidthFactor(newSeries, widthFactor);

            XamDataChart chart = region.RegionChartControl.Chart;

            RemoveFirstMatchingSeries(chart);

            chart.Series.Add(newSeries);
        }

        private static void AddNarrowColumnSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreateColumnSeries(builder, region, item, index, bindValue);

            ItemAttachedProperties.SetWidthFactor(newSeries, 0.6);

            XamDataChart chart = region.RegionChartControl.Chart;

            RemoveFirstMatchingSeries(chart);

            chart.Series.Add(newSeries);
        }

        /// <summary>
        /// The DataContext ends as the item's view indicator, because the second assignment
        /// replaces the template. Width factor 1.5 makes these columns wider than the 0.6 and 0.8
        /// variants.
        /// </summary>
        private static void AddColumnSeriesWithMenu(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreateColumnSeries(builder, region, item, index, bindValue);

            newSeries.DataContext = ResourceLookup.GetCalloutTemplate();
            newSeries.ContextMenu = ResourceLookup.GetPlotContextMenu();
            newSeries.DataContext = item.GetViewIndicator();
            newSeries.ContextMenuOpening += OnSeriesContextMenu;

            ItemAttachedProperties.SetWidthFactor(newSeries, 1.5);

            XamDataChart chart = region.RegionChartControl.Chart;

            RemoveFirstMatchingSeries(chart);

            chart.Series.Add(newSeries);
        }

        private static void OnSeriesContextMenu(object sender, ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Binds the highlight indices to a path formatted with the item's AbbreviationHash, so
        /// each indicator's columns read their own indices. The Tag and DataContext set here are
        /// defaults. AddHighlightedColumnSeries replaces both, and AddColumnSeriesWithMenu replaces
        /// the DataContext.
        /// </summary>
        private static ColumnSeries CreateColumnSeries(IndicatorSeriesBuilder builder, RegionAxisManager region, IChartIndicator item, long index, string bindValue)
        {
            var newSeries = CreateSeries<ColumnSeries>(builder, region, item, index, bindValue);

            string indicesPath = string.Format(ResourceStrings.Lookup(156306), item.AbbreviationHash);
            newSeries.SetBinding(HighlightCategorySeriesItem.IndicesProperty, indicesPath);

            newSeries.Tag = ResourceLookup.GetCrosshairTemplate();
            newSeries.DataContext = ResourceLookup.GetTrendlineTemplate();

            return newSeries;
        }
    }
}
