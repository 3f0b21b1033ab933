using DataModel;

namespace ModelView.Models
{
	/// <summary>
	/// A template being edited, such as the default template whose indicator columns the settings
	/// dialog restores.
	/// </summary>
	public sealed class EditSession
	{
		public EditSession(Template template)
		{
			Template = template;
		}

		public Template Template { get; }
	}
}
