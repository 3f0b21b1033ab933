using System.Linq;
using BusinessServer;
using DataModel;
using Shared;

namespace MarketView
{
    /// <summary>
    /// Names the indicator column properties use: the marker of a custom column heading, the reports
    /// a column applies to and the property grid's sub-group of tree indicators.
    /// </summary>
    internal static class XpsScope
    {
        /// <summary>
        /// One character in front of a heading the user wrote. The sources do not give the
        /// character; "*" stands in for it.
        /// </summary>
        internal const string Cumulative = "*";

        // The report and sub-group names, as the comments of ViewIndicator.Column give them.
        internal const string HistoryReport = "History";

        internal const string DataCheckSummaryReport = "DataCheck";

        internal const string ModelNavigator = "Navigator";
    }

    /// <summary>
    /// Indicators whose columns the property grid treats apart.
    /// </summary>
    internal static class XpsViewObject
    {
        internal const string Composition = "Composition";

        internal const string Growth = "Growth";

        /// <summary>
        /// An indicator of the IntelliScan group, whose column headings are fixed.
        /// </summary>
        internal static bool IsQuickViewCategory(string baseAbbreviation) =>
            IndicatorManager.Instance.GetIndicatorsByGroupType(IndicatorGroupType.IntelliScan).Any(i => i.Abbreviation == baseAbbreviation);
    }
}
