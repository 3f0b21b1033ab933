using System.Linq;
using BusinessServer;
using MarketView;
using ModelView.ViewModels;

namespace ModelView.Models
{
    public sealed partial class ApplicationContext
    {
        /// <summary>
        /// Opens the document that the command line (or a file dropped on the main window) names
        /// first: a portfolio or an IntelliScan; false when it names neither.
        /// </summary>
        public static bool ProcessCommandLine(string[] args)
        {
            var fileName = args?.FirstOrDefault();
            switch (FileInformation.GetFileType(fileName))
            {
                case DocumentFileType.Portfolio:
                    _ = PortfolioViewModel.Instance.OpenFileDirectAsync(fileName, false);
                    return true;
                case DocumentFileType.IntelliScan:
                    _ = IntelliScanCollectionViewModel.Instance.Open(fileName);
                    return true;
                default:
                    return false;
            }
        }
    }
}
