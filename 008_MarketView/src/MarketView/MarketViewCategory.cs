using DataModel;
using ModelView.Models;
using System.Collections.Generic;
using Utility.Helpers;

namespace MarketView
{
    /// <summary>
    /// Represents a specialized view category derived from ViewCategory, used for organizing and managing markets within a hierarchical view structure based on a specific category.
    /// </summary>

    /// <remarks>
    /// This internal sealed class extends ViewCategory to provide functionality specific to categorizing markets by a given category in a hierarchical view structure.
    /// It encapsulates the logic for determining its own registration state based on the presence of associated markets.
    /// </remarks>

    /// <seealso cref="ViewCategory"/>

    /// <param name="viewCategoryType">The ViewCategoryType.</param>
    /// <param name="name">The category name.</param>
    /// <param name="categoryId">The CategoryId.</param>
    internal sealed class MarketViewCategory(ViewCategoryType viewCategoryType, string name, short categoryId) : ViewCategory(viewCategoryType, name)
    {
        // Private field to store the CategoryId.
        private readonly short miCategoryId = categoryId;

        /// <summary>
        /// Gets a value indicating whether the view is registered by itself.
        /// </summary>
        public override bool IsRegisteredByItself
        {
            // The result is cached after the first read, so later changes to themes or to the
            // loaded markets are not reflected until the cache is cleared.
            get
            {
                // Check if the value is cached and return it
                if (isRegisteredByItselfCache is { } registered)
                    return registered;

                // Markets are only loaded when themes are enabled, so a disabled check answers
                // without touching the catalog.
                var needsProperRegister = MarketCatalog.AreThemesEnabled();
                // In this branch the cached value is always false, and the markets are not loaded.
                if (!needsProperRegister)
                    return (isRegisteredByItselfCache = needsProperRegister).Value;

                // If null, initialize markets using GetChildren
                if (markets is null)
                    _ = GetChildren();

                // Update and cache the result in isRegisteredByItselfCache
                return (isRegisteredByItselfCache = markets.IsAny()).Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the market is in trial mode.
        /// </summary>
        public override bool IsTrial => false;

        /// <summary>
        /// Retrieves a list of complex market data based on the category ID.
        /// </summary>
        /// <returns>A list of complex market data.</returns>
        protected override List<ComplexMarket> GetMarketsToLoad()
            => MarketCatalog.GetMarketsByKey(miCategoryId);
    }
}
