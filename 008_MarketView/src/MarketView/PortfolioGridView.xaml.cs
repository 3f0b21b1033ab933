/*
 * Handles the portfolio control's interaction logic: column-header sorting of the open-views list,
 * search-box setup and query parsing, group expansion, and locating market tree nodes. Tab
 * selection wires each search box to its item provider and to SearchStarted, which turns the raw
 * query text into match-mode flags before a search runs. ExpandSelectedGroups, FindChildOfType and
 * the node builders walk view-model data and the visual tree to reveal an item. The sort handler
 * shares sortedColumn across clicks, so the direction depends on the previous click.
 */
using BusinessServer;
using DataModel;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Constants = Shared.Constants;

namespace MarketView
{
	internal sealed partial class PortfolioControl : UserControl
	{
		#region Open Views 
		/// <summary>
		/// Clicking the same header again flips Ascending to Descending; any other case sorts
		/// ascending. For example, clicking Price three times gives ascending, descending, then
		/// ascending again, because only an Ascending indicator triggers the flip.
		/// </summary>
		private void SortClick_OpenViews(object sender, RoutedEventArgs e)
		{
			var header = sender as GridViewColumnHeader;
			var column = header.Content as string;
			var gridView = openViewsList.View as GridView;

			// Any header click cancels the user-defined list ordering.
			OpenViewsOptionsModel.Instance.ViewAsListUserDefined = false;

			// A previous sort exists, so every indicator is hidden and all sort descriptions are
			// dropped, leaving at most one active sort.
			if (this.sortedColumn != null)
			{
				foreach (var col in gridView.Columns.Where(c => c.Header is GridViewColumnHeader))
				{
					var sortIndicator = ((VisualTreeHelper.GetChild(col.Header as GridViewColumnHeader, 0) as Grid).FindName(ResourceStrings.Lookup(187396)) as Infragistics.Windows.Controls.SortIndicator);
					if (sortIndicator != null)
					{
						sortIndicator.Visibility = System.Windows.Visibility.Hidden;
					}
				}
				openViewsList.Items.SortDescriptions.Clear();
			}

			//get the sort indicator from the header.
			Infragistics.Windows.Controls.SortIndicator sortIndicatorCurrent = ((VisualTreeHelper.GetChild(header, 0) as Grid).FindName(ResourceStrings.Lookup(187396)) as Infragistics.Windows.Controls.SortIndicator);

			var sortDir = ListSortDirection.Ascending;

			if (this.sortedColumn == (string)header.Content)
			{
				if (sortIndicatorCurrent.SortStatus == Infragistics.Windows.Controls.SortStatus.Ascending)
				{
					sortDir = ListSortDirection.Descending;
				}
			}

			this.sortedColumn = (string)header.Content;
			sortIndicatorCurrent.SortStatus = sortDir == ListSortDirection.Ascending ? Infragistics.Windows.Controls.SortStatus.Ascending : Infragistics.Windows.Controls.SortStatus.Descending;

			sortIndicatorCurrent.Visibility = System.Windows.Visibility.Visible;

			// The opened-number column is remembered as sortedColumn but adds no sort description,
			// so the list keeps its collection order and the indicator stays hidden.
			if (column == Constants.COLUMN_OpenedNo)
			{
				sortIndicatorCurrent.SortStatus = Infragistics.Windows.Controls.SortStatus.NotSorted;
				sortIndicatorCurrent.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				openViewsList.Items.SortDescriptions.Add(new SortDescription(column, sortDir));
			}

			// Runs after the sort descriptions are final so the saved state matches the list.
			UpdateOpenViewsSortState(gridView);
		}
		#endregion

		#region Event Handlers
		private void tabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Only the first added item is considered, and only when it is a TabItemEx.
			if (e.AddedItems == null)
			{
				return;
			}

			if (e.AddedItems.Count > 0)
			{
				if (e.AddedItems[0] is Infragistics.Windows.Controls.TabItemEx)
				{
					if (marketTab != null)
					{
						if (marketTab == e.AddedItems[0])
						{
							marketSearchBox.SetItemsProvider(new ObjectSequenceProvider(searchResultsHandler.GetMarkets));
						}
					}

					portfolioSearchNotifier.SetItemsProvider(new ObjectSequenceProvider(marketSearchTab.Search));
					// The handler is removed before it is added so that repeated tab switches
					// never subscribe it twice, which would run the query parsing more than once
					// per search.
					portfolioSearchNotifier.TaskReady -= SearchStarted;
					portfolioSearchNotifier.TaskReady += SearchStarted;

					codeFilter.SetItemsProvider(new ObjectSequenceProvider(openViewsSelectionBinder.Search));
					codeFilter.TaskReady -= SearchStarted;
					codeFilter.TaskReady += SearchStarted;
				}
			}
		}

		/// <summary>
		/// Sets the match-mode flags in three passes that build on each other. A query wrapped by
		/// the word marker, or opened by the symbol marker and ending in "[", loses its first and
		/// last characters and becomes an exact match; for example, a 5-character query keeps its
		/// middle 3. Later checks test the already-trimmed text, and a marker still present
		/// switches to starts-with and drops one more leading character.
		/// </summary>
		private void SearchStarted(object sender, EventArgs e)
		{
			var searchBox = sender as SymbolSearchViewModel2;

			searchBox.SearchExactMatch = false;
			searchBox.SearchContains = true;
			searchBox.SearchStartsWith = false;
			searchBox.SearchByAll = true;

			string query = searchBox.SearchQuery;
			searchBox.SearchBySymbol = query.Contains(Constants.SEARCH_BySymbol);
			searchBox.SearchByAll = !searchBox.SearchBySymbol;

			if (query.Length > 1 && ((query.Contains(Constants.SEARCH_ByWord) && (query.EndsWith(Constants.SEARCH_ByWord))) || query.Contains(Constants.SEARCH_BySymbol) && query.EndsWith("[")))
			{
				query = query.Substring(1, (query.Length - 2));
				searchBox.SearchQueryOverride = query;
				searchBox.SearchExactMatch = true;
				searchBox.SearchContains = false;
				searchBox.SearchStartsWith = false;
			}

			if (query.Contains(Constants.SEARCH_BySymbol))
			{
				searchBox.SearchContains = false;
				searchBox.SearchStartsWith = true;

				query = query.Substring(1);
				searchBox.SearchQueryOverride = query;
			}

			if (query.Contains(Constants.SEARCH_ByWord))
			{
				searchBox.SearchContains = false;
				searchBox.SearchStartsWith = true;
				query = query.Substring(1);
				searchBox.SearchQueryOverride = query;
			}
		}

		/// <summary>
		/// Initialization is deferred before the debounced layout pass is queued.
		/// </summary>
		private void AdjustWidth(object sender, EventArgs e)
		{
			DeferInitialization();
			UpdateLayoutDebounced();
		}

		private void portfolioListView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			DeferInitialization();
		}
		#endregion

		#region Portfolio Event Handlers
		private void AddSelectedToPortfolio()
		{
			using (new WaitCursor())
			{
				PortfolioViewModel.Instance.AddToPortfolio(GetSelectedTreeNodes());
			}
		}
		#endregion

		private void SaveMarketSearchHistory()
		{
			this.marketViewModel.SearchQuery = marketSearchBox.SearchQuery;
			MarketSearchBox.SearchHistory = marketViewModel.SearchHistory;
		}

		private void SaveSymbolSearchHistory()
		{
			this.marketViewModel.SearchQuery = portfolioSearchNotifier.SearchQuery;
			PortfolioSearchBox.SearchHistory = marketViewModel.SearchHistory;
		}

		private void SavePortfolioSearchHistory()
		{
			this.marketViewModel.SearchQuery = codeFilter.SearchQuery;
			OpenViewsSearchBox.SearchHistory = marketViewModel.SearchHistory;
		}

		private void ExpandSelectedGroups(object item)
		{
			// An empty group name is the default when the item carries no symbol.
			var filter = new CategoryFilter();
			filter.groupName = "";

			var chart = item as ChartViewModel2;
			var grid = item as GridViewModel;
			var symbol = item as ViewSymbol;

			if (chart != null)
			{
				if (chart?.Symbol != null)
				{
					filter.groupName = chart.Symbol.CategoryName;
				}
			}
			else if (grid != null)
			{
				if (grid.Symbol != null)
				{
					filter.groupName = grid.Symbol.CategoryName;
				}
			}
			else if (symbol != null)
			{
				filter.groupName = symbol.CategoryName;
			}

			// SingleOrDefault throws if more than one group matches. ContainerFromItem returns
			// null when the group has no generated container, so an unrealized group is left
			// collapsed.
			if (portfolioList.IsGrouping)
			{
				var group = CollectionViewSource.GetDefaultView(portfolioList.ItemsSource).Groups.OfType<CollectionViewGroup>().SingleOrDefault(filter.MatchesGroupName);
				if (group != null)
				{
					var container = portfolioList.ItemContainerGenerator.ContainerFromItem(group);
					if (container != null)
					{
						var expander = FindChildOfType(container, typeof(Expander)) as Expander;
						if (expander != null)
						{
							expander.IsExpanded = true;
						}
					}
				}
			}

			if (openViewsList.IsGrouping)
			{
				// Open views are matched on group name text, not on the group name used for the
				// portfolio list.
				var group = CollectionViewSource.GetDefaultView(openViewsList.ItemsSource).Groups.OfType<CollectionViewGroup>().SingleOrDefault(filter.MatchesGroupNameText);
				if (group != null)
				{
					var container = openViewsList.ItemContainerGenerator.ContainerFromItem(group);
					if (container != null)
					{
						var expander = FindChildOfType(container, typeof(Expander)) as Expander;
						if (expander != null)
						{
							expander.IsExpanded = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first pre-order search that returns the first descendant whose runtime type equals
		/// type exactly, so subclasses do not match. It returns null for a null root or when
		/// nothing matches.
		/// </summary>
		private static DependencyObject FindChildOfType(DependencyObject from, Type type)
		{
			DependencyObject found = null;
			if (from != null)
			{
				int childCount = VisualTreeHelper.GetChildrenCount(from);
				for (int i = 0; i < childCount; ++i)
				{
					DependencyObject child = VisualTreeHelper.GetChild(from, i);
					if (child.GetType() == type)
					{
						found = child;
						break;
					}

					found = FindChildOfType(child, type);
					if (found != null)
					{
						break;
					}
				}
			}

			return found;
		}

		/// <summary>
		/// The current control has finished initialising.
		/// </summary>
		/// <param name="e">The context of the Initialized event.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// The flag is set after base initialization. The saved column order is then applied
			// before header handlers are attached, so each handler is bound to a column in its
			// final position.
			DataTemplateProvider.InitializedComplete = true;

			if (portfolioList.View is GridView portfolioView)
			{
				ApplyPortfolioColumnOrder(PortfolioOptionsModel.Instance, portfolioView);
				AttachPortfolioHeaderHandlers(portfolioView);
			}

			if (openViewsList.View is GridView openViewsView)
			{
				ApplyOpenViewsColumnOrder(OpenViewsOptionsModel.Instance, openViewsView);
				AttachOpenViewsHeaderHandlers(openViewsView);
			}
		}

		private void OnUpdateOpenViews(object sender, EventArgs e)
		{
			// Calls from other threads re-enter this method on the UI thread and return at once.
			if (Dispatcher.CheckAccess() == false)
			{
				this.Dispatcher.InvokeAsync(() =>
				{
					OnUpdateOpenViews(sender, e);
				}, DispatcherPriority.Normal);
				return;
			}

			// The debounced layout only runs once the open-views tab exists.
			if (OpenViewsTab != null)
			{
				UpdateLayoutDebounced();
			}
		}

		private void TabSelectionChanged(object sender, ViewModelSelectedEventArgs e)
		{
			//check if it's the same market.
			if ((openViewsList.SelectedItem as IChartTab) == e.ViewModelSelected)
			{
				return;
			}

			// SkipChecks chooses SelectItem directly; otherwise TrySelectItem decides whether the
			// selection is allowed.
			if (e.SkipChecks)
			{
				SelectItem(e.ViewModelSelected);
			}
			else
			{
				TrySelectItem(e.ViewModelSelected);
			}
		}

		private void RemoveSelectedFromPortfolio()
		{
			PortfolioViewModel.Instance.RemoveFromPortfolio(portfolioList.SelectedItem);
		}

		private void RefreshSelectedSearch()
		{
			ExpandSelectedGroups(portfolioSearchNotifier.ActiveItem);
			// Groups expand at once, while rebinding the market list waits at Background priority
			// until higher-priority dispatcher work has run.
			this.Dispatcher.BeginInvoke(new Action(BindMarketList), DispatcherPriority.Background);
		}

		/// <summary>
		/// Returns false when no tree node matches the active market, and nothing scrolls.
		/// </summary>
		private bool ScrollToActiveMarket()
		{
			var node = GetActiveMarketNode();

			if (node != null)
			{
				MarketTree.ScrollToNode(node);
				return true;
			}
			return false;
		}

		#region Selecting Nodes
		private Infragistics.Controls.Menus.XamDataTreeNode GetActiveMarketNode()
		{
			// The market view is reset to Default before the lookup. ActiveItem must be a
			// MarketInfo, because the hard cast throws for any other type.
			MarketCollectionViewModel.Instance.MarketView = MarketCollectionViewKind.Default;
			var marketInfo = (MarketInfo)this.marketSearchBox.ActiveItem;

			return BuildMarketNode(marketInfo, marketInfo.SearchObjectType);
		}

		internal Infragistics.Controls.Menus.XamDataTreeNode BuildMarketNode(MarketInfo StudyCurrent, Shared.SearchFor searchFor)
		{
			// The symbol id is passed on only for symbol searches; market searches pass null.
			var SymbolId = searchFor == Shared.SearchFor.Symbols ? StudyCurrent.SymbolId : default(long?);
			// Candidate categories are listed in order: the item's own category first, then its
			// extra categories.
			var cIDs = new List<IdName>();

			cIDs.Add(new IdName(StudyCurrent.GroupId, StudyCurrent.CategoryId, StudyCurrent.CategoryName));
			cIDs.AddRange(StudyCurrent.ExtraCategories);

			var markets = MarketManager.Instance.GetAllComplexMarkets();
			var market = markets.FirstOrDefault(mkt => mkt.MarketId == StudyCurrent.MarketId);

			// Picks the first candidate that matches the market's primary category. It compares
			// against the single PrimaryCategory when the list is null, otherwise against the
			// PrimaryCategories list. For example, with candidates 5, 7 and 9 and a primary list
			// of 9 and 12, it picks 9.
			var First = cIDs.FirstOrDefault(c =>
					market.PrimaryCategories == null && c.Id == market.PrimaryCategory ||
					market.PrimaryCategories != null && market.PrimaryCategories.Contains(c.Id));

			var CategoryId = First.Id;

			// An id of 0 falls back to the item's own category.
			if (CategoryId == 0)
			{
				CategoryId = StudyCurrent.CategoryId;
			}

			return FindTreeNode(StudyCurrent.GroupId, CategoryId, StudyCurrent.MarketId, SymbolId);
		}

		/// <summary>
		/// Unlike BuildMarketNode, this uses the current group from StockClubMarkets and the item's
		/// own category, with no primary-category lookup.
		/// </summary>
		private Infragistics.Controls.Menus.XamDataTreeNode BuildDefaultMarketNode(MarketInfo StudyCurrent, Shared.SearchFor searchFor)
		{
			var SymbolId = searchFor == Shared.SearchFor.Symbols ? StudyCurrent.SymbolId : default(long?);

			return FindTreeNode(StockClubMarkets.GetCurrentIC.Id, StudyCurrent.CategoryId, StudyCurrent.MarketId, SymbolId);
		}
		#endregion
	}
}
