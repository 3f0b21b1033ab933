using System.Collections.ObjectModel;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// The indicators of a template or view, bound to the indicator lists.
    /// </summary>
    internal sealed class IndicatorCollection : ObservableCollection<ViewIndicator>
    {
        public void RemoveIndicator(ViewIndicator indicator) => Remove(indicator);
    }
}
