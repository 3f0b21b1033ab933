/*
 * Refreshes the region charts and the overlay from the view model's paging dates, and runs a busy
 * curtain over the chart area. ShowBusy and HideBusy share one piece of state, ChartGrid2's
 * visibility, which HasCurtain reads. ShowBusy puts a snapshot image in place of the live grid.
 * HideBusy restores the grid only when that curtain is up.
 */
using MarketView;
using ModelView.Views.Controls;
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utility.Logging;
using Utility.Wpf.Helpers;

namespace ModelView.Features.ChartSimple {
	public partial class ChartSimpleView : UserControl {
		internal void UpdateRegions(IEnumerable<Region>? regions = null) {
			// If any page date passes IsValidDate, or PageSize is zero or negative, the four dates
			// are logged and neither the charts nor the overlay are touched.
			if (IsValidDate(viewModel.PageEnd) || IsValidDate(viewModel.PageStart) || IsValidDate(viewModel.FirstPageEnd) || IsValidDate(viewModel.LastPageEnd) || viewModel.PageSize <= 0) {
				Log.Trace(string.Format(ResourceStrings.Lookup(161195), viewModel.PageStart, viewModel.PageEnd, viewModel.FirstPageEnd, viewModel.LastPageEnd));
				return;
			}

			var holders = regionCharts.Values.ToList();
			// A null argument refreshes every region chart; otherwise only charts whose Region
			// is in the list.
			if (regions != null) {
				holders = holders.Where(item => regions.Any(r => item.Region == r)).ToList();
			}
			// Only holders whose control is a ChartPanel are rebuilt; other control types are
			// skipped.
			var chartPanels = holders.Select(item => item.RegionChartControl).OfType<ChartPanel>().ToList();
			foreach (var chartPanel in chartPanels) {
				chartPanel.RebuildChart(false);
				chartPanel.SetCrosshairMode(viewModel.CrosshairMode);
				chartPanel.SyncCollapsedState();
			}

			// Dates go to the overlay as OLE Automation day numbers, and PageSize sets both its
			// viewport size and its large change.
			OverlayControl.Value = viewModel.PageEnd.ToOADate();
			OverlayControl.Minimum = viewModel.FirstPageEnd.ToOADate();
			OverlayControl.Maximum = viewModel.LastPageEnd.ToOADate();

			OverlayControl.ViewportSize = viewModel.PageSize;
			OverlayControl.LargeChange = viewModel.PageSize;
			
			if (viewModel.IsDashboardVisible) {
				if (viewModel.DashboardFollowsCrosshair) {
					BusyScope.UpdateCrosshairDate();
				}
			}
		}

		internal void ApplyBusyState(bool busy) {
			// A null controller or view model skips that step instead of throwing.
			chartController?.SaveChartState(viewModel?.ChartModelView, busy);
			viewModel?.UpdateVisibility();
			viewModel?.MarkPortfolioDirty();
		}

		private void ShowBusy() {
			busyIndicator.Visibility = Visibility.Visible;
			// When a curtain is already up, the existing snapshot is kept, so repeated calls don't
			// capture it again.
			if (HasCurtain)
				return;
			viewModel.Detach();
			// The snapshot is taken while ChartGrid2 is still visible, before it is hidden below.
			LoadingImage.Source = ChartGrid.GetImageFromVisual(new Thickness(0, 0, 0, 0), null);
			LoadingImage.Width = ChartGrid.ActualWidth;
			LoadingImage.Height = ChartGrid.ActualHeight;
			ChartGrid2.Visibility = Visibility.Hidden;
		}

		private bool HasCurtain => ChartGrid2.Visibility == Visibility.Hidden;

		private void HideBusy(ChartViewModel2 model) {
			busyIndicator.Visibility = Visibility.Collapsed;
			if (HasCurtain) {
				LoadingImage.Source = null;

				// The horizontal range is restored before the grid reappears and the regions are
				// reset.
				model.SetHorizontalRangeRectFromViewModel();
				ChartGrid2.Visibility = Visibility.Visible;
				ResetRegions();
			}
		}
	}
}
