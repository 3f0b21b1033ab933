namespace MarketView
{
	using System;

	/// <summary>
	/// Filter for obtaining an extension string.
	/// </summary>
	internal sealed class FileFilter
	{
		#region Fields

		private readonly string _fileDescription;
		private readonly string _fileExtension;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Creates a new FileFilter.
		/// </summary>
		/// <param name="fileDescription">The description of the file</param>
		/// <param name="fileExtension">A string wich contains one or more valid extensions for the fileExtension, it must begin with a '.'</param>
		public FileFilter(string fileDescription, string fileExtension)
		{
			if (string.IsNullOrWhiteSpace(fileDescription)) {
				throw new ArgumentException("FileDescription");
			}
			if (string.IsNullOrWhiteSpace(fileExtension)) {
				throw new ArgumentException("fileExtension");
			}
			// A leading '.' is required because GetDialogFilter builds patterns by prefixing '*'.
			// Only the first character is checked.
			if (fileExtension[0] != '.') {
				throw new ArgumentException("fileExtension must contain a valid file format, it could be one or more file extensions; must begin with a '.'");
			}
			_fileDescription = fileDescription;
			_fileExtension = fileExtension;
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets FileDescription
		/// </summary>
		public string Description {
			get {
				return _fileDescription;
			}
		}

		/// <summary>
		/// Gets FileExtension
		/// </summary>
		public string FileExtension {
			get {
				return _fileExtension;
			}
		}

		#endregion // Properties
	}
}
