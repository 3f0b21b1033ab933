/*
 * Stores a category's group ID, alternate group ID, name and description in one struct, current,
 * exposed through properties whose setters raise changing and changed notifications only when the
 * value differs. The same struct is filled from and written to XML, copied whole by DoCopy, and
 * snapshotted into backup by DoBackupInstanceData so DoRestoreInstanceData can put it back. Every
 * field is a long or a string, so a plain struct assignment gives a complete copy that later edits
 * to current cannot reach.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
    /// <summary>
    /// Entity for storing category information.
    /// </summary>
    [Serializable]
    public class Category : Entity
    {
        #region MyData

        private struct MyData
        {
            public long GroupId { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public long AltGroupId { get; set; }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Backup data storage (used with editable objects).
        /// </summary>
        private MyData? backup;

        /// <summary>
        /// All current entity data.
        /// </summary>
        private MyData current;

        #endregion

        #region Public Properties

        public long GroupId
        {
            get => current.GroupId;
            // Equal values return early, so setting the same ID twice raises no notifications.
            set
            {
                if (value.Equals(GroupId)) return;
                
                this.NotifyPropertyChanging("GroupId");
                current.GroupId = value;
                this.NotifyPropertyChanged("GroupId");
            }
        }

        public long AltGroupId
        {
            get => current.AltGroupId;
            set
            {
                if (value.Equals(current.AltGroupId)) return;
                
                this.NotifyPropertyChanging("AltGroupId");
                current.AltGroupId = value;
                this.NotifyPropertyChanged("AltGroupId");
            }
        }

        public string Name
        {
            // Replaces a null stored name with an empty string on first read, so this getter never
            // returns null.
            get
            {
                if (current.Name == null)
                {
                    current.Name = string.Empty;
                }

                return current.Name;
            }
            // null counts as empty: over "Books" it stores "" and notifies, while over "" it does
            // nothing. Any other value is stored only if it differs; "Books" to "books" notifies
            // because string Equals is case-sensitive.
            set
            {
                if (value == null && !Name.Equals(string.Empty))
                {
                    this.NotifyPropertyChanging("Name");
                    current.Name = string.Empty;
                    this.NotifyPropertyChanged("Name");
                    return;
                }
                if ((value ?? string.Empty).Equals(Name)) return;
                
                this.NotifyPropertyChanging("Name");
                current.Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public string Description
        {
            get
            {
                if (current.Description == null)
                {
                    current.Description = string.Empty;
                }

                return current.Description;
            }
            // Follows the same null-as-empty rule as Name.
            set
            {
                if (value == null && !Description.Equals(string.Empty))
                {
                    this.NotifyPropertyChanging("Description");
                    current.Description = string.Empty;
                    this.NotifyPropertyChanged("Description");
                    return;
                }
                if ((value ?? string.Empty).Equals(Description)) return;
                
                this.NotifyPropertyChanging("Description");
                current.Description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        #endregion

        #region Public Constructors

        public Category()
        {
        }

        #endregion

        #region IXmlReader

        /// <summary>
        /// Base data is read first, and GroupId and AltGroupId fall back to 0 when absent. Fields
        /// are set on current directly, so reading raises no property notifications.
        /// </summary>
        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            current.GroupId = XmlHelper.GetLongValue(element, "GroupId", 0);
            current.Name = XmlHelper.GetStringValue(element, "Name");
            current.Description = XmlHelper.GetStringValue(element, "Description");
            current.AltGroupId = XmlHelper.GetLongValue(element, "AltGroupId", 0);
        }

        /// <summary>
        /// Writes the element names DoReadXml looks up, after the base entity's elements.
        /// </summary>
        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);
            XmlHelper.WriteElementLong(writer, "GroupId", current.GroupId);
            writer.WriteElementString("Name", this.current.Name);
            writer.WriteElementString("Description", current.Description);
            XmlHelper.WriteElementLong(writer, "AltGroupId", current.AltGroupId);
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Only a Category source has its four fields copied; any other source gets only the base
        /// copy.
        /// </summary>
        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            if (source is Category theSource)
            {
                current = theSource.current;
            }
        }

        #endregion

        #region IEditableEntity Overrides

        /// <summary>
        /// Resets both IDs to 0 and both strings to empty.
        /// </summary>
        protected override void InitializeData()
        {
            base.InitializeData();

            current.GroupId = 0;
            current.Name = string.Empty;
            current.Description = string.Empty;
            current.AltGroupId = 0;
        }

        /// <summary>
        /// The struct assignment snapshots all four fields; strings are immutable, so later edits
        /// cannot alter the backup.
        /// </summary>
        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();

            this.backup = current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();

            backup = null;
        }

        /// <summary>
        /// Needs a backup from DoBackupInstanceData first: with backup null, Value throws
        /// InvalidOperationException. The backup is cleared after use, so a second restore throws
        /// too.
        /// </summary>
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();

            // ReSharper disable once PossibleInvalidOperationException
            current = backup.Value;
            backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
        }

        #endregion
    }
}
