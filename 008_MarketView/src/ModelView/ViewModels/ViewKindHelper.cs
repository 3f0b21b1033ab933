using Shared;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Converts a <see cref="ViewKind"/> enum value to an equivalent <see cref="ViewType"/> value.
    /// </summary>
    public static class ViewKindHelper
    {
        /// <summary>
        /// Returns a <see cref="ViewType"/> equivalent to the value of the given <see cref="ViewKind"/>.
        /// </summary>
        /// <param name="viewKind">The solution view kind.</param>
        /// <returns>The equivalent <see cref="ViewType"/>.</returns>
        public static ViewType? ToViewtype(this ViewKind viewKind)
        {
            // Kinds without a matching view type give null instead of throwing, so callers must
            // handle a missing result.
            switch (viewKind)
            {
                case ViewKind.Chart:
                    return ViewType.Chart;
                case ViewKind.Grid:
                    return ViewType.HistoryGrid;
                case ViewKind.IntelliScan:
                    return ViewType.IntelliScanGrid;
                default:
                    return null;
            }
        }
    }
}
