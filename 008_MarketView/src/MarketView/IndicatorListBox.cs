using System.Linq;
using System.Windows.Controls;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;

/// <summary>
/// The list of indicators on a tab of the indicator tabs view (IndicatorAnalyzerControl.xaml maps it
/// from the global namespace): the display indicators of its indicator list (the DataContext), whose
/// selection the list keeps, with a search box on top whose term is the list's filter.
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
        List.DisplayMemberPath = nameof(TreeViewIndicator.Label);
        List.SetBinding(ItemsControl.ItemsSourceProperty, nameof(IndicatorCollectionSubViewModel.DisplayIndicators));
        List.SelectionMode = SelectionMode.Extended;
        List.SelectionChanged += (s, e) =>
        {
            if (DataContext is IndicatorCollectionSubViewModel indicators)
                indicators.DisplayIndicatorsSelection = List.SelectedItems.Cast<object>().ToList();
        };
        SearchBox.OnSelectionUndefined += (s, term) =>
        {
            if (DataContext is IndicatorCollectionSubViewModel indicators)
                indicators.Filter = term;
        };
    }

    public SearchBox SearchBox { get; } = new SearchBox();

    public ListBox List { get; } = new ListBox();
}
