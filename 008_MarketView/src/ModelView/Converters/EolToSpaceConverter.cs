/*
 * Joins two strings from a multi-binding into one line. Each value's primary part comes from
 * IndicatorHelpers.GetPrimaryValue, line breaks become spaces, and a space separates the two
 * parts. This is one-way only.
 */
using System;
using Col=System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Converters
{
    public class EolToSpaceConverter : System.Windows.Data.IMultiValueConverter
    {
        public EolToSpaceConverter() { }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string targetHotkeyStr = IndicatorHelpers.GetPrimaryValue(values[0] as string);
            string symbolHotkeyStr = IndicatorHelpers.GetPrimaryValue(values[1] as string);
            // If both are empty the result is an empty string. If only one is present it is
            // returned alone, with no stray separator.
            if (string.IsNullOrEmpty(targetHotkeyStr))
            {
                if (string.IsNullOrEmpty(symbolHotkeyStr))
                {
                    return "";
                }
            }

            if (string.IsNullOrEmpty(symbolHotkeyStr))
            {
                return targetHotkeyStr.Replace(System.Environment.NewLine, " ");
            }

            if (string.IsNullOrEmpty(targetHotkeyStr))
            {
                return symbolHotkeyStr.Replace(System.Environment.NewLine, " ");
            }

            // Only Environment.NewLine sequences are replaced, so a lone newline character
            // survives. Example: A and B on two lines, with C as the second value, yield "A B C".
            return $"{targetHotkeyStr.Replace(System.Environment.NewLine, " ")} {symbolHotkeyStr.Replace(System.Environment.NewLine, " ")}";
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
