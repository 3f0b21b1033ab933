using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Shared;
using DataModel;
using MarketView;
using BusinessServer;
using Utility.Helpers;

namespace ModelView.Models
{
    /// <summary>
    /// A view model of a DataModel.Category.
    /// </summary>
    internal class ViewCategory : ObservableViewModel, ITreeNode, INotifyPropertyChanged, IViewSymbolMatcher
    {        
        #region Data Fields
        /// <summary>
        /// The underlying data object. 
        /// </summary>
        protected readonly DataModel.Category category;

        /// <summary>
        /// The Category Type
        /// </summary>
        protected readonly ViewCategoryType categoryType;

        /// <summary>
        /// Cached value of whether this category can be accessed in its group.
        /// </summary>
        protected bool? isRegisteredCache;

        // The stock market data for this category
        protected SortableObservableCollection<ViewMarket> markets;

        // Cached value of whether the category is registered by itself
        protected bool? isRegisteredByItselfCache;

        // Cached trial state
        protected bool? isTrialCache;
        #endregion

        #region Constructors/Finalizer
        /// <summary>
        /// Construct the view category from a category name
        /// </summary>
        internal ViewCategory(ViewCategoryType type, string name) { category = new DataModel.Category { Name = name }; categoryType = type; }

        /// <summary>
        /// Construct the view category from a data model category
        /// </summary>
        internal ViewCategory(ViewCategoryType type, DataModel.Category data) { category = data; categoryType = type; }
        #endregion

        #region Properties/Indexers
        /// <summary>
        /// Get whether this category can be accessed in the group of its category type
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                // The cache is filled on first read and never cleared here, so later changes to
                // subscription, pack or lookup state are not seen until a new ViewCategory is
                // built. The setter is the only path that raises a change notification.
                return isRegisteredCache ?? (bool)(isRegisteredCache = CanAccessGroup(
                    categoryType.Group, Name));
            }

            private set { SetProperty(ref isRegisteredCache, value); }
        }

        /// <summary>
        /// Get whether this category was registered by itself
        /// </summary>
        public virtual bool IsRegisteredByItself
        {
            get
            {
                // Check if we've already computed it
                if (isRegisteredByItselfCache.HasValue)
                    return isRegisteredByItselfCache.Value;

                // Now, we need to check if the group has a parent or whether the category has a lookup match
                var registered = categoryType.Group.MappedGroup != null || HasLookupMatch(categoryType.Name, categoryType.Group.Type, Name);

                // Now cache our result
                isRegisteredByItselfCache = registered;

                // return our result
                return isRegisteredByItselfCache.Value;
            }
        }

        /// <summary>
        /// Whether it is a stock club category
        /// </summary>
        public bool IsStockClubCategory
        {
            get { return categoryType.IsStockClubCategoryType; }
        }

        /// <summary>
        /// Whether this is a trial item. 
        /// </summary>
        public virtual bool IsTrial
        {
            // Trial state is read once per node and kept; CanViewCategory and GetMarketsToLoad
            // read CategoryHelper.IsTrial directly instead, so they can disagree with this value after it
            // changes.
            get { return isTrialCache ?? (bool)(isTrialCache = CategoryHelper.IsTrial);}
        }

        /// <summary>
        /// Whether to have a button
        /// </summary>
        public TreeButtonKind TreeButtonMode
        {
            // The feature flag is read on every access and nothing here raises a change
            // notification for it.
            get { return IntelliScanViewModel2.IsFeatureEnabled ? TreeButtonKind.Intelliscan : TreeButtonKind.None; }
        }

        /// <summary>
        /// The badge. None for this node
        /// </summary>
        public BadgeKind Badge { get { return BadgeKind.None; } }

        /// <summary>
        /// Get whether it has children
        /// </summary>
        public bool? HasChildren
        {
            get
            {
                // If our markets are null, return null because we don't know yet
                var m = markets;
                // Null means "not loaded yet", which differs from an empty collection (loaded, no
                // markets); the tree relies on this three-state answer to decide whether to show
                // an expander.
                if (m == null)
                    return null;

                // Otherwise return how many markets we have
                return m.Any();
            }
        }
        #endregion

        #region Interface
        /// <summary>
        /// Return the children
        /// </summary>
        public IEnumerable<ITreeNode> GetChildren()
        {
            // Loading happens on first expansion only; after that the cached collection is
            // returned until ClearMarketsInParallel resets it.
            LoadMarkets();
            return markets;
        }

        /// <summary>
        /// Get/set the markets 
        /// </summary>
        public SortableObservableCollection<ViewMarket> Markets
        {
            get { return markets; }
            set { SetProperty(ref markets, value); }
        }
        #endregion

        #region ITreeNode Implementation
        /// <summary>
        /// The name
        /// </summary>
        public string Name { get { return category.Name ?? string.Empty; } }

        /// <summary>
        /// Return the id.
        /// </summary>
        public long Id { get { return category.Id; } }

        /// <summary>
        /// The parent
        /// </summary>
        public ITreeNode Parent => categoryType;

        /// <summary>
        /// The node type
        /// </summary>
        public ViewCategoryType CategoryType => categoryType;

        /// <summary>
        /// A string desecribing this node type
        /// </summary>
        public string NodeDescription => category.Name;

        /// <summary>
        /// Whether to align the selected item to the parent
        /// </summary>
        public bool AlignToParent => false;

        /// <summary>
        /// Show children.
        /// </summary>
        public bool? ShowChildren => true;
        #endregion

        #region Private/Internal Methods
        /// <summary>
        /// Whether the category can be viewed: always when trial or already registered,
        /// otherwise when it is available at the given group. 
        /// </summary>
        internal static bool CanViewCategory(string typeName, Shared.GroupType group,
            string categoryName, bool registered)
        {
            // If we are trial or registered, we're always registered! Otherwise check 
            if (CategoryHelper.IsTrial || registered)
                return true;

            // Otherwise, check
            return IsCategoryAvailable(typeName, group, categoryName);
        }

        /// <summary>
        /// Whether the category with the given name can be accessed in the given group
        /// </summary>
        internal static bool CanAccessGroup(DataModel.Group group, string categoryName)
        {
            // The default stock club group is accessible unless the latest pack is due
            if (StockClubMarkets.IsDefaultGroupId(group.Id))
                return !StockClubMarkets.IsLatestPackDue();

            // The default catalog group depends on whether themes are enabled
            if (MarketCatalog.IsDefaultGroup(group.Id))
                return MarketCatalog.AreThemesEnabled();

            // Stock club and card groups are accessible when they have a parent or a lookup match
            if (group.IsStockClubGroup || group.IsCardGroup)
            {
                if (group.MappedGroup != null)
                    return true;

                // A parented stock club or card group is open regardless of keys; otherwise only
                // CardLookup is checked, never NameLookup, unlike HasLookupMatch.
                return CategoryHelper.IsLicensed(BuildLookupKey(group.Name, group.Type, categoryName));
            }

            // Otherwise, check the category
            return IsCategoryAvailable(group.Name, group.Type, categoryName);
        }
        #endregion

        #region Matches
        /// <summary>
        /// Return true if the symbol belongs to this category
        /// </summary>
        public virtual bool Matches(ViewSymbol symbol)
        {
            // Check if the category matches
            if (Name != symbol?.Market?.CategoryName)
            {
                // Get the market and return if it's null
                var market = symbol?.Parent as ViewMarket;
                // A symbol whose parent is not a ViewMarket cannot match through extra categories,
                // even if one would apply.
                if (market == null)
                    return false;

                // Otherwise, see if any the market's extra categories match
                return market.ExtraCategories.IsAny(c => c.Id == Id);
            }
            // A null symbol or market yields a null category; this only matches when Name is null,
            // which it never is because Name maps null to empty, so a null symbol falls through to
            // the extra-category check and returns false.
            return true;
        }
        #endregion

        #region ToString
        /// <summary>
        /// Get a string representation
        /// </summary>
        public override string ToString()
        {
            // Example: a ViewCategory named "Energy" prints as "ViewCategory: Energy"; subclasses
            // show their own type name.
            return string.Format("{0}: {1}", GetType().Name, Name);
        }
        #endregion

        #region Static Interface        
        /// <summary>
        /// Clear the markets of all the categories.
        /// </summary>
        public static void ClearMarketsInParallel(IEnumerable<ViewCategory> categories)
        {
            // Only the backing field is reset, so no PropertyChanged is raised for Markets or
            // HasChildren; bound views keep the old collection until they call GetChildren again.
            // Writing the field from worker threads is not synchronised with a LoadMarkets running
            // on the UI thread.
            Parallel.ForEach(categories, a => a.markets = null);
        }

        /// <summary>
        /// Load the children if we need to
        /// </summary>
        private void LoadMarkets()
        {
            // If we've already loaded our markets, we're done
            if (markets != null)
                return;

            // Otherwise, get our markets
            LoadMarkets(GetMarketsToLoad());
        }

        /// <summary>
        /// Load the markets from the sequence given
        /// </summary>
        private void LoadMarkets(IEnumerable<DataModel.ComplexMarket> markets)
        {
            // See if we have any markets
            if (markets.IsAny())
            {
                // Load our stock market associations
                if (this.markets.IsNone())
                {
                    // CanOpenMarketWithCategory is applied here even when GetMarketsToLoad skipped
                    // it (lookup match, parented group or trial), so those exemptions do not reach
                    // the loaded children. The query is lazy and runs once, when the collection
                    // copies it.
                    var models = markets.Where(a => ViewMarket.CanOpenMarketWithCategory(a)).Select(a => new ViewMarket(this, a));
                    this.markets = new SortableObservableCollection<ViewMarket>(models);
                }
            }
            else if (this.markets == null)
            {
                // An empty collection, not null, is stored when there are no markets so
                // HasChildren reports false and the lookup is not repeated on every expansion.
                this.markets = new SortableObservableCollection<ViewMarket>();
            }
        }

        /// <summary>
        /// Return whether there is a lookup match for the given type name, group and category name. 
        /// </summary>
        public static bool HasLookupMatch(string typeName, Shared.GroupType group, string categoryName)
        {
            // Check the lookup key first
            if (CategoryHelper.IsLicensed(BuildLookupKey(typeName, group, categoryName)))
                return true;

            // Otherwise, check the market lookup for the category
            string key;
            // Root-level types and the market-type root build their key from words; every other
            // category uses the plain market lookup, so the same name can give different keys
            // depending on where it sits.
            if (typeName == UiStrings.CategoryRoot || categoryName == UiStrings.MarketTypeRoot)
                key = ViewMarket.BuildMarketLookupFromWords(categoryName, string.Empty);
            else
                key = ViewMarket.BuildMarketLookup(categoryName, string.Empty);                
            
            // Check our key
            return CategoryHelper.IsLicensed(key);
        }

        /// <summary>
        /// Whether the category is available: either it has a lookup match, or the subscription
        /// is valid and a stock club market belongs to the category while the latest pack is not due
        /// </summary>
        public static bool IsCategoryAvailable(string typeName, Shared.GroupType group, string categoryName)
        {
            // A lookup match means it's available
            if (HasLookupMatch(typeName, group, categoryName))
                return true;

            // Without a valid subscription, it's not available
            if (!StockClubMarkets.HasValidSubscription())
                return false;

            // Find the categories with this name
            var candidates = MarketManager.Instance.GetCategoryByName(categoryName);
            // With several categories of the same name only the first one is checked against the
            // stock club markets, so the order MyData returns matters.
            if (candidates.IsNone())
                return false;

            // See if any stock club market is in the first category found
            if (StockClubMarkets.Markets.Any(m => m.CategoryId == candidates.First().Id))
                return !StockClubMarkets.IsLatestPackDue();

            // A valid subscription alone is not enough; the category must hold at least one stock
            // club market.
            return false;
        }

        /// <summary>
        /// Whether the category with the given id is available
        /// </summary>
        public static bool IsCategoryAvailable(string typeName, Shared.GroupType group, long id)
        {
            // a category for the given id
            var category = MarketManager.Instance.GetCategoryById(id);
            // An unknown id counts as unavailable rather than falling back to a name lookup.
            if (category == null)
                return false;

            // Otherwise, lookup by name
            return IsCategoryAvailable(typeName, group, category.Name ?? string.Empty);
        }        

        /// <summary>
        /// Build the lookup key for the given type name, group and category name
        /// </summary>
        internal static string BuildLookupKey(string typeName, GroupType group, string categoryName)
        {
            // All six sector levels share one key format, so a name registered under one sector
            // level also matches the others.
            switch (group)
            {
                case GroupType.Group:
                    return string.Format(UiStrings.GroupLookupFormat, typeName, categoryName);
                case GroupType.Sector:
                case GroupType.Sector1:
                case GroupType.Sector2:
                case GroupType.Sector3:
                case GroupType.Sector4:
                case GroupType.Sector5:
                    return string.Format(UiStrings.SectorLookupFormat, typeName, categoryName);
                default:
                    // Every group type not listed above, including any added later, falls back to
                    // the category format.
                    return string.Format(UiStrings.CategoryLookupFormat, typeName, categoryName);
            }
        }
        #endregion

        #region Helpers        
        /// <summary>
        /// Get the market data models to load for this category
        /// </summary>
        protected virtual List<DataModel.ComplexMarket> GetMarketsToLoad()
        {
            // Get a list of our category's markets
            var markets = MarketManager.Instance.GetComplexMarketsByCategory(category.Id);

            // Without a lookup match for this category, filter the markets
            if (!HasLookupMatch(categoryType.Name, categoryType.Group.Type, Name))

                // If the group has no parent and we're not trial, keep only the markets that can be opened with a category
                if (categoryType.Group.MappedGroup == null && !CategoryHelper.IsTrial)
                    markets = markets.Where(a => ViewMarket.CanOpenMarketWithCategory(a)).ToList();

            // Return our list
            return markets;
        }
        #endregion
    }
}
