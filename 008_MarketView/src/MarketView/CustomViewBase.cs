using System;
using System.IO;
using System.Linq;
using BusinessServer;

namespace MarketView
{
    /// <summary>
    /// Editable entry of the custom views dialog: the name, hot key, description and flags of one
    /// template (CustomViewEntry) or tiled template (TiledTemplateItem), checked against the other
    /// entries of the dialog's list.
    /// </summary>
    internal abstract class CustomViewBase : ObservableViewModel
    {
        protected long _id;
        protected string _name;
        protected string _originalName;
        protected string _hotKey;
        protected string _description;
        protected string _sourcePath;
        private bool _isFavorite;
        private bool _isHidden;

        /// <summary>
        /// The list this entry belongs to, set by PopulateFrom; the duplicate check searches it.
        /// </summary>
        protected CustomViewManager EntryCatalog { get; private set; }

        /// <summary>
        /// Id of the template the entry was read from.
        /// </summary>
        public long Identifier
        {
            get => _id;
            set => _id = value;
        }

        public string Name
        {
            get => _name;
            set => SetPropertyWithDependents(ref _name, value, nameof(Name), nameof(DisplayNameTrimmed), nameof(IsDuplicateName), nameof(IsNameError), nameof(NameError));
        }

        /// <summary>
        /// The name the entry had when it was read or copied; an unchanged name is never a duplicate.
        /// </summary>
        public string OriginalName
        {
            get => _originalName;
            set => SetProperty(ref _originalName, value);
        }

        public string HotKey
        {
            get => _hotKey;
            set => SetProperty(ref _hotKey, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string SourcePath
        {
            get => _sourcePath;
            set => SetProperty(ref _sourcePath, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public bool IsHidden
        {
            get => _isHidden;
            set => SetProperty(ref _isHidden, value);
        }

        public string DisplayNameTrimmed => Name?.Trim() ?? "";

        /// <summary>
        /// Reference id of the template with this entry's id, or Guid.Empty when there is none.
        /// </summary>
        public Guid RefId => TemplateManager.Instance.Templates.FirstOrDefault(t => t.Id == _id)?.RefID ?? Guid.Empty;

        /// <summary>
        /// True when the name was changed to the name of another entry of the list.
        /// </summary>
        public bool IsDuplicateName => EntryCatalog != null && !string.Equals(Name, OriginalName) && FindExisting() != null;

        /// <summary>
        /// A name is needed to store the view in a file of that name.
        /// </summary>
        public bool IsNameError => string.IsNullOrWhiteSpace(Name) || Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;

        /// <summary>
        /// The message for an invalid name. Its text belongs to the program's string table, which
        /// is not in the sources, so it is empty here.
        /// </summary>
        public string NameError => IsNameError ? "" : null;

        /// <summary>
        /// The entry of the list with this entry's name, or null.
        /// </summary>
        protected abstract CustomViewBase FindExisting();

        internal virtual void PopulateFrom(CustomViewManager manager)
        {
            EntryCatalog = manager;
        }

        /// <summary>
        /// Joins the list under a new name, as a fresh entry does.
        /// </summary>
        internal void PopulateFrom(CustomViewManager manager, string name)
        {
            PopulateFrom(manager);
            OriginalName = Name = name;
        }

        internal void CopyFrom(CustomViewManager manager) => PopulateFrom(manager);

        internal void CopyFrom(CustomViewManager manager, string name) => PopulateFrom(manager, name);

        /// <summary>
        /// Commits the current name as the entry's stored name.
        /// </summary>
        internal void SaveView()
        {
            OriginalName = Name;
        }

        /// <summary>
        /// Raises the change of every property after the fields were set directly.
        /// </summary>
        protected void Refresh()
        {
            OnPropertyChangedEx(nameof(Identifier), nameof(Name), nameof(OriginalName), nameof(HotKey), nameof(Description), nameof(SourcePath),
                nameof(IsFavorite), nameof(IsHidden), nameof(DisplayNameTrimmed), nameof(IsDuplicateName), nameof(IsNameError), nameof(NameError));
        }
    }
}
