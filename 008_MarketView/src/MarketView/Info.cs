using Infragistics.Windows.DataPresenter;

namespace MarketView
{
    /// <summary>
    /// What the grid converters need to know about a record.
    /// </summary>
    internal static class Info
    {
        /// <summary>
        /// The header rows of an indicator grid are the grid's special records, which hold no
        /// calculated row.
        /// </summary>
        internal static bool GetIsIndicatorGridHeader(Record record) => record.IsSpecialRecord;
    }
}
