/*
 * Declares the saved-state enum and the contract every domain entity carries. It combines XML and
 * data-contract serialization hooks, change notification, revertible change tracking, edit
 * transactions and per-property validation errors. Each entity also has an ID, an update time and
 * a BeginConstructing/EndConstructing pair.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DataModel
{
    public enum SavedState
    {
        New = 0,
        Synchronized = 1,
        Modified = 2,
        Removed = 3
    }

    public interface IDomainEntity : IXmlSerializable, IDeserializationCallback, INotifyPropertyChanging, INotifyPropertyChanged, IRevertibleChangeTracking, IChangeTracking, IEditableObject, IExtensibleDataObject
    {
        DateTime? Updated { get; set; }

        long ID { get; set; }

        bool IsValid { get; }

        void BeginConstructing();

        void EndConstructing();

        SavedState SavedState { get; set; }

        bool HasErrors { get; }

        IEnumerable GetErrors(string property);

        event EventHandler<PropertyChangedEventArgs> ErrorsChanged;
    }
}
