/*
 * A WPF settings dialog whose controls bind to an ApplicationSettingsViewModel. The constructor
 * saves the theme, the custom line colors and the start-page flag before any change is made. The
 * theme and color handlers apply their changes through ThemeHelper at once, so Cancel writes the
 * saved values back. OK forces each binding to write to its source, then copies and saves settings
 * and sends a message. Separate buttons rebuild indicator columns in the template's grid views,
 * reset cached defaults, or move the custom-view folder with an optional copy of its files.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Windows.Navigation;
using System.IO;
using System.Threading.Tasks;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using DataModel;
using Infragistics.Controls.Editors;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Commands;
using ModelView.Views.Helpers;
using MarketView;
using Shared;
using Utility.Logging;
using StrongReferenceMessenger = Utility.Messaging.Messenger;

namespace ModelView.Views
{
    public sealed partial class ApplicationSettingsView : Window
    {
        /// <summary>
        /// Custom line colors at open time, passed back to SetCustomLineColors on Cancel; ToArray
        /// makes a separate array, so later color changes do not alter it.
        /// </summary>
        private readonly string[] _initialLineColors;
        /// <summary>
        /// Theme name at open time; it selects the matching radio button and is reapplied on
        /// Cancel.
        /// </summary>
        private readonly string _initialCurrentTheme;
        /// <summary>
        /// Start-page flag at open time; OK opens the start page only when this was false and the
        /// saved setting is now true.
        /// </summary>
        private readonly bool _initialShowStartPage;
        private readonly ApplicationSettingsViewModel viewModel;

        public ApplicationSettingsView()
        {
            InitializeComponent();
            // One view model per window; as DataContext it is the source every binding writes to
            // when OK calls UpdateSource.
            DataContext = viewModel = new ApplicationSettingsViewModel();

            // Uses the same Win32NT check that guards the folder browser, so the panel is hidden
            // where folders cannot be browsed.
            this.AdvancedFilterPanel.Visibility = (IsFileSystemSupportedPlatform() ? Visibility.Visible : Visibility.Collapsed);

            // Height depends on the view model, so it is set once the window has loaded, calling
            // the handler with its default null arguments.
            Loaded += (object s, RoutedEventArgs e) => { HandleChangeSizeClick(); };

            // Runs on every close, after OK or Cancel alike, so SaveUserSettings is not limited to
            // the OK path.
            Unloaded += ApplicationSettingsView_Unloaded;

            _initialShowStartPage = Properties.Settings.Default.ShowStartPage;

            _initialLineColors = Themes.ThemeHelper.CustomLineColors.ToArray();

            _initialCurrentTheme = Themes.ThemeHelper.CurrentTheme;

            CustomLineColorPicker.SelectedColor = Themes.ThemeHelper.GetCustomLineColor();

            // Radio buttons are named after themes, the same name HandleThemeSelection passes to
            // SetTheme; if no element has that name, no button is checked.
            if (this.FindName(_initialCurrentTheme) is RadioButton themeButton)
            {
                themeButton.IsChecked = true;
            }

            // The checkbox stays visible only when the feature is both licensed and enabled;
            // either one false collapses it.
            if (!ApplicationContext.Instance.IsAdvancedFilterLicensed || !IntelliScanViewModel2.IsFeatureEnabled)
            {
                AdvancedFilterCheckBox.Visibility = Visibility.Collapsed;
            }
        }

        void ApplicationSettingsView_Unloaded(object sender, RoutedEventArgs e)
        {
            viewModel.SaveUserSettings();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops the Hyperlink from doing its own navigation after
            // Process.Start has been given the URI.
            Process.Start(e.Uri.ToString());
            e.Handled = true;
        }

        private void marketNameSize_Loaded(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the editor's layout space, so the dialog does not
            // shift when the format changes.
            MarketNameSizeEditor.Visibility = (ApplicationContext.Instance.IsMarketNameTrimmed ? Visibility.Visible : Visibility.Hidden);
        }

        private void marketFormat_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only the second entry of the market format combo shows the size editor; for example,
            // index 0 or 2 hides it.
            MarketNameSizeEditor.Visibility = (MarketFormatComboEditor.SelectedIndex == 1 ? Visibility.Visible : Visibility.Hidden);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Theme and line color changes were already applied live by the handlers, so Cancel
            // restores the snapshots and the crosshair state before closing with false.
            Themes.ThemeHelper.SetCustomLineColors(_initialLineColors);
            Themes.ThemeHelper.SetTheme(_initialCurrentTheme);
            viewModel.RestoreCrosshairState();
            SetDialogResult(false);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Each binding is pushed by hand before anything is read; the null-conditional call
            // skips a control whose property has no binding.
            this.ColorSchemeComboEditor.GetBindingExpression(ValueEditor.ValueProperty)?.UpdateSource();
            this.ShowPriceLabelsCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateSource();
            this.MarketFormatComboEditor.GetBindingExpression(Infragistics.Windows.Editors.XamComboEditor.SelectedItemProperty)?.UpdateSource();
            this.ReferenceComboEditor.GetBindingExpression(Infragistics.Windows.Editors.XamComboEditor.SelectedItemProperty)?.UpdateSource();
            this.LineWidthEditor.GetBindingExpression(ValueEditor.ValueProperty)?.UpdateSource();
            this.MarketNameSizeEditor.GetBindingExpression(ValueEditor.ValueProperty)?.UpdateSource();
            this.CustomLineWidthEditor.GetBindingExpression(ValueEditor.ValueProperty)?.UpdateSource();
            this.ShowCrosshairCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateSource();
            this.ShowIndicatorsCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateSource();
            this.ProfitUnitsEditor.GetBindingExpression(ModelView.Controls.UpDownEditor.ValueProperty)?.UpdateSource();
            this.ProfitPriceEditor.GetBindingExpression(ModelView.Controls.UpDownEditor.ValueProperty)?.UpdateSource();
            this.RiskPercentEditor.GetBindingExpression(ModelView.Controls.UpDownEditor.ValueProperty)?.UpdateSource();
            this.RiskAmountEditor.GetBindingExpression(ModelView.Controls.UpDownEditor.ValueProperty)?.UpdateSource();
            this.AdvancedFilterCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateSource();
            this.ShowGridLinesCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateSource();

            // Writes and saves DefaultViewToOpen only when it differs, which avoids a settings
            // save when nothing changed.
            if (Properties.Settings.Default.DefaultViewToOpen != (int)viewModel.DefaultView)
            {
                Properties.Settings.Default.DefaultViewToOpen = (int)viewModel.DefaultView;
                SettingsExtensions.SaveWithRetry(Properties.Settings.Default);
            }

            // The start page is shown only on an off-to-on change; BeginInvoke queues it on the
            // dispatcher, so it runs against the main window after this handler returns.
            if (!_initialShowStartPage)
            {
                if (Properties.Settings.Default.ShowStartPage)
                {
                    Dispatcher.BeginInvoke(new Action(() => ViewCommands.DisplayStartPage.Execute(null, Application.Current.MainWindow)), DispatcherPriority.Normal);
                }
            }

            // Copied before SaveState so the saved state includes these two values.
            ApplicationContext.Instance.HideUnlicensedMarket = viewModel.HideUnlicensedMarket;
            ApplicationContext.Instance.WebSearchTemplate = viewModel.WebSearchTemplateExpanded;

            // The rollover rules and whether they are used, saved with the user's settings.
            RolloverSettingsView.Save();

            ApplicationContext.Instance.SaveState();

            // Setting DialogResult closes the modal dialog; the marker message is sent after that.
            SetDialogResult(true);

            StrongReferenceMessenger.Default.Send(new MarkerKindChangedMessage(ToggleState.On));
        }

        private async void restoreIndicators_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button stops a second restore from starting while one is awaited;
            // finally re-enables it even if the restore throws, in which case the confirmation box
            // is not shown.
            RestoreIndicatorsButton.IsEnabled = false;

            try
            {
                using (new WaitCursor())
                {
                    await RestoreIndicatorDefaults();
                }

                System.Windows.MessageBox.Show("STR_AppSettings_IndicatorDefaultsRestored", "STR_AppSettings_RestoreIndicatorsCaption", MessageBoxButton.OK);
            }
            finally
            {
                RestoreIndicatorsButton.IsEnabled = true;
            }
        }

        private void RestoreIndicatorDefaultsOnUIThread()
        {
            // The shared indicator collection receives the view model's indicators before any
            // columns are rebuilt from them.
            IndicatorCollectionViewModel.Instance.UpdateIndicators(viewModel.Indicators);

            // All column work below changes the default edit session's template in place.
            var template = ApplicationContext.Instance.DefaultEditSession.Template;
            var restored = false;

            foreach (var indicator in viewModel.Indicators)
            {
                // Indicators with base abbreviation "N" have their columns rebuilt in both the
                // history grid and the IntelliScan grid views.
                if (indicator.BaseAbbreviation == "N")
                {
                    UpdateNameColumnsInGridView(indicator.Indicator, template, ViewType.HistoryGrid);
                    UpdateNameColumnsInGridView(indicator.Indicator, template, ViewType.IntelliScanGrid);
                }

                // The |= keeps restored true once any indicator had columns in a grid; for
                // example, if only the third of five indicators has columns, restored still ends
                // true.
                restored |= RestoreDefaultColumns(indicator, template, true, true, true);
            }

            // The template is reinitialised and announced only when a column was rebuilt, so
            // unchanged templates send no TemplateChangedMessage.
            if (restored)
            {
                RequestInitializeIndicators(DataModelServices.Broker, template);
                StrongReferenceMessenger.Default.Send(new TemplateChangedMessage(template));
            }
        }

        private static void UpdateNameColumnsInGridView(Indicator indicator, Template template, ViewType viewType)
        {
            // The template must have an IGridView for viewType; the result of the cast is used
            // without a check.
            var gridView = template.GetTemplateViewFor(viewType) as IGridView;
            // ToList takes a copy first, so removing columns does not change the sequence being
            // iterated.
            var columns = gridView.GetColumns().Where(column => column.BelongsTo(indicator)).ToList();

            if (columns.Count > 0)
            {
                foreach (var column in columns)
                {
                    gridView.RemoveColumn(column);
                }

                // New columns start at the lowest removed ordinal and count up in item order; for
                // example, with ordinals 7 and 4 removed and three items, the new columns get 4, 5
                // and 6.
                int index = columns.Min(column => column.Ordinal);

                foreach (var item in indicator.GetIndicatorItems().OrderBy(item => item.Ordinal))
                {
                    gridView.AddColumn(CreateIndicatorColumn(indicator, item, index++));
                }
            }
        }

        /// <summary>
        /// Builds a column for one indicator item between BeginConstructing and EndConstructing, so the properties
        /// are applied as one initialisation.
        /// </summary>
        internal static Column CreateIndicatorColumn(Indicator indicator, IndicatorItem item, int index)
        {
            var column = new Column();
            column.BeginConstructing();
            column.Heading = "";
            // The key joins the indicator with the item's abbreviation, which ties the column to
            // that indicator for later BelongsTo checks.
            column.ItemKey = indicator.FullKey(item.Abbreviation);
            column.Ordinal = index;
            column.Width = -1;
            column.Formula = "";
            // Stamped with local time when the column is built.
            column.Updated = DateTime.Now;
            column.SortOrder = -1;
            column.EndConstructing();
            return column;
        }

        private Task RestoreIndicatorDefaults()
        {
            // The returned task is what the click handler awaits under the wait cursor.
            return Utility.Helpers.ServerTimerHelper.WaitAsync(() => RestoreIndicatorDefaultsOnUIThread());
        }

        /// <summary>
        /// Folders are browsed on Windows only.
        /// </summary>
        private static bool IsFileSystemSupportedPlatform() => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Rebuilds the indicator's columns in the template's grid views that show them (the history grid,
        /// the IntelliScan grid, or both, as the flags choose); true when a view had such columns.
        /// </summary>
        private static bool RestoreDefaultColumns(TreeViewIndicator indicator, Template template, bool grid, bool crosshairGrid, bool byItemOrder)
        {
            var restored = false;
            // Unselected grids become ViewType.None and are filtered out; for example, grid true
            // and crosshairGrid false leaves only HistoryGrid.
            foreach (var viewType in new[] { grid ? ViewType.HistoryGrid : ViewType.None, crosshairGrid ? ViewType.IntelliScanGrid : ViewType.None }.Where(v => v != ViewType.None))
            {
                // Views that are not IGridView, or hold no column of this indicator, are skipped;
                // restored is set even when byItemOrder is false and nothing is rebuilt.
                if (template.GetTemplateViewFor(viewType) is IGridView gridView && gridView.GetColumns().Any(column => column.BelongsTo(indicator.Indicator)))
                {
                    if (byItemOrder)
                        UpdateNameColumnsInGridView(indicator.Indicator, template, viewType);
                    restored = true;
                }
            }
            return restored;
        }

        /// <summary>
        /// Gives the template's indicators the flags of the catalogue's indicators again.
        /// </summary>
        private static void RequestInitializeIndicators(BusinessServer.DataMgr broker, Template template) => broker.FixTemplateIndicators(template);

        private void SetDialogResult(bool isOK)
        {
            DialogResult = isOK;
        }

        private void XamColorPicker_SelectedColorChanged_1(object sender, SelectedColorChangedEventArgs e)
        {
            // A cleared color (no value) is ignored; otherwise the color's string form is stored
            // for the current theme.
            if (e.NewColor.HasValue)
            {
                Themes.ThemeHelper.SetCustomLineColor(e.NewColor.Value.ToString(), Themes.ThemeHelper.CurrentTheme);
            }
        }

        private void HandleCrosshairColorChanged(object sender, SelectedColorChangedEventArgs e)
        {
            if (e.NewColor.HasValue)
            {
                // The new crosshair color is applied together with the thickness and line type
                // currently in the view model.
                Themes.ThemeHelper.SetThemeCrosshairStyle(e.NewColor.Value.ToString(), viewModel.CrosshairThickness, viewModel.CrosshairLineType);
            }
        }

        private void HandleThemeSelection(object sender, RoutedEventArgs e)
        {
            // The sender must be a RadioButton whose Name is a theme name; after the switch, the
            // crosshair picker is refreshed to show the new theme's color.
            Themes.ThemeHelper.SetTheme(((RadioButton)sender).Name);
            CrosshairColorPicker.SelectedColor = Themes.ThemeHelper.GetCrosshairColor();
        }

        private void HandleRestoreLayoutsClick(object sender, RoutedEventArgs e)
        {
            // Disabled during the confirmation and refresh; finally re-enables it whatever the
            // answer or outcome.
            RestoreLayoutsButton.IsEnabled = false;

            try
            {
                var messageService = new MessageService();
                if (messageService.ConfirmYesNo("STR_ControlPanelsDefaults_RestoreControlPanels"))
                {
                    ApplicationServices.Instance.RefreshMainView();
                }
            }
            finally
            {
                RestoreLayoutsButton.IsEnabled = true;
            }
        }

        private void restoreSPColor_Click(object sender, RoutedEventArgs e)
        {
            Themes.ThemeHelper.ResetCustomLineColor(Themes.ThemeHelper.CurrentTheme);
            // The picker is refreshed after the reset so it shows the theme's restored color
            // rather than the old one.
            CustomLineColorPicker.SelectedColor = Themes.ThemeHelper.GetCustomLineColor();
        }

        private void restoreSPThickness_Click(object sender, RoutedEventArgs e)
        {
            viewModel.CustomLineThickness = 0;
        }

        /// <summary>
        /// Optional parameters let the Loaded lambda call this with no arguments while it can still
        /// serve as an event handler.
        /// </summary>
        private void HandleChangeSizeClick(object sender = null, EventArgs e = null)
        {
            if (viewModel.IsCustomFontSize)
            {
                this.Height = 710;
            }
            else
            {
                this.Height = 635;
            }
        }
        
        private void HandleClearProfitCalcNumberOfUnitsDefaultsClick(object sender, RoutedEventArgs e)
        {
            var messageService = new MessageService();
            if (messageService.ConfirmYesNo("STR_AppSettings_RestoreProfitCalcNumberOfUnitsDefaultsPrompt"))
            {
                // The cache is reset only after the user confirms; declining leaves it as it was.
                ProfitCache.InitializeCache();
                messageService.ShowMessage("STR_AppSettings_ProfitCalcNumberOfUnitsDefaultsRestored");
            }
        }

        private void HandleRunExampleClick(object sender, RoutedEventArgs e)
        {
            ApplicationServices.Instance.OpenInBrowser(viewModel.WebSearchExample);
        }

        private void HandleClearRiskManagementDefaultsClick(object sender, RoutedEventArgs e)
        {
            var messageService = new MessageService();
            if (messageService.ConfirmYesNo("STR_AppSettings_RestoreRiskManagementDefaultsPrompt"))
            {
                RiskDefaultsCache.Initialize();
                messageService.ShowMessage("STR_AppSettings_RiskManagementDefaultsRestored");
            }
        }

        private void HandleCustomViewsLocationClick(object sender, RoutedEventArgs e)
        {
            // Repeats the platform check, so the folder dialog never opens off Win32NT even if
            // this handler is reached.
            if (!IsFileSystemSupportedPlatform())
            {
                return;
            }

            var dialog = new VistaFolderBrowserDialog();

            dialog.ShowNewFolderButton = true;
            // The browser opens at the current location, so accepting without a change leaves the
            // location equal and does nothing.
            dialog.SelectedPath = viewModel.CustomViewLocation;

            bool? result = dialog.ShowDialog();
            // The path is read before the result check but used only when the dialog returned
            // true.
            var destinationFolder = dialog.SelectedPath;

            if (result != true)
            {
                return;
            }

            // Choosing the same folder again skips the copy prompt and the reload.
            if (viewModel.CustomViewLocation != destinationFolder)
            {
                UpdateTemplateLocation(destinationFolder);
            }
        }

        private void UpdateTemplateLocation(string selectedLocation)
        {
            // The old folder comes from ApplicationSettings, not the view model, and is the folder
            // checked for files.
            var originalLocation = ApplicationSettings.Instance.TemplateLocation;

            var messageService = new MessageService();
            // The copy prompt appears only when the old folder has template or layout files;
            // declining still switches folders without copying.
            if (AnyFiles(originalLocation, ApplicationSettings.Instance.TemplateExtension, ApplicationSettings.Instance.NamedLayoutExtension))
            {
                if (messageService.ConfirmYesNo("STR_AppSettings_CopyOriginalCustomViews"))
                {
                    // Copying into a folder that already holds any template or layout file is
                    // refused, and the location stays unchanged.
                    if (AnyFiles(selectedLocation, ApplicationSettings.Instance.TemplateExtension, ApplicationSettings.Instance.NamedLayoutExtension))
                    {
                        messageService.ShowMessage("STR_AppSettings_CopyProhibited");
                        return;
                    }

                    // A failed copy also leaves the location unchanged; files copied before the
                    // failure stay in the destination.
                    if (!CopyLocation(originalLocation, selectedLocation))
                    {
                        messageService.ShowMessage("STR_AppSettings_CopyCustomViewsFailed");
                        return;
                    }
                }
            }

            // A failed read only shows a message; the view model update and the reload below still
            // run.
            if (!ApplicationSettings.Instance.ReadTemplates(selectedLocation))
            {
                messageService.ShowMessage("STR_AppSettings_CopyNotValid");
            }

            // Read back from ApplicationSettings rather than using selectedLocation, so the view
            // model shows whatever location is set after ReadTemplates.
            viewModel.CustomViewLocation = ApplicationSettings.Instance.TemplateLocation;

            ViewManager.Reload();
        }

        private bool CopyLocation(string sourceFolder, string destinationFolder)
        {
            // Both folders must exist; otherwise nothing is copied and the caller shows the
            // copy-failed message.
            if (!Directory.Exists(sourceFolder) || !Directory.Exists(destinationFolder))
            {
                return false;
            }

            // Declared outside the loops so the log names the file pair that was being copied when
            // the exception was thrown.
            string sourceFile = "";
            string destinationFile = "";

            try
            {
                foreach (var file in Directory.EnumerateFiles(ApplicationSettings.Instance.TemplateLocation, string.Format("*.{0}", ApplicationSettings.Instance.TemplateExtension)))
                {
                    sourceFile = file;
                    destinationFile = Path.Combine(destinationFolder, Path.GetFileName(file));
                    // File.Copy without overwrite throws IOException if the destination file
                    // exists; the catch turns that into a false result.
                    File.Copy(sourceFile, destinationFile);
                }

                foreach (var file in Directory.EnumerateFiles(ApplicationSettings.Instance.TemplateLocation, string.Format("*.{0}", ApplicationSettings.Instance.NamedLayoutExtension)))
                {
                    sourceFile = file;
                    destinationFile = Path.Combine(destinationFolder, Path.GetFileName(file));
                    File.Copy(sourceFile, destinationFile);
                }

                return true;
            }
            catch (IOException ex)
            {
                Log.Error(ex, "Error copying custom views from {0} to {1}", sourceFile, destinationFile);
                return false;
            }
        }

        private bool AnyFiles(string folder, params string[] extensions)
        {
            // Returns at the first extension with a match; an empty extension list gives false.
            foreach (var extension in extensions)
            {
                if (AnyFile(folder, extension))
                {
                    return true;
                }
            }
            return false;
        }

        private bool AnyFile(string folder, string extension)
        {
            // The folder must exist, since Directory.EnumerateFiles throws for a missing
            // directory; the pattern is "*." followed by the extension.
            return Utility.Helpers.LinqHelper.IsAny(Directory.EnumerateFiles(folder, string.Format("*.{0}", extension)));
        }
    }
}
