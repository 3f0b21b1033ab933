/*
 * Wraps a Group as a root tree node whose children are its categories, loaded lazily and kept once
 * built. GetChildren and CanBeSelected are the only shown callers that load the categories;
 * HasChildren stays null until then. CanBeSelected and ComputeIsRegistered both gate first on a
 * name lookup using the group's own name, then fall back to its MappedGroup's name, before
 * checking keys and market entitlement. Registration and trial flags are computed on first read
 * and cached for the object's lifetime.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using DataModel;
using MarketView;
using ModelView;
using Shared;
using Utility.Helpers;

#endregion

namespace ModelView.Models
{
    internal class ViewCategoryType : ObservableViewModel, ITreeNode, INotifyPropertyChanged, IViewSymbolMatcher
    {
        private readonly Group _group;

        /// <summary>
        /// Null until IsTrial is first read, then holds that result permanently.
        /// </summary>
        private bool? isTrialCache;
        /// <summary>
        /// Null means not loaded yet, which differs from an empty collection; HasChildren,
        /// ShowChildren and CanBeSelected rely on that difference.
        /// </summary>
        protected SortableObservableCollection<ViewCategory> childCategories;
        /// <summary>
        /// Null until IsRegistered is first read; the getter fills it directly, without raising a
        /// change notification.
        /// </summary>
        private bool? isRegisteredCache;

        internal ViewCategoryType(Group group)
        {
            _group = group;
            // Runs after _group is assigned, because the Group property it reads returns that
            // field.
            SingletonMarker125.Invoke(Group, GroupDataQuery.Invoke(InstanceHolder115.Invoke(), Group));
        }

        public SortableObservableCollection<ViewCategory> Categories
        {
            get { return childCategories; }
            set { SetProperty(ref childCategories, value, "Categories"); }
        }

        public OfflineSettingsItem OfflineSettings
        {
            get
            {
                // A missing item is created and upserted under this name, so later reads find it
                // instead of creating another.
                var result = OfflineSettingsModel.Instance.FindByKey<CategoryTypeOfflineSettingsItem>(Name);


                if (result == null)
                {
                    result = new CategoryTypeOfflineSettingsItem(Name);
                    OfflineSettingsModel.Instance.UpsertItem(result);
                }

                return result;
            }
        }

        public Group Group => _group;

        /// <summary>
        /// Null before LoadCategories runs; afterwards it is true only if at least one category was
        /// kept.
        /// </summary>
        public bool? HasChildren => childCategories?.Any();

        public IEnumerable<ITreeNode> GetChildren()
        {
            LoadCategories();
            // The notification is queued on the UI dispatcher rather than raised inline, so the
            // caller gets the collection before listeners react.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => OnPropertyChanged("Categories")), DispatcherPriority.Normal);

            return Categories;
        }

        public bool IsRegistered
        {
            get
            {
                // The first read computes and stores the value; every later read returns the
                // stored value, so changes that would alter the result are not picked up.
                return isRegisteredCache == null ? (bool)(isRegisteredCache = ComputeIsRegistered()) : (bool)isRegisteredCache;
            }
            private set { SetProperty(ref isRegisteredCache, value, "IsRegistered"); }
        }

        public bool IsRegisteredByItself => IsRegistered;

        /// <summary>
        /// Cached the same way as IsRegistered; subclasses may override it.
        /// </summary>
        public virtual bool IsTrial => isTrialCache ?? (bool)(isTrialCache = Sheave.Invoke());

        public TreeButtonKind TreeButtonMode => TreeButtonKind.None;

        public BadgeKind Badge => BadgeKind.None;

        /// <summary>
        /// Returns true if the lookup passes for nativeName. Otherwise it retries with categoryType
        /// only when the two names differ and Sheave is false. For example, with both names "X", a
        /// failed first lookup returns false at once.
        /// </summary>
        internal static bool MatchesLookupNames(string nativeName, string categoryType)
        {
            if (ValeHolder.Invoke(string.Format(UiStrings.CategoryTypeLookupFormat, nativeName)))
                return true;

            if (nativeName == categoryType || Sheave.Invoke()) return false;

            return ValeHolder.Invoke(
                string.Format(UiStrings.CategoryTypeLookupFormat, categoryType));
        }

        /// <summary>
        /// First gate: the lookup on Name, or on MappedGroup's name when Name fails. Without a
        /// mapped group, or when Sheave is true, a failed Name lookup ends with false.
        /// </summary>
        internal virtual bool CanBeSelected()
        {
            var result = string.Format(UiStrings.CategoryTypeLookupFormat, Name);

            if (!ValeHolder.Invoke(result))
            {
                if (Group.MappedGroup == null || Sheave.Invoke())
                {
                    if (Group.MappedGroup == null)
                        DiagnosticLog.Invoke($"CategoryTypeSettings:{result}:offmarket");
                    else
                        DiagnosticLog.Invoke($"CategoryTypeSettings:{result}:offmarket");
                    return false;
                }

                var fallback = Group.MappedGroup.Name;
                result = string.Format(UiStrings.CategoryTypeLookupFormat, fallback);

                if (!ValeHolder.Invoke(result))
                {
                    DiagnosticLog.Invoke($"CategoryTypeSettings:{result}:skipping");
                    return false;
                }
            }

            // Once the name gate passes, a true Sheave result skips every key and entitlement
            // check.
            if (Sheave.Invoke()) return true;

            // Selectable if the key for this group's own name passes, if unlicensed markets are
            // shown, or if a subscribed market falls in this group.
            if (Holder80.Invoke(ViewCategory.BuildLookupKey(Name, Group.GroupType, string.Empty))
                || (!ApplicationContext.Instance.HideUnlicensedMarket || IsMarketEntitled()))
                return true;

            // Otherwise a mapped group's key must pass, and then the result depends on whether any
            // category survives filtering.
            if (Group.MappedGroup != null)
            {
                if (!Holder80.Invoke(ViewCategory.BuildLookupKey(Group.MappedGroup.Name, Group.MappedGroup.GroupType, string.Empty)))
                    return false;

                var hasChildren = HasChildren;

                // Categories are already loaded, so the known answer is used without loading
                // again.
                if (hasChildren.HasValue) 
                    return hasChildren.Value;

                LoadCategories(); // force caching
                hasChildren = HasChildren;

                // After loading, HasChildren is never null, so this is true only when at least one
                // category was kept.
                return hasChildren ==true;
            }
            else return false;
        }
        public long Id => Group.Id;

        public string Name => Group.Name;

        public ITreeNode Parent => null;

        public string NodeDescription => Group.Description;


        /// <summary>
        /// A null symbol or market compares Name with null, so it matches only if Name is null too.
        /// </summary>
        public virtual bool Matches(ViewSymbol symbol) => Name == (symbol?.Market == null ? null : symbol.Market.GroupName);

        public override string ToString()
        {
            return string.Format("{0}:{1}", GetType().ToString(), Group);
        }

        /// <summary>
        /// Does nothing after the first load. Queries with the security flag set only when a mapped
        /// group exists, and filters by the mapped group's type if present.
        /// </summary>
        protected virtual void LoadCategories()
        {
            if (childCategories != null)
                return;

            var contextGroup = Group.MappedGroup ?? Group;
            var withSecurity = Group.MappedGroup != null;
            var result = CategoryQuery.Invoke(InstanceHolder115.Invoke(), Group.Id, withSecurity)
                .Where(g => ViewCategory.CanViewCategory(Name, contextGroup.GroupType, CategoryFallbackNameProvider.Invoke(g), true))
                .ToList()
                .Select(g => new ViewCategory(this, g));
            // A category is kept if it has a market view belonging to it or, when unlicensed
            // markets are shown, if a complex market under it has a licence code other than its lookup key.
            result = result.Where(cat =>
                LinqHelper.IsAny(cat.GetChildren().OfType<ViewMarket>(),
                    m => SingletonHolder0172.Invoke(m.ComplexMarket) == cat.Id)
                || (!ApplicationContext.Instance.HideUnlicensedMarket &&
                    ComplexMarketQuery.Invoke(InstanceHolder115.Invoke(), cat.Id).Any(m =>
                        SingletonHolder0172.Invoke(m) == cat.Id &&
                        NameComparer.Invoke(SageHolder.Invoke(m), ViewCategory.BuildLookupKey(
                            cat.CategoryType.Name, Holder015.Invoke(cat.CategoryType.Group), cat.Name)))));

            // For mapped groups, categories from the query without the security flag are also
            // added, but only those that have any children.
            if (withSecurity)
            {
                var invalid = CategoryQuery.Invoke(InstanceHolder115.Invoke(), Group.Id, false)
                    .Where(g => ViewCategory.CanViewCategory(Name, Group.GroupType, CategoryFallbackNameProvider.Invoke(g), true))
                    .ToList();
                var subcategories = invalid.Select(g => new ViewCategory(this, g))
                    .Where(cat => LinqHelper.IsAny(cat.GetChildren()))
                    .ToList();
                if (LinqHelper.IsAny(invalid))
                    result = result.Union(subcategories);
            }

            // The deferred query chain is enumerated here, once, and the resulting collection is
            // what later calls return early on.
            childCategories = new SortableObservableCollection<ViewCategory>(result);
        }

        /// <summary>
        /// True only with a valid subscription and at least one subscribed market whose id is in
        /// this group's category ids; EmptyIfNull keeps a null query result from failing.
        /// </summary>
        private bool IsMarketEntitled()
        {
            if (!StockClubMarkets.HasValidSubscription())
                return false;

            var permittedGroupIds = CategoryQuery.Invoke(InstanceHolder115.Invoke(), Group.Id, false).EmptyIfNull()
                .Select(s => s.Id).ToHashSet();

            return StockClubMarkets.Markets.Any(m =>
                permittedGroupIds.Contains(SingletonHolder0172.Invoke(m)));
        }

        /// <summary>
        /// Same name gate as CanBeSelected. After it, checks the own key, then entitlement, then
        /// the mapped group's name and key.
        /// </summary>
        protected virtual bool ComputeIsRegistered()
        {
            if (!ValeHolder.Invoke(string.Format(UiStrings.CategoryTypeLookupFormat, Group.Name)))
            {
                if (Group.MappedGroup == null)
                    return false;

                if (!ValeHolder.Invoke(
                        string.Format(UiStrings.CategoryTypeLookupFormat, Group.MappedGroup.Name)))
                    return false;
            }

            // Enumeration groups check a market lookup built from empty parts instead of a
            // category key.
            if (Holder80.Invoke(Group.GroupType == GroupType.Enumeration
                    ? ViewMarket.BuildMarketLookup(string.Empty, string.Empty)
                    : ViewCategory.BuildLookupKey(Name, Group.GroupType, string.Empty)))
                return true;

            if (IsMarketEntitled())
                return true;


            if (Group.MappedGroup == null)
                return false;

            if (!ValeHolder.Invoke(
                    string.Format(UiStrings.CategoryTypeLookupFormat, Group.MappedGroup.Name)))
                return false;

            return Holder80.Invoke(Group.GroupType == GroupType.Enumeration
                ? ViewMarket.BuildMarketLookup(string.Empty, string.Empty)
                : ViewCategory.BuildLookupKey(Group.MappedGroup.Name, Group.MappedGroup.GroupType, string.Empty));
        }                 

        /// <summary>
        /// False here; subclasses can override it.
        /// </summary>
        public virtual bool IsStockClubCategoryType => false;
        public bool? ShowChildren => HasChildren;
        public bool AlignToParent => false;
    }
}
