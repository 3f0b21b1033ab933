using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ModelView.Models
{
    /// <summary>
    /// The observable collection that the market tree, the portfolio and the open views hold their
    /// nodes in.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
