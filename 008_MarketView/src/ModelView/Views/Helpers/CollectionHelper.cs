using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace ModelView.Views.Helpers
{
    /// <summary>
    /// Opens charts and grids for the markets of tree nodes, IntelliScan rows or saved views, one
    /// pane each in the main window (ViewFactory makes a grid, MainView hosts it; a chart is
    /// ApplicationServices' chart pane), with the
    /// duration and range of the standard template. Reports the start, each view and the end, and
    /// can be cancelled between views.
    /// </summary>
    internal static class CollectionHelper
    {
        private static volatile bool cancelRequested;
        private static bool isOpening;

        public static event EventHandler BeginOpenViews;

        public static event EventHandler<ProcessingEventArgs> OpenViewsProcessing;

        public static event EventHandler EndOpenViews;

        /// <summary>
        /// Stops a run of OpenViews* before its next view.
        /// </summary>
        public static void CancelOpenViews() => cancelRequested = true;

        public static IEnumerable<ITreeNode> GetChildCollectionByType(ITreeNode node) =>
            node?.GetChildren() ?? Enumerable.Empty<ITreeNode>();

        /// <summary>
        /// The markets of the nodes and of all nodes below them.
        /// </summary>
        public static IEnumerable<ViewSymbol> GetViewSymbols(IEnumerable<ITreeNode> nodes) =>
            LinqHelper.Traverse(nodes, GetChildCollectionByType).OfType<ViewSymbol>();

        /// <summary>
        /// Opens the markets of the nodes: a market (or each market of a category) opens its
        /// current contract, else its first, a contract node itself.
        /// </summary>
        public static Task OpenViewsAsync(ViewKind kind, IEnumerable<ITreeNode> nodes, Guid? linkedViewId = null) =>
            OpenAsync(LinqHelper.Traverse(nodes, GetOpenChildren).OfType<ViewSymbol>().Select(symbol => (kind, symbol, (BaseModel)null)).ToList());

        private static IEnumerable<ITreeNode> GetOpenChildren(ITreeNode node) =>
            node is ModelView.Models.ViewMarket market ? new[] { market.Symbols.FirstOrDefault(symbol => symbol.IsCurrent) ?? market.Symbols.FirstOrDefault() }.WhereAssigned() : GetChildCollectionByType(node);

        public static Task OpenViewsAsync(ViewKind kind, IEnumerable<ViewSymbol> symbols, Guid? linkedViewId) =>
            OpenViewsAsync(kind, symbols.Cast<ITreeNode>(), linkedViewId);

        /// <summary>
        /// Opens the markets of IntelliScan rows; a chart launched from a scan (instanceId set)
        /// reuses the scan's linked chart pane instead of adding a new one.
        /// </summary>
        public static Task OpenViewsFromIntelliscan(ViewKind kind, IEnumerable<CalculatedRow> rows, Guid? instanceId, bool? keepViewModel, bool? activate)
        {
            var symbols = rows.WhereAssigned().Select(r => r.Symbol).WhereAssigned().ToList();
            if (instanceId.HasValue && kind == ViewKind.Chart)
            {
                foreach (var symbol in symbols)
                {
                    var pane = ApplicationServices.Instance.OpenChartPane(new ViewContract(symbol), instanceId.Value, keepViewModel ?? false);
                    if (activate == true)
                        pane?.Activate();
                }
                return Task.CompletedTask;
            }
            return OpenViewsAsync(kind, symbols.Cast<ITreeNode>());
        }

        public static void OpenViewsForSymbol(ViewKind kind, ViewSymbol symbol) => _ = OpenViewsAsync(kind, new ITreeNode[] { symbol });

        /// <summary>
        /// Opens saved views: each with its kind, market and model (the tags are the model's own).
        /// </summary>
        public static Task OpenViewsForSymbolsAsync(IEnumerable<(ViewKind, ViewSymbol, BaseModel, string, string, bool)> views) =>
            OpenAsync(views.Select(v => (v.Item1, v.Item2, v.Item3)).ToList());

        private static async Task OpenAsync(List<(ViewKind Kind, ViewSymbol Symbol, BaseModel Model)> views)
        {
            cancelRequested = false;
            isOpening = true;
            BeginOpenViews?.Invoke(null, EventArgs.Empty);
            try
            {
                var count = 0;
                foreach (var view in views)
                {
                    if (cancelRequested)
                        break;
                    var progress = new ProcessingEventArgs(view.Symbol.Name, true, count++, views.Count);
                    OpenViewsProcessing?.Invoke(null, progress);
                    if (progress.Canceled)
                        break;
                    foreach (var kind in new[] { ViewKind.Chart, ViewKind.Grid }.Where(k => view.Kind.HasFlag(k)))
                        OpenView(kind, view.Symbol, view.Model);
                    // lets the new pane render before the next one is built
                    await Dispatcher.Yield(DispatcherPriority.Background);
                }
            }
            finally
            {
                isOpening = false;
                EndOpenViews?.Invoke(null, EventArgs.Empty);
            }
        }

        private static void OpenView(ViewKind kind, ViewSymbol symbol, BaseModel model)
        {
            var template = CurrentView(kind);
            var context = new ViewContext(new ViewContract(symbol), kind, model,
                template?.Duration ?? GlobalDurationRange.Duration, template?.Range ?? GlobalDurationRange.Range,
                template?.LookForwardPeriods, DataMgr.StandardTemplate);
            // ViewFactory has no chart presenter: a chart opens as the main window's chart pane.
            if (kind == ViewKind.Chart)
            {
                ApplicationServices.Instance.CreateChartPaneDefault(context, model as ChartViewModel);
                return;
            }
            var view = ViewFactory.CreateView(context, out var title);
            ApplicationServices.Instance.MainView?.OpenContentPane(view, title);
        }

        /// <summary>
        /// A view is brought to the front unless it is one of many being opened.
        /// </summary>
        public static bool NeedActivateView(ViewContext context) => context != null && !isOpening;

        public static BarDuration? GetCurrentTemplateDuration(ViewKind kind) => CurrentView(kind)?.Duration;

        public static BarRange? GetCurrentTemplateRange(ViewKind kind) => CurrentView(kind)?.Range;

        public static int? GetCurrentTemplateLookForwardPeriods(ViewKind kind) => CurrentView(kind)?.LookForwardPeriods;

        /// <summary>
        /// The standard template's settings for a new view of the kind; null for other kinds.
        /// </summary>
        private static TimeSeriesView CurrentView(ViewKind kind)
        {
            var template = DataMgr.StandardTemplate;
            switch (kind)
            {
                case ViewKind.Chart:
                    return template?.NewChart();
                case ViewKind.Grid:
                    return template?.NewHistoryGrid();
                default:
                    return null;
            }
        }
    }
}
