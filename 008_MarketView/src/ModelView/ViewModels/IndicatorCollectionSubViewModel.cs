/*
 * Keeps the indicator tree for a view and the lists that are built from it. IndicatorGroups holds
 * groups of TreeViewIndicator items. Indicators flattens them, and DisplayIndicators narrows that
 * list by group type and the text filter and sorts it by label. Setting Filter or calling
 * AddIndicator raises a change notice for DisplayIndicators, so bound views read the computed list
 * again. AddIndicator takes a matching indicator out of its group and then rewrites the
 * FavoriteIndicators setting from the groups. The properties command opens a dialog for the first
 * selected indicator.
 */
using ModelView.Commands;
using ModelView.Models;
using MarketView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ModelView.ViewModels
{
    internal sealed class IndicatorCollectionSubViewModel : ViewModelBase
    {
        #region Private Variables

        private ObservableCollection<TreeViewIndicatorGroup> mIndicators;
        private IList<object> mDisplayIndicatorsSelection;
        private TreeViewIndicatorGroup mGaugesGroup;
        private TreeViewIndicatorGroup mSeasonalGroup;
        /// <summary>
        /// Null until Filter is first set; DisplayIndicators treats null or empty as no filter.
        /// </summary>
        string mFilter;
        bool mIsAlphabetical;
        /// <summary>
        /// Starts true while mIsAlphabetical starts false; both change only through SetProperty,
        /// which raises their notices.
        /// </summary>
        bool mIsCategorized = true;


        #endregion //Private Variables

        #region Constructors

        public IndicatorCollectionSubViewModel()
        {
            AddCommandBinding(ViewCommands.IndicatorProperties, IndicatorPropertiesCommand_Executed, null);
            // Starting with an empty collection lets Indicators, AddIndicator and
            // SaveFavoriteIndicators run before any group is added.
            IndicatorGroups = new ObservableCollection<TreeViewIndicatorGroup>();
        }

        #endregion //Constructors

        #region Properties

        public string Filter
        {
            get
            {
                return this.mFilter;
            }
            set
            {
                this.mFilter = value;
                OnPropertyChanged("Filter");
                // DisplayIndicators is computed from the filter on each read, so it needs its own
                // notice to refresh.
                NotifyDisplayIndicatorsChanged();
            }
        }

        public IEnumerable<TreeViewIndicator> Indicators
        {
            get
            {
                // Only indicator groups contribute; the gauges and seasonal groups are left out.
                return IndicatorGroups.Where(p => p != GaugesGroup && p != SeasonalGroup).SelectMany(p => p.Indicators);
            }
        }

        public ObservableCollection<TreeViewIndicatorGroup> IndicatorGroups
        {
            get { return this.mIndicators; }
            private set
            {
                this.mIndicators = value;
            }
        }

        public IEnumerable<TreeViewIndicator> DisplayIndicators
        {
            get
            {
                // Indicators whose group type is None never reach the display list.
                var ret = Indicators.Where(p => p.GroupType != Shared.IndicatorGroupType.None);
                if (!String.IsNullOrEmpty(this.mFilter))
                {
                    // Both sides are lowered, so the match ignores case: the filter "AVER" matches
                    // the label "Moving Average".
                    ret = ret.Where(p => (p.Label.ToLower().Contains(this.mFilter.ToLower())));
                }
                // The query is rebuilt on each get and evaluated only when enumerated, so it
                // reflects the groups and filter at that time.
                return ret.OrderBy(p => p.Label);
            }
        }

        public IList<object> DisplayIndicatorsSelection
        {
            get { return this.mDisplayIndicatorsSelection; }
            set
            {
                // This setter raises no notice; SetDisplayIndicatorsSelection assigns and then
                // notifies.
                this.mDisplayIndicatorsSelection = value;
            }
        }

        public bool IsAlphabetical
        {
            get { return mIsAlphabetical; }
            set { SetProperty(ref this.mIsAlphabetical, value, "IsAlphabetical"); }
        }

        public bool IsCategorized
        {
            get { return mIsCategorized; }
            set { SetProperty(ref this.mIsCategorized, value, "IsCategorized"); }
        }


        public TreeViewIndicatorGroup GaugesGroup
        {
            get { return this.mGaugesGroup; }
            internal set { this.mGaugesGroup = value; }
        }

        public TreeViewIndicatorGroup SeasonalGroup
        {
            get { return this.mSeasonalGroup; }
            internal set { this.mSeasonalGroup = value; }
        }

        #endregion //Properties

        #region Methods

        #region Internal Methods

        internal void NotifyDisplayIndicatorsChanged()
        {
            OnPropertyChanged("DisplayIndicators");
        }

        internal void SaveFavoriteIndicators()
        {
            // The list is created on first use and otherwise cleared, so it is rewritten in full
            // rather than appended to.
            if (Properties.Settings.Default.FavoriteIndicators == null)
                Properties.Settings.Default.FavoriteIndicators = new List<string>();
            else
                Properties.Settings.Default.FavoriteIndicators.Clear();
            // Reads IndicatorGroups directly, so this includes the gauges and seasonal groups,
            // which the Indicators property leaves out.
            foreach (var favoriteIndicator in IndicatorGroups.SelectMany(p => p.Indicators).Select(p => p.Abbreviation).ToArray())
                Properties.Settings.Default.FavoriteIndicators.Add(favoriteIndicator);
        }

        internal void AddIndicators(IEnumerable<string> aNewFavoriteIndicators)
        {
            foreach (var newFavoriteIndicator in aNewFavoriteIndicators)
            {
                AddIndicator(newFavoriteIndicator);
            }
        }

        internal void AddIndicator(string aNewFavoriteIndicator)
        {
            // Only the first group holding the abbreviation is used, and only its first match is
            // taken, so duplicates elsewhere stay in place.
            var group = IndicatorGroups.FirstOrDefault(p => p.Indicators.Any(q => q.Abbreviation == aNewFavoriteIndicator));
            // With no match, nothing is notified or saved.
            if (group == null) return;
            var indicator = group.Indicators.FirstOrDefault(p => p.Abbreviation == aNewFavoriteIndicator);
            if (indicator == null) return;
            group.Indicators.Remove(indicator);
            // A group left empty is removed from the tree.
            if (group.Indicators.Count == 0)
            {
                IndicatorGroups.Remove(group);
            }
            NotifyDisplayIndicatorsChanged();
            // Saving after the removal keeps the stored favorites equal to the indicators left in
            // the groups.
            SaveFavoriteIndicators();
        }

        #endregion //Internal Methods

        #region Private Helpers

        private void IndicatorPropertiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null selection passes null to the dialog; entries that are not TreeViewIndicator
            // are skipped by OfType.
            Features.PropertyView.PropertiesView.ShowPropertiesDialog(DisplayIndicatorsSelection?.OfType<TreeViewIndicator>().FirstOrDefault());
        }

        #region DisplayIndicatorsSelection Logic

        internal IList<object> GetSelectionForIndicator(TreeViewIndicator aIndicatorToSelect)
        {
            if (this.DisplayIndicatorsSelection == null)
                return null;

            // Works on a copy, so the stored selection list is not changed.
            var tList = this.DisplayIndicatorsSelection.ToList();
            return InsertSelectionItem(this.DisplayIndicators, tList, aIndicatorToSelect);
        }

        private IList<object> InsertSelectionItem(IEnumerable<TreeViewIndicator> aDisplayIndicators, IList<object> tList, TreeViewIndicator aIndicatorToSelect)
        {
            // DisplayIndicators is sorted by label, so this is the entry just before the target.
            // For example, with labels ADX, EMA and RSI and the target RSI, it yields EMA.
            var smallestItemOfList = aDisplayIndicators.LastOrDefault(p => String.Compare(p.Label, aIndicatorToSelect.Label) < 0);
            if (smallestItemOfList != null)
            {
                // The check prevents adding the same item twice.
                if (!tList.Contains(smallestItemOfList))
                    tList.Add(smallestItemOfList);
            }

            // The target is removed if it is present; if it is absent, the list is returned as it
            // stands.
            var wasRemoved = tList.Remove(aIndicatorToSelect);

            return tList;
        }

        internal void SetDisplayIndicatorsSelection(IList<object> aDisplayIndicatorsSelection)
        {
            DisplayIndicatorsSelection = aDisplayIndicatorsSelection;
            OnPropertyChanged("DisplayIndicatorsSelection");
        }

        #endregion //DisplayIndicatorsSelection Logic

        internal void NotifyIndicatorsChanged()
        {
            // A single call refreshes bindings for the flattened list, the display list and the
            // selection together.
            OnPropertyChangedEx(new string[] { "Indicators", "DisplayIndicators", "DisplayIndicatorsSelection", "DataVisualizationType" });
        }


        #endregion //Private Helpers

        #endregion //Methods
    }
}
