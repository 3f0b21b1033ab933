/*
 * Restores saved market views and a saved window layout, and reports view state changes.
 * OpenViewsAsync maps each saved view to a chart or grid model by its runtime type and hands the
 * models it can build to CollectionHelper. It stores the layout in pendingLayout and subscribes to
 * EndOpenViews, so that the layout is applied once opening finishes. ApplyLayout applies it on the
 * UI thread and then raises LayoutApplied. The dirty-tracking methods connect grid models'
 * IsDirtyChanged to ViewStateChanged, which also asks WPF to re-query command states.
 */
namespace MarketView
{
	internal static class ViewManager2
	{
		static ViewManager2()
		{
			// Only Chart and HistoryGrid are mapped. The lookup in OpenViewsAsync uses the exact
			// GetType() result, so a view of any other type, including a subclass, makes the
			// indexer throw KeyNotFoundException.
			System.Collections.Generic.Dictionary<System.Type, ModelView.ViewModels.ViewKind> viewKinds = new System.Collections.Generic.Dictionary<System.Type, ModelView.ViewModels.ViewKind>();
			viewKinds.Add(typeof(DataModel.Chart), ModelView.ViewModels.ViewKind.Chart);
			viewKinds.Add(typeof(DataModel.HistoryGrid), ModelView.ViewModels.ViewKind.Grid);
			ViewKinds = viewKinds;
		}

		internal static event System.EventHandler LayoutApplied;

		internal static event System.EventHandler ViewStateChanged;

		internal static void SubscribeDirtyTracking(System.Windows.Controls.ContentControl content)
		{
			// ViewStateChanged is raised even when the content has no GridViewModel.
			RaiseViewStateChanged();
			ModelView.ViewModels.GridViewModel gridViewModel = ModelLocator.GetModel<ModelView.ViewModels.GridViewModel>(content);
			if (gridViewModel != null)
			{
				gridViewModel.IsDirtyChanged += OnIsDirtyChanged;
			}
		}

		internal static async System.Threading.Tasks.Task<System.Collections.Generic.List<System.Tuple<string, string>>> OpenViewsAsync(System.Collections.Generic.IList<DataModel.ISingleMarketView> openViews, System.Collections.Generic.IList<ModelView.Models.ViewSymbol> viewSymbols, string layout)
		{
			System.Collections.Generic.List<System.Tuple<string, string>> notOpened = new System.Collections.Generic.List<System.Tuple<string, string>>();
			// OnEndOpenViews reads this field when CollectionHelper signals the end of opening, so
			// the layout is applied after the views exist.
			pendingLayout = layout;
			ModelView.Views.Helpers.CollectionHelper.EndOpenViews += new System.EventHandler(OnEndOpenViews);
			// These durations come from the current intraday setting. A chart or grid whose
			// Duration is not in this list gets no model and is reported back as not opened.
			System.Collections.Generic.List<Shared.BarDuration> barDurations = BusinessServer.DataMgr.Instance.GetBarDurations(BusinessServer.GlobalSettingsManager.Instance.IsIntraDay);
			System.Collections.Generic.List<(ModelView.ViewModels.ViewKind, ModelView.Models.ViewSymbol, ModelView.Models.BaseModel, string, string, bool)> viewsToOpen = new System.Collections.Generic.List<(ModelView.ViewModels.ViewKind, ModelView.Models.ViewSymbol, ModelView.Models.BaseModel, string, string, bool)>(openViews.Count);
			foreach (DataModel.ISingleMarketView marketView in openViews)
			{
				ModelView.ViewModels.ViewKind key = ViewKinds[marketView.GetType()];
				// Views are matched to symbols by Id. A view with no matching symbol is dropped
				// without being added to notOpened.
				ModelView.Models.ViewSymbol viewSymbol = System.Linq.Enumerable.FirstOrDefault(viewSymbols, vs => vs.Symbol.Id == marketView.Symbol.Id);
				if (viewSymbol != null)
				{
					ModelView.Models.BaseModel model = null;
					string tag = null;
					string subTag = null;
					bool isTagged = false;
					switch (key)
					{
						case ModelView.ViewModels.ViewKind.Chart:
						{
							DataModel.Chart chart = marketView as DataModel.Chart;
							if (barDurations.Contains(chart.Duration))
							{
								// The chart model is created through the UI dispatcher at Send
								// priority. The lambda writes into the captured model local, which
								// the null check below then reads.
								DispatcherHelper.BeginInvokeOnUi(() => model = new ChartViewModel(chart), System.Windows.Threading.DispatcherPriority.Send);
								// Composite tag, sub-tag and row-first flag are set only when
								// IsZalveFenPlus is on; otherwise they stay null and false. Grids
								// never get a sub-tag.
								tag = ((!ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus) ? null : chart.CompositeViewId);
								isTagged = ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus && chart.CompositeRowsFirst;
								subTag = ((!ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus) ? null : chart.CompositeTemplateRefId);
							}
							break;
						}
						case ModelView.ViewModels.ViewKind.Grid:
						{
							DataModel.HistoryGrid historyGrid = marketView as DataModel.HistoryGrid;
							if (barDurations.Contains(historyGrid.Duration))
							{
								model = new GridViewModel2((DataModel.IGridView)historyGrid);
								tag = ((!ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus) ? null : historyGrid.CompositeViewId);
								isTagged = ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus && historyGrid.CompositeRowsFirst;
							}
							break;
						}
						default:
						{
							throw new System.NotSupportedException();
						}
					}
					if (model != null)
					{
						viewsToOpen.Add((key, viewSymbol, model, tag, subTag, isTagged));
					}
					else
					{
						// The caller receives the symbol name and market name of each view that
						// got no model.
						notOpened.Add(System.Tuple.Create<string, string>(viewSymbol.Name, viewSymbol.MarketName));
					}
				}
			}
			// Only the opening of views is awaited here; the layout is applied separately by
			// OnEndOpenViews.
			await ModelView.Views.Helpers.CollectionHelper.OpenViewsForSymbolsAsync(viewsToOpen);
			return notOpened;
		}

		/// <summary>
		/// A maximized window saves the whole application layout, otherwise only the documents
		/// layout. This returns null when the main window does not implement ISupportLayouts.
		/// </summary>
		internal static string GetCurrentLayout(bool isMaximized)
		{
			ModelView.Views.ISupportLayouts supportLayouts = System.Windows.Application.Current.MainWindow as ModelView.Views.ISupportLayouts;
			if (supportLayouts == null)
			{
				return null;
			}
			return supportLayouts.GetLayout(isMaximized ? ModelView.Views.ViewLayoutKind.Application : ModelView.Views.ViewLayoutKind.Documents);
		}

		internal static void ApplyLayout(string layout)
		{
			if (!Utility.Helpers.LinqHelper.IsNone<char>(layout))
			{
				System.Windows.Window mainWindow = System.Windows.Application.Current.MainWindow;
				ModelView.Views.ISupportLayouts layoutHost = mainWindow as ModelView.Views.ISupportLayouts;
				if (layoutHost != null)
				{
					ModelView.Views.MainView mainView = ModelView.ApplicationServices.Instance.MainView;
					if (mainView != null)
					{
						ModelView.ViewModels.PortfolioViewModel portfolioViewModel = ModelView.ViewModels.PortfolioViewModel.Instance;
						if (portfolioViewModel != null)
						{
							// The portfolio stays busy until the finally block below calls
							// EndBusy. That block reads Instance again rather than reusing this
							// reference.
							portfolioViewModel.BeginBusy();
						}
						DispatcherHelper.InvokeOnUi(() =>
						{
							try
							{
								using (new ModelView.Views.Helpers.WaitCursor())
								{
									// The right pane's visibility is captured here and restored
									// afterwards, so applying a layout does not change it.
									System.Windows.Visibility visibility = mainView.RightContentPane.Visibility;
									layoutHost.ApplyLayout(layout);
									mainView.RightContentPane.Visibility = visibility;
								}
								// This runs only if ApplyLayout did not throw, so LayoutApplied is
								// not raised for a failed layout.
								OnLayoutApplied();
							}
							finally
							{
								ModelView.ViewModels.PortfolioViewModel instance = ModelView.ViewModels.PortfolioViewModel.Instance;
								if (instance != null)
								{
									instance.EndBusy();
								}
							}
						}, System.Windows.Threading.DispatcherPriority.Normal);
					}
				}
			}
		}

		/// <summary>
		/// Yields chart tabs from closable panes in activation order, expanding tiled containers
		/// into their individual views. Nothing is yielded in design mode, when there is no main
		/// window, or when no panes are returned.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<IChartTab> EnumerateDockedViews()
		{
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
			{
				yield break;
			}
			System.Windows.Application application = System.Windows.Application.Current;
			if (((application != null) ? System.Windows.Application.Current.MainWindow : null) == null)
			{
				yield break;
			}
			Infragistics.Windows.DockManager.XamDockManager dockManager = DockingHelper.MainDockManager;
			System.Collections.Generic.IEnumerable<Infragistics.Windows.DockManager.ContentPane> panes = DockingHelper.GetClosablePanes(dockManager, Infragistics.Windows.DockManager.PaneNavigationOrder.ActivationOrder);
			if (panes == null)
			{
				yield break;
			}
			foreach (Infragistics.Windows.DockManager.ContentPane contentPane in panes)
			{
				ModelView.Features.TiledCharts.TileChartsContainer tileChartsContainer = contentPane.Content as ModelView.Features.TiledCharts.TileChartsContainer;
				if (tileChartsContainer == null)
				{
					IChartTab chartTab = ModelLocator.GetModel<IChartTab>(contentPane.Content as System.Windows.FrameworkElement);
					if (chartTab != null)
					{
						yield return chartTab;
					}
					continue;
				}
				IViewContainer model = ModelLocator.GetModel<IViewContainer>(tileChartsContainer);
				foreach (IChartTab view in model.Views)
				{
					yield return view;
				}
			}
		}

		internal static void UnsubscribeDirtyTracking(System.Windows.Controls.ContentControl content)
		{
			// The model is looked up as IBarPageSelection and then cast, so only a GridViewModel
			// is unsubscribed. The state change is raised before unsubscribing.
			IBarPageSelection selection = ModelLocator.GetModel<IBarPageSelection>(content);
			RaiseViewStateChanged();
			ModelView.ViewModels.GridViewModel gridViewModel = selection as ModelView.ViewModels.GridViewModel;
			if (gridViewModel != null)
			{
				gridViewModel.IsDirtyChanged -= OnIsDirtyChanged;
			}
		}

		private static void OnEndOpenViews(object sender, System.EventArgs e)
		{
			ApplyLayout(pendingLayout);
			// The handler removes itself, so each subscription made in OpenViewsAsync applies a
			// layout only once.
			ModelView.Views.Helpers.CollectionHelper.EndOpenViews -= OnEndOpenViews;
		}

		private static void OnIsDirtyChanged(object sender, System.EventArgs e)
		{
			RaiseViewStateChanged();
		}

		private static void OnLayoutApplied()
		{
			// Floating panes are reset before listeners are told the layout is applied.
			DockingHelper.ResetFloatingPanes(null);
			System.EventHandler handler = LayoutApplied;
			if (handler != null)
			{
				handler(typeof(ViewManager2), System.EventArgs.Empty);
			}
		}

		private static void RaiseViewStateChanged()
		{
			System.EventHandler handler = ViewStateChanged;
			if (handler != null)
			{
				handler(typeof(ViewManager2), System.EventArgs.Empty);
			}
			// InvalidateRequerySuggested is queued at SystemIdle priority, so commands re-check
			// CanExecute after pending UI work.
			DispatcherHelper.InvokeOnUi(System.Windows.Input.CommandManager.InvalidateRequerySuggested, System.Windows.Threading.DispatcherPriority.SystemIdle);
		}

		private static string pendingLayout;

		private static readonly System.Collections.Generic.Dictionary<System.Type, ModelView.ViewModels.ViewKind> ViewKinds;
	}
}
