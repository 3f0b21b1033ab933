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
    
    public sealed class PropertiesView : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {

        
        #pragma warning disable 1591
    
        internal ModelView.Features.PropertyView.PropertiesView rootView;
        
        internal Infragistics.Windows.Controls.TabItemEx DetailsTab;
        
        internal System.Windows.Controls.StackPanel HeaderPanel;
        
        internal System.Windows.Controls.StackPanel OptionsPanel;
        
        internal Infragistics.Windows.Controls.TabItemEx SelectionTab;
        
        internal ModelView.Features.PropertyView.PropertiesControl IndicatorSelector;
        
        internal Infragistics.Windows.Controls.TabItemEx CustomLinesTab;
        
        internal ModelView.Features.PropertyView.PropertiesControl CustomLineSelector;
        
        internal System.Windows.Controls.Button RestoreButton;
        
        internal System.Windows.Controls.Primitives.ToggleButton PopupToggle;
        
        internal System.Windows.Controls.Button ApplyAllButton;
        
        internal System.Windows.Controls.Button OkButton;
        
        private bool _contentLoaded;
        
        #pragma warning restore 1591

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(((string)(ModelView.Literals.Urls.PROPERTIES_VIEW_XAML)), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// CreateEventDelegate
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.rootView = ((ModelView.Features.PropertyView.PropertiesView)(target));
                return;
            case 2:
                this.DetailsTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                return;
            case 3:
                this.HeaderPanel = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 4:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BackgroundColorReset);
                return;
            case 5:
                this.OptionsPanel = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 6:
                this.SelectionTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                return;
            case 7:
                this.IndicatorSelector = ((ModelView.Features.PropertyView.PropertiesControl)(target));
                return;
            case 8:
                this.CustomLinesTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                return;
            case 9:
                this.CustomLineSelector = ((ModelView.Features.PropertyView.PropertiesControl)(target));
                return;
            case 10:
                this.RestoreButton = ((System.Windows.Controls.Button)(target));
                this.RestoreButton.Click += new System.Windows.RoutedEventHandler(this.RestoreDefault_Click);
                return;
            case 11:
                this.PopupToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 12:
                ((System.Windows.Controls.Primitives.Popup)(target)).Closed += new System.EventHandler(this.HandlePopupClosed);
                return;
            case 13:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SaveDefault_Click);
                return;
            case 14:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.LoadDefault_Click);
                return;
            case 15:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RestoreDefault_Click);
                return;
            case 16:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ApplyButton_Click);
                return;
            case 17:
                this.ApplyAllButton = ((System.Windows.Controls.Button)(target));
                this.ApplyAllButton.Click += new System.Windows.RoutedEventHandler(this.ApplyAllButton_Click);
                return;
            case 18:
                this.OkButton = ((System.Windows.Controls.Button)(target));
                this.OkButton.Click += new System.Windows.RoutedEventHandler(this.OKButton_Click);
                return;
            case 19:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_Click);
                return;
            }
            this._contentLoaded = true;
        }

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
                this.Title = MV.Application.LanguageResources.TreeView_Indicator_Indicator;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(MV.Application.CommonResources.IndIcon) });
                this.Uid = ResourceStrings.Lookup(143500);
                this.ToolTip = MV.Application.LanguageResources.TreeView_Indicator_Indicator;
                ApplyAllButton.Visibility = Visibility.Visible;
                CustomLinesTab.Visibility = Visibility.Visible;
                DetailsTab.Visibility = Visibility.Visible;
                PopupToggle.Visibility = Visibility.Visible;
                RestoreButton.Visibility = Visibility.Collapsed;
                OptionsPanel.Visibility = Visibility.Collapsed;
            }
            else if (viewModel is IntelliScanViewModel)
            {
                this.Title = MV.Application.LanguageResources.TreeView_Indicator_IntelliScan;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(MV.Application.CommonResources.IntelliScanIcon) });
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
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(MV.Application.CommonResources.GridIcon) });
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
                this.Title = MV.Application.LanguageResources.TreeView_IndicatorTree_IndicatorTree;
                this.SetBinding(Window.IconProperty, new Binding { Source = FindResource(MV.Application.CommonResources.TreeViewIcon) });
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
                Slps.ErrorManager.ReportError(ex, $"{Slps.Messages.Errors.EXCEPTION_LINE_DISPLAY} { line?.Id}");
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
            if (MessageBox.Show(MV.Maintenance.Resources.LanguageResources.SaveDefaultSettings + _viewModel.GetViewKind() + MV.Maintenance.Resources.LanguageResources.OverwrittenMessage,
                MV.Maintenance.Resources.LanguageResources.SaveDefaultSettings, MessageBoxButton.YesNo, MessageBoxImage.Question,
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
                    Slps.ErrorManager.ReportError(ex);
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
                Slps.ErrorManager.ReportError(ex);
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
                ErrorReport.HandleError(ex, Views.ErrorReportType.NonCriticalError, Slps.Messages.Errors.EXCEPTION_RESTORE_DEFAULT_ACTION, false);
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
            bool? result = NetworkControlDialogHelper.ShowAppDialog(dlg);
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
