using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// Whether IntelliScan grids filter rows through the form filter.
    /// </summary>
    internal static class RowHighlighter
    {
        /// <summary>
        /// True unless the legacy filters are chosen; the form filter needs the advanced filters'
        /// licence.
        /// </summary>
        internal static bool IsEnabled() =>
            !ApplicationContext.Instance.LegacyIntellisScanFilters && ApplicationContext.Instance.IsAdvancedFilterLicensed;
    }
}
