/*
 * Holds the editable state of one announcement for data binding, either blank for a new entry or
 * filled from an AnnouncementData record. Each instance copies the supplied permission options, so
 * ticking a box on one item leaves the shared list and other items untouched. SelectedPermissions
 * reads the ticks back as strings. Setters raise change notifications, and IsRemoved and HideDate
 * also notify their inverted read-only partners.
 */
using Utility.Helpers;
using System.Collections.Generic;
using System.Linq;
using System;

namespace MarketView
{
    internal sealed class AnnouncementItem : ObservableViewModel
    {
        private string _header;
        private string _tail;
        private string _hyperlink;
        private bool _isSelected;
        private bool _isRemoved;
        private bool _isNew;
        private DateTime _dateUtc;
        private bool _hideDate;

        private bool _canMoveUp;
        private bool _canMoveDown;

        /// <summary>
        /// New entries start with empty text, the default story link, the current UTC time and no
        /// permission selected.
        /// </summary>
        public AnnouncementItem(List<SelectableOption> permissions)
        {
            _header = string.Empty;
            _tail = string.Empty;
            _hyperlink = ModelView.ViewModels.Story.DefaultLink;
            IsNew = true;

            DateUtc = DateTime.UtcNow;

            AnnouncementPermissionOptions = permissions
                .Select(p => new SelectableOption(p.Text, p.Value))
                .ToList();
        }

        public AnnouncementItem(List<SelectableOption> permissions, AnnouncementData current)
        {
            _header = current.Header;
            _tail = current.Tail;
            _hyperlink = AnnouncementFormatter.Unescape(current.ContentLink);
            IsNew = false;
            DateUtc = current.DateUtc;

            // Dates before 2000 mark an announcement whose date is not meant to be shown.
            _hideDate = DateUtc.Year < 2000;

            // If the date is hidden, we can assume that the user doesn't intend to move announcements around. Because
            // of that, we can replace the hidden dates with some far-future dates so the announcements will sort as 
            // they were in the source file.
            if (_hideDate)
            {
                // Example: 1950-06-01 becomes 2950-06-01. Adding the same 1000 years to each
                // hidden date keeps their relative order, but the time of day is dropped, so
                // entries on the same day tie.
                DateUtc = new DateTime(DateUtc.Year + 1000, DateUtc.Month, DateUtc.Day);
            }

            AnnouncementPermissionOptions = permissions
                .Select(p => new SelectableOption(p.Text, p.Value))
                .ToList();

            foreach (var o in AnnouncementPermissionOptions)
            {
                // An option is ticked when any stored permission string equals its value converted
                // with ToSafeString, the same conversion SelectedPermissions uses to read it back.
                o.Selected = current.Permissions.IsAny(p => p == o.Value.ToSafeString());
            }
        }

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value, nameof(Header)); }
        }

        public string Tail
        {
            get { return _tail; }
            set { SetProperty(ref _tail, value, nameof(Tail)); }
        }

        public string Hyperlink
        {
            get { return _hyperlink; }
            set { SetProperty(ref _hyperlink, value, nameof(Hyperlink)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, nameof(IsSelected)); }
        }

        public bool IsRemoved
        {
            get { return _isRemoved; }
            // Also raises IsAvailable, which is computed from this field.
            set { SetPropertyWithDependents(ref _isRemoved, value, "IsRemoved", "IsAvailable"); }
        }

        public bool IsNew
        {
            get { return _isNew; }
            // Set only by the constructors and raises no change notification.
            private set { _isNew = value; }
        }

        public DateTime DateUtc
        {
            get { return _dateUtc; }
            set { SetProperty(ref _dateUtc, value, nameof(DateUtc)); }
        }

        public bool HideDate
        {
            get { return _hideDate; }
            // Also raises ShowDate, its inverse.
            set { SetPropertyWithDependents(ref _hideDate, value, "HideDate", "ShowDate"); }
        }

        public bool ShowDate
        {
            get { return !_hideDate; }
        }

        public bool IsAvailable
        {
            get { return !_isRemoved; }
        }

        public bool CanMoveUp
        {
            get { return _canMoveUp; }
            set { SetProperty(ref _canMoveUp, value, nameof(CanMoveUp)); }
        }

        public bool CanMoveDown
        {
            get { return _canMoveDown; }
            set { SetProperty(ref _canMoveDown, value, nameof(CanMoveDown)); }
        }

        public List<SelectableOption> AnnouncementPermissionOptions { get; private set; }

        /// <summary>
        /// The result is lazily filtered, so it reflects the Selected flags when it is enumerated,
        /// not when this method is called.
        /// </summary>
        public IEnumerable<string> SelectedPermissions()
        {
            return AnnouncementPermissionOptions
                .Where(i => i.Selected)
                .Select(i => i.Value.ToSafeString());
        }
    }
}
