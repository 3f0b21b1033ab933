using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BusinessServer;
using MarketView;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views;
using ModelView.Views.Helpers;
using Utility.Logging;

namespace ModelView.ViewModels
{
    // The state of the open portfolio (its name, file, symbols and open views) and the operations the
    // other pieces of PortfolioViewModel and the panes call: new, open, save and save as go through
    // BusinessServer's PortfolioManager.
    internal sealed partial class PortfolioViewModel
    {
        private static PortfolioViewModel instance;
        private static int _count;

        private SortableObservableCollection<ViewSymbol> _symbols = new SortableObservableCollection<ViewSymbol>();
        private readonly ObservableCollection<IChartTab> openViews = new ObservableCollection<IChartTab>();
        private readonly List<MarketPropertiesView> _marketPropertiesViews = new List<MarketPropertiesView>();
        private readonly object _busyLocker = new object();
        private int _busyCounter;
        private WaitCursor _waitCursor;
        private string _name;
        private string _fileName;
        private bool hasBeenSaved;
        private bool isReadOnly;
        private PortfolioOfflineSettingsItem offlineSettings;
        private EventHandler dirtyChangedHandlers;
        private EventHandler portfolioBusyChangedHandlers;
        private EventHandler endUpdateHandler;
        private readonly ResilientInvoker _background = new ResilientInvoker();
        private Uri _loadedUri;
        private bool _isTODSCancel;

        /// <summary>The menu entries whose check the portfolio announces (OnMenuItemChecked).</summary>
        internal enum MenuItem
        {
            TODS,
        }

        /// <summary>
        /// Raised when a menu entry is chosen for the portfolio; a handler may cancel the data-service
        /// upload (CancelTODS).
        /// </summary>
        public event EventHandler<MenuItem> OnMenuItemChecked;

        public void CancelTODS() => _isTODSCancel = true;

        private void RaiseOnMenuItemChecked(MenuItem item)
        {
            _isTODSCancel = false;
            OnMenuItemChecked?.Invoke(this, item);
        }

        private PortfolioViewModel()
        {
            instance = this;
            _background.OnFaulted += (s, e) => HandleOnFaulted(e);
            RegisterCommandBindings();
            SubscribeToEvents();
            SetupNewName();
        }

        public static PortfolioViewModel Instance => instance ?? new PortfolioViewModel();

        public SortableObservableCollection<ViewSymbol> Symbols => _symbols;

        /// <summary>The chart and grid tabs open for this portfolio, in the order they were opened.</summary>
        public ObservableCollection<IChartTab> OpenViews => openViews;

        /// <summary>The market panes of the portfolio panel (PortfolioControl registers them).</summary>
        public List<PortfolioItem> Items { get; } = new List<PortfolioItem>();

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                    NameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public bool HasBeenSaved
        {
            get => hasBeenSaved;
            set => SetProperty(ref hasBeenSaved, value);
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set => SetProperty(ref isReadOnly, value);
        }

        /// <summary>The portfolio document as PortfolioManager holds it.</summary>
        public DataModel.Portfolio Portfolio => PortfolioManager.Instance.Current;

        private DataModel.Portfolio activePortfolio;

        /// <summary>The named portfolio whose symbols the list shows; null for the user-defined list.</summary>
        public DataModel.Portfolio ActivePortfolio
        {
            get => activePortfolio;
            set
            {
                Portfolios.Instance.RaiseBeginChange(value == null);
                SetProperty(ref activePortfolio, value);
            }
        }

        /// <summary>Set while the views of an opening portfolio are restored.</summary>
        public bool IsOpeningPortfolio { get; set; }

        /// <summary>Set while views are closed or moved in code, so the open-views list ignores the changes.</summary>
        public bool SkipHandlingOpenViews { get; set; }

        /// <summary>Set while the open-views list is re-sorted.</summary>
        public bool InResorting { get; set; }

        public bool CanSave => !IsReadOnly && IsDirty;

        public bool CanSaveAs => true;

        public event EventHandler NameChanged;

        public event EventHandler SymbolsAdded;

        public event EventHandler<ViewModelSelectedEventArgs> TabSelectionChanged;

        public event EventHandler EndUpdateOpenViews
        {
            add => endUpdateHandler += value;
            remove => endUpdateHandler -= value;
        }

        /// <summary>Adds the symbols of the nodes (a market adds its current contract), each once.</summary>
        public void AddToPortfolio(IEnumerable<ITreeNode> nodes)
        {
            var added = false;
            foreach (var node in nodes ?? Enumerable.Empty<ITreeNode>())
            {
                var symbol = node as ViewSymbol ?? (node as ViewMarket)?.Symbols?.FirstOrDefault(s => s.IsCurrent) ?? (node as ViewMarket)?.Symbols?.FirstOrDefault();
                if (symbol == null || _symbols.Any(s => s.Id == symbol.Id))
                    continue;
                AddSymbol(symbol);
                added = true;
            }
            if (!added)
                return;
            MarkAsDirty();
            SymbolsAdded?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveFromPortfolio(IEnumerable<ViewSymbol> symbols)
        {
            var removed = false;
            foreach (var symbol in (symbols ?? Enumerable.Empty<ViewSymbol>()).ToList())
                removed |= _symbols.Remove(symbol);
            if (removed)
                MarkAsDirty();
        }

        public void RemoveFromPortfolio(object item)
        {
            if (item is ViewSymbol symbol)
                RemoveFromPortfolio(new[] { symbol });
        }

        private void AddSymbol(ViewSymbol symbol) => _symbols.Add(symbol);

        public void AddViewModelToOpenViews(IChartTab view)
        {
            if (view == null || openViews.Contains(view))
                return;
            openViews.Add(view);
            OnEndUpdateOpenViews();
            MarkAsDirty();
        }

        public void RemoveViewModelFromOpenViews(IChartTab view)
        {
            if (view == null || !openViews.Remove(view))
                return;
            if (ReferenceEquals(ActiveViewModel, view))
                ActiveViewModel = null;
            OnEndUpdateOpenViews();
            MarkAsDirty();
        }

        /// <summary>
        /// Takes the view out of the portfolio's open views; with closePane its pane is closed too.
        /// </summary>
        private void RemoveMeFromPortfolio(IChartTab view, bool closePane)
        {
            if (closePane)
                DockingHelper.CloseViewsExcept(view, false);
            RemoveViewModelFromOpenViews(view);
        }

        public void ReplaceOpenView(IChartTab oldView, IChartTab newView)
        {
            var index = openViews.IndexOf(oldView);
            if (index < 0)
                AddViewModelToOpenViews(newView);
            else
                openViews[index] = newView;
            if (ReferenceEquals(ActiveViewModel, oldView))
                ActiveViewModel = newView;
            OnEndUpdateOpenViews();
        }

        /// <summary>Makes the tab the active view and tells the panes (skipChecks passes on to them).</summary>
        public void TabItemSelected(IChartTab view, bool skipChecks)
        {
            InTabSelection = true;
            try
            {
                ActiveViewModel = view;
                TabSelectionChanged?.Invoke(this, new ViewModelSelectedEventArgs { ViewModelSelected = view, SkipChecks = skipChecks });
            }
            finally
            {
                InTabSelection = false;
            }
        }

        /// <summary>Closes every open view of the portfolio.</summary>
        private void CloseAllViews()
        {
            SkipHandlingOpenViews = true;
            try
            {
                DockingHelper.CloseAllOpenViews(DockingHelper.MainDockManager);
                openViews.Clear();
                ActiveViewModel = null;
            }
            finally
            {
                SkipHandlingOpenViews = false;
            }
            OnEndUpdateOpenViews();
        }

        /// <summary>Clears the saved window layout of the portfolio.</summary>
        public void ClearLayout()
        {
            if (PortfolioManager.Instance.Current != null)
                PortfolioManager.Instance.WorkspaceLayout = null;
            MarkAsDirty();
        }

        /// <summary>Starts a new, unsaved portfolio after offering to save the current one.</summary>
        public void New()
        {
            if (!SaveIfDirty())
                return;
            CloseAllViews();
            CloseAllMarketDetailsWindows();
            _symbols.Clear();
            SetupNewName();
            PortfolioManager.Instance.New(Name);
            IsReadOnly = false;
            ResetIsDirty();
        }

        /// <summary>Clears the workspace without asking: views, market windows and symbols.</summary>
        private void Clear()
        {
            CloseAllViews();
            CloseAllMarketDetailsWindows();
            _symbols.Clear();
            SetupNewName();
            ResetIsDirty();
        }

        /// <summary>Closes the portfolio after offering to save it.</summary>
        public bool Close()
        {
            if (!SaveIfDirty())
                return false;
            CloseAllViews();
            CloseAllMarketDetailsWindows();
            _symbols.Clear();
            PortfolioManager.Instance.Close();
            SetupNewName();
            ResetIsDirty();
            return true;
        }

        /// <summary>Asks for a file and opens it.</summary>
        private Task OpenAsync() => OpenFromDialogAsync();

        private async Task OpenFromDialogAsync()
        {
            var dialogResult = PortfolioFileService.ShowFileOpenDialog();
            if (!dialogResult.IsValid)
                return;
            await OpenFileDirectAsync(dialogResult.FileName, false);
        }

        /// <summary>Opens the current file again.</summary>
        public async Task ReloadAsync()
        {
            if (HasBeenSaved && !string.IsNullOrEmpty(FileName))
                await OpenFileDirectAsync(FileName, true);
        }

        /// <summary>Saves under the current name, or asks for one when the portfolio was never saved.</summary>
        public void Save()
        {
            if (HasBeenSaved)
                SavePortfolio(Name);
            else
                SaveAs();
        }

        /// <summary>Asks for a file name and saves the portfolio there.</summary>
        public void SaveAs()
        {
            var dialogResult = PortfolioFileService.ShowFileSaveDialog(Name);
            if (!dialogResult.IsValid)
                return;
            FileName = dialogResult.FileName;
            SavePortfolio(System.IO.Path.GetFileNameWithoutExtension(dialogResult.FileName));
        }

        /// <summary>The markets of the portfolio's symbols, each once.</summary>
        private static List<DataModel.ComplexMarket> GetComplexMarkets(DataModel.Portfolio portfolio) =>
            portfolio.GetSymbols().Select(s => s.MarketId).Distinct().Select(id => DataMgr.Instance.GetMarket(id)).Where(m => m != null).ToList();

        /// <summary>Reports the markets (category, market) whose views could not be opened.</summary>
        private void AddViews(IEnumerable<Tuple<string, string>> skippedMarkets)
        {
            foreach (var skipped in skippedMarkets)
                Log.Warning("{0}: the views of {1} ({2}) could not be opened", Name, skipped.Item2, skipped.Item1);
            OnEndUpdateOpenViews();
        }

        /// <summary>Adds the symbols of the open views to the portfolio.</summary>
        private Task CollectSymbolsAsync()
        {
            AddToPortfolio(openViews.Select(v => v.Symbol).Where(s => s != null));
            return Task.CompletedTask;
        }

        private Task SaveAsync()
        {
            Save();
            return Task.CompletedTask;
        }

        /// <summary>Whether the portfolio holds anything: symbols or open views.</summary>
        private bool CheckIfHasData() => _symbols.Count > 0 || openViews.Count > 0;

        /// <summary>Keeps an error for a message shown later on the UI thread.</summary>
        private sealed class ErrorHolder
        {
            public Exception Error;

            internal void ShowErrorMessage() => new MessageService().ShowError(Error);
        }

        /// <summary>Refreshes what the start page and the menus show about the portfolio.</summary>
        private void NotifyOnStartupProperties() => OnPropertyChangedEx(nameof(Name), nameof(FileName), nameof(HasBeenSaved), nameof(IsDirty));

        private void Trace(string message) => Log.Trace(message);

        private void Error(Exception exception, string message) => Log.Error(exception, message);

        private void DebugException(Exception exception) => Log.Warning(exception);

        private void RemoveSymbols(object sender, ExecutedRoutedEventArgs e) => RemoveFromPortfolio(e.Parameter as IEnumerable<ViewSymbol> ?? (e.Parameter is ViewSymbol s ? new[] { s } : null));

        private void CanRemoveSymbols(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = !IsReadOnly && _symbols.Count > 0;

        private void RemoveView(object sender, ExecutedRoutedEventArgs e) => RemoveViewModelFromOpenViews(e.Parameter as IChartTab ?? ActiveViewModel);

        private void CanRemoveView(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = openViews.Count > 0;

        private void RemoveEventView(object sender, ExecutedRoutedEventArgs e) => RemoveView(sender, e);

        private void CanRemoveEventView(object sender, CanExecuteRoutedEventArgs e) => CanRemoveView(sender, e);

        private async void OpenAllCharts(object sender, ExecutedRoutedEventArgs e) => await OpenViewAsync(ViewKind.Chart);

        private void CanOpenAllCharts(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = _symbols.Count > 0;

        private async void OpenAllGrids(object sender, ExecutedRoutedEventArgs e) => await OpenViewAsync(ViewKind.Grid);

        private void CanOpenAllGrids(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = _symbols.Count > 0;

        private async void OnAddAllToIntelliScan(object sender, ExecutedRoutedEventArgs e) => await IntelliScanCollectionViewModel.Instance.AddToIntelliScan(_symbols.ToList());

        private void CanAddAllToIntelliScan(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = IntelliScanViewModel2.IsFeatureEnabled && _symbols.Count > 0;

        public Task OpenAllChartsCommand_Executed(object sender, ExecutedRoutedEventArgs e) => OpenViewAsync(ViewKind.Chart);

        public void CanExecuteOpenAllChartsCommand(object sender, CanExecuteRoutedEventArgs e) => CanOpenAllCharts(sender, e);

        public void OpenAllGridsCommand_Executed(object sender, ExecutedRoutedEventArgs e) => OpenAllGrids(sender, e);

        public void CanExecuteOpenAllGridsCommand(object sender, CanExecuteRoutedEventArgs e) => CanOpenAllGrids(sender, e);

        public void AddAllToIntelliScanCommand_Executed(object sender, ExecutedRoutedEventArgs e) => OnAddAllToIntelliScan(sender, e);

        public void CanExecuteAddAllToIntelliScanCommand(object sender, CanExecuteRoutedEventArgs e) => CanAddAllToIntelliScan(sender, e);

        /// <summary>Rolls every market of the portfolio over to its current contract.</summary>
        public Task RolloverAllPortfolioMarketCommand_Executed(object sender, ExecutedRoutedEventArgs e) =>
            RolloverPortfolio(_symbols.ToList(), _symbols.Where(s => s.IsChart), _symbols.Where(s => s.IsGrid));
    }
}

namespace ModelView.ViewModels
{
    internal static class PortfolioMarkets
    {
        /// <summary>
        /// Gives a symbol of the portfolio that has no market the market that the market data
        /// lists it under.
        /// </summary>
        internal static void SetDefaultMarketFor(this DataModel.Portfolio portfolio, DataModel.Symbol symbol)
        {
            if (!portfolio.GetSymbols().Contains(symbol))
                return;
            var listed = DataMgr.Instance.GetSymbols(new List<long> { symbol.Id }).FirstOrDefault();
            if (listed != null && listed.MarketId != 0)
                symbol.MarketId = listed.MarketId;
        }
    }

    internal sealed partial class PortfolioViewModel
    {
        /// <summary>
        /// The other part of the fire-and-forget open (see PortfolioViewModel.StateMachines.cs): it awaits OpenAsync
        /// and reports an exception through the void builder.
        /// </summary>
        private partial struct OpenAsyncStateMachine
        {
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                try
                {
                    System.Runtime.CompilerServices.TaskAwaiter current;
                    if (State != 0)
                    {
                        current = ViewModel.OpenAsync().GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            State = 0;
                            awaiter = current;
                            Builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                        State = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    State = -2;
                    Builder.SetException(ex);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
