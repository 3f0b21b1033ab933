using System;
using System.Collections.Generic;
using BusinessServer;
using Utility.Logging;

namespace ModelView
{
	/// <summary>
	/// The custom views' folder (PathManager's user templates, whose templates TemplateManager
	/// reads) and the data service account the credentials belong to.
	/// </summary>
	internal sealed class ApplicationSettings
	{
		public static ApplicationSettings Instance { get; } = new ApplicationSettings();

		public static ApplicationSettings Settings => Instance;

		public string TemplateLocation => DataMgr.Paths.UserTemplatesDirectory;

		/// <summary>
		/// The extensions of the chart templates and of the tiled layouts, without their dot.
		/// </summary>
		public string TemplateExtension => DataMgr.Paths.TemplateExtension.TrimStart('.');

		public string NamedLayoutExtension => DataMgr.Paths.TileTemplateExtension.TrimStart('.');

		/// <summary>
		/// The data service account (provider) whose credentials the account dialog edits.
		/// </summary>
		public string SharedCredentialsInDSANameInstance => DataMgr.GlobalSettings.Name;

		/// <summary>
		/// Makes the folder the custom views' folder and reads its templates and layouts again;
		/// false when the folder could not be recorded or a template not read.
		/// </summary>
		public bool ReadTemplates(string location)
		{
			if (!DataMgr.Paths.ChangeUserTemplatesDirectory(location))
				return false;
			var exceptions = new List<Exception>();
			TemplateManager.Instance.ClearUserTemplates();
			TemplateManager.Instance.LoadUserTemplates(exceptions);
			TemplateManager.Instance.ClearTileTemplates();
			TemplateManager.Instance.LoadTileTemplates(exceptions);
			exceptions.ForEach(e => Log.Error(e));
			return exceptions.Count == 0;
		}
	}

	/// <summary>
	/// The data layer that the settings dialog re-initialises a template's indicators through.
	/// </summary>
	internal static class DataModelServices
	{
		public static DataMgr Broker => DataMgr.Instance;
	}
}
