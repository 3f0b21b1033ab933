/*
 * Applies settings edited in a properties dialog to the view held in source, which may be a chart,
 * a scan, a history grid or a tree indicator. ApplyAsync picks a branch by the runtime type of
 * source, uses the dirty flags to choose which settings reach that view, and on a full refresh
 * also copies them to every other open view of the same kind. BeginApply and
 * SaveIndicatorProperties bracket an apply with BeginBusy and EndBusy. RefreshStateAsync applies
 * the settings, copies the view into the standard template, and hands off to
 * RefreshMode.ApplyTemplate, which saves and announces the template.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utility.Helpers;
using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView {
	internal sealed partial class ChartDisplayState : BusyTracker {
		private sealed partial class RefreshMode {
			/// <summary>
			/// Steps run in this order: save SelectedTemplate, send TemplateChangedMessage, reload
			/// template indicators, then notify the owner's chart host.
			/// </summary>
			internal void ApplyTemplate() {
				BusinessServer.TemplateManager.Instance.SaveTemplate(SelectedTemplate);
				Utility.Messaging.Messenger.Default.Send<TemplateChangedMessage>(new TemplateChangedMessage(SelectedTemplate));
				// With no ViewKind, template indicators are not reloaded, but the message and the
				// host notification still go out.
				if (ViewKind.HasValue) {
					IndicatorTreeBuilder.LoadTemplateIndicators(SelectedTemplate, new Shared.ViewType[] { ViewKind.Value });
				}
				this.Owner.NotifyChartHost();
			}
		}

		/// <summary>
		/// Branches are tried in order: chart, scan, grid, tree indicator. Any other source returns
		/// early, so IsDirty stays set and no property change is raised.
		/// </summary>
		public async Task ApplyAsync(bool fullRefresh) {
			FilterUpdateArgs args = new FilterUpdateArgs { Owner = this };
			// When IsDirty and fullRefresh are both false, nothing is applied and no notification
			// is raised.
			if (!(IsDirty || fullRefresh)) {
				return;
			}
			FormFilterUpdater targets = new FormFilterUpdater();
			object view = source;
			targets.ExpectedIndicator = view as ChartViewModel2;
			if (targets.ExpectedIndicator != null) {
				// These lists are built once and shared by the edited chart and every other open
				// chart.
				List<ViewIndicator> indicators = groups.Select(DelegateCache.Instance.GetIndicatorFromHolder).ToList();
				List<CustomLine2> nodes = lineGroups.Select(DelegateCache.Instance.GetLineFromHolder).ToList();
				if (fullRefresh) {
					IEnumerable<ChartViewModel2> charts = PortfolioViewModel.Instance.OpenViews.OfType<ChartViewModel2>();
					// The edited chart is excluded here. Every other chart gets all settings
					// whatever the dirty flags say. The charts are awaited one at a time.
					foreach (ChartViewModel2 chart in charts.Where(targets.IsNotExpectedIndicator)) {
						chart.ChartBackgroundColor = backgroundColorText;
						chart.Layout = layout;
						await chart.SetDurationRangeAsync(barDuration, barRange, barRange == Shared.BarRange.Custom, pageStart, pageEnd, lookForward, maxRows);
						await chart.RefreshIndicatorsAsync(indicators);
					}
				}
				if (IsFontDirty) {
					targets.ExpectedIndicator.ChartBackgroundColor = backgroundColorText;
				}
				// The edited chart is synced with both indicators and custom lines. The other
				// charts only refreshed indicators.
				if (IsIndicatorsDirty) {
					targets.ExpectedIndicator.Layout = layout;
					await targets.ExpectedIndicator.SetDurationRangeAsync(barDuration, barRange, barRange == Shared.BarRange.Custom, pageStart, pageEnd, lookForward, maxRows);
					await targets.ExpectedIndicator.SyncIndicatorsAsync(indicators, nodes);
				}
				// This runs for any chart apply, including a full refresh where no dirty flag is
				// set.
				targets.ExpectedIndicator.UpdateVisibility();
			}
			else {
				targets.IntelliScanViewModel = view as IntelliScanViewModel;
				if (targets.IntelliScanViewModel != null) {
					List<ViewIndicator> scanIndicators = groups.Select(DelegateCache.Instance.GetHolderIndicator).ToList();
					if (IsFontDirty) {
						targets.IntelliScanViewModel.BackgroundColor = backgroundColorText;
						targets.IntelliScanViewModel.UpdateFont(fontDescriptorText);
						IntelliScanCollectionViewModel.Instance.IsDirty = true;
					}
					if (IsIndicatorsDirty) {
						targets.IntelliScanViewModel.UpdateIndicators(scanIndicators);
						// args is passed by ref, so the same instance is used for this scan and
						// for each scan updated below.
						targets.ApplyFormFilter(targets.IntelliScanViewModel, ref args);
					}
					if (fullRefresh) {
						// Indicators are marked changed and due for recalculation before they are
						// pushed to the other scans.
						foreach (ViewIndicator indicator in scanIndicators) {
							indicator.IsChanged = true;
							indicator.IsRecalculate = true;
						}
						List<IntelliScanViewModel> scans = IntelliScanCollectionViewModel.Instance.IntelliScans.OfType<IntelliScanViewModel>().Where(targets.IsNotIntelliScanViewModel).ToList();
						foreach (IntelliScanViewModel scan in scans) {
							scan.BackgroundColor = backgroundColorText;
							scan.UpdateFont(fontDescriptorText);
							scan.UpdateIndicators(scanIndicators);
							targets.ApplyFormFilter(scan, ref args);
						}
					}
					targets.IntelliScanViewModel.Reset();
				}
				else {
					targets.GridOwner = view as GridViewModel;
					if (targets.GridOwner != null) {
						// Only indicators with history grid items are kept. If none are left, the
						// recalculation notice below is skipped.
						List<ViewIndicator> gridIndicators = groups.Select(DelegateCache.Instance.GetHolderIndicatorForCopy).Where(DelegateCache.Instance.HasHistoryGridItems).ToList();
						if (IsIndicatorsDirty) {
							targets.GridOwner.SetDurationRange2(barDuration, barRange, pageStart, pageEnd, lookForward);
							targets.GridOwner.UpdateIndicators(gridIndicators);
						}
						if (fullRefresh) {
							foreach (ViewIndicator indicator in gridIndicators) {
								indicator.IsChanged = true;
								indicator.IsRecalculate = true;
							}
							List<GridViewModel> grids = PortfolioViewModel.Instance.OpenViews.OfType<GridViewModel>().Where(targets.IsNotGridViewModel).ToList();
							foreach (GridViewModel grid in grids) {
								grid.ChangeModel(barDuration, barRange, pageStart, pageEnd, lookForward, gridIndicators);
								grid.BackgroundColor = backgroundColorText;
								grid.UpdateFont(fontDescriptorText);
							}
						}
						if (IsFontDirty) {
							targets.GridOwner.BackgroundColor = backgroundColorText;
							targets.GridOwner.UpdateFont(fontDescriptorText);
							PortfolioViewModel.MarkAsDirty();
						}
						if (LinqHelper.IsAny(gridIndicators)) {
							targets.GridOwner.NotifyOnIndicatorRecalculated();
						}
						targets.GridOwner.Reset();
					}
					else if (view is TreeViewIndicator) {
						// groups must have at least one entry. Its first holder's indicator
						// replaces the matching entry in both the all-indicators list and the
						// favorites list.
						TreeViewIndicator treeIndicator = groups.ElementAt(0).Indicator as TreeViewIndicator;
						IndicatorHelpers.ReplaceTreeIndicator(IndicatorCollectionViewModel.Instance.AllIndicators.Indicators, treeIndicator);
						IndicatorHelpers.ReplaceTreeIndicator(IndicatorCollectionViewModel.Instance.FavoriteIndicators.Indicators, treeIndicator);
						SendTemplateIfApplicable(treeIndicator);
					}
					else {
						return;
					}
				}
			}
			// Reached only after a chart, scan, grid or tree-indicator branch has run.
			IsDirty = false;
			OnPropertyChanged(ResourceStrings.Lookup(103981));
		}

		/// <summary>
		/// The properties dialog brackets Apply with BeginApply and SaveIndicatorProperties; the
		/// state is busy in between.
		/// </summary>
		public void BeginApply() => BeginBusy();

		/// <summary>
		/// forceReload is passed through as fullRefresh.
		/// </summary>
		public Task ApplyStateAsync(bool forceReload) => ApplyAsync(forceReload);

		/// <summary>
		/// Ends the apply; the portfolio holding the view is marked for saving.
		/// </summary>
		public void SaveIndicatorProperties() {
			EndBusy();
			PortfolioViewModel.MarkAsDirty();
		}

		/// <summary>
		/// "Save default": the settings are applied, then written into the standard template for
		/// the view's kind, which is saved and announced; a chart host is reset.
		/// </summary>
		public async Task RefreshStateAsync() {
			// Only this view's dirty settings are applied. Other open views are not changed.
			await ApplyAsync(false);
			RefreshMode mode = new RefreshMode { Owner = this, SelectedTemplate = BusinessServer.TemplateManager.Instance.StandardTemplate };
			DataModel.IView view = null;
			// Any other source, including a tree indicator, leaves view null and returns before
			// the template is touched.
			switch (source) {
				case ChartViewModel2 chart:
					view = chart.ChartModelView;
					mode.ViewKind = Shared.ViewType.Chart;
					break;
				case IntelliScanViewModel scan:
					view = scan.Model?.View;
					mode.ViewKind = Shared.ViewType.IntelliScanGrid;
					break;
				case GridViewModel grid:
					view = grid.Model?.View;
					mode.ViewKind = Shared.ViewType.HistoryGrid;
					break;
			}
			if (view == null || mode.SelectedTemplate == null) {
				return;
			}
			// The view's settings are copied into the standard template before ApplyTemplate saves
			// and announces it.
			mode.SelectedTemplate.ApplyFrom(view);
			mode.ApplyTemplate();
		}
	}
}
