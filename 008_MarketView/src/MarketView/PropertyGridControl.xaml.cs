/*
 * Turns arbitrary objects into a tree of expandable nodes for a property grid and writes the
 * user's edits back to those objects. SetPropertyItems or AddPropertyItem calls CreateObjectNode
 * once per item. CreateObjectNode reads the item's property descriptors, drops excluded ones,
 * sorts the rest by OrderedProperties and wraps each in a PropertyEntry; enum-like properties also
 * get a list of possible values. Each entry's PropertyChanged is routed to
 * newProp_PropertyChanged, which converts the new value, sets it through the matching descriptor
 * and then raises DataChanged. The exclusion and order lists are read only while nodes are built,
 * so they must be filled before the items are set.
 */
using Infragistics.Controls.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Utility;
using Shared;
using System.Windows.Threading;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using Microsoft.CSharp;
using ModelView.Services;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for PropertyGridControl.xaml
    /// </summary>
    internal sealed partial class PropertyGridControl : UserControl
    {
        /// <summary>
        /// Backs ViewModel; its default is null, so HasErrors and the expansion handler need items
        /// to have been set first.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ChangeEventArgs), typeof(PropertyGridControl), new PropertyMetadata(null));
        public ChangeEventArgs ViewModel
        {
            get { return (ChangeEventArgs)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public event EventHandler DataChanged;
        /// <summary>
        /// True as soon as any top-level node reports an error.
        /// </summary>
        public bool HasErrors => ViewModel.PObjects.Any(a => a.HasError);
        /// <summary>
        /// Both lists are replaced, not appended to, each time items are set.
        /// </summary>
        List<PropertyItem> orderedPropertyItems = new List<PropertyItem>();
        List<PropertyItem> mainPropertyItems = new List<PropertyItem>();
        double _oNameColumnWidth = 150.0;
        /// <summary>
        /// Matched against both the descriptor Name and its DisplayName, so either form hides a
        /// property.
        /// </summary>
        readonly List<string> _excludedProperties = new List<string>();
        /// <summary>
        /// Keyed by property Name; each set holds enum display names to leave out of that
        /// property's possible values.
        /// </summary>
        readonly Dictionary<string, HashSet<string>> _excludedPropertyValues = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Ranks properties by name; see GetPropertyOrder.
        /// </summary>
        readonly List<string> _propertyOrder = new List<string>();

        public PropertyGridControl()
        {
            InitializeComponent();
        }

        public double NameColumnWidth
        {
            get { return _oNameColumnWidth; }
            set { _oNameColumnWidth = value; }
        }
        /// <summary>
        /// Returns the live list, so callers add names to it directly; changes affect only nodes
        /// built afterwards.
        /// </summary>
        public List<string> ExcludedProperties
        {
            get { return _excludedProperties; }
        }

        private Dictionary<string, HashSet<string>> ExcludedPropertyValues
        {
            get { return _excludedPropertyValues; }
        }


        /// <summary>
        /// Creates the set on first use for a property. For example, ("Style", "Hidden") called
        /// twice still leaves a single "Hidden" entry.
        /// </summary>
        public void ExcludePropertyValue(string propertyName, string value)
        {
            if (!ExcludedPropertyValues.ContainsKey(propertyName))
            {
                ExcludedPropertyValues.Add(propertyName, new HashSet<string>());
            }
            if (!ExcludedPropertyValues[propertyName].Contains(value))
            {
                ExcludedPropertyValues[propertyName].Add(value);
            }
        }

        public List<string> OrderedProperties
        {
            get { return _propertyOrder; }
        }

        /// <summary>
        /// Starts both lists over with just this item, so earlier items are dropped. Unlike
        /// SetPropertyItems, it does not hook IsExpandedChanged.
        /// </summary>
        public void AddPropertyItem(PropertyItem newItem)
        {
            orderedPropertyItems = new List<PropertyItem>();
            mainPropertyItems = new List<PropertyItem>();
            orderedPropertyItems.Add(newItem);
            mainPropertyItems.Add(newItem);
            
            ChangeEventArgs myViewModel=new ChangeEventArgs();
            foreach (PropertyItem p in mainPropertyItems)
            {
                ObjectNode par=CreateObjectNode(p.Item, p.Header, p.IsExpanded);
                par.AddObjectProperties(p.Item);
                myViewModel.PObjects.Add(par);
            }
            ViewModel = myViewModel;
        }

        /// <summary>
        /// Builds one node per item in list order and assigns ViewModel only at the end, so
        /// bindings see the complete tree at once.
        /// </summary>
        public void SetPropertyItems(List<PropertyItem> args)
        {
            this.orderedPropertyItems=args;
            this.mainPropertyItems=args;
            ChangeEventArgs myViewModel=new ChangeEventArgs();
            foreach (PropertyItem p in mainPropertyItems)
            {
                ObjectNode par = CreateObjectNode(p.Item, p.Header, p.IsExpanded);
                par.AddObjectProperties(p.Item);
                par.IsExpandedChanged += HandleIsExpandedChanged;
                myViewModel.PObjects.Add(par);
            }
            ViewModel = myViewModel;
        }

        /// <summary>
        /// Re-entrancy guard: if collapsing a sibling raises IsExpandedChanged again, the nested
        /// call returns at once.
        /// </summary>
        bool _bInIsExpandedChanged = false;
        void HandleIsExpandedChanged(object sender, EventArgs e)
        {
            if (_bInIsExpandedChanged)
                return;

            _bInIsExpandedChanged = true;
            try
            {
                // Holding either Ctrl key skips the collapse, so several nodes can stay open
                // together.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    return;

                var def = (ObjectNode)sender;
                if (!def.IsExpanded) return; //we only do this if we expand one category
                // Keeps a single node open: with nodes A, B and C, expanding B collapses A and C.
                foreach (var vo in ViewModel.PObjects.Where(a => a != def))
                {
                    vo.IsExpanded = false;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, so the guard never stays set.
                _bInIsExpandedChanged = false;
            }
        }

        /// <summary>
        /// Takes descriptors from the object's TypeConverter when it supports properties, otherwise
        /// from ICustomTypeDescriptor, otherwise from its reflection type.
        /// </summary>
        public ObjectNode CreateObjectNode(object mainObject, string header = "", bool expanded = false)
        {

            PropertyDescriptorCollection props;
            TypeConverter tc = TypeDescriptor.GetConverter(mainObject);
            if (tc != null && tc.GetPropertiesSupported())
            {
                props = tc.GetProperties(mainObject);
            }
            else {
                ICustomTypeDescriptor iCust = mainObject as ICustomTypeDescriptor;
                if (iCust != null)
                {
                    props = TypeDescriptor.GetProperties(iCust);
                }
                else
                {
                    props = TypeDescriptor.GetProperties(TypeDescriptor.GetReflectionType(mainObject));
                }
            }
            
            ObjectNode parent = new ObjectNode { ObjectValue = mainObject, Header = header, IsExpanded = expanded };
            // OrderBy is stable, so unlisted properties keep their original order after listed
            // ones. With OrderedProperties ["Color","Width"] and props Width, Name, Color, the
            // ranks are 1, 32767 and 0, giving Color, Width, Name.
            var orderedProps = props.OfType<PropertyDescriptor>().OrderBy(a => GetPropertyOrder(a));
            foreach (PropertyDescriptor origProp in orderedProps)
            {
                if (ExcludedProperties.Contains(origProp.Name))
                    continue;
                if (ExcludedProperties.Contains(origProp.DisplayName))
                    continue;
                // Hard-coded skip of the "Activate mode" property, applied only to a NamedSource
                // whose Name is "TopToolbarTool".
                NamedSource hs = mainObject as NamedSource;
                if (hs != null && hs.Name.Equals("TopToolbarTool") && origProp.Name.Equals("Activate mode"))
                    continue;
                if (!origProp.IsBrowsable)
                    continue;
                // The "Id" property is not shown as an entry; its value becomes the node's
                // ObjectName instead.
                if (origProp.DisplayName.Equals("Id"))
                {
                    parent.ObjectName = origProp.GetValue(mainObject).ToString();
                }
                else
                { //we use a special source because the original is not changeable by code and it's our best only option
                    var AcceptReturn = false;
                    if (origProp.PropertyType.Equals(typeof(string)))
                    {
                        AcceptReturn = true; //makes a textbox at the label based editor create a multi line textbox
                    }
                    // For an IndicatorViewModelBase, its IsPropertyReadOnly decides read-only; for
                    // other objects, the descriptor's IsReadOnly decides.
                    PropertyEntry newProp = new PropertyEntry { Name = origProp.Name, DisplayName = origProp.DisplayName, Value = origProp.GetValue(mainObject), IsReadOnly = (bool?)(mainObject as IndicatorViewModelBase)?.IsPropertyReadOnly(origProp) ?? origProp.IsReadOnly, AcceptsReturn = AcceptReturn };
                    newProp.Parent = parent;
                    newProp.DataType = origProp.PropertyType;
                    parent.ObjectProperties.Add(newProp);
                    // Only types that IsBitFlag accepts get a PossibleValues list for a choice
                    // editor.
                    if (Utility.Helpers.Functions.IsBitFlag(origProp.PropertyType))
                    {
                        List<PossibleValue> pvs = new List<PossibleValue>();
                        // Every LineType member is listed. Value holds its dash-array text, or ""
                        // when CreateDashArray returns null, and BoundObject keeps the enum. The
                        // current value is matched by integer comparison.
                        if (newProp.DataType == typeof(LineType))
                        {
                            foreach (KeyValuePair<long, string> pair in Utility.Helpers.Functions.GetEnumAsDictionary<LineType>())
                            {
                                DoubleCollection dc = StyleExtensions.CreateDashArray((LineType)pair.Key);
                                PossibleValue pv;
                                if (dc == null)
                                {
                                    pv = new PossibleValue { DisplayValue = pair.Value, Value = "", BoundObject = (LineType)pair.Key };
                                }
                                else
                                {
                                    pv = new PossibleValue { DisplayValue = pair.Value, Value = dc.ToString(), BoundObject = (LineType)pair.Key };
                                }
                                if ((int)(LineType)origProp.GetValue(mainObject) == (int)pair.Key)
                                {
                                    newProp.SetSelectedValue(pv);
                                }
                                pvs.Add(pv);
                            }
                            newProp.PossibleValues = pvs;
                        }
                        else
                        {

                            // For other enums, excluded display names are skipped. The selection
                            // is chosen by comparing the current value's Enum.GetName with each
                            // display name; Value holds the long key and BoundObject the enum
                            // value built from that key.
                            Dictionary<long, string> enumValues = Utility.Helpers.Functions.GetEnumAsDictionary(origProp.PropertyType, true);
                            Type t = Utility.Helpers.Functions.GetTypeWithoutChildName(origProp.PropertyType);
                            foreach (KeyValuePair<long, string> pair in enumValues)
                            {
                                if (!(ExcludedPropertyValues.ContainsKey(origProp.Name) && ExcludedPropertyValues[origProp.Name].Contains(pair.Value)))
                                {
                                    string converted = (Enum.GetName((origProp.PropertyType), (Enum.ToObject(t, origProp.GetValue(mainObject)))));
                                    PossibleValue pv = new PossibleValue { DisplayValue = pair.Value, Value = pair.Key, BoundObject = Enum.ToObject(origProp.PropertyType, pair.Key) };
                                    if (converted == pair.Value)
                                    {
                                        newProp.SetSelectedValue(pv);
                                    }
                                    pvs.Add(pv);
                                }
                            }
                            newProp.PossibleValues = pvs;
                        }
                    }
                    // Routes edits of this entry back to the source object.
                    newProp.PropertyChanged += (newProp_PropertyChanged);
                }
            }
            // Only when both an Id and a header exist, the name is prefixed. For example, header
            // "Pen" and id "7" give "Penid:7".
            string objectName = parent.ObjectName;
            if (!string.IsNullOrEmpty(objectName))
            {
                if (!string.IsNullOrEmpty(header))
                {
                    objectName = String.Concat(header, "id:", parent.ObjectName);
                    parent.ObjectName = objectName;
                }
            }
            return parent;
        }

        /// <summary>
        /// Returns the name's index in OrderedProperties, or 0x7fff (32767) for names not listed,
        /// which sorts them last.
        /// </summary>
        private int GetPropertyOrder(PropertyDescriptor prop)
        {
            int order = this.OrderedProperties.IndexOf(prop.Name);
            if (order < 0)
                order = 0x7fff;
            return order;
        }

        /// <summary>
        /// Reacts only to "Value" changes. It finds the descriptor with the entry's Name on the
        /// node's Parent, using the same three-way lookup as CreateObjectNode.
        /// </summary>
        void newProp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                var current = sender as PropertyEntry;
                if (current != null)
                {
                    ObjectNode main = current.Parent as ObjectNode;
                    if (main != null)
                    {


                        PropertyDescriptorCollection props;
                        TypeConverter tc = TypeDescriptor.GetConverter(main.Parent);
                        if (tc != null && tc.GetPropertiesSupported())
                        {
                            props = tc.GetProperties(main.Parent);
                        }
                        else
                        {
                            ICustomTypeDescriptor iCust = main.Parent as ICustomTypeDescriptor;
                            if (iCust != null)
                            {
                                props = TypeDescriptor.GetProperties(iCust);
                            }
                            else
                            {
                                props = TypeDescriptor.GetProperties(TypeDescriptor.GetReflectionType(main.Parent));
                            }
                        }
                        PropertyDescriptor[] descriptors = new PropertyDescriptor[props.Count];
                        props.CopyTo(descriptors, 0);

                        var found = descriptors.Where(a => a.Name.Equals(current.Name)).FirstOrDefault();
                        Exception ex = null;
                        // A chosen PossibleValue writes its BoundObject, converted to the entry's
                        // DataType. This path has no try block, so a failure here stops before
                        // PropertyItemChanged and DataChanged.
                        var newpv = current.Value as PossibleValue;
                        if (newpv != null)
                        {
                            found.SetValue(((ObjectNode)current.Parent).Parent, Convert.ChangeType(newpv.BoundObject, current.DataType));
                        }
                        else
                        {
                            var dtype = current.DataType;
                            var val = current.Value;
                            // A null value becomes the type's default: 0 or false for value types,
                            // and still null for reference types.
                            if (val == null)
                                val = GetDefaultValue(dtype);

                            // A conversion or setter failure is held so that the node update and
                            // DataChanged still run, and it is rethrown afterwards.
                            try
                            {
                                found.SetValue(((ObjectNode)main).Parent, Convert.ChangeType(val, dtype));
                                
                            }
                            catch (Exception exc)
                            {
                                ex = exc;
                            }
                        }

                        
                        // Order matters: the node is told first, then listeners are told, and only
                        // then is any stored exception thrown.
                        main.PropertyItemChanged(current);
                        if (DataChanged != null)
                        {
                            DataChanged(this, new EventArgs());
                        }
                        if (ex != null)
                            throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Activator.CreateInstance on a value type yields its zero value, for example 0 for int.
        /// </summary>
        private object GetDefaultValue(Type t)
        {
            if (t.IsValueType)
                return Activator.CreateInstance(t);

            return null;
        }

        /// <summary>
        /// When a combo editor loads, its PropertyEntry data context, if any, is asked to bring its
        /// value into sync with it.
        /// </summary>
        private void XamComboEditor_Loaded(object sender, RoutedEventArgs e)
        {
            var entry = (sender as XamComboEditor)?.DataContext as PropertyEntry;
            if (entry == null)
            {
                return;
            }
            entry.BringValueIntoSync();
        }
    }
}
