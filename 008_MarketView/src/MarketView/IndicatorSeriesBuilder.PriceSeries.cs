using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Infragistics.DragDrop;
using MarketView;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// Picks the style for an indicator item's series. A line whose style key carries the
        /// style-key prefix uses the base style as is. Other text is parsed over the base style,
        /// and the base style is the fallback when there is no line, no key, or parsing gives null.
        /// </summary>
        private static Style ResolveItemStyle(ModelView.Models.ViewIndicatorItem indicatorItem, string baseStyleKey)
        {
            var baseStyle = ResourceLookup.GetStyleByName(baseStyleKey);
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            if (line != null)
            {
                var seriesTypeKey = Holder004.Invoke(line);
                if (seriesTypeKey != null)
                {
                    // A prefixed key names a shared resource, so no per-line parsing is attempted.
                    if (StyleExtensions.HasStyleKeyPrefix(seriesTypeKey))
                    {
                        return baseStyle;
                    }
                    var parsedStyle = StyleExtensions.ParseStyleText(Holder004.Invoke(line), baseStyle);
                    if (parsedStyle != null)
                    {
                        return parsedStyle;
                    }
                }
            }
            return baseStyle;
        }
        /// <summary>
        /// Creates an anchored series and gives it the price template. Only types derived from
        /// HorizontalAnchoredCategorySeries with a parameterless constructor qualify.
        /// </summary>
        private static A CreateSeries<A>(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title) where A : HorizontalAnchoredCategorySeries, new()
        {
            var series = CreateAnchoredSeries<A>(builder, axisManager, chartIndicator, seriesId, title);
            ContentBinder.Invoke(series, ResourceLookup.GetPriceTemplate());
            SingletonHolder1207.Invoke(series, ResourceStrings.Lookup(73114));
            return series;
        }
        
        /// <summary>
        /// Always adds the regular price series. A predicted bar series is added on top only when
        /// the symbol is known and not expired.
        /// </summary>
        private static void AddPriceSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, false, false);
            // A missing indicator, view model or symbol yields null rather than false, and the
            // converter then decides how null is treated.
            bool? isUnexpired = chartIndicator?.ViewModel?.Symbol == null ? default(bool?) : !chartIndicator.ViewModel.Symbol.IsExpired;
            if (NullableBoolConverter.Call(ref isUnexpired))

            {
                ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, true, false);
            }
        }
        
        private static void AddHeikinashiSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            ConfigurePriceSeries(builder, axisManager, chartIndicator, seriesId, title, false, true);
        }
        /// <summary>
        /// Builds one financial price series. Heikinashi takes precedence over predicted when both
        /// flags are set. The series is bound, styled, wired for double-click editing and added to
        /// the chart last, so it is fully configured before it appears.
        /// </summary>
        private static void ConfigurePriceSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title, bool predicted, bool heikinashi)
        {
            FinancialPriceSeries priceSeries;
            if (heikinashi)
            {
                priceSeries = CreateSeries2<ModelView.CustomSeries.HeikinashiSeries>(builder, axisManager, chartIndicator, seriesId, title);
            }
            else
            {
                priceSeries = predicted ? CreateSeries2<ModelView.CustomSeries.PredictedBarSeries>(builder, axisManager, chartIndicator, seriesId, title) : CreateSeries2<FinancialPriceSeries>(builder, axisManager, chartIndicator, seriesId, title);
            }
            EdgeModeSetter.Call(priceSeries, EdgeMode.Aliased);
            SlotEmberHollow.Invoke(priceSeries, ResourceStrings.Lookup(74244));
            SingletonHolder1125.Invoke(priceSeries, ResourceStrings.Lookup(156026));
            InstanceHolder031.Invoke(priceSeries, ResourceStrings.Lookup(145960));
            SharedHolder043.Invoke(priceSeries, ResourceStrings.Lookup(8405));
            // Each variant reads its items from its own source path, so predicted bars never mix
            // with actual prices.
            string itemsPath = heikinashi ? ResourceStrings.Lookup(156035) : predicted ? ResourceStrings.Lookup(106494) : ResourceStrings.Lookup(106463);
            System.Windows.Data.BindingExpression itemsBinding = ViseHolder.Invoke(priceSeries, Series.ItemsSourceProperty, itemsPath);
            System.Windows.Data.Binding displayTypeBinding = BindingFactory.Call(ResourceStrings.Lookup(156064));
            SingletonHolder0310.Invoke(displayTypeBinding, InstanceHolder0133.Call(DelegateCache.ValueConverter ?? (DelegateCache.ValueConverter = DelegateCache.Instance.ToPriceDisplayType), null));
            // Predicted bars are always drawn as candlesticks, whatever display type the user has
            // chosen for the main series.
            if (predicted) {

                SharedHolder007.Invoke(priceSeries, PriceDisplayType.Candlestick);

            }
            else {
                BindingExpressionFactory.Invoke(priceSeries, FinancialPriceSeries.DisplayTypeProperty, displayTypeBinding);
            }
            SharedHolder080.Invoke(priceSeries, predicted ? SharedHolder1142.Call() : heikinashi ? ResourceLookup.GetHeikinashiLegendItemTemplate(builder.hostControl) : ResourceLookup.GetFinancialPriceLegendItemTemplate(builder.hostControl));
            SeriesTagSetter.Invoke(priceSeries, ResourceLookup.GetLegendItemFinancialBadgeTemplate(builder.hostControl));
            ContentBinder.Invoke(priceSeries, heikinashi ? ResourceLookup.GetAxisTemplate() : ResourceLookup.GetBadgeTemplate());
            BatteryMonitor.Invoke(priceSeries, false);
            SeriesOptionSetter.Invoke(priceSeries, false);
            InstanceHolder0073.Invoke(priceSeries, axisManager.XAxis);
            Holder060.Invoke(SingletonHolder1157.Invoke(priceSeries), 1d);
            YAxisSetter.Invoke(priceSeries, axisManager.GetOrCreateYAxis(chartIndicator));
            // The price series is lifted to the MaxHeight z-index so it draws above other series
            // in the region.
            Holder1103.Invoke(priceSeries, Panel.ZIndexProperty, MaxHeight);
            // The argument is either a whole indicator or one of its items. Any other
            // IChartIndicator makes the cast yield null and throws here.
            var indicator = chartIndicator is ModelView.Models.ViewIndicator ? (ModelView.Models.ViewIndicator)chartIndicator : (chartIndicator as ModelView.Models.ViewIndicatorItem).GetViewIndicator();
            // Heikinashi styles itself from the item it was built for. The other variants take the
            // first item that passes the HasName filter, and indicatorItem is dereferenced below,
            // so that item must exist.
            var indicatorItem = heikinashi ? chartIndicator as ModelView.Models.ViewIndicatorItem : indicator.IndicatorItems.FirstOrDefault(DelegateCache.ViewItemFilter ?? (DelegateCache.ViewItemFilter = DelegateCache.Instance.HasName));
            SeriesTextSetter.Invoke(priceSeries, heikinashi ? ResourceStrings.Lookup(156077) : ResourceStrings.Lookup(106650));
            Holder1103.Invoke(priceSeries, ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(priceSeries, ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // The same double-click command is also set on the object GridColors returns, so
            // double-clicks reach the editor there as well.
            Holder1103.Invoke(GridColors.Invoke(priceSeries), ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(GridColors.Invoke(priceSeries), ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // Only non-heikinashi series clear the drag source on that object and reset the
            // related value to null.
            if (!heikinashi)
            {
                CoreModes.Invoke(GridColors.Invoke(priceSeries), DragDropManager.DragSourceProperty);
                SingletonHolder1084.Invoke(GridColors.Invoke(priceSeries), null);
            }
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            var style = GridFields.Invoke(priceSeries);
            var itemStyle = ResourceLookup.GetItemStyle(indicatorItem);
            // Style precedence: a prefixed key uses the item style directly, and other recognised
            // text is parsed over the item style. Otherwise the series keeps its current value,
            // and null falls back to the indicator defaults.
            if (StyleExtensions.HasStyleKeyPrefix(line != null ? Holder004.Call(line) : null))
            {
                style = itemStyle;
            }
            else if (SingletonMarker007.Call(line != null ? Holder004.Call(line) : null))
            {
                style = StyleExtensions.ParseStyleText(Holder004.Invoke(line), itemStyle);
            }
            if (style == null)
            {
                style = ResolveDefaultStyle(indicatorItem);
            }
            // Predicted bars always get the generic series style, keeping only the two setters
            // MergeStyleSetters copies from the resolved style.
            if (predicted)
            {
                style = MergeStyleSetters(style);
            }
            InstanceHolder0802.Invoke(priceSeries, style);
            SeriesAdder.Invoke(Gimbal.Invoke(axisManager.RegionChartControl.Chart), priceSeries);
        }
        /// <summary>
        /// Resolves the default style from the indicator tree entry that matches the abbreviation.
        /// Raw style text on the matching line is parsed over the item style. A null result is
        /// reported through the message call below, and null is returned.
        /// </summary>
        private static Style ResolveDefaultStyle(IChartIndicator chartIndicator)
        {
            var indicatorItem = chartIndicator as ModelView.Models.ViewIndicatorItem;
            var parentIndicator = indicatorItem == null ? null : indicatorItem.Parent;
            if (parentIndicator == null)
                parentIndicator = chartIndicator as ModelView.Models.ViewIndicator;
            var indicator = parentIndicator;
            // The parent indicator must exist, since its Abbreviation is read without a check.
            var treeIndicator = ModelView.ViewModels.IndicatorCollectionViewModel.Instance.GetIndicatorByAbbreviation(indicator.Abbreviation);
            var line = treeIndicator == null ? null : treeIndicator.FindLine(chartIndicator is ModelView.Models.ViewIndicatorItem ? (long?)((ModelView.Models.ViewIndicatorItem)chartIndicator).Id : null);
            var itemStyle = ResourceLookup.GetItemStyle(chartIndicator);
            var style = StyleExtensions.IsRawStyleText(line != null ? Holder004.Call(line) : null) ? StyleExtensions.ParseStyleText(Holder004.Invoke(line), itemStyle) : itemStyle;
            if (style == null)
            {
                Holder1123.Call(SingletonHolder1002.Call(ResourceStrings.Lookup(156090), chartIndicator != null ? chartIndicator.Abbreviation : null, ResourceStrings.Lookup(4503)));
            }

            // For the indicator whose abbreviation matches this string, when it lives in a
            // different region than its tree entry, the first setter of the parsed style takes its
            // value from the item style. treeIndicator is dereferenced here without a null check.
            if (StringCheck.Call(chartIndicator.Abbreviation, ResourceStrings.Lookup(97933)))
            {
                if (indicator.Region != treeIndicator.Region)
                {
                    Setter itemSetter = FindFirstSetter(itemStyle);
                    Setter styleSetter = FindFirstSetter(style);
                    if (styleSetter != null && itemSetter != null)
                    {
                        if (Holder1323.Invoke(styleSetter) != Holder1323.Invoke(itemSetter))
                        {
                            ChartStyles.Invoke(styleSetter, Holder1323.Invoke(itemSetter));
                        }
                    }
                }
            }
            return style;
        }
        /// <summary>
        /// Returns the generic series style unchanged unless the given style has a series setter or
        /// a label setter. In that case a new style is built from the generic one's two arguments,
        /// with its setters copied first and the matched setters added after them, so they apply
        /// last.
        /// </summary>
        private static Style MergeStyleSetters(Style sourceStyle)
        {
            var style = ResourceLookup.GetSeriesStyle();
            var seriesSetter = SingletonHolder0203.Invoke(sourceStyle).OfType<Setter>().FirstOrDefault(DelegateCache.ActiveSetterFilter ?? (DelegateCache.ActiveSetterFilter = DelegateCache.Instance.IsSeriesSetter));
            var labelSetter = SingletonHolder0203.Invoke(sourceStyle).OfType<Setter>().FirstOrDefault(DelegateCache.SetterSelector ?? (DelegateCache.SetterSelector = DelegateCache.Instance.IsLabelSetter));
            if (seriesSetter != null || labelSetter != null)
            {
                sourceStyle = StyleFactory.Call(SingletonHolder110.Invoke(style), Holder0862.Invoke(style));
                foreach (var setter in SingletonHolder0203.Invoke(style))
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(sourceStyle), setter);
                }
                if (seriesSetter != null)
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(sourceStyle), seriesSetter);
                }
                if (labelSetter != null)
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(sourceStyle), labelSetter);
                }
                style = sourceStyle;
            }
            return style;
        }
        
        /// <summary>
        /// Adds one shading series per indicator, keyed by the abbreviation hash. A second call for
        /// the same indicator returns early, so no duplicates are added.
        /// </summary>
        private static void AddShadingSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator chartIndicator, long seriesId, string title)
        {
            var series = new SeriesIndicatorFilter();
            series.Indicator = chartIndicator.GetViewIndicator();
            series.SeriesUid = series.Indicator.AbbreviationHash;
            if (Utility.Helpers.LinqHelper.IsAny<Series>(Gimbal.Invoke(axisManager.RegionChartControl.Chart), series.MatchesSeriesUid)) return;
            var seriesTitle = series.Indicator.Abbreviation;
            // When the indicator has a copied source, the series title is extended with text taken
            // from that copy.
            if (IndicatorCopier.Invoke(series.Indicator.Indicator) != null)
            {
                seriesTitle = SingletonHolder1002.Call(seriesTitle, ResourceStrings.Lookup(144558), BuilderTextExtractor.Invoke(IndicatorCopier.Invoke(series.Indicator.Indicator)));
            }
            var shadingSeries = CreateSeries2<ModelView.CustomSeries.ShadingSeries>(builder, axisManager, chartIndicator, series.SeriesUid, seriesTitle);
            Holder1103.Invoke(shadingSeries, ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(shadingSeries, ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, chartIndicator);
            System.Windows.Data.BindingExpression itemsBinding = ViseHolder.Invoke(shadingSeries, Series.ItemsSourceProperty, TextFormatter.Call(ResourceStrings.Lookup(155804), series.SeriesUid));
            SeriesTemplateSetter.Invoke(shadingSeries, SingletonHolder0264.Call());
            MarkerTypeSetter.Invoke(shadingSeries, MarkerType.None);
            SingletonHolder0662.Invoke(shadingSeries, axisManager.XAxis);
            Outrigger.Invoke(shadingSeries, axisManager.GetOrCreateYAxis(chartIndicator));
            // Starts collapsed. The visibility binding below then takes control from the
            // indicator.
            VisibilitySetter.Invoke(shadingSeries, Visibility.Collapsed);
            InstanceHolder0802.Invoke(shadingSeries, CreateIndicatorStyle(series.Indicator));
            // Shading uses the MaxWidth z-index, a different layer from the price series.
            Holder1103.Invoke(shadingSeries, Panel.ZIndexProperty, MaxWidth);
            System.Windows.Data.Binding visibilityBinding = BindingFactory.Call(ResourceStrings.Lookup(134069));
            SingletonHolder0310.Invoke(visibilityBinding, InstanceHolder0133.Call(DelegateCache.VisibilityConverter ?? (DelegateCache.VisibilityConverter = DelegateCache.Instance.ToCollapsedVisibility), null));
            BindingSourceSetter.Invoke(visibilityBinding, series.Indicator);
            BindingExpressionFactory.Invoke(shadingSeries, System.Windows.UIElement.VisibilityProperty, visibilityBinding);
            // The predictive and actual shades bind the same property path on two different items.
            // If no item matches, the binding source is null.
            System.Windows.Data.Binding predictiveBinding = BindingFactory.Call(ResourceStrings.Lookup(95969));
            BindingSourceSetter.Invoke(predictiveBinding, series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesIndicatorAbbreviation));
            BindingExpressionFactory.Invoke(shadingSeries, ModelView.CustomSeries.ShadingSeries.IsPredictiveShadeVisibleProperty, predictiveBinding);
            System.Windows.Data.Binding actualBinding = BindingFactory.Call(ResourceStrings.Lookup(95969));
            BindingSourceSetter.Invoke(actualBinding, series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesRelatedAbbreviation));
            BindingExpressionFactory.Invoke(shadingSeries, ModelView.CustomSeries.ShadingSeries.IsActualShadeVisibleProperty, actualBinding);
            SeriesAdder.Invoke(Gimbal.Invoke(axisManager.RegionChartControl.Chart), shadingSeries);
        }
    }
}
