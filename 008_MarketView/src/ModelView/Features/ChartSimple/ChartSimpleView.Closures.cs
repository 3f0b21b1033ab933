using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using BusinessServer;
using MarketView;
using ModelView.Models;
using Shared;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// The callbacks, predicates and helper objects that ChartSimpleView's pieces pass to LINQ and
    /// to its command bindings.
    /// </summary>
    public partial class ChartSimpleView
    {
        private bool IsValidForView(ViewIndicator indicator) => indicator.GetIsValidForView(viewModel);

        private static bool IsDashboardIndicator(ViewIndicator indicator) => indicator.HasGauge() && indicator.InDashboard;

        /// <summary>
        /// Restores the chart's template from its factory default and applies it again.
        /// </summary>
        private async void RefreshAsync2()
        {
            var template = viewModel?.Template;
            if (template == null)
                return;

            TemplateManager.Instance.ResetTemplate(template, ViewType.Chart);
            await viewModel.ApplyTemplateAsync2(TemplateManager.Instance.GetTemplate(template.RefID) ?? template);
        }

        /// <summary>
        /// Lays the dashboard out again once the pending layout work has run.
        /// </summary>
        internal async Task UpdateDashboardAsync()
        {
            await Dispatcher.Yield(DispatcherPriority.ContextIdle);
            BusyScope.UpdateCrosshairDate();
            BusyScope.UpdateChartView(false);
        }

        /// <summary>
        /// Reloads the chart's data and then its annotations.
        /// </summary>
        internal async Task RefreshAsync()
        {
            if (viewModel == null)
                return;

            await viewModel.RefreshAsync();
            ResetRegions();
        }

        private sealed class RefreshContext
        {
            public ChartSimpleView View;
            public ChartViewModel2 ViewType;

            internal void Refresh() => View.RefreshRegions(true, false);
        }

        private sealed class RegionFilter2
        {
            public Region TargetRegion;

            internal bool IsNotRegion(RegionAxisManager view) => view.Region != TargetRegion;
        }

        private sealed class CustomLineRegionFilter
        {
            public Region TargetRegion;

            internal bool IsNotRegion(RegionAxisManager view) => view.Region != TargetRegion;
        }

        private sealed class CustomLineScaleFilter
        {
            public Region TargetRegion;

            internal bool IsNotRegion(RegionAxisManager view) => view.Region != TargetRegion;
        }

        private sealed class RegionLookupContext
        {
            public ILookup<Region, RegionAxisManager> RegionLookup;

            internal bool IsNotInLookup(Region region) => !RegionLookup.Contains(region);
        }

        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new DelegateCache();

            internal bool IsRegionOne(RegionAxisManager view) => view.Region == Region.Main;

            internal bool GetMouseStartedAtCustomLine(RegionAxisManager view) => view.RegionChartControl is ChartPanel panel && panel.MouseStartedAtCustomLine;

            /// <summary>
            /// The category under the mouse in the region, NaN when the mouse is beside it.
            /// </summary>
            internal double GetChartControlValue(RegionAxisManager view) => (view.RegionChartControl as ChartPanel)?.GetRegionPosition() ?? double.NaN;

            internal Region GetRegion(RegionAxisManager view) => view.Region;

            internal bool IsNotDefaultRegion(Region region) => region != default(Region);

            /// <summary>
            /// Regions stacked under the price chart; the right regions hold the side panels.
            /// </summary>
            internal bool IsValidRegion(Region region) => !region.IsRightRegion();

            internal bool IsInvalidRegion(Region region) => region.IsRightRegion();

            internal Region GetIdentityRegion(Region region) => region;

            internal ChartPanel FindChartItem(Panel panel) => panel.Children.OfType<ChartPanel>().FirstOrDefault();

            internal Region GetChartRegion(ChartPanel panel) => panel.ChartRegion;

            internal ChartPanel FindChartItemInPanel(Panel panel) => panel.Children.OfType<ChartPanel>().FirstOrDefault();

            internal Region GetItemChartRegion(ChartPanel panel) => panel.ChartRegion;
        }
    }
}
