/*
 * Holds the smaller handlers and helpers of the portfolio control, plus nested holder classes. The
 * three filter handlers ignore the new text and only ask a matching refresh source to re-run its
 * filtering. The column-width helpers reset each grid column from the visible flags of the
 * portfolio or open-views options model. Each holder class stores the values one or more
 * predicates compare against, so a predicate can be passed as a one-argument delegate.
 * DelegateCache pairs static Func fields with instance methods of matching signatures.
 */
using DataModel;
using Infragistics.Controls.Menus;
using ModelView.Models;
using ModelView.Views.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Utility.Helpers;
using Utility.Logging;
using ViewMarket = ModelView.Models.ViewMarket;

namespace MarketView
{
	internal sealed partial class PortfolioControl : UserControl
	{
		private void OnNameFilterChanged(object sender, string text)
		{
			this.marketSearchBox.RunRefresh();
		}

		private void OnTabFilterChanged(object sender, string text)
		{
			this.portfolioSearchNotifier.RunRefresh();
		}

		private void OnCodeFilterChanged(object sender, string text)
		{
			this.codeFilter.RunRefresh();
		}

		private void ShowPopupWhenLoaded(Task task)
		{
			// The popup is read into the scope once, at call time, so the queued OpenPopup uses
			// that popup even if hoverPopup changes before the dispatcher runs it.
			PortfolioControl.PopupScope value = new PortfolioControl.PopupScope();
			value.popup = this.hoverPopup;
			if (value.popup != null)
			{
				// BeginInvoke queues the open on the UI thread and returns at once, so this method
				// can run from a task continuation on any thread.
				this.Dispatcher.BeginInvoke(new Action(value.OpenPopup));
			}
		}

		private void LoadPortfolioWithWaitCursor()
		{
			using (WaitCursor waitCursor = new WaitCursor())
			{
				// The wait cursor lasts only for the load, so it is restored before the log is
				// flushed.
				ModelLocator.Load(this.GetSelectedTreeNodes());
			}
			Log.Flush();
		}

		private string NormalizeSymbol(string text)
		{
			// Trimming happens first, so StripEnclosingBrackets receives text with no leading or
			// trailing whitespace, as in " [ABC] " becoming "[ABC]".
			return this.StripEnclosingBrackets(text.Trim());
		}

		private void BindMarketList()
		{
			// The selection is set before scrolling, because ScrollIntoView reads SelectedItem and
			// would otherwise scroll to the old item.
			this.portfolioList.SelectedItem = this.portfolioSearchNotifier.ActiveItem;
			this.portfolioList.ScrollIntoView(this.portfolioList.SelectedItem);
		}

		private void AssignPortfolioColumnWidths()
		{
			// The same three lookup keys are used for both grids, one key per optional column.
			PortfolioColumn firstOption = PortfolioOptionsModel.Instance.Columns[ResourceStrings.Lookup(96562)];
			// Setting MaxValue first makes the width change even when it was already NaN, so an
			// auto-sized column re-measures to its content. A hidden column gets 0 and a visible
			// one gets NaN, which is auto width.
			this.PortfolioFirstColumn.Width = double.MaxValue;
			this.PortfolioFirstColumn.Width = (!firstOption.IsVisible) ? 0 : double.NaN;
			PortfolioColumn secondOption = PortfolioOptionsModel.Instance.Columns[ResourceStrings.Lookup(125899)];
			this.PortfolioSecondColumn.Width = double.MaxValue;
			this.PortfolioSecondColumn.Width = secondOption.IsVisible ? double.NaN : 0.0;
			PortfolioColumn thirdOption = PortfolioOptionsModel.Instance.Columns[ResourceStrings.Lookup(117514)];
			this.PortfolioThirdColumn.Width = double.MaxValue;
			this.PortfolioThirdColumn.Width = thirdOption.IsVisible ? double.NaN : 0.0;
		}

		private void AssignOpenViewsColumnWidths()
		{
			// The first open-views column has no option and is always reset to auto width. Each
			// option shifts one column to the right compared with the portfolio grid.
			this.OpenViewsFirstColumn.Width = double.MaxValue;
			this.OpenViewsFirstColumn.Width = double.NaN;
			PortfolioColumn firstOption = OpenViewsOptionsModel.Instance.Columns[ResourceStrings.Lookup(96562)];
			this.OpenViewsSecondColumn.Width = double.MaxValue;
			this.OpenViewsSecondColumn.Width = (!firstOption.IsVisible) ? 0 : double.NaN;
			PortfolioColumn secondOption = OpenViewsOptionsModel.Instance.Columns[ResourceStrings.Lookup(125899)];
			this.OpenViewsThirdColumn.Width = double.MaxValue;
			this.OpenViewsThirdColumn.Width = secondOption.IsVisible ? double.NaN : 0.0;
			PortfolioColumn thirdOption = OpenViewsOptionsModel.Instance.Columns[ResourceStrings.Lookup(117514)];
			this.OpenViewsFourthColumn.Width = double.MaxValue;
			this.OpenViewsFourthColumn.Width = thirdOption.IsVisible ? double.NaN : 0.0;
		}

		private void RefreshMarkets()
		{
			this.marketViewModel.Refresh();
		}

		/// <summary>
		/// string.Compare with ignoreCase true uses the current culture, so "abc" and "ABC" give 0.
		/// A null sorts before any string, and two nulls are equal.
		/// </summary>
		private sealed class CaseInsensitiveComparer : IComparer<string>
		{
			public int Compare(string x, string y)
			{
				return string.Compare(x, y, true);
			}
		}

		[Serializable]
		private sealed class DelegateCache
		{
			/// <summary>
			/// One shared instance provides the targets for the static delegate fields below.
			/// </summary>
			public static readonly PortfolioControl.DelegateCache Instance = new PortfolioControl.DelegateCache();

			public static Func<IChartTab, ViewSymbol> ViewSymbolSelector;

			public static Func<IChartTab, ViewSymbol> LinkedSymbolSelector;

			public static Func<XamDataTreeNode, object> TreeNodeItemSelector;

			public static Func<IChartTab, int> SortIndexSelector;

			public static Func<IChartTab, int> SecondarySortIndexSelector;

			public static Func<IChartTab, int> TertiarySortIndexSelector;

			public static Func<char, bool> SeparatorCharPredicate;

			public static Func<string, bool> NotBlankPredicate;

			public static Func<AnnotatedItem, string> DisplayTextSelector;

			public static Func<GridViewColumn, bool> HasColumnTagPredicate;

			public static Func<GridViewColumn, object> ColumnTagSelector;

			public static Func<GridViewColumn, object> ColumnTagValueSelector;

			public static Func<IChartTab, ViewSymbol> SymbolLabelSelector;

			public static Func<IChartTab, ViewSymbol> SymbolNameSelector;

			public static Func<IChartTab, bool> TiledPredicate;

			public static Func<IChartTab, bool> TiledTabPredicate;

			public static Func<ValueTuple<string, bool>, string> FirstItemSelector;

			public static Func<ValueTuple<string, bool>, string> FirstValueSelector;

			public static Func<ValueTuple<string, bool>, string> FirstTextSelector;

			public static Func<IdName, string> IdNameTextSelector;

			public static Func<ValueTuple<string, bool>, bool> EnabledPredicate;

			internal ModelView.Models.ViewSymbol GetSymbol(IChartTab tab)
			{
				return tab.Symbol;
			}

			internal ModelView.Models.ViewSymbol GetLinkedSymbol(IChartTab tab)
			{
				return tab.Symbol;
			}

			/// <summary>
			/// True only for ';' or ','.
			/// </summary>
			internal bool IsSeparatorChar(char character)
			{
				return ValueHelper.In<char>(character, new char[] { ';', ',' });
			}

			internal object GetTreeNodeItem(XamDataTreeNode node)
			{
				return node.Data;
			}

			internal int GetSortIndex(IChartTab tab)
			{
				return tab.SortIndex;
			}

			internal int GetSecondarySortIndex(IChartTab tab)
			{
				return tab.SortIndex;
			}

			internal int GetTertiarySortIndex(IChartTab tab)
			{
				return tab.SortIndex;
			}

			internal string GetFirstItem(ValueTuple<string, bool> entry)
			{
				return entry.Item1;
			}

			internal string GetFirstValue(ValueTuple<string, bool> entry)
			{
				return entry.Item1;
			}

			internal string GetFirstText(ValueTuple<string, bool> entry)
			{
				return entry.Item1;
			}

			internal bool IsNotBlank(string text)
			{
				// False for null, empty or whitespace-only text.
				return !string.IsNullOrWhiteSpace(text);
			}

			internal string GetDisplayText(AnnotatedItem item)
			{
				// string.Concat treats a null part as empty, so a missing InfoText gives just
				// Text.
				return string.Concat(item.Text, item.InfoText);
			}

			internal string GetIdNameText(IdName idName)
			{
				return idName.Name;
			}

			internal bool HasColumnTag(GridViewColumn column)
			{
				// A column counts as tagged whenever its Header is not null, whatever the header's
				// type.
				return column.Header != null;
			}

			internal object GetColumnTag(GridViewColumn column)
			{
				return column.Header;
			}

			internal object GetColumnTagValue(GridViewColumn column)
			{
				return column.Header;
			}

			internal ModelView.Models.ViewSymbol GetSymbolLabel(IChartTab tab)
			{
				return tab.Symbol;
			}

			internal ModelView.Models.ViewSymbol GetSymbolName(IChartTab tab)
			{
				return tab.Symbol;
			}

			internal bool IsTiled(IChartTab tab)
			{
				return tab.IsPartOfTiledTab;
			}

			internal bool IsTiledTab(IChartTab tab)
			{
				return tab.IsPartOfTiledTab;
			}

			internal bool IsEnabled(ValueTuple<string, bool> entry)
			{
				return entry.Item2;
			}
		}

		private sealed class CategoryFilter
		{
			public string groupName;

			internal bool MatchesGroupName(CollectionViewGroup group)
			{
				// The direct cast throws InvalidCastException if a group's Name is a non-string
				// object. The == operator on strings compares by value, with case.
				return (string)group.Name == this.groupName;
			}

			internal bool MatchesGroupNameText(CollectionViewGroup group)
			{
				// With "as", a non-string Name becomes null and matches only when groupName is
				// also null, instead of throwing.
				return (group.Name as string) == this.groupName;
			}
		}

		private sealed class OpenViewsUpdateClosure
		{
			public PortfolioControl owner;

			public object sender;

			public System.EventArgs eventArgs;

			/// <summary>
			/// Holding the owner, sender and arguments lets the open-views update be queued later
			/// as a parameterless call.
			/// </summary>
			internal void RaiseOpenViewsUpdate()
			{
				this.owner.OnUpdateOpenViews(this.sender, this.eventArgs);
			}
		}

		private sealed class MarketMatchClosure
		{
			public ComplexMarket complexMarket;

			internal bool IsMarketCategory(IdName idName)
			{
				// Asks the category model whether the named category is available for this
				// market's group name and group type.
				return ViewCategory.IsCategoryAvailable(this.complexMarket.GroupName, this.complexMarket.GroupType, idName.Name);
			}
		}

		private sealed class TreeNodeMatchClosure
		{
			public long groupValue;

			public long categoryId;

			public long marketId;

			public long? symbolValue;

			/// <summary>
			/// Each predicate casts node.Data to the type of one tree level, so it must only be
			/// applied to nodes of that level or it throws InvalidCastException.
			/// </summary>
			internal bool IsCategoryTypeMatch(XamDataTreeNode node)
			{
				return ((ViewCategoryType)node.Data).Group.Id == this.groupValue;
			}

			internal bool IsCategoryMatch(XamDataTreeNode node)
			{
				return ((ViewCategory)node.Data).Id == this.categoryId;
			}

			internal bool IsMarketMatch(XamDataTreeNode node)
			{
				return ((ViewMarket)node.Data).MarketId == this.marketId;
			}

			internal bool IsSymbolMatch(XamDataTreeNode node)
			{
				// A null symbolValue becomes 0 here, so it matches a symbol whose Id is 0 rather
				// than matching nothing.
				return ((ViewSymbol)node.Data).Symbol.Id == this.symbolValue.GetValueOrDefault();
			}
		}

		private sealed class PortfolioHeaderContext
		{
			public int order;

			internal bool MatchesPortfolioOrder(KeyValuePair<string, PortfolioColumn> entry)
			{
				// Finds the options entry whose column sits at the stored display order, for
				// example order 2 picks the column shown in the third position if orders start at
				// 0.
				return entry.Value.Order == this.order;
			}
		}

		private sealed class OpenViewsHeaderContext
		{
			public int order;

			internal bool MatchesOpenViewsOrder(KeyValuePair<string, PortfolioColumn> entry)
			{
				return entry.Value.Order == this.order;
			}
		}

		private sealed class PortfolioSortContext
		{
			public string sortName;

			public int order;

			internal bool MatchesSortName(SortDescription description)
			{
				// PropertyName is compared by exact string value, so a difference in case does not
				// match. MatchesSortDescription below makes the same test.
				return description.PropertyName == this.sortName;
			}

			internal bool MatchesSortOrder(KeyValuePair<string, PortfolioColumn> entry)
			{
				// Matches on the column's Order only. The key string is not used.
				return entry.Value.Order == this.order;
			}

			internal bool MatchesSortDescription(SortDescription description)
			{
				return description.PropertyName == this.sortName;
			}
		}
	}
}
