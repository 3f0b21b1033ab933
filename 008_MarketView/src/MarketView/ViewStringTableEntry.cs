namespace MarketView
{
    /// <summary>
    /// The view strings of the program's string table, read by entry. Like ResourceStrings, the table
    /// is not part of the sources, so every entry reads as an empty string.
    /// </summary>
    internal static class ViewStringTableEntry
    {
        internal enum Entry
        {
            RangeDate,
        }

        internal const Entry RangeDate = Entry.RangeDate;

        internal static string Content(Entry entry) => string.Empty;

        internal static string Content(ExceptionsEntry entry) => string.Empty;
    }

    /// <summary>
    /// The error strings of the string table, read through ViewStringTableEntry.
    /// </summary>
    internal enum ExceptionsEntry
    {
        ViewNotFound,
    }
}
