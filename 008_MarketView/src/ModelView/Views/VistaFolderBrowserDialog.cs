namespace ModelView.Views
{
	/// <summary>
	/// The folder dialog of Windows Forms, answering like a WPF dialog: true for OK.
	/// </summary>
	internal sealed class VistaFolderBrowserDialog
	{
		public bool ShowNewFolderButton { get; set; }

		public string SelectedPath { get; set; }

		public bool? ShowDialog()
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath ?? string.Empty })
			{
				var result = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
				if (result)
					SelectedPath = dialog.SelectedPath;
				return result;
			}
		}
	}
}
