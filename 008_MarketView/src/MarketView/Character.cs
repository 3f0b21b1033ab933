namespace MarketView
{
    /// <summary>
    /// The base abbreviations of the price items that every grid row carries (the bar's own
    /// values), which the indicator columns leave out.
    /// </summary>
    internal static class Character
    {
        internal const string ID = nameof(ID);
        internal const string A = nameof(A);
        internal const string S = nameof(S);
        internal const string F = nameof(F);
        internal const string T = nameof(T);
        internal const string U = nameof(U);
    }
}
