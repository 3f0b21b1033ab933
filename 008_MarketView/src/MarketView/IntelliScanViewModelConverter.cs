/*
 * Two one-way display converters: one filters and sorts a list of IntelliScan view models, and the
 * other formats a value into the open-views tab header. Neither writes back, since each
 * ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace MarketView
{
    internal sealed class IntelliScanSortConverter : System.Windows.Data.IValueConverter
    {
        public IntelliScanSortConverter() { }

        public static readonly IntelliScanSortConverter Instance = new IntelliScanSortConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an IList (null included) makes the null-conditional chain yield
            // null, so that value passes through unchanged. Otherwise only entries with at least
            // one symbol are kept, sorted by Title, and the result is a deferred query that runs
            // again each time the target enumerates it.
            return
                (value as System.Collections.Generic.IList<ModelView.ViewModels.IntelliScanViewModel>)
                    ?.Where(a => a.IntelliScanModel.Symbols.Count() > 0)
                    .OrderBy(a => a.Title)
                    ??
                    value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}

namespace ModelView.Converters
{
    internal sealed class OpenViewsTabSymbolCountConverter : System.Windows.Data.IValueConverter
    {
        public OpenViewsTabSymbolCountConverter() { }

        public static readonly OpenViewsTabSymbolCountConverter Default = new OpenViewsTabSymbolCountConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value formats as an empty string, and where the value lands depends on the
            // format text held in UiStrings.
            return string.Format(
                MarketView.UiStrings.OpenViewsTabHeaderFormat,
                value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
