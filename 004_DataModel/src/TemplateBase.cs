/*
 * Holds a template's name, description, hot key, flags, RefID and favorite flag in a private
 * struct that backup, restore and copy assign whole, and maps them to XML elements. RefID is the
 * template's identity: Equals and GetHashCode use only it, and changing it calls the subclass's
 * RefIdChanged hook. A system template with no stored hot key gets a default chosen by its name.
 * IsSystemTemplate, IsFactoryDefaultTemplate and SourcePath sit outside the struct, so this class
 * does not persist, copy, back up or restore them.
 */
namespace DataModel
{
    using System;
    using Utility.Helpers;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Transactional object to store, retrieve and manipulate a template description.
    /// </summary>
    public abstract class TemplateBase : Entity
    {
        private MyData current;
        private MyData? backup;

        #region Public Properties
        public string Name
        {
            get { return current.Name.EmptyIfNull(); }
            set { this.SetAndNotifyAfter(ref current.Name, value.EmptyIfNull(), "Name"); }
        }

        public string Description
        {
            get { return current.Description.EmptyIfNull(); }
            set { SetWithNotification(ref current.Description, value.EmptyIfNull(), "Description"); }
        }

        public string HotKey
        {
            get { return current.HotKey; }
            set { this.SetWithNotification(ref current.HotKey, value, "HotKey"); }
        }

        public int Flags
        {
            get { return current.Flags; }
            set { SetWithNotification(ref current.Flags, value, "Flags"); }
        }

        public Guid RefID
        {
            get { return current.RefID; }
            set
            {
                // Assigning the current value returns early, so no notifications fire and
                // RefIdChanged isn't called.
                if (value.Equals(this.RefID)) return;

                this.NotifyPropertyChanging("RefID");
                current.RefID = value;
                // The hook runs after the new value is stored and before the changed notification,
                // so it can already read the updated RefID.
                RefIdChanged(value);
                this.NotifyPropertyChanged("RefID");
            }
        }

        protected abstract void RefIdChanged(Guid newRefId);

        public bool IsFavorite
        {
            get { return current.IsFavorite; }
            set { SetWithNotification(ref current.IsFavorite, value, "IsFavorite"); }
        }

        public bool IsSystemTemplate { get; set; }

        public bool IsFactoryDefaultTemplate { get; set; }

        public bool IsUserTemplate
        {
            // Any template not flagged as system counts as a user template, including one whose
            // flag was never set.
            get => !IsSystemTemplate;
        }

        #endregion
        #region Private Methods

        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // Name is read before HotKey because the default hot key is looked up by name.
            current.Name = XmlHelper.GetStringValue(element, "Name");
            current.Description = XmlHelper.GetStringValue(element, "Description");
            current.Flags = XmlHelper.GetIntValue(element, "Flags", 0);
            // Guid.Parse throws when the element holds no valid GUID, so every stored template
            // must carry a RefID.
            current.RefID = Guid.Parse(XmlHelper.GetStringValue(element, "RefID"));
            // A missing HotKey element falls back to the default, which depends on
            // IsSystemTemplate as it stood before reading.
            current.HotKey = XmlHelper.GetStringValue(element, "HotKey") ?? GetDefaultHotKey();
            current.IsFavorite = XmlHelper.GetBoolValue(element, "IsFavorite", false);
        }

        public string GetDefaultHotKey()
        {
            // Only system templates get defaults; a user template with no stored hot key keeps
            // none.
            if (IsUserTemplate) return null;
            
            // Matching is exact and case-sensitive; any other name gets no hot key.
            switch (Name)
            {
                case "Short Trend":
                    return "F6";
                case "Standard":
                    return "F7";
                case "Long Trend":
                    return "F8";
                case "PHighLow":
                    return "F5";
                case "Bars":
                    return "F12";
                case "Triple":
                    return "F9";
                case "Medium Trend":
                    return "F11";
            }
            return null;
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            writer.WriteElementString("Name", current.Name);
            writer.WriteElementString("Description", current.Description);
            XmlHelper.WriteElementInt(writer, "Flags", current.Flags);
            XmlHelper.WriteElementGuid(writer, "RefID", current.RefID);
            // A system template without a stored hot key writes its default, so the file then
            // holds it explicitly; when there is no key at all, the element is omitted.
            var hk = current.HotKey ?? GetDefaultHotKey();
            if (hk != null)
            {
                writer.WriteElementString("HotKey", hk);
            }
            XmlHelper.WriteElementBool(writer, "IsFavorite", current.IsFavorite);
        }

        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);
            ID = 0; // new Template created, needs new unique ID when saved
            TemplateBase copy = source as TemplateBase;
            if (copy != null)
            {
                // Copies every struct field, RefID included, so the copy compares equal to its
                // source under Equals.
                current = copy.current;
            }
        }

        public override bool Equals(object obj)
        {
            var template = obj as TemplateBase;
            if (template == null) return false;
            // Two templates still holding Guid.Empty from InitializeData compare equal.
            if (template.RefID == RefID) return true;
            return false;
        }

        public override int GetHashCode()
        {
            return RefID.GetHashCode();
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            current.Name = string.Empty;
            current.Description = string.Empty;
            current.Flags = 0;
            current.RefID = Guid.Empty;
            current.IsFavorite = false;
        }

        #region IBackupable Members
        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            backup = current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            backup = null;
        }

        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            current = backup.Value;
            // Requires a prior backup; otherwise Nullable.Value throws InvalidOperationException.
            backup = null;
        }
        #endregion
        #region Data Validation

        protected override void Validate()
        {
            base.Validate();

            // NOTE: Do not put 'required' data validation here unless it is true of all data. 
            // Put them in the specific forms. 
        }

        #endregion
        public override string ToString()
        {
            // Returns the raw stored name, which, unlike the Name property, does not pass through
            // EmptyIfNull.
            return current.Name;
        }
        #endregion //Private Methods
        public string SourcePath { get; set; }

        protected override bool IncludeXmlVersion { get => true; }

        private struct MyData
        {
            public string Name;
            public string Description;
            public Guid RefID;
            public int Flags;
            public string HotKey;
            public bool IsFavorite;
        }
    }
}
