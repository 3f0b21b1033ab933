/*
 * Holds two indicator choices from a fixed list and, once both name entries in it, writes a
 * combined crossing formula into the wrapped indicator and marks it changed. Each choice's setter
 * rebuilds the formula and then announces the other side's option list, because each list hides
 * whatever is picked on the other side.
 */
using System.Linq;
using System.Collections.Generic;
using ModelView.Models;

namespace MarketView
{
    internal sealed class IndicatorViewModel : ObservableViewModel
    {
        #region "Fields"

        /// <summary>
        /// Taken once in the constructor, so later changes to the passed sequence are not seen.
        /// </summary>
        readonly List<LicenseEntry> _indicators;
        string _crossingIndicator;
        string _crossedIndicator;
        readonly ViewIndicator _viewIndicator;

        #endregion "Fields"

        public IndicatorViewModel(ViewIndicator viewIndicator, IEnumerable<LicenseEntry> indicators)
        {
            _viewIndicator = viewIndicator;
            _indicators = indicators.ToList();
        }

        #region "Properties"
        public string[] CrossingIndicators
        {
            // Lists every name except the current crossed choice; while that choice is null, all
            // names appear.
            get { return _indicators.Where(a => a.Name != CrossedIndicator).Select(a => a.Name).ToArray(); }
        }

        public string[] CrossedIndicators
        {
            get { return _indicators.Where(a => a.Name != CrossingIndicator).Select(a => a.Name).ToArray(); }
        }

        public string CrossingIndicator
        {
            get { return _crossingIndicator; }
            set
            {
                if (SetProperty(ref _crossingIndicator, value, "CrossingIndicator"))
                {
                    // The formula is built only once both selections are set and found in the
                    // list; until then nothing is changed.
                    CalculateComparisonIndicator();
                    // The crossing choice is what the crossed list filters out, so bound views
                    // must re-read that list.
                    OnPropertyChanged("CrossedIndicators");
                }
            }
        }

        public string CrossedIndicator
        {
            get { return _crossedIndicator; }
            set
            {
                if (SetProperty(ref _crossedIndicator, value, "CrossedIndicator"))
                {
                    CalculateComparisonIndicator();
                    OnPropertyChanged("CrossingIndicators");
                }
            }
        }

        #endregion "Properties"

        #region "Methods"

        private void CalculateComparisonIndicator()
        {
            if (!_indicators.Any(a => a.Name == CrossingIndicator) || !_indicators.Any(a => a.Name == CrossedIndicator))
                return;
            // If names repeat, the first matching entry's abbreviation is used.
            var crossingAbbreviation = _indicators.First(a => a.Name == CrossingIndicator).Abbreviation;
            var crossedAbbreviation = _indicators.First(a => a.Name == CrossedIndicator).Abbreviation;

            // Parts are joined with no separator: abbreviations "X" and "Y" give
            // "AddXandYalso4crossing".
            _viewIndicator.Indicator.Extra = string.Concat(new string[] { "Add", crossingAbbreviation,  "and", crossedAbbreviation, "also4crossing" });

            // Only reached when both names matched; otherwise the flag is left as it was.
            _viewIndicator.IsChanged = true;
        }

        #endregion "Methods"
    }
}
