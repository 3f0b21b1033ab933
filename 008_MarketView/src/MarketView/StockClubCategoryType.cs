/*
 * Defines the stock club category type: it is selectable only with a valid subscription, matches a
 * symbol whose market license code is an eligible candidate, and builds its child categories
 * lazily from the club's market names.
 */
using System.Linq;

using DataModel;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class StockClubCategoryType : ModelView.Models.ViewCategoryType
    {
        #region Methods
        internal StockClubCategoryType() : base(StockClubMarkets.GetCurrentIC)
        { }

        internal override bool CanBeSelected()
        {
            return StockClubMarkets.HasValidSubscription();
        }

        public override bool Matches(ViewSymbol a)
        {
            return StockClubMarkets.IsEligibleCandidate(a?.Market?.LicenseCode);
        }
        #endregion

        #region Fields
        public override bool IsTrial => false;
        #endregion

        #region Implementation       
        protected override void LoadCategories()
        {
            // Children are built only once, so later calls keep the existing collection.
            if (null != childCategories) return;

            // A market name gets a child category only if that child has at least one ViewMarket
            // among its children; empty ones are dropped.
            var subtype = from key in StockClubMarkets.MarketNames.Select(c => new MarketViewCategory2(this, c))
                        .Where(c => c.GetChildren().OfType<ModelView.Models.ViewMarket>().IsAny()) select key;
            childCategories = new SortableObservableCollection<ViewCategory>(subtype);
        }

        protected override bool ComputeIsRegistered()
        {
            return !StockClubMarkets.IsLatestPackDue();
        }

        public override bool IsStockClubCategoryType => true;
        #endregion
    }
}
