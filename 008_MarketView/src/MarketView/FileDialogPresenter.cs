namespace MarketView
{
	using Microsoft.Win32;
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel.Composition;
	using System.Linq;
	using Utility.Helpers;
	using ModelView;
	using ModelView.Services;
using System.IO;
using System.Diagnostics;
using ModelView.Views;

	/// <summary>
	/// Concrete <see cref="IFileDialogService"/> based on the standard Open/SaveFileDialog.
	/// </summary>
	[Export(typeof(IFileDialogService))]
	internal sealed class FileDialogPresenter : IFileDialogService
	{
		#region Overridables

		/// <summary>
		/// Shared by every instance and keyed by the first extension of a file type. The value is
		/// the folder of the last file picked for that type. It is filled from the settings only
		/// while empty.
		/// </summary>
		private static readonly Dictionary<string, string> _lastSavedPlaces = new Dictionary<string, string>();

		#endregion // Overridables

		#region Properties

		/// <summary>
		/// Gets DefaultFileName
		/// </summary>
		public string DefaultFileName 
		{ 
			get;
			private set;
		}

		/// <summary>
		/// Gets DefaultFileType
		/// </summary>
		public FileFilter DefaultFileType 
		{ 
			get;
			private set;
		}

		/// <summary>
		/// Gets DialogType
		/// </summary>
		public RunMode FileDialogType 
		{ 
			get;
			private set;
		}

		/// <summary>
		/// Gets FileTypeFilter
		/// </summary>
		public IEnumerable<FileFilter> FileTypes 
		{ 
			get;
			private set;
		}

		/// <summary>
		/// Gets/sets Result
		/// </summary>
		public FileDialogResult Result 
		{ 
			get;
			set;
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Runs the dialog.
		/// </summary>
		/// <param name="filter">Determinates the appropriated types</param>
		/// <param name="typeSelected">Initial type to select</param>
		/// <param name="initialFileName">Fill the field with string</param>
		/// <param name="initialFileLocation">Initial location where the dialog will open</param>
		public FileDialogResult ShowOpenDialog(IEnumerable<FileFilter> filter, FileFilter typeSelected, string initialFileName, FileDialogCustomPlace initialFileLocation) {
			if (filter == null) {
				throw new ArgumentNullException("Filter");
			}
			if (!filter.Any()) {
				throw new InvalidOperationException("Filter was empty");
			}

			// typeSelected is not checked here. A null reaches the inner ShowDialog inside the
			// try, so it comes back as a reported non-critical error with an empty result.
			return ShowDialog(new OpenFileDialog(), filter, typeSelected, initialFileName, initialFileLocation);
		}

		/// <summary>
		/// Runs the dialog.
		/// </summary>
		/// <param name="filter">Determinates the appropriated types</param>
		/// <param name="typeSelected">Initial type to select</param>
		/// <param name="initialFileName">Fill the field with string</param>
		public FileDialogResult ShowSaveDialog(IEnumerable<FileFilter> filter, FileFilter typeSelected, string initialFileName, FileDialogCustomPlace initialFileLocation)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("Filter");
			}
			if (!filter.Any())
			{
				throw new InvalidOperationException("Filter was empty");
			}
			if (typeSelected == null)
			{
				// Checked before the try, so a null file type reaches the caller as an exception.
				throw new ArgumentNullException("initialFolder");
			}

			return ShowDialog(new SaveFileDialog(), filter, typeSelected, initialFileName, initialFileLocation);
		}

		/// <summary>
		/// Obtiene la estructura de filtros necesaria para el dialogo.
		/// </summary>
		private static string GetDialogFilter(IEnumerable<FileFilter> filter) {
			var filterBuilder = "";
			foreach (var fileType in filter) {
				if (filterBuilder != "")
					filterBuilder += "|";

				// Each extension gets a '*' prefix, and each type becomes a 'Description|patterns'
				// pair. For example, a type with extension '.csv' gives 'CSV|*.csv'.
				var extensions = fileType.FileExtension.Split(';').Select(extension => "*" + extension).Join(";");
				filterBuilder += fileType.Description + "|" + extensions;
			}
			return filterBuilder;
		}

		/// <summary>
		/// Muestra el dialogo, y en caso de no encontrar cualquiera de los dos paths
		/// reintenta la operacion como si fuera la primera vez que se ejecuta el dialogo.
		/// </summary>
		/// <param name="dialog">Dialogo a mostrar</param>
		/// <param name="filter">Filtros/extensiones disponibles</param>
		/// <param name="typeSelected">Extension seleccionada</param>
		/// <param name="initialFileName">Archivo elegido inicialmente</param>
		/// <param name="initialFileLocation">Directorio de arranque</param>
		/// <returns>El resultado de mostrar el dialogo</returns>
		private static FileDialogResult ShowDialog(FileDialog dialog, IEnumerable<FileFilter> filter, FileFilter typeSelected, string initialFileName, FileDialogCustomPlace initialFileLocation)
		{
			// Hacemos un try/catch para capturar el caso en el que tengamos mal
			// la ubicacion inicial en el Settings y poder reintentar
			try
			{
				// The first attempt applies the remembered and suggested folders.
				return ShowDialog(dialog, filter, typeSelected, initialFileName, initialFileLocation, true);
			}
			catch (FileNotFoundException fnfe) {
				// Per the comment above, this covers a bad stored location. The retry drops the
				// places the first attempt added and falls back to safer folders.
				Trace.TraceError("Error to find the synchronized settings of the file dialog: " + fnfe.Message);

				dialog.CustomPlaces.Clear();
				var previousDirectory = dialog.InitialDirectory;
				// If the previous value names an existing file, its drive root is used. Otherwise
				// it is kept only if it is an existing directory, and else cleared so the dialog
				// picks its own start.
				if (!File.Exists(previousDirectory)) {
					dialog.InitialDirectory = Directory.Exists(previousDirectory) ? previousDirectory : "";
				}
				else {
					dialog.InitialDirectory = Path.GetPathRoot(previousDirectory);
				}
				Trace.TraceInformation("  InitialDirectory = " + dialog.InitialDirectory + " (" + previousDirectory + ")");

				var pathFileName = initialFileLocation == null ? null : initialFileLocation.Path;
				// Only a suggested path that is an existing file yields a shortcut, at its drive
				// root. A null path gives no shortcut.
				var localPath = File.Exists(pathFileName) ? FileDialogHelper.GetCustomPlace(Path.GetPathRoot(pathFileName)) : null;
				if (localPath != null) {
					Trace.TraceInformation("  LocalPath: " + localPath.Path + " (" + pathFileName + ")");
					dialog.CustomPlaces.Add(localPath);
				}
				// false skips the saved-place lookup, so the InitialDirectory set above stays. An
				// exception from this retry is not caught by the clause below and reaches the
				// caller.
				return ShowDialog(dialog, filter, typeSelected, initialFileName, localPath, false);

			}
			catch (Exception e) {
				// Any other exception from the first attempt ends here and returns an invalid
				// result.
				ErrorReport.HandleError(e, ErrorReportType.NonCriticalError, "Error on accessing files", false);
				return new FileDialogResult();
			}
		}

		private static FileDialogResult ShowDialog(FileDialog dialog, IEnumerable<FileFilter> filter, FileFilter typeSelected, string initialFileName, FileDialogCustomPlace initialFileLocation, bool bringInitialFileLocation = true) {
			if (typeSelected == null)
			{
				throw new ArgumentNullException("SelectedFileType");
			}

			// For example, '.csv;.txt' gives the key '.csv', so types with the same first
			// extension share one folder.
			var typeSelectedExtension = GetSelectedExtension(typeSelected.FileExtension);

			LoadSavedPlaces();

			if (bringInitialFileLocation) {
				var lastSavedPlace = _lastSavedPlaces.ItemWithKeyOrDefault(typeSelectedExtension);
				var location = initialFileLocation == null ? null : initialFileLocation.Path;
				Trace.TraceInformation(string.Format("  initialFileLocation = {0} => Valor: {1}", location, Directory.Exists(location)));
				if (initialFileLocation != null) {
				    if (Directory.Exists(initialFileLocation.Path)){
					    // The suggestion is added as a shortcut only when it differs from the
					    // remembered folder.
					    if (initialFileLocation.Path != lastSavedPlace)
					    {
						    Trace.TraceInformation("  ContainsKey: " + initialFileLocation.Path);
						    dialog.CustomPlaces.Add(initialFileLocation);
					    }

					    // The suggestion replaces the remembered folder only when none is stored
					    // or the stored one no longer exists.
					    if (string.IsNullOrWhiteSpace(lastSavedPlace) || !Directory.Exists(lastSavedPlace))
					    {
						    lastSavedPlace = initialFileLocation.Path;
					    }
				    }
				}
				Trace.TraceInformation("  _lastSavedPlaces = " + lastSavedPlace);
				// The whole folder is used. For example, 'C:\Data\Reports' opens at 'C:\Data\Reports'.
				dialog.InitialDirectory = lastSavedPlace;
			}

			var filterIndex = filter.IndexOf(typeSelected, null);
			if (filterIndex > -1)
			{
				// FilterIndex is one-based. With no match, the dialog keeps its default.
				dialog.FilterIndex = filterIndex + 1;
			}
			if (!string.IsNullOrWhiteSpace(initialFileName))
			{
				dialog.FileName = initialFileName;
			}
			dialog.Filter = GetDialogFilter(filter);
			if (dialog.ShowDialog() == true)
			{
				// Maps the filter the user ended on back to its FileFilter. An index outside the
				// list gives null, which makes the result invalid.
				var selectedFileType = filter.ElementAtOrDefault(dialog.FilterIndex - 1);

				// Stored under the extension passed in, even when the user switched to another
				// filter.
				_lastSavedPlaces[typeSelectedExtension] = Path.GetDirectoryName(dialog.FileName);

				SaveSavedPlaces();

				return new FileDialogResult(dialog.FileName, selectedFileType);
			}
			return new FileDialogResult();
		}

		private static string GetSelectedExtension(string fileExtension){
		    var allExtensions = fileExtension == null ? null : fileExtension.Split(new [] {';'}, StringSplitOptions.RemoveEmptyEntries);
		    // A null value, or one made only of ';', gives the key "".
		    return allExtensions == null || allExtensions.Length <= 0 ? "" : allExtensions[0];
		}

		private static void LoadSavedPlaces() {
			// Settings are read only while the in-memory map is empty, so they never overwrite
			// entries made in this process.
			if (ModelView.Properties.Settings.Default.LastSavedPlaces != null && ModelView.Properties.Settings.Default.LastSavedPlaces.Count > 0 && _lastSavedPlaces.IsNone())
			{
				foreach (var place in ModelView.Properties.Settings.Default.LastSavedPlaces)
				{
					// Entries are 'extension|folder' as written by SaveSavedPlaces. Entries with
					// fewer than two parts are skipped, and for duplicate keys the first one wins.
					var placeSplitted = place == null ? null : place.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					// Nos aseguramos al menos de que guardamos dos elementos la tecla y el valor
					if (placeSplitted != null && placeSplitted.Length > 1)
					{
						var key = GetSelectedExtension(placeSplitted[0]);
						
						if (!_lastSavedPlaces.ContainsKey(key))
							_lastSavedPlaces.Add(key, placeSplitted[1]);
					}
				}
			}
		}

		private static void SaveSavedPlaces() {
			// The whole collection is rebuilt from the map, replacing what the settings held.
			ModelView.Properties.Settings.Default.LastSavedPlaces = new StringCollection();
			foreach (var place in _lastSavedPlaces)
			{
                ModelView.Properties.Settings.Default.LastSavedPlaces.Add(place.Key + "|" + place.Value);
			}

			SettingsExtensions.SaveWithRetry(ModelView.Properties.Settings.Default);
		}

		#endregion // Methods
	}
}
