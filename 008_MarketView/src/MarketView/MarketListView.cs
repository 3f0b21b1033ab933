using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.Controls;
using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView
{
    /// <summary>
    /// A market pane of the portfolio panel (the watch list, earnings and options panes): its tab,
    /// the market list it shows and whether it is the watch list.
    /// </summary>
    internal sealed class PortfolioItem
    {
        public PortfolioItem(MarketListPane pane, MarketListView marketView, bool isWatchList)
        {
            Pane = pane;
            MarketView = marketView;
            IsWatchList = isWatchList;
        }

        public MarketListPane Pane { get; }

        public MarketListView MarketView { get; }

        public bool IsWatchList { get; }
    }

    /// <summary>
    /// The tab of a market pane; its title is the tab's header text.
    /// </summary>
    internal sealed class MarketListPane : TabItemEx
    {
        public string Title => Convert.ToString(Header);
    }

    /// <summary>
    /// A market list with a search box on top: a contract chosen in the search joins the list.
    /// </summary>
    internal sealed class MarketListView : UserControl
    {
        private readonly ListBox list = new ListBox();
        private MarketViewViewModel viewModel;

        public MarketListView()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(SearchBox, Dock.Top);
            panel.Children.Add(SearchBox);
            panel.Children.Add(list);
            Content = panel;
            list.DisplayMemberPath = nameof(ViewSymbol.Name);
            list.SetBinding(ListBox.SelectedItemProperty, new Binding(nameof(MarketViewViewModel.SelectedSymbol)) { Mode = BindingMode.TwoWay });
            SearchBox.OnSelectionDefined += (s, item) =>
            {
                // A result of the market search is a MarketInfo: its contract, or its market's current one.
                var node = PortfolioControl.ToTreeNode(item?.Data);
                ViewModel?.Add(node as ViewSymbol ?? (node as ViewMarket)?.Symbols?.FirstOrDefault(x => x.IsCurrent));
            };
        }

        public SearchBox SearchBox { get; } = new SearchBox();

        /// <summary>
        /// The list shown; null until the portfolio gives the pane one (MarketViewViewModel.CreateEmptyViews).
        /// </summary>
        public MarketViewViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                list.DataContext = value;
                list.ItemsSource = value?.Symbols;
            }
        }

        /// <summary>
        /// Puts the keyboard focus in the search box.
        /// </summary>
        public void FocusInput() => SearchBox.TextBox.Focus();
    }

    /// <summary>
    /// The dividends tab of the indicator tabs view: a market list.
    /// </summary>
    internal sealed class DividendsPane : UserControl
    {
        public DividendsPane()
        {
            DividendsView.ViewModel = new MarketViewViewModel(null);
            Content = DividendsView;
        }

        public MarketListView DividendsView { get; } = new MarketListView();
    }

    /// <summary>
    /// The contracts of a market pane and the one selected.
    /// </summary>
    internal sealed class MarketViewViewModel : ObservableViewModel
    {
        private string title;
        private ViewSymbol selectedSymbol;

        public MarketViewViewModel(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public ObservableCollection<ViewSymbol> Symbols { get; } = new ObservableCollection<ViewSymbol>();

        public ViewSymbol SelectedSymbol
        {
            get => selectedSymbol;
            set => SetProperty(ref selectedSymbol, value);
        }

        /// <summary>
        /// Adds a contract that is not in the list yet.
        /// </summary>
        public void Add(ViewSymbol symbol)
        {
            if (symbol != null && Symbols.All(s => s.Id != symbol.Id))
                Symbols.Add(symbol);
        }

        /// <summary>
        /// After a market rolled over: the list's contracts of that market give way to the
        /// market's current contract, and the list takes the title of its pane.
        /// </summary>
        public Task ChangeMarketTitle(ViewMarket market, string paneTitle)
        {
            var rolled = Symbols.Where(s => s.MarketId == market.MarketId).ToList();
            if (rolled.Count > 0)
            {
                foreach (var symbol in rolled)
                    Symbols.Remove(symbol);
                Add(market.Symbols?.FirstOrDefault(s => s.IsCurrent));
            }
            Title = paneTitle;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Selects the list's contract of the market that the active view shows.
        /// </summary>
        public void FocusCurrentMarket()
        {
            var marketId = PortfolioViewModel.Instance.ActiveViewModel?.Symbol?.MarketId;
            SelectedSymbol = marketId == null ? null : Symbols.FirstOrDefault(s => s.MarketId == marketId);
        }

        /// <summary>
        /// Gives each market pane of the portfolio that has no list yet an empty one, titled as its
        /// pane.
        /// </summary>
        public static void CreateEmptyViews(PortfolioViewModel portfolio)
        {
            foreach (var item in portfolio.Items.Where(i => i.MarketView.ViewModel == null))
                item.MarketView.ViewModel = new MarketViewViewModel(item.Pane.Title);
        }
    }
}
