// FILE : StartPageViewNew3.xaml.cs

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using MarketView;
using ModelView.Services;
using ModelView.ViewModels;
using Slps;
using Utility;
using Utility.Wpf.Helpers;

namespace ModelView.Views
{
	/// <summary>
	///     Interaction logic for StartPageViewNew3.xaml
	/// </summary>
	public partial class StartPageViewNew3 : UserControl
	{
		public StartPageViewNew3()
		{
			InitializeComponent();

			PortfolioRecentFilesViewModel.Instance.OnRecentFilesChanged += Instance_OnRecentFilesChanged;
			IntelliScanRecentFilesViewModel.Instance.OnRecentFilesChanged += Instance_OnRecentFilesChanged;
			RecentMarketsStore.Instance.OnChanged += Instance_OnRecentFilesChanged;
			DataContext = StartPageViewModel.Instance;
			// The homepage file is read each time the page opens; its shown announcements are listed.
			Loaded += async (s, e) => await StartPageViewModel.Instance.GetLatestHomepageFile();
		}

		/// <summary>
		/// The sender and arguments are ignored, so a change from any of the three subscribed
		/// sources rebuilds all recent lists through the view model; the null-conditional skips the
		/// refresh when no instance exists.
		/// </summary>
		void Instance_OnRecentFilesChanged(object sender, EventArgs e)
		{
			StartPageViewModel.Instance?.RefreshRecentFiles();
		}

		/// <summary>
		/// A hidden window state is taken as a dismissal and is reported to the hosting window as a
		/// false dialog result.
		/// </summary>
		void dialogWindow_WindowStateChanging(object sender, Infragistics.Controls.Interactions.WindowStateChangingEventArgs e)
		{
			if (e.NewWindowState == Infragistics.Controls.Interactions.WindowState.Hidden)
				(Parent as Window).DialogResult = false;
		}

		/// <summary>
		/// The owning window is assigned to HelpFile before the open call; the tag is read from the
		/// link's data context and is null whenever that context is not an XTLink.
		/// </summary>
		void Item_Click(object sender, RoutedEventArgs e)
		{
			var hlink = e.OriginalSource as Hyperlink;
			StartPageViewModel.Instance.HelpFile = Window.GetWindow(this);
			StartPageViewModel.Instance.AttemptToOpen(hlink.TargetName, hlink.NavigateUri, (hlink.DataContext as XTLink)?.Tag);
		}

		/// <summary>
		/// Every key press is marked handled, so the embedded browser never receives keyboard
		/// input.
		/// </summary>
		void webBrowser_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => e.Handled = true;

		/// <summary>
		/// Removes this control's handler from the two recent-file view model singletons, whose
		/// events would otherwise keep referencing it.
		/// </summary>
		internal void CleanUp()
		{
			PortfolioRecentFilesViewModel.Instance.OnRecentFilesChanged -= Instance_OnRecentFilesChanged;
			IntelliScanRecentFilesViewModel.Instance.OnRecentFilesChanged -= Instance_OnRecentFilesChanged;
		}

		/// <summary>
		/// If the server copy is newer, the user picks Yes, No or Cancel: Cancel (null) aborts, Yes
		/// restores the server file first and aborts if that returns error text, and No edits the
		/// local file. Any exception is logged and shown instead of escaping the async void
		/// handler.
		/// </summary>
		async void EditClick(object sender, RoutedEventArgs e)
		{
			var messageService = new MessageService();
			try
			{
				if (await HasNewerServerVersion(sender))
				{
					var answer = messageService.ConfirmYesNoCancel(StringResources.Homepage_NewerVersionMessage);
					if (!answer.HasValue)
						return;

					if (answer.Value)
					{
						var error = await RestoreStartPage(sender);
						if (error != "")
						{
							messageService.ShowError(error);
							return;
						}
					}
				}

				await EditStartPage();
			}
			catch (Exception ex)
			{
				ex.Manage(StringResources.FileOperations_HomePageEditorTitle);
				messageService.ShowError(ex.GetBaseException().Message);
			}
		}

		/// <summary>
		/// Returns true only when a server entry matches NewsFileName and its timestamp is later
		/// than the local file's write time. A missing local file reports the 1601 default time, so
		/// any server copy counts as newer. Failures are logged and yield false. The button stays
		/// disabled throughout.
		/// </summary>
		async Task<bool> HasNewerServerVersion(object sender)
		{
			DisableButton(sender as Button);
			try
			{
				// Matching is exact string equality between LocalFile and NewsFileName, so both
				// must spell the path identically.
				var serverFile = (await new BusinessServer.DownloadTODS(null).CreateDownloadList(true)).FirstOrDefault(_ => _.LocalFile.Equals(StartPageViewModel.Instance.NewsFileName));
				if (serverFile != null)
				{
					return File.GetLastWriteTime(StartPageViewModel.Instance.NewsFileName) < serverFile.TimeStamp;
				}
			}
			catch (Exception ex)
			{
				ex.Manage(StringResources.Homepage_CheckFailed);
			}
			finally
			{
				EnableButton(sender as Button);
			}

			return false;
		}

		/// <summary>
		/// The editor is shown through ShowAppDialog. Only a true result writes the editor's XAML
		/// over the local news file, reloads the homepage and reapplies the selected permission
		/// filter.
		/// </summary>
		async Task EditStartPage()
		{
			var editor = new StartPageEditor();
			var vm = new StartPageEditorViewModel(StartPageViewModel.Instance);
			editor.SetViewModel(vm);

			Window window = new ModelessWindowHost();

			window.Content = editor;
			window.SizeToContent = SizeToContent.WidthAndHeight;
			window.Owner = ApplicationServices.Instance.MainView;
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			window.ResizeMode = ResizeMode.NoResize;
			window.Focusable = false;
			window.Style = Application.Current.MainWindow.Style;
			window.Title = StringResources.FileOperations_HomePageEditorTitle;

			var result = NetworkControlDialogHelper.ShowAppDialog(window);
			if (result.GetValueOrDefault())
			{
				File.WriteAllText(
					StartPageViewModel.Instance.NewsFileName,
					vm.Xaml);
				await StartPageViewModel.Instance.GetLatestHomepageFile();
				HandleOptionsChanged();
			}
		}

		/// <summary>
		/// Returns an empty string on success or a composed error message otherwise, which is why
		/// callers compare the result with "". With no matching server entry nothing is downloaded,
		/// but the local file is still reloaded.
		/// </summary>
		async Task<string> RestoreStartPage(object sender)
		{
			DisableButton(sender as Button);
			try
			{
				var downloader = new BusinessServer.DownloadTODS(null);
				var serverFile = (await downloader.CreateDownloadList(true)).FirstOrDefault(_ => _.LocalFile.Equals(StartPageViewModel.Instance.NewsFileName));
				if (serverFile != null)
				{
					// The download runs on the thread pool so the UI thread stays responsive.
					await Task.Run(() => downloader.DownloadFileData(serverFile));
				}

				await StartPageViewModel.Instance.GetLatestHomepageFile();

				return "";

			}
			catch (Exception ex)
			{
				ex.Manage(StringResources.Homepage_RestoreFailed);
				return string.Concat(StringResources.Homepage_RestoreError, ex.GetBaseException().Message, StringResources.Annotation_UploadErrorCTA);
			}
			finally
			{
				EnableButton(sender as Button);
			}
		}

		void HandleOptionsChanged(object sender, EventArgs e)
		{
			HandleOptionsChanged();
		}

		/// <summary>
		/// OfType&lt;string&gt; drops null and non-string option values. The announcements are
		/// refreshed even when Announcements is null and no permissions were applied.
		/// </summary>
		void HandleOptionsChanged()
		{
			if (StartPageViewModel.Instance.Announcements != null)
			{
				var permissions = StartPageViewModel.Instance.AnnouncementPermissionOptions.Where(x => x.Selected).Select(x => x.Value).OfType<string>();
				StartPageViewModel.Instance.Announcements.SetUserPermissions(permissions);
			}
			StartPageViewModel.Instance.RefreshAnnouncements();
		}

		async void PublishAnnouncementsClick(object sender, RoutedEventArgs e)
		{
			var messageService = new MessageService();

			// Which of the two confirmation texts is shown depends on whether the server holds a
			// newer copy.
			var message = await HasNewerServerVersion(sender) ? StringResources.Announcemets_PublishE : StringResources.Announcemets_PublishM;
			if (!messageService.ConfirmYesNo(message))
				return;

			DisableButton(sender as Button);
			// An empty localMessage after the try block means the upload succeeded.
			var localMessage = "";

			try
			{
				// A relative NewsFileName is resolved against the current directory before logging
				// and upload.
				var fileName = Path.GetFullPath(StartPageViewModel.Instance.NewsFileName);
				Logger.Information(string.Concat(Utility.StringResources.Submit, fileName));
				await Api.Instance.UploadFile(fileName, true);
			}
			catch (Exception ex)
			{
				localMessage = string.Concat(StringResources.Annotation_UploadError, ex.GetBaseException().Message, StringResources.Annotation_UploadErrorCTA);
				ex.Manage("StringResources.Annotation_UploadError");
			}
			finally
			{
				EnableButton(sender as Button);
			}

			if (localMessage == "")
			{
				messageService.ShowMessage(StringResources.Homepage_PublishSuccess);
			}
			else
			{
				messageService.ShowError(localMessage);
			}
		}

		/// <summary>
		/// Confirmation comes first; RestoreStartPage manages the button state itself and returns
		/// the error text to show.
		/// </summary>
		async void RestoreAnnouncementsClick(object sender, RoutedEventArgs e)
		{
			var messageService = new MessageService();
			if (!messageService.ConfirmYesNo(StringResources.RestoreStartPageMessage))
				return;

			var message = await RestoreStartPage(sender);
			if (message != "")
			{
				messageService.ShowError(message);
			}
		}

		/// <summary>
		/// The whole data grid is disabled. If the button's content is a Grid with exactly two
		/// children, the first is collapsed and the second is shown; any other button only has the
		/// grid disabled.
		/// </summary>
		private void DisableButton(System.Windows.Controls.Button btn)
		{
			dataControlGrid.IsEnabled = false;

			var buttonGrid = (btn.Content as Grid);
			if (buttonGrid != null)
			{
				if (buttonGrid.Children.Count == 2)
				{
					buttonGrid.Children[0].Visibility = Visibility.Collapsed;
					buttonGrid.Children[1].Visibility = Visibility.Visible;
				}
			}
		}
		/// <summary>
		/// Reverses DisableButton and stops the first Storyboard found under the second child, if
		/// there is one.
		/// </summary>
		private void EnableButton(System.Windows.Controls.Button btn)
		{
			dataControlGrid.IsEnabled = true;

			var buttonGrid = (btn.Content as Grid);
			if (buttonGrid != null)
			{
				if (buttonGrid.Children.Count == 2)
				{
					buttonGrid.Children[0].Visibility = Visibility.Visible;
					buttonGrid.Children[1].Visibility = Visibility.Collapsed;
					var storyboard = buttonGrid.Children[1].FindFirstChild<Storyboard>();
					if (storyboard == null) return;
					storyboard.Stop();
				}
			}
		}

		/// <summary>
		/// A link without a NavigateUri is ignored. Otherwise the URI is handed to Process.Start,
		/// and any failure is logged rather than rethrown.
		/// </summary>
		private void HyperLink_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Hyperlink)
			{
				if ((sender as Hyperlink).NavigateUri != null)
				try
				{
					Process.Start((sender as Hyperlink).NavigateUri.ToString());
				}
				catch (Exception ex)
				{
						ex.Manage($"Failed to open {(sender as Hyperlink).NavigateUri}", System.Array.Empty<object>());
				}
			}
		}

		}
	}
