using System.IO;
using System.Threading.Tasks;
using BusinessServer;

namespace ModelView
{
	/// <summary>
	/// Publishes the start page's news file through the data service (BusinessMgr).
	/// </summary>
	internal sealed class Api
	{
		public static Api Instance { get; } = new Api();

		public Task UploadFile(string fileName, bool runAnnouncementsReports) =>
			BusinessMgr.Instance.PublishStartPageFileAsync(File.ReadAllText(fileName), runAnnouncementsReports);
	}
}
