namespace ModelView.Models
{
    /// <summary>
    /// A tree node (category type, category, market) that can tell whether a symbol belongs to it.
    /// </summary>
    internal interface IViewSymbolMatcher
    {
        bool Matches(ViewSymbol symbol);
    }
}
