/*
 * Rebuilds scan grids from a deserialized IntelliScan workspace and captures them back. BuildGrids
 * sorts each saved grid's symbols against the known markets, in parallel. It opens one view per
 * grid whose duration is watched, and OpenViews then restores the saved dock layout. CollectGrids
 * and CaptureLayout go the other way, reading the open panes and the dock manager on the UI thread
 * to produce grids and layout XML for saving. A shared Changed event is raised whenever a tracked
 * GridViewModel reports an IsDirty change.
 */
using Infragistics.Windows.DockManager;
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf.Helpers;

namespace MarketView
{
	internal static class IntelliScanBuilder
	{
		private static readonly object LayoutLock = new object();

		/// <summary>
		/// Raised with a null sender whenever any subscribed GridViewModel raises IsDirtyChanged.
		/// </summary>
		internal static event EventHandler Changed;

		internal static void TrackDirtyState(ContentControl control)
		{
			SubscribeToDirtyChanged(control);
		}

		public static void BuildGrids(DataModel.IntelliScan Deserialized_IntelliScan, Dictionary<long, ViewMarket> MarketsCompleteInfo)
		{
			var gridList = Deserialized_IntelliScan.Scans;

			var views = new List<IntelliScanViewModel2>(gridList.Count);
			var scanExcludedGrids = new ConcurrentBag<DataModel.IntelliScanGrid>();

			// Only grids with these four durations become views; grids with any other duration are
			// kept in Scans untouched.
			var SymbolWatchCollection = new List<Shared.BarDuration>() { Shared.BarDuration.Minute, Shared.BarDuration.Minute5, Shared.BarDuration.Day, Shared.BarDuration.Week };

			// The grids run in parallel, so views are added in no fixed order; OpenViews restores
			// order by Ordinal.
			gridList.AsParallel().ForAll(grid =>
			{
				if (SymbolWatchCollection.Contains(grid.Duration))
				{

					var AllViewSymbols = new List<ViewSymbol>();
					var AllSymbols = new List<DataModel.Symbol>();
					var Markets = new List<DataModel.ComplexMarket>();

					// Each symbol lands in one bucket: unknown market goes to invalid symbols, a
					// market that cannot open goes to unlicensed markets, a symbol missing from
					// its market goes to invalid symbols, and otherwise it becomes a ViewSymbol.
					foreach (var symIn in grid.GetSymbols())
					{
						if (!MarketsCompleteInfo.ContainsKey(symIn.MarketId))
						{
							AllSymbols.Add(symIn);
							continue;
						}

						var market = MarketsCompleteInfo[symIn.MarketId];
						if (!market.CanOpen)
						{
							Markets.Add(market.ComplexMarket);
							continue;
						}

						if (!market.AllSymbols.Any(x => x.Symbol.Id == symIn.Id))
						{
							AllSymbols.Add(symIn);
							continue;
						}

						var sym = market.AllSymbols.Single(x => x.Symbol.Id == symIn.Id);
						var viewSym = new ViewSymbol(market, sym);
						AllViewSymbols.Add(viewSym);
					}

					// Removal covers every symbol of each unlicensed market, not just the ones
					// found in this grid, plus every invalid symbol.
					foreach (var sym in AllSymbols.Concat(Markets.SelectMany(x => x.GetSymbols())))
					{
						grid.RemoveSymbol(sym);
					}

					grid.UnlicensedMarkets = Markets;
					grid.InvalidSymbols = AllSymbols;

					var view = new IntelliScanViewModel2(grid, AllViewSymbols);
					// List<T> is not thread-safe, so concurrent Add calls from the parallel loop
					// must be serialized.
					lock (views)
					{
						views.Add(view);
					}

					return;
				}
				scanExcludedGrids.Add(grid);
			});

			// After this, Scans holds only the grids that were not opened as views.
			Deserialized_IntelliScan.Scans = scanExcludedGrids.ToList();

			OpenViews(views, Deserialized_IntelliScan);
		}

		public static List<DataModel.IntelliScanGrid> CollectGrids()
		{
			var grids = new List<DataModel.IntelliScanGrid>();

			// The grids list is filled inside the UI delegate and returned afterwards, so the
			// result depends on InvokeOnUi finishing the delegate before it returns.
			DispatcherHelper.InvokeOnUi(() =>
			{
				var dockManager = ((Application.Current.MainWindow.Content as Grid)
					.FindDescendantByName(ResourceStrings.Lookup(183635)) as UserControl)
					.FindDescendantByName(ResourceStrings.Lookup(183686)) as XamDockManager;

				var panes = DockingHelper.GetClosablePanes(dockManager, PaneNavigationOrder.VisibleOrder);

				// Ordinals start at 1 and follow the visible pane order, so the third visible scan
				// pane gets Ordinal 3, which BuildGrids later sorts by.
				var order = 1;
				foreach (var pane in panes)
				{
					// Panes without an IntelliScanViewModel are skipped and do not consume an
					// ordinal.
					var model = ModelLocator.GetModel<IntelliScanViewModel>(pane.Content as FrameworkElement);
					if (model == null)
						continue;

					var grid = model.Model.View as DataModel.IntelliScanGrid;
					grid.Name = model.Title;
					grid.ShowFilter = model.ShowFilter;
					grid.TopRecordsLimit = model.TopRecordsLimit;
					// The view's own TemplateRefID wins when set; otherwise the template's RefID
					// is used, and Guid.Empty when there is no template.
					grid.TemplateRefID = model.Model.View.TemplateRefID != Guid.Empty
						? model.Model.View.TemplateRefID
						: model.Template?.RefID ?? Guid.Empty;

					foreach (var indicator in model.Indicators)
					{
						foreach (var item in indicator.IndicatorItems)
						{
							var column = new DataModel.Column();
							var sourceColumn = item.ViewModelObject as DataModel.Column;
							column.Copy(sourceColumn);
							column.IsVisible = item.IsActive;

							var indicatorItem = item.IndicatorItem;
							// A column with no saved key gets the item's full abbreviation as its
							// key.
							if (string.IsNullOrEmpty(column.ItemKey))
							{
								column.ItemKey = item.GetFullAbbreviation();
							}

							// The original column is removed before its copy is added, so the grid
							// ends up with the copy, carrying the current visibility, in place of
							// the source.
							if (sourceColumn != null)
							{
								grid.RemoveColumn(sourceColumn);
							}

							grid.AddColumn(column);
							grid.AddIndicator(indicator.Indicator);
						}
					}

					grid.SetSymbols((model.Model as IntelliScanViewModel2).Symbols.Select(x => x.Symbol).ToList());
					grid.Ordinal = order++;
					grid.Duration = model.DurationRange.Duration;
					grids.Add(grid);
				}
			}, DispatcherPriority.Send);

			return grids;
		}

		internal static string CaptureLayout()
		{
			// Stays empty if the UI delegate does not run before InvokeOnUi returns.
			string layoutXml = "";

			DispatcherHelper.InvokeOnUi(() =>
			{
				var dockManager = ((Application.Current.MainWindow.Content as Grid)
					.FindDescendantByName(ResourceStrings.Lookup(183635)) as UserControl)
					.FindDescendantByName(ResourceStrings.Lookup(183686)) as XamDockManager;

				layoutXml = dockManager.SaveLayout();
			}, DispatcherPriority.Send);

			return layoutXml;
		}

		internal static void AttachContent(ContentControl control)
		{
			control.DataContextChanged += OnDataContextChanged;

			var model = ModelLocator.GetModel<GridViewModel>(control);
			if (model != null)
			{
				model.IsDirtyChanged -= OnIsDirtyChanged;
			}
		}

		/// <summary>
		/// Fires when a control gets a new data context, so the new GridViewModel is subscribed to
		/// as well.
		/// </summary>
		private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			SubscribeToDirtyChanged(sender);
		}

		private static void OnIsDirtyChanged(object sender, EventArgs e)
		{
			OnChanged();
		}

		private static void OpenViews(IEnumerable<IntelliScanViewModel2> views, DataModel.IntelliScan Deserialized_IntelliScan)
		{
			if (views == null)
			{
				return;
			}

			var timer = Log.StartTimer(ResourceStrings.Lookup(7812), Log.Level.Debug);

			// Views are opened in saved Ordinal order so that the panes exist in a stable sequence
			// before the layout is applied.
			var orderedViews = views.OrderBy(x => x.View.Ordinal).ToList();
			for (var i = 0; i < orderedViews.Count; i++)
			{
				ViewCommands.AddNewIntelliScan.Execute(orderedViews[i], Application.Current.MainWindow);
			}

			RestoreLayout(Deserialized_IntelliScan);

			timer.Dispose();
		}

		private static void OnChanged()
		{
			// Copying the delegate first keeps a handler removed on another thread from causing a
			// null invoke between the check and the call.
			var evt = Changed;
			if (evt == null)
				return;

			evt(null, EventArgs.Empty);
		}

		private static void RestoreLayout(DataModel.IntelliScan deserializedIntelliScan)
		{
			Logger.Log(Log.Level.Info, ResourceStrings.Lookup(8009));

			var layoutXml = deserializedIntelliScan.WorkspaceLayout;
			// With no saved layout, the panes stay wherever AddNewIntelliScan placed them.
			if (layoutXml.IsNone())
			{
				return;
			}

			// Queued at ApplicationIdle so it runs after the panes opened by OpenViews have been
			// created; each lookup bails out quietly if the window tree is not as expected.
			DispatcherHelper.BeginInvokeOnUi(() =>
			{
				var parentFrameworkElement = Application.Current?.MainWindow as MainView;
				if (parentFrameworkElement == null)
					return;

				var grid = parentFrameworkElement.Content as Grid;
				if (grid == null)
					return;

				var DockingHost = grid.FindDescendantByName(ResourceStrings.Lookup(183635)) as UserControl;
				if (DockingHost == null)
					return;

				var dm = DockingHost.FindDescendantByName(ResourceStrings.Lookup(183686)) as XamDockManager;
				if (dm == null)
					return;

				try
				{
					lock (LayoutLock)
					{
						dm.LoadLayout(layoutXml);
					}

					DockingHelper.ResetFloatingPanes(dm);
				}
				catch (Exception e)
				{
					Logger.Exception(e, string.Format(ResourceStrings.Lookup(203053), layoutXml));
					deserializedIntelliScan.LayoutLoadError = true;
				}
			}, DispatcherPriority.ApplicationIdle);

			Logger.Log(Log.Level.Info, ResourceStrings.Lookup(8009));
		}

		/// <summary>
		/// The first element below root (in the visual tree) with the given name; null when none.
		/// </summary>
		internal static FrameworkElement FindDescendantByName(this DependencyObject root, string name) =>
			root.VisualDescendants<FrameworkElement>().FirstOrDefault(e => e.Name == name);

		private static void SubscribeToDirtyChanged(object control)
		{
			// A sender that is not a ContentControl is passed on as null.
			var dataModel = ModelLocator.GetModel<GridViewModel>(control as ContentControl);
			if (dataModel != null)
			{
				dataModel.IsDirtyChanged += OnIsDirtyChanged;
			}
		}
	}
}
