/*
 * Hosts a chart view inside a docked pane, building and binding it lazily when the control becomes
 * visible and dropping its message subscriptions when hidden. Visibility changes drive the
 * lifecycle: on show, messenger handlers and the suspendable-updates registration are renewed,
 * then UpdateView creates the view if absent and runs the view model's asynchronous initialization
 * when needed. The _IsCreatingChartView flag is shared by initialization, DeleteContent and
 * ReattachChart, so content is not deleted while initialization is in progress. Charts move
 * between containers through ExtractChartForReplacement and PlaceReplacementChart, and the pane
 * header is rebound to whichever view model ends up in DataContext.
 */
using Infragistics.Windows.DockManager;
using MarketView;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using Shared;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Utility.Messaging;
using Utility.Wpf.Helpers;

namespace ModelView.Features.ChartSimple
{
    public partial class ChartSimpleContainer : UserControl, IChartReplacer, IContentView2
    {
        /// <summary>
        /// Set while InitializeAsync is awaited; it blocks a second initialization and makes
        /// DeleteContent refuse.
        /// </summary>
        private bool _IsCreatingChartView;
        /// <summary>
        /// Computed only on the first show because of ??=, so later changes to TabDisplayName do
        /// not alter it.
        /// </summary>
        private string? _ViewName;
        private Guid? _LinkedViewId;
        private bool _IsStyleApplied;

        public ChartSimpleContainer()
        {
            InitializeComponent();
            IsVisibleChanged += HandleIsVisibleChangedAsync;
        }

        private void HandleIsVisibleChangedAsync(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (ApplicationContext.IsShuttingDown) return;
                var isVisible = (bool)e.NewValue;
                var viewModel = DataContext as ChartViewModel2;

                viewModel?.SetVisible(isVisible);

                System.Diagnostics.Trace.WriteLine($"Executing ChartSimpleContainer.HandleIsVisibleChangedAsync. {viewModel?.GetTitle()} {isVisible}");

                if (isVisible)
                {
                    // Clearing this control's registrations first keeps repeated show events from
                    // stacking duplicate handlers.
                    Messenger.Default.Unregister(this);
                    // The lambda reads DataContext when the message arrives, so it follows later
                    // model swaps from ReattachChart or PlaceReplacementChart.
                    Messenger.Default.Register<IndicatorSelectionMessage>(this, m => (DataContext as ChartViewModel2)?.SetIndicatorPlacement(m.SyncChannel, m.IndicatorId, m.CopyId, m.TargetAxis, m.TargetRegion));
                    Messenger.Default.Register<MarkerKindChangedMessage>(this, onMarkerKindChanged);
                    Messenger.Default.Register<Themes.ThemeChangedMessage>(this, onThemeChanged);
                    _ViewName ??= string.Format(UiStrings.LONG_VIEW_NAME, viewModel?.TabDisplayName);
                    ChartRegistry.Instance.RegisterSuspendableUpdatesObject(this);

                    viewModel?.UpdateVisibility();

                    // Not awaited, so the handler returns while initialization continues;
                    // initialization errors are caught inside UpdateViewInBackGround.
                    _ = UpdateView();
                }
                else
                {
                    // Hiding removes subscriptions and the registry entry but leaves the view and
                    // DataContext in place for the next show.
                    Release();
                }
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, $"ChartSimpleContainer.HandleIsVisibleChangedAsync {e.NewValue}");
            }
        }

        public void Release()
        {
            Messenger.Default.Unregister(this);
            ChartRegistry.Instance.UnregisterSuspendableUpdatesObject(this);
        }

        public Guid? LinkedViewId
        {
            get => _LinkedViewId;
            set => _LinkedViewId = value;
        }

        private async Task UpdateView()
        {
            if (DataContext is not ChartViewModel2 viewModel) return;

            // Starts from the model's flag; a newly created view below forces it to true because
            // the fresh view has not been filled yet.
            var needUpdate = viewModel.NeedUpdates;

            if (Content is not ChartSimpleView view)
            {
                view = new ChartSimpleView();
                view.BindPage(viewModel);
                Content = view;
                needUpdate = true;
            }

            // These refreshes run on every show, even when initialization is skipped.
            viewModel.RefreshCustomLines();
            view.UpdateRegionsAndCrosshair();
            view.UpdateTheme();

            if (!needUpdate) return;

            await UpdateViewInBackGround(viewModel);
        }

        private async Task UpdateViewInBackGround(ChartViewModel2 viewModel)
        {
            // If a show arrives while an earlier initialization is still awaited, it returns at
            // once, and no further initialization is queued.
            if (_IsCreatingChartView) return;
            _IsCreatingChartView = true;
            try
            {
                await viewModel.InitializeAsync();
            }
            catch (UnknownFormulaException ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, UiStrings.CORE_UKNOWN_FORMULA_EXCEPTION);
                new MessageService().ShowError(ex.ToString());
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, UiStrings.CORE_UPDATE_VIEW_EXCEPTION, false);
            }
            finally
            {
                // Reset in finally, so a failed initialization does not leave the container
                // permanently refusing DeleteContent.
                _IsCreatingChartView = false;

                // The portfolio-opening flag is cleared at SystemIdle priority, so it stays set
                // until higher-priority dispatcher work queued before it has run.
                if (ModelView.ViewModels.PortfolioViewModel.Instance.IsOpeningPortfolio)
                    DispatcherHelper.InvokeOnUi(delegate { ModelView.ViewModels.PortfolioViewModel.Instance.IsOpeningPortfolio = false; }, DispatcherPriority.SystemIdle);
            }
        }

        public ChartSimpleView? ExtractChartForReplacement(object viewModel)
        {
            var chart = Content as ChartSimpleView;
            // The view is handed over only when the caller's model is this container's
            // DataContext; otherwise content is kept and null is returned.
            if (chart is not null && DataContext == viewModel)
            {
                Content = null;
                return chart;
            }
            return null;
        }

        public void PlaceReplacementChart(ChartSimpleView view, int? index)
        {
            // DataContext is taken from the incoming view, so container and view share the same
            // model.
            var viewModel = view.DataContext as ChartViewModel2;
            DataContext = viewModel;
            Content = view;

            SetDynamicHeader(viewModel);
        }

        private void SetDynamicHeader(ChartViewModel2? viewModel)
        {
            var dockManager = this.FindParent<ContentPane>();
            // The old header binding is cleared before binding the pane header to the new model's
            // TabDisplayName.
            BindingOperations.ClearBinding(dockManager, HeaderedContentControl.HeaderProperty);
            var prop = HeaderedContentControl.HeaderProperty;


            var binding = new Binding(nameof(viewModel.TabDisplayName));
            binding.Source = viewModel;

            dockManager.SetBinding(prop, binding);
            viewModel?.NotifyBarPropertiesChanged();
        }

        public bool DeleteContent()
        {
            // Returns false while initialization runs and leaves the view in place, so callers
            // must check the result.
            if (_IsCreatingChartView)
                return false;

            var chartSimpleView = Content as ChartSimpleView;

            chartSimpleView?.UnbindPage();
            Content = null;

            return true;
        }

        public string? GetViewName() => _ViewName;

        internal void ReattachChart(ChartViewModel2? viewModel)
        {
            // Forced off so the following DeleteContent always removes the view, even if an
            // earlier initialization is still running.
            _IsCreatingChartView = false;
            DeleteContent();
            DataContext = viewModel;
            SetDynamicHeader(viewModel);
            viewModel?.SetVisible(IsVisible);
            _ = UpdateView();
        }

        private void onMarkerKindChanged(MarkerKindChangedMessage m)
        {
            // Queued on the control's dispatcher, so the view updates run on its UI thread
            // whatever thread sent the message.
            Dispatcher.InvokeAsync(() =>
            {
                var chart = Content as ChartSimpleView;
                chart?.UpdateRegionRelatedVisibilities();
                chart?.UpdateRegionsAndCrosshair();
                chart?.UpdateCustomLinesThickness();
                (DataContext as ChartViewModel2)?.RefreshCustomLines();
            });
        }

        private void onThemeChanged(Themes.ThemeChangedMessage m)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // With no view yet there is nothing to restyle; UpdateView applies the theme when
                // the view is shown.
                if (Content is not ChartSimpleView chart) return;
                chart.UpdateTheme();
            });
        }
    }
}
