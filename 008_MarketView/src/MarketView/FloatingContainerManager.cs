using System.Linq;
using System.Windows;
using Infragistics.Windows.DockManager;
using ModelView.ViewModels;
using ModelView.Views;

namespace MarketView
{
    /// <summary>
    /// The floating windows of the main window's dock manager that hold views of the portfolio.
    /// </summary>
    internal static class FloatingContainerManager
    {
        /// <summary>
        /// Brings each floating pane that shows one of the portfolio's open views to the front.
        /// </summary>
        internal static void ActivateViews(MainView mainWindow, PortfolioViewModel portfolio)
        {
            var dockManager = mainWindow.DockManager;
            if (dockManager == null)
                return;
            foreach (var pane in dockManager.GetPanes(PaneNavigationOrder.ActivationOrder).ToList())
            {
                if (pane.PaneLocation != PaneLocation.Floating && pane.PaneLocation != PaneLocation.FloatingOnly)
                    continue;
                var view = ModelLocator.GetModel<IChartTab>(pane.Content as FrameworkElement);
                if (view != null && portfolio.OpenViews.Contains(view))
                    pane.Activate();
            }
        }
    }
}
