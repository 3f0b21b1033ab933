/*
 * Lists indicators and lets the user delete the selected ones through a routed command, keeping
 * the list's column sort after selection changes. The command is enabled when at least one
 * selected ViewIndicator passes IsDeletable. Running it removes only those indicators from the
 * IndicatorCollection that serves as DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MarketView;
using ModelView.Models;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for viewIndicatorListControl.xaml
    /// </summary>
    public partial class IndicatorListControl : UserControl
    {
        public IndicatorListControl()
        {
            InitializeComponent();
        }

        #region User events

        /// <summary>
        /// Can conform data can be deleted.
        /// </summary>
        private void DeleteIndicatorsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedIndicators.Any(IsDeletable);
        }
        private void DeleteIndicatorsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var model = this.DataContext as IndicatorCollection;
            // The deletable selection is copied into a list first, so the removals do not run
            // while SelectedItems is being enumerated.
            List<ViewIndicator> removedIndicators = SelectedIndicators
                .Where(IsDeletable).ToList();
            foreach (ViewIndicator item in removedIndicators)
            {
                model.RemoveIndicator(item);
            }
        }

        private IEnumerable<ViewIndicator> SelectedIndicators
        {
            // Selected items that are not ViewIndicator are skipped.
            get { return IndicatorListView.SelectedItems.OfType<ViewIndicator>(); }
        }

        private bool IsDeletable(ViewIndicator indicator)
        {
            // An indicator whose label matches either of these two looked-up strings is never
            // deletable. Any other indicator is deletable only if it is valid for its own view
            // model.
            if (new[] { ResourceStrings.Lookup(96562), ResourceStrings.Lookup(97005) }.Contains(indicator.Label))
            {
                return false;
            }
            return indicator.GetIsValidForView(indicator.ViewModel);
        }
        #endregion


        private void indicatorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The re-sort is queued at Background priority, so it runs after the selection change
            // has been processed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GridViewColumnHeaderSortAdorner.ReFreshSort(IndicatorListView, GridViewColumnHeaderSortAdorner.GetSelectedHeader(IndicatorListView));
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
