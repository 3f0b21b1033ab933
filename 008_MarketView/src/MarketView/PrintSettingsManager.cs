/*
 * Keeps page margins and orientation for each view type as key-prefixed strings in a user settings
 * StringCollection, lets the user edit them, applies them to reports and shows a report preview
 * window. ShowPageSetup reads the stored values into a Windows Forms page setup dialog through
 * GetPrintSetting and, on OK, writes them back through SetPrintSetting and saves the settings.
 * ApplyPrintSettings reads the same keys to set a report's margins and orientation.
 * ShowPrintPreview and OnPrintEnded share the static printCancelled flag, which records whether
 * preview generation was cancelled.
 */
namespace MarketView
{
    using System.Linq;
    using System.Windows.Forms;
    using Infragistics.Windows.Reporting;
    using Infragistics.Windows.Reporting.Events;
    using ModelView.Views;
    using Utility.Wpf.Helpers;

    /// <summary> Helps printing reports.  </summary>
    internal static class PrintSettingsManager
    {
        /// <summary>
        /// Reset by ShowPrintPreview before each preview and set only by OnPrintEnded, so it
        /// reflects the most recent preview generation.
        /// </summary>
        private static bool printCancelled = false;
        /// <summary>
        /// Used for any margin whose entry is missing or cannot be parsed.
        /// </summary>
        private static readonly int DefaultMargin = 10;
        /// <summary>
        /// Applies the page settings stored in the user project settings to the report
        /// </summary>
        internal static void ApplyPrintSettings(Infragistics.Windows.Reporting.Report report, Shared.ViewType viewType)
        {
            var settings = ModelView.Properties.Settings.Default.PrintPageSettings;
            // The settings collection may be null here, but GetPrintSetting then returns the
            // default, so margins fall back to 10 and orientation to landscape.
            var left = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120479), viewType, DefaultMargin);
            var top = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120488), viewType, DefaultMargin);
            var right = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120495), viewType, DefaultMargin);
            var bottom = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120506), viewType, DefaultMargin);
            var landscape = GetPrintSetting<bool>(settings, ResourceStrings.Lookup(120519), viewType, true);
            report.ReportSettings.Margin = new System.Windows.Thickness(left, top, right, bottom);
            report.ReportSettings.PageOrientation = landscape ? Infragistics.Windows.Reporting.PageOrientation.Landscape : Infragistics.Windows.Reporting.PageOrientation.Portrait;
            // Wide content is scaled to fit the page width.
            report.ReportSettings.HorizontalPaginationMode = Infragistics.Windows.Reporting.HorizontalPaginationMode.Scale;
        }//ApplyPrintSettings
        /// <summary>
        /// Opens the Page Setup dialog to get user info about printing
        /// </summary>
        internal static void ShowPageSetup(Shared.ViewType viewType)
        {
            try
            {
                var dialog = new PageSetupDialog();
                try
                {
                    dialog.EnableMetric = false;
                    // A new PageSettings object is filled entirely from the stored values, so the
                    // dialog opens with the user's saved choices for this view type.
                    dialog.PageSettings = new System.Drawing.Printing.PageSettings();
                    dialog.AllowPrinter = false;
                    dialog.ShowNetwork = false;
                    // A new collection stands in when none is stored, so SetPrintSetting always
                    // has a collection to add entries to.
                    var settings = ModelView.Properties.Settings.Default.PrintPageSettings ?? new System.Collections.Specialized.StringCollection();
                    dialog.PageSettings.Margins.Left = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120479), viewType, DefaultMargin);
                    dialog.PageSettings.Margins.Top = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120488), viewType, DefaultMargin);
                    dialog.PageSettings.Margins.Right = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120495), viewType, DefaultMargin);
                    dialog.PageSettings.Margins.Bottom = GetPrintSetting<int>(settings, ResourceStrings.Lookup(120506), viewType, DefaultMargin);
                    dialog.PageSettings.Landscape = GetPrintSetting<bool>(settings, ResourceStrings.Lookup(120519), viewType, true);
                    // Values are written back only on OK, so cancelling leaves the stored settings
                    // unchanged.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        SetPrintSetting<int>(settings, ResourceStrings.Lookup(120479), viewType, dialog.PageSettings.Margins.Left);
                        SetPrintSetting<int>(settings, ResourceStrings.Lookup(120488), viewType, dialog.PageSettings.Margins.Top);
                        SetPrintSetting<int>(settings, ResourceStrings.Lookup(120495), viewType, dialog.PageSettings.Margins.Right);
                        SetPrintSetting<int>(settings, ResourceStrings.Lookup(120506), viewType, dialog.PageSettings.Margins.Bottom);
                        SetPrintSetting<bool>(settings, ResourceStrings.Lookup(120519), viewType, dialog.PageSettings.Landscape);
                        // Assigning the collection back matters when it was newly created above;
                        // otherwise the new entries would never reach the settings object.
                        ModelView.Properties.Settings.Default.PrintPageSettings = settings;
                        SettingsExtensions.SaveWithRetry(ModelView.Properties.Settings.Default);
                    }
                }
                finally
                {
                    if (dialog != (null))
                    {
                        dialog.Dispose();
                    }
                }//TRY-FINALLY
            }
            catch (System.Exception ex)
            {
                // Any failure, whether from the dialog, parsing or saving, is reported as a
                // non-critical error instead of being thrown to the caller.
                ModelView.ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, ResourceStrings.Lookup(10249), false);
            }
        }//ShowPageSetup
        /// <summary>
        /// Returns defaultValue when there are no settings, when no entry starts with the key, or
        /// when the text after the key cannot be converted to T.
        /// </summary>
        private static T GetPrintSetting<T>(System.Collections.Specialized.StringCollection settings, string name, Shared.ViewType viewType, T defaultValue)
        {
            if (settings == null || settings.Count == 0)
            {
                return defaultValue;
            }
            string settingKey = BuildPrintSettingKey(viewType, name);
            // The first entry that starts with the key wins. SetPrintSetting keeps a single entry
            // per key, so there is normally at most one match.
            string entry = settings.OfType<System.String>().FirstOrDefault(s => s.StartsWith(settingKey));
            if (entry == (null))
            {
                return defaultValue;
            }
            // The value is the rest of the entry after the key. For example, the key followed by
            // "25" yields the text "25", which converts to the int 25. Text such as "abc" throws,
            // the error is logged, and the default is returned.
            string text = entry.Substring(settingKey.Length);
            try
            {
                return (T)System.Convert.ChangeType(text, typeof(T));
            }
            catch (System.Exception ex)
            {
                ErrorLogger.Log(ex, ResourceStrings.Lookup(120538));
                return defaultValue;
            }
        }//GetPrintSetting
        private static void SetPrintSetting<T>(System.Collections.Specialized.StringCollection settings, string name, Shared.ViewType viewType, T value)
        {
            string settingKey = BuildPrintSettingKey(viewType, name);
            try
            {
                // The value is written as invariant-culture text, for example true becomes "True"
                // and 25 becomes "25".
                var text = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                // An existing entry for the key is replaced in place so each key keeps one entry.
                // Otherwise the new entry is appended.
                var index = Utility.Helpers.LinqHelper.IndexOf<string>(settings.OfType<System.String>(), s => s.StartsWith(settingKey));
                if (index >= 0)
                {
                    settings[index] = settingKey + text;
                }
                else
                {
                    settings.Add(settingKey + text);
                }
            }
            catch (System.Exception ex)
            {
                ErrorLogger.Log(ex, ResourceStrings.Lookup(120589));
            }
        }//SetPrintSetting
        private static string BuildPrintSettingKey(Shared.ViewType viewType, string name)
        {
            // Lowercasing both parts makes the key independent of the casing of the enum name and
            // the setting name.
            return string.Concat(viewType.ToString().ToLowerInvariant(), name.ToLowerInvariant(), ResourceStrings.Lookup(120638));
        }//BuildPrintSettingKey
        internal static void ShowPrintPreview(Infragistics.Windows.Reporting.Report report)
        {
            // The flag stays set for the whole preview, including the modal window, and the
            // finally block clears it even if generation or display throws.
            ModelView.Views.MainView.IsInPrintPreview = true;
            try
            {
                printCancelled = false;
                // The handler listens only while GeneratePreview runs. OnPrintEnded detaches
                // itself when it fires, and the removal below covers the case where it never
                // fires. Removing a handler that is not attached has no effect.
                report.PrintEnded += OnPrintEnded;
                var preview = new XamReportPreview();
                preview.GeneratePreview(report, false, true);
                // Clears any cursor override that is still active after preview generation.
                System.Windows.Input.Mouse.OverrideCursor = null;
                report.PrintEnded -= OnPrintEnded;
                // The window is shown only if generation ended without a Cancelled status.
                if (!printCancelled)
                {
                    preview.UpdateLayout();
                    var mainWindow = System.Windows.Application.Current.MainWindow;
                    var window = new System.Windows.Window();
                    window.Content = preview;
                    window.Icon = mainWindow.Icon;
                    window.Owner = mainWindow;
                    window.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                    window.ShowActivated = true;
                    window.ShowInTaskbar = false;
                    window.Title = UiStrings.PrintPreviewWindowTitle;
                    window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    // The window opens at the main window's current size, but it cannot be resized
                    // below 600 by 400.
                    window.Height = mainWindow.ActualHeight;
                    window.Width = mainWindow.ActualWidth;
                    window.MinHeight = 400d;
                    window.MinWidth = 600d;
                    // RemoveButtons returns the window, so ShowDialog blocks until the user closes
                    // the preview.
                    window.RemoveButtons(WindowSystemButtonsConfiguration.NoMinimizeAndMaximizeButtons).ShowDialog();
                }
            }
            finally
            {
                ModelView.Views.MainView.IsInPrintPreview = false;
            }
        }//ShowPrintPreview
        private static void OnPrintEnded(object sender, PrintEndedEventArgs e)
        {
            var report = sender as Infragistics.Windows.Reporting.Report;
            if (report != (null))
            {
                report.PrintEnded -= OnPrintEnded;
            }
            // Only the Cancelled status sets the flag. Other statuses leave it false, so the
            // preview window is still shown.
            if (e.Status == Infragistics.Windows.Reporting.PrintStatus.Cancelled)
            {
                printCancelled = true;
            }
        }//OnPrintEnded
    }//CLASS
}//NAMESPACE
