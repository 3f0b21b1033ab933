/*
 * A WPF dialog edits a RiskSettings object held in its DataContext. Populate fills in the market,
 * the value bounds, the input mask, the decimal places and the date limits from a chart view
 * model's bars, then resets the ad hoc model. The event handlers write the base value and the
 * risk/reward lock back into the same settings object. OK and Cancel close the dialog through
 * DialogResult. Populate only has an effect once DataContext holds a RiskSettings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MarketView;
using Shared;
using Utility.Helpers;

namespace ModelView.Controls
{
    public partial class RiskManagementPropertiesEditor : Window
    {
        public RiskManagementPropertiesEditor()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns this
            // value to the caller.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;         
        }

        private void BasValueValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object value = e.NewValue;
            // Only float values reach the settings; a new value of any other type is ignored.
            if (value is float newValue)
            {
                var settings = DataContext as RiskSettings;
                settings.BaseValue = newValue;
            }
        }

        internal void Populate(ChartViewModel2 chartViewModel)
        {
            if (chartViewModel != null)
            {
                var settings = DataContext as RiskSettings;
                if (settings == null) return;

                // Assign Market
                settings.Market = chartViewModel.MarketFromSymbol(chartViewModel.Symbol);

                // Assign MinValue and MaxValue
                var minMax = Utility.Helpers.LinqHelper.MinMaxBy(chartViewModel.AllBars, bar => bar.Close, false);
                int startIndex = Utility.Helpers.LinqHelper.IndexOf(chartViewModel.AllBars, (bar) => bar.StartTime == settings.StartDate);

                // With no min/max, Populate stops here, so Market is already assigned but the
                // bounds, mask and dates keep their old values.
                if (!minMax.HasValue) return;

                // Bounds are widened by 10% on each side. For example, a Close range of 100..200
                // becomes 90..220.
                settings.MinValue = minMax.Value.Item1.Close * 0.9f;
                settings.MaxValue = minMax.Value.Item2.Close * 1.1f;

                // Assign ValueMask and DecimalPoints
                var (valueMask, decimalPoints) = GetValueMask(settings.Market.Format(settings.MaxValue));
                settings.ValueMask = valueMask;
                settings.DecimalPoints = decimalPoints;

                // Assign Date limits
                settings.MinDate = chartViewModel.AllBars.First().StartTime;
                // Last with a predicate throws if every bar is a look-forward bar.
                settings.HistoryMaxDate = chartViewModel.AllBars.Last(bar => !bar.IsLookForward).StartTime;
                // Unlike HistoryMaxDate, AvailableDates includes every bar's start time,
                // look-forward bars too.
                settings.AvailableDates = chartViewModel.AllBars.Select(bar => bar.StartTime).ToList();

                // Reset Ad Hoc Model
                settings.ResetAdHocModel();
            }
        }


        private static (string, int) GetValueMask(string formattedValue)
        {
            // Without a separator after index 0, the mask has one 'n' per character of the text and no
            // decimals are reported. Example: "1234.56" with "." gives "nnnn" + "\",\"" + "nn" and
            // 2 decimals.
            string valueMask = new string('n', formattedValue.Length);
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            int separatorIndex = formattedValue.IndexOf(decimalSeparator);
            int cChars = 0;
            // A separator at index 0 counts as no separator, so ".5" gives "nn" and 0 decimals.
            if (separatorIndex > 0)
            {
                valueMask = new string('n', separatorIndex) + "\",\"" + new string('n', formattedValue.Length - separatorIndex - decimalSeparator.Length);
                // Subtracting the separator's length keeps the count right for separators longer
                // than one character.
                cChars = formattedValue.Length - separatorIndex - decimalSeparator.Length;
            }

            return (valueMask, cChars);
        }

        private void HandleRiskRewardLockSwitch(object sender, RoutedEventArgs e)
        {
            RiskSettings settings = DataContext as RiskSettings;
            if(settings != null)
            {
                // Each event flips the lock; without a RiskSettings in DataContext nothing
                // happens.
                settings.IsRiskRewardLocked = !settings.IsRiskRewardLocked ;
            }
        }
    }
}
