using System;
using System.Globalization;

namespace MarketView
{
	/// <summary>
	/// Text forms that the start page's announcements and links use.
	/// </summary>
	internal static class AnnouncementExtensions
	{
		/// <summary>
		/// The value's text; empty for null.
		/// </summary>
		public static string ToSafeString(this object value) => value?.ToString() ?? string.Empty;

		/// <summary>
		/// The address as it was written; empty for null.
		/// </summary>
		public static string AsUrl(this Uri uri) => uri?.OriginalString ?? string.Empty;

		/// <summary>
		/// The date with its month by name, such as "March 5, 2024".
		/// </summary>
		public static string GetDateStringWithUnits(this DateTime date) => date.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);

		/// <summary>
		/// Appends "name=value" to the address's query, the value escaped.
		/// </summary>
		public static string AddQueryParameter(this string url, string name, string value) =>
			url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
	}
}
