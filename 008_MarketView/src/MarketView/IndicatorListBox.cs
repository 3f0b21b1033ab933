using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
        SearchBox.TermChanged += (s, term) =>
        {
            if (DataContext is IndicatorCollectionSubViewModel indicators)
                indicators.Filter = term;
        };
        // The selected indicators are dragged as a List<object>, the payload the chart and the
        // favourites tab take.
        List.PreviewMouseLeftButtonDown += (s, e) =>
            dragStart = ItemsControl.ContainerFromElement(List, e.OriginalSource as DependencyObject) != null ? e.GetPosition(List) : (Point?)null;
        List.MouseMove += (s, e) =>
        {
            var moved = e.GetPosition(List) - (dragStart ?? default);
            if (e.LeftButton == MouseButtonState.Pressed && dragStart != null && List.SelectedItems.Count > 0
                && (Math.Abs(moved.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) >= SystemParameters.MinimumVerticalDragDistance))
                DragDrop.DoDragDrop(List, List.SelectedItems.Cast<object>().ToList(), DragDropEffects.Copy);
        };
    }

    private Point? dragStart;

    public SearchBox SearchBox { get; } = new SearchBox();

    public ListBox List { get; } = new ListBox();
}
