/*
 * Chooses a DataTemplate by the item's runtime type, using a list of Type/Template pairs declared
 * as XAML content.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Utility.Wpf
{
    /// <summary>
    /// Template is the content property, so in XAML a pair sets Type as an attribute and holds the
    /// DataTemplate inside.
    /// </summary>
    [ContentProperty("Template")]
    public class TypeTemplateSelection
    {
        public System.Type Type { get; set; }

        public DataTemplate Template { get; set; }
    }

    [ContentProperty("Templates")]
    public class TypeTemplateSelector : DataTemplateSelector
    {
        public TypeTemplateSelector()
        {
            Templates = new ObservableCollection<TypeTemplateSelection>();
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var templates = Templates;
            if (templates == null) { return null; }
            var type = item == null ? null : item.GetType();
            // Types must be equal, so a derived type finds no entry. With duplicate types the
            // first pair wins, and a null item matches a pair whose Type is not set.
            var selection = templates.FirstOrDefault(x => x.Type == type);
            return selection?.Template;
        }

        public ObservableCollection<TypeTemplateSelection> Templates { get; private set; }
    }
}
