using System.Windows;
using System.Windows.Controls;

namespace MarketView
{
    /// <summary>The sort state a column header shows.</summary>
    internal enum SortStatus
    {
        NotSorted,
        Ascending,
        Descending,
    }

    /// <summary>
    /// The arrow in a list's column header template (named "SortIndicator") that shows how the column
    /// is sorted.
    /// </summary>
    internal sealed class SortIndicator : Control
    {
        public static readonly DependencyProperty SortStatusProperty = DependencyProperty.Register(
            nameof(SortStatus), typeof(SortStatus), typeof(SortIndicator), new FrameworkPropertyMetadata(SortStatus.NotSorted, FrameworkPropertyMetadataOptions.AffectsRender));

        public SortStatus SortStatus
        {
            get => (SortStatus)GetValue(SortStatusProperty);
            set => SetValue(SortStatusProperty, value);
        }
    }
}
