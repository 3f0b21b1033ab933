/*
 * Forwards a request to cancel adding to the IntelliScan collection to its shared view model
 * instance.
 */
namespace MarketView
{
    using ModelView.ViewModels;

    internal static class IntelliScanCommands
    {
        /// <summary>Cancels adding to the IntelliScan collection.</summary>
        internal static void CancelIntelliScanAdd()
        {
            IntelliScanCollectionViewModel.Instance.CancelAddToIntelliScan();
        }
    }
}
