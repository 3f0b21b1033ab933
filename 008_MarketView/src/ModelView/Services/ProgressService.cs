/*
 * Enumerations for a progress bar's state and its display style.
 */
namespace ModelView.Services
{
    public enum ProgressBarState
    {
        Normal,
        Error,
        Paused
    }

    public enum ProgressBarStyle
    {
        None,
        ProgressBar,
        MarqueeProgressBar
    }
}
