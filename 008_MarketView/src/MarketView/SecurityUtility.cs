namespace MarketView
{
	/// <summary>
	/// Who may see what of the start page's announcements.
	/// </summary>
	internal static class SecurityUtility
	{
		/// <summary>
		/// The licence's development feature for announcements: such a client sees only the stories
		/// tagged for admins.
		/// </summary>
		public static bool IsAdminOnlyAnnouncement() => Slps.License.IsFeatureValid("z-dev\\Announcements");
	}
}
