using System.Reflection;
using System.Windows;
using BusinessServer;
using MarketView;

namespace ModelView.ViewModels
{
    /// <summary>
    /// The main window's model (its DataContext): the active view's model, the process bar of long
    /// operations, the licence status, the theme and the online switch, which hands on to the data
    /// layer (BusinessMgr).
    /// </summary>
    internal sealed class MainViewModel : ObservableViewModel
    {
        private object activeViewModel;
        private string processText;
        private int processProgress;
        private int processMaximum;
        private Visibility processVisibility = Visibility.Hidden;
        private Visibility cancelVisibility = Visibility.Hidden;
        private LicenseStatusCode licenseStatus = LicenseStatusCode.NoLicense;
        private string currentTheme;

        public static MainViewModel Instance { get; } = new MainViewModel();

        /// <summary>
        /// The model of the chart, grid or IntelliScan the user works in; null when none.
        /// </summary>
        public object ActiveViewModel { get => activeViewModel; set => SetProperty(ref activeViewModel, value); }

        /// <summary>
        /// Whether the bars provider asks the data service; setting it switches the data layer on or
        /// off line.
        /// </summary>
        public bool IsOnline
        {
            get => BusinessMgr.Instance.IsOnline;
            set
            {
                if (BusinessMgr.Instance.IsOnline == value)
                    return;
                BusinessMgr.Instance.IsOnline = value;
                OnPropertyChangedEx(nameof(IsOnline), nameof(Title));
            }
        }

        public void SwitchOfflineMode() => IsOnline = !IsOnline;

        public string ProcessText { get => processText; set => SetProperty(ref processText, value); }

        public int ProcessProgress { get => processProgress; set => SetProperty(ref processProgress, value); }

        public int ProcessMaximum { get => processMaximum; set => SetProperty(ref processMaximum, value); }

        public Visibility ProcessVisibility { get => processVisibility; set => SetProperty(ref processVisibility, value); }

        public Visibility CancelVisibility { get => cancelVisibility; set => SetProperty(ref cancelVisibility, value); }

        public LicenseStatusCode LicenseStatus => licenseStatus;

        public void SetLicenseStatus(LicenseStatusCode status)
        {
            if (SetProperty(ref licenseStatus, status, nameof(LicenseStatus)))
                NotifyOnTitleChanged();
        }

        public string CurrentTheme { get => currentTheme; set => SetProperty(ref currentTheme, value); }

        /// <summary>
        /// The window title: the product name of the program that started.
        /// </summary>
        public string Title => Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

        public void NotifyOnTitleChanged() => OnPropertyChanged(nameof(Title));
    }
}
