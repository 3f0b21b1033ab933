using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessServer;
using Utility.Logging;

namespace ModelView.Views.VP9Upgrade
{
	/// <summary>
	/// Reads the documents of the earlier version for the recent-file lists: the portfolios and
	/// IntelliScans in their default folders, newest first.
	/// </summary>
	internal static class Vp905RecentFilesMigration
	{
		/// <summary>
		/// The portfolio and IntelliScan paths and the newest of each; null when a folder cannot be
		/// read. Progress goes from 0 to 90 percent.
		/// </summary>
		public static (List<string> PortfolioPaths, List<string> ItemFilePaths, string LastPortfolioPath, string LastItemFilePath)? TryRead(Action<int, string> progress)
		{
			try
			{
				var paths = DataMgr.Paths;
				progress(0, AppMessages.MigratingRecentFilesForVP9);
				var portfolios = Newest(paths.PortfoliosDefaultDirectory, paths.PortfolioExtension);
				progress(45, AppMessages.MigratingItemRecentFilesForVP9);
				var items = Newest(paths.IntelliscansDefaultDirectory, paths.IntelliScanExtension);
				progress(90, AppMessages.MigratingStartupItems);
				return (portfolios, items, portfolios.FirstOrDefault(), items.FirstOrDefault());
			}
			catch (Exception ex)
			{
				Log.Error(ex, "The earlier version's recent files could not be read");
				return null;
			}
		}

		private static List<string> Newest(string folder, string extension) =>
			Directory.Exists(folder)
				? Directory.EnumerateFiles(folder, "*" + extension).OrderByDescending(File.GetLastWriteTime).ToList()
				: new List<string>();
	}
}
