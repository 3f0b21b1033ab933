using System;
using System.IO;

namespace MarketView
{
	/// <summary>
	/// Installer file and download address of the upgrade window.
	/// </summary>
	internal static class NotificationWindow
	{
		/// <summary>
		/// Deletes an installer left by an earlier download; a failure reaches the caller.
		/// </summary>
		public static void DeleteInstallerFileOnThread(string installerPath)
		{
			if (File.Exists(installerPath))
				File.Delete(installerPath);
		}

		/// <summary>
		/// A path beside the given one that no earlier download has used, for when that file cannot
		/// be deleted.
		/// </summary>
		public static string CreateNewInstallerPath(string installerPath) =>
			Path.Combine(Path.GetDirectoryName(installerPath),
				Path.GetFileNameWithoutExtension(installerPath) + "-" + DateTime.Now.Ticks + Path.GetExtension(installerPath));

		/// <summary>
		/// The installer name is the full download address that the version check built.
		/// </summary>
		public static Uri GetNewDownloadUrl(string installerName) => new Uri(installerName);
	}
}
