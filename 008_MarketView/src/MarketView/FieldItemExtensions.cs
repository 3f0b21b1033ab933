using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.DataPresenter;

namespace MarketView
{
    internal static class FieldItemExtensions
    {
        /// <summary>
        /// The fields under a field group, its nested groups included; a field gives itself.
        /// </summary>
        internal static IEnumerable<FieldItem> Fields(this FieldItem item) =>
            item is FieldGroup group ? group.Children.SelectMany(Fields) : new[] { item };
    }
}
