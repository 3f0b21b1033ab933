/*
 * Multi-value converters for templates: one packs a custom line and a link type into a
 * ChartLineLink, two map between a PinnedFile and a file name, and one combines a flag with
 * FlagVisibilityConverter. Returning Binding.DoNothing leaves the target's current value in place
 * when inputs are unset or of the wrong type. Only PinnedFileStateConverter writes back to its
 * sources, and the others throw from ConvertBack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class CustomLineLinkConverter : System.Windows.Data.IMultiValueConverter
    {
        public CustomLineLinkConverter() { }

        public static readonly CustomLineLinkConverter Default = new CustomLineLinkConverter();

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs at least two values, a CustomLine2 and then a CustomLineLinkType. Anything
            // else, such as an unset value during loading, yields DoNothing instead of a
            // half-built link.
            if (values.Length > 1 &&
                values[0] is CustomLine2 line &&
                values[1] is Shared.CustomLineLinkType linkType)
            {
                return new ChartLineLink() { Line = line, LinkType = linkType };
            }

            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
    internal sealed class PinnedFileStateConverter : System.Windows.Data.IMultiValueConverter
    {
        public PinnedFileStateConverter() { }

        public static readonly PinnedFileStateConverter Instance = new PinnedFileStateConverter();

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns DoNothing when LinqHelper.IsAny reports UnsetValue among the values, so the
            // casts below run only on resolved sources.
            if (LinqHelper.IsAny<object>(values, DependencyProperty.UnsetValue))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            var pinnedFile = (PinnedFile)values[0];
            string fileName = (string)values[1];
            // True only when a pin exists, is pinned and names this file. string.Equals here is
            // ordinal and case-sensitive, so "a.txt" does not match "A.txt".
            return pinnedFile != null && pinnedFile.IsPinned && string.Equals(pinnedFile.FileName, fileName);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isPinned = (bool)value;
            // The parameter must be a DataContextSpy whose DataContext is the file name string, or
            // the cast throws.
            string fileName = (string)((ModelView.Views.Helpers.DataContextSpy)parameter).DataContext;
            PinnedFile pinnedFile = isPinned ? new PinnedFile(fileName, false) : null;
            // Checking writes a new PinnedFile for this file to the first source and unchecking
            // writes null. DoNothing for the second source keeps the file name binding from being
            // written.
            return new object[] { pinnedFile, System.Windows.Data.Binding.DoNothing };
        }
    }
    internal sealed class PinnedFileConverter : System.Windows.Data.IMultiValueConverter
    {
        public PinnedFileConverter() { }

        public static readonly PinnedFileConverter Instance = new PinnedFileConverter();

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (LinqHelper.IsAny<object>(values, DependencyProperty.UnsetValue))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // The first value must be a string or null and the second a boxed bool, or the casts
            // throw.
            return new PinnedFile((string)values[0], (bool)values[1]);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
    /// <summary>
    /// Visible only when the first value is true and the remaining values, passed to
    /// FlagVisibilityConverter, give Visible. Any unset value collapses the element.
    /// </summary>
    internal sealed class VisibilityAnyConverter : System.Windows.Data.IMultiValueConverter
    {
        public VisibilityAnyConverter() { }

        public static readonly VisibilityAnyConverter Default = new VisibilityAnyConverter();

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = values.Any(v => v == DependencyProperty.UnsetValue) ? Visibility.Collapsed : Visibility.Visible;
            if (result == Visibility.Visible)
            {
                // Example: {true, true, 5} gives Visible, while {true, false, 5} and {false, true,
                // 5} give Collapsed. At least three values are needed, because
                // FlagVisibilityConverter reads two after the skip.
                if (!(bool)values[0] ||
                    (Visibility)FlagVisibilityConverter.Default.Convert(values.Skip(1).ToArray(), targetType, parameter, culture) != Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
            return result;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
