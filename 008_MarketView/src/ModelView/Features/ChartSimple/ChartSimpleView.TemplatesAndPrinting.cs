/*
 * Handles the chart view's UI actions: switching the shown chart, refreshing data, opening, saving
 * and applying templates, and printing or previewing a report of the chart. Each action delegates
 * to the view model or to the layout, view, template and print-settings managers. A dictionary
 * type maps each region to its axis manager, and each manager gets a reference back to that shared
 * map when it is added.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Services;
using ModelView.Views.Helpers;

using Shared;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// Interaction logic for ChartSimpleView.xaml
    /// </summary>
    public partial class ChartSimpleView : System.Windows.Controls.UserControl
    {
        #region Chart Selection

        private async void ChartComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var current = viewModel;
            var selected = (ChartViewModel2)((ComboBox)sender).SelectedItem;
            // The combo box's selected item is cast to ChartViewModel2, and the layout manager
            // replaces the current view model's chart with it.
            await TiledLayoutManager.ReplaceChartAsync(current, selected);
        }

        private async void Refresh_Click(object sender, RoutedEventArgs e)
        {
            await viewModel.RefreshDataAsync();
        }

        #endregion

        #region Templates

        private async Task OpenCustomViewAsync()
        {
            try
            {
                var path = ViewManager.PickCustomView(ViewType.Chart);
                // A null path from the picker ends the method without any message.
                if (path == null)
                {
                    return;
                }
                if (!File.Exists(path))
                {
                    // The error text is a resource string, then the missing path, then a second
                    // resource string.
                    new MessageService().ShowError(ResourceStrings.Lookup(182716) + path + ResourceStrings.Lookup(182751));
                    return;
                }
                var template = TemplateManager.Instance.LoadUserTemplate(path);
                await viewModel.ApplyTemplateAsync2(template);
            }
            catch (Exception ex)
            {
                // Failures from picking, loading or applying are logged and shown here, so they do
                // not reach the awaiting caller.
                ErrorLogger.Log(ex);
                new MessageService().ShowError(ex);
            }
        }

        private async Task SaveAsTemplateAsync()
        {
            DataModel.Template template;
            // Applies the template only when TrySaveViewAsTemplate returns true. Otherwise the
            // view stays as it is.
            if (!ViewManager.TrySaveViewAsTemplate(viewModel.ChartModel.View, viewModel.Indicators, out template))
            {
                return;
            }
            await viewModel.ApplyTemplateAsync2(template);
        }

        private async Task ApplyChartTemplateAsync(TemplateBase template)
        {
            using (new WaitCursor())
            {
                // A TiledTemplate is checked first and replaces the layout. A plain
                // DataModel.Template is applied to this chart. Any other TemplateBase subtype is
                // ignored. The wait cursor stays until the using block ends, which includes the
                // awaited apply.
                var tiledTemplate = template as TiledTemplate;
                if (tiledTemplate != null)
                {
                    TiledLayoutManager.ReplaceWithTiledTemplate(viewModel, tiledTemplate);
                }
                else
                {
                    var chartTemplate = template as DataModel.Template;
                    if (chartTemplate != null)
                    {
                        await viewModel.ApplyTemplateAsync2(chartTemplate);
                    }
                }
            }
        }

        #endregion

        #region Report

        private async Task PrintChartAsync(bool isCustomTitle)
        {
            // The wait cursor is set before the try block so that the finally block can always
            // clear it.
            Mouse.OverrideCursor = Cursors.Wait;
            // isCustomTitle picks the title used in the trace line. It also chooses between
            // showing a print preview and printing directly.
            var title = isCustomTitle ? ResourceStrings.Lookup(60048) : ResourceStrings.Lookup(214387);
            Trace.WriteLine(string.Format(ResourceStrings.Lookup(214408), title, viewModel?.Symbol));
            try
            {
                var report = await CreateReportAsync(1000d, 600d);
                ReportProgress.Report = report;
                ReportProgress.Visibility = Visibility.Visible;
                if (isCustomTitle)
                {
                    PrintSettingsManager.ShowPrintPreview(report);
                }
                else
                {
                    report.Print(true, false);
                }
            }
            catch (Exception ex)
            {
                new MessageService().ShowError(ex.GetBaseException().Message);
            }
            finally
            {
                // Runs on success and on failure, so the background override, progress indicator
                // and cursor never stay in their printing state.
                viewModel.ChartBackgroundColorOverride = null;
                ReportProgress.Visibility = Visibility.Collapsed;
                Mouse.OverrideCursor = null;
            }
        }

        #endregion
    }
}

namespace MarketView
{
    /// <summary>
    /// Each region has at most one axis manager in the map. Managers added through AddRegion can
    /// reach every region through AllRegions.
    /// </summary>
    internal sealed class RegionIndicatorMap : System.Collections.Generic.Dictionary<Shared.Region, RegionAxisManager>
    {
        public void AddRegion(Shared.Region key, RegionAxisManager value)
        {
            // Dictionary.Add throws on a duplicate key. In that case AllRegions is not assigned to
            // the new manager.
            base.Add(key, value);
            value.AllRegions = this;
        }

        public bool Contains(Shared.Region key) => ContainsKey(key);

        /// <summary>
        /// Returns null for an unknown region instead of throwing, which lets IsCollapsed treat a
        /// missing region as not collapsed.
        /// </summary>
        public RegionAxisManager GetRegion(Shared.Region key) => TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// True when the region has a chart panel and the panel is collapsed.
        /// </summary>
        public bool IsCollapsed(Shared.Region key) => GetRegion(key)?.RegionChartControl is ChartPanel panel && panel.IsCollapsed;
    }
}
