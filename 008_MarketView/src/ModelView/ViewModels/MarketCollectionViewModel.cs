using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using MarketView;
using ModelView.Models;
using ModelView.Views.Helpers;

namespace ModelView.ViewModels
{
    /// <summary>
    /// The markets of the portfolio pane: every market of the data layer as a ViewMarket (loaded
    /// once in the background; busy meanwhile), the arrangement of the market tree, the shared
    /// search history, and the opening of views for tree nodes.
    /// </summary>
    internal sealed class MarketCollectionViewModel : ObservableViewModel
    {
        private static readonly Lazy<MarketCollectionViewModel> instance = new Lazy<MarketCollectionViewModel>(() => new MarketCollectionViewModel());

        private Task<List<ViewMarket>> loading;
        private MarketCollectionViewKind marketView;
        private bool isBusy;

        private MarketCollectionViewModel()
        {
            Refresh();
        }

        public static MarketCollectionViewModel Instance => instance.Value;

        public event EventHandler IsBusyChanged;

        public bool IsBusy
        {
            get => isBusy;
            private set
            {
                if (SetProperty(ref isBusy, value))
                    IsBusyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Every market; empty until the load has finished.
        /// </summary>
        public IEnumerable<ViewMarket> AllViewMarkets =>
            loading != null && loading.Status == TaskStatus.RanToCompletion ? loading.Result : Enumerable.Empty<ViewMarket>();

        /// <summary>
        /// The roots of the market tree: a category type for each group of the data layer, the themes
        /// and the stock club, each as far as it can be selected; empty until the load has finished.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ViewCategoryType> CategoryTypes { get; } = new System.Collections.ObjectModel.ObservableCollection<ViewCategoryType>();

        public MarketCollectionViewKind MarketView
        {
            get => marketView;
            set => SetProperty(ref marketView, value);
        }

        /// <summary>
        /// The search history the search boxes share, as the user settings keep it.
        /// </summary>
        public string SearchHistory => UserSettingsManager.Instance.SearchHistory;

        /// <summary>
        /// A search made: the term goes first into the saved history (terms separated by ';', each
        /// once).
        /// </summary>
        public string SearchQuery
        {
            get => (SearchHistory ?? "").Split(';').FirstOrDefault() ?? "";
            set
            {
                var term = value?.Trim();
                if (string.IsNullOrEmpty(term))
                    return;
                var terms = (SearchHistory ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(t => t != term);
                UserSettingsManager.Instance.SearchHistory = string.Join(";", new[] { term }.Concat(terms));
                OnPropertyChanged(nameof(SearchHistory));
            }
        }

        /// <summary>
        /// Loads the markets again.
        /// </summary>
        public void Refresh()
        {
            IsBusy = true;
            var scheduler = System.Threading.SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            loading = Task.Run(() => MarketManager.Instance.GetAllComplexMarkets().Select(m => ViewMarket.Create(m)).ToList());
            var roots = Task.Run(() => MarketManager.Instance.GetCategoryType(0).Select(g => new ViewCategoryType(g))
                .Concat(new ViewCategoryType[] { new ThemeCategoryType(), new StockClubCategoryType() })
                .Where(t => t.CanBeSelected()).ToList());
            Task.WhenAll(loading, roots).ContinueWith(t =>
            {
                IsBusy = false;
                CategoryTypes.Clear();
                if (roots.Status == TaskStatus.RanToCompletion)
                    roots.Result.ForEach(CategoryTypes.Add);
                OnPropertyChanged(nameof(AllViewMarkets));
            }, scheduler);
        }

        /// <summary>
        /// True once the markets are loaded; false when the timeout passes first or the load failed.
        /// </summary>
        public async Task<bool> WaitForMarketsAsync(TimeSpan timeout)
        {
            var current = loading;
            if (current == null)
                return false;
            var finished = await Task.WhenAny(current, Task.Delay(timeout)) == current;
            return finished && current.Status == TaskStatus.RanToCompletion;
        }

        /// <summary>
        /// Opens views of the kind for the markets of the nodes; a chart template given is applied
        /// to the charts opened.
        /// </summary>
        public async Task OpenView(ViewKind kind, IEnumerable<ITreeNode> nodes, DataModel.TemplateBase template)
        {
            var before = PortfolioViewModel.Instance.OpenViews.ToList();
            await CollectionHelper.OpenViewsAsync(kind, nodes);
            if (template is DataModel.Template chartTemplate)
            {
                foreach (var chart in PortfolioViewModel.Instance.OpenViews.OfType<ChartViewModel2>().Except(before.OfType<ChartViewModel2>()))
                    chart.UpdateActiveView(chartTemplate);
            }
        }

        public Task AddToIntelliScan(IEnumerable<ITreeNode> nodes) => IntelliScanCollectionViewModel.Instance.AddToIntelliScan(nodes);

        public void AddSymbolsToPortfolio(IEnumerable<ITreeNode> symbols)
        {
            PortfolioViewModel.Instance.AddToPortfolio(symbols);
        }
    }
}
