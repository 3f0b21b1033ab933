/*
 * Applies a saved template to the chart and then brings the view up to date. Before the template
 * is applied, the current duration is saved. Afterwards the new duration is compared with it: a
 * changed duration goes through the range notification, and an unchanged one reloads the
 * indicators under a loading notifier. The template id is then recorded. The indicators-changing
 * event and its closing changed event bracket the whole update.
 */
using ModelView;
using System;
using System.Threading.Tasks;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        #region InitData

        private async Task InitData(DataModel.Template template)
        {
            if (template == null)
                return;

            // Raised before the try, so the finally block's OnIndicatorsChanged closes it even if
            // a later step throws. A null template returns before either event is raised.
            this.RaiseIndicatorsChanging(IndicatorRequest.Empty);

            try
            {
                // Captured before the template is applied, because applying it can change
                // Duration.
                Shared.BarDuration oldDuration = this.Duration;

                this.MarkPortfolioDirty();

                // The template is applied and view settings reloaded only when
                // ChartModelView.HasActiveGauge() returns false.
                if (!ChartModelView.HasActiveGauge())
                {
                    template.ApplyTemplateToView(ChartModelView);
                    this.LoadViewSettings();
                }

                if (oldDuration != this.Duration)
                {
                    await this.NotifyRangeAsync();
                    this.OnPropertyChanged(ResourceStrings.Lookup(108899));
                }
                else
                {
                    // The reload is passed as a lambda so the loading notifier runs it between its
                    // own start and end steps.
                    var success = await this.LoadingStateNotifier.ExecuteActionAsync(UiStrings.ResourceManager.GetString("__Base_PreprocessData"), () => ReloadIndicators(false), null, UiStrings.ResourceManager.GetString("_Array_GetData"));

                    this.UpdatePageBounds();
                }

                // Runs on both paths but is skipped if an earlier step throws.
                this.SetTemplateById(template.RefID);
            }
            finally
            {
                this.RefreshViewState();
                this.OnIndicatorsChanged(IndicatorRequest.Empty);
            }
        }
        #endregion
    }
}
