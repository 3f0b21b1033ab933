using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BusinessServer;
using ModelView.ViewModels;
using Utility.Logging;
using Settings = ModelView.Properties.Settings;

namespace MarketView
{
	using static AnnouncementConstants;

	/// <summary>
	/// The start page: the announcements of the news file (which the data service delivers with its
	/// other files, DownloadTODS), the stories the user has read, the permission tags that choose
	/// what each user sees, and the tutorial links of the help files.
	/// </summary>
	internal sealed class StartPageViewModel : ObservableViewModel
	{
		private StartPageViewModel()
		{
			AnnouncementPermissionOptions = new[] { NonePermission, SecondaryPermission, FallbackPermission, LinkPermission }
				.Select(permission => new SelectableOption(permission, permission))
				.ToList();
		}

		public static StartPageViewModel Instance { get; } = new StartPageViewModel();

		/// <summary>
		/// The news file, among the documents the data service delivers. The sources do not name
		/// the file (the service's artifact list gives its folder and name): this name stands in.
		/// </summary>
		public string NewsFileName => Path.Combine(DataMgr.Paths.AppCommonDocumentsDirectory, "News", "StartPage.xaml");

		/// <summary>
		/// Null until GetLatestHomepageFile has read the news file.
		/// </summary>
		public AnnouncementList Announcements { get; private set; }

		/// <summary>
		/// The tags an editor picks from, for the stories and for what the start page shows.
		/// </summary>
		public List<SelectableOption> AnnouncementPermissionOptions { get; }

		/// <summary>
		/// The tags this client matches: every user's, the Plus and Enterprise editions' and the
		/// announcement staff's, as the licence grants them.
		/// </summary>
		public List<string> ClientAnnouncementPermissions
		{
			get
			{
				var permissions = new List<string> { LinkPermission };
				if (Slps.License.IsPlus() || Slps.License.IsEnterprise())
					permissions.Add(SecondaryPermission);
				if (Slps.License.HasAnnouncementsLicense())
					permissions.Add(FallbackPermission);
				return permissions;
			}
		}

		/// <summary>
		/// The window that links opened from the start page report their failures over.
		/// </summary>
		public Window HelpFile { get; set; }

		/// <summary>
		/// One link per help page that the data service delivered.
		/// </summary>
		public IEnumerable<XTLink> TutorialLinks =>
			Directory.Exists(DataMgr.Paths.HelpFilesDirectory)
				? Directory.EnumerateFiles(DataMgr.Paths.HelpFilesDirectory).Select(file => new XTLink(Path.GetFileName(file), Path.GetFileNameWithoutExtension(file), 0, file))
				: Enumerable.Empty<XTLink>();

		/// <summary>
		/// The recent portfolios and IntelliScans (RecentFilesStore) and markets (RecentMarketsStore),
		/// most recent first, one link each.
		/// </summary>
		public IEnumerable<XTLink> RecentPortfolios => FileLinks(PortfolioRecentFilesViewModel.Instance.RecentFiles, DocumentFileType.Portfolio);

		public IEnumerable<XTLink> RecentIntelliScans => FileLinks(IntelliScanRecentFilesViewModel.Instance.RecentFiles, DocumentFileType.IntelliScan);

		public IEnumerable<XTLink> RecentMarkets =>
			RecentMarketsStore.Instance.RecentOpenMarkets.Select(market => new XTLink(market.Name, market.Name, 0, null, market)).ToList();

		private static IEnumerable<XTLink> FileLinks(IEnumerable<string> files, DocumentFileType type) =>
			files.Select(file => new XTLink(file, Path.GetFileNameWithoutExtension(file), 0, file, type)).ToList();

		/// <summary>
		/// Reads the news file again and shows its announcements with the permissions selected.
		/// </summary>
		public async Task GetLatestHomepageFile()
		{
			var fileName = NewsFileName;
			var stories = await Task.Run(() => File.Exists(fileName) ? new StartPageReader(File.ReadAllText(fileName)).Read(false).ToList() : new List<Story>());
			var readHashes = Settings.Default.ReadAnnouncements?.Cast<string>().ToList() ?? new List<string>();
			Announcements = new AnnouncementList(stories.Select(story => AnnouncementData.Create(story, readHashes)));
			Announcements.SetUserPermissions(AnnouncementPermissionOptions.Where(option => option.Selected).Select(option => option.Value).OfType<string>());
			RefreshAnnouncements();
		}

		/// <summary>
		/// Keeps the hashes of the stories read, so they do not show as new again.
		/// </summary>
		public void UpdateReadAnnouncements()
		{
			var read = new System.Collections.Specialized.StringCollection();
			read.AddRange(Announcements.AllItems.Where(item => !item.IsNew).Select(item => item.GetStoryHash()).ToArray());
			Settings.Default.ReadAnnouncements = read;
			SettingsExtensions.SaveWithRetry(Settings.Default);
		}

		public void RefreshAnnouncements()
		{
			OnPropertyChanged(nameof(Announcements));
			Announcements?.Notify(nameof(AnnouncementList.ShownClientItems));
		}

		/// <summary>
		/// The recent documents and markets changed: the bindings read the page again.
		/// </summary>
		public void RefreshRecentFiles() => OnPropertyChanged(string.Empty);

		/// <summary>
		/// Opens the link: a recent portfolio, IntelliScan or market in this program, a document of
		/// this machine through the shell and any other in the browser; a failure is reported over
		/// HelpFile.
		/// </summary>
		public void AttemptToOpen(string targetName, Uri navigateUri, object tag)
		{
			switch (tag)
			{
				case DocumentFileType.Portfolio:
					_ = PortfolioViewModel.Instance.OpenFileDirectAsync(navigateUri.LocalPath, false);
					return;
				case DocumentFileType.IntelliScan:
					_ = IntelliScanCollectionViewModel.Instance.Open(navigateUri.LocalPath);
					return;
				case RecentMarket market:
					// The market's view of the kind it was opened as, on its saved contract.
					var viewMarket = ModelView.Models.ViewMarket.Create(market.MarketId);
					var node = (ModelView.Models.ITreeNode)viewMarket.AllSymbols.FirstOrDefault(symbol => symbol.Id == market.SymbolId) ?? viewMarket;
					_ = ModelView.Views.Helpers.CollectionHelper.OpenViewsAsync(market.IsGrid ? ViewKind.Grid : ViewKind.Chart, new[] { node });
					return;
			}
			var target = navigateUri?.ToString() ?? tag as string;
			if (string.IsNullOrEmpty(target) || TryHandleLink(navigateUri))
				return;
			try
			{
				Process.Start(target);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Failed to open {0}", target);
				if (HelpFile != null)
					MessageBox.Show(HelpFile, ex.Message);
			}
		}

		/// <summary>
		/// True when the link names a file of this machine, which is opened through the shell; web
		/// links are left to the caller.
		/// </summary>
		public bool TryHandleLink(Uri link)
		{
			if (link == null || !link.IsAbsoluteUri || !link.IsFile || !File.Exists(link.LocalPath))
				return false;
			Process.Start(link.LocalPath);
			return true;
		}
	}
}
