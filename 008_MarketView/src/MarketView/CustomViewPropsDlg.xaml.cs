/*
 * Wraps a stored template as an editable custom-view entry and moves its values back and forth.
 * The template constructor or CopyFrom fills the entry's fields, and WriteTo copies the edited
 * values back onto a template. FindExisting looks up a catalog entry with the same name, for the
 * base class to use.
 */
using DataModel;
using System;
using System.Linq;

namespace MarketView {
    internal sealed class CustomViewEntry : CustomViewBase {
        internal CustomViewEntry() {
        }
        /// <summary>
        /// Name and hot key are trimmed on load, and the trimmed name also becomes the original
        /// name, so later comparisons are made against the trimmed form.
        /// </summary>
        internal CustomViewEntry(Template template) : this() {
            if (template is null) {
                throw new ArgumentNullException(ResourceStrings.Lookup(148822));
            }
            _id = template.Id;
            _name = _originalName = template.Name.Trim();
            string hotKey = template.HotKey;
            _hotKey = hotKey == null ? null : hotKey.Trim();
            _description = template.Description;
            IsFavorite = template.IsFavorite;
            _sourcePath = template.SourcePath;
        }
        internal void CopyFrom(CustomViewManager manager, CustomViewEntry source, string name) {
            // The manager state is filled in first; the fields are then set from the source under
            // the new name, and Refresh runs last, after all values are in place.
            PopulateFrom(manager);
            _id = source._id;
            _name = _originalName = name;
            _hotKey = source.HotKey.Trim();
            _description = source.Description;
            _sourcePath = source.SourcePath;
            Refresh();
        }
        /// <summary>
        /// Only Name, Description, HotKey, IsHidden and IsFavorite are written; the template's id
        /// and source path are left unchanged.
        /// </summary>
        internal void WriteTo(Template template) {
            template.Name = Name;
            template.Description = Description;
            template.HotKey = HotKey.Trim();
            template.IsHidden = IsHidden;
            template.IsFavorite = IsFavorite;
        }
        protected override CustomViewBase FindExisting() {
            // string.Equals with two strings compares ordinally, so "Daily" and "daily" count as
            // different names.
            return EntryCatalog.AllEntries.FirstOrDefault(entry => string.Equals(entry.Name, Name));
        }
    }
}
