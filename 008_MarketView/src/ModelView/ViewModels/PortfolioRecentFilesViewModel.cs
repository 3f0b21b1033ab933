using MarketView;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Recent-files list for portfolio documents, shared through one instance.
    /// </summary>
    internal sealed class PortfolioRecentFilesViewModel : RecentFilesViewModelBase
    {
        public static PortfolioRecentFilesViewModel Instance { get; } = new PortfolioRecentFilesViewModel();

        private PortfolioRecentFilesViewModel() : base(BusinessServer.DocumentFileType.Portfolio)
        {
            Properties.Settings.Default.SettingChanging += (s, e) => OnPropertyChanged("RecentFiles");
        }
    }
}
