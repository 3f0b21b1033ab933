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

		bool hasValue1, hasValue2;
        if (values.Length >= 2 && values[0] is bool value1 && values[1] is bool value2) {
            hasValue1 = value1;
            hasValue2 = value2;
        } else {
            return null;
        }		

		// NeutralColor wins whenever the second flag is true; otherwise the first flag chooses
		// BearishColor over BearishNoValueColor. Missing or non-bool inputs give null.
		string brushKey = hasValue2 ? "NeutralColor" : hasValue1 ? "BearishColor" : "BearishNoValueColor";
		return (Brush)Application.Current.Resources[brushKey];
    	}

    	public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    	{
        	throw new NotSupportedException();
    	}
	}

	public class NeutralToBullishConverter : IMultiValueConverter
	{
		public Object? Convert(Object[] values, Type targetType, Object? parameter, CultureInfo culture) {

		bool hasValue1, hasValue2;
        if (values.Length >= 2 && values[0] is bool value1 && values[1] is bool value2) {
            hasValue1 = value1;
            hasValue2 = value2;
        } else {
            return null;
        }		

		// Same precedence as the bearish converter, using the bullish brush keys.
		string brushKey = hasValue2 ? "NeutralColor" : hasValue1 ? "BullishColor" : "BullishNoValueColor";
		return (Brush)Application.Current.Resources[brushKey];
    	}

    	public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    	{
        	throw new NotSupportedException();
    	}
	}
}
