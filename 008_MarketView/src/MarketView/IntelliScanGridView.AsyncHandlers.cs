/*
 * Handlers in this part of the grid view turn mouse releases, button clicks and a chart command
 * into awaited async work. A mouse release first consumes any pending reportHost by applying field
 * indicator values to the fields it covers and passing a dirty view state to the shared
 * collection. It may then reload the portfolio. Refresh and a confirmed seasonality preview call
 * ProcessItemsAsync with the same arguments, while open-all and chart go through
 * InitializeViewAsync with different ViewKind flags.
 */
namespace MarketView
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Infragistics.Windows.DataPresenter;
    using ModelView;
    using ModelView.Services;
    using ModelView.ViewModels;
    using ModelView.Views;
    using Utility;

    internal sealed partial class IntelliScanGridView : System.Windows.Controls.UserControl, ModelView.Services.IExportableGrid, IContentView, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        private async void OnGridMouseUp(object sender, MouseButtonEventArgs e)
        {
            // reportHost is cleared at the end of this block, so the indicator update runs once
            // per pending host rather than on every release.
            if (reportHost != null)
            {
                LabelPresenter labelPresenter = reportHost as LabelPresenter;
                if (labelPresenter != null)
                {
                    ApplyFieldIndicatorValue(labelPresenter.Field);
                }
                else
                {
                    FieldGroupLabelPresenter groupLabelPresenter = reportHost as FieldGroupLabelPresenter;
                    if (groupLabelPresenter != null)
                    {
                        // A group label applies the value to each child field of its group.
                        foreach (FieldItem item in groupLabelPresenter.FieldGroup.Children)
                        {
                            ApplyFieldIndicatorValue(item);
                        }
                    }
                    else if (reportHost is CellValuePresenter)
                    {
                        // A cell applies it to every field of the default layout, not only the
                        // cell's own field.
                        foreach (Field field in DataPresenter.DefaultFieldLayout.Fields)
                        {
                            ApplyFieldIndicatorValue(field);
                        }
                    }
                }

                viewModel?.UpdateViewState();
                // A null viewModel counts as not dirty, so the shared collection's flag is left
                // unchanged.
                if (viewModel?.IsViewDirty ?? false)
                {
                    IntelliScanCollectionViewModel.Instance.IsDirty = true;
                }

                reportHost = null;
            }

            // The portfolio reloads only when the event's Source is the presenter itself.
            if (e.Source == DataPresenter)
            {
                await WaitForPortfolioAsync();
            }
        }

        private async void OnConfirm(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate box does nothing.
            if (seasonalityPreviewCheckBox.IsChecked.GetValueOrDefault())
            {
                await ProcessItemsAsync(false, true, 0);
            }
        }

        private async void OnRefresh(object sender, RoutedEventArgs e)
        {
            await ProcessItemsAsync(false, true, 0);
        }

        private async void OnReload(object sender, RoutedEventArgs e)
        {
            await WaitForPortfolioAsync();
        }

        private async void OnOpenAll(object sender, RoutedEventArgs e)
        {
            await InitializeViewAsync(ViewKind.Chart | ViewKind.Grid);
        }

        private async void OnChartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This runs with no parameter, or with a parameter only when exactly one record is
            // selected.
            if (e.Parameter == null || DataPresenter.SelectedItems.Records.Count == 1)
            {
                await InitializeViewAsync(ViewKind.Chart);
            }
        }
    }
}
