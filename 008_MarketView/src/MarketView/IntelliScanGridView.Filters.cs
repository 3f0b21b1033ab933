using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using ModelView.Models;
using ModelView.ViewModels;
using Utility.Wpf;
using Infragistics.Windows.Editors;
using Infragistics.Windows.DataPresenter.Events;
using DataModel;

namespace MarketView
{
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Infragistics.Windows.Controls;
    using ModelView.Services;
    using Utility.Wpf.Helpers;

    /// <summary>
    /// Interaction logic for IntelliScanGridView.xaml
    /// </summary>
    sealed partial class IntelliScanGridView : UserControl, IExportableGrid, IContentView, IDisposable
    {
        #region Event Handlers

        #region Mouse Events
        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            this.NotifyGotFocus();
        }

        private void HandleMouseGotFocus(object sender, MouseButtonEventArgs e)
        {
            // Mouse clicks and keyboard focus both report through NotifyGotFocus, so the view
            // model sees one kind of focus notice.
            NotifyGotFocus();
        }
        #endregion // Mouse Events

        #region Command Handling
        private void HandleRefreshCommand(object s, ExecutedRoutedEventArgs e)
        {
            this.viewModel?.HandleCutCommand();
        }
        private void HandleExportCommand(object s, ExecutedRoutedEventArgs e)
        {
             this.viewModel?.HandleCopyCommand();
        }

        private void HandleClearCommand(object s, ExecutedRoutedEventArgs e)
        {
            this.viewModel?.HandlePasteCommand();
        }
        #endregion // Command Handling




        #region Error Handling

        /// <summary>
        /// Shows the record selectors above the cells when the
        /// view model reports a data error, and hides them otherwise
        /// </summary>
        private void ApplyRecordSelectorLocation()
        {
            var drsettings = this.DataPresenter.FieldLayoutSettings;
            // The setting is read from HasDataError at the time of the call, so it has to be
            // applied again whenever that flag changes.
            drsettings.RecordSelectorLocation = this.viewModel.HasDataError ? RecordSelectorLocation.AboveCellArea : RecordSelectorLocation.None;


        }
        #endregion // Error Handling


        #endregion // Event Handlers

        #region Update Rollover Indicator Menu Items
        /// <summary>
        /// return true if the operator of the condition is supported
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private bool IsComparisonConditionAllowed(ComparisonCondition a)
        {
            return IsSupportedOperator(a.Operator);
        }

        /// <summary>
        /// Returns the filter item corresponding to the given filter
        /// </summary>
        /// <param name="filter"></param>
        private GridFilterItem ToGridFilterItem(RecordFilter filter)
        {
            // Any exception while building the item is logged and turns into null, so callers must
            // expect null for a filter they cannot map.
            try
            {
                return this.BuildGridFilterItem(filter);
            }
            catch
            {
                Utility.Logging.Log.Diagnostics($"BUG: Filter with Value {filter.FieldName} has unknown type!");

                return null;
            }

            
        }
        #endregion // Update Rollover Indicator Menu Items

        #region Misc
        /// <summary>
        /// Get all the symbols in the active worksheet and add them to the portfolio
        /// </summary>
        private void AddCalculatedRowsToPortfolio()
        {
            // get all the symbols, then add them to the portfolio
            //
            var symbols = new List<ITreeNode>();
            // The filtered-in data records are taken, also those inside groups. Rows filtered out
            // are not added, nor group-by or summary rows.
            foreach (DataRecord record in this.DataPresenter.RecordManager.GetFilteredInDataRecords())
            {
                symbols.Add( (record.DataItem as CalculatedRow).Symbol);
            }

            PortfolioViewModel.Instance.AddToPortfolio(symbols);

        }

        /// <summary>
        /// Finds all the symbols of the visible rows
        /// and passes them to the view model's rollover
        /// </summary>
        private void UpdateRolloverSymbols()
        {
            // The filtered-in data records, also those inside groups, are the ones that enable the
            // command. A null DataPresenter yields an empty array, so the view model's rollover is
            // still called, just with no symbols. Records that are not CalculatedRow data items are
            // skipped by OfType.
            ViewSymbol[] symbols = this.DataPresenter?.RecordManager.GetFilteredInDataRecords().Select(x => x.DataItem).OfType<CalculatedRow>().Select(x => x.Symbol).ToArray() ?? Array.Empty<ViewSymbol>();

            viewModel.RolloverSymbols(symbols);
        }
        #endregion // Misc

        #region Context Menus  
        #region CreateContextMenu*
        /// <summary>
        /// Given a symbol, create a symbol menu item
        /// for right click menus
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        private MenuItem CreateCrossIndicatorMenuItem( string symbol)
        {
            var c = new MenuItem();
            c.Header = symbol;
            // Each new item gets exactly one Click subscription. Reusing an item and calling this
            // again would not add a second one, since a fresh item is made each time.
            c.Click += CrossIndicatorClick;

            return c;
        }

        /// <summary>
        /// Given a symbol and name, make a filter context menu item
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private MenuItem CreateFilterMenuItem( string symbol, string name)
        {
             var c = new MenuItem();
            c.Header = symbol;
            c.ToolTip = name;
           c.Click += HandleFilterMenuItemClick;

            return c;
        }
        #endregion // CreateContextMenu*

        /// <summary>
        /// A cross indicator item carries its symbol as its header and puts it into the filter text
        /// box like a filter item.
        /// </summary>
        private void CrossIndicatorClick(object sender, RoutedEventArgs e) => HandleFilterMenuItemClick(sender, e);

        /// <summary>
        /// Filter menu item clicked:
        /// puts the item's text into the filter
        /// text box that opened the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleFilterMenuItemClick( object sender, RoutedEventArgs e)
        {
            // if the sender is a textbox in a header, this means we are doing a filter operation!
            var clickedItem = sender as MenuItem;
            if (clickedItem != null)
            {
                // The clicked item sits inside a templated parent menu item, whose templated
                // parent is the context menu. The menu's placement target is the filter text box
                // that opened it. If any link in this chain is missing or of another type, the
                // click does nothing.
                var parentItem = clickedItem.TemplatedParent as MenuItem;
                if (parentItem != null)
                {
                    var contextMenu = parentItem.TemplatedParent as ContextMenu;
                    if (contextMenu != null)
                    {
                        var filterTextBox = contextMenu.PlacementTarget as TextBox;
                        if (filterTextBox != null)
                        {
                            // hack to work around issue where text was invisible between filter operations
                            var parentFilterPresenter = filterTextBox.FindParent<FilterCellValuePresenter>();
                            if (parentFilterPresenter != null)
                            {
                                var comboBox = filterTextBox.FindParent<ComboBox>();  
                                if (comboBox != null)
                                {
                                    if (comboBox.Items.Count == 0)
                                    {
                                        // An empty combo box means the filter cell has nothing to
                                        // show, so filtering is switched on for a moment to bring
                                        // the text back, then switched off again on a later
                                        // dispatcher pass.
                                        parentFilterPresenter.IsFilteringEnabled = true;
                                         // This is queued at Normal priority rather than run
                                         // inline, so the presenter sees the enabled state before
                                         // it is cleared again.
                                         this.Dispatcher.BeginInvoke(
                                            new Action(delegate { parentFilterPresenter.IsFilteringEnabled = false; }), System.Windows.Threading.DispatcherPriority.Normal);
                                    }
                                }
                            }

                             // The item's header holds the filter text set in
                             // CreateFilterMenuItem. The tooltip holds the display name and is not
                             // copied.
                             filterTextBox.Text = clickedItem.Header as string;

                            // The caret goes to the end with no selection, so further typing
                            // appends to the inserted text instead of replacing it.
                            filterTextBox.CaretIndex = filterTextBox.Text.Length;
                            filterTextBox.SelectionLength = 0;

                            return;
                        }
                        
                    }
                }
                
            }

            return;
        }

        #endregion

        #region Summaries

        /// <summary>
        /// Copies the indicator's line count onto its column
        /// </summary>
        /// <param name="iceu"></param>
        static internal void ApplyFieldIndicatorValue( FieldItem iceu)
        {
            // Only items tagged with a ViewIndicatorItem whose model object is a Column are
            // touched. Anything else is ignored.
            var vm = iceu.Tag as ViewIndicatorItem;
            if (vm != null)
            {
                var col = vm.ViewModelObject as Column;
                if (col != null)
                {
                    // maxlines can be a floating point number or nan
                    var eeu = vm.MaxLines;
                    // NaN means there is no line count, and the column's current SummaryLines is
                    // kept. Other values are truncated toward zero by the cast, e.g. 3.7 becomes
                    // 3.
                    if (!double.IsNaN(eeu))
                    {
                        col.SummaryLines = (int)eeu;
                    }
                }

            }
        }

        #endregion // Summaries


    }
}
