/*
 * Hosts a history grid inside a dock-manager content pane. It builds the inner
 * HistoryReportControl only when the control becomes visible, and hands it to ChartRegistry for
 * release when hidden. SetupView must run first: it replaces the incoming ViewContext DataContext
 * with an ObjectDataProvider around a new GridViewModel, and CreateContent later passes that on to
 * the grid. Copy, export, report and focus requests are forwarded to the inner grid and do
 * nothing, or return null, while it doesn't exist. Marker-kind and theme messages refresh the pane
 * header and the model; their registrations are removed with the content and restored when it is
 * rebuilt.
 */
using DataModel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Reporting;
using MarketView;
using ModelView.Messages;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Utility.Messaging;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for GridView.xaml
    /// </summary>
    public partial class GridView : UserControl, IExportableGrid, IContentView, IContentView2, IDisposable
    {
        #region Properties

        /// <summary>
        /// The inner grid: null until CreateContent builds it and again after DeleteContent or
        /// Dispose, so each forwarding method copies it to a local and checks for null.
        /// </summary>
        private HistoryReportControl grid;
        /// <summary>
        /// Context taken from the original DataContext in SetupView; it supplies the duration,
        /// range, dates, template and look-forward settings.
        /// </summary>
        private ViewContext viewContext;
        /// <summary>
        /// Assigned in SetupView, so handlers that can run earlier test it for null.
        /// </summary>
        private GridViewModel viewModel;

        #endregion

        /// <summary>
        /// Registering here lets header and theme updates arrive before any content has been built.
        /// </summary>
        public GridView()
        {
            Utility.Logging.Log.Diagnostics("Create Grid View");
            InitializeComponent();
            this.IsVisibleChanged += this.GridView_IsVisibleChanged;
            Messenger.Default.Register<MarkerKindChangedMessage>(this, this.MarkerKindChanged);
            Messenger.Default.Register<Themes.ThemeChangedMessage>(this, this.ThemeChanged);
        }

        /// <summary>
        /// Sets the pane header from the model's TabDisplayName; if the parent is not a ContentPane
        /// nothing changes, and with no model the header becomes null.
        /// </summary>
        private void MarkerKindChanged(MarkerKindChangedMessage a)
        {
            ContentPane content = this.Parent as ContentPane;
            if (content != null)
            {
                content.Header = this.viewModel?.TabDisplayName;
            }
        }

        private void GridView_IsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Building is posted to the dispatcher rather than done inside the visibility
                // change; passing false makes CreateContent call
                // ChartRegistry.DeleteContentForReuse first.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    CreateContent(false);
                }));
                return;
            }
            // On hiding, content is only queued for release, not freed here.
            this.QueueToDeleteContent();
        }

        public string GetViewName()
        {
            return this.GetType().Name + " " + this.viewModel?.TabDisplayName;
        }

        /// <summary>
        /// With skipCleanupQueue true the ChartRegistry call is skipped. The grid is built once,
        /// but the model is refreshed, marked shown and reset on every call, even when the grid
        /// already exists.
        /// </summary>
        public void CreateContent(bool skipCleanupQueue)
        {
            if (!skipCleanupQueue)
            {
                ChartRegistry.Instance.DeleteContentForReuse(this);
            }

            // lazy load
            if (this.grid == null)
            {
                HistoryReportControl grid = new HistoryReportControl
                {
                    DataContext = this.DataContext,
                    Tag = this.Tag
                };
                // Unregistering and then registering both handlers restores them after
                // DeleteContent removed them, and leaves the same pair the constructor made when
                // they were never removed.
                Messenger.Default.Unregister(this);
                Messenger.Default.Register<MarkerKindChangedMessage>(this, this.MarkerKindChanged);
                Messenger.Default.Register<Themes.ThemeChangedMessage>(this, this.ThemeChanged);
                // Clearing first keeps the new grid as the only child of contentGrid.
                this.contentGrid.Children.Clear();
                int index = this.contentGrid.Children.Add(grid);
                grid.SubscribeToViewEvents();
                this.grid = grid;
            }
            // The model is found through the grid, whose DataContext was copied from this control.
            GridViewModel gridViewModel = ModelLocator.GetModel<GridViewModel>(this.grid);
            gridViewModel.UpdateViewModelIfNeeded();
            gridViewModel.UIShown = true;
            gridViewModel.Reset();
        }

        /// <summary>
        /// Marks the model's UI as hidden before queuing, which only happens when a grid exists.
        /// </summary>
        public void QueueToDeleteContent()
        {
            if (this.grid != null)
            {
                ModelLocator.GetModel<GridViewModel>(this.grid).UIShown = false;
            }
            ChartRegistry.Instance.QueueDeleteContentForReuse(this);
        }

        /// <summary>
        /// Returns false when there is nothing to free. The field is cleared before teardown, so
        /// forwarding methods see no grid from this point.
        /// </summary>
        public bool DeleteContent()
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return false;
            }
            this.grid = null;
            // The grid pushes its state to the model while it is still intact, before it is
            // removed and disposed.
            grid.UpdateViewModel();
            this.contentGrid.Children.Clear();
            grid.Dispose();
            // Marker and theme messages stop while the content is freed; CreateContent
            // registers them again when it rebuilds the grid.
            Messenger.Default.Unregister(this);
            ChartRegistry.Instance.UnRegisterAll(this);
            return true;
        }

        public void Copy(object parameter)
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return;
            }
            grid.Copy(parameter);
        }

        public Report GenerateReport()
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return null;
            }
            return grid.GenerateReport();
        }

        public void ReportCompleted()
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return;
            }
            grid.ReportCompleted();
        }

        public void Properties(object parameter)
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return;
            }
            grid.Properties(parameter);
        }

        public void NotifyGotFocus()
        {
            HistoryReportControl grid = this.grid;
            if (grid == null)
            {
                return;
            }
            grid.NotifyGotFocus();
        }

        /// <summary>
        /// The view must already sit in a ContentPane, because the header-binding cast throws
        /// otherwise.
        /// </summary>
        public void SetupView()
        {
            this.viewContext = this.DataContext as ViewContext;
            // The factory hands the view its context as DataContext; the view's model is made here
            // and takes its place in an ObjectDataProvider, the form in which the inner grid, the
            // main window and the export take it.
            this.DataContext = new System.Windows.Data.ObjectDataProvider { ObjectInstance = new GridViewModel() };
            this.viewModel = ModelLocator.GetModel<GridViewModel>(this);
            this.viewModel.SetContext(this.viewContext);
            ModelLocator.SetViewBindings(this, this.viewModel);
            ModelLocator.SetHeaderBindings((ContentPane)this.Parent, this);
            this.viewModel.SetDurationRange(this.viewContext.Duration, this.viewContext.Range, this.viewContext.DateFrom, this.viewContext.DateTo, this.viewContext.LookForwardPeriods);
            // Only a HistoryGrid with no History set takes template defaults. For example, when
            // the template has a History id, that id is stored, the template's grid settings are
            // copied over, and if Source is Disabled the context's LookForwardPeriods replaces the
            // copied value.
            switch (this.viewModel?.Model?.View)
            {
                case HistoryGrid v:
                    {
                        if (v.History != null)
                        {
                            break;
                        }
                        if (this.viewContext?.Template?.History is Guid view_history)
                        {
                            v.History = view_history;
                            BusinessServer.TemplateManager.Instance.GetTemplate(view_history).GetTemplateView<DataModel.HistoryGrid>()?.CopyTo(v);
                            if (this.viewContext.Source == LookForwardSource.Disabled)
                            {
                                v.LookForwardPeriods = this.viewContext.LookForwardPeriods;
                            }
                        }
                        break;
                    }
            }
            // Indicators are reloaded last, after the context, ranges and template settings are in
            // place.
            this.viewModel.ReloadIndicators(true);
        }

        /// <summary>
        /// Message registrations and the registry entry are removed first. The main window is then
        /// given the model before the grid and the model are disposed.
        /// </summary>
        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            ChartRegistry.Instance.RemoveGridView(this);
            MainView main = Application.Current.MainWindow as MainView;
            if (main != null)
                main.ModifyGridType(this.viewModel);
            this.grid?.Dispose();
            this.grid = null;
            this.viewModel?.Dispose();
        }

        /// <summary>
        /// Always returns a string: an empty one when there is no grid or the grid returns null.
        /// </summary>
        public string GetViewLayout()
        {
            HistoryReportControl content = this.grid;
            string layoutState;
            if (content == null)
            {
                layoutState = null;
            }
            else
            {
                layoutState = content.GetViewLayout();
            }
            if (layoutState == null)
            {
                layoutState = "";
            }
            return layoutState;
        }

        /// <summary>
        /// Returns the grid's data presenter for export, or null while no grid exists.
        /// </summary>
        public XamDataPresenter GetDataPresenter()
        {
            HistoryReportControl gridContentView = this.grid;
            if (gridContentView == null)
            {
                return null;
            }
            return gridContentView.historyReportDataPresenter;
        }

        /// <summary>
        /// The short title is the symbol name and the full title is the market name; both are null
        /// when there is no model.
        /// </summary>
        public string GetDataTitle(bool useFullName)
        {
            if (!useFullName)
            {
                GridViewModel gridViewModel = this.viewModel;
                if (gridViewModel == null)
                {
                    return null;
                }
                return gridViewModel.Symbol.Name;
            }
            return this.viewModel?.MarketName;
        }

        private void AddToPortfolioCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewModel gridViewModel = this.viewModel;
            if (gridViewModel == null)
            {
                return;
            }
            gridViewModel.OnAddToPortfolio(sender, e);
        }

        private void CanExecuteAddToPortfolioCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewModel gridViewModel = this.viewModel;
            if (gridViewModel == null)
            {
                return;
            }
            gridViewModel.OnCanExecuteAddToPortfolio(sender, e);
        }

        private void CanExecuteAddToIntelliScanCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewModel gridViewModel = this.viewModel;
            if (gridViewModel == null)
            {
                return;
            }
            gridViewModel.OnCanExecuteIntelliScan(sender, e);
        }

        private void AddToIntelliScanCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewModel gridViewModel = this.viewModel;
            if (gridViewModel == null)
            {
                return;
            }
            gridViewModel.OnAddToIntelliScan(sender, e);
        }

        /// <summary>
        /// There is no null check here; CanExecuteWebSearchCommand disables the command while the
        /// model is missing.
        /// </summary>
        private void WebSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationServices.Instance.SearchWebForSymbol(this.viewModel.Symbol, e?.Parameter?.ToString());
        }

        void CanExecuteWebSearchCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the command only after SetupView has created the model.
            e.CanExecute = this.viewModel != null;
        }

        /// <summary>
        /// Theme changes are passed to the model, which may still be null before SetupView.
        /// </summary>
        void ThemeChanged(Themes.ThemeChangedMessage message)
        {
            this.viewModel?.UpdateAfterThemeChange();
        }
    }
}
