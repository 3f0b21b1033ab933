#pragma warning disable 1591

namespace MarketView {
    
    
    internal sealed partial class IntelliScanGridView : System.Windows.Controls.UserControl, ModelView.Services.IExportableGrid, IContentView, System.IDisposable, System.Windows.Markup.IComponentConnector {
        private async void HandleOpenChartsExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs args) {
            if (args.Parameter != null && this.DataPresenter.SelectedItems.Records.Count != 1)
            {
                return;
            }
            
            var record = this.DataPresenter.SelectedItems.Records[0] as Infragistics.Windows.DataPresenter.DataRecord;
            var item = (record?.DataItem) as ModelView.Models.CalculatedRow;
            
            if (this.autoOpenChartCheckBox.IsChecked.GetValueOrDefault())
            {
                var previousItem = this.currentItem;
                this.currentItem = null;
                await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ModelView.ViewModels.ViewKind.Chart, Utility.Helpers.ValueHelper.AsList(item), (System.Guid?)this.instanceId, false, false);
                if (previousItem != null)
                {
                    await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ModelView.ViewModels.ViewKind.Chart, Utility.Helpers.ValueHelper.AsList(previousItem), (System.Guid?)this.instanceId, true, true);
                }
                return;
            }
            
            await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ModelView.Models.ApplicationContext.GetDefaultView(), Utility.Helpers.ValueHelper.AsList(item), null, null, null);
        }
        
        private async void HandleOpenGrid(object sender, System.EventArgs e) {
            await this.InitializeViewAsync(ModelView.ViewModels.ViewKind.Grid);
        }
        
        private async System.Threading.Tasks.Task ShowMarketPropertiesAsync(ModelView.Models.ViewSymbol viewSymbol, bool wasOpen) {
            if (this.propertiesView != null)
            {
                await this.propertiesView.ShowSymbolAsync(viewSymbol, BusinessServer.UserSettingsManager.MarketPropertiesTabKind.Seasonality);
                return;
            }
            
            if (wasOpen)
            {
                this.DataPresenter.IsEnabled = false;
            }
            
            this.propertiesView = ModelView.Views.MarketPropertiesView.ShowMarketPropertiesView(viewSymbol, BusinessServer.UserSettingsManager.MarketPropertiesTabKind.Seasonality, null);
            
            this.propertiesView.Closing += new System.ComponentModel.CancelEventHandler(this.HandleCurrentMarketPropertyViewClosing);
            
            this.DataPresenter.IsEnabled = true;
        }
        
        private async System.Threading.Tasks.Task InitializeViewAsync(ModelView.ViewModels.ViewKind viewKind) {
            var items = System.Linq.Enumerable.ToList(
                System.Linq.Enumerable.OfType<ModelView.Models.CalculatedRow>(
                    System.Linq.Enumerable.Select(
                        System.Linq.Enumerable.OfType<Infragistics.Windows.DataPresenter.DataRecord>(this.DataPresenter.SelectedItems.Records),
                        record => record.DataItem)));
            
            await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(viewKind, items, null, null, null);
        }
    }
}

#pragma warning restore 1591
