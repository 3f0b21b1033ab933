using System.ComponentModel;
using System.Windows;

namespace MarketView
{
    /// <summary>
    /// Shared state of the earnings series: while the earnings history is being updated the series
    /// are collapsed. The charts bind their earnings series' visibility to IsUpdatingHistory.
    /// </summary>
    internal sealed class EarningsIsUpdatingHistory : INotifyPropertyChanged
    {
        private Visibility isUpdatingHistory = Visibility.Visible;

        public static EarningsIsUpdatingHistory Instance { get; } = new EarningsIsUpdatingHistory();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Collapsed while an update runs, Visible otherwise.
        /// </summary>
        public Visibility IsUpdatingHistory
        {
            get { return isUpdatingHistory; }
            set
            {
                if (isUpdatingHistory == value)
                    return;
                isUpdatingHistory = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsUpdatingHistory)));
            }
        }
    }
}
