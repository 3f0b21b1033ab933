/*
 * Joins several value converters into one; ContentProperty lets XAML nest them directly inside it.
 * Convert passes the value through Converters front to back, each output becoming the next input,
 * and ConvertBack walks them back to front. Both stop at the first step that returns
 * Binding.DoNothing and return that. An empty chain returns the value unchanged.
 */
namespace Utility.Wpf
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    [ContentProperty("Converters")]
    public sealed class ConverterChain : IValueConverter
    {
        public ConverterChain()
        {
            Converters = new ObservableCollection<IValueConverter>();
        }

        public ObservableCollection<IValueConverter> Converters { get; private set; }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            object? current = value;

            for (var i = 0; i < Converters.Count; i++)
            {
                // Every step gets the binding's final targetType and the same shared parameter,
                // not values of its own.
                current = Converters[i].Convert(current, targetType, parameter, culture);
                if (current == Binding.DoNothing)
                {
                    break;
                }
            }

            return current;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            object? current = value;

            // Reverse order undoes the forward pipeline, so the last converter applied is the
            // first one undone.
            for (var i = Converters.Count-1; i > -1; i--)
            {
                current = Converters[i].ConvertBack(current, targetType, parameter, culture);
                if (current == Binding.DoNothing)
                {
                    break;
                }
            }

            return current;
        }
    }
}
