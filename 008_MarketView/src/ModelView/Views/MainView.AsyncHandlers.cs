/*
 * Async event handlers for the main window. A drop of a List<object> opens the tree nodes it
 * contains, and any other drop goes to the command-line drop handler. The content-rendered handler
 * queues the view-state update on first render and shows the upgrade popup once. The menu handlers
 * start uploads through view-model singletons. Because the handlers are async void, exceptions
 * from awaited work are raised on the dispatcher rather than returned to a caller.
 */
using Infragistics.Windows;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Utility.Helpers;
using Utility.Wpf.Helpers;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using System.Collections.Generic;
using System.Linq;
using Shared;
using ModelView.Views.Controls;
using UserDataTypes = Shared.TODataService.UserDataTypes;

namespace ModelView.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : Window, ISupportLayouts
	{
		#region Event Handlers.

		private async void OnDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(List<object>)))
			{
				var dropTarget = DependencyObjectHelper.FindParent<ContentPane>((DependencyObject)e.OriginalSource);
				// Activating a different pane first and pumping frames lets the activation be
				// handled before any views are opened.
				if (dropTarget is not null && dropTarget != DockManager.ActivePane)
				{
					dropTarget.Activate();
					DispatcherHelper.PumpFrames();
				}

				var model = e.Data.GetData(typeof(List<object>)) as List<object>;
				// Views are opened only when the list holds at least one ITreeNode; OfType drops
				// other items, so a list of two nodes and a string passes just the two nodes.
				if (model.IsAny() && model.FirstOrDefault(i => i is ITreeNode) is not null)
				{
					await CollectionHelper.OpenViewsAsync(ApplicationContext.GetDefaultView(), model.OfType<ITreeNode>());
				}
			}
			else
			{
				DockingHelper.HandleDropCommandLine(e);
			}
		}

		#endregion //Event Handlers

		#region Event Handlers

		private async void OnContentRendered(object sender, EventArgs e)
		{
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				// On the first render, UpdateViewState is queued at ApplicationIdle priority, so
				// it runs after pending higher-priority dispatcher work; later renders call
				// ProcessActivated unless the window is minimized.
				if (!isUpdating)
				{
					isUpdating = true;
					Dispatcher.BeginInvoke(new Action(UpdateViewState), DispatcherPriority.ApplicationIdle);
				}
				else
				{
					if (WindowState != WindowState.Minimized)
					{
						AppHelper.ProcessActivated(ActivationPopup, isClosing);
					}
				}

				if (isStoryboardRunning && UpdateNotice.Instance.IsAvailable)
				{
					// The flag is cleared before the awaits, so a render event during the delays
					// finds it false and cannot show the popup a second time.
					isStoryboardRunning = false;
					await Task.Delay(100);
					upgradePopup.IsBusy = true;
					ShowUpgradePopup();
					await Task.Delay(100);
					upgradePopup.IsBusy = false;
				}
			}
		}

		#endregion //Event Handlers.

		#region Defaul Layout

		private async void OnStartMenuItemClick(object sender, RoutedEventArgs e)
		{
			await IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.Budgets);
		}

		private async void OnPortfolioMenuItemClick(object sender, RoutedEventArgs e)
		{
			await IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.Cardholder);
		}

		private async void UploadButtonMenuItemClickAsync()
		{
			await ModelView.ViewModels.PortfolioViewModel.Instance.UploadPortfolioToTODS();
		}

		private async void OnQuoteMenuItemClick(object sender, RoutedEventArgs e)
		{
			await IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.Quotes);
		}

		#endregion //Defaul Layout

	}
}
