/*
 * Command and mouse handlers for the portfolio control, each awaiting an asynchronous action. Five
 * of the seven handlers end in ActivateViewAsync with a view kind and an optional template item.
 * The double-click handler resets the shared dragItems list to the clicked node just before
 * activating. Because the handlers are async void, exceptions from awaited calls are not returned
 * to the command or event source.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using Utility.Helpers;

namespace MarketView {
    using Infragistics.Windows.DockManager;

    internal sealed partial class PortfolioControl : UserControl {

        #region  Private Initial Code Actions
        private async void OnUploadPortfolioClick(object sender, ExecutedRoutedEventArgs e) {
            await PortfolioViewModel.Instance.UploadPortfolioToTODS();
        }

        private async void OnCreateFundingStrategyClick(object sender, ExecutedRoutedEventArgs e) {
            await ActivateViewAsync(ApplicationContext.GetDefaultView(), null);
        }

        private async void OnAddTreatmentScheduleClick(object sender, ExecutedRoutedEventArgs e) {
            await ActivateViewAsync(ViewKind.Grid | ViewKind.Chart, null);
        }

        private async void OnAddTiledTemplateClick(object sender, ExecutedRoutedEventArgs e) {
            // The parameter is first looked up as a tiled template; on a miss, control falls
            // through and the same string is tried as a regular template. For example, a GUID
            // known only as a regular template opens a chart with that template, while a non-GUID
            // string or a null parameter opens an empty chart.
            if (e.Parameter is string deleteTemplateTreeItem) {
                if (Guid.TryParse(deleteTemplateTreeItem, out var deleteTemplateGuid)) {
                    var deleteTemplateInfoViewItem = BusinessServer.TemplateManager.Instance.GetTiledTemplate(deleteTemplateGuid);
                    if (deleteTemplateInfoViewItem != null) {
                        await ActivateViewAsync(ViewKind.Chart, deleteTemplateInfoViewItem);
                        return;
                    }
                }
            }

            if (e.Parameter is string templateTreeItemId) {
                if (Guid.TryParse(templateTreeItemId, out var templateGuid)) {
                    var templateInfoViewItem = BusinessServer.TemplateManager.Instance.GetTemplate(templateGuid);
                    if (templateInfoViewItem != null) {
                        await ActivateViewAsync(ViewKind.Chart, templateInfoViewItem);
                        return;
                    }
                }
            }
            await ActivateViewAsync(ViewKind.Chart, null);
        }

        private async void OnAddHEHADemoClick(object sender, ExecutedRoutedEventArgs e) {
            // The pane is activated before the default view is opened.
            if (e.Parameter is ContentPane pane) {
                pane.Activate();
            }
            await ActivateViewAsync(ApplicationContext.GetDefaultView(), null);
        }

        private async void OnAddToIntelliScanClick(object sender, ExecutedRoutedEventArgs e) {
            if (!(e.Parameter is ITreeNode node)) return;
            // The wait cursor is disposed only after the await completes, so it stays for the
            // whole asynchronous add of the single-node list.
            using (new WaitCursor()) {
                await AddNodesToIntelliScanAsync(ValueHelper.AsList<ITreeNode>(node));
            }
        }

        private async void OnPortfolioListItemDoubleClick(object sender, MouseButtonEventArgs e) {
            // The cast throws if this handler is attached to anything other than a ListViewItem.
            if (!PortfolioTab.IsSelected) return;
            if (!(((ListViewItem)sender).Content is ITreeNode node)) return;
            // Clearing first leaves only the double-clicked node in dragItems.
            dragItems.Clear();
            dragItems.Add(node);
            await ActivateViewAsync(ApplicationContext.GetDefaultView(), null);
        }
        #endregion
    }
}
