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
            var financialIndicatorDisplayStyle = ResourceLookup.GetStyleByName(baseStyleKey);
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            if (line != null)
            {
                var seriesTypeKey = Holder004.Invoke(line);
                if (seriesTypeKey != null)
                {
                    // A prefixed key names a shared resource, so no per-line parsing is attempted.
                    if (StyleExtensions.HasStyleKeyPrefix(seriesTypeKey))
                    {
                        return financialIndicatorDisplayStyle;
                    }
                    var styleIf = StyleExtensions.ParseStyleText(Holder004.Invoke(line), financialIndicatorDisplayStyle);
                    if (styleIf != null)
                    {
                        return styleIf;
                    }
                }
            }
            return financialIndicatorDisplayStyle;
        }
        /// <summary>
        /// Creates an anchored series and gives it the price template. Only types derived from
        /// HorizontalAnchoredCategorySeries with a parameterless constructor qualify.
        /// </summary>
        private static A CreateSeries<A>(IndicatorSeriesBuilder a, RegionAxisManager b, IChartIndicator c, long d, string e) where A : HorizontalAnchoredCategorySeries, new()
        {
            var aaa = CreateAnchoredSeries<A>(a, b, c, d, e);
            ContentBinder.Invoke(aaa, ResourceLookup.GetPriceTemplate());
            SingletonHolder1207.Invoke(aaa, ResourceStrings.Lookup(73114));
            return aaa;
        }
        
        /// <summary>
        /// Always adds the regular price series. A predicted bar series is added on top only when
        /// the symbol is known and not expired.
        /// </summary>
        private static void AddPriceSeries(IndicatorSeriesBuilder b, RegionAxisManager a, IChartIndicator c, long d, string e)
        {
            ConfigurePriceSeries(b, a, c, d, e, false, false);
            // A missing indicator, view model or symbol yields null rather than false, and the
            // converter then decides how null is treated.
            bool? flag = c?.ViewModel?.Symbol == null ? default(bool?) : !c.ViewModel.Symbol.IsExpired;
            if (NullableBoolConverter.Call(ref flag))

            {
                ConfigurePriceSeries(b, a, c, d, e, true, false);
            }
        }
        
        private static void AddHeikinashiSeries(IndicatorSeriesBuilder b, RegionAxisManager a, IChartIndicator c, long d, string e)
        {
            ConfigurePriceSeries(b, a, c, d, e, false, true);
        }
        /// <summary>
        /// Builds one financial price series. Heikinashi takes precedence over predicted when both
        /// flags are set. The series is bound, styled, wired for double-click editing and added to
        /// the chart last, so it is fully configured before it appears.
        /// </summary>
        private static void ConfigurePriceSeries(IndicatorSeriesBuilder b, RegionAxisManager a, IChartIndicator c, long d, string e, bool predicted, bool heikinashi)
        {
            FinancialPriceSeries aa;
            if (heikinashi)
            {
                aa = CreateSeries2<ModelView.CustomSeries.HeikinashiSeries>(b, a, c, d, e);
            }
            else
            {
                aa = predicted ? CreateSeries2<ModelView.CustomSeries.PredictedBarSeries>(b, a, c, d, e) : CreateSeries2<FinancialPriceSeries>(b, a, c, d, e);
            }
            EdgeModeSetter.Call(aa, EdgeMode.Aliased);
            SlotEmberHollow.Invoke(aa, ResourceStrings.Lookup(74244));
            SingletonHolder1125.Invoke(aa, ResourceStrings.Lookup(156026));
            InstanceHolder031.Invoke(aa, ResourceStrings.Lookup(145960));
            SharedHolder043.Invoke(aa, ResourceStrings.Lookup(8405));
            // Each variant reads its items from its own source path, so predicted bars never mix
            // with actual prices.
            string px = heikinashi ? ResourceStrings.Lookup(156035) : predicted ? ResourceStrings.Lookup(106494) : ResourceStrings.Lookup(106463);
            System.Windows.Data.BindingExpression py = ViseHolder.Invoke(aa, Series.ItemsSourceProperty, px);
            System.Windows.Data.Binding pz = BindingFactory.Call(ResourceStrings.Lookup(156064));
            SingletonHolder0310.Invoke(pz, InstanceHolder0133.Call(DelegateCache.ValueConverter ?? (DelegateCache.ValueConverter = DelegateCache.Instance.ToPriceDisplayType), null));
            // Predicted bars are always drawn as candlesticks, whatever display type the user has
            // chosen for the main series.
            if (predicted) {

                SharedHolder007.Invoke(aa, PriceDisplayType.Candlestick);

            }
            else {
                BindingExpressionFactory.Invoke(aa, FinancialPriceSeries.DisplayTypeProperty, pz);
            }
            SharedHolder080.Invoke(aa, predicted ? SharedHolder1142.Call() : heikinashi ? ResourceLookup.GetHeikinashiLegendItemTemplate(b.hostControl) : ResourceLookup.GetFinancialPriceLegendItemTemplate(b.hostControl));
            SeriesTagSetter.Invoke(aa, ResourceLookup.GetLegendItemFinancialBadgeTemplate(b.hostControl));
            ContentBinder.Invoke(aa, heikinashi ? ResourceLookup.GetAxisTemplate() : ResourceLookup.GetBadgeTemplate());
            BatteryMonitor.Invoke(aa, false);
            SeriesOptionSetter.Invoke(aa, false);
            InstanceHolder0073.Invoke(aa, a.XAxis);
            Holder060.Invoke(SingletonHolder1157.Invoke(aa), 1d);
            YAxisSetter.Invoke(aa, a.GetOrCreateYAxis(c));
            // The price series is lifted to the MaxHeight z-index so it draws above other series
            // in the region.
            Holder1103.Invoke(aa, Panel.ZIndexProperty, MaxHeight);
            // The argument is either a whole indicator or one of its items. Any other
            // IChartIndicator makes the cast yield null and throws here.
            var indicator = c is ModelView.Models.ViewIndicator ? (ModelView.Models.ViewIndicator)c : (c as ModelView.Models.ViewIndicatorItem).GetViewIndicator();
            // Heikinashi styles itself from the item it was built for. The other variants take the
            // first item that passes the HasName filter, and indicatorItem is dereferenced below,
            // so that item must exist.
            var indicatorItem = heikinashi ? c as ModelView.Models.ViewIndicatorItem : indicator.IndicatorItems.FirstOrDefault(DelegateCache.ViewItemFilter ?? (DelegateCache.ViewItemFilter = DelegateCache.Instance.HasName));
            SeriesTextSetter.Invoke(aa, heikinashi ? ResourceStrings.Lookup(156077) : ResourceStrings.Lookup(106650));
            Holder1103.Invoke(aa, ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(aa, ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // The same double-click command is also set on the object GridColors returns, so
            // double-clicks reach the editor there as well.
            Holder1103.Invoke(GridColors.Invoke(aa), ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(GridColors.Invoke(aa), ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            // Only non-heikinashi series clear the drag source on that object and reset the
            // related value to null.
            if (!heikinashi)
            {
                CoreModes.Invoke(GridColors.Invoke(aa), DragDropManager.DragSourceProperty);
                SingletonHolder1084.Invoke(GridColors.Invoke(aa), null);
            }
            var line = indicatorItem.ViewModelObject as DataModel.Line;
            var fill = GridFields.Invoke(aa);
            var overlay = ResourceLookup.GetItemStyle(indicatorItem);
            // Style precedence: a prefixed key uses the item style directly, and other recognised
            // text is parsed over the item style. Otherwise the series keeps its current value,
            // and null falls back to the indicator defaults.
            if (StyleExtensions.HasStyleKeyPrefix(line != null ? Holder004.Call(line) : null))
            {
                fill = overlay;
            }
            else if (SingletonMarker007.Call(line != null ? Holder004.Call(line) : null))
            {
                fill = StyleExtensions.ParseStyleText(Holder004.Invoke(line), overlay);
            }
            if (fill == null)
            {
                fill = ResolveDefaultStyle(indicatorItem);
            }
            // Predicted bars always get the generic series style, keeping only the two setters
            // MergeStyleSetters copies from the resolved style.
            if (predicted)
            {
                fill = MergeStyleSetters(fill);
            }
            InstanceHolder0802.Invoke(aa, fill);
            SeriesAdder.Invoke(Gimbal.Invoke(a.RegionChartControl.Chart), aa);
        }
        /// <summary>
        /// Resolves the default style from the indicator tree entry that matches the abbreviation.
        /// Raw style text on the matching line is parsed over the item style. A null result is
        /// reported through the message call below, and null is returned.
        /// </summary>
        private static Style ResolveDefaultStyle(IChartIndicator a)
        {
            var indicatorItem = a as ModelView.Models.ViewIndicatorItem;
            var parentIndicator = indicatorItem == null ? null : indicatorItem.Parent;
            if (parentIndicator == null)
                parentIndicator = a as ModelView.Models.ViewIndicator;
            var indicator = parentIndicator;
            // The parent indicator must exist, since its Abbreviation is read without a check.
            var treeIndicator = ModelView.ViewModels.IndicatorCollectionViewModel.Instance.GetIndicatorByAbbreviation(indicator.Abbreviation);
            var line = treeIndicator == null ? null : treeIndicator.FindLine(a is ModelView.Models.ViewIndicatorItem ? (long?)((ModelView.Models.ViewIndicatorItem)a).Id : null);
            var fill = ResourceLookup.GetItemStyle(a);
            var overlay = StyleExtensions.IsRawStyleText(line != null ? Holder004.Call(line) : null) ? StyleExtensions.ParseStyleText(Holder004.Invoke(line), fill) : fill;
            if (overlay == null)
            {
                Holder1123.Call(SingletonHolder1002.Call(ResourceStrings.Lookup(156090), a != null ? a.Abbreviation : null, ResourceStrings.Lookup(4503)));
            }

            // For the indicator whose abbreviation matches this string, when it lives in a
            // different region than its tree entry, the first setter of the parsed style takes its
            // value from the item style. treeIndicator is dereferenced here without a null check.
            if (StringCheck.Call(a.Abbreviation, ResourceStrings.Lookup(97933)))
            {
                if (indicator.Region != treeIndicator.Region)
                {
                    Setter overlayBackground = FindFirstSetter(fill);
                    Setter actualBackground = FindFirstSetter(overlay);
                    if (actualBackground != null && overlayBackground != null)
                    {
                        if (Holder1323.Invoke(actualBackground) != Holder1323.Invoke(overlayBackground))
                        {
                            ChartStyles.Invoke(actualBackground, Holder1323.Invoke(overlayBackground));
                        }
                    }
                }
            }
            return overlay;
        }
        /// <summary>
        /// Returns the generic series style unchanged unless the given style has a series setter or
        /// a label setter. In that case a new style is built from the generic one's two arguments,
        /// with its setters copied first and the matched setters added after them, so they apply
        /// last.
        /// </summary>
        private static Style MergeStyleSetters(Style a)
        {
            var style = ResourceLookup.GetSeriesStyle();
            var actualBackground = SingletonHolder0203.Invoke(a).OfType<Setter>().FirstOrDefault(DelegateCache.ActiveSetterFilter ?? (DelegateCache.ActiveSetterFilter = DelegateCache.Instance.IsSeriesSetter));
            var overlayBackground = SingletonHolder0203.Invoke(a).OfType<Setter>().FirstOrDefault(DelegateCache.SetterSelector ?? (DelegateCache.SetterSelector = DelegateCache.Instance.IsLabelSetter));
            if (actualBackground != null || overlayBackground != null)
            {
                a = StyleFactory.Call(SingletonHolder110.Invoke(style), Holder0862.Invoke(style));
                foreach (var setter in SingletonHolder0203.Invoke(style))
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(a), setter);
                }
                if (actualBackground != null)
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(a), actualBackground);
                }
                if (overlayBackground != null)
                {
                    InstanceHolder04.Invoke(SingletonHolder0203.Invoke(a), overlayBackground);
                }
                style = a;
            }
            return style;
        }
        
        /// <summary>
        /// Adds one shading series per indicator, keyed by the abbreviation hash. A second call for
        /// the same indicator returns early, so no duplicates are added.
        /// </summary>
        private static void AddShadingSeries(IndicatorSeriesBuilder b, RegionAxisManager a, IChartIndicator c, long d, string e)
        {
            var series = new SeriesIndicatorFilter();
            series.Indicator = c.GetViewIndicator();
            series.SeriesUid = series.Indicator.AbbreviationHash;
            if (Utility.Helpers.LinqHelper.IsAny<Series>(Gimbal.Invoke(a.RegionChartControl.Chart), series.MatchesSeriesUid)) return;
            var ac = series.Indicator.Abbreviation;
            // When the indicator has a copied source, the series title is extended with text taken
            // from that copy.
            if (IndicatorCopier.Invoke(series.Indicator.Indicator) != null)
            {
                ac = SingletonHolder1002.Call(ac, ResourceStrings.Lookup(144558), BuilderTextExtractor.Invoke(IndicatorCopier.Invoke(series.Indicator.Indicator)));
            }
            var ap = CreateSeries2<ModelView.CustomSeries.ShadingSeries>(b, a, c, series.SeriesUid, ac);
            Holder1103.Invoke(ap, ItemAttachedProperties.MouseDoubleClickCommandProperty, SharedHolder0682.Call());
            Holder1103.Invoke(ap, ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, c);
            System.Windows.Data.BindingExpression baa = ViseHolder.Invoke(ap, Series.ItemsSourceProperty, TextFormatter.Call(ResourceStrings.Lookup(155804), series.SeriesUid));
            SeriesTemplateSetter.Invoke(ap, SingletonHolder0264.Call());
            MarkerTypeSetter.Invoke(ap, MarkerType.None);
            SingletonHolder0662.Invoke(ap, a.XAxis);
            Outrigger.Invoke(ap, a.GetOrCreateYAxis(c));
            // Starts collapsed. The visibility binding below then takes control from the
            // indicator.
            VisibilitySetter.Invoke(ap, Visibility.Collapsed);
            InstanceHolder0802.Invoke(ap, CreateIndicatorStyle(series.Indicator));
            // Shading uses the MaxWidth z-index, a different layer from the price series.
            Holder1103.Invoke(ap, Panel.ZIndexProperty, MaxWidth);
            System.Windows.Data.Binding visibilityBinding = BindingFactory.Call(ResourceStrings.Lookup(134069));
            SingletonHolder0310.Invoke(visibilityBinding, InstanceHolder0133.Call(DelegateCache.VisibilityConverter ?? (DelegateCache.VisibilityConverter = DelegateCache.Instance.ToCollapsedVisibility), null));
            BindingSourceSetter.Invoke(visibilityBinding, series.Indicator);
            BindingExpressionFactory.Invoke(ap, System.Windows.UIElement.VisibilityProperty, visibilityBinding);
            // The predictive and actual shades bind the same property path on two different items.
            // If no item matches, the binding source is null.
            System.Windows.Data.Binding predictiveBinding = BindingFactory.Call(ResourceStrings.Lookup(95969));
            BindingSourceSetter.Invoke(predictiveBinding, series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesIndicatorAbbreviation));
            BindingExpressionFactory.Invoke(ap, ModelView.CustomSeries.ShadingSeries.IsPredictiveShadeVisibleProperty, predictiveBinding);
            System.Windows.Data.Binding actualBinding = BindingFactory.Call(ResourceStrings.Lookup(95969));
            BindingSourceSetter.Invoke(actualBinding, series.Indicator.IndicatorItems.FirstOrDefault(series.MatchesRelatedAbbreviation));
            BindingExpressionFactory.Invoke(ap, ModelView.CustomSeries.ShadingSeries.IsActualShadeVisibleProperty, actualBinding);
            SeriesAdder.Invoke(Gimbal.Invoke(a.RegionChartControl.Chart), ap);
        }
    }
}
