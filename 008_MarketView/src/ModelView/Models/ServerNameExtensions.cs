using System.IO;

namespace ModelView.Models
{
	/// <summary>
	/// Names of documents kept by path or by the data service's address.
	/// </summary>
	internal static class ServerNameExtensions
	{
		/// <summary>
		/// The document's name: its file name without extension, whether given as a path or an
		/// address; empty for null.
		/// </summary>
		public static string DisplayNameFromServerName(this string serverName)
		{
			var name = (serverName ?? string.Empty).TrimEnd('/', '\\');
			return Path.GetFileNameWithoutExtension(name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1));
		}
	}
}
