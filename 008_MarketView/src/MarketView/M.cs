namespace MarketView
{
    /// <summary>
    /// Markup that marks the parts of a search result's text to show in bold (the matched,
    /// first-differing and last-differing parts).
    /// </summary>
    internal static class M
    {
        internal static class PAR
        {
            public static string InBoldOpen() => "<b>";

            public static string InFirstBoldOpen() => "<b>";

            public static string InLastBoldOpen() => "<b>";

            public static string InBoldClose() => "</b>";
        }
    }
}
