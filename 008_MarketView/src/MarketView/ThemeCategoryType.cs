/*
 * Defines the theme category type, whose children come from the catalog's themes; it counts as
 * selectable and registered only when at least one theme category is registered by itself.
 */
using System.Linq;

using DataModel;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class ThemeCategoryType : ModelView.Models.ViewCategoryType
    {
        #region Methods
        public ThemeCategoryType() : base(MarketCatalog.ThemeCategoryName)
        { }

        internal override bool CanBeSelected()
        {
            // Loading first makes sure childCategories is set before IsAny is called on it.
            LoadCategories();
            return childCategories.IsAny();
        }

        public override bool Matches(ViewSymbol a)
        {
            // A missing symbol, market or group id becomes -1 before the catalog lookup.
            return MarketCatalog.HasMarketForGroup((a?.Market?.GroupId) ?? -1);
        }
        #endregion

        #region Implementation
        protected override void LoadCategories()
        {
            if (null != childCategories) return;

            var subtype = from key in MarketCatalog.Themes.Select(c => new MarketViewCategory(this, c.Name, (short)c.Id)) where key.IsRegisteredByItself select key;

            childCategories = new SortableObservableCollection<ViewCategory>(subtype);
        }

        protected override bool ComputeIsRegistered()
        {
            return CanBeSelected();
        }

        public override bool IsStockClubCategoryType => false;
        #endregion
    }
}
