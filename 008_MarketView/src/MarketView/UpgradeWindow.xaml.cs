/*
 * Downloads a new installer in the background, shows its progress, and starts the installer once
 * the file is on disk. Loading the window and clicking Retry both call BeginDownloadNewVersion,
 * which hooks a fresh WebClient to the progress and completion handlers and starts an asynchronous
 * download to the view model's InstallerPath. All progress and status state lives on the shared
 * UpgradeNotificationViewModel instance, which is also the data context. Closing the window
 * cancels a busy download and sets a flag so the completion handler no longer sets DialogResult.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

using Utility;

using ModelView.ViewModels;


namespace MarketView
{
	/// <summary>
	/// Interaction logic for UpgradeWindow.xaml
	/// </summary>
	internal sealed partial class UpgradeWindow : Window
	{
		/// <summary>
		/// Replaced on each download attempt; HandleClosed reads it to cancel a transfer that is
		/// still running.
		/// </summary>
		WebClient webClient;

		/// <summary>
		/// When true, the installer is started with an extra silent switch appended to its
		/// arguments.
		/// </summary>
		readonly bool isRequiredToUpdate;

		/// <summary>
		/// Set once the window has closed, because WPF does not allow DialogResult to be set on a
		/// window that is already closed.
		/// </summary>
		bool disablePostShutdownAttempt;



		/// <summary>
		/// Registers no handlers and sets no data context, so no download starts with this
		/// constructor.
		/// </summary>
		public UpgradeWindow ()
		{
			// Required to initialize variables
			this.InitializeComponent ();
		}

		public UpgradeWindow (bool isRequiredToUpdate)
		{
			// Required to initialize variables
			this.InitializeComponent ();

			// Initialize Fields
			this.DataContext = UpgradeNotificationViewModel.Instance;

			// Register for events
			this.Loaded += this.HandleLoaded;
			this.Closed += this.HandleClosed;

			this.isRequiredToUpdate = isRequiredToUpdate;
		}



		#region Event Handling

		void HandleLoaded (object sender, RoutedEventArgs e)
		{
			this.BeginDownloadNewVersion ();
		}

		void HandleRetryClick (object sender, RoutedEventArgs e)
		{
			// Restarts the whole download, resetting progress to zero and creating a new
			// WebClient.
			this.BeginDownloadNewVersion ();
		}

		#endregion

		#region Event Handling Support Methods

		/// <summary>
		/// Undoes the UI set-up at the start of BeginDownloadNewVersion: the status text is swapped
		/// for the error message and Retry is enabled again.
		/// </summary>
		private void UpdateDisplayForDownloadFailure (string errorMessage)
		{
			this.MessageText.Text = errorMessage;
			this.StatusText.Visibility = Visibility.Hidden;
			this.MessageText.Visibility = Visibility.Visible;
			this.RetryButton.Visibility = Visibility.Visible;
			this.RetryButton.IsEnabled = true;
		}

		private void BeginDownloadNewVersion ()
		{
			// Update UI
			RetryButton.IsEnabled = false;
			MessageText.Visibility = Visibility.Hidden;
			StatusText.Visibility = Visibility.Visible;

			string downloadFileName = UpgradeNotificationViewModel.Instance.InstallerName;
			// An empty installer name leaves nothing to fetch, so the else branch shows a failure
			// and leaves Retry available.
			if (!string.IsNullOrEmpty (downloadFileName))
			{
				UpgradeNotificationViewModel.Instance.PercentageCompleted = 0;
				UpgradeNotificationViewModel.Instance.TransferInProgress = true;
				UpgradeNotificationViewModel.Instance.StartInstaller ();

				// send download command
				webClient = new WebClient ();
				webClient.DownloadProgressChanged += this.HandleDownloadProgressChanged;
				webClient.DownloadFileCompleted += this.HandleDownloadFileCompleted;
				try
				{
					// Ensure any prior installers are deleted
					NotificationWindow.DeleteInstallerFileOnThread (UpgradeNotificationViewModel.Instance.InstallerPath);
				}
				catch (Exception ex)
				{
					Logger.Error (ex, ResourceStrings.Lookup (189588), UpgradeNotificationViewModel.Instance.InstallerPath);

					// When the old installer cannot be removed, the download goes to a new path
					// instead of the file that could not be deleted.
					UpgradeNotificationViewModel.Instance.ChangeInstallerPath (NotificationWindow.CreateNewInstallerPath (UpgradeNotificationViewModel.Instance.InstallerPath));
				}

				// Begin the file download, but do not wait
				webClient.DownloadFileAsync (NotificationWindow.GetNewDownloadUrl (downloadFileName), UpgradeNotificationViewModel.Instance.InstallerPath);
			}
			else
			{
				// No downloadFileName, abort installation
				UpgradeNotificationViewModel.Instance.TransferInProgress = false;
				UpdateDisplayForDownloadFailure (ResourceStrings.Lookup (189665));
			}
		}

		void HandleDownloadFileCompleted (object sender, AsyncCompletedEventArgs e)
		{
			// HandleClosed is what calls CancelAsync, so nothing else is updated after a
			// cancellation.
			if (e.Cancelled)
			{
				// This should never happen.  It means that the user cancelled the download, which we don't allow them to do
				return;
			}

			// Stash this value so we can use it after the UI updates
			string localInstallerPath = UpgradeNotificationViewModel.Instance.InstallerPath;
			// On error the transfer flag stays set and the window stays open with Retry enabled.
			if (e.Error != null)
			{
				UpdateDisplayForDownloadFailure (string.Concat (ResourceStrings.Lookup (189813), localInstallerPath, ResourceStrings.Lookup (3682), e.Error?.InnerException?.Message));
				Logger.Log (e.Error, string.Concat (ResourceStrings.Lookup (189886), localInstallerPath));
				return;
			}
			UpgradeNotificationViewModel.Instance.TransferInProgress = false;
			UpgradeNotificationViewModel.Instance.PercentageCompleted = 100;
			if (File.Exists (localInstallerPath))
			{
				UpgradeNotificationViewModel.Instance.TransferSuccessful = true;
				UpgradeNotificationViewModel.Instance.ShutdownOnExit = true;
				UpgradeNotificationViewModel.Instance.StartInstaller ();
				UpgradeNotificationViewModel.Instance.RaiseUpgradeStarting ();
				try
				{
					// Start installer
					string commandArgument = "";
					// Joining a single element yields just "/C", so the check below always passes
					// and the argument becomes the looked-up prefix followed by /C.
					string strFullPath = string.Join (" ", "/C");
					if (!string.IsNullOrEmpty (strFullPath))
					{
						commandArgument = string.Concat (commandArgument, ResourceStrings.Lookup (190072), strFullPath);
					}

					if (this.isRequiredToUpdate)
					{
						commandArgument = string.Concat (commandArgument, " /silent");
					}

					// Waits up to 10000 ms for the installer to exit; a timeout is only logged,
					// and the handler still goes on to close the dialog.
					if (Process.Start (localInstallerPath, commandArgument).WaitForExit (10000) == false)
					{
						Logger.Info (ResourceStrings.Lookup (190130));
					}
				}
				catch (Exception ex)
				{
					Logger.Log (ex, ResourceStrings.Lookup (190253));
				}
			}
			else
			{
				UpdateDisplayForDownloadFailure (string.Concat (ResourceStrings.Lookup (190320), localInstallerPath));
				Logger.Info (string.Concat (ResourceStrings.Lookup (190320), localInstallerPath));
				return;
			}

			// Setting DialogResult to true closes the window and reports success to the caller of
			// ShowDialog.
			if (!disablePostShutdownAttempt)
			{
				this.DialogResult = true;
			}
		}

		void HandleDownloadProgressChanged (object sender, DownloadProgressChangedEventArgs e)
		{
			// Runs on every progress event; the values go straight to the view model, which the
			// window's bindings read.
			UpgradeNotificationViewModel.Instance.PercentageCompleted = e.ProgressPercentage;
			UpgradeNotificationViewModel.Instance.BytesReceived = e.BytesReceived;
			UpgradeNotificationViewModel.Instance.TotalBytesToReceive = e.TotalBytesToReceive;
		}

		void HandleClosed (object sender, EventArgs e)
		{
			var client = this.webClient;
			if (client != null)
			{
				// CancelAsync makes the completion handler run with Cancelled set, so it returns
				// early.
				if (client.IsBusy)
				{
					// Possibly shutdown any existing download process
					client.CancelAsync ();
				}
			}

			// Set this field to prevent the DownloadFileCompleted callback from closing the window
			disablePostShutdownAttempt = true;
		}

		#endregion
	}
}
