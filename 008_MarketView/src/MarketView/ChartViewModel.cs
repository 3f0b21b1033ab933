/*
 * Wraps a DataModel.Chart for editing: LoadChart, run once from the constructor, builds view
 * indicators, custom line wrappers and an annotation cache from the chart, and UpdateView later
 * writes the edited state back into that same chart object. Indicator items and chart lines are
 * paired by name, where an item's full abbreviation must equal a line's ItemKey, both when loading
 * and when writing back. The annotations array is shared state that is refreshed on load and on
 * every write-back.
 */
using System.Linq;
using DataModel;

namespace MarketView {
    internal sealed class ChartViewModel : ModelView.Models.BaseModel {
        private System.Collections.ObjectModel.ObservableCollection<CustomLine2> customLines;
        /// <summary>
        /// Starts as an empty array until LoadChart replaces it with the chart's annotations.
        /// </summary>
        private DataModel.Annotation[] annotations = new DataModel.Annotation[0];
        public ChartViewModel(DataModel.Chart chart) : base(chart, ModelView.ViewModels.ViewKind.Chart){this.LoadChart(chart);}
        public System.Collections.ObjectModel.ObservableCollection<CustomLine2> CustomLines { get { return customLines; } private set { customLines = value; } }
        /// <summary>
        /// Returns the cached array itself, as last read in LoadChart or UpdateView, not a fresh
        /// read from the chart.
        /// </summary>
        public DataModel.Annotation[] GetAnnotations(){return annotations;}
        public DataModel.Line GetLineByHash(long hash){return this.GetIndicatorItemViewModelObjectByHash<DataModel.Line>(hash);}
        /// <summary>
        /// Scans every item of every indicator in order and takes the first whose full abbreviation
        /// equals name; gives null when none matches or when that item's object is not a Line.
        /// </summary>
        public DataModel.Line FindLineByName(string name) {
            return Indicators.SelectMany(indicator => indicator.IndicatorItems).FirstOrDefault(item =>
                item.GetViewIndicator().Indicator.FullAbbreviation(item.IndicatorItem) == name)?.ViewModelObject as DataModel.Line;
        }
        /// <summary>
        /// Clears and rebuilds the chart's custom lines and lines from scratch, so entries removed
        /// in the view disappear from the chart; only items flagged IsChart get a line written
        /// back.
        /// </summary>
        public override void UpdateView() {
            var chart = _view as DataModel.Chart; 
            chart.ClearCustomLines(); 
            foreach (var customLine in CustomLines) {
                var dataLine = new DataModel.CustomLine(); 
                // Each CustomLine2 copies its state into a new DataModel.CustomLine rather than
                // reusing the one it was loaded from.
                customLine.SaveTo(dataLine); 
                chart.AddCustomLine(dataLine);
            }
            chart.ClearLines();
            foreach (var item in Indicators.SelectMany(indicator => indicator.IndicatorItems).Where(indicatorItem => indicatorItem.IsChart)) {
                var line = ChartViewModel.GetOrCreateLine(item);
                chart.AddLine(line);
            }
            // The annotations are read again after the write-back so that the cache matches the
            // chart.
            annotations = chart.GetAnnotations();
            base.UpdateView();
        }
		/// <summary>
		/// Reuses the Line paired with this item at load time; otherwise it makes a new one keyed
		/// by the item's full abbreviation, so a later LoadChart pairs them again. For example, a
		/// visible item gets Flags 1, a hidden one gets 0, and Style starts empty.
		/// </summary>
		private static DataModel.Line GetOrCreateLine(ModelView.Models.ViewIndicatorItem item) {
            var line = item?.ViewModelObject as DataModel.Line; 
            if (line is null) {
                var newLine = new DataModel.Line(); 
                newLine.ItemKey = item.GetFullAbbreviation();
                newLine.Flags = (item?.IsVisible ?? false) ? 1 : 0;
                newLine.Style = "";
                line = newLine;
            }

            return line;
        }

        private void LoadChart(DataModel.Chart chart) {
            var indicators = chart.GetIndicators();
            var lines = chart.GetLines();
            foreach (var indicator in indicators.Where(ModelView.Models.ViewIndicator.IsIndicatorRelevant)) {
                var viewIndicator = new ModelView.Models.ViewIndicator(indicator);
                var viewItems = new System.Collections.Generic.List<ModelView.Models.ViewIndicatorItem>();
                foreach (var indicatorItem in indicator.GetIndicatorItems()) {
                    var itemName = indicator.FullAbbreviation(indicatorItem);
                    // The first line whose ItemKey matches is used; items with no matching line
                    // are left out of the view entirely.
                    var line = lines.FirstOrDefault(candidate => candidate.ItemKey == itemName);
                    if (line is not null) {
                        var viewItem = new ModelView.Models.ViewIndicatorItem(indicatorItem, line, viewIndicator);
                        viewItems.Add(viewItem);
                        AddOrUpdateIndicatorItem(viewItem);
                    }
                }

                viewIndicator.SetItems(viewItems);
                // The indicator is added even when none of its items found a line.
                AddIndicator(viewIndicator);
            }

            // Custom lines are wrapped in CustomLine2 in the same order the chart returns them.
            CustomLines = new System.Collections.ObjectModel.ObservableCollection<CustomLine2>(chart.GetCustomLines().Select(customLine => new CustomLine2(customLine)));
            annotations = chart.GetAnnotations();
        }
    }
}
