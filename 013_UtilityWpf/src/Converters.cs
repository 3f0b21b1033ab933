/*
 * Exposes ready-made converter instances as static properties. Each is created once when the class
 * is initialized and every access returns that same object, so all users of a property share one
 * converter.
 */
namespace Utility.Wpf
{
    using System;

    public static class Converters
    {
        public static ToStringConverter ToStr { get; } = new ToStringConverter();

        public static BoolToStringConverter BoolToString { get; } = new BoolToStringConverter();

        public static BoolToNumberConverter BoolToNumber { get; } = new BoolToNumberConverter();

        /// <summary>Takes a bool value and converts it to a string-resource using the static resource dictionary.</summary>
        public static BoolToAppResourceConverter BoolToResource { get; } = new BoolToAppResourceConverter();

        /// <summary>Takes a bool value and converts it to a WPF System.Windows.Visibility value.</summary>
        public static System.Windows.Controls.BooleanToVisibilityConverter BoolToVisibility { get; } = new System.Windows.Controls.BooleanToVisibilityConverter();

        public static IntToStringConverter IntToString { get; } = new IntToStringConverter();

        public static IntToAppResourceConverter IntToResource { get; } = new IntToAppResourceConverter();

        public static RadioButtonValueConverter Radio { get; } = new RadioButtonValueConverter();

        public static DebugConverter Debug { get; } = new DebugConverter();

        /// <summary>
        /// Math applies the formula in the converter parameter, such as "+10|*2", to a numeric
        /// value.
        /// </summary>
        public static MathConverter Math { get; } = new MathConverter();

        public static NotConverter Not { get; } = new NotConverter();

        /// <summary>
        /// LT and GT return true when the bound number is below or above the parameter,
        /// respectively.
        /// </summary>
        public static CompareConverter LT { get; } = new CompareConverter(CompareConverterKind.LessThan);

        public static CompareConverter GT { get; } = new CompareConverter(CompareConverterKind.GreaterThan);

        /// <summary>
        /// HasValue is true for a non-empty value and HasNotValue for an empty one, as
        /// HasValueToBoolConverter.IsEmpty defines it; the constructor flag selects which.
        /// </summary>
        public static HasValueToBoolConverter HasValue { get; } = new HasValueToBoolConverter(true);

        public static HasValueToBoolConverter HasNotValue { get; } = new HasValueToBoolConverter(false);

        public static ExactValueToBooleanConverter EqualsTo { get; } = new ExactValueToBooleanConverter(true);

        public static ExactValueToBooleanConverter NotEqualsTo { get; } = new ExactValueToBooleanConverter(false);

        /// <summary>
        /// CollapseWhenEmpty returns Visible for a value and otherwise the Visibility named by the
        /// parameter, which is Collapsed when no parameter is given.
        /// </summary>
        public static HasValueToVisibilityConverter CollapseWhenEmpty { get; } = new HasValueToVisibilityConverter();

        public static NoValueToVisibilityConverter CollapseWhenValue { get; } = new NoValueToVisibilityConverter();

        /// <summary>
        /// The only difference between CollapseWhenValueEqualsTo and ShowWhenValueEqualsTo is that
        /// the two Visibility arguments are given in opposite order.
        /// </summary>
        public static ExactValueToVisibilityConverter CollapseWhenValueEqualsTo { get; } = new ExactValueToVisibilityConverter(System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible);

        public static ExactValueToVisibilityConverter ShowWhenValueEqualsTo { get; } = new ExactValueToVisibilityConverter(System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed);

        public static TextToContentConverter TextToContent { get; } = new TextToContentConverter();

        /// <summary>
        /// Chain is one ConverterChain whose Converters collection is shared, so anything added to
        /// it affects every user of this property.
        /// </summary>
        public static ConverterChain Chain { get; } = new ConverterChain();

        public static AndConverter AND { get; } = new AndConverter();

        public static OrConverter OR { get; } = new OrConverter();

        public static InvertedColorConverter InvertedColor { get; } = new InvertedColorConverter();

        public static InvertedMonoBrushConverter InvertedMonoBrush { get; } = new InvertedMonoBrushConverter();

    }
}
