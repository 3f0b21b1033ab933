namespace MarketView
{
    /// <summary>
    /// Named entries of the program's string table, read through the UiStrings resource; the table
    /// is not in the sources, so every entry reads empty.
    /// </summary>
    internal static class StringTable
    {
        internal static string CurrentView => Text(nameof(CurrentView));

        internal static Entry ExportOne => new Entry(nameof(ExportOne));

        internal static Entry ExportAllWithViewCount => new Entry(nameof(ExportAllWithViewCount));

        internal static Entry ExportAllWithViewCountLimiter => new Entry(nameof(ExportAllWithViewCountLimiter));

        private static string Text(string name) => UiStrings.ResourceManager.GetString(name, UiStrings.Culture) ?? string.Empty;

        /// <summary>
        /// An entry with placeholders, filled by Format.
        /// </summary>
        internal readonly struct Entry
        {
            private readonly string name;

            internal Entry(string name) => this.name = name;

            public string Format(params object[] args) => string.Format(Text(name), args);
        }
    }
}
