using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using BusinessServer;
using DataModel;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using ModelView;
using ModelView.Features.ChartSimple;
using ModelView.Features.TiledCharts;
using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView
{
    /// <summary>
    /// Builds and rearranges the tiled chart tabs: the tab that gathers the open charts in a grid
    /// layout, and the tabs made from tiled templates, whose tiles show one symbol with the
    /// tile's chart template.
    /// </summary>
    internal static class TiledLayoutManager
    {
        /// <summary>
        /// True while charts move between panes, so that closing the pane they leave keeps their
        /// view models open.
        /// </summary>
        public static bool KeepViewModelOnClose { get; private set; }

        /// <summary>
        /// The layout named by its enum name or by its "rows x cols" text; None for any other name.
        /// </summary>
        public static TilesLayout GetLayout(string layoutName)
        {
            var layout = layoutName.AsTiledChartsLayout();
            return layout != TilesLayout.None ? layout : TilesLayoutUtils.FromText(layoutName);
        }

        /// <summary>
        /// Tiles the open charts in the layout: the gathering tab takes the charts eligible for
        /// aggregation, whose own panes close, and gives back the charts that no longer fit. None
        /// dissolves the tab and gives all its charts their own panes again. A template names the
        /// tab when it is created.
        /// </summary>
        public static async Task LoadTilesLayoutAsync(TilesLayout layout, TiledTemplate template)
        {
            var pane = FindTilePanes().FirstOrDefault(p => !GetTab(p).IsTemplated);
            if (layout == TilesLayout.None)
            {
                if (pane != null)
                    Dissolve(pane);
                return;
            }

            if (pane == null)
            {
                pane = CreateTilePane(new TiledTabViewModel(layout, Guid.NewGuid().ToString()), template?.Name ?? layout.ToText());
            }

            var tab = GetTab(pane);
            var removed = new List<ChartViewModel2>();
            tab.ReflowTiles(removed, tab, layout);
            CloseOwnPanes(tab.Views.OfType<ChartViewModel2>());
            foreach (var view in removed)
            {
                ApplicationServices.Instance.CreateChartPaneFromView(view, int.MaxValue);
            }

            await ((TileChartsContainer)pane.Content).ReloadAsync();
            pane.Activate();
        }

        /// <summary>
        /// Lays the charts of every tiled tab out again, for example after their symbols changed.
        /// </summary>
        public static void ReloadAggregatedTiles()
        {
            foreach (var pane in FindTilePanes().ToList())
            {
                _ = ((TileChartsContainer)pane.Content).ReloadAsync();
            }
        }

        /// <summary>
        /// A tab with one chart of the context's symbol per template of the tiled template, in
        /// the template's order; a template that no longer exists gives the standard template.
        /// </summary>
        public static ContentPane CreateTiledTemplatePane(ViewContext viewContext, ChartViewModel chartViewModel, TiledTemplate tiledTemplate)
        {
            var tab = new TiledTabViewModel(tiledTemplate, Guid.NewGuid().ToString());
            var position = 0;
            foreach (var refId in tiledTemplate.GetChildTemplateRefIds())
            {
                var template = TemplateManager.Instance.GetTemplate(refId) ?? TemplateManager.Instance.StandardTemplate;
                var view = ApplicationServices.CreateChartViewModel(viewContext.Contract, template);
                if (!tab.InsertTile(view, position++))
                    break;

                PortfolioViewModel.Instance.AddViewModelToOpenViews(view);
            }

            return CreateTilePane(tab, tiledTemplate.Name);
        }

        /// <summary>
        /// Replaces the pane that shows the chart, or the tiled tab that holds it, by a tab built
        /// from the tiled template for the chart's symbol.
        /// </summary>
        public static void ReplaceWithTiledTemplate(ChartViewModel2 viewModel, TiledTemplate tiledTemplate)
        {
            var oldPane = ApplicationServices.Instance.FindPaneForViewModel((IBarPageSelection)viewModel.ParentTileVM ?? viewModel);
            var context = new ViewContext(viewModel.Contract, ViewKind.Chart, null, viewModel.Duration, viewModel.Range, viewModel.LookForward, null);
            var newPane = CreateTiledTemplatePane(context, null, tiledTemplate);
            oldPane?.ExecuteCommand(ContentPaneCommands.Close);
            newPane.Activate();
        }

        /// <summary>
        /// A chart template applied to one tile of a templated tab changes that tile only.
        /// </summary>
        public static void ApplyTemplateToChart(ChartViewModel2 viewModel, Template template)
        {
            _ = viewModel.ApplyTemplateAsync2(template);
        }

        /// <summary>
        /// Swaps the places of two open charts: each pane or tile that showed one shows the other.
        /// </summary>
        public static async Task ReplaceChartAsync(ChartViewModel2 current, ChartViewModel2 selected)
        {
            // Lets the chooser that asked for the swap close first.
            await Dispatcher.Yield();
            if (current == null || selected == null || ReferenceEquals(current, selected))
                return;

            var currentHost = FindReplacer(current);
            var selectedHost = FindReplacer(selected);
            if (currentHost == null || selectedHost == null)
                return;

            var currentTab = current.ParentTileVM;
            var selectedTab = selected.ParentTileVM;
            var currentIndex = currentTab?.Views.ToList().IndexOf(current) ?? -1;
            var selectedIndex = selectedTab?.Views.ToList().IndexOf(selected) ?? -1;

            var currentView = currentHost.ExtractChartForReplacement(current);
            var selectedView = selectedHost.ExtractChartForReplacement(selected);

            currentTab?.RemoveTile(current);
            selectedTab?.RemoveTile(selected);
            currentTab?.InsertTile(selected, currentIndex);
            selectedTab?.InsertTile(current, selectedIndex);

            if (selectedView != null)
                currentHost.PlaceReplacementChart(selectedView, currentTab == null ? (int?)null : currentIndex);
            if (currentView != null)
                selectedHost.PlaceReplacementChart(currentView, selectedTab == null ? (int?)null : selectedIndex);
        }

        private static TiledTabViewModel GetTab(ContentPane pane) => (TiledTabViewModel)((FrameworkElement)pane.Content).DataContext;

        private static IEnumerable<ContentPane> FindTilePanes() =>
            DockingHelper.GetClosablePanes(DockingHelper.MainDockManager).Where(p => (p.Content as TileChartsContainer)?.DataContext is TiledTabViewModel);

        /// <summary>
        /// The pane content that shows the chart: its own chart pane or the tiled tab holding it.
        /// </summary>
        private static IChartReplacer FindReplacer(ChartViewModel2 view)
        {
            foreach (var pane in DockingHelper.GetClosablePanes(DockingHelper.MainDockManager))
            {
                if (pane.Content is ChartSimpleContainer container && ReferenceEquals(container.DataContext, view))
                    return container;
                if (pane.Content is TileChartsContainer tiles && tiles.DataContext is TiledTabViewModel tab && tab.Views.Contains(view))
                    return tiles;
            }
            return null;
        }

        private static ContentPane CreateTilePane(TiledTabViewModel tab, string title)
        {
            var container = new TileChartsContainer { DataContext = tab };
            var pane = DockingHelper.CreateContentPane(DockingHelper.MainDockManager, container, title, HandleTilePaneClosed, null, true);
            pane.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(TiledTabViewModel.TabDisplayName)) { Source = tab });
            return pane;
        }

        /// <summary>
        /// A closed tiled tab releases its charts, unless they are moving to other panes.
        /// </summary>
        private static void HandleTilePaneClosed(object sender, PaneClosedEventArgs e)
        {
            var container = (sender as ContentPane)?.Content as TileChartsContainer;
            container?.Release();
            if (!KeepViewModelOnClose)
                (container?.DataContext as TiledTabViewModel)?.Dispose();
        }

        /// <summary>
        /// Closes the own chart panes of charts that moved into a tab, keeping their view models.
        /// </summary>
        private static void CloseOwnPanes(IEnumerable<ChartViewModel2> views)
        {
            var panes = DockingHelper.GetClosablePanes(DockingHelper.MainDockManager)
                .Where(p => p.Content is ChartSimpleContainer container && views.Contains(container.DataContext as ChartViewModel2))
                .ToList();
            KeepViewModelOnClose = true;
            try
            {
                foreach (var pane in panes)
                {
                    ((ChartSimpleContainer)pane.Content).DeleteContent();
                    pane.ExecuteCommand(ContentPaneCommands.Close);
                }
            }
            finally
            {
                KeepViewModelOnClose = false;
            }
        }

        /// <summary>
        /// Closes the tab and gives each of its charts its own pane again.
        /// </summary>
        private static void Dissolve(ContentPane pane)
        {
            var tab = GetTab(pane);
            var views = tab.Views.OfType<ChartViewModel2>().ToList();
            foreach (var view in views)
            {
                tab.RemoveTile(view);
            }

            KeepViewModelOnClose = true;
            try
            {
                pane.ExecuteCommand(ContentPaneCommands.Close);
            }
            finally
            {
                KeepViewModelOnClose = false;
            }

            foreach (var view in views)
            {
                ApplicationServices.Instance.CreateChartPaneFromView(view, int.MaxValue);
            }
        }
    }
}
