/*
 * Builds the price, heikinashi, predicted-bar and shading series that a chart region shows for an
 * indicator, and adds each one to that region's chart. AddPriceSeries and AddHeikinashiSeries both
 * go through ConfigurePriceSeries. It picks the series type, binds the open/high/low/close members
 * and the items source, and wires the axes, legend and double-click command before choosing a
 * style. The style comes first from the style text on the item's DataModel.Line, then from
 * ResolveDefaultStyle, and predicted series pass through MergeStyleSetters. AddShadingSeries keys
 * its series on the indicator's abbreviation hash, and it adds nothing when a series with that id
 * is already on the chart.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Infragistics.DragDrop;
using MarketView;
using ModelView.Commands;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// Returns the style found under baseStyleKey unless the item's Line carries style text
        /// that is not a key reference and parses successfully. Null text, key-prefixed text, a
        /// failed parse or a view model object that is not a Line all give the base style. For
        /// example, text that passes HasStyleKeyPrefix returns baseStyle at once, without any
        /// parsing.
        /// </summary>
        private static Style ResolveItemStyle(ModelView.Models.ViewIndicatorItem indicatorItem, string baseStyleKey)
        {
            var baseStyle = ResourceLookup.GetStyleByName(baseStyleKey);
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            if (line != null)
            {
                var seriesTypeKey = line.Style;
                if (seriesTypeKey != null)
                {
                    if (StyleExtensions.HasStyleKeyPrefix(seriesTypeKey))
                    {
                        return baseStyle;
                    }
                    var parsedStyle = StyleExtensions.ParseStyleText(line.Style, baseStyle);
                    if (parsedStyle != null)
                    {
                        return parsedStyle;
                    }
                }
            }
            return baseStyle;
        }
        /// <summary>
        /// Wraps CreateAnchoredSeries, then points the series at the price template and one fixed
        /// value member path. Every series type created here therefore reads the same value member,
        /// whoever calls it.
        /// </summary>
        private static A CreateSeries<A>(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title) where A : HorizontalAnchoredCategorySeries, new()
        {
            var series = CreateAnchoredSeries<A>(builder, axisManager, chartIndicator, seriesId, title);
            series.DataContext = ResourceLookup.GetPriceTemplate();
            series.ValueMemberPath = ResourceStrings.Lookup(73114);
            return series;
        }
        
        /// <summary>
        /// Always adds the plain price series first. A second, predicted series is added only when
        /// the view model's symbol is known and not expired.
        /// </summary>
        private static void AddPriceSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, false, false);
            // A null anywhere along chartIndicator, ViewModel or Symbol gives a null flag.
            // GetValueOrDefault reads that as false, so no predicted series is added in that case.
            bool? isUnexpired = chartIndicator?.ViewModel?.Symbol == null ? default(bool?) : !chartIndicator.ViewModel.Symbol.IsExpired;
            if (isUnexpired.GetValueOrDefault())

            {
                ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, true, false);
            }
        }
        
        private static void AddHeikinashiSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, false, true);
        }
        private static void ConfigurePriceSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title, bool predicted, bool heikinashi)
        {
            // heikinashi wins over predicted when the series type is chosen. AddHeikinashiSeries
            // passes predicted as false anyway.
            FinancialPriceSeries priceSeries;
            if (heikinashi)
            {
                priceSeries = CreateSeries2<ModelView.CustomSeries.HeikinashiSeries>(builder, axisManager, chartIndicator, seriesId, title);
            }
            else
            {
                priceSeries = predicted ? CreateSeries2<ModelView.CustomSeries.PredictedBarSeries>(builder, axisManager, chartIndicator, seriesId, title) : CreateSeries2<FinancialPriceSeries>(builder, axisManager, chartIndicator, seriesId, title);
            }
            RenderOptions.SetEdgeMode(priceSeries, EdgeMode.Aliased);
            priceSeries.OpenMemberPath = ResourceStrings.Lookup(74244);
            priceSeries.HighMemberPath = ResourceStrings.Lookup(156026);
            priceSeries.LowMemberPath = ResourceStrings.Lookup(145960);
            priceSeries.CloseMemberPath = ResourceStrings.Lookup(8405);
            // The items source path is chosen in the same order as the type: heikinashi, then
            // predicted, then plain. Each series type thus reads its own collection.
            string itemsPath = heikinashi ? ResourceStrings.Lookup(156035) : predicted ? ResourceStrings.Lookup(106494) : ResourceStrings.Lookup(106463);
            System.Windows.Data.BindingExpression itemsBinding = priceSeries.SetBinding(Series.ItemsSourceProperty, itemsPath);
            System.Windows.Data.Binding displayTypeBinding = new Binding(ResourceStrings.Lookup(156064));
            // The converter delegate is built on first use and stored on DelegateCache, so later
            // series reuse the same instance.
            displayTypeBinding.Converter = new RuntimeConverter(DelegateCache.ValueConverter ?? (DelegateCache.ValueConverter = DelegateCache.Instance.ToPriceDisplayType), null);
            // Predicted series are fixed to candlesticks. The other series follow the bound
            // display type through the converter.
            if (predicted) {

                priceSeries.PriceDisplayType = PriceDisplayType.Candlestick;

            }
            else {
                priceSeries.SetBinding(FinancialPriceSeries.DisplayTypeProperty, displayTypeBinding);
            }
            priceSeries.LegendItemTemplate = predicted ? ResourceLookup.GetVolumeTemplate() : heikinashi ? ResourceLookup.GetHeikinashiLegendItemTemplate(builder.hostControl) : ResourceLookup.GetFinancialPriceLegendItemTemplate(builder.hostControl);
            priceSeries.Tag = ResourceLookup.GetLegendItemFinancialBadgeTemplate(builder.hostControl);
            priceSeries.DataContext = heikinashi ? ResourceLookup.GetAxisTemplate() : ResourceLookup.GetBadgeTemplate();
            priceSeries.IsHighlightingEnabled = false;
            priceSeries.IsTransitionInEnabled = false;
            priceSeries.XAxis = axisManager.XAxis;
            // Gap is set on the shared X axis itself, so it applies to every series that uses
            // axisManager.XAxis, not only this one.
            priceSeries.XAxis.Gap = 1d;
            priceSeries.YAxis = axisManager.GetOrCreateYAxis(chartIndicator);
            priceSeries.SetValue(Panel.ZIndexProperty, MaxHeight);
            // chartIndicator may be a whole ViewIndicator or one of its items; for an item, the
            // owning indicator is looked up. The double-click parameter set below is this owning
            // indicator in both cases.
            var indicator = chartIndicator is ModelView.Models.ViewIndicator ? (ModelView.Models.ViewIndicator)chartIndicator : (chartIndicator as ModelView.Models.ViewIndicatorItem).GetViewIndicator();
            // For heikinashi, the item passed in supplies the style. Other series take the
            // indicator's first item that the HasName predicate accepts.
            var indicatorItem = heikinashi ? chartIndicator as ModelView.Models.ViewIndicatorItem : indicator.IndicatorItems.FirstOrDefault(DelegateCache.ViewItemFilter ?? (DelegateCache.ViewItemFilter = DelegateCache.Instance.HasName));
            priceSeries.Name = heikinashi ? ResourceStrings.Lookup(156077) : ResourceStrings.Lookup(106650);
            priceSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            priceSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // The same double-click command is also set on the series' legend item, so
            // double-clicks reach the editor there as well.
            priceSeries.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            priceSeries.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // Only non-heikinashi series clear the drag source on the legend item and reset its
            // drop target to null.
            if (!heikinashi)
            {
                priceSeries.LegendItem.ClearValue(DragDropManager.DragSourceProperty);
                DragDropManager.SetDropTarget(priceSeries.LegendItem, null);
            }
            // Style precedence works like this. A key-prefixed line style selects the item's
            // style, and any other non-empty text is parsed over the item style. With no text, the
            // series keeps its current Style. Only a null result falls back to
            // ResolveDefaultStyle.
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            var style = priceSeries.Style;
            var itemStyle = ResourceLookup.GetItemStyle(indicatorItem);
            if (StyleExtensions.HasStyleKeyPrefix(line != null ? line.Style : null))
            {
                style = itemStyle;
            }
            else if ((line != null ? line.Style : null).HasValue())
            {
                style = StyleExtensions.ParseStyleText(line.Style, itemStyle);
            }
            if (style == null)
            {
                style = ResolveDefaultStyle(indicatorItem);
            }
            // Merging runs after all the fallbacks. A predicted series therefore gets the series
            // style together with whichever series and label setters the resolved style holds.
            if (predicted)
            {
                style = MergeStyleSetters(style);
            }
            priceSeries.Style = style;
            // The series joins the chart's Series collection only at the end, once its axes,
            // bindings and style are set.
            axisManager.RegionChartControl.Chart.Series.Add(priceSeries);
        }
        /// <summary>
        /// Resolves the default style from the indicator tree entry that matches the abbreviation.
        /// Raw style text on the matching line is parsed over the item style. A null result is
        /// written to the log, and null is returned.
        /// </summary>
        private static Style ResolveDefaultStyle(IChartIndicator chartIndicator)
        {
            // The owning indicator is the item's Parent when chartIndicator is an item that has
            // one. Otherwise it is chartIndicator itself, taken as a ViewIndicator.
            var indicatorItem = chartIndicator as ModelView.Models.ViewIndicatorItem;
            var parentIndicator = indicatorItem == null ? null : indicatorItem.Parent;
            if (parentIndicator == null)
                parentIndicator = chartIndicator as ModelView.Models.ViewIndicator;
            var indicator = parentIndicator;
            // The matching entry is looked up by abbreviation in the shared
            // IndicatorCollectionViewModel instance, not on the chart's own copy.
            var treeIndicator = ModelView.ViewModels.IndicatorCollectionViewModel.Instance.GetIndicatorByAbbreviation(indicator.Abbreviation);
            // Only items pass their id to FindLine; a whole indicator passes null.
            var line = treeIndicator == null ? null : treeIndicator.FindLine(chartIndicator is ModelView.Models.ViewIndicatorItem ? (long?)((ModelView.Models.ViewIndicatorItem)chartIndicator).Id : null);
            var itemStyle = ResourceLookup.GetItemStyle(chartIndicator);
            // Raw style text on the tree line is parsed over the item style. If there is no line,
            // or its text is not raw, the item style is used as it is.
            var style = StyleExtensions.IsRawStyleText(line != null ? line.Style : null) ? StyleExtensions.ParseStyleText(line.Style, itemStyle) : itemStyle;
            if (style == null)
            {
                // The failure is only logged. Resolution carries on, and the null style is what
                // gets returned.
                Log.Write(ResourceStrings.Lookup(156090) + (chartIndicator != null ? chartIndicator.Abbreviation : null) + ResourceStrings.Lookup(4503));
            }

            // This applies to one particular abbreviation, when the chart's indicator sits in a
            // different region from its tree entry. The first setter of the resolved style then
            // takes the value of the first setter of the item style. Both setters must exist, and
            // when their values already match, nothing is written.
            if (chartIndicator.Abbreviation == ResourceStrings.Lookup(97933))
            {
                if (indicator.Region != treeIndicator.Region)
                {
                    Setter itemSetter = FindFirstSetter(itemStyle);
                    Setter styleSetter = FindFirstSetter(style);
                    if (styleSetter != null && itemSetter != null)
                    {
                        if (styleSetter.Value != itemSetter.Value)
                        {
                            styleSetter.Value = itemSetter.Value;
                        }
                    }
                }
            }
            return style;
        }
        /// <summary>
        /// Starts from the series style. If sourceStyle has neither a series setter nor a label
        /// setter, that series style is returned unchanged and nothing from sourceStyle is kept.
        /// Otherwise the result holds the series-style setters first, then the series setter found,
        /// then the label setter found. For example, a source with only a label setter gives the
        /// series style's setters plus that one label setter.
        /// </summary>
        private static Style MergeStyleSetters(Style sourceStyle)
        {
            var style = ResourceLookup.GetSeriesStyle();
            var seriesSetter = sourceStyle.Setters.OfType<Setter>().FirstOrDefault(DelegateCache.ActiveSetterFilter ?? (DelegateCache.ActiveSetterFilter = DelegateCache.Instance.IsSeriesSetter));
            var labelSetter = sourceStyle.Setters.OfType<Setter>().FirstOrDefault(DelegateCache.SetterSelector ?? (DelegateCache.SetterSelector = DelegateCache.Instance.IsLabelSetter));
            if (seriesSetter != null || labelSetter != null)
            {
                // A new Style is built with the series style's target type and BasedOn, so the
                // style returned by GetSeriesStyle is not modified.
                sourceStyle = new Style(style.TargetType, style.BasedOn);
                foreach (var setter in style.Setters)
                {
                    sourceStyle.Setters.Add(setter);
                }
                if (seriesSetter != null)
                {
                    sourceStyle.Setters.Add(seriesSetter);
                }
                if (labelSetter != null)
                {
                    sourceStyle.Setters.Add(labelSetter);
                }
                style = sourceStyle;
            }
            return style;
        }
        
        /// <summary>
        /// Each indicator gets at most one shading series. Its id is the abbreviation hash, and if
        /// the chart already holds a series matching that id, the method returns without adding
        /// anything.
        /// </summary>
        private static void AddShadingSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            var series = new SeriesIndicatorFilter();
            series.Indicator = chartIndicator.GetViewIndicator();
            series.SeriesUid = series.Indicator.AbbreviationHash;
            if (Utility.Helpers.LinqHelper.IsAny<Series>(axisManager.RegionChartControl.Chart.Series, series.MatchesSeriesUid)) return;
            var seriesTitle = series.Indicator.Abbreviation;
            // When the indicator has a CopyId, it is appended after a separator, so the title
            // names the copy.
            if (series.Indicator.Indicator.CopyId != null)
            {
                seriesTitle = seriesTitle + ResourceStrings.Lookup(144558) + series.Indicator.Indicator.CopyId;
            }
            var shadingSeries = CreateSeries2<ModelView.CustomSeries.ShadingSeries>(builder, axisManager, chartIndicator, series.SeriesUid, seriesTitle);
            shadingSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            shadingSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, chartIndicator);
            // The items path is formatted with the series id, so each shading series binds to the
            // collection for its own id.
            System.Windows.Data.BindingExpression itemsBinding = shadingSeries.SetBinding(Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155804), series.SeriesUid));
            shadingSeries.LegendItemBadgeTemplate = ResourceLookup.GetEmptyTemplate();
            shadingSeries.MarkerType = MarkerType.None;
            shadingSeries.XAxis = axisManager.XAxis;
            shadingSeries.YAxis = axisManager.GetOrCreateYAxis(chartIndicator);
            // The series starts collapsed; the visibility binding below then drives it from the
            // indicator through the cached converter.
            shadingSeries.Visibility = Visibility.Collapsed;
            shadingSeries.Style = CreateIndicatorStyle(series.Indicator);
            shadingSeries.SetValue(Panel.ZIndexProperty, MaxWidth);
            System.Windows.Data.Binding visibilityBinding = new Binding(ResourceStrings.Lookup(134069));
            visibilityBinding.Converter = new RuntimeConverter(DelegateCache.VisibilityConverter ?? (DelegateCache.VisibilityConverter = DelegateCache.Instance.ToCollapsedVisibility), null);
            visibilityBinding.Source = series.Indicator;
            shadingSeries.SetBinding(System.Windows.UIElement.VisibilityProperty, visibilityBinding);
            // The two shade flags bind the same property path on different items. One is the first
            // item matching the indicator's abbreviation, the other the first matching its related
            // abbreviation.
            System.Windows.Data.Binding predictiveBinding = new Binding(ResourceStrings.Lookup(95969));
            predictiveBinding.Source = series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesIndicatorAbbreviation);
            shadingSeries.SetBinding(ModelView.CustomSeries.ShadingSeries.IsPredictiveShadeVisibleProperty, predictiveBinding);
            System.Windows.Data.Binding actualBinding = new Binding(ResourceStrings.Lookup(95969));
            actualBinding.Source = series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesRelatedAbbreviation);
            shadingSeries.SetBinding(ModelView.CustomSeries.ShadingSeries.IsActualShadeVisibleProperty, actualBinding);
            axisManager.RegionChartControl.Chart.Series.Add(shadingSeries);
        }
    }
}
