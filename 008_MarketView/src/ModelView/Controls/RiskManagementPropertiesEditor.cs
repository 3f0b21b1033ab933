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
            // Setting DialogResult closes the dialog, and ShowDialog returns this value.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;         
        }

        private void BasValueValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object value = e.NewValue;
            // Only float values reach BaseValue; other value types are ignored.
            if (value is float newValue)
            {
                var db = DataContext as RiskSettings;
                db.BaseValue = newValue;
            }
        }

        internal void Populate(ChartViewModel2 chartViewModel)
        {
            if (chartViewModel != null)
            {
                var db = DataContext as RiskSettings;
                if (db == null) return;

                // Assign Market
                db.Market = chartViewModel.MarketFromSymbol(chartViewModel.Symbol);

                // Assign MinValue and MaxValue
                var minMax = Utility.Helpers.LinqHelper.MinMaxBy(chartViewModel.AllBars, bar => bar.Close, false);
                int startIndex = Utility.Helpers.LinqHelper.IndexOf(chartViewModel.AllBars, (bar) => bar.StartTime == db.StartDate);

                // With no bars, nothing after the Market is assigned.
                if (!minMax.HasValue) return;

                // Bounds are widened by 10% on each side. For example, a Close range of 100..200
                // becomes 90..220.
                db.MinValue = minMax.Value.Item1.Close * 0.9f;
                db.MaxValue = minMax.Value.Item2.Close * 1.1f;

                // Assign ValueMask and DecimalPoints
                var (valueMask, decimalPoints) = GetValueMask(db.Market.Format(db.MaxValue));
                db.ValueMask = valueMask;
                db.DecimalPoints = decimalPoints;

                // Assign Date limits
                db.MinDate = chartViewModel.AllBars.First().StartTime;
                // Last with a predicate throws if every bar is a look-forward bar.
                db.HistoryMaxDate = chartViewModel.AllBars.Last(bar => !bar.IsLookForward).StartTime;
                db.AvailableDates = chartViewModel.AllBars.Select(bar => bar.StartTime).ToList();

                // Reset Ad Hoc Model
                db.ResetAdHocModel();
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
            if (separatorIndex > 0)
            {
                valueMask = new string('n', separatorIndex) + "\",\"" + new string('n', formattedValue.Length - separatorIndex - decimalSeparator.Length);
                cChars = formattedValue.Length - separatorIndex - decimalSeparator.Length;
            }

            return (valueMask, cChars);
        }

        private void HandleRiskRewardLockSwitch(object sender, RoutedEventArgs e)
        {
            RiskSettings db = DataContext as RiskSettings;
            if(db != null)
            {
                // Each click flips the lock, so two clicks restore the previous state.
                db.IsRiskRewardLocked = !db.IsRiskRewardLocked ;
            }
        }
    }
}
