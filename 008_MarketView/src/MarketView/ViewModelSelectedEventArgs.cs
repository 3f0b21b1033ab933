/*
 * Event data that carries a selected chart tab and a flag; both are plain settable properties with
 * no validation, so the tab may be null.
 */
namespace MarketView
{
    #region ViewModelSelectedEventArgs class

    internal sealed class ViewModelSelectedEventArgs : System.EventArgs
    {
        private IChartTab _viewModelSelected;
        private bool _skipChecks;

        public IChartTab ViewModelSelected
        {
            get { return _viewModelSelected; }
            set { _viewModelSelected = value; }
        }

        /// <summary>
        /// Defaults to false unless the code raising the event sets it.
        /// </summary>
        public bool SkipChecks
        {
            get { return _skipChecks; }
            set { _skipChecks = value; }
        }
    }
    #endregion
}
