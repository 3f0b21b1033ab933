/*
 * Predicates, cached selector delegates and small capture classes that ChartDisplayState uses to
 * filter, label, clone and group indicators and their items. The static predicates decide whether
 * an indicator item is shown by testing its flags (chart series, history grid, Intelliscan) and
 * the excluded-name check, with the rule picked by the runtime type of the source view model.
 * DelegateCache and the two generic caches hold static Func fields that are filled on first use
 * from methods on a single shared Instance, with the "field ?? (field = Instance.Method)" pattern
 * seen in ApplyFormFilter, so each delegate is created once. The context, matcher and updater
 * classes carry the values a lambda would otherwise capture, such as a view model, the owning
 * state or a changed flag, so their methods can be passed around as delegates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartDisplayState : BusyTracker
    {
        /// <summary>
        /// Only the item's IsIntelliscan flag is read here; unlike the Intelliscan branch of
        /// IsItemVisibleForViewModel, no excluded-name check is applied.
        /// </summary>
        internal static bool IsIntelliscanItem(ModelView.Models.ViewIndicatorItem a) => a.IsIntelliscan;
        /// <summary>
        /// The tests short-circuit left to right, so an item with a chart series is accepted
        /// without checking the history or Intelliscan flags.
        /// </summary>
        internal static bool IsVisibleItem(ModelView.Models.ViewIndicatorItem a) => HasChartSeries(a) || IsHistoryItem(a) || IsIntelliscanItem(a);

        /// <summary>
        /// MatchesNamedIndicator and HasNamedIndicator give the same result, as do the two Unnamed
        /// predicates below, which return the negation of IsExcludedName on the indicator's name.
        /// </summary>
        private bool MatchesNamedIndicator(ModelView.Models.ViewIndicator a) => IsExcludedName(a.Name);
        private bool MatchesUnnamedIndicator(ModelView.Models.ViewIndicator a) => !IsExcludedName(a.Name);
        private bool HasNamedIndicator(ModelView.Models.ViewIndicator a) => IsExcludedName(a.Name);
        private bool HasUnnamedIndicator(ModelView.Models.ViewIndicator a) => !IsExcludedName(a.Name);
        /// <summary>
        /// Same test as HasUnnamedIndicator, but a null indicator yields false instead of
        /// dereferencing a.Name.
        /// </summary>
        private bool HasUnnamedIndicatorNonNull(ModelView.Models.ViewIndicator a) => (a != null ? !IsExcludedName(a.Name) : false);
        /// <summary>
        /// The rule is chosen by the runtime type of source, checked in order: chart view models
        /// need only a chart series, Intelliscan view models need the Intelliscan flag and a name
        /// that IsExcludedName rejects, and grid view models need the history flag and such a name.
        /// IntelliScanViewModel is tested before GridViewModel, so an object matching both takes
        /// the Intelliscan rule.
        /// </summary>
        private bool IsItemVisibleForViewModel(ModelView.Models.ViewIndicatorItem a)
        {
            if (source is ChartViewModel2)
            {
                return HasChartSeries(a);
            }
            if (source is ModelView.ViewModels.IntelliScanViewModel)
            {
                return IsIntelliscanItem(a) && !IsExcludedName(a.Name);
            }
            if (source is ModelView.ViewModels.GridViewModel)
            {
                return IsHistoryItem(a) && !IsExcludedName(a.Name);
            }
            // Any other source type hides every item; only a TreeViewIndicator reaches the broad
            // IsVisibleItem rule, and that rule applies no name check.
            if (!(source is ModelView.Models.TreeViewIndicator))
            {
                return false;
            }
            return IsVisibleItem(a);
        }

        /// <summary>
        /// Each static field starts null and is assigned on first use to a method of Instance, so
        /// later calls reuse the same delegate object.
        /// </summary>
        [System.Serializable]
        private sealed class DelegateCache
        {
            public static Func<IndicatorGroup, ModelView.Models.ViewIndicator> HolderToIndicator;
            public static Func<CustomLineWrapper, CustomLine2> HolderToLine;
            public static Func<IndicatorGroup, ModelView.Models.ViewIndicator> HolderIndicatorSelector;
            public static Func<ModelView.Models.ViewIndicatorItem, string> ItemAbbreviationSelector;
            public static Func<ModelView.Models.ViewIndicator, IEnumerable<string>> IndicatorItemLabelsSelector;
            public static Func<IndicatorGroup, ModelView.Models.ViewIndicator> HolderIndicatorGetter;
            public static Func<ModelView.Models.ViewIndicatorItem, bool> AnyHistoryGridItem;
            public static Func<ModelView.Models.ViewIndicator, bool> IndicatorIsChanged;
            public static Func<IndicatorGroup, ModelView.Models.ViewIndicator> HolderToIndicatorSource;
            public static Func<ModelView.Models.ViewIndicator, bool> IndicatorFlag;
            public static Func<ModelView.Models.ViewIndicatorItem, DataModel.Entity> ItemEntitySelector;
            public static Func<ModelView.Models.ViewIndicatorItem, ColumnLabelPair<DataModel.Column, string>> ItemColumnLabelSelector;
            public static Func<ColumnLabelPair<DataModel.Column, string>, bool> ColumnLabelHasColumn;
            public static Func<ModelView.Models.ViewIndicatorItem, ColumnLabelPair<DataModel.Column, string>> ItemColumnLabelProvider;
            public static Func<ColumnLabelPair<DataModel.Column, string>, bool> ColumnLabelColumnPresent;
            public static Func<ModelView.Models.ViewIndicatorItem, bool> ItemIsHistoryGridFlag;
            public static Func<ModelView.Models.ViewIndicatorItem, ColumnLabelPair<DataModel.Column, string>> ItemColumnLabelMapper;
            public static Func<ColumnLabelPair<DataModel.Column, string>, bool> ColumnLabelFilterPredicate;
            public static Func<ModelView.Models.ViewIndicatorItem, bool> ItemHasHistoryFilter;
            public static Func<ModelView.Models.ViewIndicatorItem, ColumnLabelPair<DataModel.Column, string>> ItemColumnLabelFactory;
            public static Func<ColumnLabelPair<DataModel.Column, string>, bool> ColumnLabelIsPresent;
            public static Func<ModelView.Models.ViewIndicatorItem, bool> ItemIsIntelliscanFlag;
            public static Func<ModelView.Models.ViewIndicatorItem, DataModel.Entity> ItemEntitySource;
            public static Func<ModelView.Models.ViewIndicator, ModelView.Models.ViewIndicator> IndicatorCloner;
            public static Func<ModelView.Models.ViewIndicator, ModelView.Models.ViewIndicator> IndicatorDuplicator;
            public static Func<ModelView.Models.ViewIndicator, ModelView.Models.ViewIndicator> IndicatorCopier;
            public static Func<ModelView.Models.TreeViewIndicator, ModelView.Models.TreeViewIndicator> TreeIndicatorCloner;
            public static Func<DataModel.Column, DataModel.GridFilterItem> ColumnToGridFilter;
            public static Func<ModelView.Models.ViewIndicator, ModelView.Models.ViewIndicator> IndicatorReplicator;
            public static Func<DataModel.GridFilterItem, DataModel.GridFilterItem> GridFilterCopier;
            public static Func<ModelView.Models.ViewIndicatorItem, bool> ItemVisibilityFlag;
            public static Func<CustomLine2, string> LineNameSelector;

            /// <summary>
            /// Shared target for every delegate in this cache; it has no state of its own, so all
            /// methods below depend only on their argument.
            /// </summary>
            public static readonly ChartDisplayState.DelegateCache Instance = new ChartDisplayState.DelegateCache();

            internal ModelView.Models.ViewIndicator GetIndicatorFromHolder(IndicatorGroup a) => a.Indicator;

            internal CustomLine2 GetLineFromHolder(CustomLineWrapper a) => a.Line;

            internal ModelView.Models.ViewIndicator GetHolderIndicator(IndicatorGroup a) => a.Indicator;

            internal string GetItemAbbreviation(ModelView.Models.ViewIndicatorItem a) => a.GetFullAbbreviation();

            /// <summary>
            /// Select is lazy, so abbreviations are computed only when the result is enumerated;
            /// ApplyFormFilter flattens these per-indicator sequences into a single label list.
            /// </summary>
            internal IEnumerable<string> GetIndicatorItemLabels(ModelView.Models.ViewIndicator a) => a.IndicatorItems.Select((b) => b.GetFullAbbreviation());

            internal ModelView.Models.ViewIndicator GetHolderIndicatorForCopy(IndicatorGroup a) => a.Indicator;

            internal bool IsHistoryGridItem(ModelView.Models.ViewIndicatorItem a) => a.IsHistoryGrid;
            /// <summary>
            /// True when at least one of the indicator's items has IsHistoryGrid set.
            /// </summary>
            internal bool HasHistoryGridItems(ModelView.Models.ViewIndicator a) => a.IndicatorItems.IsAny((b) => { return b.IsHistoryGrid; });

            internal bool IsIndicatorChanged(ModelView.Models.ViewIndicator a) => a.IsChanged;

            internal ModelView.Models.ViewIndicator GetIndicatorForSource(IndicatorGroup a) => a.Indicator;

            internal DataModel.Entity GetItemEntity(ModelView.Models.ViewIndicatorItem a) => a.ViewModelObject;

            /// <summary>
            /// The "as" cast gives a null Column when ViewModelObject is not a DataModel.Column,
            /// for example a plain entity, and HasColumn then reports false for that pair; the
            /// other CreateLabel methods build pairs the same way.
            /// </summary>
            internal ColumnLabelPair<DataModel.Column, string> CreateColumnLabel(ModelView.Models.ViewIndicatorItem a) => new ColumnLabelPair<DataModel.Column, string>(a.ViewModelObject as DataModel.Column, a.GetFullAbbreviation());

            internal bool HasColumn(ColumnLabelPair<DataModel.Column, string> a) => a.Column != null;

            internal ColumnLabelPair<DataModel.Column, string> CreateLabelForItem(ModelView.Models.ViewIndicatorItem a) => new ColumnLabelPair<DataModel.Column, string>(a.ViewModelObject as DataModel.Column, a.GetFullAbbreviation());

            internal bool LabelHasColumn(ColumnLabelPair<DataModel.Column, string> a) => a.Column != null;

            internal bool IsHistoryItem(ModelView.Models.ViewIndicatorItem a) => a.IsHistoryGrid;

            internal ColumnLabelPair<DataModel.Column, string> CreateLabelForHistory(ModelView.Models.ViewIndicatorItem a) => new ColumnLabelPair<DataModel.Column, string>(a.ViewModelObject as DataModel.Column, a.GetFullAbbreviation());

            internal bool LabelHasColumnHistory(ColumnLabelPair<DataModel.Column, string> a) => a.Column != null;

            internal bool IsIntelliscanEntry(ModelView.Models.ViewIndicatorItem a) => a.IsIntelliscan;

            internal ColumnLabelPair<DataModel.Column, string> CreateLabelForIntelliscan(ModelView.Models.ViewIndicatorItem a) => new ColumnLabelPair<DataModel.Column, string>(a.ViewModelObject as DataModel.Column, a.GetFullAbbreviation());

            internal bool LabelHasColumnIntelliscan(ColumnLabelPair<DataModel.Column, string> a) => a.Column != null;

            internal bool IsChartItem(ModelView.Models.ViewIndicatorItem a) => a.IsChart;

            internal DataModel.Entity GetChartItemEntity(ModelView.Models.ViewIndicatorItem a) => a.ViewModelObject;

            /// <summary>
            /// Each clone method calls a copy constructor, so the result is a new ViewIndicator
            /// object built from a; the four ViewIndicator clone methods have identical bodies.
            /// </summary>
            internal ModelView.Models.ViewIndicator CloneIndicator(ModelView.Models.ViewIndicator a) => new ModelView.Models.ViewIndicator(a);

            internal ModelView.Models.ViewIndicator CloneIndicatorForGrid(ModelView.Models.ViewIndicator a) => new ModelView.Models.ViewIndicator(a);

            internal ModelView.Models.ViewIndicator CloneIndicatorForIntelliScan(ModelView.Models.ViewIndicator a) => new ModelView.Models.ViewIndicator(a);

            internal ModelView.Models.TreeViewIndicator CloneTreeIndicator(ModelView.Models.TreeViewIndicator a) => new ModelView.Models.TreeViewIndicator(a);

            /// <summary>
            /// The grid filter is parsed from the column's ItemKey and its Filter text by
            /// ParseFilterItem.
            /// </summary>
            internal DataModel.GridFilterItem CreateGridFilter(DataModel.Column a) => ChartDisplayState.ParseFilterItem(a.ItemKey, a.Filter);

            internal ModelView.Models.ViewIndicator CloneIndicatorForForm(ModelView.Models.ViewIndicator a) => new ModelView.Models.ViewIndicator(a);

            /// <summary>
            /// Builds a new filter item with the same Operator and Operand and with FieldName
            /// passed through IndicatorHelpers.FormatParsedKey.
            /// </summary>
            internal DataModel.GridFilterItem CreateGridFilterItem(DataModel.GridFilterItem a) => new DataModel.GridFilterItem(IndicatorHelpers.FormatParsedKey(a.FieldName), a.Operator, a.Operand);

            /// <summary>
            /// Indices below 6 and exactly 8 count as visible: 3 gives true, 6 and 7 give false, 8
            /// gives true, 9 gives false, and a negative index also gives true.
            /// </summary>
            internal bool IsSeriesVisible(ModelView.Models.ViewIndicatorItem a) => a.SeriesIndex < 6 || a.SeriesIndex == 8;

            internal string GetLineName(CustomLine2 a) => a.Name;

        }

        /// <summary>
        /// Being generic, each closed type T gets its own static fields and its own Instance; both
        /// selectors read the underlying Indicator's GroupType and GroupOrdinal, which serve as
        /// grouping and ordering keys.
        /// </summary>
        [System.Serializable]
        private sealed class GroupKeyCache<T> where T : ModelView.Models.ViewIndicator
        {
            public static Func<T, Shared.IndicatorGroupType> GroupTypeOfIndicator;
            public static Func<T, int> IndicatorIndex;

            public static readonly ChartDisplayState.GroupKeyCache<T> Instance = new ChartDisplayState.GroupKeyCache<T>();

            internal Shared.IndicatorGroupType GetGroupType(T a) => a.Indicator.GroupType;

            internal int GetIndicatorIndex(T a) => a.Indicator.GroupOrdinal;

        }

        /// <summary>
        /// T appears in no member signature, but each closed type still has separate cached
        /// delegates; the selectors return an item's Ordinal as long and its Name.
        /// </summary>
        [System.Serializable]
        private sealed class OrdinalSelectorCache<T> where T : ModelView.Models.ViewIndicator
        {
            public static Func<ModelView.Models.ViewIndicatorItem, long> OrdinalOfItem;
            public static Func<ModelView.Models.ViewIndicatorItem, string> NameOfItem;

            public static readonly ChartDisplayState.OrdinalSelectorCache<T> Instance = new ChartDisplayState.OrdinalSelectorCache<T>();

            internal long GetItemOrdinal(ModelView.Models.ViewIndicatorItem a) => a.Ordinal;

            internal string GetItemName(ModelView.Models.ViewIndicatorItem a) => a.Name;

        }

        /// <summary>
        /// ViewModel must be assigned before CreateScanIndicator is used; the cast to IChartTab
        /// selects the ViewIndicator constructor that takes a chart tab.
        /// </summary>
        private sealed class ChartContext
        {
            public ChartViewModel2 ViewModel;

            internal ModelView.Models.ViewIndicator CreateScanIndicator(DataModel.Indicator a) => new ModelView.Models.ViewIndicator((IChartTab)this.ViewModel, a);
        }

        private sealed class IntelliScanContext
        {
            public ModelView.ViewModels.IntelliScanViewModel ScanViewModel;

            /// <summary>
            /// The cast to GridViewModel makes the Intelliscan view model go through the
            /// ViewIndicator constructor that takes a grid view model.
            /// </summary>
            internal ModelView.Models.ViewIndicator CreateIntelliScanIndicator(DataModel.Indicator a) => new ModelView.Models.ViewIndicator((ModelView.ViewModels.GridViewModel)this.ScanViewModel, a);

        }

        private sealed class GridContext
        {
            public ModelView.ViewModels.GridViewModel GridViewModel;

            internal ModelView.Models.ViewIndicator CreateGridIndicator(DataModel.Indicator a) => new ModelView.Models.ViewIndicator(this.GridViewModel, a);

        }

        /// <summary>
        /// Owner and Language must both be set before either method runs.
        /// </summary>
        private sealed class FontContext
        {
            public ChartDisplayState Owner;
            public System.Windows.Markup.XmlLanguage Language;

            /// <summary>
            /// A font passes only if the owner can render it and it has a family name for Language;
            /// checking ContainsKey here means GetFontFamilyName's indexer finds the key when it
            /// runs on fonts that passed this test.
            /// </summary>
            internal bool IsFontSupported(System.Windows.Media.FontFamily a) => this.Owner.CanRenderFont(a) && a.FamilyNames.ContainsKey(this.Language);

            internal string GetFontFamilyName(System.Windows.Media.FontFamily a) => a.FamilyNames[this.Language];

        }

        /// <summary>
        /// Changed is set but never cleared here, so it stays true after any call that altered an
        /// entry and can be read after a batch of items has been processed.
        /// </summary>
        private sealed class HiddenEntryUpdater
        {
            public ChartDisplayState Owner;
            public bool Changed;

            internal void UpdateHiddenEntry(ModelView.Models.ViewIndicatorItem a)
            {
                var matcher = new ItemIdMatcher();
                matcher.Item = a;
                // Only the first entry whose indicator item Id matches is updated; an entry
                // without an indicator item counts as Id 0, so an item whose Id is 0 matches such
                // an entry.
                FormFilterEntry element = this.Owner.aiCoreGroup.Items.FirstOrDefault<FormFilterEntry>(matcher.MatchesItemId);
                // The write happens only when the value differs, so Changed reports real changes:
                // with Include true and HiddenEntry true, HiddenEntry becomes false and Changed
                // becomes true; with HiddenEntry already false nothing happens.
                if (element != null && element.HiddenEntry != !matcher.Item.Include)
                {
                    element.HiddenEntry = !matcher.Item.Include;
                    this.Changed = true;
                }
            }

        }

        private sealed class ItemIdMatcher
        {
            public ModelView.Models.ViewIndicatorItem Item;

            internal bool MatchesItemId(FormFilterEntry a) => ((a.IndicatorItem == null) ? 0L : a.IndicatorItem.Id) == this.Item.Id;

        }

        /// <summary>
        /// ItemFilter must be set before PassesFilter is called, since it is invoked directly.
        /// </summary>
        private sealed class FilteredItemSelector<A> where A : ModelView.Models.ViewIndicator
        {
            public Func<ModelView.Models.ViewIndicatorItem, bool> ItemFilter;
            public A Indicator;

            internal bool PassesFilter(ModelView.Models.ViewIndicatorItem a) => this.ItemFilter(a);

            /// <summary>
            /// Each entry takes its name from the item and links back to both the captured
            /// indicator and the item itself.
            /// </summary>
            internal FormFilterEntry CreateFormEntry(ModelView.Models.ViewIndicatorItem a) => new FormFilterEntry() { Name = a.Name, Indicator = this.Indicator, IndicatorItem = a };

        }

        private sealed class FormFilterUpdater
        {
            public ChartViewModel2 ExpectedIndicator;
            public ModelView.ViewModels.IntelliScanViewModel IntelliScanViewModel;
            public ModelView.ViewModels.GridViewModel GridOwner;
            public Func<ChartViewModel2, bool> IndicatorPredicate;

            /// <summary>
            /// The cast to object forces a reference comparison, so any overloaded != operator on
            /// the view model types is not used; the same holds for the two other IsNot methods.
            /// </summary>
            internal bool IsNotExpectedIndicator(ChartViewModel2 a) => (object)a != this.ExpectedIndicator;

            /// <summary>
            /// Steps run in order: the owner's grid filter is rebuilt from its serialized form
            /// filter, applied to the target view model, ShowFilter follows the owner's sync state,
            /// form filter items whose labels no longer appear are removed, and the indicators are
            /// refreshed. The label list comes from this.IntelliScanViewModel, not from the
            /// parameter a.
            /// </summary>
            internal void ApplyFormFilter(ModelView.ViewModels.IntelliScanViewModel a, ref FilterUpdateArgs b)
            {
                b.Owner.BuildGridFilter(b.Owner.gridFilter.GridFilters, Shared.FormFilter.Serialize(b.Owner.gridFilter.FormFilter, false), b.Owner.gridFilter.UseFormFilter);
                a.ApplyTemplateFilters(b.Owner.gridFilter);
                a.ShowFilter = b.Owner.isSynced;
                IEnumerable<ModelView.Models.ViewIndicator> indicators = this.IntelliScanViewModel.Indicators;
                Func<ModelView.Models.ViewIndicator, IEnumerable<string>> selector = ChartDisplayState.DelegateCache.IndicatorItemLabelsSelector ?? (ChartDisplayState.DelegateCache.IndicatorItemLabelsSelector = ChartDisplayState.DelegateCache.Instance.GetIndicatorItemLabels);
                IEnumerable<string> labels = indicators.SelectMany(selector);
                // labels is still lazy here, so the abbreviations are computed while
                // RemoveAbsentIndicatorItems enumerates them.
                a.FormFilter.RemoveAbsentIndicatorItems(labels);
                DockingHelper.RefreshIntelliScanIndicators(a);
            }

            internal bool IsNotIntelliScanViewModel(ModelView.ViewModels.IntelliScanViewModel a) => (object)a != this.IntelliScanViewModel;

            internal bool IsNotGridViewModel(ModelView.ViewModels.GridViewModel a) => (object)a != this.GridOwner;

        }

        private sealed partial class RefreshMode
        {
            public DataModel.Template SelectedTemplate;
            /// <summary>
            /// Nullable, so this field may hold no view type at all.
            /// </summary>
            public Shared.ViewType? ViewKind;
            public ChartDisplayState Owner;
        }

    }

}
