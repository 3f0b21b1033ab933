using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using BusinessServer;
using MarketView;
using ModelView.Properties;

namespace ModelView.Models
{
    /// <summary>
    /// The documents the program opens at startup, at most one per document type, kept in the
    /// user's settings as "type|path" entries.
    /// </summary>
    public sealed class StartupItems
    {
        private readonly Dictionary<DocumentFileType, string> files = new Dictionary<DocumentFileType, string>();

        internal StartupItems()
        {
            foreach (var entry in Settings.Default.StartupFiles ?? new StringCollection())
            {
                var parts = entry.Split(new[] { '|' }, 2);
                if (parts.Length == 2 && Enum.TryParse(parts[0], out DocumentFileType type))
                    files[type] = parts[1];
            }
        }

        public bool Contains(DocumentFileType type) => files.ContainsKey(type);

        /// <summary>
        /// The document of this type opened at startup, or null.
        /// </summary>
        public string GetStartupFile(DocumentFileType type) => files.TryGetValue(type, out var fileName) ? fileName : null;

        /// <summary>
        /// Opens this document at startup in place of any other of its type; null opens none.
        /// </summary>
        public void OpenAtStartup(DocumentFileType type, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                files.Remove(type);
            else
                files[type] = fileName;
        }

        public void Save()
        {
            var entries = new StringCollection();
            foreach (var pair in files)
                entries.Add(pair.Key + "|" + pair.Value);
            Settings.Default.StartupFiles = entries;
            SettingsExtensions.SaveWithRetry(Settings.Default);
        }
    }
}
