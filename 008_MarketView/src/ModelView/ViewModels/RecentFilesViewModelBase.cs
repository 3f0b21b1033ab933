using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using MarketView;

namespace ModelView.ViewModels
{
    /// <summary>
    /// The recently used documents of one file type, most recent first, kept in the user's
    /// settings (RecentFilesStore), and the one of them opened at startup (the application's
    /// StartupItems).
    /// </summary>
    internal abstract class RecentFilesViewModelBase : ObservableViewModel
    {
        private readonly DocumentFileType fileType;

        protected RecentFilesViewModelBase(DocumentFileType fileType)
        {
            this.fileType = fileType;
        }

        public event EventHandler OnRecentFilesChanged;

        public IEnumerable<string> RecentFiles => RecentFilesStore.GetRecentFiles(fileType) ?? Enumerable.Empty<string>();

        public string StartupFile => ModelView.Models.ApplicationContext.Instance.StartupItems.GetStartupFile(fileType);

        public bool IsStartupFile(string fileName) => StartupFile != null && string.Equals(StartupFile, fileName, StringComparison.OrdinalIgnoreCase);

        public void SetStartupFile(string fileName)
        {
            ModelView.Models.ApplicationContext.Instance.StartupItems.OpenAtStartup(fileType, fileName);
            OnPropertyChanged(nameof(StartupFile));
        }

        /// <summary>
        /// Puts the file first, as the one used last.
        /// </summary>
        public void AddRecentFile(string fileName) => Save(new[] { fileName }.Concat(Others(fileName)));

        public void AddItem(string fileName) => AddRecentFile(fileName);

        /// <summary>
        /// Appends the file after the others, keeping their order (as a migrated list is read).
        /// </summary>
        public void Add(string fileName) => Save(Others(fileName).Concat(new[] { fileName }));

        /// <summary>
        /// Puts the file that was used last back in first place; a file not in the list is ignored.
        /// </summary>
        public void RestoreLastPosition(string fileName)
        {
            if (RecentFiles.Any(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)))
                AddRecentFile(fileName);
        }

        public void RemoveRecentFile(string fileName) => Save(Others(fileName));

        private IEnumerable<string> Others(string fileName) =>
            RecentFiles.Where(f => !string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)).ToList();

        private void Save(IEnumerable<string> files)
        {
            RecentFilesStore.SaveRecentFiles(fileType, files.Where(f => !string.IsNullOrEmpty(f)).ToList());
            OnPropertyChanged(nameof(RecentFiles));
            OnRecentFilesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
