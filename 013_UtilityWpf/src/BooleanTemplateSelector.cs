/*
 * Picks a DataTemplate for a bool item from the Templates collection, which is filled as XAML
 * content: the first entry is used for true and the last for false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Utility.Wpf
{
    [ContentProperty("Templates")]
    public class BooleanTemplateSelector : DataTemplateSelector
    {
        public BooleanTemplateSelector()
        {
            Templates = new ObservableCollection<DataTemplate>();
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var templates = Templates;
            // Returns null unless there are exactly two templates and the item is a bool.
            if (templates == null || templates.Count() != 2 || !(item is bool)) { return null; }
            return ((bool)item) ? templates.First() : templates.Last();
        }

        public ObservableCollection<DataTemplate> Templates { get; private set; }
    }
}
