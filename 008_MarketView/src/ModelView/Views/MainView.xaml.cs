/*
 * Defines the code-behind for the application's main window, which wires keyboard shortcuts,
 * messenger subscriptions and the animated license registration dialog to the shared application
 * services. The constructor registers the handlers, and the Loaded event then restores window
 * placement and attaches the upgrade popup. Key presses go through shortcut handling, which steps
 * the selected day with Alt plus an arrow key, and through toggle keys that flip display flags in
 * ApplicationContext and broadcast a MarkerKindChangedMessage. Custom view selection checks the
 * active dock pane's content type and sends SelectCustomView to the matching view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ModelView.ViewModels;
using ModelView.Models;
using Utility.Helpers;
using Utility.Wpf.Helpers;
using System.IO;
using Infragistics.Windows.DockManager;
using Utility;
using ModelView.Commands;
using Shared;
using BusinessServer;
using DataModel;
using Utility.Messaging;
using ModelView.Messages;
using ModelView.Properties;
using ModelView.Features.ChartSimple;
using ModelView.Features.TiledCharts;
using MarketView;
using Slps;
using Utility.Logging;

namespace ModelView.Views
{
	public partial class MainView : Window, ISupportLayouts
	{
		#region Members

		private const Int32 ICON_SIZE = 16;
		private readonly ApplicationServices applicationServices = ApplicationServices.Instance;
		private Timer timer;
		private DateTime lastTitleRefresh;
		private bool isUpdating;
		private bool isFeedbackOpen;
        private WindowState previousWindowState;
		private bool isClosing;
		private ViewModels.LicenseStatusCode licenseStatus;
		private bool isLicenseChecked;
		private Popup activationPopup;
		private IChartTab keyboardTarget;
		private bool arrangeTabGroupDisabled;
		private bool isPopupOpen;
		private bool isContextMenuOpen;
		private bool closingInProgress;
		private bool isDragging;
		private bool isSizeChanging;
		private bool isStoryboardRunning;

		/// <summary>
		/// Commands to add to the context menu, in this order: IntelliScan first, then portfolio.
		/// </summary>
		private readonly ViewCommand[] _itemsToAddToContextMenu =
			new ViewCommand[]
			{
				ViewCommands.AddToIntelliScan,
				ViewCommands.AddToPortfolio
			};

		#endregion // Members
		#region Constructor

		public MainView()
		{
			// Must run before anything below, because BindStoryboardEvents calls FindResource on
			// resources declared in the XAML and named elements such as upgradePopup are only set
			// by this call.
			InitializeComponent();

			RegisterCommandBindings();

			Messenger.Default.Register<MarketViewSelectedItemsChangedMessage>(this, (m) => GridView_SelectedItemsChanged());
			Messenger.Default.Register<Themes.ThemeChangedMessage>(this, OnThemeChanged);

			PreviewKeyDown += new KeyEventHandler(HandleKeyDown);
			PreviewKeyUp += new KeyEventHandler(HandleKeyUp);
            License.LicenseChanged += new EventHandler(License_LicenseChanged);

			ApplyTheme();
			InitializeStatus();

			// Placement restore and popup attachment wait for Loaded, when the window and its
			// visual tree exist.
			Loaded += (s, e) =>
			{
				ApplicationServices.Instance.SetupViewOptionsTab(ApplicationServices.OptionsTabKind.None);
				RestoreWindowPlacement();
				AttachPopup(upgradePopup);
			};

			PreviewMouseDown += new MouseButtonEventHandler(MainView_PreviewMouseDown);

			announcementsPopup.CustomPopupPlacementCallback = PlacePopup;

			BindStoryboardEvents();
		}

		#endregion // Constructor
		#region Properties
		#region IsinPrintPreview

		/// <summary>
		/// Static, so every MainView instance shares one value.
		/// </summary>
		public static bool IsInPrintPreview { get; set; }

		#endregion // IsinPrintPreview

		#region IntelliScanCount

		/// <summary>
		/// One converter instance is created once and shared by every reader of this property.
		/// </summary>
		public static IntelliScanCountConverter IntelliScanCount { get; }
			= new IntelliScanCountConverter();

		#endregion // IntelliScanCount
		#region PinnedConverter

		public static IsPinnedConverter PinnedConverter { get; }
			= new IsPinnedConverter();

		#endregion // .PinnedConverter
		#region CanShowRegistrationPeriodMessage

		/// <summary>
		/// True only while the license is invalid and the reminder period from the
		/// ActivationReminderDays setting has not yet passed.
		/// </summary>
		private Boolean CanShowRegistrationPeriodMessage
		{
			get
			{
				return
					!License.IsValid &&
					!App.IsPostRegistrationPeriod(ModelView.Properties.Settings.Default.ActivationReminderDays);
			}
		}

		#endregion // CanShowRegistrationPeriodMessage
		#region IsRegistrationPeriodMessageOpen

		private Boolean IsRegistrationPeriodMessageOpen
		{
			get
			{
				return isRegistrationPeriodMessageOpen;
			}

			// Hides the upgrade popup while the registration message is open and reopens it
			// afterwards only if this setter closed it. Example: the popup is open, so setting
			// true stores true and closes it, and setting false reopens it and clears the flag. If
			// the popup was already closed, setting false leaves it closed.
			set
			{
				isRegistrationPeriodMessageOpen = value;

				if (value == true)
				{
					DidRegistrationPeriodMessageHideUpgradePopup = upgradePopup.IsOpen;

					if (DidRegistrationPeriodMessageHideUpgradePopup)
						upgradePopup.IsOpen = false;
				}
				else
				{
					if (DidRegistrationPeriodMessageHideUpgradePopup)
						upgradePopup.IsOpen = true;

					DidRegistrationPeriodMessageHideUpgradePopup = false;
				}
			}
		}
		private Boolean isRegistrationPeriodMessageOpen = false;

		#endregion // IsRegistrationPeriodMessageOpen
		#region DidRegistrationPeriodMessageHideUpgradePopup

		private Boolean DidRegistrationPeriodMessageHideUpgradePopup
		{
			get { return didRegistrationPeriodMessageHideUpgradePopup; }
			set { didRegistrationPeriodMessageHideUpgradePopup = value; }
		}
		private Boolean didRegistrationPeriodMessageHideUpgradePopup = false;

		#endregion // DidRegistrationPeriodMessageHideUpgradePopup
		#region LoadStoryboard

		/// <summary>
		/// Looked up on every access, and FindResource throws if the key is missing from the
		/// resources.
		/// </summary>
		private BeginStoryboard LoadStoryboard
		{
			get
			{
				return (BeginStoryboard)this.FindResource("_xamDialogWindowLicense_LoadStoryBoard");
			}
		}

		#endregion // LoadStoryboard
		#region UnloadStoryboard

		private BeginStoryboard UnloadStoryboard
		{
			get
			{
				return (BeginStoryboard)this.FindResource("_xamDialogWindowLicense_UnloadStoryBoard");
			}
		}

		#endregion

		#region RegistrationMenuStoryboard

		private Storyboard RegistrationMenuStoryboard
		{
			get
			{
				return (Storyboard)activationStatusItem.FindResource("storyboard");
			}
		}

		#endregion // RegistrationMenuStoryboard

		#endregion // Properties

		private void BindStoryboardEvents()
		{
			// The dialog's keyboard and resize handlers are attached only once the load animation
			// has finished. The key handler is added with handledEventsToo set to true, so it also
			// sees key events already marked handled.
			LoadStoryboard.Storyboard.Completed += (s, e) =>
			{
				this.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(XamDialogWindow_KeyDown), true);
				ContentGrid.SizeChanged += new SizeChangedEventHandler(MainView_SizeChanged);
				RegistrationDialog.Visibility = Visibility.Visible;
			};

			UnloadStoryboard.Storyboard.Completed += new EventHandler(OnRegistrationMenuLoaded);

			// Closing removes the handlers added above before the unload animation starts, and
			// completion of that animation then calls OnRegistrationMenuLoaded.
			this.RegistrationPeriodContent.Closing += (s, e) =>
			{
				this.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(XamDialogWindow_KeyDown));
				ContentGrid.SizeChanged -= new SizeChangedEventHandler(MainView_SizeChanged);
				UnloadStoryboard.Storyboard.Begin();
			};

			activationStatusItem.MouseLeftButtonDown += new MouseButtonEventHandler(OnRegistrationMouseLeftButtonDown);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			// Called on every previewed key down and key up, so the shared modifier state follows
			// Ctrl, Shift and Alt presses and releases.
			KeyboardModifierState.Instance.NotifyModifiersChanged();
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);

			KeyboardModifierState.Instance.NotifyModifiersChanged();
		}

		private void HandleKeyDown(Object sender, KeyEventArgs e)
		{
			OnViewKeyEvent(e);
		}

		private void exitMenuItem_Click(object sender, RoutedEventArgs e) => Close();

		#region Private methods

		/// <summary>
		/// Returns a lazy sequence, so the selection is read again each time the result is
		/// enumerated. Senders outside the five listed commands produce an empty sequence. Of the
		/// listed commands, only ViewSymbolInThisModel, ViewSymbolInNewModel and
		/// ViewSymbolInMatchingModel have a branch that yields symbols, and null entries are
		/// skipped in each of them.
		/// </summary>
		private IEnumerable<ViewSymbol> GetViewSymbols(Object sender)
		{
			if (sender != NoteCommands.ViewSymbolInThisModel &&
				sender != NoteCommands.ViewSymbolInNewModel &&
				sender != NoteCommands.ViewSymbolInMatchingModel &&
				sender != NoteCommands.ViewInPortfolio &&
				sender != NoteCommands.ViewInIntellimarket)
			{
				yield break;
			}

			if (sender == NoteCommands.ViewSymbolInThisModel)
			{
				foreach (ViewSymbol symbol in GetSelectedSymbolsAll())
				{
					if (symbol == null)
						continue;

					yield return symbol;
				}
			}
			else if (sender == NoteCommands.ViewSymbolInNewModel || sender == NoteCommands.ViewSymbolInMatchingModel)
			{
				// For these two commands the selected symbols are used, skipping null entries.
				foreach (ViewSymbol symbol in GetSelectedSymbolsAll().Where(s => s != null))
					yield return symbol;
			}
		}

		private void ShowMarketPropertiesFor(object sender)
		{
			var viewSymbols = GetViewSymbols(sender);

            // With no symbols from the sender, the tree's current selection is used instead.
            // Otherwise only the first symbol gets a properties view.
            if (viewSymbols.IsNone())
            {
				ViewTree.ShowMarketPropertiesForSelection();
				return;
			}

            MarketPropertiesView.GetInstance(viewSymbols.First());
        }

		/// <summary>
		/// Every path returns false or throws, so callers never treat the key as handled here.
		/// </summary>
		private Boolean HandleKeyShortcut(KeyEventArgs e)
		{
			if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) && (e.RepeatedKey() == Key.Left || e.RepeatedKey() == Key.Right))
			{
				if (App.SelectedDate == null)
					return false;

				// Alt+Left moves one day back by raising the offset, and Alt+Right lowers it.
				// Example: DayOffset 3 with Alt+Left gives SelectedDayOffset 4.
				int difference = e.RepeatedKey() == Key.Left ? 1 : -1;
				App.SelectedDayOffset = App.DayOffset + difference;

                UpdateViewState();
			}

            // A tapped right Ctrl is counted only while License.DebugDaysUntilExpiration has a
            // value. On the 101st consecutive tap, the error log is opened with FileShare.None if
            // it exists, and then an exception is thrown.
            if (e.TappedKey() == Key.RightCtrl)
            {
                if (License.DebugDaysUntilExpiration.HasValue)
				{
					rightCtrlPressCount++;

					if (rightCtrlPressCount > 100)
					{
						String errorLogFile = Path.Combine(PathManager.Instance.AppDataDirectory, @"errors\errors.log");

						if (File.Exists(errorLogFile))
						{
							using (FileStream f = File.Open(errorLogFile, FileMode.Open, FileAccess.Read, FileShare.None))
							{
								f.Flush();
							}
						}

						throw new Exception("Exception for testing");
					}
				}

                return false;
            }

			// Any key event that is not a right Ctrl tap resets the count, so only consecutive
			// taps add up.
			rightCtrlPressCount = 0; 

            return false;
		}

		private Boolean HandleToggleKey(Key key)
		{
			// One message instance, always carrying ToggleState.Off, is built before the checks
			// and reused by whichever branch matches.
			MarkerKindChangedMessage message = new MarkerKindChangedMessage(ToggleState.Off);

			// Each of G, T, S, V and H flips one display flag, broadcasts the message and reports
			// the key as handled. Any other key returns false and changes nothing.
			if (key == Key.G)
			{
				ApplicationContext.Instance.ShowGridlines = !ApplicationContext.Instance.ShowGridlines;
				Messenger.Default.Send<MarkerKindChangedMessage>(message);
				return true;
			}

			if (key == Key.T)
			{
				ApplicationContext.Instance.ShowTooltips = !ApplicationContext.Instance.ShowTooltips;
				Messenger.Default.Send<MarkerKindChangedMessage>(message);
				return true;
			}

			if (key == Key.S)
			{
				ApplicationContext.Instance.ShowContracts = !ApplicationContext.Instance.ShowContracts;
				Messenger.Default.Send<MarkerKindChangedMessage>(message);
				return true;
			}

			if (key == Key.V)
			{
				ApplicationContext.Instance.ShowVerticalCrosshair = !ApplicationContext.Instance.ShowVerticalCrosshair;
				Messenger.Default.Send<MarkerKindChangedMessage>(message);
				return true;
			}

			if (key == Key.H)
			{
				ApplicationContext.Instance.ShowHorizontalCrosshair = !ApplicationContext.Instance.ShowHorizontalCrosshair;
				Messenger.Default.Send<MarkerKindChangedMessage>(message);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Dispatches on the tab's runtime type: charts run an indicator search, while IntelliScan
		/// and grid tabs add or remove predictive indicators. A null key, any other tab type or a
		/// thrown exception gives false, and the exception is logged with the key and tab type.
		/// </summary>
		private static Boolean TryAddOrRemoveIndicatorByHotKey(IChartTab tab, string quickKey)
		{
			Boolean result = false;

			try
			{
				if (tab is ChartViewModel2 chart)
				{
					if (quickKey != null)
						result = chart.ApplyIndicatorSearch(quickKey);
				}
				else if (tab is IntelliScanViewModel scan)
				{
					if (quickKey != null)
						result = scan.AddOrRemovePredictiveIndicatorsByHotKey(quickKey);
				}
				else if (tab is GridViewModel grid)
				{
					if (quickKey != null)
						result = grid.AddOrRemovePredictiveIndicatorsByHotKey(quickKey);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, String.Format("Hot key {0} failed for {1}", quickKey, tab != null ? tab.GetType() : null));
			}

			return result;
		}
		#endregion // Private Messages

		#region Event Handlers

		/// <summary>
		/// Checks run in a fixed order against the active pane's content: a floating pane holding
		/// an IntelliScan grid, then a history grid, then a simple chart container, then tiled
		/// charts. Each grid branch also needs the template to have a view of the matching type.
		/// With no active pane, every check fails and the method returns false.
		/// </summary>
		private Boolean TrySelectCustomView(TemplateBase source)
        {
            ContentPane activePane = DockManager.ActivePane;

            if (activePane?.Content is FloatingPaneContent floating &&
                source is DataModel.Template scanTemplate &&
                scanTemplate.HasViewFor(Shared.ViewType.IntelliScanGrid))
            {
                // The floating pane can wrap the grid deeper in its visual tree, so the first
                // descendant of that type is searched for. If none is found, the remaining checks
                // still run.
                IntelliScanGridView scanGrid = DependencyObjectHelper.FindFirstChild<IntelliScanGridView>(floating, null);

                if (scanGrid != null)
                {
                    ViewCommands.SelectCustomView.Execute(scanTemplate, scanGrid);
                    return true;
                }
            }

            if (activePane?.Content is GridView gridView &&
                source is DataModel.Template template &&
                template.HasViewFor(Shared.ViewType.HistoryGrid))
            {
                ViewCommands.SelectCustomView.Execute(template, gridView);
                return true;
            }

            if (activePane?.Content is ModelView.Features.ChartSimple.ChartSimpleContainer chart)
            {
                // The command's handler sits on the container's chart view.
                return TryOpenCustomViewFor(source, chart.Content as IInputElement ?? chart);
            }

            if (activePane?.Content is TileChartsContainer tileChart)
            {
                return TryOpenCustomViewFor(source, tileChart);
            }

            return false;
        }
        
        /// <summary>
        /// A plain template needs a chart view before it is sent. A tiled template is sent with no
        /// further check, and any other source returns false.
        /// </summary>
        private bool TryOpenCustomViewFor(TemplateBase source, IInputElement chart)
        {
            if (source is DataModel.Template chartTemplate)
            {
                if (chartTemplate.HasViewFor(Shared.ViewType.Chart))
                {
                    ViewCommands.SelectCustomView.Execute(chartTemplate, chart);
                    return true;
                }
            }

            if (source is TiledTemplate tiledTemplate)
            {
                ViewCommands.SelectCustomView.Execute(tiledTemplate, chart);
                return true;
            }

            return false;
        }

        internal void ProcessViewSymbol(ViewSymbol symbol)
        {
            Log.Info($"AddRemoveFromIntellMarket {symbol}");

            // Failures are reported as non-critical errors and not rethrown, so callers carry on
            // after a failed add or remove.
            try
            {
                Boolean status = ViewTree.AddRemoveFromIntelliMarket(symbol);
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "ModelView_AddRemoveFromIntelliMarketError", false);
            }
        }

        /// <summary>
        /// Consecutive right Ctrl taps counted in HandleKeyShortcut. It is reset to zero by any
        /// other key event.
        /// </summary>
        private int rightCtrlPressCount = 0;

		#endregion // Event Handlers
	}
}
