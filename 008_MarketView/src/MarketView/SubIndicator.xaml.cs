using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModelView.Commands;
using ModelView.Models;

namespace MarketView {
  /// <summary>
  /// One row of the gauge. Only IsIncludedInCalculations raises change notifications. The other
  /// properties are set once when the row is built.
  /// </summary>
  internal sealed class SentimentIndicator : ObservableViewModel {

        private string _name;
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        private string _description;
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
            }
        }

        private int _contribution;
        public int Contribution {
            get {
                return _contribution;
            }
            set {
                _contribution = value;
            }
        }

        private bool _isIncludedInCalculations;
        public bool IsIncludedInCalculations {
            get {
                return _isIncludedInCalculations;
            }
            set {
                SetProperty(ref _isIncludedInCalculations, value, "IsIncludedInCalculations");
            }
        }

        private bool _isLicensed;
        public bool IsLicensed {
            get {
                return _isLicensed;
            }
            set {
                _isLicensed = value;
            }
        }

        /// <summary>
        /// This is derived from IsLicensed and raises no notification of its own.
        /// </summary>
        public bool IsUnlicensed {
            get {
                return (!IsLicensed);
            }
        }

        public delegate void IndicatorNameChangedHandler(string indicator);

        public event IndicatorNameChangedHandler SubIndicatorSelectionChanged;

        private ICommand _addIndicatorToChart;
        public ICommand AddIndicatorToChart {

            get {

                // Created lazily on first access, and the same instance is reused afterwards.
                return (_addIndicatorToChart == null ? (_addIndicatorToChart = new DelegateCommand(AddIndicatorToChartCommandMethod, null, false, false)) : _addIndicatorToChart);

            }

        }

        private void AddIndicatorToChartCommandMethod(object indicator) {

          // The handler is copied to a local first, so an unsubscribe between the null check and
          // the call cannot produce a null invocation.
          IndicatorNameChangedHandler subIndicatorSelectionChanged = SubIndicatorSelectionChanged;

          if (subIndicatorSelectionChanged == null) {

            return;

          }

          // A null command parameter is passed on as an empty string rather than null.
          subIndicatorSelectionChanged((indicator ?? "").ToString());

        }

    }
}
