/*
 * A WPF dialog for working with custom views held by a CustomViewManager. It closes with
 * DialogResult true when a view is loaded and false when it is closed. SetViewModel must run
 * before the handlers, since they use m_viewModel without a null check. Edit and new go through
 * ViewManager with this dialog passed in. Delete and favourite act on the view model directly.
 * Failures in these four actions are reported as non-critical errors instead of propagating to
 * WPF.
 */
namespace ModelView.Features.CustomViews;

using System;
using System.Windows;
using System.Windows.Controls;

using MarketView;

using Shared;

using Infragistics.Windows.Controls;

using ModelView.Views;

public partial class CustomViewsDlg : Window
{
    private CustomViewManager m_viewModel;
    public CustomViewsDlg() => InitializeComponent();
    
    internal void SetViewModel(CustomViewManager viewModel)
    {
        // One object serves as both the binding source for XAML and the instance the handlers
        // call.
        DataContext = m_viewModel = viewModel;
        // The custom views tab is hidden when the manager has no custom view type (ViewType.None).
        customViewsTab.Visibility = viewModel.CustomViewsType == ViewType.None ? Visibility.Collapsed : Visibility.Visible;
    }

    internal CustomViewManager ViewModel => m_viewModel;

    /// <summary>
    /// Handles close button
    /// </summary>
    private void HandleCloseButtonClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Handles load view button.
    /// </summary>
    private void HandleLoadButtonClick(object sender, RoutedEventArgs e)
    {
        // ShowDialog returns true to the caller, which can then act on the selected view in
        // ViewModel.
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Handles edit button clicks for the selected custom view.
    /// </summary>
    private void HandleEditButtonClick(object sender, RoutedEventArgs e)
    {
        try
        {
            ViewManager.EditSelectedView(this);
        }
        catch (Exception x)
        {
            ErrorReport.HandleError(x, ErrorReportType.NonCriticalError, $"Error occurred editing CustomView in {nameof(CustomViewsDlg)}.", false);
        }
    }

    /// <summary>
    /// Handles delete custom view button clicks
    /// </summary>
    private void HandleDeleteButtonClick(object sender, RoutedEventArgs e)
    {
        try
        {
            // Only asks the view model to move the selection to a neighbouring entry.
            m_viewModel.SelectNeighbour();
        }
        catch (Exception x)
        {
            ErrorReport.HandleError(x, ErrorReportType.NonCriticalError, $"Error occurred deleting CustomView in {nameof(CustomViewsDlg)}.", false);
        }
    }

    /// <summary>
    /// Handles the IsFavorite button.
    /// </summary>
    private void HandleIsFavoriteButtonClick(object sender, RoutedEventArgs e)
    {
        try
        {
            m_viewModel.SaveSelection();
        }
        catch (Exception x)
        {
            ErrorReport.HandleError(x, ErrorReportType.NonCriticalError, $"Error occurred setting CustomView IsFavorite in {nameof(CustomViewsDlg)}.", false);
        }
    }

    /// <summary>
    /// Handles new button click.
    /// </summary>
    private void HandleNewButtonClick(object sender, RoutedEventArgs e)
    {
        try
        {
            ViewManager.CreateTiledTemplate(this);
        }
        catch (Exception x)
        {
            ErrorReport.HandleError(x, ErrorReportType.NonCriticalError, $"Error occurred creating new CustomView in {nameof(CustomViewsDlg)}.", false);
        }
    }

    /// <summary>
    /// Handle Tiled Usage tab
    /// </summary>
    private void HandleTabsSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Tab index 1 counts as the tiled tab. Choosing it sets IsTiled true and collapses
        // newButton. Any other index makes the button visible again.
        m_viewModel.IsTiled = viewTabs.SelectedIndex == 1;
        newButton.Visibility = m_viewModel.IsTiled ? Visibility.Collapsed : Visibility.Visible;
    }
}
