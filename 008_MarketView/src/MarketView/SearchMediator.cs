using System.Collections.Generic;

namespace MarketView
{
    /// <summary>
    /// Joins each search box to the search view model that runs its searches: the model becomes the
    /// box's DataContext, and the box's term its query (set before the box's other handlers run).
    /// </summary>
    internal sealed class SearchMediator
    {
        public static SearchMediator Instance { get; } = new SearchMediator();

        private readonly Dictionary<SearchBox, SymbolSearchViewModel2> searches = new Dictionary<SearchBox, SymbolSearchViewModel2>();

        public void AddSearchControl(SearchBox box, SymbolSearchViewModel2 search)
        {
            if (!searches.ContainsKey(box))
                box.TermChanged += (s, term) => GetSearch(box).SearchQuery = term;
            searches[box] = search;
            box.DataContext = search;
        }

        public SymbolSearchViewModel2 GetSearch(SearchBox box) => searches.TryGetValue(box, out var search) ? search : null;
    }
}
