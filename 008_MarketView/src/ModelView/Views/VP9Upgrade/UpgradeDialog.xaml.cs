/*
 * Runs a one-time migration of recent-file lists into the current application from a modal dialog.
 * The next button starts the work on a background task, which reads the old recent-file data and
 * fills the portfolio and item recent-file lists. It also registers the last-open file of each
 * kind to open at startup. Each step reports through a progress method that marshals onto the UI
 * thread, and reaching 100% swaps the dialog into a finished state with only a close button. The
 * dialog result comes from the close button or the confirm check box.
 */
namespace ModelView.Views.VP9Upgrade
{
	using BusinessServer;
	using MarketView;
	using ModelView.Models;
	using ModelView.ViewModels;
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;
	using Utility;
	using Utility.Helpers;
	using Utility.Logging;

	/// <summary>
	/// Interaction logic for UpgradeDialog.xaml.
	/// </summary>
	public partial class UpgradeDialog : Window
	{
		/// <summary>Initializes a new instance of the <see cref="UpgradeDialog"/> class.</summary>
		public UpgradeDialog()
		{
			this.InitializeComponent();
		}

		private void buttonNext_Click(object sender, RoutedEventArgs e)
		{
			this.cancelButton.IsEnabled = false;
			// The migration runs off the UI thread so the dialog keeps repainting. The returned
			// task is discarded because the work catches its own exceptions.
			_ = System.Threading.Tasks.Task.Run(() => this.RunUpgradeWork());
		}

		private void RunUpgradeWork()
		{
			using var timer = new LogOpener(AppMessages.ExecutedB2CVPUpgradeToMigrateFiles);
			try
			{
				// The reader reports its own progress through the same callback; an empty result
				// means the old data could not be read, and the method returns before progress
				// reaches 100%.
				var recentFilesResult = Vp905RecentFilesMigration.TryRead(this.AdvanceProgressBar);

				if (!recentFilesResult.HasValue)
				{
					MessageBox.Show(AppMessages.UpgradeCouldNotReadRecentFilesFolder);
					return;
				}

				var (portfolioPaths, itemFilePaths, lastPortfolioPath, lastItemFilePath) = recentFilesResult.Value;

				this.AdvanceProgressBar(92, AppMessages.MigratingRecentFilesForVP9);

				foreach (var path in portfolioPaths.EmptyIfNull())
				{
					PortfolioRecentFilesViewModel.Instance.Add(path);
				}

				this.AdvanceProgressBar(95, AppMessages.MigratingStartupItems);
				PortfolioRecentFilesViewModel.Instance.RestoreLastPosition(lastPortfolioPath);
				ApplicationContext.Instance.StartupItems.OpenAtStartup(DocumentFileType.Portfolio, lastPortfolioPath);

				this.AdvanceProgressBar(98, AppMessages.MigratingItemRecentFilesForVP9);

				foreach (var path in itemFilePaths.EmptyIfNull())
				{
					IntelliScanRecentFilesViewModel.Instance.Add(path);
				}

				IntelliScanRecentFilesViewModel.Instance.RestoreLastPosition(lastItemFilePath);
				ApplicationContext.Instance.StartupItems.OpenAtStartup(DocumentFileType.IntelliScan, lastItemFilePath);

				// The final message shows how many portfolio paths were found, followed by their
				// file names joined with commas.
				this.AdvanceProgressBar(100, AppMessages.B2CUpgradeMigratedRecentFilesOutOf
					.FormatInvariant(portfolioPaths.Count(), portfolioPaths.Select(path => AppMessages.RecentFileListItem.FormatInvariant(Path.GetFileName(path))).Join(Strings.CommaSpaceSeparator)));
			}
			catch (Exception ex)
			{
				ex.Log(AppMessages.VP9UpgradeFailedMigratingRecentFiles);
				// Forcing 100% here still moves the dialog into its finished state after a
				// failure.
				this.AdvanceProgressBar(100, AppMessages.VP9UpgradeCompleted);
			}
		}

		private void AdvanceProgressBar(int percent, string message)
		{
			// Invoke blocks the background task until the UI update finishes, and Send priority
			// puts it ahead of other queued dispatcher work.
			this.Dispatcher.Invoke(() =>
			{
				this.progressBar.SetVisibility(Visibility.Visible);
				this.progressBar.Set(percent);

				if (percent == 100)
				{
					this.nextButton.SetVisibility(Visibility.Collapsed);
					this.cancelButton.SetVisibility(Visibility.Collapsed);
					this.closeButton.SetVisibility(Visibility.Visible);

					this.confirmCheckBox.SetVisibility(Visibility.Hidden);
					// Checking the hidden box means that closing the finished dialog with the X
					// button also yields a true result.
					this.confirmCheckBox.Set(true);

					this.messageText.Set(message);
				}
				else
				{
					// Below 100% the passed message is ignored; for example, a call with 92 shows
					// the generic text ending in "92%".
					this.messageText.Set($"Migrating your recent files before opening the application...{percent}%");
				}
			}, DispatcherPriority.Send);
		}

		/// <summary>
		/// Setting DialogResult closes the dialog and returns the check box state, which may be
		/// null.
		/// </summary>
		private void buttonCancel_Click(object sender, RoutedEventArgs e) => this.DialogResult = this.confirmCheckBox.IsChecked;

		private void buttonClose_Click(object sender, RoutedEventArgs e) => this.DialogResult = true;

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				// When the user closes the window with the X button (DialogResult not yet set),
				// the check box's state becomes the dialog result.
				if (!this.DialogResult.HasValue)
				{
					this.DialogResult = this.confirmCheckBox.IsChecked;
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, so the window still closes.
				ex.LogDebug();
			}
		}
	}
}
