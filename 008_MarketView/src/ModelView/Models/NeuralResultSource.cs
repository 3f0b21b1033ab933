/*
 * Offline status values plus bar heights that carry explicit numbers.
 */
namespace ModelView.Models
{
    public enum OfflineStatus
    {
        Unknown,
        UpToDate,
        NotUpToDate,
        DownloadInProgress,
        UpdateFailed,
        Disabled
    }

    public enum NeuralBarHeight
    {
        /// <summary>
        /// Casting to int yields 5, 10, 20, 30 or 50.
        /// </summary>
        ExtraSmall = 5,
        Small = 10,
        Medium = 20,
        Large = 30,
        ExtraLarge = 50
    }
}
