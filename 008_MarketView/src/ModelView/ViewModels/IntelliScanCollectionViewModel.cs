/*
 * Keeps a single shared collection of IntelliScan tabs and drives its document life cycle: new,
 * open, save, save as, delete, startup choice, and upload to or download from the user-data
 * service. Opening runs through OpenFileDirect, which waits for markets, settles unsaved changes
 * and loads the file through IntelliScanManager. OpenIntelliScanCollection then builds the grids
 * and waits for each tab view model to report in through IntelliScanViewModelLoaded. Saving goes
 * the other way: IntelliScanBuilder collects the grids and layout into a fresh IntelliScanManager
 * document, which is written to FileName. The IntelliScanBuilder.Changed handler marks the
 * collection dirty, so it is detached while grids are built or cleared. _intelliscanShown and
 * IsBusy gate most command CanExecute checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using BusinessServer;
using DataModel;
using Infragistics.Windows.DataPresenter;
using MarketView;
using Microsoft.VisualBasic.FileIO;
using ModelView.Commands;
using ModelView.Features.PropertyView;
using ModelView.Helpers;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views;
using ModelView.Views.Helpers;
using Shared.TODataService;
using Slps.ProtectionAttributes;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Messaging;
using Utility.Wpf.Helpers;
using MessageService = ModelView.Services.MessageService;
using ViewMarket = ModelView.Models.ViewMarket;

namespace ModelView.ViewModels
{
	internal sealed class IntelliScanCollectionViewModel : MarketView.ViewModelBase
	{
		/// <summary>
		/// The tab that receives added symbols. The ActiveIntelliScan setter keeps the IsActive
		/// flags of the old and new tab in step with this field.
		/// </summary>
		private IntelliScanViewModel _activeIntelliScan;

		/// <summary>
		/// Feeds the default-name format. Each IncrementDefaultName call raises it by one and
		/// nothing lowers it, so every new or cleared collection gets the next number.
		/// </summary>
		private int _count;

		/// <summary>
		/// Null means no path has been chosen. The FileName getter then builds and caches a default
		/// path; SaveAndClear sets it back to null.
		/// </summary>
		private string _fileName;

		private string _name;

		/// <summary>
		/// True only while the name comes from IncrementDefaultName. Any assignment through the
		/// Name setter clears it. While it is true, SaveDirect routes to SaveAs and CanResetChanges
		/// is false.
		/// </summary>
		private bool _isDefaultName;

		/// <summary>
		/// Set when the pane is shown or a collection is built, and cleared by SaveAndClear. Most
		/// command CanExecute predicates require it.
		/// </summary>
		private bool _intelliscanShown;

		/// <summary>
		/// Filled from IntelliScanViewModel2.IsFeatureEnabled on the first read of IsAllowed and
		/// returned from then on.
		/// </summary>
		private bool? _isAllowed;

		private readonly ApplicationServices _appServices = ApplicationServices.Instance;

		/// <summary>
		/// ConfirmSaveChanges prompts only while this is true. DeleteIntelliScanFile lowers it so
		/// closing the pane does not offer to save a file that is about to be deleted, and its
		/// finally block restores it.
		/// </summary>
		private bool _saveIfDirty = true;

		public ObservableCollection<IntelliScanViewModel> IntelliScans {
			get;
		} = new ObservableCollection<IntelliScanViewModel>();


		/// <summary>
		/// Counts tab view models still to load during an open. It is Reset to the scan count, each
		/// IntelliScanViewModelLoaded call signals it, and OpenIntelliScanCollection waits on it
		/// for up to 60 seconds.
		/// </summary>
		private readonly TaskWaitingList _openingViewModels = new TaskWaitingList();

		/// <summary>
		/// Runs the service calls for upload and download. Failures reported through OnFaulted go
		/// to HandleOnFaulted.
		/// </summary>
		private readonly ResilientInvoker _background = new ResilientInvoker();

		/// <summary>
		/// Private so the only instance is the static Instance. The messenger registration
		/// refreshes tabs whose template has changed elsewhere.
		/// </summary>
		private IntelliScanCollectionViewModel()
		{
			Initialize();
			_background.OnFaulted += delegate(object s, Exception e)
			{
				HandleOnFaulted(e);
			};
			Messenger.Default.Register<TemplateChangedMessage>(this, delegate(TemplateChangedMessage x)
			{
				CheckIfIntelliScansDirty(x.TemplateBase as Template);
			});
		}

		public static IntelliScanCollectionViewModel Instance {
			get;
		} = new IntelliScanCollectionViewModel();


		[Feature("Execute")]
		private void Initialize()
		{
			// Each command's CanExecute lambda is re-evaluated against the current busy, shown and
			// dirty flags, so the same command enables and disables as that state changes.
			NewIntelliScanCommand = new DelegateCommand(delegate(object x)
			{
				New();
			}, (object x) => !IsBusy && IntelliScanViewModel2.IsFeatureEnabled);
			OpenIntelliScanCommand = new DelegateCommand(async delegate(object x)
			{
				await OpenIntelliScanFile(x);
			}, (object x) => CanOpenIntelliscanCommand(x));
			SaveIntelliScanCommand = new DelegateCommand(delegate(object x)
			{
				// Enabled only while the pane is shown, nothing is busy and there are unsaved
				// changes.
				Save();
			}, (object x) => _intelliscanShown && !BusyState && DirtyState);
			SaveAsIntelliScanCommand = new DelegateCommand(SaveAsIntelliScanFile, (object x) => _intelliscanShown && !BusyState);
			// The menus' IntelliScan document commands run the four above; the main window takes
			// these bindings, as it takes the portfolio's.
			BindCommand(ViewCommands.NewIntelliScan, NewIntelliScanCommand);
			BindCommand(ViewCommands.OpenIntelliScan, OpenIntelliScanCommand);
			BindCommand(ViewCommands.SaveIntelliScan, SaveIntelliScanCommand);
			BindCommand(ViewCommands.SaveAsIntelliScan, SaveAsIntelliScanCommand);
			CloseIntelliScanCommand = new DelegateCommand(delegate(object x)
			{
				DockingHelper.CloseIntelliScanPane();
			}, (object x) => _intelliscanShown && !IsBusy);
			RemoveIntelliScanCommand = new DelegateCommand(delegate(object x)
			{
				DeleteIntelliScanFile();
			}, (object x) => CanDeleteIntelliscanFile());
			IntelliScanPropertiesCommand = new DelegateCommand(delegate(object x)
			{
				PropertiesView.ShowPropertiesDialog(_activeIntelliScan);
			}, (object x) => _intelliscanShown && !IsBusy);
			RolloverAllIntelliScanCommand = new DelegateCommand(RolloverAllIntelliScan, CanExecuteRolloverAllIntelliScan);
			// SetStartup needs the file to exist on disk. ClearStartup needs a recorded startup
			// file.
			SetStartupCommand = new DelegateCommand(SetStartup, (object x) => CanStartup);
			ClearStartupCommand = new DelegateCommand(ClearStartup, (object x) => HasStartup);
			// Any grid change through IntelliScanBuilder marks the collection dirty. Open and
			// clear detach this handler while they rebuild.
			IntelliScanBuilder.Changed += IntelliScanPersistenceManager_UIUpdated;
			IntelliScanRecentFilesViewModel.Instance.OnRecentFilesChanged += delegate
			{
				OnPropertyChangedEx(new string[2]
				{
					ResourceStrings.Lookup(98824),
					ResourceStrings.Lookup(98885)
				});
			};
			// Gives the first collection its numbered default name. IsDirty is then forced false
			// so a fresh collection starts clean.
			IncrementDefaultName();
			IsDirty = false;
		}

		/// <summary>
		/// Routes a routed command's Execute and CanExecute to the ICommand and passes the routed
		/// parameter through unchanged.
		/// </summary>
		private void BindCommand(RoutedCommand routedCommand, ICommand command)
		{
			AddCommandBinding(routedCommand, (s, e) => command.Execute(e.Parameter), (s, e) => e.CanExecute = command.CanExecute(e.Parameter));
		}

		/// <summary>
		/// After the user confirms, the pane is closed and the file goes to the recycle bin. The
		/// path is captured in a local before the pane closes, and that local is used for both the
		/// deletion and the recent-file removal.
		/// </summary>
		private void DeleteIntelliScanFile()
		{
			try
			{
				if (new MessageService().ConfirmYesNo(string.Concat(ResourceStrings.Lookup(3470), Name, ResourceStrings.Lookup(98539))))
				{
					string fileName = FileName;
					_saveIfDirty = false;
					DockingHelper.CloseIntelliScanPane();
					// With UICancelOption.ThrowException, cancelling the shell's own dialog
					// throws. That lands in the catch below as a non-critical error report.
					FileSystem.DeleteFile(fileName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
					IntelliScanRecentFilesViewModel.Instance.RemoveRecentFile(fileName);
				}
			}
			catch (Exception ex)
			{
				ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, ResourceStrings.Lookup(98679), false);
			}
			finally
			{
				_saveIfDirty = true;
			}
		}

		/// <summary>
		/// Deletion needs a collection that has been saved or opened and whose file still exists.
		/// </summary>
		private bool CanDeleteIntelliscanFile()
		{
			if (_intelliscanShown && HasBeenSaved && !IsBusy)
			{
				return File.Exists(FileName);
			}
			return false;
		}

		/// <summary>
		/// Needs the feature and an idle collection. The reopen marker is further limited to a
		/// named collection with unsaved changes.
		/// </summary>
		private bool CanOpenIntelliscanCommand(object parameter)
		{
			bool result = IntelliScanViewModel2.IsFeatureEnabled && !IsBusy;
			if (result && IsReopenParameter(parameter))
			{
				result &= CanResetChanges;
			}
			return result;
		}

		/// <summary>
		/// Only a string exactly equal to the looked-up marker counts. Any other type, or null,
		/// returns false.
		/// </summary>
		private bool IsReopenParameter(object parameter)
		{
			string item = parameter as string;
			if (item != null)
			{
				return string.Equals(item, ResourceStrings.Lookup(98718));
			}
			return false;
		}

		public IntelliScanViewModel ActiveIntelliScan {
			get {
				return _activeIntelliScan;
			}
			// Acts only when SetProperty reports a change. A null value cancels pending additions.
			// A previous value of null raises ActiveIntelliScanInitialized, which
			// AddSymbolToActiveIntelliScan listens for. Outside an open, the switch marks the
			// collection dirty.
			set {
				IntelliScanViewModel intelliScanViewModel = _activeIntelliScan;
				if (SetProperty(ref _activeIntelliScan, value, ResourceStrings.Lookup(98735)))
				{
					if (_activeIntelliScan == null)
					{
						CancelAddToIntelliScan();
					}
					else
					{
						_activeIntelliScan.IsActive = true;
					}
					if (intelliScanViewModel != null)
					{
						intelliScanViewModel.IsActive = false;
					}
					else
					{
						OnActiveIntelliScanInitialized();
					}
					if (!IsOpening)
					{
						IsDirty = true;
					}
				}
			}
		}

		public void NotifyUIOnLicenceChange()
		{
			OnPropertyChangedEx(new string[2]
			{
				ResourceStrings.Lookup(98770),
				ResourceStrings.Lookup(98789)
			});
		}

		/// <summary>
		/// The feature check runs once. Later reads return the cached value.
		/// </summary>
		public bool IsAllowed {
			get {
				if (!_isAllowed.HasValue)
				{
					_isAllowed = IntelliScanViewModel2.IsFeatureEnabled;
				}
				return _isAllowed.GetValueOrDefault();
			}
		}

		public bool IsMultiTabAllowed => IsAllowed && ApplicationContext.Instance.IsZalveFenPlus;

		public ICommand CloseIntelliScanCommand {
			get;
			private set;
		}

		public ICommand RemoveIntelliScanCommand {
			get;
			private set;
		}

		public ICommand RolloverAllIntelliScanCommand {
			get;
			private set;
		}

		public ICommand IntelliScanPropertiesCommand {
			get;
			private set;
		}

		public ICommand SetStartupCommand {
			get;
			private set;
		}

		public ICommand ClearStartupCommand {
			get;
			private set;
		}

		public ICommand NewIntelliScanCommand {
			get;
			private set;
		}

		public ICommand OpenIntelliScanCommand {
			get;
			private set;
		}

		public ICommand SaveIntelliScanCommand {
			get;
			private set;
		}

		public ICommand SaveAsIntelliScanCommand {
			get;
			private set;
		}

		/// <summary>
		/// Raises change notifications for the startup-related bindings in a single batch.
		/// </summary>
		private void NotifyOnStartupProperties()
		{
			OnPropertyChangedEx(new string[5]
			{
				ResourceStrings.Lookup(98824),
				ResourceStrings.Lookup(98843),
				ResourceStrings.Lookup(98864),
				ResourceStrings.Lookup(98885),
				ResourceStrings.Lookup(98914)
			});
		}

		/// <summary>
		/// Looks up a subscription collection by exact, case-sensitive name among the uploaded
		/// collections, then downloads and opens it by ID. Any exception is logged and shown in a
		/// message box.
		/// </summary>
		public async Task OpenSubscriptionIntelliScan(string subscriptionName)
		{
			try
			{
				IEnumerable<ValueTuple<int, string, string, DateTime, UserDataTypes>> uploaded = await _background.ExecuteFuncAsync(ResourceStrings.Lookup(204690), () => LinqHelper.EmptyIfNull(UploadDownloadHelpers.Instance.GetUploadedIntelliScanCollections()));
				// Turns each service tuple into a UserData: Item1 is the ID, Item2 the name, Item4
				// the modified time. Service types outside the three IntelliScan kinds map to
				// PersonalAnalysisFile.
				List<UserData> userDataList = uploaded?.Select(delegate(ValueTuple<int, string, string, DateTime, UserDataTypes> x)
				{
					UserData userData = new UserData();
					userData.ID = x.Item1;
					userData.Name = x.Item2;
					userData.LastModified = x.Item4;
					DataModel.UserDataType userDataType;
					switch (x.Item5)
					{
					case UserDataTypes.PersonalIntelliScanFile:
						userDataType = DataModel.UserDataType.PersonalIntelliScanFile;
						break;
					case UserDataTypes.FirmwideIntelliScanFile:
						userDataType = DataModel.UserDataType.FirmwideIntelliScanFile;
						break;
					case UserDataTypes.SubscriptionIntelliScanFile:
						userDataType = DataModel.UserDataType.SubscriptionIntelliScanFile;
						break;
					default:
						userDataType = DataModel.UserDataType.PersonalAnalysisFile;
						break;
					}
					userData.Type = userDataType;
					return userData;
				}).ToList() ?? new List<UserData>();
				UserData subscription = userDataList.FirstOrDefault((UserData x) => x.Type == DataModel.UserDataType.SubscriptionIntelliScanFile && string.Equals(x.Name, subscriptionName));
				await DownloadAndOpenIntelliScan(subscription.ID);
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.Lookup(205892));
				MessageBoxResult messageBoxResult = MessageBox.Show(string.Concat(ResourceStrings.Lookup(205971), ex.Message), ResourceStrings.Lookup(98513), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Records the current file in both the recent-files list and the application startup
		/// items. Bindings are refreshed before the startup items are saved.
		/// </summary>
		private void SetStartup(object parameter)
		{
			IntelliScanRecentFilesViewModel.Instance.SetStartupFile(FileName);
			// The startup choice is kept in the application startup items, which the recent-files
			// list reads. Save persists the choice immediately.
			ApplicationContext.Instance.StartupItems.OpenAtStartup(DocumentFileType.IntelliScan, FileName);
			NotifyOnStartupProperties();
			ApplicationContext.Instance.StartupItems.Save();
		}

		/// <summary>
		/// Passing null to both stores removes the IntelliScan startup choice.
		/// </summary>
		private void ClearStartup(object parameter)
		{
			IntelliScanRecentFilesViewModel.Instance.SetStartupFile(null);
			ApplicationContext.Instance.StartupItems.OpenAtStartup(DocumentFileType.IntelliScan, null);
			NotifyOnStartupProperties();
			ApplicationContext.Instance.StartupItems.Save();
		}

		/// <summary>
		/// Path.GetFileNameWithoutExtension returns null for a null path, so HasStartup is false
		/// when no startup file is recorded.
		/// </summary>
		private string StartupFileName => Path.GetFileNameWithoutExtension(IntelliScanRecentFilesViewModel.Instance.StartupFile);

		private bool HasStartup => StartupFileName != null;

		/// <summary>
		/// A default path that has never been saved does not exist, so that collection cannot be
		/// made the startup file.
		/// </summary>
		private bool CanStartup => File.Exists(FileName);

		public bool IsStartup => IntelliScanRecentFilesViewModel.Instance.IsStartupFile(FileName);

		/// <summary>
		/// Shows the collection name when it can be set as startup, and a fixed text otherwise.
		/// </summary>
		public string SetStartupText => CanStartup ? string.Concat(ResourceStrings.Lookup(98994), Name, ResourceStrings.Lookup(99005)) : ResourceStrings.Lookup(98947);

		public string ClearStartupText => HasStartup ? string.Concat(ResourceStrings.Lookup(99105), StartupFileName, ResourceStrings.Lookup(99005)) : ResourceStrings.Lookup(99054);

		/// <summary>
		/// Runs on the UI dispatcher at Background priority. The tab list and each tab's symbols
		/// are copied first, so changes made during rollover do not disturb the loops. Tabs with no
		/// symbols are skipped, and the log is flushed at the end.
		/// </summary>
		private void RolloverAllIntelliScan(object parameter)
		{
			DispatcherHelper.InvokeOnUi(delegate
			{
				List<IntelliScanViewModel> source = IntelliScans.ToList();
				foreach (IntelliScanViewModel item in source)
				{
					List<ViewSymbol> list = item.IntelliScanModel.Symbols.ToList();
					if (LinqHelper.IsAny(list))
					{
						item.RolloverSymbols(list);
					}
				}
				Log.Flush();
			}, DispatcherPriority.Background);
		}

		/// <summary>
		/// Enabled when at least one tab has a symbol that SelectCurrentSymbols returns.
		/// </summary>
		private bool CanExecuteRolloverAllIntelliScan(object arg)
		{
			return _intelliscanShown && !IsBusy && LinqHelper.IsAny(IntelliScans, HasRollovers);

			bool HasRollovers(IntelliScanViewModel model)
			{
				return LinqHelper.IsAny(MarketSymbolExtensions.SelectCurrentSymbols(model.IntelliScanModel.Symbols));
			}
		}

		public bool StartupIntelliscanOpening
		{
			get;
			set;
		}

		/// <summary>
		/// Dirty changes alter the title, so the dependent notifications are raised and idle work
		/// is scheduled.
		/// </summary>
		protected override void OnIsDirtyChanged()
		{
			base.OnIsDirtyChanged();
			OnPropertyChangedEx(new string[2]
			{
				ResourceStrings.Lookup(96152),
				ResourceStrings.Lookup(99120)
			});
			DispatcherHelper.ScheduleIdleWork();
		}

		public string FileName {
			get {
				// The getter builds and caches the default path once. A later rename does not
				// change the path until FileName is set again or SaveAndClear nulls it.
				return _fileName ?? (_fileName = GetDefaultFileName());
			}
			private set {
				SetProperty(ref _fileName, value, ResourceStrings.Lookup(99151));
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			// Every assignment, the default one included, clears _isDefaultName.
			// IncrementDefaultName therefore sets the flag after assigning the name.
			private set
			{
				_isDefaultName = false;
				SetPropertyWithDependents(ref _name, value, ResourceStrings.Lookup(99168), ResourceStrings.Lookup(96152), ResourceStrings.Lookup(98885), ResourceStrings.Lookup(99120));
			}
		}

		/// <summary>
		/// A non-null Name takes the first branch of FormatTitle. A null name falls through to the
		/// default title.
		/// </summary>
		public string Title => FormatTitle(Name, null);

		/// <summary>
		/// Rejects empty input, and also rejects input while the active tab is busy. When markets
		/// or symbols are present, at least one licensed ViewSymbol must be reachable under them.
		/// For example, a single unlicensed market yields no symbols, so the result is false. Input
		/// containing no markets or symbols passes.
		/// </summary>
		public bool CanAnythingToAddToIntelliscan(IEnumerable<ITreeNode> symbolsToAdd)
		{
			bool canAdd = LinqHelper.IsAny(symbolsToAdd) && (ActiveIntelliScan == null || !ActiveIntelliScan.IsBusy);
			if (canAdd)
			{
				IEnumerable<ITreeNode> nodes = from item in symbolsToAdd
				where item is ViewMarket || item is ViewSymbol
				select item;
				canAdd = (LinqHelper.IsNone(nodes) || LinqHelper.IsAny(GetViewSymbols(nodes)));
			}
			return canAdd;
		}

		/// <summary>
		/// Null or hidden symbols are ignored. With no active tab, a local handler is subscribed
		/// around the synchronous AddNewIntelliScan command. The first tab becoming active raises
		/// ActiveIntelliScanInitialized, which runs the handler, and the handler is removed right
		/// afterwards.
		/// </summary>
		public void AddSymbolToActiveIntelliScan(ViewSymbol symbol)
		{
			if (symbol == null || !ViewMarket.IsSymbolVisible(symbol))
			{
				return;
			}
			CancellationToken cancellationToken = GetCancellationToken();
			if (_activeIntelliScan == null)
			{
				ActiveIntelliScanInitialized += AddSymbolOnInitialized;
				ViewCommands.AddNewIntelliScan.Execute(null, Application.Current.MainWindow);
				ActiveIntelliScanInitialized -= AddSymbolOnInitialized;
			}
			else
			{
				AddSymbolOnInitialized(this, EventArgs.Empty);
			}

			// Shows the pane before adding so the symbol lands in a visible tab.
			void AddSymbolOnInitialized(object sender, EventArgs e)
			{
				ShowIntelliScanPanel();
				_activeIntelliScan.AddSymbol(symbol);
			}
		}

		/// <summary>
		/// Gets a fresh cancellation and shows the pane if it is hidden before running the shared
		/// add path.
		/// </summary>
		[Feature("Execute")]
		internal async Task AddToIntelliScan(IEnumerable<ITreeNode> itemsToAdd)
		{
			ResetCancellation();
			if (!_intelliscanShown)
			{
				ShowIntelliScanPanel();
			}

			await AddToIntelliScanDirect(itemsToAdd);
		}

		/// <summary>
		/// Skips the early pane show. AddToIntelliScanDirect still shows the pane once a target tab
		/// exists.
		/// </summary>
		[Feature("Execute")]
		internal async Task AddToIntelliScanSectorFlow(IEnumerable<ITreeNode> itemsToAdd)
		{
			ResetCancellation();
			await AddToIntelliScanDirect(itemsToAdd);
		}

		/// <summary>
		/// Creates a tab through AddNewIntelliScan when none is active, and stops if none appears.
		/// The collection and the target tab are marked busy during the add. Dispatcher.Yield gives
		/// the dispatcher a turn after the pane is shown, before symbols are gathered.
		/// </summary>
		private async Task AddToIntelliScanDirect(IEnumerable<ITreeNode> itemsToAdd)
		{
			if (itemsToAdd == null)
			{
				return;
			}
			if (_activeIntelliScan == null)
			{
				ViewCommands.AddNewIntelliScan.Execute(null, Application.Current.MainWindow);
			}
			if (_activeIntelliScan == null)
			{
				return;
			}
			IntelliScanViewModel local = _activeIntelliScan;
			IsBusy = true;
			local.IsBusy = true;
			try
			{
				ShowIntelliScanPanel();
				await Dispatcher.Yield();
				IEnumerable<ViewSymbol> source2 = GetViewSymbols(itemsToAdd);
				// Symbols that pass WhereAssigned and are visible are added. The rest of the
				// licensed symbols are reported through ShowSymbolsMessage.
				List<ViewSymbol> source3 = LinqHelper.WhereAssigned(source2).Where((ViewSymbol s) => ViewMarket.IsSymbolVisible(s)).ToList();
				new MessageService().ShowSymbolsMessage(source2.Except(source3));
				await _activeIntelliScan?.AddSymbolsAsync(source3, false);
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void ClearBusy()
		{
			IsBusy = false;
		}

		/// <summary>
		/// Cancels running work, clears the busy flag and forces a command requery so buttons
		/// re-enable. It then resets the cancellation for the next operation.
		/// </summary>
		public void CancelAddToIntelliScan()
		{
			CancelOperations();
			ClearBusy();
			CommandManager.InvalidateRequerySuggested();
			ResetCancellation();
		}

		/// <summary>
		/// A null name opens the file dialog, and an invalid dialog result returns without any
		/// message. Any exception is logged and shown with its base exception's message.
		/// </summary>
		[Feature("Execute")]
		public async Task Open(string fileName = null)
		{
			try
			{
				string fileToOpen = fileName;
				if (fileToOpen == null)
				{
					FileDialogResult fileDialogResult = IntelliScanCollectionFileService.ShowFileOpenDialog();
					if (!fileDialogResult.IsValid)
					{
						return;
					}
					string fileName2 = fileDialogResult.FileName;
					fileToOpen = fileName2;
				}
				await OpenFileDirect(fileToOpen);
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex);
				new MessageService().ShowError(string.Concat(ResourceStrings.Lookup(205002), ex.GetBaseException().Message));
			}
		}

		/// <summary>
		/// The pane is closed first. A new empty tab is added, and the pane shown, only when the
		/// collection holds no tabs afterwards.
		/// </summary>
		[Feature("Execute")]
		internal void New()
		{
			DockingHelper.CloseIntelliScanPane();
			if (LinqHelper.IsNone(Instance.IntelliScans))
			{
				ApplicationServices.Instance.MainView.Tabs.AddIntelliScansFromSymbols(Enumerable.Empty<ViewSymbol>());
				ShowIntelliScanPanel();
			}
		}

		/// <summary>
		/// Access denied on the target path shows a warning and falls back to SaveAs so another
		/// location can be chosen.
		/// </summary>
		[Feature("Execute")]
		public void Save()
		{
			try
			{
				SaveDirect();
			}
			catch (UnauthorizedAccessException ex)
			{
				new MessageService().ShowWarning(ResourceStrings.Lookup(99177));
				Trace.TraceWarning(ResourceStrings.Lookup(99268), ex);
				SaveAs();
			}
		}

		/// <summary>
		/// A valid dialog result sets FileName before Name, since Name is derived from it. Setting
		/// Name clears _isDefaultName, so later Save calls write directly. Startup bindings refresh
		/// whether or not a file was chosen.
		/// </summary>
		[Feature("Execute")]
		public void SaveAs()
		{
			try
			{
				FileDialogResult fileDialogResult = IntelliScanCollectionFileService.ShowFileSaveDialog(Name);
				if (fileDialogResult.IsValid)
				{
					FileName = fileDialogResult.FileName;
					Name = Path.GetFileNameWithoutExtension(FileName);
					SaveIntelliScanCollection();
				}
				NotifyOnStartupProperties();
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex);
				new MessageService().ShowError(string.Concat(ResourceStrings.Lookup(99315), ex.GetBaseException().Message));
			}
		}

		public void CancelIntelliScanOpen()
		{
			CancelOperations();
		}

		/// <summary>
		/// Unsaved changes must be saved first: answering No aborts, and a save that leaves the
		/// collection dirty also aborts. The saved file's text is sent along with the grids, so the
		/// upload matches what is on disk.
		/// </summary>
		internal async Task UploadIntelliScansAsync(UserDataTypes dataType = UserDataTypes.PersonalIntelliScanFile)
		{
			if (IsDirty)
			{
				if (MessageBox.Show(ResourceStrings.Lookup(206054), ResourceStrings.Lookup(206252), MessageBoxButton.YesNo) == MessageBoxResult.No)
				{
					return;
				}
				Save();
				if (IsDirty)
				{
					return;
				}
			}
			try
			{
				using (new WaitCursor())
				{
					string emptyCollectionMessageSubjectText;
					switch (dataType)
					{
					case UserDataTypes.FirmwideIntelliScanFile:
						emptyCollectionMessageSubjectText = ResourceStrings.Lookup(206295);
						break;
					case UserDataTypes.SubscriptionIntelliScanFile:
						emptyCollectionMessageSubjectText = ResourceStrings.Lookup(98331);
						break;
					default:
						emptyCollectionMessageSubjectText = ResourceStrings.Lookup(206316);
						break;
					}
					if (ValueHelper.In(dataType, UserDataTypes.FirmwideIntelliScanFile, UserDataTypes.SubscriptionIntelliScanFile))
					{
						IEnumerable<ValueTuple<int, string, string, DateTime, UserDataTypes>> uploadedCollections = await _background.ExecuteFuncAsync(ResourceStrings.Lookup(206337), () => LinqHelper.EmptyIfNull(UploadDownloadHelpers.Instance.GetUploadedIntelliScanCollections()));
						ValueTuple<int, string, string, DateTime, UserDataTypes> existing = uploadedCollections.FirstOrDefault((ValueTuple<int, string, string, DateTime, UserDataTypes> x) => x.Item5 == dataType && string.Equals(x.Item2, Name));
						// FirstOrDefault yields an all-default tuple when nothing matches, so any
						// non-default field means an upload of the same type and name exists. The
						// user must then confirm replacing it; its stored time is treated as UTC
						// and shown in local time.
						if (existing.Item1 != 0 || existing.Item2 != null || existing.Item3 != null || existing.Item4 != default(DateTime) || existing.Item5 != UserDataTypes.None)
						{
							if (!new MessageService().ConfirmYesNo(string.Format(ResourceStrings.Lookup(206400), existing.Item2, existing.Item3, DateTime.SpecifyKind(existing.Item4, DateTimeKind.Utc).ToLocalTime())))
							{
								return;
							}
						}
					}
					foreach (IntelliScanViewModel intelliScan in IntelliScans)
					{
						// Copies each tab's grid filters, with field names passed through
						// FormatParsedKey, and its form filter into the grid's RecordFilter so the
						// uploaded grids carry the current filtering.
						if (intelliScan.IntelliScanModel.View is IntelliScanGrid grid)
						{
							GridFilterData dataToSerialize = new GridFilterData();
							IEnumerable<GridFilterItem> alt = from x in (IEnumerable<GridFilterItem>)intelliScan.RecordFilter.GridFilters
							select new GridFilterItem(IndicatorHelpers.FormatParsedKey(x.FieldName), x.Operator, x.Operand);
							GridFilterData.SetupFilter(dataToSerialize, alt, intelliScan.FormFilter, intelliScan.UseFormFilter);
							grid.RecordFilter = dataToSerialize;
						}
					}
					List<IntelliScanGrid> scans = IntelliScanManager.Instance.Current.Scans;
					string sourceFileToUpload = File.ReadAllText(FileName);
					// ExecuteActionAsync returns true on success, which selects the confirmation
					// message. False selects the error message.
					if (await _background.ExecuteActionAsync(ResourceStrings.Lookup(206612), delegate
					{
						UploadDownloadHelpers.Instance.UploadIntelliScanCollection(Name, scans, GetIndicator, dataType, sourceFileToUpload, !ApplicationContext.Instance.LegacyIntellisScanFilters);
					}, null, ResourceStrings.Lookup(206667)))
					{
						new MessageService().ShowMessage(string.Concat(new string[5]
						{
							ResourceStrings.Lookup(206726),
							Name,
							ResourceStrings.Lookup(206751),
							emptyCollectionMessageSubjectText,
							ResourceStrings.Lookup(93664)
						}));
					}
					else
					{
						new MessageService().ShowError(string.Concat(ResourceStrings.Lookup(206800), Name, ResourceStrings.Lookup(206825)));
					}
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.Lookup(206904));
				new MessageService().ShowError(ResourceStrings.Lookup(206959));
			}
		}

		/// <summary>
		/// Shows the invoker's fault message. The user's Yes/No answer is handed to
		/// CompleteFaultWait as the cancel flag.
		/// </summary>
		private void HandleOnFaulted(Exception exception)
		{
			string message = ResilientInvoker.GetFaultMessage(exception);
			bool cancel = new MessageService().ShowErrorYesNo(string.Concat(message, ResourceStrings.Lookup(99376)));
			_background.CompleteFaultWait(cancel);
		}

		/// <summary>
		/// Uploads a file chosen by URI. Opening it through IntelliScanManager replaces the
		/// manager's current document. The outcome maps as follows: a missing file gives NoFile, a
		/// false upload result gives CommunicationError, and any exception gives OtheError.
		/// </summary>
		public async Task<UploadResult> UploadIntelliScanToTODSDirect(Uri location, DataModel.UserDataType userDataType)
		{
			try
			{
				string filename = location.LocalPath;
				if (!File.Exists(filename))
				{
					return UploadResult.NoFile;
				}
				IntelliScanManager.Instance.Open(filename, false);
				IEnumerable<TreeViewIndicator> allIndicators = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators;
				RemoveObsoleteIndicators(IntelliScanManager.Instance.Current, allIndicators);
				string name = Path.GetFileNameWithoutExtension(filename);
				string sourceFileToUpload = File.ReadAllText(filename);
				List<IntelliScanGrid> scans = IntelliScanManager.Instance.Current.Scans;
				bool useFormFilters = !ApplicationContext.Instance.LegacyIntellisScanFilters;
				UserDataTypes todsUserDataType;
				// Types outside the three IntelliScan kinds are uploaded as personal files.
				switch (userDataType)
				{
				case DataModel.UserDataType.PersonalIntelliScanFile:
					todsUserDataType = UserDataTypes.PersonalIntelliScanFile;
					break;
				case DataModel.UserDataType.FirmwideIntelliScanFile:
					todsUserDataType = UserDataTypes.FirmwideIntelliScanFile;
					break;
				case DataModel.UserDataType.SubscriptionIntelliScanFile:
					todsUserDataType = UserDataTypes.SubscriptionIntelliScanFile;
					break;
				default:
					todsUserDataType = UserDataTypes.PersonalIntelliScanFile;
					break;
				}
				return await _background.ExecuteActionAsync(ResourceStrings.Lookup(207101), delegate
				{
					UploadDownloadHelpers.Instance.UploadIntelliScanCollection(name, scans, GetIndicator, todsUserDataType, sourceFileToUpload, useFormFilters);
				}, null, ResourceStrings.Lookup(207156)) ? UploadResult.Success : UploadResult.CommunicationError;
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.Lookup(207215));
				return UploadResult.OtheError;
			}
		}

		public async Task<string> DownloadIntelliScan(int userDataItemId)
		{
			return await _background.ExecuteFuncAsync(ResourceStrings.Lookup(204947), () => UploadDownloadHelpers.Instance.DownloadIntelliScanCollection(userDataItemId));
		}

		/// <summary>
		/// Downloads the wrapper XML and requires non-empty content, throwing otherwise. If a file
		/// with the downloaded name in the default folder already holds identical text, that file
		/// is opened directly. Otherwise the user picks where to write the content, and cancelling
		/// the dialog stops without opening anything.
		/// </summary>
		public async Task DownloadAndOpenIntelliScan(int userDataItemId)
		{
			if (!UploadDownloadHelpers.IsServiceAvailable())
			{
				MessageBox.Show(ResourceStrings.Lookup(204875));
				return;
			}
			string content = await DownloadIntelliScan(userDataItemId);
			using (StringReader stringReader = new StringReader(content))
			{
				using (XmlReader reader = XmlReader.Create(stringReader))
				{
					IntelliscanData data = new XmlSerializer(typeof(IntelliscanData)).Deserialize(reader) as IntelliscanData;
					if (string.IsNullOrEmpty(data?.Content))
					{
						throw new Exception(ResourceStrings.Lookup(204906));
					}
					string desiredFilename = Path.Combine(DataMgr.Paths.IntelliscansDefaultDirectory, data.Name + DataMgr.Paths.IntelliScanExtension);
					if (!(File.Exists(desiredFilename) && string.Equals(File.ReadAllText(desiredFilename), data.Content)))
					{
						DataModel.IntelliScan intelliScan = XmlHelper.Deserialize<DataModel.IntelliScan>(data.Content);
						FileDialogResult fileDialogResult = IntelliScanCollectionFileService.ShowFileSaveDialog(data.Name);
						if (!fileDialogResult.IsValid)
						{
							return;
						}
						File.WriteAllText(fileDialogResult.FileName, data.Content);
						desiredFilename = fileDialogResult.FileName;
					}
					await Open(desiredFilename);
				}
			}
		}

		/// <summary>
		/// Resolves the indicator by abbreviation through the indicator tree. It ignores the
		/// indicators argument and returns null when the tree has no match.
		/// </summary>
		private DataModel.Indicator GetIndicator(IEnumerable<DataModel.Indicator> indicators, string abbreviation)
		{
			return IndicatorHelpers.GetTreeIndicator(abbreviation)?.Indicator;
		}

		/// <summary>
		/// The dialog opens only after unsaved changes are settled.
		/// </summary>
		internal void ShowMobileIntelliScanDialog()
		{
			if (ConfirmSaveChanges())
			{
				NetworkControlDialogHelper.ShowAppDialog(new MobileIntelliScanDialog().RemoveButtons(WindowSystemButtonsConfiguration.Standard));
			}
		}

		private void IntelliScanPersistenceManager_UIUpdated(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		/// <summary>
		/// Raised only when ActiveIntelliScan changes from null to a tab.
		/// </summary>
		private event EventHandler ActiveIntelliScanInitialized;

		/// <summary>
		/// Settles unsaved changes, then empties the collection and gives it the next default name
		/// and a default path. The Changed handler is detached while tabs are cleared so the reset
		/// does not mark it dirty. The finally block hides the shown flag and reattaches the
		/// handler.
		/// </summary>
		public bool SaveAndClear()
		{
			if (!ConfirmSaveChanges())
			{
				return false;
			}
			IntelliScanBuilder.Changed -= IntelliScanPersistenceManager_UIUpdated;
			try
			{
				ActiveIntelliScan = null;
				IntelliScans.Clear();
				_fileName = null;
				IncrementDefaultName();
				IsDirty = false;
				return true;
			}
			finally
			{
				_intelliscanShown = false;
				IntelliScanBuilder.Changed += IntelliScanPersistenceManager_UIUpdated;
			}
		}

		private void ShowIntelliScanPanel()
		{
			_appServices.ShowIntelliscanPanel();
			_intelliscanShown = true;
		}

		/// <summary>
		/// Runs before a portfolio's views open: IntelliScan tabs found among the portfolio's open
		/// views go back to this collection (they are never portfolio views), and the IntelliScan
		/// pane is shown again when it was shown and holds tabs.
		/// </summary>
		internal void RestoreViews(PortfolioViewModel portfolio)
		{
			foreach (IntelliScanViewModel scan in portfolio.OpenViews.OfType<IntelliScanViewModel>().ToList())
			{
				portfolio.OpenViews.Remove(scan);
				if (!IntelliScans.Contains(scan))
				{
					IntelliScans.Add(scan);
				}
			}
			if (_intelliscanShown && LinqHelper.IsAny(IntelliScans))
			{
				ShowIntelliScanPanel();
			}
		}

		/// <summary>
		/// Walks the nodes and all their child collections, and keeps ViewSymbols whose market's
		/// license code is licensed. The query is lazy, so it runs again each time it is
		/// enumerated.
		/// </summary>
		public IEnumerable<ViewSymbol> GetViewSymbols(IEnumerable<ITreeNode> nodes)
		{
			return from vs in LinqHelper.Traverse(nodes, CollectionHelper.GetChildCollectionByType).OfType<ViewSymbol>()
			where CategoryHelper.IsLicensed(vs.Market.LicenseCode)
			select vs;
		}

		/// <summary>
		/// Shows a single fixed warning when any scan was marked invalid, whatever their number.
		/// </summary>
		private void WarnUnpermissionedScans(DataModel.IntelliScan intelliScan)
		{
			if (LinqHelper.IsNone(intelliScan.InvalidScans))
			{
				return;
			}
			StringBuilder stringBuilder = new StringBuilder(ResourceStrings.Lookup(99425));
			new MessageService().ShowWarning(stringBuilder.ToString());
		}

		/// <summary>
		/// Lists the invalid symbols in a warning, then removes them from their grids and clears
		/// each invalid list. It returns true in that case so the opened collection starts dirty.
		/// Tab names are printed only when more than one tab has invalid symbols.
		/// </summary>
		private static bool ReportMissingSymbols(DataModel.IntelliScan intelliScan, Dictionary<long, ViewMarket> allMarkets)
		{
			int missingCount = intelliScan.Scans.SelectMany((IntelliScanGrid s) => s.InvalidSymbols).Count();
			if (missingCount == 0)
			{
				return false;
			}
			List<IntelliScanGrid> tabList = intelliScan.Scans.Where((IntelliScanGrid x) => LinqHelper.IsAny(x.InvalidSymbols)).ToList();
			int tabsToPrintCount = tabList.Count;
			bool printTabsInfo = tabsToPrintCount > 1;
			StringBuilder msg = new StringBuilder().AppendLine(ResourceStrings.Lookup(99550)).AppendLine();
			int symbolsPrinted = 0;
			int maxSymbols = 15;
			foreach (IntelliScanGrid item in tabList)
			{
				// symbolsPrinted rises before the check against 15, so listing stops after the
				// 16th symbol. For example, 20 missing symbols print 16 lines and then a remainder
				// line showing 4.
				if (!PrintTab(item))
				{
					msg.AppendLine();
					msg.AppendLine(string.Format(ResourceStrings.Lookup(99730), missingCount - symbolsPrinted));
					break;
				}
			}
			new MessageService().ShowWarning(msg.ToString());
			foreach (IntelliScanGrid grid in intelliScan.Scans)
			{
				foreach (Symbol symbol in grid.InvalidSymbols)
				{
					grid.RemoveSymbol(symbol);
				}
				grid.InvalidSymbols.Clear();
			}
			return true;

			bool PrintTab(IntelliScanGrid tab)
			{
				if (printTabsInfo)
				{
					msg.Append(string.Concat(tab.Name, ResourceStrings.Lookup(100154)));
				}
				tabsToPrintCount--;
				foreach (Symbol symbol in tab.InvalidSymbols)
				{
					// Uses the complex market's name when the market ID is known and has one.
					// Otherwise only the symbol name is printed.
					string marketName = "";
					if (allMarkets.ContainsKey(symbol.MarketId))
					{
						ComplexMarket complexMarket = allMarkets[symbol.MarketId].ComplexMarket;
						if (complexMarket != null)
						{
							marketName = complexMarket.MarketName;
						}
					}
					if (string.IsNullOrEmpty(marketName))
					{
						msg.AppendLine(string.Concat(ResourceStrings.Lookup(100157), symbol.Name));
					}
					else
					{
						msg.AppendLine(string.Concat(ResourceStrings.Lookup(100166), marketName, ResourceStrings.Lookup(6633), symbol.Name));
					}
					symbolsPrinted++;
					if (symbolsPrinted > maxSymbols)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Lists up to 15 unlicensed market names and a count of the rest. With a valid
		/// StockClubMarkets subscription and any StockClub license path among them, the text goes
		/// out as a renewal message, with due-pack and end-date lines when they apply. Otherwise it
		/// is a plain warning.
		/// </summary>
		private static void ReportExpiredMarkets(DataModel.IntelliScan intelliScan)
		{
			IEnumerable<ComplexMarket> source = intelliScan.Scans.SelectMany((IntelliScanGrid s) => s.UnlicensedMarkets);
			if (LinqHelper.IsNone(source))
			{
				return;
			}
			IEnumerable<string> source2 = source.Select((ComplexMarket cm) => cm.MarketName);
			StringBuilder stringBuilder = new StringBuilder(ResourceStrings.Lookup(99763));
			IEnumerable<string> firstNames = source2.Take(15);
			stringBuilder.AppendLine();
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(string.Join(ResourceStrings.Lookup(74646), firstNames));
			IEnumerable<string> source3 = source2.Skip(15);
			if (source3.Any())
			{
				stringBuilder.AppendFormat(string.Format(ResourceStrings.Lookup(99917), source3.Count()));
			}
			if (StockClubMarkets.HasValidSubscription() && source.Any((ComplexMarket m) => StockClubMarkets.IsStockClubPath(m.LicenseCode)))
			{
				stringBuilder.Append(ResourceStrings.Lookup(99944));
				if (StockClubMarkets.IsLatestPackDue())
				{
					stringBuilder.Append(ResourceStrings.Lookup(100011));
					DateTime? endDate = StockClubMarkets.EndOfPeriod;
					if (endDate.HasValue)
					{
						DateTime value = endDate.GetValueOrDefault();
						stringBuilder.Append(string.Concat(ResourceStrings.Lookup(100046), value.ToShortDateString()));
					}
				}
				new MessageService().ShowRenewalMessage(stringBuilder.ToString());
			}
			else
			{
				new MessageService().ShowWarning(stringBuilder.ToString());
			}
		}

		/// <summary>
		/// With a name and no file name, the title uses Name plus the dirty marker. A null _name
		/// gives the default title. Any other call formats fileName instead.
		/// </summary>
		private string FormatTitle(string name, string fileName)
		{
			if (name != null && fileName == null)
			{
				return string.Format(UiStrings.IntelliScanCollectionTitleFormat, Name, DirtyState ? ResourceStrings.Lookup(5737) : "");
			}
			if (_name == null)
			{
				return GetDefaultTitle();
			}
			return string.Format(UiStrings.IntelliScanCollectionTitleFormat, fileName, DirtyState ? ResourceStrings.Lookup(5737) : "");
		}

		private string GetDefaultFileName()
		{
			// For a name N, this gives the Personal folder path with N as the file name and the
			// IntelliScan file extension.
			return Path.ChangeExtension(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Name), UiStrings.IntelliScanFileExtension);
		}

		/// <summary>
		/// For example, with _count at 0 this stores 1 and names the collection with 1. The flag is
		/// set after Name because the setter clears it. The collection is also marked as never
		/// saved.
		/// </summary>
		private void IncrementDefaultName()
		{
			string defaultIntelliScanCollectionNameFormat = UiStrings.DefaultIntelliScanCollectionNameFormat;
			int count = _count + 1;
			_count = count;
			Name = string.Format(defaultIntelliScanCollectionNameFormat, count);
			_isDefaultName = true;
			HasBeenSaved = false;
			OnPropertyChanged(ResourceStrings.Lookup(99120));
		}

		private string GetDefaultTitle()
		{
			return UiStrings.DefaultIntelliScanCollectionTitle;
		}

		private void OnActiveIntelliScanInitialized()
		{
			EventHandler eventHandler = ActiveIntelliScanInitialized;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called by each tab view model once it loads. It releases one count of the wait in
		/// OpenIntelliScanCollection.
		/// </summary>
		internal void IntelliScanViewModelLoaded()
		{
			_openingViewModels.Signal();
		}

		/// <summary>
		/// IsOpening keeps tab activation from marking the collection dirty. The waiting list is
		/// sized to the scan count before the grids are built. The ending dirty state reflects only
		/// whether missing symbols were removed.
		/// </summary>
		private async Task OpenIntelliScanCollection(DataModel.IntelliScan panel)
		{
			Trace.WriteLine(string.Format(ResourceStrings.Lookup(205462), panel.ScanCount, Name));
			using (new WaitCursor())
			{
				IsBusy = true;
				IsOpening = true;
				bool isDirty = false;
				_openingViewModels.Reset(panel.ScanCount);
				IntelliScanBuilder.Changed -= IntelliScanPersistenceManager_UIUpdated;
				MainView mainView = (MainView)Application.Current.MainWindow;
				if (mainView != null)
				{
					bool activated = mainView.RightContentPane.Activate();
				}
				try
				{
					try
					{
						// ToDictionary throws if two markets share a MarketId. The inner catch
						// then logs and reports the error, and the finally block still restores
						// state.
						Dictionary<long, ViewMarket> dictionary = MarketCollectionViewModel.Instance.AllViewMarkets.ToDictionary((ViewMarket x) => x.MarketId);
						IntelliScanBuilder.BuildGrids(panel, dictionary);
						_intelliscanShown = true;
						WarnUnpermissionedScans(panel);
						isDirty = ReportMissingSymbols(panel, dictionary);
						ReportExpiredMarkets(panel);
						if (panel.HasLegacyFilters)
						{
							new MessageService().ShowWarning(ResourceStrings.Lookup(205567));
						}
						// Waits for all tab view models to signal, up to 60 seconds.
						await _openingViewModels.WaitAsync(TimeSpan.FromSeconds(60d));
					}
					catch (Exception ex)
					{
						ErrorLogger.Log(ex, ResourceStrings.Lookup(205707));
						ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, ResourceStrings.Lookup(205758), false);
					}
				}
				finally
				{
					_openingViewModels.Clear();
					IsBusy = false;
					IsOpening = false;
					IsDirty = isDirty;
					IntelliScanBuilder.Changed += IntelliScanPersistenceManager_UIUpdated;
					Trace.WriteLine(string.Format(ResourceStrings.Lookup(205791), panel.ScanCount, Name));
				}
			}
		}

		/// <summary>
		/// A null parameter goes through the file dialog. Anything else is opened by its string
		/// form, which may be the reopen marker.
		/// </summary>
		private async Task OpenIntelliScanFile(object parameter)
		{
			if (!IntelliScanViewModel2.IsFeatureEnabled)
			{
				return;
			}
			if (parameter == null)
			{
				await Open();
				return;
			}
			try
			{
				await OpenFileDirect(parameter.ToString());
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex);
				new MessageService().ShowError(string.Concat(ResourceStrings.Lookup(205002), ex.GetBaseException().Message));
			}
		}

		public bool IsOpening {
			get;
			private set;
		}

		public bool SkipHandleColumnSizeChanges {
			get;
			set;
		}

		public bool ContextMenuIsOpen {
			get;
			internal set;
		}

		/// <summary>
		/// Reverting makes sense only for a named collection with unsaved changes.
		/// </summary>
		public bool CanResetChanges => IsDirty && !_isDefaultName;

		public bool HasBeenSaved {
			get;
			private set;
		}

		/// <summary>
		/// Ignored while busy, and fails with a message if markets are not ready within 60 seconds.
		/// The reopen marker reloads the current file after the user confirms that changes will be
		/// lost; DirtyState is cleared so nothing asks to save. For other files, CanOpenFile
		/// decides, and a null decision falls back to ConfirmSaveChanges.
		/// </summary>
		private async Task OpenFileDirect(string fileToOpen)
		{
			if (IsBusy)
			{
				return;
			}
			if (!await MarketCollectionViewModel.Instance.WaitForMarketsAsync(TimeSpan.FromSeconds(60d)))
			{
				new MessageService().ShowError(ResourceStrings.Lookup(205063));
				return;
			}
			Trace.WriteLine(string.Concat(ResourceStrings.Lookup(205299), fileToOpen));
			bool canOpen = false;
			if (IsReopenParameter(fileToOpen))
			{
				if (CanResetChanges)
				{
					canOpen = new MessageService().ConfirmYesNo(string.Concat(ResourceStrings.Lookup(205334), _name, ResourceStrings.Lookup(205411)));
				}
				if (canOpen)
				{
					DirtyState = false;
					fileToOpen = _fileName;
				}
			}
			else
			{
				bool? decision = IntelliScanCollectionFileService.CanOpenFile(fileToOpen, _fileName, _name, DirtyState);
				canOpen = (decision.HasValue ? decision.GetValueOrDefault() : ConfirmSaveChanges());
			}
			if (!canOpen)
			{
				return;
			}
			using (new WaitCursor())
			{
				IntelliScanManager.Instance.Open(fileToOpen, false);
			}
			// A load that leaves no current document ends the open quietly.
			DataModel.IntelliScan intelliScan = IntelliScanManager.Instance.Current;
			if (intelliScan == null)
			{
				return;
			}
			IEnumerable<TreeViewIndicator> allIndicators = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators;
			RemoveObsoleteIndicators(intelliScan, allIndicators);
			DockingHelper.CloseIntelliScanPane();
			// FileName is set before Name because Name is taken from the path. HasBeenSaved is set
			// only after the grids are built.
			FileName = fileToOpen;
			Name = Path.GetFileNameWithoutExtension(FileName);
			await OpenIntelliScanCollection(intelliScan);
			IntelliScanRecentFilesViewModel.Instance.AddRecentFile(FileName);
			HasBeenSaved = true;
		}

		/// <summary>
		/// Pairs every grid indicator with its grid, and keeps pairs whose indicator has no
		/// available match on both Id and parameters. For example, an indicator with Id 5 and
		/// parameters that differ from the available Id 5 is removed. The pairs are listed before
		/// any removal so grids are not changed during the query.
		/// </summary>
		private void RemoveObsoleteIndicators(DataModel.IntelliScan intelliScan, IEnumerable<TreeViewIndicator> available)
		{
			IEnumerable<DataModel.Indicator> avail = available.Select((TreeViewIndicator x) => x.Indicator);
			var list = intelliScan.Scans.SelectMany((IntelliScanGrid scan) => scan.GetIndicators().Select((DataModel.Indicator ind) => new
			{
				Indicator = ind,
				Scan = scan
			})).Where(test => LinqHelper.IsNone(avail, delegate(DataModel.Indicator a)
			{
				if (test.Indicator.Id == a.Id)
				{
					return Equals(test.Indicator.GetIndicatorParameters(), a.GetIndicatorParameters());
				}
				return false;
			})).ToList();
			foreach (var item in list)
			{
				intelliScan.RemoveIndicatorFromGrid(item.Scan, item.Indicator);
			}
		}

		/// <summary>
		/// A default-named collection needs a path first, so it goes through SaveAs.
		/// </summary>
		private void SaveDirect()
		{
			if (_isDefaultName)
			{
				SaveAs();
			}
			else
			{
				SaveIntelliScanCollection();
			}
			NotifyOnStartupProperties();
		}

		/// <summary>
		/// Yes saves and proceeds only if the collection is then clean. No proceeds and drops the
		/// changes. Cancel stops. With _saveIfDirty off, there is no prompt. Whenever it proceeds,
		/// the dirty flag is cleared.
		/// </summary>
		private bool ConfirmSaveChanges()
		{
			bool proceed = true;
			if (_saveIfDirty && DirtyState)
			{
				MessageBoxResult messageBoxResult = MessageBox.Show(string.Format(UiStrings.SaveIntelliScanPrompt, Name), Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
				if (messageBoxResult == MessageBoxResult.Cancel)
				{
					proceed = false;
				}
				else if (messageBoxResult == MessageBoxResult.Yes)
				{
					Save();
					proceed = !DirtyState;
				}
			}
			if (proceed)
			{
				IsDirty = false;
			}
			return proceed;
		}

		private void SaveIntelliScanCollection()
		{
			IsBusy = true;
			try
			{
				// Column positions are applied only to tabs whose presenter is found and whose
				// view is dirty. Every tab's model view is updated before the grids are collected.
				foreach (IntelliScanViewModel current in IntelliScans)
				{
					UserControl parent = ApplicationServices.Instance.FindIntelliScanPane(current);
					XamDataPresenter xamDataPresenter = (parent == null) ? null : DependencyObjectHelper.FindFirstChild<XamDataPresenter>(parent, null);
					if (xamDataPresenter != null && current.IsViewDirty)
					{
						ViewFieldBuilder.ApplyFieldPositions(xamDataPresenter);
					}
					current.Model.UpdateView();
				}
				// Builds a new document named after the file, fills it from the builder's grids
				// and layout, and forces the IntelliScan extension before writing. Errors are
				// shown with the path, and the busy flag is cleared in every case.
				DataModel.IntelliScan intelliScan = IntelliScanManager.Instance.New(Path.GetFileNameWithoutExtension(FileName));
				intelliScan.Scans = IntelliScanBuilder.CollectGrids();
				intelliScan.WorkspaceLayout = IntelliScanBuilder.CaptureLayout();
				FileName = Path.ChangeExtension(FileName, DataMgr.Paths.IntelliScanExtension);
				Trace.WriteLine(string.Concat(ResourceStrings.Lookup(100055), FileName));
				IntelliScanManager.Instance.SaveAs(FileName);
				IsDirty = false;
				HasBeenSaved = true;
				IntelliScanRecentFilesViewModel.Instance.AddRecentFile(FileName);
				NotifyOnStartupProperties();
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, string.Concat(ResourceStrings.Lookup(100092), FileName));
				new MessageService().ShowError(string.Concat(ResourceStrings.Lookup(100092), FileName, ResourceStrings.Lookup(100147), ex.GetBaseException().Message));
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void SaveAsIntelliScanFile(object parameter)
		{
			SaveAs();
			// Refreshes the panel at Background priority, after the save-as dialog and write have
			// finished.
			DispatcherHelper.InvokeOnUi(delegate
			{
				ApplicationServices.Instance.MainView.RefreshIntelliScanPanel();
			}, DispatcherPriority.Background);
		}

		private void CheckIfIntelliScansDirty(Template template)
		{
			if (template != null)
			{
				// Matches tabs by template name with object.Equals, so null names compare without
				// throwing. The matches are listed before refreshing them.
				IEnumerable<IntelliScanViewModel> enumerable = from x in IntelliScans
				where Equals(x.Template.Name, template.Name)
				select x;
				foreach (IntelliScanViewModel item in enumerable.ToList())
				{
					item.RefreshTemplate();
				}
			}
		}

		/// <summary>
		/// Raises the skip flag and queues its reset at ContextIdle priority. Column size changes
		/// handled before that dispatcher operation runs see the flag set.
		/// </summary>
		internal void TemporallySkipIntelliscanColumnSizeHandling(Dispatcher dispatcher)
		{
			SkipHandleColumnSizeChanges = true;
			DispatcherOperation e = dispatcher.BeginInvoke(new Func<bool>(() => SkipHandleColumnSizeChanges = false), DispatcherPriority.ContextIdle);
		}

		/// <summary>
		/// Result of UploadIntelliScanToTODSDirect, one value per outcome path.
		/// </summary>
		public enum UploadResult
		{
			Success = 0,
			NoFile = 1,
			CommunicationError = 2,
			OtheError = 3
		}
	}
}
