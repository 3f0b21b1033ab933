namespace Shared.ModelView.Resources
{
	/// <summary>
	/// The account dialog's prompts. Their text is in the program's string table, which is not in
	/// the sources, so each answers an empty string.
	/// </summary>
	internal static class DialogHost
	{
		public static string UserNameAlreadyInUsePrompt => string.Empty;
	}
}
