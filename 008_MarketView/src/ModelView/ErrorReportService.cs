using BusinessServer;

namespace ModelView
{
	/// <summary>
	/// Sends error reports to the data service through BusinessMgr.
	/// </summary>
	internal static class ErrorReportService
	{
		public static void PostReport(string report) => BusinessMgr.Instance.SaveErrorReport(report);

		public static void PostReportAnonymous(string report) => BusinessMgr.SaveErrorReportAnonymous(report);
	}
}
