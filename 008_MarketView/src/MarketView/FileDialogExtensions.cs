namespace MarketView
{
	using System;
	using ModelView.Services;

	/// <summary>
	/// Useful extension methods for concrete <see cref="IFileDialogService"/> implementations.
	/// </summary>
	internal static class FileDialogExtensions
	{
		#region Methods

		/// <summary>
		/// Runs the dialog.
		/// </summary>
		/// <param name="service">Service to extend</param>
		/// <param name="fileType">The only appropriated type</param>
		public static FileDialogResult ShowDialog(this IFileDialogService service, FileFilter fileType)
		{
			// Both overloads open a dialog with this single type, preselected, and give no
			// suggested place. So only the remembered folder for the type applies.
			if (service == null)
			{
				throw new ArgumentNullException("Service");
			}
			if (fileType == null)
			{
				throw new ArgumentNullException("FileType");
			}

			return service.ShowOpenDialog(new FileFilter[] { fileType }, fileType, null, null);
		}

		/// <summary>
		/// Runs the dialog.
		/// </summary>
		/// <param name="service">Service to extend</param>
		/// <param name="fileType">The only appropriated type</param>
		/// <param name="initialFileName">Fill the dialog with string</param>
		public static FileDialogResult ShowDialog(this IFileDialogService service, FileFilter fileType, string initialFileName)
		{
			if (service == null)
			{
				throw new ArgumentNullException("Service");
			}
			if (fileType == null)
			{
				throw new ArgumentNullException("FileType");
			}
			
			// A blank initialFileName leaves the dialog's file name field unchanged.
			return service.ShowOpenDialog(new FileFilter[] { fileType }, fileType, initialFileName, null);
		}

		#endregion // Methods
	}
}
