/*
 * Holds the outcome of a file dialog, the chosen file name and filter; the parameterless form
 * leaves both null for a cancelled or failed dialog.
 */
namespace ModelView.Services
{
    using MarketView;

    internal sealed class FileDialogResult {
        private readonly string _fileName;
        private readonly FileFilter _selectedFileType;
        public FileDialogResult() : this(null, null) { }
        public FileDialogResult(string fileName, FileFilter selectedFileType) {
            _fileName = fileName;
            _selectedFileType = selectedFileType;
        }

        /// <summary>
        /// False if either value is null, which includes a confirmed dialog whose FilterIndex
        /// matched no filter.
        /// </summary>
        public bool IsValid {
            get { return FileName != null && SelectedFileType != null; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public FileFilter SelectedFileType
        {
            get { return _selectedFileType; }
        }
    }
}
