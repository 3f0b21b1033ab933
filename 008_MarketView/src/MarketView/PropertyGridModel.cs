using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MarketView
{
    // The model behind PropertyGridControl: the objects it shows (PropertyItem), one group per object
    // (ObjectNode) with a row per property (PropertyEntry), and the choices of an enum row (PossibleValue).

    /// <summary>An object to show in the property grid, under a header.</summary>
    internal sealed class PropertyItem
    {
        public object Item { get; set; }
        public string Header { get; set; } = "";
        public bool IsExpanded { get; set; }
    }

    /// <summary>An object whose Name the property grid checks to leave out a property.</summary>
    internal interface NamedSource
    {
        string Name { get; }
    }

    /// <summary>A choice of an enum row: the text shown, the value bound by the editor and the enum value written back.</summary>
    internal sealed class PossibleValue
    {
        public string DisplayValue { get; set; }
        public object Value { get; set; }
        public object BoundObject { get; set; }

        public override string ToString() => DisplayValue;
    }

    /// <summary>A group of the property grid: the object edited (Parent) and a row per browsable property.</summary>
    internal sealed class ObjectNode : ObservableViewModel
    {
        private bool isExpanded;

        public object ObjectValue { get; set; }

        /// <summary>The object whose properties the rows write to.</summary>
        public object Parent { get; private set; }

        public string Header { get; set; } = "";

        public string ObjectName { get; set; }

        public ObservableCollection<PropertyEntry> ObjectProperties { get; } = new ObservableCollection<PropertyEntry>();

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (SetProperty(ref isExpanded, value))
                    IsExpandedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsExpandedChanged;

        /// <summary>True when a row's last written value could not be converted or stored.</summary>
        public bool HasError => ObjectProperties.Any(p => p.HasError);

        public void AddObjectProperties(object item) => Parent = item;

        /// <summary>Called after a row's value was written; refreshes the error state.</summary>
        public void PropertyItemChanged(PropertyEntry entry) => OnPropertyChanged(nameof(HasError));
    }

    /// <summary>A row of the property grid: one property of the parent node's object.</summary>
    internal sealed class PropertyEntry : ObservableViewModel
    {
        private object value;

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool IsReadOnly { get; set; }
        public bool AcceptsReturn { get; set; }
        public object Parent { get; set; }
        public Type DataType { get; set; }
        public List<PossibleValue> PossibleValues { get; set; }

        /// <summary>Set when the value last written does not fit the property's type.</summary>
        public bool HasError => value != null && !(value is PossibleValue) && DataType != null && !IsConvertible(value, DataType);

        public object Value
        {
            get => value;
            set => SetPropertyWithDependents(ref this.value, value, nameof(Value), nameof(HasError));
        }

        public void SetSelectedValue(PossibleValue possibleValue) => Value = possibleValue;

        /// <summary>
        /// Points Value at the current choice of PossibleValues again (a recreated editor holds new
        /// instances), matched by the enum value it writes.
        /// </summary>
        public void BringValueIntoSync()
        {
            if (value is PossibleValue current && PossibleValues != null && !PossibleValues.Contains(current))
            {
                var match = PossibleValues.FirstOrDefault(p => Equals(p.BoundObject, current.BoundObject));
                if (match != null)
                {
                    this.value = match;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        private static bool IsConvertible(object v, Type type)
        {
            try
            {
                Convert.ChangeType(v, type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
