#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MarketView;
using ModelView.Commands;
using ModelView.ViewModels;
using ModelView.Models;
using ModelView.Views;
using ModelView.Services;
using BusinessServer;
using DataModel;
using Utility.Helpers;
using System.IO;
using ModelView.Views.Helpers;
using Utility.Logging;
using ViewMarket = ModelView.Models.ViewMarket;

#endregion // Using Directives

namespace ModelView.ViewModels
{
internal sealed partial class PortfolioViewModel : ObservableViewModel
{
  //METHOD: Subscribe to the events necessary to run the Portfolio View Model
  private void SubscribeToEvents()
  {
    Log.Diagnostics(ResourceStrings.Lookup(103915));
    // Desc: Subscribe to the 'BeginOpenViews' event.
    CollectionHelper.BeginOpenViews += (s, e) =>
    {
      // Note: Initialize the IntelliScan views BEFORE beginning to load pane views.
      // this prevents IntelliScan from incorrectly identifying IntelliScan child windows
      // as non-IntelliScan windows, thereby losing track of them until they are reactivated.
      IntelliScanCollectionViewModel.Instance.RestoreViews(this);

      foreach (var symbol in Symbols)
        RecentMarketsStore.Instance.UpdateRecentMarkets(symbol, symbol.IsGrid ? ViewKind.Grid : ViewKind.Chart);
      RecentMarketsStore.Instance.RaiseChanged();
    };
    //HACK to prevent BeginBusy/EndBusy as long as this is being called from the busy block of CollectionHelper.EndOpenViews
    CollectionHelper.EndOpenViews += (s, e) =>
    {
      // The main window is MainView; its floating windows that hold views of this portfolio are
      // activated.
      var mainWindow = Application.Current.MainWindow as ModelView.Views.MainView;
      if (mainWindow != null)
      {
        FloatingContainerManager.ActivateViews(mainWindow, this);
      }
      MarketViewViewModel.CreateEmptyViews(this);
      foreach (PortfolioItem item in Items)
      {
        if (item.IsWatchList)
        {
          item.MarketView.ViewModel.FocusCurrentMarket();
        }
      }
    };

    Portfolios.Instance.BeginNamedPortfolioChange += (s, e) => MarkAsDirty();
    // Switching to the default portfolio clears the dirty flag directly, which skips the IsDirty
    // notification and IsDirtyChanged.
    Portfolios.Instance.BeginDefaultPortfolioChange += (s, e) => IsDirty = false;

    ApplicationContext.Instance.NameFormatSettingsChanged += (s, e) =>
    {
      Notify(nameof(PortfolioViewModel), nameof(Symbols));
    };

    ApplicationContext.Instance.ColorSettingsChanged += (s, e) =>
    {
      // Command visuals depend on color settings, so the commands are rebuilt when those change.
      ViewCommands.InitializeCommands();
      MarketViewCommands.InitializeCommands();
    };

    PortfolioRecentFilesViewModel.Instance.OnRecentFilesChanged += (s, e) => OnPropertyChangedEx("_recentFilesList", "RecentFilesList");
  }

  public ModelView.Models.PortfolioOfflineSettingsItem OfflineSettings
  {
    get
    {
      // Created lazily from _fileName on first read; the setter also adds it to
      // OfflineSettingsModel.
      if (offlineSettings == null)
      {
        this.OfflineSettings = new ModelView.Models.PortfolioOfflineSettingsItem(_fileName);
      }
      return offlineSettings;
    }
    private set
    {
      if (SetProperty(ref offlineSettings, value, nameof(OfflineSettings)))
      {
        OfflineSettingsModel.Instance.UpsertItem(offlineSettings);
      }
    }
  }

  /// <summary>
  /// Starts dirty, so a new portfolio counts as unsaved until ResetIsDirty is called.
  /// </summary>
  public bool IsDirty { get; private set; } = true;

  public static void ResetIsDirty()
  {
    Instance.ChangeIsDirty(false);
  }

  public static void MarkAsDirty()
  {
    Instance.ChangeIsDirty(true);
  }

  /// <summary>
  /// Raises notifications only on an actual change, so repeated MarkAsDirty calls fire
  /// IsDirtyChanged once.
  /// </summary>
  private void ChangeIsDirty(bool value)
  {
    if (IsDirty != value)
    {
      IsDirty = value;
      OnPropertyChangedEx("_isDirty", nameof(IsDirty));
      dirtyChangedHandlers?.Invoke(this, EventArgs.Empty);
    }
  }

  public event EventHandler IsDirtyChanged
  {
    add { dirtyChangedHandlers += value; }
    remove { dirtyChangedHandlers -= value; }
  }

  /// <summary>
  /// Busy state is a counter so nested BeginBusy/EndBusy pairs keep the portfolio busy until the
  /// outermost EndBusy. The change event and wait cursor fire only on the 0 to 1 transition.
  /// Example: counter 0 to 1 raises them; 1 to 2 does nothing.
  /// </summary>
  public void BeginBusy()
  {
    bool priorValue = IsPortfolioBusy;
    lock (_busyLocker)
    {
      _busyCounter++;
    }

    if (priorValue != IsPortfolioBusy)
    {
      OnPropertyChanged(nameof(IsPortfolioBusy));
      portfolioBusyChangedHandlers?.Invoke(this, EventArgs.Empty);
      if (_waitCursor == null)
      {
        _waitCursor = new Views.Helpers.WaitCursor();
      }
    }
  }

  /// <summary>
  /// The counter is clamped at zero so an extra EndBusy cannot make a later BeginBusy leave the
  /// portfolio not busy. The cursor is disposed only on the 1 to 0 transition.
  /// </summary>
  public void EndBusy()
  {
    bool priorValue = IsPortfolioBusy;
    lock (_busyLocker)
    {
      _busyCounter--;
      if (_busyCounter < 0)
      {
        _busyCounter = 0;
      }
    }
    if (priorValue != IsPortfolioBusy)
    {
      OnPropertyChanged(nameof(IsPortfolioBusy));
      portfolioBusyChangedHandlers?.Invoke(this, EventArgs.Empty);
      if (_waitCursor != null)
        _waitCursor.Dispose();
      _waitCursor = null;
    }
  }

  public bool IsPortfolioBusy
  {
    get
    {
      return _busyCounter > 0;
    }
  }

  public bool InTabSelection { get; internal set; } = false;

  /// <summary>
  /// Gets/Sets the active IView
  /// </summary>
  public IChartTab ActiveViewModel { get; internal set; }

  public event EventHandler IsPortfolioBusyChanged
  {
    add { portfolioBusyChangedHandlers += value; }
    remove { portfolioBusyChangedHandlers -= value; }
  }

  internal async Task RolloverPortfolio(List<ViewSymbol> portfolioSymbols, IEnumerable<ViewSymbol> charts, IEnumerable<ViewSymbol> grids)
  {
    // An empty list returns before any grouping or EndBusy call, so a caller that began a busy
    // block is left busy in that case.
    if (!portfolioSymbols.Any()) return;

    // Calculate what the symbols will change to.
    // Group the symbols into the market
    var marketRolls = from s in portfolioSymbols
                      where s.IsCurrent
                      let m = s.Parent as ViewMarket
                      group s by m into g
                      let rollover = FindSymbolsInMarketToRollover(g, out var oldSymbols, out var currentSymbol)
                        ? new { OldSymbols = oldSymbols, CurrentSymbol = currentSymbol }
                        : null
                      where rollover != null
                      let newSymbols = rollover.CurrentSymbol == null ? new ViewSymbol[0] : new[] { new ViewSymbol(g.Key, rollover.CurrentSymbol) }
                      select new
                      {
                        Market = g.Key,
                        OldSymbols = rollover.OldSymbols,
                        NewSymbols = newSymbols
                      };

    // marketRolls is a deferred query; each Any, SelectMany and foreach below re-runs the grouping
    // and FindSymbolsInMarketToRollover, creating new ViewSymbol instances every time.
    if (!marketRolls.Any())
      return;

    // Grab a list of symbols to modify
    var symbolsToAdd = marketRolls.SelectMany(r => r.NewSymbols).ToList();
    var symbolsToRemove = marketRolls.SelectMany(r => r.OldSymbols).ToList();

    // Figure out which charts will change
    var changedCharts = charts.Where(cs => symbolsToRemove.Contains(cs)).ToList();
    // The old views are captured before the symbols are swapped, because afterwards the views can
    // no longer be matched to the expiring symbols.
    var oldChartSymbols = OpenChartsForSymbols(changedCharts);
    // A new symbol is charted only when its market already has a chart symbol in the portfolio.
    var newChartSymbols = symbolsToAdd.Where(s => portfolioSymbols.Where(p => p.IsChart).Select(p => p.MarketId).Contains(s.MarketId)).ToList();

    // Figure out which grids will change
    var changedGrids = grids.Where(cs => symbolsToRemove.Contains(cs)).ToList();
    var oldGridSymbols = OpenGridsForSymbols(changedGrids);
    var newGridSymbols = symbolsToAdd.Where(s => portfolioSymbols.Where(p => p.IsGrid).Select(p => p.MarketId).Contains(s.MarketId)).ToList();

    // Update the symbols, hide the symbols that shouldn't be shown
    foreach (var marketRoll in marketRolls)
    {
      // New contracts are added to the market before the old ones are removed, so the market is
      // never left without symbols in between.
      await marketRoll.Market.AddSymbolsCollectionAsync(marketRoll.NewSymbols.Select(s => s.Symbol));
      marketRoll.Market.RemoveSymbolsCollection(marketRoll.OldSymbols.Select(s => s.Symbol));

      foreach (var item in Items)
      {
        if (!item.IsWatchList)
        {
          await item.MarketView.ViewModel.ChangeMarketTitle(marketRoll.Market, item.Pane.Title);
        }
      }
    }

    // Finish opening all views for the current portfolio
    this.EndBusy();

    // Close old charts
    foreach (var oldChart in oldChartSymbols)
    {
      RemoveMeFromPortfolio(oldChart, true);
    }

    // Close old grids
    foreach (var oldGrid in oldGridSymbols)
    {
      RemoveMeFromPortfolio(oldGrid, true);
    }

    // Open new charts
    foreach (var newChartSymbol in newChartSymbols)
    {
      portfolioSymbols.Add(newChartSymbol);
      Symbols.Add(newChartSymbol);
      if (newChartSymbol.IsChart)
      {
        CollectionHelper.OpenViewsForSymbol(ViewKind.Chart, newChartSymbol);
      }
    }

    // Open new grids
    foreach (var newGridSymbol in newGridSymbols)
    {
      portfolioSymbols.Add(newGridSymbol);
      Symbols.Add(newGridSymbol);
      if (newGridSymbol.IsGrid)
      {
        CollectionHelper.OpenViewsForSymbol(ViewKind.Grid, newGridSymbol);
      }
    }

    // Make sure that we do not have extra symbols
    foreach (var symbol in Symbols.ToList())
    {
      if (!symbolsToRemove.Contains(symbol)) continue;
      Symbols.Remove(symbol);
    }

    // Make sure the portfolio symbols are correct
    foreach (var symbol in portfolioSymbols.ToList())
    {
      if (!symbolsToRemove.Contains(symbol)) continue;
      portfolioSymbols.Remove(symbol);
    }

    OnPropertyChangedEx("_symbols", nameof(Symbols));
  }

  /// <summary>
  /// Returns false when the group has no current symbols, which drops the market from the rollover
  /// query. currentSymbol can still be null when the market has no current symbol.
  /// </summary>
  static bool FindSymbolsInMarketToRollover(IGrouping<ViewMarket, ViewSymbol> group, out ViewSymbol[] symbolsToRemove, out ViewSymbol currentSymbol)
  {
    symbolsToRemove = MarketSymbolExtensions.SelectCurrentSymbols(group.OfType<ViewSymbol>()).ToArray();
    currentSymbol = null;
    if (symbolsToRemove.IsNone()) return false;
    currentSymbol = group.Key.Symbols.FirstOrDefault(x => x.IsCurrent);
    return true;
  }

  IEnumerable<IChartTab> OpenViewForSymbols(IEnumerable<ViewSymbol> symbols)
  {
    return (from view in OpenViews
            where view.Symbol != null && symbols.Any(ss => ss.Symbol.Name == view.Symbol.Symbol.Name)
            select view);
  }

  //METHOD: Get the open chart views that show any of the symbols
  internal IChartTab[] OpenChartsForSymbols(IEnumerable<ViewSymbol> symbols)
  {
    return (from view in OpenViewForSymbols(symbols) where view.IsChartView select view).ToArray();
  }

  internal IChartTab[] OpenGridsForSymbols(IEnumerable<ViewSymbol> symbols)
  {
    return (from view in OpenViewForSymbols(symbols) where !view.IsChartView select view).ToArray();
  }
  
  //METHOD: Remove Indicators from OpenViews
  internal static void RemoveIndicatorFromOpenViewsAndIntelliscan(Models.TreeViewIndicator indicator)
  {
    foreach (var view in Instance.OpenViews)
    {
      view.RemoveIndicator(indicator);
    }
    foreach (var intelliScanVm in IntelliScanCollectionViewModel.Instance.IntelliScans)
    {
      intelliScanVm.RemoveIndicator(indicator);
    }
  }

  void HandleOnFaulted(Exception exception)
  {
    var faultMessage = ResilientInvoker.GetFaultMessage(exception);
    var cancel = new MessageService().ShowErrorYesNo(faultMessage + ResourceStrings.Lookup(99376));
    _background.CompleteFaultWait(cancel);
  }

  //METHOD: Upload porfolio to TODS.
  //REQUIREMENT: Please refed upoload porfolio to TODS document
  public async Task<bool> UploadPortfolioFileDirect(Uri location)
  {
    bool result = false;
    try
    {
      // The current portfolio goes to the data service as a mobile portfolio; the location is not
      // used for the upload.
      var mobilePortfolio = PortfolioHelper.Instance.LoadCurrentPortfolioIntoMobilePortfolio();
      result = await _background.ExecuteFuncAsync(nameof(UploadPortfolioFileDirect), () => DownloadTODS.UploadMobilePortfoliosToTODS(mobilePortfolio));
    }
    catch (Exception ex)
    {
      result = false;
      new MessageService().ShowError(string.Format(ResourceStrings.Lookup(207650), ex.Message));
    }

    return result;
  }

  //METHOD: Upload porfolio to TODS.
  //REQUIREMENT: Please refed upoload porfolio to TODS document
  internal async Task UploadPortfolioToTODS(Uri location)
  {
    if (_isTODSCancel)
    {
      return;
    }

    try
    {
      // With no location, the TODS menu item is raised first, and the cancel flag is checked again
      // since that step can set it.
      if (location == null)
      {
        RaiseOnMenuItemChecked(MenuItem.TODS);
        if (_isTODSCancel)
        {
          return;
        }
      }

      await UploadPortfolioFileDirect(location);
    }
    catch (Exception ex)
    {
      new ModelView.Services.MessageService().ShowError(string.Format(ResourceStrings.Lookup(99319), ex.Message));
    }
  }

  //METHOD: Upload porfoile to TODS.
  internal async Task UploadPortfolioToTODS()
  {
    if (_isTODSCancel)
    {
      return;
    }

    try
    {
      await UploadPortfolioToTODS(_loadedUri);
    }
    catch (Exception ex)
    {
      new ModelView.Services.MessageService().ShowError(string.Format(ResourceStrings.Lookup(99319), ex.Message));
    }
  }

  //METHOD: Check if any indicator changed against templateBase
  private void CheckIfOpenViewsDirty(TemplateBase templateBase)
  {
    // A plain template resets the open views bound to its Guid. A tiled template recurses into
    // each template it contains and skips Guids that are not found.
    if (templateBase is DataModel.Template template)
    {
      var views =
        (from view in OpenViews
         where view.Template != null && string.Equals(view.Template.Name, template.Name)
         select view).ToList();
      foreach (var view in views)
      {
        view.Reset();
      }
    }

    if (templateBase is DataModel.TiledTemplate tiledTemplate)
    {
      foreach (Guid guid in tiledTemplate.GetChildTemplateRefIds())
      {
        var childTemplate = TemplateManager.Instance.GetTemplate(guid);
        if (childTemplate != null)
        {
          CheckIfOpenViewsDirty(childTemplate);
        }
      }
    }
  }

  internal void AddMarketDetails(ModelView.Views.MarketPropertiesView marketPropertiesView)
  {
    _marketPropertiesViews.Add(marketPropertiesView);
    MarkAsDirty();
  }

  // Added marketPropertiesView as a parameter to handle the MarketPropertiesView is created for updating the marketview.
  internal void RemoveMarketDetails(ModelView.Views.MarketPropertiesView marketPropertiesView)
  {
    _marketPropertiesViews.Remove(marketPropertiesView);
    MarkAsDirty();
  }

  internal void CloseAllMarketDetailsWindows()
  {
	  // clone list
    foreach (var m in _marketPropertiesViews.ToList())
    {
      m.CloseView();
    }
  }
}
}
