/*
 * Builds the context-menu pieces and lookup helpers used for indicator series on a chart.
 * AddIndicatorMenuItems stores the indicator and gauge group on a context menu and, for bull/bear
 * indicators, binds the OpenChart command there. IndicatorMenuContext carries the symbols, style
 * and parent menu item that AddSymbolMenuItem reads and fills, one correlated symbol per call. The
 * small holder classes keep one indicator in a field so their instance methods can serve as
 * predicates. DelegateCache keeps delegates in static fields that are assigned on first use and
 * then reused.
 */
using DataModel;
using Infragistics.Controls.Charts;
using ModelView.Commands;
using ModelView.CustomSeries;
using ModelView.Models;
using ModelView.ViewModels;
using Shared.TODataService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        private static void AddIndicatorMenuItems(ViewIndicator indicator, ContextMenu contextMenu, GaugeGroup group)
        {
            // The tuple lets later handlers recover both the indicator and its gauge group from
            // the menu's DataContext.
            contextMenu.DataContext = new Tuple<ViewIndicator, GaugeGroup>(indicator, group);

            // Only bull/bear indicators get the OpenChart binding; other indicators leave the
            // menu's bindings unchanged.
            if (indicator.IsBullBear())
                contextMenu.CommandBindings.Add(ModelView.CommandHandlers.CreateCommandBinding(ViewCommands.OpenChart, OpenChartAsync, null));
        }

        /// <summary>
        /// True when any chart series matches the item. Items with a real series index whose parent
        /// has no gauge (or no parent) match on series Name; every other item matches on Uid
        /// against the abbreviation hash.
        /// </summary>
        private static bool HasMatchingSeries(XamDataChart chart, ViewIndicatorItem item) => chart.Series.Any(series =>
        {
            if (item.SeriesIndex is not -1 && item.Parent?.HasGauge() != true)
                return series.Name == IndicatorHelpers.GetQualifiedAbbreviation(item);

            return series.Uid == item.AbbreviationHash.ToString();
        });

        internal static LegendMoveDragHandler CreateSeries<A>(string title) where A : Series, new()
        {
            ErrorLogger.Warn(string.Concat(ResourceStrings.Lookup(156615), title, ResourceStrings.Lookup(156682)));

            return null;
        }

        internal static Setter FindFirstSetter(Style style)
        {
            // The first call stores the delegate in SetterFilter, so later calls reuse it instead
            // of creating a new one; the result is null when no setter targets a TriStatePosition
            // property.
            return style.Setters.OfType<Setter>().FirstOrDefault(DelegateCache.SetterFilter ??= DelegateCache.Instance.IsTriStatePositionSetter);
        }

        internal static Color GetSeriesColor(Style style)
        {
            var color = StyleExtensions.GetStyleColor(style, Series.BrushProperty);
            // The style opacity scales the brush alpha; for example, opacity 0.5 and alpha 255
            // give 127.5, which Math.Round rounds to even, giving 128.
            color = Color.FromArgb((byte)Math.Round(StyleExtensions.GetStyleDouble(style, UIElement.OpacityProperty) * color.A / 255d * 255d), color.R, color.G, color.B);

            return color;
        }

        /// <summary>
        /// Each static field starts null and is filled with a delegate bound to Instance the first
        /// time a caller uses it, as FindFirstSetter does with SetterFilter.
        /// </summary>
        private sealed class DelegateCache
        {
            public static Func<(long, float), float> PointValueSelector;
            public static Func<object, CultureInfo, object> ValueConverter;
            public static Func<ViewIndicatorItem, bool> ViewItemFilter;
            public static Func<Setter, bool> SetterFilter;
            public static Func<Setter, bool> ActiveSetterFilter;
            public static Func<Setter, bool> SetterSelector;
            public static Func<object, CultureInfo, object> VisibilityConverter;
            public static Func<object, CultureInfo, object> PriceDisplayConverter;
            public static Func<Series, bool> SeriesFilter;
            public static Func<Viewbox, UIElement> ViewboxContentSelector;
            public static Func<Viewbox, UIElement> ViewboxElementSelector;
            public static Func<BullBearCorrelatedSymbolItem, long> CorrelatedItemKeySelector;
            public static Func<IndicatorParameter, bool> ParameterFilter;
            public static readonly DelegateCache Instance = new DelegateCache();

            internal float GetValue((long, float) point) => point.Item2;

            /// <summary>
            /// A true value selects OHLC and false selects Candlestick; a value that is not a bool
            /// throws on the cast.
            /// </summary>
            internal object ToPriceDisplayType(object value, CultureInfo culture) => (bool)value ? PriceDisplayType.OHLC : PriceDisplayType.Candlestick;

            internal bool HasName(ViewIndicatorItem item) => item.Name == ResourceStrings.Lookup(106650);

            internal bool IsTriStatePositionSetter(Setter setter) => setter.Property.PropertyType == typeof(TriStatePosition);

            internal bool IsSeriesSetter(Setter setter) => string.Equals(setter.Property.Name, ResourceStrings.Lookup(128224));

            internal bool IsLabelSetter(Setter setter) => string.Equals(setter.Property.Name, ResourceStrings.Lookup(122321));

            internal object ToCollapsedVisibility(object value, CultureInfo culture) => Utility.Wpf.Helpers.DependencyObjectHelper.ToVisibility((bool)value, Visibility.Collapsed);

            internal object ToHiddenVisibility(object value, CultureInfo culture) => Utility.Wpf.Helpers.DependencyObjectHelper.ToVisibility((bool)value, Visibility.Collapsed);

            internal bool HasSeriesTag(Series series) => string.Equals(series.Name, ResourceStrings.Lookup(156699));

            internal UIElement GetViewboxContent(Viewbox viewbox) => viewbox.Child;

            internal UIElement GetViewboxElement(Viewbox viewbox) => viewbox.Child;

            internal long GetCorrelatedItemKey(BullBearCorrelatedSymbolItem item) => item.SymbolId;

            internal bool IsNamedParameter(IndicatorParameter parameter) => parameter.Name == ResourceStrings.Lookup(137951);
        }

        private sealed class IndicatorHolder
        {
            public ViewIndicator Indicator;

            /// <summary>
            /// An element that is not a GaugeIndicator yields a null abbreviation, so it matches
            /// only when the held indicator's abbreviation is also null.
            /// </summary>
            internal bool MatchesUiElementAbbreviation(UIElement element) => string.Equals((element as GaugeIndicator)?.Indicator.Abbreviation, Indicator.Abbreviation);

            internal bool MatchesAbbreviation(GaugeIndicator gauge) => string.Equals(gauge.Indicator.Abbreviation, Indicator.Abbreviation);
        }

        private sealed class IndicatorItemMatcher
        {
            public ViewIndicator Indicator;

            /// <summary>
            /// Non-IndicatorGauge elements give null here, matching only an indicator with a null
            /// abbreviation.
            /// </summary>
            internal bool MatchesUiElement(UIElement element) => string.Equals((element as IndicatorGauge)?.Indicator.Abbreviation, Indicator.Abbreviation);

            internal bool MatchesItem(IndicatorGauge gauge) => string.Equals(gauge.Indicator.Abbreviation, Indicator.Abbreviation);
        }

        /// <summary>
        /// The fields must be set before AddSymbolMenuItem is called; each call reads Symbols,
        /// Indicator, ItemStyle and ParentMenuItem and appends to ViewSymbols.
        /// </summary>
        private sealed class IndicatorMenuContext
        {
            public string MenuHeader;
            public List<long> SymbolIds;
            public List<Symbol> Symbols;
            public List<ViewSymbol> ViewSymbols;
            public ViewIndicator Indicator;
            public Style ItemStyle;
            public MenuItem ParentMenuItem;

            internal bool IsMenuItemNamed(MenuItem menuItem) => menuItem.Name == MenuHeader;

            /// <summary>
            /// Returns -1 when the symbol's id is not in SymbolIds.
            /// </summary>
            internal int GetSymbolIndex(Symbol symbol) => SymbolIds.IndexOf(symbol.Id);

            internal void AddSymbolMenuItem(BullBearCorrelatedSymbolItem item, int index)
            {
                try
                {
                    var symbol = Symbols.FirstOrDefault(symb => symb.Id == item.SymbolId);

                    // A correlated item whose symbol is missing from Symbols is reported to the
                    // debug output and gets no menu item.
                    if (symbol is null)
                    {
                        Debug.WriteLine(string.Format(ResourceStrings.Lookup(213809), (object)item?.SymbolId));
                        return;
                    }

                    var marketId = symbol.MarketId;
                    var market = BusinessServer.DataMgr.Instance.GetComplexMarketById(marketId);
                    var primaryMarket = BusinessServer.MarketManager.Instance.GetMarket(marketId);
                    var category = BusinessServer.MarketManager.Instance.GetCategoryById(market.CategoryId);
                    // The category description is preferred; an empty or null description falls
                    // back to the category name.
                    var categoryName = string.IsNullOrEmpty(category.Description) ? category.Name : category.Description;
                    var viewMarket = ModelView.Models.ViewMarket.Create(market, false);
                    var viewSymbol = new ViewSymbol(market, symbol, true, viewMarket);
                    // The view symbol is added before the menu item is built, so a failure after
                    // this point leaves it in ViewSymbols without a menu item.
                    ViewSymbols.Add(viewSymbol);

                    // The arrow depends on whether value and correlation share a sign. For
                    // example, value 0.3 and correlation -0.8 give signs 1 and -1, so the last arm
                    // is taken. A zero correlation always takes the first arm. A zero value with a
                    // nonzero correlation counts as a different direction.
                    var momentumSign = Math.Sign(item.Value);
                    var correlationSign = Math.Sign(item.Correlation);
                    var sameDirection = momentumSign == correlationSign;
                    var showArrows = Indicator.ShowArrows;
                    var arrow = correlationSign switch
                    {
                        0 => ResourceStrings.Lookup(169418),
                        _ when sameDirection => showArrows ? ResourceStrings.Lookup(169484) : ResourceStrings.Lookup(169450),
                        _ => showArrows ? ResourceStrings.Lookup(169467) : ResourceStrings.Lookup(169437),
                    };
                    var path = ResourceLookup.FindResource<Shape>(arrow);
                    var tbkName = new TextBlock();
                    tbkName.Inlines.Add(new Run(primaryMarket.Name + ResourceStrings.Lookup(3682)));
                    tbkName.Inlines.Add(new Run(string.Concat(ResourceStrings.Lookup(4762), viewSymbol.Name, ResourceStrings.Lookup(213876))) { FontWeight = FontWeights.Bold });
                    tbkName.Inlines.Add(new Run(string.Concat(ResourceStrings.Lookup(4762), categoryName, ResourceStrings.Lookup(213876))) { FontSize = 10 });
                    // The value is shown scaled by 100; 0.25 becomes 25 before formatting.
                    tbkName.Inlines.Add(new Run(string.Format(ResourceStrings.Lookup(213881), (object)(item.Value * 100f))));

                    MenuItem newSymbol = new() { Header = tbkName };
                    newSymbol.Command = ViewCommands.OpenChart;
                    // The OpenChart command carries the view symbol in an array through Tag; a
                    // binding for that command, such as the one added in AddIndicatorMenuItems,
                    // can handle it when this item is placed in that context menu.
                    newSymbol.Tag = ValueHelper.AsArray(viewSymbol);
                    newSymbol.Style = ItemStyle;
                    // IndicatorPointInfo records the indicator, the caller's index and the symbol
                    // id, so the item can be linked back to its data point.
                    newSymbol.DataContext = new IndicatorPointInfo
                    {
                        Indicator = Indicator,
                        Index = index,
                        SymbolId = symbol.Id
                    };
                    newSymbol.Icon = path;

                    ParentMenuItem.Items.Add(newSymbol);
                }
                catch (Exception ex)
                {
                    // Any failure is logged with the item, and that item is skipped without
                    // stopping the other menu items.
                    ErrorLogger.Log(ex, string.Format(ResourceStrings.Lookup(213904), item));
                }
            }
        }

        private sealed partial class GaugeItemFilter
        {
            public ViewIndicator Indicator;
            public bool GaugeOnly;

            internal bool IsItemAvailable(ViewIndicatorItem item)
            {
                // An item not valid for the chart view is rejected outright; otherwise the
                // indicator decides.
                if (item.IsValidFor(ViewKind.Chart))
                    return Indicator.IsItemValid(item);

                return false;
            }
        }
    }
}
