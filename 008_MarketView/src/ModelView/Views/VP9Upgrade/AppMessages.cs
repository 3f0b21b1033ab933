namespace ModelView.Views.VP9Upgrade
{
	/// <summary>
	/// The upgrade dialog's messages. Their text is in the program's string table, which is not in
	/// the sources, so each answers an empty string.
	/// </summary>
	internal static class AppMessages
	{
		public static string B2CUpgradeMigratedRecentFilesOutOf => string.Empty;
		public static string ExecutedB2CVPUpgradeToMigrateFiles => string.Empty;
		public static string MigratingItemRecentFilesForVP9 => string.Empty;
		public static string MigratingRecentFilesForVP9 => string.Empty;
		public static string MigratingStartupItems => string.Empty;
		public static string RecentFileListItem => string.Empty;
		public static string UpgradeCouldNotReadRecentFilesFolder => string.Empty;
		public static string VP9UpgradeCompleted => string.Empty;
		public static string VP9UpgradeFailedMigratingRecentFiles => string.Empty;
	}
}
