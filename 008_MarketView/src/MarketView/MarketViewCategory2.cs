/*
 * Builds a view category whose markets are the ones that match the category name and are not on an
 * enterprise path, sorted by market name. Whether the category is registered is worked out once
 * from the subscription state and then cached. Trial is always false. A symbol matches if the base
 * rules accept it or if its market id equals one of this category's markets.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView {
    internal sealed class MarketViewCategory2 : ModelView.Models.ViewCategory {
        internal MarketViewCategory2(ModelView.Models.ViewCategoryType a, string b) : base(a, b) {
        }

        internal MarketViewCategory2(ModelView.Models.ViewCategoryType a, DataModel.Category b) : base(a, b) {
        }

        public override bool IsRegisteredByItself {
            get {
                // The value is computed on the first read only, so later subscription changes are
                // not picked up by this instance.
                if(this.isRegisteredByItselfCache.HasValue) {
                    return this.isRegisteredByItselfCache.GetValueOrDefault();

                } else {
                    var bValue = StockClubMarkets.HasValidSubscription() && !StockClubMarkets.IsLatestPackDue();

                    this.isRegisteredByItselfCache = bValue;

                    return this.isRegisteredByItselfCache.GetValueOrDefault();
                }
            }
        }

        public override bool IsTrial { get { return false; } }

        protected override List<ComplexMarket> GetMarketsToLoad() {
            return this.GetCategoryMarkets();
        }

        public override bool Matches(ViewSymbol a) {
            var viewSym = new {
                Symbol = a
            };

            // A null symbol or a symbol with a null market is compared against a null id instead
            // of throwing.
            return base.Matches(viewSym.Symbol) || LinqHelper.IsAny(Markets, x => x.MarketId == (viewSym.Symbol?.Market != null ? viewSym.Symbol.Market.MarketId : default(long?)));
        }


        private List<ComplexMarket> GetCategoryMarkets() {
            // Each call builds a new list, sorted by MarketName.
            return MarketProvider.cf74c20d2d15aa6583d86c62ec355a958(InstanceHolder115.c70d591113923c0909dd60fc40278639d()).Where(IsCategoryMarket).OrderBy(x => x.MarketName).ToList();
        }

        private Boolean IsCategoryMarket(ComplexMarket a) {
            // The category name decides membership first, and enterprise-path markets are excluded
            // even when their name matches.
            if(StockClubMarkets.IsMatchingMarket(a, this.Name)) {
                return !StockClubMarkets.IsEnterprisePath(SageHolder.cf74c20d2d15aa6583d86c62ec355a958(a));
            }

            return false;
        }
    }
}
