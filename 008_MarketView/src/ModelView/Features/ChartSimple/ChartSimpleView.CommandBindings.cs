/*
 * Wires the chart view's routed commands to their handlers and supplies the checks that decide
 * when each command is enabled. InitializeCommandBindings registers every binding on the control's
 * own CommandBindings collection. Most execute handlers either call the viewModel field directly
 * or go through helper methods, and most enablement checks only ask whether that field is set.
 * Changing the active template goes through ApplyTemplateAsync. The can-execute helpers below also
 * read e.Parameter to decide whether a command applies to the specific indicator or template that
 * was passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using Infragistics.Windows.Reporting;
using Infragistics.Windows.DataPresenter;
using Infragistics.Controls.Charts;
using Infragistics.Windows.Editors;
using TaldaDex;
using Utility;    
using BusinessServer;
using Infragistics.Windows.DockManager;
using ModelView.ViewModels;
using ModelView.Views;
using Utility.Helpers;
using ModelView.Models;
using Slps;
using ModelView.Commands;
using System.Threading.Tasks;
using WinForms = System.Windows.Forms;
using ModelView.Features.ChartSimple;
using ModelView.Features.PropertyView;
using DataModel;
using MarketView;


namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// Interaction logic for ChartSimpleView.xaml
    /// </summary>
    public partial class ChartSimpleView : UserControl
    {
        #region CommandBindings

        /// <summary>
        /// Registers every binding in a single AddRange call, so commands raised on this control or
        /// bubbling up from its children reach these handlers. Many execute handlers dereference
        /// viewModel without a null check, which is why their can-execute delegates test
        /// HasViewModel first.
        /// </summary>
        void InitializeCommandBindings()
        {
            CommandBindingCollection bindings = CommandBindings;
            // RemoveIndicator casts e.Parameter with a direct cast, so any other type throws
            // InvalidCastException, while the other parameter-driven handlers use 'as' and receive
            // null on a mismatch. SelectCustomView awaits SaveCurrentView before applying the
            // chosen template, so the outgoing view is saved before it is replaced. ZoomIn passes
            // ToggleState.Off and ZoomOut passes ToggleState.On to ChangeBarRange.
            bindings.AddRange(new CommandBinding[] {
                CommandHandlers.HandlerBinding(ViewCommands.SaveTemplate, (s, e) => { ConfirmAndRun(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.RestoreTemplate, (s, e) => { LoadDataAsync(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.RestoreFactoryTemplate, (s, e) => { RefreshAsync2(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.DeleteCustomLines, (s, e) => { ResetChartState(); }, CanExecuteClearCustomLines),
                CommandHandlers.HandlerBinding(ViewCommands.AddToPortfolio, (s, e) => { PortfolioViewModel.Instance.AddToPortfolio(new ViewSymbol[] { viewModel.Symbol }); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.AddToIntelliScan, (s, e) => { AddSymbolToIntelliScan(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.ChartProperties, (s, e) => { PropertiesView.ShowPropertiesDialog(viewModel); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.IndicatorProperties, (s, e) => { ShowItemProperties(e.Parameter); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.MarketDetails, (s, e) => { MarketPropertiesView.ShowMarketPropertiesView(viewModel.Symbol, null, null); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.LocateInMarketTree, 
                    ExecuteOpenSymbol, 
                    (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.OpenAsGrid, (s, e) => { OpenGridView(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.AsyncHandlerBinding(ViewCommands.MainPrintPreview, async (s, e) => await PrintChartAsync(true), (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.AsyncHandlerBinding(ViewCommands.MainPrint, async (s, e) => await PrintChartAsync(false), (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.PrintPageSetup, (s, e) => { PrintSettingsManager.ShowPageSetup(Shared.ViewType.Chart); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.SaveAsTemplate, (s, e) => { _ = SaveAsTemplateAsync(); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.ZoomIn, (s, e) => { viewModel.ChangeBarRange(ChartViewModel2.ToggleState.Off); }, CanExecuteZoomIn),
                CommandHandlers.HandlerBinding(ViewCommands.ZoomOut, (s, e) => { viewModel.ChangeBarRange(ChartViewModel2.ToggleState.On); }, CanExecuteZoomOut),
                CommandHandlers.HandlerBinding(ViewCommands.HideIndicator, (s, e) => { DeactivateIndicator(e.Parameter); }, CanExecuteViewIndicatorActive),
                CommandHandlers.HandlerBinding(ViewCommands.RemoveIndicator, (s, e) => { viewModel.ActivateIndicator(((IChartIndicator)e.Parameter).GetViewIndicator()); }, CanExecuteIsViewIndicator),
                CommandHandlers.HandlerBinding(ViewCommands.ShowTargetShooter, (s, e) => { viewModel.ToggleTargetShooter(e.Parameter as CustomLine2); }, (s, e) => { e.CanExecute = HasCustomLines(); }),
                CommandHandlers.HandlerBinding(ViewCommands.ShowProfitCalc, (s, e) => { viewModel.ToggleProfitCalc(e.Parameter as CustomLine2); }, (s, e) => { e.CanExecute = HasCustomLines(); }),
                CommandHandlers.HandlerBinding(ViewCommands.LinkCustomLine, (s, e) => { viewModel.ApplyLineLink(e.Parameter as ChartLineLink); }, CanExecuteTemplateCommand),
                CommandHandlers.HandlerBinding(ViewCommands.UnLinkCustomLine, (s, e) => { viewModel.ClearLineLink(e.Parameter as CustomLine2); }, (s, e) => { e.CanExecute = HasCustomLines(); }),
                CommandHandlers.HandlerBinding(ViewCommands.SelectTrend, (s, e) => { viewModel.ApplyIndicatorSearch(e.Parameter as string); }, (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.AsyncHandlerBinding(ViewCommands.SelectCustomView, 
                    async (s, e) => { await viewModel.SaveCurrentView(); await ApplyTemplateAsync((TemplateBase)e.Parameter); }, 
                    CanExecuteRegionCommand),
                CommandHandlers.AsyncHandlerBinding(ViewCommands.LoadCustomView, 
                    async (s, e) => { await OpenCustomViewAsync(); }, 
                    (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.AsyncHandlerBinding(ViewCommands.SaveCustomView, 
                    async (s, e) => { await viewModel.SaveManagerView(); }, 
                    (s, e) => { e.CanExecute = HasViewModel(); }),
                CommandHandlers.HandlerBinding(ViewCommands.ShowInDashboard, (s, e) => { ShowIndicator(e.Parameter as ViewIndicator); }, (s, e) => { e.CanExecute = CanShowGauge(e); }),
                CommandHandlers.HandlerBinding(ViewCommands.ShowInChart, (s, e) => { HideIndicator(e.Parameter as ViewIndicator); }, (s, e) => { e.CanExecute = CanShowGauge(e); }),
                CommandHandlers.HandlerBinding(ViewCommands.RetryLoadData, (s, e) => { viewModel.BeginLoading(); }, null),
                CommandHandlers.HandlerBinding(ViewCommands.IgnoreLoadDataError, (s, e) => { viewModel.EndLoading(); }, null),
                CommandHandlers.HandlerBinding(MarketViewCommands.WebSearchCommand, 
                    (s, e) => { SetSymbolText(e.Parameter); },
                    (s, e) => { e.CanExecute = HasViewModel(); })
            });
        }
        #endregion //CommandBindings



        #region Templates

        /// <summary>
        /// Contains no await, so it runs to completion synchronously and hands back an already
        /// completed task to the SelectCustomView handler. A null template leaves the active view
        /// unchanged.
        /// </summary>
        private async Task ApplyTemplateAsync(TemplateBase template)
        {
            // Disables the control while the view model switches to the new template, so input is
            // not handled against a half-updated view.
            IsEnabled = false;
            if (template != null)
                viewModel.UpdateActiveView(template);
            // Runs whether or not a template was supplied, so a null template still leaves the
            // control enabled.
            IsEnabled = true;
        }

        #endregion //Templates




        #region CanExecute

        /// <summary>
        /// Returns false when there is no view model. Returns true when the chart is not inside a
        /// tile or the parameter is not a TiledTemplate, because there is no shared symbol to check
        /// in those cases. Otherwise it returns true only when the tile's symbols reduce to a
        /// single non-null symbol that is this chart's symbol.
        /// </summary>
        bool CanApplyToTiledSymbol(CanExecuteRoutedEventArgs e)
        {
            var model = viewModel;
            if (model == null)
                return false;

            var tvm = model.ParentTileVM;
            if (tvm == null || !(e.Parameter is TiledTemplate))
                return true;

            // Collects the Symbol of every view in the parent tile and reduces them with
            // UnanimousOrDefault.
            var sym = tvm.Views.Select(a => a.Symbol).UnanimousOrDefault();
            // ReferenceEquals compares object identity, so a distinct symbol object with equal
            // contents does not match. A null result from the reduction also returns false.
            return sym != null && ReferenceEquals(sym, model.Symbol.Symbol);
        }

        bool HasViewModel()
        {
            return viewModel != null;
        }

        bool HasCustomLines()
        {
            // The null-conditional operator produces a nullable bool that is null when viewModel
            // is null. Comparing it with == true turns both null and false into false. Example:
            // with no view model, null == true gives false.
            return viewModel?.CustomLines.IsAny() == true;
        }

        /// <summary>
        /// Shared by ShowInDashboard and ShowInChart, so both commands are enabled only for a
        /// parameter that is a ViewIndicator with a gauge.
        /// </summary>
        bool CanShowGauge(CanExecuteRoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // A null parameter, or one of any other type, becomes null here and disables the
                // command.
                var viewIndicator = e.Parameter as ViewIndicator;
                if (viewIndicator == null)
                    return false;
                // With a valid indicator, the indicator's own HasGauge result decides whether the
                // command is enabled.
                return viewIndicator.HasGauge();
            }
            return false;
        }

        #endregion //CanExecute
    }
}
