/*
 * WPF multi-value converters choose a gauge half's brush from two bools, whether a value exists
 * and whether the reading is neutral. They differ only in bearish versus bullish keys and work one
 * way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ModelView.Features.ChartSimple
{
	public class BearishToNeutralConverter : IMultiValueConverter
	{
		public Object? Convert(Object[] values, Type targetType, Object? parameter, CultureInfo culture) {

		bool hasValue, isNeutral;
        // Expects hasValue then isNeutral; anything else, such as unset binding values, yields
        // null.
        if (values.Length >= 2 && values[0] is bool first && values[1] is bool second) {
            hasValue = first;
            isNeutral = second;
        } else {
            return null;
        }		

		// Neutral overrides hasValue: (false, true) gives NeutralColor, (false, false) gives
		// BearishNoValueColor.
		string brushKey = isNeutral ? "NeutralColor" : hasValue ? "BearishColor" : "BearishNoValueColor";
		return (Brush)Application.Current.Resources[brushKey];
    	}

    	public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    	{
        	// Bindings using this converter must be one-way.
        	throw new NotSupportedException();
    	}
	}

	public class NeutralToBullishConverter : IMultiValueConverter
	{
		public Object? Convert(Object[] values, Type targetType, Object? parameter, CultureInfo culture) {

		bool hasValue, isNeutral;
        if (values.Length >= 2 && values[0] is bool first && values[1] is bool second) {
            hasValue = first;
            isNeutral = second;
        } else {
            return null;
        }		

		string brushKey = isNeutral ? "NeutralColor" : hasValue ? "BullishColor" : "BullishNoValueColor";
		return (Brush)Application.Current.Resources[brushKey];
    	}

    	public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    	{
        	throw new NotSupportedException();
    	}
	}
}
