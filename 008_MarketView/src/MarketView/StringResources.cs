namespace Utility
{
	/// <summary>
	/// The messages of the start page's editor and publisher. Their text is in the program's
	/// string table, which is not in the sources, so each answers an empty string.
	/// </summary>
	internal static class StringResources
	{
		public static string Annotation_UploadError => string.Empty;
		public static string Annotation_UploadErrorCTA => string.Empty;
		public static string Announcemets_PublishE => string.Empty;
		public static string Announcemets_PublishM => string.Empty;
		public static string FileOperations_HomePageEditorTitle => string.Empty;
		public static string Homepage_CheckFailed => string.Empty;
		public static string Homepage_NewerVersionMessage => string.Empty;
		public static string Homepage_PublishSuccess => string.Empty;
		public static string Homepage_RestoreError => string.Empty;
		public static string Homepage_RestoreFailed => string.Empty;
		public static string RestoreStartPageMessage => string.Empty;
		public static string Submit => string.Empty;
	}
}
