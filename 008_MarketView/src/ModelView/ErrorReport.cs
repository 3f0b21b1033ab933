/*
 * Handles unexpected exceptions: HandleError logs the exception, asks the user through
 * ErrorReportDialog whether to report it and, if they agree, posts the JSON from ToReportJson and
 * says whether posting worked. If the dialog itself cannot be shown, the report is posted without
 * asking, and a ClientErrorDialogFailedException is thrown only when a main window exists.
 */
using System;
using System.IO;
using System.Windows;
using MarketView;
using ModelView.Services;
using ModelView.Views;

// ReSharper disable once CheckNamespace
namespace ModelView
{
	#region ErrorReport

	public static class ErrorReport
	{
		private const string APPLICATION_WILL_BE_CLOSED =
			"\n\nApplication will now be closed.";
		private const string EXCEPTION_REPORT_HAS_BEEN_SENT =
			"The report has been sent successfully. We will start working on fixing this error. " +
			"We are sorry for inconvenience and appreciate your help.";
		private const string EXCEPTION_REPORT_HAS_BEEN_SENT_TO_DEV =
			"The attempt to send a report also has failed. If this error happens again, please call " +
			"our Customer Support for help. We are sorry for inconvenience and appreciate your help";

		public static void HandleError(Exception exception, ErrorReportType errorType = ErrorReportType.NonCriticalError,
			string reportTags = "", bool anonymous = false)
		{
			Logger.Instance.Exception(exception, $"{nameof(HandleError)}|{errorType}");

			if (exception is FileNotFoundException fileNotFoundException)
			{
				// fusion log (if any)
				Logger.Instance.Info(
					$"Assembly: {fileNotFoundException.FileName}\r\n" +
					$"Log: {fileNotFoundException.FusionLog}");
			}

			// Logging runs before this check, so a null exception still reaches the logger but is
			// never shown or reported.
			if (exception == null)
			{
				return;
			}

			var reportGist = $"{nameof(HandleError)}|{errorType}|{reportTags ?? ""}";

			// display error dialog...
			var stage = 0;
			try
			{
				// stage stays 0 only if this call throws; later failures leave it at 1, so the
				// catch can tell which step failed.
				var dialogResult = ErrorReportDialog.ShowDialog(exception, errorType);
				++stage;
				if (dialogResult)
				{
					// The gist string is passed as the report's tags, so it appears in both the
					// Gist and Tags fields.
					var userMsg = TryPostReport(exception, reportGist, anonymous)
						? EXCEPTION_REPORT_HAS_BEEN_SENT
						: EXCEPTION_REPORT_HAS_BEEN_SENT_TO_DEV;

					// exit is set
					if (errorType == ErrorReportType.Fatal)
					{
						// This only extends the message text; nothing in this method exits the
						// application.
						userMsg += APPLICATION_WILL_BE_CLOSED;
					}

					new MessageService().ShowMessage(userMsg);
				}
			}
			catch (Exception e)
			{
				// prepares message...
				var errMsg = "Failed to launch an error dialog:";
				if (stage == 0)
				{
					var userMsg =
						APPLICATION_WILL_BE_CLOSED +
						"\r\n\r\nYou may require Microsoft .NET Framework " +
						"redistributable to be installed.\r\n";

					if (Application.Current?.MainWindow == null)
					{
						userMsg +=
							"\r\nDetails:\r\n\r\n";
					}

					// Here the dialog never appeared, so the report goes out without asking, and
					// errMsg becomes the sent or not-sent text.
					errMsg = TryPostReport(exception, reportGist + "\r\n" + userMsg, anonymous)
						? EXCEPTION_REPORT_HAS_BEEN_SENT
						: EXCEPTION_REPORT_HAS_BEEN_SENT_TO_DEV;
				}

				// deferred CLR exception (since prologue may not be available)...
				if (Application.Current?.MainWindow != null)
				{
					// Without a main window nothing is rethrown and the failure ends inside this
					// catch.
					throw new ClientErrorDialogFailedException(errMsg, e);
				}
			}
		}

		private static bool TryPostReport(Exception exception, string message, bool anonymous)
		{
			// Any failure in building or posting the report is logged and turned into false, so
			// HandleError never sees an exception from posting.
			try
			{
				var report = exception.ToReportJson(message);
				if (anonymous)
				{
					ErrorReportService.PostReportAnonymous(report);
				}
				else
				{
					ErrorReportService.PostReport(report);
				}
				Logger.Instance.Info($"{nameof(TryPostReport)}");

				return true;
			}
			catch (Exception ex)
			{
				Logger.Instance.Exception(ex, nameof(TryPostReport));
			}

			return false;
		}
	}

	#endregion ErrorReport
}
