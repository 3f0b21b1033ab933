/*
 * Loads a portfolio's symbols and views into view-model objects, saves the current workspace back
 * into a portfolio file, and wires the portfolio commands. Saving runs from SaveDirect or
 * SaveIfDirty into SavePortfolio, which collects the symbols, each open chart or grid tab's view
 * settings, the docking layout and market settings into a new portfolio, then writes it and clears
 * the dirty flag. Loading fills the shared _symbols collection, resolving each stored symbol
 * against the portfolio's markets and skipping those not found. RegisterCommandBindings registers
 * each binding at class level and also keeps it in CommandBindings.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using BusinessServer;
using MarketView;
using ModelView.Commands;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views;
using ModelView.Views.Helpers;
using ModelView.ViewModels;
using Utility.Helpers;
using Utility.Logging;
using CompleteMarket = DataModel.ComplexMarket;
using View = DataModel.View;
using Utility.Wpf.Helpers;

namespace ModelView.ViewModels
{
  internal sealed partial class PortfolioViewModel : ObservableViewModel
  {
    #region methods
    private static void ShowSkippedMarkets( IEnumerable<CompleteMarket> a )
    {
      // Despite its name, enabled holds the markets that cannot be opened; when there are none, no
      // message is built or shown.
      var enabled = a.Where( cm => !ViewMarket.CanOpenMarket( cm ) );
      if ( LinqHelper.IsNone( enabled ) ) return;
      IEnumerable<string> invalidSymbols = enabled .Select( cm => cm.ExchangeSymbol );
      StringBuilder sb = new StringBuilder( ResourceStrings.Lookup( 103662 ) );
      sb.AppendLine();
      sb.AppendLine();
      // At most 15 symbols are listed; with 20 unopenable markets, 15 are joined here and the next
      // step reports the count of the other 5.
      sb.Append( string.Join( ResourceStrings.Lookup( 74646 ), invalidSymbols.Take( 15 ) ) );
      var remainingMarkets = invalidSymbols.Skip( 15 );
      if ( remainingMarkets.Any() )
      {
        sb.AppendLine();
        sb.Append( string.Format( ResourceStrings.Lookup( 103812 ), remainingMarkets.Count() ) );
      }
      // The extra subscription text is appended only when some unopenable market's license code is
      // on a stock club path, and the expiry date only when the latest pack is due and an end of
      // period exists.
      if ( StockClubMarkets.HasValidSubscription() && enabled.Any( m => StockClubMarkets.IsStockClubPath( m.LicenseCode ) ) )
      {
        sb .Append( ResourceStrings.Lookup( 99944 ) );
        if ( StockClubMarkets.IsLatestPackDue() )
        {
          sb .Append( ResourceStrings.Lookup( 100011 ) );
          DateTime? expirationDate = StockClubMarkets.EndOfPeriod;
          if ( expirationDate.HasValue )
          {
            sb .Append( string.Format( ResourceStrings.Lookup( 100046 ), StockClubMarkets.EndOfPeriod.Value.ToShortDateString() ) );
          }
        }
        // The box is queued on the UI dispatcher without waiting, so this method returns before
        // the user dismisses it.
        var splash = Application.Current.Dispatcher.InvokeAsync( () =>
          System.Windows.MessageBox.Show( Application.Current.MainWindow, sb.ToString() ) );
      }
      else
      {
        var memssageBox = Application.Current.Dispatcher.InvokeAsync( () =>
          System.Windows.MessageBox.Show( Application.Current.MainWindow, sb.ToString() ) );
      }
    }

    private void LoadPortfolio(DataModel.Portfolio portfolio)
    {
      // The collection is replaced rather than cleared, so any symbols from a previously loaded
      // portfolio are dropped.
      _symbols = new SortableObservableCollection<ViewSymbol>();
      foreach (var symbol in portfolio.GetSymbols())
      {
        // Symbols whose market is not found are skipped.
        CompleteMarket market = GetComplexMarkets(portfolio).FirstOrDefault(cm => cm.MarketId == symbol.MarketId);
        if (market == null)
          continue;

        ModelView.Models.ViewMarket vm = ModelView.Models.ViewMarket.Create(market, false);
        // Single throws unless the market's symbol list holds exactly one entry equal to the
        // stored symbol.
        ModelView.Models.ViewSymbol viewSymbol = new ModelView.Models.ViewSymbol(vm, vm.AllSymbols.Single(s => s.Symbol.Equals(symbol)));
        AddSymbol(viewSymbol);
      }

      OnPropertyChanged(ResourceStrings.Lookup(102251));
    }

    private static IList<ModelView.Models.ViewSymbol> BuildViewSymbols(DataModel.Portfolio portfolio)
    {
      // Items come back from the bag in no guaranteed order, so the returned list need not follow
      // the chart-then-grid order of views.
      ConcurrentBag<ViewSymbol> list = new ConcurrentBag<ViewSymbol>();
      List<DataModel.ISingleMarketView> views = new List<DataModel.ISingleMarketView>();

      views.AddRange(portfolio.GetCharts());
      views.AddRange(portfolio.GetHistoryGrids());

      foreach (var view in views)
      {
        // Each market is listed once, so at most one matches the view's symbol.
        DataModel.ComplexMarket market = GetComplexMarkets(portfolio).Where(cm => cm.MarketId == view.Symbol.MarketId).SingleOrDefault();
        if (market != null)
        {
          // Markets that exist but cannot be opened are skipped silently here, unlike
          // ShowSkippedMarkets, which reports them.
          if (ModelView.Models.ViewMarket.CanOpenMarket(market))
          {
            ModelView.Models.ViewMarket cm = ModelView.Models.ViewMarket.Create(market, false);
            // Unlike LoadPortfolio, the symbol is matched by name, and Single throws if the market
            // has no symbol or several symbols with that name.
            ViewSymbol vm = new ViewSymbol(cm, cm.AllSymbols.Single(s => s.Name.Equals(view.Symbol.Name)));
            list.Add(vm);
          }
        }
      }

      return list.ToList();
    }

    private void AddSymbols(IEnumerable<object> symbols)
    {
      // An empty selection returns without marking the portfolio dirty.
      if (LinqHelper.IsNone(symbols)) return;
      // Cast throws if any selected item is not a ViewSymbol, before any symbol has been added.
      List<ViewSymbol> selected = symbols.Cast<ViewSymbol>().ToList();
      foreach (ViewSymbol item in selected )
        AddSymbol( item );
      MarkAsDirty();
    }

    /// <summary>
    /// Save the portfolio directly.
    /// </summary>
    public void SaveDirect( )
    {
      // A portfolio never saved has no file yet, so the user is sent through SaveAs to choose one.
      if ( !HasBeenSaved )
      {
        SaveAs();
      }
      else
      {
        SavePortfolio( Name );
      }

      NotifyOnStartupProperties();
    }

    /// <summary>
    /// Save the portfolio if it needs saving. It returns whether it continues or not.
    /// </summary>
    private bool SaveIfDirty()
    {
      // True means the caller may go on: no unsaved changes, the user chose No, or a Yes save
      // cleared the dirty flag.
      bool cancel = true;
      if (IsDirty)
      {
        string message = string.Format( UiStrings.SavePortfolioPrompt, Name );
        var appWindow = Application.Current?.MainWindow;
        var result = MessageBox.Show( appWindow, message, Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
        if (result == MessageBoxResult.Cancel)
        {
          cancel = false;
        }
        else if (result == MessageBoxResult.Yes)
        {
          Save( );
          // If Save fails or is abandoned, IsDirty stays set and the caller is told not to
          // continue.
          cancel = !IsDirty;
        }
      }
      return cancel;
    }


    /// <summary>
    /// This saves the portfolio with the given name.
    /// </summary>
    /// <param name="name">The name to give the saved portfolio.</param>
    private void SavePortfolio( string name )
    {
      Trace($@"Saving portfolio as {name}");
      BeginBusy();
      try
      {
        using (var wc = new WaitCursor( ))
        {
          Name = name;
          // A fresh portfolio is built on each save, so nothing from an earlier save survives
          // unless it is added again below.
          DataModel.Portfolio portfolio = PortfolioManager.Instance.New( Name );
          foreach (var symbol in _symbols.Select( ss => ss.Symbol ))
            portfolio.AddSymbol( symbol );
          /*
           * These are all the views.
           */
          int index = 0;
          foreach (IChartTab iov in OpenViews)
          {
            // Tabs whose type GetModel does not recognise return null and are left out of the
            // saved portfolio.
            Models.BaseModel model = GetModel( iov );
            if ( model != null )
            {
              // The model's view is refreshed first so the settings written below go onto current
              // data.
              model.UpdateView();
              View view = model.View;
              if ( iov is ModelView.ViewModels.GridViewModel gvm )
              {
                var pane = ApplicationServices.Instance.FindGridViewPane(gvm);
                var dataPresenter = pane?.FindFirstChild<XamDataPresenter>();
                // Grid column positions are copied into the view only when the grid's data
                // presenter can be found in its pane.
                if ( dataPresenter != null )
                  ViewFieldBuilder.ApplyFieldPositions( dataPresenter );
                view.Duration = gvm.DurationRange.Duration;
              }
              if ( iov is ChartViewModel2 cvm )
              {
                view.Duration = cvm.Duration;
                // CompositeState stays 0 unless the chart sits in a tile and is that tile's
                // selected view, in which case it becomes 2.
                view.CompositeState = 0;
                if ( cvm.ParentTileVM != null )
                {
                  view.CompositeViewId = cvm.ParentTileVM.SerializationId;
                  view.CompositeRowsFirst = cvm.ParentTileVM.RowsFirst;
                  if ( ReferenceEquals( cvm.ParentTileVM.SelectedView, cvm ) )
                    view.CompositeState = 2;
                  if (view is DataModel.Chart chartView )
                  {
                    if ( cvm.ParentTileVM.TiledTemplate != null )
                    {
                      // The template reference holds the number of tiles in the layout as text,
                      // for example "4" for a four-tile layout.
                      chartView.CompositeTemplateRefId = DataModel.TilesLayoutUtils.Count(cvm.ParentTileVM.TiledTemplate.Layout).ToString();
                    }
                  }
                }
              }
              if ( model.View is DataModel.TimeSeriesView tsv )
              {
                tsv.SortIndex = iov.SortIndex;
              }
              // Ordinal counts only tabs that produced a model, so with three tabs where the
              // middle one has no model, the saved ordinals are 0 and 1.
              view.Ordinal = index++;
              view.ApplyRangeFilters();
              // Add the chart configuration.
              if (model.View is DataModel.Chart cv)
              {
                portfolio.AddChart( cv );
              }
              if (model.View is DataModel.HistoryGrid wd)
              {
                portfolio.AddHistoryGrid( wd );
              }
            }
          }
          portfolio.SetStartPage( DockingHelper.HasPaneNamed( UiStrings.StartPageElementName ) );
          portfolio.SetIovType( DockingHelper.HasPaneNamed( DockingHelper.OtherPageElementName ) );
          portfolio.WorkspaceLayout = ViewManager2.GetCurrentLayout( true );
          portfolio.SetMarkets( _marketPropertiesViews.Select( x => x.GetModel() ).WhereAssigned() );
          // A relative name such as "a.pf" is placed under the portfolio manager's directory; a
          // rooted path is kept as is.
          FileName = Path.IsPathRooted( FileName ) ? FileName : Path.Combine( PortfolioManager.Instance.Directory, FileName );
          PortfolioManager.Instance.SaveAs( FileName );
          // These flags change only after the write returns; an exception skips them, so the
          // portfolio stays dirty and unsaved.
          ChangeIsDirty( false );
          IsReadOnly = false;
          HasBeenSaved = true;
          PortfolioRecentFilesViewModel.Instance.AddRecentFile( FileName );
        }
      }
      catch (Exception ex)
      {
        Error(ex, $@"Error saving portfolio {FileName}");
        new MessageService( ).ShowError( string.Format( "Error saving portfolio {0}", FileName, "Save error", ex.GetBaseException().Message ) );
      }
      finally
      {
        // Runs whether or not the save succeeded, so busy state is always ended.
        NotifyOnStartupProperties( );
        EndBusy( );
      }
    }

    /// <summary>
    /// Maps a tab to the model holding its view: grids to Model, charts to ChartModel, anything
    /// else to null.
    /// </summary>
    private static Models.BaseModel GetModel( IChartTab iov )
    {
      if (iov is ModelView.ViewModels.GridViewModel gridVM) return gridVM.Model;
      if (iov is ChartViewModel2 chartVM) return chartVM.ChartModel;
      return null;
    }
    #endregion

    #region private
    private void RegisterCommandBindings()
    {
      Trace("");
      // Initialize commands
      ViewCommands.InitializeCommands();
      MarketViewCommands.InitializeCommands();
      // Each binding pairs an execute handler with a can-execute handler, so these commands are
      // enabled according to the portfolio's current state.
      RegisterCommandBinding(ViewCommands.AddAllToIntelliScan, OnAddAllToIntelliScan, CanAddAllToIntelliScan);
      RegisterCommandBinding(PortfolioCommands.RemoveSymbols, RemoveSymbols, CanRemoveSymbols);
      RegisterCommandBinding(PortfolioCommands.RemoveEventView, RemoveEventView, CanRemoveEventView);
      RegisterCommandBinding(PortfolioCommands.RemoveView, RemoveView, CanRemoveView);
      RegisterCommandBinding(MarketViewCommands.OpenAllCharts, OpenAllCharts, CanOpenAllCharts);
      RegisterCommandBinding(MarketViewCommands.OpenAllGrids, OpenAllGrids, CanOpenAllGrids);
      RegisterCommandBinding(ApplicationCommands.New, (s, e) => New(), null);
      RegisterCommandBinding(ApplicationCommands.Open, (s, e) => Open(), null);
      // Save and SaveAs are enabled from the CanSave and CanSaveAs properties each time WPF
      // queries the command.
      RegisterCommandBinding(ApplicationCommands.Save, (s, e) => Save(), (s, e) => e.CanExecute = CanSave);
      RegisterCommandBinding(ApplicationCommands.SaveAs, (s, e) => SaveAs(), (s, e) => e.CanExecute = CanSaveAs);
    }

    /// <summary>
    /// Register a <see cref="CommandBinding"/> for a particular command.
    /// </summary>
    private void RegisterCommandBinding(RoutedCommand command, ExecutedRoutedEventHandler commandHandler, CanExecuteRoutedEventHandler canExecuteHandler)
    {
      // A null execute handler registers nothing, neither at class level nor in CommandBindings.
      if (commandHandler != null)
      {
        CommandBinding binding = new CommandBinding(command, commandHandler, canExecuteHandler);
        // The class-level registration applies to every PortfolioViewModel, while the collection
        // below lets a view attach the same bindings to itself.
        CommandManager.RegisterClassCommandBinding( typeof(PortfolioViewModel), binding );
        // The collection is created lazily on the first registered binding, so it stays null if no
        // binding was ever registered.
        if (CommandBindings == null)
          CommandBindings = new CommandBindingCollection();
        CommandBindings.Add( binding );
      }
    }

    /// <summary>
    /// Gets the command bindings for the Views.
    /// </summary>
    public CommandBindingCollection CommandBindings
    {
      get;
      private set;
    }
    #endregion
  }
}
