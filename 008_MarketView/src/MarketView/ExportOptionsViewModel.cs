/*
 * Holds the state of an export dialog: the output format, whether only the current grid or all
 * grids are exported, and the label text for those two choices. The constructor sets the defaults:
 * Excel, the current grid selected, the grid name from the string table and a count of 5.
 * IsExportAllSelected has no field of its own and reads the same flag as IsExportCurrentSelected,
 * so the two are always opposite. Changing GridCount re-raises notification for ExportAllLabel
 * because that label is built from the count.
 */
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class ExportOptionsViewModel : ObservableViewModel
    {
        string _gridName;
        int _gridCount;
        ExportFormat _selectedFormat;
        /// <summary>
        /// Upper bound on the count shown directly in the all-grids label; above it the label cites
        /// this limit alongside the real count.
        /// </summary>
        public const int MaxListedGrids = 100;
        public ExportOptionsViewModel()
        {
            SelectedFormat = ExportFormat.Excel;
            IsExportCurrentSelected = true;
            GridName = StringTable.CurrentView;
            GridCount = 5;
        }

        public string GridName
        {
            get => _gridName;
            set
            {
                _gridName = value;
            }
        }

        public int GridCount
        {
            get => _gridCount;
            set
            {
                SetProperty(ref _gridCount, value, nameof(GridCount));
                // ExportAllLabel is computed from GridCount, so bindings are told to re-read it
                // once the new count is stored.
                OnPropertyChangedExpression(() => ExportAllLabel);
            }
        }
        public enum ExportFormat
        {
            Excel,
            XML,
        }
        /// <summary>
        /// Built anew on each read from the enum values, Excel then XML, for a format picker to
        /// bind to.
        /// </summary>
        public ExportFormat[] ExportFormats => EnumUtils.GetValues<ExportFormat>().ToArray();

        public ExportFormat SelectedFormat
        {
            get => _selectedFormat;
            set => SetProperty(ref _selectedFormat, value, nameof(SelectedFormat));
        }

        public string ExportCurrentLabel => StringTable.ExportOne.Format(GridName);

        public string ExportAllLabel
        {
            get
            {
                // Example: a count of 1 or less (0 and negatives included) gives the single-grid
                // text; 5 gives the count text with 5; 250 gives the limiter text with 100 and
                // 250.
                if (GridCount <= 1)
                {
                    return StringTable.ExportOne.Format(GridName);
                }
                else if (GridCount <= MaxListedGrids)
                {
                    return StringTable.ExportAllWithViewCount.Format(GridCount, GridName);
                }
                else
                {
                    return StringTable.ExportAllWithViewCountLimiter.Format(MaxListedGrids, GridCount, GridName);
                }
            }
        }

        bool _isExportCurentSelected;

        public bool IsExportCurrentSelected
        {
            get => _isExportCurentSelected;
            set
            {
                SetProperty(ref _isExportCurentSelected, value, nameof(IsExportCurrentSelected));
                // IsExportAllSelected is derived from this same flag, so its change has to be
                // raised here.
                OnPropertyChangedExpression(() => IsExportAllSelected);
            }
        }

        public bool IsExportAllSelected
        {
            get => !_isExportCurentSelected;
            // Goes through the IsExportCurrentSelected setter so that notifications for both
            // properties fire.
            set => IsExportCurrentSelected = !value;
        }

        string _fullNameOption;
        public string FullNameOption
        {
            get => _fullNameOption;
            set => _fullNameOption = value;
        }
        bool _allowMultipleViews;
        public bool AllowMultipleViews
        {
            get => _allowMultipleViews;
            set => _allowMultipleViews = value;
        }
        public bool UseMarketName;
        public bool IsUseMarketNameSelected
        {
            get => UseMarketName;
            // The public field UseMarketName can also be written directly, and a direct write
            // raises no notification.
            set => SetProperty(ref UseMarketName, value, nameof(IsUseMarketNameSelected));
        }
    }
}
