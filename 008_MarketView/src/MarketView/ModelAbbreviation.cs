namespace MarketView
{
    /// <summary>
    /// Abbreviations of indicator items the views treat apart.
    /// </summary>
    internal static class ModelAbbreviation
    {
        /// <summary>
        /// The three-state neural index item.
        /// </summary>
        internal const string NI3 = "NI3";
    }
}
