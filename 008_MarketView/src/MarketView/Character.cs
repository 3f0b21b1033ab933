namespace MarketView
{
    /// <summary>
    /// The base abbreviations whose grid columns keep their full labels (ViewFieldBuilder); each
    /// constant holds its own name.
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
