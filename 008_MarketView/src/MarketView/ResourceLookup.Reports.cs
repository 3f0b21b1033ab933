using System.Windows;
using Infragistics.Windows.Reporting;

namespace MarketView
{
    internal static partial class ResourceLookup
    {
        /// <summary>
        /// Sets header and footer only; the page content template on the report is left unchanged.
        /// </summary>
        internal static void ApplyReportTemplates(Report report, HistoryReportControl view)
        {
            report.PageFooterTemplate = view.Resources[ResourceStrings.Lookup(15029)] as DataTemplate;
            report.PageHeaderTemplate = view.Resources[ResourceStrings.Lookup(14974)] as DataTemplate;
        }

        /// <summary>
        /// Sets header and footer only, in the same way as the HistoryReportControl overload; the
        /// content template is not touched.
        /// </summary>
        internal static void ApplyReportTemplates(Report report, IntelliScanGridView view)
        {
            report.PageFooterTemplate = view.Resources[ResourceStrings.Lookup(15029)] as DataTemplate;
            report.PageHeaderTemplate = view.Resources[ResourceStrings.Lookup(14974)] as DataTemplate;
        }
    }
}
