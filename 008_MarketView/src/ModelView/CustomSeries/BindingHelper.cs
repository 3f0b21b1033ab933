using System.Windows;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// IsDataBound: a read-only flag on a series telling whether its data is bound to the current
    /// values; cleared when the values must be bound again.
    /// </summary>
    internal static class BindingHelper
    {
        public static readonly DependencyPropertyKey IsDataBoundPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsDataBound", typeof(bool), typeof(BindingHelper), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDataBoundProperty = IsDataBoundPropertyKey.DependencyProperty;

        public static bool GetIsDataBound(DependencyObject element) => (bool)element.GetValue(IsDataBoundProperty);
    }
}
