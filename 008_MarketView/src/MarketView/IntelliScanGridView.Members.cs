using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;

namespace MarketView
{
    internal sealed partial class IntelliScanGridView
    {
        /// <summary>
        /// The other columns of the same data type, which a filter on the field can compare with.
        /// </summary>
        private IEnumerable<Field> GetCompatibleFields(Field field) =>
            DataPresenter.DefaultFieldLayout.Fields.Where(f => f != field && f.DataType == field.DataType);

        /// <summary>
        /// The record under the pointer becomes the active one, so the context menu's commands act
        /// on the row that was clicked.
        /// </summary>
        private void SelectRecordFromSource(DependencyObject source)
        {
            if ((source as FrameworkElement)?.DataContext is DataRecord record)
                DataPresenter.ActiveRecord = record;
        }

        /// <summary>
        /// The seasonality window is closing: the next preview opens a new one.
        /// </summary>
        private void HandleCurrentMarketPropertyViewClosing(object sender, CancelEventArgs e)
        {
            if (propertiesView != null)
                propertiesView.Closing -= HandleCurrentMarketPropertyViewClosing;
            propertiesView = null;
        }
    }
}
