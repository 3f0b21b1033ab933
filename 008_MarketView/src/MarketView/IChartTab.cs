/*
 * Declares what a chart tab must expose: get-only descriptive properties, a settable sort index,
 * template application in a blocking and a task-returning form, indicator adding with a separate
 * check and removal, symbol replacement and reset. Implementers must also fulfil IBarPageSelection
 * and be disposable.
 */
#pragma warning disable 1591

namespace MarketView
{
    internal interface IChartTab : IBarPageSelection, System.IDisposable
    {
        bool IsChartView { get; }
        string TabDisplayName { get; }
        bool IsPartOfTiledTab { get; }
        /// <summary>
        /// Of this interface's properties, only SortIndex can be set by callers.
        /// </summary>
        int SortIndex { get; set; }
        ModelView.Models.ViewSymbol Symbol { get; }
        DataModel.Template Template { get; }
        string TemplateName { get; }
        bool HasPredictions { get; }
        void ApplyTemplate(DataModel.Template template, bool forceRefresh);
        System.Threading.Tasks.Task ApplyTemplateAsync3(DataModel.Template template);
        void SetContext(ModelView.Models.ViewContext context);
        bool CanAddIndicator(ModelView.Models.ViewIndicator indicator);
        void AddIndicators(System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicator> indicators);
        void RemoveIndicator(ModelView.Models.ViewIndicator indicator);
        DataModel.Market MarketFromSymbol(ModelView.Models.ViewSymbol symbol);
        System.Threading.Tasks.Task ReplaceSymbol(ModelView.Models.ViewSymbol symbol);
        void Reset();
    }
}
