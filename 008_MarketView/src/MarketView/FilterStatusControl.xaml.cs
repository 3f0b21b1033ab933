/*
 * Shows how many rows of a named XamDataPresenter pass or fail its filters, and offers a click to
 * clear them. Setting PresenterName waits for the parent's Loaded event, then looks the grid up by
 * name, and setPresenter moves the event handlers onto it. Every record, view and filter event
 * funnels into setLocalFilterDisplay, which recounts at Background priority on the UI thread. The
 * recount raises PropertyChanged for all four counts at once, because their setters raise nothing.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Documents.Excel;
using Infragistics.Windows.Controls;
using Infragistics.Controls.Menus;

using ModelView.ViewModels;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for FilterStatusControl.xaml
    /// </summary>
    internal sealed partial class RecordFilterStatusControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// The grid being watched and its GridViewModel from ModelLocator; both are replaced
        /// together in setPresenter.
        /// </summary>
        XamDataPresenter? presenter;
        GridViewModel? gridMVModel;
        private string presenterName;

        public event PropertyChangedEventHandler? PropertyChanged;

        public string? PresenterName
        {
            get { return presenterName; }
            // Only a changed name starts a new lookup, so repeating the same name adds no second
            // Loaded handler.
            set { if (presenterName != value) presentPresenter(value); }
        }

        private int filteredInRecordCount;
        public int FilteredInRecordCount
        {
            get { return filteredInRecordCount; }
            set { filteredInRecordCount = value; }
        }

        private bool isFiltered;
        public bool IsFiltered
        {
            get { return isFiltered; }
            set { isFiltered = value; }
        }

        private int filteredOutRecordCount;
        public int FilteredOutRecordCount
        {
            get { return filteredOutRecordCount; }
            set { filteredOutRecordCount = value; }
        }

        private int totalRecordCount;
        public int TotalRecordCount
        {
            get { return totalRecordCount; }
            set { totalRecordCount = value; }
        }

        public RecordFilterStatusControl()
        {
            InitializeComponent();
        }

        private void FilterStatusLoaded(object? sender, RoutedEventArgs e)
        {
            // The handler unhooks itself, so the name lookup runs once per PresenterName
            // assignment. FindName searches the parent's name scope. A missing name, or an element
            // that is not a XamDataPresenter, gives null, and watching stops.
            if (Parent is FrameworkElement p)
            {
                p.Loaded -= FilterStatusLoaded;
                setPresenter(p.FindName(presenterName) as XamDataPresenter);
            }
        }

        /// <summary>
        /// With true it shows the current counts first and then subscribes; with false it
        /// unsubscribes. The filter collection hangs off DefaultFieldLayout, so it is skipped while
        /// that layout is null.
        /// </summary>
        private void setControlFilterDisplay(bool b)
        {
            if (presenter == null) return;
            if (b)
            {
                setLocalFilterDisplay();
                presenter.RecordsInViewChanged += RecordsInViewChanged;
                ((INotifyCollectionChanged)presenter.Records).CollectionChanged += RecordsCollectionChanged;
                presenter.RecordFilterChanged += RecordFilterChanged;
                presenter.RecordsDeleted += RecordsDeleted;
            }
            else
            {
                presenter.RecordsInViewChanged -= RecordsInViewChanged;
                ((INotifyCollectionChanged)presenter.Records).CollectionChanged -= RecordsCollectionChanged;
                presenter.RecordFilterChanged -= RecordFilterChanged;
                presenter.RecordsDeleted -= RecordsDeleted;
            }
            if (presenter.DefaultFieldLayout == null) return;
            if (b)
            {
                ((INotifyCollectionChanged)presenter.DefaultFieldLayout.RecordFilters).CollectionChanged += RecordFiltersCollectionChanged;
            }
            else
            {
                ((INotifyCollectionChanged)presenter.DefaultFieldLayout.RecordFilters).CollectionChanged -= RecordFiltersCollectionChanged;
            }

        }

        private void RecordsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            setLocalFilterDisplay();
        }

        private void RecordsInViewChanged(object? sender, RecordsInViewChangedEventArgs e)
        {
            setLocalFilterDisplay();
        }

        private void RecordFiltersCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            setLocalFilterDisplay();
        }

        private void RecordFilterChanged(object? sender, RecordFilterChangedEventArgs e)
        {
            setLocalFilterDisplay();
        }

        private void RecordsDeleted(object? sender, RecordsDeletedEventArgs e)
        {
            setLocalFilterDisplay();
        }

        private void setPresenter(XamDataPresenter? a)
        {
            // Detaching before replacing the reference removes the handlers from the old grid.
            // Otherwise they would keep firing recounts against the new one.
            setControlFilterDisplay(false);
            gridMVModel = null;
            presenter = a;
            if (presenter != null) gridMVModel = ModelLocator.GetModel<GridViewModel>(presenter);
            setControlFilterDisplay(true);
        }

        private void presentPresenter(string a)
        {
            // The name is stored only when a FrameworkElement parent exists. With no parent yet,
            // the assignment is dropped.
            if (Parent is FrameworkElement p)
            {
                p.Loaded += FilterStatusLoaded;
                presenterName = a;
            }
        }

        /// <summary>
        /// Raises PropertyChanged once per given name, so bindings refresh only after all counts
        /// are set.
        /// </summary>
        private void changedActiveView(params string[]a)
        {
            foreach(string b in a)
            {
                PropertyChangedEventHandler? x = PropertyChanged;
                x?.Invoke(this, new PropertyChangedEventArgs(b));
            }
        }

        private void setLocalFilterDisplay()
        {
            if (presenter == null) return;
            // Several events arriving together each queue a recount; each recount reads the grid's
            // current state.
            DispatcherHelper.InvokeOnUi(setLocalFilterDisplayAction, DispatcherPriority.Background);
        }

        private void setLocalFilterDisplayAction()
        {
            FilteredInRecordCount = presenter.RecordManager.GetFilteredInDataRecords().Count();
            FilteredOutRecordCount = presenter.RecordManager.GetFilteredOutDataRecords().Count();
            // Total is derived instead of read from the grid, for example 30 filtered in and 12
            // filtered out gives 42.
            TotalRecordCount = FilteredInRecordCount + FilteredOutRecordCount;
            // IsFiltered reflects the view model's column filters, not the grid's RecordFilters,
            // and is false when there is no view model.
            IsFiltered = gridMVModel?.HasColumnFilters() ?? false;
            changedActiveView(new string[] { "FilteredInRecordCount", "TotalRecordCount", "FilteredOutRecordCount", "IsFiltered" });

        }

        private void clearFilterText_MouseLeftButtonUp(object? sender, MouseButtonEventArgs e)
        {
            if (presenter != null)
            {
                // Clearing RecordFilters raises its CollectionChanged, which triggers a recount;
                // the view model's column filters are cleared as well.
                presenter.DefaultFieldLayout.RecordFilters.Clear();
                gridMVModel?.ClearColumnFilters();
            }
        }
    }
}
