using System.Globalization;
using System.Windows.Controls;
using MarketView;

/// <summary>
/// The list of indicators on a tab of the indicator tabs view (IndicatorAnalyzerControl.xaml maps it
/// from the global namespace), with a search box on top that filters the list by the typed term.
/// </summary>
internal sealed class IndicatorListBox : UserControl
{
    public IndicatorListBox()
    {
        var panel = new DockPanel();
        DockPanel.SetDock(SearchBox, Dock.Top);
        panel.Children.Add(SearchBox);
        panel.Children.Add(List);
        Content = panel;
        SearchBox.OnSelectionUndefined += (s, term) => List.Items.Filter = string.IsNullOrWhiteSpace(term)
            ? null
            : item => CultureInfo.CurrentCulture.CompareInfo.IndexOf(item?.ToString() ?? "", term.Trim(), CompareOptions.IgnoreCase) >= 0;
    }

    public SearchBox SearchBox { get; } = new SearchBox();

    public ListBox List { get; } = new ListBox();
}
