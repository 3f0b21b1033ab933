using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ModelView.Commands;
using ModelView.Models;
using Newtonsoft.Json.Linq;
using Utility.Helpers;
using TaldaDex.Code.Predictive;

namespace MarketView
{
    internal sealed class SentimentGaugeViewModel : ObservableViewModel
    {
        /// <summary>
        /// The dial spans 30° to 330° (30 + 300), so every angle below falls inside that sweep.
        /// </summary>
        private const double StartAngle = 30d;
        private const double SweepAngle = 300d;

        private AISentimentSpecificData _aiSentimentData;

        private List<string> _unlicensedIndicatorList = null;
        private Func<int, bool> _isIndicatorAtIndexSelectedFunc;
        private Action<int, bool> _setIndicatorAtIndexSelectedAction;

        /// <summary>
        /// The pointer ring is larger and thicker than the segment ring so the needle band sits
        /// outside the coloured segments.
        /// </summary>
        private readonly RingSegmentGeometry _segmentGeometry = new RingSegmentGeometry(80d, 6d);
        private readonly RingSegmentGeometry _pointerGeometry = new RingSegmentGeometry(92d, 12d);

        public AISentimentSpecificData AISentimentData {
            get {
                return _aiSentimentData;
            }
            set {
                _aiSentimentData = value;
            }
        }

        public List<string> UnlicensedIndicatorList {
            get {
                return _unlicensedIndicatorList;
            }
            set {
                _unlicensedIndicatorList = value;
            }
        }

        public Func<int, bool> IsIndicatorAtIndexSelectedFunc {
            get {
                return _isIndicatorAtIndexSelectedFunc;
            }
            set {
                _isIndicatorAtIndexSelectedFunc = value;
            }
        }

        public Action<int, bool> SetIndicatorAtIndexSelectedAction {
            get {
                return _setIndicatorAtIndexSelectedAction;
            }
            set {
                _setIndicatorAtIndexSelectedAction = value;
            }
        }

        private bool _visible = false;
        public bool Visible {
            get {
                return _visible;
            }
            set {
                SetProperty(ref _visible, value, "Visible");
            }
        }

        private int _range = 0;
        public int Range {
            get {
                return _range;
            }
        }

        public int NegativeRange {
            get {
                return -1 * _range;
            }
        }

        public bool IsExperimental {
            get {
                return ApplicationContext.Instance.Experimental;
            }
        }

        private int _value = 0;

        public int Value {
            get {
                return _value;
            }
        }

        public int AbsoluteValue {
            get {
                return (Math.Abs(_value));
            }
        }

        /// <summary>
        /// A zero value reads "Bullish" because only a negative value selects "Bearish".
        /// </summary>
        public string BullishOrBearish {
            get {
                return (IsBullish ? "Bullish" : (IsBearish ? "Bearish" : "Bullish"));
            }
        }

        private List<SentimentIndicator> _subIndicators = null;
        public List<SentimentIndicator> SubIndicators {
            get {
                return _subIndicators;
            }
            set {
                SetProperty(ref _subIndicators, value, "SubIndicators");
            }
        }

        /// <summary>
        /// Value over the count of included indicators, as a signed percent. Example: Value 3 with
        /// Range 5 gives 60, and Value -3 gives -60. An empty selection gives 0, not a division by
        /// zero.
        /// </summary>
        public int Percentage {
            get {
                return (Range != 0 ? (int)Math.Round(100f * Value / Range) : 0);
            }
        }

        public bool IsBullish {
            get {
                return (Value > 0);
            }
        }

        public bool IsBearish {
            get {
                return (Value < 0);
            }
        }

        private int _threshold = 70;
        public int Threshold {
            get {
                return _threshold;
            }
            set {
                _threshold = value;
            }
        }

        /// <summary>
        /// The Threshold is compared against the signed Percentage, so a Threshold of 70 needs 70
        /// or more for strong bullish and -70 or less for strong bearish.
        /// </summary>
        public bool IsStrongBullish {
            get {
                return (Percentage >= Threshold);
            }
        }

        public bool IsStrongBearish {
            get {
                return (Percentage <= -Threshold);
            }
        }

        /// <summary>
        /// Scales the magnitude into the range 0.2 to 0.8. Example: Value 3 with Range 5 gives 0.2
        /// + 0.6 * 0.6 = 0.56.
        /// </summary>
        public float GradientOffset {
            get {
                return (float)(0.2 + (_range != 0 ? 0.6 * (float)Math.Abs(Value) / _range : 0));
            }
        }

        public event SentimentIndicator.IndicatorNameChangedHandler SubIndicatorChanged;

        public bool IsContentExpanded {

            get {

                return ApplicationContext.Instance.IsAISentimentExpanded;

            }

            set {

                if (ApplicationContext.Instance.IsAISentimentExpanded != value) {

                    ApplicationContext.Instance.IsAISentimentExpanded = value;

                    OnPropertyChangedEx("IsContentExpanded", "IsContentCollapsed");

                }

            }

        }

        public bool IsContentCollapsed {

            get {

                return (IsContentExpanded == false);

            }

        }

        /// <summary>
        /// Maps -100..100 onto 30°..330°. Percentage 0 gives 180°, 100 gives 330° and -100 gives
        /// 30°. The magnitude is first reshaped by Get, and the sign is reapplied afterwards.
        /// </summary>
        public double PointerAngle {
            get {
                int percentage = Math.Abs(Percentage);

                double adjustedPercentageValue = Get(percentage, 70, 33) * Math.Sign(Percentage);

                return StartAngle + (100 + adjustedPercentageValue) / 200 * SweepAngle;
            }
        }

        /// <summary>
        /// This is a piecewise-linear curve through (0,0), (a,y) and (100,100). With a=70 and y=33,
        /// x=70 gives 33, x=80 gives 33 + (67/30)*10 = 55.33, rounded to 55, and x=100 gives 100.
        /// The result is rounded to a whole number.
        /// </summary>
        private double Get(double x, double a, double y) {

            double m = y / a * x;

            if (x > a) {
                double slope = (100 - y) / (100 - a);

                m = y + slope * (x - a);
            }

            return Math.Round(m);
        }

        /// <summary>
        /// This is the width in degrees of the bearish and bullish end zones. It uses the same
        /// curve as the pointer, so the needle reaches a zone edge exactly at ±Threshold. Example:
        /// Threshold 70 maps to 33, giving 150 * 0.67 = 100.5°.
        /// </summary>
        public double ThresholdAngle {
            get {
                return (150 * ((100 - Get(Threshold, 70, 33)) / 100));
            }
        }

        public string PointerSegment {
            get {
                return (_pointerGeometry.BuildBandPath(PointerAngle, 12, 0));
            }
        }

        /// <summary>
        /// With Threshold 70 the segments are 30°–130.5° bearish, 130.5°–229.5° neutral and
        /// 229.5°–330° bullish. They are symmetric around 180°.
        /// </summary>
        public string BearishSegment {
            get {
                return (_segmentGeometry.BuildRingSegmentPath(StartAngle, StartAngle + ThresholdAngle, 0.5));
            }
        }

        public string NeutralSegment {
            get {
                return (_segmentGeometry.BuildRingSegmentPath(StartAngle + ThresholdAngle, 330 - ThresholdAngle, 0.5));
            }
        }

        public string BullishSegment {
            get {
                return (_segmentGeometry.BuildRingSegmentPath(330 - ThresholdAngle, 330, 0.5));
            }
        }

        /// <summary>
        /// This requires AISentimentData, UnlicensedIndicatorList and
        /// IsIndicatorAtIndexSelectedFunc to be set first. The index is the key's position, and it
        /// is used both to read and to write the stored selection for that indicator.
        /// </summary>
        internal void LoadIndicators() {

            SubIndicators = AISentimentData.IndicatorAbbreviations.Select<string, SentimentIndicator>(BuildSubIndicator).ToList();

            SubIndicators.ForEach<SentimentIndicator>(ConnectSubIndicator);

            RecalculateTotals();

        }

        /// <summary>
        /// Sets the value directly without touching the range or the indicators, then refreshes
        /// every dependent binding.
        /// </summary>
        public int TestValue {
            get {
                return _value;
            }
            set {
                _value = value;
                OnConstructorChanged();
            }
        }

        /// <summary>
        /// Every derived property reads _value or _range, so all of them must be re-raised whenever
        /// either field changes.
        /// </summary>
        private void OnConstructorChanged() {
            OnPropertyChangedEx("Value", "AbsoluteValue", "Percentage", "PointerAngle", "PointerSegment", "BullishOrBearish",
              "BearishSegment", "NeutralSegment", "BullishSegment", "Range", "NegativeRange", "GradientOffset", "IsBullish", "IsBearish", "IsStrongBullish", "IsStrongBearish");
        }

        /// <summary>
        /// Range counts only the included indicators. Value is the count of whichever side has
        /// strictly more indicators, signed. A tie gives minus the negative count. For example, 2
        /// up and 2 down gives -2, and none on either side gives 0. Zero contributions count toward
        /// Range but toward neither side.
        /// </summary>
        public void RecalculateTotals() {

            List<SentimentIndicator> includedIndicatorList = SubIndicators.Where(ind => ind.IsIncludedInCalculations).ToList();

            _range = includedIndicatorList.Count;

            _value = 0;

            int indicatorsWithPositiveCount = 0, indicatorsWithNegativeCount = 0;

            includedIndicatorList.ForEach(
              
              (subIndicator) => {

                if (subIndicator.IsIncludedInCalculations == false) {

                  _range -= subIndicator.Contribution;

                }

                else {

                  if (subIndicator.Contribution > 0) {

                    indicatorsWithPositiveCount += 1;

                  }

                  else if (subIndicator.Contribution < 0) {

                    indicatorsWithNegativeCount += 1;                    

                  }

                }

              }

            );

            _value = (indicatorsWithPositiveCount > indicatorsWithNegativeCount ? indicatorsWithPositiveCount : (-1 * indicatorsWithNegativeCount));

            OnConstructorChanged();

        }

    /// <summary>
    /// An unlicensed or unknown indicator scores 0. Otherwise the score is the last entry of its
    /// series.
    /// </summary>
    private int GetIndicatorScore(string indicator) {

          if (UnlicensedIndicatorList.Contains(indicator)) {

            return 0;

          }

          if (!AISentimentData.ValuesByIndicator.ContainsKey(indicator)) {

            return 0;

          }

          return AISentimentData.ValuesByIndicator[indicator].Last();

    }

        /// <summary>
        /// An unlicensed indicator is always excluded from calculations, whatever the stored
        /// selection says.
        /// </summary>
        private SentimentIndicator BuildSubIndicator(string indicatorDescription, int index) {

          SentimentIndicator subIndicator = new SentimentIndicator {

            Name = indicatorDescription,

            IsLicensed = (UnlicensedIndicatorList.Contains(indicatorDescription) == false),

            Description = AISentiment.GetIndicatorDescription(indicatorDescription),

            Contribution = GetIndicatorScore(indicatorDescription),

            IsIncludedInCalculations = (UnlicensedIndicatorList.Contains(indicatorDescription)==false) ? IsIndicatorAtIndexSelectedFunc(index) : false

          };

          return subIndicator;

        }

        /// <summary>
        /// The index is captured so that toggling writes back to the same slot it was read from.
        /// Totals are recalculated before the change is persisted.
        /// </summary>
        private void ConnectSubIndicator(SentimentIndicator subIndicator, int index) {
            subIndicator.PropertyChanged += (sender, e) => {
                if (e.PropertyName == "IsIncludedInCalculations") {
                    RecalculateTotals();
                    SetIndicatorAtIndexSelectedAction(index, subIndicator.IsIncludedInCalculations);
                }
            };
            subIndicator.SubIndicatorSelectionChanged += (indicatorDescription) => {
                OnSubIndicatorSelectionChanged(indicatorDescription);
            };
        }

        private void OnSubIndicatorSelectionChanged(string indicatorDescription) {
            SentimentIndicator.IndicatorNameChangedHandler subIndicatorChanged = SubIndicatorChanged;
            if (subIndicatorChanged != null) {
                subIndicatorChanged(indicatorDescription);
            }
        }
    }
}
