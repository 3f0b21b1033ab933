using System.Windows.Controls;

/// <summary>
/// The list of indicators on a tab of the indicator tabs view (IndicatorAnalyzerControl.xaml maps it
/// from the global namespace).
/// </summary>
internal sealed class IndicatorListBox : ListBox
{
}
