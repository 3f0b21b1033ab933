using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Keeps the sorted column header of a ListView (attached property SelectedHeader) and its
    /// SortAdorner in step with the list's sort.
    /// </summary>
    internal static class GridViewColumnHeaderSortAdorner
    {
        public static readonly DependencyProperty SelectedHeaderProperty = DependencyProperty.RegisterAttached(
            "SelectedHeader", typeof(GridViewColumnHeader), typeof(GridViewColumnHeaderSortAdorner));

        public static GridViewColumnHeader GetSelectedHeader(ListView listView) => (GridViewColumnHeader)listView.GetValue(SelectedHeaderProperty);

        public static void SetSelectedHeader(ListView listView, GridViewColumnHeader header) => listView.SetValue(SelectedHeaderProperty, header);

        /// <summary>
        /// Re-applies the list's sort and redraws the header's arrow in the current sort direction.
        /// </summary>
        public static void ReFreshSort(ListView listView, GridViewColumnHeader header)
        {
            if (listView == null || header == null)
                return;

            SetSelectedHeader(listView, header);
            var layer = AdornerLayer.GetAdornerLayer(header);
            if (layer != null)
            {
                foreach (var adorner in layer.GetAdorners(header)?.OfType<SortAdorner>().ToArray() ?? new SortAdorner[0])
                    layer.Remove(adorner);
                var sort = listView.Items.SortDescriptions.FirstOrDefault();
                if (listView.Items.SortDescriptions.Count > 0)
                    layer.Add(new SortAdorner(header, sort.Direction, false));
            }
            listView.Items.Refresh();
        }
    }
}
