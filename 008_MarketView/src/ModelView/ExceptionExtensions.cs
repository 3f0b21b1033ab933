using System;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace ModelView
{
	/// <summary>
	/// Handling of the exceptions that a view reports and goes on after.
	/// </summary>
	internal static class ExceptionExtensions
	{
		/// <summary>
		/// Logs the exception with the message as an error.
		/// </summary>
		public static void Manage(this Exception exception, string message, params object[] args) => Log.Error(exception, message, args);

		/// <summary>
		/// The messages of the exception and of its inner exceptions, outermost first.
		/// </summary>
		public static string GetFullMessage(this Exception exception) =>
			string.Join(" ", LinqHelper.Traverse(exception, e => e.InnerException == null ? Enumerable.Empty<Exception>() : new[] { e.InnerException }).Select(e => e.Message));
	}
}
