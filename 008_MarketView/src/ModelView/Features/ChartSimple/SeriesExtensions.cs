using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// Reads the indicator a chart series draws: the series builder puts it in the data context of
    /// the series' legend item, which also carries the series' context menu.
    /// </summary>
    internal static class SeriesExtensions
    {
        /// <summary>
        /// The legend item of the series, which holds its context menu and indicator.
        /// </summary>
        public static FrameworkElement GetContextMenuAtom(this Series series) => series.LegendItem as FrameworkElement;

        public static T GetControl<T>(this Series series) where T : class => series.LegendItem as T;

        public static object GetDataItemFromControl(this FrameworkElement control) => control.DataContext;

        public static object GetPropertyValue(this DependencyObject target, DependencyProperty property) => target.GetValue(property);

        /// <summary>
        /// True when the series draws the indicator or one of its items.
        /// </summary>
        public static bool HasIndicatorName(this Series series, ViewIndicator indicator)
        {
            var item = series.GetContextMenuAtom()?.DataContext;
            return ReferenceEquals(item, indicator) || (item as ViewIndicatorItem)?.Parent == indicator;
        }

        /// <summary>
        /// True when the series draws the item, or its whole indicator.
        /// </summary>
        public static bool HasIndicatorItemName(this Series series, ViewIndicatorItem indicatorItem)
        {
            var item = series.GetContextMenuAtom()?.DataContext;
            return ReferenceEquals(item, indicatorItem) || ReferenceEquals(item, indicatorItem.Parent);
        }
    }
}
