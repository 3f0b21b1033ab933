using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataModel;
using MarketView;
using ModelView.ViewModels;

namespace ModelView.Models
{
    /// <summary>
    /// The model behind a chart, grid or IntelliScan view: its DataModel view with the indicators
    /// and indicator items the view shows. UpdateView writes them back into the view.
    /// </summary>
    internal class BaseModel
    {
        protected readonly View _view;
        readonly ObservableCollection<ViewIndicator> indicators = new ObservableCollection<ViewIndicator>();
        readonly List<ViewIndicatorItem> indicatorItems = new List<ViewIndicatorItem>();

        protected BaseModel(IView view, ViewKind kind)
        {
            _view = (View)view;
            ViewKind = kind;
        }

        public View View => _view;

        public ViewKind ViewKind { get; }

        public IEnumerable<ViewIndicator> Indicators => indicators;

        public IEnumerable<ViewIndicatorItem> IndicatorItems => indicatorItems;

        /// <summary>
        /// The price indicator; null when the view has none.
        /// </summary>
        public ViewIndicator BaseStockIndicator => GetByIndicatorAbbreviation(ResourceStrings.Lookup(106650)).FirstOrDefault();

        /// <param name="index">The position among the indicators; -1 appends.</param>
        public void AddIndicator(ViewIndicator indicator, int index = -1)
        {
            if (index < 0 || index > indicators.Count)
                indicators.Add(indicator);
            else
                indicators.Insert(index, indicator);
        }

        /// <summary>
        /// Replaces the item with the same abbreviation hash, or adds it.
        /// </summary>
        public void AddOrUpdateIndicatorItem(ViewIndicatorItem item)
        {
            var index = indicatorItems.FindIndex(x => x.AbbreviationHash == item.AbbreviationHash);
            if (index < 0)
                indicatorItems.Add(item);
            else
                indicatorItems[index] = item;
        }

        /// <summary>
        /// Removes the indicator and its items; false when the model has no such indicator.
        /// </summary>
        public bool RemoveIndicator(long id, string abbreviation)
        {
            var indicator = indicators.FirstOrDefault(x => x.Id == id && x.Abbreviation == abbreviation);
            if (indicator == null)
                return false;

            indicators.Remove(indicator);
            indicatorItems.RemoveAll(x => x.Parent == indicator);
            return true;
        }

        public void ClearIndicatorsAndItems()
        {
            indicators.Clear();
            indicatorItems.Clear();
        }

        public ViewIndicator GetIndicatorByHash(long abbreviationHash) =>
            indicators.FirstOrDefault(x => x.AbbreviationHash == abbreviationHash);

        public ViewIndicator GetByAbbreviation(string abbreviation) =>
            indicators.FirstOrDefault(x => x.Abbreviation == abbreviation);

        /// <summary>
        /// Every copy of the indicator with this base abbreviation.
        /// </summary>
        public IEnumerable<ViewIndicator> GetByIndicatorAbbreviation(string baseAbbreviation) =>
            indicators.Where(x => x.BaseAbbreviation == baseAbbreviation);

        /// <summary>
        /// The line or column that the view holds for the item with this abbreviation hash.
        /// </summary>
        protected T GetIndicatorItemViewModelObjectByHash<T>(long abbreviationHash) where T : Entity =>
            indicatorItems.FirstOrDefault(x => x.AbbreviationHash == abbreviationHash)?.ViewModelObject as T;

        /// <summary>
        /// Writes the model's indicators into the view; the views' own models add their lines,
        /// columns and custom lines first.
        /// </summary>
        public virtual void UpdateView()
        {
            if (_view is IPredictiveView view)
            {
                view.ClearIndicators();
                foreach (var indicator in indicators)
                    view.AddIndicator(indicator.Indicator);
            }
        }
    }
}
