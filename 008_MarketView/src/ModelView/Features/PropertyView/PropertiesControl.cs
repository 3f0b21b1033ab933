using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Features.PropertyView
{
    /// <summary>
    /// The selection list of the properties dialog: it shows the items (indicators or custom lines) of
    /// ItemsSource, selects one on request, and raises OnValueChanged when a shown item changes, except
    /// while a default is being loaded.
    /// </summary>
    public class PropertiesControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(PropertiesControl),
            new PropertyMetadata(null, (d, e) => ((PropertiesControl)d).HandleItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        private readonly ListBox list = new ListBox();
        private bool refreshSuspended;

        public event EventHandler OnValueChanged;

        public PropertiesControl()
        {
            Content = list;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        internal void InitialSelection(object item)
        {
            list.SelectedItem = item;
            if (item != null)
                list.ScrollIntoView(item);
        }

        internal void RefreshGridForLoadingDefault() => refreshSuspended = true;

        internal void StopRefreshGridForLoadingDefault()
        {
            refreshSuspended = false;
            list.Items.Refresh();
        }

        private void HandleItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            foreach (var item in oldItems ?? new object[0])
                if (item is INotifyPropertyChanged n)
                    n.PropertyChanged -= HandleItemPropertyChanged;
            foreach (var item in newItems ?? new object[0])
                if (item is INotifyPropertyChanged n)
                    n.PropertyChanged += HandleItemPropertyChanged;
            list.ItemsSource = newItems;
        }

        private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!refreshSuspended)
                OnValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
