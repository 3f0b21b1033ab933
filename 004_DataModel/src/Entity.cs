/*
 * Defines a base domain entity that keeps its ID and Updated time in a private value struct, so a
 * whole snapshot can be copied, restored or dropped in one assignment. Setters go through
 * SetWithNotification, whose changing hook takes that snapshot on the first change of a
 * synchronized entity and marks it Modified; RejectChanges, AcceptChanges and the IEditableObject
 * methods then restore or discard it. Construction and XML reading run in state New, which mutes
 * events and snapshots, and end by moving to Synchronized. Validation rebuilds an error list on
 * each IsValid read, and dates travel as whole minutes since 1970.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
    /// <summary>
    /// Derived entities extend the virtual hooks (InitializeData, DoCopy, DoReadXml, DoWriteXml,
    /// Validate, DoBackupInstanceData, DoRestoreInstanceData, DoClearBackupData); the base
    /// snapshots only its own ID and Updated, so a subclass with more fields must save and restore
    /// them in its overrides.
    /// </summary>
    [Serializable]
    public class Entity : IDomainEntity, IXmlSerializable, IDeserializationCallback, INotifyPropertyChanging, INotifyPropertyChanged, IRevertibleChangeTracking, IChangeTracking, IEditableObject, System.Runtime.Serialization.IExtensibleDataObject
    {
        // define us a value for Jan 1, 1970, to save our time as minutes since that day
        public static readonly DateTime BaseStartDate = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Immutable record of one validation failure; ToStringArray keeps the order class,
        /// property, description, and GetErrors relies on index 1 being the property.
        /// </summary>
        public class Error {
          public string Property { get { return property; } }
          public string ErrorDescription { get { return errorDescription; } }
          public string Class { get { return klazz; } }

          private string property = String.Empty;
          private string errorDescription = String.Empty;
          private string klazz = String.Empty;
          public Error(string klazz, string property, string errorDescription) {
            this.klazz = klazz;
            this.property = property;
            this.errorDescription = errorDescription;
          }
          public override string ToString()
          {
            // For class Task, property Updated and description Bad this yields "Task.Updated:
            // Bad.", the form that a filtered GetErrors call returns.
            return $"{this.klazz}.{property}: {errorDescription}.";
          }
          public List<string> ToStringArray() {
            List<string> parts = new List<string>();
            parts.Add(this.klazz);
            parts.Add(this.property);
            parts.Add(errorDescription);
            return parts;
          }
        }

        /// <summary>
        /// A new entity starts as New, so setters used while setting it up raise no events and take
        /// no snapshot.
        /// </summary>
        public Entity()
        {
            InitializeData();
            state = DataModel.SavedState.New;
        }

        /// <summary>
        /// Only the base fields are copied, without DoCopy, and the result is still New.
        /// </summary>
        public Entity(Entity entity) : this()
        {
            current.ID = entity.ID;
            current.Updated = entity.Updated;
        }

        public long ID
        {
            get { return current.ID; }
            // On a synchronized entity the first new ID snapshots the old values before it is
            // stored.
            set { SetWithNotification(ref current.ID, value); }
        }

        // just create a wrapper for above since we use different names
        public long Id
        {
            get { return ID; }
            set { ID = value; }
        }

        public SavedState SavedState
        {
            get { return state; }
            set
            {
                // Assigns state directly, raising no event and leaving any snapshot as it is.
                if (!value.Equals(state))
                    state = value;
            }
        }

        public override bool Equals(object obj)
        {
            Entity entity = obj as Entity;
            if (entity == null) return false;

            // Identity is the ID alone: two unsaved entities, both with ID 0, compare equal even
            // when their derived types differ.
            return entity.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public static int ConvertDateToKey(DateTime startDate)
        {
            // Rounds the minute count to the nearest int, so one day after BaseStartDate gives
            // 1440 and thirty seconds after it rounds to 0 (Convert.ToInt32 rounds half to even);
            // a date more than int.MaxValue minutes away throws OverflowException.
            return Convert.ToInt32(startDate.Subtract(BaseStartDate).TotalMinutes);
        }

        // This makes it a bit simpler than worrying about null values in the test for similarity
        public static int ConvertDateToKey(DateTime? startDate)
        {
            // A missing date maps to 0, the key that ConvertKeyToDate reads back as
            // DateTime.MinValue.
            if (!startDate.HasValue) return 0;
            return ConvertDateToKey(startDate.Value);
        }

        public static string ConvertDateToKeyString(DateTime? startDate)
        {
            if (!startDate.HasValue) return String.Empty;
            return ConvertDateToKey(startDate.Value).ToString();
        }

        public static DateTime ConvertKeyToDate(long key)
        {
            // Key 0 means no date, so a time exactly at BaseStartDate comes back as
            // DateTime.MinValue; any other key adds that many minutes, e.g. 1440 gives the day
            // after the base.
            if (key == 0)
                return DateTime.MinValue;
            return BaseStartDate.AddMinutes(Convert.ToDouble(key));
        }

        public void Copy(Entity source)
        {
            // Null and self-copy are filtered here, so DoCopy overrides never see them.
            if (source == null) return;
            if (this == source) return;

            DoCopy(source);
        }

        #region Entity protected members...

        // This is in safety of the derived app's construction not leaving
        // data initialized in some inconsistent way
        protected virtual void InitializeData()
        {
            // Updated starts as DateTime.MinValue, not null, so Validate can read Updated.Value on
            // a fresh entity.
            current.ID = 0;
            current.Updated = DateTime.MinValue;
        }
        protected virtual void DoCopy(Entity source)
        {
            // Assigning the struct copies ID and Updated together, with no notification and no
            // snapshot.
            this.current = source.current;
        }

        #endregion

        #region IXmlSerializable implementation

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Parsing is bracketed by BeginConstructing and EndConstructing, so field writes stay
            // silent and the entity ends Synchronized.
            BeginConstructing();
            reader.MoveToElement();
            // ReadSubtree limits loading to the current element; once it is disposed, the outer
            // reader sits on that element's end.
            using (XmlReader element = reader.ReadSubtree()) {
                XElement xml = XElement.Load(element);

                // The ID attribute is required; without it the cast gives null and the parse
                // throws.
                current.ID = long.Parse((string)xml.Attribute("ID"));
                // A version already set by ReadXml(XElement, Entity) is kept; otherwise it is
                // searched from this element up through the loaded subtree.
                if (XmlVersion == null)
                {
                    XmlVersion = GetXmlVersion(xml);
                }

                DoReadXml(xml);
            }
            EndConstructing();
        }

        protected string XmlVersion { get; private set; }

        public void ReadXml(XElement element, Entity parent)
        {
            XmlReader reader = element.CreateReader();
            // A reader made from an element cannot see that element's ancestors, so the version is
            // settled first: taken from the parent entity when there is one, else searched upward
            // from the element.
            XmlVersion = parent == null ? GetXmlVersion(element) : parent.XmlVersion;
            reader.MoveToContent();
            ReadXml(reader);
        }

        private static string GetXmlVersion(XElement element)
        {
            if (element == null) 
                return null;
            
            var version = element.Attribute("Version");
            // Climbs through parents until one carries a Version attribute; past the root it
            // returns null.
            return version?.Value ?? GetXmlVersion(element.Parent);
        }

        public void WriteXml(XmlWriter writer)
        {
            DoWriteXml(writer);
        }

        #endregion

        #region IXmlSerializable helpers

        protected virtual void DoReadXml(XElement element)
        {
            // A blank Updated leaves the value from InitializeData; otherwise the int minute key
            // is converted back, so a key of 0 reads as DateTime.MinValue.
            string updated = element.GetStringValue("Updated");
            if (!updated.Equals(string.Empty))
            {
                int key = int.Parse(updated);
                current.Updated = ConvertKeyToDate(key);
            }
        }

        protected virtual void DoWriteXml(XmlWriter writer)
        {
            // Invariant culture keeps the number free of local formatting.
            writer.WriteAttributeString("ID", current.ID.ToString(CultureInfo.InvariantCulture));
            if (IncludeXmlVersion)
            {
                writer.WriteAttributeString("Version", VersionInfo.FormatApplicationVersion());
            }

            // Null is written as an empty element, which DoReadXml skips; DateTime.MinValue writes
            // as a negative minute key.
            string updated = current.Updated.HasValue
                                 ? ConvertDateToKey(current.Updated.Value).ToString(CultureInfo.InvariantCulture)
                                 : string.Empty;
            writer.WriteElementString("Updated", updated);
        }

        /// <summary>
        /// Derived classes return true to stamp the application version, which GetXmlVersion finds
        /// when reading this element or its children.
        /// </summary>
        protected virtual bool IncludeXmlVersion => false;

        #endregion

        #region IDeserializationCallback implementation

        public virtual void OnDeserialization(object sender)
        {
            // After deserialization the object counts as loaded, so later setter calls take a
            // snapshot and raise events.
            EndConstructing();
        }

        #endregion

        #region Life cycle

        /// <summary>
        /// BeginConstructing mutes notifications and snapshots; EndConstructing marks the entity
        /// Synchronized so its next change starts tracking.
        /// </summary>
        public void BeginConstructing()
        {
            state = SavedState.New;
        }

        public void EndConstructing()
        {
            state = SavedState.Synchronized;
        }

        #endregion


        public virtual bool IsValid
        {
            get
            {
                // Each read clears the list and lets Validate refill it through
                // NotifyErrorsChanged, so ErrorsChanged fires again for every error found.
                errors.Clear();
                Validate();

                if (errors.Count == 0) return true;

                return false;
            }
        }

        // This allows the use of a mixed collection.
        // It also provides us a general way to not process converted things
        // events as things, e.g. IUser not as a User. 
        protected virtual void ValidateCollection<T>(string name, List<T> items) where T : IDomainEntity
        {
            // We run thru these items in case they has done 
            // stuff not reflected into "us" things; we use generic interface on "DomainEntity"
            // because we right now can't use polymorphism with other list types like List<Resource>
            // as an IEnumereable<Entity>  (yeah, that would have been to easy :-)
            // With List<T> the TYPES are different, even if T is a derived type of Entity.
            foreach (T child in items)
            {
                // Reading child.IsValid rebuilds the child's errors; each invalid child is then
                // filed as one error on this entity under name plus "s", with its ID and full
                // error list in the message.
                if (!child.IsValid)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("{0} ID: {1}", name, child.ID);
                    sb.Append("---------------------");
                    sb.Append(Environment.NewLine);
                    foreach (object s in child.GetErrors(""))
                    {
                        sb.AppendLine(s?.ToString());
                    }
                    string whatsWrong = string.Format("Problem with one of my {0}s: {1}", name, sb.ToString());
                    NotifyErrorsChanged(string.Format("{0}s", name), whatsWrong);
                }
            }
        }

        protected virtual void Validate()
        {
            // Compared against local time; an Updated later than now adds one error.
            if (current.Updated.Value > DateTime.Now) NotifyErrorsChanged("Updated", "Somehow, this entity has been saved in the future.");
        }

        public DateTime? Updated
        {
            get { return current.Updated; }
            set
            {
                var time = value;
                // Null is stored as DateTime.MinValue, so Updated is never null after a set
                // through this property.
                SetWithNotification(ref current.Updated, time ?? DateTime.MinValue);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        protected void NotifyPropertyChanging([CallerMemberName] string propertyName = "")
        {
            // While New nothing is snapshotted or announced, which keeps construction and XML
            // reading quiet.
            if (state == SavedState.New) return;

            // Only the first change after a sync takes the snapshot; later changes keep it, so a
            // reject returns to the synced values.
            if (state == SavedState.Synchronized && !backup.HasValue)
                BackupInstanceData();

            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (state == SavedState.New) return;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [DebuggerStepThrough]
        protected bool SetAndNotifyAfter<T>(ref T propertyValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            // Raises only PropertyChanged; with no changing hook no snapshot is taken, so this
            // change is not undone by RejectChanges unless a snapshot already exists.
            if (EqualityComparer<T>.Default.Equals(propertyValue, newValue))
                return false;

            propertyValue = newValue;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        [DebuggerStepThrough]
        protected bool SetWithNotification<T>(ref T propertyValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(propertyValue, newValue))
                return false;

            // The changing hook runs before the assignment so the snapshot holds the old value.
            NotifyPropertyChanging(propertyName);
            propertyValue = newValue;
            NotifyPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region IRevertibleChangeTracking implementation

        public bool CanRejectChanges
        {
            get { return backup.HasValue; }
        }

        public void RejectChanges()
        {
            // Without a snapshot there is nothing to restore and the state is left as it is.
            if (backup.HasValue)
                RestoreInstanceData();
        }

        public void AcceptChanges()
        {
            // Drops the snapshot and marks Synchronized, making the current values the new
            // baseline.
            ClearBackupData();
        }

        #endregion

        #region IChangeTracking Members

        public bool IsChanged
        {
            get { return backup.HasValue; }
        }

        #endregion

        #region Change tracking

        /// <summary>
        /// Keeping the base fields in one struct lets backup = current copy them all by value.
        /// </summary>
        struct MyData
        {
            public long ID;
            public DateTime? Updated;
        }

        /// <summary>
        /// A null backup means no pending change; IsChanged and CanRejectChanges read only that.
        /// </summary>
        MyData? backup;
        MyData current;

        protected SavedState state;

        protected void BackupInstanceData()
        {
            DoBackupInstanceData();
            // Modified is set even when BeginEdit snapshots a New entity; CancelEdit and EndEdit
            // put New back.
            state = SavedState.Modified;
        }

        protected virtual void DoBackupInstanceData()
        {
            backup = current;
        }

        protected void RestoreInstanceData()
        {
            DoRestoreInstanceData();
            state = SavedState.Synchronized;
            // State becomes Synchronized first so the New check does not swallow this event; the
            // empty name tells listeners every property may have changed.
            NotifyPropertyChanged(string.Empty);
        }

        protected virtual void DoRestoreInstanceData()
        {
            current = backup.Value;
            backup = default(MyData?);
        }

        protected void ClearBackupData()
        {
            DoClearBackupData();
            state = SavedState.Synchronized;
        }

        protected virtual void DoClearBackupData()
        {
            backup = default(MyData?);
        }

        #endregion

        #region IEditableObject Implementation
        // IEditableObject.BeginEdit
        protected bool editing = false;
        /// <summary>
        /// Lets CancelEdit and EndEdit return a New entity to New after the restore or clear has
        /// set it Synchronized.
        /// </summary>
        private SavedState stateBeforeEdit;
        public void BeginEdit()
        {
            if (!editing)
            {
                stateBeforeEdit = state;
                // A snapshot taken by an earlier change is kept, so CancelEdit, like RejectChanges,
                // returns to the last synchronized values. The editing flag makes repeated
                // BeginEdit calls no-ops.
                if (!backup.HasValue)
                    BackupInstanceData();
                editing = true;
            }
        }

        // IEditableObject.CancelEdit
        public void CancelEdit()
        {
            if (editing)
            {
                // BeginEdit took or kept a backup, so backup.Value is present here. A record that
                // was New stays New.
                RestoreInstanceData();
                if (stateBeforeEdit == SavedState.New)
                    state = SavedState.New;
                editing = false;
            }
        }

        // IEditableObject.EndEdit
        public void EndEdit()
        {
            if (editing)
            {
                // Commits the edit by dropping the snapshot, including one taken by a change
                // before BeginEdit.
                ClearBackupData();
                if (stateBeforeEdit == SavedState.New)
                    state = SavedState.New;
                editing = false;
            }
        }
        #endregion

        #region INotifyDataErrorInfo Implementation

        public event EventHandler<PropertyChangedEventArgs> ErrorsChanged;

        protected List<Error> errors = new List<Error>();

        public IEnumerable GetErrors(string propertyName)
        {
            // No property name returns the Error objects themselves; a name returns the matching
            // errors as strings in the "Class.Property: description." form.
            if (propertyName == null || propertyName.Equals(string.Empty))
            {
              return errors.AsEnumerable();
            }

      List<string> properties = new List<string>();
            foreach(Error e in errors.AsEnumerable())
            {
                if (e.ToStringArray()[1] == propertyName )
                {
                  properties.Add(e.ToString());
                }

            }
            return properties.AsEnumerable();
        }

        public bool HasErrors
        {
            // Reading HasErrors reruns validation, so it rebuilds the list and raises
            // ErrorsChanged again.
            get { return !IsValid; }
        }

        protected void NotifyErrorsChanged(string propertyName, string whatsWrong)
        {
            // The error is filed under the runtime type's name, so a subclass's errors carry its
            // own class.
            Error error = new Error(GetType().Name, propertyName, whatsWrong);

            errors.Add(error);

            if (ErrorsChanged != null)
            {
                PropertyChangedEventArgs ev = new PropertyChangedEventArgs(propertyName);
                ErrorsChanged(this, ev);
            }
        }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds data-contract content with no matching member, so it can be written back on the
        /// next serialization.
        /// </summary>
        protected ExtensionDataObject extenstionDataObjectValue;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return extenstionDataObjectValue;
            }
            set
            {
                extenstionDataObjectValue = value;
            }
        }

        #endregion

        protected bool SequenceEqualById<T>(List<T> list1, List<T> list2) where T : Entity
        {
            // Compares the lists as collections of IDs: both are sorted by Id and matched
            // pairwise, so [3, 1] and [1, 3] count as the same.
            if (list1.Count == 0 && list2.Count == 0)
                return true;
            bool same = (list1.Count == list2.Count);
            if (!same)
            {
                // Differing counts settle the result as false; the log records both counts.
                Log.Diagnostics(string.Format("List of <{0}> have different counts L1: [{1}], L2: [{2}]", typeof(T),
                    list1.Count, list2.Count));
            }

            if (same)
            {
                var l1 = list1.OrderBy(x => x.Id);
                var l2 = list2.OrderBy(x => x.Id);
                same = LinqHelper.SequenceEqual(l1, l2, (x1, x2) =>
                {
                    bool sameId = x1.Id == x2.Id;
                    if (x1.Id != x2.Id)
                    {
                        Log.Diagnostics(string.Format("Item of type <{0}> is NOT the same (Id: [{1}] != [{2}])",
                            typeof(T), x1.Id, x2.Id));
                    }

                    return sameId;
                });
            }

            if (same)
            {
                Log.Diagnostics($"List of <{typeof(T)}> are the same by IDs");
            }

            return same;
        }
    }
}
