using System.Windows;

namespace ModelView.Views
{
	/// <summary>
	/// A plain window that hosts a view given as its content, such as the start page's editor.
	/// </summary>
	internal sealed class ModelessWindowHost : Window
	{
	}
}
