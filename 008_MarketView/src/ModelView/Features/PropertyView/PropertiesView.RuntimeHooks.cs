using Infragistics.Windows.Controls;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using Infragistics.Controls.Editors;
using Slps;



namespace ModelView.Features.PropertyView
{
    using MV = ModelView;
    
    public sealed partial class PropertiesView : System.Windows.Window
    {
        private readonly ChartDisplayState _viewModel;

        internal PropertiesView(IChartTab view)
        {
            InitializeComponent();

            _viewModel = new ChartDisplayState(view);
            DataContext = _viewModel;

            IndicatorSelector.OnValueChanged += (s, e) => _viewModel.MarkIndicatorsDirty();
            CustomLineSelector.OnValueChanged += (s, e) => _viewModel.MarkIndicatorsDirty();

            SetIconBinding(view);
        }

        internal PropertiesView(TreeViewIndicator view)
        {
            InitializeComponent();

            _viewModel = new ChartDisplayState(view);
            DataContext = _viewModel;

            IndicatorSelector.OnValueChanged += (s, e) => _viewModel.MarkIndicatorsDirty();

            SetIconBinding(view);
        }

        private void SetIconBinding(object viewModel)
        {
            if (viewModel is ChartViewModel2)
            {
                this.Title = UiStrings.TreeView_Indicator_Indicator;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(UiStrings.IndIcon) });
                this.Uid = ResourceStrings.Lookup(143500);
                this.ToolTip = UiStrings.TreeView_Indicator_Indicator;
                ApplyAllButton.Visibility = Visibility.Visible;
                CustomLinesTab.Visibility = Visibility.Visible;
                DetailsTab.Visibility = Visibility.Visible;
                PopupToggle.Visibility = Visibility.Visible;
                RestoreButton.Visibility = Visibility.Collapsed;
                OptionsPanel.Visibility = Visibility.Collapsed;
            }
            else if (viewModel is IntelliScanViewModel)
            {
                this.Title = UiStrings.TreeView_Indicator_IntelliScan;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(UiStrings.IntelliScanIcon) });
                this.Uid = ResourceStrings.Lookup(143500);
                this.ToolTip = ResourceStrings.Lookup(143631);
                ApplyAllButton.Visibility = Visibility.Visible;
                CustomLinesTab.Visibility = Visibility.Collapsed;
                DetailsTab.Visibility = Visibility.Visible;
                PopupToggle.Visibility = Visibility.Visible;
                RestoreButton.Visibility = Visibility.Collapsed;
                OptionsPanel.Visibility = Visibility.Visible;
            }
            else if (viewModel is GridViewModel)
            {
                this.Title = ResourceStrings.Lookup(143676);
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(UiStrings.GridIcon) });
                this.Uid = ResourceStrings.Lookup(143500);
                this.ToolTip = ResourceStrings.Lookup(143707);
                ApplyAllButton.Visibility = Visibility.Visible;
                CustomLinesTab.Visibility = Visibility.Collapsed;
                DetailsTab.Visibility = Visibility.Visible;
                PopupToggle.Visibility = Visibility.Visible;
                RestoreButton.Visibility = Visibility.Collapsed;
                OptionsPanel.Visibility = Visibility.Visible;
            }
            else if (viewModel is TreeViewIndicator)
            {
                this.Title = UiStrings.TreeView_IndicatorTree_IndicatorTree;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(UiStrings.TreeViewIcon) });
                this.Uid = ResourceStrings.Lookup(143500);
                this.ToolTip = ResourceStrings.Lookup(143856);
                ApplyAllButton.Visibility = Visibility.Collapsed;
                CustomLinesTab.Visibility = Visibility.Collapsed;
                DetailsTab.Visibility = Visibility.Collapsed;
                PopupToggle.Visibility = Visibility.Collapsed;
                RestoreButton.Visibility = Visibility.Visible;
                OptionsPanel.Visibility = Visibility.Collapsed;
            }

            SelectionTab.IsSelected = true;
        }

        private void SetSettingValues(ViewIndicator viewIndicator)
        {
            var toBeSelectedVisibleSetting = _viewModel.Indicators.SingleOrDefault(x => x.Indicator.AbbreviationHash == viewIndicator.AbbreviationHash);
            IndicatorSelector.InitialSelection(toBeSelectedVisibleSetting);

            SelectionTab.IsSelected = true;
        }

        private void SetSettingValues(ViewIndicatorItem viewIndicatorItem)
        {
            var toBeSelectedIndicatorItem = _viewModel.Indicators.SelectMany(x => x.Items)
                .SingleOrDefault(x => x.IndicatorItem.GetFullAbbreviation().Equals(viewIndicatorItem.GetFullAbbreviation()));
            IndicatorSelector.InitialSelection(toBeSelectedIndicatorItem);

            SelectionTab.IsSelected = true;
        }

        private void SetSettingValues(CustomLine2 line)
        {
            CustomLineWrapper customLine = null;
            try
            {
                customLine = _viewModel.CustomLines.SingleOrDefault(x => x.Line.Id == line.Id);
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, $"{UiStrings.EXCEPTION_LINE_DISPLAY} { line?.Id}");
            }
            CustomLineSelector.InitialSelection(customLine);

            CustomLinesTab.IsSelected = true;
        }

        private async Task ApplyChanges(bool forceReload)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            _viewModel.BeginApply();
            try
            {
                await _viewModel.ApplyStateAsync(forceReload);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.GetBaseException().Message);
                throw;
            }
            finally
            {
                _viewModel.SaveIndicatorProperties();
                Mouse.OverrideCursor = null;
            }
        }

        private async void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ApplyChanges(false);
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, Views.ErrorReportType.NonCriticalError, "", false);
            }
        }

        private async void ApplyAllButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ApplyChanges(true);
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, Views.ErrorReportType.NonCriticalError, "", false);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private async void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ApplyChanges(false);

                this.DialogResult = true;
            }
            catch(Exception ex)
            {
                ErrorReport.HandleError(ex, Views.ErrorReportType.NonCriticalError, "", false);
            }
        }

        private async void SaveDefault_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(UiStrings.SaveDefaultSettings + _viewModel.GetViewKind() + UiStrings.OverwrittenMessage,
                UiStrings.SaveDefaultSettings, MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    PopupToggle.IsChecked = false;
                    await _viewModel.RefreshStateAsync();
                }
                catch (Exception ex)
                {
                    ErrorLogger.Log(ex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void LoadDefault_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            IndicatorSelector.RefreshGridForLoadingDefault();
            try
            {
                PopupToggle.IsChecked = false;
                _viewModel.MarkDirty();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex);
            }
            finally
            {

                IndicatorSelector.StopRefreshGridForLoadingDefault();
                Mouse.OverrideCursor = null;
            }
        }

        private void RestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            IndicatorSelector.RefreshGridForLoadingDefault();
            try
            {
                PopupToggle.IsChecked = false;
                _viewModel.CommitTargetChanges();
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, Views.ErrorReportType.NonCriticalError, UiStrings.EXCEPTION_RESTORE_DEFAULT_ACTION, false);
            }
            finally
            {
                IndicatorSelector.StopRefreshGridForLoadingDefault();
                Mouse.OverrideCursor = null;
            }

        }

        internal static void ShowPropertiesDialog(object param)
        {
            PropertiesView dlg;

            if (param is IChartTab)
            {
                dlg = new PropertiesView(param as IChartTab);
            }
            else if (param is TreeViewIndicator)
            {
                dlg = new PropertiesView(param as TreeViewIndicator);
            }
            else
            {
                object[] paramArr = param as object[];
                if (paramArr != null)
                {
                    IChartTab chartTab = paramArr[0] as IChartTab;
                    if (chartTab == null)
                    {
                        return;
                    }

                    dlg = new PropertiesView(chartTab);

                    if (paramArr[1] is ViewIndicator)
                    {
                        dlg.SetSettingValues(paramArr[1] as ViewIndicator);
                    }
                    else if (paramArr[1] is ViewIndicatorItem)
                    {
                        dlg.SetSettingValues(paramArr[1] as ViewIndicatorItem);
                    }
                    else if(paramArr[1] is CustomLine2)
                    {
                        dlg.SetSettingValues(paramArr[1] as CustomLine2);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

            }

            dlg.Owner = System.Windows.Application.Current.MainWindow;
            NetworkControlDialogHelper.ShowAppDialog(dlg);
        }

        private void HandlePopupClosed(object sender, EventArgs e)
        {
            PopupToggle.IsChecked = false;
        }

        private void BackgroundColorReset(object sender, RoutedEventArgs e)
        {
            _viewModel.ResetBackgroundColor();
        }
    }
}
