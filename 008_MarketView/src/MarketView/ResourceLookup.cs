/*
 * Resolves WPF resources by key for the chart, legend, dialog, list and report views: styles, data
 * and control templates, context menus, brushes, effects and images. There are two lookup paths.
 * Element-scoped getters pass a starting element to GetResource, which searches from that element
 * outward. Application-wide getters go through FindResource<A>, which searches only from
 * Application.Current and writes a debug line on a miss. Many keys are not literals; they are
 * fetched at call time from ResourceStrings.Lookup by numeric id. Most getters return null when
 * nothing matches, but GetPriceSeriesDisplayTypeButtonContent, GetEmptyValue and GetNullValue call
 * Application.FindResource and throw instead. The class keeps no state of its own.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

using System.Windows.Data;
using System.Windows.Markup;

using Infragistics.Controls.Charts;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Interactions;
using Infragistics.Windows.Reporting;
using ModelView.Views;

namespace MarketView
{
    internal static partial class ResourceLookup
    {
        /// <summary>
        /// Searches the element's resources, its parents' and the application's; null on a miss.
        /// </summary>
        internal static object GetResource(this FrameworkElement startFrom, object key)
        {
            // TryFindResource is used rather than FindResource so that a missing key yields null
            // instead of an exception. Callers then apply an `as` cast, so a resource of the wrong
            // type also comes back as null.
            return startFrom.TryFindResource(key);
        }

        internal static Style GetDialogStyle(XamDialogWindow startFrom)
        {
            // The search starts at the dialog window, so the nearest DialogStyle wins: one defined
            // on the dialog or an ancestor is used before an application-level one.
            return startFrom.GetResource("DialogStyle") as Style;
        }


        /// <summary>
        /// Handy little routine to get a resource and log a message if it is not there.
        /// </summary>
        /// <typeparam name="A"></typeparam>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        internal static A FindResource<A>(string resourceName) where A : class
        {
            // The null-conditional covers the case where no Application instance exists; the
            // result is then null and is logged like any other miss. The search starts at the
            // application, so resources that exist only in a window's or control's own Resources
            // are not found here.
            object resource = Application.Current?.TryFindResource(resourceName);
            // A resource that exists under the key but has another type counts as missing. For
            // example, a Style stored under a key requested as DataTemplate gives null and the
            // same debug line.
            A found = resource as A;
            if (found == null)
                System.Diagnostics.Debug.WriteLine($"Could not find control resource {resourceName} of type {typeof(A).Name}");
            return found;
        }

        internal static Style GetDefaultStyle()
        {
            return FindResource<Style>("BoundBoxTypeButton");
        }
        internal static ContextMenu GetChartContextMenu()
        {
            return FindResource<ContextMenu>("BoundBoxContextMenu");
        }
        internal static ContextMenu GetSeriesContextMenu()
        {
            return FindResource<ContextMenu>("ProbeContextMenu");
        }
        internal static ControlTemplate GetDefaultTemplate()
        {
            return FindResource<ControlTemplate>("ProbeEndPointTemplate");
        }
        internal static DataTemplate GetToggleDataTemplate(bool anchorAtStart)
        {
            // Passing true selects "ProbeRayStartEndPointDataTemplate" and false selects
            // "ProbeRayEndPointDataTemplate".
            return FindResource<DataTemplate>(anchorAtStart == true ? "ProbeRayStartEndPointDataTemplate" : "ProbeRayEndPointDataTemplate");
        }
        internal static ControlTemplate GetToolTipTemplate()
        {
            return FindResource<ControlTemplate>("LinearEndPointTemplate");
        }
        internal static BitmapImage GetDefaultImage()
        {
            return FindResource<BitmapImage>("Icon_Color");
        }

        internal static object GetPriceSeriesDisplayTypeButtonContent(FinancialPriceSeries series)
        {
            // Unlike FindResource<A>, Application.FindResource throws when the key is absent, so a
            // missing icon surfaces as an exception rather than null. Every display type other
            // than Candlestick falls through to Icon_OHC.
            if (series.PriceDisplayType == PriceDisplayType.Candlestick)
                return Application.Current.FindResource("Icon_Candlestick");
            return Application.Current.FindResource("Icon_OHC");
        }


        internal static ContextMenu GetLegendContextMenu()
        {
            return FindResource<ContextMenu>("TradePanelContextMenu");
        }

        internal static Style GetScrollBarStyle(ScrollBar startFrom)
        {
            // The search starts at the scroll bar, so a NoThumbScrollBar style defined closer to
            // it overrides an application-wide one.
            return startFrom.GetResource("NoThumbScrollBar") as Style;
        }

        internal static XmlDataProvider GetAboutProvider(AboutBoxView startFrom)
        {
            // Returns null if the key is missing or holds something other than an XmlDataProvider.
            return startFrom.GetResource("AboutResourceStrings") as XmlDataProvider;
        }

        internal static Style GetStyleOrDefault(FrameworkElement startFrom, string indicatorBaseAbbreviation)
        {
            // This is a two-step fallback: first the style keyed by the abbreviation itself, then
            // the generic "LineSeries" style. The result is null only if both are missing. Both
            // lookups start at startFrom.
            Style indicatorStyle = startFrom.GetResource(indicatorBaseAbbreviation) as Style;
            if (indicatorStyle == null)
                indicatorStyle = startFrom.GetResource("LineSeries") as Style;
            return indicatorStyle;
        }
        internal static Style GetNamedStyle(FrameworkElement startFrom, string baseAbbreviation)
        {
            // With baseAbbreviation "X", the lookup tries "X_LegendItem_Text" and then
            // "BaseLegendItem_Text". Nothing is logged on a miss because GetResource, not
            // FindResource<A>, is used.
            Style indicatorStyle = startFrom.GetResource($"{baseAbbreviation}_LegendItem_Text") as Style;
            if (indicatorStyle == null)
                indicatorStyle = startFrom.GetResource("BaseLegendItem_Text") as Style;
            return indicatorStyle;
        }

        internal static Brush GetDefaultBrush()
        {
            return FindResource<Brush>("WhiteBrushForBackground");
        }

        internal static Style GetIndicatorStyle(string baseAbbreviation)
        {
            // Searches from the application only, with no fallback style and no debug line, unlike
            // GetStyleOrDefault.
            return Application.Current.TryFindResource(baseAbbreviation) as Style;
        }

        internal static DataTemplate GetPriceTemplate()
        {
            return FindResource<DataTemplate>("NonFinancialSeriesLegendItem_Template");
        }
        internal static DataTemplate GetVolumeTemplate()
        {
            return FindResource<DataTemplate>("FinancialSeriesLegendItem_Template");
        }
        internal static DataTemplate GetIndicatorTemplate()
        {
            return FindResource<DataTemplate>("ChartBadgeLegendItemTemplate");
        }

        internal static DataTemplate GetLegendItemFinancialBadgeTemplate(UserControl control)
        {
            // Uses the same key as GetIndicatorTemplate but searches from the control outward, so
            // a template defined in the control's resources takes precedence over the
            // application-level one.
            return control.GetResource("ChartBadgeLegendItemTemplate") as DataTemplate;
        }

        internal static DataTemplate GetBadgeTemplate()
        {
            return FindResource<DataTemplate>("DateBadgeLegendItemTemplate");
        }
        internal static DataTemplate GetAxisTemplate()
        {
            return FindResource<DataTemplate>("DropDownLegendItemTemplate");
        }
        internal static DataTemplate GetMarkerTemplate()
        {
            return FindResource<DataTemplate>("FinancialDropDownLegendItemTemplate");
        }

        internal static Style GetMarkerStyle()
        {
            // The key is resolved at call time through ResourceStrings.Lookup. If the resulting
            // key is absent from the resources, the result is null and a debug line is written.
            return FindResource<Style>(ResourceStrings.Lookup(13502));
        }

        internal static object GetLegendDataTemplate()
        {
            // Declared as returning object, yet the lookup still requires a DataTemplate, so any
            // other resource under the key yields null.
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13573));
        }

        internal static Style GetStyleByName(string resourceName)
        {
            return FindResource<Style>(resourceName);
        }
        internal static Style GetSeriesStyle()
        {
            // Routes through GetStyleByName, which is equivalent to calling FindResource<Style>
            // with the looked-up key.
            return GetStyleByName(ResourceStrings.Lookup(13618));
        }

        internal static DataTemplate GetCrosshairTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13639));
        }
        internal static DataTemplate GetTrendlineTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13694));
        }
        internal static DataTemplate GetLabelTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13737));
        }
        internal static DataTemplate GetGridTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13788));
        }
        internal static DataTemplate GetCalloutTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13831));
        }
        internal static DataTemplate GetSplitterTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13894));
        }
        internal static DataTemplate GetHeaderTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13937));
        }
        internal static DataTemplate GetFooterTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(13992));
        }
        internal static DataTemplate GetRowTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(14045));
        }

        internal static ContextMenu GetAxisContextMenu()
        {
            // All the context-menu getters resolve to the resource stored under their key, so the
            // same ContextMenu instance may be handed to more than one caller unless the resource
            // is marked as non-shared.
            return FindResource<ContextMenu>(ResourceStrings.Lookup(14117));
        }
        internal static ContextMenu GetZoomContextMenu()
        {
            return FindResource<ContextMenu>(ResourceStrings.Lookup(14166));
        }
        internal static ContextMenu GetToolbarContextMenu()
        {
            return FindResource<ContextMenu>(ResourceStrings.Lookup(14221));
        }
        internal static ContextMenu GetPlotContextMenu()
        {
            return FindResource<ContextMenu>(ResourceStrings.Lookup(14272));
        }
        internal static ContextMenu GetTitleContextMenu()
        {
            return FindResource<ContextMenu>(ResourceStrings.Lookup(14327));
        }

        internal static Style GetLegendStyle()
        {
            return FindResource<Style>(ResourceStrings.Lookup(14360));
        }
        internal static DataTemplate GetBandTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(14403));
        }

        internal static DataTemplate GetFinancialPriceLegendItemTemplate(UserControl chartView)
        {
            // The search starts at the chart view, so a legend-item template declared in that
            // view's Resources is found. FindResource<A> would miss it because it starts at the
            // application.
            return chartView.GetResource("FinancialPriceLegendItem_Template") as DataTemplate;
        }
        internal static DataTemplate GetHeikinashiLegendItemTemplate(UserControl chartView)
        {
            // Returns null when the template is missing; no debug line is written on this path.
            return chartView.GetResource("HeikenAshiLegendItem_Template") as DataTemplate;
        }

        internal static DataTemplate GetCandleTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(14562));
        }
        internal static DataTemplate GetOhlcTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(14613));
        }

        internal static ControlTemplate GetPanelTemplate()
        {
            return FindResource<ControlTemplate>(ResourceStrings.Lookup(14679));
        }

        internal static object GetEmptyValue()
        {
            // Throws if the key is absent and performs no type check; the caller receives whatever
            // object is stored.
            return Application.Current.FindResource(ResourceStrings.Lookup(14724));
        }
        internal static object GetNullValue()
        {
            // Behaves like GetEmptyValue but uses a different key id.
            return Application.Current.FindResource(ResourceStrings.Lookup(14745));
        }

        internal static Brush GetBackgroundBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(14802));
        }

        internal static Style GetListViewGroupItem(ListView listView)
        {
            // The search starts at the list view, so a style defined on the list view or its
            // ancestors is used before an application-level one.
            return listView.GetResource(ResourceStrings.Lookup(14898)) as Style;
        }

        internal static void ApplyReportTemplates(Report report, UserControl view)
        {
            // The Resources indexer looks only in the view's own dictionary and its merged
            // dictionaries, not in parents or the application. A missing key therefore sets the
            // report property to null. Each of the three assignments resolves independently, so
            // one missing template does not affect the others.
            report.PageContentTemplate = view.Resources[ResourceStrings.Lookup(14933)] as DataTemplate;
            report.PageHeaderTemplate = view.Resources[ResourceStrings.Lookup(14974)] as DataTemplate;
            report.PageFooterTemplate = view.Resources[ResourceStrings.Lookup(15029)] as DataTemplate;
        }

        internal static Style GetHeaderStyle()
        {
            return FindResource<Style>(ResourceStrings.Lookup(15084));
        }

        internal static BitmapImage GetLogoImage()
        {
            return FindResource<BitmapImage>(ResourceStrings.Lookup(15129));
        }
        internal static BitmapImage GetStatusImage(bool isOk)
        {
            // When isOk is true the key comes from id 15167; when false it comes from id 15152.
            return FindResource<BitmapImage>(isOk == true ? ResourceStrings.Lookup(15167) : ResourceStrings.Lookup(15152));
        }
        internal static BitmapImage GetWarningImage()
        {
            return FindResource<BitmapImage>(ResourceStrings.Lookup(15194));
        }
        internal static BitmapImage GetErrorImage()
        {
            return FindResource<BitmapImage>(ResourceStrings.Lookup(15217));
        }

        internal static DataTemplate GetNoDataTemplate()
        {
            return FindResource<DataTemplate>(ResourceStrings.Lookup(15248));
        }
        internal static Style GetToolbarStyle()
        {
            return FindResource<Style>(ResourceStrings.Lookup(15291));
        }

        internal static Brush GetHighlightBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(15318));
        }
        internal static Brush GetBorderBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(15347));
        }
        internal static Effect GetShadowEffect()
        {
            // Requests the base Effect type, so any effect subclass stored under the key is
            // accepted.
            return FindResource<Effect>(ResourceStrings.Lookup(15378));
        }
        internal static SolidColorBrush GetAccentBrush()
        {
            // Requires a SolidColorBrush specifically; a gradient or other Brush under this key is
            // treated as missing and logged.
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15407));
        }
        internal static SolidColorBrush GetForegroundBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15434));
        }
        internal static SolidColorBrush GetPositiveBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15465));
        }
        internal static SolidColorBrush GetNegativeBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15506));
        }
        internal static Brush GetGridBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(15537));
        }
        internal static SolidColorBrush GetAxisBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15584));
        }
        internal static SolidColorBrush GetSelectionBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15627));
        }
        internal static SolidColorBrush GetHoverBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15670));
        }
        internal static SolidColorBrush GetMutedBrush()
        {
            return FindResource<SolidColorBrush>(ResourceStrings.Lookup(15715));
        }
        internal static LinearGradientBrush GetUpGradient()
        {
            // Only a LinearGradientBrush matches; a solid brush stored under this key gives null.
            return FindResource<LinearGradientBrush>(ResourceStrings.Lookup(15760));
        }
        internal static LinearGradientBrush GetDownGradient()
        {
            return FindResource<LinearGradientBrush>(ResourceStrings.Lookup(15783));
        }
        internal static Brush GetBackdropBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(15810));
        }
        internal static Brush GetOverlayBrush()
        {
            return FindResource<Brush>(ResourceStrings.Lookup(15865));
        }

        internal static Color GetPrimaryColor()
        {
            // The brush is fetched and its Color read here, so a change to the key's resource type
            // breaks only this method.
            SolidColorBrush brush = FindResource<SolidColorBrush>(ResourceStrings.Lookup(15914));
            // Color is a value type and cannot be null, so a miss maps to Colors.Transparent
            // (alpha 0). Callers cannot tell a missing resource from a brush that is itself
            // transparent.
            if (brush == null)
                return Colors.Transparent;
            return brush.Color;
        }

        internal static ControlTemplate GetPopupTemplate()
        {
            // Returns null on a miss, like the other ControlTemplate getters, and logs through
            // FindResource<A>.
            return FindResource<ControlTemplate>(ResourceStrings.Lookup(15943));
        }
        internal static Style GetPanelStyle()
        {
            return FindResource<Style>(ResourceStrings.Lookup(15952));
        }
        internal static DataTemplate GetEmptyTemplate()
        {
            // Uses the same application-wide path as the other template getters; null means the
            // key is missing or not a DataTemplate.
            return FindResource<DataTemplate>(ResourceStrings.Lookup(15999));
        }
    }
}
