using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel;
using MarketView;
using Shared;

namespace ModelView
{
    /// <summary>
    /// The pop-out window of a StrikePriceInfoControl: lists the option contracts (expiration,
    /// strike and delta) of the charted instrument. Closing it hands its bounds back to the
    /// control, which reopens it there.
    /// </summary>
    public class StrikePricesInfoWindow : Window
    {
        private readonly StackPanel rows = new StackPanel { Margin = new Thickness(8) };

        public StrikePricesInfoWindow()
        {
            Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Closed += (s, e) => InfoControl?.CaptureWindowBounds();
        }

        internal StrikePriceInfoControl InfoControl { get; set; }

        internal void CloseWindow() => Close();

        /// <summary>
        /// One row per strike price, by expiration date, with its delta where one is known.
        /// </summary>
        internal void CreateStrikePriceInfo(OptionStrikePrices info, float totalDaysAfter, DisplayFactor? instrumentPriceFactor, DisplayFactor? strikePriceFactor, DisplayFactor? daysAfterFactor)
        {
            rows.Children.Clear();
            rows.Children.Add(new TextBlock { Text = MarketFormatter.Format(daysAfterFactor.GetValueOrDefault(), totalDaysAfter), Margin = new Thickness(0, 0, 0, 4) });
            foreach (var strike in info.StrikePrices.OrderBy(s => s.ExpirationDate).ThenBy(s => s.Price))
            {
                string text = strike.ExpirationDate.ToShortDateString() + "  " + MarketFormatter.Format(strikePriceFactor.GetValueOrDefault(), strike.Price);
                if (info.Deltas != null && info.Deltas.TryGetValue((strike.Price, strike.ExpirationDate), out float delta))
                    text += "  " + MarketFormatter.Format(instrumentPriceFactor.GetValueOrDefault(), delta);
                rows.Children.Add(new TextBlock { Text = text });
            }
        }
    }
}
